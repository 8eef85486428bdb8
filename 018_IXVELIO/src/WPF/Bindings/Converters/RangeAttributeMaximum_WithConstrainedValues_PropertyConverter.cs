using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using IXVELIO.DataTypeHandle;

namespace IXVELIO.WPF.Bindings.Converters
{
    /// <summary>
    /// The smallest of the maximum value permitted by a <see cref="RangeAttribute"/> and the 
    /// additional binding values.
    /// </summary>
    public class RangeAttributeMaximum_WithConstrainedValues_PropertyConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the object that owns the property named by the ConverterParameter; later
        /// values are extra upper limits.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
                return null;

            string property = parameter as string;

            // 1. Bind Source/DataContext. Example: Shape. <- Bind Shape obj.
            object dataContext = values[0];
            // Without a source object there is no property to read the attribute from.
            if (dataContext == null)
                return null;

            // Could error if Inherit Property Name is different or dependency Property.
            // < Get Property from reflection. >
            PropertyInfo pInfo = dataContext.GetType().GetProperty(property);

            {
                // This call throws NullReferenceException when the named property does not exist
                // on the source type; that exception is not caught here.
                pInfo.GetType();
            }
            #region < Extract from pInfo.GetCustomAttributes(true); >

            // 2. < Extract from pInfo.GetCustomAttributes(true); > Value(Maximum) from Attribute [Range(0, 100)].
            var rangeAttribute = pInfo.GetCustomAttributes(typeof(RangeAttribute), true).FirstOrDefault() as RangeAttribute;

            // Holds the candidate limits; the result is the smallest of them.
            List<object> listMin = new List<object>();

            // Maximum is stored as declared on the attribute, so an int Range gives an int; Min on
            // mixed boxed types throws when comparing, so the extra bindings must match that type.
            if (rangeAttribute != null)
                listMin.Add(rangeAttribute.Maximum);

            #endregion

            // 3. < Additional Param > Include Multiple Bindings Values.
            if (values.Length > 1)
            {
                // Start w/ Index 1 
                // < Remove First Param for Multibinding> [bSource, Param2, Param3....]
                for (int i = 1; i < values.Count(); i++)
                {
                    // Note: Last Param requires to contain Constrained Value.
                    listMin.Add(values[i]);
                }
            }
            // Empty when there is no Range attribute and no extra bindings.
            if (listMin.IsNullOrEmpty())
                return null;
            // With [Range(0, 100)] and an extra value of 80, the result is 80.
            return listMin.Min();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
