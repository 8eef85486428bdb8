/*
 * Gives the WebSocket side control of the audio waveform view. Scroll positions, zoom and
 * double-clicks are forwarded to wampHostManager.axPlayerController, and the level range limits
 * are written into the shared AppSettingsManager data. The scroll properties keep no state of
 * their own, so each get and set goes straight to the controller.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.WebSocket.AudioWaveforms
{
    public class AudioWaveformsManager
    {
        WampHostManager wampHostManager;

        /// <summary>
        /// Reads and writes the controller's value each time, so the value seen here is always the
        /// controller's current value.
        /// </summary>
        public int audioWaveformHorzScrollPos
        {
            get
            {
                return wampHostManager.axPlayerController.AudioWaveformHorzScrollPos;
            }
            set
            {
                wampHostManager.axPlayerController.AudioWaveformHorzScrollPos = value;
            }
        }
        public int audioWaveformVertScrollPos
        {
            get
            {
                return wampHostManager.axPlayerController.AudioWaveformVertScrollPos;
            }
            set
            {
                wampHostManager.axPlayerController.AudioWaveformVertScrollPos = value;
            }
        }

        private AppSettingsManager appSettingsMgr = AppSettingsManager.Instance;
        private StateSettingsManager stateSettingsMgr = StateSettingsManager.Instance;

        public AudioWaveformsManager(WampHostManager inWampHostManager)
        {
            wampHostManager = inWampHostManager;
        }

        public void SetRangeMax(int value)
        {
            var data = appSettingsMgr.data.audioWaveforms;
            // Writes only when the value changes, so sending the current maximum again leaves the
            // settings object untouched.
            if (data.levelRangeMax != value)
            {
                data.levelRangeMax = value;
            }
        }
        public void SetRangeMin(int value)
        {
            var data = appSettingsMgr.data.audioWaveforms;
            // Same change-only write as SetRangeMax, applied to the lower level limit.
            if (data.levelRangeMin != value)
            {
                data.levelRangeMin = value;
            }
        }
        public void Zoom(AXPlayerWrapper.AudioWaveformZoom_Action action)
        {
            wampHostManager.axPlayerController.SetAudioWaveformZoom(action);
        }
        public void DoubleClicked(int x)
        {
            // Only the horizontal position from the client is passed on; the second coordinate is
            // always 0.
            wampHostManager.axPlayerController.OnAudioWaveformClicked(AXPlayerWrapper.AudioWaveformClicked_Action.DoubleClick, x, 0);
        }
    }
}
