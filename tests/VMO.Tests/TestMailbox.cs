using System.IO;
using OutlookStandIn;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMO.Tests
{
    /// <summary>A mailbox folder for the Outlook stand-in, made by a test.</summary>
    internal class TestMailbox
    {
        public readonly string Folder = TestPaths.NewTempDir();

        public TestMailbox(string accounts)
        {
            File.WriteAllText(Path.Combine(Folder, "accounts.txt"), accounts);
        }

        public string AddMessage(string folder, string name, string headers, params string[] attachments)
        {
            string dir = Path.Combine(Folder, folder, name);
            Directory.CreateDirectory(dir);
            // The blank line separates the headers from a body that names the message, so each
            // message's body differs from the others.
            File.WriteAllText(Path.Combine(dir, "message.txt"), headers + "\n\nBody of " + name + "\n");
            foreach (string attachment in attachments)
                File.Copy(attachment, Path.Combine(dir, Path.GetFileName(attachment)));
            return dir;
        }

        public Outlook.Application Load()
        {
            OutlookMapi.MapiStandIn.Install();
            return Mailbox.Load(Folder);
        }

        public static Outlook.MailItem Inbox(Outlook.Application app, int index)
        {
            // Outlook's Items collection counts from 1, so index 1 is the first inbox message.
            return (Outlook.MailItem)app.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).Items[index];
        }
    }
}
