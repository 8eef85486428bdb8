using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace IXVELIO.WPF.Screen
{
    /// <summary>
    /// A display of this computer, with its bounds and working area in screen pixels.
    /// </summary>
    public class Monitor
    {
        public Rect Bounds { get; private set; }

        public Rect WorkingArea { get; private set; }

        public string Name { get; private set; }

        public bool IsPrimary { get; private set; }

        private Monitor(System.Windows.Forms.Screen screen)
        {
            Bounds = new Rect(screen.Bounds.X, screen.Bounds.Y, screen.Bounds.Width, screen.Bounds.Height);
            WorkingArea = new Rect(screen.WorkingArea.X, screen.WorkingArea.Y, screen.WorkingArea.Width, screen.WorkingArea.Height);
            Name = screen.DeviceName;
            IsPrimary = screen.Primary;
        }

        /// <summary>
        /// Read anew on each call, so displays added or removed since are taken into account.
        /// </summary>
        public static IEnumerable<Monitor> AllMonitors => System.Windows.Forms.Screen.AllScreens.Select(s => new Monitor(s)).ToList();
    }
}
