/*
 * Copies spectrascope line-range options into the shared AppSettingsManager data: the
 * lineRangeSyncFromVideoToolsCommonSettings flag, the line range mode, and the start and end
 * lines. Each setter is a direct assignment, with no Save call.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.WebSocket.Spectrascope
{
    public class SpectrascopeManager
    {
        private WampHostManager wampHostManager;

        AppSettingsManager appSettingsMgr = AppSettingsManager.Instance;
        StateSettingsManager stateSettingsMgr = StateSettingsManager.Instance;

        public SpectrascopeManager(WampHostManager inWampHostManager)
        {
            this.wampHostManager = inWampHostManager;
        }

        public void SetLineRangeSyncFromVideoToolsCommonSettingss(bool value)
        {
            appSettingsMgr.data.spectrascope.lineRangeSyncFromVideoToolsCommonSettings = value;
        }

        public void SetLineRangeMode(AXPlayerWrapper.LineRangeMode value)
        {
            appSettingsMgr.data.spectrascope.lineRangeMode = value;
        }

        /// <summary>
        /// Start and end are written separately and with no ordering check. Unlike the audio meter
        /// setters, these assign even when the value is unchanged.
        /// </summary>
        public void SetLineRangeStart(int value)
        {
            appSettingsMgr.data.spectrascope.lineRangeStart = value;
        }

        public void SetLineRangeEnd(int value)
        {
            appSettingsMgr.data.spectrascope.lineRangeEnd = value;
        }
    }
}
