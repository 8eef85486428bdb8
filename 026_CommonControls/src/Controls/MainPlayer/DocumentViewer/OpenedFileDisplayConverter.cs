/*
 * Shows only the file name of a path string in the UI, such as "a.pdf" for "C:\docs\a.pdf", and
 * falls back to the localized NotAvailable text when the trimmed input is empty.
 */
using CommonControls.resources;
using IXVELIO.DataTypeHandle;
using System;
using System.Windows;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.DocumentViewer
{
  public class OpenedFileDisplayConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      string str = value as string;
      str = str?.Trim();

      if (str.IsNullOrEmpty()) { return Strings.NotAvailable; }

      try
      {
        // If GetFileName throws, for example on invalid path characters, the trimmed text is shown
        // unchanged instead.
        return System.IO.Path.GetFileName(str);
      }
      catch (Exception) { }
      return str;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
