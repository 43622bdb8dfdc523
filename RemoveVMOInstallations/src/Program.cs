/*
 * Finds installed Windows Installer products that belong to three fixed upgrade codes and silently
 * uninstalls each one, logging every step to the console. For each upgrade code, Main asks
 * MsiEnumRelatedProducts for the product at the current index and starts msiexec through cmd.exe
 * to remove it. It then waits for the exit code and queries again until the enumeration reports no
 * more items.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace RemoveVMOInstallations
{
    class Program
    {
        /// <summary>
        /// Upgrade codes name product families rather than single products; each is passed to
        /// MsiEnumRelatedProducts to list the product codes installed under it.
        /// </summary>
        public const string OLD_UC_VMO_UPGRADECODE = "{0F54B112-FDEC-4F5F-BCCE-59459DBE7577}";

        public const string OLD_UNITY_VMO_UPGRADECODE1 = "{3795C9A5-A10B-401A-9A7F-4DA503D2F139}";
        public const string OLD_UNITY_VMO_UPGRADECODE2 = "{07EA3B64-BE54-464A-9F60-B902795B08E2}";

        /// <summary>
        /// Writes the braced product code of the related product at the given zero-based index into
        /// the buffer, which must hold at least 39 characters.
        /// </summary>
        [DllImport("msi", CharSet = CharSet.Auto)]
        private static extern uint MsiEnumRelatedProducts(
                    string upgradeCode,
                    Int32 reserved,
                    Int32 index,
                    StringBuilder lpProductBuf);

        /// <summary>
        /// These Win32 codes are compared both with the enumeration result and with the msiexec
        /// exit code.
        /// </summary>
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_NO_MORE_ITEMS = 259;

        static void Main(string[] args)
        {
            // Each row pairs an upgrade code with an alias that is used only in log messages.
            string[,] UpgradeCodes = {
                                         {OLD_UC_VMO_UPGRADECODE, "Old_U_VMO"},
                                         {OLD_UNITY_VMO_UPGRADECODE1, "OLD_UNITY_VMO_1"},
                                         {OLD_UNITY_VMO_UPGRADECODE2, "OLD_UNITY_VMO_2"}
                                     };

            Console.WriteLine("Check all VMO installed");
            for (int i = 0; i < UpgradeCodes.GetLength(0); i++)
            {
                string upgradeCode = UpgradeCodes[i, 0];
                string upgradeCodeAlias = UpgradeCodes[i, 1];

                int index = 0;
                int found = 0;

                // A capacity of 40 fits a 38-character braced GUID plus its terminator; the same
                // buffer is refilled by every later call for this upgrade code.
                StringBuilder productCode = new StringBuilder(40);

                uint lastResult = MsiEnumRelatedProducts(upgradeCode, 0, index, productCode);

                Console.WriteLine("WMsiEnumRelatedProducts({0}, {1}) return {2}", upgradeCodeAlias, index, lastResult);

                while (lastResult != ERROR_NO_MORE_ITEMS)
                {
                    Console.WriteLine("Found ProductCode [{0}] = {1}", found+1, productCode.ToString());

                    int exitCode = -1;
                    Guid parsedProductCode;
                    // Only text that parses as a GUID reaches the command line; anything else
                    // leaves exitCode at -1, so the entry counts as failed and the index moves
                    // past it.
                    if (Guid.TryParse(productCode.ToString(), out parsedProductCode))
                    {
                        string parameters = "msiexec /x " + productCode + " /quiet";
                        string quotes = "\"";
                        // cmd /C runs the quoted msiexec command, where /x removes the product and
                        // /quiet suppresses the installer UI.
                        ProcessStartInfo pi = new ProcessStartInfo("cmd.exe", "/C " + quotes + parameters + quotes);
                        pi.CreateNoWindow = true;
                        pi.RedirectStandardOutput = true;
                        pi.UseShellExecute = false;

                        Process proc = Process.Start(pi);

                        // Waits at most five minutes; if msiexec is still running, exitCode stays
                        // -1 and the entry is reported as failed.
                        if (proc.WaitForExit(5*60*1000))
                            exitCode = proc.ExitCode;

                        string output = proc.StandardOutput.ReadToEnd();
                        Console.WriteLine(output);

                        proc.Close();
                    }

                    // For example, two products where the first uninstalls and the second fails:
                    // index stays 0, then moves to 1, the next call returns ERROR_NO_MORE_ITEMS,
                    // and found ends at 2.
                    if (exitCode == ERROR_SUCCESS)
                    {
                        Console.WriteLine("VMO with ProductCode {0} was uninstalled successfully", productCode.ToString());
                    }
                    else
                    {
                        Console.WriteLine("VMO with ProductCode {0} uninstallation failed with an error {1}", productCode.ToString(), exitCode);
                    }

                    ++found;
                    // A removed product leaves the list and the next one slides to its index, so
                    // the index only advances past a product that stays installed; any return
                    // other than ERROR_NO_MORE_ITEMS, including errors, keeps the loop going.
                    if (exitCode != ERROR_SUCCESS)
                        ++index;
                    lastResult = MsiEnumRelatedProducts(upgradeCode, 0, index, productCode);
                    Console.WriteLine("WMsiEnumRelatedProducts({0}, {1}) returned {2}", upgradeCodeAlias, index, lastResult);
                }

                if (found == 0)
                {
                    Console.WriteLine("There is no VMO installed for {0}", upgradeCodeAlias);
                }
                else
                {
                    // After the loop, found equals the number of products enumerated, whether or
                    // not their uninstall succeeded.
                    Console.WriteLine("There are {0} VMO installed for {1}", found, upgradeCodeAlias);
                }
            }
            Console.WriteLine("All Done");
        }
    }

}
