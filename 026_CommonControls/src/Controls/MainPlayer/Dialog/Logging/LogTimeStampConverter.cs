/*
 * Formats a DateTime log timestamp as day/month/year hour:minute:second. Every field except the
 * year is zero-padded to two digits, and the hour comes from DateTime.Hour, so it runs from 0 to
 * 23. The culture argument is ignored, so the format is fixed. Null or a value that is not a
 * DateTime gives null. ConvertBack throws, so the conversion is one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.Dialog.Logging
{
    public class LogTimeStampConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value.GetType() == typeof(DateTime)) 
            {
                // value is already known to be a boxed DateTime, so HasValue is always true here.
                DateTime? dateTime = value as DateTime?;
                if (dateTime.HasValue) 
                {
                    DateTime logDate = dateTime.Value;

                    return logDate.Day.ToString("D2") + "/" + logDate.Month.ToString("D2") + "/" + logDate.Year.ToString() +
                        " " + logDate.Hour.ToString("D2") + ":" + logDate.Minute.ToString("D2") + ":" + logDate.Second.ToString("D2");
                }
                
            }
            return null;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
