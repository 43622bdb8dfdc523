// Stand-in for Managed DirectX's Microsoft.DirectX.DirectSound: devices, enumeration, formats and descriptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.DirectX.DirectSound
{
    /// <summary>
    /// The stand-in's settings. Playback device: always present; each playback is written to
    /// VMO_SOUND_OUT_DIR (if set). Capture device: present only while VMO_SOUND_IN_WAV names an
    /// existing WAV file, which every recording reads from its start, in real time.
    /// </summary>
    internal static class StandIn
    {
        internal static readonly Guid Speakers = new Guid("5d1c7a2e-3b4f-4e8a-9c61-0a1b2c3d4e01");
        internal static readonly Guid Microphone = new Guid("5d1c7a2e-3b4f-4e8a-9c61-0a1b2c3d4e02");

        internal static string OutDir { get { return Environment.GetEnvironmentVariable("VMO_SOUND_OUT_DIR"); } }

        internal static string InWav { get { return Environment.GetEnvironmentVariable("VMO_SOUND_IN_WAV"); } }

        internal static bool CaptureAvailable
        {
            get { return !string.IsNullOrEmpty(InWav) && File.Exists(InWav); }
        }
    }

    /// <summary>A device failure (no such device, no capture input); DirectX's exceptions are ApplicationExceptions.</summary>
    public class NoDriverException : ApplicationException
    {
        public NoDriverException(string message) : base(message) { }
    }

    public struct DeviceInformation
    {
        public Guid DriverGuid { get; set; }
        public string Description { get; set; }
        public string ModuleName { get; set; }
    }

    /// <summary>Playback devices: the default ("Primary Sound Driver", empty GUID) and the stand-in speakers.</summary>
    public class DevicesCollection : IEnumerable
    {
        private readonly List<DeviceInformation> list = new List<DeviceInformation>();

        /// <summary>
        /// Always lists these same two entries. DirectSound instead enumerates the machine's
        /// playback drivers; here, new Device() accepts only the empty GUID and the speakers GUID.
        /// </summary>
        public DevicesCollection()
        {
            list.Add(new DeviceInformation { DriverGuid = Guid.Empty, Description = "Primary Sound Driver", ModuleName = "" });
            list.Add(new DeviceInformation { DriverGuid = StandIn.Speakers, Description = "Speakers (Stand-in Audio)", ModuleName = "standin.audio.out" });
        }

        public int Count { get { return list.Count; } }

        public DeviceInformation this[int index] { get { return list[index]; } }

        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    /// <summary>
    /// Capture devices: the default ("Primary Sound Capture Driver") is always listed; the stand-in
    /// microphone only when the capture input file exists. A lone default is what a machine without
    /// a microphone shows, and new Capture() then fails.
    /// </summary>
    public class CaptureDevicesCollection : IEnumerable
    {
        private readonly List<DeviceInformation> list = new List<DeviceInformation>();

        /// <summary>
        /// The microphone entry depends on the VMO_SOUND_IN_WAV file, not on the machine's capture
        /// drivers as in DirectSound. The check runs once, so a collection made before the file
        /// exists keeps listing only the default.
        /// </summary>
        public CaptureDevicesCollection()
        {
            list.Add(new DeviceInformation { DriverGuid = Guid.Empty, Description = "Primary Sound Capture Driver", ModuleName = "" });
            if (StandIn.CaptureAvailable)
            {
                list.Add(new DeviceInformation { DriverGuid = StandIn.Microphone, Description = "Microphone (Stand-in Audio)", ModuleName = "standin.audio.in" });
            }
        }

        public int Count { get { return list.Count; } }

        public DeviceInformation this[int index] { get { return list[index]; } }

        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    public enum CooperativeLevel { Normal = 1, Priority = 2 }

    /// <summary>A playback device; an empty GUID means the default device.</summary>
    public class Device
    {
        public Device(Guid driverGuid)
        {
            if (driverGuid != Guid.Empty && driverGuid != StandIn.Speakers)
            {
                throw new NoDriverException("No playback device with GUID " + driverGuid);
            }
            DriverGuid = driverGuid;
        }

        internal Guid DriverGuid { get; private set; }

        /// <summary>
        /// Ignores both arguments and does nothing. In DirectSound, this call sets how the device
        /// shares the sound hardware with other applications for the given window.
        /// </summary>
        public void SetCooperativeLevel(IntPtr owner, CooperativeLevel level) { }
    }

    /// <summary>A capture device; it exists only while the capture input file does.</summary>
    public class Capture
    {
        public Capture(Guid driverGuid)
        {
            if (driverGuid != Guid.Empty && driverGuid != StandIn.Microphone)
            {
                throw new NoDriverException("No capture device with GUID " + driverGuid);
            }
            // Succeeds or fails only by whether the input file exists at construction. DirectSound
            // fails here only when no capture driver is present.
            if (!StandIn.CaptureAvailable)
            {
                throw new NoDriverException("No capture device: VMO_SOUND_IN_WAV does not name an existing WAV file");
            }
            InputPath = StandIn.InWav;
        }

        internal string InputPath { get; private set; }
    }

    public enum WaveFormatTag : short { Pcm = 1 }

    public struct WaveFormat
    {
        public WaveFormatTag FormatTag;
        public short Channels;
        public int SamplesPerSecond;
        public int AverageBytesPerSecond;
        public short BlockAlign;
        public short BitsPerSample;
    }

    [Flags]
    public enum BufferDescriptionFlags { None = 0, ControlVolume = 0x80, GlobalFocus = 0x8000 }

    public class BufferDescription
    {
        public BufferDescriptionFlags Flags { get; set; }
    }

    public class CaptureBufferDescription
    {
        public WaveFormat Format { get; set; }
        public int BufferBytes { get; set; }
        public bool ControlEffects { get; set; }
        public bool WaveMapped { get; set; }
    }

    [Flags]
    public enum BufferPlayFlags { Default = 0 }

    public enum LockFlag { None = 0 }

    public struct BufferCaps
    {
        public int BufferBytes { get; internal set; }
    }

    public struct CaptureBufferCaps
    {
        public int BufferBytes { get; internal set; }
    }

    public struct BufferStatus
    {
        public bool Playing { get; internal set; }
    }

    public struct BufferPositionNotify
    {
        public int Offset;
        public IntPtr EventNotifyHandle;
    }

    /// <summary>Reads and writes RIFF/WAVE PCM data.</summary>
    internal static class Wav
    {
        /// <summary>The PCM sample bytes of a WAV image (whole blocks); ArgumentException if it is not PCM WAV.</summary>
        internal static byte[] Read(byte[] file, int length, out WaveFormat format)
        {
            format = new WaveFormat();
            if (length < 12 || Tag(file, 0) != "RIFF" || Tag(file, 8) != "WAVE")
            {
                throw new ArgumentException("Not a RIFF/WAVE stream");
            }
            bool haveFormat = false;
            int pos = 12;
            while (pos + 8 <= length)
            {
                string id = Tag(file, pos);
                int size = BitConverter.ToInt32(file, pos + 4);
                int body = pos + 8;
                if (size < 0 || size > length - body)
                {
                    size = length - body;
                }
                if (id == "fmt " && size >= 16)
                {
                    format.FormatTag = (WaveFormatTag)BitConverter.ToInt16(file, body);
                    format.Channels = BitConverter.ToInt16(file, body + 2);
                    format.SamplesPerSecond = BitConverter.ToInt32(file, body + 4);
                    format.AverageBytesPerSecond = BitConverter.ToInt32(file, body + 8);
                    format.BlockAlign = BitConverter.ToInt16(file, body + 12);
                    format.BitsPerSample = BitConverter.ToInt16(file, body + 14);
                    haveFormat = true;
                }
                else if (id == "data")
                {
                    if (!haveFormat || format.FormatTag != WaveFormatTag.Pcm || format.BlockAlign <= 0 || format.AverageBytesPerSecond <= 0)
                    {
                        throw new ArgumentException("Only PCM WAV data can be played or captured");
                    }
                    byte[] data = new byte[size - size % format.BlockAlign];
                    Buffer.BlockCopy(file, body, data, 0, data.Length);
                    return data;
                }
                pos = body + size + (size & 1);
            }
            throw new ArgumentException("WAV stream has no data chunk");
        }

        internal static void Write(string path, WaveFormat f, byte[] data, int count)
        {
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(new[] { (byte)'R', (byte)'I', (byte)'F', (byte)'F' });
                w.Write(36 + count);
                w.Write(new[] { (byte)'W', (byte)'A', (byte)'V', (byte)'E', (byte)'f', (byte)'m', (byte)'t', (byte)' ' });
                w.Write(16);
                w.Write((short)f.FormatTag);
                w.Write(f.Channels);
                w.Write(f.SamplesPerSecond);
                w.Write(f.AverageBytesPerSecond);
                w.Write(f.BlockAlign);
                w.Write(f.BitsPerSample);
                w.Write(new[] { (byte)'d', (byte)'a', (byte)'t', (byte)'a' });
                w.Write(count);
                w.Write(data, 0, count);
            }
        }

        private static string Tag(byte[] b, int at)
        {
            return System.Text.Encoding.ASCII.GetString(b, at, 4);
        }
    }
}
