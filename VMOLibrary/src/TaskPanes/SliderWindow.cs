using System;
using System.Drawing;
using System.Windows.Forms;
using VMOLibrary.Logger;

namespace VMOLibrary.TaskPanes
{
    /// <summary>
    /// The volume pop-up of the audio control: a small borderless window with a vertical slider,
    /// shown at a screen position and hidden again when it loses the focus.
    /// </summary>
    public class SliderWindow : Form
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("SliderWindow");

        private Control m_Owner;
        private TrackBar m_TrackBar;

        /// <summary>Raised when the slider's value changes, by the user or by Value.</summary>
        public event EventHandler ValueChanged;

        public SliderWindow(Control owner)
        {
            m_Owner = owner;
            m_TrackBar = new TrackBar();
            m_TrackBar.Orientation = Orientation.Vertical;
            m_TrackBar.TickStyle = TickStyle.None;
            m_TrackBar.Dock = DockStyle.Fill;
            m_TrackBar.AccessibleName = "Volume";
            m_TrackBar.ValueChanged += new EventHandler(TrackBar_ValueChanged);

            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            ClientSize = new Size(32, 100);
            Controls.Add(m_TrackBar);
            Deactivate += new EventHandler(SliderWindow_Deactivate);
        }

        public int MinValue
        {
            get { return m_TrackBar.Minimum; }
            set { m_TrackBar.Minimum = value; }
        }

        public int MaxValue
        {
            get { return m_TrackBar.Maximum; }
            set { m_TrackBar.Maximum = value; }
        }

        public int Value
        {
            get { return m_TrackBar.Value; }
            set { m_TrackBar.Value = value; }
        }

        /// <summary>
        /// Shows the pop-up with its top left corner at the screen point (x, y), over the window
        /// that holds the owner control.
        /// </summary>
        public void Show(Control owner, int x, int y)
        {
            using (logger.LogMethod())
            {
                m_Owner = owner;
                Location = new Point(x, y);
                Form ownerForm = (owner != null) ? owner.FindForm() : null;
                if (ownerForm != null && !ReferenceEquals(ownerForm, Owner))
                {
                    Owner = ownerForm;
                }
                Show();
                Activate();
                m_TrackBar.Focus();
            }
        }

        private void TrackBar_ValueChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        private void SliderWindow_Deactivate(object sender, EventArgs e)
        {
            Hide();
        }
    }
}
