// Destinations 3, 10 and 11: each mail goes through the Word stand-in; the written files are read back.
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace PSTConverterWizard.Tests
{
    /// <summary>
    /// Each test runs one destination on the Inbox of a fresh store copy, then expects exactly 3
    /// written files and reads the first mail's file back.
    /// </summary>
    public class WordTests
    {
        // Name of the first Inbox mail by file-naming choice 0 (subject, day, month, year).
        const string Report = "Quarterly report12733" + "1" + "12736" + "3" + "12736" + "2024";

        // Runs the destination on the example store's Inbox; gives the files written with the extension.
        static string[] Convert(WizardHarness harness, int destination, string extension)
        {
            // The search runs over the new folder only, so it finds nothing from other tests.
            string dir = WizardHarness.NewFolder();
            string store = WizardHarness.CopyData("example.pst", dir);
            // The last argument limits the run to the Inbox folder.
            harness.Convert(destination, dir + "/out", new[] { store }, "Inbox");
            // AllDirectories is needed because mails in Inbox subfolders are written in matching
            // subdirectories.
            return Directory.GetFiles(dir, "*" + extension, SearchOption.AllDirectories);
        }

        [Fact]
        public void TextFilePerMailWithHeadersAndBody()
        {
            using (WizardHarness h = new WizardHarness())
            {
                string[] files = Convert(h, 3, "TreeLP\t124");
                Assert.Equal(3, files.Length);
                // The first mail's file is found by its exact name: Report followed by the
                // extension.
                string[] lines = File.ReadAllLines(files.Single(f => Path.GetFileName(f) == Report + "TreeLP\t124"));
                Assert.Contains(lines, l => l.Contains("ann@example.org"));
                Assert.Contains(lines, l => l.EndsWith("Quarterly report"));
                Assert.Contains("Hello Bob, the report is attached.", lines);
                // A mail from the Projects subfolder lands under Inbox/Projects and is named by
                // the same pattern.
                Assert.Contains(files, f => f.EndsWith("/Inbox/Projects/Project kickoff12733" + "4" + "12736" + "3" + "12736" + "2024" + "TreeLP\t124"));
            }
        }

        [Fact]
        public void DocxPerMailThatOpenXmlReads()
        {
            using (WizardHarness h = new WizardHarness())
            {
                string[] files = Convert(h, 10, "TreeLP\t105");
                Assert.Equal(3, files.Length);
                // The second argument, false, opens the package read-only.
                using (WordprocessingDocument doc = WordprocessingDocument.Open(files.Single(f => Path.GetFileName(f) == Report + "TreeLP\t105"), false))
                {
                    // Takes the InnerText of each top-level paragraph in the body, so headers and
                    // body text are checked one paragraph at a time.
                    string[] paragraphs = doc.MainDocumentPart.Document.Body.Elements<DocumentFormat.OpenXml.Wordprocessing.Paragraph>().Select(p => p.InnerText).ToArray();
                    Assert.Contains(paragraphs, l => l.Contains("ann@example.org"));
                    Assert.Contains(paragraphs, l => l.EndsWith("Quarterly report"));
                    Assert.Contains("Hello Bob, the report is attached.", paragraphs);
                }
            }
        }

        [Fact]
        public void DocPerMailThatOpensAsRtf()
        {
            using (WizardHarness h = new WizardHarness())
            {
                string[] files = Convert(h, 11, "TreeLP\t106");
                Assert.Equal(3, files.Length);
                string rtf = File.ReadAllText(files.Single(f => Path.GetFileName(f) == Report + "TreeLP\t106"));
                // The .doc output is RTF text, checked by its opening control word.
                Assert.StartsWith(@"{\rtf1", rtf);
                // A RichTextBox parses the RTF into plain lines; it is created inside h.Ui like
                // the other controls.
                string[] lines = h.Ui(() => new RichTextBox { Rtf = rtf }.Lines);
                Assert.Contains(lines, l => l.Contains("ann@example.org"));
                Assert.Contains(lines, l => l.EndsWith("Quarterly report"));
                Assert.Contains("Hello Bob, the report is attached.", lines);
            }
        }
    }
}
