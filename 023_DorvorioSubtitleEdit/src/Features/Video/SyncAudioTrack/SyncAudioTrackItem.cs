/*
 * Plain list item for choosing an audio track, showing its Display text in lists.
 */
namespace Dorvorio.SubtitleEdit.Features.Video.SyncAudioTrack
{
    public sealed class SyncAudioTrackItem
    {
        public string Display { get; init; } = string.Empty;

        public int StreamIndex { get; init; }

        public int AudioNumber { get; init; }

        public override string ToString() => Display;
    }
}
