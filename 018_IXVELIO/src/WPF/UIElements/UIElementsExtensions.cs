/*
 * Copies a screen rectangle into a new 32-bit ARGB bitmap, which is returned undisposed to the
 * caller.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace IXVELIO.WPF.UIElements {
    public static class UIElementsExtensions {
        /// <summary>
        /// 捕获屏幕区域图像
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        /// <param name="width">宽</param>
        /// <param name="height">高</param>
        public static System.Drawing.Bitmap CaptureScreen(double x, double y, double width, double height) {
            // Convert.ToInt32 rounds half to even, so 10.5 becomes 10 and 11.5 becomes 12. The
            // values are used as device pixels with no DPI scaling.
            int screenX = Convert.ToInt32(x);
            int screenY = Convert.ToInt32(y);
            int screenWidth = Convert.ToInt32(width);
            int screenHeight = Convert.ToInt32(height);
            // A width or height of 0 makes the Bitmap constructor throw an ArgumentException.
            Bitmap bitmap = new Bitmap(screenWidth, screenHeight, PixelFormat.Format32bppArgb);
            using (var screen = Graphics.FromImage(bitmap)) {
                screen.CopyFromScreen(screenX, screenY, 0, 0, new Size(screenWidth, screenHeight), CopyPixelOperation.SourceCopy);
            }

            return bitmap;
        }

    }
}
