/*
 * Moves a window back onto the virtual screen, which spans all monitors, when too little of the
 * window would be visible. The check uses the window's Left, Top, Width and Height. Top is kept at
 * or below the screen's top edge, and the bottom needs room for the caption as well.
 */
using System.Windows;

namespace IXVELIO.WPF.Windows
{
    public class WindowsUIHelper
    {
        public static void MakeWindowInBounds(Window window, double minimumVisibleSpace = 30)
        {
            var left = window.Left;
            var top = window.Top;
            var width = window.Width;
            var height = window.Height;

            var right = left + width;

            var virtualScreenLeft = SystemParameters.VirtualScreenLeft;
            var virtualScreenTop = SystemParameters.VirtualScreenTop;
            var virtualScreenWidth = SystemParameters.VirtualScreenWidth;
            var virtualScreenHeight = SystemParameters.VirtualScreenHeight;

            var virtualScreenRight = virtualScreenLeft + virtualScreenWidth;
            var virtualScreenBottom = virtualScreenTop + virtualScreenHeight;

            var captionHeight = 48;

            var requiredMinimumVisibleWidth = minimumVisibleSpace;
            var requiredMinimumVisibleHeight = minimumVisibleSpace;
            var requiredMinimumVisibleBottomHeight = minimumVisibleSpace + captionHeight;

            // Re-align position if window out of x-axis screen
            if (right - virtualScreenLeft < requiredMinimumVisibleWidth)
            {
                // Fewer than minimumVisibleSpace units show past the left edge, so the window
                // moves to that edge. Example: screen left 0, Left -500 and Width 480 give a right
                // edge of -20, which is less than 30, so Left becomes 0.
                window.Left = virtualScreenLeft;
            }
            else if (virtualScreenRight - left < requiredMinimumVisibleWidth)
            {
                // The window is placed so that its right edge meets the screen's right edge.
                window.Left = virtualScreenRight - width;
            }

            // Re-align position if window out of y-axis screen
            if (top - virtualScreenTop < 0)
            {
                // Don't let Top go off screen (the title bar must stay visible)
                window.Top = virtualScreenTop;
            }
            else
            {
                // The bottom requires minimumVisibleSpace plus captionHeight, which is 78 with the
                // default. Example: with the screen bottom at 1080 and Top at 1050, only 30
                // remain, so Top becomes 1080 minus the height minus 48.
                if (virtualScreenBottom - top < requiredMinimumVisibleBottomHeight)
                {
                    window.Top = virtualScreenBottom - height - captionHeight;
                }
            }
        }
    }
}
