/*
 * Moves loudness monitor settings between an EnvironmentData snapshot and the live app set; unlike
 * the audio handlers, it has no state part. PrepareEnvironmentData stores appSet.loudnessMonitor
 * into data.LoudnessMonitor, and ApplySetting writes it back and sets AppSetChanged.
 */
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    public class SettingHandler_LoudnessMonitor : ISettingHandler
    {
        #region ISettingHandler
        public SettingHandle_ApplySettingResult ApplySetting(SettingHandler_Params param)
        {
            var output = new SettingHandle_ApplySettingResult();

            if (param == null) return output;
            var data = param.data;
            if (data == null) return output;

            var appSet = param.appSet;

            var setting = data.LoudnessMonitor;
            if (setting == null) return output;

            var appSetting = setting.appSettings;

            // With a null app set or null appSettings nothing changes, and AppSetChanged stays
            // false.
            if ((appSetting != null) && (appSet != null))
            {
                appSet.loudnessMonitor = appSetting.CloneByJsonSerialization();
                output.AppSetChanged = true;
            }

            return output;
        }

        public void PrepareEnvironmentData(SettingHandler_Params param)
        {
            if (param == null) return;
            var data = param.data;
            if (data == null) return;

            var appSet = param.appSet;

            // data.LoudnessMonitor is replaced by this object even when appSet is null, which
            // leaves appSettings unset.
            var output = new EnvironmentData.LoudnessMonitorSetting();

            if (appSet != null)
            {
                output.appSettings = appSet.loudnessMonitor.CloneByJsonSerialization();
            }

            data.LoudnessMonitor = output;
        }
        #endregion
    }
}
