// Stand-in voicemail server: the telephone side (no phone exists: a call plays into a WAV file and records from one).
using System.Diagnostics;
using System.Globalization;

namespace VoicemailServer;

/// <summary>WAV files; the server's own audio is 8 kHz, 16-bit, mono PCM.</summary>
public static class Wav
{
    public const int Rate = 8000;

    /// <summary>Format tag, channels, rate, bits, data offset and length of a RIFF WAVE file, or null.</summary>
    public static (int tag, int channels, int rate, int bits, int byteRate, int data, int length)? Parse(byte[] wav)
    {
        if (wav == null || wav.Length < 12 || BitConverter.ToInt32(wav, 0) != 0x46464952 || BitConverter.ToInt32(wav, 8) != 0x45564157)
            return null;
        int tag = 0, ch = 0, rate = 0, bits = 0, byteRate = 0;
        for (int p = 12; p + 8 <= wav.Length;)
        {
            int id = BitConverter.ToInt32(wav, p), size = BitConverter.ToInt32(wav, p + 4);
            if (id == 0x20746d66 && p + 24 <= wav.Length) // "fmt "
            {
                tag = BitConverter.ToUInt16(wav, p + 8); ch = BitConverter.ToUInt16(wav, p + 10);
                rate = BitConverter.ToInt32(wav, p + 12); byteRate = BitConverter.ToInt32(wav, p + 16);
                bits = BitConverter.ToUInt16(wav, p + 22);
            }
            else if (id == 0x61746164) // "data"
                return (tag, ch, rate, bits, byteRate, p + 8, Math.Max(0, Math.Min(size, wav.Length - p - 8)));
            p += 8 + size + (size & 1);
        }
        return null;
    }

    public static int DurationMs(byte[] wav)
    {
        var f = Parse(wav);
        return f == null || f.Value.byteRate <= 0 ? 0 : (int)(f.Value.length * 1000L / f.Value.byteRate);
    }

    public static byte[] Build(short[] pcm)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        WriteHeader(w, pcm.Length * 2);
        foreach (short s in pcm)
            w.Write(s);
        return ms.ToArray();
    }

    static void WriteHeader(BinaryWriter w, int dataBytes)
    {
        w.Write(0x46464952); w.Write(36 + dataBytes); w.Write(0x45564157);
        w.Write(0x20746d66); w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(Rate); w.Write(Rate * 2); w.Write((short)2); w.Write((short)16);
        w.Write(0x61746164); w.Write(dataBytes);
    }

    /// <summary>Appends samples to a WAV file made by this class (creates it when missing).</summary>
    public static void Append(string file, short[] pcm)
    {
        using var fs = new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite);
        var w = new BinaryWriter(fs);
        if (fs.Length < 44)
        {
            fs.SetLength(0);
            WriteHeader(w, 0);
        }
        fs.Seek(0, SeekOrigin.End);
        foreach (short s in pcm)
            w.Write(s);
        int data = (int)fs.Length - 44;
        fs.Seek(4, SeekOrigin.Begin); w.Write(36 + data);
        fs.Seek(40, SeekOrigin.Begin); w.Write(data);
    }

    /// <summary>
    /// Any WAV to 8 kHz 16-bit mono samples; formats other than that one (other PCM, G.711, GSM 6.10)
    /// go through sox, as do the sox effects given (e.g. "tempo", "-s", "1.5").
    /// </summary>
    public static short[] ToPcm(byte[] wav, params string[] effects)
    {
        var f = Parse(wav) ?? throw new InvalidDataException("not a WAV file");
        if (f.tag == 1 && f.channels == 1 && f.rate == Rate && f.bits == 16 && effects.Length == 0)
        {
            var pcm = new short[f.length / 2];
            Buffer.BlockCopy(wav, f.data, pcm, 0, pcm.Length * 2);
            return pcm;
        }
        string tmp = Path.Combine(Path.GetTempPath(), "vmserver-" + Guid.NewGuid().ToString("N"));
        try
        {
            File.WriteAllBytes(tmp + "-in.wav", wav);
            var psi = new ProcessStartInfo("sox") { RedirectStandardError = true, UseShellExecute = false };
            foreach (string a in new[] { "-q", tmp + "-in.wav", "-t", "wav", "-e", "signed-integer", "-b", "16", "-c", "1", "-r", "8000", tmp + "-out.wav" }.Concat(effects))
                psi.ArgumentList.Add(a);
            using var p = Process.Start(psi);
            string err = p.StandardError.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0)
                throw new InvalidDataException("sox: " + err.Trim());
            return ToPcm(File.ReadAllBytes(tmp + "-out.wav"));
        }
        finally
        {
            File.Delete(tmp + "-in.wav");
            File.Delete(tmp + "-out.wav");
        }
    }
}

