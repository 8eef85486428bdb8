/*
 * Moves audio mixer settings between an EnvironmentData snapshot and the live app and state sets,
 * and keeps the AudioMixerManager singleton in step. SaveMixings runs before a snapshot is taken.
 * After settings are applied, Reload runs once if either part was written. Unlike the sibling
 * handlers, the app part updates only mixingsInJSON on the existing audioMixer object and saves
 * the app set at once.
 */
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    public class SettingHandler_AudioMixer : ISettingHandler
    {
        #region ISettingHandler
        public SettingHandle_ApplySettingResult ApplySetting(SettingHandler_Params param)
        {
            var output = new SettingHandle_ApplySettingResult();

            if (param == null) return output;
            var data = param.data;
            if (data == null) return output;

            var appSet = param.appSet;
            var stateSet = param.stateSet;

            var setting = data.AudioMixer;
            if (setting == null) return output;

            var appSetting = setting.appSettings;
            var stateSetting = setting.stateSettings;

            bool reload = false;
            // Needs an existing appSet.audioMixer because only its mixingsInJSON field is
            // overwritten, and its other fields keep their values.
            if ((appSetting != null) && (appSet != null) && (appSet.audioMixer != null))
            {
                appSet.audioMixer.mixingsInJSON = appSetting.mixingsInJSON;
                appSet.Save();
                output.AppSetChanged = true;
                reload = true;
            }
            if ((stateSetting != null) && (stateSet != null))
            {
                stateSet.audioMixer = stateSetting.CloneByJsonSerialization();
                reload = true;
            }

            // Runs after both assignments, so a single Reload sees both the app and state changes.
            if (reload) Singleton<Code.MainPlayer.AudioMixerManager.AudioMixerManager>.Instance.Reload();

            return output;
        }

        public void PrepareEnvironmentData(SettingHandler_Params param)
        {
            if (param == null) return;
            var data = param.data;
            if (data == null) return;

            var appSet = param.appSet;
            var stateSet = param.stateSet;

            var output = new EnvironmentData.AudioMixerSetting();

            // Runs before the clones below, so anything it writes into appSet or stateSet is
            // included in the snapshot.
            Singleton<Code.MainPlayer.AudioMixerManager.AudioMixerManager>.Instance.SaveMixings();

            if (appSet != null)
            {
                output.appSettings = appSet.audioMixer.CloneByJsonSerialization();
            }
            if (stateSet != null)
            {
                output.stateSettings = stateSet.audioMixer.CloneByJsonSerialization();
            }

            data.AudioMixer = output;
        }
        #endregion
    }
}
