/*
 * Stops a TreeView from scrolling sideways when an item asks to be brought into view. A
 * RequestBringIntoView that reaches the TreeView records the template ScrollViewer's horizontal
 * offset and sets a flag. The next ScrollChanged puts the horizontal offset back and clears the
 * flag, and vertical scrolling is kept.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace IXVELIO.WPF.Behaviors
{
    public class TreeView_DisableTreeViewItemSelectedHorizontalScrollIntoView : Behavior<TreeView>
    {
        ScrollViewer _scrollViewer;
        private double treeViewHorizontalScrollPosition;
        private bool treeViewResetHorizontalScroll;

        /// <summary>
        /// Looked up by the template name _tv_scrollviewer_ and subscribed once when found; a
        /// template without it leaves this null and the behavior does nothing.
        /// </summary>
        ScrollViewer scrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                {
                    if (AssociatedObject.Template.FindName("_tv_scrollviewer_", AssociatedObject) is ScrollViewer sv)
                    {
                        sv.ScrollChanged += Sv_ScrollChanged;
                        _scrollViewer = sv;
                    }
                }
                return _scrollViewer;
            }
        }

        protected override void OnAttached()
        {
            AssociatedObject.RequestBringIntoView += AssociatedObject_RequestBringIntoView;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.RequestBringIntoView -= AssociatedObject_RequestBringIntoView;
            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged -= Sv_ScrollChanged;
            }

            base.OnDetaching();
        }

        private void Sv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Example: with 80 recorded, a bring-into-view that scrolls to 0 horizontally and 400
            // vertically is brought back to 80 and keeps 400.
            if (treeViewResetHorizontalScroll)
            {
                scrollViewer.ScrollToHorizontalOffset(treeViewHorizontalScrollPosition);
            }

            // Cleared on every scroll change, so only the first change after a request is
            // corrected; the change caused by the reset finds the flag already false.
            treeViewResetHorizontalScroll = false;
        }

        private void AssociatedObject_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            if (scrollViewer == null)
            {
                return;
            }

            treeViewResetHorizontalScroll = true;
            treeViewHorizontalScrollPosition = scrollViewer.HorizontalOffset;
        }
    }
}
