/*
 * Snapshots which track IDs the loudness manager is currently measuring as live data, one for
 * input and one for output.
 */
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
    public class LiveLoudnessStateData
    {
        /// <summary>
        /// Nullable, so a null value from the manager passes through unchanged.
        /// </summary>
        public ulong? currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput;
        public ulong? currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput;

        /// <summary>
        /// Only alm is read; it must be non-null, or this throws.
        /// </summary>
        public static LiveLoudnessStateData Create(AXPlayerController axPlayerController, AudioLoudnessManager.AudioLoudnessManager alm)
        {
            LiveLoudnessStateData data = new LiveLoudnessStateData()
            {
                currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput = alm.currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput,
                currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput = alm.currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput
            };

            return data;
        }
    }
}
