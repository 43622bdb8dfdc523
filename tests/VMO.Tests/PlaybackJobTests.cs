/*
 * Drives the add-in in the host example to play voice messages from the sample mailbox, on the
 * speakers or by phone, and to show their transcriptions. The voicemail server comes from the
 * shared VoicemailServerFixture. Each test passes its body to Run, which stores the mailbox copy's
 * path in m_Mailbox so expected audio can be read from it. Speaker playback is captured as WAV
 * files in m_Played through VMO_SOUND_OUT_DIR, and phone playback as files in the server's
 * CallsFolder. Both are compared sample by sample with the expected WAV.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Win32;
using VMOAddIn;
using VMOLibrary.Servers;
using Xunit;

namespace VMO.Tests
{
    /// <summary>
    /// Playing a received voice message and reading its transcription, in the host example
    /// (stubs/OutlookHost) on the sample mailbox with Alice's server on the stand-in server.
    /// </summary>
    public class PlaybackJobTests : IClassFixture<VoicemailServerFixture>
    {
        /// <summary>
        /// The folder of the message the tests reach with "select 3" or "open 3". It holds
        /// VoiceMessage.wav and message.txt.
        /// </summary>
        private const string VoiceMessage = @"Inbox/voice-1234567";
        // The Read tab's playback drop-down (the tab without TRaP has one of the same caption).
        private const string ReadPlayback = "adxRibbonDropDown_f33530ae8eea44899c694396993ea0bc";
        private readonly VoicemailServerFixture m_Server;
        /// <summary>
        /// A fresh folder for each test, since xUnit makes one instance per test.
        /// </summary>
        private readonly string m_Played = TestPaths.NewTempDir();
        /// <summary>
        /// Set inside prepare, before the body runs, so bodies can read files from the mailbox
        /// copy.
        /// </summary>
        private string m_Mailbox;

        public PlaybackJobTests(VoicemailServerFixture server)
        {
            m_Server = server;
            TestEnvironment.Ensure();
            // Set in the constructor, before Run starts the add-in.
            Environment.SetEnvironmentVariable("VMO_SOUND_OUT_DIR", m_Played);
        }

        /// <summary>Runs body in the host example (HostSetup.Run) on a copy of the sample mailbox, first changed by prepare.</summary>
        private void Run(Action<OutlookHost.Host> body, Action<string> prepare = null)
        {
            HostSetup.Run(m_Server.Host, body, mailbox =>
            {
                m_Mailbox = mailbox;
                if (prepare != null)
                    prepare(mailbox);
            });
        }

        /// <summary>Presses the button once it is there (after what the pane does in between).</summary>
        private static void Press(OutlookHost.Host host, string name)
        {
            // Retried until the host answers "pressed " plus the name. Any other answer means the
            // button is not there yet.
            Assert.True(UiThread.PumpUntil(() => host.Execute("press " + name) == "pressed " + name), "cannot press " + name);
        }

        /// <summary>The samples of the played WAV files, once count of them are there and written.</summary>
        private short[][] Played(int count)
        {
            short[][] played = null;
            // Reading can fail while a WAV is still being written. Written turns that failure into
            // false, so the pump keeps trying until at least count files read whole.
            Assert.True(UiThread.PumpUntil(() => Written(() => played = AudioSetup.Played(m_Played).Select(AudioSetup.Samples).ToArray()) && played.Length >= count), "nothing more was played");
            return played;
        }

        /// <summary>Whether read could read what is being written.</summary>
        private static bool Written(Action read)
        {
            // Only IOException and OverflowException are taken as "still being written"; any other
            // exception propagates.
            try
            {
                read();
                return true;
            }
            catch (Exception e) when (e is IOException || e is OverflowException)
            {
                return false;
            }
        }

        /// <summary>The samples of the next call the stand-in server places, once it holds length samples.</summary>
        private short[] Call(Action dial, int length)
        {
            // Files already in CallsFolder are noted first, so the one new file after dial is this
            // call's. The folder may not exist before the first call.
            string[] before = Directory.Exists(m_Server.CallsFolder) ? Directory.GetFiles(m_Server.CallsFolder) : new string[0];
            dial();
            short[] heard = null;
            Assert.True(UiThread.PumpUntil(() =>
            {
                // Exactly one new file is expected. Null keeps the wait going, and two new files
                // would throw.
                string file = Directory.GetFiles(m_Server.CallsFolder).Except(before).SingleOrDefault();
                // A file with fewer than length samples keeps the wait going, so a partly written
                // call is never returned.
                return file != null && Written(() => heard = AudioSetup.Samples(file)) && heard.Length >= length;
            }), "no call played the message");
            return heard;
        }

        [Fact]
        public void SelectedVoiceMessagePlaysOnTheSpeakers()
        {
            Run(host =>
            {
                host.Execute("select 3");
                Assert.Equal("Voice Message", ComposeSetup.Pane<AudioPane>(host).Text);

                Press(host, "Play");

                // The whole WAV must be played, as the first file.
                Assert.Equal(AudioSetup.Samples(Path.Combine(m_Mailbox, VoiceMessage, "VoiceMessage.wav")), Played(1)[0]);
            });
        }

        [Fact]
        public void PauseSeekSpeedAndVolumeActOnThePlayback()
        {
            Run(host =>
            {
                short[] wav = AudioSetup.Samples(Path.Combine(m_Mailbox, VoiceMessage, "VoiceMessage.wav"));
                host.Execute("select 3");
                // playBox shows again once a playback has ended, which the seek step below waits
                // for.
                Control play = ComposeSetup.Pane<AudioPane>(host).GetAudioControl().Controls.Find("playBox", true).Single();

                Press(host, "Play");
                // 700 ms of playing before Pause gives a partial first file.
                UiThread.PumpUntil(() => false, 700);
                Press(host, "Pause");
                Played(1);
                Press(host, "Play");
                // Pause and resume give two files: the first must equal the WAV's start and the
                // second its end.
                short[] before = Played(2)[0], after = Played(2)[1];
                Assert.Equal(wav.Take(before.Length), before);
                Assert.Equal(wav.Skip(wav.Length - after.Length), after);
                // The resumed part must be non-empty and at least 1600 samples short of the whole
                // WAV, so the playback did not restart from the beginning.
                Assert.InRange(after.Length, 1, wav.Length - 1600);

                Assert.True(UiThread.PumpUntil(() => play.Visible), "the playback did not end");
                // Seek at 50 starts playback near the middle. For a 16000-sample WAV, the played
                // tail must hold 7840 to 8160 samples.
                host.Execute("slide Seek Audio 50");
                Press(host, "Play");
                short[] sought = Played(3)[2];
                Assert.Equal(wav.Skip(wav.Length - sought.Length), sought);
                Assert.InRange(sought.Length, wav.Length / 2 - 160, wav.Length / 2 + 160);

                // The Volume slider is moved only after buttonVolume is pressed.
                host.Execute("press buttonVolume");
                Assert.Equal("slid Volume 50", host.Execute("slide Volume 50"));
                Press(host, "Play");
                // Every sample is still played, but the largest magnitude must be under half of
                // the WAV's.
                short[] quieter = Played(4)[3];
                Assert.Equal(wav.Length, quieter.Length);
                Assert.True(quieter.Max(s => Math.Abs((int)s)) < wav.Max(s => Math.Abs((int)s)) / 2);

                host.Execute("press Speed");
                Press(host, "Play");
                // After Speed is pressed the file holds 1.9 to 2.1 times the samples. For example,
                // 10000 samples give 19000 to 21000.
                Assert.InRange(Played(5)[4].Length, wav.Length * 19 / 10, wav.Length * 21 / 10);
            });
        }

        [Fact]
        public void OpenedVoiceMessageHasItsPaneAndReadPlaybackDevices()
        {
            Run(host =>
            {
                host.Execute("open 3");
                Assert.Equal("Voice Message", ComposeSetup.Pane<AudioPane>(host).Text);
                // Several controls share the id; only the one available in this window is used.
                var devices = host.Module.FindControls(ReadPlayback).OfType<ADXRibbonDropDown>().Single(host.Module.IsAvailable);
                Assert.Contains("Phone", devices.Items.Select(i => i.Caption));

                Press(host, "Play");
                UiThread.PumpUntil(() => false, 700);
                Press(host, "Pause");

                short[] wav = AudioSetup.Samples(Path.Combine(m_Mailbox, VoiceMessage, "VoiceMessage.wav"));
                short[] played = Played(1)[0];
                // Only the start is played, at least 4000 samples short of the whole WAV.
                Assert.InRange(played.Length, 1, wav.Length - 4000);
                Assert.Equal(wav.Take(played.Length), played);
            });
        }

        [Fact]
        public void PhonePlaybackOnATrapServerCallsThePhone()
        {
            Run(host =>
            {
                host.Execute("open 3");
                ComposeSetup.Pane<AudioPane>(host);
                Assert.Equal("picked Phone", host.Execute("pick " + ReadPlayback + " Phone"));

                // The expected audio is the server's copy, not the mailbox copy.
                short[] heard = AudioSetup.Samples(Path.Combine(m_Server.Mailbox, VoiceMessage, "VoiceMessage.wav"));
                Assert.Equal(heard, Call(() => Press(host, "Play"), heard.Length));
                // Playing by phone must write nothing to the speaker output folder.
                Assert.Empty(AudioSetup.Played(m_Played));
            });
        }

        [Fact]
        public void DelegatePlaybackUploadsTheMessageAudioToTheCall()
        {
            // Set and put back by name: under Mono, the library's own Close of this key ends every handle to it.
            const string tui = @"HKEY_CURRENT_USER\SOFTWARE\Calranex Systems\ViewMail for Outlook\VoiceMailTUI";
            // With VoiceMailTUI at 1, the call must carry the mail's own audio (the tone), not the
            // server's.
            Registry.SetValue(tui, "VoiceMailTUI", 1);
            short[] tone = AudioSetup.Tone(1);
            try
            {
                // The mail's audio differs from the server's: what the call plays tells which was played.
                Run(host =>
                {
                    host.Execute("open 3");
                    ComposeSetup.Pane<AudioPane>(host);
                    host.Execute("pick " + ReadPlayback + " Phone");

                    Assert.Equal(tone, Call(() => Press(host, "Play"), tone.Length));
                }, mailbox => File.WriteAllBytes(Path.Combine(mailbox, VoiceMessage, "VoiceMessage.wav"), AudioSetup.Wav(tone)));
            }
            finally
            {
                // Reset to 0 even when the test fails, so later tests start with the value at 0.
                Registry.SetValue(tui, "VoiceMailTUI", 0);
            }
        }

        [Fact]
        public void SecureMessageAudioComesFromTheServer()
        {
            Run(host =>
            {
                host.Execute("select 2");
                Assert.Equal("Secure Voice Message", ComposeSetup.Pane<AudioPane>(host).Text);

                Press(host, "Play");

                // The audio is read from the server's audio folder under id 2345678, the id at the
                // end of the message's folder name.
                Assert.Equal(AudioSetup.Samples(Path.Combine(m_Server.Mailbox, "server", "audio", "2345678.wav")), Played(1)[0]);
            });
        }

        private static string Transcription(OutlookHost.Host host, string select)
        {
            host.Execute(select);
            Control box = ComposeSetup.Pane<TranscriptionPane>(host).Controls.Find("transcriptionBox", true).Single();
            // The box first shows "Loading..." until the server's answer replaces it.
            Assert.True(UiThread.PumpUntil(() => box.Text != "Loading..."));
            return box.Text;
        }

        [Fact]
        public void TranscriptionPaneShowsTheServersTranscriptionOrItsAbsence()
        {
            Run(host =>
            {
                // The expected text is the server's stt file for id 1234567, trimmed.
                Assert.Equal(File.ReadAllText(Path.Combine(m_Server.Mailbox, "server", "stt", "1234567.txt")).Trim(), Transcription(host, "select 3"));
                Assert.Equal("No transcription is available.", Transcription(host, "select 2"));
            });
        }

        [Fact]
        public void MessageUnknownToTheServerHasNoTranscription()
        {
            // Replacing 1234567 in message.txt with 7654321 gives the message an id the server
            // does not know.
            Run(host => Assert.Equal("No transcription is available.", Transcription(host, "select 3")),
                mailbox => File.WriteAllText(Path.Combine(mailbox, VoiceMessage, "message.txt"),
                    File.ReadAllText(Path.Combine(mailbox, VoiceMessage, "message.txt")).Replace("1234567", "7654321")));
        }

        [Fact]
        public void MessageWithoutItsServerIdDoesNotShowThePreviousTranscription()
        {
            Run(host =>
            {
                // Message 3's transcription is shown first, so any text left in the box would show
                // up for message 2.
                Transcription(host, "select 3");
                Assert.Equal("No transcription is available.", Transcription(host, "select 2"));
            }, mailbox =>
            {
                string message = Path.Combine(mailbox, "Inbox", "secure-2345678", "message.txt");
                // Removing the DbMessageId header line leaves the secure message without its
                // server id.
                File.WriteAllText(message, File.ReadAllText(message).Replace("x-CalranexUnity-DbMessageId: 2345678\n", ""));
            });
        }

        [Fact]
        public void VoiceMessageWithoutItsAudioSaysSo()
        {
            Run(host =>
            {
                host.Execute("select 3");
                ComposeSetup.Pane<AudioPane>(host);

                // Answer presses OK on the box and returns its text; nothing may be played.
                Assert.Equal("No audio content is available.", ComposeSetup.Answer(host, "OK", () => Press(host, "Play")));
                Assert.Empty(AudioSetup.Played(m_Played));
            }, mailbox => File.Delete(Path.Combine(mailbox, VoiceMessage, "VoiceMessage.wav")));
        }

        [Fact]
        public void PhonePlaybackWithoutAPhoneNumberSaysSo()
        {
            Run(host =>
            {
                // The default server's phone number is cleared after connecting and before the
                // message opens.
                Servers.Instance.Default().PhoneNumber = "";
                host.Execute("open 3");
                ComposeSetup.Pane<AudioPane>(host);
                host.Execute("pick " + ReadPlayback + " Phone");

                Assert.Equal("Recording or playback failed: no phone number is set.", ComposeSetup.Answer(host, "OK", () => Press(host, "Play")));
            });
        }
    }
}
