using System.Diagnostics;
using System.IO;

namespace VMO.Tests
{
    /// <summary>Writes a value into Mono's file-backed registry under a given MONO_REGISTRY_PATH.</summary>
    internal static class RegistrySeed
    {
        public static void SetLocalMachine(string registryPath, string key, string name, string value)
        {
            // Mono's registry keeps a key as a folder of lower-case names holding values.xml.
            string dir = Path.Combine(registryPath, "LocalMachine", key.Replace('\\', '/').ToLowerInvariant());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "values.xml"),
                "<values><value name=\"" + name + "\" type=\"string\">" + value + "</value></values>");
        }
    }
}
