using System;
using System.Windows.Forms;

namespace VMOAddIn
{
    /// <summary>
    /// An Outlook window (explorer or inspector) as the owner of a dialog: its handle comes from
    /// the window's IOleWindow.
    /// </summary>
    internal class OutlookWin32Window : IWin32Window
    {
        private IntPtr m_Handle;

        public OutlookWin32Window(object window)
        {
            IOleWindow oleWindow = window as IOleWindow;
            if (oleWindow != null)
            {
                oleWindow.GetWindow(out m_Handle);
            }
        }

        public IntPtr Handle
        {
            get { return m_Handle; }
        }
    }
}
