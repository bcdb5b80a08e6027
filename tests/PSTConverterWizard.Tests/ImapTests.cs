// Destination 21 (IMAP upload) from the wizard's start on the example store, against the loopback
// dovecot server that tests/dovecot/start.sh starts (the settings point the code's hosts at it).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using MimeKit;
using Xunit;

namespace PSTConverterWizard.Tests
{
    public sealed class LoopbackImap : IDisposable
    {
        public const string User = "pstuser", Password = "pst-secret";
        public readonly int Port;
        readonly string dir;

        public LoopbackImap()
        {
            // Port 0 lets the system pick a free loopback port. The listener is stopped at once so
            // that dovecot can bind the same port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // The script gets the port and 900 as arguments and prints the server's working
            // directory on standard output.
            Process start = Process.Start(new ProcessStartInfo("bash", Path.Combine(WizardHarness.Root, "tests", "dovecot", "start.sh") + " " + Port + " 900")
                { UseShellExecute = false, RedirectStandardOutput = true });
            // Standard output is read to its end before WaitForExit, so a full output pipe cannot
            // keep the script from exiting.
            dir = start.StandardOutput.ReadToEnd().Trim();
            start.WaitForExit();
            Assert.Equal(0, start.ExitCode);
            // These variables point the wizard's IMAP upload at this server for every later test
            // in the process.
            Environment.SetEnvironmentVariable("PSTWIZARD_IMAP_HOST", "127.0.0.1");
            Environment.SetEnvironmentVariable("PSTWIZARD_IMAP_PORT", Port.ToString());
        }

        public ImapClient Open()
        {
            // The callback returns true for every certificate, so the TLS connection succeeds
            // whatever certificate dovecot presents.
            ImapClient client = new ImapClient { ServerCertificateValidationCallback = (s, c, ch, e) => true };
            client.Connect("127.0.0.1", Port, SecureSocketOptions.SslOnConnect);
            client.Authenticate(User, Password);
            return client;
        }

        public void Dispose()
        {
            // The master pid file under dir/run names the process to stop. After the kill, the
            // loop waits up to 100 times 100 ms, 10 s in all, for dir to disappear, and then
            // returns either way.
            string pid = File.ReadAllText(Path.Combine(dir, "run", "master.pid")).Trim();
            Process.Start("kill", pid).WaitForExit();
            for (int i = 0; i < 100 && Directory.Exists(dir); i++)
                System.Threading.Thread.Sleep(100);
        }
    }

    /// <summary>
    /// xUnit creates one LoopbackImap for all tests of this class and disposes it after the last
    /// one, so both tests share one server.
    /// </summary>
    public class ImapTests : IClassFixture<LoopbackImap>
    {
        readonly LoopbackImap server;

        public ImapTests(LoopbackImap server)
        {
            this.server = server;
        }

        // the whole run with the test user's name and this password; gives the store's remote folder
        static string Upload(WizardHarness h, string password)
        {
            h.AddStores(WizardHarness.CopyData("example.pst", WizardHarness.NewFolder()));
            h.Next();
            h.Tick();
            h.Next();
            h.ChooseDestination(21, null);
            h.Ui(() =>
            {
                h.Get<TextBox>("nameTextBox").Text = LoopbackImap.User;
                h.Get<TextBox>("extraTextBox").Text = password;
            });
            h.Run();
            // The remote top folder name is the output path box's text, then the string of entry
            // 13537, then the store name example.
            return h.Get<TextBox>("outputPathBox").Text + LocalizedStrings.StringTable.GetString(13537) + "example";
        }

        [Fact]
        public void UploadLeavesOneFolderPerSourceFolderWithItsMails()
        {
            string top;
            using (WizardHarness h = new WizardHarness())
            {
                top = Upload(h, LoopbackImap.Password);
                Assert.StartsWith("13128", h.Messages.Last());
            }
            // The store's folders sit under the top folder in a folder named by entry 13932, with
            // backslash separating levels in these names.
            string root = top + "\\" + LocalizedStrings.StringTable.GetString(13932);
            using (ImapClient client = server.Open())
            {
                // All personal folders, subscribed or not, listed by full name.
                string[] names = client.GetFolders(client.PersonalNamespaces[0]).Select(f => f.FullName).ToArray();
                Assert.Contains(top, names);
                Assert.Contains(root + "\\Contacts", names);

                IMailFolder inbox = client.GetFolder(root + "\\Inbox");
                inbox.Open(FolderAccess.ReadOnly);
                Assert.Equal(2, inbox.Count);
                // The report is picked by subject rather than by index, since the order on the
                // server is not asserted.
                MimeMessage report = Enumerable.Range(0, 2).Select(i => inbox.GetMessage(i)).Single(m => m.Subject == "Quarterly report");
                Assert.Equal("ann@example.org", report.From.Mailboxes.Single().Address);
                Assert.Contains("the report is attached", report.TextBody);
                MimePart attachment = report.Attachments.OfType<MimePart>().Single();
                Assert.Equal("report.txt", attachment.FileName);
                MemoryStream data = new MemoryStream();
                attachment.Content.DecodeTo(data);
                // TrimEnd drops any trailing line break the attachment's text carries.
                Assert.Equal("Q1 sales: 120", System.Text.Encoding.UTF8.GetString(data.ToArray()).TrimEnd());

                IMailFolder projects = client.GetFolder(root + "\\Inbox\\Projects");
                projects.Open(FolderAccess.ReadOnly);
                // Projects holds the subfolder's one mail, at index 0.
                Assert.Equal("Project kickoff", projects.GetMessage(0).Subject);
            }
        }

        [Fact]
        public void WrongPasswordEndsWithTheLoginError()
        {
            using (WizardHarness h = new WizardHarness())
            {
                Upload(h, "wrong");
                // The run ends with this single message, so no success message follows the failed
                // login.
                Assert.Equal(new[] { "Authentication failed." }, h.Messages);
            }
        }
    }
}
