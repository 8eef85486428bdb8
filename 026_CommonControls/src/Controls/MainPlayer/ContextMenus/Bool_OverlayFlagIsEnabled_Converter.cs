/*
 * Tells whether an overlay option is on. The binding parameter names the overlay flag to check,
 * and the second bound value supplies the flag state; both go to the controller taken from the
 * first bound value. Custom image and text overlays short-circuit to true when the controller
 * reports them disabled by permission.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.ContextMenus
{
    public class Bool_OverlayFlagIsEnabled_Converter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must be a boxed OverlayFlag. A string or any other type from markup
            // gives null here, and the result is false.
            var OverlayFlagToCheck = parameter as AXPlayerWrapper.OverlayFlag?;
            if (OverlayFlagToCheck == null)
                return false;

            if (values.IsNullOrEmpty())
                return false;
            if (values.Count() < 2)
                return false;

            AXPlayerController axPlayerController = values[0] as AXPlayerController;
            if (axPlayerController == null)
                return false;

            AXPlayerWrapper.OverlayFlag? flagToCheck = values[1] as AXPlayerWrapper.OverlayFlag?;
            if (flagToCheck == null)
                return false;

            // When the parameter is CustomImage or CustomText and those overlays are disabled
            // by permission, this branch returns true.
            if((OverlayFlagToCheck == AXPlayerWrapper.OverlayFlag.CustomImage || 
                OverlayFlagToCheck == AXPlayerWrapper.OverlayFlag.CustomText) && 
                axPlayerController.IsImageOrTextOverlayDisabledByPermission)
            {
                return true;
            }
            // The bound flag is passed as its underlying integer, so the controller receives a
            // number rather than the enum value.
            return axPlayerController.OverlayIsEnable((AXPlayerWrapper.OverlayFlag)OverlayFlagToCheck, (int)flagToCheck);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
