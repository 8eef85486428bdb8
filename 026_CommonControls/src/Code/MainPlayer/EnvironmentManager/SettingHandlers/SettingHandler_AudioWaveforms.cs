/*
 * Captures appSet.audioWaveforms into an environment data snapshot and restores it from one. The
 * value passes through CloneByJsonSerialization in both directions.
 */
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using IXVELIO.DataTypeHandle;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    public class SettingHandler_AudioWaveforms : ISettingHandler
    {
        public SettingHandle_ApplySettingResult ApplySetting(SettingHandler_Params param)
        {
            // Every early exit returns this object unchanged, so a missing param, data or
            // AudioWaveforms entry reports AppSetChanged as false.
            var result = new SettingHandle_ApplySettingResult();
            if (param == null)
                return result;

            var data = param.data;
            if (data == null)
                return result;

            var appSettings = param.appSet;

            var setting = data.AudioWaveforms;
            if (setting == null)
                return result;

            var settingWrapper = setting.appSettings;
            if (settingWrapper != null && appSettings != null)
            {
                appSettings.audioWaveforms = settingWrapper.CloneByJsonSerialization();
                // Tells the caller that appSet was modified; nothing in this method persists it.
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
            var settingWrapper = new EnvironmentData.AudioWaveformsSetting();

            // Without appSet the new wrapper still replaces data.AudioWaveforms, carrying null
            // appSettings, which ApplySetting later skips.
            if (appSettings != null)
            {
                settingWrapper.appSettings = appSettings.audioWaveforms.CloneByJsonSerialization();
            }

            data.AudioWaveforms = settingWrapper;
        }
    }
}
