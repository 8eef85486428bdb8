namespace CommonControls.resources {
    public partial class Strings {

        public static string Options_Field_HDR_Overlay_FilterLineRangeGraph {
            get {
                return ResourceManager.GetString("Options_Field_HDR_Overlay_FilterLineRangeGraph", resourceCulture);
            }
        }

        public static string Options_Field_HDR_Overlay_WarningColor {
            get {
                return ResourceManager.GetString("Options_Field_HDR_Overlay_WarningColor", resourceCulture);
            }
        }

        public static string Options_Field_HDR_PQSetting_Blue {
            get {
                return ResourceManager.GetString("Options_Field_HDR_PQSetting_Blue", resourceCulture);
            }
        }

        public static string Options_Field_HDR_PQSetting_ColorPrimaryType {
            get {
                return ResourceManager.GetString("Options_Field_HDR_PQSetting_ColorPrimaryType", resourceCulture);
            }
        }

        public static string Options_Field_HDR_PQSetting_Green {
            get {
                return ResourceManager.GetString("Options_Field_HDR_PQSetting_Green", resourceCulture);
            }
        }

        public static string Options_Field_HDR_PQSetting_LuminanceMax {
            get {
                return ResourceManager.GetString("Options_Field_HDR_PQSetting_LuminanceMax", resourceCulture);
            }
        }

        public static string Options_Field_HDR_PQSetting_LuminanceMin {
            get {
                return ResourceManager.GetString("Options_Field_HDR_PQSetting_LuminanceMin", resourceCulture);
            }
        }

        public static string Options_Field_HDR_PQSetting_MaxCLL {
            get {
                return ResourceManager.GetString("Options_Field_HDR_PQSetting_MaxCLL", resourceCulture);
            }
        }

        public static string Options_Field_HDR_PQSetting_MaxFALL {
            get {
                return ResourceManager.GetString("Options_Field_HDR_PQSetting_MaxFALL", resourceCulture);
            }
        }

        public static string Options_Field_HDR_PQSetting_Red {
            get {
                return ResourceManager.GetString("Options_Field_HDR_PQSetting_Red", resourceCulture);
            }
        }

        public static string Options_Field_HDR_PQSetting_WhitePoint {
            get {
                return ResourceManager.GetString("Options_Field_HDR_PQSetting_WhitePoint", resourceCulture);
            }
        }

        public static string Options_Field_HDR_SourceLuminance_Unit {
            get {
                return ResourceManager.GetString("Options_Field_HDR_SourceLuminance_Unit", resourceCulture);
            }
        }

        public static string Options_Field_HDR_TestSplitScreen {
            get {
                return ResourceManager.GetString("Options_Field_HDR_TestSplitScreen", resourceCulture);
            }
        }

        public static string Options_Field_HEVCThreads {
            get {
                return ResourceManager.GetString("Options_Field_HEVCThreads", resourceCulture);
            }
        }

        public static string Options_Field_Hour {
            get {
                return ResourceManager.GetString("Options_Field_Hour", resourceCulture);
            }
        }

        public static string Options_Field_Hz {
            get {
                return ResourceManager.GetString("Options_Field_Hz", resourceCulture);
            }
        }

        public static string Options_Field_InterlaceJogMode {
            get {
                return ResourceManager.GetString("Options_Field_InterlaceJogMode", resourceCulture);
            }
        }

        public static string Options_Field_J2KDecoderSettings {
            get {
                return ResourceManager.GetString("Options_Field_J2KDecoderSettings", resourceCulture);
            }
        }

        public static string Options_Field_J2kThreads {
            get {
                return ResourceManager.GetString("Options_Field_J2kThreads", resourceCulture);
            }
        }

        public static string Options_Field_JogSensitivity {
            get {
                return ResourceManager.GetString("Options_Field_JogSensitivity", resourceCulture);
            }
        }

        public static string Options_Field_KiloBytes {
            get {
                return ResourceManager.GetString("Options_Field_KiloBytes", resourceCulture);
            }
        }

        public static string Options_Field_LanguageDetection_ConfidenceThreshold {
            get {
                return ResourceManager.GetString("Options_Field_LanguageDetection_ConfidenceThreshold", resourceCulture);
            }
        }

        public static string Options_Field_LanguageDetection_CpuThreadPercent {
            get {
                return ResourceManager.GetString("Options_Field_LanguageDetection_CpuThreadPercent", resourceCulture);
            }
        }

        public static string Options_Field_LanguageDetection_MaxDuration {
            get {
                return ResourceManager.GetString("Options_Field_LanguageDetection_MaxDuration", resourceCulture);
            }
        }

        public static string Options_Field_LanguageDetection_MaxNoOfInstances {
            get {
                return ResourceManager.GetString("Options_Field_LanguageDetection_MaxNoOfInstances", resourceCulture);
            }
        }

        public static string Options_Field_LanguageDetection_ModelType {
            get {
                return ResourceManager.GetString("Options_Field_LanguageDetection_ModelType", resourceCulture);
            }
        }

        public static string Options_Field_LanguageDetection_StartOffset {
            get {
                return ResourceManager.GetString("Options_Field_LanguageDetection_StartOffset", resourceCulture);
            }
        }

        public static string Options_Field_Mbps {
            get {
                return ResourceManager.GetString("Options_Field_Mbps", resourceCulture);
            }
        }

        public static string Options_Field_MediaMatch_DiffThresholdPercent {
            get {
                return ResourceManager.GetString("Options_Field_MediaMatch_DiffThresholdPercent", resourceCulture);
            }
        }

        public static string Options_Field_MediaMatch_GridSize {
            get {
                return ResourceManager.GetString("Options_Field_MediaMatch_GridSize", resourceCulture);
            }
        }

        public static string Options_Field_MediaMatch_LogEnable {
            get {
                return ResourceManager.GetString("Options_Field_MediaMatch_LogEnable", resourceCulture);
            }
        }

        public static string Options_Field_MediaMatch_LogThresholdPercent {
            get {
                return ResourceManager.GetString("Options_Field_MediaMatch_LogThresholdPercent", resourceCulture);
            }
        }

        public static string Options_Field_Minute {
            get {
                return ResourceManager.GetString("Options_Field_Minute", resourceCulture);
            }
        }

        public static string Options_Field_MXF_DefaultTimecodeTrack {
            get {
                return ResourceManager.GetString("Options_Field_MXF_DefaultTimecodeTrack", resourceCulture);
            }
        }

        public static string Options_Field_MXF_DefaultTimecodeTrack_MaterialPackage {
            get {
                return ResourceManager.GetString("Options_Field_MXF_DefaultTimecodeTrack_MaterialPackage", resourceCulture);
            }
        }

        public static string Options_Field_MXF_DefaultTimecodeTrack_SourcePackage {
            get {
                return ResourceManager.GetString("Options_Field_MXF_DefaultTimecodeTrack_SourcePackage", resourceCulture);
            }
        }

        public static string Options_Field_NeverPromptIfNotFoundAndUseDefault {
            get {
                return ResourceManager.GetString("Options_Field_NeverPromptIfNotFoundAndUseDefault", resourceCulture);
            }
        }

        public static string Options_Field_PC_OverlaySettings_SafeAreaMarkerPercentage {
            get {
                return ResourceManager.GetString("Options_Field_PC_OverlaySettings_SafeAreaMarkerPercentage", resourceCulture);
            }
        }

        public static string Options_Field_PercentSign {
            get {
                return ResourceManager.GetString("Options_Field_PercentSign", resourceCulture);
            }
        }

        public static string Options_Field_Playback_EnableAlphaChannel {
            get {
                return ResourceManager.GetString("Options_Field_Playback_EnableAlphaChannel", resourceCulture);
            }
        }

        public static string Options_Field_Playback_EnableAudioWhenShuttle {
            get {
                return ResourceManager.GetString("Options_Field_Playback_EnableAudioWhenShuttle", resourceCulture);
            }
        }

        public static string Options_Field_Playback_EnablePCDisplay {
            get {
                return ResourceManager.GetString("Options_Field_Playback_EnablePCDisplay", resourceCulture);
            }
        }

        public static string Options_Field_Playback_ForceInterlace {
            get {
                return ResourceManager.GetString("Options_Field_Playback_ForceInterlace", resourceCulture);
            }
        }

        public static string Options_Field_Playback_PlayImmediatelyOnLoad {
            get {
                return ResourceManager.GetString("Options_Field_Playback_PlayImmediatelyOnLoad", resourceCulture);
            }
        }

        public static string Options_Field_Playback_ResumePlaybackAfterSelectingAnnotation {
            get {
                return ResourceManager.GetString("Options_Field_Playback_ResumePlaybackAfterSelectingAnnotation", resourceCulture);
            }
        }

        public static string Options_Field_Playback_ResumePlaybackAfterSrubbing {
            get {
                return ResourceManager.GetString("Options_Field_Playback_ResumePlaybackAfterSrubbing", resourceCulture);
            }
        }

        public static string Options_Field_Playback_ShowBadFrames {
            get {
                return ResourceManager.GetString("Options_Field_Playback_ShowBadFrames", resourceCulture);
            }
        }

        public static string Options_Field_Playback_ShowD10VANC {
            get {
                return ResourceManager.GetString("Options_Field_Playback_ShowD10VANC", resourceCulture);
            }
        }

        public static string Options_Field_Playback_SwapFieldOrder {
            get {
                return ResourceManager.GetString("Options_Field_Playback_SwapFieldOrder", resourceCulture);
            }
        }

        public static string Options_Field_Playback_SwapInterlace {
            get {
                return ResourceManager.GetString("Options_Field_Playback_SwapInterlace", resourceCulture);
            }
        }

        public static string Options_Field_PlayBuffersTimeSeconds {
            get {
                return ResourceManager.GetString("Options_Field_PlayBuffersTimeSeconds", resourceCulture);
            }
        }

        public static string Options_Field_PlayCacheBuffers {
            get {
                return ResourceManager.GetString("Options_Field_PlayCacheBuffers", resourceCulture);
            }
        }

        public static string Options_Field_PlaylistActionWhenOpenFile_AppendFile {
            get {
                return ResourceManager.GetString("Options_Field_PlaylistActionWhenOpenFile_AppendFile", resourceCulture);
            }
        }

        public static string Options_Field_PlaylistActionWhenOpenFile_Default {
            get {
                return ResourceManager.GetString("Options_Field_PlaylistActionWhenOpenFile_Default", resourceCulture);
            }
        }

        public static string Options_Field_PlaylistActionWhenOpenFile_PromptToAppendFile {
            get {
                return ResourceManager.GetString("Options_Field_PlaylistActionWhenOpenFile_PromptToAppendFile", resourceCulture);
            }
        }

        public static string Options_Field_PromptOnlyWhenFrameRateIsNotFound {
            get {
                return ResourceManager.GetString("Options_Field_PromptOnlyWhenFrameRateIsNotFound", resourceCulture);
            }
        }

        public static string Options_Field_ProResThreads {
            get {
                return ResourceManager.GetString("Options_Field_ProResThreads", resourceCulture);
            }
        }

        public static string Options_Field_Quality {
            get {
                return ResourceManager.GetString("Options_Field_Quality", resourceCulture);
            }
        }

        public static string Options_Field_ReadAheadFrames {
            get {
                return ResourceManager.GetString("Options_Field_ReadAheadFrames", resourceCulture);
            }
        }

        public static string Options_Field_ResyncOnBufferUnderrun {
            get {
                return ResourceManager.GetString("Options_Field_ResyncOnBufferUnderrun", resourceCulture);
            }
        }

        public static string Options_Field_RGB_Blue {
            get {
                return ResourceManager.GetString("Options_Field_RGB_Blue", resourceCulture);
            }
        }

        public static string Options_Field_RGB_Green {
            get {
                return ResourceManager.GetString("Options_Field_RGB_Green", resourceCulture);
            }
        }

        public static string Options_Field_RGB_Red {
            get {
                return ResourceManager.GetString("Options_Field_RGB_Red", resourceCulture);
            }
        }

        public static string Options_Field_RGBGamma {
            get {
                return ResourceManager.GetString("Options_Field_RGBGamma", resourceCulture);
            }
        }

        public static string Options_Field_RS422Settings {
            get {
                return ResourceManager.GetString("Options_Field_RS422Settings", resourceCulture);
            }
        }

        public static string Options_Field_ScalingMode {
            get {
                return ResourceManager.GetString("Options_Field_ScalingMode", resourceCulture);
            }
        }

        public static string Options_Field_SDI_Allow_VBI_VANC_Data {
            get {
                return ResourceManager.GetString("Options_Field_SDI_Allow_VBI_VANC_Data", resourceCulture);
            }
        }

        public static string Options_Field_SDI_Allow_VBI_VANC_Digital {
            get {
                return ResourceManager.GetString("Options_Field_SDI_Allow_VBI_VANC_Digital", resourceCulture);
            }
        }

        public static string Options_Field_SDI_AlwaysUseDualCards {
            get {
                return ResourceManager.GetString("Options_Field_SDI_AlwaysUseDualCards", resourceCulture);
            }
        }

        public static string Options_Field_SDI_CardType {
            get {
                return ResourceManager.GetString("Options_Field_SDI_CardType", resourceCulture);
            }
        }

        public static string Options_Field_SDI_CGI_RGB_Range {
            get {
                return ResourceManager.GetString("Options_Field_SDI_CGI_RGB_Range", resourceCulture);
            }
        }

        public static string Options_Field_SDI_CGI_RGB_Range_AJA {
            get {
                return ResourceManager.GetString("Options_Field_SDI_CGI_RGB_Range_AJA", resourceCulture);
            }
        }

        public static string Options_Field_SDI_ColorSpaceAndComponentDepth {
            get {
                return ResourceManager.GetString("Options_Field_SDI_ColorSpaceAndComponentDepth", resourceCulture);
            }
        }

        public static string Options_Field_SDI_DefaultCardNo {
            get {
                return ResourceManager.GetString("Options_Field_SDI_DefaultCardNo", resourceCulture);
            }
        }

        public static string Options_Field_SDI_DefaultChannelNo {
            get {
                return ResourceManager.GetString("Options_Field_SDI_DefaultChannelNo", resourceCulture);
            }
        }

        public static string Options_Field_SDI_Enable {
            get {
                return ResourceManager.GetString("Options_Field_SDI_Enable", resourceCulture);
            }
        }

        public static string Options_Field_SDI_EnableDualLinkOutput {
            get {
                return ResourceManager.GetString("Options_Field_SDI_EnableDualLinkOutput", resourceCulture);
            }
        }

        public static string Options_Field_SDI_EnableDualLinkOutput_Aja {
            get {
                return ResourceManager.GetString("Options_Field_SDI_EnableDualLinkOutput_Aja", resourceCulture);
            }
        }

        public static string Options_Field_SDI_EnableTSISampleInterlace {
            get {
                return ResourceManager.GetString("Options_Field_SDI_EnableTSISampleInterlace", resourceCulture);
            }
        }

        public static string Options_Field_SDI_ForceHDColorSpaceAndDepth {
            get {
                return ResourceManager.GetString("Options_Field_SDI_ForceHDColorSpaceAndDepth", resourceCulture);
            }
        }

        public static string Options_Field_SDI_ForcePSFfor23to30fps {
            get {
                return ResourceManager.GetString("Options_Field_SDI_ForcePSFfor23to30fps", resourceCulture);
            }
        }

        public static string Options_Field_SDI_Genlock {
            get {
                return ResourceManager.GetString("Options_Field_SDI_Genlock", resourceCulture);
            }
        }

        public static string Options_Field_SDI_Genlock_HPhase {
            get {
                return ResourceManager.GetString("Options_Field_SDI_Genlock_HPhase", resourceCulture);
            }
        }

        public static string Options_Field_SDI_Genlock_Line {
            get {
                return ResourceManager.GetString("Options_Field_SDI_Genlock_Line", resourceCulture);
            }
        }

        public static string Options_Field_SDI_Genlock_Source {
            get {
                return ResourceManager.GetString("Options_Field_SDI_Genlock_Source", resourceCulture);
            }
        }

        public static string Options_Field_SDI_Genlock_VPhase {
            get {
                return ResourceManager.GetString("Options_Field_SDI_Genlock_VPhase", resourceCulture);
            }
        }

        public static string Options_Field_SDI_HDR_Enabled {
            get {
                return ResourceManager.GetString("Options_Field_SDI_HDR_Enabled", resourceCulture);
            }
        }

        public static string Options_Field_SDI_IsNotAvailableNotice {
            get {
                return ResourceManager.GetString("Options_Field_SDI_IsNotAvailableNotice", resourceCulture);
            }
        }

        public static string Options_Field_SDI_Settings {
            get {
                return ResourceManager.GetString("Options_Field_SDI_Settings", resourceCulture);
            }
        }

        public static string Options_Field_SDI_Use3GLevelB {
            get {
                return ResourceManager.GetString("Options_Field_SDI_Use3GLevelB", resourceCulture);
            }
        }

        public static string Options_Field_SDI_Use3GLevelB_Ajax {
            get {
                return ResourceManager.GetString("Options_Field_SDI_Use3GLevelB_Ajax", resourceCulture);
            }
        }

        public static string Options_Field_Second {
            get {
                return ResourceManager.GetString("Options_Field_Second", resourceCulture);
            }
        }

        public static string Options_Field_Spectrascope_Size {
            get {
                return ResourceManager.GetString("Options_Field_Spectrascope_Size", resourceCulture);
            }
        }

        public static string Options_Field_StartPlaybackAfterBuffersAreFilledWith {
            get {
                return ResourceManager.GetString("Options_Field_StartPlaybackAfterBuffersAreFilledWith", resourceCulture);
            }
        }

        public static string Options_Field_StreamsPlayback_CustomReadStreamConfigs {
            get {
                return ResourceManager.GetString("Options_Field_StreamsPlayback_CustomReadStreamConfigs", resourceCulture);
            }
        }

        public static string Options_Field_StreamsPlayback_ReadStreamConfig {
            get {
                return ResourceManager.GetString("Options_Field_StreamsPlayback_ReadStreamConfig", resourceCulture);
            }
        }

        public static string Options_Field_StreamsPlayback_StreamMinBufferTime {
            get {
                return ResourceManager.GetString("Options_Field_StreamsPlayback_StreamMinBufferTime", resourceCulture);
            }
        }

        public static string Options_Field_StreamsPlayback_StreamStartTimeout {
            get {
                return ResourceManager.GetString("Options_Field_StreamsPlayback_StreamStartTimeout", resourceCulture);
            }
        }

        public static string Options_Field_StreamsPlayback_StreamUpdateTime {
            get {
                return ResourceManager.GetString("Options_Field_StreamsPlayback_StreamUpdateTime", resourceCulture);
            }
        }

        public static string Options_Field_StreamsPlayback_SystemReadStreamConfigs {
            get {
                return ResourceManager.GetString("Options_Field_StreamsPlayback_SystemReadStreamConfigs", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_AlwaysUserSolidTextBackgroundWithTransparency {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_AlwaysUserSolidTextBackgroundWithTransparency", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_Cache_StorageFolder {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_Cache_StorageFolder", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_EnableAutoLoadExternalSubtitleFiles {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_EnableAutoLoadExternalSubtitleFiles", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_EnableDeepScan {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_EnableDeepScan", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_EnableLiveCaptions {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_EnableLiveCaptions", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_EnableSubtitlePreProcessing {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_EnableSubtitlePreProcessing", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_EnableSubtitlePreProcessingForVideoSourceFile {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_EnableSubtitlePreProcessingForVideoSourceFile", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_FixDropFrameMisMatch {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_FixDropFrameMisMatch", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_FontSize {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_FontSize", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_IgnorePositioning {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_IgnorePositioning", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_PAC_CodePage {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_PAC_CodePage", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_PAC_CodePage2 {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_PAC_CodePage2", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_SelectTrackOnLoad {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_SelectTrackOnLoad", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_ShowHiddenSubtitles {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_ShowHiddenSubtitles", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_SON_FrameRate {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_SON_FrameRate", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_StartOffsetTime {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_StartOffsetTime", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_StartOffsetTimecode {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_StartOffsetTimecode", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_Use_CTC_Timecode {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_Use_CTC_Timecode", resourceCulture);
            }
        }

        public static string Options_Field_Subtitle_Use_TCR_Timecode {
            get {
                return ResourceManager.GetString("Options_Field_Subtitle_Use_TCR_Timecode", resourceCulture);
            }
        }

        public static string Options_Field_TachyonWormhole_WebGuiURL {
            get {
                return ResourceManager.GetString("Options_Field_TachyonWormhole_WebGuiURL", resourceCulture);
            }
        }

        public static string Options_Field_to {
            get {
                return ResourceManager.GetString("Options_Field_to", resourceCulture);
            }
        }

        public static string Options_Field_UseAsTCRStartValueIfAvailable {
            get {
                return ResourceManager.GetString("Options_Field_UseAsTCRStartValueIfAvailable", resourceCulture);
            }
        }

        public static string Options_Field_UseDropFrameForAutoTimecodeTrack {
            get {
                return ResourceManager.GetString("Options_Field_UseDropFrameForAutoTimecodeTrack", resourceCulture);
            }
        }

        public static string Options_Field_ValueRangeHintInPercent_StringFormat {
            get {
                return ResourceManager.GetString("Options_Field_ValueRangeHintInPercent_StringFormat", resourceCulture);
            }
        }

        public static string Options_Field_VDCP_COMPort {
            get {
                return ResourceManager.GetString("Options_Field_VDCP_COMPort", resourceCulture);
            }
        }

        public static string Options_Field_Vectorscope_Size {
            get {
                return ResourceManager.GetString("Options_Field_Vectorscope_Size", resourceCulture);
            }
        }

        public static string Options_Field_Waveforms_Mode {
            get {
                return ResourceManager.GetString("Options_Field_Waveforms_Mode", resourceCulture);
            }
        }

        public static string Options_Field_Waveforms_Size {
            get {
                return ResourceManager.GetString("Options_Field_Waveforms_Size", resourceCulture);
            }
        }

        public static string Options_Field_X {
            get {
                return ResourceManager.GetString("Options_Field_X", resourceCulture);
            }
        }

        public static string Options_Field_XYZGamma {
            get {
                return ResourceManager.GetString("Options_Field_XYZGamma", resourceCulture);
            }
        }

        public static string Options_Header_Annotations {
            get {
                return ResourceManager.GetString("Options_Header_Annotations", resourceCulture);
            }
        }

        public static string Options_Header_Annotations_DatabaseSettings {
            get {
                return ResourceManager.GetString("Options_Header_Annotations_DatabaseSettings", resourceCulture);
            }
        }

        public static string Options_Header_Annotations_ImportAnnotationsSettings {
            get {
                return ResourceManager.GetString("Options_Header_Annotations_ImportAnnotationsSettings", resourceCulture);
            }
        }

        public static string Options_Header_Annotations_OtherSettings {
            get {
                return ResourceManager.GetString("Options_Header_Annotations_OtherSettings", resourceCulture);
            }
        }

        public static string Options_Header_Annotations_Predefined_Messages {
            get {
                return ResourceManager.GetString("Options_Header_Annotations_Predefined_Messages", resourceCulture);
            }
        }

        public static string Options_Header_Annotations_ShowAnnotationMarkers {
            get {
                return ResourceManager.GetString("Options_Header_Annotations_ShowAnnotationMarkers", resourceCulture);
            }
        }

        public static string Options_Header_Annotations_ShowPriorityNumbers {
            get {
                return ResourceManager.GetString("Options_Header_Annotations_ShowPriorityNumbers", resourceCulture);
            }
        }

        public static string Options_Header_AssetsSearchPaths {
            get {
                return ResourceManager.GetString("Options_Header_AssetsSearchPaths", resourceCulture);
            }
        }

        public static string Options_Header_AudioLanguageDetection {
            get {
                return ResourceManager.GetString("Options_Header_AudioLanguageDetection", resourceCulture);
            }
        }

        public static string Options_Header_AudioMeter {
            get {
                return ResourceManager.GetString("Options_Header_AudioMeter", resourceCulture);
            }
        }

        public static string Options_Header_CodecSettings {
            get {
                return ResourceManager.GetString("Options_Header_CodecSettings", resourceCulture);
            }
        }

        public static string Options_Header_ControlTimeCodeStart {
            get {
                return ResourceManager.GetString("Options_Header_ControlTimeCodeStart", resourceCulture);
            }
        }

        public static string Options_Header_CustomVideoScaling {
            get {
                return ResourceManager.GetString("Options_Header_CustomVideoScaling", resourceCulture);
            }
        }

        public static string Options_Header_DCP {
            get {
                return ResourceManager.GetString("Options_Header_DCP", resourceCulture);
            }
        }

        public static string Options_Header_DCP_RGBBlackOffset {
            get {
                return ResourceManager.GetString("Options_Header_DCP_RGBBlackOffset", resourceCulture);
            }
        }

        public static string Options_Header_DCP_RGBGain {
            get {
                return ResourceManager.GetString("Options_Header_DCP_RGBGain", resourceCulture);
            }
        }

        public static string Options_Header_DCP_StereoscopicDisplayMode {
            get {
                return ResourceManager.GetString("Options_Header_DCP_StereoscopicDisplayMode", resourceCulture);
            }
        }

        public static string Options_Header_DCPManager {
            get {
                return ResourceManager.GetString("Options_Header_DCPManager", resourceCulture);
            }
        }

        public static string Options_Header_Dolby {
            get {
                return ResourceManager.GetString("Options_Header_Dolby", resourceCulture);
            }
        }

        public static string Options_Header_DolbyAtmos {
            get {
                return ResourceManager.GetString("Options_Header_DolbyAtmos", resourceCulture);
            }
        }

        public static string Options_Header_DolbyAtmos_DDP_Stream {
            get {
                return ResourceManager.GetString("Options_Header_DolbyAtmos_DDP_Stream", resourceCulture);
            }
        }

        public static string Options_Header_DolbyAtmos_Mastering {
            get {
                return ResourceManager.GetString("Options_Header_DolbyAtmos_Mastering", resourceCulture);
            }
        }

        public static string Options_Header_DolbyDigitalPlus {
            get {
                return ResourceManager.GetString("Options_Header_DolbyDigitalPlus", resourceCulture);
            }
        }

        public static string Options_Header_DolbyE {
            get {
                return ResourceManager.GetString("Options_Header_DolbyE", resourceCulture);
            }
        }

        public static string Options_Header_DolbyVision {
            get {
                return ResourceManager.GetString("Options_Header_DolbyVision", resourceCulture);
            }
        }

        public static string Options_Header_DolbyVisionStream {
            get {
                return ResourceManager.GetString("Options_Header_DolbyVisionStream", resourceCulture);
            }
        }

        public static string Options_Header_DVI_HDMI_FullScreen {
            get {
                return ResourceManager.GetString("Options_Header_DVI_HDMI_FullScreen", resourceCulture);
            }
        }

        public static string Options_Header_DVI_HDMI_FullScreen_Without_DigitalAudio {
            get {
                return ResourceManager.GetString("Options_Header_DVI_HDMI_FullScreen_Without_DigitalAudio", resourceCulture);
            }
        }

        public static string Options_Header_FrameNumbers {
            get {
                return ResourceManager.GetString("Options_Header_FrameNumbers", resourceCulture);
            }
        }

        public static string Options_Header_FrameSequencePreCaching {
            get {
                return ResourceManager.GetString("Options_Header_FrameSequencePreCaching", resourceCulture);
            }
        }

        public static string Options_Header_General {
            get {
                return ResourceManager.GetString("Options_Header_General", resourceCulture);
            }
        }

        public static string Options_Header_DorsaDexFarm {
            get {
                return ResourceManager.GetString("Options_Header_DorsaDexFarm", resourceCulture);
            }
        }

        public static string Options_Header_HDR {
            get {
                return ResourceManager.GetString("Options_Header_HDR", resourceCulture);
            }
        }

        public static string Options_Header_HDR_Captions {
            get {
                return ResourceManager.GetString("Options_Header_HDR_Captions", resourceCulture);
            }
        }

        public static string Options_Header_HDR_Overlay {
            get {
                return ResourceManager.GetString("Options_Header_HDR_Overlay", resourceCulture);
            }
        }

        public static string Options_Header_HDR_Simulation {
            get {
                return ResourceManager.GetString("Options_Header_HDR_Simulation", resourceCulture);
            }
        }

        public static string Options_Header_ImageOverlays {
            get {
                return ResourceManager.GetString("Options_Header_ImageOverlays", resourceCulture);
            }
        }

        public static string Options_Header_LanguageDetection {
            get {
                return ResourceManager.GetString("Options_Header_LanguageDetection", resourceCulture);
            }
        }

        public static string Options_Header_LoudnessMeasurement {
            get {
                return ResourceManager.GetString("Options_Header_LoudnessMeasurement", resourceCulture);
            }
        }

        public static string Options_Header_LoudnessMeasurement_LoudnessMonitor {
            get {
                return ResourceManager.GetString("Options_Header_LoudnessMeasurement_LoudnessMonitor", resourceCulture);
            }
        }

        public static string Options_Header_LoudnessMeasurementAndLanguageDetection {
            get {
                return ResourceManager.GetString("Options_Header_LoudnessMeasurementAndLanguageDetection", resourceCulture);
            }
        }

        public static string Options_Header_MediaMatch {
            get {
                return ResourceManager.GetString("Options_Header_MediaMatch", resourceCulture);
            }
        }

        public static string Options_Header_MXF {
            get {
                return ResourceManager.GetString("Options_Header_MXF", resourceCulture);
            }
        }
    }
}
