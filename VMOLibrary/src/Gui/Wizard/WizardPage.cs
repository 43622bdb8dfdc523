using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Gui.Wizard
{
    /// <summary>
    /// Handles a page being closed by Next; the handler may send the wizard elsewhere through
    /// e.Page, e.g. back to the page itself to keep it.
    /// </summary>
    public delegate void PageEventHandler(object sender, PageEventArgs e);

    /// <summary>
    /// One page of a Wizard. NextPageToShow and BackPageToShow are page indexes; -1 (the default)
    /// means the page after, or before, this one.
    /// </summary>
    [Designer(typeof(WizardPageDesigner))]
    public class WizardPage : Panel
    {
        private int m_NextPageToShow = -1;
        private int m_BackPageToShow = -1;

        /// <summary>Raised by Wizard.Next before it leaves this page.</summary>
        public event PageEventHandler CloseFromNext;

        /// <summary>Raised by Wizard.Next once this page is shown.</summary>
        public event EventHandler ShowFromNext;

        /// <summary>
        /// True if Next on this page ends the wizard, as it does on the last page; the Next button
        /// then reads Finish.
        /// </summary>
        public bool IsFinishPage { get; set; }

        public int NextPageToShow
        {
            get { return m_NextPageToShow; }
            set { m_NextPageToShow = value; }
        }

        public int BackPageToShow
        {
            get { return m_BackPageToShow; }
            set { m_BackPageToShow = value; }
        }

        /// <summary>
        /// Returns NextPageToShow (if next) and BackPageToShow (if back) to -1, the neighbouring
        /// pages.
        /// </summary>
        public void ResetPageValues(bool next, bool back)
        {
            if (next)
            {
                m_NextPageToShow = -1;
            }
            if (back)
            {
                m_BackPageToShow = -1;
            }
        }

        internal void OnCloseFromNext(PageEventArgs e)
        {
            PageEventHandler handler = CloseFromNext;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void OnShowFromNext(EventArgs e)
        {
            EventHandler handler = ShowFromNext;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
