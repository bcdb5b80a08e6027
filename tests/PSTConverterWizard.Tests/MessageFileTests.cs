// Message-file destinations (0, 1, 2, 6, 7, 8, 12, 13, 14, 18, 20) run from the wizard's start on
// the example store, with each written file opened and checked.
using System;
using System.IO;
using System.Linq;
using MimeKit;
using Xunit;

namespace PSTConverterWizard.Tests
{
    /// <summary>
    /// Each test runs a whole conversion through WizardHarness, mostly via Export, which copies
    /// example.pst into a fresh temporary folder and returns that folder. The output files are then
    /// found by a recursive search of that folder, not at a fixed path.
    /// </summary>
    public class MessageFileTests
    {
        /// <summary>
        /// This is the exact text of the report.txt attachment in the example store, trailing
        /// newline included. The decoded attachment bytes are compared with it, so any change in
        /// line endings fails those checks.
        /// </summary>
        const string Report = "Q1 sales: 120\n";

        /// <summary>
        /// The wildcard search covers dir and all its subfolders, so it also finds output written
        /// into per-folder subdirectories. Callers rely only on the count of paths or on Single,
        /// never on their order.
        /// </summary>
        static string[] Files(string dir, string name)
        {
            return Directory.GetFiles(dir, name, SearchOption.AllDirectories);
        }

        /// <summary>
        /// Single throws when zero or several files match, so reading through One also asserts that
        /// exactly one such file was written.
        /// </summary>
        static string One(string dir, string name)
        {
            return File.ReadAllText(Files(dir, name).Single());
        }

        /// <summary>
        /// It counts non-overlapping occurrences by splitting: n occurrences give n + 1 pieces. For
        /// example, text holding two BEGIN:VEVENT lines splits into three pieces, giving 2.
        /// </summary>
        static int Count(string text, string part)
        {
            return text.Split(new[] { part }, StringSplitOptions.None).Length - 1;
        }

        [Fact]
        public void MsgFilesReadBackWithSubjectSenderAndBody()
        {
            string dir = WizardHarness.Export(0);
            // The example store holds seven items across Inbox, Projects, Contacts and Calendar,
            // so every item must become its own file.
            Assert.Equal(7, Files(dir, "*.msg").Length);
            // file-naming choice 0: subject, day, month, year with the string-table separators
            string file = Files(dir, "Quarterly report12733" + "1" + "12736" + "3" + "12736" + "2024.msg").Single();
            // MsgReader opens the file as an Outlook message, and the using block disposes it so
            // the file is not left open.
            using (var m = new MsgReader.Outlook.Storage.Message(file))
            {
                Assert.Equal("Quarterly report", m.Subject);
                Assert.Equal("ann@example.org", m.Sender.Email);
                Assert.Contains("the report is attached", m.BodyText);
                // The filter keeps only To recipients, and Single then requires exactly one of
                // them.
                Assert.Equal("bob@example.org", m.Recipients.Single(r => r.Type == MsgReader.Outlook.RecipientType.To).Email);
            }
        }

        /// <summary>
        /// Destinations 1 and 2 both produce MIME messages and differ only in the file ending
        /// passed in, so one set of assertions covers both.
        /// </summary>
        [Theory]
        [InlineData(1, ".eml")]
        [InlineData(2, ".emlTreeLP\t101")]
        public void EmlFilesHoldHeadersBodyAndAttachment(int destination, string ending)
        {
            string dir = WizardHarness.Export(destination);
            Assert.Equal(7, Files(dir, "*" + ending).Length);
            // The wildcard after the subject accepts whatever the file-naming choice appends
            // before the ending.
            MimeMessage m = MimeMessage.Load(Files(dir, "Quarterly report*" + ending).Single());
            Assert.Equal("ann@example.org", m.From.Mailboxes.Single().Address);
            Assert.Equal("bob@example.org", m.To.Mailboxes.Single().Address);
            Assert.Equal("carol@example.org", m.Cc.Mailboxes.Single().Address);
            // DateTimeOffset.DateTime is the clock time without its offset, so 09:30 is expected
            // whatever zone the header carries.
            Assert.Equal(new DateTime(2024, 3, 1, 9, 30, 0), m.Date.DateTime);
            Assert.Contains("the report is attached", m.TextBody);
            // OfType<MimePart> drops attached messages, and Single then requires exactly one
            // remaining attachment.
            MimePart a = m.Attachments.OfType<MimePart>().Single();
            Assert.Equal("report.txt", a.FileName);
            var data = new MemoryStream();
            // DecodeTo undoes the transfer encoding, for example base64, so the bytes compared are
            // the original file contents.
            a.Content.DecodeTo(data);
            Assert.Equal(Report, System.Text.Encoding.UTF8.GetString(data.ToArray()));
            // The second mail is checked for an HTML body with its markup intact, next to the
            // plain-text check on the first mail.
            Assert.Contains("<b>noon</b>", MimeMessage.Load(Files(dir, "Lunch on Friday*").Single()).HtmlBody);
        }

