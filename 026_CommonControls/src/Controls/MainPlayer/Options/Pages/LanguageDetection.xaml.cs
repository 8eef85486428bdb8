/*
 * Loads the language-detection options page, first having the shared player controller refresh the
 * installed state of two detection APIs. The refreshes run before InitializeComponent, so both
 * have finished before any of the page's controls are created. Property changes are raised by hand
 * through OnPropertyChanged.
 */
using IXVELIO.DataTypeHandle;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// Interaction logic for LanguageDetection.xaml
    /// </summary>
    public partial class LanguageDetection : UserControl, INotifyPropertyChanged
    {
        #region Variable

        #endregion

        public LanguageDetection()
        {
            var controller = AXPlayerController.Instance();
            // Two separate refresh calls are made on the same controller instance, one per
            // detection API, and both run on every construction of the page.
            controller.RefreshLanguageDetectionAPIInstalledState();
            controller.RefreshTextLanguageDetectionAPIInstalledState();

            InitializeComponent();
        }

        #region Function
        #region Command

        #endregion
        #region Private

        #endregion
        #region Static

        #endregion
        #region Interface Implementation

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// No CallerMemberName here, so callers must pass the property name explicitly.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #endregion

        #endregion
        #endregion
    }
}
