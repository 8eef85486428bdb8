/*
 * Narrows a list of Dolby Vision target displays to the custom ones, keeping entries that are
 * neither the mastering display nor tied to a predefined type.
 */
using CommonControls.Code.MainPlayer.DolbyVision.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.ContextMenus
{
    public class DolbyVisionNonPredefinedTargetDisplayCollectionConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var targetDisplays = value as List<DolbyVisionEachData.TargetDisplay>;
            if (targetDisplays.IsNullOrEmpty())
                return null;

            // Returns a deferred LINQ query over the same list, so it is re-evaluated each time it
            // is enumerated. Input that is not a List of target displays, or is empty, gives null.
            return targetDisplays.Where(td =>
            {
                return (!td.IsMastering && td.PredefinedTargetDisplayType == null);
            });
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