        [Fact]
        public void SubfolderOptionGivesEveryFolderItsOwnDirectory()
        {
            string dir = WizardHarness.NewFolder();
            // The store file is text, so replacing the quoted folder name in a copy is enough to
            // rename Projects to Work under a new store name.
            string store = Path.Combine(dir, "work.pst");
            // "Work" sorts after the special folder names, "Inbox" before them.
            File.WriteAllText(store, File.ReadAllText(WizardHarness.CopyData("example.pst", dir)).Replace("\"Projects\"", "\"Work\""));
            using (WizardHarness h = new WizardHarness())
            {
                h.AddStores(store);
                // The first Next builds the tree, and Tick with no names then ticks every level-2
                // node. The second Next moves on to the options page.
                h.Next();
                h.Tick();
                h.Next();
                h.ChooseDestination(1, Path.Combine(dir, "out"));
                // The check box is set through Ui because WinForms controls must be touched on the
                // thread that created them.
                h.Ui(() => h.Get<System.Windows.Forms.CheckBox>("createSubfolderCheckBox").Checked = true);
                h.Run();
            }
            // The parent directory's own name must equal the source folder name; the file merely
            // lying somewhere under out is not enough.
            Assert.Equal("Inbox", Path.GetFileName(Path.GetDirectoryName(Files(dir, "Quarterly report*.eml").Single())));
            Assert.Equal("Work", Path.GetFileName(Path.GetDirectoryName(Files(dir, "Project kickoff*.eml").Single())));
        }

        /// <summary>
        /// MimeKit's Mbox format splits the file on its From_ separator lines. The subjects are
        /// returned in file order, so callers can assert the order as well as the count.
        /// </summary>
        static string[] MboxSubjects(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                var parser = new MimeParser(stream, MimeFormat.Mbox);
                var subjects = new System.Collections.Generic.List<string>();
                // Parsing stops at end of stream, so an empty file gives an empty array.
                while (!parser.IsEndOfStream)
                    subjects.Add(parser.ParseMessage().Subject);
                return subjects.ToArray();
            }
        }

        [Fact]
        public void MboxPerFolderHoldsAllItsMails()
        {
            string dir = WizardHarness.Export(6);
            string inbox = Files(dir, "Inbox.mbox").Single();
            // Array equality checks the order of the Inbox mails and that the Projects mail, whose
            // folder sits below Inbox, is not mixed in.
            Assert.Equal(new[] { "Quarterly report", "Lunch on Friday" }, MboxSubjects(inbox));
            // The mbox file must open with a From_ line naming the sender, which is what the Mbox
            // parser looks for to find the first message.
            Assert.StartsWith("From ann@example.org ", File.ReadAllText(inbox));
            Assert.Equal(new[] { "Project kickoff" }, MboxSubjects(Files(dir, "Projects.mbox").Single()));
        }

        [Fact]
        public void HtmlPagesHaveHeadersBodyAndAttachmentBeside()
        {
            string dir = WizardHarness.Export(7);
            string page = File.ReadAllText(Files(dir, "Quarterly report*.htm").Single());
            Assert.Contains("ann@example.org", page);
            Assert.Contains("bob@example.org", page);
            Assert.Contains("the report is attached", page);
            Assert.Contains("TreeLP\t24report.txtTreeLP\t25", page);
            // The attachment is written as its own file beside the page, and its content must
            // equal Report exactly.
            Assert.Equal(Report, One(dir, "report.txt"));
            // No .msg files may be present, which shows the HTML destination does not also write
            // message files.
            Assert.Empty(Files(dir, "*.msg"));
        }

        [Fact]
        public void MhtmlIsMultipartRelatedWithHeadersAndBody()
        {
            string dir = WizardHarness.Export(8);
            // No PDFs may be present, which shows this destination does not also produce PDF
            // output.
            Assert.Empty(Files(dir, "*.pdf"));
            MimeMessage m = MimeMessage.Load(Files(dir, "Lunch on Friday*.mht").Single());
            // The root body must be multipart/related, the structure that bundles the HTML page
            // with its resources.
            Assert.IsType<MultipartRelated>(m.Body);
            Assert.Equal("Lunch on Friday", m.Subject);
            // A recipient address must appear inside the HTML, so the headers are rendered into
            // the page and not only kept in the MIME headers.
            Assert.Contains("carol@example.org", m.HtmlBody);
            Assert.Contains("<b>noon</b>", m.HtmlBody);
            Assert.Equal(7, Files(dir, "*.mht").Length);
        }

