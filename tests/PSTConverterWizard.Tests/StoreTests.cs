// Destination 4 (a new store) through the wizard, read back from the store files it writes.
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace PSTConverterWizard.Tests
{
    /// <summary>
    /// These tests cover destination 4, which copies ticked folders into a new store file. The
    /// stores are XML, so the results are read back with LINQ to XML.
    /// </summary>
    public class StoreTests
    {
        /// <summary>Each folder below the root as path=item count.</summary>
        static string[] Folders(XDocument store)
        {
            // Skip(1) drops the outermost folder, and each path is built from the folder's
            // ancestors with the outermost skipped again. The count is of the folder's own items
            // only, not its subfolders', so a folder holding only subfolders shows =0.
            return store.Descendants("folder").Skip(1)
                .Select(f => string.Join("/", f.AncestorsAndSelf("folder").Reverse().Skip(1).Select(a => (string)a.Attribute("name"))) + "=" + f.Elements("item").Count())
                .ToArray();
        }

        static XElement Item(XDocument store, string subject)
        {
            // First, not Single, is used because the same subject can occur in several copied
            // stores.
            return store.Descendants("item").First(i => (string)i.Element("Subject") == subject);
        }

        /// <summary>
        /// The two stores are identical except for their file names, so their copies in the output
        /// differ only by source name.
        /// </summary>
        internal static string[] TwoStores(string dir)
        {
            string first = WizardHarness.CopyData("example.pst", dir);
            string second = Path.Combine(dir, "second.pst");
            File.Copy(first, second);
            return new[] { first, second };
        }

        [Fact]
        public void TickedFoldersOfTwoStoresGoToOneNewStore()
        {
            string dir = WizardHarness.NewFolder();
            string output = Path.Combine(dir, "out.pst");
            using (WizardHarness h = new WizardHarness())
            {
                // Only nodes whose text starts with Inbox are ticked, so Contacts and Calendar are
                // left out of the new store.
                h.Convert(4, output, TwoStores(dir), "Inbox");
                // Exactly one message box is expected, and it names the output path with
                // backslashes.
                Assert.Equal(new[] { "Mail messages are converted into new .pst file at Mbox file(s) location.\n\nPath: " + output.Replace('/', '\\') }, h.Messages);
            }

            XDocument store = XDocument.Load(output);
            Assert.Equal(output.Replace('/', '\\'), (string)store.Root.Attribute("name"));
            // Each source store is a subfolder; its root folder (unnamed) shows under its label key.
            Assert.Equal(new[] { "example=0", "example/13932=0", "example/13932/Inbox=2", "example/13932/Inbox/Projects=1",
                "second=0", "second/13932=0", "second/13932/Inbox=2", "second/13932/Inbox/Projects=1" }, Folders(store));
            XElement report = Item(store, "Quarterly report");
            Assert.Equal("Bob Stone <bob@example.org>", (string)report.Element("DisplayTo"));
            // The attachment is kept as base64 text in the item's attachment element.
            Assert.Equal("UTEgc2FsZXM6IDEyMAo=", (string)report.Element("attachment"));
            Assert.Contains("<b>noon</b>", (string)Item(store, "Lunch on Friday").Element("BodyHtml"));

            // The new store opens in the tree again.
            using (WizardHarness h = new WizardHarness())
            {
                // Reopening the written store in a new wizard checks that the tree can load the
                // output it produced.
                h.AddStores(output);
                h.Next();
                string[] labels = h.Ui(() => WizardHarness.AllNodes(h.Get<TreeView>("folderTree").Nodes).Select(n => n.FullPath).ToArray());
                Assert.Contains(labels, l => l.EndsWith("\\out.pst\\1393213941013946\\second13941013946\\1393213941013946\\Inbox13941213946\\Projects13941113946"));
            }
        }

        [Fact]
        public void ASourceThatFailsIsReportedAndTheOthersAreCopied()
        {
            string dir = WizardHarness.NewFolder();
            string broken = Path.Combine(dir, "broken.pst");
            // Text that is not a store makes this source fail while the other source still runs.
            File.WriteAllText(broken, "not a store");
            string output = Path.Combine(dir, "out.pst");
            using (WizardHarness h = new WizardHarness())
            {
                h.Convert(4, output, new[] { broken, WizardHarness.CopyData("example.pst", dir) });
                Assert.Equal(2, h.Messages.Count);
                // The failed source's report comes first and starts with its path in backslash
                // form.
                Assert.StartsWith(broken.Replace('/', '\\') + "\n\n", h.Messages[0]);
            }
            // The second source's Inbox is still copied in full after the first source fails.
            Assert.Contains("example/13932/Inbox=2", Folders(XDocument.Load(output)));
        }

        [Fact]
        public void SplitGivesEachSourceStoreItsOwnNewStore()
        {
            string dir = WizardHarness.NewFolder();
            string output = Path.Combine(dir, "out.pst");
            using (WizardHarness h = new WizardHarness())
            {
                h.AddStores(TwoStores(dir));
                h.Next();
                h.Tick();
                h.Next();
                h.ChooseDestination(4, output);
                // Splitting is turned on through the check box on the UI thread, after the
                // destination is chosen.
                h.Ui(() => h.Get<CheckBox>("splitBySizeCheckBox").Checked = true);
                h.Run();
            }

            // With splitting on, no file is written under the plain output name; each source gets
            // a file with its name and _0 added.
            Assert.False(File.Exists(output));
            foreach (string name in new[] { "example_0", "second_0" })
            {
                XDocument store = XDocument.Load(Path.Combine(dir, "out_" + name + ".pst"));
                Assert.Equal(output.Replace('/', '\\') + "_" + name, (string)store.Root.Attribute("name"));
                // Every folder of each source is copied when no names are given to Tick.
                Assert.Equal(new[] { "13932=0", "13932/Inbox=2", "13932/Inbox/Projects=1", "13932/Contacts=2", "13932/Calendar=2" }, Folders(store));
                Assert.Equal("Ann", (string)Item(store, "Ann Lee").Element("NameInfo.GivenName"));
                Assert.Equal("2024-03-05T10:00:00", (string)Item(store, "Team meeting").Element("StartDate"));
            }
        }

        [Fact]
        public void TrialCopiesTwentyFiveItemsOfAFolder()
        {
            string dir = WizardHarness.NewFolder();
            string source = Path.Combine(dir, "big.pst");
            // The store is written with 30 mails in its Inbox.
            new XDocument(new XElement("store", new XElement("folder", new XAttribute("name", ""),
                new XElement("folder", new XAttribute("name", "Inbox"), new XAttribute("class", "IPF.Note"),
                    Enumerable.Range(1, 30).Select(i => new XElement("item", new XAttribute("class", "IPM.Note"),
                        new XElement("Subject", "m" + i), new XElement("SenderEmailAddress", "ann@example.org"))))))).Save(source);
            string output = Path.Combine(dir, "out.pst");
            using (WizardHarness h = new WizardHarness())
                h.Convert(4, output, new[] { source });

            // Only 25 of the 30 mails reach the new store.
            Assert.Equal(new[] { "big=0", "big/13932=0", "big/13932/Inbox=25" }, Folders(XDocument.Load(output)));
        }
    }
}
