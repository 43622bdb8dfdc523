using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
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

        /// <summary>
        /// Carries out the steps on this UI thread as a person would, the way the host example
        /// reads its commands: a host command (its answers are returned in the order the commands
        /// end), or a condition to wait for. A command that opens a dialog ends when the dialog
        /// closes; after a second the next steps act in the dialog meanwhile.
        /// </summary>
        public static List<string> Act(OutlookHost.Host host, params object[] steps)
        {
            var said = new List<string>();
            var posted = new List<IAsyncResult>();
            var ui = new Control();
            ui.CreateControl();
            // Under Mono a dialog's loop sees that its dialog closed only after a window message
            // (an invoke runs inside the loop's wait): a repaint ends it before the next step.
            Action repaint = () =>
            {
                ui.Invoke(new Action(() => Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList().ForEach(f => f.Invalidate())));
                Thread.Sleep(50);
            };
            var person = new Thread(() =>
            {
                foreach (object step in steps)
                {
                    Func<bool> until = step as Func<bool>;
                    while (until != null && !(bool)ui.Invoke(until))
                        repaint();
                    if (until != null)
                        continue;
                    IAsyncResult command = ui.BeginInvoke(new Action(() =>
                    {
                        try { said.Add(host.Execute((string)step)); }
                        catch (Exception ex) { said.Add("failed: " + ex); }
                    }));
                    lock (posted)
                        posted.Add(command);
                    command.AsyncWaitHandle.WaitOne(1000);
                    for (int i = 0; i < 3; i++)
                        repaint();
                }
            });
            person.Start();
            bool finished = UiThread.PumpUntil(() =>
            {
                lock (posted)
                    return !person.IsAlive && posted.All(c => c.IsCompleted);
            }, 60000);
            ui.Dispose();
            Assert.True(finished, "steps left undone after: " + string.Join(" | ", said));
            return said;
        }

        public static Func<bool> Until(Func<bool> condition)
        {
            return condition;
        }
    }
}
