/*
 * Moves audio routing between an EnvironmentData snapshot and the live system. The routing state
 * goes through the AudioRoutingManager singleton: it is read with GetCurrentState and written back
 * with RestoreStateToCurrent. The app settings go through appSet.audioRouting, and param.stateSet
 * is not read here.
 */
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    public class SettingHandler_AudioRouting : ISettingHandler
    {
        #region ISettingHandler
        public SettingHandle_ApplySettingResult ApplySetting(SettingHandler_Params param)
        {
            var output = new SettingHandle_ApplySettingResult();

            if (param == null) return output;
            var data = param.data;
            if (data == null) return output;

            var setting = data.AudioRouting;
            if (setting == null) return output;

            var state = setting.state;
            // The state is restored even when appSet is null, and restoring it does not affect
            // AppSetChanged.
            if (state != null)
            {
                Singleton<Code.MainPlayer.AudioRoutingManager.AudioRoutingManager>.Instance.RestoreStateToCurrent(state);
            }

            var appSet = param.appSet;
            var appSetting = setting.appSettings;
            if ((appSetting != null) && (appSet != null))
            {
                appSet.audioRouting = appSetting.CloneByJsonSerialization();
                output.AppSetChanged = true;
            }

            return output;
        }

        public void PrepareEnvironmentData(SettingHandler_Params param)
        {
            if (param == null) return;
            var data = param.data;
            if (data == null) return;

            var output = new EnvironmentData.AudioRoutingSetting();
            var AudioRoutingManager = Singleton<Code.MainPlayer.AudioRoutingManager.AudioRoutingManager>.Instance;

            // The state is taken from the manager whether or not appSet is present, so a snapshot
            // without an app set still carries routing state.
            output.state = AudioRoutingManager.GetCurrentState();

            var appSet = param.appSet;
            if (appSet != null)
            {
                output.appSettings = appSet.audioRouting.CloneByJsonSerialization();
            }

            data.AudioRouting = output;
        }
        #endregion
    }
}
