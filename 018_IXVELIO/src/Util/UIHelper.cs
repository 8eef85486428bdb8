using System;
using System.Windows;

namespace IXVELIO.Util
{
    public static class UIHelper
    {
        /// <summary>
        /// Makes the element take dropped files: while files are dragged over it the copy cursor
        /// shows when canDrop (if given) allows, and on a drop the file paths go to onDropFiles.
        /// </summary>
        public static void Attach(UIElement element, Action<string[], DragEventArgs> onDropFiles, Func<DragEventArgs, bool> canDrop = null)
        {
            element.AllowDrop = true;

            DragEventHandler dragOver = (sender, e) =>
            {
                // Other data is left to the element's own DragOver handlers.
                if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                    return;
                bool accept = canDrop == null || canDrop(e);
                e.Effects = accept ? DragDropEffects.Copy : DragDropEffects.None;
                e.Handled = true;
            };
            element.PreviewDragEnter += dragOver;
            element.PreviewDragOver += dragOver;

            element.PreviewDrop += (sender, e) =>
            {
                if (!e.Data.GetDataPresent(DataFormats.FileDrop) || (canDrop != null && !canDrop(e)))
                    return;
                var files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files != null && files.Length > 0)
                    onDropFiles(files, e);
                e.Handled = true;
            };
        }
    }
}
