/*
 * Loads environment profiles from the database into a grid, marks the one whose ID matches a given
 * profile ID as current, and on OK writes the grid's selected profile to the project.
 * SetEnvironmentProfilesFromProject must run before the OK button is pressed, since it sets
 * ProjectID; without it OK only closes the window. Each property raises PropertyChanged so that
 * XAML bindings follow changes to the list and the current profile.
 */
using CommonControls.Code.MainPlayer.Database;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using IXVELIO.WPF.Windows.RWindow;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Data;
using System.ComponentModel;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for environmentProfileSelector.xaml
    /// </summary>
    public partial class environmentProfileSelector : RWindow, INotifyPropertyChanged
    {
        public class EnvironmentProfiles
        {
            public int ProfileID { get; set; }
            public string Name { get; set; }
            public string DateCreated { get; set; }
        }

        #region Public Properties
        /// <summary>
        /// Replaced by a new collection on each load, so the setter's notification rebinds the grid
        /// instead of the old list being cleared.
        /// </summary>
        private ObservableCollection<EnvironmentProfiles> _environmentProfiles;
        public ObservableCollection<EnvironmentProfiles> environmentProfiles
        {
            get { return _environmentProfiles; }
            set
            {
                if (Equals(_environmentProfiles, value))
                    return;
                _environmentProfiles = value;
                OnPropertyChanged("environmentProfiles");
            }
        }

        private EnvironmentProfiles _currentProfile;
        public EnvironmentProfiles CurrentProfile
        {
            get { return _currentProfile; }
            set
            {
                if (Equals(_currentProfile, value))
                    return;
                _currentProfile = value;
                OnPropertyChanged("CurrentProfile");
            }
        }

        private int? _projectID;
        public int? ProjectID
        {
            get { return _projectID; }
            set
            {
                if (Nullable.Equals(_projectID, value))
                    return;
                _projectID = value;
                OnPropertyChanged("ProjectID");
            }
        }

        private AXPlayerController _axPlayerController;
        public AXPlayerController axPlayerController          // AXPlayer Controller class
        {
            get { return _axPlayerController; }
            set
            {
                if (Equals(_axPlayerController, value))
                    return;
                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }
        #endregion

        public environmentProfileSelector()
        {
            
            InitializeComponent();

            axPlayerController = AXPlayerController.Instance();

            // Placeholder so that anything bound to CurrentProfile has an object before a load;
            // its ProfileID keeps the int default of 0.
            CurrentProfile = new EnvironmentProfiles() { Name = "<unspecified>"};            
        }

        private void environmentProfileSelectorControl_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        #region Public Methods
        public void SetEnvironmentProfilesFromProject(int iProjectID, int? iEnvironmentProfileID)
        {
            spinningControl.IsAdornerVisible = true;

            ProjectID = iProjectID;

            // The database call takes no project ID, so the list holds whatever rows
            // Projects_GetEnvironmentProfiles returns for every project.
            environmentProfiles = new ObservableCollection<EnvironmentProfiles>();
            DataTable dtProfiles = cPostGresDatabase.Instance().Projects_GetEnvironmentProfiles();
            if (dtProfiles != null)
            {
                foreach (DataRow drProject in dtProfiles.Rows)
                {
                    if (drProject != null)
                    {
                        EnvironmentProfiles tvi = new EnvironmentProfiles();
                        // Convert.ToInt32 throws on a DBNull id, which would end the load with the
                        // spinner still visible.
                        tvi.ProfileID = Convert.ToInt32(drProject["id"]);

                        // A DBNull description passes this check, and DBNull's ToString gives an
                        // empty name.
                        if (drProject["description"] != null)
                        {
                            tvi.Name = drProject["description"].ToString();
                        }

                        string strTime = "";
                        string strDate = "";
                        object tDateCreate = drProject["creation_date"];
                        if (tDateCreate != DBNull.Value)
                        {
                            // ToLocalTime treats a value of unspecified kind as UTC and shifts it
                            // to local time.
                            DateTime tDate = Convert.ToDateTime(tDateCreate).ToLocalTime();

                            strTime = tDate.ToString("HH:mm");
                            strDate = tDate.ToString("MM-dd-yyyy");
                        }

                        // Gives "MM-dd-yyyy HH:mm", or a single space when creation_date is
                        // DBNull.
                        tvi.DateCreated = strDate + " " + strTime;

                        // A null iEnvironmentProfileID never matches, so the placeholder stays
                        // current; if two rows share an ID, the later row wins.
                        if (iEnvironmentProfileID == tvi.ProfileID)
                        {
                            CurrentProfile = tvi;
                        }

                        environmentProfiles.Add(tvi);
                    }
                }
            }
            spinningControl.IsAdornerVisible = false;
        }
        #endregion

        #region UI Events

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();

            // Writes only when a project was loaded and a grid row is selected; otherwise the
            // window closes with nothing written.
            if (ProjectID != null)
            {
                EnvironmentProfiles tvi = (EnvironmentProfiles)gridEnvironmentProfiles.SelectedItem;
                if (tvi != null)
                {
                    db.Project_ChangeEnvironmentProfile((int)ProjectID, tvi.ProfileID);
                }
            }
            this.Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        #endregion

        #region NotificationEvents

        /// <summary>
        /// Applies the attribute to the event's backing field, so that subscribers are not
        /// serialized with the window.
        /// </summary>
        [field: NonSerializedAttribute()]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means that an unsubscribe between the null check and the
            // call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
