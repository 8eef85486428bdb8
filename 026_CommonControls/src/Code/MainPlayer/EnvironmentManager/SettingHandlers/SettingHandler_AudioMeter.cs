/*
 * Moves audio meter settings between an EnvironmentData snapshot and the live app and state
 * setting sets. PrepareEnvironmentData writes the live audioMeter values into data.AudioMeter, and
 * ApplySetting writes them back. ApplySetting reports through AppSetChanged whether the app set
 * was replaced.
 */
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    public class SettingHandler_AudioMeter : ISettingHandler
    {
        #region ISettingHandler
        public SettingHandle_ApplySettingResult ApplySetting(SettingHandler_Params param)
        {
            var output = new SettingHandle_ApplySettingResult();

            // Each null guard returns the default result, so missing input reads as no app change.
            if (param == null) return output;
            var data = param.data;
            if (data == null) return output;

            var appSet = param.appSet;
            var stateSet = param.stateSet;

            var setting = data.AudioMeter;
            if (setting == null) return output;

            var appSetting = setting.appSettings;
            var stateSetting = setting.stateSettings;

            if ((appSetting != null) && (appSet != null))
            {
                appSet.audioMeter = appSetting.CloneByJsonSerialization();
                // Only the app-set branch raises this flag; the state-set assignment below leaves
                // it false.
                output.AppSetChanged = true;
            }
            if ((stateSetting != null) && (stateSet != null))
            {
                stateSet.audioMeter = stateSetting.CloneByJsonSerialization();
            }

            return output;
        }

        public void PrepareEnvironmentData(SettingHandler_Params param)
        {
            if (param == null) return;
            var data = param.data;
            if (data == null) return;

            var appSet = param.appSet;
            var stateSet = param.stateSet;

            // data.AudioMeter is replaced with this new object even when both sets are null, and
            // in that case both parts stay unset.
            var output = new EnvironmentData.AudioMeterSetting();

            if (appSet != null)
            {
                output.appSettings = appSet.audioMeter.CloneByJsonSerialization();
            }
            if (stateSet != null)
            {
                output.stateSettings = stateSet.audioMeter.CloneByJsonSerialization();
            }

            data.AudioMeter = output;
        }
        #endregion
    }
}
