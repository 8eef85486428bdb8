/*
 * Shows chat messages in a list box that acts as a read-only, scroll-only view. The inner
 * ScrollViewer is found in the visual tree on first use and cached. Once loaded, it gets padding.
 * The arrow and page keys scroll it directly instead of moving the selection, and any selection is
 * cleared at once.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using IXVELIO.WPF.Controls;
using IXVELIO.WPF.Transversing;

namespace CommonControls.Controls.MainPlayer.Dialog.Chat
{
    /// <summary>
    /// chat list box
    /// </summary>
    public class ChatListBox : ListBox
    {
        private ScrollViewer _scrollViewer;
        public ScrollViewer scrollViewer
        {
            get
            {
                // If the template has not produced a ScrollViewer yet, null is returned and the
                // search runs again on the next access.
                if (_scrollViewer == null)
                {
                    _scrollViewer = this.FindVisualChild<ScrollViewer>(null);
                }
                return _scrollViewer;
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public ChatListBox()
        {
            SetResourceReference(StyleProperty, ControlHelper.GetDefaultStyleKey(this));
            
            BorderThickness = new Thickness(0.0);
            Loaded += new RoutedEventHandler(ChatListBox_Loaded);
        }

        /// <summary>
        /// Padding is set on Loaded because the ScrollViewer from the template is not there at
        /// construction time.
        /// </summary>
        private void ChatListBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (scrollViewer != null)
                scrollViewer.Padding = new Thickness(5.0);
        }

        /// <summary>
        /// Override on key down to disable key up and key down movement
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                // The unit depends on how the ScrollViewer scrolls: one item with logical
                // scrolling, one device-independent pixel with physical scrolling.
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - 1.0);
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 1.0);
                e.Handled = true;
            }
            else if (e.Key == Key.PageUp)
            {
                scrollViewer.PageUp();
                e.Handled = true;
            }
            else if (e.Key == Key.PageDown)
            {
                scrollViewer.PageDown();
                e.Handled = true;
            }
            else
            {
                // Other keys keep the normal ListBox handling.
                base.OnPreviewKeyDown(e);
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Clearing the selection each time means items never stay selected, so the list is
            // display-only.
            SelectedIndex = -1;
            e.Handled = true;
        }
    }
}
