using System;
using System.Windows.Data;
using System.Globalization;
using IXVELIO.DataTypeHandle;

namespace IXVELIO.WPF.Bindings.Converters
{
    /// <summary>
    /// True when the string is null or empty.
    /// </summary>
    public class BOOL_EmptyStringConverter : IValueConverter
    {
        /// <summary>
        /// Trim String
        /// </summary>
        public Boolean Trim { get; set; }

        /// <summary>
        /// Inverts Return Value =!...
        /// </summary>
        public Boolean InvertReturnValue { get; set; }

        /// <summary>
        /// True for null or empty text; with Trim, whitespace-only text also counts as empty.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string counts as null.
            string sValue = value as string;

            if (sValue != null)
            { 
                if (Trim == true)
                {
                    sValue = sValue.Trim();
                }

                return InvertReturnValue ? !sValue.IsNullOrEmpty(/*ignoreWhiteSpace*/ false) : sValue.IsNullOrEmpty(/*ignoreWhiteSpace*/ false);
            }
            
            // A null value counts as empty: true, or false when inverted.
            return (InvertReturnValue == true) ? false : true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// True when any of the strings is null or empty.
    /// </summary>
    public class BOOL_AllNonEmptyStringConverter : IMultiValueConverter
    {
        /// <summary>
        /// Trim String
        /// </summary>
        public Boolean Trim { get; set; }

        /// <summary>
        /// Inverts Return Value =!...
        /// </summary>
        public Boolean InvertReturnValue { get; set; }

        /// <summary>
        /// True when any bound string is null or empty; whitespace is not trimmed, even when Trim
        /// is set.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var breturn = false;

            // The loop stops at the first empty value.
            for (int i = 0; ( i < values.Length && !breturn ); i++)
            {
                // (OR)
                if (((values[i] as string).IsNullOrEmpty(/*ignoreWhiteSpace*/ false)) == true)
                {
                    breturn = true;
                }
            }

            return InvertReturnValue ? !breturn : breturn;
        }

        /// <summary>
        /// Splits the value on spaces.
        /// </summary>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        { 
            // The result holds one element per space-separated part and is not matched to
            // targetTypes.
            var parts = ((string)value).Split(' ');
            return parts;
        }
    }
}
