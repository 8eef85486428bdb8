/*
 * Holds the settings record read from the database next to an IrisSettingsData object.
 */
using static IrisDB.cPostGresDatabase;

namespace CommonControls.Code.MainPlayer.WebSocket.IrisAppSettings.Data
{
    public class Settings
    {
        public IrisAnywhere_Settings_SettingsData DataFromDb { get; set; }
        public IrisSettingsData IrisSettingsData { get; set; }
    }
}
