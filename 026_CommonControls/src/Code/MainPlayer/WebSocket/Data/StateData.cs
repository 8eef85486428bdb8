/*
 * Holds a snapshot of player and application state as one object of public fields and properties.
 * It covers the open asset and its metadata, playback position and mode, video scopes, audio
 * meters, mixing, routing, loudness, subtitles, annotations, workspace, HDR and language
 * detection. It has no logic, so whatever fills it decides which members are set. Reference
 * members without an initializer stay null until assigned; toolPanels alone starts as an empty
 * list. Nested classes group related values, and many members reuse player wrapper and controller
 * types directly.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.AnnotationProject.QCResultManager;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.MixingHandlers;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.Data;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using static CommonControls.Code.MainPlayer.Data.Subtitles;
using static CommonControls.Code.MainPlayer.IrisCloud.ScalingForStreaming;
using static CommonControls.Code.MainPlayer.LanguageDetection.LanguageDetectionManager;
using CommonControls.Code.MainPlayer.Playlist;
using CommonControls.Code.MainPlayer.WebSocket.Data.Markers;
using CommonControls.Code.MainPlayer.WebSocket.Data.Timeline;
using CommonControls.Code.MainPlayer.WebSocket.IrisAppSettings.Data;
using CommonControls.Code.MainPlayer.WebSocket.Project.QCReport.Data;
using CommonControls.Code.MainPlayer.WebSocket.Services;
using static CommonControls.Controls.MainPlayer.Dialog.Annotations.WorkspaceViewer;
using CommonClass.Applications;
using IXVELIO.Object;
using IXVELIO.Video;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
    public class StateData
    {
        public AssetPackage currentAssetPackage;
        public AssetMetadataForIrisCloudHelper.AssetMetadataData assetMetadata;
        public IEnumerable<AssetMetadataForIrisCloudHelper.AssetMetadataExtendedData.ValidationData> assetMetadataValidationDatas;

        /// <summary>
        /// Same PositionInfoChangedData type as the mark-in, mark-out and two duration fields
        /// below, so all five positions carry one shape.
        /// </summary>
        public PositionInfoChangedData currentPositionInfo;
        public AXPlayerWrapper.PlayState playState;

        /// <summary>
        /// Frame counts, positions, bitrates and playDuration are 64-bit, while sizes and speeds
        /// are plain ints.
        /// </summary>
        public Int64 totalNoOfFrames;
        public Int64 positionForTrack;
        public double frameRate;
        public string firstFrameTimecode;
        /// <summary>
        /// Two separate size pairs are kept, unscale and frame dimensions; nothing here derives one
        /// from the other.
        /// </summary>
        public int unscaleWidth;
        public int unscaleHeight;

        public int frameWidth;
        public int frameHeight;

        public bool isInterlaced;
        public Int64 videoBitRate;
        public Int64 audioBitRate;
        public Int64 playDuration;

        public AXPlayerWrapper.Statistics statistics;
        public int cpuUsage;

        public string pcAudioMode;

        public AXPlayerController.PositionInfo.HighlightType positionHighlightType;

        public AXPlayerWrapper.InterlaceJogMode interlaceJogMode;
        public AXPlayerWrapper.PlaylistMode playlistMode;

        public int slowMode;
        public int speed;

        #region Marks
        public PositionInfoChangedData markInPositionInfo;
        public PositionInfoChangedData markOutPositionInfo;
        public PositionInfoChangedData playDurationPositionInfo;
        public PositionInfoChangedData fileDurationPositionInfo;
        #endregion


        #region Video Scope Related Settings

        /// <summary>
        /// The Vectorscope UI related settings
        /// </summary>
        #region Vectorscope

        public AXPlayerWrapper.VectorscopeColorMatrix vectorscopeColorMatrix;
        /// <summary>
        /// These flat vectorscope enums sit beside the VectorscopeSettingsData object further down,
        /// and both are carried.
        /// </summary>
        public AXPlayerWrapper.VectorscopeColorRange vectorscopeColorRange;
        public AppSettings.Vectorscope.GraticulePercentType vectorscopeGraticulePercent;

        #endregion

        /// <summary>
        /// The Spectrascope UI related settings
        /// </summary>
        #region Spectrascope

        public AXPlayerWrapper.SpectrascopeColorRange spectrascopeColorRange;
        public AXPlayerWrapper.SpectrascopeMode spectrascopeMode;
        public AXPlayerWrapper.SpectrascopeRGBMatrix spectrascopeRGBMatrix;
        public AXPlayerWrapper.SpectrascopeGraticule spectrascopeGraticule;

        #endregion


        /// <summary>
        /// The Waveform UI related settings
        /// </summary>
        #region Waveform
        public AXPlayerWrapper.WaveformEOTFModeGraphType waveformEOTFModeGraphType;
        public AXPlayerWrapper.WaveformColorRange waveformColorRange;
        public AXPlayerWrapper.WaveformMode waveformMode;
        public bool isWaveformShowGraticules;

        /// <summary>
        /// Two independent booleans: whether combined EOTF mode is on and whether that option is
        /// enabled.
        /// </summary>
        public bool isWaveformEotfModeCombined;
        public bool isWaveformEotfModeCombinedEnabled;
        #endregion

        #endregion

        #region Audio Phase Meter Settings
        /// <summary>
        /// Audio phase meter members are split over three regions: this source, the profiles
        /// collection and the dB scale flag further down.
        /// </summary>
        public AXPlayerController.AudioSource audioPhaseMeterAudioSource;
        #endregion

        #region Live Subtitle related
        public bool subtitlesUseCTCTimecode;
        public bool overrideSCCFrameRate;
        public ObservableCollection<SubtitleTrackDetails> subtitleTrackDetailsList;
        public Subtitles.TeletextPageNumbers teletextPageNumbers;

        /// <summary>
        /// These subtitle selectors are plain ints rather than enums, so their meaning is set by
        /// whoever fills them.
        /// </summary>
        public int liveSubtitlesFormat;
        public int subtitleNumber;
        public int liveSubtitleTrackType; //closed captions
        public int teletextPage;
        public bool applyPreRoll;
        public int preRollValue;
        public bool reportSCCTextDisplayTimesTooShort;
        /// <summary>
        /// Nullable, so a missing frame threshold is null rather than zero; it sits beside the flag
        /// that turns the short-display report on.
        /// </summary>
        public int? minFramesWhereSCCTextDisplayTimesTooShort;
        #endregion

        public System.Windows.Media.Color playerDefaultBkgColor;
        /// <summary>
        /// AUDIO METER SETTINGS
        /// </summary>
        #region Audio Meter settings
        public int audioMeterNumberVisibleChannels;
        public int audioMeterVisibleChannelStartNumber;
        public int audioMeterMaxAudioChannels;
        /// <summary>
        /// Red and yellow thresholds each come with Min and Max companions of the same int type,
        /// giving three values per colour.
        /// </summary>
        public int audioMeterThresholdRed;
        public int audioMeterThresholdRedMin;
        public int audioMeterThresholdRedMax;
        public int audioMeterThresholdYellow;
        public int audioMeterThresholdYellowMin;
        public int audioMeterThresholdYellowMax;
        /// <summary>
        /// The audio meter, phase meter and loudness monitor each have their own AudioSource field,
        /// so their sources can differ.
        /// </summary>
        public AXPlayerController.AudioSource audioMeterAudioSource;
        public AXPlayerWrapper.AudioMeterDBValueMode audioMeterCalculationMode;
        public bool audioMeterShowPeak;
        public bool audioMeterManualPeak;
        public System.Windows.Controls.Orientation audioMeterOrientation;
        #endregion

        #region Audio Phase Meter Settings
        public ObservableCollection<AppSettings.AudioPhaseMeter.PhaseProfile> audioPhaseMeterProfiles;
        #endregion

        #region Mixing settings
        public bool audioMixerListenMixingOnly;
        public ObservableCollection<MixingTrack> audioMixerMixingTracks;

        /// <summary>
        /// Separate output-route lists are kept for the MIX_2_0 and MIX_1 mixes.
        /// </summary>
        public List<OutputChannelRoute> audioMixerMIX_2_0_OutputChannelRoutes;
        public List<OutputChannelRoute> audioMixerMIX_1_OutputChannelRoutes;

        public ObservableCollection<MixingProfilePreset> audioMixerMixingProfilePreset;
        public int audioMixerMixedChannelsCount;
        #endregion

        #region Audio routing settings
        public bool useAudioSourceFromInput;
        public int audioRoutingAudioInputChannelsCount;
        public ObservableCollection<AXPlayerWrapper.Channel> audioRoutingAudioChannels;
        #endregion

        #region Audio Extraction settings (embedded audio source : none)
        public AXPlayerWrapper.AudioTracksInfo audioTracksInfo;
        public AXPlayerWrapper.TimecodeTracksInfo timecodeTracksInfo;
        #endregion
        #region Live image and text overlay
        public int fieldNo;
        public bool IsImageOrTextOverlayDisabledByPermission { get; set; }

        public ScreenOverlayState screenOverlay;

        #endregion

        #region App settings
        public AppSettingsData appSettings;
        #endregion

        #region LoudnessMonitor
        public AppSettings.LoudnessMonitor loudnessMonitorSettings;
        /// <summary>
        /// One current loudness profile is held here, beside the loudnessProfiles list and the per
        /// Dialogue Intelligence mode list near the end.
        /// </summary>
        public AXPlayerWrapper.LoudnessProfile loudnessProfile;
        public ExObservableCollection<LoudnessMonitor.SeriesConfig> loudnessSeriesConfig;
        public AXPlayerWrapper.LoudnessData liveLoudnessData;

        /// <summary>
        /// Nullable so an absent dial norm is told apart from a value of zero.
        /// </summary>
        public int? dialNorm;
        public AXPlayerWrapper.LoudnessDecoderType loudnessDecoderType;
        public bool audioLoudnessSourceFromInput;
        public List<AXPlayerWrapper.LoudnessChannelMappingDataOnly> loudnessChannelMapping;
        public AXPlayerController.AudioSource audioLoudnessMonitorAudioSource;
        #endregion

        #region Audio Phase Meter
        public bool audioPhaseMeterShowDBScale;
        #endregion

        #region Live Streams
        public ExObservableCollection<AppSettings.StreamsPlayback.ReadStreamConfig> systemReadStreamConfigs { get; set; }
        public bool useCustomReadStreamConfigOnly { get; set; }
        #endregion

        #region Others
        public SettingsForIrisAnywhereWebClient settingsForWebClient;
        /// <summary>
        /// Qualified as Timeline.Timeline because Timeline names an imported namespace as well as
        /// the type; Playlist.Playlist below is written the same way.
        /// </summary>
        public Timeline.Timeline timelineData;
        public TimecodeData startTimecode;
        public bool isDropFrame;
        /// <summary>
        /// ShortcutKeyMappingsData.Create returns null for a missing profile or one without
        /// mappings, so code that fills this from it must allow null.
        /// </summary>
        public ShortcutKeyMappingsData shortcutKeysMappings;
        public CommandsData commandsData;
        /// <summary>
        /// Uses the same FeaturesMgr.Feature enum that ShortcutKeyMappingsData.Create checks for
        /// Timeline.
        /// </summary>
        public List<FeaturesMgr.Feature> featureFlags;
        public AssetMetadataValidationForIrisCloudHelper.AssetMetadataValidation assetMetadataValidation;
        public AXPlayerControllerService.OpenAssetLoadingStatus openAssetLoadingStatus;
        #endregion

        /// <summary>
        /// Groups QC report data: the entries to generate and a flag for when all of it is ready.
        /// </summary>
        public class Project
        {
            public List<ReportEntry> generateQCReportEntries;
            public bool qcReportAllDataIsReady;
        }
        public Project projectSettings;

        #region Workspace Panel related settings/data
        /// <summary>
        /// Groups workspace panel data: colour code descriptions in a nested settings class, plus
        /// the node details.
        /// </summary>
        public class Workspace
        {
            public class cWorkspaceSettings
            {
                public List<MainPlayer.Data.WorkspaceDetails.Settings.ColorCode> colorCodesDescriptions;
            }
            public cWorkspaceSettings WorkspaceSettings;
            public WorkspaceDetails.IANodeDetails WorkspaceDetails;
        }
        public Workspace currentWorkspace;
        #endregion

        #region Dolby Vision
        /// <summary>
        /// Dolby Vision state is spread over three members, the stream data, this flag's neighbour
        /// and the dolbyVision selection further down, each set on its own.
        /// </summary>
        public DolbyVisionStreamData dolbyVisionStream;
        public bool isDolbyVisionStream;
        #endregion

        #region Annotation related
        public long annotationIDAtCurrentPos;
        public bool standardAnnotationsAtSamePosition;
        public IAProjectDetails currentProject;
        public long selectedAnnotationID;
        public long selectedDataDetectionID;
        /// <summary>
        /// Written as Markers.Marker to pick the WebSocket.Data.Markers type, since the Timeline
        /// namespace, which also has a Marker, is imported too.
        /// </summary>
        public List<Markers.Marker> markers { get; set; }
        public Dictionary<string, string> IMFMarkerLabelDescription { get; set; }
        public bool showPriorityNumbers;
        public bool showAnnotationMarkers;
        public bool allowImportAnnotationsWithIdenticalTiming;
        public Subtitles.E_CCTYPES liveTerminalCaptionsType;
        public bool notificationIsAvailable;
        #endregion

        #region Other stuffs
        /// <summary>
        /// Starts empty rather than null, so readers can enumerate it even when no panels were
        /// added.
        /// </summary>
        public List<ToolPanelState> toolPanels = new List<ToolPanelState>();

        /// <summary>
        /// These per-tool settings objects sit beside the flat scope and meter fields above.
        /// </summary>
        public VideoToolbarSettingsData videoToolbarSettings;
        public WaveformsSettingsData waveformsSettings;
        public VectorscopeSettingsData vectorscopeSettings;
        public SpectrascopeSettingsData spectrascopeSettings;
        public AudioMeterSettingsData audioMeterSettings;
        public AudioRoutingSettingsData audioRoutingSettings;
        public AudioWaveformsSettingsData audioWaveformsSettings;
        public LoudnessSettingsData loudnessSettings;

        public TimelineSettingsData timelineSettings;
        public Int64 firstFrameNumberForDisplay;
        #endregion

        /// <summary>
        /// A network stream opened as an asset is carried as its own AssetPackage, together with
        /// the last URL used.
        /// </summary>
        public AssetPackage newAssetPackageFromNetworkStream { get; set; }
        public string lastOpenNetworkStreamUrl { get; set; }
        public OpenFileDialogSettings openFileDialogSettings { get; set; }

        /// <summary>
        /// Five independent flags for loading options: embedded audio, subtitle pre-processing,
        /// deep scan and auto-loading external subtitle files.
        /// </summary>
        public class OpenFileDialogSettings
        {
            public bool enableEmbeddedAudio { get; set; }
            public bool enableSubtitlePreProcessing { get; set; }
            public bool enableSubtitlePreProcessingForVideoSourceFile { get; set; }
            public bool enableSubtitlesDeepScan { get; set; }
            public bool enableAutoLoadExternalSubtitleFiles { get; set; }
        }

        public AXPlayerWrapper.DisplaySize displaySize { get; set; }

        public int audioInputChannelMax;
        public int audioOutputChannelMax;
        public List<string> fontNames;
        public AudioLoudnessData audioLoudness;
        public LiveLoudnessStateData liveLoudnessState;

        public QCResultManager.QCResult_Settings qcResultSettings;

        /// <summary>
        /// Audio language detection carries a nullable install state, the current state, model
        /// names with a default, and flags. The text members below mirror the install state and
        /// flag for external subtitles.
        /// </summary>
        public LanguageDetectionAPIInstalledState.StateCode? languageDetectionAPIInstalledState;
        public AXPlayerWrapper.LanguageDetectionState languageDetectionState;
        public List<string> languageDetectionModelNames;
        public string languageDetectionDefaultModelName;
        public bool enableLanguageDetect;
        public bool enableAudioTrackLoudnessMeasurement;

        public LanguageDetectionAPIInstalledState.StateCode? textLanguageDetectionAPIInstalledState;
        /// <summary>
        /// Holds one state per external subtitle file, with a separate flag for when all of them
        /// have completed.
        /// </summary>
        public List<AXPlayerController.ExternalSubtitlesLanguageDetectionState> externalSubtitlesLanguageDetectionStates;
        public bool enableTextLanguageDetect;
        public bool isExternalSubtitlesLanguageDetectionAllCompleted;

        public WorkspaceMode assetPackageViewMode { get; set; }

        /// <summary>
        /// Each scroll axis has both an info object and a plain int position.
        /// </summary>
        public AXPlayerWrapper.AudioWaveformScrollInfo audioWaveformVertScrollInfo;
        public AXPlayerWrapper.AudioWaveformScrollInfo audioWaveformHorzScrollInfo;
        public int audioWaveformVertScrollPos;
        public int audioWaveformHorzScrollPos;
        public Playlist.Playlist playlist;
        public bool audioWaveformLoadingData;
        /// <summary>
        /// Current and default streaming resolutions, both nullable so either can be unset.
        /// </summary>
        public StreamingResolution? IAStreamingResolution;
        public StreamingResolution? IAStreamingResolutionDefault;

        /// <summary>
        /// Groups HDR data: a list pairing each PQ colour primary type with its primaries, plus the
        /// mode applied.
        /// </summary>
        public class HDR
        {
            public class HDR_PQ_Setting_ColorPrimaries_Entry
            {
                public AXPlayerWrapper.HDR_PQ_Setting_ColorPrimaryType type;
                public AXPlayerWrapper.HDR_PQ_Setting_ColorPrimaries colorPrimaries;
            }
            public IEnumerable<HDR_PQ_Setting_ColorPrimaries_Entry> HDR_PQ_Setting_ColorPrimaries_List;
            public AXPlayerWrapper.HDRMode applyMode;
        }

        public HDR hdr;

        public class DolbyVision
        {
            /// <summary>
            /// Nullable, so no selected target display is null rather than ID 0.
            /// </summary>
            public int? SelectedTargetDisplayID; //IDs are 0,1,Custom
        }

        public DolbyVision dolbyVision;


        /// <summary>
        /// Pairs a Dialogue Intelligence loudness mode with the profile used for it.
        /// </summary>
        public class LoudnessProfileForDolbyDialogueIntelligence
        {
            public AXPlayerWrapper.DolbyDialogueIntelligenceLoudnessMode mode { get; set; }
            public AXPlayerWrapper.LoudnessProfile loudnessProfile { get; set; }
        }

        public List<LoudnessProfileForDolbyDialogueIntelligence> loudnessProfilesForDolbyDialogueIntelligence;

        public List<AXPlayerWrapper.LoudnessProfile> loudnessProfiles;

        public AssetMetadata_Audio_ExtraMetadata assetMetadataAudioExtraMetadata;
    }
}
