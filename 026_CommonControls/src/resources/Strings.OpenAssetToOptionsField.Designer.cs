namespace CommonControls.resources {
    public partial class Strings {

        public static string OpenAsset_EnableEmbeddedAudioCheckBox_StringFormat {
            get {
                return ResourceManager.GetString("OpenAsset_EnableEmbeddedAudioCheckBox_StringFormat", resourceCulture);
            }
        }
        
        public static string OpenAsset_EnableEmbeddedSubtitle {
            get {
                return ResourceManager.GetString("OpenAsset_EnableEmbeddedSubtitle", resourceCulture);
            }
        }
        
        public static string OpenAsset_EnableEmbeddedSubtitleCheckBox_StringFormat {
            get {
                return ResourceManager.GetString("OpenAsset_EnableEmbeddedSubtitleCheckBox_StringFormat", resourceCulture);
            }
        }
        
        public static string OpenAsset_EnableSubtitlePreProcessing {
            get {
                return ResourceManager.GetString("OpenAsset_EnableSubtitlePreProcessing", resourceCulture);
            }
        }
        
        public static string OpenAsset_EnableSubtitlePreProcessingForVideoSourceFile {
            get {
                return ResourceManager.GetString("OpenAsset_EnableSubtitlePreProcessingForVideoSourceFile", resourceCulture);
            }
        }
        
        public static string OpenAsset_EnableSubtitlePreProcessingForVideoSourceFileCheckBox_StringFormat {
            get {
                return ResourceManager.GetString("OpenAsset_EnableSubtitlePreProcessingForVideoSourceFileCheckBox_StringFormat", resourceCulture);
            }
        }
        
        public static string OpenAsset_EnableSubtitlesDeepScan {
            get {
                return ResourceManager.GetString("OpenAsset_EnableSubtitlesDeepScan", resourceCulture);
            }
        }
        
        public static string OpenAsset_ImageSequence_Analyze_MissingFiles {
            get {
                return ResourceManager.GetString("OpenAsset_ImageSequence_Analyze_MissingFiles", resourceCulture);
            }
        }
        
        public static string OpenAsset_ImageSequence_Analyze_NoOfFilesGreaterThanExpected {
            get {
                return ResourceManager.GetString("OpenAsset_ImageSequence_Analyze_NoOfFilesGreaterThanExpected", resourceCulture);
            }
        }
        
        public static string OpenAsset_ImageSequence_ChooseStartFile {
            get {
                return ResourceManager.GetString("OpenAsset_ImageSequence_ChooseStartFile", resourceCulture);
            }
        }
        
        public static string OpenAsset_ImageSequence_Directory {
            get {
                return ResourceManager.GetString("OpenAsset_ImageSequence_Directory", resourceCulture);
            }
        }
        
        public static string OpenAsset_ImageSequence_ErrorMessage {
            get {
                return ResourceManager.GetString("OpenAsset_ImageSequence_ErrorMessage", resourceCulture);
            }
        }
        
        public static string OpenAsset_ImageSequence_FilesInDir {
            get {
                return ResourceManager.GetString("OpenAsset_ImageSequence_FilesInDir", resourceCulture);
            }
        }
        
        public static string OpenAsset_ImageSequence_LastFilename {
            get {
                return ResourceManager.GetString("OpenAsset_ImageSequence_LastFilename", resourceCulture);
            }
        }
        
        public static string OpenAsset_ImageSequence_SelectAll {
            get {
                return ResourceManager.GetString("OpenAsset_ImageSequence_SelectAll", resourceCulture);
            }
        }
        
        public static string OpenAsset_ImageSequence_StartFilename {
            get {
                return ResourceManager.GetString("OpenAsset_ImageSequence_StartFilename", resourceCulture);
            }
        }
        
        public static string OpenAsset_ImageSequence_ValidExpectedSequence {
            get {
                return ResourceManager.GetString("OpenAsset_ImageSequence_ValidExpectedSequence", resourceCulture);
            }
        }
        
        public static string OpenAsset_SubtitleFiles {
            get {
                return ResourceManager.GetString("OpenAsset_SubtitleFiles", resourceCulture);
            }
        }
        
        public static string OpenAsset_SubtitleFiles_NoExternalFiles {
            get {
                return ResourceManager.GetString("OpenAsset_SubtitleFiles_NoExternalFiles", resourceCulture);
            }
        }
        
        public static string OpenAsset_VideoFiles {
            get {
                return ResourceManager.GetString("OpenAsset_VideoFiles", resourceCulture);
            }
        }
        
        public static string OpenAsset_WithSubtitlesDeepScan {
            get {
                return ResourceManager.GetString("OpenAsset_WithSubtitlesDeepScan", resourceCulture);
            }
        }

        public static string OpenFile_ForSource2 {
            get {
                return ResourceManager.GetString("OpenFile_ForSource2", resourceCulture);
            }
        }
        
        public static string OpenFile_InvalidPossiblePackageXMLFile_MessageBoxContent {
            get {
                return ResourceManager.GetString("OpenFile_InvalidPossiblePackageXMLFile_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string OpenFile_InvalidPossiblePackageXMLFile_MessageBoxTitle {
            get {
                return ResourceManager.GetString("OpenFile_InvalidPossiblePackageXMLFile_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string OpenImageSequenceFolder_FolderBrowserDialogDescription {
            get {
                return ResourceManager.GetString("OpenImageSequenceFolder_FolderBrowserDialogDescription", resourceCulture);
            }
        }
        
        public static string OpenLinkByPlayer {
            get {
                return ResourceManager.GetString("OpenLinkByPlayer", resourceCulture);
            }
        }
        
        public static string OpenM3U_NoSupportedItems_MessageBoxContent {
            get {
                return ResourceManager.GetString("OpenM3U_NoSupportedItems_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string OpenM3U_NoSupportedItems_MessageBoxTitle {
            get {
                return ResourceManager.GetString("OpenM3U_NoSupportedItems_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string OpenM3U_ParseError_MessageBoxContent_StringFormat {
            get {
                return ResourceManager.GetString("OpenM3U_ParseError_MessageBoxContent_StringFormat", resourceCulture);
            }
        }
        
        public static string OpenM3U_ParseError_MessageBoxTitle {
            get {
                return ResourceManager.GetString("OpenM3U_ParseError_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string OpenNetworkStream {
            get {
                return ResourceManager.GetString("OpenNetworkStream", resourceCulture);
            }
        }
        
        public static string OpenNetworkStream_PleaseEnterUrl {
            get {
                return ResourceManager.GetString("OpenNetworkStream_PleaseEnterUrl", resourceCulture);
            }
        }
        
        public static string OpenProjectFailedWithException {
            get {
                return ResourceManager.GetString("OpenProjectFailedWithException", resourceCulture);
            }
        }
        
        public static string Options_Annotaions_ConfirmPasswordNotMatched_MessageBoxContent {
            get {
                return ResourceManager.GetString("Options_Annotaions_ConfirmPasswordNotMatched_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string Options_Annotaions_ConfirmPasswordNotMatched_MessageBoxTitle {
            get {
                return ResourceManager.GetString("Options_Annotaions_ConfirmPasswordNotMatched_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string Options_Annotations_DatabaseSettings_Test {
            get {
                return ResourceManager.GetString("Options_Annotations_DatabaseSettings_Test", resourceCulture);
            }
        }
        
        public static string Options_AudioMeterThresholdError_MessageBoxContent {
            get {
                return ResourceManager.GetString("Options_AudioMeterThresholdError_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string Options_AudioMeterThresholdError_MessageBoxTitle {
            get {
                return ResourceManager.GetString("Options_AudioMeterThresholdError_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string Options_ConfigFile {
            get {
                return ResourceManager.GetString("Options_ConfigFile", resourceCulture);
            }
        }
        
        public static string Options_Field_ActiveAudioDevice {
            get {
                return ResourceManager.GetString("Options_Field_ActiveAudioDevice", resourceCulture);
            }
        }
        
        public static string Options_Field_AlwaysOverrideFrameRateWithDefault {
            get {
                return ResourceManager.GetString("Options_Field_AlwaysOverrideFrameRateWithDefault", resourceCulture);
            }
        }
        
        public static string Options_Field_AlwaysPromptForFrameRate {
            get {
                return ResourceManager.GetString("Options_Field_AlwaysPromptForFrameRate", resourceCulture);
            }
        }
        
        public static string Options_Field_Annotations_AppendOrReplaceAnnotationsAndSegmentData {
            get {
                return ResourceManager.GetString("Options_Field_Annotations_AppendOrReplaceAnnotationsAndSegmentData", resourceCulture);
            }
        }
        
        public static string Options_Field_Annotations_AppendOrReplaceSegmentDataTypes {
            get {
                return ResourceManager.GetString("Options_Field_Annotations_AppendOrReplaceSegmentDataTypes", resourceCulture);
            }
        }
        
        public static string Options_Field_Annotations_ColorCodesDescriptions {
            get {
                return ResourceManager.GetString("Options_Field_Annotations_ColorCodesDescriptions", resourceCulture);
            }
        }
        
        public static string Options_Field_Annotations_DatabaseSettings_ConfirmPassword {
            get {
                return ResourceManager.GetString("Options_Field_Annotations_DatabaseSettings_ConfirmPassword", resourceCulture);
            }
        }
        
        public static string Options_Field_Annotations_DatabaseSettings_Domain {
            get {
                return ResourceManager.GetString("Options_Field_Annotations_DatabaseSettings_Domain", resourceCulture);
            }
        }
        
        public static string Options_Field_Annotations_DatabaseSettings_IPAddress {
            get {
                return ResourceManager.GetString("Options_Field_Annotations_DatabaseSettings_IPAddress", resourceCulture);
            }
        }
        
        public static string Options_Field_Annotations_DatabaseSettings_Password {
            get {
                return ResourceManager.GetString("Options_Field_Annotations_DatabaseSettings_Password", resourceCulture);
            }
        }
        
        public static string Options_Field_Annotations_DatabaseSettings_PortNo {
            get {
                return ResourceManager.GetString("Options_Field_Annotations_DatabaseSettings_PortNo", resourceCulture);
            }
        }
        
        public static string Options_Field_Annotations_DatabaseSettings_TestConnection {
            get {
                return ResourceManager.GetString("Options_Field_Annotations_DatabaseSettings_TestConnection", resourceCulture);
            }
        }
        
        public static string Options_Field_Annotations_DatabaseSettings_UserID {
            get {
                return ResourceManager.GetString("Options_Field_Annotations_DatabaseSettings_UserID", resourceCulture);
            }
        }
        
        public static string Options_Field_Annotations_ImportAnnotationsWithIdenticalTiming {
            get {
                return ResourceManager.GetString("Options_Field_Annotations_ImportAnnotationsWithIdenticalTiming", resourceCulture);
            }
        }
        
        public static string Options_Field_Annotations_LogOutIfInActive_DefaultValueHint {
            get {
                return ResourceManager.GetString("Options_Field_Annotations_LogOutIfInActive_DefaultValueHint", resourceCulture);
            }
        }
        
        public static string Options_Field_AssumeXYZColorSpaceForDCP {
            get {
                return ResourceManager.GetString("Options_Field_AssumeXYZColorSpaceForDCP", resourceCulture);
            }
        }
        
        public static string Options_Field_AssumeXYZColorSpaceForDCPFrameSequence {
            get {
                return ResourceManager.GetString("Options_Field_AssumeXYZColorSpaceForDCPFrameSequence", resourceCulture);
            }
        }
        
        public static string Options_Field_AudioMeter_CalculationMode {
            get {
                return ResourceManager.GetString("Options_Field_AudioMeter_CalculationMode", resourceCulture);
            }
        }
        
        public static string Options_Field_AudioMeter_DB_unit {
            get {
                return ResourceManager.GetString("Options_Field_AudioMeter_DB_unit", resourceCulture);
            }
        }
        
        public static string Options_Field_AudioMeter_DisplayOrientation {
            get {
                return ResourceManager.GetString("Options_Field_AudioMeter_DisplayOrientation", resourceCulture);
            }
        }
        
        public static string Options_Field_AudioMeter_NoOfVisibleChannels {
            get {
                return ResourceManager.GetString("Options_Field_AudioMeter_NoOfVisibleChannels", resourceCulture);
            }
        }
        
        public static string Options_Field_AudioMeter_RedMarkerThreshold {
            get {
                return ResourceManager.GetString("Options_Field_AudioMeter_RedMarkerThreshold", resourceCulture);
            }
        }
        
        public static string Options_Field_AudioMeter_YellowMarkerThreshold {
            get {
                return ResourceManager.GetString("Options_Field_AudioMeter_YellowMarkerThreshold", resourceCulture);
            }
        }
        
        public static string Options_Field_AutomaticQuality {
            get {
                return ResourceManager.GetString("Options_Field_AutomaticQuality", resourceCulture);
            }
        }
        
        public static string Options_Field_BitrateThreshold {
            get {
                return ResourceManager.GetString("Options_Field_BitrateThreshold", resourceCulture);
            }
        }
        
        public static string Options_Field_BlackOffset {
            get {
                return ResourceManager.GetString("Options_Field_BlackOffset", resourceCulture);
            }
        }
        
        public static string Options_Field_BufferSize {
            get {
                return ResourceManager.GetString("Options_Field_BufferSize", resourceCulture);
            }
        }
        
        public static string Options_Field_ControlTimeCode {
            get {
                return ResourceManager.GetString("Options_Field_ControlTimeCode", resourceCulture);
            }
        }
        
        public static string Options_Field_ControlTimeCode_Hint {
            get {
                return ResourceManager.GetString("Options_Field_ControlTimeCode_Hint", resourceCulture);
            }
        }
        
        public static string Options_Field_CustomQuality {
            get {
                return ResourceManager.GetString("Options_Field_CustomQuality", resourceCulture);
            }
        }
        
        public static string Options_Field_DecoderThreads {
            get {
                return ResourceManager.GetString("Options_Field_DecoderThreads", resourceCulture);
            }
        }
        
        public static string Options_Field_DefaultFrameRate {
            get {
                return ResourceManager.GetString("Options_Field_DefaultFrameRate", resourceCulture);
            }
        }
        
        public static string Options_Field_DefaultValueAutomaticHint_StringFormat {
            get {
                return ResourceManager.GetString("Options_Field_DefaultValueAutomaticHint_StringFormat", resourceCulture);
            }
        }
        
        public static string Options_Field_DefaultValueHighestLowestHint_StringFormat {
            get {
                return ResourceManager.GetString("Options_Field_DefaultValueHighestLowestHint_StringFormat", resourceCulture);
            }
        }
        
        public static string Options_Field_DefaultValueHint_StringFormat {
            get {
                return ResourceManager.GetString("Options_Field_DefaultValueHint_StringFormat", resourceCulture);
            }
        }
        
        public static string Options_Field_DefaultValuePercentHint_StringFormat {
            get {
                return ResourceManager.GetString("Options_Field_DefaultValuePercentHint_StringFormat", resourceCulture);
            }
        }
        
        public static string Options_Field_DefaultValueSecondsHint_StringFormat {
            get {
                return ResourceManager.GetString("Options_Field_DefaultValueSecondsHint_StringFormat", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyAtmos_ChannelConfiguration {
            get {
                return ResourceManager.GetString("Options_Field_DolbyAtmos_ChannelConfiguration", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyAtmos_DynamicRangeCompression {
            get {
                return ResourceManager.GetString("Options_Field_DolbyAtmos_DynamicRangeCompression", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyAtmos_EnableAtmos {
            get {
                return ResourceManager.GetString("Options_Field_DolbyAtmos_EnableAtmos", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyAtmos_FallbackChannelConfig {
            get {
                return ResourceManager.GetString("Options_Field_DolbyAtmos_FallbackChannelConfig", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyAtmos_ForceChannelConfig {
            get {
                return ResourceManager.GetString("Options_Field_DolbyAtmos_ForceChannelConfig", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyAtmos_UseOriginalChannelConfig {
            get {
                return ResourceManager.GetString("Options_Field_DolbyAtmos_UseOriginalChannelConfig", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyAtmosMaster {
            get {
                return ResourceManager.GetString("Options_Field_DolbyAtmosMaster", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyAtmosMaster_AlignToFFOA {
            get {
                return ResourceManager.GetString("Options_Field_DolbyAtmosMaster_AlignToFFOA", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyAtmosMaster_AlignToStartOfFile {
            get {
                return ResourceManager.GetString("Options_Field_DolbyAtmosMaster_AlignToStartOfFile", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyAtmosMaster_AudioToVideoAlignment {
            get {
                return ResourceManager.GetString("Options_Field_DolbyAtmosMaster_AudioToVideoAlignment", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyAtmosMaster_ChannelConfiguration {
            get {
                return ResourceManager.GetString("Options_Field_DolbyAtmosMaster_ChannelConfiguration", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyAtmosMaster_EnableOverrideLatencySamples {
            get {
                return ResourceManager.GetString("Options_Field_DolbyAtmosMaster_EnableOverrideLatencySamples", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyDigitalPlus_DynamicRangeCompression {
            get {
                return ResourceManager.GetString("Options_Field_DolbyDigitalPlus_DynamicRangeCompression", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyE_DecodeToPCM {
            get {
                return ResourceManager.GetString("Options_Field_DolbyE_DecodeToPCM", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyE_PassThrough {
            get {
                return ResourceManager.GetString("Options_Field_DolbyE_PassThrough", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyE_PassThrough_MutePCaudio {
            get {
                return ResourceManager.GetString("Options_Field_DolbyE_PassThrough_MutePCaudio", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyE_Programs {
            get {
                return ResourceManager.GetString("Options_Field_DolbyE_Programs", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyVision_ExtractAssetMetadata {
            get {
                return ResourceManager.GetString("Options_Field_DolbyVision_ExtractAssetMetadata", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyVision_Generate_V2_9_Metadata_From_V4_or_V5_Metadata {
            get {
                return ResourceManager.GetString("Options_Field_DolbyVision_Generate_V2_9_Metadata_From_V4_or_V5_Metadata", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyVision_ValidateByMetafier {
            get {
                return ResourceManager.GetString("Options_Field_DolbyVision_ValidateByMetafier", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyVisionStream_DisplayManagermentVersion {
            get {
                return ResourceManager.GetString("Options_Field_DolbyVisionStream_DisplayManagermentVersion", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyVisionStream_EnableHDMIPassThrough {
            get {
                return ResourceManager.GetString("Options_Field_DolbyVisionStream_EnableHDMIPassThrough", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyVisionStream_FullRange {
            get {
                return ResourceManager.GetString("Options_Field_DolbyVisionStream_FullRange", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyVisionStream_LimitedRange {
            get {
                return ResourceManager.GetString("Options_Field_DolbyVisionStream_LimitedRange", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyVisionStream_OutputDevice {
            get {
                return ResourceManager.GetString("Options_Field_DolbyVisionStream_OutputDevice", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyVisionStream_OutputLevels {
            get {
                return ResourceManager.GetString("Options_Field_DolbyVisionStream_OutputLevels", resourceCulture);
            }
        }
        
        public static string Options_Field_DolbyVisionStream_OutputToPCDisplay {
            get {
                return ResourceManager.GetString("Options_Field_DolbyVisionStream_OutputToPCDisplay", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_DefaultDisplay {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_DefaultDisplay", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_DigitalAudio {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_DigitalAudio", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_DigitalAudio_EnablePassThrough {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_DigitalAudio_EnablePassThrough", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_DigitalAudio_EnablePassThrough_Notes {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_DigitalAudio_EnablePassThrough_Notes", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_DigitalAudio_PassThrough_DolbyDigital {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_DigitalAudio_PassThrough_DolbyDigital", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_DigitalAudio_PassThrough_DolbyDigitalPlus {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_DigitalAudio_PassThrough_DolbyDigitalPlus", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_DoubleRefreshRateIfBelow {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_DoubleRefreshRateIfBelow", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_DoubleRefreshRateIfBelow_DefaultValueHint {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_DoubleRefreshRateIfBelow_DefaultValueHint", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_EnableWarning {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_EnableWarning", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_Force_SD_Resolution {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_Force_SD_Resolution", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_Force_SD_Resolution_DefaultValueHint {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_Force_SD_Resolution_DefaultValueHint", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_ForceProgressiveScan {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_ForceProgressiveScan", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_FramesPerSecond {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_FramesPerSecond", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_GraphicsAdapter {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_GraphicsAdapter", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_Height {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_Height", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_LockVideoToDesktopRefreshRate {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_LockVideoToDesktopRefreshRate", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_OverrideGraphicsAdapterDefaults {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_OverrideGraphicsAdapterDefaults", resourceCulture);
            }
        }
        
        public static string Options_Field_DVI_HDMI_Width {
            get {
                return ResourceManager.GetString("Options_Field_DVI_HDMI_Width", resourceCulture);
            }
        }
        
        public static string Options_Field_Enabled {
            get {
                return ResourceManager.GetString("Options_Field_Enabled", resourceCulture);
            }
        }
        
        public static string Options_Field_EnableExtendedTimecodeFrameCount {
            get {
                return ResourceManager.GetString("Options_Field_EnableExtendedTimecodeFrameCount", resourceCulture);
            }
        }
        
        public static string Options_Field_ForceStripedTCR {
            get {
                return ResourceManager.GetString("Options_Field_ForceStripedTCR", resourceCulture);
            }
        }
        
        public static string Options_Field_FPS {
            get {
                return ResourceManager.GetString("Options_Field_FPS", resourceCulture);
            }
        }
        
        public static string Options_Field_Frame {
            get {
                return ResourceManager.GetString("Options_Field_Frame", resourceCulture);
            }
        }
        
        public static string Options_Field_FrameSequenceCaching_ConcurrentThreads {
            get {
                return ResourceManager.GetString("Options_Field_FrameSequenceCaching_ConcurrentThreads", resourceCulture);
            }
        }
        
        public static string Options_Field_FrameSequenceCaching_ThreadPriority {
            get {
                return ResourceManager.GetString("Options_Field_FrameSequenceCaching_ThreadPriority", resourceCulture);
            }
        }
        
        public static string Options_Field_FrameSequencesThreads {
            get {
                return ResourceManager.GetString("Options_Field_FrameSequencesThreads", resourceCulture);
            }
        }
        
        public static string Options_Field_Gain {
            get {
                return ResourceManager.GetString("Options_Field_Gain", resourceCulture);
            }
        }
        
        public static string Options_Field_General_CheckForUpdates {
            get {
                return ResourceManager.GetString("Options_Field_General_CheckForUpdates", resourceCulture);
            }
        }
        
        public static string Options_Field_General_CloseDialogAfterSearchTimecode {
            get {
                return ResourceManager.GetString("Options_Field_General_CloseDialogAfterSearchTimecode", resourceCulture);
            }
        }
        
        public static string Options_Field_General_DefaultBackgroundColor {
            get {
                return ResourceManager.GetString("Options_Field_General_DefaultBackgroundColor", resourceCulture);
            }
        }
        
        public static string Options_Field_General_SaveSettingsInPublicLocation {
            get {
                return ResourceManager.GetString("Options_Field_General_SaveSettingsInPublicLocation", resourceCulture);
            }
        }
        
        public static string Options_Field_General_TempFolder {
            get {
                return ResourceManager.GetString("Options_Field_General_TempFolder", resourceCulture);
            }
        }
        
        public static string Options_Field_General_TempFolder_DefaultValueHint {
            get {
                return ResourceManager.GetString("Options_Field_General_TempFolder_DefaultValueHint", resourceCulture);
            }
        }
        
        public static string Options_Field_General_TempFolder_TakeEffectAfterRestartHint {
            get {
                return ResourceManager.GetString("Options_Field_General_TempFolder_TakeEffectAfterRestartHint", resourceCulture);
            }
        }
        
        public static string Options_Field_GenerateQCReport_CurrentFrameRate {
            get {
                return ResourceManager.GetString("Options_Field_GenerateQCReport_CurrentFrameRate", resourceCulture);
            }
        }
        
        public static string Options_Field_GenerateQCReport_CustomFrameRate {
            get {
                return ResourceManager.GetString("Options_Field_GenerateQCReport_CustomFrameRate", resourceCulture);
            }
        }
        
        public static string Options_Field_DorsaDexFarm_WebGuiURL {
            get {
                return ResourceManager.GetString("Options_Field_DorsaDexFarm_WebGuiURL", resourceCulture);
            }
        }
        
        public static string Options_Field_HDR_ApplyMode_AUTO {
            get {
                return ResourceManager.GetString("Options_Field_HDR_ApplyMode_AUTO", resourceCulture);
            }
        }
        
        public static string Options_Field_HDR_ApplyMode_FORCE_HLG_EOTF {
            get {
                return ResourceManager.GetString("Options_Field_HDR_ApplyMode_FORCE_HLG_EOTF", resourceCulture);
            }
        }
        
        public static string Options_Field_HDR_ApplyMode_FORCE_ST2084_PQ_EOTF {
            get {
                return ResourceManager.GetString("Options_Field_HDR_ApplyMode_FORCE_ST2084_PQ_EOTF", resourceCulture);
            }
        }
        
        public static string Options_Field_HDR_ApplyMode_FORCE_YCBCR_TO_RGB {
            get {
                return ResourceManager.GetString("Options_Field_HDR_ApplyMode_FORCE_YCBCR_TO_RGB", resourceCulture);
            }
        }
        
        public static string Options_Field_HDR_ApplyMode_FORCE_YCBCR_TO_RGB_AND_APPLY_ST2084 {
            get {
                return ResourceManager.GetString("Options_Field_HDR_ApplyMode_FORCE_YCBCR_TO_RGB_AND_APPLY_ST2084", resourceCulture);
            }
        }
        
        public static string Options_Field_HDR_ApplyMode_Off {
            get {
                return ResourceManager.GetString("Options_Field_HDR_ApplyMode_Off", resourceCulture);
            }
        }
        
        public static string Options_Field_HDR_ApplyMode_YCBCR_TO_RGB_AND_APPLY_ST2084_FOR_BT2020_CONTENT {
            get {
                return ResourceManager.GetString("Options_Field_HDR_ApplyMode_YCBCR_TO_RGB_AND_APPLY_ST2084_FOR_BT2020_CONTENT", resourceCulture);
            }
        }
        
        public static string Options_Field_HDR_ApplyMode_YCBCR_TO_RGB_FOR_BT2020_CONTENT {
            get {
                return ResourceManager.GetString("Options_Field_HDR_ApplyMode_YCBCR_TO_RGB_FOR_BT2020_CONTENT", resourceCulture);
            }
        }
        
        public static string Options_Field_HDR_CaptionsBrightnessLevel {
            get {
                return ResourceManager.GetString("Options_Field_HDR_CaptionsBrightnessLevel", resourceCulture);
            }
        }
        
        public static string Options_Field_HDR_CaptionsBrightnessLevel_PQ_Unit {
            get {
                return ResourceManager.GetString("Options_Field_HDR_CaptionsBrightnessLevel_PQ_Unit", resourceCulture);
            }
        }
        
        public static string Options_Field_HDR_DefaultPQSetting {
            get {
                return ResourceManager.GetString("Options_Field_HDR_DefaultPQSetting", resourceCulture);
            }
        }
        
        public static string Options_Field_HDR_DisplayGamma {
            get {
                return ResourceManager.GetString("Options_Field_HDR_DisplayGamma", resourceCulture);
            }
        }
        
        public static string Options_Field_HDR_EnableVividMode {
            get {
                return ResourceManager.GetString("Options_Field_HDR_EnableVividMode", resourceCulture);
            }
        }
        
        public static string Options_Field_HDR_Overlay_Color {
            get {
                return ResourceManager.GetString("Options_Field_HDR_Overlay_Color", resourceCulture);
            }
        }
    }
}
