using System;
using System.Drawing;
using System.Windows.Forms;
using VMOLibrary.Logger;
using VMOLibrary.Utils;

namespace VMOLibrary.TaskPanes
{
    /// <summary>
    /// A small wait window: a text, a running progress bar and one button. The button (labelled
    /// Cancel while waiting, OK once done) closes the window; ShowDialog then returns
    /// DialogResult.Cancel, as it does when the caller closes the window with Close().
    /// </summary>
    public class ProcessingWindow : Form
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("ProcessingWindow");

        private Label m_Text;
        private ProgressBar m_ProgressBar;
        private Button m_Button;

        public ProcessingWindow()
        {
            m_Text = new Label();
            m_Text.Location = new Point(12, 12);
            m_Text.Size = new Size(336, 48);

            m_ProgressBar = new ProgressBar();
            m_ProgressBar.Style = ProgressBarStyle.Marquee;
            m_ProgressBar.MarqueeAnimationSpeed = 50;
            m_ProgressBar.Location = new Point(12, 66);
            m_ProgressBar.Size = new Size(336, 18);

            m_Button = new Button();
            m_Button.Location = new Point(273, 94);
            m_Button.Size = new Size(75, 23);
            m_Button.DialogResult = DialogResult.Cancel;
            m_Button.Click += new EventHandler(Button_Click);

            Text = LanguageUtils.GetSafeLocalizedString("ViewMailForOutlook");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 129);
            Controls.Add(m_Text);
            Controls.Add(m_ProgressBar);
            Controls.Add(m_Button);
            CancelButton = m_Button;
        }

        public void SetTextToDisplay(string text)
        {
            m_Text.Text = text;
        }

        public void SetButtonText(string text)
        {
            m_Button.Text = text;
        }

        /// <summary>Hides the progress bar (true), e.g. once the work is done, or shows it again.</summary>
        public void HideProgressBar(bool hide)
        {
            m_ProgressBar.Visible = !hide;
        }

        private void Button_Click(object sender, EventArgs e)
        {
            using (logger.LogMethod())
            {
                // A modal window closes through the button's DialogResult; a modeless one (Show)
                // is closed here.
                if (!Modal)
                {
                    Close();
                }
            }
        }
    }
}
