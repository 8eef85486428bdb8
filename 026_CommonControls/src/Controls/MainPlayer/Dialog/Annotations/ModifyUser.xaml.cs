/*
 * Provides a user control for editing another user's login e-mail and rights bitmask, along with
 * binding converters that turn a rights bitmask into check-box states or enabled flags. On
 * construction the control loads the users returned for the logged-in user into users. A name
 * typed into the search box or a list selection then picks the user to edit, sets m_iCurrentUserID
 * and fills the rights check boxes. The update button validates the e-mail, sends it with the
 * rebuilt bitmask to AmendUser and, on success, patches the cached user. ExitEvent is raised by
 * the OK command or after a load failure, and the hosting dialogs close on it.
 */
using CommonControls.Code.MainPlayer.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Npgsql;
using IXVELIO.WPF.Commands;
using System.Windows.Controls;
using IXVELIO.Util;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.Database;
using DatabaseCOM;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Converts an int rights bitmask to 1 or 0 (an int, not a bool) for one right named by the
    /// ConverterParameter. The bit tested is 2 raised to that eUserRights member's numeric value,
    /// so a member worth 3 tests mask 8, and rights 12 give 12 &amp; 8 = 8, hence 1. A null value
    /// gives 0.
    /// </summary>
    public class UserRightsConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // Enum.Parse throws for a null parameter or one naming no member, so every binding
                // using this converter must pass a valid member name.
                CreateUser.eUserRights uiVal = (CreateUser.eUserRights)Enum.Parse(typeof(CreateUser.eUserRights), (string)parameter);
                return ((int)value & (int)Math.Pow(2, System.Convert.ToInt32(uiVal))) > 0 ? 1 : 0;
            }
            else
                return 0;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Decides whether annotation drawing tools are enabled from four bound values: workspace
    /// details, user ID, an item tested for AssetPackage, and a flag that forces false when true.
    /// </summary>
    public class annotationToolsConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length < 4)
                return false;

            // The fourth value overrides everything else; a null there converts to false and does
            // not block.
            if (System.Convert.ToBoolean(values[3]))
                return false;
            
            WorkspaceDetails workspaceDetails = values[0] as WorkspaceDetails;
            // The as int? cast yields null for anything but a boxed int, which then takes the
            // fallback below.
            int? userID = values[1] as int?;

            // Without a workspace or a user, enablement falls back to whether the third value is
            // an AssetPackage.
            if (workspaceDetails == null || userID == null)
                return values[2] is AssetPackage;

            // The workspace creator always gets the tools, whatever the stored rights.
            if (workspaceDetails.Creator == userID)
                return true;

            // Otherwise the drawing right in the user's workspace rights decides.
            return CreateUser.CanUseAnnotationDrawings(workspaceDetails.GetRights((int)userID));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns true when the user's workspace rights contain the bit for the eUserRights member
    /// named by the parameter, computed as in UserRightsConverter. Unlike the neighbouring
    /// converters, the creator gets no shortcut here. A missing workspace or user gives false.
    /// </summary>
    public class annotationRightsConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length < 2)
                return false;

            WorkspaceDetails workspaceDetails = values[0] as WorkspaceDetails;
            int? userID = values[1] as int?;

            if (workspaceDetails == null || userID == null)
                return false;

            int iRights = workspaceDetails.GetRights((int)userID);
            CreateUser.eUserRights uiVal = (CreateUser.eUserRights)Enum.Parse(typeof(CreateUser.eUserRights), (string)parameter);
            if ((iRights & (int)Math.Pow(2, System.Convert.ToInt32(uiVal))) > 0)
                return true;
            else
                return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Uses the same bit test as annotationRightsConverter, except that the workspace creator
    /// always passes. A third value that is a PersonalProjectDetails must be present, though only
    /// its presence is checked.
    /// </summary>
    public class selectAnnotationRightsConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length < 3)
                return false;

            WorkspaceDetails workspaceDetails = values[0] as WorkspaceDetails;
            int? userID = values[1] as int?;
            PersonalProjectDetails personalProjectDetails = values[2] as PersonalProjectDetails;

            if (workspaceDetails == null || userID == null || personalProjectDetails == null)
                return false;

            if (workspaceDetails.Creator == userID)
                return true;

            int iRights = workspaceDetails.GetRights((int)userID);
            CreateUser.eUserRights uiVal = (CreateUser.eUserRights)Enum.Parse(typeof(CreateUser.eUserRights), (string)parameter);
            if ((iRights & (int)Math.Pow(2, System.Convert.ToInt32(uiVal))) > 0)
                return true;
            else
                return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns true when the first two values are equal by Equals (for example, two boxed ints 7
    /// and 7) or when the third value converts to true; a null third value counts as false. Any
    /// count other than three throws.
    /// </summary>
    public class CanEditConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length != 3)
                throw new System.NotImplementedException();

            if (values[0].Equals(values[1]))
                return true;

            if (values[2] != null && System.Convert.ToBoolean(values[2]))
                return true;

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Interaction logic for ModifyUser.xaml
    /// </summary>
    public partial class ModifyUser : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by the OK command and, after a failed user load, on Loaded; the hosting dialogs
        /// subscribe and close their window.
        /// </summary>
        public event EventHandler<EventArgs> ExitEvent;
        protected void OnExit(EventArgs args)
        {
            if (ExitEvent != null)
                ExitEvent(this, args);
        }
        /// <summary>
        /// Numbering is one-based: GetUserRights uses the value minus one as the bit index, so
        /// MANAGE_USERS is bit 0 (1) and ANNOTATION_DRAWINGS is bit 4 (16).
        /// </summary>
        public enum UserRightsEnum
        {
            MANAGE_USERS = 1,
            MANAGE_PROJECTS = 2,
            MESSAGE_BOARD = 3,
            ANNOTATION_MESSAGES = 4,
            ANNOTATION_DRAWINGS = 5
        }

        private List<IrisUser> m_users;
        private string m_addUserSearchText;
        /// <summary>
        /// Bound search text. PropertyChanged is raised only when the text differs ordinally, so
        /// edits that change only the case still notify.
        /// </summary>
        public string addUserSearchText
        {
            get
            {
                return m_addUserSearchText;
            }
            set
            {
                if (String.Equals(m_addUserSearchText, value, StringComparison.Ordinal))
                    return;
                m_addUserSearchText = value;
                OnPropertyChanged("addUserSearchText");
            }
        }

        private string m_addEmailAddress;
        /// <summary>
        /// E-mail shown for the user being edited; it is filled from the search text or the
        /// selected user and is sent to AmendUser on update.
        /// </summary>
        public string newEmailAddress
        {
            get
            {
                return m_addEmailAddress;
            }
            set
            {
                if (String.Equals(m_addEmailAddress, value, StringComparison.Ordinal))
                    return;
                m_addEmailAddress = value;
                OnPropertyChanged("newEmailAddress");
            }
        }

        public List<IrisUser> users
        {
            get
            {
                return m_users;
            }
            set
            {
                // object.Equals falls back to reference equality for List, so assigning the same
                // list instance, or editing its items in place as UpdateUserDetails does, raises
                // no notification.
                if (Equals(users, value))
                    return;
                m_users = value;
                OnPropertyChanged("users");
            }
        }

        /// <summary>
        /// ID of the user being edited. It stays -1 until a search or list selection picks a user,
        /// and it is the ID UpdateUser_Click amends.
        /// </summary>
        private int m_iCurrentUserID = -1;

        public ModifyUser()
        {
            // Runs before InitializeComponent, so on a database failure ExitEvent is raised once
            // the control is loaded, when the hosting dialog has subscribed.
            GetUsers();
            InitializeComponent();

            // Hooks the Search and OK routed commands used in the markup to the handlers below;
            // their CanExecute handlers gate the buttons.
            this.CommandBindings.Add(
   new CommandBinding(GeneralRoutedUICommands.Search, Search_Executed, Search_CanExecute));

            this.CommandBindings.Add(
   new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
        }

        void Search_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            // Matches the login case-insensitively; with users null no user is found.
            IrisUser user = users == null ? null : users.FirstOrDefault(u => String.Compare(u.userName, addUserSearchText, true) == 0);
            if (user == null)
            {
                System.Windows.MessageBox.Show("User account does not exist", "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // Takes the e-mail from the typed text rather than from the stored login, so it
                // keeps the typed casing even though the match ignored case.
                this.newEmailAddress = this.addUserSearchText;
                m_iCurrentUserID = user.ID;
                SetUserRights(user.rights);
                // Leaving search mode enables the edit group so the e-mail and rights can be
                // changed.
                SetSearchMode(false);
            }
        }

        private void SetSearchMode(bool bSearchMode)
        {
            GroupEditUser.IsEnabled = !bSearchMode;
        }

        void Search_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The Search command is available only when the IsNullOrEmpty extension reports the
            // search text as not empty.
            e.CanExecute = !addUserSearchText.IsNullOrEmpty(false);

        }

        /// <summary>
        /// Loads the users returned by Users_GetCreators for the logged-in user, mapping the
        /// user_id, login and user_rights columns to IrisUser. On any exception users stays null,
        /// the error is logged, the connection is marked closed and ExitEvent is deferred to
        /// Loaded. A null logged-in user throws inside the try and takes the general catch.
        /// </summary>
        private void GetUsers()
        {
            AXPlayerController iplayer = AXPlayerController.Instance();
            try
            {
                cPostGresDatabase db = cPostGresDatabase.Instance();
                List<IrisUser> userList = new List<IrisUser>();
                foreach (System.Data.DataRow row in db.Users_GetCreators(iplayer.annotations.loggedInUser.ID).Rows)
                {
                    IrisUser user = new IrisUser { ID = Convert.ToInt32(row["user_id"]), userName = row["login"].ToString(), rights = Convert.ToInt32(row["user_rights"]) };
                    userList.Add(user);
                }
                this.users = userList;
            }
            catch (NpgsqlException ex)
            {
                // LogError is run on the application dispatcher with Invoke, which waits until it
                // has run.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            cPostGresDatabase.LogError(ex);
                                        }));
                Loaded += (s, a) => OnExit(new EventArgs());
                iplayer.annotations.CurrentConnectionOpen = false;
            }
            catch (System.IO.IOException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            cPostGresDatabase.LogError(ex);
                                        }));
                Loaded += (s, a) => OnExit(new EventArgs());
                iplayer.annotations.CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            cPostGresDatabase.LogError(ex);
                                        }));
                Loaded += (s, a) => OnExit(new EventArgs());
                iplayer.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            cPostGresDatabase.LogError(ex);
                                        }));
                Loaded += (s, a) => OnExit(new EventArgs());
                iplayer.annotations.CurrentConnectionOpen = false;
            }
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Raising ExitEvent is all OK does; edits are saved only by the update button.
            OnExit(new EventArgs());
        }

        void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // OK is always enabled.
            e.CanExecute = true;
        }

        /// <summary>
        /// Fills the five check boxes from the bitmask using CreateUser's predicates.
        /// </summary>
        private void SetUserRights(int iRights)
        {
            cbManageUsers.IsChecked = CreateUser.CanManageUsers(iRights);
            cbManageProjects.IsChecked = CreateUser.CanCreateProjects(iRights);
            cbMessageBoard.IsChecked = CreateUser.CanUseMessageBoard(iRights);
            cbAnnotationMessages.IsChecked = CreateUser.CanUseAnnotationMessages(iRights);
            cbAnnotationDrawings.IsChecked = CreateUser.CanUseAnnotationDrawings(iRights);
        }


        /// <summary>
        /// Rebuilds the bitmask from the check boxes: each checked box ORs in 2^(enum value - 1),
        /// so Manage users plus Message board gives 1 | 4 = 5. Each box's IsChecked must hold true
        /// or false, since .Value is read.
        /// </summary>
        private int GetUserRights()
        {
            int rights = 0;
            if (cbManageUsers.IsChecked.Value) rights = rights | (int)Math.Pow(2, (int)UserRightsEnum.MANAGE_USERS - 1);
            if (cbManageProjects.IsChecked.Value) rights = rights | (int)Math.Pow(2, (int)UserRightsEnum.MANAGE_PROJECTS - 1);
            if (cbMessageBoard.IsChecked.Value) rights = rights | (int)Math.Pow(2, (int)UserRightsEnum.MESSAGE_BOARD - 1);
            if (cbAnnotationMessages.IsChecked.Value) rights = rights | (int)Math.Pow(2, (int)UserRightsEnum.ANNOTATION_MESSAGES - 1);
            if (cbAnnotationDrawings.IsChecked.Value) rights = rights | (int)Math.Pow(2, (int)UserRightsEnum.ANNOTATION_DRAWINGS - 1);
            return rights;
        }

        /// <summary>
        /// Amend the e-mail and rights of a user in the collection of IrisUsers
        /// </summary>
        /// <param name="iUserID">The ID of the user to amend.</param>
        /// <param name="sEmail">The new e-mail address of the user.</param>
        /// <param name="iRights">The new rights of the user.</param>
        private void UpdateUserDetails(int iUserID, String sEmail, int iRights)
        {
            // Patches the cached IrisUser in place so later searches and selections see the new
            // values; an unknown ID changes nothing.
            if (users != null)
            {
                IrisUser user = users.FirstOrDefault(x => x.ID == iUserID);
                if (user != null)
                {
                    user.userName = sEmail;
                    user.rights = iRights;

                    AXPlayerController apc = AXPlayerController.Instance();

                    // Compares the logged-in user with m_iCurrentUserID, which is the value
                    // callers pass as iUserID. On a match, loggedInUser is replaced by a new
                    // object holding the new login and rights.
                    if (apc.annotations.loggedInUser != null && apc.annotations.loggedInUser.ID == m_iCurrentUserID)
                        apc.annotations.loggedInUser = new IrisUser() { ID = m_iCurrentUserID, userName = sEmail, rights = iRights };
                }
            }
        }

        private void UpdateUser_Click(object sender, RoutedEventArgs e)
        {
            AXPlayerController iplayer = AXPlayerController.Instance();
            // isBusy is set for the whole update and cleared in finally on every path, including
            // the early return and the catches.
            iplayer.isBusy = true;
            try
            {
                int iRights = GetUserRights();
                // Checks run in order: blank e-mail, invalid format, then the database amendment.
                // Each failing step shows its own message.
                if (this.tbEmail.Text.Trim() == "")
                {
                    System.Windows.MessageBox.Show("Please enter an email address", "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (Email.IsValidEmail(this.tbEmail.Text) == false)
                {
                    System.Windows.MessageBox.Show("Please enter a valid email address", "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (iplayer.annotations.AmendUser(m_iCurrentUserID, newEmailAddress, iRights))
                {
                    // Only after AmendUser reports success are the cache and, if it matches, the
                    // logged-in user updated.
                    UpdateUserDetails(m_iCurrentUserID, newEmailAddress, iRights);
                    System.Windows.MessageBox.Show("User successfully updated", "", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // A false return from AmendUser is taken to mean the e-mail belongs to another
                    // user.
                    System.Windows.MessageBox.Show("The user could not be updated because there is already another user with the same email address", "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return;
            }
            catch (NpgsqlException ex)
            {
                // Each database or I/O failure goes to ReconnectOnDBException with false. No
                // message is shown here and the cache is left untouched.
                cPostGresDatabase.ReconnectOnDBException(ex, false);
            }
            catch (System.IO.IOException ex)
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
            finally
            {
                iplayer.isBusy = false;
            }
        }

        private void listBoxUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The edit group is enabled even when the selection is cleared; in that case the
            // previous user's ID and fields stay loaded.
            GroupEditUser.IsEnabled = true;
            ListBox lbox = sender as ListBox;
            object selectedItem = lbox.SelectedItem;

            // The exact type check excludes subclasses of IrisUser.
            if (selectedItem != null && selectedItem.GetType() == typeof(IrisUser))
            {
                IrisUser user = (IrisUser)selectedItem;
                newEmailAddress = user.userName;
                m_iCurrentUserID = user.ID;
                SetUserRights(user.rights);
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate if a subscriber detaches in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
