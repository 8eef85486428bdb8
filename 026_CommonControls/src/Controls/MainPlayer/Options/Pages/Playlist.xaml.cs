/*
 * Holds two binding converters used by playlist font settings and the code-behind of the Playlist
 * options page, which only builds its markup and raises property change notifications.
 */
namespace CommonControls.Controls.MainPlayer.Options.Pages;

public class FontWeight_ToIntConverter: System.Windows.Data.IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Despite its name, Convert turns an int OpenType weight such as 700 into a FontWeight,
        // and ConvertBack returns the int. The value must be a boxed int, and FromOpenTypeWeight
        // accepts only 1 to 999.
        return System.Windows.FontWeight.FromOpenTypeWeight((int)value);
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return ((System.Windows.FontWeight)value).ToOpenTypeWeight();
    }
}

public class FontFamily_ToStringConverter: System.Windows.Data.IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Convert builds a FontFamily from the source string, and a non-string source becomes null
        // through the as-cast.
        return new System.Windows.Media.FontFamily((value as string));
    }
    
    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        System.Windows.Media.FontFamily font = value as System.Windows.Media.FontFamily;
        if (font != null)
        {
            // ConvertBack returns the family's text form and gives null for anything that is not a
            // FontFamily.
            return font.ToString();
        }

        return null;
    }
}

/// <summary>
/// Interaction logic for Playlist.xaml
/// </summary>
public partial class Playlist : System.Windows.Controls.UserControl,
    System.Windows.Markup.IComponentConnector,
    System.ComponentModel.INotifyPropertyChanged
{
    public Playlist()
    {
        this.InitializeComponent();
    }

    [field: System.NonSerialized]
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    public virtual void OnPropertyChanged(string propertyName)
    {
        System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
        if (handler != null)
        {
            handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
