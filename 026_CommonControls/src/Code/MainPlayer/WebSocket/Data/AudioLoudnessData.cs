/*
 * Gathers the progress of three loudness measurements (input, output and asset audio track) into
 * one object for sending. Create reads each stream's percent and calculating flag from the player
 * controller and its work list from the loudness manager, so that every stream becomes one
 * LoudnessCalculation with the same three fields.
 */
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
    public class AudioLoudnessData
    {
        public class LoudnessCalculation
        {
            /// <summary>
            /// Taken directly from the controller's percent property for that stream; this class
            /// does not clamp or rescale it.
            /// </summary>
            public int measurementPercent;
            public bool isCalculating;
            /// <summary>
            /// Holds whatever collection the loudness manager's property returns at the moment
            /// Create runs.
            /// </summary>
            public ExObservableCollection<LoudnessMeasurementWork> works;
        }

        public LoudnessCalculation loudnessCalculation;
        public LoudnessCalculation outputLoudnessCalculation;
        public LoudnessCalculation assetAudioTrackLoudnessCalculation;

        /// <summary>
        /// Both arguments are dereferenced without checks, so passing null for either throws
        /// NullReferenceException.
        /// </summary>
        public static AudioLoudnessData Create(AXPlayerController axPlayerController, AudioLoudnessManager.AudioLoudnessManager alm)
        {
            AudioLoudnessData data = new AudioLoudnessData
            {
                loudnessCalculation = new LoudnessCalculation()
                {
                    measurementPercent = axPlayerController.audioWaveformMeasurementPercent,
                    isCalculating = axPlayerController.loudnessEntireWaveformsCalculating,
                    works = alm.loudnessMeasurementWorks
                },
                outputLoudnessCalculation = new LoudnessCalculation()
                {
                    measurementPercent = axPlayerController.audioWaveformOutputMeasurementPercent,
                    isCalculating = axPlayerController.outputLoudnessEntireWaveformsCalculating,
                    works = alm.outputLoudnessMeasurementWorks
                },
                assetAudioTrackLoudnessCalculation = new LoudnessCalculation()
                {
                    measurementPercent = axPlayerController.assetAudioTrackLoudnessMeasurementPercent,
                    isCalculating = axPlayerController.assetAudioTrackLoudnessCalculating,
                    works = alm.assetAudioTrackLoudnessMeasurementWorks
                }
            };

            return data;
        }
    }
}
