using System;
using System.IO;
using System.Linq;
using AddinExpress.MSO;
using VMOLibrary.MAPIHelper;
using VMOLibrary.Servers;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMO.Tests
{
    /// <summary>
    /// Composing, recording, marking and sending a voice message in the host example
    /// (stubs/OutlookHost) on the sample mailbox with Alice's server on the stand-in server.
    /// </summary>
    public class ComposeJobTests : IClassFixture<VoicemailServerFixture>
    {
        private readonly string m_Host, m_ServerMailbox;
        /// <summary>
        /// A new folder for each test instance, so the played-file counts include only this test's
        /// files.
        /// </summary>
        private readonly string m_Played = TestPaths.NewTempDir();
        private readonly string m_Microphone = Path.Combine(TestPaths.Root, "samples", "mailbox", "server", "record.wav");

        public ComposeJobTests(VoicemailServerFixture server)
        {
            m_Host = server.Host;
            m_ServerMailbox = server.Mailbox;
            TestEnvironment.Ensure();
            Environment.SetEnvironmentVariable("VMO_SOUND_OUT_DIR", m_Played);
        }

        private void Run(Action<OutlookHost.Host> job)
        {
            HostSetup.Run(m_Host, job);
        }

        private static ADXRibbonDropDown DropDown(OutlookHost.Host host, string caption)
        {
            // One caption can match several controls; Single with IsAvailable picks the drop-down
            // usable in the current window and throws unless exactly one is.
            return host.Module.FindControls(caption).OfType<ADXRibbonDropDown>().Single(host.Module.IsAvailable);
        }

        [Fact]
        public void NewVoiceMessageOpensOnTheVoiceServersAccount()
        {
            Run(host =>
            {
                // Execute returns a confirmation string, and comparing it shows the host handled
                // the shortcut.
                Assert.Equal("pressed Ctrl+Shift+M", host.Execute("key Ctrl+Shift+M"));
                Assert.Equal("Voice Message", ComposeSetup.Pane<VMOAddIn.AudioPane>(host).Text);
                Outlook.MailItem item = host.CurrentItem;
                Assert.Equal(ServerSetup.Account, item.SendUsingAccount.DisplayName);
                Assert.True(Servers.Instance.IsAVoiceMail(item));

                // The ribbon button of an open message does the same.
                host.Execute("open 1");
                // Opening a message makes it the current item, so the new voice message must be a
                // different item from the first.
                Assert.Equal("clicked New Voice Message", host.Execute("click New Voice Message"));
                ComposeSetup.Pane<VMOAddIn.AudioPane>(host);
                Assert.NotSame(item, host.CurrentItem);
                Assert.True(Servers.Instance.IsAVoiceMail(host.CurrentItem));
            });
        }

        [Fact]
        public void MicrophoneRecordingIsAttachedPlaysBackAndIsReplacedOnlyWhenConfirmed()
        {
            Run(host =>
            {
                host.Execute("key Ctrl+Shift+M");
                VMOAddIn.AudioPane pane = ComposeSetup.Pane<VMOAddIn.AudioPane>(host);
                // At 8000 samples per second, a 1500 ms recording must keep at least one second
                // and can't exceed the sample file.
                short[] recording = ComposeSetup.Record(host, 1500);
                short[] microphone = AudioSetup.Samples(m_Microphone);
                Assert.InRange(recording.Length, 8000, microphone.Length);
                // Capture replays the microphone file from its start, so the recording is a prefix
                // of it.
                Assert.Equal(microphone.Take(recording.Length), recording);

                // Counts the files already played, such as prompts, so the wait below reacts only
                // to the new playback.
                int beeps = AudioSetup.Played(m_Played).Length;
                host.Execute("press Play");
                Assert.True(UiThread.PumpUntil(() => AudioSetup.Played(m_Played).Length > beeps));
                Assert.True(UiThread.PumpUntil(() => !pane.GetAudioControl().IsPlaying));
                // The newest played file is the playback and must match the recording sample for
                // sample.
                Assert.Equal(recording, AudioSetup.Samples(AudioSetup.Played(m_Played).Last()));

                // Answering No to the replace prompt must leave recording off and the attached
                // audio unchanged.
                Assert.Equal(ComposeSetup.Text("ReplaceRecording"), ComposeSetup.Answer(host, "No", () => host.Execute("press Record")));
                Assert.False(pane.GetAudioControl().IsRecording);
                Assert.Equal(recording, ComposeSetup.Recording(host.CurrentItem));
            });
        }

        [Fact]
        public void DeviceDropDownsRefuseWhatTheServerKindForbidsAndThePhoneRecords()
        {
            Run(host =>
            {
                host.Execute("key Ctrl+Shift+M");
                VMOAddIn.AudioPane pane = ComposeSetup.Pane<VMOAddIn.AudioPane>(host);
                // Connection 8.5 IMAP (Restricted): no phone playback of a local recording.
                Assert.Equal(ComposeSetup.Text("PlaybackDeviceCannotBeSetToPhoneUnlessRecordDeviceIsPhone"),
                    ComposeSetup.Answer(host, "OK", () => host.Execute("pick Playback Phone")));
                Assert.Equal(0, DropDown(host, "Playback").SelectedItemIndex);

                // Once recording uses the phone, phone playback is accepted, and moving recording
                // back to the first entry is then refused.
                Assert.Equal("picked Phone", host.Execute("pick Recording Phone"));
                Assert.Equal("Telephone", pane.GetAudioControl().RecordDevice.Name);
                host.Execute("pick Playback Phone");
                Assert.Equal("Telephone", pane.GetAudioControl().PlaybackDevice.Name);
                Assert.Equal(ComposeSetup.Text("IfPlaybackDeviceIsPhoneRecordDeviceMustBePhone"),
                    ComposeSetup.Answer(host, "OK", () => host.Execute("pick Recording 0")));
                Assert.Equal("Telephone", pane.GetAudioControl().RecordDevice.Name);

                // The server calls the phone and records; the recording is downloaded into the mail.
                host.Execute("press Record");
                short[] recording = null;
                // The UI thread is pumped until the server's recording appears in the item; the
                // assignment inside the condition keeps it for the comparison.
                Assert.True(UiThread.PumpUntil(() => (recording = ComposeSetup.Recording(host.CurrentItem)) != null));
                // The downloaded audio is the server's record.wav, not the microphone sample.
                Assert.Equal(AudioSetup.Samples(Path.Combine(m_ServerMailbox, "server", "record.wav")), recording);
            });
        }

        [Fact]
        public void PhonePlaybackOfALocalRecordingIsRefusedAndThePaneStaysUsable()
        {
            Run(host =>
            {
                host.Execute("key Ctrl+Shift+M");
                ComposeSetup.Pane<VMOAddIn.AudioPane>(host);
                // A local recording exists before both devices are switched to the phone, which is
                // accepted; only pressing Play is then refused.
                ComposeSetup.Record(host, 1000);
                host.Execute("pick Recording Phone");
                host.Execute("pick Playback Phone");

                Assert.Equal(ComposeSetup.Text("PlaybackDeviceCannotBeSetToPhoneToPlaybackLocalAudio"), ComposeSetup.Answer(host, "OK", () => host.Execute("press Play")));
                // Record still brings up its replace prompt, which shows the pane keeps working
                // after the refusal.
                Assert.Equal(ComposeSetup.Text("ReplaceRecording"), ComposeSetup.Answer(host, "No", () => host.Execute("press Record")));
            });
        }

        [Fact]
        public void VoiceMessageToggleTurnsADraftIntoAVoiceMessageAndBackAskingFirst()
        {
            Run(host =>
            {
                host.Execute("new");
                var toggle = host.Module.FindControls("Voice Message").OfType<ADXRibbonButton>().Single();
                // The toggle is not available at once after new, so the UI is pumped until it is.
                Assert.True(UiThread.PumpUntil(() => host.Module.IsAvailable(toggle)));
                Outlook.MailItem item = host.CurrentItem;
                Assert.False(Servers.Instance.IsAVoiceMail(item));

                Assert.Equal("clicked Voice Message", host.Execute("click Voice Message"));
                Assert.True(Servers.Instance.IsAVoiceMail(item));
                Assert.Equal(ServerSetup.Account, item.SendUsingAccount.DisplayName);
                ComposeSetup.Pane<VMOAddIn.AudioPane>(host);
                ComposeSetup.Record(host, 1000);

                // Demoting a draft that has a recording asks first; Yes unpresses the toggle and
                // removes the recording from the item.
                Assert.Equal(ComposeSetup.Text("DemoteAVoiceMessage"), ComposeSetup.Answer(host, "Yes", () => host.Execute("click Voice Message")));
                Assert.False(toggle.Pressed);
                Assert.Null(ComposeSetup.Recording(item));
            });
        }

        [Fact]
        public void SecureAndPrivateMarkTheMessage()
        {
            Run(host =>
            {
                host.Execute("key Ctrl+Shift+M");
                VMOAddIn.AudioPane pane = ComposeSetup.Pane<VMOAddIn.AudioPane>(host);
                Outlook.MailItem item = host.CurrentItem;
                BaseServer server = Servers.Instance.Default();

                // Private sets the Outlook sensitivity, while Secure is a server property of the
                // item that a second click clears; with both set, the pane caption names both.
                host.Execute("click Mark Private");
                Assert.Equal(Outlook.OlSensitivity.olPrivate, item.Sensitivity);
                host.Execute("click Mark Secure");
                Assert.True(server.isSecureMessage(item));
                Assert.Equal("Private Secure Voice Message", pane.Text);
                host.Execute("click Mark Secure");
                Assert.False(server.isSecureMessage(item));
            });
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        public void SecureForcedOrForbiddenByTheServerHidesItsButton(int requireSecureMessages, bool secure)
        {
            string users = Path.Combine(m_ServerMailbox, "server", "users.txt");
            string sample = File.ReadAllText(users);
            // Replaces the value 2 in the sample user's line with the test parameter: 1 expects
            // secure forced, 0 expects it forbidden.
            File.WriteAllText(users, sample.Replace("alice|secret|1001|2|", "alice|secret|1001|" + requireSecureMessages + "|"));
            try
            {
                Run(host =>
                {
                    host.Execute("key Ctrl+Shift+M");
                    ComposeSetup.Pane<VMOAddIn.AudioPane>(host);
                    var button = host.Module.FindControls("Mark Secure").OfType<ADXRibbonButton>().Single();
                    // In both cases the Mark Secure button is unavailable; its pressed state and
                    // the item's secure flag follow the parameter.
                    Assert.False(host.Module.IsAvailable(button));
                    Assert.Equal(secure, button.Pressed);
                    Assert.Equal(secure, Servers.Instance.Default().isSecureMessage(host.CurrentItem));
                });
            }
            finally
            {
                // The original text is written back even when an assertion fails, so the other
                // tests see the sample user.
                File.WriteAllText(users, sample);
            }
        }

        [Fact]
        public void VoiceMessageIsSentThroughOutlookWithItsRecording()
        {
            Run(host =>
            {
                host.Execute("key Ctrl+Shift+M");
                ComposeSetup.Pane<VMOAddIn.AudioPane>(host);
                host.Execute("to bob@example.com");
                short[] recording = ComposeSetup.Record(host, 1000);

                Assert.Equal("sent", host.Execute("send"));

                // Outlook collections are 1-based, so Items[1] is the first item in Sent Items.
                Outlook.MailItem sent = (Outlook.MailItem)host.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail).Items[1];
                Assert.Equal(recording, ComposeSetup.Recording(sent));
                Assert.Equal(ServerSetup.Account, sent.SenderName);
                Assert.True(Servers.Instance.IsAVoiceMail(sent));
            });
        }

        [Fact]
        public void SecureVoiceMessageIsSentThroughTheServerAndTheOutlookCopyDropped()
        {
            string inbox = Path.Combine(m_ServerMailbox, "Inbox");
            // Directories in the server inbox before sending; NewFolders returns those added by
            // the send, and exactly one is expected.
            string[] before = Directory.GetDirectories(inbox);
            Run(host =>
            {
                host.Execute("key Ctrl+Shift+M");
                ComposeSetup.Pane<VMOAddIn.AudioPane>(host);
                host.Execute("to bob@example.com");
                short[] recording = ComposeSetup.Record(host, 1000);
                host.Execute("click Mark Secure");

                host.Execute("send");

                string message = ComposeSetup.NewFolders(inbox, before).Single();
                // The server's stored message carries the secure header set to 1, and its audio
                // equals the recording.
                Assert.Contains("X-CalranexUnity-Secure: 1", File.ReadAllText(Path.Combine(message, "message.txt")));
                Assert.Equal(recording, ComposeSetup.ServerAudio(m_ServerMailbox, message));
                // None of these four Outlook folders may keep a copy of the message sent through
                // the server.
                foreach (var folder in new[] { Outlook.OlDefaultFolders.olFolderDrafts, Outlook.OlDefaultFolders.olFolderOutbox,
                    Outlook.OlDefaultFolders.olFolderSentMail, Outlook.OlDefaultFolders.olFolderDeletedItems })
                    Assert.Equal(0, host.Application.Session.GetDefaultFolder(folder).Items.Count);
            });
        }

        [Fact]
        public void MessageWhoseSecureSendFailedOrWasCancelledCanBeSentAgain()
        {
            string users = Path.Combine(m_ServerMailbox, "server", "users.txt");
            string sample = File.ReadAllText(users);
            Run(host =>
            {
                host.Execute("key Ctrl+Shift+M");
                ComposeSetup.Pane<VMOAddIn.AudioPane>(host);
                Outlook.MailItem item = host.CurrentItem;
                host.Execute("to bob@example.com");
                ComposeSetup.Record(host, 1000);
                host.Execute("click Mark Secure");

                // The server refuses the secure send: Alice's send quota is exceeded.
                File.WriteAllText(users, sample.Replace("Alice Example|false|", "Alice Example|true|"));
                try
                {
                    // Only the text before the first '{' is matched, because the message shown has
                    // its placeholder filled in.
                    string failed = ComposeSetup.Text("FailedToSendSecureMessage").Split('{')[0];
                    HostSetup.Act(host, "send", HostSetup.Until(() => host.Execute("show").Contains(failed)), "press OK");
                    Assert.False(item.Sent);

                    // Sent again, the user cancels while the server still takes the message: it
                    // waits for users.txt, a pipe here, and takes the message once the pipe is filled.
                    Func<FileStream> pipe = VoicemailServerFixture.Pipe(users);
                    string sending = ComposeSetup.Text("SendingSecureMessageInProcess");
                    // The wait needs pipe() to return a stream, so the server is blocked on
                    // users.txt when Cancel is pressed.
                    HostSetup.Act(host, "send", HostSetup.Until(() => pipe() != null && host.Execute("show").Contains(sending)), "press Cancel");
                    // A regular sample file is put back at the path for later reads, while the
                    // writer below still fills the pipe that is already open.
                    File.Delete(users);
                    File.WriteAllText(users, sample);
                    using (var writer = new StreamWriter(pipe()))
                        writer.Write(sample);
                    // The server took the message despite Cancel, so the item gets the sent-by-API
                    // property set to true, yet it stays unsent.
                    Assert.True(UiThread.PumpUntil(() => MAPIHelper.GetMAPINamedProp(item, "X-CalranexUnity-VMO-Sent-By-Api") == "true"));
                }
                finally
                {
                    // Restored again in case an assertion failed while the pipe stood in for the
                    // file.
                    File.Delete(users);
                    File.WriteAllText(users, sample);
                }
                Assert.False(item.Sent);

                // A second click clears Secure, so send goes through Outlook and the item is
                // marked sent.
                host.Execute("click Mark Secure");
                host.Execute("send");
                Assert.True(item.Sent);
            });
        }

        [Fact]
        public void SendWithoutRecordingIsRefusedAndClosingAnUnsentSecureMessageWarns()
        {
            Run(host =>
            {
                host.Execute("key Ctrl+Shift+M");
                ComposeSetup.Pane<VMOAddIn.AudioPane>(host);
                Outlook.MailItem item = host.CurrentItem;
                host.Execute("to bob@example.com");

                // Send with no recording is refused with a message, and the item stays unsent.
                Assert.Equal(ComposeSetup.Text("VoiceMessageHasNoRecording"), ComposeSetup.Answer(host, "OK", () => host.Execute("send")));
                Assert.False(item.Sent);

                host.Execute("click Mark Secure");
                // Closing an unsent secure message warns first; Cancel keeps the same item open.
                Assert.Equal(ComposeSetup.Text("CloseWindowWillLoseSecureMessage"), ComposeSetup.Answer(host, "Cancel", () => host.Execute("close")));
                Assert.Same(item, host.CurrentItem);
            });
        }

        [Fact]
        public void SendWhileRecordingIsRefused()
        {
            Run(host =>
            {
                // A forward needs no recording of its own, so only the recording under way stops it.
                host.Execute("select 3");
                host.Execute("forward");
                ComposeSetup.Pane<VMOAddIn.AudioPane>(host);
                Outlook.MailItem item = host.CurrentItem;
                host.Execute("to carol@example.com");
                // Recording is left running so that send meets it; Stop at the end ends it before
                // the host is closed.
                host.Execute("press Record");

                // A send during recording is refused with this message, and the item is not sent.
                Assert.Equal(ComposeSetup.Text("MessageIsStillRecordedOrDownloaded"), ComposeSetup.Answer(host, "OK", () => host.Execute("send")));
                Assert.False(item.Sent);
                host.Execute("press Stop");
            });
        }
    }
}
