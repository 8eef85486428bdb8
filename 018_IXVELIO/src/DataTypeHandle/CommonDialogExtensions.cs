/*
 * Opens WPF file dialogs with up to three attempts. If the first ShowDialog throws, the optional
 * callback gets the dialog and the exception. The next attempt clears InitialDirectory, and the
 * last one starts from the desktop. The third attempt is not caught, so its exception reaches the
 * caller.
 */
using System;
using System.Linq;
using System.Windows;

namespace IXVELIO.DataTypeHandle
{
    public static class CommonDialogExtensions
    {
        public static bool? ShowDialogSafe(this Microsoft.Win32.OpenFileDialog dlg, Window owner = null, Action<Microsoft.Win32.OpenFileDialog, Exception> exceptionCallback = null)
        {
            try
            {
                return dlg.ShowDialog(owner);
            }
            catch (Exception firstAttemptException)
            {
                // The callback runs before each retry, so it sees the exception from the attempt
                // that just failed, with the dialog's settings still unchanged.
                try
                {
                    // notify the caller if a callback is given
                    exceptionCallback?.Invoke(dlg, firstAttemptException);

                    // retry without the initial directory
                    dlg.InitialDirectory = null;
                    // With a null InitialDirectory the dialog chooses its own start folder, which
                    // avoids a bad or unreachable directory.
                    return dlg.ShowDialog(owner);
                }
                catch (Exception secondAttemptException)
                {
                    // notify the caller if a callback is given
                    exceptionCallback?.Invoke(dlg, secondAttemptException);

                    // last retry starting from the desktop
                    dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    // This attempt has no handler, so a third failure propagates to the caller.
                    return dlg.ShowDialog(owner);
                }
            }
        }

        /// <summary>
        /// Mirrors the OpenFileDialog overload step for step for save dialogs.
        /// </summary>
        public static bool? ShowDialogSafe(this Microsoft.Win32.SaveFileDialog dlg, Window owner = null, Action<Microsoft.Win32.SaveFileDialog, Exception> exceptionCallback = null)
        {
            try
            {
                return dlg.ShowDialog(owner);
            }
            catch (Exception initialInitialDirectoryException)
            {
                try
                {
                    // call exceptionCallback if exists
                    exceptionCallback?.Invoke(dlg, initialInitialDirectoryException);

                    dlg.InitialDirectory = null;
                    return dlg.ShowDialog(owner);
                }
                catch (Exception noInitialDirectoryException)
                {
                    // call exceptionCallback if exists
                    exceptionCallback?.Invoke(dlg, noInitialDirectoryException);

                    // The desktop path serves as a start folder that should exist for the current
                    // user.
                    var desktopDirPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                    dlg.InitialDirectory = desktopDirPath;
                    return dlg.ShowDialog(owner);
                }
            }
        }

    }
}
