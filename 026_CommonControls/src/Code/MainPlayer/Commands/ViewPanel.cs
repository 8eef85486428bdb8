/*
 * Defines a set of WPF routed UI commands that show, hide or toggle the main player's tool panels,
 * and binds each command to its Executed and CanExecute handlers. Each static cmd_ command is
 * passed through CmdCopy in the constructor, and the result is stored in an instance property.
 * InitCommandBinding then binds those instance properties, so it must run after construction.
 * CanExecute handlers combine FeaturesMgr feature switches, LicenseMgr flags or worklist state,
 * and most Executed handlers check the feature switch again before asking the MainDockingManager
 * singleton to toggle a panel by PanelID. A few commands instead change StateSettings values or
 * call the AXPlayerController passed in, and the live DVB viewer panel is created on first use and
 * afterwards shown or hidden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using CommonClass.Applications;
using CommonControls.resources;
using CommonControls.Code.MainPlayer.Applications;
using IXVELIO.ProgramPattern;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Dialog.Subtitles;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Controls.MainPlayer.Dialog;

namespace CommonControls.Code.MainPlayer.Commands
{
    /// <summary>
    /// Holds one instance command property per static cmd_ field and raises PropertyChanged when
    /// any of those properties is given a different command object, so anything bound to a property
    /// picks up the replacement. It overrides CommandBase's InitCommandBinding and
    /// GetShortcutKeysEditableCommands, which are the two ways the rest of the program reaches
    /// these commands.
    /// </summary>
    public class ViewPanel : CommandBase, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Controller given to the constructor. Only the subtitle-file, toggle-all-subtitle,
        /// toggle-all-terminal-viewer and show/hide-all messaging and Curio handlers use it, and
        /// they dereference it without a null check. The show-all and hide-all subtitle handlers
        /// call AXPlayerController.Instance() instead of reading this field.
        /// </summary>
        AXPlayerController axPlayerController;

        /// <summary>
        /// Backing fields for the instance command properties. The constructor fills them,
        /// InitCommandBinding binds them, and TerminalLiveSubtitleViewerCmd_Executed compares
        /// e.Command against the terminal ones by reference. They must therefore hold the same
        /// objects that were bound, or the comparison finds no match.
        /// </summary>
        RoutedUICommand loadSubtitleFile;
        RoutedUICommand audioLevelMeters;
        RoutedUICommand audioRouting;
        RoutedUICommand loudnessMonitor;
        RoutedUICommand audioMixer;
        RoutedUICommand subtitlesViewer;
        RoutedUICommand annotationsToolbox;
        RoutedUICommand instantMessaging;
        RoutedUICommand generalInstantMessaging;
        RoutedUICommand vectorScope;
        RoutedUICommand spectraScope;
        RoutedUICommand waveforms_Viewer;
        RoutedUICommand assetMetaData;
        RoutedUICommand assetMetadata_CompareSource;
        RoutedUICommand statusPanel;
        RoutedUICommand reportViewer;
        RoutedUICommand tachyonWormhole;
        RoutedUICommand audioPhaseMeter;
        RoutedUICommand audioWaveforms;
        RoutedUICommand playlist;
        RoutedUICommand timeline;
        RoutedUICommand timelineForFileDifference;
        RoutedUICommand documentViewer;
        RoutedUICommand manageWorkspace;
        RoutedUICommand dorsaDexFarm;
        RoutedUICommand nameDropper;
        RoutedUICommand curioSearcher;
        RoutedUICommand curioSpeechToText;
        RoutedUICommand curioCaptions;
        RoutedUICommand curioTagsAndDescriptions;
        RoutedUICommand curioOCR;
        RoutedUICommand showAllSubtitlesViewer;
        RoutedUICommand hideAllSubtitlesViewer;
        RoutedUICommand toggleAllSubtitlesViewer;
        RoutedUICommand showHideAllMessagingWindow;
        RoutedUICommand showHideAllCurioWindow;
        RoutedUICommand annotationsToolboxSetDockPosition;
        RoutedUICommand terminalLiveSubtitleViewerCC1Cmd;
        RoutedUICommand terminalLiveSubtitleViewerCC2Cmd;
        RoutedUICommand terminalLiveSubtitleViewerCC3Cmd;
        RoutedUICommand terminalLiveSubtitleViewerCC4Cmd;
        RoutedUICommand terminalLiveSubtitleViewerS1Cmd;
        RoutedUICommand terminalLiveSubtitleViewerS2Cmd;
        RoutedUICommand terminalLiveSubtitleViewerS3Cmd;
        RoutedUICommand terminalLiveSubtitleViewerS4Cmd;
        RoutedUICommand terminalLiveSubtitleViewerS5Cmd;
        RoutedUICommand terminalLiveSubtitleViewerS6Cmd;
        RoutedUICommand terminalLiveSubtitleViewerXDSCmd;
        RoutedUICommand terminalLiveSubtitleViewerDVBCmd;
        RoutedUICommand toggleAllTerminalLiveSubtitleViewers;
        RoutedUICommand projectWorklist;
        RoutedUICommand loggingViewer;
        RoutedUICommand comparison_CompareSource;
        RoutedUICommand comparison_CompareResult;

        /// <summary>
        /// Stores the controller, then builds every instance command from its static counterpart.
        /// Nothing here registers bindings: InitCommandBinding must be called separately once these
        /// properties are set.
        /// </summary>
        public ViewPanel(AXPlayerController inAXPlayerController)
        {
            // Stored before anything else. A null controller is accepted here and only fails
            // later, when a handler that dereferences it runs.
            axPlayerController = inAXPlayerController;

            // Each assignment goes through the property setter, so it would raise PropertyChanged.
            // No listener can have subscribed yet, so the initial values are never reported. Code
            // that attaches to PropertyChanged later sees only replacements made after
            // construction.
            this.LoadSubtitleFile  = CmdCopy(cmd_LoadSubtitleFile);
            this.AudioLevelMeters  = CmdCopy(cmd_AudioLevelMeters);
            this.AudioRouting      = CmdCopy(cmd_AudioRouting);
            this.LoudnessMonitor   = CmdCopy(cmd_LoudnessMonitor);
            this.AudioMixer        = CmdCopy(cmd_AudioMixer);
            this.SubtitlesViewer = CmdCopy(cmd_SubtitlesViewer);
            this.AnnotationsToolbox = CmdCopy(cmd_AnnotationsToolbox);
            this.InstantMessaging = CmdCopy(cmd_InstantMessaging);
            this.GeneralInstantMessaging = CmdCopy(cmd_GeneralInstantMessaging);
            this.VectorScope = CmdCopy(cmd_VectorScopeViewer);
            this.SpectraScope = CmdCopy(cmd_SpectraScopeViewer);
            this.Waveforms = CmdCopy(cmd_WaveformsViewer);
            this.AssetMetadata = CmdCopy(cmd_AssetMetadata);
            this.AssetMetadata_CompareSource = CmdCopy(cmd_AssetMetadata_CompareSource);
            this.StatusPanel = CmdCopy(cmd_StatusPanel);
            this.ReportViewer = CmdCopy(cmd_ReportViewer);
            this.TachyonWormhole = CmdCopy(cmd_TachyonWormhole);
            this.AudioPhaseMeter = CmdCopy(cmd_AudioPhaseMeter);
            this.AudioWaveforms = CmdCopy(cmd_AudioWaveforms);
            this.Playlist = CmdCopy(cmd_Playlist);
            this.Timeline = CmdCopy(cmd_Timeline);
            this.TimelineForFileDifference = CmdCopy(cmd_TimelineForFileDifference);
            this.DocumentViewer = CmdCopy(cmd_DocumentViewer);
            this.ManageWorkspace = CmdCopy(cmd_ManageWorkspace);
            this.DorsaDexFarm = CmdCopy(cmd_DorsaDexFarm);
            this.CurioSearcher = CmdCopy(cmd_CurioSearcher);
            this.CurioSpeechToText = CmdCopy(cmd_CurioSpeechToText);
            this.CurioCaptions = CmdCopy(cmd_CurioCaptions);
            this.CurioTagsAndDescriptions = CmdCopy(cmd_CurioTagsAndDescriptions);
            this.CurioOCR = CmdCopy(cmd_CurioOCR);
            this.NameDropper = CmdCopy(cmd_NameDropper);
            this.ShowAllSubtitlesViewer = CmdCopy(cmd_ShowAllSubtitlesViewer);
            this.HideAllSubtitlesViewer = CmdCopy(cmd_HideAllSubtitlesViewer);
            this.ToggleAllSubtitlesViewer = CmdCopy(cmd_ToggleAllSubtitlesViewer);
            this.ShowHideAllMessagingWindow = CmdCopy(cmd_ShowHideAllMessagingWindow);
            this.ShowHideAllCurioWindow = CmdCopy(cmd_ShowHideAllCurioWindow);
            this.AnnotationsToolboxSetDockPosition = CmdCopy(cmd_AnnotationsToolboxSetDockPosition);

            // The twelve terminal viewer commands share one Executed and one CanExecute handler.
            // The Executed handler tells them apart by comparing e.Command to these stored
            // objects, so a later replacement through a setter also changes what the handler
            // matches against.
            this.TerminalLiveSubtitleViewerCC1Cmd = CmdCopy(cmd_TerminalLiveSubtitleViewerCC1);
            this.TerminalLiveSubtitleViewerCC2Cmd = CmdCopy(cmd_TerminalLiveSubtitleViewerCC2);
            this.TerminalLiveSubtitleViewerCC3Cmd = CmdCopy(cmd_TerminalLiveSubtitleViewerCC3);
            this.TerminalLiveSubtitleViewerCC4Cmd = CmdCopy(cmd_TerminalLiveSubtitleViewerCC4);
            this.TerminalLiveSubtitleViewerS1Cmd = CmdCopy(cmd_TerminalLiveSubtitleViewerS1);
            this.TerminalLiveSubtitleViewerS2Cmd = CmdCopy(cmd_TerminalLiveSubtitleViewerS2);
            this.TerminalLiveSubtitleViewerS3Cmd = CmdCopy(cmd_TerminalLiveSubtitleViewerS3);
            this.TerminalLiveSubtitleViewerS4Cmd = CmdCopy(cmd_TerminalLiveSubtitleViewerS4);
            this.TerminalLiveSubtitleViewerS5Cmd = CmdCopy(cmd_TerminalLiveSubtitleViewerS5);
            this.TerminalLiveSubtitleViewerS6Cmd = CmdCopy(cmd_TerminalLiveSubtitleViewerS6);
            this.TerminalLiveSubtitleViewerXDSCmd = CmdCopy(cmd_TerminalLiveSubtitleViewerXDS);
            this.TerminalLiveSubtitleViewerDVBCmd = CmdCopy(cmd_TerminalLiveSubtitleViewerDVB);
            this.ToggleAllTerminalLiveSubtitleViewers = CmdCopy(cmd_ToggleAllTerminalLiveSubtitleViewers);

            // These last four have their own handlers. Comparison_CompareSource and
            // Comparison_CompareResult share the ePluginComparison feature switch with
            // AssetMetadata_CompareSource and TimelineForFileDifference.
            this.ProjectWorklist = CmdCopy(cmd_ProjectWorklist);
            this.LoggingViewer = CmdCopy(cmd_LoggingViewer);
            this.Comparison_CompareSource = CmdCopy(cmd_Comparison_CompareSource);
            this.Comparison_CompareResult = CmdCopy(cmd_Comparison_CompareResult);
        }

        #region RoutedUICommand Declarations

        /// <summary>
        /// Uses a literal display text and no input gesture. It has no CommandFullName attribute
        /// and is not among the commands GetShortcutKeysEditableCommands returns.
        /// </summary>
        public static readonly RoutedUICommand cmd_LoadSubtitleFile =
            new RoutedUICommand("Load Subtitle File", "LoadSubtitleFile", typeof(ViewPanel));
        /// <summary>
        /// Command properties follow one setter pattern. The static Equals returns early when the
        /// same object is assigned again (RoutedUICommand compares by reference), so
        /// PropertyChanged fires only for a real replacement. The string passed is the property's
        /// own name, which is what data bindings match on.
        /// </summary>
        public RoutedUICommand LoadSubtitleFile
        {
            get { return loadSubtitleFile; }
            set { if (Equals(loadSubtitleFile, value)) return; loadSubtitleFile = value; OnPropertyChanged("LoadSubtitleFile"); }
        }

        /// <summary>
        /// Display text comes from the Strings resources. The single gesture is F2 with no modifier
        /// keys, so plain F2 triggers this command wherever the binding is in scope.
        /// </summary>
        public static readonly RoutedUICommand cmd_AudioLevelMeters =
            new RoutedUICommand(Strings.WindowTitle_AudioMeter, "AudioLevelMeters", typeof(ViewPanel),
                                new InputGestureCollection(new List<InputGesture>
                {
                    new KeyGesture(Key.F2, ModifierKeys.None),
                }));

        /// <summary>
        /// Pairs the command with a Strings resource key. This property also appears in the
        /// shortcut-editable list when eLevelMetersViewer is on.
        /// </summary>
        [CommandFullName("CommandFullName_ViewPanel_AudioLevelMeters", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand AudioLevelMeters
        {
            get { return audioLevelMeters; }
            set { if (Equals(audioLevelMeters, value)) return; audioLevelMeters = value; OnPropertyChanged("AudioLevelMeters"); }
        }

        /// <summary>
        /// Plain F3 with no modifiers is the default gesture; the display text is localized through
        /// Strings.
        /// </summary>
        public static readonly RoutedUICommand cmd_AudioRouting =
            new RoutedUICommand(Strings.WindowTitle_AudioRouting, "AudioRouting", typeof(ViewPanel),
                                new InputGestureCollection(new List<InputGesture>
                    {
                        new KeyGesture(Key.F3, ModifierKeys.None),
                    }));

        /// <summary>
        /// Listed as shortcut-editable when eAudioRouting is enabled, and carries its resource key
        /// through the attribute.
        /// </summary>
        [CommandFullName("CommandFullName_ViewPanel_AudioRouting", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand AudioRouting
        {
            get { return audioRouting; }
            set { if (Equals(audioRouting, value)) return; audioRouting = value; OnPropertyChanged("AudioRouting"); }
        }

        /// <summary>
        /// Literal display text with a default F5 gesture, no modifier keys.
        /// </summary>
        public static readonly RoutedUICommand cmd_SubtitlesViewer =
            new RoutedUICommand("Captions/Subtitles Viewer", "SubtitlesViewer", typeof(ViewPanel),
                                new InputGestureCollection(new List<InputGesture>
                    {
                        new KeyGesture(Key.F5, ModifierKeys.None),
                    }));

        public RoutedUICommand SubtitlesViewer
        {
            get { return subtitlesViewer; }
            set { if (Equals(subtitlesViewer, value)) return; subtitlesViewer = value; OnPropertyChanged("SubtitlesViewer"); }
        }

        /// <summary>
        /// Localized text and no default gesture. Its instance property is returned by
        /// GetShortcutKeysEditableCommands regardless of feature switches.
        /// </summary>
        public static readonly RoutedUICommand cmd_AnnotationsToolbox =
            new RoutedUICommand(Strings.AnnotationsToolbox, "AnnotationsToolbox", typeof(ViewPanel));

        /// <summary>
        /// Availability comes from the eAnnotations_Creation license flag. Executing it flips a
        /// settings flag instead of toggling a docking panel.
        /// </summary>
        [CommandFullName("CommandFullName_ViewPanel_AnnotationsToolbox", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand AnnotationsToolbox
        {
            get { return annotationsToolbox; }
            set { if (Equals(annotationsToolbox, value)) return; annotationsToolbox = value; OnPropertyChanged("AnnotationsToolbox"); }
        }

        /// <summary>
        /// Literal display text. The Name "InstantMessaging" is kept as the identifier even though
        /// the text shows "Annotation Messages".
        /// </summary>
        public static readonly RoutedUICommand cmd_InstantMessaging =
            new RoutedUICommand("Annotation Messages", "InstantMessaging", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_InstantMessaging", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand InstantMessaging
        {
            get { return instantMessaging; }
            set { if (Equals(instantMessaging, value)) return; instantMessaging = value; OnPropertyChanged("InstantMessaging"); }
        }

        /// <summary>
        /// Literal text; its Name is "GeneralInstantMessaging". It is offered for shortcut editing
        /// only together with InstantMessaging, under eAnnotations.
        /// </summary>
        public static readonly RoutedUICommand cmd_GeneralInstantMessaging =
            new RoutedUICommand("Message Board", "GeneralInstantMessaging", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_GeneralInstantMessaging", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand GeneralInstantMessaging
        {
            get { return generalInstantMessaging; }
            set { if (Equals(generalInstantMessaging, value)) return; generalInstantMessaging = value; OnPropertyChanged("GeneralInstantMessaging"); }
        }

        /// <summary>
        /// The field is cmd_VectorScopeViewer and the property is VectorScope, but the command's
        /// Name is "Vectorscope". Anything looking the command up by Name must use that exact
        /// string.
        /// </summary>
        public static readonly RoutedUICommand cmd_VectorScopeViewer =
            new RoutedUICommand(Strings.WindowTitle_Vectorscope, "Vectorscope", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_VectorScope", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand VectorScope
        {
            get { return vectorScope; }
            set { if (Equals(vectorScope, value)) return; vectorScope = value; OnPropertyChanged("VectorScope"); }
        }

        /// <summary>
        /// As with the vectorscope, the Name is "Spectrascope", which matches neither the field nor
        /// the property spelling.
        /// </summary>
        public static readonly RoutedUICommand cmd_SpectraScopeViewer =
            new RoutedUICommand(Strings.WindowTitle_Spectrascope, "Spectrascope", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_SpectraScope", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand SpectraScope
        {
            get { return spectraScope; }
            set { if (Equals(spectraScope, value)) return; spectraScope = value; OnPropertyChanged("SpectraScope"); }
        }

        /// <summary>
        /// Name "Waveforms", field cmd_WaveformsViewer, backing field waveforms_Viewer, property
        /// Waveforms: four spellings for one command.
        /// </summary>
        public static readonly RoutedUICommand cmd_WaveformsViewer =
            new RoutedUICommand(Strings.WindowTitle_Waveforms, "Waveforms", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_Waveforms", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand Waveforms
        {
            get { return waveforms_Viewer; }
            set { if (Equals(waveforms_Viewer, value)) return; waveforms_Viewer = value; OnPropertyChanged("Waveforms"); }
        }

        /// <summary>
        /// Its Executed and CanExecute handlers check eMetadataView; the CanExecute handler also
        /// checks the matching license flag.
        /// </summary>
        public static readonly RoutedUICommand cmd_AssetMetadata =
            new RoutedUICommand(Strings.WindowTitle_AssetMetadata, "AssetMetadata", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_AssetMetadata", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand AssetMetadata
        {
            get { return assetMetaData; }
            set { if (Equals(assetMetaData, value)) return; assetMetaData = value; OnPropertyChanged("AssetMetadata"); }
        }

        /// <summary>
        /// Gated by ePluginComparison rather than eMetadataView, grouping it with the comparison
        /// commands.
        /// </summary>
        public static readonly RoutedUICommand cmd_AssetMetadata_CompareSource =
            new RoutedUICommand(Strings.WindowTitle_AssetMetadata_CompareSource, "AssetMetadata_CompareSource", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_AssetMetadata_CompareSource", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand AssetMetadata_CompareSource
        {
            get { return assetMetadata_CompareSource; }
            set { if (Equals(assetMetadata_CompareSource, value)) return; assetMetadata_CompareSource = value; OnPropertyChanged("AssetMetadata_CompareSource"); }
        }

        /// <summary>
        /// Bound without a CanExecute handler, so only the feature check inside
        /// StatusPanel_Executed limits what it does.
        /// </summary>
        public static readonly RoutedUICommand cmd_StatusPanel =
            new RoutedUICommand(Strings.WindowTitle_StatusPanel, "StatusPanel", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_StatusPanel", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand StatusPanel
        {
            get { return statusPanel; }
            set { if (Equals(statusPanel, value)) return; statusPanel = value; OnPropertyChanged("StatusPanel"); }
        }

        /// <summary>
        /// Literal display text. Like StatusPanel, it is bound with an Executed handler only.
        /// </summary>
        public static readonly RoutedUICommand cmd_ReportViewer =
           new RoutedUICommand("Report Viewer", "ReportViewer", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_ReportViewer", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand ReportViewer
        {
            get { return reportViewer; }
            set { if (Equals(reportViewer, value)) return; reportViewer = value; OnPropertyChanged("ReportViewer"); }
        }

        /// <summary>
        /// Literal display text. Its CanExecute handler always reports false.
        /// </summary>
        public static readonly RoutedUICommand cmd_TachyonWormhole =
           new RoutedUICommand("Wohler Tachyon Wormhole", "TachyonWormhole", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_TachyonWormhole", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand TachyonWormhole
        {
            get { return tachyonWormhole; }
            set { if (Equals(tachyonWormhole, value)) return; tachyonWormhole = value; OnPropertyChanged("TachyonWormhole"); }
        }

        /// <summary>
        /// Feature switch ePhaseMeter and license flag ePhaseMeter must both hold for CanExecute to
        /// report true.
        /// </summary>
        public static readonly RoutedUICommand cmd_AudioPhaseMeter =
            new RoutedUICommand(Strings.WindowTitle_AudioPhaseMeter, "AudioPhaseMeter", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_AudioPhaseMeter", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand AudioPhaseMeter
        {
            get { return audioPhaseMeter; }
            set { if (Equals(audioPhaseMeter, value)) return; audioPhaseMeter = value; OnPropertyChanged("AudioPhaseMeter"); }
        }

        /// <summary>
        /// CanExecute checks only the eAudioWaveform license flag, while the Executed handler
        /// checks only the eAudioWaveform feature switch.
        /// </summary>
        public static readonly RoutedUICommand cmd_AudioWaveforms =
            new RoutedUICommand(Strings.WindowTitle_AudioWaveforms, "AudioWaveforms", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_AudioWaveforms", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand AudioWaveforms
        {
            get { return audioWaveforms; }
            set { if (Equals(audioWaveforms, value)) return; audioWaveforms = value; OnPropertyChanged("AudioWaveforms"); }
        }

        /// <summary>
        /// Both the eLoudnessMonitor feature switch and the license flag gate this command.
        /// </summary>
        public static readonly RoutedUICommand cmd_LoudnessMonitor =
            new RoutedUICommand(Strings.WindowTitle_LoudnessMonitor, "LoudnessMonitor", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_LoudnessMonitor", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand LoudnessMonitor
        {
            get { return loudnessMonitor; }
            set { if (Equals(loudnessMonitor, value)) return; loudnessMonitor = value; OnPropertyChanged("LoudnessMonitor"); }
        }

        /// <summary>
        /// Gated only by the eAudioMixer feature switch; no license flag is consulted.
        /// </summary>
        public static readonly RoutedUICommand cmd_AudioMixer =
            new RoutedUICommand(Strings.WindowTitle_AudioMixer, "AudioMixer", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_AudioMixer", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand AudioMixer
        {
            get { return audioMixer; }
            set { if (Equals(audioMixer, value)) return; audioMixer = value; OnPropertyChanged("AudioMixer"); }
        }

        /// <summary>
        /// CanExecute checks only the ePlaylist license flag, while Executed and the shortcut list
        /// check the ePlaylist feature switch.
        /// </summary>
        public static readonly RoutedUICommand cmd_Playlist =
            new RoutedUICommand(Strings.WindowTitle_Playlist, "Playlist", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_Playlist", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand Playlist
        {
            get { return playlist; }
            set { if (Equals(playlist, value)) return; playlist = value; OnPropertyChanged("Playlist"); }
        }

        /// <summary>
        /// Gated by eTimelineAnalysis in CanExecute, in Executed and in the shortcut-editable list.
        /// </summary>
        public static readonly RoutedUICommand cmd_Timeline =
            new RoutedUICommand(Strings.WindowTitle_Timeline, "Timeline", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_Timeline", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand Timeline
        {
            get { return timeline; }
            set { if (Equals(timeline, value)) return; timeline = value; OnPropertyChanged("Timeline"); }
        }

        /// <summary>
        /// Display text comes from WindowTitle_TimelineForAnalyzedResults. The Name is "Analyzed
        /// Results Timeline", with spaces, unlike every other Name in this class. Gating uses
        /// ePluginComparison.
        /// </summary>
        public static readonly RoutedUICommand cmd_TimelineForFileDifference =
            new RoutedUICommand(Strings.WindowTitle_TimelineForAnalyzedResults, "Analyzed Results Timeline", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_TimelineForFileDifference", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand TimelineForFileDifference
        {
            get { return timelineForFileDifference; }
            set { if (Equals(timelineForFileDifference, value)) return; timelineForFileDifference = value; OnPropertyChanged("TimelineForFileDifference"); }
        }

        /// <summary>
        /// Always executable and always in the shortcut-editable list; no feature or license check
        /// applies.
        /// </summary>
        public static readonly RoutedUICommand cmd_DocumentViewer =
            new RoutedUICommand(Strings.WindowTitle_DocumentViewer, "DocumentViewer", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_DocumentViewer", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand DocumentViewer
        {
            get { return documentViewer; }
            set { if (Equals(documentViewer, value)) return; documentViewer = value; OnPropertyChanged("DocumentViewer"); }
        }

        /// <summary>
        /// Always executable; its handler toggles the ManageWorkspace panel directly.
        /// </summary>
        public static readonly RoutedUICommand cmd_ManageWorkspace =
            new RoutedUICommand(Strings.WindowTitle_ManageWorkspace, "ManageWorkspace", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_ManageWorkspace", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand ManageWorkspace
        {
            get { return manageWorkspace; }
            set { if (Equals(manageWorkspace, value)) return; manageWorkspace = value; OnPropertyChanged("ManageWorkspace"); }
        }

        /// <summary>
        /// Literal display text. Its CanExecute handler always reports false.
        /// </summary>
        public static readonly RoutedUICommand cmd_DorsaDexFarm =
            new RoutedUICommand("DorsaDex MetaFarm", "DorsaDexFarm", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_DorsaDexFarm", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand DorsaDexFarm
        {
            get { return dorsaDexFarm; }
            set { if (Equals(dorsaDexFarm, value)) return; dorsaDexFarm = value; OnPropertyChanged("DorsaDexFarm"); }
        }

        /// <summary>
        /// CanExecute always reports true, while the Executed handler and the shortcut list require
        /// eNameDropper.
        /// </summary>
        public static readonly RoutedUICommand cmd_NameDropper =
            new RoutedUICommand(Strings.WindowTitle_NameDropper, "NameDropper", typeof(ViewPanel));

        [CommandFullName("CommandFullName_ViewPanel_NameDropper", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand NameDropper
        {
            get { return nameDropper; }
            set { if (Equals(nameDropper, value)) return; nameDropper = value; OnPropertyChanged("NameDropper"); }
        }

        /// <summary>
        /// First of five Curio commands, all gated by the single eCurio feature switch. Each has a
        /// short literal text, and the Names ("Search", "SpeechToText", "Captions",
        /// "TagsAndDescriptions", "OCR") drop the Curio prefix. None carries a CommandFullName
        /// attribute.
        /// </summary>
        public static readonly RoutedUICommand cmd_CurioSearcher =
            new RoutedUICommand("Search", "Search", typeof(ViewPanel));

        public RoutedUICommand CurioSearcher
        {
            get { return curioSearcher; }
            set { if (Equals(curioSearcher, value)) return; curioSearcher = value; OnPropertyChanged("CurioSearcher"); }
        }

        public static readonly RoutedUICommand cmd_CurioSpeechToText =
            new RoutedUICommand("Speech to text", "SpeechToText", typeof(ViewPanel));

        public RoutedUICommand CurioSpeechToText
        {
            get { return curioSpeechToText; }
            set { if (Equals(curioSpeechToText, value)) return; curioSpeechToText = value; OnPropertyChanged("CurioSpeechToText"); }
        }

        public static readonly RoutedUICommand cmd_CurioCaptions =
            new RoutedUICommand("Captions", "Captions", typeof(ViewPanel));

        public RoutedUICommand CurioCaptions
        {
            get { return curioCaptions; }
            set { if (Equals(curioCaptions, value)) return; curioCaptions = value; OnPropertyChanged("CurioCaptions"); }
        }

        public static readonly RoutedUICommand cmd_CurioTagsAndDescriptions =
            new RoutedUICommand("Tags and Descriptions", "TagsAndDescriptions", typeof(ViewPanel));

        public RoutedUICommand CurioTagsAndDescriptions
        {
            get { return curioTagsAndDescriptions; }
            set { if (Equals(curioTagsAndDescriptions, value)) return; curioTagsAndDescriptions = value; OnPropertyChanged("CurioTagsAndDescriptions"); }
        }

        public static readonly RoutedUICommand cmd_CurioOCR =
            new RoutedUICommand("OCR", "OCR", typeof(ViewPanel));

        public RoutedUICommand CurioOCR
        {
            get { return curioOCR; }
            set { if (Equals(curioOCR, value)) return; curioOCR = value; OnPropertyChanged("CurioOCR"); }
        }

        /// <summary>
        /// The show, hide and toggle-all subtitle commands take localized text and are always
        /// executable.
        /// </summary>
        public static readonly RoutedUICommand cmd_ShowAllSubtitlesViewer =
            new RoutedUICommand(Strings.ShowAllSubtitlesViewer, "ShowAllSubtitlesViewer", typeof(ViewPanel));

        public RoutedUICommand ShowAllSubtitlesViewer
        {
            get { return showAllSubtitlesViewer; }
            set { if (Equals(showAllSubtitlesViewer, value)) return; showAllSubtitlesViewer = value; OnPropertyChanged("ShowAllSubtitlesViewer"); }
        }

        public static readonly RoutedUICommand cmd_HideAllSubtitlesViewer =
            new RoutedUICommand(Strings.HideAllSubtitlesViewer, "HideAllSubtitlesViewer", typeof(ViewPanel));

        public RoutedUICommand HideAllSubtitlesViewer
        {
            get { return hideAllSubtitlesViewer; }
            set { if (Equals(hideAllSubtitlesViewer, value)) return; hideAllSubtitlesViewer = value; OnPropertyChanged("HideAllSubtitlesViewer"); }
        }

        public static readonly RoutedUICommand cmd_ToggleAllSubtitlesViewer =
            new RoutedUICommand(Strings.ToggleAllSubtitlesViewer, "ToggleAllSubtitlesViewer", typeof(ViewPanel));

        public RoutedUICommand ToggleAllSubtitlesViewer
        {
            get { return toggleAllSubtitlesViewer; }
            set { if (Equals(toggleAllSubtitlesViewer, value)) return; toggleAllSubtitlesViewer = value; OnPropertyChanged("ToggleAllSubtitlesViewer"); }
        }
        
        /// <summary>
        /// Toggles every messaging window through the controller instead of through a single
        /// PanelID.
        /// </summary>
        public static readonly RoutedUICommand cmd_ShowHideAllMessagingWindow =
            new RoutedUICommand(Strings.ShowHideAllMessagingWindow, "ShowHideAllMessagingWindow ", typeof(ViewPanel));

        public RoutedUICommand ShowHideAllMessagingWindow
        {
            get { return showHideAllMessagingWindow; }
            set { if (Equals(showHideAllMessagingWindow, value)) return; showHideAllMessagingWindow = value; OnPropertyChanged("ShowHideAllMessagingWindow"); }
        }

        /// <summary>
        /// Same scheme for the Curio windows: always executable, with the work delegated to
        /// AXPlayerController.ShowHideAllCurioWindow.
        /// </summary>
        public static readonly RoutedUICommand cmd_ShowHideAllCurioWindow =
            new RoutedUICommand(Strings.ShowHideAllCurioWindow, "ShowHideAllCurioWindow", typeof(ViewPanel));

        public RoutedUICommand ShowHideAllCurioWindow
        {
            get { return showHideAllCurioWindow; }
            set { if (Equals(showHideAllCurioWindow, value)) return; showHideAllCurioWindow = value; OnPropertyChanged("ShowHideAllCurioWindow"); }
        }

        /// <summary>
        /// Text and Name are the same literal. This command expects a Dock value as its parameter;
        /// see its Executed handler.
        /// </summary>
        public static readonly RoutedUICommand cmd_AnnotationsToolboxSetDockPosition =
            new RoutedUICommand("AnnotationsToolboxSetDockPosition", "AnnotationsToolboxSetDockPosition", typeof(ViewPanel));

        public RoutedUICommand AnnotationsToolboxSetDockPosition
        {
            get { return annotationsToolboxSetDockPosition; }
            set { if (Equals(annotationsToolboxSetDockPosition, value)) return; annotationsToolboxSetDockPosition = value; OnPropertyChanged("AnnotationsToolboxSetDockPosition"); }
        }

        /// <summary>
        /// First of the twelve terminal live subtitle viewer commands. Unlike the others in this
        /// class, each is registered with typeof(General) as owner type, and its Name repeats the
        /// field name including the cmd_ prefix.
        /// </summary>
        public static readonly RoutedUICommand cmd_TerminalLiveSubtitleViewerCC1 =
            new RoutedUICommand("Terminal Live Subtitle Viewer CC1...", "cmd_TerminalLiveSubtitleViewerCC1", typeof(General));

        public RoutedUICommand TerminalLiveSubtitleViewerCC1Cmd
        {
            get { return terminalLiveSubtitleViewerCC1Cmd; }
            set { if (Equals(terminalLiveSubtitleViewerCC1Cmd, value)) return; terminalLiveSubtitleViewerCC1Cmd = value; OnPropertyChanged("TerminalLiveSubtitleViewerCC1Cmd"); }
        }

        public static readonly RoutedUICommand cmd_TerminalLiveSubtitleViewerCC2 =
            new RoutedUICommand("Terminal Live Subtitle Viewer CC2...", "cmd_TerminalLiveSubtitleViewerCC2", typeof(General));

        public RoutedUICommand TerminalLiveSubtitleViewerCC2Cmd
        {
            get { return terminalLiveSubtitleViewerCC2Cmd; }
            set { if (Equals(terminalLiveSubtitleViewerCC2Cmd, value)) return; terminalLiveSubtitleViewerCC2Cmd = value; OnPropertyChanged("TerminalLiveSubtitleViewerCC2Cmd"); }
        }

        public static readonly RoutedUICommand cmd_TerminalLiveSubtitleViewerCC3 =
            new RoutedUICommand("Terminal Live Subtitle Viewer CC3...", "cmd_TerminalLiveSubtitleViewerCC3", typeof(General));

        public RoutedUICommand TerminalLiveSubtitleViewerCC3Cmd
        {
            get { return terminalLiveSubtitleViewerCC3Cmd; }
            set { if (Equals(terminalLiveSubtitleViewerCC3Cmd, value)) return; terminalLiveSubtitleViewerCC3Cmd = value; OnPropertyChanged("TerminalLiveSubtitleViewerCC3Cmd"); }
        }

        public static readonly RoutedUICommand cmd_TerminalLiveSubtitleViewerCC4 =
            new RoutedUICommand("Terminal Live Subtitle Viewer CC4...", "cmd_TerminalLiveSubtitleViewerCC4", typeof(General));

        public RoutedUICommand TerminalLiveSubtitleViewerCC4Cmd
        {
            get { return terminalLiveSubtitleViewerCC4Cmd; }
            set { if (Equals(terminalLiveSubtitleViewerCC4Cmd, value)) return; terminalLiveSubtitleViewerCC4Cmd = value; OnPropertyChanged("TerminalLiveSubtitleViewerCC4Cmd"); }
        }

        /// <summary>
        /// The S1 to S6 group follows the same shape as the CC group; each maps to a
        /// CaptionsTerminalWindowS panel in the shared handler.
        /// </summary>
        public static readonly RoutedUICommand cmd_TerminalLiveSubtitleViewerS1 =
            new RoutedUICommand("Terminal Live Subtitle Viewer S1...", "cmd_TerminalLiveSubtitleViewerS1", typeof(General));

        public RoutedUICommand TerminalLiveSubtitleViewerS1Cmd
        {
            get { return terminalLiveSubtitleViewerS1Cmd; }
            set { if (Equals(terminalLiveSubtitleViewerS1Cmd, value)) return; terminalLiveSubtitleViewerS1Cmd = value; OnPropertyChanged("TerminalLiveSubtitleViewerS1Cmd"); }
        }

        public static readonly RoutedUICommand cmd_TerminalLiveSubtitleViewerS2 =
            new RoutedUICommand("Terminal Live Subtitle Viewer S2...", "cmd_TerminalLiveSubtitleViewerS2", typeof(General));

        public RoutedUICommand TerminalLiveSubtitleViewerS2Cmd
        {
            get { return terminalLiveSubtitleViewerS2Cmd; }
            set { if (Equals(terminalLiveSubtitleViewerS2Cmd, value)) return; terminalLiveSubtitleViewerS2Cmd = value; OnPropertyChanged("TerminalLiveSubtitleViewerS2Cmd"); }
        }

        public static readonly RoutedUICommand cmd_TerminalLiveSubtitleViewerS3 =
            new RoutedUICommand("Terminal Live Subtitle Viewer S3...", "cmd_TerminalLiveSubtitleViewerS3", typeof(General));

        public RoutedUICommand TerminalLiveSubtitleViewerS3Cmd
        {
            get { return terminalLiveSubtitleViewerS3Cmd; }
            set { if (Equals(terminalLiveSubtitleViewerS3Cmd, value)) return; terminalLiveSubtitleViewerS3Cmd = value; OnPropertyChanged("TerminalLiveSubtitleViewerS3Cmd"); }
        }

        public static readonly RoutedUICommand cmd_TerminalLiveSubtitleViewerS4 =
         new RoutedUICommand("Terminal Live Subtitle Viewer S4...", "cmd_TerminalLiveSubtitleViewerS4", typeof(General));

        public RoutedUICommand TerminalLiveSubtitleViewerS4Cmd
        {
            get { return terminalLiveSubtitleViewerS4Cmd; }
            set { if (Equals(terminalLiveSubtitleViewerS4Cmd, value)) return; terminalLiveSubtitleViewerS4Cmd = value; OnPropertyChanged("TerminalLiveSubtitleViewerS4Cmd"); }
        }

        public static readonly RoutedUICommand cmd_TerminalLiveSubtitleViewerS5 =
            new RoutedUICommand("Terminal Live Subtitle Viewer S5...", "cmd_TerminalLiveSubtitleViewerS5", typeof(General));

        public RoutedUICommand TerminalLiveSubtitleViewerS5Cmd
        {
            get { return terminalLiveSubtitleViewerS5Cmd; }
            set { if (Equals(terminalLiveSubtitleViewerS5Cmd, value)) return; terminalLiveSubtitleViewerS5Cmd = value; OnPropertyChanged("TerminalLiveSubtitleViewerS5Cmd"); }
        }

        public static readonly RoutedUICommand cmd_TerminalLiveSubtitleViewerS6 =
            new RoutedUICommand("Terminal Live Subtitle Viewer S6...", "cmd_TerminalLiveSubtitleViewerS6", typeof(General));

        public RoutedUICommand TerminalLiveSubtitleViewerS6Cmd
        {
            get { return terminalLiveSubtitleViewerS6Cmd; }
            set { if (Equals(terminalLiveSubtitleViewerS6Cmd, value)) return; terminalLiveSubtitleViewerS6Cmd = value; OnPropertyChanged("TerminalLiveSubtitleViewerS6Cmd"); }
        }

        /// <summary>
        /// XDS maps to CaptionsTerminalWindowXDS in the shared terminal handler.
        /// </summary>
        public static readonly RoutedUICommand cmd_TerminalLiveSubtitleViewerXDS =
            new RoutedUICommand("Terminal Live Subtitle Viewer XDS...", "cmd_TerminalLiveSubtitleViewerXDS", typeof(General));

        public RoutedUICommand TerminalLiveSubtitleViewerXDSCmd
        {
            get { return terminalLiveSubtitleViewerXDSCmd; }
            set { if (Equals(terminalLiveSubtitleViewerXDSCmd, value)) return; terminalLiveSubtitleViewerXDSCmd = value; OnPropertyChanged("TerminalLiveSubtitleViewerXDSCmd"); }
        }

        /// <summary>
        /// This DVB command appears twice in InitCommandBinding: once with the shared terminal
        /// handler and once with SelectLiveDVBSubtitle_Executed.
        /// </summary>
        public static readonly RoutedUICommand cmd_TerminalLiveSubtitleViewerDVB =
            new RoutedUICommand("Terminal Live Subtitle Viewer DVB...", "cmd_TerminalLiveSubtitleViewerDVB", typeof(General));

        public RoutedUICommand TerminalLiveSubtitleViewerDVBCmd
        {
            get { return terminalLiveSubtitleViewerDVBCmd; }
            set { if (Equals(terminalLiveSubtitleViewerDVBCmd, value)) return; terminalLiveSubtitleViewerDVBCmd = value; OnPropertyChanged("TerminalLiveSubtitleViewerDVBCmd"); }
        }

        /// <summary>
        /// Owner type General, like the twelve terminal commands. It is not part of their shared
        /// handler and has its own handler that calls terminalSubtitleViewerManager.
        /// </summary>
        public static readonly RoutedUICommand cmd_ToggleAllTerminalLiveSubtitleViewers =
            new RoutedUICommand("Toggle All Terminal Live Subtitle Viewers ...", "cmd_ToggleAllTerminalLiveSubtitleViewers", typeof(General));

        public RoutedUICommand ToggleAllTerminalLiveSubtitleViewers
        {
            get { return toggleAllTerminalLiveSubtitleViewers; }
            set { if (Equals(toggleAllTerminalLiveSubtitleViewers, value)) return; toggleAllTerminalLiveSubtitleViewers = value; OnPropertyChanged("ToggleAllTerminalLiveSubtitleViewers"); }
        }

        /// <summary>
        /// Both of its handlers depend on the project worklist manager's CanLoadWorkList value
        /// rather than on a feature switch.
        /// </summary>
        public static readonly RoutedUICommand cmd_ProjectWorklist =
            new RoutedUICommand(Strings.WindowTitle_ProjectWorklist, "ProjectWorklist", typeof(ViewPanel));

        public RoutedUICommand ProjectWorklist
        {
            get { return projectWorklist; }
            set { if (Equals(projectWorklist, value)) return; projectWorklist = value; OnPropertyChanged("ProjectWorklist"); }
        }

        /// <summary>
        /// Its Name is "cmd_LoggingViewer", and its display text comes from the
        /// ToolWindow_Title_Logging resource.
        /// </summary>
        public static readonly RoutedUICommand cmd_LoggingViewer =
            new RoutedUICommand(Strings.ToolWindow_Title_Logging, "cmd_LoggingViewer", typeof(ViewPanel));

        public RoutedUICommand LoggingViewer
        {
            get { return loggingViewer; }
            set { if (Equals(loggingViewer, value)) return; loggingViewer = value; OnPropertyChanged("LoggingViewer"); }
        }

        /// <summary>
        /// Both comparison panels are gated only by the ePluginComparison feature switch, with no
        /// license flag.
        /// </summary>
        public static readonly RoutedUICommand cmd_Comparison_CompareSource =
            new RoutedUICommand(Strings.WindowTitle_Comparison_CompareSource, "Comparison_CompareSource", typeof(ViewPanel));

        public RoutedUICommand Comparison_CompareSource
        {
            get { return comparison_CompareSource; }
            set { if (Equals(comparison_CompareSource, value)) return; comparison_CompareSource = value; OnPropertyChanged("Comparison_CompareSource"); }
        }

        public static readonly RoutedUICommand cmd_Comparison_CompareResult =
            new RoutedUICommand(Strings.WindowTitle_Comparison_CompareResult, "Comparison_CompareResult", typeof(ViewPanel));

        public RoutedUICommand Comparison_CompareResult
        {
            get { return comparison_CompareResult; }
            set { if (Equals(comparison_CompareResult, value)) return; comparison_CompareResult = value; OnPropertyChanged("Comparison_CompareResult"); }
        }
        #endregion

        #region Command binding

        /// <summary>
        /// Returns the instance commands whose shortcuts may be edited. Because the method is an
        /// iterator, nothing is checked until the caller enumerates, and each new enumeration reads
        /// the feature switches again. For example, with only ePlaylist and eAnnotations on, it
        /// yields Playlist, InstantMessaging, GeneralInstantMessaging, AnnotationsToolbox,
        /// ManageWorkspace and DocumentViewer, in that order.
        /// </summary>
        public override IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands()
        {
            // Fetched once per enumeration and reused for every check below.
            FeaturesMgr fm = Singleton<FeaturesMgr>.Instance;
            if (fm.IsEnable(FeaturesMgr.Feature.eLevelMetersViewer))
                yield return this.AudioLevelMeters;
            if (fm.IsEnable(FeaturesMgr.Feature.eAudioRouting))
                yield return this.AudioRouting;
            if (fm.IsEnable(FeaturesMgr.Feature.eVectorscope))
                yield return this.VectorScope;
            if (fm.IsEnable(FeaturesMgr.Feature.eSpectrascope))
                yield return this.SpectraScope;
            if (fm.IsEnable(FeaturesMgr.Feature.eWaveform))
                yield return this.Waveforms;
            if (fm.IsEnable(FeaturesMgr.Feature.eMetadataView))
                yield return this.AssetMetadata;
            if (fm.IsEnable(FeaturesMgr.Feature.eStatusPanel))
                yield return this.StatusPanel;
            if (fm.IsEnable(FeaturesMgr.Feature.ePhaseMeter))
                yield return this.AudioPhaseMeter;
            if (fm.IsEnable(FeaturesMgr.Feature.eAudioWaveform))
                yield return this.AudioWaveforms;
            if (fm.IsEnable(FeaturesMgr.Feature.eLoudnessMonitor))
                yield return this.LoudnessMonitor;
            if (fm.IsEnable(FeaturesMgr.Feature.eAudioMixer))
                yield return this.AudioMixer;
            if (fm.IsEnable(FeaturesMgr.Feature.ePlaylist))
                yield return this.Playlist;
            
            // Both messaging commands depend on the same eAnnotations switch, so they are offered
            // or withheld together.
            if (fm.IsEnable(FeaturesMgr.Feature.eAnnotations))
            {
                yield return this.InstantMessaging;
                yield return this.GeneralInstantMessaging;
            }
            
            // AnnotationsToolbox, ManageWorkspace and DocumentViewer are yielded with no feature
            // check, so they appear even when every feature is off.
            yield return this.AnnotationsToolbox;
            yield return this.ManageWorkspace;

            if (fm.IsEnable(FeaturesMgr.Feature.eNameDropper))
                yield return this.NameDropper;
            if (fm.IsEnable(FeaturesMgr.Feature.eTimelineAnalysis))
                yield return this.Timeline;
            
            yield return this.DocumentViewer;
        }

        /// <summary>
        /// Builds one CommandBinding per instance command and passes the list, with
        /// DefaultTypesWithFloatingWindow, to RegisterCommandBinding. StatusPanel and ReportViewer
        /// have no CanExecute handler; WPF then treats a binding with an Executed handler as always
        /// executable. Because this method reads the instance properties, it must run after the
        /// constructor has filled them.
        /// </summary>
        public override void InitCommandBinding()
        {
            RegisterCommandBinding(new List<CommandBinding>
            {
                //========================================================================
                new CommandBinding(LoadSubtitleFile, LoadSubtitleFile_Executed, LoadSubtitleFile_CanExecute),
                new CommandBinding(AudioLevelMeters, AudioLevelMeters_Executed, AudioLevelMeters_CanExecute),
                new CommandBinding(AudioRouting, AudioRouting_Executed, AudioRouting_CanExecute),
                new CommandBinding(LoudnessMonitor, LoudnessMonitor_Executed, LoudnessMonitor_CanExecute),
                new CommandBinding(AudioMixer, AudioMixer_Executed, AudioMixer_CanExecute),
                new CommandBinding(AnnotationsToolbox, AnnotationsToolbox_Executed, AnnotationsToolbox_CanExecute),
                new CommandBinding(InstantMessaging, InstantMessaging_Executed, InstantMessaging_CanExecute),
                new CommandBinding(GeneralInstantMessaging, GeneralInstantMessaging_Executed, GeneralInstantMessaging_CanExecute),
                new CommandBinding(VectorScope, VectorScope_Executed, VectorScope_CanExecute),
                new CommandBinding(SpectraScope, SpectraScope_Executed, SpectraScope_CanExecute),
                new CommandBinding(Waveforms, Waveforms_Executed, Waveforms_CanExecute),
                new CommandBinding(AssetMetadata, AssetMetadata_Executed, AssetMetadata_CanExecute),
                new CommandBinding(AssetMetadata_CompareSource, AssetMetadata_CompareSource_Executed, AssetMetadata_CompareSource_CanExecute),
                new CommandBinding(StatusPanel, StatusPanel_Executed),
                new CommandBinding(ReportViewer, ReportViewer_Executed),
                new CommandBinding(TachyonWormhole, TachyonWormhole_Executed, TachyonWormhole_CanExecute),
                new CommandBinding(AudioPhaseMeter, AudioPhaseMeter_Executed, AudioPhaseMeter_CanExecute),
                new CommandBinding(AudioWaveforms, AudioWaveforms_Executed, AudioWaveforms_CanExecute),
                new CommandBinding(Playlist, Playlist_Executed, Playlist_CanExecute),
                new CommandBinding(Timeline, Timeline_Executed, Timeline_CanExecute),
                new CommandBinding(TimelineForFileDifference, TimelineForFileDifference_Executed, TimelineForFileDifference_CanExecute),
                new CommandBinding(DocumentViewer, DocumentViewer_Executed, DocumentViewer_CanExecute),
                new CommandBinding(ManageWorkspace, ManageWorkspace_Executed, ManageWorkspace_CanExecute),
                new CommandBinding(DorsaDexFarm, DorsaDexFarm_Executed, DorsaDexFarm_CanExecute),
                new CommandBinding(CurioSearcher, CurioSearcher_Executed, CurioSearcher_CanExecute),
                new CommandBinding(CurioSpeechToText, CurioSpeechToText_Executed, CurioSpeechToText_CanExecute),
                new CommandBinding(CurioCaptions, CurioCaptions_Executed, CurioCaptions_CanExecute),
                new CommandBinding(CurioTagsAndDescriptions, CurioTagsAndDescriptions_Executed, CurioTagsAndDescriptions_CanExecute),
                new CommandBinding(CurioOCR, CurioOCR_Executed, CurioOCR_CanExecute),
                new CommandBinding(NameDropper, NameDropper_Executed, NameDropper_CanExecute),
                new CommandBinding(ShowAllSubtitlesViewer, ShowAllSubtitlesViewer_Executed , ShowAllSubtitlesViewer_CanExecute),
                new CommandBinding(HideAllSubtitlesViewer, HideAllSubtitlesViewer_Executed , HideAllSubtitlesViewer_CanExecute),
                new CommandBinding(ToggleAllSubtitlesViewer, ToggleAllSubtitlesViewer_Executed , ToggleAllSubtitlesViewer_CanExecute),
                new CommandBinding(ShowHideAllMessagingWindow, ShowHideAllMessagingWindow_Executed , ShowHideAllMessagingWindow_CanExecute),
                new CommandBinding(ShowHideAllCurioWindow, ShowHideAllCurioWindow_Executed , ShowHideAllCurioWindow_CanExecute),
                new CommandBinding(AnnotationsToolboxSetDockPosition, AnnotationsToolboxSetDockPosition_Executed, AnnotationsToolboxSetDockPosition_CanExecute),
                
                new CommandBinding(TerminalLiveSubtitleViewerCC1Cmd, TerminalLiveSubtitleViewerCmd_Executed, TerminalLiveSubtitleViewerCmd_CanExecute),
                new CommandBinding(TerminalLiveSubtitleViewerCC2Cmd, TerminalLiveSubtitleViewerCmd_Executed, TerminalLiveSubtitleViewerCmd_CanExecute),
                new CommandBinding(TerminalLiveSubtitleViewerCC3Cmd, TerminalLiveSubtitleViewerCmd_Executed, TerminalLiveSubtitleViewerCmd_CanExecute),
                new CommandBinding(TerminalLiveSubtitleViewerCC4Cmd, TerminalLiveSubtitleViewerCmd_Executed, TerminalLiveSubtitleViewerCmd_CanExecute),
                new CommandBinding(TerminalLiveSubtitleViewerS1Cmd, TerminalLiveSubtitleViewerCmd_Executed, TerminalLiveSubtitleViewerCmd_CanExecute),
                new CommandBinding(TerminalLiveSubtitleViewerS2Cmd, TerminalLiveSubtitleViewerCmd_Executed, TerminalLiveSubtitleViewerCmd_CanExecute),
                new CommandBinding(TerminalLiveSubtitleViewerS3Cmd, TerminalLiveSubtitleViewerCmd_Executed, TerminalLiveSubtitleViewerCmd_CanExecute),
                new CommandBinding(TerminalLiveSubtitleViewerS4Cmd, TerminalLiveSubtitleViewerCmd_Executed, TerminalLiveSubtitleViewerCmd_CanExecute),
                new CommandBinding(TerminalLiveSubtitleViewerS5Cmd, TerminalLiveSubtitleViewerCmd_Executed, TerminalLiveSubtitleViewerCmd_CanExecute),
                new CommandBinding(TerminalLiveSubtitleViewerS6Cmd, TerminalLiveSubtitleViewerCmd_Executed, TerminalLiveSubtitleViewerCmd_CanExecute),
                new CommandBinding(TerminalLiveSubtitleViewerXDSCmd, TerminalLiveSubtitleViewerCmd_Executed, TerminalLiveSubtitleViewerCmd_CanExecute),
                new CommandBinding(TerminalLiveSubtitleViewerDVBCmd, TerminalLiveSubtitleViewerCmd_Executed, TerminalLiveSubtitleViewerCmd_CanExecute),
                new CommandBinding(ToggleAllTerminalLiveSubtitleViewers, ToggleAllTerminalLiveSubtitleViewers_Executed , ToggleAllTerminalLiveSubtitleViewers_CanExecute),

                new CommandBinding(ProjectWorklist, ProjectWorklist_Executed, ProjectWorklist_CanExecute),
                new CommandBinding(LoggingViewer, LoggingViewer_Executed, LoggingViewer_CanExecute),
                new CommandBinding(TerminalLiveSubtitleViewerDVBCmd, SelectLiveDVBSubtitle_Executed),

                new CommandBinding(Comparison_CompareSource, Comparison_CompareSource_Executed, Comparison_CompareSource_CanExecute),
                new CommandBinding(Comparison_CompareResult, Comparison_CompareResult_Executed, Comparison_CompareResult_CanExecute),
                //=========================================================================
            }, DefaultTypesWithFloatingWindow);
        }

        /// <summary>
        /// Marks the event handled before doing anything else, so routing stops even when no
        /// subtitles object exists. When one does exist, it asks that object to open the external
        /// subtitle dialog and read the chosen file.
        /// </summary>
        internal void LoadSubtitleFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (axPlayerController.subtitles != null)
                axPlayerController.subtitles.OpenExternalSubtitleDialogAndReadSubtitles();
        }
        /// <summary>
        /// Always reports true, even when the controller has no subtitles object and executing the
        /// command would change nothing.
        /// </summary>
        internal void LoadSubtitleFile_CanExecute(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = true; }

        /// <summary>
        /// Handlers of this shape check only the feature switch, not the license flag that the
        /// matching CanExecute also requires. When the feature is off, the event is still marked
        /// handled, so routing stops without any panel change.
        /// </summary>
        internal void AudioLevelMeters_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eLevelMetersViewer))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.AudioMeter);
            e.Handled = true;
        }
        /// <summary>
        /// Toggles the AudioRouting panel only while eAudioRouting is on.
        /// </summary>
        internal void AudioRouting_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eAudioRouting))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.AudioRouting);
            e.Handled = true;
        }
        /// <summary>
        /// Toggles the LoudnessMonitor panel only while eLoudnessMonitor is on.
        /// </summary>
        internal void LoudnessMonitor_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eLoudnessMonitor))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.LoudnessMonitor);
            e.Handled = true;
        }
        /// <summary>
        /// Toggles the AudioMixer panel only while eAudioMixer is on. Its CanExecute checks the
        /// same switch.
        /// </summary>
        internal void AudioMixer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eAudioMixer))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.AudioMixer);
            e.Handled = true;
        }

        /// <summary>
        /// Does not go through MainDockingManager. It inverts isVisible in the shared StateSettings
        /// data, so the toolbox's visibility lives in settings: true becomes false and false
        /// becomes true on each run.
        /// </summary>
        internal void AnnotationsToolbox_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            StateSettings stateSettings = SettingsManagerBase<StateSettingsManager, StateSettings>.Instance.data;
            stateSettings.annotationToolbox.isVisible = !stateSettings.annotationToolbox.isVisible;
            e.Handled = true;
        }
        /// <summary>
        /// No feature check here. Availability depends only on the eAnnotations_Creation license
        /// flag tested in its CanExecute.
        /// </summary>
        internal void InstantMessaging_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.InstantMessaging);
            e.Handled = true;
        }
        /// <summary>
        /// Same as InstantMessaging but for the general messaging panel, and under the same license
        /// flag.
        /// </summary>
        internal void GeneralInstantMessaging_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.GeneralInstantMessaging);
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the Vectorscope panel only while eVectorscope is on.
        /// </summary>
        internal void VectorScope_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eVectorscope))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.Vectorscope);
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the Spectrascope panel only while eSpectrascope is on.
        /// </summary>
        internal void SpectraScope_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eSpectrascope))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.Spectrascope);
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the Waveform panel under the eWaveform switch.
        /// </summary>
        internal void Waveforms_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eWaveform))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.Waveform);
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the AssetMetadata panel under eMetadataView.
        /// </summary>
        internal void AssetMetadata_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eMetadataView))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.AssetMetadata);
            e.Handled = true;
        }

        /// <summary>
        /// Uses the ePluginComparison switch, the same one that gates the comparison panels.
        /// </summary>
        internal void AssetMetadata_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.ePluginComparison))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.AssetMetadata_CompareSource);
            e.Handled = true;
        }

        /// <summary>
        /// This is the only gate for StatusPanel, because its binding has no CanExecute handler.
        /// </summary>
        internal void StatusPanel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eStatusPanel))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.StatusPanel);
            e.Handled = true;
        }

        /// <summary>
        /// No feature check and no CanExecute handler, so every run toggles the ReportViewer panel.
        /// </summary>
        internal void ReportViewer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.ReportViewer);
            e.Handled = true;
        }

        /// <summary>
        /// Only marks the event handled; its CanExecute reports false.
        /// </summary>
        internal void TachyonWormhole_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the AudioPhaseMeter panel under ePhaseMeter.
        /// </summary>
        internal void AudioPhaseMeter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.ePhaseMeter))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.AudioPhaseMeter);
            e.Handled = true;
        }

        /// <summary>
        /// The feature switch is checked here, while its CanExecute checks only the license flag,
        /// so both must allow the command for the panel to change.
        /// </summary>
        internal void AudioWaveforms_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eAudioWaveform))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.AudioWaveforms);
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the Playlist panel under ePlaylist; its CanExecute checks the ePlaylist license
        /// flag instead.
        /// </summary>
        internal void Playlist_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.ePlaylist))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.Playlist);
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the Timeline panel under eTimelineAnalysis, the same switch its CanExecute uses.
        /// </summary>
        internal void Timeline_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eTimelineAnalysis))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.Timeline);
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the TimelineForFileDifference panel under ePluginComparison.
        /// </summary>
        internal void TimelineForFileDifference_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.ePluginComparison))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.TimelineForFileDifference);
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the DocumentViewer panel with no gate.
        /// </summary>
        internal void DocumentViewer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.DocumentViewer);
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the ManageWorkspace panel with no gate.
        /// </summary>
        internal void ManageWorkspace_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.ManageWorkspace);
            e.Handled = true;
        }

        /// <summary>
        /// Only marks the event handled; its CanExecute reports false.
        /// </summary>
        internal void DorsaDexFarm_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The five Curio handlers share this shape. Each toggles its own PanelID under the single
        /// eCurio switch, so turning eCurio off disables all five at once.
        /// </summary>
        internal void CurioSearcher_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eCurio))
            {
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.CurioSearcher);
            }
            e.Handled = true;
        }

        internal void CurioSpeechToText_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eCurio))
            {
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.CurioSpeechToText);
            }
            e.Handled = true;
        }

        internal void CurioCaptions_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eCurio))
            {
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.CurioCaptions);
            }
            e.Handled = true;
        }

        internal void CurioTagsAndDescriptions_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eCurio))
            {
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.CurioTagsAndDescriptions);
            }
            e.Handled = true;
        }

        internal void CurioOCR_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eCurio))
            {
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.CurioOCR);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Requires eNameDropper here, although NameDropper_CanExecute always reports true.
        /// </summary>
        internal void NameDropper_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eNameDropper))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.NameDropper);
            e.Handled = true;
        }

        /// <summary>
        /// Shows a message box only when the controller reports GUI mode. The event is marked
        /// handled in either case.
        /// </summary>
        internal void ShowAllSubtitlesViewer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (AXPlayerController.Instance().isGUIMode())
            {
                System.Windows.MessageBox.Show("Show All SubtitlesViewer");
            }

            e.Handled = true;
        }

        /// <summary>
        /// Same structure as ShowAllSubtitlesViewer_Executed, with its own message text.
        /// </summary>
        internal void HideAllSubtitlesViewer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (AXPlayerController.Instance().isGUIMode())
            {
                System.Windows.MessageBox.Show("Hide All SubtitlesViewer");
            }

            e.Handled = true;
        }

        /// <summary>
        /// Delegates to the controller's subtitleViewerManager.EnableWindows. The toggling itself
        /// happens in that manager.
        /// </summary>
        internal void ToggleAllSubtitlesViewer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.subtitleViewerManager.EnableWindows();
            e.Handled = true;
        }
            
        /// <summary>
        /// Delegates to the controller, which handles every messaging window in one call.
        /// </summary>
        internal void ShowHideAllMessagingWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.ShowHideAllMessagingWindow();

            e.Handled = true;
        }

        /// <summary>
        /// Delegates to the controller for all Curio windows.
        /// </summary>
        internal void ShowHideAllCurioWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.ShowHideAllCurioWindow();

            e.Handled = true;
        }

        /// <summary>
        /// The parameter must be a boxed Dock. The as-cast gives null for anything else, including
        /// a null parameter or a string such as "Left". In that case the method returns without
        /// setting Handled, so routing continues. For a parameter of Dock.Left, the StateSettings
        /// toolbox dockPosition becomes Left.
        /// </summary>
        internal void AnnotationsToolboxSetDockPosition_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Dock? pos = e.Parameter as Dock?;
            if (!pos.HasValue)
                return;
            SettingsManagerBase<StateSettingsManager, StateSettings>.Instance.data.annotationToolbox.dockPosition = pos.Value;
            e.Handled = true;
        }

        /// <summary>
        /// Returns early, leaving the event unhandled, when the worklist manager reports it cannot
        /// load a worklist. This repeats the ProjectWorklist_CanExecute test in case Executed is
        /// reached without that check.
        /// </summary>
        internal void ProjectWorklist_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!Singleton<AnnotationProjectManager>.Instance.projectWorklistManager.CanLoadWorkList)
                return;

            MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.ProjectWorklist);
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the LoggingViewer panel with no gate.
        /// </summary>
        internal void LoggingViewer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.LoggingViewer);
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the Comparison_CompareSource panel under ePluginComparison.
        /// </summary>
        internal void Comparison_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.ePluginComparison))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.Comparison_CompareSource);
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the Comparison_CompareResult panel under ePluginComparison.
        /// </summary>
        internal void Comparison_CompareResult_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.ePluginComparison))
                MainDockingManager.Instance(null).TogglePanel(MainDockingManager.AppDockPanel.PanelID.Comparison_CompareResult);
            e.Handled = true;
        }

        /// <summary>
        /// Both the feature switch and the license flag must hold. For example, with
        /// eLevelMetersViewer enabled but its license flag missing, CanExecute is false, and WPF
        /// command sources bound to it are disabled.
        /// </summary>
        internal void AudioLevelMeters_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eLevelMetersViewer) &&
                           LicenseMgr.Instance(null).HasFlag(LicenseFlag.eLevelMetersViewer);
        }

        /// <summary>
        /// Both eAudioRouting conditions, feature and license, must hold.
        /// </summary>
        internal void AudioRouting_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eAudioRouting) &&
                           LicenseMgr.Instance(null).HasFlag(LicenseFlag.eAudioRouting);
        }

        /// <summary>
        /// Both eLoudnessMonitor conditions, feature and license, must hold.
        /// </summary>
        internal void LoudnessMonitor_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eLoudnessMonitor) &&
                           LicenseMgr.Instance(null).HasFlag(LicenseFlag.eLoudnessMonitor);
        }

        /// <summary>
        /// Only the feature switch decides; no license flag is checked for the mixer.
        /// </summary>
        internal void AudioMixer_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eAudioMixer);
        }

        /// <summary>
        /// This and the two messaging CanExecute handlers all depend on the same
        /// eAnnotations_Creation license flag.
        /// </summary>
        internal void AnnotationsToolbox_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = LicenseMgr.Instance(null).HasFlag(LicenseFlag.eAnnotations_Creation);
        }

        internal void InstantMessaging_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = LicenseMgr.Instance(null).HasFlag(LicenseFlag.eAnnotations_Creation);
        }

        internal void GeneralInstantMessaging_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = LicenseMgr.Instance(null).HasFlag(LicenseFlag.eAnnotations_Creation);
        }

        /// <summary>
        /// Feature and license must both be present for the vectorscope.
        /// </summary>
        internal void VectorScope_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eVectorscope) &&
                           LicenseMgr.Instance(null).HasFlag(LicenseFlag.eVectorscope);
        }

        /// <summary>
        /// Feature and license must both be present for the spectrascope.
        /// </summary>
        internal void SpectraScope_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eSpectrascope) &&
                           LicenseMgr.Instance(null).HasFlag(LicenseFlag.eSpectrascope);
        }

        /// <summary>
        /// Feature and license must both be present for the waveform panel.
        /// </summary>
        internal void Waveforms_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eWaveform) &&
                           LicenseMgr.Instance(null).HasFlag(LicenseFlag.eWaveform);
        }

        /// <summary>
        /// Feature and license must both be present for metadata viewing.
        /// </summary>
        internal void AssetMetadata_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eMetadataView) &&
                           LicenseMgr.Instance(null).HasFlag(LicenseFlag.eMetadataView);
        }

        /// <summary>
        /// Requires the ePluginComparison feature and the matching license flag. The other
        /// comparison commands check only the feature.
        /// </summary>
        internal void AssetMetadata_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.ePluginComparison) &&
                           LicenseMgr.Instance(null).HasFlag(LicenseFlag.ePluginComparison);
        }

        /// <summary>
        /// Feature and license must both be present for the phase meter.
        /// </summary>
        internal void AudioPhaseMeter_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.ePhaseMeter) &&
                           LicenseMgr.Instance(null).HasFlag(LicenseFlag.ePhaseMeter);
        }

        /// <summary>
        /// Only the license flag is checked here; the feature switch is checked in
        /// AudioWaveforms_Executed.
        /// </summary>
        internal void AudioWaveforms_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = LicenseMgr.Instance(null).HasFlag(LicenseFlag.eAudioWaveform);
        }

        /// <summary>
        /// Only the ePlaylist license flag is checked here.
        /// </summary>
        internal void Playlist_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = LicenseMgr.Instance(null).HasFlag(LicenseFlag.ePlaylist);
        }

        /// <summary>
        /// Only the eTimelineAnalysis feature switch decides.
        /// </summary>
        internal void Timeline_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eTimelineAnalysis);
        }

        /// <summary>
        /// Only the ePluginComparison feature switch decides.
        /// </summary>
        internal void TimelineForFileDifference_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.ePluginComparison);
        }

        internal void DocumentViewer_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void ManageWorkspace_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Always false, so WPF does not route execution of this command to its Executed handler.
        /// </summary>
        internal void TachyonWormhole_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        /// <summary>
        /// Always false, like TachyonWormhole_CanExecute.
        /// </summary>
        internal void DorsaDexFarm_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        /// <summary>
        /// Each Curio CanExecute tests eCurio alone, matching the check in its Executed handler.
        /// </summary>
        internal void CurioSearcher_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eCurio);
        }

        internal void CurioSpeechToText_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eCurio);
        }

        internal void CurioCaptions_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eCurio);
        }

        internal void CurioTagsAndDescriptions_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eCurio);
        }

        internal void CurioOCR_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eCurio);
        }

        internal void NameDropper_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Shared by all twelve terminal viewer commands and always true. The
        /// eTerminalSubtitleViewer check happens only inside the Executed handler.
        /// </summary>
        internal void TerminalLiveSubtitleViewerCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Maps the routed command to its terminal window PanelID by reference comparison with the
        /// stored instance commands, then toggles that panel. For example, running
        /// TerminalLiveSubtitleViewerS3Cmd selects CaptionsTerminalWindowS3. Nothing changes when
        /// eTerminalSubtitleViewer is off.
        /// </summary>
        internal void TerminalLiveSubtitleViewerCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.eTerminalSubtitleViewer))
            {
                // Starts as null, so a command matching none of the twelve fields leaves it empty.
                MainDockingManager.AppDockPanel.PanelID? panelID = null;
                if (e.Command == this.terminalLiveSubtitleViewerCC1Cmd)
                {
                    panelID = MainDockingManager.AppDockPanel.PanelID.CaptionsTerminalWindowCC1;
                }
                else if (e.Command == this.terminalLiveSubtitleViewerCC2Cmd)
                {
                    panelID = MainDockingManager.AppDockPanel.PanelID.CaptionsTerminalWindowCC2;
                }
                else if (e.Command == this.terminalLiveSubtitleViewerCC3Cmd)
                {
                    panelID = MainDockingManager.AppDockPanel.PanelID.CaptionsTerminalWindowCC3;
                }
                else if (e.Command == this.terminalLiveSubtitleViewerCC4Cmd)
                {
                    panelID = MainDockingManager.AppDockPanel.PanelID.CaptionsTerminalWindowCC4;
                }
                else if (e.Command == this.terminalLiveSubtitleViewerS1Cmd)
                {
                    panelID = MainDockingManager.AppDockPanel.PanelID.CaptionsTerminalWindowS1;
                }
                else if (e.Command == this.terminalLiveSubtitleViewerS2Cmd)
                {
                    panelID = MainDockingManager.AppDockPanel.PanelID.CaptionsTerminalWindowS2;
                }
                else if (e.Command == this.terminalLiveSubtitleViewerS3Cmd)
                {
                    panelID = MainDockingManager.AppDockPanel.PanelID.CaptionsTerminalWindowS3;
                }
                else if (e.Command == this.terminalLiveSubtitleViewerS4Cmd)
                {
                    panelID = MainDockingManager.AppDockPanel.PanelID.CaptionsTerminalWindowS4;
                }
                else if (e.Command == this.terminalLiveSubtitleViewerS5Cmd)
                {
                    panelID = MainDockingManager.AppDockPanel.PanelID.CaptionsTerminalWindowS5;
                }
                else if (e.Command == this.terminalLiveSubtitleViewerS6Cmd)
                {
                    panelID = MainDockingManager.AppDockPanel.PanelID.CaptionsTerminalWindowS6;
                }
                else if (e.Command == this.terminalLiveSubtitleViewerXDSCmd)
                {
                    panelID = MainDockingManager.AppDockPanel.PanelID.CaptionsTerminalWindowXDS;
                }
                else if (e.Command == this.terminalLiveSubtitleViewerDVBCmd)
                {
                    panelID = MainDockingManager.AppDockPanel.PanelID.CaptionsTerminalWindowDVB;
                }

                // With no match, no panel is toggled.
                if (panelID.HasValue)
                {
                    MainDockingManager.Instance(null).TogglePanel(panelID.Value);
                }
            }
            // Set on every path, including feature off and no match, so routing always stops here.
            e.Handled = true;
        }

        internal void ToggleAllTerminalLiveSubtitleViewers_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Delegates to terminalSubtitleViewerManager.EnableWindows, the terminal counterpart of
        /// ToggleAllSubtitlesViewer_Executed.
        /// </summary>
        internal void ToggleAllTerminalLiveSubtitleViewers_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.terminalSubtitleViewerManager.EnableWindows();
            e.Handled = true;
        }

        internal void ShowAllSubtitlesViewer_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void HideAllSubtitlesViewer_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void ToggleAllSubtitlesViewer_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void ShowHideAllMessagingWindow_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void ShowHideAllCurioWindow_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void AnnotationsToolboxSetDockPosition_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Mirrors the early return in ProjectWorklist_Executed, so the command is disabled
        /// whenever CanLoadWorkList is false.
        /// </summary>
        internal void ProjectWorklist_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<AnnotationProjectManager>.Instance.projectWorklistManager.CanLoadWorkList;
        }

        internal void LoggingViewer_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Both comparison panels are available exactly when ePluginComparison is on.
        /// </summary>
        internal void Comparison_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.ePluginComparison);
        }
        internal void Comparison_CompareResult_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.ePluginComparison);
        }
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Applies NonSerialized to the compiler-generated delegate field behind the event, so
        /// subscribers are not written out if the object is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name. Every setter in this class passes its own
        /// property name.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a subscriber removed by another thread
            // between the null test and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Tracks whether SelectLiveDVBSubtitles last left the live DVB panel visible. It starts
        /// false before the panel exists.
        /// </summary>
        bool ds_liveDVBSubtileIsShown = false;
        public bool LiveDVBSubtitleShown
        {
            get              { return ds_liveDVBSubtileIsShown; }
            // Raises PropertyChanged only when the value actually changes.
            set { if (ds_liveDVBSubtileIsShown == value) return; ds_liveDVBSubtileIsShown = value; OnPropertyChanged("LiveDVBSubtitleShown"); }
        }

        /// <summary>
        /// Bound to TerminalLiveSubtitleViewerDVBCmd as a second binding. It marks the event
        /// handled after creating or toggling the panel.
        /// </summary>
        internal void SelectLiveDVBSubtitle_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SelectLiveDVBSubtitles();
            e.Handled = true;
        }

        /// <summary>
        /// Looks up the live DVB panel by content ID. On the first call it creates the panel
        /// visible and sets LiveDVBSubtitleShown to true. Later calls hide it if visible, or show
        /// it if hidden, and update the flag to match. Trace: first call creates it (true), second
        /// call hides it (false), third call shows it again (true).
        /// </summary>
        private void SelectLiveDVBSubtitles()
        {
            MainDockingManager dockManager = MainDockingManager.Instance(null);
            // The same string is used for the lookup and passed to CreateSubtitleViewerPanel, so
            // later calls search for the panel under this ID.
            string panelContentID = "LiveDVBSubtitleViewer";

            MainDockingManager.AppDockPanel panel = dockManager.GetPanelByContentID(panelContentID);
            if (panel == null)
            {
                CaptionsTerminalViewer subtitleContainer = new CaptionsTerminalViewer();
                // The format is set before the viewer is handed to the docking manager, so the
                // panel is built with the IMAGE caption type.
                subtitleContainer.subtitleFormat = Data.Subtitles.E_CCTYPES.IMAGE;

                // The panel is created with hide set to false and a literal title, so it appears
                // at once. That is why LiveDVBSubtitleShown is set to true right after.
                panel = dockManager.CreateSubtitleViewerPanel(panelContentID, subtitleContainer, null, LicenseFlag.eTerminalSubtitleViewer,
                                                              new MainDockingManager.AppDockPanel.InitialOptions()
                                                              {
                                                                  hide = false,
                                                                  title = "Live DVB Captions/Subtitles Viewer"
                                                              });
                LiveDVBSubtitleShown = true;
            }
            else
            {
                // Uses the docking manager's own visibility state, not the flag, to decide the
                // direction of the toggle. This way a panel hidden by other means is shown again,
                // and the flag is brought back into step.
                if (dockManager.IsPanelVisible(panel))
                {
                    dockManager.HidePanel(panel);
                    LiveDVBSubtitleShown = false;
                }
                else
                {
                    dockManager.ShowPanel(panel);
                    LiveDVBSubtitleShown = true;
                }
            }
        }
    }
}
