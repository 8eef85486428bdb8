/*
 * Contract for setting handlers that prepare environment data and apply a setting, both from
 * SettingHandler_Params.
 */
namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    public interface ISettingHandler
    {
        void PrepareEnvironmentData(SettingHandler_Params param);
        SettingHandle_ApplySettingResult ApplySetting(SettingHandler_Params param);
    }
}
