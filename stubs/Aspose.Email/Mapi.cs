// Stand-in for Aspose.Email.Mapi (a paid library): the items a store carries. In the store file an
// item is <item class="IPM.Note|IPM.Contact|IPM.Appointment"> with one element per property
// (Subject, SenderName, SenderEmailAddress, DisplayTo/Cc/Bcc, DeliveryTime, Body, BodyHtml), contact
// and calendar fields by their path (NameInfo.GivenName, StartDate, ...) and
// <attachment name="..">base64</attachment>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Aspose.Email.Mapi
{
    public interface IMapiMessageItem { }

    public partial class MapiMessage
    {
        public string Subject { get; set; }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string DisplayTo { get; set; }
        public string DisplayCc { get; set; }
        public string DisplayBcc { get; set; }
        public DateTime DeliveryTime { get; set; }
        public string Body { get; set; }
        public string BodyHtml { get; set; } = "";
        public string MessageClass { get; set; } = "IPM.Note";
        public MapiAttachmentCollection Attachments { get; } = new MapiAttachmentCollection();
        /// <summary>Contact and calendar fields by path, e.g. "NameInfo.GivenName", "StartDate".</summary>
        internal Dictionary<string, string> ItemFields = new Dictionary<string, string>();

        static readonly string[] Fields = { "Subject", "SenderName", "SenderEmailAddress", "DisplayTo", "DisplayCc", "DisplayBcc", "DeliveryTime", "Body", "BodyHtml" };

        /// <summary>A MapiContact or MapiCalendar by MessageClass, filled from the item's fields; otherwise null.</summary>
        public IMapiMessageItem ToMapiMessageItem()
        {
            // Only the IPM.Contact and IPM.Appointment classes are turned into items here, so an
            // IPM.Task or IPM.StickyNote item gives null in this stub. Aspose.Email converts those
            // to MapiTask and MapiNote.
            IMapiMessageItem item = null;
            if (MessageClass.StartsWith("IPM.Contact"))
            {
                var c = new MapiContact();
                c.NameInfo.DisplayName = Subject;
                c.PersonalInfo.Notes = Body;
                item = c;
            }
            else if (MessageClass.StartsWith("IPM.Appointment"))
                item = new MapiCalendar { Subject = Subject, Body = Body };
            if (item != null)
                foreach (var kv in ItemFields) Set(item, kv.Key, kv.Value);
            return item;
        }

        /// <summary>Sets the property at a dotted path from its text; false when there is none.</summary>
        internal static bool Set(object o, string path, string value)
        {
            string[] parts = path.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                var p = o.GetType().GetProperty(parts[i]);
                if (p == null) return false;
                if (i < parts.Length - 1) { o = p.GetValue(o); continue; }
                Type t = p.PropertyType;
                p.SetValue(o, t == typeof(string[]) ? value.Split(';') : t.IsEnum ? Enum.Parse(t, value)
                    : Convert.ChangeType(value, t, CultureInfo.InvariantCulture));
            }
            return true;
        }

        internal static MapiMessage FromXml(XElement x)
        {
            var m = new MapiMessage { MessageClass = (string)x.Attribute("class") ?? "IPM.Note" };
            foreach (var e in x.Elements())
            {
                string n = e.Name.LocalName;
                if (n == "attachment")
                {
                    string name = (string)e.Attribute("name");
                    m.Attachments.Add(new MapiAttachment { LongFileName = name, FileName = name, DisplayName = name, BinaryData = Convert.FromBase64String(e.Value) });
                }
                else if (Fields.Contains(n)) Set(m, n, e.Value);
                else m.ItemFields[n] = e.Value;
            }
            return m;
        }

        internal XElement ToXml()
        {
            var x = new XElement("item", new XAttribute("class", MessageClass ?? "IPM.Note"));
            foreach (string n in Fields)
            {
                object v = GetType().GetProperty(n).GetValue(this);
                if (v is DateTime) v = ((DateTime)v).ToString("s");
                if (!string.IsNullOrEmpty((string)v)) x.Add(new XElement(n, v));
            }
            foreach (var kv in ItemFields) x.Add(new XElement(kv.Key, kv.Value));
            foreach (var a in Attachments)
                x.Add(new XElement("attachment", new XAttribute("name", a.LongFileName ?? a.FileName ?? a.DisplayName ?? ""), Convert.ToBase64String(a.BinaryData ?? new byte[0])));
            return x;
        }
    }

    public partial class MapiAttachment
    {
        public string LongFileName { get; set; }
        public string FileName { get; set; }
        public string DisplayName { get; set; }
        public byte[] BinaryData { get; set; }
        public void Save(string path) { File.WriteAllBytes(path, BinaryData ?? new byte[0]); }
    }

    public partial class MapiAttachmentCollection : List<MapiAttachment> { }

    public partial class MapiCalendar : IMapiMessageItem
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public string Location { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsAllDay { get; set; }
        public bool ReminderSet { get; set; }
        public string ReminderFileParameter { get; set; }
        public string Billing { get; set; }
        public string[] Categories { get; set; }
        public string Mileage { get; set; }
    }

    public partial class MapiContact : IMapiMessageItem
    {
        public MapiContactNameInfo NameInfo { get; } = new MapiContactNameInfo();
        public MapiContactProfessionalInfo ProfessionalInfo { get; } = new MapiContactProfessionalInfo();
        public MapiContactPhysicalAddresses PhysicalAddresses { get; } = new MapiContactPhysicalAddresses();
        public MapiContactElectronicAddresses ElectronicAddresses { get; } = new MapiContactElectronicAddresses();
        public MapiContactTelephones Telephones { get; } = new MapiContactTelephones();
        public MapiContactPersonalInfo PersonalInfo { get; } = new MapiContactPersonalInfo();
    }

    public class MapiContactNameInfo
    {
        public string DisplayName { get; set; }
        public string DisplayNamePrefix { get; set; }
        public string GivenName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string Generation { get; set; }
    }

    public class MapiContactProfessionalInfo
    {
        public string CompanyName { get; set; }
        public string DepartmentName { get; set; }
        public string Title { get; set; }
    }

    public class MapiContactPhysicalAddresses
    {
        public MapiContactAddress WorkAddress { get; } = new MapiContactAddress();
        public MapiContactAddress HomeAddress { get; } = new MapiContactAddress();
    }

    public class MapiContactAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string StateOrProvince { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }

    public class MapiContactElectronicAddresses
    {
        public MapiContactElectronicAddress Email1 { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress BusinessFax { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress HomeFax { get; } = new MapiContactElectronicAddress();
    }

    public class MapiContactElectronicAddress
    {
        public string EmailAddress { get; set; }
        public string FaxNumber { get; set; }
    }

    public class MapiContactTelephones
    {
        public string BusinessTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
    }

    public enum MapiContactGender { Unspecified, Female, Male }

    public class MapiContactPersonalInfo
    {
        public MapiContactGender Gender { get; set; }
        public string Notes { get; set; }
        public string BusinessHomePage { get; set; }
    }
}
