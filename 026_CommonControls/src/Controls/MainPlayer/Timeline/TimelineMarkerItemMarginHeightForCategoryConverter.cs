/*
 * Computes the top margin for a marker series row that sits inside a category, from the series in
 * values[0] and a base margin in values[1]. A series with no parent category gets null. The direct
 * parent, plus each category the GetTargetRecursive walk along CategoryParent passes to the
 * callback, is collected in parentList. Only the size of that list changes the result.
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
    public class TimelineMarkerItemMarginHeightForCategoryConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
            {
                return null;
            }

            if (values.Count() < 2)
            {
                return null;
            }

            // values[1] must be a boxed double and values[0] a marker series; otherwise null is
            // returned.
            if (values[1] is not double topMargin || values[0] is not TimelineMarkerSeries series)
            {
                return null;
            }

            // This extra margin is added only when parentList holds just the direct parent.
            int TopMarginForFirstCategory = 1;
            Category parentCategory = series.CategoryParent;
            if (parentCategory == null)
            {
                return null;
            }

            List<Category> parentList = new() { parentCategory };
            // The callback records each category it receives and returns true when that category
            // directly holds a TimelineMarkerSeries.
            parentCategory.GetTargetRecursive<Category>((p) => p.CategoryParent, (p) =>
            {
                parentList.Add(p);
                if (p.Children.Any((c) => c is TimelineMarkerSeries))
                {
                    return true;
                }

                return false;
            });

            // Because sum is fixed at 1, the height equals topMargin. For example, topMargin 4
            // gives 4, or 5 when parentList has a single entry.
            int sum = 1;
            double calHeight = topMargin * sum;
            if (parentList.Count <= 1)
            {
                calHeight += TopMarginForFirstCategory;
            }

            return calHeight;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
