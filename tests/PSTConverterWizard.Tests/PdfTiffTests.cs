// Destinations 5 (PDF through wkhtmltopdf and iTextSharp) and 9 (TIFF through MailPrinter), run from
// the wizard's start on the example store, with the written files opened and checked.
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using iTextSharp.text.pdf;
using Xunit;

namespace PSTConverterWizard.Tests
{
    public class PdfTiffTests
    {
        // a poppler-utils tool's output
        static string Poppler(string tool, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo(tool, args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(info))
            {
                string text = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return text;
            }
        }

        [Fact]
        public void PdfPerMailHasTextAttachmentAndWatermark()
        {
            string[] pdfs = Directory.GetFiles(WizardHarness.Export(5), "*.pdf", SearchOption.AllDirectories);
            Assert.Equal(7, pdfs.Length);
            string report = pdfs.Single(f => Path.GetFileName(f) == "Quarterly report12733" + "1" + "12736" + "3" + "12736" + "2024.pdf");
            string text = Poppler("pdftotext", "\"" + report + "\" -");
            Assert.Contains("Quarterly report", text);
            Assert.Contains("ann@example.org", text);
            Assert.Contains("the report is attached", text);
            Assert.Contains("report.txt", Poppler("pdfdetach", "-list \"" + report + "\""));
            string saved = Path.Combine(Path.GetDirectoryName(report), "saved.txt");
            Poppler("pdfdetach", "-save 1 -o \"" + saved + "\" \"" + report + "\"");
            Assert.Equal("Q1 sales: 120\n", File.ReadAllText(saved));
            // the trial watermark on every page of every PDF
            foreach (string pdf in pdfs)
            {
                PdfReader reader = new PdfReader(pdf);
                for (int i = 1; i <= reader.NumberOfPages; i++)
                    Assert.Contains("(Aspose.Email 21.8)", Encoding.ASCII.GetString(reader.GetPageContent(i)));
            }
        }

        [Fact]
        public void TiffPerMailShowsHeaderAndBody()
        {
            string dir = WizardHarness.Export(9);
            // the files that start as a little-endian TIFF (the attachment is saved beside them)
            string[] tiffs = Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => File.ReadAllBytes(f).Take(4).SequenceEqual(new byte[] { 0x49, 0x49, 42, 0 })).ToArray();
            Assert.Equal(7, tiffs.Length);
            using (Image image = Image.FromFile(tiffs.Single(f => Path.GetFileName(f).StartsWith("Quarterly report"))))
            {
                Assert.Equal(new Size(1240, 1754), image.Size);
                Assert.Equal(1, image.GetFrameCount(FrameDimension.Page));
                // six lines of text drawn: From, Sent, To, Cc, Subject and the body
                Bitmap page = new Bitmap(image);
                bool[] ink = Enumerable.Range(0, page.Height).Select(y => Enumerable.Range(0, page.Width).Any(x => page.GetPixel(x, y).R < 128)).ToArray();
                Assert.Equal(6, Enumerable.Range(1, ink.Length - 1).Count(y => ink[y] && !ink[y - 1]));
            }
        }
    }
}
