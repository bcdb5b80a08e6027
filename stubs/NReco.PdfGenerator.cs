// Stand-in for NReco.PdfGenerator's HtmlToPdfConverter (not served): hands the HTML file on to
// Debian's wkhtmltopdf.
using System;
using System.Diagnostics;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        // Renders htmlFilePath to outputPdfFilePath; the cover page is not used by the callers.
        public void GeneratePdfFromFile(string htmlFilePath, string coverHtml, string outputPdfFilePath)
        {
            if (Run(htmlFilePath, outputPdfFilePath) != 0)
                throw new Exception("wkhtmltopdf failed");
        }

        // Runs wkhtmltopdf and gives its exit code; it needs '/' separators.
        internal static int Run(string html, string pdf)
        {
            ProcessStartInfo info = new ProcessStartInfo("wkhtmltopdf",
                "--quiet \"" + html.Replace('\\', '/') + "\" \"" + pdf.Replace('\\', '/') + "\"");
            info.UseShellExecute = false;
            using (Process p = Process.Start(info))
            {
                p.WaitForExit();
                return p.ExitCode;
            }
        }
    }
}
