/*
 * Wraps the vectorscope section of the application settings in its own object so that it can be
 * sent separately.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
    public class VectorscopeSettingsData
    {
        public AppSettings.Vectorscope appSettings;

        /// <summary>
        /// appSet must be non-null, or reading vectorscope throws.
        /// </summary>
        public static VectorscopeSettingsData Create(AppSettings appSet, StateSettings stateSet)
        {
            VectorscopeSettingsData data = new VectorscopeSettingsData
            {
                appSettings = appSet.vectorscope,
            };

            return data;
        }
    }
}
