/*
 * Shows a window modally over an overlay window covering its owner, and tests whether a window is
 * still open.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using IXVELIO.WPF.Windows.DialogOverlay;

namespace IXVELIO.WPF.Windows
{
    public static class WindowExtension
    {
        /// <summary>
        /// Copies the owner's bounds and state onto a DialogOverlay, makes the overlay the dialog's
        /// owner, and closes the overlay after ShowDialog returns. win.Owner must already be set.
        /// </summary>
        public static bool? ShowModalDialog(this Window win)
        {
            DialogOverlay.DialogOverlay dialogOverlay = new DialogOverlay.DialogOverlay();
            Window ownerWin = win.Owner;
            dialogOverlay.Top = ownerWin.Top;
            dialogOverlay.Left = ownerWin.Left;
            dialogOverlay.Height = ownerWin.Height;
            dialogOverlay.Width = ownerWin.Width;
            dialogOverlay.WindowState = ownerWin.WindowState;
            dialogOverlay.Owner = ownerWin;
            dialogOverlay.Show();

            win.Owner = dialogOverlay;

            var bRet = win.ShowDialog();
            dialogOverlay.Close();

            return bRet;
        }

        public static bool IsClosed(this Window win)
        {
            // Returns true once the window is no longer listed in Application.Current.Windows,
            // which happens after it closes.
            return !Application.Current.Windows.OfType<Window>().Any(w => w == win);
        }
    }
}
