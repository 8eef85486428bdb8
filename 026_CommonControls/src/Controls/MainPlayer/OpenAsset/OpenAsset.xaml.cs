/*
 * Provides the content of a modal dialog that builds an AssetPackage for playback, holding videos,
 * audio channels, subtitles, image sequences and option flags. An EditableAssetTracks instance
 * taken from this control's resources does the file picking and passes every path to
 * EAT_video_addFileHandleIntercept. That intercept tries package parsers (AS-02, reference files,
 * DCP, IMF) and then report and metadata parsers in a fixed order, and the first result other than
 * SKIP decides the outcome. DCP and IMF packages open a modal package reader window, and
 * SetSelectedDataFromPackageReader turns its selection into assets. Callers start with OpenDialog
 * or OpenDialogFromAssetPackage and read the result through GetAssetPackage, while win_Closed
 * writes the chosen options back to the shared settings.
 */
#pragma warning disable 1591

using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.DCP;
using CommonControls.Code.DCP.Datas;
using IXVELIO.WPF.Windows.RWindow;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using IXVELIO.ProgramPattern;
using CommonControls.Code.PackageReader.Datas;
using IXVELIO.ProgramPattern.Tasks;
using CommonControls.Controls.MainPlayer.PackageReader;
using System.Windows.Input;
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using System;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Transversing;
using CommonControls.Controls.MainPlayer.OpenAsset.EditableAssetTracks;
using System.Security.Cryptography;
using System.IO.Packaging;
using AddFileHandleInterceptResult = CommonControls.Controls.MainPlayer.OpenAsset.EditableAssetTracks.EditableAssetTracks.AddFileHandleInterceptResult;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ObreroManager;
using CommonControls.Code.MainPlayer.QuameRoManager;
using CommonControls.Code.MainPlayer.IrisReportManager;
using CommonControls.Code.MainPlayer.AuroraManager;
using CommonControls.Code.MainPlayer.QScanManager;
using CommonControls.Code.MainPlayer.BatonManager;
using CommonControls.Code.MainPlayer.TelestreamCloudManager;
using CommonControls.Code.MainPlayer.DolbyVision;
using CommonControls.Code.MainPlayer.Encompass;
using CommonControls.Code.MainPlayer.ISRReport;
using CommonControls.Code.AppleReference;
using CommonClass.Applications;

namespace CommonControls.Controls.MainPlayer.OpenAsset
{
    public partial class OpenAsset : UserControl, INotifyPropertyChanged
    {
        #region props
        /// <summary>
        /// Raised by every property setter in this class; the constructor subscribes
        /// OpenAsset_PropertyChanged to it so the control reacts to its own flag changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional invoke makes raising the event a no-op while nobody is
            // subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Holds the shared state settings object; the EAT_video dialog-path binding reads and
        /// writes stateSet.dialogPaths.browseVideoSingle through it, so the folder last used in the
        /// editor's file dialog is kept there.
        /// </summary>
        private StateSettings _stateSet;
        /// <summary>
        /// The Equals guard means assigning the same settings object again raises no
        /// PropertyChanged, so bindings are not refreshed for nothing.
        /// </summary>
        public StateSettings stateSet { get => _stateSet; set { if (object.Equals(this._stateSet, value)) return; this._stateSet = value; this.OnPropertyChanged("stateSet"); } }
        private bool _useAsDialog;
        public bool useAsDialog { get => _useAsDialog; set { if (this._useAsDialog == value) return; this._useAsDialog = value; this.OnPropertyChanged("useAsDialog"); } }
        /// <summary>
        /// IF annotation して無い場合、QuameRo Report だけ開く許可しない
        /// </summary>
        private bool _allowQCReportOnlyWhenProjectOpened;
        /// <summary>
        /// IF annotation して無い場合、QuameRo Report だけ開く許可しない
        /// </summary>
        public bool allowQCReportOnlyWhenProjectOpened { get => _allowQCReportOnlyWhenProjectOpened; set { if (this._allowQCReportOnlyWhenProjectOpened == value) return; this._allowQCReportOnlyWhenProjectOpened = value; this.OnPropertyChanged("allowQCReportOnlyWhenProjectOpened"); } }
        /// <summary>
        /// 素材で QC Report だけ開く許可する
        /// </summary>
        private bool _allowQCReportOnly;
        /// <summary>
        /// 素材で QC Report だけ開く許可する
        /// </summary>
        public bool allowQCReportOnly { get => _allowQCReportOnly; set { if (this._allowQCReportOnly == value) return; this._allowQCReportOnly = value; this.OnPropertyChanged("allowQCReportOnly"); } }
        /// <summary>
        /// When true, EAT_video_addFileHandleIntercept does not run the report and metadata parser
        /// chain; only together with forProjectUse are the two project-importable report formats
        /// tried.
        /// </summary>
        private bool _getAssetPackageOnly;
        public bool getAssetPackageOnly { get => _getAssetPackageOnly; set { if (this._getAssetPackageOnly == value) return; this._getAssetPackageOnly = value; this.OnPropertyChanged("getAssetPackageOnly"); } }
        /// <summary>
        /// For Projects Use Only
        /// </summary>
        private bool _forProjectUse;
        /// <summary>
        /// For Projects Use Only
        /// </summary>
        public bool forProjectUse { get => _forProjectUse; set { if (this._forProjectUse == value) return; this._forProjectUse = value; this.OnPropertyChanged("forProjectUse"); } }
        #endregion

        #region resources

