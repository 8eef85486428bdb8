/*
 * Stores vectorscope options sent by a WAMP client in the shared application-settings singleton,
 * each setter assigning one field of its vectorscope section. Every setter changes only the
 * in-memory settings. None of them saves the settings or applies them to the player, so both
 * depend on whatever later calls save or apply.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.WebSocket.Vectorscope
{
    public class VectorscopeManager
    {
        #region Fields

        /// <summary>
        /// Host passed in by WampHostManager's constructor, which builds one of these managers for
        /// itself.
        /// </summary>
        WampHostManager wampHostManager;
        AppSettingsManager appSettingsMgr = AppSettingsManager.Instance;
        StateSettingsManager stateSettingsMgr = StateSettingsManager.Instance;

        #endregion

        public VectorscopeManager(WampHostManager inWampHostManager)
        {
            wampHostManager = inWampHostManager;
        }

        public void SetShowErrors(bool value)
        {
            appSettingsMgr.data.vectorscope.showErrors = value;
        }

        public void SetErrorThresholdPerecent(int value)
        {
            appSettingsMgr.data.vectorscope.errorThresholdPerecent = value;
        }

        /// <summary>
        /// Only stores the flag; the range setters below still write the vectorscope's own mode,
        /// start and end whatever this flag holds.
        /// </summary>
        public void SetLineRangeSyncFromVideoToolsCommonSettingss(bool value)
        {
            appSettingsMgr.data.vectorscope.lineRangeSyncFromVideoToolsCommonSettings = value;
        }

        public void SetLineRangeMode(AXPlayerWrapper.LineRangeMode value)
        {
            appSettingsMgr.data.vectorscope.lineRangeMode = value;
        }

        /// <summary>
        /// Start and end are stored exactly as given, so a caller can set them in either order.
        /// </summary>
        public void SetLineRangeStart(int value)
        {
            appSettingsMgr.data.vectorscope.lineRangeStart = value;
        }

        public void SetLineRangeEnd(int value)
        {
            appSettingsMgr.data.vectorscope.lineRangeEnd = value;
        }

    }
}
