/*
 * Exposes vectorscope monitor settings as WPF dependency properties that also raise
 * INotifyPropertyChanged. Each setting has a registered DependencyProperty with a static change
 * callback and a CLR wrapper. The wrapper's setter skips equal values, calls SetValue and then
 * raises PropertyChanged itself. Since the callback also raises PropertyChanged, a change through
 * the wrapper notifies twice. A change made by a binding, a style or a direct SetValue notifies
 * once, through the callback. None of the properties registers a default, coercion or validation,
 * so each starts at its type's default and stores any value it is given.
 */
using System.ComponentModel;
using System.Windows;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    public class Vectorscope_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised both by the static change callbacks and by the wrapper setters.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler list is read once through ?., so the call is skipped when there are no
        /// subscribers. Being virtual, it lets a subclass see every notification from both paths.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Registered without a default value, so it starts at false, the default for bool.
        /// </summary>
        public static readonly DependencyProperty showErrorsProperty =
            DependencyProperty.Register("showErrors", typeof(bool), typeof(Vectorscope_MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnShowErrorsChanged));
        /// <summary>
        /// The as-cast makes the callback return quietly if it fires on an object of another type.
        /// </summary>
        private static void OnShowErrorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var parent = d as Vectorscope_MonitorDependencyObject;
            if (parent == null) { return; }
            parent.OnPropertyChanged(nameof(showErrors));
        }
        public bool showErrors
        {
            get { return (bool)GetValue(showErrorsProperty); }
            set
            {
                // GetValue returns the effective value, so the comparison also counts a value that
                // came from a binding or style.
                if (Equals(showErrors, value)) { return; }
                SetValue(showErrorsProperty, value);
                // SetValue has already fired the callback, which raised PropertyChanged, so this
                // is a second notification for the same change.
                OnPropertyChanged(nameof(showErrors));
            }
        }


        /// <summary>
        /// Starts at 0.0, and with no validation any double, including negatives or values above
        /// 100, is stored.
        /// </summary>
        public static readonly DependencyProperty errorThresholdPerecentProperty =
            DependencyProperty.Register("errorThresholdPerecent", typeof(double), typeof(Vectorscope_MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnErrorThresholdPerecentChanged));
        private static void OnErrorThresholdPerecentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var parent = d as Vectorscope_MonitorDependencyObject;
            if (parent == null) { return; }
            parent.OnPropertyChanged(nameof(errorThresholdPerecent));
        }
        public double errorThresholdPerecent
        {
            get { return (double)GetValue(errorThresholdPerecentProperty); }
            set
            {
                // Equals compares boxed doubles, and double.Equals treats NaN as equal to NaN, so
                // setting NaN again is skipped.
                if (Equals(errorThresholdPerecent, value)) { return; }
                SetValue(errorThresholdPerecentProperty, value);
                OnPropertyChanged(nameof(errorThresholdPerecent));
            }
        }


        /// <summary>
        /// Also starts at 0.0 and is independent of errorThresholdPerecent; nothing here orders or
        /// clamps the two thresholds.
        /// </summary>
        public static readonly DependencyProperty errorWhiteThresholdPerecentProperty =
            DependencyProperty.Register("errorWhiteThresholdPerecent", typeof(double), typeof(Vectorscope_MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnErrorWhiteThresholdPerecentChanged));
        private static void OnErrorWhiteThresholdPerecentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var parent = d as Vectorscope_MonitorDependencyObject;
            if (parent == null) { return; }
            parent.OnPropertyChanged(nameof(errorWhiteThresholdPerecent));
        }
        public double errorWhiteThresholdPerecent
        {
            get { return (double)GetValue(errorWhiteThresholdPerecentProperty); }
            set
            {
                if (Equals(errorWhiteThresholdPerecent, value)) { return; }
                SetValue(errorWhiteThresholdPerecentProperty, value);
                OnPropertyChanged(nameof(errorWhiteThresholdPerecent));
            }
        }



        /// <summary>
        /// A plain bool starting at false. This type does not tie it to lineRangeMode,
        /// lineRangeStart or lineRangeEnd, which change independently.
        /// </summary>
        public static readonly DependencyProperty lineRangeSyncFromVideoToolsCommonSettingsProperty =
            DependencyProperty.Register("lineRangeSyncFromVideoToolsCommonSettings", typeof(bool), typeof(Vectorscope_MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnLineRangeSyncFromVideoToolsCommonSettingsChanged));
        private static void OnLineRangeSyncFromVideoToolsCommonSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var parent = d as Vectorscope_MonitorDependencyObject;
            if (parent == null) { return; }
            parent.OnPropertyChanged(nameof(lineRangeSyncFromVideoToolsCommonSettings));
        }
        public bool lineRangeSyncFromVideoToolsCommonSettings
        {
            get { return (bool)GetValue(lineRangeSyncFromVideoToolsCommonSettingsProperty); }
            set
            {
                if (Equals(lineRangeSyncFromVideoToolsCommonSettings, value)) { return; }
                SetValue(lineRangeSyncFromVideoToolsCommonSettingsProperty, value);
                OnPropertyChanged(nameof(lineRangeSyncFromVideoToolsCommonSettings));
            }
        }

        /// <summary>
        /// With no default given, it starts at the LineRangeMode enum's zero value.
        /// </summary>
        public static readonly DependencyProperty lineRangeModeProperty =
            DependencyProperty.Register("lineRangeMode", typeof(AXPlayerWrapper.LineRangeMode), typeof(Vectorscope_MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnLineRangeModeChanged));
        private static void OnLineRangeModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var parent = d as Vectorscope_MonitorDependencyObject;
            if (parent == null) { return; }
            parent.OnPropertyChanged(nameof(lineRangeMode));
        }
        public AXPlayerWrapper.LineRangeMode lineRangeMode
        {
            get { return (AXPlayerWrapper.LineRangeMode)GetValue(lineRangeModeProperty); }
            set
            {
                if (Equals(lineRangeMode, value)) { return; }
                SetValue(lineRangeModeProperty, value);
                OnPropertyChanged(nameof(lineRangeMode));
            }
        }

        /// <summary>
        /// Starts at 0 and is not checked against lineRangeEnd, so a start above the end is stored
        /// as given.
        /// </summary>
        public static readonly DependencyProperty lineRangeStartProperty =
            DependencyProperty.Register("lineRangeStart", typeof(int), typeof(Vectorscope_MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnLineRangeStartChanged));
        private static void OnLineRangeStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var parent = d as Vectorscope_MonitorDependencyObject;
            if (parent == null) { return; }
            parent.OnPropertyChanged(nameof(lineRangeStart));
        }
        public int lineRangeStart
        {
            get { return (int)GetValue(lineRangeStartProperty); }
            set
            {
                if (Equals(lineRangeStart, value)) { return; }
                SetValue(lineRangeStartProperty, value);
                OnPropertyChanged(nameof(lineRangeStart));
            }
        }

        /// <summary>
        /// Starts at 0 with no validation, so negative line numbers are stored as given.
        /// </summary>
        public static readonly DependencyProperty lineRangeEndProperty =
            DependencyProperty.Register("lineRangeEnd", typeof(int), typeof(Vectorscope_MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnLineRangeEndChanged));
        private static void OnLineRangeEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var parent = d as Vectorscope_MonitorDependencyObject;
            if (parent == null) { return; }
            parent.OnPropertyChanged(nameof(lineRangeEnd));
        }
        public int lineRangeEnd
        {
            get { return (int)GetValue(lineRangeEndProperty); }
            set
            {
                // Setting 5 when the value is already 5 raises nothing. Setting 6 raises
                // PropertyChanged once from the callback and again from this setter.
                if (Equals(lineRangeEnd, value)) { return; }
                SetValue(lineRangeEndProperty, value);
                OnPropertyChanged(nameof(lineRangeEnd));
            }
        }
    }
}
