/*
 * Adds one member to TaskSettings: a loudness profile typed by AXPlayerWrapper.
 */
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.QCEye.Templates
{
    public class AudioLoudnessTaskSettings : TaskSettings
    {
        public AXPlayerWrapper.LoudnessProfile loudnessProfile { get; set; }
    }
}
