/*
 * Shows a window that asks the user to import a license and binds its single ImportLicense command
 * to the license manager's open-file import. The window closes itself when the import returns any
 * status other than FAIL; a failure leaves it open so the user can try again. IsImported is a
 * notifying property that this file never sets.
 */
using System.Windows.Input;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.resources;
using IXVELIO.WPF.Windows.RWindow;
using System.ComponentModel;
using System.Windows;

namespace CommonControls.Controls.MainPlayer.Dialog.LicenseRequiredImport
{
    /// <summary>
    /// Interaction logic for LicenseRequiredImport.xaml
    /// </summary>
    public partial class LicenseRequiredImport : RWindow, INotifyPropertyChanged
    {
        #region IsImported ------------------------------------------------------

        private bool _isImported;
        public bool IsImported
        {
            get { return _isImported; }
            set
            {
                if (_isImported == value)
                    return;

                _isImported = value;
                this.OnPropertyChanged("IsImported");
            }
        }

        #endregion

        #region LicenseRequiredImport(Constructor)
        public LicenseRequiredImport()
        {
            this.InitializeComponent();

            // The command is bound per instance, but the command object itself is the static one
            // in Commands.
            CommandBindings.Add(new CommandBinding(
              Commands.ImportLicense,
              ImportLicense_Executed));
        }
        #endregion

        #region LicenseRequiredImport::Commands
        public class Commands
        {
            /// <summary>
            /// Shared by all instances; its display text comes from Strings.ImportLicense, and
            /// "Import" is its name.
            /// </summary>
            public static RoutedUICommand ImportLicense = new RoutedUICommand(Strings.ImportLicense, "Import", typeof(Commands));
        }
        #endregion

        #region LicenseRequiredImport::Event Handlers

        private void ImportLicense_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            LicenseMgr.DialogStatus res = LicenseMgr.Instance().ImportLicenseByOpenFileDialog();
            // Every status except FAIL closes the window, including statuses that are not success.
            if (res != LicenseMgr.DialogStatus.FAIL)
            {
                this.Close();
            }
            // Marks the command as handled so it does not route any further.
            e.Handled = true;
        }
        #endregion

        #region INotifyPropertyChanged Implementation ---------------------------
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
