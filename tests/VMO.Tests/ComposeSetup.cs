using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using VMOAddIn;
using VMOLibrary.Servers;
using VMOLibrary.Utils;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMO.Tests
{
    /// <summary>
    /// Composing voice messages in the host example (HostSetup.Run): the compose window's audio pane,
    /// the message boxes a job brings up, and the recording a mail carries.
    /// </summary>
    internal static class ComposeSetup
    {
        /// <summary>
        /// The pane of the active window (the open message's, else the main window's), once shown and,
        /// for an audio pane, set up with its server.
        /// </summary>
        public static T Pane<T>(OutlookHost.Host host) where T : AddinExpress.OL.ADXOlForm
        {
            T pane = null;
            Assert.True(UiThread.PumpUntil(() => (pane = Application.OpenForms.OfType<T>().FirstOrDefault(p => p.Visible &&
                ReferenceEquals(p.InspectorObj ?? p.ExplorerObj, (object)host.Application.ActiveInspector() ?? host.Application.ActiveExplorer()) &&
                (!(p is AudioPane) || (p as AudioPane).GetAudioControl().Server != null))) != null));
            // The window sets its ribbon and pane up from a timer (250 ms).
            UiThread.PumpUntil(() => false, 600);
            return pane;
        }

        /// <summary>
        /// Does action, answers the message box it brings up with button and returns the box's text
        /// (null: no box), as a person does through the host's show and press.
        /// </summary>
        public static string Answer(OutlookHost.Host host, string button, Action action)
        {
            string text = null;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                string shown = host.Execute("show");
                if (shown.StartsWith("text: ") && text == null)
                {
                    text = shown.Substring(6);
                    host.Execute("press " + button);
                }
            };
            timer.Start();
            action();
            UiThread.PumpUntil(() => text != null, 5000);
            timer.Stop();
            return text;
        }

        public static string Text(string key)
        {
            return LanguageUtils.GetSafeLocalizedString(key);
        }

        /// <summary>Records on the active window's audio pane for about milliseconds; returns the recording the mail then carries.</summary>
        public static short[] Record(OutlookHost.Host host, int milliseconds)
        {
            Outlook.MailItem item = host.CurrentItem;
            Assert.Equal("pressed Record", host.Execute("press Record"));
            UiThread.PumpUntil(() => false, milliseconds);
            host.Execute("press Stop");
            short[] recording = null;
            Assert.True(UiThread.PumpUntil(() => (recording = Recording(item)) != null), "no recording was attached");
            return recording;
        }

        /// <summary>The samples of the mail's VoiceMessage.wav attachment (null: none).</summary>
        public static short[] Recording(Outlook.MailItem item)
        {
            Outlook.Attachment wav = item.Attachments.Cast<Outlook.Attachment>().FirstOrDefault(a => a.FileName == "VoiceMessage.wav");
            if (wav == null)
                return null;
            string file = Path.Combine(TestPaths.NewTempDir(), "VoiceMessage.wav");
            wav.SaveAsFile(file);
            return AudioSetup.Samples(file);
        }

        /// <summary>The samples of a secure message the stand-in server stored (its message folder ends with the audio's id).</summary>
        public static short[] ServerAudio(string serverMailbox, string messageFolder)
        {
            string id = Path.GetFileName(messageFolder).Split('-').Last();
            return AudioSetup.Samples(Directory.GetFiles(Path.Combine(serverMailbox, "server", "audio"), id + "*.wav").Single());
        }

        /// <summary>The folders that appeared under folder since before.</summary>
        public static string[] NewFolders(string folder, string[] before)
        {
            return Directory.Exists(folder) ? Directory.GetDirectories(folder).Except(before).ToArray() : new string[0];
        }
    }
}