/// <summary>
/// A call to a phone number. What is played is appended, as it is heard, to
/// &lt;out&gt;/call-&lt;phone&gt;-&lt;n&gt;.wav; what is recorded is read from the record WAV. Both run in real
/// time divided by the time factor; one play or record at a time, ended by Stop or Hangup.
/// </summary>
public class PhoneCall
{
    public static string OutDir, RecordWav;
    public static double TimeFactor = 1;
    static readonly Dictionary<string, int> Counts = new();
    public static readonly Dictionary<string, PhoneCall> All = new();

    public string Id, Phone, File, Owner;
    public int Volume = 100, Speed = 100;
    public volatile bool Connected = true;
    CancellationTokenSource op;

    /// <summary>TRaP-style result codes.</summary>
    public const int Ok = 0, NoConnection = 7, InUse = 9, Silence = 24;

    public static PhoneCall Place(string phone, string owner)
    {
        string safe = new string(phone.Where(c => char.IsLetterOrDigit(c) || c == '+').ToArray());
        lock (All)
        {
            Counts.TryGetValue(safe, out int n);
            Counts[safe] = ++n;
            var call = new PhoneCall { Id = (All.Count + 1).ToString(CultureInfo.InvariantCulture), Phone = phone, Owner = owner };
            call.File = Path.Combine(OutDir, "call-" + safe + "-" + n + ".wav");
            All[call.Id] = call;
            Console.WriteLine($"  phone: call {call.Id} to {phone} -> {call.File}");
            return call;
        }
    }

    /// <summary>Whether a number can be dialled (digits and + * # - space ( ) only).</summary>
    public static bool Dialable(string phone) =>
        !string.IsNullOrWhiteSpace(phone) && phone.Any(char.IsDigit) && phone.All(c => char.IsDigit(c) || "+*#-() ".Contains(c));

    public static PhoneCall Get(string id)
    {
        lock (All)
            return id != null && All.TryGetValue(id, out var c) ? c : null;
    }

    CancellationTokenSource Begin()
    {
        lock (this)
        {
            if (op != null)
                return null;
            return op = new CancellationTokenSource();
        }
    }

    void End()
    {
        lock (this)
            op = null;
    }

    public void Stop()
    {
        lock (this)
            op?.Cancel();
    }

    public void Hangup()
    {
        Connected = false;
        Stop();
        Console.WriteLine($"  phone: call {Id} to {Phone} hung up");
    }

    /// <summary>Waits until ms of audio would have passed since the clock started; false when cancelled.</summary>
    static async Task<bool> Until(Stopwatch clock, long ms, CancellationToken token)
    {
        long wait = (long)(ms / TimeFactor) - clock.ElapsedMilliseconds;
        try
        {
            if (wait > 0)
                await Task.Delay((int)wait, token);
            return !token.IsCancellationRequested;
        }
        catch (OperationCanceledException)
        {
            return false;
        }
    }

