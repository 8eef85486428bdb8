/*
 * Holds per-user flags that are stored with the user's settings in the database; the one shown
 * controls the license-expiry notice and defaults to true.
 */
using IXVELIO.Object;
using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.AnnotationProject.Users
{
    public class IrisSettingsStoreToDB : ObjectWithApplyDefaultValue
    {
        bool _showLicenseExpireOrIsAboutToExpireNotice;
        [DefaultValue(true)]
        public bool showLicenseExpireOrIsAboutToExpireNotice
        {
            get { return _showLicenseExpireOrIsAboutToExpireNotice; }
            set
            {
                // Assigning the current value raises no PropertyChanged.
                if (_showLicenseExpireOrIsAboutToExpireNotice == value) return;
                _showLicenseExpireOrIsAboutToExpireNotice = value;
                OnPropertyChanged();
            }
        }
    }
}
