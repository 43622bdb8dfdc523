using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace VMO.Tests
{
    /// <summary>
    /// The stand-in voicemail server like VoicemailServerFixture, also serving https with a
    /// certificate that stubs/VoicemailServer/cert.sh makes and trusts for this test run's Mono
    /// (its user store lies under TestEnvironment's XDG_CONFIG_HOME). Host is the https address.
    /// </summary>
    public sealed class HttpsServerFixture : IDisposable
    {
        /// <summary>One certificate for the test run: cert.sh makes it once and trusts it each time.</summary>
        private static readonly string CertDir = Path.Combine(TestPaths.NewTempDir(), "cert");

        public readonly string Mailbox;
        private readonly int m_HttpPort = FreePort(), m_HttpsPort = FreePort();
        private readonly Process m_Process;

        public HttpsServerFixture()
        {
            TestEnvironment.Ensure();
            Mailbox = Path.Combine(TestPaths.NewTempDir(), "mailbox");
            VoicemailServerFixture.CopyFolder(Path.Combine(TestPaths.Root, "samples", "mailbox"), Mailbox);
            Run("sh", String.Format("\"{0}\" \"{1}\"", Path.Combine(TestPaths.Stub("VoicemailServer"), "cert.sh"), CertDir)).WaitForExit();
            string server = Path.Combine(TestPaths.Stub("VoicemailServer"), "bin", "Debug", "net10.0", "VoicemailServer.dll");
            m_Process = Run("dotnet", String.Format("\"{0}\" --mailbox \"{1}\" --port {2} --https-port {3} --cert-dir \"{4}\" --time-factor 10",
                server, Mailbox, m_HttpPort, m_HttpsPort, CertDir));
            for (int i = 0; !Serving(); i++)
            {
                if (i == 300)
                    throw new TimeoutException("the stand-in voicemail server did not start");
                Thread.Sleep(100);
            }
        }

        /// <summary>The address the add-in's Host setting takes (https kinds).</summary>
        public string Host
        {
            get { return "[::1]:" + m_HttpsPort; }
        }

        public string CallsFolder
        {
            get { return Path.Combine(Mailbox, "server", "calls"); }
        }

        private static Process Run(string program, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        private bool Serving()
        {
            try
            {
                using (WebRequest.Create("http://[::1]:" + m_HttpPort + "/vmrest/version").GetResponse())
                    return true;
            }
            catch (WebException)
            {
                return false;
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.IPv6Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
                m_Process.Kill();
            m_Process.Dispose();
        }
    }
}
