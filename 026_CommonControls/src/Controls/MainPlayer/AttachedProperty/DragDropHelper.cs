/*
 * Lets any element open a video by having a file dropped on it, once the attached
 * OpenFileByDragDrop property is set in XAML or code. Setting the property subscribes the element
 * to the preview drag events. During drag-over, the player controller decides from the full list
 * of dragged paths whether to show a drop cursor. On drop, only the first path is handed to the
 * controller to open.
 */
using System.Linq;
using System.Windows;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Controls.MainPlayer.AttachedProperty
{
    public static class DragDropHelper
    {
        public static readonly DependencyProperty OpenFileByDragDropProperty =
            DependencyProperty.RegisterAttached("OpenFileByDragDrop", typeof(bool), typeof(DragDropHelper), new PropertyMetadata(false, OnOpenFileByDragDropChanged));
        public static bool GetOpenFileByDragDrop(DependencyObject d)
        {
            return (bool)d.GetValue(OpenFileByDragDropProperty);
        }

        public static void SetOpenFileByDragDrop(DependencyObject d, bool value)
        {
            d.SetValue(OpenFileByDragDropProperty, value);
        }

        /// <summary>
        /// Runs on any change of the value and does not read it, so setting the property to false
        /// still enables dropping. Removing each handler before adding it keeps one subscription
        /// when the property changes more than once.
        /// </summary>
        private static void OnOpenFileByDragDropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement element))
                return;

            element.AllowDrop = true;

            element.PreviewDragOver -= element_PreviewDragOver;
            element.PreviewDragOver += element_PreviewDragOver;

            element.PreviewDrop -= element_PreviewDrop;
            element.PreviewDrop += element_PreviewDrop;
        }

        private static void element_PreviewDragOver(object sender, DragEventArgs e)
        {
            bool canDrop = false;
            // The true argument lets other data formats be converted to a file list where
            // possible.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, true);
                canDrop = AXPlayerController.Instance().IsValidDragDropVideoFileToOpen(files.ToList());
            }
            if (canDrop)
                e.Effects = DragDropEffects.All;
            else
                e.Effects = DragDropEffects.None;

            // Marking the event handled stops later drag-over handling from replacing the effect
            // chosen here.
            e.Handled = true;
        }

        private static void element_PreviewDrop(object sender, DragEventArgs e)
        {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, true);
            if (!files.IsNullOrEmpty())
            {
                // Any further dropped paths are ignored.
                string filepath = files.First();
                // Queued on the UI dispatcher, so the asset opens after the drop event has
                // finished returning rather than inside it.
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    AXPlayerController.Instance().OpenAsset(filepath);
                }));
            }

            e.Handled = true;
        }
    }
}
