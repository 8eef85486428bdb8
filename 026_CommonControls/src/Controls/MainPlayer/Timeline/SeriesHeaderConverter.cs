/*
 * Builds the flat list of top-level rows for the timeline tree from a TimelineData. All categories
 * come first, in their own order, followed by the series whose CategoryParent is null. Series that
 * have a parent category are left out here. A TimelineData with neither categories nor series
 * yields an empty list rather than null.
 */
using CommonControls.Controls.MainPlayer.Timeline.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    public class SeriesHeaderConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
            {
                return null;
            }

            if (values[0] is not TimelineData timelineData)
            {
                return null;
            }

            // The element type is object because the list mixes categories and series.
            List<object> result = new();
            if (!timelineData.Categories.IsNullOrEmpty())
            {
                result.AddRange(timelineData.Categories);
            }

            if (!timelineData.Series.IsNullOrEmpty())
            {
                IEnumerable<TimelineMarkerSeries> noParentSeries = timelineData.Series.Where((s) => s.CategoryParent == null);
                if (!noParentSeries.IsNullOrEmpty())
                {
                    result.AddRange(noParentSeries);
                }
            }

            return result;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
