/*
 * Holds two nullable track identifiers, one for input and one for output, as WPF dependency
 * properties so they can act as binding sources or targets, and reports every change to them
 * through INotifyPropertyChanged. Each identifier has a registered property, a static change
 * callback and a CLR wrapper. Writes through the wrapper go through SetValue, while writes from
 * bindings or direct SetValue calls reach the callback, which raises PropertyChanged with the
 * registered name. Both values default to null.
 */
using System.Linq;
using System.Windows;

using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    //Note that this class inherits from DependencyObject. In order for DataBinding in WPF to operate correctly, both your data source and target should subclass DependencyObject. 
    ///https://social.msdn.microsoft.com/Forums/vstudio/en-US/eed64bdc-b647-470c-9d45-74062d82e443/callback-when-binding-target-is-destroyed?forum=wpf
    public class LiveLoudness_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Listeners receive the exact registered property names, so renaming a property means
        /// changing the Register call, the callback and the setter together.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing is raised when there are no subscribers; because the method is virtual, a
        /// subclass override sees every change notice for both properties.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        //ulong? for the sake of being defaulted to null
        public static readonly DependencyProperty currentLoudnessMeasurementWorkTrackIDForLiveData_ForInputProperty =
        DependencyProperty.Register("currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput",
        typeof(ulong?), typeof(LiveLoudness_MonitorDependencyObject), new FrameworkPropertyMetadata(OnCurrentLoudnessMeasurementWorkTrackIDForLiveData_ForInputChanged));

        /// <summary>
        /// Runs whenever the dependency system changes the stored input value, including changes
        /// made by a binding that never calls the CLR setter.
        /// </summary>
        static void OnCurrentLoudnessMeasurementWorkTrackIDForLiveData_ForInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LiveLoudness_MonitorDependencyObject c = d as LiveLoudness_MonitorDependencyObject;

            // The callback is registered only for this owner type, but the cast check keeps any
            // other object from causing a null dereference.
            if (c == null)
                return;

            c.OnPropertyChanged("currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput");
        }

        public ulong? currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput
        {
            get { return (ulong?)GetValue(currentLoudnessMeasurementWorkTrackIDForLiveData_ForInputProperty); }
            // If the value is already 5, assigning 5 again returns at once, and so does assigning
            // null while it is null, so neither SetValue nor a notice happens.
            set
            {
                //avoid looping
                if (currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput == value)
                    return;

                SetValue(currentLoudnessMeasurementWorkTrackIDForLiveData_ForInputProperty, value);

                OnPropertyChanged("currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput");
            }
        }

        public static readonly DependencyProperty currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutputProperty =
        DependencyProperty.Register("currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput",
        typeof(ulong?), typeof(LiveLoudness_MonitorDependencyObject), new FrameworkPropertyMetadata(OnCurrentLoudnessMeasurementWorkTrackIDForLiveData_ForOutputChanged));

        /// <summary>
        /// Mirrors the input callback for the output identifier.
        /// </summary>
        static void OnCurrentLoudnessMeasurementWorkTrackIDForLiveData_ForOutputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LiveLoudness_MonitorDependencyObject c = d as LiveLoudness_MonitorDependencyObject;

            if (c == null)
                return;

            c.OnPropertyChanged("currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput");
        }

        public ulong? currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput
        {
            get { return (ulong?)GetValue(currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutputProperty); }
            // Follows the same compare-then-store rule as the input wrapper.
            set
            {
                //avoid looping
                if (currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput == value)
                    return;

                SetValue(currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutputProperty, value);

                OnPropertyChanged("currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput");
            }
        }

    }
}
