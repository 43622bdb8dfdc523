// Stand-in for Managed DirectX's Microsoft.DirectX.DirectSound.SecondaryBuffer: real-time playback into a WAV file.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Microsoft.DirectX.DirectSound
{
    /// <summary>
    /// A buffer holding the PCM samples of a WAV stream. Play advances the play cursor with the
    /// wall clock at the format's byte rate; what is played (scaled by Volume) is written, when the
    /// playback ends or is stopped, to VMO_SOUND_OUT_DIR as play-yyyyMMdd-HHmmss-fff-NNNN.wav (one
    /// file per Play; names sort by start time).
    /// </summary>
    public class SecondaryBuffer : ClockedBuffer
    {
        private static int fileCounter;

        private readonly byte[] data;
        private readonly WaveFormat format;
        private int position;
        private int volume;
        private bool playing;
        private long consumed;
        private MemoryStream played;
        private string outFile;

        public SecondaryBuffer(Stream source, BufferDescription desc, Device parent)
            : this(source, (int)Math.Min(int.MaxValue, source.Length - source.Position), desc, parent)
        {
        }

        /// <summary>Reads at most length bytes of the WAV stream from its current position.</summary>
        public SecondaryBuffer(Stream source, int length, BufferDescription desc, Device parent)
        {
            int count = (int)Math.Max(0, Math.Min(length, source.Length - source.Position));
            byte[] image = new byte[count];
            int read = 0, n;
            while (read < count && (n = source.Read(image, read, count - read)) > 0)
            {
                read += n;
            }
            data = Wav.Read(image, read, out format);
        }

        public BufferCaps Caps
        {
            get { return new BufferCaps { BufferBytes = data.Length }; }
        }

        public BufferStatus Status
        {
            get
            {
                lock (sync)
                {
                    Advance();
                    return new BufferStatus { Playing = playing };
                }
            }
        }

        /// <summary>Attenuation in hundredths of a decibel, -10000 (silent) to 0 (full).</summary>
        public int Volume
        {
            get { return volume; }
            set
            {
                if (value > 0 || value < -10000)
                {
                    throw new ArgumentOutOfRangeException("value", "Volume must be between -10000 and 0");
                }
                lock (sync)
                {
                    Advance();
                    volume = value;
                }
            }
        }

        public void SetCurrentPosition(int newPosition)
        {
            if (newPosition < 0 || newPosition >= Math.Max(1, data.Length))
            {
                throw new ArgumentOutOfRangeException("newPosition");
            }
            lock (sync)
            {
                Advance();
                position = newPosition - newPosition % format.BlockAlign;
            }
        }

        public void GetCurrentPosition(out int currentPlayPosition, out int currentWritePosition)
        {
            lock (sync)
            {
                Advance();
                currentPlayPosition = position;
                currentWritePosition = position;
            }
        }

        /// <summary>Starts playing from the play cursor and returns at once.</summary>
        public void Play(int priority, BufferPlayFlags flags)
        {
            lock (sync)
            {
                Advance();
                if (playing || data.Length == 0)
                {
                    return;
                }
                playing = true;
                consumed = 0;
                played = new MemoryStream();
                string dir = StandIn.OutDir;
                outFile = string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, string.Format("play-{0:yyyyMMdd-HHmmss-fff}-{1:D4}.wav",
                    DateTime.Now, Interlocked.Increment(ref fileCounter)));
                StartClock("SecondaryBuffer playback");
            }
        }

        /// <summary>Stops playing; the play cursor stays where it is.</summary>
        public void Stop()
        {
            lock (sync)
            {
                Advance();
                if (playing)
                {
                    Finish();
                }
            }
        }

        /// <summary>Plays (copies out) the bytes due by the wall clock since Play; at the end of the buffer playback ends and the cursor returns to 0.</summary>
        protected override void Advance()
        {
            if (!playing)
            {
                return;
            }
            long due = BytesDue(format);
            while (consumed < due)
            {
                int chunk = (int)Math.Min(due - consumed, data.Length - position);
                WriteScaled(position, chunk);
                position += chunk;
                consumed += chunk;
                if (position == data.Length)
                {
                    position = 0;
                    Finish();
                    return;
                }
            }
        }

        /// <summary>Appends data[offset..offset+count) to what was played, scaled by the volume (8- and 16-bit PCM).</summary>
        private void WriteScaled(int offset, int count)
        {
            if (volume == 0 || (format.BitsPerSample != 8 && format.BitsPerSample != 16))
            {
                played.Write(data, offset, count);
                return;
            }
            double gain = Math.Pow(10, volume / 2000.0);
            byte[] scaled = new byte[count];
            if (format.BitsPerSample == 16)
            {
                for (int i = 0; i + 1 < count; i += 2)
                {
                    short s = (short)Math.Round((short)(data[offset + i] | data[offset + i + 1] << 8) * gain);
                    scaled[i] = (byte)s;
                    scaled[i + 1] = (byte)(s >> 8);
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    scaled[i] = (byte)(128 + Math.Round((data[offset + i] - 128) * gain));
                }
            }
            played.Write(scaled, 0, count);
        }

        private void Finish()
        {
            playing = false;
            StopClock();
            if (outFile != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(outFile));
                Wav.Write(outFile, format, played.GetBuffer(), (int)played.Length);
            }
            played = null;
        }
    }
}
