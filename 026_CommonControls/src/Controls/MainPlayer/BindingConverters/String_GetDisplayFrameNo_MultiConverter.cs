/*
 * Formats a frame number for display. The first binding value, a long, plus Increment is passed to
 * the player's GetDisplayFrameNo, and the result is turned into a string. DefaultString is
 * returned instead when there are no values, when the first value is not a long, or when a second
 * value is false.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using System;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.BindingConverters
{
    public class String_GetDisplayFrameNo_MultiConverter : IMultiValueConverter
    {
        private string _DefaultString = "--";
        public string DefaultString
        {
            get { return _DefaultString; }
            set { _DefaultString = value; }
        }

        private long _Increment = 0;
        public long Increment
        {
            get { return _Increment; }
            set { _Increment = value; }
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
                return DefaultString;
            var longFrameDataNo = values[0] as Nullable<long>;
            if (longFrameDataNo == null)
                return DefaultString;

            if(values.Length >= 2)
            {
                // Only an explicit false hides the number; a null or non-bool second value still
                // shows it.
                if(values[1] as bool? == false)
                    return DefaultString;
            }

            return AXPlayerController.Instance().GetDisplayFrameNo(longFrameDataNo.Value + Increment).ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
