/*
 * Stages of a loudness measurement job, moving from Pending to Started to Completed.
 */
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.AudioLoudnessManager
{
    public enum LoudnessMeasurementWorkStatus
    {
        Pending,
        Started,
        Completed
    }
}
