/*
 * Base window that gets its style through a dynamic resource reference to its default style key.
 * It adds minimize/maximize flags and a title-bar icon size, and offers factory methods that wrap
 * any content in a window. On the first measure of a window sized to both content dimensions, 38
 * is taken off the measured height. After every measure and arrange of such a window, the first
 * visual child is arranged again into the computed size.
 */
using System;
using System.Windows;
using IXVELIO.WPF.Controls;

namespace IXVELIO.WPF.Windows.RWindow
{
    public class RWindow : Window
    {

        #region [ Can Maximize/Minimize DP ]

        public bool CanMinimize
        {
            get { return (bool)GetValue(CanMinimizeProperty); }
            set { SetValue(CanMinimizeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CanMinimize.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CanMinimizeProperty =
            DependencyProperty.Register("CanMinimize", typeof(bool), typeof(RWindow), new UIPropertyMetadata(true));

        public bool CanMaximize
        {
            get { return (bool)GetValue(CanMaximizeProperty); }
            set { SetValue(CanMaximizeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CanMaximize.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CanMaximizeProperty =
            DependencyProperty.Register("CanMaximize", typeof(bool), typeof(RWindow), new UIPropertyMetadata(true));

        /// <summary>Width and height of the window's icon in the title bar.</summary>
        public double WindowIconSize
        {
            get { return (double)GetValue(WindowIconSizeProperty); }
            set { SetValue(WindowIconSizeProperty, value); }
        }

        public static readonly DependencyProperty WindowIconSizeProperty =
            DependencyProperty.Register("WindowIconSize", typeof(double), typeof(RWindow), new UIPropertyMetadata(16.0));

        #endregion


        static RWindow()
        {
            // Windows derived from RWindow keep RWindow as their default style key, so
            // ControlHelper.GetDefaultStyleKey finds the RWindow style of the theme dictionary.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RWindow), new FrameworkPropertyMetadata(typeof(RWindow)));
        }

        public RWindow()
        {
            // Because this is a resource reference, the style follows changes to the resource
            // dictionaries at run time.
            SetResourceReference(StyleProperty, ControlHelper.GetDefaultStyleKey(this));
        }
        
        /// <summary>
        /// Same as WindowWrapper, but with both minimize and maximize turned off.
        /// </summary>
        public static RWindow WindowWrapperForDialog(object c, Window owner = null)
        {
            var wnd = WindowWrapper(c, owner);
            wnd.CanMaximize = false;
            wnd.CanMinimize = false;

            return wnd;
        }

        /// <summary>
        /// Wraps any object as the window's content. The window sizes to its content, stays out of
        /// the taskbar, and centers on the owner when one is given or on the screen otherwise. The
        /// window is returned without being shown.
        /// </summary>
        public static RWindow WindowWrapper(object c, Window owner = null)
        {
            var wnd = new RWindow()
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                ResizeMode = ResizeMode.CanResize,
                Content = c,
                Owner = owner,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };

            return wnd;
        }

        #region [ FirstLoaded ]

        /// <summary>
        /// Set by the first MeasureOverride so that later measures skip the height reduction.
        /// Setting it back to false makes the next measure apply the reduction again.
        /// </summary>
        public bool FirstLoaded { get; set; }

        /// <summary>
        /// Applies only with SizeToContent.WidthAndHeight: arranges the first visual child at the
        /// origin with the given size, clamping a negative width or height to zero.
        /// </summary>
        private void AdjustBackFrameSizeToZero(Size arrangeBounds)
        {
            if (this.SizeToContent != SizeToContent.WidthAndHeight)
            {
                return;
            }

            if (!(GetVisualChild(0) is UIElement visualChild))
            {
                return;
            }
            visualChild.Arrange(new Rect(new Size()
            {
                Width = Math.Max(0, arrangeBounds.Width),
                Height = Math.Max(0, arrangeBounds.Height)
            }));
        }

        protected override Size MeasureOverride(Size arrangeBounds)
        {
            var size = base.MeasureOverride(arrangeBounds);
            // Example: if the first measure returns 400×300 with WidthAndHeight, the window
            // reports 400×262. FirstLoaded is set even when SizeToContent is something else, so
            // the reduction can only happen on the very first measure.
            if (!this.FirstLoaded)
            {
                if (this.SizeToContent == SizeToContent.WidthAndHeight)
                {
                    size.Height -= 38;
                }
                this.FirstLoaded = true;
            }
            this.AdjustBackFrameSizeToZero(size);
            return size;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var size = base.ArrangeOverride(arrangeBounds);
            this.AdjustBackFrameSizeToZero(size);
            return size;
        }

        #endregion

    }
}
