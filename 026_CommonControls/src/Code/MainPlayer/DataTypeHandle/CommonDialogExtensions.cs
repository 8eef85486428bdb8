/*
 * Adds ShowDialogWithoutException to the open and save file dialogs. Each forwards to
 * ShowDialogSafe with the owner and a callback that receives the dialog and an exception. The
 * callback writes the dialog kind, initial directory and message to the file log through the Log
 * singleton.
 */
using CommonControls.Code.MainPlayer.Diagnostics;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using System;
using System.Security.Cryptography;
using System.Windows;

namespace CommonControls.Code.MainPlayer.DataTypeHandle
{
    public static class CommonDialogExtensions
    {
        public static bool? ShowDialogWithoutException(this Microsoft.Win32.OpenFileDialog dlg, Window owner = null)
        {
            return dlg.ShowDialogSafe(owner, exceptionCallback: (c_dlg, ex) =>
            {
                #region Record access to file
                // Logging errors are swallowed, so the callback itself never throws out of
                // ShowDialogSafe.
                try
                {
                    Log log = Singleton<Log>.Instance;
                    string content = "OpenFileDialog exception : " + Environment.NewLine + "Initial directory : " + c_dlg.InitialDirectory + Environment.NewLine + ex.Message;
                    log.AddAccessToFile(content);
                }
                catch (Exception)
                { }
                #endregion
            });
        }

        public static bool? ShowDialogWithoutException(this Microsoft.Win32.SaveFileDialog dlg, Window owner = null)
        {
            return dlg.ShowDialogSafe(owner, exceptionCallback: (c_dlg, ex) =>
            {
                #region Record access to file
                // Same as the open dialog, but the log text is labelled SaveFileDialog.
                try
                {
                    Log log = Singleton<Log>.Instance;
                    string content = "SaveFileDialog exception : " + Environment.NewLine + "Initial directory : " + c_dlg.InitialDirectory + Environment.NewLine + ex.Message;
                    log.AddAccessToFile(content);
                }
                catch (Exception)
                { }
                #endregion
            });
        }
    }
}
