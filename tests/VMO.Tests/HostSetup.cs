using System;
using System.IO;
using Microsoft.Win32;
using VMOLibrary.Servers;
using Xunit;

namespace VMO.Tests
{
    /// <summary>
    /// The add-in started in the host example (stubs/OutlookHost) on a fresh copy of the sample
    /// mailbox.
    /// </summary>
    internal static class HostSetup
    {
        public static string SampleMailbox()
        {
            string mailbox = Path.Combine(TestPaths.NewTempDir(), "mailbox");
            VoicemailServerFixture.CopyFolder(Path.Combine(TestPaths.Root, "samples", "mailbox"), mailbox);
            return mailbox;
        }

        /// <summary>
        /// Runs job on a UI thread of its own with the add-in started on a copy of the sample mailbox
        /// (first changed by prepare), one of Alice's accounts ("Alice Voicemail" unless told)
        /// linked to the stand-in server at serverHost as the server kind type and connected, and Ctrl+Shift+M as the New Voice Message hot key (as in samples/registry).
        /// The add-in is disconnected afterwards, so that none of its windows acts in a later test.
        /// </summary>
        public static void Run(string serverHost, Action<OutlookHost.Host> job, Action<string> prepare = null,
            string type = Servers.SERVER_TYPE_CONNECTION_8_5_INT, string account = ServerSetup.Account)
        {
            UiThread.Run(() =>
            {
                string mailbox = SampleMailbox();
                if (prepare != null)
                    prepare(mailbox);
                ServerSetup.StartLibrary(mailbox);
                ServerSetup.Configure(serverHost, type, account);
                Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Calranex Systems\ViewMail for Outlook\VoiceMailHotKey").SetValue("VoiceMailHotKey", "Ctrl+Shift+M");
                var host = new OutlookHost.Host(mailbox);
                try
                {
                    // Once connected, the server's settings arrive and the panes are set up again.
                    bool settled = false;
                    Servers.Instance.ServerHasChanged += (s, e) => settled = true;
                    Assert.True(UiThread.PumpUntil(() => settled && Servers.Instance.Default().State == ServerState.Connected));
                    job(host);
                }
                finally
                {
                    host.Module.Disconnect();
                }
            });
        }
    }
}
