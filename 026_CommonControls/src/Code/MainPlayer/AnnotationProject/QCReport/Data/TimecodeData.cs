/*
 * Makes AssetMetadata.Timecode the item type of TimecodeInfo without adding members.
 */
using static CommonControls.Code.MainPlayer.Data.AssetMetadata;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data
{
    public class TimecodeData : Timecode
    {
    }
}
