/*
 * Lets the logged-in user edit their own email address and access rights, writing the change
 * through the annotation service and then replacing the cached logged-in user. The constructor
 * fills the email and the rights check boxes from the logged-in user, and it disables the rights
 * grid unless that user can manage users. The OK command validates the email text, packs the check
 * boxes into a rights bit mask, calls AmendUser and reports the outcome. Database, I/O and other
 * failures are logged, the connection is flagged closed and the user is asked about retrying.
 * Cancel and OK both end by raising ExitEvent so a hosting window can close.
 */
namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using CommonControls.Code.MainPlayer.Data;
    using CommonControls.Code.MainPlayer.Database;

    using IXVELIO.WPF.Commands;
    using System.Collections.Generic;
    using CommonControls.resources;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Interaction logic for ModifyMyDetails.xaml
    /// </summary>
    public partial class ModifyMyDetails : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Each member's value is a 1-based bit position that GetUserRights turns into the flag
        /// 2^(n-1), so MANAGE_USERS is 1, MANAGE_PROJECTS 2, MESSAGE_BOARD 4, ANNOTATION_MESSAGES 8
        /// and ANNOTATION_DRAWINGS 16.
        /// </summary>
        public enum UserRightsEnum : int
        {
            MANAGE_USERS = 1,
            MANAGE_PROJECTS = 2,
            MESSAGE_BOARD = 3,
            ANNOTATION_MESSAGES = 4,
            ANNOTATION_DRAWINGS = 5
        }

        List<IrisUser> m_users;

        public event EventHandler<EventArgs> ExitEvent;

        /// <summary>
        /// If triggered, report ExitEvent to any listeners
        /// </summary>
        /// <param name="args">Event information to send to registered event handlers</param>
        protected void OnExit(EventArgs args)
        {
            // The null check lets the control run with no host listening, in which case the exit
            // is simply dropped.
            if (ExitEvent != null)
            {
                ExitEvent(this, args);
            }
        }

        private string addUserSearchTextValue;

        public string addUserSearchText
        {
            get
            {
                return this.addUserSearchTextValue;
            }

            set
            {
                // Ordinal comparison means only an exact text change raises PropertyChanged, so
                // assigning the same string again does not notify.
                if (string.Equals(this.addUserSearchTextValue, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.addUserSearchTextValue = value;
                this.OnPropertyChanged("addUserSearchText");
            }
        }

        private string newEmailAddressValue;

        /// <summary>
        /// Holds the email that is sent to AmendUser; the constructor fills it with the logged-in
        /// user's name.
        /// </summary>
        public string newEmailAddress
        {
            get
            {
                return this.newEmailAddressValue;
            }

            set
            {
                // Same ordinal no-op guard as addUserSearchText.
                if (string.Equals(this.newEmailAddressValue, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.newEmailAddressValue = value;
                this.OnPropertyChanged("newEmailAddress");
            }
        }

        /// <summary>
        /// Stays -1 until the constructor copies the logged-in user's ID, which is the ID AmendUser
        /// and UpdateUserDetails then use.
        /// </summary>
        private int m_iCurrentUserID = -1;

        public ModifyMyDetails()
        {
            InitializeComponent();

            // The logged-in user is dereferenced here without a null check, so the control must
            // only be created once a user is logged in.
            AXPlayerController pc = AXPlayerController.Instance();

            // Users without the manage-users right cannot change the rights grid, but the check
            // boxes still receive their current rights below, so OK resubmits those rights
            // unchanged.
            if (!CreateUser.CanManageUsers(pc.annotations.loggedInUser.rights))
            {
                GridAccessRights.IsEnabled = false;
            }

            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, this.OK_Executed, this.OK_CanExecute));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, this.Cancel_Executed));

            this.newEmailAddress = pc.annotations.loggedInUser.userName;
            m_iCurrentUserID = pc.annotations.loggedInUser.ID;

            // This has to come after InitializeComponent, because it writes to check boxes that
            // InitializeComponent creates.
            this.SetUserRights(pc.annotations.loggedInUser.rights);
        }

        /// <summary>
        /// Handle click on cancel button
        /// </summary>
        /// <param name="sender">object sending the event</param>
        /// <param name="e">Event arguments</param>
        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OnExit(new EventArgs());
        }

        /// <summary>
        /// Update the user's details
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Additionnal arguments</param>
        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AXPlayerController pc = AXPlayerController.Instance();

            // isBusy stays raised for the whole update and is cleared in the finally block on
            // every path.
            pc.isBusy = true;
            try
            {
                // The mask is read once and shared by AmendUser and UpdateUserDetails.
                int iRights = GetUserRights();

                // Validation reads the text box directly and trims it, while AmendUser below
                // receives the newEmailAddress property.
                if (this.tbEmail.Text.Trim() == "")
                {
                    MessageBox.Show("Please enter an email address", "",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (!IXVELIO.Util.Email.IsValidEmail(this.tbEmail.Text))
                {
                    MessageBox.Show("Please enter a valid email address", "",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (pc.annotations.AmendUser(m_iCurrentUserID, newEmailAddress, iRights))
                {
                    // The cached user is replaced only after a successful amend, so a false return
                    // or an exception leaves it as it was.
                    UpdateUserDetails(m_iCurrentUserID, newEmailAddress, iRights);
                    MessageBox.Show("User successfully updated", "",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // A false result from AmendUser is reported to the user as a clash with
                    // another user's email address.
                    MessageBox.Show("The user could not be updated because there is already another user with the same email address", "",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Npgsql.NpgsqlException dbEx)
            {
                // Logging is marshalled onto the application dispatcher. The connection is then
                // flagged closed, and if the user declines a retry the control exits.
                Application.Current.Dispatcher.Invoke(new Action(() => cPostGresDatabase.LogError(dbEx)));
                pc.annotations.CurrentConnectionOpen = false;

                if (!cPostGresDatabase.AskRetryOnDBException())
                {
                    OnExit(new EventArgs());
                }
            }
            catch (System.IO.IOException ioEx)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => cPostGresDatabase.LogError(ioEx)));
                pc.annotations.CurrentConnectionOpen = false;

                if (!cPostGresDatabase.AskRetryOnDBException())
                {
                    OnExit(new EventArgs());
                }
            }
            catch (DatabaseCOM.UnrecognisedPglException upEx)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => cPostGresDatabase.LogError(upEx)));
                pc.annotations.CurrentConnectionOpen = false;

                if (!cPostGresDatabase.AskRetryOnDBException())
                {
                    OnExit(new EventArgs());
                }
            }
            catch (Exception ex)
            {
                // This final catch applies the same log, close and retry prompt to any other
                // exception type.
                Application.Current.Dispatcher.Invoke(new Action(() => cPostGresDatabase.LogError(ex)));
                pc.annotations.CurrentConnectionOpen = false;

                if (!cPostGresDatabase.AskRetryOnDBException())
                {
                    OnExit(new EventArgs());
                }
            }
            finally
            {
                pc.isBusy = false;
            }

            // ExitEvent is raised here on every path that leaves the try normally, including after
            // a validation message or an answered retry prompt, so a declined retry raises it a
            // second time.
            OnExit(new EventArgs());
        }

        /// <summary>
        /// Check if the command can be executing
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Additionnal arguments</param>
        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // OK is always enabled, because the email is checked only when the command runs.
            e.CanExecute = true;
        }

        /// <summary>
        /// Set the rights in the UI
        /// </summary>
        /// <param name="iRights">Access Rights</param>
        private void SetUserRights(int iRights)
        {
            // Each box mirrors one CreateUser test on the rights integer and matches one of the
            // five flags that GetUserRights builds.
            cbManageUsers.IsChecked = CreateUser.CanManageUsers(iRights);
            cbManageProjects.IsChecked = CreateUser.CanCreateProjects(iRights);
            cbMessageBoard.IsChecked = CreateUser.CanUseMessageBoard(iRights);
            cbAnnotationMessages.IsChecked = CreateUser.CanUseAnnotationMessages(iRights);
            cbAnnotationDrawings.IsChecked = CreateUser.CanUseAnnotationDrawings(iRights);
        }

        /// <summary>
        /// Get the rights from the UI
        /// </summary>
        /// <returns>Number that represents the Access Rights</returns>
        private int GetUserRights()
        {
            // Example: with Manage Users and Message Board ticked, the mask is 1 | 4 = 5, and with
            // none ticked it stays 0. IsChecked.Value throws if a box is left in the indeterminate
            // (null) state.
            int iRights = 0;

            if (cbManageUsers.IsChecked.Value)
            {
                iRights |= (int)Math.Pow(2, (int)UserRightsEnum.MANAGE_USERS - 1);
            }

            if (cbManageProjects.IsChecked.Value)
            {
                iRights |= (int)Math.Pow(2, (int)UserRightsEnum.MANAGE_PROJECTS - 1);
            }

            if (cbMessageBoard.IsChecked.Value)
            {
                iRights |= (int)Math.Pow(2, (int)UserRightsEnum.MESSAGE_BOARD - 1);
            }

            if (cbAnnotationMessages.IsChecked.Value)
            {
                iRights |= (int)Math.Pow(2, (int)UserRightsEnum.ANNOTATION_MESSAGES - 1);
            }

            if (cbAnnotationDrawings.IsChecked.Value)
            {
                iRights |= (int)Math.Pow(2, (int)UserRightsEnum.ANNOTATION_DRAWINGS - 1);
            }

            return iRights;
        }

        /// <summary>
        /// Update the user's details once QC has been amended
        /// </summary>
        /// <param name="iUserID">ID of user</param>
        /// <param name="sEmail">Email address of user</param>
        /// <param name="iRights">Access rights of user</param>
        private void UpdateUserDetails(int iUserID, string sEmail, int iRights)
        {
            AXPlayerController pc = AXPlayerController.Instance();

            if (pc.annotations.loggedInUser != null)
            {
                // A new IrisUser replaces the cached one, so any member not set in this
                // initializer takes its default. The ID comes from the field rather than iUserID,
                // and OK passes the same value for both.
                pc.annotations.loggedInUser = new IrisUser()
                {
                    ID = m_iCurrentUserID,
                    userName = sEmail,
                    rights = iRights
                };
            }
        }

        /// <summary>
        /// The attribute targets the event's backing field, so subscribers are excluded if the
        /// control is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
