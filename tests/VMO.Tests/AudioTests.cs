using System;
using System.Diagnostics;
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
    /// Recording on the computer's microphone and playing on its speakers (the sound stand-in), at a
    /// chosen speed and volume, with seek and pause, in the server's codec. Each test body runs in a
    /// domain of its own (AudioSetup.InOwnDomain), so this class is serialized into it.
    /// </summary>
    [Serializable]
    public class AudioTests
    {
        private readonly string m_Dir = TestPaths.NewTempDir();
        private readonly string m_Mic;
        private readonly short[] m_Tone = AudioSetup.Tone(3);

        public AudioTests()
        {
            TestEnvironment.Ensure();
            m_Mic = Path.Combine(m_Dir, "mic.wav");
            File.WriteAllBytes(m_Mic, AudioSetup.Wav(m_Tone));
        }

        private short[] Played(int index)
        {
            return AudioSetup.Samples(File.ReadAllBytes(AudioSetup.Played(m_Dir)[index]));
        }

        [Fact]
        public void RecordsFromTheMicrophoneAndPlaysTheRecordingBack()
        {
            AudioSetup.InOwnDomain(m_Mic, m_Dir, () =>
            {
                AudioManager audio = AudioSetup.NewManager(WaveFmt.PCM);

                audio.Record();
                Thread.Sleep(1000);
                audio.Stop();
                audio.Play(100, Speed.NORMAL);
                AudioSetup.WaitForPlayback(audio);

                short[] played = Played(0);
                Assert.InRange(played.Length, 6400, 9600);
                Assert.Equal(m_Tone.Take(played.Length), played);
            });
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
                byte[] gsm = ((MemoryStream)audio.GetRecording()).ToArray();
                audio.Play(100, Speed.NORMAL);
                AudioSetup.WaitForPlayback(audio);

                Assert.Equal(WaveFmt.GSM610, AudioUtils.GetFormat(new MemoryStream(gsm)));
                int playedMs = Played(0).Length * 1000 / AudioSetup.Rate;
                Assert.InRange(playedMs, 800, 1200);
                Assert.InRange(VmoAcm.GetDuration(gsm, gsm.Length), playedMs - 40, playedMs + 40);
            });
        }

        [Fact]
        public void PlaysAtTheChosenSpeedAndVolume()
        {
            AudioSetup.InOwnDomain(m_Mic, m_Dir, () =>
            {
                AudioManager audio = AudioSetup.NewManager(WaveFmt.PCM);
                audio.AddStream(new MemoryStream(AudioSetup.Wav(m_Tone)));

                var clock = Stopwatch.StartNew();
                audio.Play(70, Speed.FAST);
                AudioSetup.WaitForPlayback(audio);

                // 3 s at 150 % take 2 s; volume 70 is 9 dB down.
                Assert.InRange(clock.ElapsedMilliseconds, 1900, 2800);
                short[] played = Played(0);
                Assert.InRange(played.Length, 15600, 16400);
                Assert.InRange(played.Max(), 0.33 * m_Tone.Max(), 0.38 * m_Tone.Max());
            });
        }

        [Fact]
        public void PausedPlaybackResumesWhereItPausedAndSeekMovesIt()
        {
            AudioSetup.InOwnDomain(m_Mic, m_Dir, () =>
            {
                AudioManager audio = AudioSetup.NewManager(WaveFmt.PCM);
                audio.AddStream(new MemoryStream(AudioSetup.Wav(m_Tone)));

                audio.Play(100, Speed.NORMAL);
                Thread.Sleep(1000);
                audio.Pause();
                audio.Play(100, Speed.NORMAL);
                AudioSetup.WaitForPlayback(audio);
                audio.SetCurrentPosition(2500);
                audio.Play(100, Speed.NORMAL);
                AudioSetup.WaitForPlayback(audio);

                short[] before = Played(0), after = Played(1), sought = Played(2);
                Assert.Equal(m_Tone.Take(before.Length), before);
                Assert.Equal(m_Tone.Skip(m_Tone.Length - after.Length), after);
                Assert.InRange(before.Length + after.Length, m_Tone.Length, m_Tone.Length + 8);
                Assert.Equal(m_Tone.Skip(2500 * AudioSetup.Rate / 1000), sought);
            });
        }

        [Fact]
        public void PlayAfterThePanesPauseGivesTheSpeedAndMessageAskedFor()
        {
            AudioSetup.InOwnDomain(m_Mic, m_Dir, () =>
            {
                AudioManager first = AudioSetup.NewManager(WaveFmt.PCM);
                first.AddStream(new MemoryStream(AudioSetup.Wav(m_Tone)));
                first.Play(100, Speed.FAST);
                Thread.Sleep(500);
                AudioSetup.PauseAsThePane(first);
                first.Play(100, Speed.NORMAL);
                AudioSetup.WaitForPlayback(first);
                first.Play(100, Speed.NORMAL);
                Thread.Sleep(300);
                AudioSetup.PauseAsThePane(first);
                AudioManager second = AudioSetup.NewManager(WaveFmt.PCM);
                second.AddStream(new MemoryStream(AudioSetup.Wav(m_Tone.Take(4000).ToArray())));
                second.Play(100, Speed.NORMAL);
                AudioSetup.WaitForPlayback(second);

                // fast start, the rest at normal speed, the first message again, then the second message
                short[] rest = Played(1);
                Assert.InRange(rest.Length, 12000, 20000);
                Assert.Equal(m_Tone.Skip(m_Tone.Length - rest.Length), rest);
                Assert.Equal(4, AudioSetup.Played(m_Dir).Length);
                Assert.Equal(m_Tone.Take(4000), Played(3));
            });
        }

        [Fact]
        public void WithoutMicrophoneRecordingTellsTheUserNoRecordingDeviceWasFound()
        {
            AudioSetup.InOwnDomain(null, m_Dir, () =>
            {
                AudioManager audio = AudioSetup.NewManager(WaveFmt.PCM, VMOMessageProperties.COMPUTER_DEFAULT);

                var e = Assert.Throws<AudioExceptionInformUser>(() => audio.Record());

                Assert.Equal(AudioProblemErrorCode.NoLocalRecordingDeviceFound, e.ErrorCode);
                Assert.Equal("No recording device was found on this computer.", LanguageUtils.GetSafeLocalizedString(e.GetAudioErrorCodeString()));
            });
        }
    }
}
