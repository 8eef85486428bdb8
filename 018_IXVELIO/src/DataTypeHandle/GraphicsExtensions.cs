/*
 * Fills a vertical capsule shape: an ellipse when the box is not taller than wide, otherwise two
 * half-circles joined by straight sides.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace IXVELIO.DataTypeHandle {
    public static class GraphicsExtensions {
        public static void FillRoundedRectangle(this Graphics g, Brush brush, float x, float y, float width, float height) {
            // A null graphics or brush draws nothing instead of throwing.
            if (g == null || brush == null) return;
            if (height <= width) {
                g.FillEllipse(brush, x, y, width, height);
            } else {
                using (var path = new GraphicsPath()) {
                    // The arc diameter equals the width. For example, with width 10 and height 30
                    // the top arc sits at y and the bottom arc at y+20, and CloseFigure adds the
                    // straight sides.
                    var diameter = width;
                    path.AddArc(x, y, diameter, diameter, 180, 180);
                    path.AddArc(x, y + height - diameter, diameter, diameter, 0, 180);
                    path.CloseFigure();

                    var originalSmoothingMode = g.SmoothingMode;
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.FillPath(brush, path);
                    // The caller's smoothing mode is restored so the antialiasing applies only to
                    // this shape.
                    g.SmoothingMode = originalSmoothingMode;
                }
            }
        }
    }
}
