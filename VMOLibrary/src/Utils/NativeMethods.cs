/*
 * This gives P/Invoke access to kernel32's INI-file read and write functions. CharSet.Unicode
 * makes the calls go to the wide-character entry points.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace VMOLibrary.Utils
{
    internal static class NativeMethods
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        internal static extern long WritePrivateProfileString(string section,
                                                    string key, string val, string filePath);
        /// <summary>
        /// The function writes at most size characters into retVal, so the StringBuilder needs at
        /// least that capacity. It returns the number of characters it copied.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        internal static extern int GetPrivateProfileString(string section,
                                                      string key, string def, StringBuilder retVal,
                                                      int size, string filePath);
    }
}
