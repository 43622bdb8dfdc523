using Microsoft.Office.Interop.Outlook;

namespace VMOLibrary.Servers
{
    /// <summary>
    /// The Outlook folder that a Unity server scans for voice messages (ScanForSideEffects), kept by
    /// its EntryID so that each scan works on a reference of its own.
    /// </summary>
    internal class SearchFolder
    {
        private readonly string m_FolderID;

        public SearchFolder(string folderID)
        {
            m_FolderID = folderID;
        }

        /// <summary>
        /// The folder, looked up in the session; the caller releases it.
        /// </summary>
        public MAPIFolder GetSearchFolderReference()
        {
            return Servers.Instance.OutlookSession.GetFolderFromID(m_FolderID);
        }
    }
}
