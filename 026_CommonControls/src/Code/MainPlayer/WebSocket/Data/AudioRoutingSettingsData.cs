/*
 * Wraps the audio routing section of the application settings in its own object so that it can be
 * sent separately.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
    public class AudioRoutingSettingsData
    {
        public AppSettings.AudioRouting appSettings;

        /// <summary>
        /// appSet must be non-null, or reading audioRouting throws.
        /// </summary>
        public static AudioRoutingSettingsData Create(AppSettings appSet, StateSettings stateSet)
        {
            AudioRoutingSettingsData data = new AudioRoutingSettingsData
            {
                appSettings = appSet.audioRouting,
            };

            return data;
        }
    }
}
