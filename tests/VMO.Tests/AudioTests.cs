using System;
using System.IO;
using System.Linq;
using System.Threading;
using VMOLibrary.Audio;
using VMOLibrary.Constants;
using VMOLibrary.Utils;
using Xunit;

namespace VMO.Tests
{
    /// <summary>
    /// Recording on the computer's microphone and playing on its speakers (the sound stand-in) in the
    /// server's codec. Each test body runs in a
    /// domain of its own (AudioSetup.InOwnDomain), so this class is serialized into it.
    /// </summary>
    [Serializable]
    public class AudioTests
    {
        private readonly string m_Dir = TestPaths.NewTempDir();
        private readonly string m_Mic;
        /// <summary>
        /// At 8 kHz, 3 s is 24000 samples, which is more than the recordings of about one second
        /// below.
        /// </summary>
        private readonly short[] m_Tone = AudioSetup.Tone(3);

        public AudioTests()
        {
            TestEnvironment.Ensure();
            m_Mic = Path.Combine(m_Dir, "mic.wav");
            File.WriteAllBytes(m_Mic, AudioSetup.Wav(m_Tone));
        }

        /// <summary>
        /// AudioSetup.Played sorts by file name, so index 0 is the first file played.
        /// </summary>
        private short[] Played(int index)
        {
            return AudioSetup.Samples(AudioSetup.Played(m_Dir)[index]);
        }

        [Fact]
        public void RecordingInTheServersGsmCodecKeepsItsLength()
        {
            AudioSetup.InOwnDomain(m_Mic, m_Dir, () =>
            {
                AudioManager audio = AudioSetup.NewManager(WaveFmt.GSM610);

                audio.Record();
                Thread.Sleep(1000);
                audio.Stop();
                // The recording stream is cast to MemoryStream and its bytes hold the audio in the
                // server's codec.
                byte[] gsm = ((MemoryStream)audio.GetRecording()).ToArray();
                audio.Play(100, Speed.NORMAL);
                AudioSetup.WaitForPlayback(audio);

                Assert.Equal(WaveFmt.GSM610, AudioUtils.GetFormat(new MemoryStream(gsm)));
                // Samples times 1000 divided by 8000 gives milliseconds, so 8000 samples is 1000
                // ms; the range allows 200 ms either side of the 1 s sleep.
                int playedMs = Played(0).Length * 1000 / AudioSetup.Rate;
                Assert.InRange(playedMs, 800, 1200);
                // The duration computed from the GSM bytes must agree with the decoded playback
                // within 40 ms.
                Assert.InRange(VmoAcm.GetDuration(gsm, gsm.Length), playedMs - 40, playedMs + 40);
            });
        }

        [Fact]
        public void RecordingKeepsWhatWasCapturedUpToStop()
        {
            AudioSetup.InOwnDomain(m_Mic, m_Dir, () =>
            {
                AudioManager audio = AudioSetup.NewManager(WaveFmt.PCM);

                audio.Record();
                // The stopwatch starts after Record returns and is read before Stop, so the
                // recording may be up to 10 ms shorter or 100 ms longer than the measured time.
                var clock = System.Diagnostics.Stopwatch.StartNew();
                Thread.Sleep(1050);
                int elapsedMs = (int)clock.ElapsedMilliseconds;
                audio.Stop();
                string recorded = Path.Combine(m_Dir, "recorded.wav");
                File.WriteAllBytes(recorded, ((MemoryStream)audio.GetRecording()).ToArray());

                short[] recording = AudioSetup.Samples(recorded);
                Assert.InRange(recording.Length * 1000 / AudioSetup.Rate, elapsedMs - 10, elapsedMs + 100);
                // Capture starts at the tone's first sample, so the recording must equal the
                // tone's prefix of the same length.
                Assert.Equal(m_Tone.Take(recording.Length), recording);
            });
        }

        [Fact]
        public void StoredComputerDefaultRecordDeviceIsTheRecordingEntry()
        {
            AudioSetup.InOwnDomain(m_Mic, m_Dir, () =>
            {
                VMOAudioDevice device = AudioDeviceManager.CurrentlyValidDeviceByName(VMOMessageProperties.COMPUTER_DEFAULT, AudioDeviceRole.Compose);

                Assert.True(device.SupportsRecording);
            });
        }

        [Fact]
        public void WithoutMicrophoneRecordingTellsTheUserNoRecordingDeviceWasFound()
        {
            // Passing null removes VMO_SOUND_IN_WAV for the new domain, so no capture input
            // exists.
            AudioSetup.InOwnDomain(null, m_Dir, () =>
            {
                // Stores the computer default as the record device, so Record looks for a local
                // device and finds none.
                AudioManager audio = AudioSetup.NewManager(WaveFmt.PCM, VMOMessageProperties.COMPUTER_DEFAULT);

                var e = Assert.Throws<AudioExceptionInformUser>(() => audio.Record());

                Assert.Equal(AudioProblemErrorCode.NoLocalRecordingDeviceFound, e.ErrorCode);
                Assert.Equal("No recording device was found on this computer.", LanguageUtils.GetSafeLocalizedString(e.GetAudioErrorCodeString()));
            });
        }
    }
}
