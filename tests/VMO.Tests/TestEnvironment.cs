using System;
using System.IO;

namespace VMO.Tests
{
    /// <summary>
    /// Starts the tests' registry afresh and points the user's folders at a folder of the test run, before the
    /// library first reads them, and logs at Info.
    /// </summary>
    internal static class TestEnvironment
    {
        /// <summary>The tests' own home (test.runsettings), where Mono keeps HKEY_CURRENT_USER.</summary>
        public static readonly string Home = Environment.GetEnvironmentVariable("HOME");

        static TestEnvironment()
        {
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
