// Destination 15 (Exchange Web Services upload) from the wizard's start on the example store,
// read back from the mailbox directory that PSTWIZARD_EWS_URL names (the Exchange stand-in's root).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MimeKit;
using Xunit;

namespace PSTConverterWizard.Tests
{
    public class ExchangeTests
    {
        static string[] Read(string folder, string pattern)
        {
            // Contents come in file-name order, so tests can rely on the first card or event.
            return Directory.GetFiles(folder, pattern).OrderBy(f => f).Select(File.ReadAllText).ToArray();
        }

        // the whole run of destination 15 into the mailbox of ann under root; gives the boxes shown
        static List<string> Upload(string root)
        {
            // The variable stays set for the whole test process, so each Upload call points at its
            // own root.
            Environment.SetEnvironmentVariable("PSTWIZARD_EWS_URL", new Uri(root).AbsoluteUri);
            using (WizardHarness h = new WizardHarness())
            {
                h.AddStores(WizardHarness.CopyData("example.pst", WizardHarness.NewFolder()));
                h.Next();
                h.Tick();
                h.Next();
                h.ChooseDestination(15, null);
                // ann names the mailbox and secret is its password; the refusal test stores a
                // different password for ann beforehand.
                h.Ui(() => { h.Get<TextBox>("nameTextBox").Text = "ann"; h.Get<TextBox>("extraTextBox").Text = "secret"; });
                h.Run();
                // Copied to a list before the harness is disposed.
                return h.Messages.ToList();
            }
        }

        [Fact]
        public void TickedFoldersGoToTheMailbox()
        {
            string root = Path.Combine(WizardHarness.NewFolder(), "ews");
            // A last message starting with 13128 marks a finished run; the refused run ends with
            // the password error instead.
            Assert.StartsWith("13128", Upload(root).Last());

            // the store's folder, and in it one folder per ticked source folder
            string mailbox = Path.Combine(root, "ann");
            // Exactly one directory in the mailbox may end with example; Assert.Single fails on
            // zero or several.
            string store = Assert.Single(Directory.GetDirectories(mailbox, "*example"));
            string folder = Path.Combine(store, "example.pst_13932");
            // Each ticked source folder becomes a sibling directory of folder with its path joined
            // by underscores. For example, Inbox/Projects gives example.pst_13932_Inbox_Projects,
            // and cutting folder's length off leaves _Inbox_Projects. Contacts are absent from
            // this list.
            Assert.Equal(new[] { "_Calendar", "_Inbox", "_Inbox_Projects" },
                Directory.GetDirectories(store, "example.pst_13932_*").Select(d => d.Substring(folder.Length)).OrderBy(n => n));

            string[] inbox = Directory.GetFiles(folder + "_Inbox", "*.eml").OrderBy(f => f).ToArray();
            // The assertion fixes the order by file name, so inbox[0] is the report, the mail that
            // carries report.txt.
            Assert.Equal(new[] { "Quarterly report", "Lunch on Friday" }, inbox.Select(f => MimeMessage.Load(f).Subject));
            Assert.Equal("report.txt", MimeMessage.Load(inbox[0]).Attachments.Single().ContentDisposition.FileName);
            Assert.Equal("Project kickoff", MimeMessage.Load(Directory.GetFiles(folder + "_Inbox_Projects").Single()).Subject);

            string[] events = Read(folder + "_Calendar", "*.ics");
            Assert.Equal(2, events.Length);
            Assert.All(events, e => Assert.StartsWith("BEGIN:VCALENDAR", e));
            // events[0] is the first calendar file by name.
            Assert.Contains("SUMMARY:Team meeting", events[0]);

            // contacts go to the mailbox's own contacts folder
            string[] cards = Read(Path.Combine(mailbox, "Contacts"), "*.vcf");
            Assert.Equal(2, cards.Length);
            Assert.All(cards, c => Assert.StartsWith("BEGIN:VCARD", c));
            Assert.Contains("FN:Ann Lee", cards[0]);
        }

        [Fact]
        public void AnotherPasswordIsRefused()
        {
            string root = WizardHarness.NewFolder();
            // A stored password for ann that differs from the one Upload types, so the run must be
            // refused.
            File.WriteAllText(Path.Combine(root, "ann.password"), "other");
            Assert.Equal("The password does not match mailbox ann", Upload(root).Last());
            // A refused run leaves no mailbox directory behind.
            Assert.False(Directory.Exists(Path.Combine(root, "ann")));
        }
    }
}
