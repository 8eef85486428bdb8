/*
 * Builds the menu label for a Dolby Vision target display as "ID - name". Predefined displays may
 * override both parts from attributes on their predefined type: the Description attribute supplies
 * the name and the PredefinedTargetDisplayID attribute supplies the ID. If either attribute is
 * absent, the display's own value stays.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DolbyVision.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.ContextMenus
{
    public class String_DolbyVisionTargetDisplay_ItemDescription : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var targetDisplay = value as DolbyVisionEachData.TargetDisplay;
            if (targetDisplay == null)
                return null;

            string name = targetDisplay.Name;
            int ID = targetDisplay.ID;
            if (targetDisplay.PredefinedTargetDisplayType != null)
            {
                var namedesc =  (((PredefinedTargetDisplayType)targetDisplay.PredefinedTargetDisplayType).GetAttribute<System.ComponentModel.DescriptionAttribute>());
                if (namedesc != null)
                    name = namedesc.Description;
                var dvID = ((PredefinedTargetDisplayType)targetDisplay.PredefinedTargetDisplayType).GetAttribute<PredefinedTargetDisplayIDAttribute>();
                if (dvID != null)
                    ID = dvID.dolbyVisionTargetDisplayID;
            }

            // For example, ID 12 with name Custom gives "12 - Custom".
            return ID.ToString() + " - " + name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
