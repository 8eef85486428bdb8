// Stand-in for MouseKeyHook's Hook/IKeyboardMouseEvents (Gma.System.MouseKeyHook). The real
// library installs a system-wide Windows hook; this plain stand-in installs none and raises
// the events only for the key and mouse-button messages that reach the calling thread's own
// message loop (WPF's, through ComponentDispatcher, or WinForms', through a message filter).
using System;
using System.Windows.Forms;

namespace Gma.System.MouseKeyHook
{
    public interface IKeyboardMouseEvents : IDisposable
    {
        event KeyEventHandler KeyDown;
        event MouseEventHandler MouseDown;
    }

    public static class Hook
    {
        public static IKeyboardMouseEvents GlobalEvents()
        {
            return new ApplicationEvents();
        }
    }

    internal sealed class ApplicationEvents : IKeyboardMouseEvents, IMessageFilter
    {
        private const int WM_KEYDOWN = 0x0100, WM_SYSKEYDOWN = 0x0104;
        private const int WM_LBUTTONDOWN = 0x0201, WM_RBUTTONDOWN = 0x0204, WM_MBUTTONDOWN = 0x0207;

        public event KeyEventHandler KeyDown;
        public event MouseEventHandler MouseDown;

        public ApplicationEvents()
        {
            Application.AddMessageFilter(this);
            global::System.Windows.Interop.ComponentDispatcher.ThreadFilterMessage += OnThreadFilterMessage;
        }

        private void OnThreadFilterMessage(ref global::System.Windows.Interop.MSG msg, ref bool handled)
        {
            var m = Message.Create(msg.hwnd, msg.message, msg.wParam, msg.lParam);
            if (Handle(m))
                handled = true;
        }

        public bool PreFilterMessage(ref Message m)
        {
            return Handle(m);
        }

        private bool Handle(Message m)
        {
            switch (m.Msg)
            {
                case WM_KEYDOWN:
                case WM_SYSKEYDOWN:
                    var ke = new KeyEventArgs((Keys)(long)m.WParam | Control.ModifierKeys);
                    KeyDown?.Invoke(this, ke);
                    return ke.Handled;
                case WM_LBUTTONDOWN:
                case WM_RBUTTONDOWN:
                case WM_MBUTTONDOWN:
                    // X buttons raise no MouseDown here, unlike the library, whose global hook
                    // reports XButton1 and XButton2 as well.
                    var button = m.Msg == WM_LBUTTONDOWN ? MouseButtons.Left : m.Msg == WM_RBUTTONDOWN ? MouseButtons.Right : MouseButtons.Middle;
                    // The position is read when the message is handled rather than taken from the
                    // message, while the library takes it from the hook data.
                    var p = Control.MousePosition;
                    MouseDown?.Invoke(this, new MouseEventArgs(button, 1, p.X, p.Y, 0));
                    return false;
            }
            return false;
        }

        public void Dispose()
        {
            Application.RemoveMessageFilter(this);
            global::System.Windows.Interop.ComponentDispatcher.ThreadFilterMessage -= OnThreadFilterMessage;
        }
    }
}
