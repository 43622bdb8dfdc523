using System.Drawing;
using System.Windows.Forms;

namespace Gui.Wizard
{
    /// <summary>
    /// The band at the top of an inner wizard page: a bold title, a description under it and an
    /// image at the right, above an etched line.
    /// </summary>
    public class Header : UserControl
    {
        private Label m_Title;
        private Label m_Description;
        private PictureBox m_Image;

        public Header()
        {
            m_Title = new Label();
            m_Title.Dock = DockStyle.Top;
            m_Title.Height = 26;
            m_Title.Padding = new Padding(12, 10, 0, 0);
            m_Title.Font = new Font(Control.DefaultFont, FontStyle.Bold);

            m_Description = new Label();
            m_Description.Dock = DockStyle.Fill;
            m_Description.Padding = new Padding(24, 4, 0, 0);

            m_Image = new PictureBox();
            m_Image.Dock = DockStyle.Right;
            m_Image.Width = 100;
            m_Image.SizeMode = PictureBoxSizeMode.CenterImage;

            Label line = new Label();
            line.BorderStyle = BorderStyle.Fixed3D;
            line.Dock = DockStyle.Bottom;
            line.Height = 2;

            // Docked from the last added: the line, the image, then the title; the description
            // fills the rest.
            Controls.Add(m_Description);
            Controls.Add(m_Title);
            Controls.Add(m_Image);
            Controls.Add(line);
            Size = new Size(508, 64);
        }

        public string Title
        {
            get { return m_Title.Text; }
            set { m_Title.Text = value; }
        }

        public string Description
        {
            get { return m_Description.Text; }
            set { m_Description.Text = value; }
        }

        public Image Image
        {
            get { return m_Image.Image; }
            set { m_Image.Image = value; }
        }
    }
}
