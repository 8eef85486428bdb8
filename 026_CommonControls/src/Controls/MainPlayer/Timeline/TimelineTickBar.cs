/*
 * Draws a timeline ruler: labeled tick marks for the visible window between the inherited TickBar
 * Minimum and Maximum, limited to the overall TimelineMinimum to TimelineMaximum range. With
 * EnableUIPanning, a left-button drag shifts the window; with EnableUIZooming, Ctrl+wheel rescales
 * it around the pointer and updates ZoomFactor. Each change to the window ends by assigning
 * RenderForSync, so other controls bound to it can follow this one. The control listens to its own
 * PropertyChanged to switch the mouse cursor and to release mouse capture when a drag ends. Each
 * render is drawn into a private DrawingGroup that is replayed into the render context.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    public class TimelineTickBar : System.Windows.Controls.Primitives.TickBar, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by the dependency property callbacks and by the plain CLR properties DraggingView
        /// and HideLastTick; this control also subscribes to it itself (see UpdateUIHandlers).
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// TimelineMaximum
        public static readonly DependencyProperty TimelineMaximumProperty = DependencyProperty.Register(nameof(TimelineMaximum), typeof(double), typeof(TimelineTickBar),
           new PropertyMetadata(100d, TimelineMaximumPropertyChanged));

        private static void TimelineMaximumPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineTickBar ins = (TimelineTickBar)element;
            if (e.NewValue != e.OldValue)
            {
                ins.OnPropertyChanged(nameof(TimelineMaximum));
            }
        }
        public double TimelineMaximum
        {
            get
            {
                return (double)GetValue(TimelineMaximumProperty);
            }
            set
            {
                SetValue(TimelineMaximumProperty, value);
            }
        }
        ///~

        /// TimelineMinimum
        public static readonly DependencyProperty TimelineMinimumProperty = DependencyProperty.Register(nameof(TimelineMinimum), typeof(double), typeof(TimelineTickBar),
           new PropertyMetadata(0d, TimelineMinimumPropertyChanged));

        private static void TimelineMinimumPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineTickBar ins = (TimelineTickBar)element;
            if (e.NewValue != e.OldValue)
            {
                ins.OnPropertyChanged(nameof(TimelineMinimum));
            }
        }
        public double TimelineMinimum
        {
            get
            {
                return (double)GetValue(TimelineMinimumProperty);
            }
            set
            {
                SetValue(TimelineMinimumProperty, value);
            }
        }
        ///~

        /// ZoomFactor
        public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register(nameof(ZoomFactor), typeof(double?), typeof(TimelineTickBar),
           new PropertyMetadata(default(double?), ZoomFactorPropertyChanged));

        /// <summary>
        /// Only forwards the change as a PropertyChanged notification; the getter below substitutes
        /// 1 when no zoom factor has been set.
        /// </summary>
        private static void ZoomFactorPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineTickBar ins = (TimelineTickBar)element;
            if (e.NewValue != e.OldValue)
            {
                ins.OnPropertyChanged(nameof(ZoomFactor));
            }
        }
        public double? ZoomFactor
        {
            get
            {
                // An unset (null) zoom factor reads as 1, so callers such as the wheel handler can
                // use ZoomFactor.Value, and DragView treats 1 as the unzoomed state where panning
                // does nothing.
                double? _zoomFactor = (double?)GetValue(ZoomFactorProperty);
                if(_zoomFactor == null)
                {
                    _zoomFactor = 1;
                }
                return _zoomFactor;
            }
            set
            {
                SetValue(ZoomFactorProperty, value);
            }
        }
        ///~

        /// MouseCursorState
        public static readonly DependencyProperty MouseCursorStateProperty = DependencyProperty.Register(nameof(MouseCursorState), typeof(Util.CursorState), typeof(TimelineTickBar),
           new PropertyMetadata(Util.CursorState.Default, MouseCursorStatePropertyChanged));

        private static void MouseCursorStatePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineTickBar ins = (TimelineTickBar)element;
            if (e.NewValue != e.OldValue)
            {
                ins.OnPropertyChanged(nameof(MouseCursorState));
            }
        }
        public Util.CursorState MouseCursorState
        {
            get
            {
                return (Util.CursorState)GetValue(MouseCursorStateProperty);
            }
            set
            {
                SetValue(MouseCursorStateProperty, value);
            }
        }
        ///~

        /// RenderForSync
        public static readonly DependencyProperty RenderForSyncProperty = DependencyProperty.Register(nameof(RenderForSync), typeof(Util.SyncTrigger), typeof(TimelineTickBar),
           new PropertyMetadata(default(Util.SyncTrigger), RenderForSyncPropertyChanged));

        /// <summary>
        /// Raises the notification with no old/new comparison; TriggerRenderSyncWithDelay assigns a
        /// newly constructed trigger each time it wants listeners told that the window moved.
        /// </summary>
        private static void RenderForSyncPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineTickBar ins = (TimelineTickBar)element;
            ins.OnPropertyChanged(nameof(RenderForSync));
        }
        public Util.SyncTrigger RenderForSync
        {
            get
            {
                return (Util.SyncTrigger)GetValue(RenderForSyncProperty);
            }
            set
            {
                SetValue(RenderForSyncProperty, value);
            }
        }
        ///~

        /// Render
        public static readonly DependencyProperty RenderProperty = DependencyProperty.Register(nameof(Render), typeof(object), typeof(TimelineTickBar),
           new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, RenderPropertyChanged));

        private static void RenderPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineTickBar ins = (TimelineTickBar)element;
            if (e.NewValue != e.OldValue)
            {
                ins.OnPropertyChanged(nameof(Render));
            }
        }
        public object Render
        {
            get
            {
                return GetValue(RenderProperty);
            }
            set
            {
                SetValue(RenderProperty, value);
            }
        }
        ///~
        
        /// EnableUIPanning
        public static readonly DependencyProperty EnableUIPanningProperty = DependencyProperty.Register(nameof(EnableUIPanning), typeof(bool), typeof(TimelineTickBar),
           new PropertyMetadata(false, EnableUIPanningPropertyChanged));

        /// <summary>
        /// Re-wires the mouse handlers so that turning panning on or off takes effect immediately.
        /// </summary>
        private static void EnableUIPanningPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineTickBar ins = (TimelineTickBar)element;
            ins.UpdateUIHandlers();
            ins.OnPropertyChanged(nameof(EnableUIPanning));
        }
        public bool EnableUIPanning
        {
            get
            {
                return (bool)GetValue(EnableUIPanningProperty);
            }
            set
            {
                SetValue(EnableUIPanningProperty, value);
            }
        }
        ///~

        /// EnableUIZooming
        public static readonly DependencyProperty EnableUIZoomingProperty = DependencyProperty.Register(nameof(EnableUIZooming), typeof(bool), typeof(TimelineTickBar),
           new PropertyMetadata(false, EnableUIZoomingPropertyChanged));

        /// <summary>
        /// Same as for panning: the wheel handler is attached or detached by UpdateUIHandlers.
        /// </summary>
        private static void EnableUIZoomingPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineTickBar ins = (TimelineTickBar)element;
            ins.UpdateUIHandlers();
            ins.OnPropertyChanged(nameof(EnableUIZooming));
        }
        public bool EnableUIZooming
        {
            get
            {
                return (bool)GetValue(EnableUIZoomingProperty);
            }
            set
            {
                SetValue(EnableUIZoomingProperty, value);
            }
        }
        ///~

        /// PositionDisplayType
        public static readonly DependencyProperty PositionDisplayTypeProperty = DependencyProperty.Register(nameof(PositionDisplayType), typeof(AXPlayerController.PositionInfo.HighlightType), typeof(TimelineTickBar),
           new FrameworkPropertyMetadata(AXPlayerController.PositionInfo.HighlightType.FRAME, FrameworkPropertyMetadataOptions.AffectsRender, PositionDisplayTypePropertyChanged));

        private static void PositionDisplayTypePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineTickBar ins = (TimelineTickBar)element;
            ins.OnPropertyChanged(nameof(PositionDisplayType));
        }
        public AXPlayerController.PositionInfo.HighlightType PositionDisplayType
        {
            get
            {
                return (AXPlayerController.PositionInfo.HighlightType)GetValue(PositionDisplayTypeProperty);
            }
            set
            {
                SetValue(PositionDisplayTypeProperty, value);
            }
        }
        ///~

        /// GetPostionDisplayStringFunc
        public delegate string PostionDisplayStringFunc(double position, AXPlayerController.PositionInfo.HighlightType positionDisplayType);
        /// <summary>
        /// Optional formatter for tick labels; when null, GetDisplayString falls back to
        /// Util.DisplayHelper. AffectsRender so a new formatter redraws the labels.
        /// </summary>
        public static readonly DependencyProperty GetPostionDisplayStringFuncProperty = DependencyProperty.Register(nameof(GetPostionDisplayStringFunc), typeof(PostionDisplayStringFunc), typeof(TimelineTickBar),
           new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, GetPostionDisplayStringFuncPropertyChanged));

        private static void GetPostionDisplayStringFuncPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineTickBar ins = (TimelineTickBar)element;
            ins.OnPropertyChanged(nameof(GetPostionDisplayStringFunc));
        }
        public PostionDisplayStringFunc GetPostionDisplayStringFunc
        {
            get
            {
                return (PostionDisplayStringFunc)GetValue(GetPostionDisplayStringFuncProperty);
            }
            set
            {
                SetValue(GetPostionDisplayStringFuncProperty, value);
            }
        }
        ///~

        /// HideLastTick  
        public static readonly DependencyProperty HideLastTickProperty = DependencyProperty.Register(nameof(HideLastTick), typeof(bool), typeof(TimelineTickBar),
           new PropertyMetadata(false, HideLastTickPropertyChanged));

        private static void HideLastTickPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineTickBar ins = (TimelineTickBar)element;
            ins.OnPropertyChanged(nameof(HideLastTick));
        }
        public bool HideLastTick
        {
            get
            {
                return (bool)GetValue(HideLastTickProperty);
            }
            set
            {
                // Returns early when the value is unchanged, so no notification is raised for a
                // no-op set through this wrapper.
                if(HideLastTick == value)
                {
                    return;
                }
                SetValue(HideLastTickProperty, value);
                OnPropertyChanged(nameof(HideLastTick));
            }
        }
        ///~
        public Util.DragViewHelper.DraggingViewObject DraggingView
        {
            get
            {
                return _DraggingView;
            }
            set
            {
                // DraggingView is a plain field-backed property, not a dependency property;
                // assigning null raises the change that makes TimelineTickBar_PropertyChanged
                // release mouse capture.
                if(object.Equals(_DraggingView, value) == true)
                {
                    return;
                }
                _DraggingView = value;
                OnPropertyChanged(nameof(DraggingView));
            }
        }

        private Util.DragViewHelper.DraggingViewObject _DraggingView = null;
        /// <summary>
        /// Reused for every render: DoRender reopens it, replacing its previous contents, and
        /// OnRender replays it.
        /// </summary>
        private DrawingGroup backingStore = new DrawingGroup();
        private AXPlayerController axPlayerController = null;

        public TimelineTickBar()
        {
            // The controller comes from AXPlayerController.Instance(); its AppSettingsApplied
            // event triggers a full redraw of this bar.
            axPlayerController = AXPlayerController.Instance();
            // At construction both Enable flags still hold their default false, so no mouse
            // handlers are attached here; the property callbacks call this again when a flag
            // changes.
            UpdateUIHandlers();
            // Removing before adding keeps the handler from being attached twice to the controller
            // event.
            this.axPlayerController.AppSettingsApplied -= AxPlayerController_AppSettingsApplied;
            this.axPlayerController.AppSettingsApplied += AxPlayerController_AppSettingsApplied;
        }

        /// <summary>
        /// Detaches every optional handler first, then attaches only those the current flags ask
        /// for, so repeated calls never stack duplicate subscriptions.
        /// </summary>
        private void UpdateUIHandlers()
        {
            this.PreviewMouseLeftButtonDown -= TimelineTickBar_PreviewMouseLeftButtonDown;
            this.PreviewMouseLeftButtonUp -= TimelineTickBar_PreviewMouseLeftButtonUp;
            this.PreviewMouseMove -= TimelineTickBar_PreviewMouseMove;
            this.PreviewMouseWheel -= TimelineTickBar_PreviewMouseWheel;
            this.MouseLeave -= TimelineTickBar_MouseLeave;
            this.PropertyChanged -= TimelineTickBar_PropertyChanged;
            if (EnableUIPanning)
            {
                this.PreviewMouseLeftButtonDown += TimelineTickBar_PreviewMouseLeftButtonDown;
                this.PreviewMouseLeftButtonUp += TimelineTickBar_PreviewMouseLeftButtonUp;
                this.PreviewMouseMove += TimelineTickBar_PreviewMouseMove;
            }

            if (EnableUIZooming)
            {
                this.PreviewMouseWheel += TimelineTickBar_PreviewMouseWheel;
            }

            // MouseLeave and the self-subscription to PropertyChanged are needed by both panning
            // and zooming, so they are attached when either flag is on.
            if (EnableUIPanning || EnableUIZooming)
            {
                this.MouseLeave += TimelineTickBar_MouseLeave;
                this.PropertyChanged += TimelineTickBar_PropertyChanged;
            }
        }

        private void AxPlayerController_AppSettingsApplied(object sender, EventArgs e)
        {
            this.InvalidateVisual();
        }

        private void TimelineTickBar_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Mouse.OverrideCursor applies application-wide, which is why it is cleared back to
            // null for every other cursor state.
            if (e.PropertyName == nameof(this.MouseCursorState))
            {
                if (this.MouseCursorState == Util.CursorState.Dragging)
                {
                    Mouse.OverrideCursor = Cursors.SizeAll;
                }
                else if (this.MouseCursorState == Util.CursorState.Resizing)
                {
                    Mouse.OverrideCursor = Cursors.SizeWE;
                }
                else
                {
                    Mouse.OverrideCursor = null;
                }
            }
            else if (e.PropertyName == nameof(this.DraggingView))
            {
                // Clearing DraggingView (on button-up) is what ends the capture taken in
                // StartDraggingView.
                if (this.DraggingView == null)
                {
                    this.ReleaseMouseCapture();
                }
            }
        }

        private void TimelineTickBar_MouseLeave(object sender, MouseEventArgs e)
        {
            // Resetting to Default raises MouseCursorState, which clears the override cursor in
            // TimelineTickBar_PropertyChanged.
            this.MouseCursorState = Util.CursorState.Default;
        }

        private void TimelineTickBar_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The cursor state is reset only when a drag was in progress; DraggingView is then
            // cleared unconditionally, which releases capture through the property change.
            if (this.DraggingView != null)
            {
                this.MouseCursorState = Util.CursorState.Default;
            }
            this.DraggingView = null;
        }

        private void TimelineTickBar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records the press point and the current visible window; DragView later measures the
            // pointer offset from this point and shifts these original bounds.
            Point currentPos = e.GetPosition(this);
            StartDraggingView(new Util.DragViewHelper.DraggingViewObject
            {
                startMousePos = currentPos,
                originalDisplayMin = Minimum,
                originalDisplayMax = Maximum
            });
        }

        private void TimelineTickBar_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point currentPos = e.GetPosition(this);
            // Only moves with the left button held continue a drag; DragView itself ignores them
            // when no drag was started.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragView(currentPos);
            }
        }

        private void TimelineTickBar_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.EnableUIZooming == false)
            {
                return;
            }
            // Requires exactly Control: the comparison is against the whole modifier set, so
            // Ctrl+Shift or a plain wheel is ignored.
            if (Keyboard.Modifiers != ModifierKeys.Control)
            {
                return;
            }
            if(e.Delta == 0)
            {
                return;
            }
            // Marking the event handled stops it routing further, so a containing scroll viewer
            // does not also scroll on a zoom gesture.
            e.Handled = true;

            Point mousePosition = e.GetPosition(this);
            // The value under the pointer is passed to the zoom helper together with the pixel
            // position.
            double mousePositionValue = GetValueByPointXRelativeToElement(mousePosition.X);

            var zoomResult = Util.ZoomHelper.CalculateNewValuesForZooming(
                TimelineMinimum,
                TimelineMaximum,
                Minimum,
                Maximum,
                ZoomFactor.Value,
                e.Delta,
                mousePosition,
                mousePositionValue,
                this.ActualWidth
                );
            // A null result leaves the window, zoom factor and sync trigger untouched.
            if(zoomResult != null)
            {
                Minimum = zoomResult.newValues.min;
                Maximum = zoomResult.newValues.max;
                ZoomFactor = zoomResult.scale;
                // Listeners to RenderForSync are told only after Minimum, Maximum and ZoomFactor
                // all hold the new values.
                this.TriggerRenderSyncWithDelay();
            }
        }
        private void StartDraggingView(Util.DragViewHelper.DraggingViewObject data)
        {
            if (this.EnableUIPanning == false)
            {
                return;
            }
            this.DraggingView = data;
            // The capture is queued on the dispatcher, so it runs after the current mouse-down
            // event has finished routing rather than inside it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.CaptureMouse();
            }));
        }

        /// <summary>
        /// Every label uses Consolas at size 11, invariant culture, left-to-right, and is painted
        /// with the same Fill brush as the tick lines.
        /// </summary>
        private FormattedText PrepareFormattedText(string text, Typeface typeFace, double pixelsPerDip)
        {
            return new FormattedText(text, System.Globalization.CultureInfo.InvariantCulture, System.Windows.FlowDirection.LeftToRight, typeFace, 11, this.Fill, pixelsPerDip);
        }
        /// <summary>
        /// Assigns a newly constructed trigger whose sender is this control, raising RenderForSync
        /// so bound listeners can tell which tick bar changed the window.
        /// </summary>
        public void TriggerRenderSyncWithDelay()
        {
            this.RenderForSync = new Util.SyncTrigger { sender = this };
        }
        private void DragView(Point mousePos)
        {
            if (this.EnableUIPanning == false)
            {
                return;
            }
            if (DraggingView == null)
            {
                return;
            }
            var zoomFactor = this.ZoomFactor;
            // At zoom factor 1 (also the value when none is set) the drag is ignored.
            if (zoomFactor == 1)
            {
                return;
            }
            // While the drag is still AboutToStart, the DraggingViewObject decides from the
            // pointer position whether the minimum drag distance has been exceeded; the window
            // does not move yet.
            if (this.DraggingView.state == Util.DragViewHelper.DraggingViewObject.State.AboutToStart)
            {
                this.DraggingView.StartDraggingWhenExceedMinimumDragDistance(mousePos);
            }
            else
            {
                this.MouseCursorState = Util.CursorState.Dragging;
                // The pixel offset from the press point is converted to a value distance and its
                // sign is flipped before CalculateNewValuesForMinMax shifts the original bounds by
                // it.
                double valueDistance = -1 * GetValueByPointX(mousePos.X - DraggingView.startMousePos.X);
                var result = this.DraggingView.CalculateNewValuesForMinMax(valueDistance, this.TimelineMinimum, this.TimelineMaximum);
                // When the shifted window touches an overall bound, the drag is re-anchored at the
                // current pointer and window, so later moves are measured from here instead of
                // from the original press.
                if (result.min <= this.TimelineMinimum || result.max >= this.TimelineMaximum)
                {
                    this.DraggingView.startMousePos = mousePos;
                    this.DraggingView.originalDisplayMax = result.max;
                    this.DraggingView.originalDisplayMin = result.min;
                }
                // If the minimum did not change, nothing is assigned and no sync trigger is
                // raised.
                if (result.min == this.Minimum)
                {
                    return;
                }
                this.Minimum = result.min;
                this.Maximum = result.max;
                this.TriggerRenderSyncWithDelay();
            }
        }
        /// <summary>
        /// Converts an X position within the element into a timeline value, using the visible
        /// window and ActualWidth; the wheel handler uses it for the pointer position.
        /// </summary>
        public double GetValueByPointXRelativeToElement(double X)
        {
            return Util.GetValueByPointXRelativeToElement(X, this.Maximum, this.Minimum, this.ActualWidth);
        }
        /// <summary>
        /// Used by DragView to convert a pixel offset between two pointer positions, using the same
        /// window and width.
        /// </summary>
        public double GetValueByPointX(double X)
        {
            return Util.GetValueByPointX(X, this.Maximum, this.Minimum, this.ActualWidth);
        }
        /// <summary>
        /// Snaps against the overall timeline bounds and the inherited TickFrequency, not against
        /// the visible window.
        /// </summary>
        private double SnapToTick(double value)
        {
            return Util.SnapToTick(value, this.TimelineMinimum, this.TimelineMaximum, this.TickFrequency);
        }
        private string GetDisplayString(double value)
        {
            string text = "";
            if (this.GetPostionDisplayStringFunc == null)
            {
                text = Util.DisplayHelper.GetDisplayString(value, this.PositionDisplayType, null);
            }
            else
            {
                text = this.GetPostionDisplayStringFunc(value, this.PositionDisplayType);
            }
            // FormattedText does not accept null text, so a null result from the formatter is
            // replaced with a single space.
            if (text == null)
            {
                text = " ";
            }
            return text;
        }
        /// <summary>
        /// The whole ruler is rebuilt into the backing DrawingGroup on every render pass, then
        /// drawn in one call.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            this.DoRender();
            dc.DrawDrawing(this.backingStore);
        }
        private void DoRender()
        {
            // Open discards the group's previous drawing; the new content is committed only when
            // Close is called.
            DrawingContext drawingContext = this.backingStore.Open();
            this.DoRender(drawingContext);
            drawingContext.Close();
        }
        private void DoRender(DrawingContext dc)
        {
            // A transparent brush, unlike a null one, is hit-testable, so the mouse handlers
            // receive events over the empty areas between ticks.
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, this.RenderSize.Width, this.RenderSize.Height));
           
            Pen linesPen = new Pen(this.Fill, 1.0);
            
            Size renderSize = new Size(this.ActualWidth, this.ActualHeight);
            
            double valueDist = this.Maximum - this.Minimum;
            int pixelPerText = 20;
            double dpiScale = System.Windows.Media.VisualTreeHelper.GetDpi(this).DpiScaleX;
            Typeface typeFace = new Typeface("Consolas");

            // The label at the snapped maximum measures how wide a label can be; while the
            // formatter returns "--", it steps back by 1 to find a real label, stopping once below
            // Minimum.
            string maxDisplayString = this.GetDisplayString(this.SnapToTick(this.Maximum));
            double tmpMax = this.Maximum;
            while (maxDisplayString == "--")
            {
                tmpMax -= 1;
                maxDisplayString = this.GetDisplayString(this.SnapToTick(tmpMax));
                if(tmpMax < this.Minimum)
                {
                    break;
                }
            }
            var maxFormattedText = this.PrepareFormattedText(maxDisplayString, typeFace, dpiScale);
            double maxValueTextLength = maxFormattedText.Width;
            
            // Label budget: width divided by label width plus a 20-pixel gap. For example, 800
            // pixels wide with 60-pixel labels gives 800 / 80 = 10 labels; a zero or negative
            // result is raised to 1.
            int maxCount = (int)(this.ActualWidth / (maxValueTextLength+ pixelPerText));
            if(maxCount <= 0)
            {
                maxCount = 1;
            }
            var MAX_RENDER_COUNT = maxCount;

            // Step between ticks: the visible span divided by the label budget, rounded, at least
            // 1, then passed through CeilingForNeareastMaxDigit; e.g. a span of 1000 with a budget
            // of 10 starts at 100.
            double everyValue = Math.Round(valueDist / maxCount, 0);
            everyValue = Math.Max(1, everyValue);
            everyValue = everyValue.CeilingForNeareastMaxDigit();
            maxCount = (int)(valueDist / everyValue);

            // If the step still yields more ticks than the budget, it grows by 1 per pass, for at
            // most 101 passes.
            int tmpTryCount = 100;
            while(maxCount > MAX_RENDER_COUNT && tmpTryCount >= 0)
            {
                tmpTryCount -= 1;
                everyValue += 1;
                maxCount = (int)(valueDist / everyValue);
            }
            // Starts one step before the first multiple of the step at or above Minimum, and adds
            // two to the count, so ticks just outside both edges are drawn and their labels can
            // appear partly clipped. E.g. Minimum 250 and step 100: ceiling(2.5) * 100 = 300,
            // minus 100 = 200.
            double startValue = Math.Ceiling(this.Minimum / everyValue) * everyValue;
            startValue -= everyValue;
            maxCount += 2;
            
            Point linePos0 = new Point(0, 0);
            Point linePos1 = new Point(0, 0);
            Point textPos = new Point(0, 0);
            // By default ticks run from the bottom edge up to just below the label row at the top;
            // for Bottom placement the line starts at the top and the label sits under it.
            linePos0.Y = renderSize.Height;
            linePos1.Y = maxFormattedText.Height + 2;
            if (this.Placement == System.Windows.Controls.Primitives.TickBarPlacement.Bottom)
            {
                linePos0.Y = 0;
                linePos1.Y = renderSize.Height - maxFormattedText.Height - 2;
                textPos.Y = linePos1.Y + 2;
            }
            for (int i=0;i<=maxCount; i++)
            {
                double renderValue = startValue + (i * everyValue);
                
                // Ticks outside the overall timeline bounds are skipped, though they still use up
                // iterations of the loop.
                if(renderValue < this.TimelineMinimum)
                {
                    continue;
                }
                if (renderValue > this.TimelineMaximum)
                {
                    continue;
                }

                // After the previous check only a value exactly equal to TimelineMaximum reaches
                // this, so HideLastTick drops just the tick at the end of the timeline.
                if(this.HideLastTick && renderValue >= TimelineMaximum)
                {
                    continue;
                }
                // Maps the value linearly across the width, e.g. Minimum 250, Maximum 1250, width
                // 800: value 300 gives (300 - 250) / 1000 * 800 = 40 pixels.
                double renderX = (renderValue - this.Minimum) / valueDist * renderSize.Width;

                var formattedText = this.PrepareFormattedText(this.GetDisplayString(renderValue), typeFace, dpiScale);
                // The label is centered horizontally on its tick.
                textPos.X = renderX - formattedText.Width / 2;
                dc.DrawText(formattedText, textPos);
                // The line is shifted left by half the width of the 1-pixel pen and drawn
                // vertically between the two Y positions set above.
                linePos0.X = renderX - 0.5;
                linePos1.X = linePos0.X;
                dc.DrawLine(linesPen, linePos0, linePos1);
            }

        }
    }
}
