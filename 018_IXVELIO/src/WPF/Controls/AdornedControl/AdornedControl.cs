namespace IXVELIO.WPF.Controls.AdornedControl
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    /// <summary>
    /// A ContentControl that shows AdornerContent in an adorner over its content while
    /// IsAdornerVisible is true.
    /// </summary>
    public class AdornedControl : ContentControl
    {
        public static readonly DependencyProperty IsAdornerVisibleProperty =
            DependencyProperty.Register("IsAdornerVisible", typeof(bool), typeof(AdornedControl),
                new FrameworkPropertyMetadata(false, IsAdornerVisible_PropertyChanged));

        public static readonly DependencyProperty AdornerContentProperty =
            DependencyProperty.Register("AdornerContent", typeof(FrameworkElement), typeof(AdornedControl),
                new FrameworkPropertyMetadata(null, AdornerContent_PropertyChanged));

        public static readonly DependencyProperty HorizontalAdornerPlacementProperty =
            DependencyProperty.Register("HorizontalAdornerPlacement", typeof(AdornerPlacement), typeof(AdornedControl),
                new FrameworkPropertyMetadata(AdornerPlacement.Inside));

        public static readonly DependencyProperty VerticalAdornerPlacementProperty =
            DependencyProperty.Register("VerticalAdornerPlacement", typeof(AdornerPlacement), typeof(AdornedControl),
                new FrameworkPropertyMetadata(AdornerPlacement.Inside));

        public static readonly DependencyProperty AdornerOffsetXProperty =
            DependencyProperty.Register("AdornerOffsetX", typeof(double), typeof(AdornedControl));

        public static readonly DependencyProperty AdornerOffsetYProperty =
            DependencyProperty.Register("AdornerOffsetY", typeof(double), typeof(AdornedControl));

        private AdornerLayer adornerLayer;
        private FrameworkElementAdorner adorner;

        public AdornedControl()
        {
            this.Focusable = false;
            this.DataContextChanged += (sender, e) => UpdateAdornerDataContext();
            this.Loaded += (sender, e) => ShowOrHideAdornerInternal();
            this.Unloaded += (sender, e) => HideAdornerInternal();
        }

        public bool IsAdornerVisible
        {
            get { return (bool)GetValue(IsAdornerVisibleProperty); }
            set { SetValue(IsAdornerVisibleProperty, value); }
        }

        public FrameworkElement AdornerContent
        {
            get { return (FrameworkElement)GetValue(AdornerContentProperty); }
            set { SetValue(AdornerContentProperty, value); }
        }

        public AdornerPlacement HorizontalAdornerPlacement
        {
            get { return (AdornerPlacement)GetValue(HorizontalAdornerPlacementProperty); }
            set { SetValue(HorizontalAdornerPlacementProperty, value); }
        }

        public AdornerPlacement VerticalAdornerPlacement
        {
            get { return (AdornerPlacement)GetValue(VerticalAdornerPlacementProperty); }
            set { SetValue(VerticalAdornerPlacementProperty, value); }
        }

        public double AdornerOffsetX
        {
            get { return (double)GetValue(AdornerOffsetXProperty); }
            set { SetValue(AdornerOffsetXProperty, value); }
        }

        public double AdornerOffsetY
        {
            get { return (double)GetValue(AdornerOffsetYProperty); }
            set { SetValue(AdornerOffsetYProperty, value); }
        }

        public void ShowAdorner() => IsAdornerVisible = true;

        public void HideAdorner() => IsAdornerVisible = false;

        private static void IsAdornerVisible_PropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((AdornedControl)o).ShowOrHideAdornerInternal();
        }

        private static void AdornerContent_PropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var c = (AdornedControl)o;
            c.HideAdornerInternal();
            c.ShowOrHideAdornerInternal();
        }

        private void UpdateAdornerDataContext()
        {
            if (this.AdornerContent != null)
            {
                this.AdornerContent.DataContext = this.DataContext;
            }
        }

        private void ShowOrHideAdornerInternal()
        {
            if (this.IsAdornerVisible)
            {
                ShowAdornerInternal();
            }
            else
            {
                HideAdornerInternal();
            }
        }

        /// <summary>
        /// Nothing is shown without AdornerContent or before the control has an adorner layer.
        /// </summary>
        private void ShowAdornerInternal()
        {
            if (this.adorner != null || this.AdornerContent == null)
            {
                return;
            }

            this.adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (this.adornerLayer == null)
            {
                return;
            }

            UpdateAdornerDataContext();
            this.adorner = new FrameworkElementAdorner(this.AdornerContent, this,
                this.HorizontalAdornerPlacement, this.VerticalAdornerPlacement,
                this.AdornerOffsetX, this.AdornerOffsetY);
            this.adornerLayer.Add(this.adorner);
            AttachedProperty.SetFrameworkElementAdorner(this, this.adorner);
        }

        private void HideAdornerInternal()
        {
            if (this.adornerLayer == null || this.adorner == null)
            {
                return;
            }

            this.adornerLayer.Remove(this.adorner);
            this.adorner.DisconnectChild();
            this.adorner = null;
            this.adornerLayer = null;
            AttachedProperty.SetFrameworkElementAdorner(this, null);
        }
    }
}
