/*
 * Carries the saveSettingsConfig of the public application settings into environment data and
 * back. PrepareEnvironmentData stores its CloneByJsonSerialization result in a new wrapper.
 * ApplySetting assigns the stored object to publicAppSet and calls Save straight away.
 */
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    public class SettingHandler_PublicAppSettings : ISettingHandler
    {
        public SettingHandle_ApplySettingResult ApplySetting(SettingHandler_Params param)
        {
            var result = new SettingHandle_ApplySettingResult();
            if(param == null)
                return result;

            var data = param.data;
            if (data == null)
                return result;

            var pubAppSettings = param.publicAppSet;
            if (pubAppSettings == null)
                return result;

            var setting = data.PublicAppSetting;
            if (setting == null)
                return result;

            var saveSettingsConfig = setting.saveSettingsConfig;
            if (saveSettingsConfig != null && pubAppSettings != null)
            {
                // The object from data is assigned as is, without the CloneByJsonSerialization
                // step used when preparing.
                pubAppSettings.saveSettingsConfig = saveSettingsConfig;
                // Saving happens here, so AppSetChanged stays false on every path.
                pubAppSettings.Save();
            }

            return result;
        }

        public void PrepareEnvironmentData(SettingHandler_Params param)
        {
            if (param == null)
                return;

            var data = param.data;
            if (data == null)
                return;

            var pubAppSettings = param.publicAppSet;
            // Without publicAppSet the method returns before assigning anything, so
            // data.PublicAppSetting keeps its earlier value. The scope handlers, by contrast,
            // always assign a wrapper.
            if (pubAppSettings == null)
                return;


            // Prepare
            var settingWrapper = new EnvironmentData.PublicAppSettings();
            settingWrapper.saveSettingsConfig = pubAppSettings.saveSettingsConfig.CloneByJsonSerialization();

            data.PublicAppSetting = settingWrapper;
        }
    }
}
