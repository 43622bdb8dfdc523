using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace VMO.Tests
{
    /// <summary>
    /// The stand-in voicemail server on [::1] over a copy of the sample mailbox (samples/mailbox);
    /// calls play ten times faster than real time.
    /// </summary>
    public class VoicemailServerFixture : IDisposable
    {
        /// <summary>One certificate for the test run: cert.sh makes it once and trusts it each time.</summary>
        private static readonly string CertDir = Path.Combine(TestPaths.NewTempDir(), "cert");

        public readonly string Mailbox;
        public readonly int Port;
        private readonly int m_HttpsPort;
        private readonly Process m_Process;

        public VoicemailServerFixture()
            : this(false)
        {
        }

        /// <summary>
        /// With https, the server also serves https with a certificate that
        /// stubs/VoicemailServer/cert.sh makes and trusts for this test run's Mono (its user store
        /// lies under TestEnvironment's XDG_CONFIG_HOME), and Host is the https address.
        /// </summary>
        protected VoicemailServerFixture(bool https)
        {
            TestEnvironment.Ensure();
            Mailbox = Path.Combine(TestPaths.NewTempDir(), "mailbox");
            CopyFolder(Path.Combine(TestPaths.Root, "samples", "mailbox"), Mailbox);
            Port = FreePort();
            string server = Path.Combine(TestPaths.Stub("VoicemailServer"), "bin", "Debug", "net10.0", "VoicemailServer.dll");
            string arguments = String.Format("\"{0}\" --mailbox \"{1}\" --port {2} --time-factor 10", server, Mailbox, Port);
            if (https)
            {
                m_HttpsPort = FreePort();
                Run("sh", String.Format("\"{0}\" \"{1}\"", Path.Combine(TestPaths.Stub("VoicemailServer"), "cert.sh"), CertDir)).WaitForExit();
                arguments += String.Format(" --https-port {0} --cert-dir \"{1}\"", m_HttpsPort, CertDir);
            }
            m_Process = Run("dotnet", arguments);
            WaitUntilServing();
        }

        /// <summary>The address the add-in's Host setting takes.</summary>
        public string Host
        {
            get { return "[::1]:" + (m_HttpsPort != 0 ? m_HttpsPort : Port); }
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

        private void WaitUntilServing()
        {
            for (int i = 0; i < 1200; i++)
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create("http://[::1]:" + Port + "/vmrest/version");
                    using (request.GetResponse())
                    {
                    }
                    // The https port is bound after the http one, up to a second later.
                    if (m_HttpsPort != 0)
                        using (var client = new TcpClient(AddressFamily.InterNetworkV6))
                            client.Connect(IPAddress.IPv6Loopback, m_HttpsPort);
                    return;
                }
                catch (Exception e) when (e is WebException || e is SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("the stand-in voicemail server did not start");
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.IPv6Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Makes the server's file a pipe: a request that reads it waits until the test writes to
        /// the pipe's stream, which the returned function gives once the server has opened it.
        /// </summary>
        public static Func<FileStream> Pipe(string file)
        {
            File.Delete(file);
            Process.Start("mkfifo", "\"" + file + "\"").WaitForExit();
            FileStream pipe = null;
            new Thread(() => pipe = new FileStream(file, FileMode.Open, FileAccess.Write)) { IsBackground = true }.Start();
            return () => pipe;
        }

        public static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
                m_Process.Kill();
            m_Process.Dispose();
        }
    }
}
