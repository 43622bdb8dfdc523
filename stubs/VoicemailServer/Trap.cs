// Stand-in voicemail server: TRaP (telephone record and playback: cutrap/go?op=..., j_security_check) and the audio download.
using System.Globalization;

namespace VoicemailServer;

/// <summary>A TRaP session (cookie JSESSIONID) or a SOAP login (sessionId): its user and its call.</summary>
public class Session
{
    public string Id;
    public User User;
    public PhoneCall Call;

    static readonly Dictionary<string, Session> All = new();

    public static Session New()
    {
        var s = new Session { Id = Guid.NewGuid().ToString("N") };
        lock (All)
            All[s.Id] = s;
        return s;
    }

    public static Session Get(string id)
    {
        lock (All)
            return id != null && All.TryGetValue(id, out var s) ? s : null;
    }

    public static void Remove(string id)
    {
        lock (All)
            All.Remove(id);
    }
}

public static class Trap
{
    /// <summary>A TRaP answer: "code:text" (0 = success).</summary>
    static Task Reply(HttpContext ctx, int code, string text)
    {
        ctx.Response.ContentType = "text/plain; charset=utf-8";
        Console.WriteLine($"  trap: {code}:{text}");
        return ctx.Response.WriteAsync(code.ToString(CultureInfo.InvariantCulture) + ":" + text);
    }

    static int Int(string s, int dflt) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : dflt;

    static Session NewSession(HttpContext ctx)
    {
        var s = Session.New();
        ctx.Response.Cookies.Append("JSESSIONID", s.Id, new CookieOptions { Path = "/" });
        return s;
    }

    static User FindUser(string alias, string password) =>
        Store.Users().FirstOrDefault(u => u.Alias.Equals(alias ?? "", StringComparison.OrdinalIgnoreCase) && u.Password == password);

    static User FindByToken(string token) =>
        string.IsNullOrEmpty(token) ? null : Store.Users().FirstOrDefault(u => u.SibToken.Length > 0 && u.SibToken == token);

