/*
 * Holds a single bool flag, allDataIsReady, as a WPF dependency property that starts as false and
 * reports each change as a PropertyChanged event for INotifyPropertyChanged listeners.
 */
using System.Windows;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish {

    public class QCReport_MonitorDependencyObject : DependencyObject, System.ComponentModel.INotifyPropertyChanged {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


        public static readonly DependencyProperty allDataIsReadyProperty = DependencyProperty.Register("allDataIsReady", typeof(bool), typeof(QCReport_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnAllDataIsReadyChanged)));

        /// <summary>
        /// Runs for every change of the effective value, so assignments that bypass the wrapper,
        /// such as a direct SetValue or a binding, still reach PropertyChanged.
        /// </summary>
        private static void OnAllDataIsReadyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            QCReport_MonitorDependencyObject depObj = d as QCReport_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("allDataIsReady");
        }

        public bool allDataIsReady {
            get { return (bool)GetValue(allDataIsReadyProperty); }
            set {
                // Assigning the current value returns without a call to SetValue or any event.
                if (allDataIsReady != value) {
                    SetValue(allDataIsReadyProperty, value);
                    OnPropertyChanged("allDataIsReady");
                }
            }
        }
    }
}
