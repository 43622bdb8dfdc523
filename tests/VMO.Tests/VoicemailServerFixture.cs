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
    public sealed class VoicemailServerFixture : IDisposable
    {
        public readonly string Mailbox;
        public readonly int Port;
        private readonly Process m_Process;

        public VoicemailServerFixture()
        {
            Mailbox = Path.Combine(TestPaths.NewTempDir(), "mailbox");
            CopyFolder(Path.Combine(TestPaths.Root, "samples", "mailbox"), Mailbox);
            Port = FreePort();
            string server = Path.Combine(TestPaths.Stub("VoicemailServer"), "bin", "Debug", "net10.0", "VoicemailServer.dll");
            var info = new ProcessStartInfo("dotnet", String.Format("\"{0}\" --mailbox \"{1}\" --port {2} --time-factor 10", server, Mailbox, Port))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            m_Process = Process.Start(info);
            m_Process.OutputDataReceived += (s, e) => { };
            m_Process.ErrorDataReceived += (s, e) => { };
            m_Process.BeginOutputReadLine();
            m_Process.BeginErrorReadLine();
            WaitUntilServing();
        }

        /// <summary>The address the add-in's Host setting takes.</summary>
        public string Host
        {
            get { return "[::1]:" + Port; }
        }

        public string CallsFolder
        {
            get { return Path.Combine(Mailbox, "server", "calls"); }
        }

        private void WaitUntilServing()
        {
            for (int i = 0; i < 1200; i++)
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create("http://" + Host + "/vmrest/version");
                    using (request.GetResponse())
                        return;
                }
                catch (WebException)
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
