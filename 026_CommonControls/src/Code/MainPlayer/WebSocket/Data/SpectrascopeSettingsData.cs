/*
 * Wraps the spectrascope section of the application settings in its own object so that it can be
 * sent separately.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
    public class SpectrascopeSettingsData
    {
        public AppSettings.Spectrascope appSettings;

        /// <summary>
        /// appSet must be non-null, or reading spectrascope throws.
        /// </summary>
        public static SpectrascopeSettingsData Create(AppSettings appSet, StateSettings stateSet)
        {
            SpectrascopeSettingsData data = new SpectrascopeSettingsData
            {
                appSettings = appSet.spectrascope,
            };

            return data;
        }
    }
}
