/*
 * Passes mouse-wheel scrolling to outer elements when the ScrollViewer inside the attached element
 * is already at its end in the wheel's direction. It checks each PreviewMouseWheel. At the top or
 * bottom it marks the wheel event handled and raises a fresh MouseWheel event from the attached
 * element, so the event bubbles to ancestors instead of being used up inside.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using IXVELIO.WPF.Transversing;

namespace IXVELIO.WPF.Behaviors
{
    /// <summary>
    /// 使用方法如下：
    /// 将behavior绑定到例如getchecks中的TreeView：
    ///                 <TreeView.ItemTemplate ....>
    ///                     <TreeView.ItemTemplate>
    ///                          ....
    ///                     </TreeView.ItemTemplate>
    ///                     <i:Interaction.Behaviors>
    ///                          <behaviors:ScrollParentWhenExceedBoundary/>
    ///                     </i:Interaction.Behaviors>
    ///   </TreeView.ItemTemplate>


    /// 该类用于实现当里层内容滚动条滚动到边界的时候把上一级的滚动条滚动事件冒泡忘上传，以便于用户
    /// 滚动方便（WPF的内层滚动条在内容滚动到边界的时候还会继续抢夺滚动条此操作非常影响用户的浏览）
    /// 此behavior主要用于如下情况的树以及列表滚动事件冒泡。（完备列表在qcreviewmainpage.xaml）
    /// </summary>
    /// 
    /// 



    public class ScrollParentWhenExceedBoundary : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += PreviewMouseWheel;           
        }

      

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseWheel -= PreviewMouseWheel;
            base.OnDetaching();
        }


        private void PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Looked up on every wheel event; with no ScrollViewer inside, the wheel behaves
            // normally.
            ScrollViewer scrollViewer = AssociatedObject.FindVisualChild<ScrollViewer>();

            if (scrollViewer == null) return;

            double content_height = scrollViewer.ContentVerticalOffset;

            // Negative Delta scrolls down and positive scrolls up. Example: ScrollableHeight 300,
            // offset 300 and Delta -120 forwards the event; offset 150 leaves it to the inner
            // viewer.
            if ((content_height == scrollViewer.ScrollableHeight && e.Delta<0)||(content_height==0&&e.Delta>0))
            {
                
                // Handling the preview event also marks the paired MouseWheel event handled, so
                // the inner ScrollViewer does not scroll.
                e.Handled = true;
                MouseWheelEventArgs scrollEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                scrollEvent.RoutedEvent = UIElement.MouseWheelEvent;
                // Raised from the attached element, the new event's route starts above the inner
                // ScrollViewer and reaches only the element and its ancestors.
                AssociatedObject.RaiseEvent(scrollEvent);

                
            }
        }      
    }

   
}
