using System.ComponentModel;
using CommonControls.Code.MainPlayer.ApplicationSettings;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Follows the text language detection switch of the player (feature and
    /// textLanguageDetection setting, applied to AXPlayerController.enableTextLanguageDetect):
    /// turning it on starts detection over the external subtitles of the open file, turning it off
    /// stops it, and the all-completed state is published again. AXPlayerController's
    /// initialisation creates it.
    /// </summary>
    public class ExternalSubtitlesLanguageDetectionManager
    {
        private readonly AXPlayerController axPlayerController;
        private readonly AppSettingsManager appSettingsManager;

        public ExternalSubtitlesLanguageDetectionManager(AXPlayerController axPlayerController, AppSettingsManager appSettingsManager)
        {
            this.axPlayerController = axPlayerController;
            this.appSettingsManager = appSettingsManager;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
        }

        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(AXPlayerController.enableTextLanguageDetect))
            {
                return;
            }
            var subtitles = axPlayerController.subtitles;
            if (subtitles != null)
            {
                if (axPlayerController.enableTextLanguageDetect && appSettingsManager.data?.textLanguageDetection?.enabled == true)
                {
                    subtitles.RestartLangDetection();
                }
                else
                {
                    subtitles.StopLangDetection();
                }
            }
            axPlayerController.OnPropertyChanged(nameof(AXPlayerController.isExternalSubtitlesLanguageDetectionAllCompleted));
        }
    }
}
