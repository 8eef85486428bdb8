/*
 * Holds database connection settings as plain settable properties: a cloud-service switch, a
 * server address, a port kept as a string, and a username and password.
 */
using IXVELIO.Object;
using static IXVELIO.Util.Logger;
using System.Windows;
using Xceed.Wpf.Toolkit;

namespace CommonControls.Code.MainPlayer.Database
{
    public class DBConnectionSettings
    {
        public bool UseCloudService { get; set; }
        public string IPAddress { get; set; }
        public string Port { get; set; }

        public string Username { get; set; }
        public string Password { get; set; }

        public DBConnectionSettings()
        {

        }
    }
}
