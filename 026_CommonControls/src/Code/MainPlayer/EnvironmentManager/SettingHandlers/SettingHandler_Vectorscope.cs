/*
 * Moves vectorscope settings between appSet.vectorscope and the Vectorscope entry of environment
 * data through CloneByJsonSerialization. Preparing records the current value into a fresh wrapper.
 * Applying writes it back and sets AppSetChanged, so the caller knows appSet was modified.
 */
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using IXVELIO.DataTypeHandle;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    public class SettingHandler_Vectorscope : ISettingHandler
    {
        public SettingHandle_ApplySettingResult ApplySetting(SettingHandler_Params param)
        {
            var result = new SettingHandle_ApplySettingResult();
            if (param == null)
                return result;

            var data = param.data;
            if (data == null)
                return result;

            var appSettings = param.appSet;

            var setting = data.Vectorscope;
            if (setting == null)
                return result;

            // Example: data prepared while appSet was null carries a wrapper with null
            // appSettings, so this test fails and appSet.vectorscope stays as it was.
            var settingWrapper = setting.appSettings;
            if (settingWrapper != null && appSettings != null)
            {
                appSettings.vectorscope = settingWrapper.CloneByJsonSerialization();
                result.AppSetChanged = true;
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

            var appSettings = param.appSet;

            // Prepare
            var settingWrapper = new EnvironmentData.VectorscopeSetting();

            if (appSettings != null)
            {
                settingWrapper.appSettings = appSettings.vectorscope.CloneByJsonSerialization();
            }

            // Replaces any earlier Vectorscope entry in data, even when appSet was null.
            data.Vectorscope = settingWrapper;
        }
    }
}
