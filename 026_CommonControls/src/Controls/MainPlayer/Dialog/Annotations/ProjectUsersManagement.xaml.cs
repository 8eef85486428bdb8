/*
 * A WPF control for editing the member list of the current annotation project, working on one
 * in-memory list of every user account. At construction it loads all accounts from the database
 * and flags those already in the project as added; addedUsers is the filtered view the member list
 * binds to. Add and Remove only flip those flags, except that Add creates a pending account at
 * once when none matches the typed email. The rights checkboxes edit each user's rights bits in
 * place. Nothing else reaches the database until OK, which validates dates, sends additions and
 * removals in one call, replaces the project's member collection and raises ExitEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using IXVELIO.WPF.Commands;
using CommonControls.Code.MainPlayer.Data;
using Xceed.Wpf.Toolkit;
using CommonControls.Code.MainPlayer.Database;
using static CommonControls.Code.MainPlayer.AnnotationProject.ExternalInterface;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for ProjectUsersManagement.xaml
    /// </summary>
    public partial class ProjectUsersManagement : UserControl, INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Raised when the control is finished: after OK succeeds, on Cancel, when a database error
        /// during OK is not retried, and on Loaded after a failed user load in the constructor.
        /// </summary>
        public event System.EventHandler<EventArgs> ExitEvent;

        protected void OnExit(System.EventArgs args)
        {
            if (ExitEvent != null)
                ExitEvent(this, args);
        }

        /// <summary>
        /// Event Handler for the PropertyChanged event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method to notify subscribed listeners of the PropertyChanged event
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region PropertyChanged

        private string m_addUserSearchText;
        /// <summary>
        /// Bound to the add-user box. The ordinal comparison means a change in letter case alone
        /// still raises a notification, which makes WPF query Add_CanExecute again.
        /// </summary>
        public string addUserSearchText
        {
            get { return m_addUserSearchText; }
            set
            {
                if (string.Equals(m_addUserSearchText, value, StringComparison.Ordinal))
                    return;
                m_addUserSearchText = value;
                OnPropertyChanged("addUserSearchText");
            }
        }

        private List<CommonControls.Code.MainPlayer.Data.IrisUser> m_users;
        /// <summary>
        /// The setter compares by reference, so it notifies only when a different list is assigned.
        /// Adding to the list or changing an added flag raises nothing, which is why Add, Remove
        /// and GetUsers raise "addedUsers" themselves.
        /// </summary>
        public List<CommonControls.Code.MainPlayer.Data.IrisUser> users
        {
            get { return m_users; }
            set
            {
                if (object.Equals(users, value))
                    return;
                m_users = value;
                OnPropertyChanged("addedUsers");
                OnPropertyChanged("users");
            }
        }

        /// <summary>
        /// A deferred Where query rebuilt on each read, so it always reflects the current added
        /// flags once a "addedUsers" notification makes the binding read it again. It returns null
        /// while users is unset.
        /// </summary>
        public IEnumerable<CommonControls.Code.MainPlayer.Data.IrisUser> addedUsers
        {
            get
            {
                if (users != null)
                    return users.Where(a => a.added);
                else
                    return null;
            }
        }
        #endregion

        /// <summary>
        /// GetUsers runs before InitializeComponent, so users is already filled when the XAML
        /// bindings are first evaluated. Cancel is bound without a CanExecute handler, so it is
        /// always enabled.
        /// </summary>
        public ProjectUsersManagement()
        {
            GetUsers();

            InitializeComponent();
            PropertyChanged += new PropertyChangedEventHandler(CreateProject_PropertyChanged);
            CommandBindings.Add(new System.Windows.Input.CommandBinding(ListRoutedUICommands.Add, Add_Executed, Add_CanExecute));
            CommandBindings.Add(new System.Windows.Input.CommandBinding(ListRoutedUICommands.Remove, Remove_Executed, Remove_CanExecute));
            CommandBindings.Add(new System.Windows.Input.CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            CommandBindings.Add(new System.Windows.Input.CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
        }

        void CreateProject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        #region Command Implementation

        private void Add_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The lookup compares userName case-insensitively against the raw search text, before
            // any trimming. The new account, however, is created under the trimmed text.
            CommonControls.Code.MainPlayer.Data.IrisUser user = users.FirstOrDefault(u => string.Compare(u.userName, addUserSearchText, true) == 0);
            // Whitespace-only text gets past Add_CanExecute, so it is caught here.
            if (addUserSearchText.Trim() == "")
            {
                System.Windows.MessageBox.Show("Please enter an email address", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            else if (!Email.IsValidEmail(addUserSearchText))
            {
                System.Windows.MessageBox.Show("Please enter a valid email address", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            // check if user already added
            if (user != null && user.added)
            {
                System.Windows.MessageBox.Show("User account has already been added", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }
            else
            {
                // -1 is the "no member yet" value, matching the success test on the CreateUser
                // result below.
                int projectMemberID = -1;
                string newUserName = addUserSearchText.Trim();

                try
                {
                    if (user == null)
                    {
                        // Runs immediately, not on OK. It creates a PENDING account with
                        // AllPrivileges and an empty second argument. Any result above -1 is taken
                        // as the new ID.
                        projectMemberID = AXPlayerController.Instance().annotations.CreateUser(newUserName, "", CommonControls.Code.MainPlayer.Data.Annotations.AllPrivileges, CommonControls.Code.MainPlayer.Data.IrisUser.UserStatus.PENDING);
                        if (projectMemberID > -1)
                        {
                            // create the project member id
                            user = new CommonControls.Code.MainPlayer.Data.IrisUser { ID = projectMemberID, userName = newUserName, rights = CommonControls.Code.MainPlayer.Data.Annotations.AllPrivileges };
                            // The local copy mirrors the new account so later lookups in this
                            // dialog find it. Adding in place does not notify, which is why
                            // "addedUsers" is raised below.
                            users.Add(user);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("The user account could not be created", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            return;
                        }
                    }
                    else
                        projectMemberID = user.ID;

                    // Send invitation
                    if (System.Windows.MessageBox.Show("Would you like to invite " + newUserName + " to this project?", "", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                    {
                        // The invite dialog is modal, so the user is marked added only after it
                        // closes. Answering No skips the invite but still adds the user.
                        SendInvite(newUserName);
                    }

                    // Clearing through the property notifies the bound box, so the search text
                    // empties for the next entry.
                    addUserSearchText = null;
                    user.added = true;
                    OnPropertyChanged("addedUsers");
                }
                catch (Npgsql.NpgsqlException ne)
                {
                    // Any failure from CreateUser onward lands in one of these catches. The user
                    // is then not marked added, although a newly created account may already be in
                    // users. No message box is shown here.
                    cPostGresDatabase.ReconnectOnDBException(ne);
                }
                catch (System.IO.IOException ie)
                {
                    cPostGresDatabase.ReconnectOnDBException(ie);
                }
                catch (DatabaseCOM.UnrecognisedPglException pe)
                {
                    cPostGresDatabase.ReconnectOnDBException(pe);
                }
                catch (Exception eox)
                {
                    cPostGresDatabase.ReconnectOnDBException(eox);
                }
            }
        }

        private void Add_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Enabled whenever the text is non-empty according to the IsNullOrEmpty extension.
            // Whitespace-only text is left for Add_Executed to reject.
            e.CanExecute = !addUserSearchText.IsNullOrEmpty();
        }

        private void Remove_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The default button is No. Confirming only clears the added flags; the database
            // change happens on OK, where these IDs show up in removedMembers.
            if (System.Windows.MessageBox.Show("Do you really want to remove selected users?", "", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
            {
                System.Collections.IList list = IncludedMembers.GetSelectedItems();

                if (list != null)
                {
                    // OfType skips any selected item that is not an IrisUser.
                    foreach (CommonControls.Code.MainPlayer.Data.IrisUser user in list.OfType<CommonControls.Code.MainPlayer.Data.IrisUser>())
                    {
                        user.added = false;
                    }
                    OnPropertyChanged("addedUsers");
                }
            }
        }

        private void Remove_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Enabled whenever the member list has any rows, whether or not one is selected.
            e.CanExecute = IncludedMembers.HasItems;
        }

        private void OK_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Add and remove users when this button is pressed.
            // If any user's expiry date is earlier than the start date, show an error and return to the dialog box
            List<CommonControls.Code.MainPlayer.Data.IrisUser> tempUserList = addedUsers.ToList();
            // Runs before anything is marked busy or written, so a failed check leaves the dialog
            // exactly as it was. Example: a start on day 10 with an expiry on day 5 stops here.
            foreach (CommonControls.Code.MainPlayer.Data.IrisUser user in tempUserList)
            {
                // An end date of DateTime.MinValue (no date) always passes this check.
                if (user.currentProjectEndDate != DateTime.MinValue && user.currentProjectEndDate < user.currentProjectStartDate)
                {
                    System.Windows.MessageBox.Show("The expiry date must not be earlier than the start date for user " + user.userName, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }
            }

            cPostGresDatabase DBInstance = cPostGresDatabase.Instance();
            AXPlayerController AXControllerInstance = AXPlayerController.Instance();

            ObservableCollection<CommonControls.Code.MainPlayer.Data.IrisUser> projectMembers = new ObservableCollection<CommonControls.Code.MainPlayer.Data.IrisUser>();

            // The finally block resets this on every path, including the early returns in the
            // catch blocks below.
            AXControllerInstance.isBusy = true;

            try
            {
                // The logged-in user goes into projectMembers but not into tempUserList. Because
                // their ID is in updatedMembers, it can never appear in removedMembers.
                projectMembers.Add(AXControllerInstance.annotations.loggedInUser);

                // create a copy of the list of users.
                foreach (CommonControls.Code.MainPlayer.Data.IrisUser user in tempUserList)
                {
                    // The copies carry only ID, rights and userName; dates and viewMessageHistory
                    // stay on the originals. The originals, in tempUserList, are what go to the
                    // database call.
                    CommonControls.Code.MainPlayer.Data.IrisUser proUser = new CommonControls.Code.MainPlayer.Data.IrisUser { ID = user.ID, rights = user.rights, userName = user.userName };
                    projectMembers.Add(proUser);
                }

                List<int> previousMembers = new List<int>();
                foreach (CommonControls.Code.MainPlayer.Data.IrisUser user in AXControllerInstance.annotations.currentProject.ProjectMembers)
                    previousMembers.Add(user.ID);
                List<int> updatedMembers = new List<int>();
                foreach (CommonControls.Code.MainPlayer.Data.IrisUser user in projectMembers)
                    updatedMembers.Add(user.ID);
                // Set difference of IDs. Example: previous {1, 4, 7} and updated {1, 7, 9} give
                // {4}; the new member 9 reaches the database through tempUserList.
                IEnumerable<int> removedMembers = previousMembers.Except(updatedMembers);

                try
                {
                    // A single call receives the project ID, every currently added user (not only
                    // the new ones) and the removed IDs.
                    DBInstance.ProjectMembers_AddAndRemoveProjectMembers(AXControllerInstance.annotations.currentProject.ProjectID, tempUserList, removedMembers);
                }
                catch (Npgsql.NpgsqlException)
                {
                    // This and the three catches below behave the same. If AskRetryOnDBException
                    // returns false, the control exits; if it returns true, the dialog stays open
                    // so OK can be pressed again. In both cases ProjectMembers is left unchanged.
                    if (!cPostGresDatabase.AskRetryOnDBException())
                    {
                        OnExit(new System.EventArgs());
                        return;
                    }
                    else
                        return;
                }
                catch (System.IO.IOException)
                {
                    if (!cPostGresDatabase.AskRetryOnDBException())
                    {
                        OnExit(new System.EventArgs());
                        return;
                    }
                    else
                        return;
                }
                catch (DatabaseCOM.UnrecognisedPglException)
                {
                    if (!cPostGresDatabase.AskRetryOnDBException())
                    {
                        OnExit(new System.EventArgs());
                        return;
                    }
                    else
                        return;
                }
                catch (Exception)
                {
                    if (!cPostGresDatabase.AskRetryOnDBException())
                    {
                        OnExit(new System.EventArgs());
                        return;
                    }
                    else
                        return;
                }

                // Sort key 0 puts the logged-in user first and key 1 puts everyone else after,
                // ordered by userName. Example: logged-in "zoe" with members "bob" and "amy" gives
                // zoe, amy, bob.
                AXControllerInstance.annotations.currentProject.ProjectMembers = new ObservableCollection<CommonControls.Code.MainPlayer.Data.IrisUser>(projectMembers.OrderBy(i => i.ID == AXControllerInstance.annotations.loggedInUser.ID ? 0 : 1).ThenBy(i => i.userName));

                // Reached only when the database call did not throw.
                OnExit(new System.EventArgs());
            }
            finally
            {
                AXControllerInstance.isBusy = false;
            }
        }

        private void OK_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Always enabled; validation happens inside OK_Executed, where a message box can name
            // the offending user.
            e.CanExecute = true;
        }

        private void Cancel_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            OnExit(new System.EventArgs());
        }
        #endregion

        #region Get All Users

        /// <summary>
        /// Builds users from every account row, then scans the project's member rows. For each
        /// member_id it searches users linearly; member rows with no matching account are ignored.
        /// A matched user is flagged added and gets the project-level rights, viewMessageHistory
        /// and dates, which replace the account-level rights read first.
        /// </summary>
        private void GetUsers()
        {
            AXPlayerController AXControllerInstance = AXPlayerController.Instance();

            try
            {
                cPostGresDatabase DBInstance = cPostGresDatabase.Instance();

                // Assigned through the setter so bindings are told about the new list; the rows
                // are then added in place without further notices.
                users = new List<CommonControls.Code.MainPlayer.Data.IrisUser>();

                foreach (DataRow r in DBInstance.Users_GetUsers().Rows)
                {
                    users.Add(new CommonControls.Code.MainPlayer.Data.IrisUser { ID = Convert.ToInt32(r["user_id"]), userName = r["login"].ToString(), rights = Convert.ToInt32(r["user_rights"]) });
                }

                // get the users included in the project
                DataTable dt = DBInstance.ProjectMembers_GetMembersByProjectID(AXControllerInstance.annotations.currentProject.ProjectID);
                foreach (DataRow r in dt.Rows)
                {
                    int memID = Convert.ToInt32(r["member_id"]);
                    foreach (CommonControls.Code.MainPlayer.Data.IrisUser u in users)
                    {
                        if (u.ID == memID)
                        {
                            u.added = true;
                            u.rights = Convert.ToInt32(r["user_rights"]);
                            u.viewMessageHistory = Convert.ToBoolean(r["view_message_history"]);
                            // Both DBNull and any value dated year 1, January 1 become
                            // DateTime.MinValue, whatever its time of day. The OK date check and
                            // the rest of the code then only have to test for MinValue. The same
                            // rule is used for end_date and date_added.
                            if (r["start_date"] == DBNull.Value)
                                u.currentProjectStartDate = DateTime.MinValue;
                            else
                            {
                                DateTime dDate = Convert.ToDateTime(r["start_date"]);
                                if (dDate.Year == 1 && dDate.Month == 1 && dDate.Day == 1)
                                    u.currentProjectStartDate = DateTime.MinValue;
                                else
                                    u.currentProjectStartDate = dDate;
                            }
                            if (r["end_date"] == DBNull.Value)
                                u.currentProjectEndDate = DateTime.MinValue;
                            else
                            {
                                DateTime dDate = Convert.ToDateTime(r["end_date"]);
                                if (dDate.Year == 1 && dDate.Month == 1 && dDate.Day == 1)
                                    u.currentProjectEndDate = DateTime.MinValue;
                                else
                                    u.currentProjectEndDate = dDate;
                            }
                            if (r["date_added"] == DBNull.Value)
                                u.dateAdded = DateTime.MinValue;
                            else
                            {
                                DateTime dDate = Convert.ToDateTime(r["date_added"]);
                                if (dDate.Year == 1 && dDate.Month == 1 && dDate.Day == 1)
                                    u.dateAdded = DateTime.MinValue;
                                else
                                    u.dateAdded = dDate;
                            }
                        }
                    }
                }
                // Needed because the added flags were set in place, which raises nothing by
                // itself.
                OnPropertyChanged("addedUsers");
            }
            catch (Npgsql.NpgsqlException pe)
            {
                // The error is logged on the UI thread via the dispatcher. Exiting is deferred to
                // Loaded because, inside the constructor, no handler outside this control can yet
                // be subscribed to ExitEvent. users may be left partly filled. The other three
                // catches do the same.
                Application.Current.Dispatcher.Invoke(new Action(() => cPostGresDatabase.LogError(pe)));
                Loaded += (s, a) => OnExit(new System.EventArgs());
                AXControllerInstance.annotations.CurrentConnectionOpen = false;
            }
            catch (System.IO.IOException ioe)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => cPostGresDatabase.LogError(ioe)));
                Loaded += (s, a) => OnExit(new System.EventArgs());
                AXControllerInstance.annotations.CurrentConnectionOpen = false;
            }
            catch (DatabaseCOM.UnrecognisedPglException upe)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => cPostGresDatabase.LogError(upe)));
                Loaded += (s, a) => OnExit(new System.EventArgs());
                AXControllerInstance.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception e)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => cPostGresDatabase.LogError(e)));
                Loaded += (s, a) => OnExit(new System.EventArgs());
                AXControllerInstance.annotations.CurrentConnectionOpen = false;
            }
        }
        #endregion

        /// <summary>
        /// This changes the user of the row whose box was clicked.
        /// Math.Pow(2, n) and 1 &lt;&lt; n give the same mask. For example, n = 3 gives 8. Setting
        /// ORs the bit in, and clearing ANDs with its complement, so other rights are kept.
        /// </summary>
        private void ManageUsersCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The row's DataContext is its IrisUser. An indeterminate checkbox (IsChecked null)
            // leaves rights untouched. The change lives only in memory until OK sends the added
            // users to the database.
            CommonControls.Code.MainPlayer.Data.IrisUser user = ((CheckBox)sender).DataContext as CommonControls.Code.MainPlayer.Data.IrisUser;
            if (user != null && ((CheckBox)sender).IsChecked.HasValue)
            {
                if (((CheckBox)sender).IsChecked.Value)
                    user.rights = user.rights | (int)Math.Pow(2, Convert.ToInt32(CreateUser.eUserRights.MANAGE_USERS));
                else
                    user.rights &= ~(1 << Convert.ToInt32(CreateUser.eUserRights.MANAGE_USERS));
            }
        }

        private void ManageProjectsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as ManageUsersCheckBox_Click, using the CREATE_PROJECTS bit.
            CommonControls.Code.MainPlayer.Data.IrisUser user = ((CheckBox)sender).DataContext as CommonControls.Code.MainPlayer.Data.IrisUser;
            if (user != null && ((CheckBox)sender).IsChecked.HasValue)
            {
                if (((CheckBox)sender).IsChecked.Value)
                    user.rights = user.rights | (int)Math.Pow(2, Convert.ToInt32(CreateUser.eUserRights.CREATE_PROJECTS));
                else
                    user.rights &= ~(1 << Convert.ToInt32(CreateUser.eUserRights.CREATE_PROJECTS));
            }
        }

        private void MessageBoardCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern, using the MESSAGE_BOARD bit.
            CommonControls.Code.MainPlayer.Data.IrisUser user = ((CheckBox)sender).DataContext as CommonControls.Code.MainPlayer.Data.IrisUser;
            if (user != null && ((CheckBox)sender).IsChecked.HasValue)
            {
                if (((CheckBox)sender).IsChecked.Value)
                    user.rights = user.rights | (int)Math.Pow(2, Convert.ToInt32(CreateUser.eUserRights.MESSAGE_BOARD));
                else
                    user.rights &= ~(1 << Convert.ToInt32(CreateUser.eUserRights.MESSAGE_BOARD));
            }
        }

        private void AnnotationMessagesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern, using the ANNOTATION_MESSAGES bit.
            CommonControls.Code.MainPlayer.Data.IrisUser user = ((CheckBox)sender).DataContext as CommonControls.Code.MainPlayer.Data.IrisUser;
            if (user != null && ((CheckBox)sender).IsChecked.HasValue)
            {
                if (((CheckBox)sender).IsChecked.Value)
                    user.rights = user.rights | (int)Math.Pow(2, Convert.ToInt32(CreateUser.eUserRights.ANNOTATION_MESSAGES));
                else
                    user.rights &= ~(1 << Convert.ToInt32(CreateUser.eUserRights.ANNOTATION_MESSAGES));
            }
        }

        private void AnnotationDrawingsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern, using the ANNOTATION_DRAWINGS bit.
            CommonControls.Code.MainPlayer.Data.IrisUser user = ((CheckBox)sender).DataContext as CommonControls.Code.MainPlayer.Data.IrisUser;
            if (user != null && ((CheckBox)sender).IsChecked.HasValue)
            {
                if (((CheckBox)sender).IsChecked.Value)
                    user.rights = user.rights | (int)Math.Pow(2, Convert.ToInt32(CreateUser.eUserRights.ANNOTATION_DRAWINGS));
                else
                    user.rights &= ~(1 << Convert.ToInt32(CreateUser.eUserRights.ANNOTATION_DRAWINGS));
            }
        }

        private void DeleteMessagesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern, using the DELETE_MESSAGES bit.
            CommonControls.Code.MainPlayer.Data.IrisUser user = ((CheckBox)sender).DataContext as CommonControls.Code.MainPlayer.Data.IrisUser;
            if (user != null && ((CheckBox)sender).IsChecked.HasValue)
            {
                if (((CheckBox)sender).IsChecked.Value)
                    user.rights = user.rights | (int)Math.Pow(2, Convert.ToInt32(CreateUser.eUserRights.DELETE_MESSAGES));
                else
                    user.rights &= ~(1 << Convert.ToInt32(CreateUser.eUserRights.DELETE_MESSAGES));
            }
        }

        public void SendInvite(string sEmail)
        {
            // The window containing this control owns the dialog, and ShowDialog blocks until the
            // dialog closes. Its result is not read, so the caller continues the same way whether
            // or not an invite was sent.
            SendProjectInviteDialog inviteDialog = new SendProjectInviteDialog();
            inviteDialog.Owner = Window.GetWindow(this);
            inviteDialog.sendProjectInviteCtrl.invitationInfo = new InvitationInformation { receiverEmail = sEmail, projectDetails = AXPlayerController.Instance().annotations.currentProject};
            inviteDialog.ShowDialog();
        }

        private void buttonSendInvite_Click(object sender, RoutedEventArgs e)
        {
            // Uses the single selected member; with no selection nothing happens.
            CommonControls.Code.MainPlayer.Data.IrisUser user = (CommonControls.Code.MainPlayer.Data.IrisUser)IncludedMembers.SelectedItem;
            if (user != null)
                SendInvite(user.userName);
        }
    }
}
