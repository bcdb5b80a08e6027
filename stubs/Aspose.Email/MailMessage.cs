// Stand-in for Aspose.Email's MailMessage (paid library): a message held as fields, written and read
// through MimeKit (.eml, MHTML), MsgKit (.msg) and MsgReader (reading .msg back); HTML is a plain page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Aspose.Email.Mail { internal static class _Ns { } }

namespace Aspose.Email
{
    public class MailAddress
    {
        public string DisplayName, Address;
        public MailAddress(string address, string displayName = "") { Address = address ?? ""; DisplayName = displayName ?? ""; }
        internal MailboxAddress ToMime() => new MailboxAddress(DisplayName, Address);
        public override string ToString() => DisplayName.Length == 0 ? Address : ToMime().ToString();
    }

    public class MailAddressCollection : List<MailAddress>
    {
        // "Ann <ann@x.org>; bob@y.org" (the MAPI display lists) or a MIME address list
        internal static MailAddressCollection Parse(string text)
        {
            var list = new MailAddressCollection();
            foreach (var part in (text ?? "").Split(';'))
                if (part.Trim().Length > 0 && InternetAddressList.TryParse(part, out var parsed))
                    foreach (var m in parsed.Mailboxes) list.Add(new MailAddress(m.Address, m.Name));
            return list;
        }
        public override string ToString() => string.Join(", ", this.Select(a => a.ToString()));
    }

    public class Attachment
    {
        public string Name;
        public System.Net.Mime.ContentType ContentType;
        internal byte[] Data;
        public Attachment(Stream contentStream, string name)
        {
            var ms = new MemoryStream(); contentStream.CopyTo(ms); Data = ms.ToArray();
            Name = name; ContentType = new System.Net.Mime.ContentType(MimeTypes.GetMimeType(name)) { Name = name };
        }
        public Stream ContentStream => new MemoryStream(Data);
        public void Save(string path) => File.WriteAllBytes(path, Data);
    }

    public class AttachmentCollection : List<Attachment> { }

    public class LinkedResource : Attachment
    {
        public string ContentId;
        public LinkedResource(Stream contentStream, string name) : base(contentStream, name) { }
    }

    public class LinkedResourceCollection : List<LinkedResource> { }

    public class SaveOptions
    {
        internal readonly int Kind;
        SaveOptions(int kind) { Kind = kind; }
        public static readonly SaveOptions DefaultMsgUnicode = new SaveOptions(0), DefaultEml = new SaveOptions(1),
            DefaultHtml = new SaveOptions(2), DefaultMhtml = new SaveOptions(3);
    }

    public class MailConversionOptions
    {
        public bool ConvertAsTnef;
    }

    public class MailMessage
    {
        public string Subject = "", Body = "", HtmlBody = "";
        public MailAddress From = new MailAddress("");
        public MailAddressCollection To = new MailAddressCollection(), CC = new MailAddressCollection(), Bcc = new MailAddressCollection();
        public DateTime Date;
        public AttachmentCollection Attachments = new AttachmentCollection();
        public LinkedResourceCollection LinkedResources = new LinkedResourceCollection();

        internal MimeMessage ToMime()
        {
            var m = new MimeMessage { Subject = Subject, Date = Date == DateTime.MinValue ? DateTimeOffset.MinValue : new DateTimeOffset(Date) };
            if (From.Address.Length > 0) m.From.Add(From.ToMime());
            m.To.AddRange(To.Select(a => a.ToMime()));
            m.Cc.AddRange(CC.Select(a => a.ToMime()));
            m.Bcc.AddRange(Bcc.Select(a => a.ToMime()));
            var b = new BodyBuilder { TextBody = Body, HtmlBody = HtmlBody.Length > 0 ? HtmlBody : null };
            foreach (var r in LinkedResources) b.LinkedResources.Add(r.Name, r.Data).ContentId = r.ContentId;
            foreach (var a in Attachments) b.Attachments.Add(a.Name, a.Data);
            m.Body = b.ToMessageBody();
            return m;
        }

