/*
 * Reads server connection settings from a file and copies the address, port, user and encrypted
 * password into the given annotation settings.
 */
using System.Windows;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public class ServerSettings
    {
        public static IrisServer.ServerSettingsHelper.ServerSettings ImportServerSettingsDBSFile(string sFile, AppSettings.Annotations annotationSettings)
        {
            var result = IrisServer.ServerSettingsHelper.ImportServerSettingsDBSFile(sFile);

            // A null result leaves annotationSettings unchanged and is returned as is.
            if (result != null)
            {
                IXVELIO.Security.Cryptography.StringCrypt objStringCrypt = new IXVELIO.Security.Cryptography.StringCrypt();
                annotationSettings.IPAddress = result.IPAddress;
                annotationSettings.portNumber = result.Port;
                annotationSettings.userID = result.User;
                // Only the encrypted password is stored; the returned result still holds the
                // password as read.
                annotationSettings.encryptedPassword = objStringCrypt.Encrypt(result.Password);
            }

            return result;
        }
    }
}
