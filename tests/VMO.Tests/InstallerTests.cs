/*
 * Runs the installer helpers PostInstall.exe and RemoveVMOInstallations.exe under Mono. Each run
 * gets a per-test registry folder (MONO_REGISTRY_PATH) and a products text file
 * (MSI_PRODUCTS_FILE) that lists which products count as installed. The tests then read the copied
 * files, the products file and the console output to check what was copied, installed or removed.
 */
using System.IO;
using Xunit;

namespace VMO.Tests
{
    /// <summary>PostInstall and RemoveVMOInstallations run through their own Main on the Windows Installer stand-ins.</summary>
    public class InstallerTests
    {
        /// <summary>
        /// PostInstall reads InstallDirectory from this key. When the key is absent it reports that
        /// the key does not exist.
        /// </summary>
        private const string ProductKey = @"SOFTWARE\Wow6432Node\Calranex Systems\ViewMail for Outlook";

        /// <summary>
        /// Writes a plain text file named like an .msi, holding an "UpgradeCode=" line and a
        /// "ProductCode=" line, and returns its path. The folder is created first if it is missing.
        /// </summary>
        private static string StandInMsi(string dir, string name, string upgradeCode, string productCode)
        {
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, "UpgradeCode=" + upgradeCode + "\nProductCode=" + productCode + "\n");
            return path;
        }

        /// <summary>
        /// Lays out temp/app with a copy of PostInstall.exe and an AdminConfig.xml. Two language
        /// packs go directly under LanguagePacks and a third one level deeper, in
        /// LanguagePacks/old. This lets the tests tell top-level packs from nested ones.
        /// </summary>
        private static string PostInstallBesideConfig(string temp)
        {
            string app = Path.Combine(temp, "app");
            Directory.CreateDirectory(app);
            // The executable is copied so it sits in the same folder as the config and packs laid
            // out here, which is also the folder passed to RunMono.
            File.Copy(TestPaths.Output("PostInstall.exe"), Path.Combine(app, "PostInstall.exe"));
            File.WriteAllText(Path.Combine(app, "AdminConfig.xml"), "<AdminConfig/>");
            StandInMsi(Path.Combine(app, "LanguagePacks"), "fr.msi", "{11111111-1111-1111-1111-111111111111}", "{22222222-2222-2222-2222-222222222222}");
            StandInMsi(Path.Combine(app, "LanguagePacks"), "de.msi", "{11111111-1111-1111-1111-111111111111}", "{33333333-3333-3333-3333-333333333333}");
            StandInMsi(Path.Combine(app, "LanguagePacks", "old"), "it.msi", "{11111111-1111-1111-1111-111111111111}", "{44444444-4444-4444-4444-444444444444}");
            return app;
        }

        [Fact]
        public void PostInstallCopiesAdminConfigAndInstallsTopLevelLanguagePacks()
        {
            string temp = TestPaths.NewTempDir();
            string app = PostInstallBesideConfig(temp);
            string install = Path.Combine(temp, "install");
            Directory.CreateDirectory(install);
            string registry = Path.Combine(temp, "registry");
            string products = Path.Combine(temp, "products.txt");
            // Seeds the machine hive in the registry folder, so that InstallDirectory points at
            // the install folder the config copy is checked in.
            RegistrySeed.SetLocalMachine(registry, ProductKey, "InstallDirectory", install);

            // The arguments after the folder pair each environment variable name with its value.
            string output = TestPaths.RunMono(Path.Combine(app, "PostInstall.exe"), app,
                "MONO_REGISTRY_PATH", registry, "MSI_PRODUCTS_FILE", products);

            Assert.Equal("<AdminConfig/>", File.ReadAllText(Path.Combine(install, "AdminConfig.xml")));
            string installed = File.ReadAllText(products);
            // Product codes 2222… and 3333… belong to the two top-level packs, so both must be
            // recorded as installed.
            Assert.Contains("{22222222-2222-2222-2222-222222222222}", installed);
            Assert.Contains("{33333333-3333-3333-3333-333333333333}", installed);
            // The pack under LanguagePacks/old must not be installed: only the top level is
            // scanned.
            Assert.DoesNotContain("{44444444-4444-4444-4444-444444444444}", installed);
            Assert.Contains("Language pack installed: 0", output);
        }

        [Fact]
        public void PostInstallWithoutProductKeyCopiesNothing()
        {
            // No registry value is seeded here, so the registry folder is empty and the product
            // key is missing.
            string temp = TestPaths.NewTempDir();
            string app = PostInstallBesideConfig(temp);

            string output = TestPaths.RunMono(Path.Combine(app, "PostInstall.exe"), app,
                "MONO_REGISTRY_PATH", Path.Combine(temp, "registry"), "MSI_PRODUCTS_FILE", Path.Combine(temp, "products.txt"));

            Assert.Contains("Registry key does not exist", output);
            // With the key missing, no admin config copy is even attempted.
            Assert.DoesNotContain("Copying Admin Config", output);
        }

        [Fact]
        public void RemoveUninstallsEveryProductOfAnUpgradeCode()
        {
            string temp = TestPaths.NewTempDir();
            string products = Path.Combine(temp, "products.txt");
            // Each line is "upgradeCode productCode". The first two lines share one upgrade code;
            // the third has a different one.
            File.WriteAllText(products,
                "{0F54B112-FDEC-4F5F-BCCE-59459DBE7577} {AAAAAAAA-0000-0000-0000-000000000001}\n" +
                "{0F54B112-FDEC-4F5F-BCCE-59459DBE7577} {AAAAAAAA-0000-0000-0000-000000000002}\n" +
                "{99999999-0000-0000-0000-000000000000} {BBBBBBBB-0000-0000-0000-000000000003}\n");

            // LD_LIBRARY_PATH makes the executable's native library loads come from
            // TestPaths.Stub("Installer").
            string output = TestPaths.RunMono(TestPaths.Output("RemoveVMOInstallations.exe"), temp,
                "MSI_PRODUCTS_FILE", products, "LD_LIBRARY_PATH", TestPaths.Stub("Installer"));

            // Both products under the shared upgrade code are taken out of the file. Only the
            // third line remains, with its newline.
            Assert.Equal("{99999999-0000-0000-0000-000000000000} {BBBBBBBB-0000-0000-0000-000000000003}\n", File.ReadAllText(products));
            // The output must count the 2 products found for Old_U_VMO, and report none for
            // OLD_UNITY_VMO_1.
            Assert.Contains("There are 2 VMO installed for Old_U_VMO", output);
            Assert.Contains("There is no VMO installed for OLD_UNITY_VMO_1", output);
        }
    }
}
