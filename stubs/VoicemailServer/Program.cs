// Stand-in voicemail server: start-up (flags, Kestrel on [::1]), request log and dispatch.
using System.Diagnostics;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace VoicemailServer;

public static class Program
{
    const string Usage =
        "usage: VoicemailServer --mailbox DIR [--port 8080] [--https-port 8443 --cert-dir DIR]\n" +
        "                       [--out DIR] [--record WAV] [--time-factor 1]";

    public static int Main(string[] args)
    {
        var opt = new Dictionary<string, string>();
        for (int i = 0; i < args.Length; i++)
        {
            if (!args[i].StartsWith("--") || i + 1 >= args.Length)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            opt[args[i][2..]] = args[++i];
        }
        string Opt(string name, string dflt = null) => opt.TryGetValue(name, out var v) ? v : dflt;
        if (Opt("mailbox") == null || !Directory.Exists(Opt("mailbox")) || opt.Keys.Except(new[] { "mailbox", "port", "https-port", "cert-dir", "out", "record", "time-factor" }).Any())
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        Store.Root = Path.GetFullPath(Opt("mailbox"));
        PhoneCall.OutDir = Path.GetFullPath(Opt("out", Path.Combine(Store.ServerDir, "calls")));
        Directory.CreateDirectory(PhoneCall.OutDir);
        PhoneCall.RecordWav = Path.GetFullPath(Opt("record", Path.Combine(Store.ServerDir, "record.wav")));
        PhoneCall.TimeFactor = double.Parse(Opt("time-factor", "1"), System.Globalization.CultureInfo.InvariantCulture);
        int port = int.Parse(Opt("port", "8080")), httpsPort = int.Parse(Opt("https-port", "0"));
        X509Certificate2 cert = null;
        if (httpsPort > 0)
        {
            string dir = Opt("cert-dir") ?? throw new ArgumentException("--https-port needs --cert-dir (made by cert.sh)");
            cert = X509Certificate2.CreateFromPemFile(Path.Combine(dir, "server.crt"), Path.Combine(dir, "server.key"));
        }

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = Array.Empty<string>(), ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k =>
        {
            // Mono's client can hold a request body back for seconds under load (it then read an
            // empty answer): the body is waited for however slowly it comes.
            k.Limits.MinRequestBodyDataRate = null;
            k.Listen(IPAddress.IPv6Loopback, port);
            if (cert != null)
                k.Listen(IPAddress.IPv6Loopback, httpsPort, l => l.UseHttps(cert));
        });
        var app = builder.Build();
        app.Run(Serve);
        Console.WriteLine($"voicemail server: mailbox {Store.Root}, http://[::1]:{port}/" + (cert != null ? $", https://[::1]:{httpsPort}/" : "") +
                          $", calls -> {PhoneCall.OutDir}, record <- {PhoneCall.RecordWav}, time factor {PhoneCall.TimeFactor}");
        app.Run();
        return 0;
    }

    static readonly Regex Secret = new("((?:j_)?password=)[^&]*", RegexOptions.IgnoreCase);

    static async Task Serve(HttpContext ctx)
    {
        var clock = Stopwatch.StartNew();
        string line = $"{ctx.Request.Method} {ctx.Request.Scheme}://{ctx.Request.Host}{Secret.Replace(ctx.Request.Path + ctx.Request.QueryString.Value, "$1***")}";
        Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} <- {line}");
        try
        {
            string p = ctx.Request.Path.Value ?? "";
            if (p.StartsWith("/vmrest", StringComparison.OrdinalIgnoreCase))
                await Rest.Handle(ctx, p);
            else if (p.StartsWith("/cutrap/", StringComparison.OrdinalIgnoreCase))
                await Trap.Handle(ctx, p["/cutrap/".Length..]);
            else if (p.Equals("/ciscopca/unitymessageserver/ums.do", StringComparison.OrdinalIgnoreCase))
                await Trap.GetAudio(ctx);
            else if (p.StartsWith("/soap", StringComparison.OrdinalIgnoreCase) && HttpMethods.IsPost(ctx.Request.Method))
                await Soap.Handle(ctx);
            else
                ctx.Response.StatusCode = 404;
        }
        catch (Exception e)
        {
            Console.WriteLine($"  error: {e}");
            if (!ctx.Response.HasStarted)
                ctx.Response.StatusCode = 500;
        }
        Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} -> {line} {ctx.Response.StatusCode} ({clock.ElapsedMilliseconds} ms)");
    }
}
