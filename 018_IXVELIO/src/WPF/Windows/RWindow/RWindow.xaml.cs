/*
 * Title-bar parts for RWindow. Shared component resource keys cover button metrics, icon
 * geometries and icon path styles. Three controls each act on the window that contains them, which
 * they find with Window.GetWindow on every use. The maximize control is a check box whose checked
 * state follows whether that window is maximized. The close control closes the window, and the
 * minimize control minimizes either the owner or the window itself, whichever is shown in the
 * taskbar.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXVELIO.WPF.Windows.RWindow
{
    public static class ResourceKeys
    {
        /// <summary>
        /// Keys compare by owner type and name, so XAML that builds a ComponentResourceKey from
        /// ResourceKeys and the same name resolves to these.
        /// </summary>
        public static readonly ComponentResourceKey BaseButton = new ComponentResourceKey(typeof(ResourceKeys), "BaseButton");

        public static readonly ComponentResourceKey ButtonWidth = new ComponentResourceKey(typeof(ResourceKeys), "ButtonWidth");
        public static readonly ComponentResourceKey ButtonHeight = new ComponentResourceKey(typeof(ResourceKeys), "ButtonHeight");

        public static readonly ComponentResourceKey GeometryIconRestore = new ComponentResourceKey(typeof(ResourceKeys), "GeometryIconRestore");

        public static readonly ComponentResourceKey GeometryIconMaximize = new ComponentResourceKey(typeof(ResourceKeys), "GeometryIconMaximize");

        public static readonly ComponentResourceKey GeometryIconClose = new ComponentResourceKey(typeof(ResourceKeys), "GeometryIconClose");

        public static readonly ComponentResourceKey GeometryIconMinimize = new ComponentResourceKey(typeof(ResourceKeys), "GeometryIconMinimize");

        public static readonly ComponentResourceKey PathIconRestoreStyle = new ComponentResourceKey(typeof(ResourceKeys), "PathIconRestoreStyle");

        public static readonly ComponentResourceKey PathIconMaximizeStyle = new ComponentResourceKey(typeof(ResourceKeys), "PathIconMaximizeStyle");

        public static readonly ComponentResourceKey PathIconCloseStyle = new ComponentResourceKey(typeof(ResourceKeys), "PathIconCloseStyle");

        public static readonly ComponentResourceKey PathIconMinimizeStyle = new ComponentResourceKey(typeof(ResourceKeys), "PathIconMinimizeStyle");
    }

    public class MaximizeButton : CheckBox
    {
        static MaximizeButton()
        {
            // The default style key is the control's own type, so each title-bar control picks up
            // its own theme style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MaximizeButton), new FrameworkPropertyMetadata(typeof(MaximizeButton)));
        }

        /// <summary>
        /// Null while the control is not inside a window.
        /// </summary>
        private Window ParentWindow => Window.GetWindow(this);

        #region [ Constructor ]

        public MaximizeButton()
        {
            // The subscription is made on Loaded because the parent window is known only once the
            // control is in a window's tree. Removing the handler first avoids duplicates when
            // Loaded repeats.
            Loaded += (sender, e) =>
            {
                if (this.ParentWindow != null)
                {
                    this.ParentWindow.StateChanged -= this.ParentWindow_StateChanged;
                    this.ParentWindow.StateChanged += this.ParentWindow_StateChanged;
                }
            };

            Click += (sender, e) =>
            {
                if (ParentWindow == null)
                {
                    return;
                }

                // The check box has already toggled when Click runs, so unchecked means the user
                // asked to leave the maximized state.
                if (IsChecked == false)
                {
                    ParentWindow.WindowState = WindowState.Normal;
                }
                else
                {
                    // Sizing to content is switched off before maximizing, and it stays off after
                    // the window is returned to Normal.
                    ParentWindow.SizeToContent = SizeToContent.Manual;
                    ParentWindow.WindowState = WindowState.Maximized;
                }

                e.Handled = true;
            };
        }

        #endregion

        private void ParentWindow_StateChanged(object sender, System.EventArgs e)
        {
            // Keeps the check mark in step with the window, including state changes that this
            // button did not make.
            IsChecked = ParentWindow.WindowState == WindowState.Maximized ? true : false;
        }
    }

    public class TitleCloseButton : Button
    {
        static TitleCloseButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TitleCloseButton), new FrameworkPropertyMetadata(typeof(TitleCloseButton)));
        }

        private Window ParentWindow => Window.GetWindow(this);

        public TitleCloseButton()
        {
            Click += (sObj, eArgs) =>
            {
                // Does nothing when the button is not inside a window.
                if (ParentWindow != null)
                {
                    ParentWindow.Close();
                }
            };
        }
    }

    public class TitleMinimizeButton : Button
    {
        static TitleMinimizeButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TitleMinimizeButton), new FrameworkPropertyMetadata(typeof(TitleMinimizeButton)));
        }

        private Window ParentWindow => Window.GetWindow(this);

        public TitleMinimizeButton()
        {
            Click += (sObj, eArgs) =>
            {
                // Minimizes the owner if it appears in the taskbar, otherwise this window if it
                // does, otherwise nothing. Example: a window from WindowWrapper has ShowInTaskbar
                // false, so when its owner is in the taskbar the owner is minimized.
                var targetWindow = ParentWindow.Owner;
                if (targetWindow == null || targetWindow.ShowInTaskbar == false)
                {
                    targetWindow = ParentWindow;
                }
                if (targetWindow == null || targetWindow.ShowInTaskbar == false)
                {
                    return;
                }
                targetWindow.WindowState = WindowState.Minimized;
            };
        }
    }
}
