// Stand-in for SautinSoft's PdfVision (not served): renders the HTML file to PDF through Debian's
// wkhtmltopdf (see NReco.PdfGenerator.cs). The library's Serial is accepted and ignored.
namespace SautinSoft
{
    public class PdfVision
    {
        public string Serial { get; set; }
        public PdfVisionPageStyle PageStyle { get; } = new PdfVisionPageStyle();

        // 0 when the PDF was written, the renderer's exit code otherwise.
        public int ConvertHtmlFileToPDFFile(string htmlFile, string pdfFile)
        {
            return NReco.PdfGenerator.HtmlToPdfConverter.Run(htmlFile, pdfFile);
        }
    }

    public class PdfVisionPageStyle
    {
        public PdfVisionPageSize PageSize { get; } = new PdfVisionPageSize();
    }

    public class PdfVisionPageSize
    {
        // The renderer sizes its pages itself.
        public void Auto() { }
    }
}
