/*
 * Makes AssetMetadata.ExternalSubtitle the item type of SubtitlesInfo without adding members.
 */
using static CommonControls.Code.MainPlayer.Data.AssetMetadata;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data
{
    public class SubtitleData : ExternalSubtitle
    {
    }
}
