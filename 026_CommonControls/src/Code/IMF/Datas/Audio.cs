using System;

namespace CommonControls.Code.IMF.Datas
{
    /// <summary>
    /// Audio asset that adds the Id linking it to an essence descriptor in the composition.
    /// </summary>
    public class Audio: Code.PackageReader.Datas.Audio, IMediaAsset
    {
        private string _SourceEncoding;
        /// <summary>
        /// Audio 指向的 Essence Descriptor Id
        /// 在 Track 上是 Chunk SourceEncoding
        /// </summary>
        public string SourceEncoding
        {
            get => _SourceEncoding;
            set
            {
                if (string.Equals(_SourceEncoding, value))
                    return;

                _SourceEncoding = value;
                OnPropertyChanged(nameof(SourceEncoding));
            }
        }
    }
}
