/*
 * Keeps three integer settings, rangeMax, rangeMin and rangeStep, as WPF dependency properties and
 * also announces their changes through INotifyPropertyChanged, so both WPF bindings and plain
 * PropertyChanged subscribers can follow them. Each setting has three parts: a static
 * registration, a static change callback that raises PropertyChanged whenever WPF reports a new
 * effective value, and a CLR wrapper. The wrapper's setter skips equal values and otherwise calls
 * SetValue and raises PropertyChanged itself. No default is given in the metadata, so each setting
 * starts at 0, and the class does not check how the three values relate.
 */
using System.Windows;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish {

    public class AudioMeter_MonitorDependencyObject : DependencyObject, System.ComponentModel.INotifyPropertyChanged {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name; the null-conditional call makes it a no-op
        /// when nobody has subscribed.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The registered name must stay equal to the wrapper's name and to the strings passed to
        /// OnPropertyChanged, so all three have to change together on a rename.
        /// </summary>
        public static readonly DependencyProperty rangeMaxProperty = DependencyProperty.Register("rangeMax", typeof(int), typeof(AudioMeter_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnRangeMaxChanged)));
        /// <summary>
        /// WPF calls this after the effective value changes, including changes made by a direct
        /// SetValue or a binding rather than by the setter; the type check guards the cast.
        /// </summary>
        private static void OnRangeMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            AudioMeter_MonitorDependencyObject depObj = d as AudioMeter_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("rangeMax");
        }
        public int rangeMax {
            get { return (int)GetValue(rangeMaxProperty); }
            set {
                // A setter call with a new value notifies twice, once from OnRangeMaxChanged
                // inside SetValue and once from the call after it, while an equal value notifies
                // nothing.
                if (rangeMax != value) {
                    SetValue(rangeMaxProperty, value);
                    OnPropertyChanged("rangeMax");
                }
            }
        }


        public static readonly DependencyProperty rangeMinProperty = DependencyProperty.Register("rangeMin", typeof(int), typeof(AudioMeter_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnRangeMinChanged)));
        private static void OnRangeMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            AudioMeter_MonitorDependencyObject depObj = d as AudioMeter_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("rangeMin");
        }
        public int rangeMin {
            get { return (int)GetValue(rangeMinProperty); }
            set {
                if (rangeMin != value) {
                    SetValue(rangeMinProperty, value);
                    OnPropertyChanged("rangeMin");
                }
            }
        }

        public static readonly DependencyProperty rangeStepProperty = DependencyProperty.Register("rangeStep", typeof(int), typeof(AudioMeter_MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnRangeStepChanged)));
        private static void OnRangeStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            AudioMeter_MonitorDependencyObject depObj = d as AudioMeter_MonitorDependencyObject;
            if (depObj == null)
                return;

            depObj.OnPropertyChanged("rangeStep");
        }
        public int rangeStep {
            get { return (int)GetValue(rangeStepProperty); }
            set {
                if (rangeStep != value) {
                    SetValue(rangeStepProperty, value);
                    OnPropertyChanged("rangeStep");
                }
            }
        }
    }
}
