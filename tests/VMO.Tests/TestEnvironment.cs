using System;
using System.IO;

namespace VMO.Tests
{
    /// <summary>
    /// Points the user's folders and Mono's registry at a folder of the test run, before the
    /// library first reads them, and logs at Info.
    /// </summary>
    internal static class TestEnvironment
    {
        public static readonly string Home = TestPaths.NewTempDir();

        static TestEnvironment()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, "config"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Home, "registry"));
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
