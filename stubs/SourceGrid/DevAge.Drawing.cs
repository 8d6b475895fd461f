// Stand-in for the DevAge.Drawing library that comes with the SourceGrid grid (not available):
// the few drawing types this plug-in uses to set up its grids.
using System.Drawing;

namespace DevAge.Drawing
{
    /// <summary>
    /// Where a cell draws its text or image. The numbers match System.Drawing.ContentAlignment.
    /// </summary>
    public enum ContentAlignment
    {
        MiddleLeft = 16,
        MiddleCenter = 32
    }

    /// <summary>
    /// One side of a border: a colour and a width in pixels (0 draws nothing).
    /// </summary>
    public struct BorderLine
    {
        internal readonly Color Color;
        internal readonly float Width;

        public BorderLine(Color color, float width)
        {
            Color = color;
            Width = width;
        }
    }

    /// <summary>
    /// The border drawn around the selection. The default value has no line.
    /// </summary>
    public struct RectangleBorder
    {
        internal readonly BorderLine Line;

        public RectangleBorder(BorderLine line)
        {
            Line = line;
        }
    }
}
