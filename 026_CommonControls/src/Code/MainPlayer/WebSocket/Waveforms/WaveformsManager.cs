/*
 * Stores waveform monitor options sent by WAMP clients in the waveforms section of the shared
 * application-settings singleton, one field per setter. The error display has separate black and
 * white thresholds. The line range can be taken from the common video-tools settings or set here
 * through its own mode, start and end. No setter saves or applies the settings, so persistence and
 * player updates depend on other callers.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.WebSocket.Waveforms
{
    public class WaveformsManager
    {
        #region Fields

        WampHostManager wampHostManager;
        AppSettingsManager appSettingsMgr = AppSettingsManager.Instance;
        StateSettingsManager stateSettingsMgr = StateSettingsManager.Instance;

        #endregion

        public WaveformsManager(WampHostManager inWampHostManager)
        {
            wampHostManager = inWampHostManager;
        }

        public void SetShowErrors(bool value)
        {
            appSettingsMgr.data.waveforms.showErrors = value;
        }

        /// <summary>
        /// The black and white thresholds are stored independently, so setting one leaves the other
        /// as it was.
        /// </summary>
        public void SetErrorBlackThresholdPerecent(int value)
        {
            appSettingsMgr.data.waveforms.errorBlackThresholdPerecent = value;
        }

        public void SetErrorWhiteThresholdPerecent(int value)
        {
            appSettingsMgr.data.waveforms.errorWhiteThresholdPerecent = value;
        }

        /// <summary>
        /// Only stores the sync flag; the mode, start and end setters below keep writing the
        /// waveforms' own fields either way.
        /// </summary>
        public void SetLineRangeSyncFromVideoToolsCommonSettingss(bool value)
        {
            appSettingsMgr.data.waveforms.lineRangeSyncFromVideoToolsCommonSettings = value;
        }

        public void SetLineRangeMode(AXPlayerWrapper.LineRangeMode value)
        {
            appSettingsMgr.data.waveforms.lineRangeMode = value;
        }

        /// <summary>
        /// Start and end are assigned separately, so a client changing both sends two calls.
        /// </summary>
        public void SetLineRangeStart(int value)
        {
            appSettingsMgr.data.waveforms.lineRangeStart = value;
        }

        public void SetLineRangeEnd(int value)
        {
            appSettingsMgr.data.waveforms.lineRangeEnd = value;
        }

    }
}
