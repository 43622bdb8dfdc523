// Stand-in voicemail server: its users, settings and messages, read from (and written to) the mailbox folder.
using System.Globalization;
using System.Text;

namespace VoicemailServer;

/// <summary>One line of server/users.txt.</summary>
public class User
{
    public string Alias, Password, Phone, SmtpAddress, DisplayName, SibToken;
    public int RequireSecureMessages, EnableSTTSecureMessage;
    public bool AccessSTT, SendQuotaExceeded;
    public string ObjectId => "user-" + Alias;
}

/// <summary>A message folder: message.txt (headers, blank line, body) and its attachment files.</summary>
public class Message
{
    public const string DbIdHeader = "x-CalranexUnity-DbMessageId";
    public string Folder, Dir, Body;
    public List<KeyValuePair<string, string>> Headers = new();

    public string Header(string name) =>
        Headers.Where(h => h.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Select(h => h.Value).FirstOrDefault();

    public string Name => Path.GetFileName(Dir);
    /// <summary>The server's database id: the DbMessageId header, else the message folder's name.</summary>
    public string DbId => Header(DbIdHeader) ?? Name;
    public string MsgId => "0:" + DbId;
    public string Uri => "/vmrest/messages/" + MsgId;
    public bool Secure => Header("X-CalranexUnity-Secure") == "1";
    public bool IsVoice =>
        string.Equals(Header("X-CalranexUnity-MessageType"), "Voice", StringComparison.OrdinalIgnoreCase)
        || (Header("x-ciscounity-messagetype") ?? "").Contains("voice", StringComparison.OrdinalIgnoreCase)
        || (Header("Message-Class") ?? "").StartsWith("IPM.Note.Voice", StringComparison.OrdinalIgnoreCase);

    /// <summary>True when id names this message: its DbMessageId, X-Imap-Uid or EntryID header, or its folder name.</summary>
    public bool Matches(string id) =>
        new[] { Header(DbIdHeader), Header("X-Imap-Uid"), Header("EntryID"), Name }
            .Any(k => k != null && k.Equals(id, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The audio streams of the message, in play order: server/audio/&lt;DbId&gt;.wav, &lt;DbId&gt;-1.wav, ...
    /// when present (secure messages keep their audio there), else the message's .wav attachments,
    /// VoiceMessage.wav first.
    /// </summary>
    public List<string> AudioFiles()
    {
        var list = new List<string>();
        string dir = Path.Combine(Store.ServerDir, "audio"), f = Path.Combine(dir, DbId + ".wav");
        for (int i = 1; File.Exists(f); i++)
        {
            list.Add(f);
            f = Path.Combine(dir, DbId + "-" + i + ".wav");
        }
        if (list.Count == 0)
            list.AddRange(Directory.EnumerateFiles(Dir).Where(x => x.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
                .OrderBy(x => !Path.GetFileName(x).Equals("VoiceMessage.wav", StringComparison.OrdinalIgnoreCase))
                .ThenBy(x => x, StringComparer.Ordinal));
        return list;
    }

    /// <summary>The speech-to-text transcription, server/stt/&lt;DbId&gt;.txt, or null.</summary>
    public string SttFile
    {
        get { string f = Path.Combine(Store.ServerDir, "stt", DbId + ".txt"); return File.Exists(f) ? f : null; }
    }
}

public static class Store
{
    public static string Root;
    public static string ServerDir => Path.Combine(Root, "server");
    static readonly object WriteLock = new();

    static IEnumerable<string[]> Lines(string file) =>
        File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#')).Select(l => l.Split('|'))
            : Enumerable.Empty<string[]>();

    static string Col(string[] c, int i) => i < c.Length ? c[i].Trim() : "";
    static int Int(string s, int dflt = 0) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : dflt;
    static bool Bool(string s) => s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);

    /// <summary>server/users.txt: Alias|Password|Phone|RequireSecureMessages|AccessSTT|EnableSTTSecureMessage|SmtpAddress|DisplayName|SendQuotaExceeded|SIBToken</summary>
    public static List<User> Users() => Lines(Path.Combine(ServerDir, "users.txt")).Select(c => new User
    {
        Alias = Col(c, 0), Password = Col(c, 1), Phone = Col(c, 2),
        RequireSecureMessages = Int(Col(c, 3)), AccessSTT = Bool(Col(c, 4)), EnableSTTSecureMessage = Int(Col(c, 5)),
        SmtpAddress = Col(c, 6), DisplayName = Col(c, 7).Length > 0 ? Col(c, 7) : Col(c, 0),
        SendQuotaExceeded = Bool(Col(c, 8)), SibToken = Col(c, 9),
    }).ToList();

    /// <summary>server/config.txt: Name=Value lines (Version, FormatTag).</summary>
    public static string Config(string name, string dflt)
    {
        foreach (var c in Lines(Path.Combine(ServerDir, "config.txt")))
        {
            int eq = c[0].IndexOf('=');
            if (eq > 0 && c[0][..eq].Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
                return c[0][(eq + 1)..].Trim();
        }
        return dflt;
    }

    public static int ConfigInt(string name, int dflt) => Int(Config(name, ""), dflt);

    /// <summary>REST folder names to mailbox folders.</summary>
    public static string FolderName(string restName) => restName.ToLowerInvariant() switch
    {
        "inbox" => "Inbox",
        "deleted" => "Deleted Items",
        _ => null,
    };

    public static Message Load(string dir)
    {
        string file = Path.Combine(dir, "message.txt");
        if (!File.Exists(file))
            return null;
        var m = new Message { Dir = dir, Folder = Path.GetFileName(Path.GetDirectoryName(dir)) };
        var lines = File.ReadAllLines(file);
        int i = 0;
        for (; i < lines.Length && lines[i].Length > 0; i++)
        {
            if ((lines[i][0] == ' ' || lines[i][0] == '\t') && m.Headers.Count > 0)
            {
                var last = m.Headers[^1];
                m.Headers[^1] = new(last.Key, last.Value + " " + lines[i].Trim());
                continue;
            }
            int colon = lines[i].IndexOf(':');
            if (colon > 0)
                m.Headers.Add(new(lines[i][..colon].Trim(), lines[i][(colon + 1)..].Trim()));
        }
        m.Body = string.Join("\n", lines.Skip(i + 1));
        return m;
    }

    public static List<Message> Messages(string folder)
    {
        string dir = Path.Combine(Root, folder);
        if (!Directory.Exists(dir))
            return new();
        return Directory.GetDirectories(dir).OrderBy(d => d, StringComparer.Ordinal).Select(Load).Where(m => m != null).ToList();
    }

    /// <summary>
    /// Finds a message in any folder by an id the clients use: a REST MsgId ("0:" + DbId), a
    /// DbMessageId, an IMAP UID, a Unity id ("02000200" + EntryID) or a message folder name.
    /// </summary>
    public static Message Find(string id)
    {
        if (string.IsNullOrEmpty(id))
            return null;
        var keys = new List<string> { id };
        if (id.StartsWith("0:"))
            keys.Add(id[2..]);
        if (id.StartsWith("02000200") && id.Length > 8)
            keys.Add(id[8..]);
        foreach (string folder in Directory.GetDirectories(Root).Where(d => Path.GetFileName(d) != "server"))
            foreach (var m in Messages(Path.GetFileName(folder)))
                if (keys.Any(m.Matches))
                    return m;
        return null;
    }

    /// <summary>
    /// Delivers a voice message sent through the server as a new message folder in the Inbox.
    /// A secure message keeps its audio on the server (server/audio/&lt;DbId&gt;[-n].wav); another one
    /// carries it as VoiceMessage.wav (further streams VoiceMessage-n.wav).
    /// </summary>
    public static Message Deliver(User from, string subject, List<string> to, List<string> cc, bool secure, bool isPrivate, bool urgent, List<byte[]> streams)
    {
        lock (WriteLock)
        {
            string dbId = Guid.NewGuid().ToString("N");
            DateTime now = DateTime.UtcNow;
            string dir = Path.Combine(Root, "Inbox", now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture) + "-" + dbId[..8]);
            Directory.CreateDirectory(dir);
            int durationMs = streams.Sum(Wav.DurationMs);
            var sb = new StringBuilder();
            void H(string n, string v) => sb.Append(n).Append(": ").Append(v).Append('\n');
            H("Subject", subject ?? "");
            H("From", string.IsNullOrEmpty(from.SmtpAddress) ? from.DisplayName : from.DisplayName + " <" + from.SmtpAddress + ">");
            H("To", string.Join(", ", to));
            if (cc.Count > 0)
                H("Cc", string.Join(", ", cc));
            H("Date", now.ToString("r", CultureInfo.InvariantCulture));
            H("X-CalranexUnity-MessageType", "Voice");
            H("x-ciscounity-messagetype", "voice");
            H("X-CalranexUnity-Secure", secure ? "1" : "0");
            H(Message.DbIdHeader, dbId);
            H("x-ciscounity-messageduration", durationMs.ToString(CultureInfo.InvariantCulture));
            if (isPrivate)
                H("Sensitivity", "Private");
            if (urgent)
                H("Importance", "High");
            sb.Append('\n').Append(secure ? "Secure voice message. Play it with the voicemail add-in.\n" : "Voice message.\n");
            File.WriteAllText(Path.Combine(dir, "message.txt"), sb.ToString());
            string audioDir = Path.Combine(ServerDir, "audio");
            if (secure)
                Directory.CreateDirectory(audioDir);
            for (int i = 0; i < streams.Count; i++)
            {
                string name = secure ? Path.Combine(audioDir, dbId + (i == 0 ? "" : "-" + i) + ".wav")
                                     : Path.Combine(dir, "VoiceMessage" + (i == 0 ? "" : "-" + i) + ".wav");
                File.WriteAllBytes(name, streams[i]);
            }
            return Load(dir);
        }
    }
}
