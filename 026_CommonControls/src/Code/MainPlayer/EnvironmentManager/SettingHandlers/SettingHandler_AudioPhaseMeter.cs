/*
 * Moves the audio phase meter settings between the application settings and an environment data
 * snapshot. PrepareEnvironmentData stores the CloneByJsonSerialization result of
 * appSet.audioPhaseMeter in a new wrapper. ApplySetting writes the wrapper's value back the same
 * way and reports AppSetChanged.
 */
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using IXVELIO.DataTypeHandle;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    public class SettingHandler_AudioPhaseMeter : ISettingHandler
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

            var setting = data.AudioPhaseMeter;
            if (setting == null)
                return result;

            var settingWrapper = setting.appSettings;
            // Both values must exist. A wrapper captured while appSet was null has null
            // appSettings, so it leaves the current settings and AppSetChanged untouched.
            if (settingWrapper != null && appSettings != null)
            {
                appSettings.audioPhaseMeter = settingWrapper.CloneByJsonSerialization();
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
            var settingWrapper = new EnvironmentData.AudioPhaseMeterSetting();

            // The wrapper is assigned to data even when appSet is null, replacing any earlier
            // AudioPhaseMeter entry with one whose appSettings is null.
            if (appSettings != null)
            {
                settingWrapper.appSettings = appSettings.audioPhaseMeter.CloneByJsonSerialization();
            }

            data.AudioPhaseMeter = settingWrapper;
        }
    }
}
