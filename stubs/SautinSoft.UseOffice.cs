// Stands in for SautinSoft.UseOffice, which converts through an installed Microsoft Word. Here the
// HTML page's text becomes paragraphs of a .docx (DocumentFormat.OpenXml), an RTF document or plain text.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace SautinSoft
{
    public class UseOffice
    {
        public enum eDirection { HTML_to_DOCX, HTML_to_DOC, HTML_to_TEXT }

        // The library's own unlock key; not needed here.
        public string Serial;

        // 0: Word is there and started (4 would mean no Word on the machine).
        public int InitWord()
        {
            return 0;
        }

        public void CloseWord()
        {
        }

        public int ConvertFile(string source, string target, eDirection direction)
        {
            string[] lines = PageText(File.ReadAllText(source));
            using (FileStream stream = File.Create(target))
            {
                if (direction == eDirection.HTML_to_DOCX)
                {
                    using (WordprocessingDocument doc = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                        doc.AddMainDocumentPart().Document = new Document(new Body(lines.Select(l =>
                            new Paragraph(new Run(new Text(l) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve })))));
                }
                else
                {
                    string text = direction == eDirection.HTML_to_TEXT ? string.Join("\r\n", lines) + "\r\n" : Rtf(lines);
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            return 0;
        }

        // The text a browser shows: no head, scripts or styles, one line per block, entities decoded.
        static string[] PageText(string html)
        {
            const RegexOptions o = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            html = Regex.Replace(html, @"<(head|script|style)\b.*?</\1\s*>", "", o);
            html = Regex.Replace(html, @"<pre\b.*?</pre\s*>", m => m.Value.Replace("\n", "<br>"), o);
            html = Regex.Replace(html, @"\s+", " ");
            html = Regex.Replace(html, @"<(br|p|div|tr|li|h\d|table)\b[^>]*>|</(p|div|tr|li|h\d|table|pre)\s*>", "\n", o);
            html = Regex.Replace(html, @"</t[dh]\s*>", " ", o);
            html = WebUtility.HtmlDecode(Regex.Replace(html, @"<[^>]*>", ""));
            return html.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
        }

        static string Rtf(string[] lines)
        {
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Calibri;}}\f0\fs22" + "\r\n");
            foreach (string line in lines)
            {
                foreach (char c in line)
                {
                    if (c == '\\' || c == '{' || c == '}')
                        rtf.Append('\\').Append(c);
                    else if (c > 127)
                        rtf.Append(@"\u").Append((short)c).Append('?');
                    else
                        rtf.Append(c);
                }
                rtf.Append("\\par\r\n");
            }
            return rtf.Append('}').ToString();
        }
    }
}