    public static async Task Handle(HttpContext ctx, string path)
    {
        var q = ctx.Request.Query;
        var s = Session.Get(ctx.Request.Cookies["JSESSIONID"]);
        if (path == "j_security_check")
        {
            s ??= NewSession(ctx);
            var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
            s.User = form == null ? null : FindUser(form["j_username"], form["j_password"]);
            await (s.User == null ? Reply(ctx, 23, "Access denied") : Reply(ctx, 0, "OK"));
            return;
        }
        if (path != "go")
        {
            ctx.Response.StatusCode = 404;
            return;
        }
        string op = q["op"];
        if (string.IsNullOrEmpty(op))
        {
            await Reply(ctx, 11, "Missing op");
            return;
        }
        if (op == "session")
        {
            s ??= NewSession(ctx);
            s.User ??= FindByToken(ctx.Request.Headers["SIBToken"]);
            await (s.User == null ? Reply(ctx, 23, "Access denied") : Reply(ctx, 0, "OK"));
            return;
        }
        if (s?.User == null)
        {
            await Reply(ctx, 23, "Access denied");
            return;
        }
        string audioId = q["audioid"], msgId = q.ContainsKey("uid") ? q["uid"] : q["messageid"];
        switch (op)
        {
            case "connect":
            {
                string phone = q["phone"];
                if (string.IsNullOrWhiteSpace(phone))
                    await Reply(ctx, 13, "Missing phone number");
                else if (!PhoneCall.Dialable(phone))
                    await Reply(ctx, 3, "Number restricted");
                else
                {
                    s.Call?.Hangup();
                    s.Call = PhoneCall.Place(phone, s.User.Alias);
                    await Reply(ctx, 0, "Connected");
                }
                return;
            }
            case "play":
            {
                if (s.Call == null || !s.Call.Connected)
                {
                    await Reply(ctx, 7, "No connection");
                    return;
                }
                List<byte[]> streams = !string.IsNullOrEmpty(audioId) ? AudioStore.Get(audioId) : AudioStore.ForId(msgId);
                if (streams == null)
                {
                    await (!string.IsNullOrEmpty(audioId) ? Reply(ctx, 18, "Invalid audio id")
                         : string.IsNullOrEmpty(msgId) ? Reply(ctx, 12, "Missing audio id") : Reply(ctx, 23, "No such message"));
                    return;
                }
                var (code, ms) = await s.Call.Play(streams, Int(q["startpos"], 0), Int(q["speed"], 100), Int(q["volume"], 100));
                if (!string.IsNullOrEmpty(audioId))
                    ctx.Response.Headers["Audioid"] = audioId;
                await Reply(ctx, code, code == 0 ? $"Played {ms} ms" : code == 7 ? "Call ended" : "Connection in use");
                return;
            }
            case "record":
            {
                if (s.Call == null || !s.Call.Connected)
                {
                    await Reply(ctx, 7, "No connection");
                    return;
                }
                if (!string.IsNullOrEmpty(audioId) && AudioStore.Get(audioId) == null)
                {
                    await Reply(ctx, 18, "Invalid audio id");
                    return;
                }
                if (string.IsNullOrEmpty(audioId) && q["generateaudioid"] != "1")
                {
                    await Reply(ctx, 12, "Missing audio id");
                    return;
                }
                var (code, pcm) = await s.Call.Record(Int(q["minlength"], 0), Int(q["maxlength"], 0));
                if (pcm != null && code != PhoneCall.InUse)
                    ctx.Response.Headers["Audioid"] = AudioStore.SaveRecording(audioId, Int(q["startpos"], 0), pcm);
                await Reply(ctx, code, code switch { 0 => $"Recorded {pcm.Length * 1000 / Wav.Rate} ms", 7 => "Call ended", 24 => "Recording too short", _ => "Connection in use" });
                return;
            }
            case "stop":
                s.Call?.Stop();
                await Reply(ctx, 0, "Stopped");
                return;
            case "hangup":
                s.Call?.Hangup();
                s.Call = null;
                await Reply(ctx, 0, "Hung up");
                return;
            case "open":
            {
                var m = Store.Find(msgId);
                var files = m?.AudioFiles();
                if (m == null)
                    await Reply(ctx, 23, "No such message");
                else if (files.Count == 0)
                    await Reply(ctx, 27, "Audio not available");
                else
                {
                    ctx.Response.Headers["Audioid"] = AudioStore.Add(files.Select(File.ReadAllBytes).ToList());
                    ctx.Response.Headers["StreamCount"] = files.Count.ToString(CultureInfo.InvariantCulture);
                    await Reply(ctx, 0, "Opened");
                }
                return;
            }
            default:
                await Reply(ctx, 17, "Unknown op");
                return;
        }
    }

    /// <summary>
    /// ciscopca/unitymessageserver/ums.do?opCode=getAudio&amp;messageId={audio id or message id}&amp;streamId=n:
    /// the n-th stream as WAV, for a logged-in TRaP session (cookie).
    /// </summary>
    public static async Task GetAudio(HttpContext ctx)
    {
        var q = ctx.Request.Query;
        var s = Session.Get(ctx.Request.Cookies["JSESSIONID"]);
        if (s?.User == null)
        {
            ctx.Response.StatusCode = 401;
            return;
        }
        var streams = q["opCode"] == "getAudio" ? AudioStore.ForId(q["messageId"]) : null;
        int n = Int(q["streamId"], 0);
        if (streams == null || n < 0 || n >= streams.Count)
        {
            ctx.Response.StatusCode = 404;
            return;
        }
        ctx.Response.ContentType = "audio/wav";
        ctx.Response.ContentLength = streams[n].Length;
        await ctx.Response.Body.WriteAsync(streams[n]);
    }
}
