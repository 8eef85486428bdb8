/*
 * Shows the wait cursor over the whole application through Mouse.OverrideCursor. An instance saves
 * the override already in effect and puts it back on Dispose, so nested using blocks unwind
 * correctly.
 */
using System.Windows.Input;
using System.Windows;
using System.Threading;
using System;

namespace IXVELIO.WPF.Visuals.CursorHelper
{
    public class BlockingUIWaitCursor : IDisposable
    {
        private Cursor _previousCursor;

        public BlockingUIWaitCursor()
        {
            _previousCursor = Mouse.OverrideCursor;
            Show();
        }

        public static void Show()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            Thread.Sleep(0);
        }

        public static void Hide()
        {
            // Hide clears any override rather than restoring a saved one.
            Mouse.OverrideCursor = null;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
        }
    }
}
