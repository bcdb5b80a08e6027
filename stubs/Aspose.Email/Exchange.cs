// Stands in for Aspose.Email's Exchange Web Services client (no Exchange server here): the mailbox is
// a directory on this machine, a folder per created folder, an .eml per message, a .vcf per contact and
// an .ics per appointment. The url (file: URL or path) names the root, the user name a mailbox under it.
using System;
using System.IO;
using Aspose.Email.Calendar;
using Aspose.Email.Mapi;

namespace Aspose.Email.Clients.Exchange
{
    public class ExchangeMailboxInfo
    {
        public string RootUri;
    }

    public class ExchangeFolderInfo
    {
        public string Uri;
        public string RootUri;
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public interface IEWSClient
    {
        ExchangeMailboxInfo GetMailboxInfo();
        ExchangeFolderInfo CreateFolder(string parentUri, string name);
        ExchangeFolderInfo CreateFolder(string parentUri, string name, object permissions, string containerClass);
        void AppendMessage(string folderUri, MailMessage message);
        string CreateContact(MapiContact contact);
        string CreateAppointment(Appointment appointment, string folderUri);
    }

    public class EWSClient : IEWSClient
    {
        string mailbox;

        // The password is kept beside the mailbox on first use and must match afterwards.
        public static IEWSClient GetEWSClient(string url, string user, string password)
        {
            string root = url.StartsWith("file:") ? new Uri(url).LocalPath : url;
            string passwordFile = Path.Combine(root, user + ".password");
            if (!File.Exists(passwordFile))
            {
                Directory.CreateDirectory(root);
                File.WriteAllText(passwordFile, password);
            }
            else if (File.ReadAllText(passwordFile) != password)
                throw new UnauthorizedAccessException("The password does not match mailbox " + user);
            EWSClient client = new EWSClient();
            client.mailbox = Directory.CreateDirectory(Path.Combine(root, user)).FullName;
            return client;
        }

        public ExchangeMailboxInfo GetMailboxInfo()
        {
            return new ExchangeMailboxInfo { RootUri = mailbox };
        }

        public ExchangeFolderInfo CreateFolder(string parentUri, string name)
        {
            string uri = Directory.CreateDirectory(Path.Combine(parentUri, name)).FullName;
            return new ExchangeFolderInfo { Uri = uri, RootUri = uri };
        }

        public ExchangeFolderInfo CreateFolder(string parentUri, string name, object permissions, string containerClass)
        {
            return CreateFolder(parentUri, name);
        }

        // Items are numbered within their folder.
        static string NewItem(string folderUri, string extension)
        {
            return Path.Combine(folderUri, (Directory.GetFiles(folderUri).Length + 1) + extension);
        }

        public void AppendMessage(string folderUri, MailMessage message)
        {
            message.Save(NewItem(folderUri, ".eml"), SaveOptions.DefaultEml);
        }

        // A contact goes to the mailbox's own contacts folder.
        public string CreateContact(MapiContact contact)
        {
            string path = NewItem(CreateFolder(mailbox, "Contacts").Uri, ".vcf");
            contact.Save(path, ContactSaveFormat.VCard);
            return path;
        }

        public string CreateAppointment(Appointment appointment, string folderUri)
        {
            string path = NewItem(folderUri, ".ics");
            appointment.Save(path, AppointmentSaveFormat.Ics);
            return path;
        }
    }
}
