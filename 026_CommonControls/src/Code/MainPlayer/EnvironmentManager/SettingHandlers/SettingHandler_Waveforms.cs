/*
 * Records appSet.waveforms into the Waveforms entry of environment data and writes it back on
 * apply, applying CloneByJsonSerialization in each direction. ApplySetting reports AppSetChanged
 * as true only after it has replaced appSet.waveforms.
 */
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using IXVELIO.DataTypeHandle;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    public class SettingHandler_Waveforms : ISettingHandler
    {
        public SettingHandle_ApplySettingResult ApplySetting(SettingHandler_Params param)
        {
            var result = new SettingHandle_ApplySettingResult();
            if (param == null)
                return result;

            var data = param.data;
            if (data == null)
                return result;

            // A null appSet does not end the method early; the wrapper is still checked, and only
            // the assignment is skipped.
            var appSettings = param.appSet;

            var setting = data.Waveforms;
            if (setting == null)
                return result;

            var settingWrapper = setting.appSettings;
            if (settingWrapper != null && appSettings != null)
            {
                appSettings.waveforms = settingWrapper.CloneByJsonSerialization();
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

            // When this is null, the wrapper created below is stored with null appSettings, which
            // ApplySetting treats as nothing to restore.
            var appSettings = param.appSet;

            // Prepare
            var settingWrapper = new EnvironmentData.WaveformsSetting();

            if (appSettings != null)
            {
                settingWrapper.appSettings = appSettings.waveforms.CloneByJsonSerialization();
            }

            data.Waveforms = settingWrapper;
        }
    }
}
