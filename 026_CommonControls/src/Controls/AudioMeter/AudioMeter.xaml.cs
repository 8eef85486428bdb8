/*
 * Drives a WPF multi-channel level meter. An input collection of Channel objects (Data) is
 * mirrored into MeterChannel objects (_Data), sorted by channel number and limited to a window of
 * channel numbers. Each meter adds a held display level and a peak marker, and both fall back over
 * time. PrepareData builds and refreshes that mirror when Data is replaced, and it starts one 5 ms
 * System.Timers.Timer while any meter still shows a level. Each tick is posted to the application
 * dispatcher, where every meter's hold and step counters are counted down, and DoReRender toggles
 * ReRender so bound views redraw.
 */
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CommonControls.Controls.AudioMeter
{
    /// <summary>
    /// AudioMeter.xaml 的互動邏輯
    /// </summary>
    public partial class AudioMeter : UserControl , System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Both commands can execute only while ShowPeak and EnableManualPeakHold are both true,
        /// that is, only while peaks are held and not decaying on their own.
        /// </summary>
        public class Commands
        {
            /// <summary>
            /// The command parameter must be the MeterChannel to reset; any other parameter makes
            /// the handler do nothing.
            /// </summary>
            public static readonly RoutedUICommand ResetPeakValue = new RoutedUICommand(
                    "Reset Peak Value",
                    "ResetPeakValue",
                    typeof(AudioMeter)
                );

            /// <summary>
            /// Clears the peak of every meter in _Data and then requests a redraw.
            /// </summary>
            public static readonly RoutedUICommand ResetAllPeakValue = new RoutedUICommand(
                    "Reset All Peak Value",
                    "ResetAllPeakValue",
                    typeof(AudioMeter)
                );
        }

        /// <summary>
        /// Interval is in milliseconds and the other four are counts of timer ticks. At 5 ms per
        /// tick, a new level is held 3 ticks (15 ms) and then falls by 1 every 2 ticks (10 ms). A
        /// new peak is held 40 ticks (200 ms) and then falls by 1 every 5 ticks (25 ms). These are
        /// nominal times, since ticks can arrive late.
        /// </summary>
        public class TimerConst
        {
            public const int Interval = 5; //DB decay timer 間隔(ms)

            public const int DbValueDecayDelayStartCount = 3; //DB decay timer 啟動延遲次數
            public const int DbValueDecayCount = 2; //DB decay timer 時間距離次數

            public const int PeakDecayDelayStartCount = 40; //Peak decay timer 啟動延遲次數
            public const int PeakDecayCount = 5; //Peak decay timer 時間距離次數

        }

        /// <summary>
        /// Pairs a brush with an integer level; ThresholdColors holds a list of these pairs.
        /// </summary>
        public class ThresholdColor
        {
            public System.Windows.Media.Brush ColorBrush { get; set; }
            public int Threshold { get; set; }
        }

        /// <summary>
        /// Input-side channel state supplied through Data. Every setter except DbValue's raises
        /// PropertyChanged only when the value actually changes.
        /// </summary>
        public class Channel : ObjectWithApplyDefaultValue
        {
            [System.ComponentModel.DefaultValue(false)]
            public bool IsMute
            {
                set
                {
                    if (_IsMute == value) return;
                    _IsMute = value;
                    base.OnPropertyChanged("IsMute");
                }
                get { return _IsMute; }
            }
            private bool _IsMute = false;

            [System.ComponentModel.DefaultValue(false)]
            public bool DisplayDbValue
            {
                set
                {
                    if (_DisplayDbValue == value) return;
                    _DisplayDbValue = value;
                    base.OnPropertyChanged("DisplayDbValue");
                }
                get { return _DisplayDbValue; }
            }
           private bool _DisplayDbValue = false;


            [System.ComponentModel.DefaultValue(false)]
            public bool IsActive
            {
                set
                {
                    if (_IsActive == value) return;
                    _IsActive = value;
                    base.OnPropertyChanged("IsActive");

                    // An inactive channel carries no level; DbValue is cleared after the IsActive
                    // notification has already been raised.
                    if (!value)
                    {
                        DbValue = null;
                    }
                }
                get { return _IsActive; }
            }
            private bool _IsActive = false;

            /// <summary>
            /// There is no equality guard here, so every write, even of the same number, raises
            /// PropertyChanged. In MeterChannel that re-runs the peak and display comparison and
            /// re-arms the hold.
            /// </summary>
            public int? DbValue
            {
                set
                {
                    _DbValue = value;
                    base.OnPropertyChanged("DbValue");
                }
                get { return _DbValue; }
            }
            private int? _DbValue = null;

            public object ExtData
            {
                set
                {
                    if (Object.Equals(_ExtData, value)) return;
                    _ExtData = value;
                    base.OnPropertyChanged("ExtData");
                }
                get { return _ExtData; }
            }
            private object _ExtData = null;

            /// <summary>
            /// -1 marks a channel with no number. Clear resets a meter to it, and the control's
            /// mute write-back skips negative numbers.
            /// </summary>
            [System.ComponentModel.DefaultValue(-1)]
            public int DataChannelNo
            {
                set
                {
                    if (_DataChannelNo == value) return;
                    _DataChannelNo = value;
                    base.OnPropertyChanged("DataChannelNo");
                }
                get { return _DataChannelNo; }
            }
            private int _DataChannelNo = -1;

        }

        /// <summary>
        /// Display-side copy of one input channel, tied to the AudioMeter whose Minimum,
        /// SilentThreshold, ShowPeak and EnableManualPeakHold it reads. Besides the copied level it
        /// keeps DbValueDisplay, which jumps up to a new level and falls back slowly, and
        /// PeakValue, which records the highest level and later falls or is reset. Each is driven
        /// by a pair of nullable counters, a hold count followed by a step count, which the
        /// control's timer counts down. A null counter means that stage is idle.
        /// </summary>
        public class MeterChannel : Channel
        {

            #region 屬性

            public AudioMeter audioMeter
            {
                set
                {
                    if (Object.Equals(_audioMeter, value)) return;
                    _audioMeter = value;
                    base.OnPropertyChanged("audioMeter");
                }
                get { return _audioMeter; }
            }
            private AudioMeter _audioMeter;


            /// <summary>
            /// There is no equality guard, so every write re-enters StartOrStopPeakDecay through
            /// the channel's own handler and restarts the peak hold.
            /// </summary>
            public int? PeakValue
            {
                set
                {
                    _PeakValue = value;
                    base.OnPropertyChanged("PeakValue");
                }
                get { return _PeakValue; }
            }
            private int? _PeakValue = null;

            /// <summary>
            /// The level actually drawn. It follows DbValue upward at once and downward only
            /// through CheckDbValueDecay, or directly when EnableDecay is false.
            /// </summary>
            public int? DbValueDisplay
            {
                set
                {
                    _DbValueDisplay = value;
                    base.OnPropertyChanged("DbValueDisplay");
                }
                get { return _DbValueDisplay; }
            }
            private int? _DbValueDisplay = null;


            //DB decay timer 啟動延遲次數
            public double? DbValueDecayDelayStartCount
            {
                set
                {
                    if (Object.Equals(_DbValueDecayDelayStartCount, value)) return;
                    _DbValueDecayDelayStartCount = value;
                    base.OnPropertyChanged("DbValueDecayDelayStartCount");
                }
                get { return _DbValueDecayDelayStartCount; }
            }
            private double? _DbValueDecayDelayStartCount = null;

            //DB decay timer 時間距離次數
            public double? DbValueDecayCount
            {
                set
                {
                    if (Object.Equals(_DbValueDecayCount, value)) return;
                    _DbValueDecayCount = value;
                    base.OnPropertyChanged("DbValueDecayCount");
                }
                get { return _DbValueDecayCount; }
            }
            private double? _DbValueDecayCount = null;

            //Peak decay timer 啟動延遲次數
            public double? PeakDecayDelayStartCount
            {
                set
                {
                    if (Object.Equals(_PeakDecayDelayStartCount, value)) return;
                    _PeakDecayDelayStartCount = value;
                    base.OnPropertyChanged("PeakDecayDelayStartCount");
                }
                get { return _PeakDecayDelayStartCount; }
            }
            private double? _PeakDecayDelayStartCount = null;


            //Peak decay timer 時間距離次數
            public double? PeakDecayCount
            {
                set
                {
                    if (Object.Equals(_PeakDecayCount, value)) return;
                    _PeakDecayCount = value;
                    base.OnPropertyChanged("PeakDecayCount");
                }
                get { return _PeakDecayCount; }
            }
            private double? _PeakDecayCount = null;

            #endregion

            /// <summary>
            /// The channel listens to its own notifications, so level writes, peak writes and
            /// deactivation drive the decay state with no further calls from the owner.
            /// </summary>
            public MeterChannel(AudioMeter inAudioMeter)
            {
                this.audioMeter = inAudioMeter;
                this.PropertyChanged += MeterChannel_PropertyChanged;
            }

            #region Event

            /// <summary>
            /// A new level that is equal or higher replaces PeakValue and DbValueDisplay and
            /// restarts their holds; a lower one leaves them decaying. Example: the display is at
            /// -25 while falling from -20. A new DbValue of -22 snaps it to -22 and restarts the
            /// hold, while -30 lets it keep falling, even below -30, until a later write catches
            /// it. In C#, &gt;= with null is false, so a null DbValue replaces only values that are
            /// already null.
            /// </summary>
            private void MeterChannel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "DbValue")
                {
                    // Writing PeakValue raises its notification, which calls StartOrStopPeakDecay
                    // and restarts the 40-tick hold.
                    if (PeakValue == null || DbValue >= PeakValue) PeakValue = DbValue;

                    if (DbValueDisplay == null || DbValue >= DbValueDisplay)
                    {
                        DbValueDisplay = DbValue;

                        // This only arms the hold counter. The display falls only while the
                        // control's timer is running, and PrepareData starts the timer when any
                        // display value is set.
                        StartDbValueDecay();
                    }

                }
                else if (e.PropertyName == "PeakValue")
                {
                    StartOrStopPeakDecay();
                }
                else if (e.PropertyName == "IsActive" && !IsActive)
                {
                    // Deactivation wipes the level, peak, display and all four counters.
                    ClearValues();
                }
            }

            #endregion

            #region 方法

            #region Channel decay

            //啟動或停止 peak decay
            public void StartOrStopPeakDecay()
            {
                // A peak decays only when peaks are shown, manual hold is off and a peak exists.
                // Any other combination clears both peak counters, so the marker stays put until
                // ResetPeak or a higher level.
                if (audioMeter.ShowPeak)
                {
                    if (!audioMeter.EnableManualPeakHold)
                    {
                        if (PeakValue != null)
                        {
                            //啟動peak decay timer
                            StartPeakDecay();

                            return;
                        }
                    }
                }

                //停止 peak decay
                StopPeakDecay();
            }

            //啟動DB decay timer
            public void StartDbValueDecay()
            {
                // Reloading the full hold on every rise means a level that keeps being repeated or
                // exceeded never starts to fall. Nulling the step counter halts any fall already
                // in progress.
                DbValueDecayDelayStartCount = TimerConst.DbValueDecayDelayStartCount;
                DbValueDecayCount = null;
            }

            //停止DB decay timer
            public void StopDbValueDecay()
            {
                DbValueDecayDelayStartCount = null;
                DbValueDecayCount = null;
            }

            //檢查DB decay
            public bool CheckDbValueDecay()
            {
                // Stays idle until CheckDbValueDecayDelayStart finishes the hold and loads this
                // counter.
                if (DbValueDecayCount == null) return false;

                var min = audioMeter.Minimum;
                var silentThreshold = audioMeter.SilentThreshold;

                // Counts down one tick. At zero the display drops by one unit and the counter
                // reloads. Example with a reload of 2: the counter goes 2→1 with no change, then
                // 1→0, the display goes -10→-11, and the counter is back at 2.
                DbValueDecayCount -= 1;
                if (DbValueDecayCount <= 0)
                {
                    DbValueDisplay -= 1;
                    // On reaching Minimum the display jumps to SilentThreshold (defaults -60 and
                    // -80) and decay ends. A display no longer above SilentThreshold is what lets
                    // Timer_Elapsed stop the timer.
                    if (DbValueDisplay <= min)
                    {
                        DbValueDisplay = silentThreshold;
                        DbValueDecayCount = null;
                    }
                    else
                    {
                        DbValueDecayCount = TimerConst.DbValueDecayCount;
                    }

                    // True tells Timer_Elapsed that a drawn value moved and a redraw is needed.
                    return true;
                }

                return false;
            }

            //檢查DB decay Delay啟動
            public void CheckDbValueDecayDelayStart()
            {
                if (DbValueDecayDelayStartCount == null) return;

                DbValueDecayDelayStartCount -= 1;
                // When the hold runs out, the step counter is loaded. Timer_Elapsed calls
                // CheckDbValueDecay before this method, so the first drop is not on this tick.
                // Example: a 3-tick hold ends on tick 3, and the display first falls on tick 5.
                if (DbValueDecayDelayStartCount <= 0)
                {
                    DbValueDecayCount = TimerConst.DbValueDecayCount;
                    DbValueDecayDelayStartCount = null;
                }
            }

            //啟動Peak decay
            public void StartPeakDecay()
            {
                // Same pattern as StartDbValueDecay, with a 40-tick hold instead of 3.
                PeakDecayDelayStartCount = TimerConst.PeakDecayDelayStartCount;
                PeakDecayCount = null;
            }

            //停止Peak decay
            public void StopPeakDecay()
            {
                PeakDecayDelayStartCount = null;
                PeakDecayCount = null;
            }

            //檢查Peak decay
            public bool CheckPeakDecay()
            {
                if (PeakDecayCount == null) return false;

                var min = audioMeter.Minimum;
                var silentThreshold = audioMeter.SilentThreshold;

                PeakDecayCount -= 1;
                if (PeakDecayCount <= 0)
                {
                    // Writes the backing field, not PeakValue, so no PropertyChanged is raised.
                    // Going through the setter would run StartOrStopPeakDecay and restart the
                    // 40-tick hold on every step, so the peak would never keep falling. Because
                    // bindings get no notification, the caller redraws through DoReRender.
                    _PeakValue -= 1;
                    // At or below Minimum the peak disappears instead of resting at the floor; a
                    // null peak also lets the timer stop.
                    if (PeakValue <= min)
                    {
                        _PeakValue = null;
                        PeakDecayCount = null;
                    }
                    else
                    {
                        // Reload for the next step, 5 ticks later.
                        PeakDecayCount = TimerConst.PeakDecayCount;
                    }

                    return true;
                }

                return false;
            }

            //檢查Peak decay Delay啟動
            public void CheckPeakDecayDelayStart()
            {
                if (PeakDecayDelayStartCount == null) return;

                PeakDecayDelayStartCount -= 1;
                // As with the DB hold, stepping starts on the tick after the hold expires, because
                // CheckPeakDecay runs first in each tick.
                if (PeakDecayDelayStartCount <= 0)
                {
                    PeakDecayCount = TimerConst.PeakDecayCount;
                    PeakDecayDelayStartCount = null;
                }
            }

            #endregion


            public void ResetPeak()
            {
                // Writing null raises PeakValue's notification, and its handler then clears both
                // peak counters.
                PeakValue = null;
            }

            /// <summary>
            /// Copies state but not DataChannelNo or ExtData. IsActive goes first, so an inactive
            /// source clears the meter before DbValue is copied. DbValue is written every time, so
            /// each copy re-runs the level comparison even when the number is unchanged.
            /// </summary>
            public void CopyFromDataChannel(Channel channel)
            {
                IsActive = channel.IsActive;
                DbValue = channel.DbValue;
                IsMute = channel.IsMute;
                DisplayDbValue = channel.DisplayDbValue;
            }

            public void ClearValues()
            {
                DbValue = null;

                PeakValue = null;
                DbValueDisplay = null;

                // The counters are cleared last because writing DbValue above re-arms the DB hold,
                // through the channel's own handler, whenever DbValueDisplay is already null.
                DbValueDecayDelayStartCount = null;
                DbValueDecayCount = null;

                PeakDecayDelayStartCount = null;
                PeakDecayCount = null;
            }

            /// <summary>
            /// Returns the meter to an unassigned state; PrepareData calls this for meters whose
            /// channel number no longer appears in Data. Setting IsActive to false already runs
            /// ClearValues through the handler. The explicit call covers a meter that was already
            /// inactive, where the IsActive setter returns early.
            /// </summary>
            public void Clear()
            {
                IsActive = false;
                IsMute = false;
                DisplayDbValue = false;

                // -1 lies outside any window starting at 0 or above, so the next PrepareData
                // removes this meter.
                DataChannelNo = -1;

                ClearValues();
            }

            #endregion

        }

        #region dependency

        /// <summary>
        /// Defaults to 0. Like most properties here, its callback only re-raises the change on the
        /// control's own PropertyChanged event.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(AudioMeter), new PropertyMetadata(0, MaximumPropertyChanged));
        public int Maximum
        {
            set { SetValue(MaximumProperty, value); }
            get { return (int)GetValue(MaximumProperty); }
        }

        private static void MaximumPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (CommonControls.Controls.AudioMeter.AudioMeter)element;

            audioMeter.OnPropertyChanged("Maximum");
        }

        /// <summary>
        /// Defaults to -60. The decay checks read it as the level at which a falling display is
        /// sent to SilentThreshold and a falling peak is removed.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(AudioMeter), new PropertyMetadata(-60, MinimumPropertyChanged));
        public int Minimum
        {
            set { SetValue(MinimumProperty, value); }
            get { return (int)GetValue(MinimumProperty); }
        }

        private static void MinimumPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (CommonControls.Controls.AudioMeter.AudioMeter)element;
            audioMeter.OnPropertyChanged("Minimum");

        }

        /// <summary>
        /// Only assigning a different collection instance triggers PrepareData. Nothing here
        /// subscribes to the collection or its items, so changes inside it, or reassigning the same
        /// instance, are not picked up.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(ObservableCollection<Channel>), typeof(AudioMeter), new PropertyMetadata(null, DataPropertyChanged));
        public ObservableCollection<Channel> Data
        {
            set { SetValue(DataProperty, value); }
            get { return (ObservableCollection<Channel>)GetValue(DataProperty); }
        }

        private static void DataPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (CommonControls.Controls.AudioMeter.AudioMeter)element;

            audioMeter.OnPropertyChanged("Data");

        }

        /// <summary>
        /// Defaults to 16; 0 means one meter per input channel. A change takes effect only at the
        /// next PrepareData, which runs when Data changes.
        /// </summary>
        public static readonly DependencyProperty VisibleChannelsProperty = DependencyProperty.Register("VisibleChannels", typeof(int), typeof(AudioMeter), new PropertyMetadata(16, VisibleChannelsPropertyChanged));
        public int VisibleChannels
        {
            set { SetValue(VisibleChannelsProperty, value); }
            get { return (int)GetValue(VisibleChannelsProperty); }
        }

        private static void VisibleChannelsPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (CommonControls.Controls.AudioMeter.AudioMeter)element;

            audioMeter.OnPropertyChanged("VisibleChannels");
        }

        /// <summary>
        /// The default DoubleCollection here and the default ThresholdColors collection below are
        /// single instances held in property metadata. They are shared by every AudioMeter that
        /// does not set its own value.
        /// </summary>
        public static readonly DependencyProperty TicksProperty = DependencyProperty.Register("Ticks", typeof(DoubleCollection), typeof(AudioMeter), new PropertyMetadata(new DoubleCollection() { -60, -20, -10, 0 }, TicksPropertyChanged));
        public DoubleCollection Ticks
        {
            set { SetValue(TicksProperty, value); }
            get { return (DoubleCollection)GetValue(TicksProperty); }
        }

        private static void TicksPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (CommonControls.Controls.AudioMeter.AudioMeter)element;

            audioMeter.OnPropertyChanged("Ticks");
        }

        public static readonly DependencyProperty ThresholdColorsProperty = DependencyProperty.Register("ThresholdColors", typeof(ObservableCollection<ThresholdColor>), typeof(AudioMeter),
            new PropertyMetadata(new ObservableCollection<ThresholdColor>() {
                new ThresholdColor(){ColorBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#00FF00"),Threshold = -20} ,
                new ThresholdColor(){ColorBrush = Brushes.Yellow,Threshold = -10} ,
                new ThresholdColor(){ColorBrush = Brushes.Red,Threshold = 1000}
            }
            , ThresholdColorsPropertyChanged));
        public ObservableCollection<ThresholdColor> ThresholdColors
        {
            set { SetValue(ThresholdColorsProperty, value); }
            get { return (ObservableCollection<ThresholdColor>)GetValue(ThresholdColorsProperty); }
        }

        private static void ThresholdColorsPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (CommonControls.Controls.AudioMeter.AudioMeter)element;

            audioMeter.OnPropertyChanged("ThresholdColors");
        }


        /// <summary>
        /// Defaults to -80. A fully decayed display is parked at this value, and a display not
        /// above it counts as silent when Timer_Elapsed decides whether to stop.
        /// </summary>
        public static readonly DependencyProperty SilentThresholdProperty = DependencyProperty.Register("SilentThresholdProperty", typeof(int), typeof(AudioMeter), new PropertyMetadata(-80, SilentThresholdPropertyChanged));
        public int SilentThreshold
        {
            set { SetValue(SilentThresholdProperty, value); }
            get { return (int)GetValue(SilentThresholdProperty); }
        }

        private static void SilentThresholdPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (CommonControls.Controls.AudioMeter.AudioMeter)element;

            audioMeter.OnPropertyChanged("SilentThreshold");
        }

        /// <summary>
        /// Toggling this clears all peaks through AudioMeter_PropertyChanged, without requesting a
        /// redraw.
        /// </summary>
        public static readonly DependencyProperty ShowPeakProperty = DependencyProperty.Register("ShowPeak", typeof(bool), typeof(AudioMeter), new PropertyMetadata(false, ShowPeakPropertyChanged));
        public bool ShowPeak
        {
            set { SetValue(ShowPeakProperty, value); }
            get { return (bool)GetValue(ShowPeakProperty); }
        }

        private static void ShowPeakPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (CommonControls.Controls.AudioMeter.AudioMeter)element;

            audioMeter.OnPropertyChanged("ShowPeak");
        }


        /// <summary>
        /// When true, peaks stop decaying and only the reset commands clear them. Toggling it
        /// re-evaluates every meter's peak decay.
        /// </summary>
        public static readonly DependencyProperty EnableManualPeakHoldProperty = DependencyProperty.Register("EnableManualPeakHold", typeof(bool), typeof(AudioMeter), new PropertyMetadata(false, EnableManualPeakHoldPropertyChanged));
        public bool EnableManualPeakHold
        {
            set { SetValue(EnableManualPeakHoldProperty, value); }
            get { return (bool)GetValue(EnableManualPeakHoldProperty); }
        }

        private static void EnableManualPeakHoldPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (CommonControls.Controls.AudioMeter.AudioMeter)element;

            audioMeter.OnPropertyChanged("EnableManualPeakHold");
        }


        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(AudioMeter), new PropertyMetadata(Orientation.Horizontal, OrientationPropertyChanged));
        public Orientation Orientation
        {
            set { SetValue(OrientationProperty, value); }
            get { return (Orientation)GetValue(OrientationProperty); }
        }

        private static void OrientationPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (CommonControls.Controls.AudioMeter.AudioMeter)element;

            audioMeter.OnPropertyChanged("Orientation");
        }

        /// <summary>
        /// Defaults to 1. With 16 visible channels the window covers channel numbers 1 to 16, since
        /// the end at 17 is exclusive.
        /// </summary>
        public static readonly DependencyProperty VisibleChannelStartNoProperty = DependencyProperty.Register("VisibleChannelStartNo", typeof(int), typeof(AudioMeter), new PropertyMetadata(1, VisibleChannelStartNoPropertyChanged));
        public int VisibleChannelStartNo
        {
            set { SetValue(VisibleChannelStartNoProperty, value); }
            get { return (int)GetValue(VisibleChannelStartNoProperty); }
        }

        private static void VisibleChannelStartNoPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (CommonControls.Controls.AudioMeter.AudioMeter)element;

            audioMeter.OnPropertyChanged("VisibleChannelStartNo");
        }


        /// <summary>
        /// This callback does not raise PropertyChanged. Turning decay off only stops the timer
        /// here, and turning it back on starts nothing until the next PrepareData.
        /// </summary>
        public static readonly DependencyProperty EnableDecayProperty = DependencyProperty.Register("EnableDecay", typeof(bool), typeof(AudioMeter), new PropertyMetadata(true, EnableDecayPropertyChanged));
        public bool EnableDecay
        {
            set { SetValue(EnableDecayProperty, value); }
            get { return (bool)GetValue(EnableDecayProperty); }
        }

        private static void EnableDecayPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (AudioMeter)element;

            if(!audioMeter.EnableDecay)
            {
                audioMeter.timer.Stop();
            }
        }

        #endregion

        /// <summary>
        /// Raised by the dependency-property callbacks and by the plain properties below; the
        /// control handles its own event in AudioMeter_PropertyChanged.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Holds a nullable width and raises a change notification only when the value differs.
        /// </summary>
        public class HorizontalRenderSize : System.ComponentModel.INotifyPropertyChanged
        {
            public double? RenderWidth
            {
                set
                {
                    if (Object.Equals(_RenderWidth, value)) return;
                    _RenderWidth = value;
                    OnPropertyChanged("RenderWidth");
                }
                get { return _RenderWidth; }
            }
            private double? _RenderWidth = null;

            #region 基礎

            /// <summary>
            /// The field: target applies NonSerialized to the event's backing field, which keeps
            /// subscribers out of binary serialization.
            /// </summary>
            [field: NonSerialized]
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
                if (null != handler)
                {
                    handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

        }

        /// <summary>
        /// Counterpart of HorizontalRenderSize, holding a height.
        /// </summary>
        public class VerticalRenderSize : System.ComponentModel.INotifyPropertyChanged
        {
            public double? RenderHeight
            {
                set
                {
                    if (Object.Equals(_RenderHeight, value)) return;
                    _RenderHeight = value;
                    OnPropertyChanged("RenderHeight");
                }
                get { return _RenderHeight; }
            }
            private double? _RenderHeight = null;

            #region 基礎

            [field: NonSerialized]
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
                if (null != handler)
                {
                    handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

        }

        #region 

        public HorizontalRenderSize Horizontal_RenderSize
        {
            set
            {
                if (Object.Equals(_Horizontal_RenderSize, value)) return;
                _Horizontal_RenderSize = value;
                OnPropertyChanged("Horizontal_RenderSize");
            }
            get { return _Horizontal_RenderSize; }
        }
        private HorizontalRenderSize _Horizontal_RenderSize;

        public VerticalRenderSize Vertical_RenderSize
        {
            set
            {
                if (Object.Equals(_Vertical_RenderSize, value)) return;
                _Vertical_RenderSize = value;
                OnPropertyChanged("Vertical_RenderSize");
            }
            get { return _Vertical_RenderSize; }
        }
        private VerticalRenderSize _Vertical_RenderSize;

        /// <summary>
        /// PrepareData raises a notification under this name without writing the bool. The
        /// notification, not the value, signals that meters were added or removed.
        /// </summary>
        public bool DataChannelsChanged
        {
            set
            {
                if (_DataChannelsChanged == value) return;
                _DataChannelsChanged = value;
                OnPropertyChanged("DataChannelsChanged");
            }
            get { return _DataChannelsChanged; }
        }
        private bool _DataChannelsChanged = false;

        /// <summary>
        /// Holds the meters on display, in ascending DataChannelNo order and within the visible
        /// window. After the first build PrepareData keeps reusing this same instance, which
        /// preserves each meter's peak and decay state.
        /// </summary>
        public ObservableCollection<MeterChannel> _Data
        {
            set
            {
                if (Object.Equals(__Data, value)) return;
                __Data = value;
                OnPropertyChanged("_Data");
            }
            get { return __Data; }
        }
        private ObservableCollection<MeterChannel> __Data;

        /// <summary>
        /// Only the change matters: DoReRender flips the value so each call produces a
        /// notification.
        /// </summary>
        public bool ReRender
        {
            set
            {
                if (_ReRender == value) return;
                _ReRender = value;
                OnPropertyChanged("ReRender");
            }
            get { return _ReRender; }
        }
        private bool _ReRender;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a worker thread, which is why Timer_Elapsed posts
        /// its work to the dispatcher. PrepareData starts and stops it; Timer_Elapsed, turning
        /// EnableDecay off, and the finalizer also stop it.
        /// </summary>
        private Timer timer;

        #endregion

        #region 基礎

        /// <summary>
        /// Order matters here. The timer and render-size holders must exist before PrepareData,
        /// which starts or stops the timer. PrepareData runs while Data is still unset, so _Data
        /// begins as an empty collection. AudioMeter_PropertyChanged is attached before
        /// InitializeComponent, so property changes from that point on are handled.
        /// </summary>
        public AudioMeter()
        {
            //DB decay timer (因為若使用ms很可能事件被跳過,所以改用5ms, 拆成五次)
            timer = new Timer(TimerConst.Interval);
            timer.Elapsed += Timer_Elapsed;

            Horizontal_RenderSize = new HorizontalRenderSize();
            Vertical_RenderSize = new VerticalRenderSize();

            PrepareData();

            #region 指令

            //Reset peak value
            this.CommandBindings.Add(new CommandBinding(
                        Commands.ResetPeakValue,
                        ResetPeakValue_Executed,
                        ResetPeakValue_CanExecute
                    ));

            //Reset all peak value
            this.CommandBindings.Add(new CommandBinding(
                        Commands.ResetAllPeakValue,
                        ResetAllPeakValue_Executed,
                        ResetAllPeakValue_CanExecute
                    ));

            #endregion

            this.PropertyChanged += AudioMeter_PropertyChanged;

            InitializeComponent();
        }

        ~AudioMeter()
        {
            if (timer != null)
            {
                timer.Stop();
            }
        }

        #endregion

        #region Event

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Without an application there is no dispatcher to post to, so the timer is stopped
            // instead.
            var app = Application.Current;
            if(app == null)
            {
                timer.Stop();
                return;
            }

            // BeginInvoke queues the tick without blocking the timer thread, so meters are stepped
            // on the UI thread. That is the same thread that runs PrepareData through the Data
            // property change.
            app.Dispatcher.BeginInvoke(new Action(() =>
            {
                var myData = _Data;
                if (myData.IsNullOrEmpty()) return;

                var somethingChanged = false;
                var needStopTimer = true;

                foreach (var d in myData)
                {
                    // The step checks return true only when a drawn value moved. The hold checks
                    // never change a drawn value, so they return nothing.
                    if (d.CheckDbValueDecay()) somethingChanged = true;
                    d.CheckDbValueDecayDelayStart();

                    if (d.CheckPeakDecay()) somethingChanged = true;
                    d.CheckPeakDecayDelayStart();

                    // A meter keeps the timer alive while its display is above SilentThreshold or
                    // it still has a peak; a null display compares false and counts as silent.
                    if (d.DbValueDisplay > SilentThreshold) needStopTimer = false;
                    if (d.PeakValue != null) needStopTimer = false;
                }

                if (somethingChanged)
                {
                    // At most one ReRender toggle per tick, however many meters moved.
                    DoReRender();
                }

                //全部靜音,則停止timer
                if (needStopTimer)
                {
                    // Once stopped here, only PrepareData starts the timer again.
                    timer.Stop();

                }

            }));
        }

        private void AudioMeter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Data")
            {
                PrepareData();
            }
            else if (e.PropertyName == "ShowPeak")
            {
                ResetAllPeakValue();
            }
            else if (e.PropertyName == "EnableManualPeakHold")
            {
                // Turning manual hold on freezes every peak in place. Turning it off starts a
                // fresh 40-tick hold for each meter that has a peak.
                _Data.ForEach(d =>
                {
                    d.StartOrStopPeakDecay();
                });
            }
        }

        /// <summary>
        /// Resets one meter and always requests a redraw.
        /// </summary>
        private void ResetPeakValue_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var c = e.Parameter as MeterChannel;
            if (c != null)
            {
                c.ResetPeak();
                DoReRender();

            }
        }
        private void ResetPeakValue_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (ShowPeak && EnableManualPeakHold);
        }

        #endregion

        #region 方法

        private void ResetAllPeakValue_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ResetAllPeakValue(true);
        }

        private void ResetAllPeakValue_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (ShowPeak && EnableManualPeakHold);
        }

        /// <summary>
        /// The redraw is optional: the ShowPeak handler calls this without one, and the command
        /// handler asks for one.
        /// </summary>
        public void ResetAllPeakValue(bool doReRender = false)
        {
            _Data.ForEach(c => {
                c.ResetPeak();
            });

            if(doReRender)
            {
                DoReRender();
            }
        }

        /// <summary>
        /// Toggling instead of setting true ensures the setter's equality check never swallows a
        /// request.
        /// </summary>
        public void DoReRender()
        {
            ReRender = !ReRender;
        }

        /// <summary>
        /// Rebuilds _Data from Data in place. It removes meters outside the window, trims the list
        /// to the visible count, refreshes matching meters and inserts new ones in channel-number
        /// order. It then clears meters whose channel is gone, and starts or stops the timer.
        /// </summary>
        private void PrepareData()
        {
            var inputChannels = Data;

            int inputChannelCount = 0;

            if (!inputChannels.IsNullOrEmpty())
            {
                inputChannelCount = inputChannels.Count;
            }

            // anythingChanged is false only on the first build, when _Data did not yet exist, so
            // that build does not toggle ReRender. Every later call toggles it, whether or not
            // anything changed.
            var anythingChanged = true;

            var audioMeterData = _Data;
            if (audioMeterData == null)
            {
                anythingChanged = false;
                audioMeterData = new ObservableCollection<MeterChannel>();
            }

            //檢查是否需要加減DataList內的DataChannel
            var visibleChannels = VisibleChannels;
            // Example: VisibleChannels 0, VisibleChannelStartNo 1 and 8 input channels give a
            // window from 1 up to but not including 9.
            if (visibleChannels == 0 && inputChannelCount != 0)
            { 
                visibleChannels = inputChannelCount;
            }

            var visbleChannelsChanged = false;

            // The end is exclusive: a start of 1 with 16 channels keeps numbers 1 to 16.
            var visibleChannEnd = VisibleChannelStartNo + visibleChannels;
            for (var i = 0; i < audioMeterData.Count; i++)
            {
                var d = audioMeterData[i];
                if ((d.DataChannelNo < VisibleChannelStartNo) || (d.DataChannelNo >= visibleChannEnd))
                {
                    audioMeterData.Remove(d);
                    visbleChannelsChanged = true;
                    // Steps back so the element that shifted into slot i after the removal is also
                    // checked.
                    i--;
                }
            }
            
            // i--,i++ leaves i at visibleChannels, so each pass removes the element at that index
            // until no more than visibleChannels meters remain. If Count is already no larger, the
            // body never runs.
            for (var i = visibleChannels; i < audioMeterData.Count; i--,i++)
            {
                audioMeterData.RemoveAt(i);
                visbleChannelsChanged = true;
            }
          


            // Refreshing, adding and clearing happen only when Data has channels. A null or empty
            // Data leaves the remaining meters as they are, apart from the trimming above.
            if (inputChannelCount > 0)
            {
                foreach (var channel in inputChannels)
                {
                    if ((channel.DataChannelNo < VisibleChannelStartNo) || (channel.DataChannelNo >= visibleChannEnd)) continue;

                    //加入新的DataChannel
                    var existingEle = audioMeterData.FirstOrDefault(dd2 => dd2.DataChannelNo == channel.DataChannelNo);
                    // If several input channels share a number, each copies into the same meter in
                    // turn, so the last one wins.
                    if (existingEle != null)
                    {
                        existingEle.CopyFromDataChannel(channel);
                    }
                    else
                    {
                        var meterEle = new MeterChannel(this) { DataChannelNo = channel.DataChannelNo };
                        // The control-level handler writes IsMute changes back to Data, and it is
                        // attached before the first copy. With unique channel numbers, that copy's
                        // write-back sets the source to the value it already has, which its setter
                        // ignores.
                        meterEle.PropertyChanged += MeterChannel_PropertyChanged;


                        // insertIndex stops at the first meter whose number is equal or larger,
                        // which keeps _Data ascending. Example: meters 1, 3, 4 and new channel 2
                        // give index 1, so the result is 1, 2, 3, 4.
                        int insertIndex = 0;
                        for (int m = 0; m < audioMeterData.Count; m++)
                        {
                            var meterItem = audioMeterData[m];
                            if (channel.DataChannelNo <= meterItem.DataChannelNo) break;
                            insertIndex += 1;
                        }

                        audioMeterData.Insert(insertIndex, meterEle);
                        visbleChannelsChanged = true;


                        meterEle.CopyFromDataChannel(channel);
                    }
                }

                //處理不存在設備的資料
                for(var i = 0; i < audioMeterData.Count; i++)
                {
                    var meterItem = audioMeterData[i];
                    // Clear sets DataChannelNo to -1, so these meters stay in _Data, blank, until
                    // the next PrepareData removes them.
                    if (!inputChannels.Any(c => c.DataChannelNo == meterItem.DataChannelNo)) meterItem.Clear();
                }
            }


            //啟停timer
            if (audioMeterData.Any(dd4 => dd4.DbValueDisplay != null) && EnableDecay)
            {
                if (!timer.Enabled)
                {
                    timer.Start();
                }
            }
            else
            {
                // The timer is stopped when no meter has a display value or when decay is off;
                // with decay off the display is copied directly below.
                timer.Stop();
            }

            //無 DbValue decay 則直接套用
            if(!EnableDecay)
            {
                // With decay off, the display mirrors the current level exactly, including null.
                foreach(var d in audioMeterData)
                {
                    d.DbValueDisplay = d.DbValue;
                }
            }

            
            // After the first build this is the same instance, so the setter's equality check
            // suppresses the "_Data" notification.
            _Data = audioMeterData;


            if (anythingChanged) DoReRender();
            if (visbleChannelsChanged) OnPropertyChanged("DataChannelsChanged");

        }

        /// <summary>
        /// Writes a meter's mute state back to the input channel with the same number; other
        /// property changes are ignored.
        /// </summary>
        private void MeterChannel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var meterChannel = sender as MeterChannel;

            if (e.PropertyName == "IsMute")
            {
                // A cleared meter (-1) has no source channel to update.
                if (meterChannel.DataChannelNo < 0) return;

                // When Data is null there is no source channel to update.
                var DataChannel = Data?.FirstOrDefault(d => d.DataChannelNo == meterChannel.DataChannelNo);
                if (DataChannel != null)
                {
                    // The Channel setter ignores an equal value, so the echo from
                    // CopyFromDataChannel ends here.
                    DataChannel.IsMute = meterChannel.IsMute;
                }
            }

        }

        #endregion

    }
}
