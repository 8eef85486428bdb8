/*
 * Extension methods on the WPF Application: one finds the window that currently has focus, and one
 * lets the dispatcher drain its pending work before the caller continues.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace IXVELIO.DataTypeHandle
{
    public static class ApplicationExtensions
    {
        public static Window GetActiveWindow(this Application currentApp)
        {
            // Reads Application.Current rather than the extended instance. It returns null when no
            // window is both active and visible, and SingleOrDefault throws if more than one
            // matches.
            return
                Application.Current.Windows.Cast<Window>()
                    .SingleOrDefault(x => x.IsActive && x.IsVisible);
        }


        public static void DoEvents(this Application currentApp)
        {
            // Application.DoEvents(); ref: https://connect.microsoft.com/VisualStudio/feedback/details/571339/wpf-c-application-does-not-contain-a-definition-for-doevents

            if (currentApp != null)
                currentApp.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }
    }
}
