namespace CommonControls.resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Strings {
        
        /// <summary>
        ///   Looks up a localized string similar to Open Image Sequence Folder....
        /// </summary>
        public static string CommandFullName_General_OpenImageSequenceFolder {
            get {
                return ResourceManager.GetString("CommandFullName_General_OpenImageSequenceFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Network Stream....
        /// </summary>
        public static string CommandFullName_General_OpenNetworkStream {
            get {
                return ResourceManager.GetString("CommandFullName_General_OpenNetworkStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open QC Report File....
        /// </summary>
        public static string CommandFullName_General_OpenQCReportFile {
            get {
                return ResourceManager.GetString("CommandFullName_General_OpenQCReportFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Test Pattern....
        /// </summary>
        public static string CommandFullName_General_OpenTestPattern {
            get {
                return ResourceManager.GetString("CommandFullName_General_OpenTestPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Options...
        /// </summary>
        public static string CommandFullName_General_Option {
            get {
                return ResourceManager.GetString("CommandFullName_General_Option", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Increase Volume.
        /// </summary>
        public static string CommandFullName_IncreaseVolume {
            get {
                return ResourceManager.GetString("CommandFullName_IncreaseVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage Docking Layout....
        /// </summary>
        public static string CommandFullName_ManageDockingLayout {
            get {
                return ResourceManager.GetString("CommandFullName_ManageDockingLayout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Mute Volume.
        /// </summary>
        public static string CommandFullName_MuteVolumeToggle {
            get {
                return ResourceManager.GetString("CommandFullName_MuteVolumeToggle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change Details....
        /// </summary>
        public static string CommandFullName_Project_ChangeDetails {
            get {
                return ResourceManager.GetString("CommandFullName_Project_ChangeDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close Project.
        /// </summary>
        public static string CommandFullName_Project_CloseProject {
            get {
                return ResourceManager.GetString("CommandFullName_Project_CloseProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage Projects.
        /// </summary>
        public static string CommandFullName_Project_ManageProjects {
            get {
                return ResourceManager.GetString("CommandFullName_Project_ManageProjects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage Settings for this Project....
        /// </summary>
        public static string CommandFullName_Project_ManageSettings {
            get {
                return ResourceManager.GetString("CommandFullName_Project_ManageSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage Users... .
        /// </summary>
        public static string CommandFullName_Project_ManageUsers {
            get {
                return ResourceManager.GetString("CommandFullName_Project_ManageUsers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create New Project.
        /// </summary>
        public static string CommandFullName_Project_NewProject {
            get {
                return ResourceManager.GetString("CommandFullName_Project_NewProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Workspace.
        /// </summary>
        public static string CommandFullName_Project_NewWorkspace {
            get {
                return ResourceManager.GetString("CommandFullName_Project_NewWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next Annotation Marker.
        /// </summary>
        public static string CommandFullName_Project_NextAnnotationMarker {
            get {
                return ResourceManager.GetString("CommandFullName_Project_NextAnnotationMarker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Project.
        /// </summary>
        public static string CommandFullName_Project_OpenProject {
            get {
                return ResourceManager.GetString("CommandFullName_Project_OpenProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous Annotation Marker.
        /// </summary>
        public static string CommandFullName_Project_PrevAnnotationMarker {
            get {
                return ResourceManager.GetString("CommandFullName_Project_PrevAnnotationMarker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset Docking Layout.
        /// </summary>
        public static string CommandFullName_ResetDockingLayout {
            get {
                return ResourceManager.GetString("CommandFullName_ResetDockingLayout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle All Visible Overlays.
        /// </summary>
        public static string CommandFullName_ScreenOverlay_ToggleAll {
            get {
                return ResourceManager.GetString("CommandFullName_ScreenOverlay_ToggleAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Audio Levels.
        /// </summary>
        public static string CommandFullName_ScreenOverlay_ToggleAudioLevels {
            get {
                return ResourceManager.GetString("CommandFullName_ScreenOverlay_ToggleAudioLevels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Caption Grid.
        /// </summary>
        public static string CommandFullName_ScreenOverlay_ToggleCaptionGrid {
            get {
                return ResourceManager.GetString("CommandFullName_ScreenOverlay_ToggleCaptionGrid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Closed Captions.
        /// </summary>
        public static string CommandFullName_ScreenOverlay_ToggleClosedCaptions {
            get {
                return ResourceManager.GetString("CommandFullName_ScreenOverlay_ToggleClosedCaptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Custom Image.
        /// </summary>
        public static string CommandFullName_ScreenOverlay_ToggleCustomImage {
            get {
                return ResourceManager.GetString("CommandFullName_ScreenOverlay_ToggleCustomImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Custom Text.
        /// </summary>
        public static string CommandFullName_ScreenOverlay_ToggleCustomText {
            get {
                return ResourceManager.GetString("CommandFullName_ScreenOverlay_ToggleCustomText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle File Info.
        /// </summary>
        public static string CommandFullName_ScreenOverlay_ToggleFileInfo {
            get {
                return ResourceManager.GetString("CommandFullName_ScreenOverlay_ToggleFileInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Graticules.
        /// </summary>
        public static string CommandFullName_ScreenOverlay_ToggleGraticules {
            get {
                return ResourceManager.GetString("CommandFullName_ScreenOverlay_ToggleGraticules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle HDR Histogram.
        /// </summary>
        public static string CommandFullName_ScreenOverlay_ToggleHDRHistogram {
            get {
                return ResourceManager.GetString("CommandFullName_ScreenOverlay_ToggleHDRHistogram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Display HDR Line Range.
        /// </summary>
        public static string CommandFullName_ScreenOverlay_ToggleHDRLineRange {
            get {
                return ResourceManager.GetString("CommandFullName_ScreenOverlay_ToggleHDRLineRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Name Dropper.
        /// </summary>
        public static string CommandFullName_ScreenOverlay_ToggleNameDropper {
            get {
                return ResourceManager.GetString("CommandFullName_ScreenOverlay_ToggleNameDropper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Position Display.
        /// </summary>
        public static string CommandFullName_ScreenOverlay_TogglePositionDisplay {
            get {
                return ResourceManager.GetString("CommandFullName_ScreenOverlay_TogglePositionDisplay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle SDI Overlay.
        /// </summary>
        public static string CommandFullName_ScreenOverlay_ToggleSDIOverlay {
            get {
                return ResourceManager.GetString("CommandFullName_ScreenOverlay_ToggleSDIOverlay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set Active Line End.
        /// </summary>
        public static string CommandFullName_SetVideoActiveLineEnd {
            get {
                return ResourceManager.GetString("CommandFullName_SetVideoActiveLineEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set Active Line Start.
        /// </summary>
        public static string CommandFullName_SetVideoActiveLineStart {
            get {
                return ResourceManager.GetString("CommandFullName_SetVideoActiveLineStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Go To Next Annotation Marker.
        /// </summary>
        public static string CommandFullName_VideoControls_GoToMarker_OnNextPosition {
            get {
                return ResourceManager.GetString("CommandFullName_VideoControls_GoToMarker_OnNextPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Go To Previous Annotation Marker.
        /// </summary>
        public static string CommandFullName_VideoControls_GoToMarker_OnPrevPosition {
            get {
                return ResourceManager.GetString("CommandFullName_VideoControls_GoToMarker_OnPrevPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grab Frame (No Overlays - Original Size).
        /// </summary>
        public static string CommandFullName_VideoControls_ScreenGrabExactSize {
            get {
                return ResourceManager.GetString("CommandFullName_VideoControls_ScreenGrabExactSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grab Frame (With Overlays - Current Scale).
        /// </summary>
        public static string CommandFullName_VideoControls_ScreenGrabFullSize {
            get {
                return ResourceManager.GetString("CommandFullName_VideoControls_ScreenGrabFullSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Playlist Mode.
        /// </summary>
        public static string CommandFullName_VideoControls_TogglePlaylistMode {
            get {
                return ResourceManager.GetString("CommandFullName_VideoControls_TogglePlaylistMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Playlist Mode (Source2 has no Playlist).
        /// </summary>
        public static string CommandFullName_VideoControls_TogglePlaylistMode_NoPlaylist {
            get {
                return ResourceManager.GetString("CommandFullName_VideoControls_TogglePlaylistMode_NoPlaylist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Slow Mode.
        /// </summary>
        public static string CommandFullName_VideoControls_ToggleSlowMode {
            get {
                return ResourceManager.GetString("CommandFullName_VideoControls_ToggleSlowMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Annotations Toolbox.
        /// </summary>
        public static string CommandFullName_ViewPanel_AnnotationsToolbox {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_AnnotationsToolbox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Asset Metadata.
        /// </summary>
        public static string CommandFullName_ViewPanel_AssetMetadata {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_AssetMetadata", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Compare to Source.
        /// </summary>
        public static string CommandFullName_ViewPanel_AssetMetadata_CompareSource {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_AssetMetadata_CompareSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio Level Meters.
        /// </summary>
        public static string CommandFullName_ViewPanel_AudioLevelMeters {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_AudioLevelMeters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio Mixer.
        /// </summary>
        public static string CommandFullName_ViewPanel_AudioMixer {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_AudioMixer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio Phase Meter.
        /// </summary>
        public static string CommandFullName_ViewPanel_AudioPhaseMeter {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_AudioPhaseMeter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio Routing.
        /// </summary>
        public static string CommandFullName_ViewPanel_AudioRouting {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_AudioRouting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio Waveforms.
        /// </summary>
        public static string CommandFullName_ViewPanel_AudioWaveforms {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_AudioWaveforms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document Viewer.
        /// </summary>
        public static string CommandFullName_ViewPanel_DocumentViewer {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_DocumentViewer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General Instant Messaging.
        /// </summary>
        public static string CommandFullName_ViewPanel_GeneralInstantMessaging {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_GeneralInstantMessaging", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorsaDexFarm.
        /// </summary>
        public static string CommandFullName_ViewPanel_DorsaDexFarm {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_DorsaDexFarm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instant Messaging.
        /// </summary>
        public static string CommandFullName_ViewPanel_InstantMessaging {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_InstantMessaging", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loudness Monitor.
        /// </summary>
        public static string CommandFullName_ViewPanel_LoudnessMonitor {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_LoudnessMonitor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage Workspace.
        /// </summary>
        public static string CommandFullName_ViewPanel_ManageWorkspace {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_ManageWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name Dropper.
        /// </summary>
        public static string CommandFullName_ViewPanel_NameDropper {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_NameDropper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to QCheck Playlist.
        /// </summary>
        public static string CommandFullName_ViewPanel_Playlist {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_Playlist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report Viewer.
        /// </summary>
        public static string CommandFullName_ViewPanel_ReportViewer {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_ReportViewer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SpectraScope.
        /// </summary>
        public static string CommandFullName_ViewPanel_SpectraScope {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_SpectraScope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status Panel.
        /// </summary>
        public static string CommandFullName_ViewPanel_StatusPanel {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_StatusPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to tachyon wormhole.
        /// </summary>
        public static string CommandFullName_ViewPanel_TachyonWormhole {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_TachyonWormhole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Timeline.
        /// </summary>
        public static string CommandFullName_ViewPanel_Timeline {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_Timeline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Timeline for File Difference.
        /// </summary>
        public static string CommandFullName_ViewPanel_TimelineForFileDifference {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_TimelineForFileDifference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VectorScope.
        /// </summary>
        public static string CommandFullName_ViewPanel_VectorScope {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_VectorScope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Waveforms.
        /// </summary>
        public static string CommandFullName_ViewPanel_Waveforms {
            get {
                return ResourceManager.GetString("CommandFullName_ViewPanel_Waveforms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized company web address without its protocol.
        /// </summary>
        public static string CompanyUrlWithoutProtocol {
            get {
                return ResourceManager.GetString("CompanyUrlWithoutProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modifying the mark in and out after an analysis result exists would invalidate the result. Do you wish to execute the change?.
        /// </summary>
        public static string Compar_EditMarkInOut_WhenAnalyzedResultExist_PromptMessage {
            get {
                return ResourceManager.GetString("Compar_EditMarkInOut_WhenAnalyzedResultExist_PromptMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mark in and out invalidation warning.
        /// </summary>
        public static string Compar_EditMarkInOut_WhenAnalyzedResultExist_PromptTitle {
            get {
                return ResourceManager.GetString("Compar_EditMarkInOut_WhenAnalyzedResultExist_PromptTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Frame Rate Not Matched in Source 1 and 2.
        /// </summary>
        public static string Compar_FrameRateNotMatchedInSource1and2_Label {
            get {
                return ResourceManager.GetString("Compar_FrameRateNotMatchedInSource1and2_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to These sources have a different frame rate which may affect some tests..
        /// </summary>
        public static string Compar_FrameRateNotMatchedInSource1and2_Tooltip {
            get {
                return ResourceManager.GetString("Compar_FrameRateNotMatchedInSource1and2_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load source 1 and 2 in order to use this command..
        /// </summary>
        public static string CompareFileDifference_Prompt_Title {
            get {
                return ResourceManager.GetString("CompareFileDifference_Prompt_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm Removal of Authentication ID.
        /// </summary>
        public static string ConfirmRemoveCustID {
            get {
                return ResourceManager.GetString("ConfirmRemoveCustID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set an empty project as a master project?.
        /// </summary>
        public static string ConfirmSetAsMasterProject {
            get {
                return ResourceManager.GetString("ConfirmSetAsMasterProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The project&apos;s settings will be overwritten by the master project. Do you wish to continue?.
        /// </summary>
        public static string ConfirmSetFromMasterProject {
            get {
                return ResourceManager.GetString("ConfirmSetFromMasterProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Using Cloud Program and Project Settings.
        /// </summary>
        public static string ConnectUsingCloud {
            get {
                return ResourceManager.GetString("ConnectUsingCloud", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to As Specified in App Settings.
        /// </summary>
        public static string ConnectUsingUseSettings {
            get {
                return ResourceManager.GetString("ConnectUsingUseSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send Notification for QC Report.
        /// </summary>
        public static string ContextMenu_Item_SendNotificationForQcReport {
            get {
                return ResourceManager.GetString("ContextMenu_Item_SendNotificationForQcReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Annotations.
        /// </summary>
        public static string ContextMenu_ToolWindow_AnnotationsHeader {
            get {
                return ResourceManager.GetString("ContextMenu_ToolWindow_AnnotationsHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio.
        /// </summary>
        public static string ContextMenu_ToolWindow_AudioHeader {
            get {
                return ResourceManager.GetString("ContextMenu_ToolWindow_AudioHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Comparison.
        /// </summary>
        public static string ContextMenu_ToolWindow_ComparisonHeader {
            get {
                return ResourceManager.GetString("ContextMenu_ToolWindow_ComparisonHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Curio.
        /// </summary>
        public static string ContextMenu_ToolWindow_Curio {
            get {
                return ResourceManager.GetString("ContextMenu_ToolWindow_Curio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video.
        /// </summary>
        public static string ContextMenu_ToolWindow_VideoHeader {
            get {
                return ResourceManager.GetString("ContextMenu_ToolWindow_VideoHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio Source.
        /// </summary>
        public static string ContextMenuItem_AudioSource {
            get {
                return ResourceManager.GetString("ContextMenuItem_AudioSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default.
        /// </summary>
        public static string ContextMenuItem_AudioSource_Default {
            get {
                return ResourceManager.GetString("ContextMenuItem_AudioSource_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Input.
        /// </summary>
        public static string ContextMenuItem_AudioSource_Input {
            get {
                return ResourceManager.GetString("ContextMenuItem_AudioSource_Input", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Output.
        /// </summary>
        public static string ContextMenuItem_AudioSource_Output {
            get {
                return ResourceManager.GetString("ContextMenuItem_AudioSource_Output", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export Current Workspace As Profile....
        /// </summary>
        public static string ContextMenuItem_EnvProfiles_ExportCurrentEnvAsProfile {
            get {
                return ResourceManager.GetString("ContextMenuItem_EnvProfiles_ExportCurrentEnvAsProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import Environment Profile....
        /// </summary>
        public static string ContextMenuItem_EnvProfiles_ImportProfile {
            get {
                return ResourceManager.GetString("ContextMenuItem_EnvProfiles_ImportProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load Environment Profile....
        /// </summary>
        public static string ContextMenuItem_EnvProfiles_LoadProfile {
            get {
                return ResourceManager.GetString("ContextMenuItem_EnvProfiles_LoadProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save Current Workspace To Desired Profile.
        /// </summary>
        public static string ContextMenuItem_EnvProfiles_SaveCurrentEnvAsProfile {
            get {
                return ResourceManager.GetString("ContextMenuItem_EnvProfiles_SaveCurrentEnvAsProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export Project.
        /// </summary>
        public static string ContextMenuItem_ExportProject {
            get {
                return ResourceManager.GetString("ContextMenuItem_ExportProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import Annotations....
        /// </summary>
        public static string ContextMenuItem_ImportAnnotations {
            get {
                return ResourceManager.GetString("ContextMenuItem_ImportAnnotations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import License.
        /// </summary>
        public static string ContextMenuItem_ImportLicense {
            get {
                return ResourceManager.GetString("ContextMenuItem_ImportLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import Project.
        /// </summary>
        public static string ContextMenuItem_ImportProject {
            get {
                return ResourceManager.GetString("ContextMenuItem_ImportProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load Subtitles....
        /// </summary>
        public static string ContextMenuItem_LoadSubtitles {
            get {
                return ResourceManager.GetString("ContextMenuItem_LoadSubtitles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage Docking Layout....
        /// </summary>
        public static string ContextMenuItem_ManageDockingLayout {
            get {
                return ResourceManager.GetString("ContextMenuItem_ManageDockingLayout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Synchronize Position to Other Instances.
        /// </summary>
        public static string ContextMenuItem_ManageInstanceSync {
            get {
                return ResourceManager.GetString("ContextMenuItem_ManageInstanceSync", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Curio.....
        /// </summary>
        public static string ContextMenuItem_OpenCurio {
            get {
                return ResourceManager.GetString("ContextMenuItem_OpenCurio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Dolby Vision Metadata File (XML) as Source 2.
        /// </summary>
        public static string ContextMenuItem_OpenDolbyVisionMetadataFile {
            get {
                return ResourceManager.GetString("ContextMenuItem_OpenDolbyVisionMetadataFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open File....
        /// </summary>
        public static string ContextMenuItem_OpenFile {
            get {
                return ResourceManager.GetString("ContextMenuItem_OpenFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Image Sequence Folder....
        /// </summary>
        public static string ContextMenuItem_OpenImageSequenceFolder {
            get {
                return ResourceManager.GetString("ContextMenuItem_OpenImageSequenceFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Link....
        /// </summary>
        public static string ContextMenuItem_OpenLink {
            get {
                return ResourceManager.GetString("ContextMenuItem_OpenLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Network Stream....
        /// </summary>
        public static string ContextMenuItem_OpenNetworkStream {
            get {
                return ResourceManager.GetString("ContextMenuItem_OpenNetworkStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open QC Report File....
        /// </summary>
        public static string ContextMenuItem_OpenQCReportFile {
            get {
                return ResourceManager.GetString("ContextMenuItem_OpenQCReportFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Test Pattern....
        /// </summary>
        public static string ContextMenuItem_OpenTestPattern {
            get {
                return ResourceManager.GetString("ContextMenuItem_OpenTestPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Options....
        /// </summary>
        public static string ContextMenuItem_Options {
            get {
                return ResourceManager.GetString("ContextMenuItem_Options", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to QC QuameRoer.
        /// </summary>
        public static string ContextMenuItem_QCQuameRoer {
            get {
                return ResourceManager.GetString("ContextMenuItem_QCQuameRoer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save Project As.
        /// </summary>
        public static string ContextMenuItem_SaveProjectAs {
            get {
                return ResourceManager.GetString("ContextMenuItem_SaveProjectAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to iRis Hardware Edition.
        /// </summary>
        public static string ControlledByHardwareLicense {
            get {
                return ResourceManager.GetString("ControlledByHardwareLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Convert Annotations To Time Code (RFC4515).....
        /// </summary>
        public static string ConvertAnnotationsToTimeCode {
            get {
                return ResourceManager.GetString("ConvertAnnotationsToTimeCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy.
        /// </summary>
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy Link.
        /// </summary>
        public static string CopyLinkLocation {
            get {
                return ResourceManager.GetString("CopyLinkLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot retrieve the project.
        /// </summary>
        public static string CouldNotGetProjectFromDB {
            get {
                return ResourceManager.GetString("CouldNotGetProjectFromDB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the page number for the project.
        /// </summary>
        public static string CouldNotGetProjectPageNumberFromDB {
            get {
                return ResourceManager.GetString("CouldNotGetProjectPageNumberFromDB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot save a null asset package.
        /// </summary>
        public static string CouldNotSaveNullAssetPackage {
            get {
                return ResourceManager.GetString("CouldNotSaveNullAssetPackage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot update the message.
        /// </summary>
        public static string CouldNotUpdateMessage {
            get {
                return ResourceManager.GetString("CouldNotUpdateMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error has occurred when writing the annotation to the database..
        /// </summary>
        public static string CouldNotWriteAnnotationsToDB {
            get {
                return ResourceManager.GetString("CouldNotWriteAnnotationsToDB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete selected ROI in Curio.
        /// </summary>
        public static string CurioAPIDeleteSelected {
            get {
                return ResourceManager.GetString("CurioAPIDeleteSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Curio Edit Mode.
        /// </summary>
        public static string CurioAPIEditMode {
            get {
                return ResourceManager.GetString("CurioAPIEditMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save edits in Curio.
        /// </summary>
        public static string CurioAPISaveEdits {
            get {
                return ResourceManager.GetString("CurioAPISaveEdits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undo to last saved state with Curio.
        /// </summary>
        public static string CurioAPIUndo {
            get {
                return ResourceManager.GetString("CurioAPIUndo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email.
        /// </summary>
        public static string CurioSignIn_Email {
            get {
                return ResourceManager.GetString("CurioSignIn_Email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot sign in with the wrong username or password.
        /// </summary>
        public static string CurioSignIn_FailPromptMessage {
            get {
                return ResourceManager.GetString("CurioSignIn_FailPromptMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sign In Failed.
        /// </summary>
        public static string CurioSignIn_FailPromptTitle {
            get {
                return ResourceManager.GetString("CurioSignIn_FailPromptTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        public static string CurioSignIn_Password {
            get {
                return ResourceManager.GetString("CurioSignIn_Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Curio Credential.
        /// </summary>
        public static string CurioSignIn_Title {
            get {
                return ResourceManager.GetString("CurioSignIn_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Curio Portal is Not Enabled.
        /// </summary>
        public static string CurioSignInNotice_CurioIsNotEnabled {
            get {
                return ResourceManager.GetString("CurioSignInNotice_CurioIsNotEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Curio Portal is Not Licensed.
        /// </summary>
        public static string CurioSignInNotice_CurioIsNotLicensed {
            get {
                return ResourceManager.GetString("CurioSignInNotice_CurioIsNotLicensed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Curio Portal Not Authenticated.
        /// </summary>
        public static string CurioSignInNotice_CurioNotAuthenticated {
            get {
                return ResourceManager.GetString("CurioSignInNotice_CurioNotAuthenticated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not Signed in.
        /// </summary>
        public static string CurioSignInNotice_NotSignedIn {
            get {
                return ResourceManager.GetString("CurioSignInNotice_NotSignedIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sign In.
        /// </summary>
        public static string CurioSignInNotice_SignIn {
            get {
                return ResourceManager.GetString("CurioSignInNotice_SignIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sign in to Curio.
        /// </summary>
        public static string CurioSignInNotice_SignInCurio {
            get {
                return ResourceManager.GetString("CurioSignInNotice_SignInCurio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All Emotions.
        /// </summary>
        public static string CurioTimelinePeopleMarkerSeries_AllEmotions {
            get {
                return ResourceManager.GetString("CurioTimelinePeopleMarkerSeries_AllEmotions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current annotation was removed from the annotation list..
        /// </summary>
        public static string CurrentAnnotationDeleted {
            get {
                return ResourceManager.GetString("CurrentAnnotationDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current annotation was moved to the selected location..
        /// </summary>
        public static string CurrentAnnotationMoved {
            get {
                return ResourceManager.GetString("CurrentAnnotationMoved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Currently uploading....
        /// </summary>
        public static string CurrentlyUploading {
            get {
                return ResourceManager.GetString("CurrentlyUploading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current Video Size &amp; Bits-per-Component: .
        /// </summary>
        public static string CurrentVideoSize_HeaderText {
            get {
                return ResourceManager.GetString("CurrentVideoSize_HeaderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Cloud License Key is Invalid.
        /// </summary>
        public static string CustomerIDInvalid {
            get {
                return ResourceManager.GetString("CustomerIDInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Cloud License Key is invalid for this account.
        /// </summary>
        public static string CustomerIDInvalidForThisAccount {
            get {
                return ResourceManager.GetString("CustomerIDInvalidForThisAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Cloud License Key is no longer valid.
        /// </summary>
        public static string CustomerIDNoLongerValid {
            get {
                return ResourceManager.GetString("CustomerIDNoLongerValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An authentication ID has been found.  If this ID is correct, you will now need to obtain a license file from iRis Account Handling service for mac.
        /// </summary>
        public static string CustomerIDObtainLicenseFromServer {
            get {
                return ResourceManager.GetString("CustomerIDObtainLicenseFromServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom Image Overlay.
        /// </summary>
        public static string CustomImageOverlay {
            get {
                return ResourceManager.GetString("CustomImageOverlay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom Scaling.
        /// </summary>
        public static string CustomScaling {
            get {
                return ResourceManager.GetString("CustomScaling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom Text Overlay.
        /// </summary>
        public static string CustomTextOverlay {
            get {
                return ResourceManager.GetString("CustomTextOverlay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        public static string CustomVideoScaling_Item_Description {
            get {
                return ResourceManager.GetString("CustomVideoScaling_Item_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Height.
        /// </summary>
        public static string CustomVideoScaling_Item_Height {
            get {
                return ResourceManager.GetString("CustomVideoScaling_Item_Height", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width.
        /// </summary>
        public static string CustomVideoScaling_Item_Width {
            get {
                return ResourceManager.GetString("CustomVideoScaling_Item_Width", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DB.
        /// </summary>
        public static string Database {
            get {
                return ResourceManager.GetString("Database", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to #.
        /// </summary>
        public static string DataGrid_Column_Header_RowNumber {
            get {
                return ResourceManager.GetString("DataGrid_Column_Header_RowNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Database Server: {0}
        ///
        ///Connected: &lt;Run Foreground=&quot;Lime&quot; Text=&quot;Yes&quot;/&gt;&lt;LineBreak/&gt;Current User: {1}&lt;LineBreak/&gt;Last Updated: {2}.
        /// </summary>
        public static string DBConnection_IsConnected_Tooltip_StringFormat {
            get {
                return ResourceManager.GetString("DBConnection_IsConnected_Tooltip_StringFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Database Server: {0}
        ///
        ///Connected: &lt;Run Foreground=&quot;Crimson&quot; Text=&quot;No&quot;/&gt;&lt;LineBreak/&gt;Last Updated: {1}.
        /// </summary>
        public static string DBConnection_IsNotConnectedToServer_Tooltip_StringFormat {
            get {
                return ResourceManager.GetString("DBConnection_IsNotConnectedToServer_Tooltip_StringFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error has occurred when deleting the workspaces..
        /// </summary>
        public static string DBErrorOccuredDuringDeletingWorkspace {
            get {
                return ResourceManager.GetString("DBErrorOccuredDuringDeletingWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error has occurred when trying to create a folder..
        /// </summary>
        public static string DBErrorOccurredCreatingFolder {
            get {
                return ResourceManager.GetString("DBErrorOccurredCreatingFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error has occurred when trying to create a project..
        /// </summary>
        public static string DBErrorOccurredCreatingProject {
            get {
                return ResourceManager.GetString("DBErrorOccurredCreatingProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Settings has been loaded successfully..
        /// </summary>
        public static string DBSettingsImported {
            get {
                return ResourceManager.GetString("DBSettingsImported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current Machine.
        /// </summary>
        public static string DCP_CertificateType_CurrentMachine {
            get {
                return ResourceManager.GetString("DCP_CertificateType_CurrentMachine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Customised.
        /// </summary>
        public static string DCP_CertificateType_Custom {
            get {
                return ResourceManager.GetString("DCP_CertificateType_Custom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to N/A.
        /// </summary>
        public static string DCP_CertificateType_NotAvailable {
            get {
                return ResourceManager.GetString("DCP_CertificateType_NotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to iRis Built - In Certificate.
        /// </summary>
        public static string DCP_CertificateType_Universal {
            get {
                return ResourceManager.GetString("DCP_CertificateType_Universal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export Public Certificate.
        /// </summary>
        public static string DCPManager_ExportPublicCertificate {
            get {
                return ResourceManager.GetString("DCPManager_ExportPublicCertificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Certificate Type.
        /// </summary>
        public static string DCPManager_Field_CertificateType {
            get {
                return ResourceManager.GetString("DCPManager_Field_CertificateType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CPL ID.
        /// </summary>
        public static string DCPManager_Field_CPL_ID {
            get {
                return ResourceManager.GetString("DCPManager_Field_CPL_ID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File Name.
        /// </summary>
        public static string DCPManager_Field_Filename {
            get {
                return ResourceManager.GetString("DCPManager_Field_Filename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key ID.
        /// </summary>
        public static string DCPManager_Field_Key_ID {
            get {
                return ResourceManager.GetString("DCPManager_Field_Key_ID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key Type.
        /// </summary>
        public static string DCPManager_Field_KeyType {
            get {
                return ResourceManager.GetString("DCPManager_Field_KeyType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not Valid After.
        /// </summary>
        public static string DCPManager_Field_NotValidAfter {
            get {
                return ResourceManager.GetString("DCPManager_Field_NotValidAfter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not Valid Before.
        /// </summary>
        public static string DCPManager_Field_NotValidBefore {
            get {
                return ResourceManager.GetString("DCPManager_Field_NotValidBefore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string DCPManager_Field_Status {
            get {
                return ResourceManager.GetString("DCPManager_Field_Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        public static string DCPManager_Field_Type {
            get {
                return ResourceManager.GetString("DCPManager_Field_Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Certificate.
        /// </summary>
        public static string DCPManager_Header_Certificate {
            get {
                return ResourceManager.GetString("DCPManager_Header_Certificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import Certificate.
        /// </summary>
        public static string DCPManager_ImportCertificate {
            get {
                return ResourceManager.GetString("DCPManager_ImportCertificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Browse.
        /// </summary>
        public static string DCPManager_ImportCertificate_Browse {
            get {
                return ResourceManager.GetString("DCPManager_ImportCertificate_Browse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a .CRT File.
        /// </summary>
        public static string DCPManager_ImportCertificate_DialogTitle {
            get {
                return ResourceManager.GetString("DCPManager_ImportCertificate_DialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Passphrase.
        /// </summary>
        public static string DCPManager_ImportCertificate_Field_Passphrase {
            get {
                return ResourceManager.GetString("DCPManager_ImportCertificate_Field_Passphrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Private Key File.
        /// </summary>
        public static string DCPManager_ImportCertificate_Field_PrivateKey {
            get {
                return ResourceManager.GetString("DCPManager_ImportCertificate_Field_PrivateKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Public Certificate File.
        /// </summary>
        public static string DCPManager_ImportCertificate_Field_PublicCertificate {
            get {
                return ResourceManager.GetString("DCPManager_ImportCertificate_Field_PublicCertificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import.
        /// </summary>
        public static string DCPManager_ImportCertificate_Import {
            get {
                return ResourceManager.GetString("DCPManager_ImportCertificate_Import", resourceCulture);
            }
        }
    }
}
