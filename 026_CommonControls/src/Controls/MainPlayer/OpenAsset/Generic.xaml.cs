/*
 * Resource dictionary code-behind whose only handler saves the shared application settings each
 * time a binding pushes a value to its source, so a changed setting is written at once.
 */
using IXVELIO.DataTypeHandle;


namespace CommonControls.Controls.MainPlayer.OpenAsset
{
    /// <summary>
    /// Interaction logic for Generic.xaml
    /// </summary>
    public partial class Generic : System.Windows.ResourceDictionary
    {
        private void EnableAutoLoadExternalSubtitleFiles_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs args)
        {
            var appSettingsData = Code.MainPlayer.ApplicationSettings.AppSettingsManager.Instance.data;
            appSettingsData.Save();
        }
    }
}
