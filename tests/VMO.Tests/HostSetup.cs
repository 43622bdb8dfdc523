using System.IO;
using VMOLibrary.Servers;

namespace VMO.Tests
{
    /// <summary>
    /// The add-in started in the host example (stubs/OutlookHost) on a fresh copy of the sample
    /// mailbox; call on a UI thread (UiThread.Run).
    /// </summary>
    internal static class HostSetup
    {
        public static string SampleMailbox()
        {
            string mailbox = Path.Combine(TestPaths.NewTempDir(), "mailbox");
            VoicemailServerFixture.CopyFolder(Path.Combine(TestPaths.Root, "samples", "mailbox"), mailbox);
            return mailbox;
        }

        /// <summary>Starts the add-in with "Alice Voicemail" linked to the stand-in server and connected.</summary>
        public static OutlookHost.Host StartWithServer(string serverHost, string type = Servers.SERVER_TYPE_CONNECTION_8_5_INT)
        {
            string mailbox = SampleMailbox();
            ServerSetup.StartLibrary(mailbox);
            ServerSetup.Configure(serverHost, type);
            var host = new OutlookHost.Host(mailbox);
            UiThread.PumpUntil(() => Servers.Instance.Default().State == ServerState.Connected);
            return host;
        }
    }
}
