/*
 * Builds the threshold colors for an audio meter from the yellow and red levels in the app
 * settings. Convert takes the settings threshold and the meter, puts the meter's current
 * ThresholdColors into a new collection, and overwrites the first two thresholds. ConvertBack is
 * not supported.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Controls.AudioMeter;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.AudioMeter
{
    public class ThresholdColorsFromAppSettingsConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            AppSettings.AudioMeter.Threshold audioMeterThreshold = values[0] as AppSettings.AudioMeter.Threshold;
            CommonControls.Controls.AudioMeter.AudioMeter audioMeter = values[1] as CommonControls.Controls.AudioMeter.AudioMeter;
            // If either input is missing, the result is UnsetValue, so the binding falls back
            // instead of receiving null.
            if (audioMeterThreshold == null || audioMeter == null)
                return DependencyProperty.UnsetValue;

            ObservableCollection<CommonControls.Controls.AudioMeter.AudioMeter.ThresholdColor> thresholdColors = new ObservableCollection<CommonControls.Controls.AudioMeter.AudioMeter.ThresholdColor>(audioMeter.ThresholdColors.ToList());
            // Needs at least two entries: index 0 takes the yellow level and index 1 the red one,
            // and any further entries keep their thresholds.
            thresholdColors[0].Threshold = audioMeterThreshold.yellow;
            thresholdColors[1].Threshold = audioMeterThreshold.red;

            return thresholdColors;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
