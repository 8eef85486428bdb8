/*
 * Converts between device pixels and WPF device-independent units, using the transform of the
 * composition target that displays a given element. When no element is passed, the application's
 * main window supplies the transform. The element must already be shown in a presentation source.
 */
using System.Windows;
using System.Windows.Interop;

namespace IXVELIO.WPF.Visuals
{
    public class VisualHelper
    {
        /// <summary>
        /// PointToScreen returns the element's top-left corner in device pixels, and
        /// TransformFromDevice scales it to units. Example: at 150% scaling, a device origin of
        /// (300, 150) becomes (200, 100).
        /// </summary>
        public static Point PointOnScreen(FrameworkElement target)
        {
            //Get device coordinates
            var origin = target.PointToScreen(new Point(0, 0));

            //Matrix-transform the coordinates
            var matrix = PresentationSource.FromVisual(target).CompositionTarget.TransformFromDevice;
            Point realOrigin = matrix.Transform(origin);

            return realOrigin;
        }

        public static double PixelsToPoint(double pixel, FrameworkElement target = null)
        {
            // A single length is carried as the X of a point; the Y value is ignored. Example: 144
            // pixels at 144 DPI gives 96.
            return VisualHelper.PixelsToPoint(new Point(pixel, 0), target).X;
        }

        public static Point PixelsToPoint(Point pixels, FrameworkElement target = null)
        {
            if (target == null)
            {
                target = Application.Current.MainWindow;
            }

            return PresentationSource.FromVisual(target).CompositionTarget.TransformFromDevice.Transform(pixels);
        }

        public static double PointToPixels(double point, FrameworkElement target = null)
        {
            return VisualHelper.PointToPixels(new Point(point, 0), target).X;
        }

        public static Point PointToPixels(Point point, FrameworkElement target = null)
        {
            if (target == null)
            {
                target = Application.Current.MainWindow;
            }
            return PresentationSource.FromVisual(target).CompositionTarget.TransformToDevice.Transform(point);
        }
    }
}
