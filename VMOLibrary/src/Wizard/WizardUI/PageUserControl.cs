using System.Drawing;
using System.Windows.Forms;

namespace VMOLibrary.Wizard.WizardUI
{
    /// <summary>
    /// The body of the wizard's welcome and completion pages: a tall image at the left, a large
    /// title and the page text beside it.
    /// </summary>
    public class PageUserControl : UserControl
    {
        private PictureBox m_Image;
        private Label m_Title;
        private Label m_Text;

        public PageUserControl()
        {
            m_Image = new PictureBox();
            m_Image.Dock = DockStyle.Left;
            m_Image.Width = 164;

            m_Title = new Label();
            m_Title.Dock = DockStyle.Top;
            m_Title.Height = 64;
            m_Title.Padding = new Padding(12, 16, 12, 0);
            m_Title.Font = new Font(Control.DefaultFont.FontFamily, 12F, FontStyle.Bold);

            m_Text = new Label();
            m_Text.Dock = DockStyle.Fill;
            m_Text.Padding = new Padding(12, 8, 12, 0);

            // Docked from the last added: the image, then the title; the text fills the rest.
            Controls.Add(m_Text);
            Controls.Add(m_Title);
            Controls.Add(m_Image);
            Size = new Size(508, 307);
        }

        public Image Image
        {
            get { return m_Image.Image; }
            set { m_Image.Image = value; }
        }

        public string PageTitle
        {
            get { return m_Title.Text; }
            set { m_Title.Text = value; }
        }

        public string PageText
        {
            get { return m_Text.Text; }
            set { m_Text.Text = value; }
        }
    }
}
