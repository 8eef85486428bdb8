using Avalonia.Data.Converters;
using System.Globalization;

namespace Dorvorio.SubtitleEdit.Logic.ValueConverters;

/// <summary>
/// true as false and false as true, e.g. to disable a button while work runs.
/// </summary>
public class InverseBooleanConverter : IValueConverter
{
    public static readonly InverseBooleanConverter Instance = new();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : value;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : value;
}