        [Fact]
        public void CalendarItemsGoToOneIcsFile()
        {
            // Every calendar item must land in the single file that One reads; it fails if there
            // are none or several.
            string text = One(WizardHarness.Export(12), "TreeLP\t109TreeLP\t108");
            Assert.Equal(2, Count(text, "BEGIN:VEVENT"));
            // The expected lines include CRLF, as iCalendar requires, so a bare LF line ending
            // fails the check.
            Assert.Contains("SUMMARY:Team meeting\r\n", text);
            Assert.Contains("LOCATION:Room 4\r\n", text);
            Assert.Contains("DTSTART:20240305T100000\r\n", text);
            // The second event's start is a date with VALUE=DATE and no time, unlike the timed
            // start above it.
            Assert.Contains("DTSTART;VALUE=DATE:20240308\r\n", text);
        }

        [Fact]
        public void ContactsGoToOneVcfFile()
        {
            string text = One(WizardHarness.Export(13), "TreeLP\t118TreeLP\t117");
            // Two contacts in the store must give two VCARD blocks in the one file.
            Assert.Equal(2, Count(text, "BEGIN:VCARD"));
            Assert.Contains("FN:Ann Lee\r\n", text);
            // N holds family;given;additional;prefix;suffix, so Lee;Ann;;; puts the surname first,
            // followed by three empty parts.
            Assert.Contains("N:Lee;Ann;;;\r\n", text);
            Assert.Contains("EMAIL;TYPE=INTERNET:ann@example.org\r\n", text);
            Assert.Contains("ORG:Example Ltd;\r\n", text);
            Assert.Contains("TEL;TYPE=CELL:+1 555 0199\r\n", text);
        }

        [Fact]
        public void CsvRowsForMailsContactsAndAppointments()
        {
            string dir = WizardHarness.Export(14);
            // A file of this name may exist in several folder directories, so the one whose parent
            // directory is Inbox is chosen.
            string mails = File.ReadAllText(Files(dir, "TreeLP\t122TreeLP\t119").Single(f => Path.GetFileName(Path.GetDirectoryName(f)) == "Inbox"));
            Assert.StartsWith("TreeLP\t123", mails);
            Assert.Contains("Quarterly report", mails);
            Assert.Contains("Lunch on Friday", mails);
            Assert.Contains("bob@example.org", mails);
            // The contact and appointment CSVs are each a single file under the output, and each
            // must contain a value from its item.
            Assert.Contains("+1 555 0100", One(dir, "TreeLP\t118TreeLP\t119"));
            Assert.Contains("Room 4", One(dir, "TreeLP\t109TreeLP\t119"));
        }

