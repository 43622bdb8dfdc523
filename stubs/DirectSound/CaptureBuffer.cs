// Stand-in for Managed DirectX's Microsoft.DirectX.DirectSound.CaptureBuffer and Notify: real-time capture from a WAV file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Microsoft.DirectX.DirectSound
{
    /// <summary>
    /// A circular capture buffer. Start fills it with the capture input file's samples (converted to
    /// the requested format; silence once the file is used up) at the format's byte rate, with the
    /// wall clock, and signals each notification event as the capture cursor passes its offset.
    /// </summary>
    public class CaptureBuffer : ClockedBuffer, IDisposable
    {
        private readonly WaveFormat format;
        private readonly byte[] buffer;
        private readonly byte[] source;
        private int sourcePos;
        private int writePos;
        private bool running;
        private bool looping;
        private long written;
        private KeyValuePair<int, EventWaitHandle>[] notifications = new KeyValuePair<int, EventWaitHandle>[0];

        public CaptureBuffer(CaptureBufferDescription desc, Capture parent)
        {
            format = desc.Format;
            if (format.FormatTag != WaveFormatTag.Pcm || format.BlockAlign <= 0 || format.AverageBytesPerSecond <= 0
                || (format.BitsPerSample != 8 && format.BitsPerSample != 16) || desc.BufferBytes <= 0 || desc.BufferBytes % format.BlockAlign != 0)
            {
                throw new ArgumentException("Unsupported capture format or buffer size");
            }
            buffer = new byte[desc.BufferBytes];
            try
            {
                byte[] file = File.ReadAllBytes(parent.InputPath);
                WaveFormat inFormat;
                byte[] samples = Wav.Read(file, file.Length, out inFormat);
                source = ConvertTo(samples, inFormat, format);
            }
            catch (Exception e)
            {
                throw new NoDriverException("Capture input " + parent.InputPath + " cannot be used: " + e.Message);
            }
        }

        public CaptureBufferCaps Caps
        {
            get { return new CaptureBufferCaps { BufferBytes = buffer.Length }; }
        }

        public void Start(bool looping)
        {
            lock (sync)
            {
                this.looping = looping;
                if (running)
                {
                    return;
                }
                running = true;
                written = 0;
                StartClock("CaptureBuffer capture");
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                Advance();
                running = false;
                StopClock();
            }
        }

        public void GetCurrentPosition(out int capturePosition, out int readPosition)
        {
            lock (sync)
            {
                Advance();
                // Both cursors get the same offset here, whereas in DirectSound the read cursor
                // trails the capture cursor and only data up to the read cursor is complete.
                capturePosition = writePos;
                readPosition = writePos;
            }
        }

        /// <summary>Copies ranks[0] bytes starting at offset (wrapping around the buffer's end).</summary>
        public Array Read(int bufferStartingLocation, Type returnedDataType, LockFlag flag, params int[] ranks)
        {
            // The LockFlag argument is ignored, so DirectSound's entire-buffer flag does not widen
            // the read to the whole buffer in this stub.
            if (returnedDataType != typeof(byte) || ranks == null || ranks.Length != 1)
            {
                throw new ArgumentException("Only a one-dimensional byte array can be read");
            }
            if (bufferStartingLocation < 0 || bufferStartingLocation >= buffer.Length || ranks[0] < 0 || ranks[0] > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("bufferStartingLocation");
            }
            byte[] result = new byte[ranks[0]];
            lock (sync)
            {
                Advance();
                int first = Math.Min(result.Length, buffer.Length - bufferStartingLocation);
                Buffer.BlockCopy(buffer, bufferStartingLocation, result, 0, first);
                Buffer.BlockCopy(buffer, 0, result, first, result.Length - first);
            }
            return result;
        }

        public void Dispose()
        {
            // Dispose here only stops capture; the DirectSound buffer also releases its underlying
            // capture object.
            Stop();
        }

        internal void SetNotifications(BufferPositionNotify[] positions)
        {
            var list = new KeyValuePair<int, EventWaitHandle>[positions.Length];
            for (int i = 0; i < positions.Length; i++)
            {
                // An offset of -1 throws in this stub, while DirectSound accepts that value (the
                // offset-stop constant) to signal an event when capture stops.
                if (positions[i].Offset < 0 || positions[i].Offset >= buffer.Length)
                {
                    throw new ArgumentOutOfRangeException("positions", "Notification offset outside the buffer");
                }
                // The caller's event, reached through its handle (not owned, so never closed here).
                var handle = new EventWaitHandle(false, EventResetMode.ManualReset);
                handle.SafeWaitHandle = new SafeWaitHandle(positions[i].EventNotifyHandle, false);
                list[i] = new KeyValuePair<int, EventWaitHandle>(positions[i].Offset, handle);
            }
            // The positions are replaced even while capture is running; DirectSound rejects
            // setting notification positions on a running buffer.
            lock (sync)
            {
                notifications = list;
            }
        }

        /// <summary>Captures the bytes due by the wall clock since Start, signalling the notifications passed.</summary>
        protected override void Advance()
        {
            if (!running)
            {
                return;
            }
            long due = BytesDue(format);
            while (written < due && running)
            {
                int chunk = (int)Math.Min(due - written, buffer.Length - writePos);
                int fromFile = Math.Max(0, Math.Min(chunk, source.Length - sourcePos));
                Buffer.BlockCopy(source, sourcePos, buffer, writePos, fromFile);
                byte silence = format.BitsPerSample == 8 ? (byte)128 : (byte)0;
                for (int i = fromFile; i < chunk; i++)
                {
                    buffer[writePos + i] = silence;
                }
                sourcePos += fromFile;
                int start = writePos;
                writePos += chunk;
                written += chunk;
                if (writePos == buffer.Length)
                {
                    writePos = 0;
                    if (!looping)
                    {
                        running = false;
                        StopClock();
                    }
                }
                foreach (var n in notifications)
                {
                    if (n.Key >= start && n.Key < start + chunk)
                    {
                        n.Value.Set();
                    }
                }
            }
        }

        /// <summary>The samples in the requested format: channels averaged, nearest-sample rate change, 8/16 bits.</summary>
        private static byte[] ConvertTo(byte[] data, WaveFormat from, WaveFormat to)
        {
            if (from.Channels == to.Channels && from.SamplesPerSecond == to.SamplesPerSecond && from.BitsPerSample == to.BitsPerSample)
            {
                return data;
            }
            if ((from.BitsPerSample != 8 && from.BitsPerSample != 16) || from.Channels <= 0 || from.SamplesPerSecond <= 0)
            {
                throw new ArgumentException("Capture input must be 8- or 16-bit PCM");
            }
            long inFrames = data.Length / from.BlockAlign;
            long outFrames = inFrames * to.SamplesPerSecond / from.SamplesPerSecond;
            byte[] result = new byte[outFrames * to.BlockAlign];
            int inBytes = from.BitsPerSample / 8, outBytes = to.BitsPerSample / 8;
            for (long f = 0; f < outFrames; f++)
            {
                long at = (f * from.SamplesPerSecond / to.SamplesPerSecond) * from.BlockAlign;
                int sum = 0;
                for (int c = 0; c < from.Channels; c++)
                {
                    long p = at + c * inBytes;
                    sum += inBytes == 2 ? (short)(data[p] | data[p + 1] << 8) : (data[p] - 128) << 8;
                }
                int sample = sum / from.Channels;
                for (int c = 0; c < to.Channels; c++)
                {
                    long p = f * to.BlockAlign + c * outBytes;
                    if (outBytes == 2)
                    {
                        result[p] = (byte)sample;
                        result[p + 1] = (byte)(sample >> 8);
                    }
                    else
                    {
                        result[p] = (byte)((sample >> 8) + 128);
                    }
                }
            }
            return result;
        }
    }

    /// <summary>Registers the events a capture buffer signals as its capture cursor passes given offsets.</summary>
    public class Notify
    {
        private readonly CaptureBuffer buffer;

        public Notify(CaptureBuffer buffer)
        {
            this.buffer = buffer;
        }

        public void SetNotificationPositions(BufferPositionNotify[] positionArray)
        {
            buffer.SetNotifications(positionArray);
        }
    }
}
