/*
 * A project options window with two pages, annotation time reference and environment profile,
 * between which a list box switches. The caller seeds it through SetAnnotationTimeReference and
 * SetEnvironmentProfilesFromProject, and these record original values next to the current ones.
 * Radio buttons, grid selection and the clear button change the current values and enable Apply.
 * Apply and OK compare current against original, write only the differences to the database, and
 * then move the originals forward. Edited tracks whether anything was changed or written: Cancel
 * returns it as DialogResult, while OK always returns true.
 */
using static CommonControls.Code.MainPlayer.Data.Annotations;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using IXVELIO.WPF.Windows.RWindow;
using System.ComponentModel;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for projectOptions.xaml
    /// </summary>
    public partial class projectOptions : RWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// ProfileID is nullable so the "&lt;unspecified&gt;" placeholder can carry null, which
        /// ApplyEnvironmentProfile compares with OriginalID.
        /// </summary>
        public class EnvironmentProfiles
        {
            public int? ProfileID { get; set; }
            public string Name { get; set; }
            public string DateCreated { get; set; }
        }

        #region Public Properties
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

        /// <summary>
        /// Follows the radio buttons and is written to the database only when it differs from
        /// OriginalAnnotationTimeReference.
        /// </summary>
        private AnnotationTimeReference _currentAnnotationTimeReference;
        public AnnotationTimeReference CurrentAnnotationTimeReference
        {
            get { return _currentAnnotationTimeReference; }
            set
            {
                if (_currentAnnotationTimeReference == value)
                    return;
                _currentAnnotationTimeReference = value;
                OnPropertyChanged("CurrentAnnotationTimeReference");
            }
        }

        /// <summary>
        /// The time reference as last seeded or written, the baseline for detecting a pending
        /// change.
        /// </summary>
        private AnnotationTimeReference _originalAnnotationTimeReference;
        public AnnotationTimeReference OriginalAnnotationTimeReference
        {
            get { return _originalAnnotationTimeReference; }
            set
            {
                if (_originalAnnotationTimeReference == value)
                    return;
                _originalAnnotationTimeReference = value;
                OnPropertyChanged("OriginalAnnotationTimeReference");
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
        #endregion

        /// <summary>
        /// Profile ID stored for the project as last loaded or written, with null for none; the
        /// grid selection is compared with it.
        /// </summary>
        private int? _originalID;
        public int? OriginalID
        {
            get { return _originalID; }
            set
            {
                if (Nullable.Equals(_originalID, value))
                    return;
                _originalID = value;
                OnPropertyChanged("OriginalID");
            }
        }

        /// <summary>
        /// Set true by the radio buttons, the clear button and each profile write; nothing here
        /// resets it to false.
        /// </summary>
        private bool _edited = false;
        public bool Edited
        {
            get { return _edited; }
            set
            {
                if (_edited == value)
                    return;
                _edited = value;
                OnPropertyChanged("Edited");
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

        public projectOptions()
        {
            InitializeComponent();
            EnableApplyButton(false);
            OriginalID = null;
            axPlayerController = AXPlayerController.Instance();

            // Placeholder with a null ID, so Button_Click finds nothing to clear until a real
            // profile is loaded.
            CurrentProfile = new EnvironmentProfiles() { Name = "<unspecified>", ProfileID = null };
        }


        #region Command
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            ApplyEnvironmentProfile();
            ApplyAnnotationTimeReference();

            // True even when neither apply step wrote anything.
            this.DialogResult = true;
            this.Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // True if Apply already wrote something or the user changed a setting; in the second
            // case the change may still be unwritten.
            this.DialogResult = Edited;
            this.Close();
        }

        private void buttonApply_Click(object sender, RoutedEventArgs e)
        {
            ApplyEnvironmentProfile();
            ApplyAnnotationTimeReference();
            // Apply stays disabled until the next change re-enables it.
            EnableApplyButton(false);
        }
        #endregion

        #region Private Methods

        private void ApplyAnnotationTimeReference()
        {           
            // Example: seeded with TIME, the user picks TIMECODE, so 2 is written and the original
            // becomes TIMECODE; a second Apply then returns here without writing.
            if (OriginalAnnotationTimeReference == CurrentAnnotationTimeReference)
                return;

            if (!ProjectID.HasValue)
                return;

            cPostGresDatabase db = cPostGresDatabase.Instance();
            // Enum values map to the stored codes FRAME 0, TIME 1 and TIMECODE 2; a value outside
            // these cases writes nothing but is still copied into the original below.
            switch (CurrentAnnotationTimeReference)
            {
                case AnnotationTimeReference.FRAME:
                    db.Project_ChangeAnnotationTimeReference(ProjectID.Value, 0);
                    break;
                case AnnotationTimeReference.TIME:
                    db.Project_ChangeAnnotationTimeReference(ProjectID.Value, 1);
                    break;
                case AnnotationTimeReference.TIMECODE:
                    db.Project_ChangeAnnotationTimeReference(ProjectID.Value, 2);
                    break;
            }
            OriginalAnnotationTimeReference = CurrentAnnotationTimeReference;
        }

        private void ApplyEnvironmentProfile()
        {
            if (!ProjectID.HasValue)
                return;

            // Reads the grid selection directly, not CurrentProfile, so a cleared selection shows
            // up as null here.
            EnvironmentProfiles selectedProfile = (EnvironmentProfiles)gridEnvironmentProfiles.SelectedItem;

            cPostGresDatabase db = cPostGresDatabase.Instance();
            // Writes when the selection differs from OriginalID, or when nothing is selected while
            // a profile is stored. Example: OriginalID 5 and a selected row with ID 7 write 7 and
            // make OriginalID 7; nothing selected with OriginalID null writes nothing.
            if (((selectedProfile != null) && (selectedProfile.ProfileID != OriginalID)) ||
                ((selectedProfile == null) && (OriginalID != null)))
            {
                if (ProjectID != null)
                {
                    if (selectedProfile != null)
                    {
                        db.Project_ChangeEnvironmentProfile((int)ProjectID, selectedProfile.ProfileID);
                        CurrentProfile = selectedProfile;
                        Edited = true;
                        OriginalID = selectedProfile.ProfileID;
                    }
                    else
                    {
                        // Passes null as the profile ID for the project.
                        db.Project_ChangeEnvironmentProfile((int)ProjectID, null);
                        // CurrentProfile here may be a row of the list, so a new placeholder is
                        // set instead of changing it.
                        CurrentProfile = new EnvironmentProfiles() { Name = "<unspecified>", ProfileID = null };
                        Edited = true;
                        OriginalID = null;
                    }
                }
            }
        }

        void ShowOptions()
        {
            if (gridAnnotationsOptions == null)
                return;

            if (gridEnvProfiles == null)
                return;

            // Both pages collapse first, then the list index picks one: 0 shows the annotation
            // options and 1 the profile grid, while any other index, including -1 with nothing
            // selected, leaves both hidden.
            gridAnnotationsOptions.Visibility = Visibility.Collapsed;
            gridEnvProfiles.Visibility = Visibility.Collapsed;
            switch (listBoxOptions.SelectedIndex)
            {
                case 0:
                    gridAnnotationsOptions.Visibility = Visibility.Visible;
                    break;
                case 1:
                    gridEnvProfiles.Visibility = Visibility.Visible;
                    break;
            }
        }
        #endregion

        #region Events
        private void listBoxOptions_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ShowOptions();
        }

        private void projectOptionsControl_Loaded(object sender, RoutedEventArgs e)
        {
            ShowOptions();
            // Disables Apply again after any selection or check events raised while the window was
            // being set up.
            EnableApplyButton(false);                      
        }
        #endregion

        #region Public Methods
        public void SetAnnotationTimeReference(AnnotationTimeReference timeReference)
        {
            CurrentAnnotationTimeReference = timeReference;
            // Seeding both values leaves no pending change, so ApplyAnnotationTimeReference writes
            // nothing until the user picks another value.
            OriginalAnnotationTimeReference = CurrentAnnotationTimeReference;
        }

        public void SetEnvironmentProfilesFromProject(int iProjectID, int? iEnvironmentProfileID)
        {
            spinningControl.IsAdornerVisible = true;

            ProjectID = iProjectID;

            environmentProfiles = new ObservableCollection<EnvironmentProfiles>();
            DataTable dtProfiles = cPostGresDatabase.Instance().Projects_GetEnvironmentProfiles();
            if (dtProfiles != null)
            {                
                // Counts only the rows actually added, so it matches the profile's position in
                // environmentProfiles.
                int row = 0;
                foreach (DataRow drProject in dtProfiles.Rows)
                {
                    if (drProject != null)
                    {
                        EnvironmentProfiles tvi = new EnvironmentProfiles();
                        tvi.ProfileID = Convert.ToInt32(drProject["id"]);

                        // A DBNull description passes this check and gives an empty name.
                        if (drProject["description"] != null)
                        {
                            tvi.Name = drProject["description"].ToString();
                        }

                        string strTime = "";
                        string strDate = "";
                        object tDateCreate = drProject["creation_date"];
                        // Without a creation date, DateCreated ends up as a single space;
                        // otherwise it has the form "MM-dd-yyyy HH:mm" in local time.
                        if (tDateCreate != DBNull.Value)
                        {
                            DateTime tDate = Convert.ToDateTime(tDateCreate).ToLocalTime();

                            strTime = tDate.ToString("HH:mm");
                            strDate = tDate.ToString("MM-dd-yyyy");
                        }

                        tvi.DateCreated = strDate + " " + strTime;

                        environmentProfiles.Add(tvi);

                        // A null iEnvironmentProfileID never matches, leaving the placeholder
                        // current and OriginalID null.
                        if (iEnvironmentProfileID == tvi.ProfileID)
                        {
                            CurrentProfile = tvi;
                            OriginalID = tvi.ProfileID;
                            // Selecting the row raises the grid's SelectionChanged, which enables
                            // Apply; the call after the loop disables it again.
                            gridEnvironmentProfiles.SelectedIndex = row;
                        }
                        row++;
                    }
                }
            }            

            EnableApplyButton(false);

            spinningControl.IsAdornerVisible = false;
        }
        #endregion

        #region UI Event

        /// <summary>
        /// Clears the profile only in the dialog: it swaps in a placeholder and deselects the grid,
        /// and the write happens on Apply or OK, where a null selection with a non-null OriginalID
        /// writes null.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentProfile.ProfileID != null)
            {
                CurrentProfile = new EnvironmentProfiles() { Name = "<unspecified>" };
                CurrentProfile.ProfileID = null;
                Edited = true;
                gridEnvironmentProfiles.SelectedItem = null;
                EnableApplyButton(true);
            }
        }

        /// <summary>
        /// Any selection change, including a programmatic one, enables Apply, even if the selection
        /// equals OriginalID and Apply would then write nothing.
        /// </summary>
        private void gridEnvironmentProfiles_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            EnableApplyButton(true);
        }

        private void radioButtonFrames_Checked(object sender, RoutedEventArgs e)
        {
            // Marks Edited even when the checked value equals the one already current.
            CurrentAnnotationTimeReference = AnnotationTimeReference.FRAME;
            Edited = true;
            EnableApplyButton(true);
        }

        private void radioButtonTime_Checked(object sender, RoutedEventArgs e)
        {
            CurrentAnnotationTimeReference = AnnotationTimeReference.TIME;
            Edited = true;
            EnableApplyButton(true);
        }

        private void radioButtonTimeCode_Checked(object sender, RoutedEventArgs e)
        {
            CurrentAnnotationTimeReference = AnnotationTimeReference.TIMECODE;
            Edited = true;
            EnableApplyButton(true);
        }
        #endregion

        #region Private Methods
        private void EnableApplyButton(bool bEnable)
        {
            // Does nothing while buttonApply is still null.
            if (buttonApply != null)
            {
                buttonApply.IsEnabled = bEnable;
            }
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
