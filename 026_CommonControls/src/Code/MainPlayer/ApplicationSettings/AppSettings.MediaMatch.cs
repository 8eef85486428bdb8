using System.ComponentModel;
using System.Configuration;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    // The media-match log settings that MediaMatchManager and CompareFileDifferenceManager bind to
    // as data.mediaMatch.*.
    public partial class AppSettings
    {
        [UserScopedSetting]
        public MediaMatchSettings mediaMatch
        {
            get
            {
                var returnValue = this["mediaMatch"] as MediaMatchSettings;

                if (returnValue == null)
                {
                    returnValue = new MediaMatchSettings();
                    this["mediaMatch"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(mediaMatch, value))
                    return;

                this["mediaMatch"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(mediaMatch)));
            }
        }
    }

    public class MediaMatchSettings : ObjectWithApplyDefaultValue
    {
        private bool _logEnable;
        public bool logEnable { get => _logEnable; set { if (_logEnable == value) { return; } _logEnable = value; OnPropertyChanged(); } }

        private int _logThresholdPercent;
        public int logThresholdPercent { get => _logThresholdPercent; set { if (_logThresholdPercent == value) { return; } _logThresholdPercent = value; OnPropertyChanged(); } }

        private double _diffThresholdPercent;
        public double diffThresholdPercent { get => _diffThresholdPercent; set { if (_diffThresholdPercent == value) { return; } _diffThresholdPercent = value; OnPropertyChanged(); } }

        private int _gridSizeCX;
        public int gridSizeCX { get => _gridSizeCX; set { if (_gridSizeCX == value) { return; } _gridSizeCX = value; OnPropertyChanged(); } }

        private int _gridSizeCY;
        public int gridSizeCY { get => _gridSizeCY; set { if (_gridSizeCY == value) { return; } _gridSizeCY = value; OnPropertyChanged(); } }
    }
}
