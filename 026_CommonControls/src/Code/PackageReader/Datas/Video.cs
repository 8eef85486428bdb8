/*
 * A video track asset with exactly the members of MediaAsset.
 */
namespace CommonControls.Code.PackageReader.Datas
{
    public class Video : MediaAsset
    {

    }
}
