/*
 * On every Loaded of the attached element, moves keyboard focus to the next focusable element in
 * tab order from it; the Loaded handler is removed when the behavior detaches.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace IXVELIO.WPF.Behaviors
{
    /// <summary>
    /// 窗体加载成功后把焦点主动移到一个元素上
    /// </summary>
    public class FocusFirst : Behavior<FrameworkElement>
    {

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            base.OnDetaching();
        }

        void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as FrameworkElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }
}
