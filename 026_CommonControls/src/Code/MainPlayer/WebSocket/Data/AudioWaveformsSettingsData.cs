/*
 * Wraps the audio waveforms section of the application settings in its own object so that it can
 * be sent separately.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
    public class AudioWaveformsSettingsData
    {
        public AppSettings.AudioWaveforms appSettings;

        /// <summary>
        /// appSet must be non-null, or reading audioWaveforms throws.
        /// </summary>
        public static AudioWaveformsSettingsData Create(AppSettings appSet, StateSettings stateSet)
        {
            AudioWaveformsSettingsData data = new AudioWaveformsSettingsData
            {
                appSettings = appSet.audioWaveforms,
            };

            return data;
        }
    }
}