        /// <summary>The fields of one row read as CSV: a quoted field may hold commas, line breaks and doubled quotes.</summary>
        static string[] CsvFields(string row)
        {
            var fields = new System.Collections.Generic.List<string>();
            var field = new System.Text.StringBuilder();
            // quoted tracks whether the scan is inside a quoted field, where commas are data and
            // not separators.
            bool quoted = false;
            for (int i = 0; i < row.Length; i++)
            {
                // Inside quotes, a doubled quote stands for one literal quote: the index skips
                // past the second quote and appends it. For example, "The ""big"" plan" yields The
                // "big" plan.
                if (quoted && row[i] == '"' && i + 1 < row.Length && row[i + 1] == '"')
                    field.Append(row[++i]);
                else if (row[i] == '"')
                    quoted = !quoted;
                else if (row[i] == ',' && !quoted)
                {
                    // Only a comma outside quotes ends the field.
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                    field.Append(row[i]);
            }
            // The last field has no comma after it, so it is added after the loop. An empty row
            // therefore gives one empty field, and a trailing comma gives a final empty field.
            fields.Add(field.ToString());
            return fields.ToArray();
        }

        [Fact]
        public void CsvFieldsKeepQuotesCommasAndLineBreaks()
        {
            string dir = WizardHarness.NewFolder();
            string store = Path.Combine(dir, "quotes.pst");
            // The small store is written directly as text, with quotes, commas and a line break
            // inside values, so the CSV writer must quote and escape them.
            File.WriteAllText(store, "<store name=\"q\"><folder name=\"\" class=\"\">"
                + "<folder name=\"Inbox\" class=\"IPF.Note\"><item class=\"IPM.Note\"><Subject>The \"big\" plan</Subject>"
                + "<SenderEmailAddress>ann@example.org</SenderEmailAddress><DisplayTo>\"Stone, Bob\" &lt;bob@example.org&gt;</DisplayTo>"
                + "<DisplayCc>carol@example.org</DisplayCc><Body>Hi</Body></item></folder>"
                + "<folder name=\"Contacts\" class=\"IPF.Contact\"><item class=\"IPM.Contact\"><Subject>Ann Lee</Subject>"
                + "<NameInfo.GivenName>Ann \"Annie\"</NameInfo.GivenName><Body>Call \"Bob\", then lunch\nback at 2</Body>"
                + "<ElectronicAddresses.Email1.EmailAddress>ann@example.org</ElectronicAddresses.Email1.EmailAddress></item></folder>"
                + "<folder name=\"Calendar\" class=\"IPF.Appointment\"><item class=\"IPM.Appointment\"><Subject>Meet \"us\"</Subject>"
                + "<Location>Room \"4\", 2nd floor</Location><StartDate>2024-03-05T10:00:00</StartDate></item></folder>"
                + "</folder></store>");
            using (WizardHarness h = new WizardHarness())
                h.Convert(14, Path.Combine(dir, "out"), new[] { store });
            // Rows follow the header, each after the row separator key.
            string[] Row(string name) => CsvFields(One(dir, name).Split(new[] { "TreeLP\t38" }, StringSplitOptions.None)[1]);

            // Piece 1 of the split is the first data row after the header, and with one item per
            // folder it is the only row.
            string[] mail = Row("TreeLP\t122TreeLP\t119");
            // The indexes below are column positions in the writer's order, so adding or
            // reordering columns breaks these checks.
            Assert.Equal(7, mail.Length);
            Assert.Equal("The \"big\" plan", mail[1]);
            // The display-to value holds both quotes and a comma, and it must come back whole as
            // one field.
            Assert.Equal("\"Stone, Bob\" <bob@example.org>", mail[4]);
            Assert.Equal("carol@example.org", mail[5]);
            string[] contact = Row("TreeLP\t118TreeLP\t119");
            Assert.Equal(79, contact.Length);
            Assert.Equal("Ann \"Annie\"", contact[1]);
            Assert.Equal("ann@example.org", contact[57]);
            // The body's line break stays inside the quoted field, so the row must not be split on
            // newlines before CsvFields parses it.
            Assert.Equal("Call \"Bob\", then lunch\nback at 2", contact[77]);
            string[] appointment = Row("TreeLP\t109TreeLP\t119");
            Assert.Equal(13, appointment.Length);
            Assert.Equal("Meet \"us\"", appointment[0]);
            Assert.Equal("Room \"4\", 2nd floor", appointment[10]);
        }

        [Fact]
        public void MboxFilesGoToTheMailClientProfile()
        {
            string dir = WizardHarness.NewFolder();
            string store = WizardHarness.CopyData("example.pst", dir);
            // The variable is saved and pointed at a folder under dir, so the profile lookup sees
            // only what this test creates.
            string saved = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "cfg"));
            try
            {
                using (WizardHarness h = new WizardHarness())
                {
                    h.AddStores(store);
                    h.Next();
                    h.Tick();
                    h.Next();
                    h.ChooseDestination(18, null);
                    // With no profile present yet, choosing destination 18 must raise a message
                    // box containing this text.
                    Assert.Contains("2160", h.Messages);
                    // the profile, named by the keys ftype_selchanged looks for
                    Directory.CreateDirectory(Path.Combine(dir, "cfg8740", "default8783"));
                    // Switching to 0 and back to 18 runs the selection logic again, and this time
                    // it finds the profile created just before.
                    h.ChooseDestination(0, null);
                    h.ChooseDestination(18, null);
                    h.Run();
                }
                string profile = Path.Combine(dir, "cfg8740");
                // The mbox files are written into the profile, named after their folders, with the
                // Inbox order kept.
                Assert.Equal(new[] { "Quarterly report", "Lunch on Friday" }, MboxSubjects(Files(profile, "Inbox").Single()));
                Assert.Equal(new[] { "Project kickoff" }, MboxSubjects(Files(profile, "Projects").Single()));
            }
            finally
            {
                // This runs in finally, so the variable is restored even when an assertion fails.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", saved);
            }
        }

        [Fact]
        public void FileNamesCarryTheSize()
        {
            string dir = WizardHarness.Export(20);
            string file = Files(dir, "*Quarterly report*").Single();
            // The name must end with the file's byte length between two markers, so the size in
            // the name must match the length of the finished file.
            Assert.EndsWith("TreeLP\t114" + new FileInfo(file).Length + "TreeLP\t115", file);
            Assert.Equal("Quarterly report", MimeMessage.Load(file).Subject);
            Assert.Equal(7, Files(dir, "*TreeLP\t115").Length);
        }
    }
}
