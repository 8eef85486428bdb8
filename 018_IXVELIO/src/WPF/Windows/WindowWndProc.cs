/*
 * Window that exposes its Win32 message procedure as an event. Once its handle exists, it hooks
 * the HwndSource and passes each message to the wndProcHandler subscribers, and it removes the
 * hook when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using IXVELIO.WPF.Controls;

namespace IXVELIO.WPF.Windows
{
    public class WindowWndProc : Window
    {
        public WindowWndProc()
        {
            SetResourceReference(StyleProperty, ControlHelper.GetDefaultStyleKey(this));
        }

        private HwndSource hwndSource;
        private IntPtr WndProc(
            IntPtr hwnd, int msg,
            IntPtr wParam, IntPtr lParam,
            ref bool handled)
        {
            // With no subscriber, returns zero and leaves handled false, so WPF processes the
            // message normally. With several subscribers, Invoke runs them in order, and the
            // return value of the last one is used.
            if (wndProcHandler != null)
            {
                return wndProcHandler.Invoke(this, hwnd, msg, wParam, lParam, ref handled);
            }
            else
            {
                return IntPtr.Zero;
            }
        }

        public delegate IntPtr WndProcHandler(
            Window sender, IntPtr hwnd, int msg,
            IntPtr wParam, IntPtr lParam,
            ref bool handled);
        public event WndProcHandler wndProcHandler;

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // OnSourceInitialized is the first point at which the window's HwndSource exists, so
            // the hook cannot be added any earlier.
            this.hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            this.hwndSource.AddHook(this.WndProc);
        }

        protected override void OnClosed(EventArgs e)
        {
            if (this.hwndSource != null)
            {
                this.hwndSource.RemoveHook(this.WndProc);
            }

            base.OnClosed(e);
        }
    }
}
