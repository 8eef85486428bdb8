// Stand-in for the Extended WPF Toolkit's TimelinePanel: a Panel that lays every child over the
// whole panel, so a child is placed by its own Margin (PackageReaderTimelinePanel stacks rows by
// top margin).
using System;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class TimelinePanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0, height = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);
                width = Math.Max(width, child.DesiredSize.Width);
                height = Math.Max(height, child.DesiredSize.Height);
            }
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(new Rect(new Point(0, 0), new Size(finalSize.Width, Math.Max(finalSize.Height, child.DesiredSize.Height))));
            }
            return finalSize;
        }
    }
}
