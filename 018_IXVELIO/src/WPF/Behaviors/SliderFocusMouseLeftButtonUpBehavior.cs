/*
 * Gives a Slider keyboard focus when the left mouse button is released over it, as long as the
 * Slider is focusable.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace IXVELIO.WPF.Behaviors
{
    public class SliderFocusMouseLeftButtonUpBehavior : Behavior<Slider>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // Registered with handledEventsToo set to true, so the handler still runs when the
            // Slider or its thumb has already marked the release handled.
            AssociatedObject.AddHandler(Slider.PreviewMouseLeftButtonUpEvent, new RoutedEventHandler(AssociatedObject_PreviewMouseLeftButtonUp), true);
        }

        private void AssociatedObject_PreviewMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            var slider = sender as Slider;
            if (slider != null && slider.Focusable)
            {
                slider.Focus();
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // A new delegate for the same method and target matches the one added in OnAttached.
            AssociatedObject.RemoveHandler(Slider.PreviewMouseLeftButtonUpEvent, new RoutedEventHandler(AssociatedObject_PreviewMouseLeftButtonUp));
        }
    }
}
