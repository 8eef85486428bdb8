/*
 * Shows the logged-in annotations user's account and license details for editing, and sends the
 * edited values back to the account manager. The constructor fills the fields from the
 * controller's logged-in user, decodes that user's license to show its dates and a state message,
 * and binds the OK and Cancel commands. OK gathers the form into an AccountDetails and saves it
 * through the account manager against the Postgres database. It then redraws the license dates and
 * raises ExitEvent, while Cancel raises ExitEvent at once. DefaultGroupConverter maps a group ID
 * to an editable flag.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;

using DatabaseCOM;

using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Projects.AccountManager;
using CommonControls.Code.MainPlayer.ApplicationSettings;

using IrisLicenseGenerator;

using IXVELIO.WPF.Commands;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for ChangeDetails.xaml
    /// </summary>
    public partial class ChangeDetails : UserControl, INotifyPropertyChanged
    {
        public ChangeDetails()
        {
            InitializeComponent();
            // PopulateDetails must run after InitializeComponent, since it writes into the named
            // text boxes. It must also run before the next line, so the stored customer ID is the
            // one loaded from the user's domain code (or the XAML text when that is null), trimmed
            // of surrounding spaces.
            PopulateDetails();
            m_sOriginalCustomerID = tbCustomerID.Text.Trim();


            // OK_CanExecute always answers true, so this control never greys out the OK command.
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));

        }

        #region EventHandlers
        /// <summary>
        /// Carries whether the control exited without applying changes. It is true from Cancel,
        /// from the auto-login shortcut and from a failed reconnect, and false when OK reaches the
        /// end of its try block.
        /// </summary>
        public class ChangeDetailsExitEventArgs : EventArgs
        {
            public bool Cancelled
            {
                get;
                set;
            }
        }
        public event EventHandler<ChangeDetailsExitEventArgs> ExitEvent;

        /// <summary>
        /// Raises ExitEvent only if a handler is attached; with no subscribers the call does
        /// nothing.
        /// </summary>
        protected void OnExit(ChangeDetailsExitEventArgs args)
        {
            if (ExitEvent != null)
            {
                ExitEvent(this, args);
            }
        }
        #endregion
        private void PopulateDetails()
        {
            AXPlayerController playerController = AXPlayerController.Instance();

            // Uses the first of the user's group IDs, and a null or empty list falls back to 1.
            // For example, GroupIDs {4, 7} gives 4 and an empty list gives 1; the setter raises
            // PropertyChanged for groupID.
            groupID = playerController.annotations.loggedInUser.GroupIDs != null &&
                playerController.annotations.loggedInUser.GroupIDs.Count > 0 ? playerController.annotations.loggedInUser.GroupIDs[0] : 1;

            tbFirstName.Text = playerController.annotations.loggedInUser.firstName;
            tbLastName.Text = playerController.annotations.loggedInUser.lastName;
            tbCompany.Text = playerController.annotations.loggedInUser.company;

            tbDiallingCode.Text = playerController.annotations.loggedInUser.dialling_code;
            tbNumber.Text = playerController.annotations.loggedInUser.telephone_number;
            tbExtension.Text = playerController.annotations.loggedInUser.extension;
            tbCountry.Text = playerController.annotations.loggedInUser.country;

            // Auto-login users cannot switch customer ID, so that check box is disabled. The other
            // fields stay editable here, but OK_Executed drops all edits when auto-login is
            // enabled.
            if (playerController.annotations.loggedInUser.UsingAutoLogin)
            {
                cbChangeCustomerID.IsEnabled = false;
            }

            // A null domain code leaves the box with whatever text the XAML gives it.
            if (playerController.annotations.loggedInUser.domain_code != null)
            {
                tbCustomerID.Text = playerController.annotations.loggedInUser.domain_code;
            }

            // The stored license string is decrypted, then parsed against the configured app
            // version and license app type. The code below treats a null result as having no
            // license details.
            LicenseDetails licDetails = LicenseGenerator.ParseLicense(LicenseGenerator.DecryptTrialLicense(
                playerController.annotations.loggedInUser.license), Config.LicenseConfig.AppVersion,
                Config.ProductInfo.LicAppTypeInString);

            // Dates are written first so that the trial branch further down can overwrite them
            // with N/A.
            UpdateLicenseDates(licDetails);

            string sServerLicStr = null;
            // For users flagged to ignore the hardware license the lookup is skipped, and
            // sServerLicStr stays null.
            if (!playerController.annotations.loggedInUser.ignoreHardwareLicense)
                sServerLicStr = CommonControls.Code.MainPlayer.Data.Annotations.CreateServerLicenseFromHardwareLicense(playerController.annotations.loggedInUser.userName);

            // A server license built from a hardware license takes precedence, and its message is
            // shown even when licDetails is valid. If there is neither a server license nor parsed
            // details, showLicenseState keeps its initial false.
            if(sServerLicStr != null)
            {
                showLicenseState = true;
                tbLicenseState.Text = resources.Strings.ControlledByHardwareLicense;
            }
            else if(licDetails != null)
            {
                // The checks run in the order expired, not started, then active, so an expired
                // license is reported as expired before its start date is considered.
                if (LicenseGenerator.LicenseExpired(licDetails))
                {
                    showLicenseState = true;
                    tbLicenseState.Text = resources.Strings.LicenseHasExpired;
                }
                else if (!LicenseGenerator.LicenseStarted(licDetails))
                {
                    showLicenseState = true;
                    tbLicenseState.Text = resources.Strings.LicenseNotStarted;
                }
                else
                {
                    showLicenseState = true;
                    double dDaysTillExpire = LicenseGenerator.DaysTillLicenseExpiry(licDetails);

                    // A start date equal to DateTime.MinValue converted to UTC marks a trial
                    // license. Both dates are blanked to N/A, and the state shows the trial text
                    // instead of a day count.
                    if (licDetails.dtUTCStartDate == DateTime.MinValue.ToUniversalTime())
                    {
                        // Need to disable because Trial license set up using local time at time of initial run.
                        //
                        tbStartDate.IsEnabled = false;
                        tbStartDate.Text = "N/A";
                        tbEndDate.IsEnabled = false;
                        tbEndDate.Text = "N/A";
                        tbLicenseState.Text = resources.Strings.TrialMode;
                    }
                    else
                    {
                        // The day count is cast to int, which truncates toward zero, so 3.9 days
                        // left shows as 3.
                        tbLicenseState.Text = string.Format(resources.Strings.ExpiresIn,(int)dDaysTillExpire);
                    }
                }
            }
        }
        /// <summary>
        /// Shows the UTC start and end dates converted to local time, formatted for the current
        /// culture. A null licDetails leaves both boxes unchanged.
        /// </summary>
        private void UpdateLicenseDates(LicenseDetails licDetails)
        {
            if (licDetails != null)
            {
                tbStartDate.Text = licDetails.dtUTCStartDate.ToLocalTime().ToStringForCurrentCultureInfo();

                tbEndDate.Text = licDetails.dtUTCEndDate.ToLocalTime().ToStringForCurrentCultureInfo();
            }
        }
        /// <summary>
        /// Builds the AccountDetails that OK_Executed saves. Customer ID and the three password
        /// fields are filled only when their check box's IsChecked is exactly true, so a null state
        /// counts as unchecked; otherwise those fields are left as the new object holds them. Name,
        /// company, phone and country are always copied as typed, untrimmed.
        /// </summary>
        private AccountDetails SetAccountDetails()
        {
            AccountDetails accountDetails = new AccountDetails();

            if (cbChangeCustomerID.IsChecked == true)
            {
                accountDetails.customerID = tbCustomerID.Text;
            }
            if (cbChangePassword.IsChecked == true)
            {
                accountDetails.currentPassword = currentPasswordBoxPassword.Password;
                accountDetails.newPassword = passwordBoxPassword.Password;
                accountDetails.confirmPassword = passwordBoxConfirmPassword.Password;
            }

            accountDetails.firstName = tbFirstName.Text;
            accountDetails.lastName = tbLastName.Text;
            accountDetails.company = tbCompany.Text;
            accountDetails.telephone_number = tbNumber.Text;
            accountDetails.telephone_dialling_code = tbDiallingCode.Text;
            accountDetails.telephone_extension = tbExtension.Text;
            accountDetails.country = tbCountry.Text;

            return accountDetails;
        }
        /// <summary>
        /// Saves the form for the logged-in user's name. isBusy is set before the database call and
        /// cleared in finally, so it is reset on every exit from the try. That includes the early
        /// return after an error message and any exception not caught here.
        /// </summary>
        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AXPlayerController playerController = AXPlayerController.Instance();
            cPostGresDatabase pgDatabase = cPostGresDatabase.Instance();

            // No change details with auto user.
            //
            if (playerController.annotations.AutoLoggedInEnabled)
            {
                // Exits as cancelled without calling the account manager, so anything typed into
                // the form is dropped.
                OnExit(new ChangeDetailsExitEventArgs() { Cancelled = true });
                return;
            }

            AccountDetails accountDetails = SetAccountDetails();

            playerController.isBusy = true;

            try
            {
                string sErrMsg = "";
                // UpdateAccountDetails reports failure through its return value and fills sErrMsg
                // by reference.
                bool bChangeSuccess = playerController.annotations.accountManager.UpdateAccountDetails(playerController.annotations.loggedInUser.userName, accountDetails, pgDatabase, ref sErrMsg);

                // The error box appears only for users who are not Active Directory logins, and
                // after it the control stays open so the input can be corrected. For an Active
                // Directory login, a false result falls through to the date refresh and exits as
                // not cancelled.
                if (!playerController.annotations.loggedInUser.ActiveDirectoryLogin && !bChangeSuccess)
                {
                    MessageBox.Show(sErrMsg, resources.Strings.ChangeDetails, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The license is read again from the logged-in user, and the dates are redrawn
                // before the exit event.
                LicenseDetails licDetails = LicenseGenerator.ParseLicense(LicenseGenerator.DecryptTrialLicense(
                    playerController.annotations.loggedInUser.license), Config.LicenseConfig.AppVersion,
                    Config.ProductInfo.LicAppTypeInString);

                UpdateLicenseDates(licDetails);

                OnExit(new ChangeDetailsExitEventArgs() { Cancelled = false });
            }
            catch (Npgsql.NpgsqlException exc)
            {
                // Each database-related catch asks cPostGresDatabase to reconnect. If the
                // reconnect succeeds the control stays open so OK can be pressed again; otherwise
                // it exits as cancelled. The three catch blocks differ only in the exception type.
                bool bRecon = cPostGresDatabase.ReconnectOnDBException(exc);
                if (!bRecon)
                {
                    /// Allow screen to close and revert back to WelcomeDialog.
                    //
                    OnExit(new ChangeDetailsExitEventArgs() { Cancelled = true });
                }
                return;
            }
            catch (System.IO.IOException exc)
            {
                bool bRecon = cPostGresDatabase.ReconnectOnDBException(exc);
                if (!bRecon)
                {
                    /// Allow screen to close and revert back to WelcomeDialog.
                    //
                    OnExit(new ChangeDetailsExitEventArgs() { Cancelled = true });
                }
                return;
            }
            catch (DatabaseCOM.UnrecognisedPglException exc)
            {
                bool bRecon = cPostGresDatabase.ReconnectOnDBException(exc);
                if (!bRecon)
                {
                    /// Allow screen to close and revert back to WelcomeDialog.
                    //
                    OnExit(new ChangeDetailsExitEventArgs() { Cancelled = true });
                }
                return;
            }
            finally
            {
                playerController.isBusy = false;
            }
        }
        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OnExit(new ChangeDetailsExitEventArgs() { Cancelled = true });
        }
        /// <summary>
        /// Compares the new password with its confirmation by exact, case-sensitive string
        /// equality.
        /// </summary>
        private bool PassWordsMatch()
        {
            if ((passwordBoxConfirmPassword.Password == passwordBoxPassword.Password))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region dependant_properties
        /// <summary>
        /// Each of the four properties below raises PropertyChanged with its own name only when the
        /// assigned value differs from the stored one, so repeating an equal value causes no
        /// binding update.
        /// </summary>
        public bool defaultGroup
        {
            get
            {
                return m_bDefaultGroup;
            }
            set
            {
                if (m_bDefaultGroup != value)
                {
                    m_bDefaultGroup = value;
                    OnPropertyChanged("defaultGroup");
                }
            }
        }

        /// <summary>
        /// Nullable, so a bound group can be undefined; PopulateDetails always assigns it a value,
        /// with 1 when the user has no groups.
        /// </summary>
        public int? groupID
        {
            get
            {
                return m_iGroupID;
            }
            set
            {
                if (m_iGroupID != value)
                {
                    m_iGroupID = value;
                    OnPropertyChanged("groupID");
                }
            }
        }

        public bool showLicenseState
        {
            get
            {
                return m_bShowLicenseState;
            }
            set
            {
                if (m_bShowLicenseState != value)
                {
                    m_bShowLicenseState = value;
                    OnPropertyChanged("showLicenseState");
                }
            }
        }

        public bool controlledByServerLicense
        {
            get
            {
                return m_bControlledByServerLicense;
            }
            set
            {
                if (m_bControlledByServerLicense != value)
                {
                    m_bControlledByServerLicense = value;
                    OnPropertyChanged("controlledByServerLicense");
                }
            }
        }
        #endregion


        #region Local variables
        private bool m_bDefaultGroup;
        private int? m_iGroupID;
        private bool m_bShowLicenseState;
        private bool m_bControlledByServerLicense;
        #endregion //Local variables

        #region Dependancy_properties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot leave a null delegate to invoke.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion //Dependancy_properties

        private string m_sOriginalCustomerID;
        
        /// <summary>
        /// Puts keyboard focus on the first-name box once WPF raises Loaded for the control.
        /// </summary>
        private void changeDetailsControl_Loaded(object sender, RoutedEventArgs e)
        {
            tbFirstName.Focus();
        }

        private void cbChangeCustomerID_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void cbChangeCustomerID_Unchecked(object sender, RoutedEventArgs e)
        {

        }

    }

    /// <summary>
    /// Maps a group ID to a bool: null and any ID other than 1 give true, and 1 gives false, so 3
    /// gives true. The value goes through System.Convert.ToInt32, so the string "1" also gives
    /// false, and a value that cannot convert throws.
    /// </summary>
    public class DefaultGroupConverter : IValueConverter
    {
        public object Convert(object  value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                // If its not defined then any can edit.
                //
                return true;
            }

            if (System.Convert.ToInt32(value) == 1) // Administrators group.
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Only one-way conversion is supported; converting back throws NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
