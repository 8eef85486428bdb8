namespace CommonControls.resources {
    public partial class Strings {
        
        public static string Options_Header_Overlays {
            get {
                return ResourceManager.GetString("Options_Header_Overlays", resourceCulture);
            }
        }
        
        public static string Options_Header_PC_OverlaySettings {
            get {
                return ResourceManager.GetString("Options_Header_PC_OverlaySettings", resourceCulture);
            }
        }
        
        public static string Options_Header_Performance {
            get {
                return ResourceManager.GetString("Options_Header_Performance", resourceCulture);
            }
        }
        
        public static string Options_Header_Playback {
            get {
                return ResourceManager.GetString("Options_Header_Playback", resourceCulture);
            }
        }
        
        public static string Options_Header_Playback_Deinterlace {
            get {
                return ResourceManager.GetString("Options_Header_Playback_Deinterlace", resourceCulture);
            }
        }
        
        public static string Options_Header_Playback_Deinterlace_Mode {
            get {
                return ResourceManager.GetString("Options_Header_Playback_Deinterlace_Mode", resourceCulture);
            }
        }
        
        public static string Options_Header_Playback_FrameSequence {
            get {
                return ResourceManager.GetString("Options_Header_Playback_FrameSequence", resourceCulture);
            }
        }
        
        public static string Options_Header_Playback_TimecodeSetting {
            get {
                return ResourceManager.GetString("Options_Header_Playback_TimecodeSetting", resourceCulture);
            }
        }
        
        public static string Options_Header_Playlist {
            get {
                return ResourceManager.GetString("Options_Header_Playlist", resourceCulture);
            }
        }
        
        public static string Options_Header_SDI_Output {
            get {
                return ResourceManager.GetString("Options_Header_SDI_Output", resourceCulture);
            }
        }
        
        public static string Options_Header_ShortcutKeysMapping {
            get {
                return ResourceManager.GetString("Options_Header_ShortcutKeysMapping", resourceCulture);
            }
        }
        
        public static string Options_Header_Spectrascope {
            get {
                return ResourceManager.GetString("Options_Header_Spectrascope", resourceCulture);
            }
        }
        
        public static string Options_Header_StreamsPlayback {
            get {
                return ResourceManager.GetString("Options_Header_StreamsPlayback", resourceCulture);
            }
        }
        
        public static string Options_Header_Subtitles {
            get {
                return ResourceManager.GetString("Options_Header_Subtitles", resourceCulture);
            }
        }
        
        public static string Options_Header_Subtitles_Cache {
            get {
                return ResourceManager.GetString("Options_Header_Subtitles_Cache", resourceCulture);
            }
        }
        
        public static string Options_Header_Subtitles_StartOffset {
            get {
                return ResourceManager.GetString("Options_Header_Subtitles_StartOffset", resourceCulture);
            }
        }
        
        public static string Options_Header_TachyonWormhole {
            get {
                return ResourceManager.GetString("Options_Header_TachyonWormhole", resourceCulture);
            }
        }
        
        public static string Options_Header_TextLanguageDetection {
            get {
                return ResourceManager.GetString("Options_Header_TextLanguageDetection", resourceCulture);
            }
        }
        
        public static string Options_Header_TextOverlays {
            get {
                return ResourceManager.GetString("Options_Header_TextOverlays", resourceCulture);
            }
        }
        
        public static string Options_Header_TimeCode {
            get {
                return ResourceManager.GetString("Options_Header_TimeCode", resourceCulture);
            }
        }
        
        public static string Options_Header_Vectorscope {
            get {
                return ResourceManager.GetString("Options_Header_Vectorscope", resourceCulture);
            }
        }
        
        public static string Options_Header_Waveforms {
            get {
                return ResourceManager.GetString("Options_Header_Waveforms", resourceCulture);
            }
        }
        
        public static string Options_ImportSuccess_MessageBoxContent {
            get {
                return ResourceManager.GetString("Options_ImportSuccess_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string Options_ImportSuccess_MessageBoxTitle {
            get {
                return ResourceManager.GetString("Options_ImportSuccess_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string Options_RS422_COMPortIsNotAvailable_MessageBoxContent {
            get {
                return ResourceManager.GetString("Options_RS422_COMPortIsNotAvailable_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string Options_RS422_COMPortIsNotAvailable_MessageBoxTitle {
            get {
                return ResourceManager.GetString("Options_RS422_COMPortIsNotAvailable_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string Options_SaveSettingsInPublicPrompt_Disable {
            get {
                return ResourceManager.GetString("Options_SaveSettingsInPublicPrompt_Disable", resourceCulture);
            }
        }
        
        public static string Options_SaveSettingsInPublicPrompt_Enable {
            get {
                return ResourceManager.GetString("Options_SaveSettingsInPublicPrompt_Enable", resourceCulture);
            }
        }
        
        public static string Options_SaveSettingsInPublicPrompt_MessageBoxContent {
            get {
                return ResourceManager.GetString("Options_SaveSettingsInPublicPrompt_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string Options_SaveSettingsInPublicPrompt_MessageBoxTitle {
            get {
                return ResourceManager.GetString("Options_SaveSettingsInPublicPrompt_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string Options_SetFrameNumberOffset {
            get {
                return ResourceManager.GetString("Options_SetFrameNumberOffset", resourceCulture);
            }
        }
        
        public static string Options_SubtitleCacheSavingWarning_MessageBoxContent {
            get {
                return ResourceManager.GetString("Options_SubtitleCacheSavingWarning_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string Options_SubtitleCacheSavingWarning_MessageBoxTitle {
            get {
                return ResourceManager.GetString("Options_SubtitleCacheSavingWarning_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string OutputLoudnessMeasurementConfig_Add_WindowTitle {
            get {
                return ResourceManager.GetString("OutputLoudnessMeasurementConfig_Add_WindowTitle", resourceCulture);
            }
        }
        
        public static string OutputLoudnessMeasurementConfig_Edit_WindowTitle {
            get {
                return ResourceManager.GetString("OutputLoudnessMeasurementConfig_Edit_WindowTitle", resourceCulture);
            }
        }
        
        public static string OutputLoudnessMeasurementConfig_PleaseEnterName {
            get {
                return ResourceManager.GetString("OutputLoudnessMeasurementConfig_PleaseEnterName", resourceCulture);
            }
        }
        
        public static string OutputLoudnessMeasurementConfig_SameNameExists {
            get {
                return ResourceManager.GetString("OutputLoudnessMeasurementConfig_SameNameExists", resourceCulture);
            }
        }
        
        public static string OutputLoudnessMeasurementConfig_WindowTitle {
            get {
                return ResourceManager.GetString("OutputLoudnessMeasurementConfig_WindowTitle", resourceCulture);
            }
        }
        
        public static string OutputLoudnessMeasurementSpeakerConfig_Auto {
            get {
                return ResourceManager.GetString("OutputLoudnessMeasurementSpeakerConfig_Auto", resourceCulture);
            }
        }
        
        public static string OutputLoudnessMeasurementSpeakerConfigs_ChannelNoOffset {
            get {
                return ResourceManager.GetString("OutputLoudnessMeasurementSpeakerConfigs_ChannelNoOffset", resourceCulture);
            }
        }
        
        public static string OutTimeIGreaterThanNextLineInTime {
            get {
                return ResourceManager.GetString("OutTimeIGreaterThanNextLineInTime", resourceCulture);
            }
        }
        
        public static string OutTimeIsEarlierThanInTime {
            get {
                return ResourceManager.GetString("OutTimeIsEarlierThanInTime", resourceCulture);
            }
        }
        
        public static string OverrideSCCFrameRate {
            get {
                return ResourceManager.GetString("OverrideSCCFrameRate", resourceCulture);
            }
        }
        
        public static string PACCodePage {
            get {
                return ResourceManager.GetString("PACCodePage", resourceCulture);
            }
        }
        
        public static string PackageFilesNotUploaded {
            get {
                return ResourceManager.GetString("PackageFilesNotUploaded", resourceCulture);
            }
        }
        
        public static string PackageReader_Audio {
            get {
                return ResourceManager.GetString("PackageReader_Audio", resourceCulture);
            }
        }
        
        public static string PackageReader_CPL {
            get {
                return ResourceManager.GetString("PackageReader_CPL", resourceCulture);
            }
        }
        
        public static string PackageReader_DCP_WindowTitle {
            get {
                return ResourceManager.GetString("PackageReader_DCP_WindowTitle", resourceCulture);
            }
        }
        
        public static string PackageReader_GridView {
            get {
                return ResourceManager.GetString("PackageReader_GridView", resourceCulture);
            }
        }
        
        public static string PackageReader_IMF_WindowTitle {
            get {
                return ResourceManager.GetString("PackageReader_IMF_WindowTitle", resourceCulture);
            }
        }
        
        public static string PackageReader_SearchMissingAssets {
            get {
                return ResourceManager.GetString("PackageReader_SearchMissingAssets", resourceCulture);
            }
        }
        
        public static string PackageReader_Segment {
            get {
                return ResourceManager.GetString("PackageReader_Segment", resourceCulture);
            }
        }
        
        public static string PackageReader_Subtitle {
            get {
                return ResourceManager.GetString("PackageReader_Subtitle", resourceCulture);
            }
        }
        
        public static string PackageReader_TreeView {
            get {
                return ResourceManager.GetString("PackageReader_TreeView", resourceCulture);
            }
        }
        
        public static string PackageReader_Video {
            get {
                return ResourceManager.GetString("PackageReader_Video", resourceCulture);
            }
        }
        
        public static string PackageReaderGrid_CollapseAll {
            get {
                return ResourceManager.GetString("PackageReaderGrid_CollapseAll", resourceCulture);
            }
        }
        
        public static string PackageReaderGrid_CPLHeader_Format {
            get {
                return ResourceManager.GetString("PackageReaderGrid_CPLHeader_Format", resourceCulture);
            }
        }
        
        public static string PackageReaderGrid_ExpandAll {
            get {
                return ResourceManager.GetString("PackageReaderGrid_ExpandAll", resourceCulture);
            }
        }
        
        public static string PackageReaderGrid_SegmentHeader_Format {
            get {
                return ResourceManager.GetString("PackageReaderGrid_SegmentHeader_Format", resourceCulture);
            }
        }
        
        public static string PackageReaderTimelinePanel_ElementTooltip_FileInfo {
            get {
                return ResourceManager.GetString("PackageReaderTimelinePanel_ElementTooltip_FileInfo", resourceCulture);
            }
        }
        
        public static string PackageReaderTimelinePanel_ElementTooltip_WithFrameInfo_StringFormat {
            get {
                return ResourceManager.GetString("PackageReaderTimelinePanel_ElementTooltip_WithFrameInfo_StringFormat", resourceCulture);
            }
        }
        
        public static string PackageReaderTimelinePanel_ElementTooltip_WithoutFrameInfo_StringFormat {
            get {
                return ResourceManager.GetString("PackageReaderTimelinePanel_ElementTooltip_WithoutFrameInfo_StringFormat", resourceCulture);
            }
        }
        
        public static string PackageReaderTimelinePanel_EndTimeSpanTooltip_Format {
            get {
                return ResourceManager.GetString("PackageReaderTimelinePanel_EndTimeSpanTooltip_Format", resourceCulture);
            }
        }
        
        public static string PackageReaderTimelinePanel_StartTimeSpanTooltip_Format {
            get {
                return ResourceManager.GetString("PackageReaderTimelinePanel_StartTimeSpanTooltip_Format", resourceCulture);
            }
        }
        
        public static string PageAlreadyExists {
            get {
                return ResourceManager.GetString("PageAlreadyExists", resourceCulture);
            }
        }
        
        public static string PageNumberOutOfRange {
            get {
                return ResourceManager.GetString("PageNumberOutOfRange", resourceCulture);
            }
        }
        
        public static string ParseAPIParams {
            get {
                return ResourceManager.GetString("ParseAPIParams", resourceCulture);
            }
        }
        
        public static string ParsedXMLFileButCouldNotAddToDB {
            get {
                return ResourceManager.GetString("ParsedXMLFileButCouldNotAddToDB", resourceCulture);
            }
        }
        
        public static string PasswordEmailSent {
            get {
                return ResourceManager.GetString("PasswordEmailSent", resourceCulture);
            }
        }
        
        public static string Percent100 {
            get {
                return ResourceManager.GetString("Percent100", resourceCulture);
            }
        }
        
        public static string Percent150 {
            get {
                return ResourceManager.GetString("Percent150", resourceCulture);
            }
        }
        
        public static string Percent200 {
            get {
                return ResourceManager.GetString("Percent200", resourceCulture);
            }
        }
        
        public static string Percent25 {
            get {
                return ResourceManager.GetString("Percent25", resourceCulture);
            }
        }
        
        public static string Percent300 {
            get {
                return ResourceManager.GetString("Percent300", resourceCulture);
            }
        }
        
        public static string Percent400 {
            get {
                return ResourceManager.GetString("Percent400", resourceCulture);
            }
        }
        
        public static string Percent50 {
            get {
                return ResourceManager.GetString("Percent50", resourceCulture);
            }
        }
        
        public static string Percent75 {
            get {
                return ResourceManager.GetString("Percent75", resourceCulture);
            }
        }

        public static string PerformingLogIn {
            get {
                return ResourceManager.GetString("PerformingLogIn", resourceCulture);
            }
        }
        
        public static string PlayEncryptedDCPOutsideTimeWindow_MessageBoxContent {
            get {
                return ResourceManager.GetString("PlayEncryptedDCPOutsideTimeWindow_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string PlayEncryptedDCPOutsideTimeWindow_MessageBoxTitle {
            get {
                return ResourceManager.GetString("PlayEncryptedDCPOutsideTimeWindow_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string PlayerControl_FileFrameRateTooltip_StringFormat {
            get {
                return ResourceManager.GetString("PlayerControl_FileFrameRateTooltip_StringFormat", resourceCulture);
            }
        }
        
        public static string PlayerControl_InOutDurationTooltip_StringFormat {
            get {
                return ResourceManager.GetString("PlayerControl_InOutDurationTooltip_StringFormat", resourceCulture);
            }
        }
        
        public static string PlayerControl_TotalFramesTooltip_StringFormat {
            get {
                return ResourceManager.GetString("PlayerControl_TotalFramesTooltip_StringFormat", resourceCulture);
            }
        }
        
        public static string PlayerControl_TotalTimeTooltip_StringFormat {
            get {
                return ResourceManager.GetString("PlayerControl_TotalTimeTooltip_StringFormat", resourceCulture);
            }
        }
        
        public static string PlayHigherThanHD_in_32bitPlayer_Notice_MessageBoxContent {
            get {
                return ResourceManager.GetString("PlayHigherThanHD_in_32bitPlayer_Notice_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string PlayHigherThanHD_in_32bitPlayer_Notice_MessageBoxTitle {
            get {
                return ResourceManager.GetString("PlayHigherThanHD_in_32bitPlayer_Notice_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string Playlist_Add {
            get {
                return ResourceManager.GetString("Playlist_Add", resourceCulture);
            }
        }
        
        public static string Playlist_Add_Tooltip {
            get {
                return ResourceManager.GetString("Playlist_Add_Tooltip", resourceCulture);
            }
        }
        
        public static string Playlist_AddFile {
            get {
                return ResourceManager.GetString("Playlist_AddFile", resourceCulture);
            }
        }
        
        public static string Playlist_AddImageSequenceFolder {
            get {
                return ResourceManager.GetString("Playlist_AddImageSequenceFolder", resourceCulture);
            }
        }
        
        public static string Playlist_AddNetworkStream {
            get {
                return ResourceManager.GetString("Playlist_AddNetworkStream", resourceCulture);
            }
        }
        
        public static string Playlist_ApplyItemsSettingsToAll {
            get {
                return ResourceManager.GetString("Playlist_ApplyItemsSettingsToAll", resourceCulture);
            }
        }
        
        public static string Playlist_ApplyScalingToAll_MessageBoxContent {
            get {
                return ResourceManager.GetString("Playlist_ApplyScalingToAll_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string Playlist_ApplyScalingToAll_MessageBoxTitle {
            get {
                return ResourceManager.GetString("Playlist_ApplyScalingToAll_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string Playlist_ApplyVolumeToAll_MessageBoxContent {
            get {
                return ResourceManager.GetString("Playlist_ApplyVolumeToAll_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string Playlist_ApplyVolumeToAll_MessageBoxTitle {
            get {
                return ResourceManager.GetString("Playlist_ApplyVolumeToAll_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string Playlist_AssetsDetails_Audio {
            get {
                return ResourceManager.GetString("Playlist_AssetsDetails_Audio", resourceCulture);
            }
        }
        
        public static string Playlist_AssetsDetails_ImageSequenceFolder {
            get {
                return ResourceManager.GetString("Playlist_AssetsDetails_ImageSequenceFolder", resourceCulture);
            }
        }
        
        public static string Playlist_AssetsDetails_Subtitle {
            get {
                return ResourceManager.GetString("Playlist_AssetsDetails_Subtitle", resourceCulture);
            }
        }
        
        public static string Playlist_AssetsDetails_Video {
            get {
                return ResourceManager.GetString("Playlist_AssetsDetails_Video", resourceCulture);
            }
        }
        
        public static string Playlist_Audio {
            get {
                return ResourceManager.GetString("Playlist_Audio", resourceCulture);
            }
        }
        
        public static string Playlist_CollapseAll {
            get {
                return ResourceManager.GetString("Playlist_CollapseAll", resourceCulture);
            }
        }
        
        public static string Playlist_EnableEmbeddedAudio {
            get {
                return ResourceManager.GetString("Playlist_EnableEmbeddedAudio", resourceCulture);
            }
        }
        
        public static string Playlist_EnableSubtitlePreProcessingForVideoSourceFile {
            get {
                return ResourceManager.GetString("Playlist_EnableSubtitlePreProcessingForVideoSourceFile", resourceCulture);
            }
        }
        
        public static string Playlist_EnableSubtitlesDeepScan {
            get {
                return ResourceManager.GetString("Playlist_EnableSubtitlesDeepScan", resourceCulture);
            }
        }
        
        public static string Playlist_ExpandAll {
            get {
                return ResourceManager.GetString("Playlist_ExpandAll", resourceCulture);
            }
        }
        
        public static string Playlist_Field_VideoScaling {
            get {
                return ResourceManager.GetString("Playlist_Field_VideoScaling", resourceCulture);
            }
        }
        
        public static string Playlist_FileDialogExtensionDescription {
            get {
                return ResourceManager.GetString("Playlist_FileDialogExtensionDescription", resourceCulture);
            }
        }
        
        public static string Playlist_ImageSequence {
            get {
                return ResourceManager.GetString("Playlist_ImageSequence", resourceCulture);
            }
        }
        
        public static string Playlist_LoadPlaylistNotValid_MessageBoxContent {
            get {
                return ResourceManager.GetString("Playlist_LoadPlaylistNotValid_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string Playlist_LoadPlaylistNotValid_MessageBoxTitle {
            get {
                return ResourceManager.GetString("Playlist_LoadPlaylistNotValid_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string Playlist_MoveDown {
            get {
                return ResourceManager.GetString("Playlist_MoveDown", resourceCulture);
            }
        }
        
        public static string Playlist_MoveDown_Tooltip {
            get {
                return ResourceManager.GetString("Playlist_MoveDown_Tooltip", resourceCulture);
            }
        }
        
        public static string Playlist_MoveUp {
            get {
                return ResourceManager.GetString("Playlist_MoveUp", resourceCulture);
            }
        }
        
        public static string Playlist_MoveUp_Tooltip {
            get {
                return ResourceManager.GetString("Playlist_MoveUp_Tooltip", resourceCulture);
            }
        }
        
        public static string Playlist_Name {
            get {
                return ResourceManager.GetString("Playlist_Name", resourceCulture);
            }
        }
        
        public static string Playlist_NetworkStream {
            get {
                return ResourceManager.GetString("Playlist_NetworkStream", resourceCulture);
            }
        }
        
        public static string Playlist_OpenPlaylist {
            get {
                return ResourceManager.GetString("Playlist_OpenPlaylist", resourceCulture);
            }
        }
        
        public static string Playlist_Remove {
            get {
                return ResourceManager.GetString("Playlist_Remove", resourceCulture);
            }
        }
        
        public static string Playlist_Remove_Tooltip {
            get {
                return ResourceManager.GetString("Playlist_Remove_Tooltip", resourceCulture);
            }
        }
        
        public static string Playlist_SavePlaylistAs {
            get {
                return ResourceManager.GetString("Playlist_SavePlaylistAs", resourceCulture);
            }
        }
        
        public static string Playlist_Settings {
            get {
                return ResourceManager.GetString("Playlist_Settings", resourceCulture);
            }
        }
        
        public static string Playlist_Subtitle {
            get {
                return ResourceManager.GetString("Playlist_Subtitle", resourceCulture);
            }
        }
        
        public static string Playlist_Video {
            get {
                return ResourceManager.GetString("Playlist_Video", resourceCulture);
            }
        }
        
        public static string PlaylistActionWhenOpenFile_PromptToAppendFile_MessageBoxContent {
            get {
                return ResourceManager.GetString("PlaylistActionWhenOpenFile_PromptToAppendFile_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string PlaylistActionWhenOpenFile_PromptToAppendFile_MessageBoxTitle {
            get {
                return ResourceManager.GetString("PlaylistActionWhenOpenFile_PromptToAppendFile_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string PlaylistMode_ToggleButton_Tooltip_NoPlaylist_RepeatOff {
            get {
                return ResourceManager.GetString("PlaylistMode_ToggleButton_Tooltip_NoPlaylist_RepeatOff", resourceCulture);
            }
        }
        
        public static string PlaylistMode_ToggleButton_Tooltip_NoPlaylist_RepeatOn {
            get {
                return ResourceManager.GetString("PlaylistMode_ToggleButton_Tooltip_NoPlaylist_RepeatOn", resourceCulture);
            }
        }
        
        public static string PlaylistMode_ToggleButton_Tooltip_RepeatAll {
            get {
                return ResourceManager.GetString("PlaylistMode_ToggleButton_Tooltip_RepeatAll", resourceCulture);
            }
        }
        
        public static string PlaylistMode_ToggleButton_Tooltip_RepeatOff {
            get {
                return ResourceManager.GetString("PlaylistMode_ToggleButton_Tooltip_RepeatOff", resourceCulture);
            }
        }
        
        public static string PlaylistMode_ToggleButton_Tooltip_RepeatOne {
            get {
                return ResourceManager.GetString("PlaylistMode_ToggleButton_Tooltip_RepeatOne", resourceCulture);
            }
        }
        
        public static string PleaseEnterANewPassword {
            get {
                return ResourceManager.GetString("PleaseEnterANewPassword", resourceCulture);
            }
        }
        
        public static string PleaseEnterYourCompany {
            get {
                return ResourceManager.GetString("PleaseEnterYourCompany", resourceCulture);
            }
        }
        
        public static string PleaseEnterYourCountry {
            get {
                return ResourceManager.GetString("PleaseEnterYourCountry", resourceCulture);
            }
        }
        
        public static string PleaseEnterYourCurrentPassword {
            get {
                return ResourceManager.GetString("PleaseEnterYourCurrentPassword", resourceCulture);
            }
        }
        
        public static string PleaseEnterYourFirstName {
            get {
                return ResourceManager.GetString("PleaseEnterYourFirstName", resourceCulture);
            }
        }
        
        public static string PleaseEnterYourLastName {
            get {
                return ResourceManager.GetString("PleaseEnterYourLastName", resourceCulture);
            }
        }
        
        public static string PleaseEnterYourPhoneNumber {
            get {
                return ResourceManager.GetString("PleaseEnterYourPhoneNumber", resourceCulture);
            }
        }
        
        public static string PleaseSpecifyANumericDiallingCode {
            get {
                return ResourceManager.GetString("PleaseSpecifyANumericDiallingCode", resourceCulture);
            }
        }
        
        public static string PleaseSpecifyANumericPhoneNumber {
            get {
                return ResourceManager.GetString("PleaseSpecifyANumericPhoneNumber", resourceCulture);
            }
        }
        
        public static string PleaseSpecifyANumericPhoneNumberExtension {
            get {
                return ResourceManager.GetString("PleaseSpecifyANumericPhoneNumberExtension", resourceCulture);
            }
        }
        
        public static string PositionSearch_Header_SearchMode {
            get {
                return ResourceManager.GetString("PositionSearch_Header_SearchMode", resourceCulture);
            }
        }
        
        public static string PositionSearch_Header_SearchPositionData {
            get {
                return ResourceManager.GetString("PositionSearch_Header_SearchPositionData", resourceCulture);
            }
        }
        
        public static string PositionSearchDialogTitle {
            get {
                return ResourceManager.GetString("PositionSearchDialogTitle", resourceCulture);
            }
        }
        
        public static string PreDefinedAddedAnnotationMessages_Mode_FrameNo {
            get {
                return ResourceManager.GetString("PreDefinedAddedAnnotationMessages_Mode_FrameNo", resourceCulture);
            }
        }
        
        public static string PreDefinedAddedAnnotationMessages_Mode_PositionInPercent {
            get {
                return ResourceManager.GetString("PreDefinedAddedAnnotationMessages_Mode_PositionInPercent", resourceCulture);
            }
        }
        
        public static string PreDefinedAddedAnnotationMessages_Mode_Time {
            get {
                return ResourceManager.GetString("PreDefinedAddedAnnotationMessages_Mode_Time", resourceCulture);
            }
        }
        
        public static string PreDefinedAddedAnnotationMessages_Mode_Timecode {
            get {
                return ResourceManager.GetString("PreDefinedAddedAnnotationMessages_Mode_Timecode", resourceCulture);
            }
        }
        
        public static string PreDefinedAddedAnnotationMessages_PositionMode_EndFrom {
            get {
                return ResourceManager.GetString("PreDefinedAddedAnnotationMessages_PositionMode_EndFrom", resourceCulture);
            }
        }
        
        public static string PreDefinedAddedAnnotationMessages_PositionMode_StartFrom {
            get {
                return ResourceManager.GetString("PreDefinedAddedAnnotationMessages_PositionMode_StartFrom", resourceCulture);
            }
        }
        
        public static string Preprocessed {
            get {
                return ResourceManager.GetString("Preprocessed", resourceCulture);
            }
        }
        
        public static string PreprocessedViewers {
            get {
                return ResourceManager.GetString("PreprocessedViewers", resourceCulture);
            }
        }
        
        public static string PreRoll {
            get {
                return ResourceManager.GetString("PreRoll", resourceCulture);
            }
        }
        
        public static string PrevAnnotation {
            get {
                return ResourceManager.GetString("PrevAnnotation", resourceCulture);
            }
        }
        
        public static string Priority {
            get {
                return ResourceManager.GetString("Priority", resourceCulture);
            }
        }
        
        public static string ProcessingGroups {
            get {
                return ResourceManager.GetString("ProcessingGroups", resourceCulture);
            }
        }
        
        public static string ProcessingLicense {
            get {
                return ResourceManager.GetString("ProcessingLicense", resourceCulture);
            }
        }
        
        public static string ProcessingSubtitleFile {
            get {
                return ResourceManager.GetString("ProcessingSubtitleFile", resourceCulture);
            }
        }
        
        public static string Profiles_TabHeader_Local {
            get {
                return ResourceManager.GetString("Profiles_TabHeader_Local", resourceCulture);
            }
        }
        
        public static string Profiles_TabHeader_Online {
            get {
                return ResourceManager.GetString("Profiles_TabHeader_Online", resourceCulture);
            }
        }
        
        public static string Profiles_TabHeader_OnlineGroup {
            get {
                return ResourceManager.GetString("Profiles_TabHeader_OnlineGroup", resourceCulture);
            }
        }
        
        public static string Profiles_TabHeader_Presets {
            get {
                return ResourceManager.GetString("Profiles_TabHeader_Presets", resourceCulture);
            }
        }
        
        public static string ProjectDeletedByAnotherUser {
            get {
                return ResourceManager.GetString("ProjectDeletedByAnotherUser", resourceCulture);
            }
        }
        
        public static string ProjectExpired {
            get {
                return ResourceManager.GetString("ProjectExpired", resourceCulture);
            }
        }
        
        public static string ProjectNameNotSpecified {
            get {
                return ResourceManager.GetString("ProjectNameNotSpecified", resourceCulture);
            }
        }
        
        public static string ProjectNameNotUnique {
            get {
                return ResourceManager.GetString("ProjectNameNotUnique", resourceCulture);
            }
        }
        
        public static string ProjectNotAvailable {
            get {
                return ResourceManager.GetString("ProjectNotAvailable", resourceCulture);
            }
        }
        
        public static string ProjectNotCreatedUserNotLoggedIn {
            get {
                return ResourceManager.GetString("ProjectNotCreatedUserNotLoggedIn", resourceCulture);
            }
        }
        
        public static string ProjectNotStarted {
            get {
                return ResourceManager.GetString("ProjectNotStarted", resourceCulture);
            }
        }
        
        public static string ProjectOrFolderNotFound {
            get {
                return ResourceManager.GetString("ProjectOrFolderNotFound", resourceCulture);
            }
        }
        
        public static string ProjectSearch {
            get {
                return ResourceManager.GetString("ProjectSearch", resourceCulture);
            }
        }
        
        public static string ProjectTreeStillLoading {
            get {
                return ResourceManager.GetString("ProjectTreeStillLoading", resourceCulture);
            }
        }
        
        public static string ProxyNotAvailable {
            get {
                return ResourceManager.GetString("ProxyNotAvailable", resourceCulture);
            }
        }
        
        public static string PurchaseLicense {
            get {
                return ResourceManager.GetString("PurchaseLicense", resourceCulture);
            }
        }
        
        public static string QCReport_AssetPackage_ExportFail_MessageBoxTitle {
            get {
                return ResourceManager.GetString("QCReport_AssetPackage_ExportFail_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string QCResult_Save_WindowTitle {
            get {
                return ResourceManager.GetString("QCResult_Save_WindowTitle", resourceCulture);
            }
        }
        
        public static string QCResult_WindowTitle {
            get {
                return ResourceManager.GetString("QCResult_WindowTitle", resourceCulture);
            }
        }
        
        public static string QuitApplication_MessageBoxContent {
            get {
                return ResourceManager.GetString("QuitApplication_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string QuitApplication_MessageBoxTitle {
            get {
                return ResourceManager.GetString("QuitApplication_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string Ratio_1_1 {
            get {
                return ResourceManager.GetString("Ratio_1_1", resourceCulture);
            }
        }
        
        public static string Ratio_14_9 {
            get {
                return ResourceManager.GetString("Ratio_14_9", resourceCulture);
            }
        }
        
        public static string Ratio_16_9 {
            get {
                return ResourceManager.GetString("Ratio_16_9", resourceCulture);
            }
        }
        
        public static string Ratio_21_9 {
            get {
                return ResourceManager.GetString("Ratio_21_9", resourceCulture);
            }
        }
        
        public static string Ratio_4_3 {
            get {
                return ResourceManager.GetString("Ratio_4_3", resourceCulture);
            }
        }
        
        public static string ReadingFile {
            get {
                return ResourceManager.GetString("ReadingFile", resourceCulture);
            }
        }
        
        public static string ReallyDownload {
            get {
                return ResourceManager.GetString("ReallyDownload", resourceCulture);
            }
        }
        
        public static string ReallyOpenFile {
            get {
                return ResourceManager.GetString("ReallyOpenFile", resourceCulture);
            }
        }
    }
}
