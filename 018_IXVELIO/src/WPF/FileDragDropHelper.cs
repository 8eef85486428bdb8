using System;
using System.Windows;

namespace IXVELIO.WPF
{
    /// <summary>
    /// Lets an element accept files dragged from the shell (Explorer).
    /// </summary>
    public static class FileDragDropHelper
    {
        public class FileDragEventArgs
        {
            /// <summary>
            /// The dragged files and folders, full paths.
            /// </summary>
            public string[] files;

            public DragEventArgs dragEventArgs;
        }

        /// <summary>
        /// While files are dragged over target, canDropCallback (when given) decides whether they
        /// may be dropped; dropped files go to dropCallback. Drags of anything but files are
        /// refused.
        /// </summary>
        public static void Attach(FrameworkElement target, Action<FileDragEventArgs> dropCallback, Func<FileDragEventArgs, bool> canDropCallback = null)
        {
            target.AllowDrop = true;

            DragEventHandler dragOver = (sender, e) =>
            {
                FileDragEventArgs args = GetFileDragEventArgs(e);
                e.Effects = args != null && (canDropCallback == null || canDropCallback(args)) ? DragDropEffects.Copy : DragDropEffects.None;
                e.Handled = true;
            };
            target.PreviewDragEnter += dragOver;
            target.PreviewDragOver += dragOver;

            target.Drop += (sender, e) =>
            {
                FileDragEventArgs args = GetFileDragEventArgs(e);
                if (args == null || (canDropCallback != null && !canDropCallback(args)))
                {
                    return;
                }
                e.Handled = true;
                dropCallback?.Invoke(args);
            };
        }

        private static FileDragEventArgs GetFileDragEventArgs(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return null;
            }
            return new FileDragEventArgs
            {
                files = e.Data.GetData(DataFormats.FileDrop) as string[] ?? new string[0],
                dragEventArgs = e
            };
        }
    }
}
