/*
 * Closes the generic package-reader segment over this namespace's Video, Audio and Subtitle types.
 */
namespace CommonControls.Code.DCP.Datas
{
    public class Segment : CommonControls.Code.PackageReader.Datas.Segment<Video, Audio, Subtitle>
    {

    }
}
