/*
 * Holds three collections of LoudnessMeasurementWork, one collection of LoudnessMeasurementConfig
 * and a decimal-place count as WPF dependency properties, and passes their changes on to
 * INotifyPropertyChanged listeners. Each property has a static change callback, registered in its
 * metadata, and a CLR wrapper. The wrapper's setter skips equal values, stores with SetValue and
 * then raises PropertyChanged itself. The callback covers writes that bypass the wrapper, such as
 * bindings or direct SetValue calls. No defaults are registered, so the collections start as null
 * and the count as 0.
 */
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using IXVELIO.Object;
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Xceed.Wpf.Toolkit;
using static CommonControls.Code.MainPlayer.AudioLoudnessManager.LoudnessMeasurementConfig;
namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    /// <summary>
    /// As a DependencyObject, an instance belongs to the thread that created it, so GetValue and
    /// SetValue from another thread throw InvalidOperationException; every wrapper here goes
    /// through them.
    /// </summary>
    public class AudioLoudness_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Virtual and shared by every callback and setter in this class, so an override changes
        /// the notification for all five properties at once.
        /// </summary>
        public virtual void OnPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// WPF calls this after the effective value changes, whatever the source, so changes made
        /// by binding or SetValue still reach listeners. Because it is static, it recovers the
        /// instance from d and returns without notifying when d is not this class.
        /// </summary>
        private static void OnLoudnessMeasurementWorksChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioLoudness_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("loudnessMeasurementWorks");
        }
        /// <summary>
        /// The registered name, the CLR property name and the string raised must stay identical;
        /// renaming only one leaves listeners watching a name that is never raised.
        /// </summary>
        public static readonly DependencyProperty loudnessMeasurementWorksProperty = DependencyProperty.Register("loudnessMeasurementWorks", typeof(ExObservableCollection<LoudnessMeasurementWork>), typeof(AudioLoudness_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLoudnessMeasurementWorksChanged));
        public ExObservableCollection<LoudnessMeasurementWork> loudnessMeasurementWorks
        {
            get
            {
                return (ExObservableCollection<LoudnessMeasurementWork>)GetValue(loudnessMeasurementWorksProperty);
            }
            set
            {
                // Object.Equals is true for the same reference or for two nulls, and otherwise
                // defers to the collection's own Equals; a match returns without storing or
                // notifying. A different value makes SetValue run the callback above, which raises
                // PropertyChanged, and the next line raises it again, so a change made through the
                // setter reaches listeners twice.
                if (Object.Equals(loudnessMeasurementWorks, value))
                {
                    return;
                }
                SetValue(loudnessMeasurementWorksProperty, value);
                OnPropertyChanged("loudnessMeasurementWorks");
            }
        }

        private static void OnOutputLoudnessMeasurementWorksChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioLoudness_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("outputLoudnessMeasurementWorks");
        }
        /// <summary>
        /// Follows the same pattern under its own name; only replacing the collection is reported,
        /// because adding items to it does not change the property value.
        /// </summary>
        public static readonly DependencyProperty outputLoudnessMeasurementWorksProperty = DependencyProperty.Register("outputLoudnessMeasurementWorks", typeof(ExObservableCollection<LoudnessMeasurementWork>), typeof(AudioLoudness_MonitorDependencyObject), new FrameworkPropertyMetadata(OnOutputLoudnessMeasurementWorksChanged));
        public ExObservableCollection<LoudnessMeasurementWork> outputLoudnessMeasurementWorks
        {
            get
            {
                return (ExObservableCollection<LoudnessMeasurementWork>)GetValue(outputLoudnessMeasurementWorksProperty);
            }
            set
            {
                if (Object.Equals(outputLoudnessMeasurementWorks, value))
                {
                    return;
                }
                SetValue(outputLoudnessMeasurementWorksProperty, value);
                OnPropertyChanged("outputLoudnessMeasurementWorks");
            }
        }

        private static void OnAssetAudioTrackLoudnessMeasurementWorksChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioLoudness_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("assetAudioTrackLoudnessMeasurementWorks");
        }
        public static readonly DependencyProperty assetAudioTrackLoudnessMeasurementWorksProperty = DependencyProperty.Register("assetAudioTrackLoudnessMeasurementWorks", typeof(ExObservableCollection<LoudnessMeasurementWork>), typeof(AudioLoudness_MonitorDependencyObject), new FrameworkPropertyMetadata(OnAssetAudioTrackLoudnessMeasurementWorksChanged));
        public ExObservableCollection<LoudnessMeasurementWork> assetAudioTrackLoudnessMeasurementWorks
        {
            get
            {
                return (ExObservableCollection<LoudnessMeasurementWork>)GetValue(assetAudioTrackLoudnessMeasurementWorksProperty);
            }
            set
            {
                if (Object.Equals(assetAudioTrackLoudnessMeasurementWorks, value))
                {
                    return;
                }
                SetValue(assetAudioTrackLoudnessMeasurementWorksProperty, value);
                OnPropertyChanged("assetAudioTrackLoudnessMeasurementWorks");
            }
        }

        private static void OnDisplayValueDecimalPlaceCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioLoudness_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("displayValueDecimalPlaceCount");
        }
        public static readonly DependencyProperty displayValueDecimalPlaceCountProperty = DependencyProperty.Register("displayValueDecimalPlaceCount", typeof(int), typeof(AudioLoudness_MonitorDependencyObject), new FrameworkPropertyMetadata(OnDisplayValueDecimalPlaceCountChanged));
        /// <summary>
        /// Going from the default 0 to 2 finds 0 != 2, stores 2, and raises
        /// displayValueDecimalPlaceCount from the callback and again from the setter. Setting 2 a
        /// second time returns at the check with no event. No range is enforced, so a negative
        /// count is stored as given.
        /// </summary>
        public int displayValueDecimalPlaceCount
        {
            get
            {
                return (int)GetValue(displayValueDecimalPlaceCountProperty);
            }
            set
            {
                if (displayValueDecimalPlaceCount == value)
                {
                    return;
                }
                SetValue(displayValueDecimalPlaceCountProperty, value);
                OnPropertyChanged("displayValueDecimalPlaceCount");
            }
        }

        private static void OnCustomLoudnessMeasurementConfigsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var owner = d as AudioLoudness_MonitorDependencyObject;
            if (owner is null)
            {
                return;
            }
            owner.OnPropertyChanged("customLoudnessMeasurementConfigs");
        }
        /// <summary>
        /// Holds configs rather than works, but keeps the same rules: null until assigned, and
        /// notified only when the reference is replaced.
        /// </summary>
        public static readonly DependencyProperty customLoudnessMeasurementConfigsProperty = DependencyProperty.Register("customLoudnessMeasurementConfigs", typeof(ExObservableCollection<LoudnessMeasurementConfig>), typeof(AudioLoudness_MonitorDependencyObject), new FrameworkPropertyMetadata(OnCustomLoudnessMeasurementConfigsChanged));
        public ExObservableCollection<LoudnessMeasurementConfig> customLoudnessMeasurementConfigs
        {
            get
            {
                return (ExObservableCollection<LoudnessMeasurementConfig>)GetValue(customLoudnessMeasurementConfigsProperty);
            }
            set
            {
                if (Object.Equals(customLoudnessMeasurementConfigs, value))
                {
                    return;
                }
                SetValue(customLoudnessMeasurementConfigsProperty, value);
                OnPropertyChanged("customLoudnessMeasurementConfigs");
            }
        }

    }
}
