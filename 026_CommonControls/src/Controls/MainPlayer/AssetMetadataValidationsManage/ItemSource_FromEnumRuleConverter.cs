/*
 * WPF converter that turns a validation rule object into the list of choices for its enum. When
 * the rule's type derives from EnumRule<T>, T is read from the rule type's direct base type and
 * handed to EnumHelper to build the items source. Any other rule yields null.
 */
using IXVELIO.DataTypeHandle;
using IXVELIO.Validations;
using IXVELIO.Validations.ValidationRules;
using IXVELIO.WPF.Controls;
using System;
using System.Linq;

namespace CommonControls.Controls.MainPlayer.AssetMetadataValidationsManage
{
    public class ItemSource_FromEnumRuleConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            Type ruleType = value.GetType();
            bool result = ruleType.IsSubClassOfGeneric(typeof(EnumRule<>));
            if (!result)
                return null;

            Type enumType = ruleType.BaseType.GetGenericArguments().FirstOrDefault();
            return EnumHelper.GetItemsSourceFromEnumType(enumType);
        }


        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new NotImplementedException();
        }
    }
}
