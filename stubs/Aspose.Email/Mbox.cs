// Stand-in for Aspose.Email's MboxrdStorageWriter: writes messages as mboxrd (a From_ line per message,
// body lines matching ^>*From quoted with one more '>'), each message serialized by MimeKit.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
    public class MboxrdStorageWriter : IDisposable
    {
        readonly Stream stream;
        public MboxrdStorageWriter(string path, bool leaveOpen) : this(File.Create(path), leaveOpen) { }
        public MboxrdStorageWriter(Stream stream, bool leaveOpen) { this.stream = stream; }

        public void WriteMessage(MailMessage message)
        {
            var mem = new MemoryStream();
            message.ToMime().WriteTo(new FormatOptions { NewLineFormat = NewLineFormat.Unix }, mem);
            var text = Regex.Replace(Encoding.UTF8.GetString(mem.ToArray()), "^(>*From )", ">$1", RegexOptions.Multiline);
            var from = message.From.Address.Length > 0 ? message.From.Address : "MAILER-DAEMON";
            var bytes = Encoding.UTF8.GetBytes("From " + from + " " + message.Date.ToUniversalTime().ToString("ddd MMM d HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture) + "\n" + text.TrimEnd('\n') + "\n\n");
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        public void Dispose() { stream.Dispose(); }
    }
}
