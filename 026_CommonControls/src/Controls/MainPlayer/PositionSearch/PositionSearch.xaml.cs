/*
 * Lets the user jump the player to a position, entered either as hour/minute/second plus a frame
 * or millisecond part, or as a single display frame number, depending on searchMode. The
 * constructor seeds the frame number from the controller and listens to the controller so the
 * entered values follow its limits. OnApplyTemplate finds the named input parts and hooks key and
 * paste handling. Digits that would put a field out of range are blocked, a filled field passes
 * focus to the next one, and pasted time or timecode text fills all fields at once. The Search
 * command maps the mode to a search mode, calls SearchWithErrorPrompt and may then close the host
 * window.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.Video;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Transversing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using System.Windows.Input;


namespace CommonControls.Controls.MainPlayer.PositionSearch
{
    /// <summary>
    /// PositionSearch.xaml 的交互逻辑
    /// </summary>
    public partial class PositionSearch : UserControl, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Template part names looked up in OnApplyTemplate; the control template must use these
        /// names or the key, paste and focus handling is not wired to that field.
        /// </summary>
        public class ControlsName
        {
            public const string SUD_hour = "SUD_hour";
            public const string SUD_minute = "SUD_minute";
            public const string SUD_second = "SUD_second";
            public const string SUD_timeframe = "SUD_timeframe";
            public const string SUD_millisecond = "SUD_millisecond";
            public const string LUD_frame = "LUD_frame";
        }

        #region Fields
        AXPlayerController _axPlayerController;
        AXPlayerWrapper.PositionDisplayMode _searchMode;
        TimePositionData _timePosition;
        /// <summary>
        /// Display frame number used in FRAME mode; separate from TimePositionData.frame, which is
        /// the timecode frame part.
        /// </summary>
        long _frame;
        #endregion

        #region Properties
        public AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                // Reference comparison for these classes, so assigning the same instance raises no
                // change notification.
                if (Object.Equals(_axPlayerController, value))
                    return;

                _axPlayerController = value; OnPropertyChanged("axPlayerController");
            }
        }
        public AXPlayerWrapper.PositionDisplayMode searchMode
        {
            get { return _searchMode; }
            set
            {
                if (_searchMode == value)
                    return;
                _searchMode = value; OnPropertyChanged("searchMode");
            }
        }
        public TimePositionData timePosition
        {
            get { return _timePosition; }
            set
            {
                if (Object.Equals(_timePosition, value))
                    return;

                _timePosition = value; OnPropertyChanged("timePosition");
            }
        }
        public long frame
        {
            get { return _frame; }
            set
            {
                if (_frame == value)
                    return;
                _frame = value; OnPropertyChanged("frame");
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// InitializeComponent runs last, so the controller, timePosition and frame are already set
        /// when the XAML is loaded.
        /// </summary>
        public PositionSearch(AXPlayerController inAxPlayerController)
        {
            axPlayerController = inAxPlayerController;
            timePosition = new TimePositionData();
            // Starts the frame field at the value GetDisplayFrameNo(0) gives for the controller's
            // current state.
            frame = axPlayerController.GetDisplayFrameNo(0);
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Search, Search_Executed));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
            // Listening to its own notifications lets a searchMode change move focus to the
            // matching field.
            this.PropertyChanged += PositionSearch_PropertyChanged;
            this.Loaded += PositionSearch_Loaded;
            this.IsVisibleChanged += PositionSearch_IsVisibleChanged;

            axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the entered values in step with controller changes made while the dialog is open.
        /// </summary>
        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(AXPlayerController.CurrentMaxFrameNumberForTimecode):
                    // Clamps the timecode frame part when the controller's limit drops, e.g. an
                    // entered frame of 29 with a new limit of 24 becomes 24.
                    if (timePosition.frame > axPlayerController.CurrentMaxFrameNumberForTimecode)
                        timePosition.frame = axPlayerController.CurrentMaxFrameNumberForTimecode;
                    break;

                case nameof(AXPlayerController.displayFrameNoRefresh):
                    // Only raises the entered frame, never lowers it: entered 5 with
                    // GetDisplayFrameNo(0) now 10 becomes 10, while entered 50 stays 50.
                    long tempFrame = axPlayerController.GetDisplayFrameNo(0);
                    if (frame < tempFrame)
                        frame = tempFrame;
                    break;
            }
        }
        #endregion

        #region Static Fields
        /// <summary>
        /// Resource keys are created on first access and then reused, so every lookup with
        /// RK_container gets the same key object.
        /// </summary>
        private static ResourceKey _RK_container;
        private static ResourceKey _RK_container_GENERIC;

        public static ResourceKey RK_container
        {
            get { return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(PositionSearch), "RK_container")); }
        }
        public static ResourceKey RK_container_GENERIC
        {
            get { return _RK_container_GENERIC ?? (_RK_container_GENERIC = new ComponentResourceKey(typeof(PositionSearch), "RK_container_GENERIC")); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Holds the values of the time inputs, each raising PropertyChanged only on a real change.
        /// Timecode modes use frame and TIME mode uses millisecond; Search_Executed reads only the
        /// part that fits the mode.
        /// </summary>
        public class TimePositionData : INotifyPropertyChanged
        {
            private short _hour;
            private short _minute;
            private short _second;
            private short _frame;
            private short _millisecond;

            public short hour { get { return this._hour; } set { if (this._hour != value) { this._hour = value; this.OnPropertyChanged("hour"); } } }
            public short minute { get { return this._minute; } set { if (this._minute != value) { this._minute = value; this.OnPropertyChanged("minute"); } } }
            public short second { get { return this._second; } set { if (this._second != value) { this._second = value; this.OnPropertyChanged("second"); } } }
            public short frame { get { return this._frame; } set { if (this._frame != value) { this._frame = value; this.OnPropertyChanged("frame"); } } }
            public short millisecond { get { return this._millisecond; } set { if (this._millisecond != value) { this._millisecond = value; this.OnPropertyChanged("millisecond"); } } }

            #region INotifyPropertyChanged
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            /// <summary>
            /// The field: target puts NonSerialized on the event's backing field, so subscribers
            /// are not serialized with the data.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            #endregion
        }

        /// <summary>
        /// Template parts found in OnApplyTemplate; any of them stays null when the template lacks
        /// that name.
        /// </summary>
        FrameworkElement FE_hour;
        FrameworkElement FE_minute;
        FrameworkElement FE_second;
        FrameworkElement FE_timeframe;
        FrameworkElement FE_millisecond;
        FrameworkElement FE_frame;

        /// <summary>
        /// Each named part that exists gets the key and paste handlers; parts that are not found
        /// are skipped.
        /// </summary>
        public override void OnApplyTemplate()
        {
            FE_hour = this.GetTemplateChild(ControlsName.SUD_hour) as FrameworkElement;
            if (FE_hour != null)
                AttachEvent(FE_hour);

            FE_minute = this.GetTemplateChild(ControlsName.SUD_minute) as FrameworkElement;
            if (FE_minute != null)
                AttachEvent(FE_minute);

            FE_second = this.GetTemplateChild(ControlsName.SUD_second) as FrameworkElement;
            if (FE_second != null)
                AttachEvent(FE_second);

            FE_timeframe = this.GetTemplateChild(ControlsName.SUD_timeframe) as FrameworkElement;
            if (FE_timeframe != null)
                AttachEvent(FE_timeframe);

            FE_millisecond = this.GetTemplateChild(ControlsName.SUD_millisecond) as FrameworkElement;
            if (FE_millisecond != null)
                AttachEvent(FE_millisecond);

            FE_frame = this.GetTemplateChild(ControlsName.LUD_frame) as FrameworkElement;
            if (FE_frame != null)
                AttachEvent(FE_frame);

            base.OnApplyTemplate();
        }
        /// <summary>
        /// Removing each handler before adding it keeps exactly one of each, even when the template
        /// is applied more than once.
        /// </summary>
        private void AttachEvent(FrameworkElement fe)
        {
            fe.PreviewKeyDown -= c_PreviewKeyDown;
            fe.PreviewKeyDown += c_PreviewKeyDown;
            DataObject.RemovePastingHandler(fe, c_Paste); // be sure this event was added only once.
            DataObject.AddPastingHandler(fe, c_Paste);
        }
        /// <summary>
        /// Pasted text that parses as a whole time in TIME mode, or as a timecode in TCR or CTC
        /// mode, fills all parts at once. The paste is then cancelled so the raw text does not also
        /// land in the single field. Text that does not parse, and any paste in FRAME mode, goes
        /// through as a normal paste.
        /// </summary>
        private void c_Paste(object sender, DataObjectPastingEventArgs e)
        {
            string strPastedText = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
            if (strPastedText.IsNullOrEmpty())
                return;

            if (searchMode == AXPlayerWrapper.PositionDisplayMode.TIME)
            {
                var td = TimeData.ParseFromString(strPastedText);
                if (td != null)
                {
                    var tpd = new TimePositionData();
                    tpd.hour = (short)td.hours;
                    tpd.minute = (short)td.minutes;
                    tpd.second = (short)td.seconds;
                    tpd.millisecond = (short)td.fractionalSeconds;
                    // A new instance replaces timePosition, raising one timePosition change
                    // instead of edits to the old object; the part not parsed in this mode (frame
                    // here) is 0.
                    timePosition = tpd;
                    e.CancelCommand();
                }
            }
            else if(searchMode == AXPlayerWrapper.PositionDisplayMode.TCR || searchMode == AXPlayerWrapper.PositionDisplayMode.CTC)
            {
                var tc = TimecodeData.ParseFromString(strPastedText);
                if (tc != null)
                {
                    var tpd = new TimePositionData();
                    tpd.hour = (short)tc.hours;
                    tpd.minute = (short)tc.minutes;
                    tpd.second = (short)tc.seconds;
                    tpd.frame = (short)tc.frames;
                    timePosition = tpd;
                    e.CancelCommand();
                }
            }
        }
        /// <summary>
        /// Hooked by c_PreviewKeyDown only when a digit fills its field. At that key's release it
        /// queues the move to the next field, so focus moves after the key-down that typed the
        /// digit. It then unhooks itself, so it runs once per filled field.
        /// </summary>
        private void c_KeyUp(object sender, KeyEventArgs e)
        {
            var fe = (FrameworkElement)sender;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                SwitchFocusForTimePositionDataControl(fe);
            }));
            fe.KeyUp -= c_KeyUp;
        }
        /// <summary>
        /// Filters keys before the up-down control handles them, both to block out-of-range digits
        /// and to arm the focus move.
        /// </summary>
        private void c_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // refer to http://stackoverflow.com/questions/2848210/wpf-how-to-capture-numeric-keys-in-addition-to-numpad-numeric-keys     

            Key key = e.Key;
            // Decimal points are always swallowed, so the fields take whole numbers only.
            if (key == Key.Decimal || key == Key.OemPeriod)
                e.Handled = true;
            else if ((key >= Key.D0 && key <= Key.D9)
                || (key >= Key.NumPad0 && key <= Key.NumPad9))
            {
                var digit = key.GetNumericValue(); // This is no culture info in this numeber!!

                if (digit == null)
                    return;

                // The range check and focus move apply only to ShortUpDown senders; digits
                // reaching other field types pass through unchecked here.
                var updown = sender as ShortUpDown;
                if (updown != null)
                {
                    string str = updown.Text; // The value itself ignores the current selection, so the text is used
                    var tb = updown.FindVisualChild<WatermarkTextBox>();
                    // Builds the text the field would hold after this key. Without a selection the
                    // digit is inserted at the caret, so "4" with the caret at the end and key 5
                    // gives "45". With a selection the digit replaces it, so "45" with "4"
                    // selected and key 1 gives "15".
                    if (tb.SelectionLength == 0)
                        str = str.Insert(tb.SelectionStart, digit.ToString());
                    else
                        str = str.Remove(tb.SelectionStart, tb.SelectionLength).Insert(tb.SelectionStart, digit.ToString());

                    decimal possibleValue;
                    try
                    {
                        possibleValue = Convert.ToDecimal(str); // No string here belongs to any culture info. So using ToDecimal instead ToDecimal(str, CultureInfo.CurrentCulture)

                        // Blocks the key when the result leaves the field's range, e.g. a minute
                        // maximum of 59 rejects "6" followed by 5 (65). A null Minimum or Maximum
                        // sets no bound, since lifted comparisons with null are false.
                        if (possibleValue > updown.Maximum || possibleValue < updown.Minimum)
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        // Text that cannot be read as a number also blocks the key.
                        e.Handled = true;
                        return;
                    }

                    // Once the text has as many characters as the digits of Maximum, e.g. "23" for
                    // an hour maximum of 23, the field is full and c_KeyUp is hooked to advance
                    // focus.
                    int currentLengh = str.Length;
                    int possibleLenghh = ((int)updown.Maximum.Value).GetDigitCount();

                    if (currentLengh >= possibleLenghh)
                        updown.KeyUp += c_KeyUp;
                }
            }
        }
        /// <summary>
        /// Resets focus to the first field for the mode whenever IsVisible changes while the
        /// Visibility property is Visible, e.g. when the dialog is shown again.
        /// </summary>
        private void PositionSearch_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Visibility == Visibility.Visible)
                SetFocusWhenSearchModeChanged();
        }

        private void PositionSearch_Loaded(object sender, RoutedEventArgs e)
        {
            SetFocusWhenSearchModeChanged();
        }
        private void PositionSearch_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(searchMode):
                    SetFocusWhenSearchModeChanged();
                    break;
            }
        }

        /// <summary>
        /// Closes the window that hosts this control; when it is not inside a window nothing
        /// happens.
        /// </summary>
        void Close()
        {
            var win = Window.GetWindow(this);
            if (win != null)
                win.Close();
        }
        /// <summary>
        /// Focus order is hour, minute, second, then millisecond in TIME mode or the timecode frame
        /// part in other modes; the last part has no successor.
        /// </summary>
        private void SwitchFocusForTimePositionDataControl(FrameworkElement fe)
        {
            if (fe == FE_hour)
                FE_minute.Focus();
            else if (fe == FE_minute)
                FE_second.Focus();
            else if (fe == FE_second)
            {
                if (searchMode == AXPlayerWrapper.PositionDisplayMode.TIME)
                    FE_millisecond.Focus();
                else
                    FE_timeframe.Focus();
            }
        }
        /// <summary>
        /// Focus is queued on the dispatcher so it runs after the current load, visibility or
        /// property-change work. FRAME mode focuses the frame-number field and every other mode the
        /// hour field.
        /// </summary>
        private void SetFocusWhenSearchModeChanged()
        {
            if (searchMode == AXPlayerWrapper.PositionDisplayMode.FRAME)
            {
                if (FE_frame != null)
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        FE_frame.Focus();
                    }));
            }
            else
            {
                if(FE_hour != null)
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        FE_hour.Focus();
                    }));
            }
        }
        /// <summary>
        /// Copies the entered parts into locals, adjusts them for the mode, then makes a single
        /// SearchWithErrorPrompt call.
        /// </summary>
        internal void Search_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            short hour = timePosition.hour;
            short minute = timePosition.minute;
            short second = timePosition.second;
            short frame = timePosition.frame;
            long timelineFrameNo = 0;

            // TCR is the default, so a mode not listed below searches as TCR with the entered
            // timecode.
            AXPlayerWrapper.SearchTC_Mode mode = AXPlayerWrapper.SearchTC_Mode.TCR_NON_BLOCKING;

            switch (searchMode)
            {
                case AXPlayerWrapper.PositionDisplayMode.CTC:
                    mode = AXPlayerWrapper.SearchTC_Mode.CTC_NON_BLOCKING;
                    break;

                case AXPlayerWrapper.PositionDisplayMode.TCR:
                    mode = AXPlayerWrapper.SearchTC_Mode.TCR_NON_BLOCKING;
                    break;

                case AXPlayerWrapper.PositionDisplayMode.TIME:
                    mode = AXPlayerWrapper.SearchTC_Mode.TIME_NON_BLOCKING;
                    // TIME mode passes milliseconds through the frame argument.
                    frame = timePosition.millisecond;
                    break;

                case AXPlayerWrapper.PositionDisplayMode.FRAME:
                    mode = AXPlayerWrapper.SearchTC_Mode.FRAME;
                    // FRAME mode zeroes the time parts and instead passes the timeline frame
                    // converted from the display frame number. this.frame is the property, because
                    // the local frame hides it.
                    frame = hour = minute = second = 0;
                    timelineFrameNo = axPlayerController.GetFrameNoFromDisplayFrameNo(this.frame);
                    break;
            }
            axPlayerController.SearchWithErrorPrompt(hour, minute, second, frame, mode, timelineFrameNo);

            // The dialog stays open for another search unless the general setting asks to close
            // it.
            if (AppSettingsManager.Instance.data.general.closeDialogAfterSearchTimecode)
                this.Close();

            e.Handled = true;
        }
        /// <summary>
        /// Closes the host window without searching.
        /// </summary>
        internal void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
