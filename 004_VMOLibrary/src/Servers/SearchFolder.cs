using Microsoft.Office.Interop.Outlook;

namespace VMOLibrary.Servers
{
    /// <summary>
    /// An Outlook search folder that a Unity server scans for voice messages.
    /// </summary>
    internal class SearchFolder
    {
        private readonly MAPIFolder m_Folder;

        /// <summary>
        /// Wraps the search folder; null stands for a search folder that does not exist.
        /// </summary>
        public SearchFolder(MAPIFolder folder)
        {
            m_Folder = folder;
        }

        /// <summary>
        /// The search folder, or null when there is none; the caller releases it.
        /// </summary>
        public MAPIFolder GetSearchFolderReference()
        {
            return m_Folder;
        }
    }
}
