/*
 * Writes the audio meter's max, min and step range values, received through the WAMP host, into
 * the shared in-memory settings of the AppSettingsManager singleton. Unlike the timeline setters,
 * none of these methods calls Save.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;

namespace CommonControls.Code.MainPlayer.WebSocket.AudioMeter
{
    public class AudioMeterManager
    {
        private WampHostManager wampHostManager;

        AppSettingsManager appSettingsMgr = AppSettingsManager.Instance;
        StateSettingsManager stateSettingsMgr = StateSettingsManager.Instance;

        public AudioMeterManager(WampHostManager inWampHostManager)
        {
            this.wampHostManager = inWampHostManager;
        }

        /// <summary>
        /// The value is written only when it differs from the stored one, so a repeated value
        /// leaves the settings untouched. No check keeps min below max or step positive, so any int
        /// is stored as given.
        /// </summary>
        public void SetRangeMax(int value)
        {
            AppSettings.AudioMeter audioMeter = appSettingsMgr.data.audioMeter;

            if (audioMeter.rangeMax != value)
            {
                audioMeter.rangeMax = value;
            }
        }

        public void SetRangeMin(int value)
        {
            AppSettings.AudioMeter audioMeter = appSettingsMgr.data.audioMeter;

            if (audioMeter.rangeMin != value)
            {
                audioMeter.rangeMin = value;
            }
        }

        public void SetRangeStep(int value)
        {
            AppSettings.AudioMeter audioMeter = appSettingsMgr.data.audioMeter;

            if (audioMeter.rangeStep != value)
            {
                audioMeter.rangeStep = value;
            }
        }
    }
}
