/*
 * Wraps the timeline section of the application settings in its own object so that it can be sent
 * separately.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
    public class TimelineSettingsData
    {
        public AppSettings.TimelineSettings appSettings;

        /// <summary>
        /// appSet must be non-null, or reading timeline throws.
        /// </summary>
        public static TimelineSettingsData Create(AppSettings appSet, StateSettings stateSet)
        {
            TimelineSettingsData data = new TimelineSettingsData
            {
                appSettings = appSet.timeline,
            };

            return data;
        }
    }
}
