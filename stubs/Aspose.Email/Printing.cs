// Stand-in for Aspose.Email's MailPrinter (not served): draws the message's header lines and body
// text onto A4 pages with System.Drawing and writes them as a 1-bit multi-page TIFF (written here,
// as Mono's System.Drawing cannot add TIFF pages).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Aspose.Email.Printing
{
    [Flags]
    public enum MessageFormattingFlags { None = 0 }

    public enum PrintFormat { Tiff }

    public class MailPrinter
    {
        const int Width = 1240, Height = 1754, Margin = 100; // A4 at 150 dpi

        public MessageFormattingFlags FormattingFlags { get; set; }

        /// <summary>
        /// Every call writes a TIFF with one fixed layout: the format argument and FormattingFlags
        /// are never read, and this stub's MessageFormattingFlags has only None. Aspose's
        /// MailPrinter, by contrast, changes what it prints according to the formatting flags it is
        /// given.
        /// </summary>
        public void Print(MailMessage mail, string path, PrintFormat format)
        {
            List<string> lines = new List<string>();
            lines.Add("From: " + mail.From);
            lines.Add("Sent: " + mail.Date);
            lines.Add("To: " + mail.To);
            if (mail.CC.Count > 0)
                lines.Add("Cc: " + mail.CC);
            lines.Add("Subject: " + mail.Subject);
            lines.Add("");
            string body = mail.Body;
            if (string.IsNullOrEmpty(body))
            {
                body = Regex.Replace(mail.HtmlBody ?? "", "<(style|script|head)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                body = Regex.Replace(Regex.Replace(body, "\\s+", " "), "<(br|/p|/div|/tr)\\b[^>]*>", "\n");
                body = WebUtility.HtmlDecode(Regex.Replace(body, "<[^>]*>", ""));
            }
            lines.AddRange(body.Replace("\r", "").Split('\n'));

            List<Bitmap> pages = new List<Bitmap>();
            using (Font font = new Font(FontFamily.GenericSansSerif, 22, GraphicsUnit.Pixel))
            {
                Graphics g = null;
                float y = 0;
                foreach (string line in lines)
                {
                    string rest = line;
                    do
                    {
                        if (g == null || y + font.GetHeight(g) > Height - Margin)
                        {
                            if (g != null)
                                g.Dispose();
                            Bitmap page = new Bitmap(Width, Height);
                            page.SetResolution(150, 150);
                            pages.Add(page);
                            g = Graphics.FromImage(page);
                            g.Clear(Color.White);
                            g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                            y = Margin;
                        }
                        // the longest run of words that fits the line
                        int n = rest.Length;
                        while (n > 1 && g.MeasureString(rest.Substring(0, n), font).Width > Width - 2 * Margin)
                        {
                            int space = rest.LastIndexOf(' ', n - 2);
                            n = space > 0 ? space + 1 : n - 1;
                        }
                        g.DrawString(rest.Substring(0, n), font, Brushes.Black, Margin, y);
                        rest = rest.Substring(n);
                        y += font.GetHeight(g);
                    } while (rest.Length > 0);
                }
                g.Dispose();
            }
            WriteTiff(pages, path);
            foreach (Bitmap page in pages)
                page.Dispose();
        }

        // Baseline bilevel TIFF, uncompressed, one IFD per page (1 = white).
        static void WriteTiff(List<Bitmap> pages, string path)
        {
            int row = (Width + 7) / 8;
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write(new byte[] { 0x49, 0x49, 42, 0 });
                w.Write(8);
                foreach (Bitmap page in pages)
                {
                    long ifd = w.BaseStream.Position;
                    long data = ifd + 2 + 12 * 12 + 4 + 16;
                    bool last = page == pages[pages.Count - 1];
                    w.Write((short)12);
                    Entry(w, 256, 3, Width);
                    Entry(w, 257, 3, Height);
                    Entry(w, 258, 3, 1);
                    Entry(w, 259, 3, 1);
                    Entry(w, 262, 3, 1);
                    Entry(w, 273, 4, (int)data);
                    Entry(w, 277, 3, 1);
                    Entry(w, 278, 3, Height);
                    Entry(w, 279, 4, row * Height);
                    Entry(w, 282, 5, (int)ifd + 2 + 12 * 12 + 4);
                    Entry(w, 283, 5, (int)ifd + 2 + 12 * 12 + 12);
                    Entry(w, 296, 3, 2);
                    w.Write(last ? 0 : (int)(data + row * Height));
                    w.Write(150); w.Write(1); w.Write(150); w.Write(1);

                    BitmapData bits = page.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    byte[] argb = new byte[bits.Stride * Height];
                    Marshal.Copy(bits.Scan0, argb, 0, argb.Length);
                    page.UnlockBits(bits);
                    byte[] packed = new byte[row * Height];
                    for (int yy = 0; yy < Height; yy++)
                        for (int x = 0; x < Width; x++)
                            if (argb[yy * bits.Stride + x * 4 + 1] >= 128)
                                packed[yy * row + x / 8] |= (byte)(0x80 >> (x % 8));
                    w.Write(packed);
                }
            }
        }

        static void Entry(BinaryWriter w, short tag, short type, int value)
        {
            w.Write(tag);
            w.Write(type);
            w.Write(1);
            if (type == 3)
            {
                w.Write((short)value);
                w.Write((short)0);
            }
            else
                w.Write(value);
        }
    }
}
