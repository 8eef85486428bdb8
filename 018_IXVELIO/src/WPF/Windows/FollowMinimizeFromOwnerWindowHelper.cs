/*
 * Makes owned windows minimize along with their owner and return to their earlier state when the
 * owner is restored. Attached registers a class handler for the Loaded event of every Window. For
 * each loaded window that has an owner, the handler hooks the window's state and visibility
 * changes and the owner's state changes. The window's last non-minimized state is kept in the
 * attached property PreviousWindowStateProperty. It is written only while the owner is not
 * minimized, and it is read back and cleared when the owner leaves the minimized state.
 */
using System.Windows;

namespace IXVELIO.WPF.Windows
{
    public class FollowMinimizeFromOwnerWindowHelper
    {
        /// <summary>
        /// Guards Attached, so the class handler is registered only once.
        /// </summary>
        private static bool attached;

        public static void Attached()
        {
            if (attached)
            {
                return;
            }

            #region [ Hook Window's owner to Flow Minimize ]
            EventManager.RegisterClassHandler(typeof(Window), Window.LoadedEvent, new RoutedEventHandler(Window_LoadedEvent));
            #endregion

            attached = true;
        }

        private static void Window_LoadedEvent(object sender, RoutedEventArgs e)
        {
            var win = sender as Window;
            if (win == null)
            {
                return;
            }

            if (win.Owner == null)
            {
                return;
            }

            // Each handler is removed before it is added, so the window keeps a single
            // subscription even when Loaded fires again for it.
            win.StateChanged -= Win_StateChanged;
            win.StateChanged += Win_StateChanged;

            win.IsVisibleChanged -= Win_IsVisibleChanged;
            win.IsVisibleChanged += Win_IsVisibleChanged;

            // Records the current state right away, so a later restore of the owner has something
            // to return to.
            UpdatePreviousWindowState_WindowState(win);

            // This local function captures win, so the owner's handler knows which owned window to
            // bring back.
            void OwnerWindowStateChanged(object sch_sender, System.EventArgs sch_e)
            {
                var ownerWin = sch_sender as Window;
                if (ownerWin == null)
                {
                    return;
                }

                // Any owner state other than Minimized, whether Normal or Maximized, counts as a
                // restore.
                if (ownerWin.WindowState != WindowState.Minimized)
                {
                    // The window's own handlers are detached, so the state changes made below
                    // reach neither Win_StateChanged nor Win_IsVisibleChanged.
                    win.StateChanged -= Win_StateChanged;
                    win.IsVisibleChanged -= Win_IsVisibleChanged;

                    #region [ restore previous windowstate ]
                    var prevWindowState = GetPreviousWindowStateFromWindow(win);
                    if (prevWindowState != null)
                    {
                        // Acts only if the window is still minimized or hidden; a window already
                        // brought back is left as it is. Example: saved Maximized with the window
                        // Minimized calls MaximizeWindow, while saved Normal calls RestoreWindow.
                        if (win.WindowState == WindowState.Minimized || win.Visibility != Visibility.Visible)
                        {
                            if (prevWindowState.windowState == WindowState.Maximized)
                            {
                                SystemCommands.MaximizeWindow(win);
                            }
                            else
                            {
                                SystemCommands.RestoreWindow(win);
                            }
                        }
                    }

                    // Clearing the saved state lets the next normal state change store a fresh
                    // value.
                    SetPreviousWindowStateToWindow(win, null);
                    #endregion

                    win.StateChanged += Win_StateChanged;
                    win.IsVisibleChanged += Win_IsVisibleChanged;
                }
            }
            // The owner is captured now, so the Closed handler unsubscribes from this same window
            // even if Owner changes later.
            var ownerWindow = win.Owner;
            win.Owner.StateChanged -= OwnerWindowStateChanged;
            win.Owner.StateChanged += OwnerWindowStateChanged;
            win.Closed += (cl_sender, cl_e) => ownerWindow.StateChanged -= OwnerWindowStateChanged;

            // A window that loads while its owner is already minimized is minimized at once, after
            // its state is saved. Win_StateChanged stays detached until OwnerWindowStateChanged
            // adds it back.
            if (win.Owner.WindowState == WindowState.Minimized && win.Visibility == Visibility.Visible)
            {
                win.StateChanged -= Win_StateChanged;
                SetPreviousWindowStateToWindow(win, new PreviousWindowState { windowState = win.WindowState });
                // A maximized window is restored before it is minimized. Because Maximized is
                // already saved, the owner's restore maximizes it again.
                if (win.WindowState == WindowState.Maximized)
                {
                    SystemCommands.RestoreWindow(win);
                }
                SystemCommands.MinimizeWindow(win);
            }
        }

        /// <summary>
        /// A reference holder, so the saved state can be updated in place and a null property value
        /// means nothing is saved.
        /// </summary>
        public class PreviousWindowState
        {
            public WindowState? windowState;
        }

        private static PreviousWindowState GetPreviousWindowStateFromWindow(Window win)
        {
            if (win == null)
            {
                return null;
            }

            return win.GetValue(AttachedProperty.AP_Window.PreviousWindowStateProperty) as PreviousWindowState;
        }

        private static void SetPreviousWindowStateToWindow(Window win, PreviousWindowState state)
        {
            if (win == null)
            {
                return;
            }

            win.SetValue(AttachedProperty.AP_Window.PreviousWindowStateProperty, state);
        }

        private static void UpdatePreviousWindowState_WindowState(Window win)
        {
            if (win == null)
            {
                return;
            }

            var ownerWin = win.Owner;
            // Saves only a visible, non-minimized window whose owner is not minimized, so a
            // minimize caused by the owner never replaces the state to return to. Example: owner
            // Normal with the window Maximized saves Maximized; a window that is itself Minimized
            // saves nothing.
            if (win.Visibility == Visibility.Visible && win.WindowState != WindowState.Minimized)
            {
                if (ownerWin == null || ownerWin.WindowState != WindowState.Minimized)
                {
                    var prevWindowState = GetPreviousWindowStateFromWindow(win) ?? new PreviousWindowState();

                    prevWindowState.windowState = win.WindowState;
                    SetPreviousWindowStateToWindow(win, prevWindowState);
                }
            }
        }

        private static void Win_StateChanged(object sender, System.EventArgs e)
        {
            UpdatePreviousWindowState_WindowState(sender as Window);
        }

        private static void Win_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var win = sender as Window;
            if (win == null)
            {
                return;
            }

            var ownerWin = win.Owner;
            // Handles a window that becomes visible while its owner is minimized, in the same way
            // as a window that loads in that situation.
            if (ownerWin != null && ownerWin.WindowState == WindowState.Minimized && win.Visibility == Visibility.Visible)
            {
                win.StateChanged -= Win_StateChanged;
                SetPreviousWindowStateToWindow(win, new PreviousWindowState { windowState = win.WindowState });
                if (win.WindowState == WindowState.Maximized)
                {
                    SystemCommands.RestoreWindow(win);
                }
                SystemCommands.MinimizeWindow(win);
            }
        }
    }

}