    /// <summary>
    /// Plays the streams one after another from startMs (speed and volume in percent, 100 =
    /// unchanged); returns the result code and the milliseconds played.
    /// </summary>
    public async Task<(int code, int playedMs)> Play(List<byte[]> streams, int startMs, int speed, int volume)
    {
        if (!Connected)
            return (NoConnection, 0);
        var cts = Begin();
        if (cts == null)
            return (InUse, 0);
        var heard = new List<short>();
        try
        {
            var all = streams.SelectMany(s => Wav.ToPcm(s)).Skip(Math.Max(0, startMs) * Wav.Rate / 1000).ToArray();
            if (speed > 0 && speed != 100 && all.Length > 0)
                all = Wav.ToPcm(Wav.Build(all), "tempo", "-s", (speed / 100.0).ToString("0.###", CultureInfo.InvariantCulture));
            double gain = Math.Clamp(volume, 0, 200) / 100.0;
            Console.WriteLine($"  phone: call {Id} plays {all.Length * 1000 / Wav.Rate} ms (start {startMs} ms, speed {speed}%, volume {volume}%)");
            var clock = Stopwatch.StartNew();
            const int chunk = Wav.Rate / 10;
            for (int pos = 0; pos < all.Length; pos += chunk)
            {
                if (!await Until(clock, (long)pos * 1000 / Wav.Rate, cts.Token))
                    break;
                for (int i = pos; i < Math.Min(all.Length, pos + chunk); i++)
                    heard.Add((short)Math.Clamp(all[i] * gain, short.MinValue, short.MaxValue));
            }
            if (heard.Count == all.Length)
                await Until(clock, (long)all.Length * 1000 / Wav.Rate, cts.Token);
            return (Connected ? Ok : NoConnection, heard.Count * 1000 / Wav.Rate);
        }
        finally
        {
            lock (All)
                Wav.Append(File, heard.ToArray());
            End();
        }
    }

    /// <summary>
    /// Records from the record WAV until maxMs, its end, Stop or Hangup. Returns the code
    /// (Silence when shorter than minMs) and the samples.
    /// </summary>
    public async Task<(int code, short[] pcm)> Record(int minMs, int maxMs)
    {
        if (!Connected)
            return (NoConnection, null);
        var cts = Begin();
        if (cts == null)
            return (InUse, null);
        try
        {
            var source = RecordWav != null && System.IO.File.Exists(RecordWav) ? Wav.ToPcm(System.IO.File.ReadAllBytes(RecordWav)) : new short[0];
            int total = maxMs > 0 ? (int)Math.Min(source.Length, (long)maxMs * Wav.Rate / 1000) : source.Length;
            Console.WriteLine($"  phone: call {Id} records up to {total * 1000 / Wav.Rate} ms from {RecordWav}");
            var clock = Stopwatch.StartNew();
            int got = 0;
            const int chunk = Wav.Rate / 10;
            while (got < total && await Until(clock, (long)Math.Min(total, got + chunk) * 1000 / Wav.Rate, cts.Token))
                got = Math.Min(total, got + chunk);
            var pcm = source.Take(got).ToArray();
            if (!Connected)
                return (NoConnection, pcm);
            return (pcm.Length * 1000L / Wav.Rate < minMs ? Silence : Ok, pcm);
        }
        finally
        {
            End();
        }
    }
}

/// <summary>Audio kept by the server under an audio id: recordings and opened messages.</summary>
public static class AudioStore
{
    static readonly Dictionary<string, List<byte[]>> Items = new();

    public static string Add(List<byte[]> streams, string id = null)
    {
        lock (Items)
        {
            id ??= Guid.NewGuid().ToString("N");
            Items[id] = streams;
            return id;
        }
    }

    public static List<byte[]> Get(string id)
    {
        lock (Items)
            return id != null && Items.TryGetValue(id, out var s) ? s : null;
    }

    /// <summary>A message's streams by any id Store.Find accepts, or an audio id.</summary>
    public static List<byte[]> ForId(string id)
    {
        var s = Get(id);
        if (s != null)
            return s;
        var m = Store.Find(id);
        if (m == null)
            return null;
        var files = m.AudioFiles();
        return files.Count == 0 ? null : files.Select(System.IO.File.ReadAllBytes).ToList();
    }

    /// <summary>Records into audio id (new when null), replacing what lies after startMs of it.</summary>
    public static string SaveRecording(string id, int startMs, short[] pcm)
    {
        var old = Get(id);
        var keep = old == null || old.Count == 0 ? new short[0] : Wav.ToPcm(old[0]).Take(Math.Max(0, startMs) * Wav.Rate / 1000).ToArray();
        return Add(new List<byte[]> { Wav.Build(keep.Concat(pcm).ToArray()) }, old == null ? null : id);
    }
}
