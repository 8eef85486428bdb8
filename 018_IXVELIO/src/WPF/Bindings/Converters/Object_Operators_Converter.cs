/*
 * Folds any number of multi-binding values into one result by applying Operation from left to
 * right with dynamic dispatch. Each subclass supplies one of addition, subtraction, multiplication
 * or division. Convert returns null for no values or any null or unset value. It also returns null
 * when an operation throws, such as a runtime binder error or integer division by zero.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Linq;

namespace IXVELIO.WPF.Bindings.Converters
{
    /// <summary>
    /// Converts two objects (Assumes Integer/ Double types)
    /// <para>Adds by default; override Operation in order to use other simple arithmetic.</para>
    /// </summary>
    public abstract class Object_Operators_Converter : IMultiValueConverter
    {
        /// <summary>
        /// The result type follows dynamic C# arithmetic, so int plus double gives double.
        /// </summary>
        public virtual object Operation(dynamic rs, dynamic nextValue)
        {
            return rs + nextValue;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 0)
                return null;

            // Filter out
            if (values.Any(v => v == null || v == DependencyProperty.UnsetValue))
                return null;

            // The first value seeds the accumulator, so a single value comes back unchanged.
            // Example: 10, 4, 3 with subtraction give (10-4)-3 = 3.
            dynamic rs = values[0];

            try
            {
                for (int i = 1; i < values.Length; i++) 
                {
                    rs = Operation(rs, (dynamic)values[i]);
                }
                return rs;
            }
            catch (Exception)
            {
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class Object_Add_Converter : Object_Operators_Converter
    {
        public override object Operation(dynamic rs, dynamic nextValue)
        {
            return rs + nextValue;
        }
    }

    public class Object_Subtract_Converter : Object_Operators_Converter
    {
        public override object Operation(dynamic rs, dynamic nextValue)
        {
            return rs - nextValue;
        }
    }

    public class Object_Multiply_Converter : Object_Operators_Converter
    {
        public override object Operation(dynamic rs, dynamic nextValue)
        {
            return rs * nextValue;
        }
    }

    public class Object_Divide_Converter : Object_Operators_Converter
    {
        public override object Operation(dynamic rs, dynamic nextValue)
        {
            // Two ints divide with truncation, so 7 / 2 gives 3, while a double operand gives 3.5.
            return rs / nextValue;
        }
    }
}
