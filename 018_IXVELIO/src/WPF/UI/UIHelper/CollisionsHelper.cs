/*
 * Tests whether two elements placed on a Canvas overlap. Each one's rectangle is built from
 * Canvas.Left and Canvas.Top and from its rendered ActualWidth and ActualHeight.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXVELIO.WPF.UI.UIHelper {
    public class CollisionsHelper {
        public static bool HasColistionsInCanvasIgnoreTop(FrameworkElement element1, FrameworkElement element2) {
            // Passing 0 as the custom top puts both rectangles at Y = 0, so only the horizontal
            // ranges decide the result.
            return HasCollisionsInCanvas(element1, element2, null, 0);
        }

        public static bool HasCollisionsInCanvas(FrameworkElement element1, FrameworkElement element2, double? customCanvasLeft = null, double? customCanvasTop = null) {
            // A custom value replaces the coordinate of both elements, not just the first one.
            double canvasLeft = customCanvasLeft == null ? Canvas.GetLeft(element1) : (double) customCanvasLeft;
            double canvasLeftTarget = customCanvasLeft == null ? Canvas.GetLeft(element2) : (double) customCanvasLeft;
            double canvasTop = customCanvasTop == null ? Canvas.GetTop(element1) : (double) customCanvasTop;
            double canvasTopTarget = customCanvasTop == null ? Canvas.GetTop(element2) : (double) customCanvasTop;
            // An unset Canvas.Left or Canvas.Top reads as NaN and is treated as 0.
            if (double.IsNaN(canvasLeft)) {
                canvasLeft = 0;
            }

            if (double.IsNaN(canvasLeftTarget)) {
                canvasLeftTarget = 0;
            }

            if (double.IsNaN(canvasTop)) {
                canvasTop = 0;
            }

            if (double.IsNaN(canvasTopTarget)) {
                canvasTopTarget = 0;
            }

            Rect r1 = new Rect {
                X = canvasLeft,
                Y = canvasTop,
                Width = element1.ActualWidth,
                Height = element1.ActualHeight,
            };

            Rect r2 = new Rect {
                X = canvasLeftTarget,
                Y = canvasTopTarget,
                Width = element2.ActualWidth,
                Height = element2.ActualHeight,
            };
            // IntersectsWith counts shared edges. For example, a 100-wide element at Left 0 and
            // another at Left 100 intersect.
            return r1.IntersectsWith(r2);
        }

    }
}
