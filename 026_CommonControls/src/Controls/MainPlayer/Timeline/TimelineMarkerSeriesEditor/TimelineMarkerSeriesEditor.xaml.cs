/*
 * A WPF user control that shows the markers of the `TimelineMarkerSeries` held in `Data` in a
 * `DataGrid`, and lets the user edit each marker's start and end in place. A value can be edited
 * as a frame number (`LongUpDown`), as a time, or as a TCR or CTC timecode (groups of four
 * `ShortUpDown` fields). Each inline editor sits inside a host element whose `Tag` is
 * `EditElement`. The host's edit state is the `AP_FrameworkElement.IsEditingProperty` attached
 * value: a double-click turns it on, and Enter, Escape or a real loss of focus turns it off.
 * Accepted values are written to the marker's `CurrentStart`/`CurrentEnd`, `FireMarkersChanged` is
 * raised, and a changed start re-sorts the list while keeping the grid selection. Save and Save As
 * go through routed commands that are enabled only while the series reports unsaved marker
 * changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using CommonControls.Controls.MainPlayer.Util.UI;
using IXVELIO;
using IXVELIO.Video;
using IXVELIO.WPF;
using IXVELIO.WPF.AttachedProperty;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Transversing;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;
using System;
using IXVELIO.DataTypeHandle;
using static CommonControls.Controls.MainPlayer.Timeline.Util;

namespace CommonControls.Controls.MainPlayer.Timeline.TimelineMarkerSeriesEditor
{
    /// <summary>
    /// TimelineMarkerSeriesEditor.xaml の相互作用ロジック
    /// </summary>
    public partial class TimelineMarkerSeriesEditor : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region ControlsName class
        /// <summary>
        /// Holds the template part names that `OnApplyTemplate` looks up.
        /// </summary>
        public class ControlsName
        {
            public const string DG_Markers = "DG_Markers";
        }
        #endregion

        #region メンバー
        /// <summary>
        /// The `Tag` value that marks an inline editor host. Every ancestor search in this class
        /// stops at the first element with this tag, and the `IsEditing` attached value is set on
        /// that element.
        /// </summary>
        public const string Tag_EditElement = "EditElement";

        /// <summary>
        /// Filled from the template, so it stays null until OnApplyTemplate has run. Every use
        /// checks for null first.
        /// </summary>
        DataGrid DG_Markers;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// The command bindings sit on this control, so `Save`/`SaveAs` reach these handlers when
        /// the command is routed through this control or one of its descendants.
        /// </summary>
        public TimelineMarkerSeriesEditor()
        {
            InitializeComponent();

            this.CommandBindings.Add(
                new CommandBinding(GeneralRoutedUICommands.Save, Save_Executed, Save_CanExecute));
            this.CommandBindings.Add(
                new CommandBinding(GeneralRoutedUICommands.SaveAs, SaveAs_Executed, SaveAs_CanExecute));
        }
        #endregion

        #region OnApplyTemplate
        /// <summary>
        /// `GetTemplateChild` with `as DataGrid` leaves `DG_Markers` null if the template has no
        /// part with that name or the part is not a `DataGrid`.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            DG_Markers = this.GetTemplateChild(ControlsName.DG_Markers) as DataGrid;
        }
        #endregion

        #region INotifyPropertyChanged メンバー
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised for the two dependency properties below, so bindings and listeners that rely on
        /// `INotifyPropertyChanged` also learn of changes to `Data` and `TimelineMaximum`.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Data 依存関係プロパティ
        private static void DataPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineMarkerSeriesEditor _this = (TimelineMarkerSeriesEditor)element;
            if (e.NewValue != e.OldValue) {
                _this.OnPropertyChanged("Data");
            }
        }
        /// <summary>
        /// The marker series being edited. With no series, `IsEditable` and `CanSave` are false, so
        /// no editing or saving takes place.
        /// </summary>
        public static readonly DependencyProperty DataProperty
            = DependencyProperty.Register(
                "Data",
                typeof(TimelineMarkerSeries),
                typeof(TimelineMarkerSeriesEditor),
                new PropertyMetadata(null, DataPropertyChanged));
        public TimelineMarkerSeries Data
        {
            get { return (TimelineMarkerSeries)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
        #endregion

        #region TimelineMaximum 依存関係プロパティ
        private static void TimelineMaximumPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineMarkerSeriesEditor _this = (TimelineMarkerSeriesEditor)element;
            if (e.NewValue != e.OldValue) {
                _this.OnPropertyChanged("TimelineMaximum");
            }
        }
        /// <summary>
        /// Upper bound, defaulting to 1000, applied to end values entered through the time and
        /// timecode editors. Start values and the frame-number editors are not clamped against it.
        /// </summary>
        public static readonly DependencyProperty TimelineMaximumProperty
            = DependencyProperty.Register(
                "TimelineMaximum",
                typeof(double),
                typeof(TimelineMarkerSeriesEditor),
                new PropertyMetadata(1000.0, TimelineMaximumPropertyChanged));
        public double TimelineMaximum
        {
            get { return (double)GetValue(TimelineMaximumProperty); }
            set { SetValue(TimelineMaximumProperty, value); }
        }
        #endregion

        #region IsEditable プロパティ
        /// <summary>
        /// Gates entering edit mode, leaving it on lost focus, and the focus fix on mouse down. It
        /// follows `Data.IsMarkersEditable`, and is false while `Data` is null.
        /// </summary>
        bool IsEditable
        {
            get
            {
                if (this.Data == null) {
                    return false;
                }
                return this.Data.IsMarkersEditable;
            }
        }
        #endregion

        #region C_FrameNo_ValueChanged
        /// <summary>
        /// Live handler for a frame-number box while the user types or spins. It writes the
        /// converted value straight into the marker and raises `FireMarkersChanged`, but never
        /// re-sorts; sorting waits for Enter, Escape or lost focus.
        /// </summary>
        void HandleFrameNoValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e, bool forEnd = false)
        {
            LongUpDown lud = sender as LongUpDown;
            if (lud == null) {
                return;
            }
            // The host is searched from the box itself upward, so a box that carries the tag
            // itself counts as its own host.
            FrameworkElement parentFE
                = lud.FindParentAndSelf<FrameworkElement>(
                    (c) => { return c.Tag as string == Tag_EditElement; });
            if (parentFE == null) {
                return;
            }
            // The flag passed in is replaced here. Whether the end is being edited depends only on
            // the host being named `C_FrameNo_End`, whichever wrapper called this method.
            forEnd = parentFE.Name == "C_FrameNo_End";

            TimelineMarker tm = lud.DataContext as TimelineMarker;
            if (tm == null) {
                return;
            }

            TimelineMarkerSeries tms = this.Data;
            if (tms == null) {
                return;
            }

            // A cleared box is acted on only while its host `Control` (searched above the box, not
            // including it) is in edit mode; if no host `Control` is found, the clear still goes
            // through. Clearing the end removes the marker's end, while clearing the start changes
            // nothing.
            if (e.NewValue == null) {
                Control parentCtrl
                    = lud.FindParent<Control>(
                        (c) => { return c.Tag as string == Tag_EditElement; });
                if (parentCtrl != null) {
                    if (!(bool)parentCtrl.GetValue(AP_FrameworkElement.IsEditingProperty)) {
                        return;
                    }
                }
                if (forEnd) {
                    tm.CurrentEnd = null;
                    tms.FireMarkersChanged();
                }
                return;
            }

            // The typed number is a display frame number and is converted to a frame number before
            // any comparison. Out-of-order values are ignored rather than clamped. Example: with
            // `CurrentStart` 100, an end that converts to 80 leaves the end unchanged, while 150
            // sets it. With `CurrentEnd` 200, a start that converts to 250 is ignored.
            long frameNo = AXPlayerController.Instance(null).GetFrameNoFromDisplayFrameNo((long)e.NewValue);
            if (forEnd) {
                if (frameNo >= tm.CurrentStart) {
                    tm.CurrentEnd = frameNo;
                    tms.FireMarkersChanged();
                }
            } else {
                if (tm.CurrentEnd != null && frameNo > tm.CurrentEnd.Value) {
                    return;
                }
                tm.CurrentStart = frameNo;
                tms.FireMarkersChanged();
            }
        }
        /// <summary>
        /// `C_FrameNo_ValueChanged` and the `Start`/`End` variants below all end in
        /// `HandleFrameNoValueChanged`. Because the host name decides start or end there, the
        /// `bool` each one passes has no effect on the result.
        /// </summary>
        void C_FrameNo_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            HandleFrameNoValueChanged(sender, e, false);
        }
        #endregion

        #region C_FrameNo_Start_FrameNo_ValueChanged
        void HandleFrameNoStartFrameNoValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            HandleFrameNoValueChanged(sender, e, false);
        }
        #endregion

        #region C_FrameNo_End_FrameNo_ValueChanged
        void HandleFrameNoEndFrameNoValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            HandleFrameNoValueChanged(sender, e, true);
        }
        #endregion

        #region C_FrameNo_ValueChanged
        void C_FrameNo_Start_FrameNo_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            HandleFrameNoStartFrameNoValueChanged(sender, e);
        }

        void C_FrameNo_End_FrameNo_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            HandleFrameNoEndFrameNoValueChanged(sender, e);
        }
        #endregion

        #region HandleTimelineMarkersSortForFrameNoStart
        /// <summary>
        /// Re-sorts the list after a start-frame edit. Boxes whose host is `C_FrameNo_End` are
        /// skipped, because only the start decides a marker's position.
        /// </summary>
        void HandleTimelineMarkersSortForFrameNoStart(LongUpDown lud)
        {
            if (lud == null) {
                return;
            }
            FrameworkElement parentFE
                = lud.FindParentAndSelf<FrameworkElement>(
                    (c) => { return c.Tag as string == Tag_EditElement; });
            if (parentFE == null) {
                return;
            }
            if (parentFE.Name == "C_FrameNo_End") {
                return;
            }

            TimelineMarker tm = lud.DataContext as TimelineMarker;
            if (tm == null) {
                return;
            }

            TimelineMarkersSort(tm);
        }
        #endregion

        #region HandleFrameNoLostFocus
        /// <summary>
        /// Commit step when a frame-number box really loses focus. Unlike the live handler, it
        /// clamps out-of-order values instead of ignoring them, and then re-sorts after a start
        /// edit.
        /// </summary>
        void HandleFrameNoLostFocus(object sender, RoutedEventArgs e, bool forEnd = false)
        {
            // Focus moving within the same box, or a click on its own spinner while the pointer is
            // still over it, is not treated as leaving the editor.
            if (!IsRealLostFocus(sender)) {
                return;
            }
            LongUpDown lud = sender as LongUpDown;
            if (lud == null) {
                return;
            }
            FrameworkElement parentFE
                = lud.FindParentAndSelf<FrameworkElement>(
                    (c) => { return c.Tag as string == Tag_EditElement; });
            if (parentFE == null) {
                return;
            }

            forEnd = parentFE.Name == "C_FrameNo_End";

            TimelineMarker tm = lud.DataContext as TimelineMarker;
            if (tm == null) {
                return;
            }

            // The box must have a binding on `Value`. That binding is used below to restore the
            // display when the start has been cleared.
            BindingExpression be = lud.GetBindingExpression(UpDownBase<long?>.ValueProperty);
            if (be == null) {
                return;
            }

            AXPlayerController controller = AXPlayerController.Instance(null);
            // An empty end box leaves the marker untouched here. The end is cleared only by the
            // live handler while editing is active.
            if (forEnd) {
                if (lud.Value.HasValue) {
                    double frameNo = controller.GetFrameNoFromDisplayFrameNo(lud.Value.Value);
                    // Example: with start 100, an end that converts to 80 becomes 100, giving a
                    // zero-length marker. A start that converts to 250 against an end of 200
                    // becomes 200. With no end set, any start is taken.
                    if (frameNo < tm.CurrentStart) {
                        tm.CurrentEnd = tm.CurrentStart;
                    } else {
                        tm.CurrentEnd = frameNo;
                    }
                }
            } else {
                // A start cannot be empty. The box is refilled from its bound source, so the old
                // start is shown again.
                if (!lud.Value.HasValue) {
                    be.UpdateTarget();
                    return;
                }
                double frameNo = controller.GetFrameNoFromDisplayFrameNo(lud.Value.Value);
                if (tm.CurrentEnd != null && frameNo > tm.CurrentEnd.Value) {
                    tm.CurrentStart = tm.CurrentEnd.Value;
                } else {
                    tm.CurrentStart = frameNo;
                }

                // Runs after `CurrentStart` has been written, so the sort sees the new start.
                TimelineMarkersSort(tm);
            }
        }
        #endregion

        #region C_FrameNo_LostFocus
        void C_FrameNo_LostFocus(object sender, RoutedEventArgs e)
        {
            HandleFrameNoLostFocus(sender, e, false);
        }
        #endregion

        #region C_FrameNo_Start_FrameNo_LostFocus
        void HandleFrameNoStartFrameNoLostFocus(object sender, RoutedEventArgs e)
        {
            HandleFrameNoLostFocus(sender, e, false);
        }
        #endregion

        #region C_FrameNo_End_FrameNo_LostFocus
        void HandleFrameNoEndFrameNoLostFocus(object sender, RoutedEventArgs e)
        {
            HandleFrameNoLostFocus(sender, e, true);
        }
        #endregion

        #region C_FrameNo_LostFocus
        void C_FrameNo_Start_FrameNo_LostFocus(object sender, RoutedEventArgs e)
        {
            HandleFrameNoStartFrameNoLostFocus(sender, e);
        }

        void C_FrameNo_End_FrameNo_LostFocus(object sender, RoutedEventArgs e)
        {
            HandleFrameNoEndFrameNoLostFocus(sender, e);
        }
        #endregion

        #region HandleLongUpDownFrameNoCancel
        /// <summary>
        /// Escape handler for frame-number boxes. It makes the box show its bound source value
        /// again and then leaves edit mode.
        /// </summary>
        void HandleLongUpDownFrameNoCancel(LongUpDown lud)
        {
            if (lud == null) {
                return;
            }
            BindingExpression be = BindingOperations.GetBindingExpression(
                lud, UpDownBase<long?>.ValueProperty);
            if (be == null) {
                return;
            }
            be.UpdateTarget();
            // The live handler may already have written a new start while the user typed, so the
            // list is re-sorted here as well.
            HandleTimelineMarkersSortForFrameNoStart(lud);

            // `FindParent` starts above the box. `FinishEditing` then searches again from that
            // element for a `Control` host.
            FrameworkElement parentFE
                = lud.FindParent<FrameworkElement>(
                    (c) => { return c.Tag as string == Tag_EditElement; });
            if (parentFE == null) {
                return;
            }
            FinishEditing(parentFE);
        }
        #endregion

        #region C_FrameNo_KeyDown
        /// <summary>
        /// Escape cancels. Enter keeps the value already written by the live handler, re-sorts when
        /// the box edits a start, and leaves edit mode. Other keys are left alone.
        /// </summary>
        void C_FrameNo_KeyDown(object sender, KeyEventArgs e)
        {
            LongUpDown lud = sender as LongUpDown;
            if (e.Key == Key.Escape) {
                HandleLongUpDownFrameNoCancel(lud);
                return;
            }
            if (e.Key == Key.Return || e.Key == Key.Return) {
                HandleTimelineMarkersSortForFrameNoStart(lud);
                FinishEditing(lud);
                return;
            }
        }
        #endregion

        #region HandleTimeValueChanged
        /// <summary>
        /// Commits a time editor. `sender` is the element holding the hour, minute, second and
        /// fractional-second fields. The fields are turned into a frame through the player's frame
        /// rate, and the result is stored as the marker's start or end.
        /// </summary>
        void HandleTimeValueChanged(FrameworkElement sender)
        {
            if (sender == null) {
                return;
            }
            FrameworkElement parentFE
                = sender.FindParentAndSelf<FrameworkElement>(
                    (c) => { return c.Tag as string == Tag_EditElement; });
            if (parentFE == null) {
                return;
            }
            // The editor counts as an end editor when its host (`sender` included) is named
            // `C_Time_End`.
            bool forEnd = parentFE.Name == "C_Time_End";

            TimeData timeData = null;

            // At least four `ShortUpDown` descendants are required, and each of the four named
            // fields must then be found. If any is missing, nothing happens.
            IEnumerable<ShortUpDown> children
                = sender.FindVisualChildren<ShortUpDown>();
            if (children.IsNullOrEmpty() || children.Count() < 4) {
                return;
            }

            ShortUpDown SUD_Hour = null;
            ShortUpDown SUD_Minute = null;
            ShortUpDown SUD_Second = null;
            ShortUpDown SUD_FractionalSecond = null;

            foreach (var child in children) {
                switch (child.Name) {
                case "SUD_Hour":
                    SUD_Hour = child;
                    break;
                case "SUD_Minute":
                    SUD_Minute = child;
                    break;
                case "SUD_Second":
                    SUD_Second = child;
                    break;
                case "SUD_FractionalSecond":
                    SUD_FractionalSecond = child;
                    break;
                }
            }

            if (SUD_Hour == null || SUD_Minute == null || SUD_Second == null || SUD_FractionalSecond == null) {
                return;
            }

            // A `TimeData` is created only when at least one field has a value. Fields left empty
            // keep whatever `TimeData` starts with. For example, filling only minutes and seconds
            // sets just those two members.
            if (SUD_Hour.Value != null) {
                if (timeData == null) {
                    timeData = new TimeData();
                }
                timeData.hours = SUD_Hour.Value.Value;
            }
            if (SUD_Minute.Value != null) {
                if (timeData == null) {
                    timeData = new TimeData();
                }
                timeData.minutes = SUD_Minute.Value.Value;
            }
            if (SUD_Second.Value != null) {
                if (timeData == null) {
                    timeData = new TimeData();
                }
                timeData.seconds = SUD_Second.Value.Value;
            }
            if (SUD_FractionalSecond.Value != null) {
                if (timeData == null) {
                    timeData = new TimeData();
                }
                timeData.fractionalSeconds = SUD_FractionalSecond.Value.Value;
            }

            // When every field is empty, a start edit is dropped, but an end edit goes on and
            // clears the end to null. This check also guarantees `physicalFrame` has a value in
            // the start branch below.
            if (!forEnd && timeData == null) {
                return;
            }

            // The marker is taken from the `DataContext` of the nearest ancestor named `C_Time`
            // above the host, not from the host itself.
            FrameworkElement parentTimeFE
                = parentFE.FindParent<FrameworkElement>(
                    (c) => { return c.Name == "C_Time"; });
            if (parentTimeFE == null) {
                return;
            }

            TimelineMarker tm = parentTimeFE.DataContext as TimelineMarker;
            if (tm == null) {
                return;
            }

            // The host's `DataContext` must be bound. The binding is refreshed after the write so
            // the fields show the value that was actually stored.
            BindingExpression be = parentFE.GetBindingExpression(FrameworkElement.DataContextProperty);
            if (be == null) {
                return;
            }

            TimelineMarkerSeries tms = this.Data;

            // Kept so that only a real change of start leads to a re-sort.
            double oldCurrentStart = tm.CurrentStart;

            // 表示フレームから読み込んだ物理フレームを設定
            AXPlayerController controller = AXPlayerController.Instance(null);

            double? physicalFrame = null;
            if (timeData != null) {
                // `VideoHelper.GetFrameFromTime` converts the time to a frame using the
                // controller's current `FrameRate`.
                physicalFrame = VideoHelper.GetFrameFromTime(timeData, controller.FrameRate);
            }

            if(forEnd) {
                // Only the end is clamped. For example, with the default `TimelineMaximum` of
                // 1000, a time that converts to 1200 is stored as 1000. The start is stored
                // unclamped and is not checked against the end.
                if (physicalFrame != null && physicalFrame > TimelineMaximum) {
                    physicalFrame = TimelineMaximum;
                }
                tm.CurrentEnd = physicalFrame;
            }else{
                tm.CurrentStart = physicalFrame.Value;
            }

            // The display is refreshed before `FireMarkersChanged`, so the editor shows the
            // stored, possibly clamped value.
            be.UpdateTarget();

            tms.FireMarkersChanged();

            // End edits and unchanged starts never reorder the list.
            if (tm.CurrentStart != oldCurrentStart) {
                TimelineMarkersSort(tm);
            }
        }
        #endregion

        #region HandleTimecodeValueChanged
        /// <summary>
        /// Commits a TCR or CTC timecode editor. It has the same shape as `HandleTimeValueChanged`,
        /// but reads a frames field instead of fractional seconds, and refreshes a `MultiBinding`
        /// on the host's `DataContext` instead of a plain binding.
        /// </summary>
        void HandleTimecodeValueChanged(FrameworkElement sender, bool forCTC)
        {
            if (sender == null) {
                return;
            }
            FrameworkElement parentFE
                = sender.FindParentAndSelf<FrameworkElement>(
                    (c) => { return c.Tag as string == Tag_EditElement; });
            if (parentFE == null) {
                return;
            }
            // Here the end host is named `C_End`, unlike `C_Time_End` for time editors and
            // `C_FrameNo_End` for frame-number boxes.
            bool forEnd = parentFE.Name == "C_End";

            TimecodeData timecodeData = null;

            IEnumerable<ShortUpDown> children
                = sender.FindVisualChildren<ShortUpDown>();
            if (children.IsNullOrEmpty() || children.Count() < 4) {
                return;
            }

            ShortUpDown SUD_Hour = null;
            ShortUpDown SUD_Minute = null;
            ShortUpDown SUD_Second = null;
            ShortUpDown SUD_Frame = null;

            foreach (var child in children) {
                switch (child.Name) {
                case "SUD_Hour":
                    SUD_Hour = child;
                    break;
                case "SUD_Minute":
                    SUD_Minute = child;
                    break;
                case "SUD_Second":
                    SUD_Second = child;
                    break;
                case "SUD_Frame":
                    SUD_Frame = child;
                    break;
                }
            }

            if (SUD_Hour == null || SUD_Minute == null || SUD_Second == null || SUD_Frame == null) {
                return;
            }

            if (SUD_Hour.Value != null) {
                if (timecodeData == null) {
                    timecodeData = new TimecodeData();
                }
                timecodeData.hours = SUD_Hour.Value.Value;
            }
            if (SUD_Minute.Value != null) {
                if (timecodeData == null) {
                    timecodeData = new TimecodeData();
                }
                timecodeData.minutes = SUD_Minute.Value.Value;
            }
            if (SUD_Second.Value != null) {
                if (timecodeData == null) {
                    timecodeData = new TimecodeData();
                }
                timecodeData.seconds = SUD_Second.Value.Value;
            }
            if (SUD_Frame.Value != null) {
                if (timecodeData == null) {
                    timecodeData = new TimecodeData();
                }
                timecodeData.frames = SUD_Frame.Value.Value;
            }

            if (!forEnd && timecodeData == null) {
                return;
            }

            // `forCTC` picks which ancestor holds the marker: `C_CTC` for CTC editors, `C_TCR` for
            // TCR editors.
            string C_Timecode_ElementName = forCTC ? "C_CTC" : "C_TCR";
            FrameworkElement parentTimecodeFE
                = parentFE.FindParent<FrameworkElement>(
                    (c) => { return c.Name == C_Timecode_ElementName; });
            if (parentTimecodeFE == null) {
                return;
            }

            TimelineMarker tm = parentTimecodeFE.DataContext as TimelineMarker;
            if (tm == null) {
                return;
            }

            // If the host's `DataContext` is not set through a `MultiBinding`, the edit is
            // dropped.
            MultiBindingExpression mbe = BindingOperations.GetMultiBindingExpression(
                parentFE, FrameworkElement.DataContextProperty);
            if (mbe == null) {
                return;
            }

            TimelineMarkerSeries tms = this.Data;

            double oldCurrentStart = tm.CurrentStart;

            // 表示フレームから読み込んだ物理フレームを設定
            AXPlayerController controller = AXPlayerController.Instance(null);

            // The drop-frame flag comes from the controller, so the conversion follows the
            // player's current timecode mode. The resulting `DisplayHelper` frame number is
            // written to the marker as is.
            double? displayFrameNo = null;
            if (timecodeData != null) {
                timecodeData.dropFrame = controller.isDropFrame;
                if (forCTC) {
                    displayFrameNo = DisplayHelper.GetFrameByCTC(timecodeData);
                }else{
                    displayFrameNo = DisplayHelper.GetFrameByTCR(timecodeData);
                }
            }

            // As with time edits, only the end is clamped to `TimelineMaximum`. An all-empty end
            // clears it to null.
            if(forEnd) {
                if (displayFrameNo != null && displayFrameNo > TimelineMaximum) {
                    displayFrameNo = TimelineMaximum;
                }
                tm.CurrentEnd = displayFrameNo;
            }else{
                tm.CurrentStart = displayFrameNo.Value;
            }

            mbe.UpdateTarget();

            tms.FireMarkersChanged();

            if (tm.CurrentStart != oldCurrentStart) {
                TimelineMarkersSort(tm);
            }
        }
        #endregion

        #region HandleTCRValueChanged
        void HandleTCRValueChanged(FrameworkElement sender)
        {
            HandleTimecodeValueChanged(sender, false);
        }
        #endregion

        #region HandleCTCValueChanged
        void HandleCTCValueChanged(FrameworkElement sender)
        {
            HandleTimecodeValueChanged(sender, true);
        }
        #endregion

        #region HandleShortUpDownCancel
        /// <summary>
        /// Escape handler for the time and timecode fields. The host is refilled from its source,
        /// either a `MultiBinding` (timecode) or a plain binding (time), and edit mode ends. The
        /// marker itself is not written here.
        /// </summary>
        void HandleShortUpDownCancel(ShortUpDown sud)
        {
            if (sud == null) {
                return;
            }

            FrameworkElement parentFE = sud.FindParent<FrameworkElement>(
                (c) => { return c.Tag as string == Tag_EditElement; });
            if (parentFE == null) {
                return;
            }

            MultiBindingExpression mbe = BindingOperations.GetMultiBindingExpression(
                parentFE, FrameworkElement.DataContextProperty);
            if (mbe != null) {
                mbe.UpdateTarget();
            }
            else {
                BindingExpression be = BindingOperations.GetBindingExpression(
                    parentFE, FrameworkElement.DataContextProperty);
                if (be != null) {
                    be.UpdateTarget();
                }
            }
            FinishEditing(parentFE);
        }
        #endregion

        #region TimelineMarkersSort
        /// <summary>
        /// Re-orders `Data.Markers` through `Util.TimelineMarkersSort` and keeps the grid's
        /// selection. It does nothing when there is no series or marker list.
        /// </summary>
        private void TimelineMarkersSort(TimelineMarker tm)
        {
            if (this.Data == null) {
                return;
            }
            if(this.Data.Markers == null) {
                return;
            }
            // The selection is captured before sorting, because the reorder can change or lose the
            // grid's selected item.
            object selectedTm = null;
            if(this.DG_Markers != null) {
                selectedTm = this.DG_Markers.SelectedItem;
            }
            // The selection is cleared only when the helper reports `true`. Restoring it and
            // scrolling `tm` into view are queued on the dispatcher, so they run after the current
            // handler and the grid's reaction to the reorder.
            if(Util.TimelineMarkersSort(this.Data.Markers, tm)) {
                if (this.DG_Markers != null) {
                    this.DG_Markers.SelectedItem = null;
                }
                // The old selection is put back only if nothing else got selected in the meantime.
                // A null old selection is left null, but the moved marker is still scrolled into
                // view.
                this.Dispatcher.BeginInvoke(
                    new Action(
                        () => {
                            if (this.DG_Markers != null &&
                                this.DG_Markers.SelectedItem == null) {
                                if(selectedTm != null) {
                                    this.DG_Markers.SelectedItem = selectedTm;
                                }
                                this.DG_Markers.ScrollIntoView(tm);
                            }
                        }));
            }
        }
        #endregion

        #region IsRealLostFocus
        /// <summary>
        /// Tells whether focus really left an editor. It returns `false` while the pointer is over
        /// `sender`, or when keyboard focus is on `sender` or one of its descendants. With no
        /// focused element, or focus outside `sender`, it returns `true`.
        /// </summary>
        bool IsRealLostFocus(object sender)
        {
            FrameworkElement elt = sender as FrameworkElement;
            if (elt != null && elt.IsMouseOver) {
                return false;
            }

            FrameworkElement newElt = Keyboard.FocusedElement as FrameworkElement;
            if (newElt != null) {
                if (newElt != elt) {
                    // Moving between the four fields of a time or timecode group lands here, so
                    // the group is not committed on every field change.
                    if (newElt.FindParent<FrameworkElement>((c) => { return c == sender; }) != null) {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region finishEditing
        /// <summary>
        /// Leaves edit mode by setting `IsEditing` to `false` on the nearest `Control` host,
        /// `sender` included. Nothing happens if no such host exists.
        /// </summary>
        void FinishEditing(FrameworkElement sender)
        {
            if (sender == null) {
                return;
            }
            Control parent
                = sender.FindParentAndSelf<Control>(
                    (c) => { return c.Tag as string == Tag_EditElement; });
            if (parent != null) {
                parent.SetValue(AP_FrameworkElement.IsEditingProperty, false);
            }
        }
        #endregion

        #region EditElement_MouseDoubleClick
        /// <summary>
        /// Enters edit mode on the double-clicked host. This only sets the attached value;
        /// committing happens through the lost-focus and key handlers.
        /// </summary>
        private void EditElement_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsEditable) {
                return;
            }

            (sender as FrameworkElement).SetValue(AP_FrameworkElement.IsEditingProperty, true);

        }
        #endregion

        #region EditElement_LostFocus
        /// <summary>
        /// Ends edit mode without committing values. Commits are done by the field-specific
        /// `LostFocus` handlers.
        /// </summary>
        private void EditElement_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsEditable) {
                return;
            }
            if (!IsRealLostFocus(sender)) {
                return;
            }
            FinishEditing(sender as FrameworkElement);
        }
        #endregion

        #region EditElement_MouseDown
        private void EditElement_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsEditable) {
                return;
            }

            // Focus is set through `BeginInvoke`, so it runs after the mouse-down event has
            // finished being handled.
            FrameworkElement el = sender as FrameworkElement;
            // EditElementの背景部分をクリックしただけではフォーカスが移らない。
            // 次に編集要素にフォーカスが移った時に不都合が起こるので、強制的に移動させる。
            this.Dispatcher.BeginInvoke(
                new Action(
                    () => {
                        el.Focus();
                    })
                );
        }
        #endregion

        #region C_ShortUpDown_PreviewKeyDown
        /// <summary>
        /// The shared helper handles moving focus between fields first. Shift+Delete then clears
        /// every `ShortUpDown` under the field's logical `Parent`, i.e. the whole group. On commit,
        /// an empty group clears an end and is ignored for a start.
        /// </summary>
        private void C_ShortUpDown_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TimeOrTCRControlHelper.AutoSwitchingFocusForShortUpDown(
                sender, e);

            if (e.Key == Key.Delete && Keyboard.Modifiers == ModifierKeys.Shift) {
                FrameworkElement fe = sender as FrameworkElement;
                if (fe == null) {
                    return;
                }
                fe.Parent.FindVisualChildren<ShortUpDown>().ForEach(
                    (s) => {
                        s.Value = null;
                    });
            }
        }
        #endregion

        #region C_Time_LostFocus
        /// <summary>
        /// Commits a time editor only when focus has left the whole group.
        /// </summary>
        private void C_Time_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsRealLostFocus(sender)) {
                return;
            }

            HandleTimeValueChanged(sender as FrameworkElement);
        }
        #endregion

        #region C_Time_ShortUpDown_KeyDown
        private void C_Time_ShortUpDown_KeyDown(object sender, KeyEventArgs e)
        {
            ShortUpDown sud = sender as ShortUpDown;
            if (e.Key == Key.Escape) {
                HandleShortUpDownCancel(sud);
                return;
            }
            if (e.Key == Key.Return || e.Key == Key.Return) {
                // The field's logical `Parent` is passed as the container. It must hold all four
                // fields for the commit to happen.
                HandleTimeValueChanged(sud.Parent as FrameworkElement);
                FinishEditing(sud);
            }
        }
        #endregion

        #region C_TCR_LostFocus
        /// <summary>
        /// TCR counterpart of `C_Time_LostFocus`. It commits through `HandleTimecodeValueChanged`
        /// with `forCTC` set to false.
        /// </summary>
        private void C_TCR_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsRealLostFocus(sender)) {
                return;
            }

            HandleTCRValueChanged(sender as FrameworkElement);
        }
        #endregion

        #region C_TCR_ShortUpDown_KeyDown
        /// <summary>
        /// Escape reverts the TCR group and Enter commits it. The field's `Parent` must hold all
        /// four fields.
        /// </summary>
        private void C_TCR_ShortUpDown_KeyDown(object sender, KeyEventArgs e)
        {
            ShortUpDown sud = sender as ShortUpDown;
            if (e.Key == Key.Escape) {
                HandleShortUpDownCancel(sud);
                return;
            }
            if (e.Key == Key.Return || e.Key == Key.Return) {
                HandleTCRValueChanged(sud.Parent as FrameworkElement);
                FinishEditing(sud);
            }
        }
        #endregion

        #region C_CTC_LostFocus
        /// <summary>
        /// CTC counterpart of `C_Time_LostFocus`. It commits through `HandleTimecodeValueChanged`
        /// with `forCTC` set to true.
        /// </summary>
        private void C_CTC_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsRealLostFocus(sender)) {
                return;
            }

            HandleCTCValueChanged(sender as FrameworkElement);
        }
        #endregion

        #region C_CTC_ShortUpDown_KeyDown
        /// <summary>
        /// Escape reverts the CTC group and Enter commits it, in the same way as the TCR handler.
        /// </summary>
        private void C_CTC_ShortUpDown_KeyDown(object sender, KeyEventArgs e)
        {
            ShortUpDown sud = sender as ShortUpDown;
            if (e.Key == Key.Escape) {
                HandleShortUpDownCancel(sud);
                return;
            }
            if (e.Key == Key.Return || e.Key == Key.Return) {
                HandleCTCValueChanged(sud.Parent as FrameworkElement);
                FinishEditing(sud);
            }
        }
        #endregion

        #region DG_Markers_KeyDown
        /// <summary>
        /// Marks Enter as handled so the `DataGrid` does not act on it itself, for example by
        /// moving the current cell to the next row.
        /// </summary>
        private void DG_Markers_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return) {
                e.Handled = true;
            }
        }
        #endregion

        #region DG_Markers_SizeChanged
        /// <summary>
        /// Stretches the last visible column to fill the grid's remaining width whenever the grid's
        /// width changes.
        /// </summary>
        private void DG_Markers_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!e.WidthChanged) {
                return;
            }
            DataGrid dg = sender as DataGrid;
            if (dg == null) {
                return;
            }

            // Collapsed columns are left out, both when picking the last column and when adding up
            // the widths of the others.
            var visibleColumns =
                from c in dg.Columns
                where c.Visibility != Visibility.Collapsed
                select c;

            DataGridColumn lastColumn = visibleColumns.LastOrDefault();

            // Example: grid 600 wide, other visible columns 150 and 200, vertical scroll bar shown
            // and `VerticalScrollBarWidth` 17 gives 600 − 2 − 350 − 17 = 231 for the last column.
            double newWidth = dg.ActualWidth - 2;

            foreach (var c in visibleColumns) {
                if (c != lastColumn) {
                    newWidth -= c.ActualWidth;
                }
            }
            // The scroll bar width is taken off only while the grid's own `ScrollViewer` currently
            // shows it.
            var scrollViewer = dg.FindVisualChild<ScrollViewer>();
            if (scrollViewer != null
                    && scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible) {
                newWidth -= SystemParameters.VerticalScrollBarWidth;
            }
            lastColumn.Width = new DataGridLength(
                newWidth
            );
        }
        #endregion

        #region DataGridRow_MouseDoubleClick
        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The cell is found from the element actually clicked, so the same row handler can
            // tell a start cell from an end cell.
            DataGridCell dgc = ((DependencyObject)e.OriginalSource).FindParent<DataGridCell>();
            if (dgc == null) {
                return;
            }
            TimelineMarker tm = dgc.DataContext as TimelineMarker;
            if (tm == null) {
                return;
            }

            // Marker positions are cast to `long`, dropping any fraction; for example, 120.7 seeks
            // to 120.
            long goToFrame = (long)tm.CurrentStart;
            // A cell tagged `End` seeks to the marker's end when one is set, and otherwise to its
            // start.
            if ((string)dgc.Tag == "End") {
                if (tm.CurrentEnd != null) {
                    goToFrame = (long)tm.CurrentEnd.Value;
                }
            }
            AXPlayerController controller = AXPlayerController.Instance(null);
            // The player pauses and moves to the frame. The position is passed without the
            // display-frame conversion used by the frame-number editors.
            controller.PauseAndGoToPosition(goToFrame);
        }
        #endregion

        #region ListBoxItem_MouseDoubleClick
        /// <summary>
        /// List variant of the row double-click. It always seeks to the marker's start, truncated
        /// to a whole frame.
        /// </summary>
        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item == null) {
                return;
            }
            TimelineMarker tm = item.DataContext as TimelineMarker;
            if (tm == null) {
                return;
            }
            long goToFrame = (long)tm.CurrentStart;
            AXPlayerController controller = AXPlayerController.Instance(null);
            controller.PauseAndGoToPosition(goToFrame);
        }
        #endregion

        #region CanSave プロパティ
        /// <summary>
        /// Saving is allowed only when a series is loaded and it reports `MarkerHasChanged`.
        /// </summary>
        bool CanSave
        {
            get
            {
                if (Data == null) {
                    return false;
                }
                if (Data.MarkerHasChanged) {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region Save_Executed
        /// <summary>
        /// The check is repeated here, so executing the command directly does nothing when there
        /// are no unsaved changes.
        /// </summary>
        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!this.CanSave) {
                return;
            }

            AXPlayerController playerController = AXPlayerController.Instance(null);
            // The actual save is done by the controller's `timelineManager` for this series.
            playerController.timelineManager.TimelineSave(this.Data);
        }
        #endregion

        #region Save_CanExecute
        /// <summary>
        /// Enables or disables UI bound to the `Save` command according to `CanSave`.
        /// </summary>
        private void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanSave;
        }
        #endregion

        #region SaveAs_Executed
        /// <summary>
        /// Same guard as `Save_Executed`. The series is handed to `TimelineSaveAs` instead of
        /// `TimelineSave`.
        /// </summary>
        private void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!this.CanSave) {
                return;
            }

            AXPlayerController playerController = AXPlayerController.Instance(null);
            playerController.timelineManager.TimelineSaveAs(this.Data);
        }
        #endregion

        #region SaveAs_CanExecute
        /// <summary>
        /// `Save As` shares the `Save` rule, so it is also disabled while nothing has changed.
        /// </summary>
        private void SaveAs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanSave;
        }
        #endregion
    }
}
