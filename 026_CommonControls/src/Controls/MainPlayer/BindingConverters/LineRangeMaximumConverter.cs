/*
 * Computes the largest value allowed for a bound property by taking the smallest of up to three
 * limits. The first is the Maximum of the RangeAttribute on the property named by the converter
 * parameter. The second is the third binding value minus one, used only while the player has an
 * asset package loaded. The third is the fourth binding value, used unchanged. Limits that are
 * missing or not ints are left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.BindingConverters
{
    public class LineRangeMaximumConverter : IMultiValueConverter
    {
        private object GetLineRangeMaximumFromAttribute(object value, object parameter)
        {
            if (value == null)
                return null;

            var propName = parameter as string;
            // Inherited RangeAttributes are searched too, and only the first one found is used.
            var ca = value.GetType().GetProperty(propName).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.RangeAttribute), true)
                .FirstOrDefault() as System.ComponentModel.DataAnnotations.RangeAttribute;
            if (ca == null)
                return null;

            return ca.Maximum;
        }

        #region IMultiValueConverter メンバ

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count() <= 0)
                return null;

            var value = values[0];
            var mins = new System.Collections.Generic.List<object>();
            var limitMax = GetLineRangeMaximumFromAttribute(value, parameter);
            if (limitMax != null)
                mins.Add(limitMax);

            if (values.Length > 2)
            {
                if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().currentAssetPackage != null)
                {
                    // The count is reduced by one, e.g. a count of 100 gives a limit of 99.
                    var assetPackageFrameNum = values[2] as int?;
                    if (assetPackageFrameNum != null)
                        mins.Add(assetPackageFrameNum.Value - 1);
                }
            }

            if (values.Length > 3)
            {
                var assetPackageFrameNum = values[3] as int?;
                if (assetPackageFrameNum != null)
                    mins.Add(assetPackageFrameNum.Value);
            }


            // With no limits the list is empty and Min returns null; with limits 500, 99 and 120
            // the result is 99.
            return mins.Min();
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
        #endregion
    }
}
