/*
 * Wraps one AssetMetadata.Dolby value as a report section. DolbyData starts null, and the setter
 * calls OnPropertyChanged only when Equals reports a different value.
 */
using static CommonControls.Code.MainPlayer.Data.AssetMetadata;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data
{
    public class DolbyInfo : ObjectWithApplyDefaultValue
    {
        private Dolby dolbyData;
        public Dolby DolbyData
        {
            get => dolbyData;
            set
            {
                if (Equals(dolbyData, value))
                    return;

                dolbyData = value;
                OnPropertyChanged(nameof(DolbyData));
            }
        }
    }
}
