/*
 * Holds whether directory sign-in is enabled together with its settings text.
 */
using IrisDB;
using System.Data.SqlTypes;

namespace CommonControls.Code.MainPlayer.Data
{
    public class ActiveDirectorySettings
    {
        public bool ActiveDirectoryEnabled { get; set; }
        public string ActiveDirectorySettingsString { get; set; }
    }
}
