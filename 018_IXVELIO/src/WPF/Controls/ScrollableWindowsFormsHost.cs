/*
 * Clips a hosted Windows Forms window to the visible part of its enclosing WPF ScrollViewer, since
 * the native window would otherwise draw over content outside the viewport. When the host gets a
 * presentation source, it finds the nearest logical ancestor ScrollViewer and subscribes to its
 * ScrollChanged and GotFocus. On each scroll, the handler intersects the viewport with the host's
 * bounds in root-visual coordinates and converts the result to host-local pixels. It then applies
 * that rectangle as the window region, but only when the rectangle has changed. Dispose removes
 * the scroll and source-changed subscriptions.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;

namespace IXVELIO.WPF.Controls
{
    public class ScrollableWindowsFormsHost : WindowsFormsHost
    {
        [DllImport("GDI32.DLL")]
        static extern System.IntPtr CreateRectRgn(int x1, int y1, int x2, int y2);
        [DllImport("User32.dll", SetLastError = true)]
        static extern int SetWindowRgn(System.IntPtr hWnd, System.IntPtr hRgn, bool bRedraw);
        /// <summary>
        /// These fields cache the last region applied, in host-local pixels. Computed values are
        /// never negative, so the -1 start values make the first scroll event set a region.
        /// </summary>
        private int _topLeftX = -1;
        private int _topLeftY = -1;
        private int _bottomRightX = -1;
        private int _bottomRightY = -1;

        private ScrollViewer _scrollViewer;
        private bool _disposed = false;
        public ScrollableWindowsFormsHost()
        {
            PresentationSource.AddSourceChangedHandler(this, new SourceChangedEventHandler(SourceChangedEventHandler));
        }

        /// <summary>
        /// The walk starts at this element itself and climbs logical parents. It returns the
        /// nearest ScrollViewer, or null at the top.
        /// </summary>
        private ScrollViewer FindParentScrollViewer()
        {
            DependencyObject parent = this;
            ScrollViewer scrollViewer = null;
            while (parent != null)
            {
                scrollViewer = parent as ScrollViewer;
                if (scrollViewer != null)
                    break;
                parent = LogicalTreeHelper.GetParent(parent);
            }
            return scrollViewer;
        }

        /// <summary>
        /// Unhooking runs once, guarded by _disposed, and base disposal sits in finally so it still
        /// runs if unhooking throws.
        /// </summary>
        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                    if (!_disposed)
                    {
                        if (_scrollViewer != null)
                            _scrollViewer.ScrollChanged -= ScrollHandler;
                        PresentationSource.RemoveSourceChangedHandler(this, SourceChangedEventHandler);
                    }
                    _disposed = true;
                }
                finally
                {
                    base.Dispose(bDisposing);
                }
            }
        }

        public void RegisterScrollViewer(ScrollViewer scrollViewer)
        {
            if (scrollViewer == null)
                return;
            // Only one viewer is tracked. The previous one is unhooked first so that ScrollChanged
            // and GotFocus are not subscribed twice after repeated source changes.
            if (_scrollViewer != null)
                UnregisterScrollViewer(_scrollViewer);
            scrollViewer.ScrollChanged += ScrollHandler;
            _scrollViewer = scrollViewer;
            this.GotFocus += ScrollableWindowsFormsHost_GotFocus;
        }

        public void UnregisterScrollViewer(ScrollViewer scrollViewer)
        {
            if (scrollViewer == null)
                return;
            scrollViewer.ScrollChanged -= ScrollHandler;
            this.GotFocus -= ScrollableWindowsFormsHost_GotFocus;
            _scrollViewer = null;
        }


        /// <summary>
        /// This runs each time the presentation source changes. If no ScrollViewer is found, the
        /// existing registration is left as it is.
        /// </summary>
        private void SourceChangedEventHandler(object sender, SourceChangedEventArgs e)
        {
            ScrollViewer scrollViewer = FindParentScrollViewer();
            if (scrollViewer != null)
                RegisterScrollViewer(scrollViewer);
        }

        private void ScrollHandler(object sender, ScrollChangedEventArgs ea)
        {
            PresentationSource ps = PresentationSource.FromVisual(this);
            if (ps == null)
                return;

            Visual rootVisual = ps.RootVisual;
            if (rootVisual == null)
                return;

            ScrollViewer viewer = (ScrollViewer)sender;
            if (!viewer.IsDescendantOf(rootVisual))
                return;
            // Both rectangles are mapped into root coordinates so they can be intersected. The
            // viewport uses ViewportWidth and ViewportHeight, which leave out the scroll bars.
            Rect viewport = viewer.TransformToAncestor(rootVisual).TransformBounds(new Rect(0, 0, viewer.ViewportWidth, viewer.ViewportHeight));
            Rect bounds = this.TransformToAncestor(rootVisual).TransformBounds(new Rect(this.Padding.Left, this.Padding.Right, this.RenderSize.Width, this.RenderSize.Height));
            // Example with zero padding: a viewport spanning y 100 to 400 and a host spanning y
            // 350 to 550 intersect at 350 to 400. That gives a host-local region from y 0 to 50,
            // so only the top 50 pixels stay visible.
            Rect resultPoint = Rect.Intersect(viewport, bounds);
            int topLeftX = 0;
            int topLeftY = 0;
            int bottomRightX = 0;
            int bottomRightY = 0;
            // With no overlap, the region stays at 0,0,0,0, which is empty and hides the hosted
            // window completely.
            if (resultPoint != Rect.Empty)
            {
                topLeftX = (int)(resultPoint.TopLeft.X - bounds.TopLeft.X);
                topLeftY = (int)(resultPoint.TopLeft.Y - bounds.TopLeft.Y);
                bottomRightX = (int)(resultPoint.BottomRight.X - bounds.TopLeft.X);
                bottomRightY = (int)(resultPoint.BottomRight.Y - bounds.TopLeft.Y);
            }
            // The region is recreated only when the visible rectangle actually changes.
            if (_topLeftX != topLeftX || _topLeftY != topLeftY || _bottomRightX != bottomRightX || _bottomRightY != bottomRightY)
            {
                _topLeftX = topLeftX;
                _topLeftY = topLeftY;
                _bottomRightX = bottomRightX;
                _bottomRightY = bottomRightY;

                System.IntPtr handle = CreateRectRgn(_topLeftX, _topLeftY, _bottomRightX, _bottomRightY);
                // After SetWindowRgn succeeds, the system owns the region handle, so it is not
                // deleted here. Passing true repaints the window at once.
                SetWindowRgn(this.Handle, handle, true);
            }
        }

        private void ScrollableWindowsFormsHost_GotFocus(object sender, RoutedEventArgs e)
        {
            // Bounds are measured relative to the ScrollViewer, so a bottom edge beyond
            // ViewportHeight lies below the visible area. Example: with ViewportHeight 300,
            // VerticalOffset 100 and bottom 380, the offset becomes 180, which brings the host's
            // bottom to the viewport's lower edge.
            Rect bounds = this.TransformToAncestor(_scrollViewer).TransformBounds(new Rect(this.Padding.Left, this.Padding.Right, this.RenderSize.Width, this.RenderSize.Height));
            if (bounds.Bottom > _scrollViewer.ViewportHeight)
                _scrollViewer.ScrollToVerticalOffset(bounds.Bottom - _scrollViewer.ViewportHeight + _scrollViewer.VerticalOffset);
        }
    }
}
