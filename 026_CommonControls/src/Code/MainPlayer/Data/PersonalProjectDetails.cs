/*
 * Holds one project's details as seen by one user, and loads them from a PostgreSQL-backed
 * database. Every settable property raises a change notification only when its value actually
 * changes, so bound views refresh. GetProjectDetails reads the shared project row.
 * GetPersonalProjectDetails takes that result plus the per-member rows and builds an instance:
 * asset settings, thumbnail, metadata and harvest state come from the logged-in user's row, and
 * members come from every row. GetProjectDetailsAndPersonalProjectDetails is a single-query path
 * that returns a lighter, non-notifying holder. Both asset paths fall back to the project's
 * original assets when the personal package has no videos and is not an image sequence.
 */
using AxIrisVideoPlayerLib;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using IrisDB;
using Npgsql;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows.Data;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Class containing personal project settings
    /// </summary>
    public class PersonalProjectDetails : ObjectWithNotifyChanges
    {
        /// <summary>
        /// Backing fields for the notifying properties below; each is written only through its
        /// property setter so that a change notification accompanies every real change.
        /// </summary>
        private int m_iProjectID;
        private int m_iWorkspaceID;
        private string m_sProjectName;
        private string m_sCreator;
        private string m_szOriginalAssets;
        private DateTime m_dtDateCreatedFromServer;
        private string m_szDateCreated;
        /// <summary>
        /// Raw image bytes rather than a string, despite the prefix; compared by reference in the
        /// Thumbnail setter.
        /// </summary>
        private byte[] m_szThumbnail;
        private bool m_bNewDownload;
        private string m_sassetMetadata;
        private string m_sfullAssetMetadata;
        private string m_szFTPFolderDetails;
        private ObservableCollection<Annotation> m_annotations;
        private ObservableCollection<AnnotationsXML.ImportedAnnotation> m_dataDetections;
        /// <summary>
        /// Public field with no change notification, so bindings will not see later assignments;
        /// the constructor sets it to QCPRO.
        /// </summary>
        public PROJECT_STATUS status;
        private Annotations.AnnotationTimeReference m_AnnotationPositionReference;
        /// <summary>
        /// Nullable, so "no preset" is representable; the setter's lifted equality treats null to
        /// null as unchanged.
        /// </summary>
        private int? m_EnvironmentProfilePresetId;
        private string m_QCResult;
        private bool m_bTimecodedAnnotations;
        private int m_iHarvestState;
        private bool m_ModifiedClicked;
        private bool m_AddedPredefinedAnnotations;
        /// <summary>
        /// WPF collection view over data detections; it is only stored and handed out here, and
        /// whoever assigns it owns its grouping and sorting.
        /// </summary>
        private ListCollectionView m_groupedDataDetectionsTypes;

        public int ProjectID
        {
            get { return m_iProjectID; }
            set
            {
                // Integer compare guards the notification, so assigning the same id twice raises
                // nothing.
                if (m_iProjectID != value)
                {
                    m_iProjectID = value;
                    OnPropertyChanged("ProjectID");
                }
            }
        }

        public int WorkspaceID
        {
            get { return m_iWorkspaceID; }
            set
            {
                if (m_iWorkspaceID != value)
                {
                    m_iWorkspaceID = value;
                    OnPropertyChanged("WorkspaceID");
                }
            }
        }

        public string ProjectName
        {
            get { return m_sProjectName; }
            set
            {
                // Ordinal comparison: "Clip" to "clip" counts as a change and raises, and null to
                // null does not.
                if (!string.Equals(m_sProjectName, value, StringComparison.Ordinal))
                {
                    m_sProjectName = value;
                    OnPropertyChanged("ProjectName");
                }
            }
        }

        public string Creator
        {
            get { return m_sCreator; }
            set
            {
                if (!string.Equals(m_sCreator, value, StringComparison.Ordinal))
                {
                    m_sCreator = value;
                    OnPropertyChanged("Creator");
                }
            }
        }

        public string OriginalAssets
        {
            get { return m_szOriginalAssets; }
            set
            {
                if (!string.Equals(m_szOriginalAssets, value, StringComparison.Ordinal))
                {
                    m_szOriginalAssets = value;
                    OnPropertyChanged("OriginalAssets");
                }
            }
        }

        public DateTime DateCreatedFromServer
        {
            get { return m_dtDateCreatedFromServer; }
            set
            {
                // DateTime equality compares ticks only, so changing just the Kind (UTC versus
                // local) with the same ticks raises no notification.
                if (!EqualityComparer<DateTime>.Default.Equals(m_dtDateCreatedFromServer, value))
                {
                    m_dtDateCreatedFromServer = value;
                    OnPropertyChanged("DateCreatedFromServer");
                }
            }
        }

        public string DateCreated
        {
            get { return m_szDateCreated; }
            set
            {
                if (!string.Equals(m_szDateCreated, value, StringComparison.Ordinal))
                {
                    m_szDateCreated = value;
                    OnPropertyChanged("DateCreated");
                }
            }
        }

        public byte[] Thumbnail
        {
            get { return m_szThumbnail; }
            set
            {
                // Equals on arrays is reference equality: a new array with identical bytes still
                // raises, while bytes changed inside the same array raise nothing.
                if (!Equals(m_szThumbnail, value))
                {
                    m_szThumbnail = value;
                    OnPropertyChanged("Thumbnail");
                }
            }
        }

        public bool NewDownload
        {
            get { return m_bNewDownload; }
            set
            {
                if (m_bNewDownload != value)
                {
                    m_bNewDownload = value;
                    OnPropertyChanged("NewDownload");
                }
            }
        }

        public string assetMetadata
        {
            get { return m_sassetMetadata; }
            set
            {
                if (!string.Equals(m_sassetMetadata, value, StringComparison.Ordinal))
                {
                    m_sassetMetadata = value;
                    OnPropertyChanged("assetMetadata");
                }
            }
        }

        public string fullAssetMetadata
        {
            get { return m_sfullAssetMetadata; }
            set
            {
                if (!string.Equals(m_sfullAssetMetadata, value, StringComparison.Ordinal))
                {
                    m_sfullAssetMetadata = value;
                    OnPropertyChanged("fullAssetMetadata");
                }
            }
        }

        public string FTPFolderDetails
        {
            get { return m_szFTPFolderDetails; }
            set
            {
                if (!string.Equals(m_szFTPFolderDetails, value, StringComparison.Ordinal))
                {
                    m_szFTPFolderDetails = value;
                    OnPropertyChanged("FTPFolderDetails");
                }
            }
        }
        private List<BaseNode.ProjectCustomMetadata> m_customMetadata;
        public List<BaseNode.ProjectCustomMetadata> customMetadata
        {
            get { return m_customMetadata; }
            set
            {
                // Reference comparison of lists, so adding or removing items in the current list
                // never raises; only replacing the list does.
                if (object.Equals(m_customMetadata, value))
                {
                    return;
                }
                m_customMetadata = value;
                OnPropertyChanged("customMetadata");
            }
        }

        /// <summary>
        /// List of annotations related to this project
        /// </summary>
        public ObservableCollection<Annotation> annotations
        {
            get { return m_annotations; }
            set
            {
                // Reference check only; changes inside the collection are reported by the
                // ObservableCollection itself, not by this property.
                if (Equals(m_annotations, value))
                {
                    return;
                }

                m_annotations = value;

                OnPropertyChanged("annotations");
            }
        }

        public ObservableCollection<AnnotationsXML.ImportedAnnotation> dataDetections
        {
            get { return m_dataDetections; }
            set
            {
                // Same reference rule as annotations: replacing the collection raises, editing its
                // items does not go through here.
                if (Equals(m_dataDetections, value))
                {
                    return;
                }

                m_dataDetections = value;

                OnPropertyChanged("dataDetections");
            }
        }


        private ObservableCollection<IrisUser> m_projectMembers;
        /// <summary>
        /// List of users that are associated with this project
        /// </summary>
        public ObservableCollection<IrisUser> ProjectMembers
        {
            get
            {
                return m_projectMembers;
            }
            set
            {
                // Only a new collection instance raises; GetPersonalProjectDetails assigns a
                // freshly built one.
                if (Equals(m_projectMembers, value))
                {
                    return;
                }

                m_projectMembers = value;

                OnPropertyChanged("ProjectMembers");
            }
        }

        /// <summary>
        /// Main asset package, contains all videos and audios and or image sequence
        /// </summary>
        private AssetPackage m_assets;
        public AssetPackage assets
        {
            get
            {
                return m_assets;
            }
            set
            {
                // Reference comparison, so a package changed in place is not announced; assign a
                // new package to refresh bindings.
                if (Equals(m_assets, value))
                {
                    return;
                }

                m_assets = value;

                OnPropertyChanged("assets");
            }
        }

        /// <summary>
        /// Timebase reference for annotations
        /// </summary>
        public Annotations.AnnotationTimeReference annotationPositionReference
        {
            get => m_AnnotationPositionReference;
            set
            {
                // Enum value comparison; assigning the current time reference is a no-op.
                if (m_AnnotationPositionReference == value)
                {
                    return;
                }
                m_AnnotationPositionReference = value;
                OnPropertyChanged("annotationPositionReference");
            }
        }

        public int? environmentProfilePresetId
        {
            get => m_EnvironmentProfilePresetId;
            set
            {
                if (m_EnvironmentProfilePresetId == value)
                {
                    return;
                }
                m_EnvironmentProfilePresetId = value;
                OnPropertyChanged("environmentProfilePresetId");
            }
        }

        /// <summary>
        /// Gets saved QC result for the project (the done from the QC Manager).
        /// </summary>
        public string qcResult
        {
            get => m_QCResult;
            set
            {
                // String == is ordinal and null-aware, so null to null and identical text are both
                // ignored.
                if (m_QCResult == value)
                {
                    return;
                }
                m_QCResult = value;
                OnPropertyChanged("qcResult");
            }
        }

        #region Constructors
        /// <summary>
        /// Parameterless constructor used by the object initializers in the static loaders.
        /// </summary>
        public PersonalProjectDetails()
        {
            // Every new instance starts as QCPRO (value 1); the loaders never change it.
            status = PROJECT_STATUS.QCPRO;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets a Project and Personal Project details from the database
        /// </summary>
        /// <param name="iProjectID">Project ID</param>
        /// <param name="iUserID">User ID</param>
        /// <param name="db">Database</param>
        /// <param name="bGetThumbnails">Set to false to not get thumbnails</param>
        /// <returns>Project details, or null when the project is not found</returns>
        public static ProjectDetailsWithPersonalProjectDetails GetProjectDetailsAndPersonalProjectDetails(int iProjectID,
            int iUserID, Database.cPostGresDatabase db, bool bGetThumbnails = true)
        {
            // Fetches the player controller singleton; the rest of this method reads only from the
            // returned table.
            AXPlayerController APC = AXPlayerController.Instance();

            ProjectDetailsWithPersonalProjectDetails projectDetails = null;


            DataTable projectDT = null;

            // The thumbnail flag is passed to the query, and is checked again below before the
            // thumbnail column is read.
            projectDT = db.Project_GetProjectDetailsAndPersonalProjectDetails(iProjectID, iUserID, bGetThumbnails);


            // A null table or one with no rows gives a null result, which callers must handle.
            if (projectDT != null && projectDT.Rows.Count > 0)
            {
                AssetPackage assets = new AssetPackage();
                byte[] thumbnails = null;
                string personalProjectAssetMetadata = null;
                bool bDownload = false;

                // Only the first row is read, even if the query returns several.
                DataRow row = projectDT.Rows[0];

                string description = "";

                if (row["description"] != DBNull.Value)
                {
                    description = row["description"].ToString();
                }

                string projectFTPFolder = "";

                if (row["folder_location"] != DBNull.Value)
                {
                    projectFTPFolder = row["folder_location"].ToString();
                }

                // No DBNull check: a null column yields an empty string through DBNull.ToString,
                // which then feeds the fallback deserialization.
                string originalAssets = row["original_assets"].ToString();

                //personal project details
                if (row["asset_settings"] != DBNull.Value)
                {
                    // Deserialize can give null (handled just below), so the result is not used
                    // directly.
                    assets = AssetPackage.Deserialize(row["asset_settings"].ToString());
                }

                //If project assets dont exist (e.g. not deserialized) then use original assets.
                if (assets == null)
                {
                    // Substitutes an empty package so the videos count check below can run.
                    assets = new AssetPackage();
                }

                // Fallback example: a personal package with 0 videos and isImageSequence false is
                // replaced by the original assets; one video, or an image sequence, keeps the
                // personal package.
                if ((assets.videos.Count == 0) && (!assets.isImageSequence))
                {
                    assets = AssetPackage.Deserialize(originalAssets);
                }

                // When thumbnails are not requested, Thumbnail stays null even if the row has one.
                if (bGetThumbnails == true)
                {
                    if (row["thumbnail"] != DBNull.Value)
                    {
                        thumbnails = (byte[])row["thumbnail"];
                    }
                }

                // Read without a DBNull check, so this column must hold a value; Convert.ToBoolean
                // throws InvalidCastException on DBNull.
                bDownload = Convert.ToBoolean(row["new_download"]);

                if (row["asset_metadata"] != DBNull.Value)
                {
                    personalProjectAssetMetadata = row["asset_metadata"].ToString();
                }

                // Like new_download and added_description, this column is expected non-null;
                // Convert.ToInt32 on DBNull throws.
                int harvestState = Convert.ToInt32(row["harvested_state"]);

                bool addedDescription = Convert.ToBoolean(row["added_description"]);

                // Only ProjectID comes from the argument; every other value is taken from the
                // first row or defaulted above.
                projectDetails = new ProjectDetailsWithPersonalProjectDetails()
                {
                    ProjectID = iProjectID,
                    FTPFolderDetails = projectFTPFolder,
                    Description = description,
                    NewDownload = bDownload,
                    assets = assets,
                    Thumbnail = thumbnails,
                    AssetMetadata = personalProjectAssetMetadata,
                    HarvestedState = harvestState,
                    AddedDescription = addedDescription
                };
            }

            return projectDetails;
        }

        /// <summary>
        /// Plain data holder returned by GetProjectDetailsAndPersonalProjectDetails; unlike the
        /// outer class it raises no change notifications.
        /// </summary>
        public class ProjectDetailsWithPersonalProjectDetails
        {
            public int ProjectID { get; set; }
            public string Description { get; set; }
            public string FTPFolderDetails { get; set; }
            public bool NewDownload { get; set; }
            public AssetPackage assets { get; set; }
            public byte[] Thumbnail { get; set; }
            public string AssetMetadata { get; set; }

            public int HarvestedState { get; set; }

            public bool AddedDescription { get; set; }
        }

        /// <summary>
        /// Gets a Project details from the database
        /// </summary>
        /// <param name="iProjectID">Project ID</param>
        /// <param name="db">Database</param>
        /// <returns>Project details, or null when the project is not found</returns>
        public static ProjectDetails GetProjectDetails(int iProjectID, Database.cPostGresDatabase db)
        {
            // The category list {1, 5} is passed with the project id to the lookup query below.
            List<int> projectCategories = new List<int>();

            projectCategories.Add(1);
            projectCategories.Add(5);

            DataTable projectDT = db.Project_GetProjectByProjectID(iProjectID, projectCategories);

            // Null or empty result falls through to return null.
            if (projectDT != null && projectDT.Rows.Count > 0)
            {
                DataRow row = projectDT.Rows[0];

                object sCreatedDate = row["creation_date"];

                string szDateCreated = "";

                // A null creation_date also makes the whole method return null, even though a row
                // was found, because every other value is read inside this branch.
                if (sCreatedDate != DBNull.Value)
                {
                    DateTime dtCreatedDate = Convert.ToDateTime(sCreatedDate);

                    // The display string is converted to local time first, while
                    // DateCreatedFromServer below keeps the value exactly as it was read.
                    szDateCreated = dtCreatedDate.ToLocalTime().ToStringForCurrentCultureInfo();

                    // Trimmed first, so a name of "   " becomes empty and is shown as "<Unnamed>".
                    string projectName = row["name"].ToString().Trim();

                    if (projectName.Length == 0)
                    {
                        projectName = "<Unnamed>";
                    }
                    string szDescription = "";
                    if (row["description"] != DBNull.Value)
                    {
                        szDescription = row["description"].ToString();
                    }

                    string szFTPFolderDetails = "";
                    if (row["folder_location"] != DBNull.Value)
                    {
                        szFTPFolderDetails = row["folder_location"].ToString();
                    }

                    // Read without a DBNull check, as are project_id, workspace_id and
                    // timecoded_annotations; a null in any of them makes Convert throw.
                    bool addedPredefinedAnnotations = Convert.ToBoolean(row["AddedPredefinedAnnotations"]);

                    ProjectDetails projectDetails = new ProjectDetails()
                    {
                        ProjectID = Convert.ToInt32(row["project_id"]),
                        ProjectName = projectName,
                        DateCreated = szDateCreated,
                        DateCreatedFromServer = dtCreatedDate,
                        OriginalAssets = row["original_assets"].ToString(),
                        WorkspaceID = Convert.ToInt32(row["workspace_id"]),
                        Description = szDescription,
                        FTPFolderDetails = szFTPFolderDetails,
                        TimecodedAnnotations = Convert.ToBoolean(row["timecoded_annotations"]),
                        AddedPredefinedAnnotations = addedPredefinedAnnotations
                    };

                    return projectDetails;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates the personal project details for the given project
        /// from the data collected from the database
        /// </summary>
        /// <param name="projectDetails">Project details from the database</param>
        /// <param name="db">Database</param>
        /// <returns>Personal project details</returns>
        public static PersonalProjectDetails GetPersonalProjectDetails(ProjectDetails projectDetails,
            Database.cPostGresDatabase db)
        {
            //make sure the axplayer controller is loaded
            AXPlayerController APC = AXPlayerController.Instance();

            //members
            ObservableCollection<IrisUser> members = new ObservableCollection<IrisUser>();

            AssetPackage assets = new AssetPackage();
            byte[] thumbnails = null;
            string personalProjectAssetMetadata = null;
            string fullPersonalProjectAssetMetadata = null;
            bool bDownload = false;


            int harvestedState = 0;

            // Returns one row per project member, and the loop below visits each of them.
            DataTable projectDT = db.Project_GetProjectPersonalProjectDetails(projectDetails.ProjectID);

            // Only a null table gives a null result; an empty table still yields an instance with
            // no members and the default empty asset package, since the original-assets fallback
            // runs only inside the loop.
            if (projectDT != null && projectDT.Rows != null)
            {
                for (int i = 0; i < projectDT.Rows.Count; i++)
                {
                    DataRow row = projectDT.Rows[i];

                    // DateTime.MinValue is treated as "no date" below and is left unconverted, so
                    // the sentinel survives the time-zone shift.
                    DateTime startDate = cPostGresDatabase.GetStartDate(row["start_date"]);

                    DateTime endDate = cPostGresDatabase.GetEndDate(row["end_date"]);

                    if (startDate != DateTime.MinValue)
                    {
                        startDate = startDate.ToLocalTime();
                    }

                    if (endDate != DateTime.MinValue)
                    {
                        endDate = endDate.ToLocalTime();
                    }

                    // No DBNull check; a null member_id makes Convert.ToInt32 throw and aborts the
                    // load.
                    int iMember = Convert.ToInt32(row["member_id"]);

                    // Personal settings come only from the logged-in user's row; if that user has
                    // no row, assets stay the empty package and thumbnail and metadata stay null.
                    // Should the user appear in several rows, the last one wins.
                    if (iMember == APC.annotations.loggedInUser.ID)
                    {
                        if (row["asset_settings"] != DBNull.Value)
                        {
                            assets = AssetPackage.Deserialize(row["asset_settings"].ToString());
                        }

                        //If project assets dont exist (e.g. not deserialized) then use original assets.
                        if (assets == null)
                        {
                            assets = new AssetPackage();
                        }

                        // Same fallback as in GetProjectDetailsAndPersonalProjectDetails: an
                        // empty, non-image-sequence package is replaced by the project's
                        // OriginalAssets.
                        if ((assets.videos.Count == 0) && (!assets.isImageSequence))
                        {
                            assets = AssetPackage.Deserialize(projectDetails.OriginalAssets);
                        }

                        // Here the thumbnail is always read when present; there is no option to
                        // skip it.
                        if (row["thumbnail"] != DBNull.Value)
                        {
                            thumbnails = (byte[])row["thumbnail"];
                        }

                        bDownload = Convert.ToBoolean(row["new_download"]);

                        if (row["asset_metadata"] != DBNull.Value)
                        {
                            personalProjectAssetMetadata = row["asset_metadata"].ToString();
                        }

                        if (row["full_asset_metadata"] != DBNull.Value)
                        {
                            fullPersonalProjectAssetMetadata = row["full_asset_metadata"].ToString();
                        }
                    }

                    // This is set only from the logged-in user's row, so other members' rows do
                    // not change it.
                    if (iMember == APC.annotations.loggedInUser.ID)
                    {
                        harvestedState = Convert.ToInt32(row["harvested_state"]);
                    }

                    // Every row, the logged-in user's included, becomes a member, with that row's
                    // rights and local-time start and end dates.
                    members.Add(new IrisUser()
                    {
                        ID = iMember,
                        userName = row["login"].ToString(),
                        rights = Convert.ToInt32(row["user_rights"]),
                        currentProjectStartDate = startDate,
                        currentProjectEndDate = endDate,
                        firstName = row["first_name"].ToString(),
                        lastName = row["last_name"].ToString()
                    });
                }

                // Shared project fields come from the given ProjectDetails, and personal fields
                // from the loop; status is left at the constructor's QCPRO.
                PersonalProjectDetails personalProjectDetails = new PersonalProjectDetails()
                {
                    WorkspaceID = projectDetails.WorkspaceID,
                    ProjectID = projectDetails.ProjectID,
                    ProjectName = projectDetails.ProjectName,
                    OriginalAssets = projectDetails.OriginalAssets,
                    DateCreated = projectDetails.DateCreated,
                    DateCreatedFromServer = projectDetails.DateCreatedFromServer,
                    ProjectMembers = members,
                    assets = assets,
                    Thumbnail = thumbnails,
                    assetMetadata = personalProjectAssetMetadata,
                    fullAssetMetadata = fullPersonalProjectAssetMetadata,
                    FTPFolderDetails = projectDetails.FTPFolderDetails,
                    NewDownload = bDownload,
                    TimecodedAnnotations = projectDetails.TimecodedAnnotations,
                    HarvestState = harvestedState
                };
                return personalProjectDetails;
            }
            return null;
        }

        /// <summary>
        /// Project status
        /// </summary>
        public enum PROJECT_STATUS
        {
            /// <summary>
            /// Explicit numeric values, starting at 1, so no member maps to 0.
            /// </summary>
            QCPRO = 1,
            TEMPORARY = 2,
            PLACE_HOLDER = 3,
            IA_TEMP = 4,
            IA = 5
        };
        #endregion

        public bool TimecodedAnnotations
        {
            get
            {
                return m_bTimecodedAnnotations;
            }
            set
            {
                // Plain bool compare; GetPersonalProjectDetails copies this from the
                // ProjectDetails it is given.
                if (m_bTimecodedAnnotations == value)
                {
                    return;
                }
                m_bTimecodedAnnotations = value;
                OnPropertyChanged("TimecodedAnnotations");
            }
        }

        /// <summary>
        /// State that the personal project has reached in the harvest sequence
        /// </summary>
        public int HarvestState
        {
            get
            {
                return m_iHarvestState;
            }
            set
            {
                // Integer compare; GetPersonalProjectDetails sets it from the logged-in user's
                // harvested_state row, or 0 when that user has no row.
                if (m_iHarvestState == value) return;

                m_iHarvestState = value;
                OnPropertyChanged("HarvestState");
            }
        }

        public bool ModifiedClicked
        {
            get
            {
                return m_ModifiedClicked;
            }
            set
            {
                // Same change guard as the other flags; nothing else in this class reads this
                // value.
                if (m_ModifiedClicked == value) return;

                m_ModifiedClicked = value;
                OnPropertyChanged("ModifiedClicked");
            }
        }

        public bool AddedPredefinedAnnotations
        {
            get
            {
                return m_AddedPredefinedAnnotations;
            }
            set
            {
                // Bool guard; GetPersonalProjectDetails does not copy this flag from
                // ProjectDetails, so it starts false there.
                if (m_AddedPredefinedAnnotations == value) return;

                m_AddedPredefinedAnnotations = value;
                OnPropertyChanged("AddedPredefinedAnnotations");
            }
        }

        public ListCollectionView groupedDataDetectionsTypes
        {
            get
            {
                return m_groupedDataDetectionsTypes;
            }
            set
            {
                // Reference comparison of views; a new view instance raises, while regrouping the
                // current view does not go through this setter.
                if (Equals(m_groupedDataDetectionsTypes, value))
                {
                    return;
                }

                m_groupedDataDetectionsTypes = value;


                OnPropertyChanged("groupedDataDetectionsTypes");
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        List<string> _ImportedReportFilePaths;
        public List<string> ImportedReportFilePaths
        {
            get
            {
                // Lazily created, so the getter never returns null. Assigning null clears the list
                // and raises, and the next read creates a fresh empty list.
                if (_ImportedReportFilePaths == null)
                    _ImportedReportFilePaths = new List<string>();
                return _ImportedReportFilePaths;
            }
            set
            {
                // Reference comparison: assigning the same list instance raises nothing, even
                // after its contents have changed.
                if (Equals(_ImportedReportFilePaths, value))
                {
                    return;
                }

                _ImportedReportFilePaths = value;
                OnPropertyChanged("ImportedReportFilePaths");
            }
        }
    }
}
