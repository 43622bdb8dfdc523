using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VMOLibrary.Logger;

namespace Gui.Wizard
{
    /// <summary>
    /// Shows one page of Pages at a time above a Back / Next / Cancel strip. The pages must also
    /// be in Controls. Next past the last page (or a finish page) closes the form with
    /// DialogResult.OK; Cancel closes it with DialogResult.Cancel.
    /// </summary>
    public class Wizard : UserControl
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("Wizard");

        private PageCollection m_Pages = new PageCollection();
        private WizardPage m_Page;
        private Panel m_ButtonStrip;
        private Button m_BackButton;
        private Button m_NextButton;
        private Button m_CancelButton;

        public Wizard()
        {
            m_BackButton = NewButton("< Back", new EventHandler(BackButton_Click));
            m_NextButton = NewButton("Next >", new EventHandler(NextButton_Click));
            m_CancelButton = NewButton("Cancel", new EventHandler(CancelButton_Click));
            m_CancelButton.Margin = new Padding(11, 0, 0, 0);

            // Right to left, so the buttons sit at the right edge in the order Back, Next, Cancel.
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Dock = DockStyle.Fill;
            buttons.Padding = new Padding(0, 11, 11, 0);
            buttons.Controls.Add(m_CancelButton);
            buttons.Controls.Add(m_NextButton);
            buttons.Controls.Add(m_BackButton);

            Label line = new Label();
            line.BorderStyle = BorderStyle.Fixed3D;
            line.Dock = DockStyle.Top;
            line.Height = 2;

            m_ButtonStrip = new Panel();
            m_ButtonStrip.Dock = DockStyle.Bottom;
            m_ButtonStrip.Height = 48;
            m_ButtonStrip.Controls.Add(buttons);
            m_ButtonStrip.Controls.Add(line);

            Size = new Size(508, 355);
            Controls.Add(m_ButtonStrip);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PageCollection Pages
        {
            get { return m_Pages; }
        }

        /// <summary>
        /// Enables the Back button. Showing a page resets it: enabled on every page but the first.
        /// </summary>
        public bool BackEnabled
        {
            get { return m_BackButton.Enabled; }
            set { m_BackButton.Enabled = value; }
        }

        public int PageIndexOf(WizardPage page)
        {
            return m_Pages.IndexOf(page);
        }

        /// <summary>
        /// Raises the current page's CloseFromNext with the page to go to (its NextPageToShow, or
        /// the next page), then goes to the page the handlers left in e.Page and raises its
        /// ShowFromNext. A handler that sets e.Page to the current page keeps it. Past the last
        /// page the form closes with DialogResult.OK. A ShowFromNext handler may call Next again.
        /// </summary>
        public void Next()
        {
            using (logger.LogMethod())
            {
                WizardPage page = m_Page;
                int index = m_Pages.IndexOf(page);
                int next = page.IsFinishPage ? m_Pages.Count : (page.NextPageToShow >= 0 ? page.NextPageToShow : index + 1);

                PageEventArgs e = new PageEventArgs(next, m_Pages);
                page.OnCloseFromNext(e);
                logger.Debug("Next from page {0} to page {1}", index, e.PageIndex);

                if (e.PageIndex == index)
                {
                    return;
                }
                if (e.PageIndex >= m_Pages.Count)
                {
                    CloseForm(DialogResult.OK);
                    return;
                }

                ShowPage(e.PageIndex);
                // The page is shown and current before its handlers run, so a nested Next starts
                // from it.
                m_Page.OnShowFromNext(EventArgs.Empty);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (m_Page == null && m_Pages.Count > 0)
            {
                ShowPage(0);
            }
            base.OnLoad(e);
        }

        private Button NewButton(string text, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.Size = new Size(75, 23);
            button.Margin = new Padding(0);
            button.UseVisualStyleBackColor = true;
            button.Click += click;
            return button;
        }

        private void ShowPage(int index)
        {
            WizardPage page = m_Pages[index];

            page.Visible = true;
            // In front of the button strip, so the strip is docked first and the page fills the
            // rest.
            page.BringToFront();
            foreach (WizardPage other in m_Pages)
            {
                if (other != page)
                {
                    other.Visible = false;
                }
            }

            m_Page = page;
            m_BackButton.Enabled = index > 0;
            m_NextButton.Text = (page.IsFinishPage || index == m_Pages.Count - 1) ? "Finish" : "Next >";
        }

        private void CloseForm(DialogResult result)
        {
            Form form = FindForm();
            if (form != null)
            {
                // Setting DialogResult ends a modal form; a modeless one is closed here.
                form.DialogResult = result;
                if (!form.Modal)
                {
                    form.Close();
                }
            }
        }

        private void BackButton_Click(object sender, EventArgs e)
        {
            using (logger.LogMethod())
            {
                int index = m_Pages.IndexOf(m_Page);
                ShowPage(m_Page.BackPageToShow >= 0 ? m_Page.BackPageToShow : index - 1);
            }
        }

        private void NextButton_Click(object sender, EventArgs e)
        {
            Next();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            using (logger.LogMethod())
            {
                CloseForm(DialogResult.Cancel);
            }
        }
    }
}
