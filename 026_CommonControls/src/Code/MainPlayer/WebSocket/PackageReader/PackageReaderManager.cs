/*
 * Keeps the Settings object handed to LoadSettings and exposes it through the public settings
 * property. The class runs no other logic, so settings reads as null until LoadSettings is called.
 */
using System.Xml.Serialization;
using System.IO;
using File = System.IO.File;
using CommonControls.Code.MainPlayer.WebSocket.PackageReader.Data;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.WebSocket.PackageReader
{
    public class PackageReaderManager
    {
        public Settings settings { get; set; }
        /// <summary>
        /// Stores the given reference as is, with no validation, so passing null clears the
        /// settings.
        /// </summary>
        public void LoadSettings(Settings inSettings)
        {
            settings = inSettings;
        }

        #region Public Methods

        #endregion

        //===========================================================================================================
        #region Private Methods
        #endregion
    }
}
