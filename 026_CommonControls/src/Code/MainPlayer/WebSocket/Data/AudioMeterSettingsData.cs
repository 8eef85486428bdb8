/*
 * Wraps the audio meter section of the application settings in its own object so that it can be
 * sent separately.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
    public class AudioMeterSettingsData
    {
        public AppSettings.AudioMeter appSettings;

        /// <summary>
        /// appSet must be non-null, or reading audioMeter throws.
        /// </summary>
        public static AudioMeterSettingsData Create(AppSettings appSet, StateSettings stateSet)
        {
            AudioMeterSettingsData data = new AudioMeterSettingsData
            {
                appSettings = appSet.audioMeter,
            };

            return data;
        }
    }
}
