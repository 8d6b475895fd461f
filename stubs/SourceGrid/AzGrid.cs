// Stand-in for the host's AzGrid library (not available): the tool strip class and the images
// this plug-in takes from it. The images are blank placeholders.
using System.Drawing;
using System.Windows.Forms;

namespace AzGrid
{
    /// <summary>
    /// The tool strip drawn above a grid; a plain ToolStrip here.
    /// </summary>
    public class HeaderToolStrip : ToolStrip
    {
    }

    /// <summary>
    /// The library's shared images: each call hands back a new blank 16x16 picture.
    /// </summary>
    public static class AzResources
    {
        public static Image HelpImage
        {
            get { return Blank(); }
        }

        public static Image MoveUpImage
        {
            get { return Blank(); }
        }

        public static Image CopyImage
        {
            get { return Blank(); }
        }

        public static Image DeleteImage
        {
            get { return Blank(); }
        }

        static Image Blank()
        {
            return new Bitmap(16, 16);
        }
    }
}
