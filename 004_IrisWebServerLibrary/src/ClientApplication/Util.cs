/*
 * Passes server settings to ServerSettingsHelper.EncryptServerSettings and returns its output
 * unchanged.
 */
using IrisServer;

namespace IrisWebServerLibrary.ClientApplication
{
    public class Util
    {
        public static string GenerateClientAppServerSettingsEncryptedStr(ServerSettingsHelper.ServerSettings settings)
        {
            return ServerSettingsHelper.EncryptServerSettings(settings);
        }
    }
}
