/*
 * Applies video toolbar changes from WAMP clients. Whether the toolbar is visible goes into the
 * state settings. The line-range marker options go into the common video-tools section of the
 * application settings, which the vectorscope and waveforms sections can be set to sync from. The
 * active-line methods reach the player through the host's AXPlayerController. They pass it the
 * start or end value last stored in that common section, so SetLineRangeStart or SetLineRangeEnd
 * must run first for the player to get the intended line.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.WebSocket.VideoToolbar
{
    public class VideoToolbarManager
    {
        #region Fields

        WampHostManager wampHostManager;
        AppSettingsManager appSettingsMgr = AppSettingsManager.Instance;
        StateSettingsManager stateSettingsMgr = StateSettingsManager.Instance;

        #endregion

        public VideoToolbarManager(WampHostManager inWampHostManager)
        {
            wampHostManager = inWampHostManager;
        }

        public void SetIsVisible(bool value)
        {
            // Visibility is kept in the state settings, not the application settings that the
            // other setters here write.
            stateSettingsMgr.data.videoToolbar.isVisible = value;
        }

        public void SetShowLineRangeMarkers(bool value)
        {
            appSettingsMgr.data.general.videoTools_CommonSettings.showLineRangeMarkers = value;
        }

        public void SetLineRangeMode(AXPlayerWrapper.LineRangeMode value)
        {
            appSettingsMgr.data.general.videoTools_CommonSettings.lineRangeMode = value;
        }

        public void SetLineRangeStart(int value)
        {
            appSettingsMgr.data.general.videoTools_CommonSettings.lineRangeStart = value;
        }

        public void SetLineRangeEnd(int value)
        {
            appSettingsMgr.data.general.videoTools_CommonSettings.lineRangeEnd = value;
        }

        public void SetStartActiveLineOfVideo()
        {
            wampHostManager.axPlayerController.SetVideoActiveLineNumberStart(appSettingsMgr.data.general.videoTools_CommonSettings.lineRangeStart);
        }

        public void SetEndActiveLineOfVideo()
        {
            wampHostManager.axPlayerController.SetVideoActiveLineNumberEnd(appSettingsMgr.data.general.videoTools_CommonSettings.lineRangeEnd);
        }

        /// <summary>
        /// The clear calls take no value and leave the stored lineRangeStart and lineRangeEnd
        /// unchanged.
        /// </summary>
        public void ClearStartActiveLineOfVideo()
        {
            wampHostManager.axPlayerController.ClearStartActiveLineOfVideo();
        }

        public void ClearEndActiveLineOfVideo()
        {
            wampHostManager.axPlayerController.ClearEndActiveLineOfVideo();
        }

    }
}
