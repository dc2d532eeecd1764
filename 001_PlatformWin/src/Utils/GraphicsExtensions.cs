/*
 * Draws or fills a rectangle with rounded corners by building a temporary GraphicsPath of four
 * quarter-circle arcs and handing it to Graphics. The path is disposed after each call.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Platform_Win.Utils
{
    /// <summary>
    /// Rectangles with rounded corners of the given radius.
    /// </summary>
    public static class GraphicsExtensions
    {
        public static void FillRoundedRectangle(this Graphics g, Brush brush, int x, int y, int width, int height, int radius)
        {
            using (var path = RoundedRectangle(x, y, width, height, radius))
                g.FillPath(brush, path);
        }

        public static void DrawRoundedRectangle(this Graphics g, Pen pen, int x, int y, int width, int height, int radius)
        {
            using (var path = RoundedRectangle(x, y, width, height, radius))
                g.DrawPath(pen, path);
        }

        private static GraphicsPath RoundedRectangle(int x, int y, int width, int height, int radius)
        {
            // Each corner arc is drawn inside a d-by-d square. For example, radius 8 on a
            // 100-pixel-wide rectangle puts the right-hand arcs at x + 84. A radius above half the
            // width or height makes the arcs overlap.
            int d = radius * 2;
            var path = new GraphicsPath();
            // The arcs run clockwise from the top-left corner at 180 degrees through the
            // top-right, bottom-right and bottom-left corners. The path joins consecutive arcs
            // with straight edges, and CloseFigure adds the last left edge.
            path.AddArc(x, y, d, d, 180, 90);
            path.AddArc(x + width - d, y, d, d, 270, 90);
            path.AddArc(x + width - d, y + height - d, d, d, 0, 90);
            path.AddArc(x, y + height - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
