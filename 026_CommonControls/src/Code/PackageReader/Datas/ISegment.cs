/*
 * Lets a segment expose all its MediaAsset objects as one enumerable sequence.
 */
using System.Collections.Generic;

namespace CommonControls.Code.PackageReader.Datas {
    public interface ISegment {
        IEnumerable<MediaAsset> getAllAssets();
    }
}
