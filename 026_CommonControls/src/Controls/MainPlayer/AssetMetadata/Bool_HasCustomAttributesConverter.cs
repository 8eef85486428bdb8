/*
 * Tells whether a displayed metadata field carries at least one attribute of every Type passed
 * after it in the multi-binding. It checks each requested type in turn and stops at the first one
 * with no match. For example, with attributes of types A and B, the bindings (field, A, B) give
 * true and (field, A, C) give false at C.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Security.AccessControl;
using System.Windows.Data;
using CommonControls.Code.MainPlayer;
using IXVELIO.WPF.Bindings.Converters;
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using static CommonControls.Code.MainPlayer.LanguageDetection.LanguageDetectionManager;
using static CommonControls.Code.MainPlayer.Data.AssetMetadata;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.Object;

namespace CommonControls.Controls.MainPlayer.AssetMetadata
{
    public class Bool_HasCustomAttributesConverter : System.Windows.Data.IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // At least one Type must follow the field; with only the field bound, the result is
            // false.
            if (values.Count() <= 1)
                return false;

            var odc = values[0] as ObjectDisplay;
            if (odc == null)
                return false;

            if (odc.attrs == null)
                return false;
            if (odc.attrs.Count <= 0)
                return false;

            var flag = true;
            for (var i =1; i < values.Count(); i++)
            {
                // A value that is not a Type becomes null, and no attribute's type can equal null,
                // so that binding makes the result false.
                var checkType = values[i] as Type;
                bool bExisted = false;
                foreach (var attr in odc.attrs)
                {
                    // The types must match exactly, so an attribute of a derived type does not
                    // satisfy its base type.
                    if (attr.GetType() == checkType)
                    {
                        bExisted = true;
                        break;
                    }
                }
                if(!bExisted)
                {
                    flag = false;
                    break;
                }
            }
            return flag;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
