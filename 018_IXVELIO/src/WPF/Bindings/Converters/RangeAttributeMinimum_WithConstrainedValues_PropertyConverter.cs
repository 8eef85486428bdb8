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
    /// The largest of the minimum value permitted by a <see cref="RangeAttribute"/> and the 
    /// additional binding values.
    /// </summary>
    public class RangeAttributeMinimum_WithConstrainedValues_PropertyConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the object that owns the property named by the ConverterParameter; later
        /// values are extra lower limits.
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

            // 2. < Extract from pInfo.GetCustomAttributes(true); > Value(Minimum) from Attribute [Range(0, 100)].
            var rangeAttribute = pInfo.GetCustomAttributes(typeof(RangeAttribute), true).FirstOrDefault() as RangeAttribute;
            // Holds the candidate limits; despite its name, the result is the largest of them.
            List<object> listMin = new List<object>();

            // Minimum keeps the declared type of the attribute, so the extra bindings must be of
            // the same type for Max to compare them.
            if (rangeAttribute != null)
                listMin.Add(rangeAttribute.Minimum);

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
            // With [Range(0, 100)] and an extra value of 20, the result is 20.
            return listMin.Max();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
