namespace CommonControls.Code.PackageReader.Datas
{
    /// <summary>
    /// 音频
    /// </summary>
    public class Audio : MediaAsset
    {
    }
}
