/*
 * Defines an attached property that stores a FrameworkElementAdorner on any DependencyObject; the
 * static Get and Set accessors read and write it through GetValue and SetValue, and an element
 * that was never assigned one reads back null.
 */
namespace IXVELIO.WPF.Controls.AdornedControl
{
    using System.Windows;

    public class AttachedProperty
    {
        public static readonly DependencyProperty FrameworkElementAdornerProperty = DependencyProperty.RegisterAttached("FrameworkElementAdorner", typeof(FrameworkElementAdorner), typeof(AttachedProperty), new FrameworkPropertyMetadata(null));

        public static FrameworkElementAdorner GetFrameworkElementAdorner(DependencyObject element)
        {
            return (FrameworkElementAdorner)element.GetValue(FrameworkElementAdornerProperty);
        }

        public static void SetFrameworkElementAdorner(DependencyObject element, FrameworkElementAdorner value)
        {
            element.SetValue(FrameworkElementAdornerProperty, value);
        }
    }
}
