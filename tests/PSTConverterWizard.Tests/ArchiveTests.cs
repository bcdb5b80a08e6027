// Destination 17: each store's ticked folders as .eml files (calendars as iCalendar), packed
// into one gzip-compressed tar per store.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using MimeKit;
using Xunit;

namespace PSTConverterWizard.Tests
{
    public class ArchiveTests
    {
        /// <summary>
        /// Converts two stores with the same content through destination 17. It then checks that
        /// each archive holds only its own store's entries and the expected mail count per folder.
        /// It also checks that the report's tar time equals its Date header and that the calendar
        /// entry lists both events.
        /// </summary>
        [Fact]
        public void TarGzPerStoreHoldsDatedMailsAndCalendar()
        {
            string dir = WizardHarness.NewFolder();
            string first = WizardHarness.CopyData("example.pst", Path.Combine(dir, "in"));
            string second = Path.Combine(dir, "in", "second.pst");
            // Same content under another file name, so the two archives can only be told apart by
            // the store's name.
            File.Copy(first, second);
            using (WizardHarness h = new WizardHarness())
                h.Convert(17, Path.Combine(dir, "out"), new[] { first, second });

            // Only the archives are left: every other folder beside the output is empty.
            Assert.All(Directory.GetDirectories(dir).Where(d => Path.GetFileName(d) != "in"),
                d => Assert.Empty(Directory.GetFileSystemEntries(d)));
            // Only the top level of dir is listed; the input stores sit under in, so exactly the
            // two archives are expected here.
            string[] archives = Directory.GetFiles(dir);
            Assert.Equal(2, archives.Length);
            foreach (string store in new[] { "example.pst/", "second.pst/" })
            {
                // store.Split('.')[0] gives example or second, which picks the archive whose file
                // name contains it; Single fails if none or both match.
                string archive = archives.Single(a => Path.GetFileName(a).Contains(store.Split('.')[0]));
                Dictionary<string, TarEntry> entries = new Dictionary<string, TarEntry>();
                MimeMessage report = null;
                string calendar = null;
                using (TarInputStream tar = new TarInputStream(new GZipInputStream(File.OpenRead(archive)), System.Text.Encoding.UTF8))
                    for (TarEntry entry; (entry = tar.GetNextEntry()) != null;)
                    {
                        // The first path segment, slash included, must end with this store's name
                        // plus a slash, so no entry of one store sits in the other's archive.
                        Assert.EndsWith(store, entry.Name.Substring(0, entry.Name.IndexOf('/') + 1));
                        entries[entry.Name] = entry;
                        if (entry.Name.Contains("/Inbox/Quarterly report"))
                            report = MimeMessage.Load(tar);
                        else if (entry.Name.Contains("/Calendar"))
                            calendar = new StreamReader(tar).ReadToEnd();
                    }
                string[] mails = entries.Keys.Where(n => n.EndsWith(".eml")).ToArray();
                // The mail in Inbox/Projects also contains /Inbox/, so it is excluded here and
                // checked on its own.
                Assert.Equal(2, mails.Count(n => n.Contains("/Inbox/") && !n.Contains("/Projects/")));
                Assert.Single(mails, n => n.Contains("/Inbox/Projects/Project kickoff"));
                Assert.Equal(2, mails.Count(n => n.Contains("/Contacts/")));

                Assert.Equal("Quarterly report", report.Subject);
                Assert.Equal("ann@example.org", report.From.Mailboxes.Single().Address);
                TarEntry reportEntry = entries[mails.Single(n => n.Contains("Quarterly report"))];
                // The test requires the tar entry's time to equal the mail's Date in UTC.
                Assert.Equal(report.Date.UtcDateTime, reportEntry.ModTime);
                Assert.Equal(new System.DateTime(2024, 3, 1), report.Date.Date);

                Assert.Contains("BEGIN:VCALENDAR", calendar);
                Assert.Contains("Team meeting", calendar);
                Assert.Contains("Holiday", calendar);
            }
        }
    }
}
