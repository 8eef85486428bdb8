namespace IXVELIO.WPF.Controls.AdornedControl
{
    using System;
    using System.Collections;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    /// <summary>
    /// Adorner that shows a FrameworkElement over (Inside) or beside (Outside) the adorned
    /// element, with an offset.
    /// </summary>
    public class FrameworkElementAdorner : Adorner
    {
        private readonly FrameworkElement child;
        private readonly AdornerPlacement horizontalAdornerPlacement;
        private readonly AdornerPlacement verticalAdornerPlacement;
        private readonly double offsetX;
        private readonly double offsetY;

        public FrameworkElementAdorner(FrameworkElement adornerChildElement, FrameworkElement adornedElement)
            : this(adornerChildElement, adornedElement, AdornerPlacement.Inside, AdornerPlacement.Inside, 0.0, 0.0)
        {
        }

        public FrameworkElementAdorner(FrameworkElement adornerChildElement, FrameworkElement adornedElement,
                                       AdornerPlacement horizontalAdornerPlacement, AdornerPlacement verticalAdornerPlacement,
                                       double offsetX, double offsetY)
            : base(adornedElement)
        {
            this.child = adornerChildElement;
            this.horizontalAdornerPlacement = horizontalAdornerPlacement;
            this.verticalAdornerPlacement = verticalAdornerPlacement;
            this.offsetX = offsetX;
            this.offsetY = offsetY;

            adornedElement.SizeChanged += AdornedElement_SizeChanged;
            base.AddLogicalChild(adornerChildElement);
            base.AddVisualChild(adornerChildElement);
        }

        private void AdornedElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            InvalidateMeasure();
        }

        public FrameworkElement Child => child;

        public new FrameworkElement AdornedElement => (FrameworkElement)base.AdornedElement;

        protected override Size MeasureOverride(Size constraint)
        {
            child.Measure(constraint);
            return child.DesiredSize;
        }

        private double DetermineX()
        {
            switch (child.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    return horizontalAdornerPlacement == AdornerPlacement.Outside ? -child.DesiredSize.Width + offsetX : offsetX;
                case HorizontalAlignment.Right:
                    return horizontalAdornerPlacement == AdornerPlacement.Outside
                        ? AdornedElement.ActualWidth + offsetX
                        : AdornedElement.ActualWidth - child.DesiredSize.Width + offsetX;
                case HorizontalAlignment.Center:
                    return (AdornedElement.ActualWidth - child.DesiredSize.Width) / 2 + offsetX;
                default:
                    return 0.0;
            }
        }

        private double DetermineY()
        {
            switch (child.VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    return verticalAdornerPlacement == AdornerPlacement.Outside ? -child.DesiredSize.Height + offsetY : offsetY;
                case VerticalAlignment.Bottom:
                    return verticalAdornerPlacement == AdornerPlacement.Outside
                        ? AdornedElement.ActualHeight + offsetY
                        : AdornedElement.ActualHeight - child.DesiredSize.Height + offsetY;
                case VerticalAlignment.Center:
                    return (AdornedElement.ActualHeight - child.DesiredSize.Height) / 2 + offsetY;
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// A stretched child takes the adorned element's size.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double x = DetermineX();
            double y = DetermineY();
            double width = child.HorizontalAlignment == HorizontalAlignment.Stretch ? AdornedElement.ActualWidth : child.DesiredSize.Width;
            double height = child.VerticalAlignment == VerticalAlignment.Stretch ? AdornedElement.ActualHeight : child.DesiredSize.Height;
            child.Arrange(new Rect(x, y, Math.Max(0, width), Math.Max(0, height)));
            return finalSize;
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => child;

        protected override IEnumerator LogicalChildren
        {
            get
            {
                ArrayList list = new ArrayList { child };
                return list.GetEnumerator();
            }
        }

        /// <summary>
        /// Releases the child so it can be shown again by another adorner.
        /// </summary>
        public void DisconnectChild()
        {
            AdornedElement.SizeChanged -= AdornedElement_SizeChanged;
            base.RemoveLogicalChild(child);
            base.RemoveVisualChild(child);
        }
    }
}
