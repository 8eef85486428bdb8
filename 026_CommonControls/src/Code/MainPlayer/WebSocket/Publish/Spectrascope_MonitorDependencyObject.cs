/*
 * Keeps line-range settings as WPF dependency properties: a sync flag, a LineRangeMode value and
 * integer start and end lines, each of which also raises INotifyPropertyChanged events. Every
 * property follows the same pattern. It is registered with a change callback that forwards its
 * name to OnPropertyChanged, and it has a wrapper setter that ignores equal values. Unset values
 * read as false, default(LineRangeMode) and 0, and the class does not compare lineRangeStart with
 * lineRangeEnd.
 */
using System.Windows;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish {

    public class Spectrascope_MonitorDependencyObject : DependencyObject, System.ComponentModel.INotifyPropertyChanged {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Listeners receive this object as sender, so a handler shared by several instances can
        /// tell them apart.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Registered for this owner type only; Waveforms_MonitorDependencyObject registers a
        /// property with the same name separately, and the two never share values.
        /// </summary>
        public static readonly DependencyProperty lineRangeSyncFromVideoToolsCommonSettingsProperty = DependencyProperty.Register("lineRangeSyncFromVideoToolsCommonSettings", typeof(bool), typeof(Spectrascope_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLineRangeSyncFromVideoToolsCommonSettingsChanged)));
        private static void OnLineRangeSyncFromVideoToolsCommonSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Spectrascope_MonitorDependencyObject depObj = d as Spectrascope_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("lineRangeSyncFromVideoToolsCommonSettings");
        }
        /// <summary>
        /// Reads and writes must happen on the thread that owns this object, because GetValue and
        /// SetValue check access on each call.
        /// </summary>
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
        /// WPF rejects a SetValue whose value is not of this enum type, so the getter's cast cannot
        /// fail for stored values.
        /// </summary>
        public static readonly DependencyProperty lineRangeModeProperty = DependencyProperty.Register("lineRangeMode", typeof(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LineRangeMode), typeof(Spectrascope_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLineRangeModeChanged)));
        private static void OnLineRangeModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Spectrascope_MonitorDependencyObject depObj = d as Spectrascope_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("lineRangeMode");
        }
        public CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LineRangeMode lineRangeMode {
            get { return (CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LineRangeMode)GetValue(lineRangeModeProperty); }
            set {
                // Enum values compare by their underlying number, so two names for the same number
                // count as equal and notify nothing.
                if (lineRangeMode != value) {
                    SetValue(lineRangeModeProperty, value);
                    OnPropertyChanged("lineRangeMode");
                }
            }
        }


        /// <summary>
        /// Start and end are separate properties, so a caller setting both causes two rounds of
        /// change events, and listeners can see a state where only one has changed.
        /// </summary>
        public static readonly DependencyProperty lineRangeStartProperty = DependencyProperty.Register("lineRangeStart", typeof(int), typeof(Spectrascope_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLineRangeStartChanged)));
        private static void OnLineRangeStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Spectrascope_MonitorDependencyObject depObj = d as Spectrascope_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("lineRangeStart");
        }
        public int lineRangeStart {
            get { return (int)GetValue(lineRangeStartProperty); }
            set {
                // Each real change notifies subscribers twice, once from OnLineRangeStartChanged
                // during SetValue and once from the call below.
                if (lineRangeStart != value) {
                    SetValue(lineRangeStartProperty, value);
                    OnPropertyChanged("lineRangeStart");
                }
            }
        }


        public static readonly DependencyProperty lineRangeEndProperty = DependencyProperty.Register("lineRangeEnd", typeof(int), typeof(Spectrascope_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLineRangeEndChanged)));
        private static void OnLineRangeEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Spectrascope_MonitorDependencyObject depObj = d as Spectrascope_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("lineRangeEnd");
        }
        public int lineRangeEnd {
            get { return (int)GetValue(lineRangeEndProperty); }
            set {
                if (lineRangeEnd != value) {
                    SetValue(lineRangeEndProperty, value);
                    OnPropertyChanged("lineRangeEnd");
                }
            }
        }
    }
}
