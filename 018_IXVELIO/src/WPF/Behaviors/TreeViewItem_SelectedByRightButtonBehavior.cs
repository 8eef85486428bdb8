/*
 * Moves keyboard focus to a TreeViewItem when the right mouse button is pressed, using a handler
 * for the preview event on the associated element. The class also acts as a behavior creator, so
 * it can be listed in BehaviorCreatorCollection, and each target element gets a new instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using IXVELIO.WPF.Transversing;

namespace IXVELIO.WPF.Behaviors
{
    public class TreeViewItem_SelectedByRightButtonBehavior : Behavior<FrameworkElement>, IBehaviorCreator
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // AddHandler is called without handledEventsToo, so presses already marked handled by
            // an earlier handler are not seen.
            AssociatedObject.AddHandler(TreeViewItem.PreviewMouseRightButtonDownEvent, new RoutedEventHandler(AssociatedObject_PreviewMouseRightButtonDown));
        }

        private void AssociatedObject_PreviewMouseRightButtonDown(object sender, RoutedEventArgs e)
        {
            // The sender is the element the handler was added to. If it is not itself a
            // TreeViewItem, the nearest TreeViewItem ancestor is used.
            TreeViewItem tvi = sender as TreeViewItem;
            if (tvi == null)
            {
                var source = sender as FrameworkElement;
                if (source == null)
                    return;
                //获取右键点击的 TreeViewItem   
                tvi = source.FindParent<TreeViewItem>();
            }

            // When no TreeViewItem ancestor is found, the press is left alone.
            if (tvi == null)
                return;
            //将焦点置为右键选中状态的 TreeViewItem   
            tvi.Focus();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.RemoveHandler(TreeViewItem.PreviewMouseRightButtonDownEvent, new RoutedEventHandler(AssociatedObject_PreviewMouseRightButtonDown));
        }


        /// <summary>
        /// Returns a new, unattached instance for BehaviorInStyleAttacher to add to each element.
        /// </summary>
        public Behavior Create()
        {
            return new TreeViewItem_SelectedByRightButtonBehavior();
        }
    }
}
