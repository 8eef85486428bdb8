/*
 * Decides whether a displayed metadata field is an audio track's integrated loudness, and finds
 * the loudness measurement work for that track. The track is found by its position in the player
 * controller's asset metadata audio list. That index is then compared with each work's IDFromOCX
 * cast to int, so both sides must use the same track numbering.
 */
using System.Linq;
using IXVELIO.WPF.Bindings.Converters;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using IXVELIO.ProgramPattern;

namespace CommonControls.Controls.MainPlayer.AssetMetadata
{
    public class AudioTrackLoudnessHelper
    {
        public static bool IsAssetAudioTrackLoudnessField(ObjectDisplay odc)
        {
            if (odc == null)
                return false;
            var owner = odc.ownerObject;
            if (owner == null)
                return false;
            // Only fields owned by an Audio entry qualify; the same path on any other owner gives
            // false.
            if (!(owner is CommonControls.Code.MainPlayer.Data.AssetMetadata.Audio))
                return false;
            if (odc.path == "integrated_loudness")
                return true;
            return false;
        }

        public static LoudnessMeasurementWork GetAudioTrackLoudnessMeasurementWork(AssetAudioTrackLoudnessObjectDisplay data)
        {
            if (data == null)
                return null;
            var metadata = AXPlayerController.Instance().assetMetadata;
            // This is null only when the metadata or its audio list is null. An owner that is not
            // in the list gives -1, and the search goes on with that value.
            var trackIdx = metadata?.audios?.FindIndex(a => (object)a == data.ownerObject);
            if (trackIdx == null)
                return null;
            var works = Singleton<AudioLoudnessManager>.Instance.assetAudioTrackLoudnessMeasurementWorks;
            if (works == null)
                return null;
            // Returns the first work whose IDFromOCX equals the index, or null if no work matches.
            return works.FirstOrDefault(l => (int)l.IDFromOCX == trackIdx);
        }
    }
}