        // the headers and the body as one HTML page
        string HtmlPage()
        {
            Func<string, string> h = WebUtility.HtmlEncode;
            var sb = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>" + h(Subject) + "</title></head><body><table>");
            Action<string, string> row = (k, v) => { if (v.Length > 0) sb.Append("<tr><th align=\"left\">" + k + "</th><td>" + h(v) + "</td></tr>"); };
            row("From:", From.ToString()); row("Sent:", Date.ToString()); row("To:", To.ToString());
            row("Cc:", CC.ToString()); row("Bcc:", Bcc.ToString()); row("Subject:", Subject);
            row("Attachments:", string.Join("; ", Attachments.Select(a => a.Name)));
            sb.Append("</table><hr/>");
            var body = Regex.Match(HtmlBody, "<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            sb.Append(HtmlBody.Length == 0 ? "<pre>" + h(Body) + "</pre>" : body.Success ? body.Groups[1].Value : HtmlBody);
            return sb.Append("</body></html>").ToString();
        }

        public void Save(string path, SaveOptions options)
        {
            if (options.Kind == 2) { File.WriteAllText(path, HtmlPage()); return; }
            var m = ToMime();
            if (options.Kind == 3)
            {
                var related = new MultipartRelated { new TextPart("html") { Text = HtmlPage() } };
                foreach (var r in LinkedResources)
                    related.Add(new MimePart(r.ContentType.MediaType) { ContentId = r.ContentId, FileName = r.Name, Content = new MimeContent(r.ContentStream), ContentTransferEncoding = ContentEncoding.Base64 });
                m.Body = related;
            }
            if (options.Kind != 0) { m.WriteTo(path); return; }
            using (var eml = new MemoryStream())
            using (var msg = File.Create(path))
            {
                m.WriteTo(eml); eml.Position = 0;
                MsgKit.Converter.ConvertEmlToMsg(eml, msg);
            }
        }

        public static MailMessage Load(string path)
        {
            var head = new byte[4];
            using (var f = File.OpenRead(path)) f.Read(head, 0, 4);
            return head[0] == 0xD0 && head[1] == 0xCF ? FromMsg(path) : FromMime(MimeMessage.Load(path));
        }

        static MailMessage FromMime(MimeMessage m)
        {
            var r = new MailMessage { Subject = m.Subject ?? "", Date = m.Date.DateTime, Body = m.TextBody ?? "", HtmlBody = m.HtmlBody ?? "" };
            var from = m.From.Mailboxes.FirstOrDefault();
            if (from != null) r.From = new MailAddress(from.Address, from.Name);
            r.To = MailAddressCollection.Parse(m.To.ToString());
            r.CC = MailAddressCollection.Parse(m.Cc.ToString());
            r.Bcc = MailAddressCollection.Parse(m.Bcc.ToString());
            foreach (var part in m.BodyParts.OfType<MimePart>().Where(p => p.IsAttachment || p.ContentId != null))
            {
                var data = new MemoryStream(); part.Content.DecodeTo(data); data.Position = 0;
                var name = part.FileName ?? part.ContentId;
                if (part.IsAttachment) r.Attachments.Add(new Attachment(data, name));
                else r.LinkedResources.Add(new LinkedResource(data, name) { ContentId = part.ContentId });
            }
            return r;
        }

        static MailMessage FromMsg(string path)
        {
            using (var m = new MsgReader.Outlook.Storage.Message(path))
            {
                var r = new MailMessage { Subject = m.Subject ?? "", Date = m.SentOn?.DateTime ?? DateTime.MinValue, Body = m.BodyText ?? "", HtmlBody = m.BodyHtml ?? "" };
                if (m.Sender != null) r.From = new MailAddress(m.Sender.Email, m.Sender.DisplayName);
                foreach (var rc in m.Recipients)
                {
                    var a = new MailAddress(rc.Email, rc.DisplayName);
                    if (rc.Type == MsgReader.Outlook.RecipientType.Cc) r.CC.Add(a);
                    else if (rc.Type == MsgReader.Outlook.RecipientType.Bcc) r.Bcc.Add(a);
                    else r.To.Add(a);
                }
                foreach (var at in m.Attachments.OfType<MsgReader.Outlook.Storage.Attachment>())
                {
                    if (at.IsInline) r.LinkedResources.Add(new LinkedResource(new MemoryStream(at.Data), at.FileName) { ContentId = at.ContentId });
                    else r.Attachments.Add(new Attachment(new MemoryStream(at.Data), at.FileName));
                }
                return r;
            }
        }
    }
}
