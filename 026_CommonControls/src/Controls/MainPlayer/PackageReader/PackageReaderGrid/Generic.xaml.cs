/*
 * Code-behind for the grid's shared resource dictionary, holding mouse handlers that the
 * templates' borders hook up.
 */
using System.Windows;
using System.Windows.Input;
using IXVELIO.WPF.Transversing;
using System.Windows.Controls;
using IXVELIO;

namespace CommonControls.Controls.MainPlayer.PackageReader.PackageReaderGrid
{
    public partial class Generic : ResourceDictionary
    {
        private void Border_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is DependencyObject obj))
            {
                return;
            }

            // The handler runs on the preview (tunnelling) event, so the enclosing list item is
            // selected even when a control inside the border later handles the click.
            var item = obj.FindParent<ListBoxItem>();
            if (item != null)
            {
                item.IsSelected = true;
            }
        }

        private void Border_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!(sender is DependencyObject obj))
            {
                return;
            }

            obj.FindParent<ScrollViewer>();
        }
    }
}
