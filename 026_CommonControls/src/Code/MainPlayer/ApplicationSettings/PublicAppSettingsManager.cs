/*
 * Tracks whether the "save in public" choice changed and moves the settings directory to match.
 * The constructor records saveInPublic from the loaded settings. HandleSaveSettingsSaveInPublic
 * compares the current value with that recorded one and, if they differ, copies the directory from
 * the old location to the new one.
 */
using System;
using IXVELIO.Object;
using IXVELIO.DataTypeHandle;
using IXVELIO.IO;
using System.Xml.Serialization;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public class PublicAppSettingsManager : SettingsManagerBase<PublicAppSettingsManager, PublicAppSettings>
    {
        bool? _initSaveSettingsSaveInPublic;
        /// <summary>
        /// giá trị khởi tạo saveInPublic
        /// </summary>
        public bool? initSaveSettingsSaveInPublic { get { return _initSaveSettingsSaveInPublic; } set { if (_initSaveSettingsSaveInPublic == value) return; _initSaveSettingsSaveInPublic = value; OnPropertyChanged("initSaveSettingsSaveInPublic"); } }

        public PublicAppSettingsManager(): base()
        {
            // The null check keeps any value already set during base construction.
            if (initSaveSettingsSaveInPublic == null)
            {
                initSaveSettingsSaveInPublic = data.saveSettingsConfig.saveInPublic;
            }
        }

        /// <summary>
        /// xử lý giá trị thay đổi của saveInPublic
        /// </summary>
        public void HandleSaveSettingsSaveInPublic()
        {
            // A null initial value never equals a bool, so the copy still runs; e.g. initial false
            // and current true copies the user directory to the public one.
            if (initSaveSettingsSaveInPublic == data.saveSettingsConfig.saveInPublic) return;

            string sourceDirectory = Config.Paths.ApplicationSettingsBaseDirectoryForPublic;
            string destinationDirectory = Config.Paths.ApplicationSettingsBaseDirectoryForUser;

            if (data.saveSettingsConfig.saveInPublic)
            {
                sourceDirectory = Config.Paths.ApplicationSettingsBaseDirectoryForUser;
                destinationDirectory = Config.Paths.ApplicationSettingsBaseDirectoryForPublic;
            }
            // Any exception from the copy is discarded, and the method returns normally.
            try
            {
                DirectoryHelper.DirectoryCopy(sourceDirectory, destinationDirectory, true, true);
            }
            catch (Exception)
            {
            }
        }
    }
}
