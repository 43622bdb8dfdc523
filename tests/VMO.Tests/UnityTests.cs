using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VMOLibrary.Audio;
using VMOLibrary.MAPIHelper;
using VMOLibrary.Servers;
using VMOLibrary.Utils;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMO.Tests
{
    /// <summary>
    /// The Unity kinds for the sample mailbox's Exchange account, against the stand-in server over
    /// https: testing the account, playing over the phone, playing attachments on the computer.
    /// </summary>
    public class UnityTests : IClassFixture<HttpsServerFixture>
    {
        private const string Exchange = "Alice Exchange";
        private readonly HttpsServerFixture m_Fixture;
        private Outlook.Application m_App;

        public UnityTests(HttpsServerFixture fixture)
        {
            m_Fixture = fixture;
        }

        /// <summary>
        /// Links "Alice Exchange" to a Unity kind the way the settings are saved, then starts the
        /// library again as the add-in does, so the server is read back from the registry and connected.
        /// </summary>
        private BaseServer UnityServer(string type)
        {
            // Configure must come after StartLibrary and before CreateInstance, or the new
            // instance would not find the saved Unity settings for the account.
            m_App = ServerSetup.StartLibrary(m_Fixture.Mailbox);
            ServerSetup.Configure(m_Fixture.Host, type, Exchange);
            Servers.CreateInstance(m_App, AccountUtil.ProfileName);
            BaseServer server = Servers.Instance.GetServerByAccount(Exchange);
            // The library connects the server in the background; the test goes on once it has.
            Assert.True(UiThread.PumpUntil(() => server.State == ServerState.Connected));
            return server;
        }

        [Fact]
        public void Unity8TestAccountSettingsChecksThePassword()
        {
            BaseServer server = UnityServer(Servers.SERVER_TYPE_UNITY_8);

            Assert.Equal(ServerError.None, server.TestAccountSettings());

            // Only the password differs between the two checks, so the Unauthorized result must
            // come from the server refusing that password.
            server.Password = "wrong";
            Assert.Equal(ServerError.Unauthorized, server.TestAccountSettings());
        }

        [Fact]
        public void Unity7PlaysTheMessageOverThePhoneIntoTheCall()
        {
            BaseServer server = UnityServer(Servers.SERVER_TYPE_UNITY_7);
            var item = (Outlook.MailItem)m_App.Session.GetItemFromID("voice-1234567");
            server.AudioDevicePlayback = AudioDeviceManager.TelephoneDevices().First().Name;

            Assert.Equal(AudioManager.AudioError.S_OK, PlayToEnd(server, item, false));

            // Single fails on zero or several matches, so exactly one call must have been recorded
            // for this extension.
            string call = Directory.GetFiles(m_Fixture.CallsFolder, "call-1001-*.wav").Single();
            Assert.Equal(AudioSetup.Samples(Path.Combine(m_Fixture.Mailbox, "Inbox", "voice-1234567", "VoiceMessage.wav")), AudioSetup.Samples(call));
        }

        [Fact]
        public void UnityAudioOnTheComputerIsTheAttachmentsInOrderJoinedWithBeeps()
        {
            string message = Path.Combine(m_Fixture.Mailbox, "Inbox", "unity-1");
            Directory.CreateDirectory(message);
            File.WriteAllText(Path.Combine(message, "message.txt"), "Subject: Unity voice message\nMessage-Class: IPM.Note.Voice.Unity\n\nBody\n");
            // The array is the expected playing order, and it is not ordinal name order:
            // ordinally, "Answer10" sorts before "Answer2". A plain sort by file name would
            // therefore fail the comparison below.
            string[] order = { "Introduction2.wav", "Introduction.wav", "VoiceMessage.wav", "Answer2.wav", "Answer10.wav" };
            for (int i = 0; i < order.Length; i++)
                File.WriteAllBytes(Path.Combine(message, order[i]), AudioSetup.Wav(Enumerable.Repeat((short)(1000 * (i + 1)), 400).ToArray()));
            string played = TestPaths.NewTempDir();
            // This is set before UnityServer starts the library, and the audio played on the
            // computer is expected as files in this folder.
            Environment.SetEnvironmentVariable("VMO_SOUND_OUT_DIR", played);
            BaseServer server = UnityServer(Servers.SERVER_TYPE_UNITY_8);
            var item = (Outlook.MailItem)m_App.Session.GetItemFromID("unity-1");
            server.AudioDevicePlayback = AudioDeviceManager.GetDefaultPlaybackDevice().Name;

            Assert.Equal(AudioManager.AudioError.S_OK, PlayToEnd(server, item, true));

            short[] beep = AudioSetup.Samples(TestPaths.Output("beep.wav"));
            // The first file contributes only its samples, and each later file is preceded by one
            // beep, so five files give four beeps.
            var expected = order.SelectMany((name, i) => (i == 0 ? new short[0] : beep).Concat(AudioSetup.Samples(Path.Combine(message, name))));
            // The played files are read in ordinal name order, which the comparison takes as the
            // order they were played.
            var heard = Directory.GetFiles(played).OrderBy(f => f, StringComparer.Ordinal).SelectMany(AudioSetup.Samples);
            Assert.Equal(expected, heard);
        }

        [Fact]
        public void UnityForwardClearsTheInboxSideEffectsAndCarriesTheAudio()
        {
            // The second delegate adds a Unity voice message to the mailbox before the host runs,
            // and the last two arguments link the Exchange account to Unity 8.
            HostSetup.Run(m_Fixture.Host, host =>
            {
                Outlook.Items inbox = host.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).Items;
                foreach (Outlook.MailItem item in inbox)
                    MAPIHelper.SetMAPIIDPropLong(item.MAPIOBJECT, 0x8510, 0x41);
                host.Execute("select 4");

                host.Execute("forward");

                Assert.All(inbox.Cast<Outlook.MailItem>(), item => Assert.Equal(0, MAPIHelper.GetMAPIIDPropLong(item.MAPIOBJECT, 0x8510)));
                Outlook.MailItem forward = host.CurrentItem;
                Assert.StartsWith("FW: ", forward.Subject);
                Assert.True(Servers.Instance.IsAVoiceMail(forward));
                // Attachments also count from 1, so the forward's first attachment must be the
                // voice file.
                Assert.Equal("VoiceMessage.wav", forward.Attachments[1].FileName);
            }, mailbox =>
            {
                string message = Path.Combine(mailbox, "Inbox", "voice-unity");
                Directory.CreateDirectory(message);
                File.WriteAllText(Path.Combine(message, "message.txt"), "Subject: Unity voice message\nFrom: Bob Example <bob@example.com>\nMessage-Class: IPM.Note.Voice.Unity\n\nBody\n");
                File.WriteAllBytes(Path.Combine(message, "VoiceMessage.wav"), AudioSetup.Wav(Enumerable.Repeat((short)1000, 400).ToArray()));
            }, Servers.SERVER_TYPE_UNITY_8, Exchange);
        }

        /// <summary>
        /// Plays the item's audio through an AudioManager on a UI thread, as the audio pane does
        /// (with its attachments loaded first for playing on the computer); returns the error of
        /// PLAYBACK_COMPLETE. The thread pumps its messages until then.
        /// </summary>
        private static AudioManager.AudioError PlayToEnd(BaseServer server, Outlook.MailItem item, bool attachments)
        {
            // Null means no completion event yet, which is different from any error value. The
            // handler writes it on the UI thread, and it is read only after Run has joined that
            // thread.
            AudioManager.AudioError? result = null;
            UiThread.Run(() =>
            {
                var control = new Control();
                // CreateControl forces the control's handle to exist on this STA thread before the
                // AudioManager is given it.
                control.CreateControl();
                var audio = new AudioManager(server, true, control, server.GetTRaPMsgID(item), server.GetDuration(item));
                audio.AudioEvents += (s, e) =>
                {
                    if (e.id == AudioManager.AudioEventId.PLAYBACK_COMPLETE)
                        result = e.audioError;
                };
                if (attachments)
                    Assert.True(server.GetAttachmentAudio(item, audio));
                audio.Play(100, Speed.NORMAL);
                // The false result on a time-out is ignored here, because the missing result is
                // caught by the assertion after the thread ends.
                UiThread.PumpUntil(() => result != null, 60000);
            });
            Assert.True(result.HasValue, "playback did not complete");
            return result.Value;
        }
    }
}
