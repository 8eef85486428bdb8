/*
 * Tests whether a rectangle, or a window's current bounds, lies wholly outside the bounding box of
 * the virtual screen, the area that spans all monitors.
 */
using System.Windows;

namespace IXVELIO.WPF.Screen {
    public static class MonitorHelper {

        public static bool IsOutOfAllScreens(this Window win) {
            var width = win.ActualWidth;
            var height = win.ActualHeight;
            return IsOutOfAllScreens(win.Left, win.Top, width, height);
        }

        public static bool IsOutOfAllScreens(double X, double Y, double width, double height) {
            // Touching an edge counts as outside. With the virtual screen starting at 0 and 1920
            // wide, X = 1920 returns true. A rectangle in a gap between monitors of different
            // sizes still counts as on screen.
            return X + width <= SystemParameters.VirtualScreenLeft
                || Y + height <= SystemParameters.VirtualScreenTop
                || X >= SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth
                || Y >= SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;
        }

    }
}
