/*
 * Builds absolute folder paths by appending one shared vendor-and-product subfolder to three
 * system folders: machine-wide application data, per-user roaming application data and Program
 * Files. Each getter rebuilds its path on every read.
 */
using System;

namespace VMOLibrary.Constants
{
    public static class General
    {
        public static readonly string ADMIN_CONFIG_FILE = "AdminConfig.xml";

        public static readonly string VMO_DIRECTORY = @"Calranex Systems\ViewMail for Outlook";
        public static string SharedUserVMODirectory
        {
            get
            {
                string directory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // The backslash is joined by hand, so the path always uses Windows separators.
                directory += @"\" + VMO_DIRECTORY;
                return directory;
            }
        }
        public static string UserVMODirectory
        {
            get
            {
                string directory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                directory += @"\" + VMO_DIRECTORY;
                return directory;
            }
        }
        public static string VMODirectory
        {
            get
            {
                // In a 32-bit process on 64-bit Windows, this resolves to the x86 Program Files
                // folder.
                string directory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                directory += @"\" + VMO_DIRECTORY;
                return directory;
            }
        }

        /// <summary>
        /// This is a bare folder name that is not joined to any path here.
        /// </summary>
        public static readonly string VMO_SUBDIRECTORY_LOGS = "Logs";
    }
}
