using System;
using System.Diagnostics;
using System.IO;

namespace VMO.Tests
{
    /// <summary>Where the checkout and the programs under test are, and how a program is run on Mono.</summary>
    internal static class TestPaths
    {
        public static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "VMO.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>A file of the test's output folder (the referenced programs are copied there).</summary>
        public static string Output(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        public static string Stub(string name)
        {
            return Path.Combine(Root, "stubs", name);
        }

        public static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "vmo-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Runs a program on Mono with the stand-ins' settings and returns what it printed.</summary>
        public static string RunMono(string exe, string workDir, params string[] environment)
        {
            var info = new ProcessStartInfo("mono", "\"" + exe + "\"")
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["PATH"] = Stub("Installer") + ":" + Environment.GetEnvironmentVariable("PATH");
            for (int i = 0; i + 1 < environment.Length; i += 2)
                info.EnvironmentVariables[environment[i]] = environment[i + 1];
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
