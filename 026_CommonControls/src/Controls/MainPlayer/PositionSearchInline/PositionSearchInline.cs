/*
 * Lets the user type or paste a seek position in one of four display modes (frame number, two
 * timecode modes, or clock time) and sends it to the bound AXPlayerController. Setting IsInEdit to
 * true runs StartSearch. StartSearch parses EditText into timePosition or frame and installs a
 * system-wide mouse and keyboard hook. Return in a field calls FinishSearch, which seeks and then
 * exits. Escape anywhere, a click outside the enclosing Viewbox, or losing focus in the search box
 * exits without seeking. ExitSearch removes the hook, clears IsInEdit and queues focus back to the
 * parent PlayerControl, while OnApplyTemplate wires key and paste handlers onto the named template
 * fields.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Util.UI;
using CommonControls.Controls.MainPlayer.PlayerControl;
using Gma.System.MouseKeyHook;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Transversing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using IXVELIO.Object;
using IXVELIO.Video;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;

namespace CommonControls.Controls.MainPlayer.PositionSearchInline
{
    /// <summary>
    /// PositionSearchInline.xaml 的交互逻辑
    /// </summary>
    public partial class PositionSearchInline : UserControl, INotifyPropertyChanged
    {
        #region basic info
        /// <summary>
        /// Names of the template parts looked up in OnApplyTemplate; the XAML must use these exact
        /// names or the matching FE_ field stays null.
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

        /// <summary>
        /// System-wide input hook, non-null only between AttachEditHandlers and DetachEditHandlers;
        /// it receives clicks and keys made outside this window too.
        /// </summary>
        private IKeyboardMouseEvents globalHook;

        /// <summary>
        /// Template parts resolved in OnApplyTemplate; each stays null until then, and stays null
        /// when the template has no part of that name.
        /// </summary>
        private FrameworkElement FE_hour;
        private FrameworkElement FE_minute;
        private FrameworkElement FE_second;
        private FrameworkElement FE_timeframe;
        private FrameworkElement FE_millisecond;
        private FrameworkElement FE_frame;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region axPlayerController

        /// <summary>
        /// Runs for every change of the dependency property, including bindings that bypass the CLR
        /// setter, so the old controller is unhooked and the new one hooked here rather than in the
        /// setter.
        /// </summary>
        private static void axPlayerControllerPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var control = (PositionSearchInline)element;
            control.HandlerAXPlayerControllerChanged(e.OldValue as AXPlayerController);
            control.OnPropertyChanged("axPlayerController");
        }

        public static readonly DependencyProperty axPlayerControllerProperty =
            DependencyProperty.Register
            (
                "axPlayerController",
                typeof(AXPlayerController),
                typeof(PositionSearchInline),
                new PropertyMetadata(null, axPlayerControllerPropertyChanged)
            );

        public AXPlayerController axPlayerController
        {
            get { return (AXPlayerController)GetValue(axPlayerControllerProperty); }
            set
            {
                // PropertyChanged is raised here as well as in the change callback, so a change
                // made through this setter notifies twice.
                if (Object.Equals(this.axPlayerController, value)) return;
                SetValue(axPlayerControllerProperty, value);
                OnPropertyChanged("axPlayerController");
            }
        }

        #endregion

        #region IsInEdit

        /// <summary>
        /// Drives the edit session: true starts it, false ends it. When StartSearch or ExitSearch
        /// is called directly, its own IsInEdit assignment re-enters here and runs that method a
        /// second time; the setter's equality check stops the chain there.
        /// </summary>
        private static void OnIsInEditChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as PositionSearchInline;

            if (control == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                control.StartSearch();
            }
            else
            {
                control.ExitSearch();
            }
        }

        public static readonly DependencyProperty IsInEditProperty = DependencyProperty.Register(
            "IsInEdit",
            typeof(bool), typeof(PositionSearchInline), new UIPropertyMetadata(false, OnIsInEditChanged)
        );

        /// <summary>
        /// Setting it true parses EditText and installs the global hook; setting it false removes
        /// the hook and hands focus back to the player.
        /// </summary>
        public bool IsInEdit
        {
            get { return (bool)GetValue(IsInEditProperty); }
            set
            {
                if (IsInEdit == value)
                {
                    return;
                }

                SetValue(IsInEditProperty, value);
                OnPropertyChanged("IsInEdit");
            }
        }

        #endregion

        #region SearchMode

        /// <summary>
        /// Re-parses EditText under the new mode, so switching modes while text is present refills
        /// timePosition or frame from the same text.
        /// </summary>
        private static void OnSearchModChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as PositionSearchInline;

            if (control == null)
            {
                return;
            }

            control.UpdateSearchData();
        }

        /// <summary>
        /// No default value is given, so the mode starts as the enum's zero value.
        /// </summary>
        public static readonly DependencyProperty SearchModeProperty = DependencyProperty.Register(
           "SearchMode",
            typeof(AXPlayerWrapper.PositionDisplayMode), typeof(PositionSearchInline), new UIPropertyMetadata(OnSearchModChanged)
       );

        public AXPlayerWrapper.PositionDisplayMode SearchMode
        {
            get { return (AXPlayerWrapper.PositionDisplayMode)GetValue(SearchModeProperty); }
            // Only changes made through this setter raise PropertyChanged for SearchMode, which
            // PositionSearch_PropertyChanged uses to move focus; a binding that sets the
            // dependency property directly re-parses the text but does not move focus.
            set
            {
                if (SearchMode == value)
                {
                    return;
                }

                SetValue(SearchModeProperty, value);
                OnPropertyChanged("SearchMode");
            }
        }

        #endregion

        #region EditText

        public static readonly DependencyProperty EditTextProperty = DependencyProperty.Register(
            "EditText",
            typeof(string), typeof(PositionSearchInline), new UIPropertyMetadata(null)
        );

        /// <summary>
        /// Raw text the session starts from; only UpdateSearchData reads it, so changing it later
        /// has no effect until StartSearch runs or SearchMode changes.
        /// </summary>
        public string EditText
        {
            get { return (string)GetValue(EditTextProperty); }
            set
            {
                if (string.Equals(this.EditText, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(EditTextProperty, value);
                OnPropertyChanged("EditText");
            }
        }
        #endregion

        #region timePosition

        /// <summary>
        /// Holds the parsed parts of a time position; frame is filled in TCR and CTC modes and
        /// millisecond in TIME mode, the other staying 0. Each setter raises PropertyChanged only
        /// when the value really changes.
        /// </summary>
        public class TimePositionData : INotifyPropertyChanged
        {
            private short _hour = 0;
            private short _minute = 0;
            private short _second = 0;
            private short _frame = 0;
            private short  _millisecond = 0;

            public short hour
            {
                get { return this._hour; }
                set
                {
                    if (this._hour == value)
                    {
                        return;
                    }
                    this._hour = value;
                    OnPropertyChanged("hour");
                }
            }

            public short minute
            {
                get { return this._minute; }
                set
                {
                    if (this._minute == value)
                    {
                        return;
                    }
                    this._minute = value;
                    OnPropertyChanged("minute");
                }
            }

            public short second
            {
                get { return this._second; }
                set
                {
                    if (this._second == value)
                    {
                        return;
                    }
                    this._second = value;
                    OnPropertyChanged("second");
                }
            }

            public short frame
            {
                get { return this._frame; }
                set
                {
                    if (this._frame == value)
                    {
                        return;
                    }
                    this._frame = value;
                    OnPropertyChanged("frame");
                }
            }

            public short millisecond
            {
                get { return this._millisecond; }
                set
                {
                    if (this._millisecond == value)
                    {
                        return;
                    }
                    this._millisecond = value;
                    OnPropertyChanged("millisecond");
                }
            }

            #region INotifyPropertyChanged 成员

            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion
        }

        private TimePositionData _timePosition;
        /// <summary>
        /// The parsers replace this object whole rather than editing it in place; TimePositionData
        /// does not override Equals, so this check compares references and a new instance always
        /// raises PropertyChanged.
        /// </summary>
        public TimePositionData timePosition
        {
            get { return this._timePosition; }
            set
            {
                if (Object.Equals(this._timePosition, value))
                {
                    return;
                }
                this._timePosition = value;
                OnPropertyChanged("timePosition");
            }
        }
        #endregion

        #region frame

        private long _frame;
        /// <summary>
        /// Frame number as displayed, used in FRAME mode; Search converts it to a playback frame
        /// number through the controller before seeking.
        /// </summary>
        public long frame
        {
            get { return this._frame; }
            set
            {
                if (this._frame == value)
                {
                    return;
                }
                this._frame = value;
                OnPropertyChanged("frame");
            }
        }

        #endregion

        #region SearchText

        private string _SearchText;
        public string SearchText
        {
            get { return _SearchText; }
            set
            {
                if (String.Equals(this._SearchText, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._SearchText = value;
                OnPropertyChanged("SearchText");
            }
        }
        #endregion

        /// <summary>
        /// Yields all six template parts in a fixed order, including ones still null, so callers
        /// must skip nulls.
        /// </summary>
        IEnumerable<FrameworkElement> AllControls
        {
            get
            {
                yield return FE_hour;
                yield return FE_minute;
                yield return FE_second;
                yield return FE_timeframe;
                yield return FE_millisecond;
                yield return FE_frame;
            }
        }

        public PositionSearchInline()
        {
            // Created before InitializeComponent so bindings to its parts resolve to an object
            // from the start.
            this.timePosition = new TimePositionData();
            this.IsVisibleChanged += PositionSearch_IsVisibleChanged;
            // Hooked here: XAML cannot name this class's PropertyChanged on its UserControl root.
            this.PropertyChanged += PositionSearch_PropertyChanged;
            InitializeComponent();
        }

        #region handle axPlayerController

        /// <summary>
        /// Removing before adding means the handler is never attached twice to the same controller.
        /// </summary>
        private void HandlerAXPlayerControllerChanged(AXPlayerController previousAXPlayerController)
        {
            // unbinding
            if (previousAXPlayerController != null)
            {
                previousAXPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            }

            if (this.axPlayerController == null)
            {
                return;
            }

            this.axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            this.axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
        }

        /// <summary>
        /// Keeps the frame part within the controller's timecode frame limit when that limit
        /// changes: with frame 29 and a new maximum of 24, frame becomes 24; lower frames are left
        /// alone.
        /// </summary>
        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentMaxFrameNumberForTimecode")
            {
                if (this.timePosition.frame > this.axPlayerController.CurrentMaxFrameNumberForTimecode)
                {
                    this.timePosition.frame = this.axPlayerController.CurrentMaxFrameNumberForTimecode;
                }
            }
        }

        #endregion

        #region OnApplyTemplate

        /// <summary>
        /// Resolves each named part and wires key and paste handlers on it; parts missing from the
        /// template are skipped.
        /// </summary>
        public override void OnApplyTemplate()
        {
            FE_hour = GetTemplateChild(ControlsName.SUD_hour) as FrameworkElement;
            if (FE_hour != null)
            {
                AttachEvent(FE_hour);
            }


            FE_minute = GetTemplateChild(ControlsName.SUD_minute) as FrameworkElement;
            if (FE_minute != null)
            {
                AttachEvent(FE_minute);
            }

            FE_second = GetTemplateChild(ControlsName.SUD_second) as FrameworkElement;
            if (FE_second != null)
            {
                AttachEvent(FE_second);
            }

            FE_timeframe = GetTemplateChild(ControlsName.SUD_timeframe) as FrameworkElement;
            if (FE_timeframe != null)
            {
                AttachEvent(FE_timeframe);
            }

            FE_millisecond = GetTemplateChild(ControlsName.SUD_millisecond) as FrameworkElement;
            if (FE_millisecond != null)
            {
                AttachEvent(FE_millisecond);
            }

            FE_frame = GetTemplateChild(ControlsName.LUD_frame) as FrameworkElement;
            if (FE_frame != null)
            {
                AttachEvent(FE_frame);
            }

            base.OnApplyTemplate();
        }

        #endregion

        #region search

        /// <summary>
        /// Fills the current mode's data from EditText, and unparseable text leaves the previous
        /// frame or timePosition unchanged. Example: in FRAME mode "120" sets frame to 120, while
        /// "abc" fails TryParse and frame keeps its old value.
        /// </summary>
        public void UpdateSearchData()
        {
            if (SearchMode == AXPlayerWrapper.PositionDisplayMode.FRAME)
            {
                Int64 newFrame = -1;


                if (Int64.TryParse(EditText, out newFrame))
                {
                    this.frame = newFrame;
                }

                return;
            }
            else if (SearchMode == AXPlayerWrapper.PositionDisplayMode.TCR || SearchMode == AXPlayerWrapper.PositionDisplayMode.CTC)
            {
                // TCR and CTC share the timecode parser; the new TimePositionData leaves
                // millisecond at 0.
                var timeInfoData = TimecodeData.ParseFromString(EditText);

                if (timeInfoData != null)
                {
                    TimePositionData newTimePosition = new TimePositionData();
                    newTimePosition.hour = (short)timeInfoData.hours;
                    newTimePosition.minute = (short)timeInfoData.minutes;
                    newTimePosition.second = (short)timeInfoData.seconds;
                    newTimePosition.frame = (short)timeInfoData.frames;

                    this.timePosition = newTimePosition;
                }

                return;
            }
            else if (SearchMode == AXPlayerWrapper.PositionDisplayMode.TIME)
            {
                // TIME mode stores fractionalSeconds in millisecond and leaves frame at 0.
                var timeInfoData = TimeData.ParseFromString(EditText);

                if (timeInfoData != null)
                {
                    TimePositionData newTimePosition = new TimePositionData();
                    newTimePosition.hour = (short)timeInfoData.hours;
                    newTimePosition.minute = (short)timeInfoData.minutes;
                    newTimePosition.second = (short)timeInfoData.seconds;
                    newTimePosition.millisecond = (short)timeInfoData.fractionalSeconds;

                    this.timePosition = newTimePosition;
                }
            }

        }

        /// <summary>
        /// Removing before adding keeps one key handler and one paste handler per element, however
        /// often the template is applied.
        /// </summary>
        private void AttachEvent(FrameworkElement fe)
        {
            fe.PreviewKeyDown -= c_PreviewKeyDown;
            fe.PreviewKeyDown += c_PreviewKeyDown;

            DataObject.RemovePastingHandler(fe, c_Paste);
            DataObject.AddPastingHandler(fe, c_Paste);
        }

        /// <summary>
        /// When the clipboard text parses as a whole position for the current mode, all parts are
        /// filled at once. The paste is then cancelled so the raw text never lands in the single
        /// field. Text that fails to parse, and any paste in FRAME mode, is pasted normally.
        /// </summary>
        private void c_Paste(object sender, DataObjectPastingEventArgs e)
        {
            // Null when the clipboard holds no Unicode text.
            string clipboardText = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;

            if (StringExtensions.IsNullOrEmpty(clipboardText))
            {
                return;
            }

            if (SearchMode == AXPlayerWrapper.PositionDisplayMode.TIME)
            {
                var timeInfoData = TimeData.ParseFromString(clipboardText);

                if (timeInfoData != null)
                {
                    TimePositionData newTimePosition = new TimePositionData();
                    newTimePosition.hour = (short)timeInfoData.hours;
                    newTimePosition.minute = (short)timeInfoData.minutes;
                    newTimePosition.second = (short)timeInfoData.seconds;
                    newTimePosition.millisecond = (short)timeInfoData.fractionalSeconds;

                    this.timePosition = newTimePosition;

                    e.CancelCommand();
                }
            }
            else if (SearchMode == AXPlayerWrapper.PositionDisplayMode.TCR || SearchMode == AXPlayerWrapper.PositionDisplayMode.CTC)
            {
                var timeInfoData = TimecodeData.ParseFromString(clipboardText);

                if (timeInfoData != null)
                {
                    TimePositionData newTimePosition = new TimePositionData();
                    newTimePosition.hour = (short)timeInfoData.hours;
                    newTimePosition.minute = (short)timeInfoData.minutes;
                    newTimePosition.second = (short)timeInfoData.seconds;
                    newTimePosition.frame = (short)timeInfoData.frames;

                    this.timePosition = newTimePosition;

                    e.CancelCommand();
                }
            }
        }

        /// <summary>
        /// Callback handed to TimeOrTCRControlHelper by c_PreviewKeyDown; it moves focus to the
        /// next field.
        /// </summary>
        private void c_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var fe = sender as FrameworkElement;

            // update after the event handler, so that the value can be correctly updated already
            Application.Current.Dispatcher.BeginInvoke(new Action
            (
                () =>
                {
                    SwitchFocusForTimePositionDataControl(fe);
                }
            ));
        }

        void c_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The helper sees the key first; only keys it does not take are checked for Return.
            if (TimeOrTCRControlHelper.AutoSwitchingFocusForShortUpDown(sender, e, c_KeyUp))
            {
                return;
            }

            // Key.Return and Key.Enter are the same WPF key value, so this matches
            // MTB_Search_PreviewKeyDown.
            if (e.Key == Key.Return)
            {
                FinishSearch();
                return;
            }
        }

        /// <summary>
        /// A click on an open context menu of any field must not end the session, so
        /// GlobalHook_MouseDown checks this first.
        /// </summary>
        private bool IsContextMenuOpened()
        {
            return AllControls.Any(c => c != null && c.ContextMenu != null && c.ContextMenu.IsOpen);
        }

        /// <summary>
        /// Ends the session when a click anywhere on screen falls outside the enclosing Viewbox.
        /// The hook reports positions in device pixels, so the Viewbox's top-left comes from
        /// PointToScreen. Its size is scaled from device-independent units by the DPI factor.
        /// </summary>
        void GlobalHook_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (IsContextMenuOpened())
            {
                return;
            }

            var re = this.FindParent<Viewbox>();
            var tl = re.PointToScreen(new Point(0, 0));
            var presentationSource = System.Windows.PresentationSource.FromVisual(re);
            // Example: at 150% scaling M11 is 1.5, so dpiX is 144 and a Viewbox 200 units wide
            // spans 300 pixels.
            double dpiX = 96.0 * presentationSource.CompositionTarget.TransformToDevice.M11;
            double dpiY = 96.0 * presentationSource.CompositionTarget.TransformToDevice.M22;
            var w = re.ActualWidth * dpiX / 96;
            var h = re.ActualHeight * dpiY / 96;
            var mpx = e.X;
            var mpy = e.Y;
            // A point exactly on the edge counts as inside.
            if (mpx < tl.X || mpx > tl.X + w || mpy < tl.Y || mpy > tl.Y + h)
            {
                ExitSearch();
            }
        }

        void GlobalHook_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Escape ends the session without seeking even when another window has focus, because
            // the hook is system-wide.
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                ExitSearch();
                e.Handled = true;
            }
        }

        void PositionSearch_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reads the Visibility property rather than the new IsVisible value in the event, so
            // focus is queued whenever Visibility is Visible at that moment.
            if (Visibility == Visibility.Visible)
            {
                SetFocusWhenSearchModeChanged();
            }
        }

        void PositionSearch_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SearchMode")
            {
                SetFocusWhenSearchModeChanged();
            }
        }

        void AttachEditHandlers()
        {
            // Each call stores a fresh hook in globalHook; StartSearch detaches first so an
            // earlier hook is not left running.
            globalHook = Hook.GlobalEvents();
            globalHook.MouseDown += GlobalHook_MouseDown;
            globalHook.KeyDown += GlobalHook_KeyDown;
        }

        void DetachEditHandlers()
        {
            // Does nothing when no hook exists; otherwise unsubscribes, disposes and clears the
            // hook so global events stop.
            if (globalHook != null)
            {
                globalHook.MouseDown -= GlobalHook_MouseDown;
                globalHook.KeyDown -= GlobalHook_KeyDown;
                globalHook.Dispose();
                globalHook = null;
            }
        }

        /// <summary>
        /// Ends the session without seeking. Focus goes back to the parent PlayerControl through
        /// the dispatcher, after the current input event finishes; with no PlayerControl ancestor
        /// nothing is refocused.
        /// </summary>
        void ExitSearch()
        {
            DetachEditHandlers();
            IsInEdit = false;

            var playerControl = this.FindParent<PlayerControl.PlayerControl>();

            if (playerControl != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    playerControl.RestoreFocus();
                }));
            }
        }

        /// <summary>
        /// Builds the seek call from the current mode and passes hour, minute, second and endFrame
        /// straight to SearchWithErrorPrompt. TIME mode reuses the endFrame slot for milliseconds.
        /// FRAME mode zeros the time parts and passes the converted frame number instead. A mode
        /// outside these four cases keeps the TCR defaults.
        /// </summary>
        void Search()
        {
            var hour = timePosition.hour;
            var minute = timePosition.minute;
            var second = timePosition.second;
            var endFrame = timePosition.frame;

            long playFrameNo = 0;

            var searchType = SearchTC_Mode.TCR_NON_BLOCKING;

            switch (SearchMode)
            {
                case AXPlayerWrapper.PositionDisplayMode.CTC:
                    {
                        searchType = SearchTC_Mode.CTC_NON_BLOCKING;
                        break;
                    }
                case AXPlayerWrapper.PositionDisplayMode.TCR:
                    {
                        searchType = SearchTC_Mode.TCR_NON_BLOCKING;
                        break;
                    }

                // Example: 01:02:03 with 450 ms is sent as 1, 2, 3, 450 with TIME_NON_BLOCKING and
                // playFrameNo 0.
                case AXPlayerWrapper.PositionDisplayMode.TIME:
                    {
                        searchType = SearchTC_Mode.TIME_NON_BLOCKING;
                        endFrame = timePosition.millisecond;
                        break;
                    }

                case AXPlayerWrapper.PositionDisplayMode.FRAME:
                    {
                        searchType = SearchTC_Mode.FRAME;
                        hour = minute = second = endFrame = 0;
                        playFrameNo = this.axPlayerController.GetFrameNoFromDisplayFrameNo(this.frame);

                        break;
                    }
            }

            axPlayerController.SearchWithErrorPrompt(hour, minute, second, endFrame, searchType, playFrameNo);
        }

        /// <summary>
        /// Moves focus one field forward: hour to minute, minute to second, then second to
        /// millisecond in TIME mode or to the frame field otherwise. The last field and the
        /// frame-number field have no successor, so focus stays put.
        /// </summary>
        private void SwitchFocusForTimePositionDataControl(FrameworkElement fe)
        {
            if (fe == FE_hour)
            {
                FE_minute.Focus();
            }
            else if (fe == FE_minute)
            {
                FE_second.Focus();
            }
            else if (fe == FE_second)
            {
                if (SearchMode == AXPlayerWrapper.PositionDisplayMode.TIME)
                {
                    FE_millisecond.Focus();
                }
                else
                {
                    FE_timeframe.Focus();
                }
            }
        }

        /// <summary>
        /// Focus is queued on the dispatcher rather than set at once, so it runs after the current
        /// visibility or property change has been handled. FRAME mode starts in the frame-number
        /// field and every other mode in the hour field.
        /// </summary>
        private void SetFocusWhenSearchModeChanged()
        {
            if (SearchMode == AXPlayerWrapper.PositionDisplayMode.FRAME)
            {
                if (FE_frame != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(
                        new Action
                        (
                            () =>
                            {
                                FE_frame.Focus();
                            }
                        )
                    );
                }
            }
            else
            {
                if (FE_hour != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(
                        new Action
                        (
                            () =>
                            {
                                FE_hour.Focus();
                            }
                        )
                    );
                }
            }
        }

        /// <summary>
        /// Order matters: the data is parsed first so the fields show the text being edited, and
        /// the old hook is removed before a new one is made so only one exists. IsInEdit is set
        /// last.
        /// </summary>
        public void StartSearch()
        {
            UpdateSearchData();
            DetachEditHandlers();
            AttachEditHandlers();
            IsInEdit = true;
        }

        /// <summary>
        /// Seeks before exiting, so Search reads the values still held in the fields.
        /// </summary>
        public void FinishSearch()
        {
            Search();
            ExitSearch();
        }

        /// <summary>
        /// Ends the session with no seek.
        /// </summary>
        public void CancelSearch()
        {
            ExitSearch();
        }

        #endregion

        #region UI events

        private void MTB_Search_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits and is marked handled so it goes no further.
            if (e.Key == Key.Enter)
            {
                FinishSearch();
                e.Handled = true;
            }
        }

        private void MTB_Search_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the search box ends the session without seeking.
            ExitSearch();
            e.Handled = true;
        }

        #endregion
    }
}
