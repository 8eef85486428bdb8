/*
 * Holds display and line-range settings as WPF dependency properties and republishes every change
 * as an INotifyPropertyChanged event: isVisible, showLineRangeMarkers, a LineRangeMode value, and
 * integer lineRangeStart and lineRangeEnd. Each property is registered with a static callback that
 * runs whenever WPF sees a new effective value and forwards the name to OnPropertyChanged. The CLR
 * wrapper reads through GetValue and, on a differing value, writes through SetValue and raises the
 * event again. None declares a default or a coercion, so they start at false, false,
 * default(LineRangeMode), 0 and 0 and accept any value of their type.
 */
using System.Windows;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish {

    public class VideoToolbar_MonitorDependencyObject : DependencyObject, System.ComponentModel.INotifyPropertyChanged {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Subscribers are invoked synchronously on the caller's thread, which for these properties
        /// is the object's owning thread.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// isVisible is a registered property of this DependencyObject, not UIElement visibility,
        /// and setting it changes no layout by itself.
        /// </summary>
        public static readonly DependencyProperty isVisibleProperty = DependencyProperty.Register("isVisible", typeof(bool), typeof(VideoToolbar_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnIsVisibleChanged)));
        private static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            VideoToolbar_MonitorDependencyObject depObj = d as VideoToolbar_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("isVisible");
        }
        /// <summary>
        /// An equal assignment costs one GetValue in the setter and nothing else.
        /// </summary>
        public bool isVisible {
            get { return (bool)GetValue(isVisibleProperty); }
            set {
                if (isVisible != value) {
                    SetValue(isVisibleProperty, value);
                    OnPropertyChanged("isVisible");
                }
            }
        }

        /// <summary>
        /// The callback receives old and new values in e but passes on only the name, so listeners
        /// must read the property to learn the new value.
        /// </summary>
        public static readonly DependencyProperty showLineRangeMarkersProperty = DependencyProperty.Register("showLineRangeMarkers", typeof(bool), typeof(VideoToolbar_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnShowLineRangeMarkersChanged)));
        private static void OnShowLineRangeMarkersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            VideoToolbar_MonitorDependencyObject depObj = d as VideoToolbar_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("showLineRangeMarkers");
        }
        public bool showLineRangeMarkers {
            get { return (bool)GetValue(showLineRangeMarkersProperty); }
            set {
                if (showLineRangeMarkers != value) {
                    SetValue(showLineRangeMarkersProperty, value);
                    OnPropertyChanged("showLineRangeMarkers");
                }
            }
        }

        /// <summary>
        /// Waveforms_MonitorDependencyObject and Spectrascope_MonitorDependencyObject also register
        /// a LineRangeMode property under this name, but values are kept per owner type and per
        /// instance, so changing one does not touch the others.
        /// </summary>
        public static readonly DependencyProperty lineRangeModeProperty = DependencyProperty.Register("lineRangeMode", typeof(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LineRangeMode), typeof(VideoToolbar_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLineRangeModeChanged)));
        private static void OnLineRangeModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            VideoToolbar_MonitorDependencyObject depObj = d as VideoToolbar_MonitorDependencyObject;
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
        /// lineRangeStart and lineRangeEnd are independent; nothing here orders them or ties them
        /// to lineRangeMode.
        /// </summary>
        public static readonly DependencyProperty lineRangeStartProperty = DependencyProperty.Register("lineRangeStart", typeof(int), typeof(VideoToolbar_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLineRangeStartChanged)));
        private static void OnLineRangeStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            VideoToolbar_MonitorDependencyObject depObj = d as VideoToolbar_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("lineRangeStart");
        }
        public int lineRangeStart {
            get { return (int)GetValue(lineRangeStartProperty); }
            set {
                // When the value differs, SetValue runs OnLineRangeStartChanged, so
                // PropertyChanged fires before the call below fires it a second time.
                if (lineRangeStart != value) {
                    SetValue(lineRangeStartProperty, value);
                    OnPropertyChanged("lineRangeStart");
                }
            }
        }


        public static readonly DependencyProperty lineRangeEndProperty = DependencyProperty.Register("lineRangeEnd", typeof(int), typeof(VideoToolbar_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLineRangeEndChanged)));
        private static void OnLineRangeEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            VideoToolbar_MonitorDependencyObject depObj = d as VideoToolbar_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("lineRangeEnd");
        }
        /// <summary>
        /// Setting lineRangeEnd to 480 when it holds 0 passes the check, stores 480 and notifies;
        /// setting 480 again stops at the check.
        /// </summary>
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
