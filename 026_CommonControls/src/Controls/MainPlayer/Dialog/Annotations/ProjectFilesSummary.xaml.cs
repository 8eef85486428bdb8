/*
 * Shows a project's master asset package beside its current one as rows of paired paths for video,
 * audio, subtitle and Dolby Vision metadata files, and flags current files that are missing on
 * disk. SetAssets clones both packages into this control and rebuilds the four row lists. Every
 * edit button gets a new package from AXPlayerController and feeds it back through SetAssets. The
 * audio checkboxes write their state into the current clone, and the OK command copies that clone
 * into ProjDetails.assets after raising ExitEvent. The modify buttons and the set-from-master
 * button dereference ProjDetails without a null check, so the host must set it before the user can
 * click them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Input;
using Newtonsoft.Json;
using CommonClass.Data;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for ProjectFilesSummary.xaml
    /// </summary>
    public partial class ProjectFilesSummary : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Project record that the OK command updates with a clone of the current package, and
        /// whose ModifiedClicked flag the edit buttons raise.
        /// </summary>
        private CommonControls.Code.MainPlayer.Data.PersonalProjectDetails _ProjDetails;
        /// <summary>
        /// Clone of the master package. Its paths fill the FileName side of each row and its
        /// enabled flags fill IncludeMaster.
        /// </summary>
        private CommonControls.Code.MainPlayer.Data.AssetPackage _originalAssetPackage;
        /// <summary>
        /// Clone of the package being edited. Its paths fill AltFileName, its files are checked for
        /// existence, and the audio checkboxes change its enabled flags in place.
        /// </summary>
        private CommonControls.Code.MainPlayer.Data.AssetPackage _currentAssetPackage;
        
        /// <summary>
        /// Row lists bound to the view, each rebuilt as a new instance by SetAssets. List&lt;T&gt;
        /// raises no change events, so passing a new instance through the setter is what tells the
        /// view to refresh.
        /// </summary>
        private List<AssetFile> _VideoFiles;
        private List<AssetFile> _AudioFiles;
        private List<AssetFile> _SubtitleFiles;
        private List<AssetFile> _DolbyXMLFiles;

        /// <summary>
        /// First video path captured by SetAssets from a package that is not an image sequence.
        /// </summary>
        private string m_sOriginalFileName;

        /// <summary>
        /// Stored by SetEditProject together with the enabled state of the edit buttons.
        /// </summary>
        bool m_bCanEditProject = false;

        #region OnPropertyChanged
        /// <summary>
        /// Event raised when a property has changed on this item.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event with the provided property name.
        /// </summary>
        public virtual void OnPropertyChanged(String propertyName)
        {
          // Copying the delegate to a local means a handler removed between the null check and the
          // call cannot leave a null to invoke.
          PropertyChangedEventHandler handler = PropertyChanged;

          if (handler != null)
          {
            handler(this,
                 new PropertyChangedEventArgs(propertyName));
          }
        }
        #endregion

        public CommonControls.Code.MainPlayer.Data.PersonalProjectDetails ProjDetails
        {
            get
            {
                return _ProjDetails;
            }

            set
            {
                // object.Equals handles null on either side, and an equal value raises no
                // PropertyChanged.
                if (object.Equals(_ProjDetails, value)) return;
                _ProjDetails = value;
                OnPropertyChanged("ProjDetails");
            }
        }

        public CommonControls.Code.MainPlayer.Data.AssetPackage originalAssetPackage
        {
            get
            {
                return _originalAssetPackage;
            }

            set
            {
                if (object.Equals(_originalAssetPackage, value)) return;
                _originalAssetPackage = value;
                OnPropertyChanged("originalAssetPackage");
            }
        }

        public CommonControls.Code.MainPlayer.Data.AssetPackage currentAssetPackage
        {
            get
            {
                return _currentAssetPackage;
            }

            set
            {
                if (object.Equals(_currentAssetPackage, value)) return;
                _currentAssetPackage = value;
                OnPropertyChanged("currentAssetPackage");
            }
        }
        
        public List<AssetFile> VideoFiles
        {
            get
            {
                return _VideoFiles;
            }

            set
            {
                // For lists, object.Equals compares references. Only assigning a different list
                // instance notifies the view; changing the current list in place does not.
                if (object.Equals(_VideoFiles, value)) return;
                _VideoFiles = value;
                OnPropertyChanged("VideoFiles");
            }
        }

        public List<AssetFile> AudioFiles
        {
            get
            {
                return _AudioFiles;
            }

            set
            {
                if (object.Equals(_AudioFiles, value)) return;
                _AudioFiles = value;
                OnPropertyChanged("AudioFiles");
            }
        }

        public List<AssetFile> SubtitleFiles
        {
            get
            {
                return _SubtitleFiles;
            }

            set
            {
                if (object.Equals(_SubtitleFiles, value)) return;
                _SubtitleFiles = value;
                OnPropertyChanged("SubtitleFiles");
            }
        }

        public List<AssetFile> DolbyXMLFiles
        {
            get
            {
                return _DolbyXMLFiles;
            }

            set
            {
                if (object.Equals(_DolbyXMLFiles, value)) return;
                _DolbyXMLFiles = value;
                OnPropertyChanged("DolbyXMLFiles");
            }
        }

        /// <summary>
        /// Enables or disables the modify split button and both master buttons together. The OK and
        /// Cancel commands are unaffected.
        /// </summary>
        public void SetEditProject(bool bCanEditProject)
        {
            m_bCanEditProject = bCanEditProject;
            splitButtonModify.IsEnabled = bCanEditProject;
            buttonSetAsMasterProject.IsEnabled = bCanEditProject;
            buttonSetFromMasterProject.IsEnabled = bCanEditProject;
        }

        /// <summary>
        /// Each row pairs index i of the master with index i of the current package. The row count
        /// is the larger of the two sides, and the shorter side shows an empty path.
        /// </summary>
        public void SetAssets(CommonControls.Code.MainPlayer.Data.AssetPackage originalAssets, CommonControls.Code.MainPlayer.Data.AssetPackage currentAssets)
        {
            // The path is captured only while the field is still null and a package is given, so
            // later calls keep the first path even after the current package changes.
            if(m_sOriginalFileName == null && currentAssets != null)
            {
                // If not image sequence and not moved (and we have the file)
                // store the filename, we might need to check it later
                if (!currentAssets.isImageSequence)
                {
                    if (currentAssets.videos != null && currentAssets.videos.Count > 0)
                    {
                        m_sOriginalFileName = currentAssets.videos[0].path;
                    }
                }
            }
            // The missing-files banner is hidden first and shown again only if a video row below
            // is missing, so it reflects the latest call. Audio, subtitle and Dolby rows set their
            // own Exists flags but never show the banner.
            tbMissingFiles.Visibility = Visibility.Collapsed;

            // A null current package returns right after hiding the banner, leaving the earlier
            // packages and row lists as they were.
            if (currentAssets == null)
                return;

            CommonControls.Code.MainPlayer.Data.AssetPackage originalAssetsToUse = originalAssets;
            // A null master is replaced by a new empty package so the comparison has an object to
            // read on that side.
            if (originalAssetsToUse == null)
                originalAssetsToUse = new CommonControls.Code.MainPlayer.Data.AssetPackage();

            // Cloning both packages means the checkbox handlers and the OK command work on this
            // control's copies. The caller's packages stay unchanged until OK stores a clone of
            // the current copy in ProjDetails.
            this.originalAssetPackage = originalAssetsToUse.Clone();

            this.currentAssetPackage = currentAssets.Clone();

            List<AssetFile> newVideoFiles = new List<AssetFile>();
            List<AssetFile> newAudioFiles = new List<AssetFile>();
            List<AssetFile> newSubtitles = new List<AssetFile>();


            bool isOriginalImageSequence = false;
            bool isCurrentImageSequence = false;
            bool isOriginalNetworkStream = false;
            bool isCurrentNetworkStream = false;

            // A network stream counts as a single row, an image-sequence package as one row per
            // folder, and any other package as one row per video. The stream test comes first, so
            // a package flagged as a stream takes that branch even if it also has lists.
            int originalVideoCount;
            if (originalAssetsToUse.isNetworkStream == true)
            {
                isOriginalNetworkStream = true;
                originalVideoCount = 1;
            }
            else if (originalAssetsToUse.imageSequences != null)
            {
                isOriginalImageSequence = true;
                originalVideoCount = originalAssetsToUse.imageSequences.Count;
            }
            else
            {
                originalVideoCount = originalAssetsToUse.videos.Count;
            }

            int currentVideoCount;
            // Same rule as the master side. These flags choose how each row reads its current path
            // below.
            if (currentAssets.isNetworkStream == true)
            {
                isCurrentNetworkStream = true;
                currentVideoCount = 1;
            }
            else if (currentAssets.imageSequences != null)
            {
                isCurrentImageSequence = true;
                currentVideoCount = currentAssets.imageSequences.Count;
            }
            else
            {
                currentVideoCount = currentAssets.videos.Count;
            }

            if (isCurrentNetworkStream)
            {
                gbVideoFiles.Header = "Network Stream URL";
            }
            else
            {
                // An image-sequence package with an empty folder list falls back to the Video
                // Files header.
                if (isCurrentImageSequence && currentAssets.imageSequences.Count > 0)
                    gbVideoFiles.Header = "Image Sequence Folder";
                else
                    gbVideoFiles.Header = "Video Files";
            }

            // Example: a master with two videos and a current package with three produce three
            // rows. The third row has an empty FileName and the third current path as AltFileName.
            for (int i = 0; i < Math.Max(originalVideoCount, currentVideoCount); i++)
            {
                string original = "";
                if (isOriginalNetworkStream)
                {
                    original = originalAssetsToUse.networkStream.Url;
                }
                if (isOriginalImageSequence && i < originalAssetsToUse.imageSequences.Count)
                {
                    original = originalAssetsToUse.imageSequences[i].dirPath;
                }
                else if (!isOriginalImageSequence && i < originalAssetsToUse.videos.Count)
                {
                    original = originalAssetsToUse.videos[i].path;
                }
                
                string current = "";
                // Exists starts true, so a row with no current entry, or one showing a network
                // stream URL, is never reported missing.
                bool bCurrentExists = true;
                if (isCurrentNetworkStream)
                {
                    current = currentAssets.networkStream.Url;
                }
                else if (isCurrentImageSequence && i < currentAssets.imageSequences.Count)
                {
                    current = currentAssets.imageSequences[i].dirPath;
                    // Image sequences are folders, so they are tested with Directory.Exists; video
                    // entries below use File.Exists.
                    if (!Directory.Exists(current))
                    {
                        bCurrentExists = false;
                    }
                }
                else if (!isCurrentImageSequence && i < currentAssets.videos.Count)
                {
                    current = currentAssets.videos[i].path;
                    if (!File.Exists(current))
                    {
                        bCurrentExists = false;
                    }
                }

                if (bCurrentExists == false)
                    tbMissingFiles.Visibility = Visibility.Visible;
                // FileName holds the master path and AltFileName the current path. Both include
                // flags keep their constructor default of true for video rows.
                newVideoFiles.Add(new AssetFile { FileName=original, AltFileName=current, Exists=bCurrentExists });
            }

            // A null channel list counts as zero channels on that side.
            int originalAudioChannels = 0;
            if (originalAssetsToUse.audioChannels != null)
                originalAudioChannels = originalAssetsToUse.audioChannels.Count;
            int currentAudioChannels = 0;
            if (currentAssets.audioChannels != null)
                currentAudioChannels = currentAssets.audioChannels.Count;

            // Audio rows are flattened: for each channel index there is one row per track index,
            // up to the larger track count of the two sides. Example: channel 0 with one master
            // track and two current tracks gives two rows, and the second has an empty FileName
            // with IncludeMaster left true.
            for (int i = 0; i < Math.Max(originalAudioChannels, currentAudioChannels); i++)
            {
                int iOriginalAudioForChannel = 0;
                if (originalAssetsToUse.audioChannels != null && i < originalAudioChannels)
                {
                    if(originalAssetsToUse.audioChannels[i].audios != null)
                        iOriginalAudioForChannel = originalAssetsToUse.audioChannels[i].audios.Count;
                }
                int iCurrentAudioForChannel = 0;
                if (currentAssets.audioChannels != null && i < currentAudioChannels)
                {
                    if (currentAssets.audioChannels[i].audios != null)
                        iCurrentAudioForChannel = currentAssets.audioChannels[i].audios.Count;
                }
                for (int j = 0; j < Math.Max(iOriginalAudioForChannel, iCurrentAudioForChannel); j++)
                {
                    string original = "";
                    bool bOriginalExists = true;
                    // A side with no track at this position reports enabled as true.
                    bool bOriginalEnabled = true;
                    if (i < originalAudioChannels)
                    {
                        if (j < iOriginalAudioForChannel)
                        {
                            original = originalAssetsToUse.audioChannels[i].audios[j].path;
                            bOriginalEnabled = originalAssetsToUse.audioChannels[i].audios[j].enabled;
                        }
                    }

                    string current = "";
                    bool bCurrentExists = true;
                    bool bCurrentEnabled = true;
                    if (i < currentAudioChannels)
                    {
                        if (j < iCurrentAudioForChannel)
                        {
                            current = currentAssets.audioChannels[i].audios[j].path;
                            // Only current tracks are tested on disk. A master path that no longer
                            // exists is still shown without a flag.
                            if (!File.Exists(current))
                            {
                                bCurrentExists = false;
                            }
                            bCurrentEnabled = currentAssets.audioChannels[i].audios[j].enabled;
                        }
                    }
                    newAudioFiles.Add(new AssetFile { FileName = original, AltFileName = current, Exists = bCurrentExists , IncludeCurrent = bCurrentEnabled, IncludeMaster = bOriginalEnabled});
                }
            }

            // Subtitles pair by index like videos. Both subtitle lists are read without a null
            // check, so each package needs a non-null list here.
            for (int i = 0; i < Math.Max(originalAssetsToUse.subtitles.Count, currentAssets.subtitles.Count); i++)
            {
                string original = "";
                bool bOriginalEnabled = true;
                if (i < originalAssetsToUse.subtitles.Count)
                {
                    original = originalAssetsToUse.subtitles[i].path;
                    bOriginalEnabled = originalAssetsToUse.subtitles[i].enabled;
                }

                string current = "";
                // With no current subtitle at this index, the row keeps Exists true and both
                // include flags true.
                bool bCurrentExists = true;
                bool bCurrentEnabled = true;
                if (i < currentAssets.subtitles.Count)
                {
                    current = currentAssets.subtitles[i].path;
                    if (!File.Exists(current))
                    {
                        bCurrentExists = false;
                    }
                    bCurrentEnabled = currentAssets.subtitles[i].enabled;
                }
                newSubtitles.Add(new AssetFile { FileName = original, AltFileName = current, Exists = bCurrentExists , IncludeCurrent=bCurrentEnabled, IncludeMaster=bOriginalEnabled});
            }

            // Dolby Vision metadata always yields exactly one row. A side whose package cannot
            // carry metadata shows an empty path, and Exists is tested on disk only when the
            // current package can carry it.
            DolbyXMLFiles = new List<AssetFile>();
            DolbyXMLFiles.Add(new AssetFile { FileName = originalAssetsToUse.canHaveDolbyVisionMetadataFile ? originalAssetsToUse.dolbyVisionMetadataFilePath : "" , AltFileName = currentAssets.canHaveDolbyVisionMetadataFile ? currentAssets.dolbyVisionMetadataFilePath : "", Exists= currentAssets.canHaveDolbyVisionMetadataFile ? File.Exists(currentAssets.dolbyVisionMetadataFilePath) : true});

            // The lists are assigned only once complete, and each is a new instance, so every
            // setter raises PropertyChanged and the view binds to finished rows.
            VideoFiles = newVideoFiles;
            AudioFiles = newAudioFiles;
            SubtitleFiles = newSubtitles;
        }

        /// <summary>
        /// One row of the comparison grid: FileName is the master path, AltFileName the current
        /// path, Exists whether the current path was found, and IncludeMaster and IncludeCurrent
        /// the enabled flags of each side.
        /// </summary>
        public class AssetFile : System.ComponentModel.INotifyPropertyChanged
        {
            private string _FileName;
            private string _AltFileName;
            private bool _Exists;
            private bool _CanReplaceFile;
            private bool _IncludeMaster;
            private bool _IncludeCurrent;
            private bool _DeepScan;

            /// <summary>
            /// Both include flags and DeepScan start true, while Exists and CanReplaceFile start
            /// false. SetAssets relies on the true defaults for video and Dolby rows and for any
            /// side without an entry.
            /// </summary>
            public AssetFile()
            {
                IncludeMaster = true;
                IncludeCurrent = true;
                DeepScan = true;
            }
            public string FileName
            {
                get
                {
                    return _FileName;
                }

                set
                {

                    // The ordinal comparison treats paths that differ only in letter case as
                    // different values, so such a change still raises a notification.
                    if (string.Equals(_FileName, value, StringComparison.Ordinal)) return;
                    _FileName = value;
                    OnPropertyChanged("FileName");
                }
            }

            public string AltFileName
            {
                get
                {
                    return _AltFileName;
                }

                set
                {

                    if (string.Equals(_AltFileName, value, StringComparison.Ordinal)) return;
                    _AltFileName = value;
                    OnPropertyChanged("AltFileName");
                }
            }

            public bool Exists
            {
                get
                {
                    return _Exists;
                }

                set
                {

                    if (_Exists == value) return;
                    _Exists = value;
                    OnPropertyChanged("Exists");
                }
            }

            public bool CanReplaceFile
            {
                get
                {
                    return _CanReplaceFile;
                }

                set
                {

                    if (_CanReplaceFile == value) return;
                    _CanReplaceFile = value;
                    OnPropertyChanged("CanReplaceFile");
                }
            }

            public bool IncludeMaster
            {
                get
                {
                    return _IncludeMaster;
                }

                set
                {

                    if (_IncludeMaster == value) return;
                    _IncludeMaster = value;
                    OnPropertyChanged("IncludeMaster");
                }
            }

            public bool IncludeCurrent
            {
                get
                {
                    return _IncludeCurrent;
                }

                set
                {

                    if (_IncludeCurrent == value) return;
                    _IncludeCurrent = value;
                    OnPropertyChanged("IncludeCurrent");
                }
            }

            public bool DeepScan
            {
                get
                {
                    return _DeepScan;
                }

                set
                {

                    if (_DeepScan == value) return;
                    _DeepScan = value;
                    OnPropertyChanged("DeepScan");
                }
            }

            /// <summary>
            /// The field target keeps the event's delegate field out of binary serialization, so
            /// subscribed handlers are not serialized with the row.
            /// </summary>
            [field: NonSerializedAttribute()]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Raised by both the OK and Cancel commands. ProjectFilesSummaryDialog closes itself in
        /// response.
        /// </summary>
        public event EventHandler<EventArgs> ExitEvent;

        protected void OnExit(EventArgs args)
        {
            if (ExitEvent != null)
            {
                ExitEvent(this, args);
            }
        }

        public ProjectFilesSummary()
        {
            InitializeComponent();
            // fOKClicked already defaults to false, so this assignment raises no notification.
            OKClicked = false;

            // The returned instance is not kept here; each button handler calls Instance again
            // with the same arguments.
            CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null);

            // The OK and Cancel routed commands are handled at this control, so any element inside
            // it that issues them ends the summary through ExitEvent.
            this.CommandBindings.Add(
              new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            this.CommandBindings.Add(
              new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Cancel, Cancel_Executed));
        }

        /// <summary>
        /// Returns true only when every video row's current path was found. An empty list also
        /// returns true.
        /// </summary>
        private bool VideoFileSelected()
        {
            int iNumLoadError = 0;

            foreach (AssetFile asset in VideoFiles)
            {
                if (!asset.Exists)
                    iNumLoadError++;

            }
            if (iNumLoadError > 0)
            {
                return false;
            }

            return true;
        }

        #region Properties
        #region Cancelled
        /// <summary>
        /// Cancelled Property
        /// </summary>
        private bool fCancelled;
        /// <summary>
        /// Set true by the Cancel command, or by the dialog when it closes without OK; the OK
        /// command clears it.
        /// </summary>
        public bool Cancelled
        {
            get
            {
                return fCancelled;
            }
            set
            {
                if (fCancelled == value)
                    return;

                fCancelled = value;

                OnPropertyChanged("Cancelled");
            }
        }
        #endregion

        #region OKClicked
        /// <summary>
        /// OKClicked Property
        /// </summary>
        private bool fOKClicked;
        /// <summary>
        /// Set only by the OK command. The dialog's Closing handler reads it to tell an OK close
        /// from any other close.
        /// </summary>
        public bool OKClicked
        {
            get
            {
                return fOKClicked;
            }
            set
            {
                if (fOKClicked == value)
                    return;

                fOKClicked = value;

                OnPropertyChanged("OKClicked");
            }
        }
        #endregion
        #endregion
        #region Commands


        private void OK_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // Cancelled is cleared and OKClicked is set before ExitEvent, so the dialog's Closing
            // handler sees OKClicked and leaves the result uncancelled.
            Cancelled = false;
            OKClicked = true;
            OnExit(new EventArgs()); 

            // Exit handlers run before this copy, so a handler that reads ProjDetails.assets
            // during ExitEvent still sees the previous package. The assets are stored as a fresh
            // clone of the edited package.
            if(ProjDetails != null && currentAssetPackage != null)
            {
                ProjDetails.assets = currentAssetPackage.Clone();
            }
        }

        private void OK_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // OK is always available, even when video rows are marked missing.
            e.CanExecute = true;
        }

        private void Cancel_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // OKClicked is left as it was; only Cancelled is raised before ExitEvent.
            Cancelled = true;
            OnExit(new EventArgs());
        }
        #endregion

        private void ModifyFromCurrentAssetButton_Click(object sender, RoutedEventArgs e)
        {
            // The project is marked modified before the editor opens, so the flag stays set even
            // if the editor returns null.
            ProjDetails.ModifiedClicked = true;

            CommonControls.Code.MainPlayer.Data.AXPlayerController api = CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null);

            CommonControls.Code.MainPlayer.Data.AssetPackage assets = null;
            // The image-sequence mode follows the current package, or false when there is none. A
            // non-null result replaces the current package and goes back through SetAssets, which
            // clones it again.
            if(currentAssetPackage != null)
            {
                assets = api.EditAssetPackageByOpenAssetControlForProject(currentAssetPackage , currentAssetPackage.isImageSequence);
            }
            else
            {
                assets = api.EditAssetPackageByOpenAssetControlForProject(currentAssetPackage , false);
            }

            if (assets != null)
            {
                currentAssetPackage = assets;
                SetAssets(originalAssetPackage, currentAssetPackage);
            }
        }

        private void ModifyFromFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as the current-asset button, but the editor always opens in
            // non-image-sequence mode.
            ProjDetails.ModifiedClicked = true;

            CommonControls.Code.MainPlayer.Data.AXPlayerController api = CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null);

            CommonControls.Code.MainPlayer.Data.AssetPackage assets = api.EditAssetPackageByOpenAssetControlForProject(currentAssetPackage, false);
            if (assets != null)
            {
                currentAssetPackage = assets;
                SetAssets(originalAssetPackage, currentAssetPackage);
            }
        }

        private void ModifyFromImageSequenceButton_Click(object sender, RoutedEventArgs e)
        {
            // Same flow, with the editor forced into image-sequence mode.
            ProjDetails.ModifiedClicked = true;

            CommonControls.Code.MainPlayer.Data.AXPlayerController api = CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null);

            CommonControls.Code.MainPlayer.Data.AssetPackage assets = api.EditAssetPackageByOpenAssetControlForProject(currentAssetPackage, true);
            if (assets != null)
            {
                currentAssetPackage = assets;
                SetAssets(originalAssetPackage, currentAssetPackage);
            }
        }

        private void ModifyFromNetworkStreamUrlButton_Click(object sender, RoutedEventArgs e)
        {
            ProjDetails.ModifiedClicked = true;

            CommonControls.Code.MainPlayer.Data.AXPlayerController api = CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null);

            // A different controller call asks for a network stream. A null result leaves the
            // packages and rows unchanged.
            CommonControls.Code.MainPlayer.Data.AssetPackage assets = api.GetAssetPackageByOpenNetworkStreamControl(currentAssetPackage);
            if (assets != null)
            {
                currentAssetPackage = assets;
                SetAssets(originalAssetPackage, currentAssetPackage);
            }
        }

        private void buttonSetAsMasterProject_Click(object sender, RoutedEventArgs e)
        {
            // After a Yes, the current package is serialized to JSON and written as the project's
            // original assets, both in the database and on ProjDetails. Nothing is written when
            // ProjDetails is null.
            if (MessageBox.Show(global::CommonControls.resources.Strings.ConfirmSetAsMasterProject, "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                CommonControls.Code.MainPlayer.Database.cPostGresDatabase db = CommonControls.Code.MainPlayer.Database.cPostGresDatabase.Instance();
                CommonControls.Code.MainPlayer.Data.AXPlayerController api = CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null);

                string originalAssetsString = JsonConvert.SerializeObject(currentAssetPackage);
                if (ProjDetails != null)
                {
                    db.Project_UpdateOriginalAssets(ProjDetails.ProjectID, originalAssetsString);
                    ProjDetails.OriginalAssets = originalAssetsString;
                    // Passing the current package for both sides makes every row show the same
                    // path in both columns, matching the new master.
                    SetAssets(currentAssetPackage, currentAssetPackage);
                }
            }
        }

        private void buttonSetFromMasterProject_Click(object sender, RoutedEventArgs e)
        {
            // The modified flag is set before the confirmation, so it stays set even when the user
            // answers No.
            ProjDetails.ModifiedClicked = true;

            if (MessageBox.Show(global::CommonControls.resources.Strings.ConfirmSetFromMasterProject, "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // SetAssets clones both arguments, so afterwards the current and master packages
                // are separate objects with equal contents.
                currentAssetPackage = originalAssetPackage;
                SetAssets(originalAssetPackage, originalAssetPackage);
            }
        }


        /// <summary>
        /// Matches tracks by exact path, so every track with that path in any channel is toggled.
        /// audioChannels must be non-null; a channel with a null audios list has no tracks.
        /// </summary>
        private void EnableAudioFileInAssetPackage(CommonControls.Code.MainPlayer.Data.AssetPackage assets, string sFilename, bool bEnabled)
        {
            for (int i = 0; i < assets.audioChannels.Count; i++)
            {
                for (int j = 0; assets.audioChannels[i].audios != null && j < assets.audioChannels[i].audios.Count; j++)
                {
                    if (assets.audioChannels[i].audios[j].path == sFilename)
                    {
                        assets.audioChannels[i].audios[j].enabled = bEnabled;
                    }
                }
            }
        }

        /// <summary>
        /// Acts on the row whose checkbox raised the
        /// event. The binding is OneWay, so IncludeCurrent is set here by hand.
        /// </summary>
        private void cbIncludeAudioCurrent_Checked(object sender, RoutedEventArgs e)
        {
            // The exact type test skips any row whose DataContext is not an AssetFile, subclasses
            // included.
            var row = (sender as FrameworkElement)?.DataContext;
            if (row != null && row.GetType() == typeof(AssetFile))
            {
                AssetFile selectedRow = (AssetFile)row;
                selectedRow.IncludeCurrent = true;
                // Tracks are matched by the row's current path. Other grid rows with the same path
                // change in the package but keep their old checkbox state until SetAssets rebuilds
                // the rows.
                EnableAudioFileInAssetPackage(currentAssetPackage, selectedRow.AltFileName, true);
            }
        }
        
        /// <summary>
        /// Mirrors the Checked handler: it updates the clicked row and every current track with
        /// the same path.
        /// </summary>
        private void cbIncludeAudioCurrent_Unchecked(object sender, RoutedEventArgs e)
        {
            var row = (sender as FrameworkElement)?.DataContext;
            if (row != null && row.GetType() == typeof(AssetFile))
            {
                AssetFile selectedRow = (AssetFile)row;
                selectedRow.IncludeCurrent = false;
                EnableAudioFileInAssetPackage(currentAssetPackage, selectedRow.AltFileName, false);
            }
        }
    }
}