        /// <summary>
        /// Each resource key is created on first access and cached in its static field.
        /// ComponentResourceKey compares by type and id, so these keys match the same keys declared
        /// in XAML.
        /// </summary>
        public static ResourceKey RK_container { get { return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(OpenAsset), "RK_container")); } }
        private static ResourceKey _RK_container;

        /// <summary>
        /// Keys the EditableAssetTracks instance that the constructor fetches with FindResource and
        /// that OnApplyTemplate places into the template.
        /// </summary>
        public static ResourceKey RK_EAT_video { get { return _RK_EAT_video ?? (_RK_EAT_video = new ComponentResourceKey(typeof(OpenAsset), "RK_EAT_video")); } }
        private static ResourceKey _RK_EAT_video;

        /// <summary>
        /// Keys the Style that the constructor assigns to that EditableAssetTracks instance as its
        /// last step.
        /// </summary>
        public static ResourceKey RK_EAT_video_style { get { return _RK_EAT_video_style ?? (_RK_EAT_video_style = new ComponentResourceKey(typeof(OpenAsset), "RK_EAT_video_style")); } }
        private static ResourceKey _RK_EAT_video_style;
        #endregion

        #region dependency properties
        /// <summary>
        /// Registering assetPackage as a dependency property lets the EAT_video DataContext binding
        /// follow replacements, such as a package built by the AS-02 parser, and the change
        /// callback keeps each new package usable.
        /// </summary>
        public static readonly DependencyProperty assetPackageProperty =
            DependencyProperty.Register("assetPackage", typeof(AssetPackage), typeof(OpenAsset),
                new PropertyMetadata(null, new PropertyChangedCallback(assetPackagePropertyChanged)));
        /// <summary>
        /// On every change, a null value is replaced by a fresh AssetPackage and then
        /// PrepareAssetPackage makes sure there is an audio channel. Replacing null re-enters this
        /// callback for the new package; PrepareAssetPackage only adds a channel to an empty list,
        /// so the second run adds nothing.
        /// </summary>
        private static void assetPackagePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var openAsset = element as OpenAsset;
            if (openAsset.assetPackage == null)
            {
                openAsset.assetPackage = new AssetPackage();
            }
            openAsset.PrepareAssetPackage();
        }
        [Bindable(true)]
        public AssetPackage assetPackage
        {
            get { return (AssetPackage)GetValue(assetPackageProperty); }
            set
            {
                // The Equals guard skips SetValue when the same package is assigned again, so the
                // change callback and PropertyChanged both fire only on a real change of object.
                if (object.Equals(this.assetPackage, value)) return; this.SetValue(assetPackageProperty, value); this.OnPropertyChanged("assetPackage");
            }
        }
        #endregion
        /// <summary>
        /// The single track editor of this control, created once in the constructor from resources;
        /// all file adding, dialog filtering and image-sequence handling go through it.
        /// </summary>
        private EditableAssetTracks.EditableAssetTracks EAT_video;
        #region ctor
        /// <summary>
        /// The package is created and prepared before InitializeComponent so bindings that resolve
        /// while the XAML loads already find an audio channel. EAT_video is fetched and configured
        /// only after InitializeComponent, once the control's XAML has been loaded.
        /// </summary>
        public OpenAsset()
        {
            // Starts from the shared state settings instance, so the two-way dialog-path binding
            // set up below writes straight into the shared data.
            stateSet = StateSettingsManager.Instance.data;

            assetPackage = new AssetPackage();
            // New packages start in plain-file mode; OK_CanExecute, GetAssetPackage and
            // InternalOpenDialog all branch on this flag.
            assetPackage.isImageSequence = false;
            PrepareAssetPackage();

            InitializeComponent();

            // Removing before adding keeps exactly one subscription. The command bindings that
            // follow route Browse to the metadata-file browse handler, OK through OK_CanExecute,
            // and Cancel to a false dialog result.
            PropertyChanged -= OpenAsset_PropertyChanged;
            PropertyChanged += OpenAsset_PropertyChanged;

            // add shortcuts keys
            // Browse
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Browse, DolbyVisionMetadataFileBrowse_Executed));
            // OK
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            // Cancel
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Cancel, Cancel_Executed));

            // The editor lives in resources rather than in the visual tree, so its DataContext is
            // bound two-way to assetPackage explicitly; when either side replaces the package,
            // both keep pointing at the same object.
            EAT_video = this.FindResource(RK_EAT_video) as Controls.MainPlayer.OpenAsset.EditableAssetTracks.EditableAssetTracks;
            EAT_video.SetBinding(FrameworkElement.DataContextProperty, new Binding("assetPackage")
            {
                Source = this,
                Mode = BindingMode.TwoWay
            });
            // Two-way, so a folder chosen in the editor's file dialog goes back into the shared
            // state settings and is offered again next time.
            EAT_video.SetBinding(EditableAssetTracks.EditableAssetTracks.DialogPathProperty, new Binding("stateSet.dialogPaths.browseVideoSingle")
            {
                Source = this,
                Mode = BindingMode.TwoWay
            });
            // The filters are set once here and again by OpenAsset_PropertyChanged whenever
            // allowQCReportOnly changes.
            Set_EAT_video_DialogFilters();
            // Every path the editor adds is passed to EAT_video_addFileHandleIntercept first,
            // which decides whether it is a package, a report, a playlist or an ordinary media
            // file.
            EAT_video.addFileHandleIntercept = new EditableAssetTracks.EditableAssetTracks.AddFileHandleIntercept(EAT_video_addFileHandleIntercept);
            EAT_video.Style = this.FindResource(RK_EAT_video_style) as Style;
        }
        #endregion

        #region command event's functions
        #region OpenFile
        /// <summary>
        /// The command parameter must be an AssetPackage, otherwise nothing happens. The open-file
        /// dialog is the shared one held by the player controller's manager, and only a true result
        /// writes the chosen file name to the package's metadata file path; a false or null result
        /// leaves the old path in place.
        /// </summary>
        private void DolbyVisionMetadataFileBrowse_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var assetPackage = e.Parameter as AssetPackage;
            if (assetPackage == null) return;

            var openFileDialog = AXPlayerController.Instance().dolbyVisionMgr.openFileDialog;
            var dialogResult = openFileDialog.ShowDialogWithoutException();
            if (dialogResult == true)
            {
                assetPackage.dolbyVisionMetadataFilePath = openFileDialog.FileName;
            }
        }
        #endregion
        #region OK
        #endregion
        #endregion

        #region methods
        #region overrides
        private void Set_EAT_video_DialogFilters()
        {
            // QC-report-only mode narrows the editor's file dialog to report formats, and
            // otherwise the general list of openable formats is used. Only the dialog filter
            // changes here, while the intercept enforces the mode for paths that arrive by other
            // means.
            EAT_video.DialogFilters = allowQCReportOnly ?
                Code.MainPlayer.ApplicationSettings.Config.FileDialogFilters.SUPPORTED_QUAMEROER
                : Code.MainPlayer.ApplicationSettings.Config.FileDialogFilters.OPENABLE_FORMATS_FOR_DIALOG
                ;
        }
        void OpenAsset_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only allowQCReportOnly is acted on; every other property name falls through the
            // switch.
            switch (e.PropertyName)
            {
                case "allowQCReportOnly":
                    Set_EAT_video_DialogFilters();
                    break;
            }
        }
        /// <summary>
        /// Places the resource-held editor into the template's CC_EAT_video ContentControl each
        /// time a template is applied, so the same editor, with its bindings and intercept, is
        /// shown.
        /// </summary>
        public override void OnApplyTemplate()
        {
            (this.GetTemplateChild("CC_EAT_video") as ContentControl).Content = EAT_video;
            base.OnApplyTemplate();
        }
        #endregion

        /// <summary>
        /// Normalizes the current package by creating audioChannels when it is null and adding one
        /// empty channel when it is empty. Code that calls audioChannels.First(), such as the asset
        /// loop in SetSelectedDataFromPackageReader, needs at least one channel.
        /// </summary>
        public void PrepareAssetPackage()
        {
            if (assetPackage.audioChannels == null)
            {
                assetPackage.audioChannels = new System.Collections.ObjectModel.ObservableCollection<AssetPackage.AudioChannel>();
            }
            if (assetPackage.audioChannels.Count <= 0)
            {
                assetPackage.audioChannels.Add(new AssetPackage.AudioChannel());
            }
        }

        /// <summary>
        /// What a CPL callback returns: the CPL id, which becomes the IMF cplID, and the media
        /// assets collected from all of that CPL's segments.
        /// </summary>
        public class CPLDataMediaAssetList
        {
            public string cplID { get; set; }
            public List<MediaAsset> assets { get; set; }
        }

        /// <summary>
        /// Rebuilds assetPackage from the selection left in a closed package reader.
        /// Format-specific work comes in as callbacks: getDatasFromCPL and getDatasFromSegment
        /// expand a node into media assets, getFilePathById maps an asset id to a file path, and
        /// the optional getDCPdata attaches key and CPL ids. The type starts as assetPackageType
        /// and may be narrowed to a custom variant.
        /// </summary>
        private void SetSelectedDataFromPackageReader(
            PackageReader.PackageReader pr,
            Func<object, CPLDataMediaAssetList> getDatasFromCPL,
            Func<object, List<Code.PackageReader.Datas.MediaAsset>> getDatasFromSegment,
            Func<string, string> getFilePathById,
            Func<Code.PackageReader.Datas.MediaAsset, CommonClass.Data.AssetPackage.Asset.DCPData> getDCPdata = null,
            AssetPackage.Type assetPackageType = AssetPackage.Type.CUSTOM
        )
        {
            assetPackage.type = assetPackageType;
            #region getSelectedData
            List<MediaAsset> mediaList = new List<MediaAsset>();
            string cplID = null;
            // Tree view: videos, audio channels and subtitles are emptied first and exactly one
            // new audio channel is added, so every audio asset found below lands in that channel
            // and nothing from an earlier open remains.
            if (pr.viewType == PackageReader.PackageReader.ViewType.TREEVIEW)
            {
                var selected = pr.GetSelectedData();
                assetPackage.videos.Clear();
                assetPackage.audioChannels.Clear();
                var audioChannel = new AssetPackage.AudioChannel();
                assetPackage.audioChannels.Add(audioChannel);
                assetPackage.subtitles.Clear();

                // CPL nodes are expanded through getDatasFromCPL, segment nodes through
                // getDatasFromSegment, and any other node whose data is a MediaAsset adds itself.
                // A null CPL result or an empty asset list adds nothing. With several CPLs the
                // last cplID wins, but cplID is only used when the type stays IMF, which requires
                // a single CPL selection.
                foreach (var d in selected)
                {
                    if (d.Type == TData.NodeType.CPL)
                    {
                        var cplDataMediaAssetList = getDatasFromCPL(d.data);
                        if (cplDataMediaAssetList != null)
                        {
                            cplID = cplDataMediaAssetList.cplID;
                            if (cplDataMediaAssetList.assets.IsNullOrEmpty() == false)
                            {
                                mediaList.AddRange(cplDataMediaAssetList.assets);
                            }
                        }
                        continue;
                    }

                    if (d.Type == TData.NodeType.SEGMENT)
                    {
                        var datas = getDatasFromSegment(d.data);
                        mediaList.AddRange(datas);
                        continue;

                    }

                    if (d.data is Code.PackageReader.Datas.MediaAsset)
                    {
                        mediaList.Add(d.data as Code.PackageReader.Datas.MediaAsset);
                    }
                }

                // Only a selection of exactly one CPL node keeps the full package type. Anything
                // else counts as a custom pick, for example DCP becomes DCP_CUSTOM and IMF
                // becomes IMF_CUSTOM.
                var first = selected.FirstOrDefault();
                // Example: an IMF tree selection of two segments gives a count of 2, so the type
                // becomes IMF_CUSTOM and the IMF cplID block below is skipped. An empty selection
                // also fails the test, and because the count check comes first, first is never
                // dereferenced while null.
                if (selected.Count() != 1 || first.Type != TData.NodeType.CPL)
                {
                    // select per Segment
                    if (assetPackage.type == AssetPackage.Type.DCP)
                    {
                        assetPackage.type = AssetPackage.Type.DCP_CUSTOM;
                    }
                    else if (assetPackage.type == AssetPackage.Type.IMF)
                    {
                        assetPackage.type = AssetPackage.Type.IMF_CUSTOM;
                    }
                }
            }
            else if (pr.viewType == PackageReader.PackageReader.ViewType.GRID)
            {
                // Grid view: the whole grid selection goes to getDatasFromCPL as one object, and
                // the type is never narrowed here, so an IMF package opened from the grid keeps
                // the IMF type and gets its ExtData_IMF.
                var selected = pr.GetSelectedDataFromGrid();
                assetPackage.videos.Clear();
                assetPackage.audioChannels.Clear();
                var audioChannel = new AssetPackage.AudioChannel();
                assetPackage.audioChannels.Add(audioChannel);
                assetPackage.subtitles.Clear();

                var cplDataMediaAssetList = getDatasFromCPL(selected);
                if (cplDataMediaAssetList != null)
                {
                    cplID = cplDataMediaAssetList.cplID;
                    if (cplDataMediaAssetList.assets.IsNullOrEmpty() == false)
                    {
                        mediaList.AddRange(cplDataMediaAssetList.assets);
                    }
                }
            }
            // Only a package still typed IMF, not narrowed to IMF_CUSTOM, records the chosen CPL
            // id as type_extData; cplID is null when the CPL callback returned null.
            if (assetPackage.type == AssetPackage.Type.IMF)
            {
                var imfEntry = new AssetPackage.ExtData_IMF();
                imfEntry.cplID = cplID;
                assetPackage.type_extData = imfEntry;
            }
            #endregion
            // Each media asset is converted by its runtime type, and each branch ends the
            // iteration, so a media asset that is none of Video, Audio or Subtitle adds nothing.
            // dcpData stays null when no getDCPdata callback was passed, as in the IMF path.
            foreach (var media in mediaList)
            {
                var filePath = getFilePathById(media.Id);
                CommonClass.Data.AssetPackage.Asset.DCPData dcpData = null;
                if (getDCPdata != null)
                {
                    dcpData = getDCPdata(media);
                }
                // In both view branches this is the single channel created above, so all audio of
                // the selection ends up in one channel.
                var firstAudioChannel = assetPackage.audioChannels.First();
                // Video and subtitle composition values are counted in FRAME units while audio
                // uses NO_OF_SAMPLES; entry point, duration, edit rate and the segment and
                // sequence indexes are copied unchanged from the media asset.
                if (media is Code.PackageReader.Datas.Video)
                {
                    assetPackage.videos.Add
                    (new CommonClass.Data.AssetPackage.VideoAsset
                    {
                        path = filePath,
                        dcpData = dcpData,
                        compositionData = new CommonClass.Data.AssetPackage.Asset.CompositionData
                        {
                            valueType = CommonClass.Data.AssetPackage.Asset.CompositionData.ValueType.FRAME,
                            entryPoint = media.EntryPoint,
                            duration = media.Duration,
                            editRate = media.EditRate,
                            SegmentIndex = media.SegmentIndex,
                            SequenceIndex = media.SequenceIndex
                        }
                    });
                    continue;
                }
                if (media is Code.PackageReader.Datas.Audio)
                {
                    firstAudioChannel.audios.Add
                    (new CommonClass.Data.AssetPackage.Asset
                    {
                        path = filePath,
                        dcpData = dcpData,
                        compositionData = new CommonClass.Data.AssetPackage.Asset.CompositionData
                        {
                            valueType = CommonClass.Data.AssetPackage.Asset.CompositionData.ValueType.NO_OF_SAMPLES,
                            entryPoint = media.EntryPoint,
                            duration = media.Duration,
                            editRate = media.EditRate,
                            SegmentIndex = media.SegmentIndex,
                            SequenceIndex = media.SequenceIndex
                        }
                    });
                    continue;
                }
                // Subtitles that come from a package are always marked forceSubtitleDeepScan,
                // whatever the package-wide deep-scan setting is.
                if (media is Code.PackageReader.Datas.Subtitle)
                {
                    assetPackage.subtitles.Add
                    (new Code.MainPlayer.Data.AssetPackage.SubtitleAsset
                    {
                        path = filePath,
                        dcpData = dcpData,
                        compositionData = new CommonClass.Data.AssetPackage.Asset.CompositionData
                        {
                            valueType = CommonClass.Data.AssetPackage.Asset.CompositionData.ValueType.FRAME,
                            entryPoint = media.EntryPoint,
                            duration = media.Duration,
                            editRate = media.EditRate,
                            SegmentIndex = media.SegmentIndex,
                            SequenceIndex = media.SequenceIndex
                        },
                        forceSubtitleDeepScan = true
                    });
                }
            }
        }
        /// <summary>
        /// Wraps a package reader control in a resizable window owned by the owner window found
        /// through GetOwnerWindow with a predicate that accepts only visible windows.
        /// </summary>
        private RWindow CreatePackageReaderWindow(object packageReader)
        {
            var ownerOpenAssetWin = this.GetOwnerWindow((x) => x.Visibility == Visibility.Visible);

            var pRWin = IXVELIO.WPF.Windows.RWindow.RWindow.WindowWrapper(packageReader, ownerOpenAssetWin);
            pRWin.SizeToContent = SizeToContent.Manual;
            pRWin.ResizeMode = ResizeMode.CanResize;

            // The start size of 1280 by 800 also becomes the minimum size, so the window can be
            // enlarged but never shrunk below its opening size.
            pRWin.Width = 1280d;
            pRWin.Height = 800;
            pRWin.MinWidth = pRWin.Width;
            pRWin.MinHeight = pRWin.Height;
            return pRWin;
        }

        #region DCP
        /// <summary>
        /// Appends a DCP segment's videos, then audios, then subtitles to the list the caller
        /// passes in, which is why every caller below creates the list first and then reads it
        /// back.
        /// </summary>
        private void DCP_ReadingMediaListFromSegment(List<Code.PackageReader.Datas.MediaAsset> list, Code.DCP.Datas.Segment segment)
        {
            if (list == null)
            {
                list = new List<MediaAsset>();
            }
            list.AddRange(segment.videos);
            list.AddRange(segment.audios);
            list.AddRange(segment.subtitles);
        }
        /// <summary>
        /// Returns SKIP when Reader.Load yields no package data, so later parsers still get the
        /// file. Returns QUIT when the license flag is missing or the reader window is cancelled,
        /// and HANDLED once the selection has been copied into assetPackage.
        /// </summary>
        private AddFileHandleInterceptResult TryParseDCP(string filepath)
        {
            var Reader = new Code.DCP.Reader();
            // Asset search locations come from the app settings here and are re-read whenever the
            // package reader reports updated search paths.
            Reader.locations = AppSettingsManager.Instance.data.packagesReader.locations;
            // Removing before adding keeps exactly one handler on this reader.
            Reader.PropertyChanged -= DCP_Reader_PropertyChanged;
            Reader.PropertyChanged += DCP_Reader_PropertyChanged;
            var PData = Reader.Load(filepath);
            if (PData != null)
            {
                // Without the DCP license flag, a message box is shown only in GUI mode, and QUIT
                // is returned either way so the file is not treated as plain media either.
                if (!LicenseMgr.Instance().HasFlag(LicenseFlag.DCP_OPEN_ASSETS))
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        System.Windows.MessageBox.Show(
                            CommonControls.resources.Strings.LicenseRequired_DCP_MessageBoxContent,
                            CommonControls.resources.Strings.LicenseRequired_MessageBoxTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Asterisk
                        );
                    }
                    return AddFileHandleInterceptResult.QUIT;
                }
                // The reader control gets the file path, the package data, the DCP segment type
                // and the tree built by PrepareTData before the window is created.
                var pr = new PackageReader.PackageReader();
                pr.OpenFile = filepath;
                pr.PackageData = PData;
                pr.SegmentType = typeof(Code.DCP.Datas.Segment);
                pr.Data = Reader.PrepareTData(PData);
                // After the user changes the search paths, locations are reloaded from settings
                // and missing asset maps are searched for in the background.
                pr.AssetsSearchPathsUpdated += (sender, e) =>
                {
                    Reader.locations = AppSettingsManager.Instance.data.packagesReader.locations;
                    Reader.SearchMissingAssetMapsAsync(PData, true);
                };
                // When the asset map list changes, the reader tree is updated. pr.Data is read
                // through the application dispatcher so the read runs on the UI thread, and
                // without an application prData stays null and is passed on as null.
                PData.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "assetMapList")
                    {
                        List<TData> prData = null;
                        if (Application.Current != null)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                prData = pr.Data;
                            });
                        }
                        Reader.UpdateMediaAssetTData(PData, prData);
                    }
                };
                var pRWin = CreatePackageReaderWindow(pr);
                pRWin.Title = string.Format(CommonControls.resources.Strings.PackageReader_DCP_WindowTitle, Path.GetFileName(filepath));
                // Closing the window stops both the package reader and the DCP reader, whether the
                // user confirmed or cancelled.
                pRWin.Closed += (sender, e) =>
                {
                    pr.Quit();
                    Reader.Quit();
                };
                var sResult = pRWin.ShowDialog();
                // Only an explicit false counts as a cancel; a null result goes on to copy the
                // selection.
                if (sResult == false)
                {
                    return AddFileHandleInterceptResult.QUIT;
                }
                // Collects every CPL node of the whole tree for the DCPData callback. The query is
                // deferred, so it runs again over pr.Data for every media asset that the callback
                // is called with.
                var flatted = pr.Data.Flatten((TData d) => d.Children);
                var allCPLTData = flatted.Where((TData d) => d.Type == TData.NodeType.CPL);
                // Set before the copy so GetAssetPackage and win_Closed treat the result as a
                // package, which disables embedded audio and skips writing options back to
                // settings.
                assetPackage.isOpenedFromPackage = true;
                SetSelectedDataFromPackageReader(
                    pr,
                    (object data) =>
                    {
                        var assets = new List<Code.PackageReader.Datas.MediaAsset>();
                        var cpl = data as CPL<Code.DCP.Datas.Segment>;
                        foreach (var segment in cpl.SegmentList)
                        {
                            DCP_ReadingMediaListFromSegment(assets, segment);
                        }
                        return new CPLDataMediaAssetList() { assets = assets, cplID = cpl.Id };
                    },
                    (object data) =>
                    {
                        var assets = new List<Code.PackageReader.Datas.MediaAsset>();
                        var segment = data as Code.DCP.Datas.Segment;
                        DCP_ReadingMediaListFromSegment(assets, segment);
                        return assets;
                    },
                    (id) => PData.GetAssetFilePath(id),
                    (media) =>
                    {
                        // The first CPL node that has a BaseAsset descendant with the media's Id
                        // supplies cplID, and an asset found in no CPL gets null. The KeyId is
                        // taken from whichever DCP video, audio or subtitle type the media is, and
                        // any other type leaves it null.
                        string cplID = null;
                        foreach (var cpl in allCPLTData)
                        {
                            if (cpl.Children.Flatten((cplD) => cplD.Children)
                                .Where((cplD) => cplD.data is Code.PackageReader.Datas.BaseAsset)
                                .Any((cplD) => (cplD.data as Code.PackageReader.Datas.BaseAsset).Id == media.Id))
                            {
                                cplID = (cpl.data as Code.PackageReader.Datas.BaseAsset).Id;
                                break;
                            }
                        }
                        string keyID = null;
                        if (media is Code.DCP.Datas.Video)
                        {
                            keyID = (media as Code.DCP.Datas.Video).KeyId;
                        }
                        else if (media is Code.DCP.Datas.Audio)
                        {
                            keyID = (media as Code.DCP.Datas.Audio).KeyId;
                        }
                        else if (media is Code.DCP.Datas.Subtitle)
                        {
                            keyID = (media as Code.DCP.Datas.Subtitle).KeyId;
                        }
                        return new CommonClass.Data.AssetPackage.Asset.DCPData
                        {
                            keyID = keyID,
                            cplID = cplID
                        };
                    },
                    AssetPackage.Type.DCP
                );
                return AddFileHandleInterceptResult.HANDLED;
            }

            return AddFileHandleInterceptResult.SKIP;
        }
        /// <summary>
        /// Each change of isValidatingHashValue on the reader passes the reader's current value to
        /// the annotation project manager's ToggleUserTimeOutCheck, so the manager follows the
        /// start and end of hash validation.
        /// </summary>
        private void DCP_Reader_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "isValidatingHashValue")
            {
                var reader = sender as Code.DCP.Reader;
                Singleton<AnnotationProjectManager>.Instance.ToggleUserTimeOutCheck(reader.isValidatingHashValue);
            }
        }
        #endregion

        #region IMF
        /// <summary>
        /// Same as the DCP helper but for IMF segments: videos, then audios, then subtitles are
        /// appended to the caller's list.
        /// </summary>
        private void IMF_ReadingMediaListFromSegment(List<Code.PackageReader.Datas.MediaAsset> list, Code.IMF.Datas.Segment segment)
        {
            if (list == null)
            {
                list = new List<MediaAsset>();
            }
            list.AddRange(segment.videos);
            list.AddRange(segment.audios);
            list.AddRange(segment.subtitles);
        }
        /// <summary>
        /// Follows TryParseDCP step for step with the IMF reader and the IMF license flag.
        /// Differences: the package data is also kept as assetPackage.extData, no DCPData callback
        /// is passed so assets carry no key or CPL ids, and closing the window also cancels the
        /// package's photonValidateProcess.
        /// </summary>
        private AddFileHandleInterceptResult TryParseIMF(string filepath)
        {
            var Reader = new Code.IMF.Reader();
            Reader.locations = AppSettingsManager.Instance.data.packagesReader.locations;
            Reader.PropertyChanged -= IMF_Reader_PropertyChanged;
            Reader.PropertyChanged += IMF_Reader_PropertyChanged;
            var PData = Reader.Load(filepath);
            if (PData != null)
            {
                // Without the IMF license flag the message box appears only in GUI mode, and QUIT
                // is returned in every case.
                if (!LicenseMgr.Instance().HasFlag(LicenseFlag.IMF_OPEN_PACKAGE))
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        System.Windows.MessageBox.Show(
                            CommonControls.resources.Strings.LicenseRequired_IMF_MessageBoxContent,
                            CommonControls.resources.Strings.LicenseRequired_MessageBoxTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Asterisk
                        );
                    }
                    return AddFileHandleInterceptResult.QUIT;
                }
                var pr = new PackageReader.PackageReader();
                pr.PackageData = PData;
                pr.OpenFile = filepath;
                pr.SegmentType = typeof(Code.IMF.Datas.Segment);
                pr.Data = Reader.PrepareTData(PData);
                pr.AssetsSearchPathsUpdated += (sender, e) =>
                {
                    Reader.locations = AppSettingsManager.Instance.data.packagesReader.locations;
                    Reader.SearchMissingAssetMapsAsync(PData, true);
                };
                // Same UI-thread read of pr.Data as in the DCP path, with prData left null when
                // there is no application.
                PData.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "assetMapList")
                    {
                        List<TData> prData = null;
                        if (Application.Current != null)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                prData = pr.Data;
                            });
                        }
                        Reader.UpdateMediaAssetTData(PData, prData);
                    }
                };
                var pRWin = CreatePackageReaderWindow(pr);
                pRWin.Title = string.Format(CommonControls.resources.Strings.PackageReader_IMF_WindowTitle, Path.GetFileName(filepath));
                // Besides stopping both readers, closing cancels the package's
                // photonValidateProcess so it does not keep running after the window is gone.
                pRWin.Closed += (sender, e) =>
                {
                    pr.Quit();
                    Reader.Quit();
                    PData.photonValidateProcess.Cancel();
                };
                var dResult = pRWin.ShowDialog();
                // Only an explicit false cancels the open; a null result continues with the
                // selection.
                if (dResult == false)
                {
                    return AddFileHandleInterceptResult.QUIT;
                }

                assetPackage.isOpenedFromPackage = true;
                // Keeps the whole IMF package data on the resulting package alongside the selected
                // assets.
                assetPackage.extData = PData;
                SetSelectedDataFromPackageReader(
                    pr,
                    (object data) =>
                    {
                        var assets = new List<Code.PackageReader.Datas.MediaAsset>();
                        var cpl = data as CPL<Code.IMF.Datas.Segment>;
                        foreach (var segment in cpl.SegmentList)
                        {
                            IMF_ReadingMediaListFromSegment(assets, segment);
                        }
                        return new CPLDataMediaAssetList() { assets = assets, cplID = cpl.Id };
                    },
                    (object data) =>
                    {
                        var assets = new List<Code.PackageReader.Datas.MediaAsset>();
                        var segment = data as Code.IMF.Datas.Segment;
                        IMF_ReadingMediaListFromSegment(assets, segment);
                        return assets;
                    },
                    (id) => PData.GetAssetFilePath(id),
                    null,
                    AssetPackage.Type.IMF
                );
                return AddFileHandleInterceptResult.HANDLED;
            }

            return AddFileHandleInterceptResult.SKIP;
        }
        /// <summary>
        /// Same forwarding as the DCP handler: the reader's current isValidatingHashValue is passed
        /// to ToggleUserTimeOutCheck.
        /// </summary>
        private void IMF_Reader_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "isValidatingHashValue")
            {
                var reader = sender as Code.IMF.Reader;
                Singleton<AnnotationProjectManager>.Instance.ToggleUserTimeOutCheck(reader.isValidatingHashValue);
            }
        }
        #endregion

        #region AS-02
        private AddFileHandleInterceptResult TryParseAS02(string filepath)
        {
            // The AS-02 parser builds a complete AssetPackage, and a null result means the file is
            // not AS-02. The local variable shadows the property, so the property is written as
            // this.assetPackage; that assignment runs the change callback and PrepareAssetPackage.
            var assetPackage = Code.AS02.AS02Parser.Load(filepath);
            if (assetPackage == null)
            {
                return AddFileHandleInterceptResult.SKIP;
            }
            this.assetPackage = assetPackage;
            return AddFileHandleInterceptResult.HANDLED;
        }
        #endregion

        #region Apple Reference
        private AddFileHandleInterceptResult TryParseAppleReference(string filepath)
        {
            // Same contract as the AS-02 parser: null gives SKIP, and a package replaces
            // this.assetPackage and gives HANDLED.
            var assetPackage = AppleReferenceParser.Load(filepath);
            if (assetPackage == null)
            {
                return AddFileHandleInterceptResult.SKIP;
            }
            this.assetPackage = assetPackage;
            return AddFileHandleInterceptResult.HANDLED;
        }
        #endregion

        #region QuameRo
        private AddFileHandleInterceptResult TryParseQuameroReport(string filepath)
        {
            // The report parsers delegate to a singleton manager's OpenReportFile with true and
            // return the HandleInterceptResult it reports, so the manager decides whether the file
            // is its format. The next five report parsers follow the same pattern.
            var thresult = Singleton<QuameRoManager>.Instance.OpenReportFile(filepath, true);
            return thresult.HandleInterceptResult;
        }
        #endregion

        #region Obrero
        private AddFileHandleInterceptResult TryParseObreroReport(string filepath)
        {
            var thresult = Singleton<ObreroManager>.Instance.OpenReportFile(filepath, true);
            return thresult.HandleInterceptResult;
        }
        #endregion

        #region Baton
        private AddFileHandleInterceptResult TryParseBatonReport(string filepath)
        {
            var thresult = Singleton<BatonManager>.Instance.OpenReportFile(filepath, true);
            return thresult.HandleInterceptResult;
        }
        #endregion
        #region Aurora
        private AddFileHandleInterceptResult TryParseAuroraReport(string filepath)
        {
            var thresult = Singleton<AuroraManager>.Instance.OpenReportFile(filepath, true);
            return thresult.HandleInterceptResult;
        }
        #endregion
        #region QScan
        private AddFileHandleInterceptResult TryParseQScanReport(string filepath)
        {
            var thresult = Singleton<QScanManager>.Instance.OpenReportFile(filepath, true);
            return thresult.HandleInterceptResult;
        }
        #endregion
        #region Telestream Cloud
        private AddFileHandleInterceptResult TryParseTelestreamCloudReport(string filepath)
        {
            var thresult = Singleton<TelestreamCloudManager>.Instance.OpenReportFile(filepath, true);
            return thresult.HandleInterceptResult;
        }
        #endregion
        #region Iris Json
        private AddFileHandleInterceptResult TryParseIrisJsonReport(string filepath)
        {
            // In project use, the report is imported with getAssetPackage true and
            // deleteAfterImport false. HANDLED is returned only when the import yields an asset
            // package, which replaces assetPackage; otherwise SKIP lets later parsers still try
            // the file. Outside project use the manager opens it as a report.
            if (forProjectUse)
            {
                var result = Import3rdPartyReportHelper.Import_IrisJson_Internal(
                    new Import3rdPartyReportHelper.ImportReportParam
                    {
                        path = filepath,
                        deleteAfterImport = false,
                        getAssetPackage = true
                    }
                );
                if (result == null)
                {
                    return AddFileHandleInterceptResult.SKIP;
                }
                if (result.assetPackage != null)
                {
                    assetPackage = result.assetPackage;
                    return AddFileHandleInterceptResult.HANDLED;
                }
                return AddFileHandleInterceptResult.SKIP;
            }
            var thresult = Singleton<IrisJsonManager>.Instance.OpenReportFile(filepath, true);
            return thresult.HandleInterceptResult;
        }
        #endregion
        #region Iris Xml
        private AddFileHandleInterceptResult TryParseIrisXmlReport(string filepath)
        {
            // Same two paths as the JSON report above: a project import that must yield an asset
            // package, or a plain report open through the manager.
            if (forProjectUse)
            {
                var result = Import3rdPartyReportHelper.Import_IrisXml_Internal(
                    new Import3rdPartyReportHelper.ImportReportParam
                    {
                        path = filepath,
                        deleteAfterImport = false,
                        getAssetPackage = true
                    }
                );
                if (result == null)
                {
                    return AddFileHandleInterceptResult.SKIP;
                }
                if (result.assetPackage != null)
                {
                    assetPackage = result.assetPackage;
                    return AddFileHandleInterceptResult.HANDLED;
                }
                return AddFileHandleInterceptResult.SKIP;
            }
            var thresult = Singleton<IrisXmlManager>.Instance.OpenReportFile(filepath, true);
            return thresult.HandleInterceptResult;
        }
        #endregion
        #region DolbyVision Metafier XML
        private AddFileHandleInterceptResult TryParseDolbyVisionMetafierXML(string filepath)
        {
            var result = AXPlayerController.Instance().dolbyVisionMgr.OpenXMLFile(filepath);
            // A recognized file counts as HANDLED even when loading it produced errors, so it is
            // not offered to later parsers; every other status gives SKIP. The next two metadata
            // parsers map their statuses the same way.
            switch (result.Status)
            {
                case DolbyVisionManager.OpenXMLFileResult.ReturnStatus.HANDLED:
                case DolbyVisionManager.OpenXMLFileResult.ReturnStatus.HANDLED_WITH_ERROR:
                    return AddFileHandleInterceptResult.HANDLED;
                default:
                    break;
            }
            return AddFileHandleInterceptResult.SKIP;
        }
        #endregion
        #region Encompass Metadata XML
        private AddFileHandleInterceptResult TryParseEncompassMetadataXML(string filepath)
        {
            var result = AXPlayerController.Instance().encompassMgr.OpenMetadataXMLFile(filepath);
            switch (result.Status)
            {
                case EncompassManager.OpenXMLFileResult.ReturnStatus.HANDLED:
                case EncompassManager.OpenXMLFileResult.ReturnStatus.HANDLED_WITH_ERROR:
                    return AddFileHandleInterceptResult.HANDLED;
                default:
                    break;
            }
            return AddFileHandleInterceptResult.SKIP;
        }
        #endregion
        #region ISR Report XML
        private AddFileHandleInterceptResult TryParseISRReportXML(string filepath)
        {
            var result = AXPlayerController.Instance().isrReportMgr.OpenMetadataXMLFile(filepath);
            switch (result.Status)
            {
                case ISRReportManager.OpenXMLFileResult.ReturnStatus.HANDLED:
                case ISRReportManager.OpenXMLFileResult.ReturnStatus.HANDLED_WITH_ERROR:
                    return AddFileHandleInterceptResult.HANDLED;
                default:
                    break;
            }
            return AddFileHandleInterceptResult.SKIP;
        }
        #endregion
        /// <summary>
        /// Decides what a path added to the editor becomes. Package parsers run first unless in
        /// QC-report-only mode, then report and metadata parsers unless getAssetPackageOnly is set,
        /// and after that the fallback checks. Any result other than SKIP ends the chain, so the
        /// order decides which parser wins for a file that more than one could read.
        /// </summary>
        private AddFileHandleInterceptResult EAT_video_addFileHandleIntercept(string filepath)
        {
            // Example: allowQCReportOnly false, allowQCReportOnlyWhenProjectOpened true and an
            // annotation project open gives true, while with no project open it stays false.
            // allowQCReportOnly true alone always gives true.
            var onlyQCReportMode = false;
            if (allowQCReportOnly)
            {
                onlyQCReportMode = true;
            }
            else if (allowQCReportOnlyWhenProjectOpened)
            {
                if (Singleton<AnnotationProjectManager>.Instance.ProjectOpened)
                {
                    onlyQCReportMode = true;
                }
            }

            // Reset before parsing; only the DCP and IMF paths set it back to true, so a plain
            // file never inherits the flag from an earlier package.
            assetPackage.isOpenedFromPackage = false;
            var result = AddFileHandleInterceptResult.SKIP;
            if (!onlyQCReportMode)
            {
                result = TryParseAS02(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    return result;
                }
                result = TryParseAppleReference(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    return result;
                }
                // After a DCP selection the OK command is queued with BeginInvoke instead of being
                // called, so it runs after this intercept and the editor's add call have returned,
                // when the dispatcher next processes queued work, for example inside the dialog's
                // ShowDialog loop. It then closes the window with a true result.
                result = TryParseDCP(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        var _this = this;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { _this.OK_Executed(null, null); }));
                    }
                    return result;
                }
                // IMF gets the same queued OK as DCP when its selection was copied; a QUIT from a
                // missing license or a cancelled reader is returned as is.
                result = TryParseIMF(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        var _this = this;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { _this.OK_Executed(null, null); }));
                    }
                    return result;
                }
            }
            if (getAssetPackageOnly == false)
            {
                // Report and metadata files are opened elsewhere by their managers, so a HANDLED
                // result is turned into QUIT: the file is consumed but adds nothing to the asset
                // package. A QUIT from a manager passes through unchanged.
                result = TryParseQuameroReport(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        result = AddFileHandleInterceptResult.QUIT;
                    }
                    return result;
                }
                result = TryParseObreroReport(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        result = AddFileHandleInterceptResult.QUIT;
                    }
                    return result;
                }
                result = TryParseBatonReport(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        result = AddFileHandleInterceptResult.QUIT;
                    }
                    return result;
                }
                result = TryParseAuroraReport(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        result = AddFileHandleInterceptResult.QUIT;
                    }
                    return result;
                }
                result = TryParseQScanReport(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        result = AddFileHandleInterceptResult.QUIT;
                    }
                    return result;
                }
                result = TryParseTelestreamCloudReport(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        result = AddFileHandleInterceptResult.QUIT;
                    }
                    return result;
                }
                result = TryParseIrisJsonReport(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        result = AddFileHandleInterceptResult.QUIT;
                    }
                    return result;
                }
                result = TryParseIrisXmlReport(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        result = AddFileHandleInterceptResult.QUIT;
                    }
                    return result;
                }
                result = TryParseDolbyVisionMetafierXML(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        result = AddFileHandleInterceptResult.QUIT;
                    }
                    return result;
                }
                result = TryParseEncompassMetadataXML(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        result = AddFileHandleInterceptResult.QUIT;
                    }
                    return result;
                }
                result = TryParseISRReportXML(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        result = AddFileHandleInterceptResult.QUIT;
                    }
                    return result;
                }
            }
            else if (forProjectUse)
            {
                // With getAssetPackageOnly and forProjectUse set, only the two importable report
                // formats are tried; an imported package is kept and OK is queued as for DCP and
                // IMF.
                result = TryParseIrisJsonReport(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        var _this = this;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { _this.OK_Executed(null, null); }));
                    }
                    return result;
                }
                result = TryParseIrisXmlReport(filepath);
                if (result != AddFileHandleInterceptResult.SKIP)
                {
                    if (result == AddFileHandleInterceptResult.HANDLED)
                    {
                        var _this = this;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { _this.OK_Executed(null, null); }));
                    }
                    return result;
                }
            }
            // Reached only when no parser claimed the file. Outside QC-report-only mode, a path
            // with a package-like file extension that no package parser accepted is reported as
            // invalid and rejected, and an M3U playlist is opened by the playlist manager instead
            // of being added here.
            if (onlyQCReportMode == false)
            {
                if (AXPlayerController.Instance().IsPossiblePackageFileExtension(filepath))
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        System.Windows.MessageBox.Show(
                            AXPlayerController.Instance().mainWindowAsOwner,
                            CommonControls.resources.Strings.OpenFile_InvalidPossiblePackageXMLFile_MessageBoxContent,
                            CommonControls.resources.Strings.OpenFile_InvalidPossiblePackageXMLFile_MessageBoxTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error
                        );
                    }
                    return AddFileHandleInterceptResult.QUIT;
                }
                if (Code.Playback.Playlist.M3U.M3UReader.HasValidExtension(filepath))
                {
                    Singleton<Code.MainPlayer.Playlist.PlaylistManager>.Instance.OpenM3UPlaylist(filepath);
                    return AddFileHandleInterceptResult.QUIT;
                }
            }
            // In QC-report-only mode, any file that no report parser took is rejected, including
            // ordinary media files.
            if (onlyQCReportMode)
            {
                return AddFileHandleInterceptResult.QUIT;
            }
            // A plain media file: its path is recorded on the package and SKIP hands it back to
            // the editor.
            assetPackage.openFilePath = filepath;
            return AddFileHandleInterceptResult.SKIP;
        }

        /// <summary>
        /// Sets a true result on the hosting window, which closes a window shown with ShowDialog.
        /// Also called with null arguments from the actions queued by the intercept.
        /// </summary>
        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var win = Window.GetWindow(this);
            win.DialogResult = true;
        }
        /// <summary>
        /// Example: in plain mode two videos enable OK and zero disable it. In image-sequence mode
        /// at least one entry of EAT_video._ImageSequenceAssets must be enabled, and a null list
        /// disables OK.
        /// </summary>
        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (assetPackage.isImageSequence == false)
            {
                e.CanExecute = assetPackage.videos.Count > 0;
            }
            else
            {
                e.CanExecute = EAT_video._ImageSequenceAssets != null && EAT_video._ImageSequenceAssets.Count(isa => isa.enable) > 0;
            }
        }
        /// <summary>
        /// Sets a false result on the hosting window; win_Closed still runs if it was attached.
        /// </summary>
        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var win = Window.GetWindow(this);
            win.DialogResult = false;
        }
        public AssetPackage GetAssetPackage()
        {
            // Drops every audio channel with no audio, for example channels A with three audios
            // and B with none leave only A. ToList takes a snapshot first because removing from
            // audioChannels while enumerating it would throw.
            assetPackage.audioChannels.Where(a => a.audios.Count <= 0).ToList().ForEach(a => assetPackage.audioChannels.Remove(a));
            // Packages and image sequences never keep embedded audio; embedded subtitles are
            // turned off when the package cannot have them, and pre-processing is forced on when
            // forceTurnOnSubtitlePreProcessing is set.
            if (assetPackage.isOpenedFromPackage == true || assetPackage.isImageSequence == true)
            {
                assetPackage.enableEmbeddedAudio = false;

                if (assetPackage.canHaveEmbeddedSubtitle == false)
                {
                    assetPackage.enableEmbeddedSubtitle = false;
                }

                if (assetPackage.forceTurnOnSubtitlePreProcessing == true)
                {
                    assetPackage.enableSubtitlePreProcessing = true;
                }
            }
            // Plain files drop any image-sequence list. For image sequences the list is pulled
            // from the editor, and an empty result makes this method return null instead of a
            // package.
            if (!assetPackage.isImageSequence)
            {
                assetPackage.imageSequences = null;
            }
            else
            {
                EAT_video.GetImageSequenceAssets();
                if (assetPackage.imageSequences.IsNullOrEmpty())
                {
                    return null;
                }
            }
            // Deep scan and source-file pre-processing depend on subtitle pre-processing, so both
            // are cleared whenever it is off.
            if (!assetPackage.enableSubtitlePreProcessing)
            {
                assetPackage.enableSubtitlesDeepScan = false;
                assetPackage.enableSubtitlePreProcessingForVideoSourceFile = false;
            }
            return assetPackage;
        }
        /// <summary>
        /// Shows the hosting window for a given package without adding any file; returns false when
        /// no application is running.
        /// </summary>
        public bool? OpenDialog(AssetPackage inAssetPackage)
        {
            assetPackage = inAssetPackage;
            if (System.Windows.Application.Current != null)
            {
                return Window.GetWindow(this).ShowDialog();
            }
            return false;
        }
        /// <summary>
        /// Re-opens the dialog for a package that already has openFilePath. Videos are cleared
        /// first so adding that same path again does not duplicate them, and the path then runs
        /// through the whole intercept chain again.
        /// </summary>
        public bool? OpenDialogFromAssetPackage(AssetPackage inAssetPackage, bool saveState = true, bool quitDialogIfNotPackage = false)
        {
            assetPackage = inAssetPackage;
            var filepath = assetPackage.openFilePath;
            assetPackage.videos.Clear();
            return InternalOpenDialog(filepath, saveState, quitDialogIfNotPackage);
        }
        /// <summary>
        /// Seeds embedded audio and subtitle flags from the state settings and the subtitle
        /// pre-processing and deep-scan flags from the app settings before adding filepath; a null
        /// filepath is passed on to the editor as is.
        /// </summary>
        public bool? OpenDialog(string filepath = null, bool saveState = true, bool quitDialogIfNotPackage = false)
        {
            var stateSet = StateSettingsManager.Instance.data;
            assetPackage.enableEmbeddedAudio = stateSet.browseAssets.enableEmbeddedAudio;
            assetPackage.enableEmbeddedSubtitle = stateSet.browseAssets.enableEmbeddedSubtitle;

            var appSet = AppSettingsManager.Instance.data;
            assetPackage.enableSubtitlePreProcessing = appSet.subtitle.enableSubtitlePreProcessing;
            assetPackage.enableSubtitlePreProcessingForVideoSourceFile = appSet.subtitle.enableSubtitlePreProcessingForVideoSourceFile;
            assetPackage.enableSubtitlesDeepScan = appSet.subtitle.deepScan;
            return InternalOpenDialog(filepath, saveState, quitDialogIfNotPackage);
        }
        /// <summary>
        /// Adds the file, or the image-sequence folder, through EAT_video, which runs the intercept
        /// chain, and then shows the hosting window. Returns false when the editor's dialog result
        /// is false or when there is no application, true when quitDialogIfNotPackage skips the
        /// window, and otherwise the window's ShowDialog result.
        /// </summary>
        private bool? InternalOpenDialog(string filepath, bool saveState = true, bool quitDialogIfNotPackage = false)
        {
            if (assetPackage.isImageSequence == false)
            {
                EAT_video.Add(filepath);
                // In project use an existing openFilePath is kept; otherwise it becomes filepath,
                // or the editor's first opened file when filepath is null. This runs after the
                // intercept, which may already have set openFilePath for a plain file or replaced
                // assetPackage.
                if (!forProjectUse || assetPackage.openFilePath.IsNullOrEmpty(true))
                {
                    if (filepath != null)
                    {
                        assetPackage.openFilePath = filepath;
                    }
                    else
                    {
                        assetPackage.openFilePath = EAT_video.OpenFiles == null ? null : EAT_video.OpenFiles.FirstOrDefault();
                    }
                }
                // A false result from the editor ends here, before win_Closed is attached or any
                // window is shown.
                if (EAT_video.addFileDialogResult == false)
                {
                    return false;
                }
            }
            else
            {
                // Image sequences never use embedded audio or source-file subtitle pre-processing,
                // so both flags are switched off on this path.
                assetPackage.enableEmbeddedAudio = false;

                EAT_video.AddImageSequenceFolder(filepath);
                if (!forProjectUse || assetPackage.openFilePath.IsNullOrEmpty(true))
                {
                    if (filepath != null)
                    {
                        assetPackage.openFilePath = filepath;
                    }
                    else
                    {
                        assetPackage.openFilePath = EAT_video.OpenFiles == null ? null : EAT_video.OpenFiles.FirstOrDefault();
                    }
                }

                assetPackage.enableSubtitlePreProcessingForVideoSourceFile = false;
                if (EAT_video.imageSequenceFileDialogResult == false)
                {
                    return false;
                }
            }
            var win = Window.GetWindow(this);
            // With saveState, win_Closed is attached with a remove before the add, so calling this
            // method again does not stack handlers.
            if (saveState)
            {
                win.Closed -= win_Closed;
                win.Closed += win_Closed;
            }

            var canShowDialogWindow = true;
            // Example: quitDialogIfNotPackage true with a plain media file gives
            // canShowDialogWindow false, so true is returned without showing the window. A DCP or
            // IMF package, or an image sequence with at least one entry, still shows it.
            if (quitDialogIfNotPackage == true)
            {
                canShowDialogWindow = false;
                if (assetPackage.isOpenedFromPackage == true)
                {
                    canShowDialogWindow = true;
                }
                else if (assetPackage.isImageSequence == true && EAT_video._ImageSequenceAssets.Count > 0)
                {
                    canShowDialogWindow = true;
                }
            }
            if (canShowDialogWindow)
            {
                if (System.Windows.Application.Current != null)
                {
                    return win.ShowDialog();
                }
            }
            else
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes options back only for plain files: embedded audio goes into the state settings,
        /// and subtitle pre-processing, source-file pre-processing and deep scan go into the app
        /// settings, which are then saved. Packages and image sequences leave the settings
        /// untouched. The handler then detaches itself, so each attached open writes at most once.
        /// </summary>
        void win_Closed(object sender, EventArgs e)
        {
            var state = StateSettingsManager.Instance.data;
            if (assetPackage.isImageSequence == false && assetPackage.isOpenedFromPackage == false)
            {
                state.browseAssets.enableEmbeddedAudio = assetPackage.enableEmbeddedAudio;

                var set = AppSettingsManager.Instance.data;
                set.subtitle.enableSubtitlePreProcessing = assetPackage.enableSubtitlePreProcessing;
                set.subtitle.enableSubtitlePreProcessingForVideoSourceFile = assetPackage.enableSubtitlePreProcessingForVideoSourceFile;
                set.subtitle.deepScan = assetPackage.enableSubtitlesDeepScan;
                set.Save();
            }
            (sender as Window).Closed -= win_Closed;
        }
        #endregion


    }
}

#pragma warning restore 1591
