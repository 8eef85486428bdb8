/*
 * Contract for media assets that exposes a read-write SourceEncoding string.
 */
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.IMF.Datas
{
    public interface IMediaAsset
    {
        string SourceEncoding { get; set; }
    }
}
