/*
 * Defines the contract each setting handler follows. PrepareEnvironmentData writes current
 * settings into an EnvironmentData, and ApplySetting reads them back. SettingHandler_Params
 * carries that data plus the settings objects, any of which may be null.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    public interface ISettingHandler
    {
        SettingHandle_ApplySettingResult ApplySetting(SettingHandler_Params param);

        void PrepareEnvironmentData(SettingHandler_Params param);
    }

    public class SettingHandle_ApplySettingResult
    {
        /// <summary>
        /// Stays false unless a handler has written into appSet.
        /// </summary>
        public bool AppSetChanged { get; set; }
    }

    public class SettingHandler_Params
    {
        public EnvironmentData data;
        public AppSettings appSet;
        public StateSettings stateSet;
        public PublicAppSettings publicAppSet;
    }
}
