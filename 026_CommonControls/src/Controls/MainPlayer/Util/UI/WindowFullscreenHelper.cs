/*
 * Switches the main player window between its normal docked layout and a borderless full-screen
 * view, and shows a floating control bar when the pointer nears the bottom of the screen.
 * Double-clicking the video host calls ToggleFullscreen, which runs DoFullscreen or
 * QuitFullscreen; the double click can arrive through the hosted control's own event or as a WPF
 * click on its wrapper. Entering full screen saves the window position, hides the other visible
 * docking panels, disables docking drops and hooks mouse, key and state handlers. Leaving unhooks
 * those handlers, re-enables drops and shows the saved panels again. While full screen, pointer
 * moves from either host feed HandleMouseMove, which places, shows or hides the lazily created
 * bar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Xceed.Wpf.AvalonDock.Layout;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.PlayerControlForFullscreen;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF;
using IXVELIO.WPF.Screen;
using IXVELIO.WPF.Visuals;

namespace CommonControls.Controls.MainPlayer.Util.UI
{
    #region Class: WindowFullscreenHelper

    public class WindowFullscreenHelper : INotifyPropertyChanged
    {
        #region Member Variables

        private readonly OCXHost axHost;

        private readonly AXPlayerController axPlayerController;

        private readonly FrameworkElement axHostElementWrapper;

        private readonly Window mainWindow;

        private bool _isFullscreen;

        private WindowState lastWindowState;

        /// <summary>
        /// Saved on entering full screen; being nullable, it is applied at most once per save in
        /// QuitFullscreen and then cleared.
        /// </summary>
        private Point? lastWindowPosition;

        /// <summary>
        /// The docking panels hidden on entry, kept so that exactly those panels are shown again on
        /// exit.
        /// </summary>
        private IEnumerable<LayoutAnchorable> LAList;

        private readonly DispatcherTimer animTimer;

        #endregion

        #region Public Properties

        public bool IsFullscreen
        {
            get { return _isFullscreen; }
            set
            {
                if (_isFullscreen == value)
                    return;

                _isFullscreen = value;
                this.OnPropertyChanged("winPlayerControls");
                this.OnPropertyChanged("IsFullscreen");
            }
        }

        private PlayerControlFloatingWindowForFullscreen _winPlayerControls;

        private PlayerControlFloatingWindowForFullscreen winPlayerControls
        {
            get
            {
                // Created lazily on first use, and again after the setter is given null when the
                // bar is closed for a screen change.
                if (_winPlayerControls == null)
                {
                    var c_win = new PlayerControlFloatingWindowForFullscreen
                                { Padding = new Thickness(0) };
                    // Owned by the main window, so the bar stays above it and closes with it.
                    c_win.Owner = mainWindow;
                    c_win.Loaded += (c_win_sender, c_win_e) =>
                                    {
                                        // Moves keyboard focus into the bar once it loads, so keys
                                        // reach it without a click.
                                        c_win.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                                    };
                    c_win.wndProcHandler += this.C_win_wndProcHandler;
                    c_win.PreviewMouseUp += this.C_win_PreviewMouseUp;
                    // Shares the main window's key handler, so Escape pressed in the bar also
                    // leaves full screen.
                    c_win.PreviewKeyDown += this.MainWindow_PreviewKeyDown;
                    _winPlayerControls = c_win;
                }
                return _winPlayerControls;
            }
            set
            {
                if (object.Equals(this._winPlayerControls, value))
                {
                    return;
                }

                _winPlayerControls = value;
                this.OnPropertyChanged("winPlayerControls");
            }
        }

        #endregion

        #region Implicit methods

        #region Hook about Multi-Display
        private void C_win_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                axPlayerController.mainPlayer.ContextMenu.IsOpen = true;
            }
        }

        private IntPtr C_win_wndProcHandler(Window sender, IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Win32 WM_MOVE, sent after the bar window has moved.
            const int WM_MOVE = 3;
            switch (msg)
            {
                case WM_MOVE:
                    handled = true;

                    var lastScreen = mainWindow.GetScreen();
                    var nextScreen = winPlayerControls.GetScreen();
                    // Screens are compared by device name. When the bar has been moved to a
                    // different monitor than the main window, it is closed and the field cleared,
                    // so the next mouse move builds a new bar on the main window's screen.
                    if (lastScreen.DeviceName != nextScreen.DeviceName)
                    {
                        sender.Close();
                        winPlayerControls = null;
                    }

                    break;
            }
            return IntPtr.Zero;
        }

        #endregion

        public WindowFullscreenHelper(OCXHost inOCXHost, AXPlayerController inAXPlayerController)
        {
            // The main window comes from the controller singleton, not from the controller passed
            // in.
            this.mainWindow = AXPlayerController.Instance().mainWindow;
            this.axPlayerController = inAXPlayerController;
            this.axHost = inOCXHost;
            // Both double-click paths end in ToggleFullscreen: the hosted control's own event and
            // a WPF double click on the wrapper element.
            this.axHost.DoubleClickEvent += AxHost_DoubleClickEvent;
            this.axHostElementWrapper = axPlayerController.axHostElementWrapper;
            this.axHostElementWrapper.PreviewMouseLeftButtonDown -= this.AxHostElementWrapper_MouseLeftButtonDown;
            this.axHostElementWrapper.PreviewMouseLeftButtonDown += this.AxHostElementWrapper_MouseLeftButtonDown;


            // At 50 ms per tick and 0.05 opacity per tick, a fade from 0 to 1 takes 20 ticks,
            // about one second.
            animTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
            animTimer.Tick += AnimTimer_Tick;
        }

        private void AxHostElementWrapper_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // ClickCount 2 is the second press of a double click; marking it handled stops it from
            // travelling further.
            if (e.ClickCount == 2)
            {
                this.ToggleFullscreen(); 
                e.Handled = true;
            }
        }

        private void AxHost_DoubleClickEvent(object sender, EventArgs e)
        {
            this.ToggleFullscreen();
        }

        private void AnimTimer_Tick(object sender, EventArgs e)
        {
            var opacity = this.winPlayerControls.Opacity + 0.05;

            // Clamps the overshoot, so 0.98 + 0.05 = 1.03 becomes 1 and the stop test below is
            // met.
            if (opacity > 1)
            {
                opacity = 1;
            }

            this.winPlayerControls.Opacity = opacity;

            if (this.winPlayerControls.Opacity >= 1)
            {
                animTimer.Stop();
            }
        }

        public void DoFullscreen()
        {
            // Returning early keeps the saved position and panel list from being overwritten with
            // full-screen values.
            if (this.IsFullscreen)
            {
                return;
            }

            var localDockingMgr = MainDockingManager.Instance();
            // Captured before the style and state changes move the window.
            this.lastWindowPosition = new Point(mainWindow.Left, mainWindow.Top);

            // Removing before adding keeps a single subscription per handler across repeated
            // entries.
            mainWindow.PreviewKeyDown -= this.MainWindow_PreviewKeyDown;
            mainWindow.PreviewKeyDown += this.MainWindow_PreviewKeyDown;

            this.axHostElementWrapper.MouseMove -= this.AxHostElementWrapper_MouseMove;
            this.axHostElementWrapper.MouseMove += this.AxHostElementWrapper_MouseMove;

            this.axHost.MouseMove -= this.AxHost_MouseMove;
            this.axHost.MouseMove += this.AxHost_MouseMove;

            mainWindow.SetValue(IXVELIO.WPF.AttachedProperty.AP_Window.IsEntireFullScreenMaximizeProperty, true);
            localDockingMgr.dockingMgr.DisableDrop = true;

            // ToList fixes the set hidden here; a lazy query re-run on exit would find those
            // panels no longer visible and show none of them.
            LAList = localDockingMgr.GetVisibleLayoutAnchorablesUnderRootPanelExceptOCXPanel(axPlayerController.instanceType).ToList();
            foreach(var la in LAList)
            {
                la.Hide(true);
            }

            this.lastWindowState = mainWindow.WindowState;

            mainWindow.WindowStyle = WindowStyle.None;
            // Assigning Maximized to a window that is already maximized is no state change, so the
            // window is minimized first and the next line then takes effect with the borderless
            // style.
            if (mainWindow.WindowState == WindowState.Maximized)
            {
                mainWindow.WindowState = WindowState.Minimized;
            }

            mainWindow.WindowState = WindowState.Maximized;
            // Subscribed only after the state is set; any later return to Normal, such as a system
            // restore, ends full screen.
            mainWindow.StateChanged -= this.MainWindow_StateChanged;
            mainWindow.StateChanged += this.MainWindow_StateChanged;

            // Hiding and showing again makes the window reappear with the new style and state.
            mainWindow.Hide();
            mainWindow.Show();

            // Set last, so the key and mouse handlers, which check it, ignore anything raised
            // during setup.
            this.IsFullscreen = true;
        }

        public void QuitFullscreen()
        {
            if (!this.IsFullscreen)
            {
                return;
            }

            var localDockingMgr = MainDockingManager.Instance();

            // Handlers are removed first, so the switch to Normal below does not re-enter through
            // MainWindow_StateChanged and the pointer no longer drives the bar.
            axHost.MouseMove -= this.AxHost_MouseMove;
            axHostElementWrapper.MouseMove -= this.AxHostElementWrapper_MouseMove;
            mainWindow.PreviewKeyDown -= this.MainWindow_PreviewKeyDown;
            mainWindow.StateChanged -= this.MainWindow_StateChanged;
            mainWindow.SetValue(IXVELIO.WPF.AttachedProperty.AP_Window.IsEntireFullScreenMaximizeProperty, false);

            localDockingMgr.dockingMgr.DisableDrop = false;

            // Shows only the panels hidden on entry, then forgets them.
            if (!this.LAList.IsNullOrEmpty())
            {
                this.LAList.ForEach(a =>
                                    {
                                        a.Show();
                                    }
                                    );
                this.LAList = null;
            }

            if (this.winPlayerControls != null)
            {
                this.winPlayerControls.UIisShown = false;
            }

            mainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
            mainWindow.WindowState = WindowState.Normal;

            mainWindow.Hide();
            mainWindow.Show();

            // The saved position is restored only when the window ends up outside every screen,
            // for example when its normal bounds no longer fall on a connected monitor.
            if (mainWindow.IsOutOfAllScreens() && lastWindowPosition.HasValue)
            {
                var rect = this.lastWindowPosition.Value;

                mainWindow.Left = rect.X;
                mainWindow.Top = rect.Y;
                
                this.lastWindowPosition = null;
            }

            IsFullscreen = false;
        }

        public void ToggleFullscreen()
        {
            var localDockingMgr = MainDockingManager.Instance();

            if (this.IsFullscreen)
            {
                this.QuitFullscreen();
            }
            else
            {
                this.DoFullscreen();
            }
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            // Only Normal counts, so the Minimized and Maximized steps in DoFullscreen do not end
            // full screen.
            if (mainWindow.WindowState == WindowState.Normal)
            {
                this.QuitFullscreen();
            }
        }

        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!this.IsFullscreen)
            {
                return;
            }

            // With Alt held, WPF reports the key as System and puts the real key in SystemKey.
            // Alt+Space, which opens the system menu, is swallowed while full screen.
            if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Space)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                this.QuitFullscreen();
            }
        }

        /// <summary>
        /// mousePosY is in device pixels. The bar is shown when the pointer is within one bar
        /// height of the screen's bottom edge and hidden otherwise.
        /// </summary>
        private void HandleMouseMove(double mousePosY)
        {
            if (!this.IsFullscreen)
            {
                return;
            }

            var screen = mainWindow.GetScreen();
            var winPlayerControlsIsInvisible = winPlayerControls.ActualHeight <= 0;
            // Before the bar has been laid out its ActualHeight is 0, so 170 points stands in as
            // its height.
            var winPlayerControlsHeight = winPlayerControlsIsInvisible ? 170.0 
                                                                       : winPlayerControls.ActualHeight;
            // Example where one pixel is one point, on a screen 1080 pixels high: y = 950 leaves
            // 130, which is below 170, so the bar is shown; y = 800 leaves 280, so the bar is
            // hidden.
            var controlsShouldBeShown = VisualHelper.PixelsToPoint(screen.Bounds.Size.Height - mousePosY) < winPlayerControlsHeight;

            try
            {
                if (controlsShouldBeShown)
                {
                    // Already shown: repeated moves near the bottom do no further work.
                    if (this.winPlayerControls.UIisShown)
                    {
                        return;
                    }

                    // Spans the full width of the main window's screen along its bottom edge.
                    winPlayerControls.Width = VisualHelper.PixelsToPoint(screen.Bounds.Width);
                    winPlayerControls.Left = VisualHelper.PixelsToPoint(screen.Bounds.Left);
                    winPlayerControls.Top = VisualHelper.PixelsToPoint(screen.Bounds.Bottom) 
                                            - winPlayerControlsHeight;

                    // Controls have to be shown here or than HandleMouseMove will be called 
                    // at each loop finding the cursor position problematic 
                    winPlayerControls.Show();

                    // When the Height is automatic
                    // this line is necessary
                    winPlayerControls.Top = VisualHelper.PixelsToPoint(screen.Bounds.Bottom) 
                                            - winPlayerControls.ActualHeight;
                    // Activating gives the bar keyboard focus.
                    winPlayerControls.Activate();
                    this.winPlayerControls.UIisShown = true;
                }
                else
                {
                    if (!this.winPlayerControls.UIisShown)
                    {
                        return;
                    }

                    // Marking the bar hidden and reactivating the main window returns keyboard
                    // input to the main window.
                    this.winPlayerControls.UIisShown = false;

                    mainWindow.Activate();
                }
            }
            catch (Exception) { }
        }

        private void AxHostElementWrapper_MouseMove(object sender, MouseEventArgs e)
        {
            // GetPosition(null) is relative to the window root in device-independent units;
            // TransformToDevice turns it into pixels, so 600 units at 150% scale become 900. This
            // matches the pixels AxHost_MouseMove passes.
            var position = e.GetPosition(null);
            var toDevice = PresentationSource.FromVisual(mainWindow).CompositionTarget.TransformToDevice;
            HandleMouseMove(toDevice.Transform(position).Y);
        }

        private void AxHost_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The WinForms event already reports pixels, relative to the hosted control.
            HandleMouseMove(e.Y);
        }

        #endregion

        #region Implements INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            // Same single read of the event as in UpdateNotice, so a handler removed concurrently
            // cannot cause a null call.
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    #endregion
}
