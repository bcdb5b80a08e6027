// Stands in for Aspose.Email's IMAP client (Aspose.Email.Clients.Imap.ImapClient): hands on to MailKit.
// The settings PSTWIZARD_IMAP_HOST and PSTWIZARD_IMAP_PORT point every host the code names at that
// server instead; with them the server's own (self-signed) certificate is accepted.
using System;
using MailKit;
using MailKit.Security;

namespace Aspose.Email.Clients
{
    public enum SecurityOptions { SSLAuto }
}

namespace Aspose.Email.Clients.Imap
{
    public class ImapClient : IDisposable
    {
        readonly MailKit.Net.Imap.ImapClient client = new MailKit.Net.Imap.ImapClient();

        /// <summary>Connects (TLS from the start, as on the code's port 993) and logs in; a refused login throws here.</summary>
        public ImapClient(string host, int port, string user, string password)
        {
            string setHost = Environment.GetEnvironmentVariable("PSTWIZARD_IMAP_HOST");
            if (!string.IsNullOrEmpty(setHost))
            {
                host = setHost;
                port = int.Parse(Environment.GetEnvironmentVariable("PSTWIZARD_IMAP_PORT") ?? port.ToString());
                client.ServerCertificateValidationCallback = (s, c, chain, e) => true;
            }
            client.Connect(host, port, SecureSocketOptions.SslOnConnect);
            client.Authenticate(user, password);
        }

        public int Timeout { get { return client.Timeout; } set { client.Timeout = value; } }

        public SecurityOptions SecurityOptions { get; set; }

        public bool ExistFolder(string name)
        {
            try
            {
                client.GetFolder(name);
                return true;
            }
            catch (FolderNotFoundException)
            {
                return false;
            }
        }

        /// <summary>Creates the folder under its parent (the name's part before the server's separator).</summary>
        public void CreateFolder(string name)
        {
            FolderNamespace personal = client.PersonalNamespaces[0];
            int cut = name.LastIndexOf(personal.DirectorySeparator);
            IMailFolder parent = cut < 0 ? client.GetFolder(personal) : client.GetFolder(name.Substring(0, cut));
            parent.Create(name.Substring(cut + 1), true);
        }

        public void SelectFolder(string name)
        {
            client.GetFolder(name).Open(FolderAccess.ReadWrite);
        }

        /// <summary>Appends the message's MIME form to the folder; gives its new UID as text.</summary>
        public string AppendMessage(string folder, MailMessage message)
        {
            UniqueId? uid = client.GetFolder(folder).Append(message.ToMime());
            return uid.ToString();
        }

        public void Dispose()
        {
            if (client.IsConnected)
                client.Disconnect(true);
            client.Dispose();
        }
    }
}
