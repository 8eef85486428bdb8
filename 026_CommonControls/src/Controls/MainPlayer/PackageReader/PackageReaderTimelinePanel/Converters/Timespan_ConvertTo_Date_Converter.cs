/*
 * Converts a TimeSpan binding value into a DateTime by adding it to the timeline panel's shared
 * static base offset, so durations land on the same date scale the panel uses; non-TimeSpan input
 * yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.PackageReader.PackageReaderTimelinePanel.Converters
{
    public class Timespan_ConvertTo_Date_Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A boxed TimeSpan passes this test and a null value fails it, so null is returned
            // instead of throwing on the Value access below.
            if (!(value is TimeSpan?)) { return null; }
            var xx = value as TimeSpan?;
            return PackageReaderTimelinePanel.TimelinePanel_BaseOffset.Add(xx.Value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
