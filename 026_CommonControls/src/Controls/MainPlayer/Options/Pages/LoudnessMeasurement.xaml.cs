/*
 * Options page for loudness measurement that adds nothing beyond building its markup and raising
 * property change notifications.
 */
namespace CommonControls.Controls.MainPlayer.Options.Pages;

/// <summary>
/// Interaction logic for LoudnessMeasurement.xaml
/// </summary>
public partial class LoudnessMeasurement: System.Windows.Controls.UserControl,
    System.Windows.Markup.IComponentConnector,
     System.ComponentModel.INotifyPropertyChanged
{
    public LoudnessMeasurement()
    {
        // The shared controller refreshes the install state before InitializeComponent, so
        // anything the markup reads during construction sees the updated value.
        CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().RefreshLanguageDetectionAPIInstalledState();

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
