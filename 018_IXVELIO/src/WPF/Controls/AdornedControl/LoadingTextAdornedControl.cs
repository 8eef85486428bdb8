/*
 * Extends AdornedControl with a Text dependency property that defaults to "Loading ..." and with
 * resource keys for the adorner's background and content styles; the static constructor registers
 * the property and points the default style key at this type.
 */
namespace IXVELIO.WPF.Controls.AdornedControl
{
    using System.Windows;

    public class LoadingTextAdornedControl : AdornedControl
    {
        public static readonly DependencyProperty TextProperty;

        static LoadingTextAdornedControl()
        {
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(LoadingTextAdornedControl), new PropertyMetadata("Loading ..."));
            // Without this override the control keeps the base class's default style key and picks
            // up that class's theme style instead of one keyed by LoadingTextAdornedControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoadingTextAdornedControl), new FrameworkPropertyMetadata(typeof(LoadingTextAdornedControl)));
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static class ResourceKeys
        {
            public static readonly ComponentResourceKey AdornerBackgroundStyle = new ComponentResourceKey(typeof(LoadingTextAdornedControl.ResourceKeys), "AdornerBackgroundStyle");
            public static readonly ComponentResourceKey AdornerContentStyle = new ComponentResourceKey(typeof(LoadingTextAdornedControl.ResourceKeys), "AdornerContentStyle");
        }
    }
}
