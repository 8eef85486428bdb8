namespace CommonControls.resources {
    public partial class Strings {
        
        public static string ToolWindow_Title_Captions_Terminal_Window_S2 {
            get {
                return ResourceManager.GetString("ToolWindow_Title_Captions_Terminal_Window_S2", resourceCulture);
            }
        }
        
        public static string ToolWindow_Title_Captions_Terminal_Window_S3 {
            get {
                return ResourceManager.GetString("ToolWindow_Title_Captions_Terminal_Window_S3", resourceCulture);
            }
        }
        
        public static string ToolWindow_Title_Captions_Terminal_Window_S4 {
            get {
                return ResourceManager.GetString("ToolWindow_Title_Captions_Terminal_Window_S4", resourceCulture);
            }
        }
        
        public static string ToolWindow_Title_Captions_Terminal_Window_S5 {
            get {
                return ResourceManager.GetString("ToolWindow_Title_Captions_Terminal_Window_S5", resourceCulture);
            }
        }
        
        public static string ToolWindow_Title_Captions_Terminal_Window_S6 {
            get {
                return ResourceManager.GetString("ToolWindow_Title_Captions_Terminal_Window_S6", resourceCulture);
            }
        }
        
        public static string ToolWindow_Title_Captions_Terminal_Window_XDS {
            get {
                return ResourceManager.GetString("ToolWindow_Title_Captions_Terminal_Window_XDS", resourceCulture);
            }
        }
        
        public static string ToolWindow_Title_CurioCaptions {
            get {
                return ResourceManager.GetString("ToolWindow_Title_CurioCaptions", resourceCulture);
            }
        }
        
        public static string ToolWindow_Title_CurioOCR {
            get {
                return ResourceManager.GetString("ToolWindow_Title_CurioOCR", resourceCulture);
            }
        }
        
        public static string ToolWindow_Title_CurioSearcher {
            get {
                return ResourceManager.GetString("ToolWindow_Title_CurioSearcher", resourceCulture);
            }
        }
        
        public static string ToolWindow_Title_CurioSpeechToText {
            get {
                return ResourceManager.GetString("ToolWindow_Title_CurioSpeechToText", resourceCulture);
            }
        }
        
        public static string ToolWindow_Title_CurioTagsAndDecriptions {
            get {
                return ResourceManager.GetString("ToolWindow_Title_CurioTagsAndDecriptions", resourceCulture);
            }
        }
        
        public static string ToolWindow_Title_DorsaDexFarm {
            get {
                return ResourceManager.GetString("ToolWindow_Title_DorsaDexFarm", resourceCulture);
            }
        }
        
        public static string ToolWindow_Title_Logging {
            get {
                return ResourceManager.GetString("ToolWindow_Title_Logging", resourceCulture);
            }
        }
        
        public static string ToolWindow_Title_TachyonWormhole {
            get {
                return ResourceManager.GetString("ToolWindow_Title_TachyonWormhole", resourceCulture);
            }
        }
        
        public static string ToolWindowTitle_AudioSourceClause {
            get {
                return ResourceManager.GetString("ToolWindowTitle_AudioSourceClause", resourceCulture);
            }
        }
        
        public static string ToolWindowTitle_AudioSourceClause_Input {
            get {
                return ResourceManager.GetString("ToolWindowTitle_AudioSourceClause_Input", resourceCulture);
            }
        }
        
        public static string ToolWindowTitle_AudioSourceClause_Output {
            get {
                return ResourceManager.GetString("ToolWindowTitle_AudioSourceClause_Output", resourceCulture);
            }
        }
        
        public static string Trademark {
            get {
                return ResourceManager.GetString("Trademark", resourceCulture);
            }
        }
        
        public static string TranscodeVideoExport_Prompt_Title {
            get {
                return ResourceManager.GetString("TranscodeVideoExport_Prompt_Title", resourceCulture);
            }
        }
        
        public static string TrialMode {
            get {
                return ResourceManager.GetString("TrialMode", resourceCulture);
            }
        }
        
        public static string TryingToAuthenticateUser {
            get {
                return ResourceManager.GetString("TryingToAuthenticateUser", resourceCulture);
            }
        }
        
        public static string TryingToConnectToDB {
            get {
                return ResourceManager.GetString("TryingToConnectToDB", resourceCulture);
            }
        }
        
        public static string UnableToLoadFile {
            get {
                return ResourceManager.GetString("UnableToLoadFile", resourceCulture);
            }
        }
        
        public static string Unit_dB {
            get {
                return ResourceManager.GetString("Unit_dB", resourceCulture);
            }
        }
        
        public static string Unit_dBFS {
            get {
                return ResourceManager.GetString("Unit_dBFS", resourceCulture);
            }
        }
        
        public static string Unit_LoudnessRange {
            get {
                return ResourceManager.GetString("Unit_LoudnessRange", resourceCulture);
            }
        }
        
        public static string Unit_LoudnessWindow_x100ms {
            get {
                return ResourceManager.GetString("Unit_LoudnessWindow_x100ms", resourceCulture);
            }
        }
        
        public static string Unit_LUFS {
            get {
                return ResourceManager.GetString("Unit_LUFS", resourceCulture);
            }
        }
        
        public static string Unit_Millisecond {
            get {
                return ResourceManager.GetString("Unit_Millisecond", resourceCulture);
            }
        }
        
        public static string Unit_Second {
            get {
                return ResourceManager.GetString("Unit_Second", resourceCulture);
            }
        }
        
        public static string UnknownAuthenticationError {
            get {
                return ResourceManager.GetString("UnknownAuthenticationError", resourceCulture);
            }
        }
        
        public static string UnknownLoginError {
            get {
                return ResourceManager.GetString("UnknownLoginError", resourceCulture);
            }
        }
        
        public static string UpdateNotice_MessageBox_Title_Format {
            get {
                return ResourceManager.GetString("UpdateNotice_MessageBox_Title_Format", resourceCulture);
            }
        }
        
        public static string UpdateNotice_Notice_Prefix_Format {
            get {
                return ResourceManager.GetString("UpdateNotice_Notice_Prefix_Format", resourceCulture);
            }
        }
        
        public static string UpdateNotice_Notice_Suffix {
            get {
                return ResourceManager.GetString("UpdateNotice_Notice_Suffix", resourceCulture);
            }
        }
        
        public static string UpdateNotice_ReleaseDate_Format {
            get {
                return ResourceManager.GetString("UpdateNotice_ReleaseDate_Format", resourceCulture);
            }
        }
        
        public static string UpdateNotice_ReleaseNote {
            get {
                return ResourceManager.GetString("UpdateNotice_ReleaseNote", resourceCulture);
            }
        }
        
        public static string UseExistingFile {
            get {
                return ResourceManager.GetString("UseExistingFile", resourceCulture);
            }
        }
        
        public static string UseGlobalCaptionsOffsets {
            get {
                return ResourceManager.GetString("UseGlobalCaptionsOffsets", resourceCulture);
            }
        }
        
        public static string UseIrisCloudService {
            get {
                return ResourceManager.GetString("UseIrisCloudService", resourceCulture);
            }
        }
        
        public static string UserAccountSetupCompleted {
            get {
                return ResourceManager.GetString("UserAccountSetupCompleted", resourceCulture);
            }
        }
        
        public static string UserAuthenticated {
            get {
                return ResourceManager.GetString("UserAuthenticated", resourceCulture);
            }
        }
        
        public static string UserBlackListedOrNotWhiteListed {
            get {
                return ResourceManager.GetString("UserBlackListedOrNotWhiteListed", resourceCulture);
            }
        }
        
        public static string UserNotExist {
            get {
                return ResourceManager.GetString("UserNotExist", resourceCulture);
            }
        }
        
        public static string UserNotMemberOfProjects {
            get {
                return ResourceManager.GetString("UserNotMemberOfProjects", resourceCulture);
            }
        }
        
        public static string ValidateSubtitleTimecodes {
            get {
                return ResourceManager.GetString("ValidateSubtitleTimecodes", resourceCulture);
            }
        }
        
        public static string ValidatingLicences {
            get {
                return ResourceManager.GetString("ValidatingLicences", resourceCulture);
            }
        }
        
        public static string ValidationCodeAppliedAlready {
            get {
                return ResourceManager.GetString("ValidationCodeAppliedAlready", resourceCulture);
            }
        }
        
        public static string ValidationCodeInvalid {
            get {
                return ResourceManager.GetString("ValidationCodeInvalid", resourceCulture);
            }
        }
        
        public static string ValidationCodeNotEntered {
            get {
                return ResourceManager.GetString("ValidationCodeNotEntered", resourceCulture);
            }
        }
        
        public static string ValidationCodeSuccess {
            get {
                return ResourceManager.GetString("ValidationCodeSuccess", resourceCulture);
            }
        }
        
        public static string Vectorscope_ColorMatrix {
            get {
                return ResourceManager.GetString("Vectorscope_ColorMatrix", resourceCulture);
            }
        }
        
        public static string Vectorscope_ColorRange {
            get {
                return ResourceManager.GetString("Vectorscope_ColorRange", resourceCulture);
            }
        }
        
        public static string Vectorscope_GraticulePercent {
            get {
                return ResourceManager.GetString("Vectorscope_GraticulePercent", resourceCulture);
            }
        }
        
        public static string Vectorscope_Size {
            get {
                return ResourceManager.GetString("Vectorscope_Size", resourceCulture);
            }
        }
        
        public static string VerifyOTP {
            get {
                return ResourceManager.GetString("VerifyOTP", resourceCulture);
            }
        }
        
        public static string VerifyOTPResult {
            get {
                return ResourceManager.GetString("VerifyOTPResult", resourceCulture);
            }
        }
        
        public static string Quamero_Icon_Alert_Info_Reject {
            get {
                return ResourceManager.GetString("Quamero_Icon_Alert_Info_Reject", resourceCulture);
            }
        }
        
        public static string Quamero_Icon_Alert_Info_Tooltip {
            get {
                return ResourceManager.GetString("Quamero_Icon_Alert_Info_Tooltip", resourceCulture);
            }
        }
        
        public static string Quamero_Icon_Alert_Info_Warning {
            get {
                return ResourceManager.GetString("Quamero_Icon_Alert_Info_Warning", resourceCulture);
            }
        }
        
        public static string QuameroerFileNotExist {
            get {
                return ResourceManager.GetString("QuameroerFileNotExist", resourceCulture);
            }
        }
        
        public static string VideoAndQuameroerFileNotExist {
            get {
                return ResourceManager.GetString("VideoAndQuameroerFileNotExist", resourceCulture);
            }
        }
        
        public static string VideoControls {
            get {
                return ResourceManager.GetString("VideoControls", resourceCulture);
            }
        }
        
        public static string VideoFileNotExist {
            get {
                return ResourceManager.GetString("VideoFileNotExist", resourceCulture);
            }
        }
        
        public static string VideoFileNotExistForPlayback {
            get {
                return ResourceManager.GetString("VideoFileNotExistForPlayback", resourceCulture);
            }
        }
        
        public static string VideoFileNotSpecified {
            get {
                return ResourceManager.GetString("VideoFileNotSpecified", resourceCulture);
            }
        }
        
        public static string VideoIsDF_SCCIsNDF {
            get {
                return ResourceManager.GetString("VideoIsDF_SCCIsNDF", resourceCulture);
            }
        }
        
        public static string VideoIsNDF_SCCIsDF {
            get {
                return ResourceManager.GetString("VideoIsNDF_SCCIsDF", resourceCulture);
            }
        }
        
        public static string VideoProperties {
            get {
                return ResourceManager.GetString("VideoProperties", resourceCulture);
            }
        }
        
        public static string VideoScaling {
            get {
                return ResourceManager.GetString("VideoScaling", resourceCulture);
            }
        }
        
        public static string VideoToolbar {
            get {
                return ResourceManager.GetString("VideoToolbar", resourceCulture);
            }
        }
        
        public static string Volume {
            get {
                return ResourceManager.GetString("Volume", resourceCulture);
            }
        }
        
        public static string WampHostManagerLoadSettings {
            get {
                return ResourceManager.GetString("WampHostManagerLoadSettings", resourceCulture);
            }
        }
        
        public static string WarnUserSCCTextDisplayTimeTooShort {
            get {
                return ResourceManager.GetString("WarnUserSCCTextDisplayTimeTooShort", resourceCulture);
            }
        }
        
        public static string WaveformMonitor_ColorRange {
            get {
                return ResourceManager.GetString("WaveformMonitor_ColorRange", resourceCulture);
            }
        }
        
        public static string WaveformMonitor_Mode {
            get {
                return ResourceManager.GetString("WaveformMonitor_Mode", resourceCulture);
            }
        }
        
        public static string WaveformMonitor_Size {
            get {
                return ResourceManager.GetString("WaveformMonitor_Size", resourceCulture);
            }
        }
        
        public static string WindowTitle_AssetMetadata {
            get {
                return ResourceManager.GetString("WindowTitle_AssetMetadata", resourceCulture);
            }
        }
        
        public static string WindowTitle_AssetMetadata_CompareSource {
            get {
                return ResourceManager.GetString("WindowTitle_AssetMetadata_CompareSource", resourceCulture);
            }
        }
        
        public static string WindowTitle_AssetMetadata_CompareSource1 {
            get {
                return ResourceManager.GetString("WindowTitle_AssetMetadata_CompareSource1", resourceCulture);
            }
        }
        
        public static string WindowTitle_AudioMeter {
            get {
                return ResourceManager.GetString("WindowTitle_AudioMeter", resourceCulture);
            }
        }
        
        public static string WindowTitle_AudioMixer {
            get {
                return ResourceManager.GetString("WindowTitle_AudioMixer", resourceCulture);
            }
        }
        
        public static string WindowTitle_AudioPhaseMeter {
            get {
                return ResourceManager.GetString("WindowTitle_AudioPhaseMeter", resourceCulture);
            }
        }
        
        public static string WindowTitle_AudioRouting {
            get {
                return ResourceManager.GetString("WindowTitle_AudioRouting", resourceCulture);
            }
        }
        
        public static string WindowTitle_AudioWaveforms {
            get {
                return ResourceManager.GetString("WindowTitle_AudioWaveforms", resourceCulture);
            }
        }
        
        public static string WindowTitle_Comparison_CompareResult {
            get {
                return ResourceManager.GetString("WindowTitle_Comparison_CompareResult", resourceCulture);
            }
        }
        
        public static string WindowTitle_Comparison_CompareSource {
            get {
                return ResourceManager.GetString("WindowTitle_Comparison_CompareSource", resourceCulture);
            }
        }
        
        public static string WindowTitle_DocumentViewer {
            get {
                return ResourceManager.GetString("WindowTitle_DocumentViewer", resourceCulture);
            }
        }
        
        public static string WindowTitle_LoudnessMonitor {
            get {
                return ResourceManager.GetString("WindowTitle_LoudnessMonitor", resourceCulture);
            }
        }
        
        public static string WindowTitle_ManageWorkspace {
            get {
                return ResourceManager.GetString("WindowTitle_ManageWorkspace", resourceCulture);
            }
        }
        
        public static string WindowTitle_NameDropper {
            get {
                return ResourceManager.GetString("WindowTitle_NameDropper", resourceCulture);
            }
        }
        
        public static string WindowTitle_Playlist {
            get {
                return ResourceManager.GetString("WindowTitle_Playlist", resourceCulture);
            }
        }
        
        public static string WindowTitle_ProjectWorklist {
            get {
                return ResourceManager.GetString("WindowTitle_ProjectWorklist", resourceCulture);
            }
        }
        
        public static string WindowTitle_Spectrascope {
            get {
                return ResourceManager.GetString("WindowTitle_Spectrascope", resourceCulture);
            }
        }
        
        public static string WindowTitle_StatusPanel {
            get {
                return ResourceManager.GetString("WindowTitle_StatusPanel", resourceCulture);
            }
        }
        
        public static string WindowTitle_SubtitleViewer {
            get {
                return ResourceManager.GetString("WindowTitle_SubtitleViewer", resourceCulture);
            }
        }
        
        public static string WindowTitle_Timeline {
            get {
                return ResourceManager.GetString("WindowTitle_Timeline", resourceCulture);
            }
        }
        
        public static string WindowTitle_TimelineForAnalyzedResults {
            get {
                return ResourceManager.GetString("WindowTitle_TimelineForAnalyzedResults", resourceCulture);
            }
        }
        
        public static string WindowTitle_Vectorscope {
            get {
                return ResourceManager.GetString("WindowTitle_Vectorscope", resourceCulture);
            }
        }
        
        public static string WindowTitle_Waveforms {
            get {
                return ResourceManager.GetString("WindowTitle_Waveforms", resourceCulture);
            }
        }
        
        public static string Workspace_AddImageSequenceFolderToPackage {
            get {
                return ResourceManager.GetString("Workspace_AddImageSequenceFolderToPackage", resourceCulture);
            }
        }
        
        public static string Workspace_AddNetworkStreamToPackage {
            get {
                return ResourceManager.GetString("Workspace_AddNetworkStreamToPackage", resourceCulture);
            }
        }
        
        public static string Workspace_AddVideoFileToPackage {
            get {
                return ResourceManager.GetString("Workspace_AddVideoFileToPackage", resourceCulture);
            }
        }
        
        public static string Workspace_SaveCurrentAssetToProject {
            get {
                return ResourceManager.GetString("Workspace_SaveCurrentAssetToProject", resourceCulture);
            }
        }
        
        public static string WorkspaceNameExists {
            get {
                return ResourceManager.GetString("WorkspaceNameExists", resourceCulture);
            }
        }
        
        public static string WorkspaceNotCreatedUserNotLoggedIn {
            get {
                return ResourceManager.GetString("WorkspaceNotCreatedUserNotLoggedIn", resourceCulture);
            }
        }
        
        public static string XMLFileCannotBeEmpty {
            get {
                return ResourceManager.GetString("XMLFileCannotBeEmpty", resourceCulture);
            }
        }
        
        public static string XMLStringCannotBeEmpty {
            get {
                return ResourceManager.GetString("XMLStringCannotBeEmpty", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static string YouDoNotHave_AccessToThisProject {
            get {
                return ResourceManager.GetString("YouDoNotHave AccessToThisProject", resourceCulture);
            }
        }
        
        public static string YourPasswordIsIncorrect {
            get {
                return ResourceManager.GetString("YourPasswordIsIncorrect", resourceCulture);
            }
        }
        
        public static string Zoom {
            get {
                return ResourceManager.GetString("Zoom", resourceCulture);
            }
        }
    }
}
