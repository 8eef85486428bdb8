/*
 * Pairs a target channel layout with a loudness measurement type string as an observable object.
 * Both setters return early on an unchanged value and otherwise raise a change notification named
 * after the property. The type is compared ordinally, so values that differ only in case count as
 * a change.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using IXVELIO.Object;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor;

namespace CommonControls.Code.MainPlayer.AudioLoudnessManager
{
    public class LoudnessMeasurementConfigTypeForTargetChannelLayout : ObjectWithApplyDefaultValue
    {
        private LoudnessChannelLayouts _targetChannelLayout;
        public LoudnessChannelLayouts TargetChannelLayout
        {
            get { return _targetChannelLayout; }
            set
            {
                if (_targetChannelLayout == value) return;
                _targetChannelLayout = value;
                OnPropertyChanged("TargetChannelLayout");
            }
        }

        private string _loudnessMeasurementType;
        public string LoudnessMeasurementType
        {
            get { return _loudnessMeasurementType; }
            set
            {
                if (string.Equals(_loudnessMeasurementType, value, System.StringComparison.Ordinal)) return;
                _loudnessMeasurementType = value;
                OnPropertyChanged("LoudnessMeasurementType");
            }
        }
    }
}
