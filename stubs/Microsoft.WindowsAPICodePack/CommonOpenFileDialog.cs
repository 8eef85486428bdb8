// Stand-in for the Windows API Code Pack's CommonOpenFileDialog and CommonFileDialogResult
// (Microsoft.WindowsAPICodePack.Dialogs): a file or folder picker shown through WinForms'
// OpenFileDialog / FolderBrowserDialog.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    public class CommonOpenFileDialog
    {
        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public bool IsFolderPicker { get; set; }
        /// <summary>The chosen file or folder; may be set beforehand as the suggested name.</summary>
        public string FileName { get; set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog())
                {
                    // Title fills the folder browser's description text above the folder tree, not
                    // the window caption; the Code Pack folder picker uses the same Explorer-style
                    // dialog as for files, titled by Title.
                    dialog.Description = Title ?? "";
                    dialog.ShowNewFolderButton = true;
                    if (!string.IsNullOrEmpty(InitialDirectory))
                        dialog.SelectedPath = InitialDirectory;
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dialog.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }
            using (var dialog = new OpenFileDialog())
            {
                if (Title != null)
                    dialog.Title = Title;
                if (!string.IsNullOrEmpty(InitialDirectory))
                    dialog.InitialDirectory = InitialDirectory;
                if (!string.IsNullOrEmpty(FileName))
                    dialog.FileName = FileName;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return CommonFileDialogResult.Cancel;
                FileName = dialog.FileName;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
