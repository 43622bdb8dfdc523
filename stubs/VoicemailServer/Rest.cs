// Stand-in voicemail server: the REST API (/vmrest/...) for the current user, and REST call control (/vmrest/calls).
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace VoicemailServer;

public static class Rest
{
    const string LocationId = "location-1", WaveFormatId = "waveformat-1";

    static Task Xml(HttpContext ctx, XElement x, int status = 200)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/xml; charset=utf-8";
        return ctx.Response.WriteAsync("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + x.ToString(SaveOptions.DisableFormatting));
    }

    static XElement E(string name, params object[] content) => new(name, content);

    /// <summary>&lt;ErrorDetails&gt;&lt;errors&gt;&lt;code/&gt;&lt;message/&gt;&lt;/errors&gt;&lt;/ErrorDetails&gt;</summary>
    static Task Error(HttpContext ctx, int status, string code, string message)
    {
        Console.WriteLine($"  rest: {status} {code} {message}");
        return Xml(ctx, E("ErrorDetails", E("errors", E("code", code), E("message", message))), status);
    }

    static int Int(string s, int dflt) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : dflt;

    /// <summary>Basic credentials (Alias:Password) or an SIBToken header.</summary>
    static User Authenticate(HttpContext ctx)
    {
        var users = Store.Users();
        string auth = ctx.Request.Headers.Authorization;
        if (auth != null && auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
        {
            string pair;
            try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth[6..].Trim())); }
            catch (FormatException) { pair = ""; }
            int colon = pair.IndexOf(':');
            if (colon > 0)
                return users.FirstOrDefault(u => u.Alias.Equals(pair[..colon], StringComparison.OrdinalIgnoreCase) && u.Password == pair[(colon + 1)..]);
        }
        string token = ctx.Request.Headers["SIBToken"];
        return string.IsNullOrEmpty(token) ? null : users.FirstOrDefault(u => u.SibToken.Length > 0 && u.SibToken == token);
    }

    public static async Task Handle(HttpContext ctx, string path)
    {
        string method = ctx.Request.Method;
        var seg = path.Split('/', StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray();
        string route = string.Join("/", seg.Select(s => s.ToLowerInvariant()));

        if (route == "version" && HttpMethods.IsGet(method))
        {
            await Xml(ctx, E("VersionInformation", E("version", Store.Config("Version", "12.5.1.10000-1"))));
            return;
        }
        var user = Authenticate(ctx);
        if (user == null)
        {
            ctx.Response.StatusCode = 401;
            ctx.Response.Headers.WWWAuthenticate = "Basic realm=\"voicemail\"";
            return;
        }
        bool get = HttpMethods.IsGet(method), post = HttpMethods.IsPost(method);
        switch (route)
        {
            case "user" when get:
                await Xml(ctx, E("User", E("ObjectId", user.ObjectId), E("Alias", user.Alias), E("DisplayName", user.DisplayName),
                    E("DtmfAccessId", user.Phone), E("SmtpAddress", user.SmtpAddress), E("CosObjectId", "cos-" + user.Alias), E("LocationObjectId", LocationId)));
                return;
            case "user/cos" when get:
                await Xml(ctx, E("Cos", E("ObjectId", "cos-" + user.Alias), E("DisplayName", "Class of service of " + user.Alias),
                    E("RequireSecureMessages", user.RequireSecureMessages), E("AccessSTT", user.AccessSTT), E("EnableSTTSecureMessage", user.EnableSTTSecureMessage)));
                return;
            case "user/location" when get:
                await Xml(ctx, E("ConnectionLocation", E("ObjectId", LocationId), E("DisplayName", "Voicemail server"), E("DefaultWaveFormatObjectId", WaveFormatId)));
                return;
            case "waveformats/" + WaveFormatId when get:
                await Xml(ctx, E("WaveFormat", E("ObjectId", WaveFormatId), E("FormatTag", Store.ConfigInt("FormatTag", 1))));
                return;
            case "mailbox" when get:
            {
                // The size counts every file under Store.Root, other users' messages included, not
                // only this user's mailbox.
                long size = Directory.EnumerateFiles(Store.Root, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
                await Xml(ctx, E("Mailbox", E("DisplayName", user.DisplayName), E("CurrentSizeInBytes", size), E("IsPrimary", true),
                    E("IsStoreMounted", true), E("IsMailboxMounted", true), E("IsSendQuotaExceeded", user.SendQuotaExceeded),
                    E("IsDeletedFolderEnabled", true), E("FoldersURI", "/vmrest/mailbox/folders")));
                return;
            }
            case "mailbox" when post && ctx.Request.Query["method"] == "resync":
                // A resync only writes this log line, and nothing in the store is changed or
                // reread.
                Console.WriteLine($"  rest: mailbox of {user.Alias} resynchronised");
                ctx.Response.StatusCode = 200;
                return;
            case "messages" when post:
                await PostMessage(ctx, user);
                return;
            case "calls" when post:
                await PlaceCall(ctx, user);
                return;
        }
        if (seg.Length == 4 && route.StartsWith("mailbox/folders/") && seg[3].Equals("messages", StringComparison.OrdinalIgnoreCase) && get)
        {
            string folder = Store.FolderName(seg[2]);
            if (folder == null)
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            var list = Store.Messages(folder).Where(m => m.IsVoice).ToList();
            await Xml(ctx, E("Messages", new XAttribute("total", list.Count), list.Select(m => MessageXml(m, false))));
            return;
        }
        if (seg.Length >= 2 && seg[0].Equals("messages", StringComparison.OrdinalIgnoreCase) && get)
        {
            var m = Store.Find(seg[1]);
            if (m == null || seg.Length == 3 || seg.Length > 4 || (seg.Length == 4 && !seg[2].Equals("attachments", StringComparison.OrdinalIgnoreCase)))
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            if (seg.Length == 2)
            {
                await Xml(ctx, MessageXml(m, ctx.Request.Query["details"] == "true"));
                return;
            }
            var files = Attachments(m);
            int n = Int(seg[3], -1);
            if (n < 0 || n >= files.Count)
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            byte[] data = await File.ReadAllBytesAsync(files[n].file);
            ctx.Response.ContentType = files[n].stt ? "text/plain; charset=utf-8" : "audio/wav";
            ctx.Response.ContentLength = data.Length;
            await ctx.Response.Body.WriteAsync(data);
            return;
        }
        if (seg.Length == 2 && seg[0].Equals("calls", StringComparison.OrdinalIgnoreCase))
        {
            var call = PhoneCall.Get(seg[1]);
            if (call == null || call.Owner != user.Alias)
                ctx.Response.StatusCode = 404;
            else if (get)
                await Xml(ctx, CallXml(call));
            else if (HttpMethods.IsDelete(method))
            {
                call.Hangup();
                ctx.Response.StatusCode = 204;
            }
            else if (post || HttpMethods.IsPut(method))
                await ControlCall(ctx, call);
            else
                ctx.Response.StatusCode = 405;
            return;
        }
        ctx.Response.StatusCode = 404;
    }

    /// <summary>A message's attachments: its audio streams, then its transcription (contentID STT.*).</summary>
    static List<(string file, bool stt)> Attachments(Message m)
    {
        var list = m.AudioFiles().Select(f => (f, false)).ToList();
        if (m.SttFile != null)
            list.Add((m.SttFile, true));
        return list;
    }

    static XElement MessageXml(Message m, bool details)
    {
        var audio = m.AudioFiles();
        int duration = Int(m.Header("x-ciscounity-messageduration"), 0);
        if (duration == 0)
            duration = audio.Sum(f => Wav.DurationMs(File.ReadAllBytes(f)));
        var x = E("Message", E("Subject", m.Header("Subject") ?? ""), E("MsgId", m.MsgId), E("URI", m.Uri),
            E("Secure", m.Secure), E("Duration", duration), E("FromDisplayName", m.Header("From") ?? ""));
        if (details)
            x.Add(E("Attachments", Attachments(m).Select((a, i) => E("Attachment",
                E("URI", m.Uri + "/attachments/" + i),
                E("contentType", a.stt ? "text/plain" : "audio/wav; name=VoiceMessage.wav"),
                E("contentID", a.stt ? "STT." + m.DbId : Path.GetFileName(a.file))))));
        return x;
    }

    /// <summary>The parts of a multipart/form-data body in order: name, content type, bytes.</summary>
    static async Task<List<(string name, string type, byte[] data)>> Parts(HttpContext ctx)
    {
        var parts = new List<(string, string, byte[])>();
        if (!MediaTypeHeaderValue.TryParse(ctx.Request.ContentType, out var mt) || !mt.MediaType.Equals("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            return null;
        var reader = new MultipartReader(HeaderUtilities.RemoveQuotes(mt.Boundary).Value, ctx.Request.Body);
        for (var section = await reader.ReadNextSectionAsync(); section != null; section = await reader.ReadNextSectionAsync())
        {
            var ms = new MemoryStream();
            await section.Body.CopyToAsync(ms);
            ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var cd);
            parts.Add((HeaderUtilities.RemoveQuotes(cd?.Name ?? "").Value ?? "", section.ContentType ?? "", ms.ToArray()));
        }
        return parts;
    }

    static XElement ParseXml(byte[] data)
    {
        try { return XDocument.Parse(Encoding.UTF8.GetString(data).TrimStart('\uFEFF')).Root; }
        catch (System.Xml.XmlException) { return null; }
    }

    static string Child(XElement x, string name) =>
        x?.Descendants().FirstOrDefault(e => e.Name.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase))?.Value.Trim();

    static bool IsWav(byte[] d) => Wav.Parse(d) != null;

    /// <summary>
    /// POST /vmrest/messages[?messageid={original MsgId}]: parts "message" (&lt;Message&gt; with Subject,
    /// Secure, Sensitivity, Priority), "recipients" (&lt;Recipients&gt;&lt;Recipient&gt; with Type TO/CC/BCC
    /// and an address: SmtpAddress, DtmfAccessId, Alias or DisplayName) and the audio ("voicemessage",
    /// any WAV part). A forward's audio is the new recording followed by the original's streams.
    /// </summary>
    static async Task PostMessage(HttpContext ctx, User user)
    {
        var parts = await Parts(ctx);
        if (parts == null)
        {
            await Error(ctx, 400, "INVALID_PARAMETER", "multipart/form-data expected");
            return;
        }
        var message = ParseXml(parts.FirstOrDefault(p => p.name == "message").data ?? Array.Empty<byte>());
        var recipients = ParseXml(parts.FirstOrDefault(p => p.name == "recipients").data ?? Array.Empty<byte>());
        var streams = parts.Where(p => p.name != "message" && p.name != "recipients" && IsWav(p.data)).Select(p => p.data).ToList();
        string orig = ctx.Request.Query["messageid"];
        if (!string.IsNullOrEmpty(orig))
        {
            var o = Store.Find(orig);
            if (o == null)
            {
                await Error(ctx, 404, "INVALID_PARAMETER", "no message " + orig);
                return;
            }
            streams.AddRange(o.AudioFiles().Select(File.ReadAllBytes));
        }
        var users = Store.Users();
        string Address(XElement r)
        {
            string a = new[] { "SmtpAddress", "DtmfAccessId", "Alias", "DisplayName" }.Select(n => Child(r, n)).FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? r.Value.Trim();
            var u = users.FirstOrDefault(x => x.Alias.Equals(a, StringComparison.OrdinalIgnoreCase) || x.Phone == a || x.SmtpAddress.Equals(a, StringComparison.OrdinalIgnoreCase));
            return u == null || string.IsNullOrEmpty(u.SmtpAddress) ? a : u.DisplayName + " <" + u.SmtpAddress + ">";
        }
        var to = new List<string>();
        var cc = new List<string>();
        foreach (var r in recipients?.DescendantsAndSelf().Where(e => e.Name.LocalName == "Recipient") ?? Enumerable.Empty<XElement>())
        {
            string type = (Child(r, "Type") ?? "TO").ToUpperInvariant(), a = Address(r);
            if (a.Length > 0 && type != "BCC")
                (type == "CC" ? cc : to).Add(a);
        }
        if (message == null || to.Count + cc.Count == 0 || streams.Count == 0)
        {
            await Error(ctx, 400, "INVALID_PARAMETER", message == null ? "no message part" : streams.Count == 0 ? "no voice message" : "no recipients");
            return;
        }
        if (user.SendQuotaExceeded)
        {
            await Error(ctx, 403, "MAILBOX_SEND_QUOTA_EXCEEDED", "The send quota of the mailbox is exceeded");
            return;
        }
        bool Flag(string name) => (Child(message, name) ?? "").ToLowerInvariant() is "true" or "1";
        bool secure = Child(message, "Secure") == null || Flag("Secure");
        bool isPrivate = Flag("Private") || (Child(message, "Sensitivity") ?? "").Equals("Private", StringComparison.OrdinalIgnoreCase);
        bool urgent = Flag("Urgent") || (Child(message, "Priority") ?? "").Equals("Urgent", StringComparison.OrdinalIgnoreCase);
        var m = Store.Deliver(user, Child(message, "Subject"), to, cc, secure, isPrivate, urgent, streams);
        Console.WriteLine($"  rest: delivered {m.MsgId} ({streams.Count} stream(s), secure {secure}) to {string.Join(", ", to.Concat(cc))} -> {m.Dir}");
        ctx.Response.StatusCode = 202;
    }

    static XElement CallXml(PhoneCall c) => E("Call", E("number", c.Phone), E("id", c.Id), E("connected", c.Connected));

    /// <summary>POST /vmrest/calls with &lt;Call&gt;&lt;number&gt;: 201, Location /vmrest/calls/{id}, the &lt;Call&gt;.</summary>
    static async Task PlaceCall(HttpContext ctx, User user)
    {
        var ms = new MemoryStream();
        await ctx.Request.Body.CopyToAsync(ms);
        string number = Child(ParseXml(ms.ToArray()), "number");
        if (!PhoneCall.Dialable(number))
        {
            await Error(ctx, 400, "INVALID_PARAMETER", "number missing or not dialable");
            return;
        }
        var call = PhoneCall.Place(number, user.Alias);
        ctx.Response.Headers.Location = "/vmrest/calls/" + call.Id;
        await Xml(ctx, CallXml(call), 201);
    }

    /// <summary>
    /// POST or PUT /vmrest/calls/{id} with a &lt;CallControl&gt; (op PLAY/STOP/HANGUP, resourceType,
    /// resourceId, startPosition, speed, volume), either as the XML body or as the "message" part of
    /// multipart/form-data whose other WAV parts (voicemessage0, 1, ...) are played in order (upload
    /// and play). PLAY answers when the audio ends or is stopped: the CallControl with lastResult
    /// 0, or 7 when the call ended.
    /// </summary>
    static async Task ControlCall(HttpContext ctx, PhoneCall call)
    {
        var parts = await Parts(ctx);
        XElement cc;
        var uploaded = new List<byte[]>();
        if (parts != null)
        {
            cc = ParseXml(parts.FirstOrDefault(p => p.name == "message").data ?? Array.Empty<byte>());
            uploaded = parts.Where(p => p.name != "message" && IsWav(p.data)).Select(p => p.data).ToList();
        }
        else
        {
            var ms = new MemoryStream();
            await ctx.Request.Body.CopyToAsync(ms);
            cc = ParseXml(ms.ToArray());
        }
        string op = (Child(cc, "op") ?? "").ToUpperInvariant();
        if (cc == null || op.Length == 0)
        {
            await Error(ctx, 400, "INVALID_PARAMETER", "CallControl with op expected");
            return;
        }
        int result = 0;
        switch (op)
        {
            case "PLAY":
            {
                var streams = uploaded.Count > 0 ? uploaded : AudioStore.ForId(Child(cc, "resourceId"));
                if (streams == null)
                {
                    await Error(ctx, 404, "INVALID_PARAMETER", "no audio for resource " + Child(cc, "resourceId"));
                    return;
                }
                (result, _) = await call.Play(streams, Int(Child(cc, "startPosition"), 0), Int(Child(cc, "speed"), call.Speed), Int(Child(cc, "volume"), call.Volume));
                break;
            }
            case "STOP":
                call.Stop();
                break;
            case "HANGUP":
                call.Hangup();
                break;
            default:
                await Error(ctx, 400, "INVALID_PARAMETER", "unsupported op " + op);
                return;
        }
        var lastResult = cc.Elements().FirstOrDefault(e => e.Name.LocalName == "lastResult");
        if (lastResult != null)
            lastResult.Value = result.ToString(CultureInfo.InvariantCulture);
        else
            cc.Add(E("lastResult", result));
        await Xml(ctx, cc);
    }
}
