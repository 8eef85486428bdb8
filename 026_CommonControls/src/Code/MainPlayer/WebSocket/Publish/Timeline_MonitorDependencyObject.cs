/*
 * Holds two bool flags, assetsErrorsLogToTimeline_Waveforms and
 * assetsErrorsLogToTimeline_Vectorscope, as WPF dependency properties that start as false. Each
 * change of either flag, however it is made, reaches PropertyChanged through its registered
 * callback. Assignments through the wrappers also raise the event themselves when the value
 * differs.
 */
using System.Windows;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish {

    public class Timeline_MonitorDependencyObject : DependencyObject, System.ComponentModel.INotifyPropertyChanged {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Virtual, so a subclass can override it to react to both flags in one place; an override
        /// that skips the base call stops all PropertyChanged events.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// The registered name keeps the underscore and must match the wrapper name and the strings
        /// passed to OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty assetsErrorsLogToTimeline_WaveformsProperty = DependencyProperty.Register("assetsErrorsLogToTimeline_Waveforms", typeof(bool), typeof(Timeline_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnAssetsErrorsLogToTimeline_WaveformsChanged)));
        private static void OnAssetsErrorsLogToTimeline_WaveformsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Timeline_MonitorDependencyObject depObj = d as Timeline_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("assetsErrorsLogToTimeline_Waveforms");
        }
        public bool assetsErrorsLogToTimeline_Waveforms {
            get { return (bool)GetValue(assetsErrorsLogToTimeline_WaveformsProperty); }
            set {
                // Comparing before SetValue keeps a repeated assignment of the same flag from
                // raising PropertyChanged.
                if (assetsErrorsLogToTimeline_Waveforms != value) {
                    SetValue(assetsErrorsLogToTimeline_WaveformsProperty, value);
                    OnPropertyChanged("assetsErrorsLogToTimeline_Waveforms");
                }
            }
        }

        public static readonly DependencyProperty assetsErrorsLogToTimeline_VectorscopeProperty = DependencyProperty.Register("assetsErrorsLogToTimeline_Vectorscope", typeof(bool), typeof(Timeline_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnAssetsErrorsLogToTimeline_VectorscopeChanged)));
        /// <summary>
        /// The type check guards the cast; for an instance of this class it always passes.
        /// </summary>
        private static void OnAssetsErrorsLogToTimeline_VectorscopeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Timeline_MonitorDependencyObject depObj = d as Timeline_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("assetsErrorsLogToTimeline_Vectorscope");
        }
        public bool assetsErrorsLogToTimeline_Vectorscope {
            get { return (bool)GetValue(assetsErrorsLogToTimeline_VectorscopeProperty); }
            set {
                if (assetsErrorsLogToTimeline_Vectorscope != value) {
                    SetValue(assetsErrorsLogToTimeline_VectorscopeProperty, value);
                    OnPropertyChanged("assetsErrorsLogToTimeline_Vectorscope");
                }
            }
        }
    }
}
