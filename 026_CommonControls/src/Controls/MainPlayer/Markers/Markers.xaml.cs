/*
 * Lays out markers on a horizontal track and manages a popup that lists overlapping markers.
 * RefreshUIData maps each marker in Data whose value lies within Min..Max onto the width of the
 * template's items control, storing an exact and a rounded pixel position in the marker's uiData.
 * DisplayData then exposes the in-range markers, one per rounded pixel. Changes to Min, Max, Data
 * or the measured width each trigger that refresh. Clicks arrive as a routed command and are
 * re-raised as MarkerClickEvent, while the popup opens and closes through ShowMultipleHitPopup and
 * a one-second hide timer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.WPF.Visuals;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace CommonControls.Controls.MainPlayer.Markers
{
    public partial class Markers : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The control subscribes to its own event, so raising ItemsContainerWidth here leads on to
        /// RefreshUIData.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        static Markers()
        {
            // Makes the control look up its default style by its own type, so its template, with
            // the named parts, can come from a theme style keyed to this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Markers), new FrameworkPropertyMetadata(typeof(Markers)));
        }

        #region event MarkerClickEvent

        /// <summary>
        /// Raised on each execution of the MarkerClick command and carries the marker passed as the
        /// command parameter.
        /// </summary>
        public event EventHandler<MarkerClickEventArgs> MarkerClickEvent;

        public void OnMarkerClickEvent(Marker marker)
        {
            if (MarkerClickEvent != null)
            {
                MarkerClickEvent(this, new MarkerClickEventArgs { marker = marker });
            }
        }

        #endregion

        #region Clr Event Args

        public class MarkerClickEventArgs : EventArgs
        {
            public Marker marker;
        }

        #endregion

        #region Commands

        public class Commands
        {
            /// <summary>
            /// Routed command that elements inside the control invoke with a Marker as parameter;
            /// the CommandBinding added in the constructor handles it.
            /// </summary>
            public static readonly System.Windows.Input.RoutedUICommand MarkerClick = new System.Windows.Input.RoutedUICommand("Marker Click", "MarkerClick", typeof(Commands));
        }

        private void MarkerClick_executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The cast requires the parameter to be a Marker or null; any other type throws.
            var marker = (Marker)e.Parameter;

            OnMarkerClickEvent(marker);
        }

        #endregion

        #region Properties

        #region Min Dependence Property

        /// <summary>
        /// Lower bound of the visible value range, default 0; every change reruns RefreshUIData
        /// through the callback.
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register(
                "Min",
                typeof(double),
                typeof(Markers),
                new PropertyMetadata(default(double), OnMinPropertyChanged));

        private static void OnMinPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as Markers;
            if (owner == null)
            {
                return;
            }
            owner.RefreshUIData();
        }

        [Bindable(true)]
        public double Min
        {
            get { return (double)this.GetValue(MinProperty); }
            // Bindings and styles set the value through SetValue without calling this setter, so
            // the extra notifications below fire only when Min is assigned from code. The refresh
            // itself comes from the change callback either way.
            set
            {
                if (Min == value)
                {
                    return;
                }

                this.SetValue(MinProperty, value);

                OnPropertyChanged(nameof(DataWithinRange));
                OnPropertyChanged(nameof(DisplayData));
                OnPropertyChanged(nameof(Min));
            }
        }

        #endregion
        #region Max Dependence Property

        /// <summary>
        /// Upper bound, default 1000; RefreshUIData does nothing unless Max is greater than Min.
        /// </summary>
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
                "Max",
                typeof(double),
                typeof(Markers),
                new PropertyMetadata(1000d, OnMaxPropertyChanged));

        private static void OnMaxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as Markers;
            if (owner == null)
            {
                return;
            }
            owner.RefreshUIData();
        }

        [Bindable(true)]
        public double Max
        {
            get { return (double)this.GetValue(MaxProperty); }
            set
            {
                if (Max == value)
                {
                    return;
                }

                this.SetValue(MaxProperty, value);

                OnPropertyChanged(nameof(DataWithinRange));
                OnPropertyChanged(nameof(DisplayData));
                OnPropertyChanged(nameof(Max));
            }
        }

        #endregion
        #region Data Dependence Property

        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
                "Data",
                typeof(ObservableCollection<Marker>),
                typeof(Markers),
                new PropertyMetadata(default(ObservableCollection<Marker>), OnDataPropertyChanged));

        /// <summary>
        /// Only replacing the collection refreshes positions here; adding to or removing from the
        /// same collection is not observed by this callback.
        /// </summary>
        private static void OnDataPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as Markers;
            if (owner == null)
            {
                return;
            }
            owner.RefreshUIData();
        }

        [Bindable(true)]
        public ObservableCollection<Marker> Data
        {
            get { return (ObservableCollection<Marker>)this.GetValue(DataProperty); }
            set
            {
                if (Object.Equals(Data, value))
                {
                    return;
                }

                this.SetValue(DataProperty, value);

                OnPropertyChanged(nameof(DataWithinRange));
                OnPropertyChanged(nameof(DisplayData));
                OnPropertyChanged(nameof(Data));
            }
        }

        #endregion

        #region ItemsControl

        /// <summary>
        /// Width of the items control (its ActualWidth), the span that values are mapped onto; a
        /// change triggers RefreshUIData through Markers_PropertyChanged.
        /// </summary>
        private double __ItemsContainerWidth;
        public double ItemsContainerWidth
        {
            get
            {
                return __ItemsContainerWidth;
            }
            set
            {
                if (__ItemsContainerWidth == value)
                {
                    return;
                }
                __ItemsContainerWidth = value;
                OnPropertyChanged(nameof(ItemsContainerWidth));
            }
        }

        /// <summary>
        /// Template part that shows overlapping markers. It is null when the template lacks it, and
        /// then the popup methods do nothing.
        /// </summary>
        private Popup __PU_multipleHit;
        private Popup PU_multipleHit
        {
            get
            {
                return __PU_multipleHit;
            }
            set
            {
                if (object.Equals(__PU_multipleHit, value))
                {
                    return;
                }
                __PU_multipleHit = value;
                OnPropertyChanged(nameof(PU_multipleHit));
            }
        }
        /// <summary>
        /// Template part whose ActualWidth is copied into ItemsContainerWidth on load and after
        /// resizing.
        /// </summary>
        private ItemsControl __IC_Items;
        private ItemsControl IC_Items
        {
            get
            {
                return __IC_Items;
            }
            set
            {
                if (object.Equals(__IC_Items, value))
                {
                    return;
                }
                __IC_Items = value;
                OnPropertyChanged(nameof(IC_Items));
            }
        }

        #endregion ItemsControl

        #region Private Properties

        /// <summary>
        /// Markers with Min &lt;= value &lt;= Max, inclusive at both ends, whether or not they have
        /// uiData. Unlike DisplayData it has no null check, so Data must be set before it is read.
        /// </summary>
        public IEnumerable<Marker> DataWithinRange
        {
            get
            {
                return Data.Where(d => d.value <= Max && d.value >= Min);
            }
        }

        /// <summary>
        /// Applies the same range filter but also requires uiData, and keeps only the first marker
        /// in Data order for each rounded pixel. Markers landing on one pixel are therefore drawn
        /// once; MarkerMultipleHitConverter regroups them from DataWithinRange.
        /// </summary>
        public IEnumerable<Marker> DisplayData
        {
            get
            {
                if (this.Data == null)
                {
                    return null;
                }
                var display_data =
                    this.Data.Where(d => d.uiData != null && d.value <= Max && d.value >= Min);
                return display_data.DistinctBy(d => d.uiData.roundCanvasLeftInPixel);
            }
        }

        #endregion

        #endregion

        #region Preset Markers

        /// <summary>
        /// Debounces SizeChanged before the width is copied into ItemsContainerWidth.
        /// </summary>
        private DispatcherTimer __IC_Items_ResizingDeferTimer;

        private DispatcherTimer IC_Items_ResizingDeferTimer
        {
            get
            {
                return __IC_Items_ResizingDeferTimer;
            }
            set
            {
                if (object.Equals(__IC_Items_ResizingDeferTimer, value))
                {
                    return;
                }
                __IC_Items_ResizingDeferTimer = value;
                OnPropertyChanged(nameof(IC_Items_ResizingDeferTimer));
            }
        }
        /// <summary>
        /// Delay before the popup closes after HideMultipleHitPopupWithDelay; a new show or the
        /// pointer entering the popup cancels it.
        /// </summary>
        DispatcherTimer PU_multipleHit_hide_timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1000) };

        public Markers()
        {
            PU_multipleHit_hide_timer.Tick += PU_multipleHit_hide_timer_Tick;
            this.CommandBindings.Add(new CommandBinding(Commands.MarkerClick, MarkerClick_executed));

            // Removing before adding keeps a single subscription.
            this.PropertyChanged -= Markers_PropertyChanged;
            this.PropertyChanged += Markers_PropertyChanged;

            IC_Items_ResizingDeferTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
            this.IC_Items_ResizingDeferTimer.Tick += IC_Items_ResizingDeferTimer_Tick;
            InitializeComponent();
        }

        private void IC_Items_ResizingDeferTimer_Tick(object sender, EventArgs e)
        {
            // Reads ActualWidth on each tick; the ItemsContainerWidth setter ignores an unchanged
            // value, so a tick without a width change causes no refresh.
            if (this.IC_Items != null)
            {
                this.ItemsContainerWidth = this.IC_Items.ActualWidth;
            }
        }

        private void Markers_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The only notification that triggers a refresh here is a new container width.
            if (e.PropertyName == nameof(this.ItemsContainerWidth))
            {
                this.RefreshUIData();
            }
        }

        public class ControlsName
        {
            /// <summary>
            /// nameof yields the literal strings "PU_multipleHit" and "IC_Items", which the
            /// template parts must use as their names.
            /// </summary>
            public const string PU_multipleHit = nameof(PU_multipleHit);
            public const string IC_Items = nameof(IC_Items);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Either part may be absent, and each is wired only if found. Handlers are removed
            // before being added, so applying the template again does not double them.
            this.PU_multipleHit = this.GetTemplateChild(ControlsName.PU_multipleHit) as Popup;
            if (this.PU_multipleHit != null)
            {
                this.PU_multipleHit.MouseEnter -= PU_multipleHit_MouseEnter;
                this.PU_multipleHit.MouseEnter += PU_multipleHit_MouseEnter;
                this.PU_multipleHit.MouseLeave -= PU_multipleHit_MouseLeave;
                this.PU_multipleHit.MouseLeave += PU_multipleHit_MouseLeave;
            }

            this.IC_Items = this.GetTemplateChild(ControlsName.IC_Items) as ItemsControl;
            if (this.IC_Items != null)
            {
                this.IC_Items.Loaded -= IC_Items_Loaded;
                this.IC_Items.Loaded += IC_Items_Loaded;
                this.IC_Items.SizeChanged -= IC_Items_SizeChanged;
                this.IC_Items.SizeChanged += IC_Items_SizeChanged;
            }
        }

        private void IC_Items_Loaded(object sender, RoutedEventArgs e)
        {
            ItemsControl owner = sender as ItemsControl;
            // Takes the first width as soon as the control loads, without waiting for the resize
            // timer.
            this.ItemsContainerWidth = owner.ActualWidth;
        }

        private void IC_Items_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Restarting pushes the next tick to 200 ms after the latest size change, so a
            // continuous resize does not recompute positions at every step.
            IC_Items_ResizingDeferTimer.Stop();
            IC_Items_ResizingDeferTimer.Start();
        }

        /// <summary>
        /// Recomputes uiData for every marker and then notifies DisplayData. It is called on
        /// changes to Min, Max, Data and ItemsContainerWidth, and it is public for direct calls.
        /// </summary>
        public void RefreshUIData()
        {
            // Skips when the range is empty or inverted, which would divide by zero or flip the
            // mapping. It also skips when the container is unmeasured or there is no data.
            if (this.Max - this.Min <= 0)
            {
                return;
            }
            if (this.ItemsContainerWidth <= 0)
            {
                return;
            }
            if (this.Data == null)
            {
                return;
            }

            foreach (var marker in Data)
            {
                if (marker.value > this.Max || marker.value < this.Min)
                {
                    // Clearing uiData drops an out-of-range marker from DisplayData.
                    marker.uiData = null;
                }
                else
                {
                    // An existing UIData object is reused, so only its values that actually change
                    // raise notifications.
                    var uiData = marker.uiData;
                    if (uiData == null)
                    {
                        uiData = new Marker.UIData();
                        marker.uiData = uiData;
                    }

                    // The span maps onto the container width. For example, Min 0, Max 100 and
                    // width 500 give value 50 → 50 / 100 × 500 = 250.
                    double range = this.Max - this.Min;
                    double displayCanvasLeft = (marker.value - this.markers.Min) / range * this.ItemsContainerWidth;
                    uiData.displayCanvasLeft = displayCanvasLeft;

                    // The exact position is passed through VisualHelper.PointToPixels and rounded
                    // half away from zero to an int, so 249.5 becomes 250. DisplayData
                    // de-duplicates on this integer, and the converter matches overlapping markers
                    // by it.
                    double roundCanvasLeftInPixel = VisualHelper.PointToPixels(displayCanvasLeft, null);
                    uiData.roundCanvasLeftInPixel = (int)Math.Round(roundCanvasLeftInPixel, MidpointRounding.AwayFromZero);
                }
            }
            OnPropertyChanged(nameof(DisplayData));
        }

        /// <summary>
        /// Restarting means the popup closes one second after the last call, unless it is shown
        /// again or the pointer enters it first.
        /// </summary>
        public void HideMultipleHitPopupWithDelay()
        {
            this.PU_multipleHit_hide_timer.Stop();
            this.PU_multipleHit_hide_timer.Start();
        }

        /// <summary>
        /// Cancels any pending hide. Null data closes the popup at once; otherwise the popup is
        /// placed above the target and opened with the data as its DataContext.
        /// </summary>
        public void ShowMultipleHitPopup(UIElement targetElement, MultipleHitMarkersPopupData data)
        {
            this.PU_multipleHit_hide_timer.Stop();
            if (this.PU_multipleHit == null)
            {
                return;
            }
            if (data == null)
            {
                this.PU_multipleHit.IsOpen = false;
                return;
            }
            this.PU_multipleHit.Placement = PlacementMode.Top;
            // Closing first when the target changes makes the IsOpen = true below reopen the popup
            // against the new element.
            if (this.PU_multipleHit.PlacementTarget != targetElement)
            {
                this.PU_multipleHit.PlacementTarget = targetElement;
                this.PU_multipleHit.IsOpen = false;
            }
            PU_multipleHit.DataContext = data;
            PU_multipleHit.IsOpen = true;
        }
        private void PU_multipleHit_hide_timer_Tick(object sender, EventArgs e)
        {
            // Stops itself, so each scheduling hides the popup once.
            this.PU_multipleHit_hide_timer.Stop();
            if (this.PU_multipleHit == null)
            {
                return;
            }
            this.PU_multipleHit.IsOpen = false;
        }
        private void PU_multipleHit_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering the popup keeps it open by cancelling a scheduled hide.
            this.PU_multipleHit_hide_timer.Stop();
        }
        private void PU_multipleHit_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the popup closes it immediately, without the delay.
            this.PU_multipleHit.IsOpen = false;
        }

        #endregion

        #region class Marker

        /// <summary>
        /// One point on the track. Its value is compared with Min and Max, extData carries an
        /// attached payload, and uiData holds the computed positions; each setter notifies only on
        /// an actual change.
        /// </summary>
        public class Marker : ObjectWithApplyDefaultValue
        {
            private double __value;
            public double value
            {
                get
                {
                    return __value;
                }
                set
                {
                    if (__value == value)
                    {
                        return;
                    }
                    __value = value;
                    OnPropertyChanged("value");
                }
            }

            private IMarkerData __extData;
            public IMarkerData extData
            {
                get
                {
                    return __extData;
                }
                set
                {
                    if (Object.Equals(__extData, value))
                    {
                        return;
                    }
                    __extData = value;
                    OnPropertyChanged(nameof(extData));
                }
            }

            /// <summary>
            /// Null until RefreshUIData places the marker, and reset to null whenever the marker
            /// falls outside Min..Max.
            /// </summary>
            private UIData __uiData;
            public UIData uiData
            {
                get
                {
                    return __uiData;
                }
                set
                {
                    if (Object.Equals(__uiData, value))
                    {
                        return;
                    }
                    __uiData = value;
                    OnPropertyChanged(nameof(uiData));
                }
            }

            /// <summary>
            /// Positions written by RefreshUIData: displayCanvasLeft is the unrounded offset in the
            /// container's units, and roundCanvasLeftInPixel is the converted, rounded one.
            /// </summary>
            public class UIData : ObjectWithApplyDefaultValue
            {
                private double __displayCanvasLeft;
                public double displayCanvasLeft
                {
                    get
                    {
                        return __displayCanvasLeft;
                    }
                    set
                    {
                        if (__displayCanvasLeft == value)
                        {
                            return;
                        }
                        __displayCanvasLeft = value;
                        OnPropertyChanged(nameof(displayCanvasLeft));
                    }
                }

                private int __roundCanvasLeftInPixel;
                public int roundCanvasLeftInPixel
                {
                    get
                    {
                        return __roundCanvasLeftInPixel;
                    }
                    set
                    {
                        if (__roundCanvasLeftInPixel == value)
                        {
                            return;
                        }
                        __roundCanvasLeftInPixel = value;
                        OnPropertyChanged(nameof(roundCanvasLeftInPixel));
                    }
                }
            }

            public interface IMarkerData
            {
                /// <summary>
                /// Newtonsoft.Json writes this as the member name, for example "Audio" instead of
                /// 1.
                /// </summary>
                [JsonConverter(typeof(StringEnumConverter))]
                MarkerDataType type { get; }
            }

            /// <summary>
            /// The explicit numbers keep each member's integer value fixed regardless of
            /// declaration order.
            /// </summary>
            public enum MarkerDataType
            {
                Video = 0,
                Audio = 1,
                Subtitle = 2,
                IMF = 3,
                DolbyVision = 4,
                Encompass = 5,
                ISRReport = 6,
                QuameRo = 7,
            }
        }

        #endregion

        #region class MultipleHitMarkersPopupData : INotifyPropertyChanged

        /// <summary>
        /// DataContext given to the popup: the marker behind the hovered element and the
        /// overlapping markers sorted by value.
        /// </summary>
        public class MultipleHitMarkersPopupData : INotifyPropertyChanged
        {
            private Marker __currentMarker;
            public Marker currentMarker
            {
                get
                {
                    return __currentMarker;
                }
                set
                {
                    if (Object.Equals(__currentMarker, value))
                    {
                        return;
                    }
                    __currentMarker = value;
                    OnPropertyChanged(nameof(currentMarker));
                }
            }

            private IEnumerable<Marker> __markers;
            public IEnumerable<Marker> markers
            {
                get
                {
                    return __markers;
                }
                set
                {
                    if (Object.Equals(__markers, value))
                    {
                        return;
                    }
                    __markers = value;
                    OnPropertyChanged(nameof(markers));
                }
            }

            /// <summary>
            /// The attribute targets the event's backing field, which keeps subscribers out of
            /// binary serialization.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
