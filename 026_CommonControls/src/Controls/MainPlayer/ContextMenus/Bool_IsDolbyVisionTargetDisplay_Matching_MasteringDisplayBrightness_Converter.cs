/*
 * Reports whether a Dolby Vision target display is valid for matching the mastering display
 * brightness. It hands the player controller, the target display and the Dolby Vision data from
 * the first three bound values to the controller's Dolby Vision manager.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DolbyVision.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.ContextMenus
{
    public class Bool_IsDolbyVisionTargetDisplay_Matching_MasteringDisplayBrightness_Converter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
                return false;
            if (values.Count() < 3)
                return false;

            // Each value must have its expected type, in this order. A missing value or one of
            // another type makes the result false instead of throwing.
            AXPlayerController axPlayerController = values[0] as AXPlayerController;
            if (axPlayerController == null)
                return false;
            DolbyVisionEachData.TargetDisplay targetDisplay = values[1] as DolbyVisionEachData.TargetDisplay;
            if (targetDisplay == null)
                return false;
            DolbyVisionData DVData = values[2] as DolbyVisionData;
            if (DVData == null)
                return false;

            return axPlayerController.dolbyVisionMgr.IsTargetDisplayValidForMatchingMasterDisplayBrightness(targetDisplay, DVData);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
