/*
 * Closes a Window when Escape is pressed while the window or any element inside it has keyboard
 * focus, by handling the tunnelling PreviewKeyDown at the window.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace IXVELIO.WPF.Behaviors
{
    /// <summary>
    /// 让窗口可以在按下Esc时候关闭。
    /// </summary>
    public class WindowPressEscapeToCloseBehavior : Behavior<Window>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // Setting handledEventsToo to true lets the handler run even when an earlier handler
            // has already marked the key handled.
            AssociatedObject.AddHandler(Keyboard.PreviewKeyDownEvent, new KeyEventHandler(AssociatedObject_PreviewKeyDownEvent), true);
        }

        #region event handler
        void AssociatedObject_PreviewKeyDownEvent(object sender, KeyEventArgs e)
        {
            var window = sender as Window;
            if (window == null)
            {
                return;
            }
            if (e.Key == Key.Escape)
            {
                // Close raises the Closing event, which a handler can cancel.
                window.Close();
            }
        }
        #endregion

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.RemoveHandler(Keyboard.PreviewKeyDownEvent, new KeyEventHandler(AssociatedObject_PreviewKeyDownEvent));
        }
    }
}
