/*
 * Finds the monitor that holds a WPF window, as a Windows Forms Screen.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace IXVELIO.DataTypeHandle {
    public static partial class WindowExtensions {
        public static System.Windows.Forms.Screen GetScreen(this Window win) {
            if (win == null)
                return null;

            // The native window handle connects the WPF window to the Windows Forms screen lookup.
            var helper = new WindowInteropHelper(win);
            return System.Windows.Forms.Screen.FromHandle(helper.Handle);
        }
    }
}
