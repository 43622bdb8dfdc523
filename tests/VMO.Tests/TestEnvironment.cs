using System;
using System.IO;

namespace VMO.Tests
{
    /// <summary>
    /// Starts the tests' registry afresh and points the user's folders at a folder of the test run, before the
    /// library first reads them, and logs at Info. The sound stand-in has its speakers and microphone from
    /// the first (the library lists the devices once per application domain).
    /// </summary>
    internal static class TestEnvironment
    {
        /// <summary>The tests' own home (test.runsettings), where Mono keeps HKEY_CURRENT_USER.</summary>
        public static readonly string Home = Environment.GetEnvironmentVariable("HOME");

        static TestEnvironment()
        {
            // A test's own application domain (AudioSetup.InOwnDomain) shares the process's environment and registry.
            if (Environment.GetEnvironmentVariable("VMO_TESTS_STARTED") != null)
                return;
            Environment.SetEnvironmentVariable("VMO_TESTS_STARTED", "1");
            Environment.SetEnvironmentVariable("VMO_SOUND_IN_WAV", Path.Combine(TestPaths.Root, "samples", "mailbox", "server", "record.wav"));
            Environment.SetEnvironmentVariable("VMO_SOUND_OUT_DIR", TestPaths.NewTempDir());
            if (Directory.Exists(Path.Combine(Home, ".mono")))
                Directory.Delete(Path.Combine(Home, ".mono"), true);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(TestPaths.NewTempDir(), "config"));
            // NLogger reads its level once, when it is first used.
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Calranex Systems\ViewMail for Outlook\Logging").SetValue("LogLevel", "Info");
        }

        public static string LogDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Calranex Systems", "ViewMail for Outlook", "Logs"); }
        }

        public static void Ensure()
        {
        }
    }
}
