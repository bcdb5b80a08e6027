// Stand-in for Aspose.Email's format conversions of MAPI items: MapiMessage <-> MailMessage,
// MapiContact saved as vCard 3.0 and MapiCalendar saved as iCalendar, written from the items' fields.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Aspose.Email.Mapi
{
    public enum ContactSaveFormat { VCard }
    public enum AppointmentSaveFormat { Ics }

    public partial class MapiMessage
    {
        /// <summary>
        /// The options argument is ignored in this stub, so ConvertAsTnef changes nothing. In
        /// Aspose.Email, setting ConvertAsTnef makes the resulting MailMessage carry the MAPI
        /// content TNEF-encoded.
        /// </summary>
        public MailMessage ToMailMessage(MailConversionOptions options)
        {
            var m = new MailMessage
            {
                Subject = Subject ?? "", Body = Body ?? "", HtmlBody = BodyHtml ?? "", Date = DeliveryTime,
                From = new MailAddress(SenderEmailAddress, SenderName),
                To = MailAddressCollection.Parse(DisplayTo), CC = MailAddressCollection.Parse(DisplayCc), Bcc = MailAddressCollection.Parse(DisplayBcc)
            };
            foreach (var a in Attachments)
                m.Attachments.Add(new Attachment(new MemoryStream(a.BinaryData ?? new byte[0]), a.LongFileName ?? a.FileName ?? a.DisplayName));
            return m;
        }

        public static MapiMessage FromMailMessage(MailMessage mail)
        {
            var m = new MapiMessage
            {
                Subject = mail.Subject, SenderName = mail.From.DisplayName, SenderEmailAddress = mail.From.Address,
                DisplayTo = string.Join("; ", mail.To), DisplayCc = string.Join("; ", mail.CC), DisplayBcc = string.Join("; ", mail.Bcc),
                DeliveryTime = mail.Date, Body = mail.Body, BodyHtml = mail.HtmlBody, MessageClass = "IPM.Note"
            };
            foreach (var a in mail.Attachments)
                m.Attachments.Add(new MapiAttachment { LongFileName = a.Name, FileName = a.Name, DisplayName = a.Name, BinaryData = a.Data });
            return m;
        }
    }

    static class TextCard
    {
        internal static string Esc(string v) => (v ?? "").Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");

        // writes the lines that have a value, folded at 75 characters, CRLF-ended
        internal static void Write(string path, params string[] lines)
        {
            var sb = new StringBuilder();
            foreach (var l in lines.Where(l => l != null))
            {
                var s = l; int n = 75;
                while (s.Length > n) { sb.Append(s, 0, n).Append("\r\n "); s = s.Substring(n); n = 74; }
                sb.Append(s).Append("\r\n");
            }
            File.WriteAllText(path, sb.ToString());
        }

        internal static string Line(string name, params string[] values) =>
            values.All(v => string.IsNullOrEmpty(v)) ? null : name + ":" + string.Join(";", values.Select(Esc));
    }

    public partial class MapiContact
    {
        public void Save(string path, ContactSaveFormat format)
        {
            var n = NameInfo; var e = ElectronicAddresses; var t = Telephones; var pa = PhysicalAddresses; var w = ProfessionalInfo;
            TextCard.Write(path, "BEGIN:VCARD", "VERSION:3.0",
                "N:" + string.Join(";", new[] { n.Surname, n.GivenName, n.MiddleName, n.DisplayNamePrefix, n.Generation }.Select(TextCard.Esc)),
                "FN:" + TextCard.Esc(n.DisplayName),
                TextCard.Line("ORG", w.CompanyName, w.DepartmentName), TextCard.Line("TITLE", w.Title),
                TextCard.Line("EMAIL;TYPE=INTERNET", e.Email1.EmailAddress),
                TextCard.Line("TEL;TYPE=WORK,VOICE", t.BusinessTelephoneNumber), TextCard.Line("TEL;TYPE=HOME,VOICE", t.HomeTelephoneNumber),
                TextCard.Line("TEL;TYPE=CELL", t.MobileTelephoneNumber),
                TextCard.Line("TEL;TYPE=WORK,FAX", e.BusinessFax.FaxNumber), TextCard.Line("TEL;TYPE=HOME,FAX", e.HomeFax.FaxNumber),
                TextCard.Line("ADR;TYPE=HOME", "", "", pa.HomeAddress.Street, pa.HomeAddress.City, pa.HomeAddress.StateOrProvince, pa.HomeAddress.PostalCode, pa.HomeAddress.Country),
                TextCard.Line("ADR;TYPE=WORK", "", "", pa.WorkAddress.Street, pa.WorkAddress.City, pa.WorkAddress.StateOrProvince, pa.WorkAddress.PostalCode, pa.WorkAddress.Country),
                TextCard.Line("URL", PersonalInfo.BusinessHomePage), TextCard.Line("NOTE", PersonalInfo.Notes),
                "END:VCARD");
        }
    }

    public partial class MapiCalendar
    {
        public void Save(string path, AppointmentSaveFormat format)
        {
            // all-day events as dates; times as they are held (UTC marked Z, others floating)
            Func<DateTime, string> d = v => IsAllDay ? ";VALUE=DATE:" + v.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : ":" + v.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture) + (v.Kind == DateTimeKind.Utc ? "Z" : "");
            TextCard.Write(path, "BEGIN:VCALENDAR", "VERSION:2.0", "PRODID:-//Aspose.Email stand-in//EN", "BEGIN:VEVENT",
                "UID:" + Guid.NewGuid(), "DTSTAMP:" + DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'"), "DTSTART" + d(StartDate), "DTEND" + d(EndDate),
                TextCard.Line("SUMMARY", Subject), TextCard.Line("LOCATION", Location), TextCard.Line("DESCRIPTION", Body),
                "END:VEVENT", "END:VCALENDAR");
        }
    }
}
