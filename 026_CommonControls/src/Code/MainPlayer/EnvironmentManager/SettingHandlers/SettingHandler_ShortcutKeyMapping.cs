/*
 * Saves and restores shortcut key mappings through the ShortcutKeyMappingSettingsManager singleton
 * rather than through the settings objects in param. PrepareEnvironmentData stores GetCurrentData
 * in a new wrapper, and ApplySetting passes the stored data to RestoreCurrentData.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using IXVELIO.DataTypeHandle;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    public class SettingHandler_ShortcutKeyMapping : ISettingHandler
    {
        public SettingHandle_ApplySettingResult ApplySetting(SettingHandler_Params param)
        {
            var result = new SettingHandle_ApplySettingResult();
            if (param == null)
                return result;

            var data = param.data;
            if (data == null)
                return result;

            var setting = data.ShortcutKeyMapping;
            if (setting == null)
                return result;

            var settingData = setting.data;
            // A wrapper without data leaves the current mappings in place. AppSetChanged is never
            // set, because appSet is not touched.
            if (settingData != null)
            {
                ShortcutKeyMappingSettingsManager.Instance.RestoreCurrentData(settingData);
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

            var setting = new EnvironmentData.ShortcutKeyMappingSetting();
            var settingManager = ShortcutKeyMappingSettingsManager.Instance;
            // Stored as returned, without the CloneByJsonSerialization step that the scope
            // handlers apply.
            setting.data = settingManager.GetCurrentData();

            data.ShortcutKeyMapping = setting;
        }
    }
}
