/*
 * Builds the title band of a wizard page: a bold title over a description, with an image at the
 * right. Each property reads and writes its child control directly.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QualaTra.ValmeDex
{
    /// <summary>The title band of a wizard page: title, description and image.</summary>
    public class Header : UserControl
    {
        private readonly Label m_title = new Label();
        private readonly Label m_description = new Label();
        private readonly PictureBox m_image = new PictureBox();

        public Header()
        {
            m_image.Dock = DockStyle.Right;
            m_image.SizeMode = PictureBoxSizeMode.CenterImage;
            m_title.Dock = DockStyle.Top;
            m_title.Font = new Font(Font, FontStyle.Bold);
            m_description.Dock = DockStyle.Fill;
            // Docked controls are laid out from the last added to the first. So the image takes
            // the right edge, the title spans the rest of the top, and the description fills what
            // is left.
            Controls.Add(m_description);
            Controls.Add(m_title);
            Controls.Add(m_image);
        }

        public string Title
        {
            get { return m_title.Text; }
            set { m_title.Text = value; }
        }

        public string Description
        {
            get { return m_description.Text; }
            set { m_description.Text = value; }
        }

        public Image Image
        {
            get { return m_image.Image; }
            set { m_image.Image = value; }
        }

        public Color BackgroundColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        /// <summary>Shows the title in the regular weight instead of bold.</summary>
        public bool TitleNormal
        {
            get { return !m_title.Font.Bold; }
            // The new font is built from the control's own Font, so any other font set on the
            // title is replaced.
            set { m_title.Font = new Font(Font, value ? FontStyle.Regular : FontStyle.Bold); }
        }
    }
}
