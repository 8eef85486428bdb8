using Avalonia.Data.Converters;
using System.Globalization;

namespace Dorvorio.SubtitleEdit.Features.Shared.ColorPicker;

/// <summary>
/// A colour as a solid brush, for binding swatches to colour properties.
/// </summary>
public class ColorToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is Color color ? new SolidColorBrush(color) : null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is ISolidColorBrush brush ? brush.Color : default(Color);
    }
}
