/*
 * Runs after setup from the folder that holds this executable. If AdminConfig.xml sits beside it,
 * the file is copied into the install folder named in the HKLM registry, replacing any copy
 * already there. Then each .msi in a LanguagePacks subfolder is run through msiexec silently, one
 * at a time. The language packs are installed whether or not the config copy happened.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Reflection;

namespace PostInstall
{
    class Program
    {
        static string ADMINCONFIG = "AdminConfig.xml";

        static void Main(string[] args)
        {
			// VMO Post Install Actions

            Console.WriteLine("VMO Post Install");

            // Determine the current running directory from which we can build relative paths
            string codebase = Assembly.GetExecutingAssembly().CodeBase;
            UriBuilder uri = new UriBuilder(codebase);
            // uri.Path keeps percent escapes such as %20 for a space, so it is unescaped before
            // the directory is taken.
            string fullPath = Uri.UnescapeDataString(uri.Path);
            string basePath = Path.GetDirectoryName(fullPath);

            Console.WriteLine("Base path: " + basePath);

			string adminConfigPath = basePath + "\\" + ADMINCONFIG;

			if (File.Exists(adminConfigPath))
			{   
                Console.WriteLine("Admin Config file exists");

                string RegistryPath = @"SOFTWARE\Calranex Systems\ViewMail for Outlook";
                // IntPtr.Size is 8 only in a 64-bit process, where the 32-bit product's keys sit
                // under Wow6432Node.
                if (IntPtr.Size == 8) // 64-bit
                    RegistryPath = @"SOFTWARE\Wow6432Node\Calranex Systems\ViewMail for Outlook";

                // OpenSubKey opens read-only and returns null for a missing key, which the branch
                // below handles.
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(RegistryPath);

                if (regKey != null)
                {
                    Console.WriteLine("VMO registry key exists");

                    // A missing value falls back to "", so the empty check covers both a missing
                    // and an empty value.
                    string installDirectory = regKey.GetValue("InstallDirectory", "").ToString();

                    if (!String.IsNullOrEmpty(installDirectory))
                    {
                        installDirectory = installDirectory + "\\" + ADMINCONFIG;

                        Console.WriteLine("Copying Admin Config file to: " + installDirectory);

                        // An exception here is not caught and ends the program before the language
                        // packs run.
                        System.IO.File.Copy(adminConfigPath, installDirectory, true);
                    }
                
                }
                else
                {
                    Console.WriteLine("Registry key does not exist; VMO does not appear to be installed");
                }

            }

            // If any language packs exist, install them
            string languagePackPath = basePath + "\\LanguagePacks";
            if (Directory.Exists(languagePackPath))
            {
                Console.WriteLine("Found language pack directory");

                // Subfolders are not searched.
                List<string> languagePacks = new List<string>(Directory.GetFiles(languagePackPath, "*.msi", 
                                                    System.IO.SearchOption.TopDirectoryOnly));

                foreach (string msiPath in languagePacks)
                {
                    Console.WriteLine("Found language pack: " + msiPath);


                    Process msiInstall = new Process();
                    msiInstall.StartInfo.FileName = "msiexec.exe";
                    // /i installs the package and /qn shows no UI; the path is quoted so spaces
                    // survive.
                    msiInstall.StartInfo.Arguments = String.Format("/i \"{0}\" /qn", msiPath);
                    msiInstall.Start();
                    // Waits 180000 ms (three minutes) per package before it reports a package
                    // still installing; the next msiexec starts only once this one has ended and
                    // released the installer.
                    if (!msiInstall.WaitForExit(180000))
                    {
                        Console.WriteLine("Language pack still installing: " + msiPath);
                        // Waits with no limit, so a hung install holds back every later pack.
                        msiInstall.WaitForExit();
                    }
                    // msiexec returns 0 on success.
                    Console.WriteLine("Language pack installed: " + msiInstall.ExitCode);
                }

            }

		}

	}

}
