/*
 * Loads the media-match options page and does nothing else in code. It offers a PropertyChanged
 * event that callers raise through OnPropertyChanged by passing the property name explicitly.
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
    /// Interaction logic for MediaMatch.xaml
    /// </summary>
    public partial class MediaMatch : UserControl, INotifyPropertyChanged
    {
        #region Variable

        #endregion

        public MediaMatch()
        {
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
        /// With no CallerMemberName attribute, the name argument has no default and must always be
        /// supplied.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #endregion

        #endregion
        #endregion
    }
}
