/*
 * Holds a showErrors flag and black and white thresholds stored as doubles, together with the same
 * line-range settings as Spectrascope_MonitorDependencyObject: a sync flag, a LineRangeMode value
 * and integer start and end lines. Every one is a WPF dependency property whose static callback
 * forwards its name to OnPropertyChanged. INotifyPropertyChanged listeners therefore learn of each
 * change, whether it came from a binding, a direct SetValue or the wrapper. Wrapper setters
 * compare against the current value first and, when it differs, call SetValue and raise
 * PropertyChanged themselves as well. Nothing here limits the thresholds or compares start with
 * end.
 */
using System.Windows;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish {

    public class Waveforms_MonitorDependencyObject : DependencyObject, System.ComponentModel.INotifyPropertyChanged {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name is passed through unchecked, so a mistyped string raises an event that no
        /// property listener matches.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// showErrors starts as false, because no default is given in the metadata and WPF falls
        /// back to the default of bool.
        /// </summary>
        public static readonly DependencyProperty showErrorsProperty = DependencyProperty.Register("showErrors", typeof(bool), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnShowErrorsChanged)));
        private static void OnShowErrorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Waveforms_MonitorDependencyObject depObj = d as Waveforms_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("showErrors");
        }

        public bool showErrors {
            get { return (bool)GetValue(showErrorsProperty); }
            set {
                if (showErrors != value) {
                    SetValue(showErrorsProperty, value);
                    OnPropertyChanged("showErrors");
                }
            }
        }

        /// <summary>
        /// The registered name spells Perecent as it stands, and the wrapper and notification
        /// strings use the same spelling, so bindings must use it too.
        /// </summary>
        public static readonly DependencyProperty errorBlackThresholdPerecentProperty = DependencyProperty.Register("errorBlackThresholdPerecent", typeof(double), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnErrorBlackThresholdPerecentChanged)));
        private static void OnErrorBlackThresholdPerecentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Waveforms_MonitorDependencyObject depObj = d as Waveforms_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("errorBlackThresholdPerecent");
        }
        /// <summary>
        /// Any double is accepted as given, including negatives and NaN, since neither the
        /// registration nor the setter validates it.
        /// </summary>
        public double errorBlackThresholdPerecent {
            get { return (double)GetValue(errorBlackThresholdPerecentProperty); }
            set {
                // NaN never equals itself, so assigning NaN passes this check every time and
                // reaches SetValue and OnPropertyChanged even when NaN is already stored; 0.5
                // followed by 0.5 notifies once, while NaN followed by NaN enters this branch
                // twice.
                if (errorBlackThresholdPerecent != value) {
                    SetValue(errorBlackThresholdPerecentProperty, value);
                    OnPropertyChanged("errorBlackThresholdPerecent");
                }
            }
        }

        /// <summary>
        /// Independent of the black threshold; nothing here keeps one below the other.
        /// </summary>
        public static readonly DependencyProperty errorWhiteThresholdPerecentProperty = DependencyProperty.Register("errorWhiteThresholdPerecent", typeof(double), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnErrorWhiteThresholdPerecentChanged)));
        private static void OnErrorWhiteThresholdPerecentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Waveforms_MonitorDependencyObject depObj = d as Waveforms_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("errorWhiteThresholdPerecent");
        }
        public double errorWhiteThresholdPerecent {
            get { return (double)GetValue(errorWhiteThresholdPerecentProperty); }
            set {
                if (errorWhiteThresholdPerecent != value) {
                    SetValue(errorWhiteThresholdPerecentProperty, value);
                    OnPropertyChanged("errorWhiteThresholdPerecent");
                }
            }
        }


        /// <summary>
        /// When this flag changes, only a PropertyChanged event results; the class does not copy
        /// any line-range values in response.
        /// </summary>
        public static readonly DependencyProperty lineRangeSyncFromVideoToolsCommonSettingsProperty = DependencyProperty.Register("lineRangeSyncFromVideoToolsCommonSettings", typeof(bool), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLineRangeSyncFromVideoToolsCommonSettingsChanged)));
        private static void OnLineRangeSyncFromVideoToolsCommonSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Waveforms_MonitorDependencyObject depObj = d as Waveforms_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("lineRangeSyncFromVideoToolsCommonSettings");
        }
        public bool lineRangeSyncFromVideoToolsCommonSettings {
            get { return (bool)GetValue(lineRangeSyncFromVideoToolsCommonSettingsProperty); }
            set {
                if (lineRangeSyncFromVideoToolsCommonSettings != value) {
                    SetValue(lineRangeSyncFromVideoToolsCommonSettingsProperty, value);
                    OnPropertyChanged("lineRangeSyncFromVideoToolsCommonSettings");
                }
            }
        }

        /// <summary>
        /// WPF checks the value type on SetValue, so the getter's cast to LineRangeMode cannot fail
        /// for a value stored through this property.
        /// </summary>
        public static readonly DependencyProperty lineRangeModeProperty = DependencyProperty.Register("lineRangeMode", typeof(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LineRangeMode), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLineRangeModeChanged)));
        private static void OnLineRangeModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Waveforms_MonitorDependencyObject depObj = d as Waveforms_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("lineRangeMode");
        }
        public CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LineRangeMode lineRangeMode {
            get { return (CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LineRangeMode)GetValue(lineRangeModeProperty); }
            set {
                if (lineRangeMode != value) {
                    SetValue(lineRangeModeProperty, value);
                    OnPropertyChanged("lineRangeMode");
                }
            }
        }


        /// <summary>
        /// Defaults to 0, so a listener that reads lineRangeStart before anything is set gets 0
        /// rather than an unset marker.
        /// </summary>
        public static readonly DependencyProperty lineRangeStartProperty = DependencyProperty.Register("lineRangeStart", typeof(int), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLineRangeStartChanged)));
        private static void OnLineRangeStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Waveforms_MonitorDependencyObject depObj = d as Waveforms_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("lineRangeStart");
        }
        public int lineRangeStart {
            get { return (int)GetValue(lineRangeStartProperty); }
            set {
                // A change raises PropertyChanged first from OnLineRangeStartChanged inside
                // SetValue and then again from the call after it, so handlers see the same name
                // twice.
                if (lineRangeStart != value) {
                    SetValue(lineRangeStartProperty, value);
                    OnPropertyChanged("lineRangeStart");
                }
            }
        }


        /// <summary>
        /// Registering with this owner type makes this a separate property from the identically
        /// named ones on the other classes.
        /// </summary>
        public static readonly DependencyProperty lineRangeEndProperty = DependencyProperty.Register("lineRangeEnd", typeof(int), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLineRangeEndChanged)));
        private static void OnLineRangeEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Waveforms_MonitorDependencyObject depObj = d as Waveforms_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("lineRangeEnd");
        }
        public int lineRangeEnd {
            get { return (int)GetValue(lineRangeEndProperty); }
            set {
                // Setting lineRangeEnd from 0 to 1080 stores 1080 and notifies; a following
                // assignment of 1080 is ignored by this check.
                if (lineRangeEnd != value) {
                    SetValue(lineRangeEndProperty, value);
                    OnPropertyChanged("lineRangeEnd");
                }
            }
        }
    }
}
