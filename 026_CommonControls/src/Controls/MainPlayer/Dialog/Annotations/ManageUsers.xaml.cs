/*
 * Lets the logged-in user pick one of their projects, edit its member list and each member's right
 * bits and access dates, and write the membership changes back to the PostgreSQL database. Picking
 * a row in ProjectsList first saves the previous project, then loads the new one's details (the
 * baseline member set) and its members into users. Members are added by email, which may create a
 * pending account, and are removed by clearing their added flag, so addedUsers is always the live
 * member set. m_bRequireSave tracks unsaved edits, and a save is attempted again when the control
 * unloads. A failed save or load puts the previous project row back into the selection.
 */
using static CommonControls.Code.MainPlayer.AnnotationProject.ExternalInterface;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using DatabaseCOM;
using Npgsql;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using IXVELIO.WPF.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for ManageUsers.xaml
    /// </summary>
    public partial class ManageUsers : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Every user loaded for the current project plus those added this session. Removal only
        /// clears an item's added flag, so removed users stay here until the next project load.
        /// </summary>
        private List<IrisUser> m_users;
        /// <summary>
        /// The selected project as loaded. Its ProjectMembers is the baseline that
        /// SaveCurrentProjectDetails diffs against to find removed member IDs.
        /// </summary>
        private PersonalProjectDetails m_currentProjectDetails;
        /// <summary>
        /// Dirty flag, set by add, remove, right checkboxes and date changes. Cleared only after
        /// members are written, or when the control is closing.
        /// </summary>
        private bool m_bRequireSave;
        /// <summary>
        /// One entry per project that GetProjects reads for the logged-in user, bound to
        /// ProjectsList.
        /// </summary>
        private ObservableCollection<ManageUsers.ProjectDetails> m_projectDetails;
        /// <summary>
        /// Raw text of the add-user box. Add_Executed trims it and requires a valid email.
        /// </summary>
        private string addUserSearchText_m;

        /// <summary>
        /// Raised by the Cancel command, and by a save during closing whose handled database error
        /// does not ask to keep the control open.
        /// </summary>
        public event EventHandler<EventArgs> ExitEvent;

        protected void OnExit(EventArgs args)
        {
            if (this.ExitEvent != null)
                this.ExitEvent(this, args);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged == null)
                return;
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only a different collection instance raises a change. Adding to the existing collection
        /// relies on ObservableCollection's own notifications.
        /// </summary>
        public ObservableCollection<ManageUsers.ProjectDetails> projectDetails
        {
            get
            {
                return this.m_projectDetails;
            }
            set
            {
                if (Equals((object)this.projectDetails, (object)value))
                    return;
                this.m_projectDetails = value;
                this.OnPropertyChanged(nameof(projectDetails));
            }
        }

        public string addUserSearchText
        {
            get
            {
                return this.addUserSearchText_m;
            }
            set
            {
                if (string.Equals(this.addUserSearchText_m, value))
                    return;
                this.addUserSearchText_m = value;
                this.OnPropertyChanged(nameof(addUserSearchText));
            }
        }

        public PersonalProjectDetails currentProjectDetails
        {
            get
            {
                return this.m_currentProjectDetails;
            }
            set
            {
                if (Equals((object)this.m_currentProjectDetails, (object)value))
                    return;
                this.m_currentProjectDetails = value;
                this.OnPropertyChanged(nameof(currentProjectDetails));
            }
        }

        /// <summary>
        /// The setter also raises addedUsers because that view is computed from this list. Adding
        /// to or editing the list does not notify, so callers raise addedUsers themselves.
        /// </summary>
        public List<IrisUser> users
        {
            get
            {
                return this.m_users;
            }
            set
            {
                if (Equals((object)this.users, (object)value))
                    return;
                this.m_users = value;
                this.OnPropertyChanged("addedUsers");
                this.OnPropertyChanged(nameof(users));
            }
        }

        /// <summary>
        /// A lazy filter that is re-run on every enumeration, so bindings see flag changes once
        /// addedUsers is raised. It is null until a project's users are loaded.
        /// </summary>
        public IEnumerable<IrisUser> addedUsers
        {
            get
            {
                if (this.users != null)
                    return this.users.Where<IrisUser>((Func<IrisUser, bool>)(a => a.added));
                return (IEnumerable<IrisUser>)null;
            }
        }

        /// <summary>
        /// Joins the short date and short time patterns of the culture held by InstanceManager.
        /// With en-US this gives "M/d/yyyy h:mm tt".
        /// </summary>
        public string DateTimeCurrentCultureFormatString
        {
            get
            {
                InstanceManager instanceManager = InstanceManager.Instance;
                return instanceManager.currentCulture.DateTimeFormat.ShortDatePattern + " " + instanceManager.currentCulture.DateTimeFormat.ShortTimePattern;
            }
        }

        /// <summary>
        /// The project list is filled before InitializeComponent, so ProjectsList already has its
        /// rows when the bindings are first evaluated. Add and Remove have enable checks. Cancel
        /// only raises ExitEvent.
        /// </summary>
        public ManageUsers()
        {
            this.GetProjects();
            this.InitializeComponent();
            this.PropertyChanged += new PropertyChangedEventHandler(CreateProject_PropertyChanged);
            this.CommandBindings.Add(new CommandBinding((ICommand)ListRoutedUICommands.Add, new ExecutedRoutedEventHandler(Add_Executed), new CanExecuteRoutedEventHandler(Add_CanExecute)));
            this.CommandBindings.Add(new CommandBinding((ICommand)ListRoutedUICommands.Remove, new ExecutedRoutedEventHandler(Remove_Executed), new CanExecuteRoutedEventHandler(Remove_CanExecute)));
            this.CommandBindings.Add(new CommandBinding((ICommand)GeneralRoutedUICommands.Cancel, new ExecutedRoutedEventHandler(Cancel_Executed)));
        }

        private void CreateProject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Adds the typed email as a member. Duplicates are refused by asking the database whether
        /// the project already has that email. A known account is copied from its row; an unknown
        /// email gets a new pending account with all privileges. The user is added to users,
        /// optionally invited, and flagged added. The change stays in memory until
        /// SaveCurrentProjectDetails writes it.
        /// </summary>
        private void Add_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string str = this.addUserSearchText.Trim();
            if (str == "")
            {
                int num1 = (int)MessageBox.Show("Please enter an email address", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else if (!Email.IsValidEmail(str))
            {
                int num2 = (int)MessageBox.Show("Please enter a valid email address", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                try
                {
                    cPostGresDatabase instance = cPostGresDatabase.Instance();
                    // The check runs against the stored membership, not the in-memory list, so a
                    // user added but not yet saved is not caught here.
                    if (instance.ProjectMembers_GetIrisUserByProjectID(this.currentProjectDetails.ProjectID, str) != null)
                    {
                        int num = (int)MessageBox.Show("User account has already been added", "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        IrisUser irisUser = (IrisUser)null;
                        DataRow user = instance.Users_GetIrisUserByEmail(str);
                        // Set before the account lookup and creation, so the flag stays set even
                        // if creation yields no user.
                        this.m_bRequireSave = true;
                        if (user == null)
                        {
                            // A negative return means no account was created. irisUser then stays
                            // null and nothing is added.
                            int num = AXPlayerController.Instance(null, false, null).annotations.CreateUser(str, "", CommonControls.Code.MainPlayer.Data.Annotations.AllPrivileges, IrisUser.UserStatus.PENDING, false);
                            if (num > -1)
                                irisUser = new IrisUser()
                                {
                                    newUser = true,
                                    ID = num,
                                    userName = str,
                                    rights = CommonControls.Code.MainPlayer.Data.Annotations.AllPrivileges
                                };
                        }
                        else
                            irisUser = new IrisUser()
                            {
                                newUser = true,
                                ID = Convert.ToInt32(user["user_id"]),
                                userName = user["login"].ToString(),
                                rights = Convert.ToInt32(user["user_rights"]),
                                firstName = user["first_name"].ToString(),
                                lastName = user["last_name"].ToString()
                            };
                        // Reached only when account creation returned a negative ID.
                        if (irisUser == null)
                            return;
                        this.users.Add(irisUser);
                        // The modal invite dialog runs before the text box is cleared and before
                        // the user is flagged as added.
                        if (MessageBox.Show("Would you like to invite " + str + " to this project?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            this.SendInvite(irisUser);
                        this.addUserSearchText = (string)null;
                        irisUser.added = true;
                        // The flag changed on an item and not on the list, so the filtered view is
                        // refreshed by hand.
                        this.OnPropertyChanged("addedUsers");
                    }
                }
                catch (NpgsqlException ex)
                {
                    cPostGresDatabase.ReconnectOnDBException(ex, false);
                }
                catch (IOException ex)
                {
                    cPostGresDatabase.ReconnectOnDBException(ex, false);
                }
                catch (UnrecognisedPglException ex)
                {
                    cPostGresDatabase.ReconnectOnDBException(ex, false);
                }
                catch (Exception ex)
                {
                    cPostGresDatabase.ReconnectOnDBException(ex, false);
                }
            }
        }

        private void Add_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when IsNullOrEmpty does not report the search text as empty and a
            // project row is selected.
            e.CanExecute = !this.addUserSearchText.IsNullOrEmpty(false) && this.ProjectsList.SelectedIndex > -1;
        }

        /// <summary>
        /// After a confirmation that defaults to No, clears the added flag on the selected member
        /// rows. The users stay in users, and their IDs come out of the baseline diff as removals
        /// at the next save. The dirty flag is set before the selection is read, so it is set even
        /// when nothing is selected.
        /// </summary>
        private void Remove_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBox.Show("Do you really want to remove selected users?", "", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                return;
            this.m_bRequireSave = true;
            System.Collections.IList selectedItems = this.IncludedMembers.GetSelectedItems();
            if (selectedItems == null)
                return;
            foreach (IrisUser irisUser in selectedItems.OfType<IrisUser>())
                irisUser.added = false;
            this.OnPropertyChanged("addedUsers");
        }

        private void Remove_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled whenever the member grid has any rows, whether or not one is selected.
            e.CanExecute = this.IncludedMembers.HasItems;
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.OnExit(new EventArgs());
        }

        /// <summary>
        /// Rebuilds projectDetails from the projects returned for the logged-in user. A null table
        /// leaves an empty collection. A null creation_date becomes an empty string; any other date
        /// is converted to local time and formatted for the current culture. A name that is blank
        /// after trimming is shown as "&lt;Unnamed&gt;".
        /// </summary>
        private void GetProjects()
        {
            this.projectDetails = new ObservableCollection<ManageUsers.ProjectDetails>();
            AXPlayerController instance = AXPlayerController.Instance(null, false, null);
            // (int)Math.Pow(2.0, 0.0) evaluates to 1, and that value is passed as the rights
            // argument.
            DataTable usedByUserRights = cPostGresDatabase.Instance().Project_GetProjectUsedByUserRights(instance.annotations.loggedInUser.ID, (int)Math.Pow(2.0, 0.0));
            if (usedByUserRights == null || usedByUserRights.Rows == null)
                return;
            for (int index = 0; index < usedByUserRights.Rows.Count; ++index)
            {
                DataRow row = usedByUserRights.Rows[index];
                object obj = row["creation_date"];
                string str = "";
                if (obj != DBNull.Value)
                    str = Convert.ToDateTime(obj).ToLocalTime().ToStringForCurrentCultureInfo();
                string input = row["name"].ToString().Trim();
                if (input.Length == 0)
                    input = "<Unnamed>";
                this.projectDetails.Add(new ManageUsers.ProjectDetails()
                {
                    ProjectID = Convert.ToInt32(row["project_id"]),
                    ProjectName = input,
                    DateCreated = str,
                    OriginalAssets = row["original_assets"].ToString()
                });
            }
        }

        /// <summary>
        /// Builds a PersonalProjectDetails with every member row of the project and the logged-in
        /// user's asset settings. It returns null when the table is null or any exception is
        /// caught, and ProjectsList_SelectionChanged then restores the previous project. Unset
        /// start and end dates come back as DateTime.MinValue and are kept as that marker. Other
        /// dates are turned into local time.
        /// </summary>
        private PersonalProjectDetails GetPersonalProjectDetails(ManageUsers.ProjectDetails localProjectDetails)
        {
            ObservableCollection<IrisUser> observableCollection = new ObservableCollection<IrisUser>();
            AssetPackage assetPackage = new AssetPackage();
            AXPlayerController instance = AXPlayerController.Instance(null, false, null);
            try
            {
                DataTable projectPersonalProjectDetails = cPostGresDatabase.Instance().Project_GetProjectPersonalProjectDetails(localProjectDetails.ProjectID);
                if (projectPersonalProjectDetails != null && projectPersonalProjectDetails.Rows != null)
                {
                    for (int index = 0; index < projectPersonalProjectDetails.Rows.Count; ++index)
                    {
                        DataRow row = projectPersonalProjectDetails.Rows[index];
                        DateTime startDate = IrisDB.cPostGresDatabase.GetStartDate(row["start_date"]);
                        DateTime endDate = IrisDB.cPostGresDatabase.GetEndDate(row["end_date"]);
                        if (startDate != DateTime.MinValue)
                            startDate = startDate.ToLocalTime();
                        if (endDate != DateTime.MinValue)
                            endDate = endDate.ToLocalTime();
                        int num = Convert.ToInt32(row["member_id"]);
                        if (num == instance.annotations.loggedInUser.ID)
                        {
                            // Only the logged-in user's own row supplies assets. If that row is
                            // missing, the result keeps the empty AssetPackage created above.
                            if (row["asset_settings"] != DBNull.Value)
                                assetPackage = AssetPackage.Deserialize(row["asset_settings"].ToString());
                            if (assetPackage == null)
                                assetPackage = new AssetPackage();
                            // Stored settings with no videos are replaced by the project's
                            // original assets. For example, a saved package with zero videos falls
                            // back to OriginalAssets.
                            if (assetPackage.videos.Count == 0)
                                assetPackage = AssetPackage.Deserialize(localProjectDetails.OriginalAssets);
                        }
                        observableCollection.Add(new IrisUser()
                        {
                            ID = num,
                            userName = row["login"].ToString(),
                            rights = Convert.ToInt32(row["user_rights"]),
                            currentProjectStartDate = startDate,
                            currentProjectEndDate = endDate,
                            firstName = row["first_name"].ToString(),
                            lastName = row["last_name"].ToString()
                        });
                    }
                    return new PersonalProjectDetails()
                    {
                        ProjectID = localProjectDetails.ProjectID,
                        ProjectName = localProjectDetails.ProjectName,
                        OriginalAssets = localProjectDetails.OriginalAssets,
                        DateCreated = localProjectDetails.DateCreated,
                        ProjectMembers = observableCollection,
                        assets = assetPackage
                    };
                }
            }
            catch (NpgsqlException ex)
            {
                cPostGresDatabase.ReconnectOnDBException(ex, false);
            }
            catch (IOException ex)
            {
                cPostGresDatabase.ReconnectOnDBException(ex, false);
            }
            catch (UnrecognisedPglException ex)
            {
                cPostGresDatabase.ReconnectOnDBException(ex, false);
            }
            catch (Exception ex)
            {
                cPostGresDatabase.ReconnectOnDBException(ex, false);
            }
            return (PersonalProjectDetails)null;
        }

        private void ManageUsersCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The edit is recorded even for an indeterminate box. The change goes to the row that
            // owns the box, whether or not that row is selected.
            this.m_bRequireSave = true;
            IrisUser selectedItem = (IrisUser)((FrameworkElement)sender).DataContext;
            bool? isChecked = ((CheckBox)sender).IsChecked;
            if (!isChecked.HasValue)
                return;
            if (isChecked.GetValueOrDefault())
            {
                // Sets the bit whose position is the enum's integer value. For a value of 2,
                // rights 1 (binary 001) becomes 1 | 4 = 5 (binary 101).
                selectedItem.rights |= (int)Math.Pow(2.0, (double)Convert.ToInt32((object)CreateUser.eUserRights.MANAGE_USERS));
            }
            else
            {
                // Clears the same bit. With a value of 2, rights 5 & ~4 gives 1 again, and
                // clearing an unset bit leaves rights unchanged.
                selectedItem.rights &= ~(1 << Convert.ToInt32((object)CreateUser.eUserRights.MANAGE_USERS));
            }
        }

        /// <summary>
        /// Same pattern as ManageUsersCheckBox_Click, acting on the CREATE_PROJECTS bit of the
        /// clicked row's user.
        /// </summary>
        private void ManageProjectsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            this.m_bRequireSave = true;
            IrisUser selectedItem = (IrisUser)((FrameworkElement)sender).DataContext;
            bool? isChecked = ((CheckBox)sender).IsChecked;
            if (!isChecked.HasValue)
                return;
            if (isChecked.GetValueOrDefault())
            {
                selectedItem.rights |= (int)Math.Pow(2.0, (double)Convert.ToInt32((object)CreateUser.eUserRights.CREATE_PROJECTS));
            }
            else
            {
                selectedItem.rights &= ~(1 << Convert.ToInt32((object)CreateUser.eUserRights.CREATE_PROJECTS));
            }
        }

        /// <summary>
        /// Same pattern, acting on the MESSAGE_BOARD bit.
        /// </summary>
        private void MessageBoardCheckBox_Click(object sender, RoutedEventArgs e)
        {
            this.m_bRequireSave = true;
            IrisUser selectedItem = (IrisUser)((FrameworkElement)sender).DataContext;
            bool? isChecked = ((CheckBox)sender).IsChecked;
            if (!isChecked.HasValue)
                return;
            if (isChecked.GetValueOrDefault())
            {
                selectedItem.rights |= (int)Math.Pow(2.0, (double)Convert.ToInt32((object)CreateUser.eUserRights.MESSAGE_BOARD));
            }
            else
            {
                selectedItem.rights &= ~(1 << Convert.ToInt32((object)CreateUser.eUserRights.MESSAGE_BOARD));
            }
        }

        /// <summary>
        /// Same pattern, acting on the ANNOTATION_MESSAGES bit.
        /// </summary>
        private void AnnotationMessagesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            this.m_bRequireSave = true;
            IrisUser selectedItem = (IrisUser)((FrameworkElement)sender).DataContext;
            bool? isChecked = ((CheckBox)sender).IsChecked;
            if (!isChecked.HasValue)
                return;
            if (isChecked.GetValueOrDefault())
            {
                selectedItem.rights |= (int)Math.Pow(2.0, (double)Convert.ToInt32((object)CreateUser.eUserRights.ANNOTATION_MESSAGES));
            }
            else
            {
                selectedItem.rights &= ~(1 << Convert.ToInt32((object)CreateUser.eUserRights.ANNOTATION_MESSAGES));
            }
        }

        /// <summary>
        /// Same pattern, acting on the ANNOTATION_DRAWINGS bit.
        /// </summary>
        private void AnnotationDrawingsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            this.m_bRequireSave = true;
            IrisUser selectedItem = (IrisUser)((FrameworkElement)sender).DataContext;
            bool? isChecked = ((CheckBox)sender).IsChecked;
            if (!isChecked.HasValue)
                return;
            if (isChecked.GetValueOrDefault())
            {
                selectedItem.rights |= (int)Math.Pow(2.0, (double)Convert.ToInt32((object)CreateUser.eUserRights.ANNOTATION_DRAWINGS));
            }
            else
            {
                selectedItem.rights &= ~(1 << Convert.ToInt32((object)CreateUser.eUserRights.ANNOTATION_DRAWINGS));
            }
        }

        /// <summary>
        /// Same pattern, acting on the DELETE_MESSAGES bit.
        /// </summary>
        private void DeleteMessagesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            this.m_bRequireSave = true;
            IrisUser selectedItem = (IrisUser)((FrameworkElement)sender).DataContext;
            bool? isChecked = ((CheckBox)sender).IsChecked;
            if (!isChecked.HasValue)
                return;
            if (isChecked.GetValueOrDefault())
            {
                selectedItem.rights |= (int)Math.Pow(2.0, (double)Convert.ToInt32((object)CreateUser.eUserRights.DELETE_MESSAGES));
            }
            else
            {
                selectedItem.rights &= ~(1 << Convert.ToInt32((object)CreateUser.eUserRights.DELETE_MESSAGES));
            }
        }

        /// <summary>
        /// Opens the invite dialog modally, owned by this control's window. userName is used as the
        /// receiver's email, which for users added here is the typed address. The call blocks until
        /// the dialog closes.
        /// </summary>
        public void SendInvite(IrisUser user)
        {
            if (user == null)
                return;
            new SendProjectInviteDialog()
            {
                Owner = Window.GetWindow(this),
                sendProjectInviteCtrl = {
          invitationInfo = new InvitationInformation()
          {
            receiverEmail = user.userName,
            receiverName = user.displayName,
            projectDetails = this.currentProjectDetails
          }
        }
            }.ShowDialog();
        }

        /// <summary>
        /// Invites the single selected member, and does nothing when no row is selected.
        /// </summary>
        private void buttonSendInvite_Click(object sender, RoutedEventArgs e)
        {
            IrisUser selectedItem = (IrisUser)this.IncludedMembers.SelectedItem;
            if (selectedItem == null)
                return;
            this.SendInvite(selectedItem);
        }

        /// <summary>
        /// Writes the current project's membership and returns whether the caller may proceed. It
        /// returns true at once when no project is loaded or nothing changed. It returns false on a
        /// bad date pair, when ReconnectOnDBException returns true, or when the write failed while
        /// not closing. During closing, a failed write still counts as done.
        /// </summary>
        private bool SaveCurrentProjectDetails(bool bIsClosing)
        {
            if (this.currentProjectDetails != null && this.m_bRequireSave)
            {
                // Cleared only once the members are written (or the control is closing), so a
                // failed date check or write leaves the edits pending.
                List<IrisUser> list1 = this.addedUsers.ToList<IrisUser>();
                ObservableCollection<IrisUser> observableCollection = new ObservableCollection<IrisUser>();
                foreach (IrisUser irisUser1 in list1)
                {
                    // Checked for every member before anything is written. The first bad pair
                    // stops the save and reports that user. An empty end date (MinValue) passes.
                    if (irisUser1.currentProjectEndDate != DateTime.MinValue && irisUser1.currentProjectEndDate < irisUser1.currentProjectStartDate)
                    {
                        int num = (int)MessageBox.Show("The expiry date must not be earlier than the start date for user " + irisUser1.userName, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                    // Copies become the next baseline. They carry ID, rights, login and dates but
                    // no first or last name.
                    IrisUser irisUser2 = new IrisUser()
                    {
                        newUser = irisUser1.newUser,
                        added = true,
                        ID = irisUser1.ID,
                        rights = irisUser1.rights,
                        userName = irisUser1.userName,
                        currentProjectStartDate = irisUser1.currentProjectStartDate,
                        currentProjectEndDate = irisUser1.currentProjectEndDate
                    };
                    observableCollection.Add(irisUser2);
                }
                cPostGresDatabase instance = cPostGresDatabase.Instance();
                AXPlayerController instance1 = AXPlayerController.Instance(null, false, null);
                // The busy flag is reset in finally, so early returns from the catch blocks also
                // clear it.
                instance1.isBusy = true;
                try
                {
                    // Removals are baseline IDs missing from the current set. With a baseline of
                    // {4,7,9} and added members {4,9,12}, only 7 is removed.
                    List<int> list2 = this.currentProjectDetails.ProjectMembers.Select<IrisUser, int>((Func<IrisUser, int>)(iu => iu.ID)).ToList<int>();
                    List<int> list3 = observableCollection.Select<IrisUser, int>((Func<IrisUser, int>)(iu => iu.ID)).ToList<int>();
                    IEnumerable<int> iEnumerable = list2.Except<int>((IEnumerable<int>)list3);
                    bool bWritten = false;
                    try
                    {
                        // Receives every currently added user, not only new ones, together with
                        // the IDs to remove.
                        instance.ProjectMembers_AddAndRemoveProjectMembers(this.currentProjectDetails.ProjectID, list1, iEnumerable);
                        bWritten = true;
                    }
                    catch (NpgsqlException ex)
                    {
                        // A true result keeps the control in its current state, with edits
                        // pending. Otherwise, a closing save raises ExitEvent and goes on to clear
                        // the flag.
                        if (cPostGresDatabase.ReconnectOnDBException((Exception)ex, bIsClosing))
                            return false;
                        if (bIsClosing)
                            this.OnExit(new EventArgs());
                    }
                    catch (IOException ex)
                    {
                        if (cPostGresDatabase.ReconnectOnDBException((Exception)ex, bIsClosing))
                            return false;
                        if (bIsClosing)
                            this.OnExit(new EventArgs());
                    }
                    catch (UnrecognisedPglException ex)
                    {
                        if (cPostGresDatabase.ReconnectOnDBException((Exception)ex, bIsClosing))
                            return false;
                        if (bIsClosing)
                            this.OnExit(new EventArgs());
                    }
                    catch (Exception ex)
                    {
                        if (cPostGresDatabase.ReconnectOnDBException(ex, bIsClosing))
                            return false;
                        if (bIsClosing)
                            this.OnExit(new EventArgs());
                    }
                    // A handled failure outside closing keeps the dirty flag and the old baseline,
                    // so the selection change is reverted.
                    if (!bWritten && !bIsClosing)
                        return false;
                    this.m_bRequireSave = false;
                    // The saved set becomes the new baseline for the next removal diff, ordered by
                    // login. After a handled failure this runs only when the control is closing.
                    this.currentProjectDetails.ProjectMembers = new ObservableCollection<IrisUser>(observableCollection.OrderBy<IrisUser, string>((Func<IrisUser, string>)(i => i.userName)));
                }
                finally
                {
                    instance1.isBusy = false;
                }
            }
            return true;
        }

        /// <summary>
        /// Replaces users with the project's stored members, each flagged added. Unset dates stay
        /// DateTime.MinValue and the others become local time. The users setter raised addedUsers
        /// while the new list was still empty, so it is raised again once rows have been added.
        /// </summary>
        private void GetUsersFromProject(int iProjectID)
        {
            this.users = new List<IrisUser>();
            foreach (DataRow row in (InternalDataCollectionBase)cPostGresDatabase.Instance().ProjectMembers_GeIrisUsersByProjectID(iProjectID).Rows)
            {
                DateTime startDate = IrisDB.cPostGresDatabase.GetStartDate(row["start_date"]);
                DateTime endDate = IrisDB.cPostGresDatabase.GetEndDate(row["end_date"]);
                if (startDate != DateTime.MinValue)
                    startDate = startDate.ToLocalTime();
                if (endDate != DateTime.MinValue)
                    endDate = endDate.ToLocalTime();
                this.users.Add(new IrisUser()
                {
                    added = true,
                    ID = Convert.ToInt32(row["user_id"]),
                    userName = row["login"].ToString(),
                    rights = Convert.ToInt32(row["user_rights"]),
                    firstName = row["first_name"].ToString(),
                    lastName = row["last_name"].ToString(),
                    currentProjectStartDate = startDate,
                    currentProjectEndDate = endDate
                });
            }
            this.OnPropertyChanged("addedUsers");
        }

        /// <summary>
        /// Saves the outgoing project before loading the chosen one. If the save fails or the new
        /// project's details cannot be read, the old details are kept and the previously selected
        /// row is put back.
        /// </summary>
        private void ProjectsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PersonalProjectDetails projectDetails = this.currentProjectDetails;
            if (this.SaveCurrentProjectDetails(false))
            {
                object selectedItem = (sender as DataGrid).SelectedItem;
                // A null or other item, such as a cleared selection, leaves no current project, so
                // later saves do nothing.
                if (selectedItem != null && selectedItem.GetType() == typeof(ManageUsers.ProjectDetails))
                {
                    this.currentProjectDetails = this.GetPersonalProjectDetails((ManageUsers.ProjectDetails)selectedItem);
                    if (this.currentProjectDetails == null)
                    {
                        this.currentProjectDetails = projectDetails;
                        if (e.RemovedItems.Count == 0)
                            return;
                        // The handler is detached so that restoring the old row does not run save
                        // and load again. It is re-attached when the dispatcher operation
                        // completes.
                        this.ProjectsList.SelectionChanged -= new SelectionChangedEventHandler(this.ProjectsList_SelectionChanged);
                        // Background priority defers the restore until the current selection
                        // change has finished.
                        this.ProjectsList.Dispatcher.BeginInvoke((Action)(() =>
                       {
                           this.ProjectsList.SelectedItem = e.RemovedItems[0];
                           Keyboard.ClearFocus();
                       }), DispatcherPriority.Background).Completed += (EventHandler)((s, ea) => this.ProjectsList.SelectionChanged += new SelectionChangedEventHandler(this.ProjectsList_SelectionChanged));
                    }
                    // After a revert this reloads the previous project's members, because
                    // currentProjectDetails was set back to it. It returns only when there was no
                    // previous project.
                    if (this.currentProjectDetails == null)
                        return;
                    this.GetUsersFromProject(this.currentProjectDetails.ProjectID);
                    return;
                }
                this.currentProjectDetails = (PersonalProjectDetails)null;
                return;
            }
            // The save failed, so the old project stays current. With no removed item there is no
            // earlier row to restore.
            this.currentProjectDetails = projectDetails;
            if (e.RemovedItems.Count == 0)
                return;
            this.ProjectsList.SelectionChanged -= new SelectionChangedEventHandler(this.ProjectsList_SelectionChanged);
            this.ProjectsList.Dispatcher.BeginInvoke((Action)(() =>
           {
               this.ProjectsList.SelectedItem = e.RemovedItems[0];
               Keyboard.ClearFocus();
           }), DispatcherPriority.Background).Completed += (EventHandler)((s, ea) => this.ProjectsList.SelectionChanged += new SelectionChangedEventHandler(this.ProjectsList_SelectionChanged));
        }

        /// <summary>
        /// Saves with closing set to true and marks the event handled only when that save reports
        /// failure.
        /// </summary>
        private void ManageUsersControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.SaveCurrentProjectDetails(true))
                return;
            e.Handled = true;
        }

        /// <summary>
        /// Returns the index of the first project whose name starts with the search text, ignoring
        /// case through ToLower, or -1. For example, "ab" matches "Abc Project". The loop stops at
        /// the first hit, and empty text returns -1 without searching.
        /// </summary>
        private int FindProject(string sSearchString)
        {
            int num = -1;
            if (sSearchString == "")
                return -1;
            for (int index = 0; index < this.projectDetails.Count && num == -1; ++index)
            {
                if (this.projectDetails[index].ProjectName.ToLower().StartsWith(sSearchString.ToLower()))
                    num = index;
            }
            return num;
        }

        /// <summary>
        /// Does nothing while the grid has no items or no columns. An index of -1 clears the
        /// selection, which runs the selection handler and leaves no current project.
        /// </summary>
        private void SelectItem(int iIndex)
        {
            if (this.ProjectsList.Items.Count <= 0 || this.ProjectsList.Columns.Count <= 0)
                return;
            if (iIndex > -1)
                this.ProjectsList.SelectedItem = this.projectDetails[iIndex];
            else
                this.ProjectsList.SelectedItem = (object)null;
        }

        /// <summary>
        /// Typing selects and scrolls to the first matching project, which runs the save-then-load
        /// path. No match clears the selection.
        /// </summary>
        private void tbSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            int projectIndex = this.FindProject(this.tbSearch.Text);
            if (projectIndex > -1)
            {
                this.ProjectsList.ScrollIntoView(this.projectDetails[projectIndex]);
                this.SelectItem(projectIndex);
            }
            else
                this.SelectItem(-1);
        }

        /// <summary>
        /// Flags a change when the old picker value is null or differs from the selected member's
        /// stored start date. When the old value equals the stored date, nothing is flagged.
        /// </summary>
        private void dtpStartTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.IncludedMembers.SelectedItem == null)
                return;
            IrisUser selectedItem = (IrisUser)this.IncludedMembers.SelectedItem;
            if (selectedItem == null || e.OldValue != null && selectedItem.currentProjectStartDate == (DateTime)e.OldValue)
                return;
            this.m_bRequireSave = true;
        }

        /// <summary>
        /// Same rule as the start picker, applied to the stored end date.
        /// </summary>
        private void dtpEndTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.IncludedMembers.SelectedItem == null)
                return;
            IrisUser selectedItem = (IrisUser)this.IncludedMembers.SelectedItem;
            if (selectedItem == null || e.OldValue != null && selectedItem.currentProjectEndDate == (DateTime)e.OldValue)
                return;
            this.m_bRequireSave = true;
        }

        /// <summary>
        /// Puts keyboard focus in the project search box once the control is loaded.
        /// </summary>
        private void ManageUsersControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.tbSearch.Focus();
        }

        /// <summary>
        /// One row of ProjectsList. OriginalAssets holds the project's serialized asset string,
        /// which GetPersonalProjectDetails passes to AssetPackage.Deserialize. Every setter raises
        /// PropertyChanged only when the value actually changes.
        /// </summary>
        public class ProjectDetails : INotifyPropertyChanged
        {
            private int m_iProjectID;
            private string m_sProjectName;
            private string m_sDateCreated;
            private string m_originalAssets;
            [NonSerialized]
            private PropertyChangedEventHandler m_propertyChanged;

            public int ProjectID
            {
                get
                {
                    return this.m_iProjectID;
                }
                set
                {
                    if (this.m_iProjectID == value)
                        return;
                    this.m_iProjectID = value;
                    this.OnPropertyChanged(nameof(ProjectID));
                }
            }

            public string ProjectName
            {
                get
                {
                    return this.m_sProjectName;
                }
                set
                {
                    if (string.Equals(this.m_sProjectName, value))
                        return;
                    this.m_sProjectName = value;
                    this.OnPropertyChanged(nameof(ProjectName));
                }
            }

            public string DateCreated
            {
                get
                {
                    return this.m_sDateCreated;
                }
                set
                {
                    if (string.Equals(this.m_sDateCreated, value))
                        return;
                    this.m_sDateCreated = value;
                    this.OnPropertyChanged(nameof(DateCreated));
                }
            }

            public string OriginalAssets
            {
                get
                {
                    return this.m_originalAssets;
                }
                set
                {
                    if (string.Equals(this.m_originalAssets, value))
                        return;
                    this.m_originalAssets = value;
                    this.OnPropertyChanged(nameof(OriginalAssets));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    // Compare-and-swap loop: if another thread replaced the delegate between the
                    // read and the exchange, it retries with the newer value, so no subscription
                    // is lost.
                    PropertyChangedEventHandler changedEventHandler = this.m_propertyChanged;
                    PropertyChangedEventHandler comparand;
                    do
                    {
                        comparand = changedEventHandler;
                        changedEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.m_propertyChanged, comparand + value, comparand);
                    }
                    while (changedEventHandler != comparand);
                }
                remove
                {
                    // Same retry loop as add, removing the handler instead of combining it.
                    PropertyChangedEventHandler changedEventHandler = this.m_propertyChanged;
                    PropertyChangedEventHandler comparand;
                    do
                    {
                        comparand = changedEventHandler;
                        changedEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.m_propertyChanged, comparand - value, comparand);
                    }
                    while (changedEventHandler != comparand);
                }
            }

            public virtual void OnPropertyChanged(string propertyName)
            {
                // Copying the delegate before the null check means a handler removed concurrently
                // cannot leave a null between the check and the call.
                PropertyChangedEventHandler changedEventHandler = this.m_propertyChanged;
                if (changedEventHandler == null)
                    return;
                changedEventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
