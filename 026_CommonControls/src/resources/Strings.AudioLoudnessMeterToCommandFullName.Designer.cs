namespace CommonControls.resources {
    using System;
    
    
    public partial class Strings {
        
        /// <summary>
        ///   Looks up a localized string similar to Custom.
        /// </summary>
        public static string AudioLoudnessMeter_LoudnessProfile_Custom {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_LoudnessProfile_Custom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Standard.
        /// </summary>
        public static string AudioLoudnessMeter_LoudnessProfile_Standard {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_LoudnessProfile_Standard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Integrated.
        /// </summary>
        public static string AudioLoudnessMeter_MeterValueDescription_Integrated {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_MeterValueDescription_Integrated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Integrated + dialnorm.
        /// </summary>
        public static string AudioLoudnessMeter_MeterValueDescription_Integrated_Dialnorm {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_MeterValueDescription_Integrated_Dialnorm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Integrated Speech-gating.
        /// </summary>
        public static string AudioLoudnessMeter_MeterValueDescription_IntegratedSpeechGating {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_MeterValueDescription_IntegratedSpeechGating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loudness Range.
        /// </summary>
        public static string AudioLoudnessMeter_MeterValueDescription_LoudnessRange {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_MeterValueDescription_LoudnessRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Momentary.
        /// </summary>
        public static string AudioLoudnessMeter_MeterValueDescription_Momentary {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_MeterValueDescription_Momentary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Momentary Max.
        /// </summary>
        public static string AudioLoudnessMeter_MeterValueDescription_MomentaryMax {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_MeterValueDescription_MomentaryMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sample Peak.
        /// </summary>
        public static string AudioLoudnessMeter_MeterValueDescription_SamplePeak {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_MeterValueDescription_SamplePeak", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Short Term.
        /// </summary>
        public static string AudioLoudnessMeter_MeterValueDescription_ShortTerm {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_MeterValueDescription_ShortTerm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Short Term Max.
        /// </summary>
        public static string AudioLoudnessMeter_MeterValueDescription_ShortTermMax {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_MeterValueDescription_ShortTermMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max True Peak.
        /// </summary>
        public static string AudioLoudnessMeter_MeterValueDescription_TruePeak {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_MeterValueDescription_TruePeak", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} Dialnorm: {1}.
        /// </summary>
        public static string AudioLoudnessMeter_MeterValueTooltip_Dialnorm_StringFormat {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_MeterValueTooltip_Dialnorm_StringFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Solo Others.
        /// </summary>
        public static string AudioMixer_Invert {
            get {
                return ResourceManager.GetString("AudioMixer_Invert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mute.
        /// </summary>
        public static string AudioMixer_MuteButton_Tooltip_Mute {
            get {
                return ResourceManager.GetString("AudioMixer_MuteButton_Tooltip_Mute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unmute.
        /// </summary>
        public static string AudioMixer_MuteButton_Tooltip_Unmute {
            get {
                return ResourceManager.GetString("AudioMixer_MuteButton_Tooltip_Unmute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No group selected.
        /// </summary>
        public static string AudioMixer_Profiles_NoSelectedGroup {
            get {
                return ResourceManager.GetString("AudioMixer_Profiles_NoSelectedGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  not exist.
        /// </summary>
        public static string AudioMixer_Profiles_NotExist {
            get {
                return ResourceManager.GetString("AudioMixer_Profiles_NotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Solo.
        /// </summary>
        public static string AudioMixer_SoloButton_Tooltip {
            get {
                return ResourceManager.GetString("AudioMixer_SoloButton_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Output.
        /// </summary>
        public static string AudioOutput {
            get {
                return ResourceManager.GetString("AudioOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to L.
        /// </summary>
        public static string AudioPhaseMeter_Left {
            get {
                return ResourceManager.GetString("AudioPhaseMeter_Left", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to R.
        /// </summary>
        public static string AudioPhaseMeter_Right {
            get {
                return ResourceManager.GetString("AudioPhaseMeter_Right", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This color was used in the following (currently unselected) profiles : .
        /// </summary>
        public static string AudioPhaseMeter_SameColorIsUsedInOtherProfile {
            get {
                return ResourceManager.GetString("AudioPhaseMeter_SameColorIsUsedInOtherProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Color used in multiple profiles.
        /// </summary>
        public static string AudioPhaseMeter_SameColorIsUsedInOtherProfileHeader {
            get {
                return ResourceManager.GetString("AudioPhaseMeter_SameColorIsUsedInOtherProfileHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phase meter height.
        /// </summary>
        public static string AudioPhaseMeter_Size {
            get {
                return ResourceManager.GetString("AudioPhaseMeter_Size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This database does not support saving audio routing profiles.
        /// </summary>
        public static string AudioRouting_DBNotSupported_Notice {
            get {
                return ResourceManager.GetString("AudioRouting_DBNotSupported_Notice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete &apos;{0}&apos;?.
        /// </summary>
        public static string AudioRouting_Delete_Local_Confirm_MessageBoxContent_StringFormat {
            get {
                return ResourceManager.GetString("AudioRouting_Delete_Local_Confirm_MessageBoxContent_StringFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete Audio Routing Profile.
        /// </summary>
        public static string AudioRouting_Delete_Local_Confirm_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AudioRouting_Delete_Local_Confirm_MessageBoxTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error deleting audio routing profile.
        /// </summary>
        public static string AudioRouting_Delete_Local_Error {
            get {
                return ResourceManager.GetString("AudioRouting_Delete_Local_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete error: {0}.
        /// </summary>
        public static string AudioRouting_Delete_Local_Error_Prefix {
            get {
                return ResourceManager.GetString("AudioRouting_Delete_Local_Error_Prefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &apos;{0}&apos; has been deleted.
        /// </summary>
        public static string AudioRouting_Delete_Local_Success {
            get {
                return ResourceManager.GetString("AudioRouting_Delete_Local_Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete &apos;{0}&apos; from database?.
        /// </summary>
        public static string AudioRouting_Delete_Online_Confirm_MessageBoxContent_StringFormat {
            get {
                return ResourceManager.GetString("AudioRouting_Delete_Online_Confirm_MessageBoxContent_StringFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete Audio Routing Profile.
        /// </summary>
        public static string AudioRouting_Delete_Online_Confirm_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AudioRouting_Delete_Online_Confirm_MessageBoxTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error deleting audio routing profile from database.
        /// </summary>
        public static string AudioRouting_Delete_Online_Error {
            get {
                return ResourceManager.GetString("AudioRouting_Delete_Online_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete error: {0}.
        /// </summary>
        public static string AudioRouting_Delete_Online_Error_Prefix {
            get {
                return ResourceManager.GetString("AudioRouting_Delete_Online_Error_Prefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &apos;{0}&apos; has been deleted from database.
        /// </summary>
        public static string AudioRouting_Delete_Online_Success {
            get {
                return ResourceManager.GetString("AudioRouting_Delete_Online_Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profiles.
        /// </summary>
        public static string AudioRouting_FieldHeader_Profiles {
            get {
                return ResourceManager.GetString("AudioRouting_FieldHeader_Profiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio routing is set to current file&apos;s {0} profile.
        /// </summary>
        public static string AudioRouting_Load_Local_LoadSuccess {
            get {
                return ResourceManager.GetString("AudioRouting_Load_Local_LoadSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio routing is set to current group&apos;s {0} profile.
        /// </summary>
        public static string AudioRouting_Load_Online_LoadSuccess {
            get {
                return ResourceManager.GetString("AudioRouting_Load_Online_LoadSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load Profile.
        /// </summary>
        public static string AudioRouting_LoadProfile {
            get {
                return ResourceManager.GetString("AudioRouting_LoadProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio routing - Load Profile.
        /// </summary>
        public static string AudioRouting_LoadProfile_WindowTitle {
            get {
                return ResourceManager.GetString("AudioRouting_LoadProfile_WindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type to search..
        /// </summary>
        public static string AudioRouting_Profiles_EmptyText {
            get {
                return ResourceManager.GetString("AudioRouting_Profiles_EmptyText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set Default Audio Routing.
        /// </summary>
        public static string AudioRouting_ResetRouting {
            get {
                return ResourceManager.GetString("AudioRouting_ResetRouting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Existing routing for current file or remote server will be overwritten. Continue?.
        /// </summary>
        public static string AudioRouting_ResetRouting_Confirm_MessageBoxContent {
            get {
                return ResourceManager.GetString("AudioRouting_ResetRouting_Confirm_MessageBoxContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm.
        /// </summary>
        public static string AudioRouting_ResetRouting_Confirm_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AudioRouting_ResetRouting_Confirm_MessageBoxTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The audio routing is now set to default (one-to-one, equal-power) mapping of input and output audio channels.
        ///Overwriting previous setting for current remote server and current file will only take effect once you make a change to the audio routing matrix..
        /// </summary>
        public static string AudioRouting_ResetRouting_Success_MessageBoxContent {
            get {
                return ResourceManager.GetString("AudioRouting_ResetRouting_Success_MessageBoxContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Success.
        /// </summary>
        public static string AudioRouting_ResetRouting_Success_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AudioRouting_ResetRouting_Success_MessageBoxTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error saving audio routing profile to database.
        /// </summary>
        public static string AudioRouting_Save_Online_Error {
            get {
                return ResourceManager.GetString("AudioRouting_Save_Online_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save error: {0}.
        /// </summary>
        public static string AudioRouting_Save_Online_Error_Prefix {
            get {
                return ResourceManager.GetString("AudioRouting_Save_Online_Error_Prefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A group profile with identical description already exist..
        /// </summary>
        public static string AudioRouting_Save_Online_Error_SameDescriptionExist {
            get {
                return ResourceManager.GetString("AudioRouting_Save_Online_Error_SameDescriptionExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} has been saved to Audio Routing Listing..
        /// </summary>
        public static string AudioRouting_Save_Online_Success {
            get {
                return ResourceManager.GetString("AudioRouting_Save_Online_Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        public static string AudioRouting_SaveAs_FieldHeader_Description {
            get {
                return ResourceManager.GetString("AudioRouting_SaveAs_FieldHeader_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filename.
        /// </summary>
        public static string AudioRouting_SaveAs_FieldHeader_Filename {
            get {
                return ResourceManager.GetString("AudioRouting_SaveAs_FieldHeader_Filename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save as a new audio routing profile.
        /// </summary>
        public static string AudioRouting_SaveAs_FieldHeader_SaveAsNew {
            get {
                return ResourceManager.GetString("AudioRouting_SaveAs_FieldHeader_SaveAsNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save to an existing audio routing profile.
        /// </summary>
        public static string AudioRouting_SaveAs_FieldHeader_SaveToExisitngProfile {
            get {
                return ResourceManager.GetString("AudioRouting_SaveAs_FieldHeader_SaveToExisitngProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No filename has been entered. Please enter a filename to save to..
        /// </summary>
        public static string AudioRouting_SaveAs_Local_Error_FilenameIsEmpty {
            get {
                return ResourceManager.GetString("AudioRouting_SaveAs_Local_Error_FilenameIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &apos;{0}&apos; 
        ///does not exist yet..
        /// </summary>
        public static string AudioRouting_SaveAs_Local_Error_SaveToFilenameWhichDoesNotExist {
            get {
                return ResourceManager.GetString("AudioRouting_SaveAs_Local_Error_SaveToFilenameWhichDoesNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &apos;{0}&apos;
        ///already exists. Overwrite existing file?.
        /// </summary>
        public static string AudioRouting_SaveAs_Local_OverwritePrompt_MessageBoxContent {
            get {
                return ResourceManager.GetString("AudioRouting_SaveAs_Local_OverwritePrompt_MessageBoxContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save Audio Routing Profile.
        /// </summary>
        public static string AudioRouting_SaveAs_Local_OverwritePrompt_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AudioRouting_SaveAs_Local_OverwritePrompt_MessageBoxTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error saving audio routing profile.
        /// </summary>
        public static string AudioRouting_SaveAs_Local_SaveError {
            get {
                return ResourceManager.GetString("AudioRouting_SaveAs_Local_SaveError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save error: {0}.
        /// </summary>
        public static string AudioRouting_SaveAs_Local_SaveError_Prefix {
            get {
                return ResourceManager.GetString("AudioRouting_SaveAs_Local_SaveError_Prefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &apos;{0}&apos; has been saved..
        /// </summary>
        public static string AudioRouting_SaveAs_Local_SaveSuccess {
            get {
                return ResourceManager.GetString("AudioRouting_SaveAs_Local_SaveSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save Current Settings to Audio Routing Profile.
        /// </summary>
        public static string AudioRouting_SaveCurrentSettingsToProfile {
            get {
                return ResourceManager.GetString("AudioRouting_SaveCurrentSettingsToProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save Current Settings as an Audio Routing Profile.
        /// </summary>
        public static string AudioRouting_SaveCurrentSettingsToProfile_WindowTitle {
            get {
                return ResourceManager.GetString("AudioRouting_SaveCurrentSettingsToProfile_WindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source.
        /// </summary>
        public static string AudioSource {
            get {
                return ResourceManager.GetString("AudioSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Waveform colour.
        /// </summary>
        public static string AudioWaveform_Color1 {
            get {
                return ResourceManager.GetString("AudioWaveform_Color1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Waveform background colour.
        /// </summary>
        public static string AudioWaveform_Color2 {
            get {
                return ResourceManager.GetString("AudioWaveform_Color2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Waveform Range Max.
        /// </summary>
        public static string AudioWaveform_LevelRangeMax {
            get {
                return ResourceManager.GetString("AudioWaveform_LevelRangeMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Waveform Range Min.
        /// </summary>
        public static string AudioWaveform_LevelRangeMin {
            get {
                return ResourceManager.GetString("AudioWaveform_LevelRangeMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current waveform is incomplete due to the interruption in loading. If this wasn&apos;t intentional, you may want to reload the waveform again..
        /// </summary>
        public static string AudioWaveform_LoadingInterrupt_MessageBoxContent {
            get {
                return ResourceManager.GetString("AudioWaveform_LoadingInterrupt_MessageBoxContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incomplete waveform: user interruption.
        /// </summary>
        public static string AudioWaveform_LoadingInterrupt_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AudioWaveform_LoadingInterrupt_MessageBoxTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loudness Calculating {0}%.
        /// </summary>
        public static string AudioWaveform_LoudnessCalculatingProgress_StringFormat {
            get {
                return ResourceManager.GetString("AudioWaveform_LoudnessCalculatingProgress_StringFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Input Channels.
        /// </summary>
        public static string AudioWaveform_ShowInputChannels {
            get {
                return ResourceManager.GetString("AudioWaveform_ShowInputChannels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log scale.
        /// </summary>
        public static string AudioWaveform_ShowLogScale {
            get {
                return ResourceManager.GetString("AudioWaveform_ShowLogScale", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Loudness Overlay.
        /// </summary>
        public static string AudioWaveform_ShowLoudnessOverlay {
            get {
                return ResourceManager.GetString("AudioWaveform_ShowLoudnessOverlay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Loudness Panel.
        /// </summary>
        public static string AudioWaveform_ShowLoudnessPanel {
            get {
                return ResourceManager.GetString("AudioWaveform_ShowLoudnessPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start loudness measurement automatically.
        /// </summary>
        public static string AudioWaveforms_AutoStartLoudnessMeasurement {
            get {
                return ResourceManager.GetString("AudioWaveforms_AutoStartLoudnessMeasurement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto-Start Loudness Measurement.
        /// </summary>
        public static string AudioWaveforms_AutoStartLoudnessMeasurement_Tooltip {
            get {
                return ResourceManager.GetString("AudioWaveforms_AutoStartLoudnessMeasurement_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authenticate Active Directory.
        /// </summary>
        public static string AuthADMessage {
            get {
                return ResourceManager.GetString("AuthADMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authentication.
        /// </summary>
        public static string Authentication {
            get {
                return ResourceManager.GetString("Authentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active Directory.
        /// </summary>
        public static string AutoLoginActiveDirectory {
            get {
                return ResourceManager.GetString("AutoLoginActiveDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User authentication failed..
        /// </summary>
        public static string AutoLoginAuthenticateFailed {
            get {
                return ResourceManager.GetString("AutoLoginAuthenticateFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto-Login Customer ID is valid..
        /// </summary>
        public static string AutoLoginCustomerIDIsValid {
            get {
                return ResourceManager.GetString("AutoLoginCustomerIDIsValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto-login failed..
        /// </summary>
        public static string AutoLoginFailed {
            get {
                return ResourceManager.GetString("AutoLoginFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notification.
        /// </summary>
        public static string AutoLoginNotification {
            get {
                return ResourceManager.GetString("AutoLoginNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Session terminated.
        /// </summary>
        public static string AutoLoginSessionTerminated {
            get {
                return ResourceManager.GetString("AutoLoginSessionTerminated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto-Login.
        /// </summary>
        public static string AutoLoginTitle {
            get {
                return ResourceManager.GetString("AutoLoginTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Autoscroll.
        /// </summary>
        public static string Autoscroll {
            get {
                return ResourceManager.GetString("Autoscroll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AutoSize.
        /// </summary>
        public static string AutoSize {
            get {
                return ResourceManager.GetString("AutoSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Browse.
        /// </summary>
        public static string Browse {
            get {
                return ResourceManager.GetString("Browse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full screen on the default monitor.
        /// </summary>
        public static string Button_FullScreenOnDefaultMonitor_Tooltip {
            get {
                return ResourceManager.GetString("Button_FullScreenOnDefaultMonitor_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Searches for the items using the name.
        /// </summary>
        public static string Button_Search_Tooltip {
            get {
                return ResourceManager.GetString("Button_Search_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CallToLoginReturnResult.
        /// </summary>
        public static string CallToLoginReturnResult {
            get {
                return ResourceManager.GetString("CallToLoginReturnResult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel Download.
        /// </summary>
        public static string CancelDownload {
            get {
                return ResourceManager.GetString("CancelDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export has been cancelled..
        /// </summary>
        public static string CancelledExport {
            get {
                return ResourceManager.GetString("CancelledExport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import has been cancelled..
        /// </summary>
        public static string CancelledImport {
            get {
                return ResourceManager.GetString("CancelledImport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel Upload.
        /// </summary>
        public static string CancelUpload {
            get {
                return ResourceManager.GetString("CancelUpload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to access annotation position on &apos;{0}&apos;..
        /// </summary>
        public static string CannotAccessAnnotationPosition {
            get {
                return ResourceManager.GetString("CannotAccessAnnotationPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to open &apos;{0}&apos;..
        /// </summary>
        public static string CannotAccessCurio {
            get {
                return ResourceManager.GetString("CannotAccessCurio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to access LDAP server..
        /// </summary>
        public static string CannotAccessLDAPServer {
            get {
                return ResourceManager.GetString("CannotAccessLDAPServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to authenticate &apos;{0}&apos; with Active Directory..
        /// </summary>
        public static string CannotAuthenticateUserWithAD {
            get {
                return ResourceManager.GetString("CannotAuthenticateUserWithAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to authenticate with Active Directory..
        /// </summary>
        public static string CannotAuthenticateWithAD {
            get {
                return ResourceManager.GetString("CannotAuthenticateWithAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to connect to databases..
        /// </summary>
        public static string CannotConnectDB {
            get {
                return ResourceManager.GetString("CannotConnectDB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to connect to database..
        /// </summary>
        public static string CannotConnectToDB {
            get {
                return ResourceManager.GetString("CannotConnectToDB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The workspace is currently opened, cannot delete this workspace..
        /// </summary>
        public static string CannotDeleteOpenedWorkspace {
            get {
                return ResourceManager.GetString("CannotDeleteOpenedWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to delete package &apos;{0}&apos;..
        /// </summary>
        public static string CannotDeletePackage {
            get {
                return ResourceManager.GetString("CannotDeletePackage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to delete project &apos;{0}&apos;..
        /// </summary>
        public static string CannotDeleteProject {
            get {
                return ResourceManager.GetString("CannotDeleteProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to download files. Please try again..
        /// </summary>
        public static string CannotDownloadFile {
            get {
                return ResourceManager.GetString("CannotDownloadFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to drop &apos;{0}&apos; as source and destination are identical..
        /// </summary>
        public static string CannotDropSourceDestinationSame {
            get {
                return ResourceManager.GetString("CannotDropSourceDestinationSame", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to drop &apos;{0}&apos;. Not allowed to drop folders or projects to folders or projects you don&apos;t own..
        /// </summary>
        public static string CannotDropToFolderYouDontOwn {
            get {
                return ResourceManager.GetString("CannotDropToFolderYouDontOwn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to drop &apos;{0}&apos; to workspace as you don&apos;t have permission to do so..
        /// </summary>
        public static string CannotDropToWorkspaceAsYouDontHavePermission {
            get {
                return ResourceManager.GetString("CannotDropToWorkspaceAsYouDontHavePermission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to retrieve Customer ID details from the server..
        /// </summary>
        public static string CannotGetCustomerIDDetailsFromServer {
            get {
                return ResourceManager.GetString("CannotGetCustomerIDDetailsFromServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to get group settings..
        /// </summary>
        public static string CannotGetGroupSettings {
            get {
                return ResourceManager.GetString("CannotGetGroupSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error importing from QUAMEROER..
        /// </summary>
        public static string CannotImportQuameroer {
            get {
                return ResourceManager.GetString("CannotImportQuameroer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto-Login failed due to database error, please contact support..
        /// </summary>
        public static string CannotLoginDueToDatabase {
            get {
                return ResourceManager.GetString("CannotLoginDueToDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to login. Concurrent users are limited to {0} users..
        /// </summary>
        public static string CannotLogInMaxUsers {
            get {
                return ResourceManager.GetString("CannotLogInMaxUsers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to open &apos;{0}&apos;..
        /// </summary>
        public static string CannotOpenFile {
            get {
                return ResourceManager.GetString("CannotOpenFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to parse as file does not exist..
        /// </summary>
        public static string CannotParseNonExistentFile {
            get {
                return ResourceManager.GetString("CannotParseNonExistentFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to perform &apos;{0}&apos; on a file or folder you don&apos;t own..
        /// </summary>
        public static string CannotPerformOnFolderYouDontOwn {
            get {
                return ResourceManager.GetString("CannotPerformOnFolderYouDontOwn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to perform &apos;{0}&apos; on a project you don&apos;t own or don&apos;t have access to..
        /// </summary>
        public static string CannotPerformOnProjectYouDontHaveAccessTo {
            get {
                return ResourceManager.GetString("CannotPerformOnProjectYouDontHaveAccessTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Workspace package which you are trying to delete is currently opened by the Creator.
        ///Close the Workspace package in IRIS Editor and then try again.
        ///.
        /// </summary>
        public static string CantDeleteCreator {
            get {
                return ResourceManager.GetString("CantDeleteCreator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Workspace or Asset package is currently opened by another user, cannot delete package.
        /// </summary>
        public static string CantDeleteWorkspaceAssetPackageOpened {
            get {
                return ResourceManager.GetString("CantDeleteWorkspaceAssetPackageOpened", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grid.
        /// </summary>
        public static string CaptionGrid {
            get {
                return ResourceManager.GetString("CaptionGrid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Captions and Subtitle Viewer.
        /// </summary>
        public static string CaptionsAndSubtitleViewers {
            get {
                return ResourceManager.GetString("CaptionsAndSubtitleViewers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Capture Video.
        /// </summary>
        public static string CaptureVideo {
            get {
                return ResourceManager.GetString("CaptureVideo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Snapshot at exact video size.
        /// </summary>
        public static string CaptureVideo_ExactSize {
            get {
                return ResourceManager.GetString("CaptureVideo_ExactSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Snapshot at full frame resolution.
        /// </summary>
        public static string CaptureVideo_FullSize {
            get {
                return ResourceManager.GetString("CaptureVideo_FullSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change details.
        /// </summary>
        public static string ChangeDetails {
            get {
                return ResourceManager.GetString("ChangeDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This action will take effect next time you login, unless Customer ID has been specified..
        /// </summary>
        public static string ChangedGroupWarning {
            get {
                return ResourceManager.GetString("ChangedGroupWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change user details function is not valid for Active Directory accounts..
        /// </summary>
        public static string ChangeUserDetailsNotValidForADAccounts {
            get {
                return ResourceManager.GetString("ChangeUserDetailsNotValidForADAccounts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check Active Directory settings..
        /// </summary>
        public static string CheckADSettings {
            get {
                return ResourceManager.GetString("CheckADSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check Auto-Login Customer ID..
        /// </summary>
        public static string CheckAutoLoginCustomerID {
            get {
                return ResourceManager.GetString("CheckAutoLoginCustomerID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check.
        /// </summary>
        public static string CheckButtonText {
            get {
                return ResourceManager.GetString("CheckButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose Group.
        /// </summary>
        public static string ChooseGroup {
            get {
                return ResourceManager.GetString("ChooseGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear.
        /// </summary>
        public static string Clear {
            get {
                return ResourceManager.GetString("Clear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear on New File.
        /// </summary>
        public static string ClearOnNewFile {
            get {
                return ResourceManager.GetString("ClearOnNewFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Closed Captions.
        /// </summary>
        public static string ClosedCaptions {
            get {
                return ResourceManager.GetString("ClosedCaptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear Video Active Line End.
        /// </summary>
        public static string CommandFullName_ClearVideoActiveLineEnd {
            get {
                return ResourceManager.GetString("CommandFullName_ClearVideoActiveLineEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear Video Active Line Start.
        /// </summary>
        public static string CommandFullName_ClearVideoActiveLineStart {
            get {
                return ResourceManager.GetString("CommandFullName_ClearVideoActiveLineStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy Current Position to Clipboard.
        /// </summary>
        public static string CommandFullName_CopyCurrentPositionDisplayToClipboard {
            get {
                return ResourceManager.GetString("CommandFullName_CopyCurrentPositionDisplayToClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Decrease Volume.
        /// </summary>
        public static string CommandFullName_DecreaseVolume {
            get {
                return ResourceManager.GetString("CommandFullName_DecreaseVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Aspect Ratio: 14:9.
        /// </summary>
        public static string CommandFullName_DisplaySize_14_9 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_14_9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Aspect Ratio: 16:9.
        /// </summary>
        public static string CommandFullName_DisplaySize_16_9 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_16_9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Aspect Ratio: 21:9.
        /// </summary>
        public static string CommandFullName_DisplaySize_21_9 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_21_9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Aspect Ratio: 4:3.
        /// </summary>
        public static string CommandFullName_DisplaySize_4_3 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_4_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Aspect Ratio: Actual.
        /// </summary>
        public static string CommandFullName_DisplaySize_Actual {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_Actual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Aspect Ratio: Auto.
        /// </summary>
        public static string CommandFullName_DisplaySize_Auto {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_Auto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File Header.
        /// </summary>
        public static string CommandFullName_DisplaySize_FileHeader {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_FileHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full screen: Default monitor.
        /// </summary>
        public static string CommandFullName_DisplaySize_FullScreen_DefaultMonitor {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_FullScreen_DefaultMonitor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full screen: Monitor 1.
        /// </summary>
        public static string CommandFullName_DisplaySize_FullScreen_Monitor1 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_FullScreen_Monitor1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full screen: Monitor 2.
        /// </summary>
        public static string CommandFullName_DisplaySize_FullScreen_Monitor2 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_FullScreen_Monitor2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full screen: Monitor 3.
        /// </summary>
        public static string CommandFullName_DisplaySize_FullScreen_Monitor3 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_FullScreen_Monitor3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full screen: Monitor 4.
        /// </summary>
        public static string CommandFullName_DisplaySize_FullScreen_Monitor4 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_FullScreen_Monitor4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full screen: Monitor 5.
        /// </summary>
        public static string CommandFullName_DisplaySize_FullScreen_Monitor5 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_FullScreen_Monitor5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full screen: Monitor 6.
        /// </summary>
        public static string CommandFullName_DisplaySize_FullScreen_Monitor6 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_FullScreen_Monitor6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full screen: Monitor 7.
        /// </summary>
        public static string CommandFullName_DisplaySize_FullScreen_Monitor7 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_FullScreen_Monitor7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full screen: Monitor 8.
        /// </summary>
        public static string CommandFullName_DisplaySize_FullScreen_Monitor8 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_FullScreen_Monitor8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full screen: Toggle window mode.
        /// </summary>
        public static string CommandFullName_DisplaySize_ToggleFullScreenWindowMode {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_ToggleFullScreenWindowMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom: @[100%]@.
        /// </summary>
        public static string CommandFullName_DisplaySize_Zoom_100 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_Zoom_100", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom: @[150%]@.
        /// </summary>
        public static string CommandFullName_DisplaySize_Zoom_150 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_Zoom_150", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom: @[200%]@.
        /// </summary>
        public static string CommandFullName_DisplaySize_Zoom_200 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_Zoom_200", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom: @[25%]@.
        /// </summary>
        public static string CommandFullName_DisplaySize_Zoom_25 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_Zoom_25", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom: @[300%]@.
        /// </summary>
        public static string CommandFullName_DisplaySize_Zoom_300 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_Zoom_300", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom: @[400%]@.
        /// </summary>
        public static string CommandFullName_DisplaySize_Zoom_400 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_Zoom_400", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom: @[50%]@.
        /// </summary>
        public static string CommandFullName_DisplaySize_Zoom_50 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_Zoom_50", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom: @[75%]@.
        /// </summary>
        public static string CommandFullName_DisplaySize_Zoom_75 {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_Zoom_75", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom: @[Fit]@.
        /// </summary>
        public static string CommandFullName_DisplaySize_Zoom_Fit {
            get {
                return ResourceManager.GetString("CommandFullName_DisplaySize_Zoom_Fit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export Current as Profile.
        /// </summary>
        public static string CommandFullName_EnvironmentManager_ExportCurrentAsProfile {
            get {
                return ResourceManager.GetString("CommandFullName_EnvironmentManager_ExportCurrentAsProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import Profile.
        /// </summary>
        public static string CommandFullName_EnvironmentManager_ImportProfile {
            get {
                return ResourceManager.GetString("CommandFullName_EnvironmentManager_ImportProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load Profile.
        /// </summary>
        public static string CommandFullName_EnvironmentManager_LoadProfile {
            get {
                return ResourceManager.GetString("CommandFullName_EnvironmentManager_LoadProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save Profile.
        /// </summary>
        public static string CommandFullName_EnvironmentManager_SaveProfile {
            get {
                return ResourceManager.GetString("CommandFullName_EnvironmentManager_SaveProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export / Transcode Video.
        /// </summary>
        public static string CommandFullName_ExportTranscodeVideo {
            get {
                return ResourceManager.GetString("CommandFullName_ExportTranscodeVideo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File Properties.
        /// </summary>
        public static string CommandFullName_General_FileProperties {
            get {
                return ResourceManager.GetString("CommandFullName_General_FileProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Dolby Vision Metadata File.
        /// </summary>
        public static string CommandFullName_General_OpenDolbyVisionMetadataFile {
            get {
                return ResourceManager.GetString("CommandFullName_General_OpenDolbyVisionMetadataFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open File.
        /// </summary>
        public static string CommandFullName_General_OpenFile {
            get {
                return ResourceManager.GetString("CommandFullName_General_OpenFile", resourceCulture);
            }
        }
    }
}
