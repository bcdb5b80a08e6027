// Destination 16 (Notes databases) through the wizard, read back from the database files it writes.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace PSTConverterWizard.Tests
{
    /// <summary>
    /// The store is converted to destination 16, and the XML database files written beside it are
    /// read back. Documents are matched by their item values and tagged with the file they came
    /// from.
    /// </summary>
    public class NotesTests
    {
        [Fact]
        public void StoreGoesToNotesDatabasesWithEachItemInItsFolder()
        {
            string dir = WizardHarness.NewFolder();
            string store = WizardHarness.CopyData("example.pst", dir);
            using (WizardHarness h = new WizardHarness())
                h.Convert(16, Path.Combine(dir, "out"), new[] { store });

            // The documents of every database file written next to the chosen output name.
            XElement[] docs = Directory.GetFiles(dir).Where(f => f != store).SelectMany(f =>
                XDocument.Load(f).Descendants("document").Select(d => { d.SetAttributeValue("file", Path.GetFileName(f)); return d; })).ToArray();
            // doc finds the one document with an item whose whole value equals the subject. Single
            // fails if the subject is in no document or in several.
            Func<string, XElement> doc = subject => docs.Single(d => d.Elements("item").Any(i => i.Value == subject));
            // has matches substrings, so the text need only be part of some item's value.
            Func<XElement, string, bool> has = (d, text) => d.Elements("item").Any(i => i.Value.Contains(text));

            XElement mail = doc("Quarterly report");
            // The database file's name begins with the output name followed by the store's name,
            // with a fixed marker between them.
            Assert.StartsWith("out2133example", (string)mail.Attribute("file"));
            Assert.EndsWith("\\Inbox", (string)mail.Attribute("folder"));
            foreach (string text in new[] { "Bob Stone <bob@example.org>", "carol@example.org", "\"Ann Lee\" <ann@example.org>", "2024-03-01T09:30:00", "Hello Bob, the report is attached." })
                Assert.True(has(mail, text), text);
            // The attachment content is stored as base64 inside a file element, and it is decoded
            // before being compared with the original text.
            XElement attachment = mail.Descendants("file").Single();
            Assert.EndsWith("report.txt", (string)attachment.Attribute("name"));
            Assert.Equal("Q1 sales: 120\n", Encoding.UTF8.GetString(Convert.FromBase64String(attachment.Value)));
            Assert.True(has(doc("Lunch on Friday"), "<b>noon</b>"));
            // Projects is nested under Inbox, so its folder path ends with both names.
            Assert.EndsWith("\\Inbox\\Projects", (string)doc("Project kickoff").Attribute("folder"));

            XElement meeting = doc("Team meeting");
            // The appointment must be in the same database file as the mail.
            Assert.Equal((string)mail.Attribute("file"), (string)meeting.Attribute("file"));
            Assert.EndsWith("\\Calendar", (string)meeting.Attribute("folder"));
            foreach (string text in new[] { "Room 4", "2024-03-05T10:00:00", "2024-03-05T11:00:00", "Weekly status." })
                Assert.True(has(meeting, text), text);
            // The end date has the field after the four start fields, not a contact's given-name field.
            Assert.Contains("2024-03-05T11:00:00", meeting.Elements("item").Single(i => (string)i.Attribute("name") == "TreeLP\t78").Value);
            Assert.DoesNotContain(meeting.Elements("item"), i => (string)i.Attribute("name") == "TreeLP\t51");

            // Contacts go to the store's second database, its contacts database.
            XElement contact = doc("Ann Lee");
            Assert.StartsWith("out2133example", (string)contact.Attribute("file"));
            Assert.EndsWith("\\Contacts", (string)contact.Attribute("folder"));
            foreach (string text in new[] { "Lee", "Springfield", "ann@example.org", "Example Ltd", "Manager", "+1 555 0100" })
                Assert.True(has(contact, text), text);
            // All documents must come from exactly two distinct database files.
            Assert.Equal(2, docs.Select(d => (string)d.Attribute("file")).Distinct().Count());
        }
    }
}
