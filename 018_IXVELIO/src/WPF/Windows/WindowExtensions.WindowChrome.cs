using System.Windows;
using System.Windows.Shell;
using IXVELIO.WPF.Windows;

namespace IXVELIO.DataTypeHandle
{
    public static partial class WindowExtensions
    {
        /// <summary>
        /// Auto gives the window a WindowChrome so its own template draws the title bar and the
        /// borders; Manual, the default, leaves the window's chrome to the window itself and
        /// removes one given by Auto. The RWindow style sets Auto; a window can set Manual.
        /// </summary>
        public static readonly DependencyProperty ApplyWindowChromeProperty = DependencyProperty.RegisterAttached(
            "ApplyWindowChrome", typeof(ApplyWindowChromeMode), typeof(WindowExtensions),
            new PropertyMetadata(ApplyWindowChromeMode.Manual, OnApplyWindowChromeChanged));

        public static ApplyWindowChromeMode GetApplyWindowChrome(DependencyObject obj) => (ApplyWindowChromeMode)obj.GetValue(ApplyWindowChromeProperty);

        public static void SetApplyWindowChrome(DependencyObject obj, ApplyWindowChromeMode value) => obj.SetValue(ApplyWindowChromeProperty, value);

        private static void OnApplyWindowChromeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Window window))
            {
                return;
            }

            if ((ApplyWindowChromeMode)e.NewValue == ApplyWindowChromeMode.Auto)
            {
                WindowChrome.SetWindowChrome(window, new WindowChrome
                {
                    CaptionHeight = SystemParameters.CaptionHeight,
                    ResizeBorderThickness = SystemParameters.WindowResizeBorderThickness,
                    GlassFrameThickness = new Thickness(0),
                    CornerRadius = new CornerRadius(0),
                    UseAeroCaptionButtons = false
                });
            }
            else
            {
                window.ClearValue(WindowChrome.WindowChromeProperty);
            }
        }
    }
}
