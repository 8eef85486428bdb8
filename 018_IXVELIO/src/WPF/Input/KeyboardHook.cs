using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace IXVELIO.WPF.Input
{
    public class KeyPressedArgs : EventArgs
    {
        public KeyPressedArgs(Key key)
        {
            KeyPressed = key;
        }

        public Key KeyPressed { get; private set; }
    }

    /// <summary>
    /// A low-level keyboard hook: while hooked, every key pressed anywhere in the session raises
    /// OnKeyPressed, whichever window has the focus.
    /// </summary>
    public class KeyboardHook
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;

        private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        public event EventHandler<KeyPressedArgs> OnKeyPressed;

        // Kept in a field so the delegate is not collected while the hook is set.
        private readonly LowLevelKeyboardProc proc;
        private IntPtr hookId = IntPtr.Zero;

        public KeyboardHook()
        {
            proc = HookCallback;
        }

        /// <summary>
        /// Does nothing when already hooked.
        /// </summary>
        public void HookKeyboard()
        {
            if (hookId != IntPtr.Zero)
            {
                return;
            }
            using (Process process = Process.GetCurrentProcess())
            using (ProcessModule module = process.MainModule)
            {
                hookId = SetWindowsHookEx(WH_KEYBOARD_LL, proc, GetModuleHandle(module.ModuleName), 0);
            }
        }

        public void UnHookKeyboard()
        {
            if (hookId == IntPtr.Zero)
            {
                return;
            }
            UnhookWindowsHookEx(hookId);
            hookId = IntPtr.Zero;
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0 && (wParam == (IntPtr)WM_KEYDOWN || wParam == (IntPtr)WM_SYSKEYDOWN))
            {
                // The first field of KBDLLHOOKSTRUCT is the virtual key code.
                int vkCode = Marshal.ReadInt32(lParam);
                OnKeyPressed?.Invoke(this, new KeyPressedArgs(KeyInterop.KeyFromVirtualKey(vkCode)));
            }
            return CallNextHookEx(hookId, nCode, wParam, lParam);
        }
    }
}
