using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AlexPilotti.OutlookAccountManager;
using Microsoft.Win32;
using VMOLibrary.Audio;
using VMOLibrary.Constants;
using VMOLibrary.Servers;
using VMOLibrary.Utils;
using Xunit;

namespace VMO.Tests
{
    /// <summary>
    /// The audio engine as the audio pane sets it up, and the WAV files the sound stand-in reads and
    /// writes. The library lists the sound devices once per application domain (AudioDeviceManager),
    /// so each test runs in a domain of its own, with or without the capture input.
    /// </summary>
    internal static class AudioSetup
    {
        public const int Rate = 8000;

        /// <summary>
        /// Runs body in a new application domain; micWav (or null: no microphone) is the capture
        /// input, outDir gets what is played. The domain is not unloaded: under Mono, a domain made
        /// after an unload aborts the runtime when NLog scans its assemblies. It logs into user
        /// folders of its own, so that it does not take the test run's log file.
        /// </summary>
        public static void InOwnDomain(string micWav, string outDir, CrossAppDomainDelegate body)
        {
            string inWav = Environment.GetEnvironmentVariable("VMO_SOUND_IN_WAV"), outWav = Environment.GetEnvironmentVariable("VMO_SOUND_OUT_DIR");
            string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("VMO_SOUND_IN_WAV", micWav);
            Environment.SetEnvironmentVariable("VMO_SOUND_OUT_DIR", outDir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(TestPaths.NewTempDir(), "config"));
            try
            {
                AppDomain.CreateDomain("audio", null, AppDomain.CurrentDomain.SetupInformation).DoCallBack(new Reporter { Body = body }.Run);
            }
            finally
            {
                Environment.SetEnvironmentVariable("VMO_SOUND_IN_WAV", inWav);
                Environment.SetEnvironmentVariable("VMO_SOUND_OUT_DIR", outWav);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            }
        }

        /// <summary>Brings a failure back across the domains (xunit's assertion exceptions are not serializable).</summary>
        [Serializable]
        private class Reporter
        {
            public CrossAppDomainDelegate Body;

            public void Run()
            {
                try
                {
                    Body();
                }
                catch (Exception e)
                {
                    throw new Exception(e.ToString());
                }
            }
        }

        /// <summary>
        /// An audio manager for a draft of an IMAP account whose Connection7 server records in
        /// codec, with the record device the options stored (null: none stored).
        /// </summary>
        public static AudioManager NewManager(WaveFmt codec, string recordDevice = null)
        {
            var mailbox = new TestMailbox("Voicemail|IMAP|mail.example.com|jdoe|jdoe@example.com\n");
            File.WriteAllText(Path.Combine(mailbox.Folder, "profile.txt"), "AudioTests " + Guid.NewGuid().ToString("N"));
            var app = mailbox.Load();
            OutlookInfo.Initialize(app);
            AccountUtil.Initialize(app);
            AccountManager.AddProfile(app);
            RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Calranex Systems\ViewMail for Outlook\Profiles\" + AccountUtil.ProfileName + @"\Servers\Voicemail");
            key.SetValue("Type", Servers.SERVER_TYPE_CONNECTION_7);
            key.SetValue("RecordingCodec", (int)codec);
            if (recordDevice != null)
                key.SetValue("RecordDevice", recordDevice);
            Servers.CreateInstance(app, AccountUtil.ProfileName);
            var owner = new Control();
            owner.CreateControl();
            return new AudioManager(Servers.Instance.Default(), false, owner, "", 0);
        }

        /// <summary>Waits until nothing plays any more.</summary>
        public static void WaitForPlayback(AudioManager audio)
        {
            for (int i = 0; i < 300 && audio.IsPlaying(); i++)
                Thread.Sleep(50);
            Assert.False(audio.IsPlaying(), "playback did not end");
        }

        /// <summary>A 16-bit mono 8 kHz PCM WAV of the samples.</summary>
        public static byte[] Wav(short[] samples)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write("RIFF".ToCharArray());
            w.Write(36 + samples.Length * 2);
            w.Write("WAVEfmt ".ToCharArray());
            w.Write(16);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(Rate);
            w.Write(Rate * 2);
            w.Write((short)2);
            w.Write((short)16);
            w.Write("data".ToCharArray());
            w.Write(samples.Length * 2);
            foreach (short s in samples)
                w.Write(s);
            return stream.ToArray();
        }

        /// <summary>Seconds of a tone whose pitch rises, so that no stretch of it repeats another, and no sample is 0.</summary>
        public static short[] Tone(double seconds)
        {
            return Enumerable.Range(0, (int)(seconds * Rate))
                .Select(i => (short)(8000 + 6000 * Math.Sin(i * (0.05 + i * 0.00001))))
                .ToArray();
        }

        /// <summary>The samples of a 16-bit mono PCM WAV file (its data chunk).</summary>
        public static short[] Samples(string path)
        {
            byte[] wav = File.ReadAllBytes(path);
            int p = 12;
            while (BitConverter.ToInt32(wav, p) != 0x61746164)
                p += 8 + BitConverter.ToInt32(wav, p + 4);
            var pcm = new short[Math.Min(BitConverter.ToInt32(wav, p + 4), wav.Length - p - 8) / 2];
            Buffer.BlockCopy(wav, p + 8, pcm, 0, pcm.Length * 2);
            return pcm;
        }

        /// <summary>The files the playback stand-in wrote, in playing order.</summary>
        public static string[] Played(string outDir)
        {
            return Directory.GetFiles(outDir, "play-*.wav").OrderBy(f => f).ToArray();
        }
    }
}
