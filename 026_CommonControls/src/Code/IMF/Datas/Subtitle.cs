using System;

namespace CommonControls.Code.IMF.Datas
{
    /// <summary>
    /// Subtitle asset that adds the Id linking it to an essence descriptor in the composition.
    /// </summary>
    public class Subtitle: Code.PackageReader.Datas.Subtitle, IMediaAsset
    {
        private string _SourceEncoding;
        /// <summary>
        /// Asset 指向的 Essence Descriptor Id
        /// 在 Track 上是 Source Asset Id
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
