// Stand-in voicemail server: the Unity SOAP 1.1 services urn:Authentication and urn:CallControl, read and written as XML.
using System.Globalization;
using System.Xml.Linq;

namespace VoicemailServer;

/// <summary>
/// POST /soap/Authentication or /soap/CallControl (any path under /soap): the body's first element
/// names the operation (Login or LoginRequest ...); the answer is &lt;{Operation}Response&gt; in the
/// same namespace, its fields as child elements in that namespace. Errors are SOAP faults (HTTP
/// 500) whose faultstring is "code:text" with the TRaP codes (23 access denied, 7 no call ...).
/// </summary>
public static class Soap
{
    static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/";

    class Fault : Exception
    {
        public readonly string Code;
        public Fault(string code, string text) : base(text) { Code = code; }
    }

    static Task Send(HttpContext ctx, XElement content, int status = 200)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "text/xml; charset=utf-8";
        var doc = new XDocument(new XElement(Env + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Env), new XElement(Env + "Body", content)));
        return ctx.Response.WriteAsync(doc.Declaration + doc.ToString(SaveOptions.DisableFormatting));
    }

    public static async Task Handle(HttpContext ctx)
    {
        XElement body;
        try
        {
            body = (await XDocument.LoadAsync(ctx.Request.Body, LoadOptions.None, ctx.RequestAborted)).Root?.Element(Env + "Body")?.Elements().FirstOrDefault();
        }
        catch (System.Xml.XmlException)
        {
            body = null;
        }
        if (body == null)
        {
            await Send(ctx, FaultXml("soap:Client", "11:No SOAP body"), 500);
            return;
        }
        string op = body.Name.LocalName.EndsWith("Request") ? body.Name.LocalName[..^7] : body.Name.LocalName;
        XNamespace ns = body.Name.Namespace;
        Console.WriteLine($"  soap: {op} ({ns})");
        string F(string name) => body.Elements().FirstOrDefault(e => e.Name.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase))?.Value;
        try
        {
            var fields = await Run(op, F);
            await Send(ctx, new XElement(ns + (op + "Response"), fields.Select(f => new XElement(ns + f.Key, f.Value))));
        }
        catch (Fault f)
        {
            Console.WriteLine($"  soap: fault {f.Message}");
            await Send(ctx, FaultXml(f.Code, f.Message), 500);
        }
    }

    static XElement FaultXml(string code, string text) =>
        new(Env + "Fault", new XElement("faultcode", code), new XElement("faultstring", text));

    static int Int(string s, int dflt) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : dflt;
    static string Str(int v) => v.ToString(CultureInfo.InvariantCulture);
    static readonly Dictionary<string, string> None = new();

    static async Task<Dictionary<string, string>> Run(string op, Func<string, string> f)
    {
        if (op == "Login")
        {
            var user = Store.Users().FirstOrDefault(u => u.Alias.Equals(f("userName") ?? "", StringComparison.OrdinalIgnoreCase) && u.Password == f("password"));
            if (user == null)
                throw new Fault("soap:Client", "23:Access denied");
            var s = Session.New();
            s.User = user;
            return new() { ["sessionId"] = s.Id };
        }
        var session = Session.Get(f("sessionId"));
        if (session?.User == null)
            throw new Fault("soap:Client", "23:Access denied");
        switch (op)
        {
            case "Logout":
                session.Call?.Hangup();
                Session.Remove(session.Id);
                return None;
            case "RenewLogin":
                return new() { ["sessionId"] = session.Id };
            case "PlaceCall":
            {
                string phone = f("phoneNumber");
                if (!PhoneCall.Dialable(phone))
                    throw new Fault("soap:Client", string.IsNullOrWhiteSpace(phone) ? "13:Missing phone number" : "3:Number restricted");
                session.Call?.Hangup();
                session.Call = PhoneCall.Place(phone, session.User.Alias);
                return new() { ["callId"] = session.Call.Id };
            }
        }
        string callId = f("callId");
        var call = string.IsNullOrEmpty(callId) ? session.Call : PhoneCall.Get(callId);
        if (call != null && call.Owner != session.User.Alias)
            call = null;
        if (call == null || !call.Connected)
            throw new Fault("soap:Server", "7:No connection");
        switch (op)
        {
            case "Hangup":
                call.Hangup();
                if (session.Call == call)
                    session.Call = null;
                return None;
            case "Stop":
                call.Stop();
                return None;
            case "Play":
            {
                var streams = AudioStore.ForId(f("messageId")) ?? throw new Fault("soap:Client", "27:Audio not available");
                var (code, ms) = await call.Play(streams, Int(f("startPosition"), 0), Int(f("speed"), call.Speed), Int(f("volume"), call.Volume));
                if (code != PhoneCall.Ok)
                    throw new Fault("soap:Server", code == PhoneCall.InUse ? "9:Connection in use" : "7:Call ended");
                return new() { ["duration"] = Str(ms) };
            }
            case "Record":
            {
                string id = f("messageId");
                if (!string.IsNullOrEmpty(id) && AudioStore.Get(id) == null)
                    throw new Fault("soap:Client", "18:Invalid audio id");
                var (code, pcm) = await call.Record(Int(f("minLength"), 0), Int(f("maxLength"), 0));
                if (code == PhoneCall.InUse || code == PhoneCall.NoConnection)
                    throw new Fault("soap:Server", code == PhoneCall.InUse ? "9:Connection in use" : "7:Call ended");
                if (code == PhoneCall.Silence)
                    throw new Fault("soap:Server", "24:Recording too short");
                id = AudioStore.SaveRecording(id, Int(f("startPosition"), 0), pcm);
                return new() { ["messageId"] = id, ["duration"] = Str(pcm.Length * 1000 / Wav.Rate) };
            }
            default:
                throw new Fault("soap:Client", "17:Unknown operation " + op);
        }
    }
}
