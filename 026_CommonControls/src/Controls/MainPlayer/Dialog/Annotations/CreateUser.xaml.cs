/*
 * Shows a sign-up form that checks personal details, login details and privacy-policy consent,
 * then creates an account in the PostgreSQL database and reports the result through ExitEvent. The
 * OK command runs CheckPersonalDetails and then the email, password and consent checks. It stops
 * at the first failure and shows a message box only when the controller is in GUI mode. On success
 * it calls Annotations.CreateUser with all privileges, logs the creation and raises ExitEvent with
 * Cancelled false; Cancel, or a database error that isn't recovered, raises it with Cancelled
 * true. Static helpers also read an int as a bit set of eUserRights.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.resources;
using DatabaseCOM;
using Npgsql;
using IXVELIO.Util;
using IXVELIO.WPF.Commands;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public partial class CreateUser : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Members take implicit, consecutive values from 0, and each value is a bit index into a
        /// rights integer. Inserting or reordering members therefore changes the meaning of rights
        /// values already stored, and EDIT_IMAGE_OR_TEXT_OVERLAY is bit 12.
        /// </summary>
        public enum eUserRights
        {
            MANAGE_USERS = 0,
            CREATE_PROJECTS,
            MESSAGE_BOARD,
            ANNOTATION_MESSAGES,
            ANNOTATION_DRAWINGS,

            DELETE_MESSAGES,
            ADD_ATTACHMENTS,
            IMPORT_SEGMENT_DATA,
            DELETE_PROJECTS,
            RENAME_PROJECTS,

            EDIT_PROJECTS,
            SET_QC_RESULT,
            EDIT_IMAGE_OR_TEXT_OVERLAY
        }

        /// <summary>
        /// Turns a right into its single-bit mask. For example, ANNOTATION_DRAWINGS is 4, which
        /// gives 1 &lt;&lt; 4 = 16, and masks can be ORed together to build a rights value.
        /// </summary>
        public static int GetUserRightIntValue(eUserRights right)
        {
            return 1 << (int)right;
        }

        /// <summary>
        /// Tests a single bit. For iRights = 18 (binary 10010), CREATE_PROJECTS at bit 1 gives true
        /// and MANAGE_USERS at bit 0 gives false.
        /// </summary>
        private static bool HasRight(int iRights, eUserRights right)
        {
            return (iRights & (1 << (int)right)) != 0;
        }

        /// <summary>
        /// Each wrapper tests one fixed right against the same integer, so callers can pass a
        /// stored rights value without knowing bit positions.
        /// </summary>
        public static bool CanManageUsers(int iRights) { return HasRight(iRights, eUserRights.MANAGE_USERS); }
        public static bool CanCreateProjects(int iRights) { return HasRight(iRights, eUserRights.CREATE_PROJECTS); }
        public static bool CanUseMessageBoard(int iRights) { return HasRight(iRights, eUserRights.MESSAGE_BOARD); }
        public static bool CanUseAnnotationMessages(int iRights) { return HasRight(iRights, eUserRights.ANNOTATION_MESSAGES); }
        public static bool CanUseAnnotationDrawings(int iRights) { return HasRight(iRights, eUserRights.ANNOTATION_DRAWINGS); }
        public static bool CanDeleteMessages(int iRights) { return HasRight(iRights, eUserRights.DELETE_MESSAGES); }
        public static bool CanAddAttachments(int iRights) { return HasRight(iRights, eUserRights.ADD_ATTACHMENTS); }
        public static bool CanImportSegmentData(int iRights) { return HasRight(iRights, eUserRights.IMPORT_SEGMENT_DATA); }
        public static bool CanEditProjects(int iRights) { return HasRight(iRights, eUserRights.EDIT_PROJECTS); }
        public static bool CanDeleteProjects(int iRights) { return HasRight(iRights, eUserRights.DELETE_PROJECTS); }
        public static bool CanRenameProjects(int iRights) { return HasRight(iRights, eUserRights.RENAME_PROJECTS); }
        public static bool CanSetQCResult(int iRights) { return HasRight(iRights, eUserRights.SET_QC_RESULT); }
        public static bool CanEditImageOrTextOverlay(int iRights) { return HasRight(iRights, eUserRights.EDIT_IMAGE_OR_TEXT_OVERLAY); }

        /// <summary>
        /// Binds the shared OK and Cancel routed commands to this control, so any button inside it
        /// that uses those commands reaches the handlers below.
        /// </summary>
        public CreateUser()
        {
            InitializeComponent();
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
        }


        /// <summary>
        /// Fills in the email box, and that text is what OK_Executed later validates and passes as
        /// the account's email address.
        /// </summary>
        public void SetUser(string sUsername)
        {
			textBoxEmailAddress.Text = sUsername;
        }

        public class CreateUserExitEventArgs : EventArgs
        {
            public bool Cancelled { get; set; }
        }

        /// <summary>
        /// Raised when the form is finished. Cancelled is false only after a successful creation;
        /// Cancel and unrecovered errors set it to true.
        /// </summary>
        public event EventHandler<CreateUserExitEventArgs> ExitEvent;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void OnExit(CreateUserExitEventArgs args)
        {
            if (ExitEvent != null)
            {
                ExitEvent(this, args);
            }
        }

		/// <summary>
		/// Accepts ASCII digits plus '.' and '-', so "555-0100" passes while "+44" or a space
		/// fails. An empty string returns true, so callers check the length separately.
		/// </summary>
		private bool IsDigitsOnly(string str)
		{
			foreach (char c in str)
			{
				if (c < '0' || c > '9')
                {
                    if (c != '.' && c != '-')
                        return false;
                }
			}

			return true;
		}

		/// <summary>
		/// Checks fields in a fixed order and stops at the first failure, so only one message is
		/// shown. First name, last name, company, phone number and country must be non-empty after
		/// trimming, while the dialling code and extension may be empty.
		/// </summary>
		private bool CheckPersonalDetails()
		{
            string sFirstName = null;
            if (tbFirstName.Text != null)
                sFirstName = tbFirstName.Text.Trim();
            if ((sFirstName == null) || (sFirstName.Length == 0))
            {
                if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("Please enter your first name", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            string sLastName = null;
            if (tbLastName.Text != null)
                sLastName = tbLastName.Text.Trim();
            if ((sLastName == null) || (sLastName.Length == 0))
            {
                if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("Please enter your last name", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            string sCompany = null;
            if (tbCompany.Text != null)
                sCompany = tbCompany.Text.Trim();
            if ((sCompany == null) || (sCompany.Length == 0))
            {
                if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("Please enter your company", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            string sPhoneNumber = null;
            if (tbNumber.Text != null)
                sPhoneNumber = tbNumber.Text.Trim();
            if ((sPhoneNumber == null) || (sPhoneNumber.Length == 0))
            {
                if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("Please enter your phone number", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // char.IsDigit accepts any Unicode decimal digit, not only 0-9. An empty dialling code
            // skips the error because the length test is false.
            if ((!tbDiallingCode.Text.Trim().All(char.IsDigit)) && (tbDiallingCode.Text.Trim().Length > 0))
            {
                if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("Please specify a numeric dialling code", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // The phone number is already known to be non-empty at this point. Its format test
            // uses IsDigitsOnly, so separators such as '-' and '.' are allowed here, unlike in the
            // dialling code and extension.
            if ((!IsDigitsOnly(tbNumber.Text.Trim())) && (tbNumber.Text.Trim().Length > 0))
            {
                if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("Please specify a numeric phone number", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            if ((!tbExtension.Text.Trim().All(char.IsDigit)) && (tbExtension.Text.Trim().Length > 0))
            {
                if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("Please specify a numeric phone number extension", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            string sCountry = null;
            if (tbCountry.Text != null)
                sCountry = tbCountry.Text.Trim();
            if ((sCountry == null) || (sCountry.Length == 0))
            {
                if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("Please enter your country", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            return true;
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The order of the checks decides which message appears: personal details first, then
            // email presence, password presence, password match, email format and consent.
            if (!CheckPersonalDetails())
                return;

            if (textBoxEmailAddress.Text.Trim() == "")
            {
                if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("Please enter an email address", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // A password made only of whitespace is rejected here, but the password passed to
            // CreateUser below is the untrimmed Password.
            if (passwordBoxPassword.Password.Trim() == "")
            {
                if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("Please enter a password", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (!PassWordsMatch())
            {
                if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("The passwords do not match. Please re-enter passwords", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (!Email.IsValidEmail(textBoxEmailAddress.Text))
            {
                if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("Please enter a valid email address", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (cbAcceptPrivacyPolicy.IsChecked == false)
            {
                if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("Please accept the privacy policy before continuing", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            AXPlayerController controller = AXPlayerController.Instance();
            // isBusy stays set for the whole database call, and the finally block clears it on
            // every exit path, including exceptions.
            controller.isBusy = true;

            try
            {
                // Name, company and phone fields are trimmed, but the email goes in as typed and
                // the password untrimmed. Every new account gets AllPrivileges and ACTIVE status.
                int personID = Code.MainPlayer.Data.Annotations.CreateUser(cPostGresDatabase.Instance(), textBoxEmailAddress.Text, passwordBoxPassword.Password, Code.MainPlayer.Data.Annotations.AllPrivileges, IrisUser.UserStatus.ACTIVE, tbFirstName.Text.Trim(), tbLastName.Text.Trim(), tbCompany.Text.Trim(),
                                                             tbDiallingCode.Text.Trim(), tbNumber.Text.Trim(), tbExtension.Text.Trim(), tbCountry.Text.Trim(), Code.MainPlayer.Data.Annotations.ACCOUNTTYPE.IRIS);
                // A non-negative result is the new person's ID, which is used to attribute the log
                // entry below.
                if (personID > -1)
                {
                    controller.annotations.LogMessage = $"Created user {textBoxEmailAddress.Text}";
                    string sMsg = string.Format(Strings.LogCreatedUser, textBoxEmailAddress.Text);
                    controller.api.Log.Log(IrisDB.cPostGresDatabase.LogLevel.INFO, sMsg, null, personID);

                    // The exit event is raised only after the message box is dismissed in GUI
                    // mode, so handlers run after the user has acknowledged success.
                    if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("User successfully created. You will now be taken back to sign in", "", MessageBoxButton.OK, MessageBoxImage.Information);
                    OnExit(new CreateUserExitEventArgs { Cancelled = false });
                }
                else
                {
                    // Any negative result is reported as a duplicate email address. ExitEvent is
                    // not raised, so the form stays open for the user to correct it.
                    if (AXPlayerController.Instance().isGUIMode()) MessageBox.Show("The user could not be created because there is already an existing user with the same email address", "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (NpgsqlException ex)
            {
                // ReconnectOnDBException decides whether the error is recoverable. The form closes
                // as cancelled only when it returns false; otherwise it stays open so OK can be
                // pressed again.
                if (!cPostGresDatabase.ReconnectOnDBException(ex, true))
                    OnExit(new CreateUserExitEventArgs { Cancelled = true });
            }
            catch (IOException ex)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(ex, true))
                    OnExit(new CreateUserExitEventArgs { Cancelled = true });
            }
            catch (UnrecognisedPglException ex)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(ex, true))
                    OnExit(new CreateUserExitEventArgs { Cancelled = true });
            }
            catch (Exception ex)
            {
                // Any other exception takes the same reconnect-or-cancel path as the
                // database-specific cases above.
                if (!cPostGresDatabase.ReconnectOnDBException(ex, true))
                    OnExit(new CreateUserExitEventArgs { Cancelled = true });
            }
            finally
            {
                controller.isBusy = false;
            }
        }

        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // OK is always enabled, and all validation happens when it runs in OK_Executed.
            e.CanExecute = true;
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OnExit(new CreateUserExitEventArgs { Cancelled = true });
        }

        /// <summary>
        /// Compares the exact, untrimmed strings, so a trailing space in only one box makes the
        /// passwords differ.
        /// </summary>
        bool PassWordsMatch()
        {
            string sPassword1 = passwordBoxConfirmPassword.Password;
            string sPassword2 = passwordBoxPassword.Password;

            return (sPassword1 == sPassword2);
        }

        private void createUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the caret in the first field that CheckPersonalDetails validates.
            tbFirstName.Focus();
        }

        private void buttonPrivacyPolicy_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new PrivacyPolicyDialog();
            // Setting Owner keeps the modal dialog tied to the window hosting this control, and
            // ShowDialog blocks until the dialog closes.
            dialog.Owner = Window.GetWindow(this);
            dialog.ShowDialog();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
