/*
 * Lets the logged-in user pick a file and choose other users to share it with, then creates a
 * project record for it in the database. The constructor loads every other user into users. Typing
 * into filterText narrows the candidate list exposed by filteredUsers, and the add and remove
 * buttons flip each selected user's added flag, which moves that user between filteredUsers and
 * addedUsers. The OK command validates the input, inserts the project and its members, reads the
 * project back and stores it as the controller's current project before raising ExitEvent. Cancel
 * only raises ExitEvent, so the hosting window can close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using Microsoft.Win32;
using IXVELIO.WPF.Commands;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for CreateProject.xaml
    /// </summary>
    public partial class CreateProject : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Raised both after a successful OK and on Cancel; the hosting window listens to it to
        /// close itself.
        /// </summary>
        public event EventHandler<EventArgs> ExitEvent;

        /// <summary>
        /// protected method to finally raise the event if necessary,
        /// follow the recommended dotnet pattern
        /// </summary>
        /// <param name="args">the event arguments</param>
        protected void OnExit(EventArgs args)
        {
            if (ExitEvent != null)
            {
                ExitEvent(this, args);
            }
        }


        /// <summary>
        /// Backing store for filterText; it starts empty, so filteredUsers yields nothing until the
        /// user types.
        /// </summary>
        private string m_sFilterText = "";
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Also used to push notifications for the computed properties filteredUsers and
        /// addedUsers, which have no setter of their own to raise them.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        
        public string filterText
        {
            get
            {
                return m_sFilterText;
            }
            set
            {
                // The incoming value is compared as given but stored trimmed, so a filter of only
                // spaces is stored as empty and filteredUsers then yields no users. filteredUsers
                // is notified here and again by CreateProject_PropertyChanged when the filterText
                // notification arrives.
                if (!m_sFilterText.Equals(value, StringComparison.Ordinal))
                {
                    m_sFilterText = value.Trim();
                    OnPropertyChanged("filteredUsers");
                    OnPropertyChanged("filterText");
                }
            }
        }
        private List<IrisUser> m_users;
        public List<IrisUser> users
        {
            get
            {
                return m_users;
            }
            set
            {
                // Replacing the list invalidates both derived lists, so their notifications go out
                // along with the one for users.
                if (!Object.Equals(users, value))
                {
                    this.m_users = value;
                    this.OnPropertyChanged("filteredUsers");
                    this.OnPropertyChanged("addedUsers");
                    this.OnPropertyChanged("users");
                }
            }
        }

        /// <summary>
        /// Candidates for adding are users whose name contains filterText ignoring case and who are
        /// not yet added; an empty filter yields none. For example, with filter "an", "Anna" and
        /// "Dan" match, but an already added "Andy" does not. This is null while users is unset,
        /// and the query is re-run each time it is enumerated.
        /// </summary>
        public IEnumerable<IrisUser> filteredUsers
        {
            get
            {
                if (users != null)
                    return users.Where(a => a.userName.ToLower().Contains(filterText.ToLower()) && a.added == false && filterText != "");
                else
                    return null;
            }
        }

        /// <summary>
        /// Users currently marked for the project; this is the set OK_Executed shares the project
        /// with. It is null while users is unset.
        /// </summary>
        public IEnumerable<IrisUser> addedUsers
        {
            get
            {
                if (users != null)
                    return users.Where(a => a.added == true);
                else
                    return null;
            }
        }

        /// <summary>
        /// The user list is loaded last, after the command bindings and the PropertyChanged handler
        /// are in place. GetUsers reads the controller's logged-in user, so one must exist before
        /// this control is built.
        /// </summary>
        public CreateProject()
        {
            this.InitializeComponent();

            this.PropertyChanged += new PropertyChangedEventHandler(CreateProject_PropertyChanged);

            this.CommandBindings.Add(
            new CommandBinding(
                GeneralRoutedUICommands.OK,
                OK_Executed,
                OK_CanExecute));
            this.CommandBindings.Add(
            new CommandBinding(
                GeneralRoutedUICommands.Cancel,
                Cancel_Executed));

            GetUsers();






        }

        /// <summary>
        /// Turns every filterText notification, including the ones the add and remove buttons
        /// raise, into a filteredUsers refresh.
        /// </summary>
        void CreateProject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "filterText")
            {
                this.OnPropertyChanged("filteredUsers");
            }
        }




        /// <summary>
        /// Checks run in order: non-empty path, file exists on disk, at least one user added. The
        /// first failure returns without touching the database and shows a message only in GUI
        /// mode, so outside GUI mode the command silently does nothing.
        /// </summary>
        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            cPostGresDatabase dp = cPostGresDatabase.Instance();
            String fileName = textBlockFileName.Text.Trim();

            if (fileName.Length == 0)
            {
                if(AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show("Please supply a filename", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return;
            }

            if (System.IO.File.Exists(fileName) == false)
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show("The file " + fileName + " does not exist", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return;
            }

            List<IrisUser> shared = this.addedUsers.ToList();

            if (shared.Count == 0)
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show("Please add at least one user to the project", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return;
            }

            
            // The creation time is formatted as month-day-year followed by 24-hour hours and
            // minutes; the same pattern is used below when the date is read back.
            DateTime myCopy = DateTime.Now;
            String tz = myCopy.ToString("HH:mm");

            String date = myCopy.ToString("MM-dd-yyyy") + " " + tz;

            AXPlayerController axPlayerController = AXPlayerController.Instance();


            // The returned ID links the member inserts and the read-back below; the project name
            // stored is the file path taken from the text box.
            int intNewProjectID = dp.Projects_InsertProject(
                    textBlockFileName.Text,
                    "",
                    1,
                    date,
                    axPlayerController.annotations.loggedInUser.ID);

            // The creator is inserted as a member first, with their own rights. GetUsers leaves
            // them out of users, so they can never appear in addedUsers.
            dp.ProjectMembers_InsertProjectMember(
                intNewProjectID,
                axPlayerController.annotations.loggedInUser.ID,
                axPlayerController.annotations.loggedInUser.rights);



            foreach (IrisUser user in shared)
            {
                dp.ProjectMembers_InsertProjectMember(
                    intNewProjectID,
                    user.ID,
                    user.rights);
            }


            // The details query gives one row per project member. The project name and creation
            // date are taken from the first row, and every row, the first included, adds one
            // member.
            DataTable dt = dp.Project_GetProjectDetails(intNewProjectID);

            PersonalProjectDetails selectedProject = null;

            // If no rows come back, selectedProject stays null and the current project is set to
            // null below.
            if (dt.Rows.Count > 0)
            {

                ObservableCollection<IrisUser> registered = null;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow row = dt.Rows[i];
                    if (i == 0)
                    {
                        selectedProject = new PersonalProjectDetails { ProjectID = intNewProjectID };
                        object tempCreationDate = row["creation_date"];

                        // A database NULL creation date leaves DateCreated unset instead of being
                        // converted.
                        if (tempCreationDate != DBNull.Value)
                        {
                            DateTime dateRegistered = Convert.ToDateTime(tempCreationDate);
                            var time = dateRegistered.ToString("HH:mm");
                            var date1 = dateRegistered.ToString("MM-dd-yyyy");
                            selectedProject.DateCreated = date1 + " " + time;
                        }

                        registered = new ObservableCollection<IrisUser>();
                        selectedProject.ProjectMembers = registered;




                        selectedProject.ProjectName = row["name"].ToString().Trim();
                    }

                    registered.Add(new IrisUser
                    {
                        ID = Convert.ToInt32(row["member_id"]),
                        userName = row["login"].ToString(),
                        rights = Convert.ToInt32(row["user_rights"]),

                    });
                }  
            }

            // The new project, its name, creation date and members as read back above, becomes
            // the current project.
            axPlayerController.annotations.currentProject = selectedProject;
            
            
            OnExit(new EventArgs());
        }
        /// <summary>
        /// Always enabled; problems are reported by OK_Executed rather than by disabling the
        /// command.
        /// </summary>
        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            e.CanExecute = true;
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OnExit(new EventArgs());
        }

        /// <summary>
        /// Fills users with every user except the logged-in one, keeping only ID and login; the
        /// creator is added as a member separately in OK_Executed.
        /// </summary>
        private void GetUsers()
        {
            cPostGresDatabase dp = cPostGresDatabase.Instance();
            users = new List<IrisUser>();

            AXPlayerController axPlayerController = AXPlayerController.Instance();
            DataTable dt = dp.Users_GetUsersExcept(axPlayerController.annotations.loggedInUser.ID);
            foreach (DataRow row in dt.Rows)
            {
                users.Add(new IrisUser
                {
                    ID = Convert.ToInt32(row["user_id"]),
                    userName = row["login"].ToString()
                });
            }
        }

        /// <summary>
        /// Browses for the file to use; a cancelled dialog leaves the current path unchanged.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.SetFilters(Config.FileDialogFilters.OPENABLE_FORMATS_FOR_DIALOG);
            if (dlg.ShowDialogWithoutException() == true)
            {
                string filename = dlg.FileName;
                textBlockFileName.Text = filename;
            }      
        }

        /// <summary>
        /// Marks each selected candidate as added, changing only items whose type is exactly
        /// IrisUser. The filterText notification refreshes the candidate list through
        /// CreateProject_PropertyChanged, so the added users drop out of it and appear in
        /// addedUsers.
        /// </summary>
        private void AddButton_Click_1(object sender, RoutedEventArgs e)
        {
            if(this.listBoxMatchedFilter.SelectedItems.Count > 0)
            {
                for(int i=0;i<this.listBoxMatchedFilter.SelectedItems.Count;i++)
                {
                    if(this.listBoxMatchedFilter.SelectedItems[i].GetType() == typeof(IrisUser))
                    {
                        ((IrisUser)this.listBoxMatchedFilter.SelectedItems[i]).added = true;
                    }
                }

                this.OnPropertyChanged("filterText");
                this.OnPropertyChanged("addedUsers");
            }
        }

        /// <summary>
        /// Works like the add button in reverse: clearing added returns the selected members to the
        /// candidate list, but only while their names still match the current filter.
        /// </summary>
        private void RemoveButton_Click_1(object sender, RoutedEventArgs e)
        {
            if(this.IncludedMembers.SelectedItems.Count > 0)
            {
                for(int i=0;i<this.IncludedMembers.SelectedItems.Count;i++)
                {
                    if(this.IncludedMembers.SelectedItems[i].GetType() == typeof(IrisUser))
                    {
                        ((IrisUser)this.IncludedMembers.SelectedItems[i]).added = false;
                    }
                }
                this.OnPropertyChanged("filterText");
                this.OnPropertyChanged("addedUsers");
            }
        }
    }
}
