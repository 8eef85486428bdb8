using System;
using System.Windows;
using System.Windows.Threading;

namespace IXVELIO.WPF.Controls.FrameworkElementHelper
{
    /// <summary>
    /// Makes a target element follow the size of a container with a delay: while the container
    /// keeps resizing, the target keeps its size, and it takes the container's size once the
    /// resizing has paused. Without a container the target's parent element is followed.
    /// </summary>
    public class DeferResizing
    {
        public static TimeSpan DefaultDelay = TimeSpan.FromMilliseconds(150);

        private readonly FrameworkElement target;
        private FrameworkElement container;
        private readonly DispatcherTimer timer;

        public DeferResizing(FrameworkElement target, FrameworkElement container)
        {
            this.target = target;
            this.timer = new DispatcherTimer(DispatcherPriority.Background, target.Dispatcher) { Interval = DefaultDelay };
            this.timer.Tick += Timer_Tick;

            if (container != null)
            {
                AttachContainer(container);
            }
            else
            {
                // The parent is known only once the target sits in the tree.
                target.Loaded += Target_Loaded;
                if (target.IsLoaded)
                {
                    Target_Loaded(target, null);
                }
            }
        }

        private void Target_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.container == null && System.Windows.Media.VisualTreeHelper.GetParent(target) is FrameworkElement parent)
            {
                AttachContainer(parent);
            }
        }

        private void AttachContainer(FrameworkElement container)
        {
            this.container = container;
            container.SizeChanged += Container_SizeChanged;
        }

        private void Container_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each change restarts the delay.
            timer.Stop();
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            if (container == null)
            {
                return;
            }
            target.Width = Math.Max(target.MinWidth, container.ActualWidth);
            target.Height = Math.Max(target.MinHeight, container.ActualHeight);
        }

        /// <summary>
        /// Stops following the container.
        /// </summary>
        public void Destroy()
        {
            timer.Stop();
            timer.Tick -= Timer_Tick;
            target.Loaded -= Target_Loaded;
            if (container != null)
            {
                container.SizeChanged -= Container_SizeChanged;
                container = null;
            }
        }
    }
}
