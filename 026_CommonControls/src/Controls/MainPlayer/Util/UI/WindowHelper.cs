/*
 * Returns the window an element lives in, preferring an enclosing AvalonDock floating window. An
 * element in an undocked pane therefore gets that floating window; otherwise the lookup falls back
 * to Window.GetWindow.
 */
using System.Windows;

using Xceed.Wpf.AvalonDock.Controls;

using IXVELIO.WPF.Transversing;

namespace CommonControls.Controls.MainPlayer.Util.UI
{
    public static class WindowHelper
    {
        public static Window GetLayoutFloatingWindowOrWindow(DependencyObject element)
        {
            var localLayoutFloatingWindowControl = element.FindParent<LayoutFloatingWindowControl>();

            // LayoutFloatingControl instance has been checked
            if (localLayoutFloatingWindowControl != null)
            {
                return localLayoutFloatingWindowControl;
            }

            return Window.GetWindow(element);
        }
    }
}
