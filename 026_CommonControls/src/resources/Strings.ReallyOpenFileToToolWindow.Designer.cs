namespace CommonControls.resources {
    public partial class Strings {

        /// <summary>
        ///   Looks up a localized string similar to Are you really want to open &quot;{0}&quot;?.
        /// </summary>
        public static string ReallyOpenFileAfterDownload {
            get {
                return ResourceManager.GetString("ReallyOpenFileAfterDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recalculate subtitle times.
        /// </summary>
        public static string RecalculateSubtitleTimes {
            get {
                return ResourceManager.GetString("RecalculateSubtitleTimes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to WAMP Client has received the login request.
        /// </summary>
        public static string ReceivedWAMPLogIn {
            get {
                return ResourceManager.GetString("ReceivedWAMPLogIn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recent Files.
        /// </summary>
        public static string RecentFiles {
            get {
                return ResourceManager.GetString("RecentFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file &quot;{0}&quot; does not exist anymore, do you want to remove it from the recent file list?.
        /// </summary>
        public static string RecentFiles_NotExistRemovePromptNotice_MessageBoxContent {
            get {
                return ResourceManager.GetString("RecentFiles_NotExistRemovePromptNotice_MessageBoxContent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Removal Confirmation.
        /// </summary>
        public static string RecentFiles_NotExistRemovePromptNotice_MessageBoxTitle {
            get {
                return ResourceManager.GetString("RecentFiles_NotExistRemovePromptNotice_MessageBoxTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Refreshing thumbnails..
        /// </summary>
        public static string RefreshingThumbnails {
            get {
                return ResourceManager.GetString("RefreshingThumbnails", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to _Remove.
        /// </summary>
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove Pages.
        /// </summary>
        public static string RemovePages {
            get {
                return ResourceManager.GetString("RemovePages", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to For a given segment type, the time ranges specified must not overlap with each other..
        /// </summary>
        public static string RepeatedSegmentTypes {
            get {
                return ResourceManager.GetString("RepeatedSegmentTypes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Aurora report.
        /// </summary>
        public static string ReportName_Aurora {
            get {
                return ResourceManager.GetString("ReportName_Aurora", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Baton report.
        /// </summary>
        public static string ReportName_Baton {
            get {
                return ResourceManager.GetString("ReportName_Baton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Iris JSON Report.
        /// </summary>
        public static string ReportName_Iris_Json {
            get {
                return ResourceManager.GetString("ReportName_Iris_Json", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Iris XML Report.
        /// </summary>
        public static string ReportName_Iris_Xml {
            get {
                return ResourceManager.GetString("ReportName_Iris_Xml", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lovo QScan XML Report.
        /// </summary>
        public static string ReportName_QScan {
            get {
                return ResourceManager.GetString("ReportName_QScan", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Telestream Cloud report.
        /// </summary>
        public static string ReportName_Telestream_Cloud {
            get {
                return ResourceManager.GetString("ReportName_Telestream_Cloud", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Obrero Pulsar HTML Report.
        /// </summary>
        public static string ReportName_Obrero_Pulsar {
            get {
                return ResourceManager.GetString("ReportName_Obrero_Pulsar", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Quamero report.
        /// </summary>
        public static string ReportName_Quamero {
            get {
                return ResourceManager.GetString("ReportName_Quamero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset Password.
        /// </summary>
        public static string ResetPassword {
            get {
                return ResourceManager.GetString("ResetPassword", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Results not yet available, please refresh later.
        /// </summary>
        public static string ResultsNotYetAvailable {
            get {
                return ResourceManager.GetString("ResultsNotYetAvailable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to API Server configuration has been retrieved.
        /// </summary>
        public static string RetrievedAPIServerCOnfig {
            get {
                return ResourceManager.GetString("RetrievedAPIServerCOnfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reupload again.
        /// </summary>
        public static string ReuploadAgain {
            get {
                return ResourceManager.GetString("ReuploadAgain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save As Online Template.
        /// </summary>
        public static string SaveAsOnlineTemplate_WindowTitle {
            get {
                return ResourceManager.GetString("SaveAsOnlineTemplate_WindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save Current Metadata As Template.
        /// </summary>
        public static string SaveCurrentMetadataAsOnlineTemplate_WindowTitle {
            get {
                return ResourceManager.GetString("SaveCurrentMetadataAsOnlineTemplate_WindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save Current Metadata As Local Template.
        /// </summary>
        public static string SaveCurrentMetadataAsTemplate_WindowTitle {
            get {
                return ResourceManager.GetString("SaveCurrentMetadataAsTemplate_WindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Successfully saved drop folder configuration files.
        /// </summary>
        public static string SaveDropFolderFilesSucceeded {
            get {
                return ResourceManager.GetString("SaveDropFolderFilesSucceeded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Saving....
        /// </summary>
        public static string Saving_with_3_dots {
            get {
                return ResourceManager.GetString("Saving_with_3_dots", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to 1080i Curtain.
        /// </summary>
        public static string Scaling_1080iCurtain {
            get {
                return ResourceManager.GetString("Scaling_1080iCurtain", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom.
        /// </summary>
        public static string Scaling_Custom {
            get {
                return ResourceManager.GetString("Scaling_Custom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to NTSC Anamorphic 16by9.
        /// </summary>
        public static string Scaling_NTSC_Anamorphic_16by9 {
            get {
                return ResourceManager.GetString("Scaling_NTSC_Anamorphic_16by9", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to NTSC LetterBox 16by9.
        /// </summary>
        public static string Scaling_NTSC_LetterBox_16by9 {
            get {
                return ResourceManager.GetString("Scaling_NTSC_LetterBox_16by9", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to PAL Anamorphic 16by9.
        /// </summary>
        public static string Scaling_PAL_Anamorphic_16by9 {
            get {
                return ResourceManager.GetString("Scaling_PAL_Anamorphic_16by9", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to PAL LetterBox 16by9.
        /// </summary>
        public static string Scaling_PAL_LetterBox_16by9 {
            get {
                return ResourceManager.GetString("Scaling_PAL_LetterBox_16by9", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Keep aspect Ratio.
        /// </summary>
        public static string ScalingCustom_KeepAspectRatio {
            get {
                return ResourceManager.GetString("ScalingCustom_KeepAspectRatio", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom Scaling.
        /// </summary>
        public static string ScalingCustom_Title {
            get {
                return ResourceManager.GetString("ScalingCustom_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Scaling Settings are not allowed to change during playback at this time, please stop first. Previous scaling settings will be used until the editing options are unlocked again..
        /// </summary>
        public static string ScalingDuringPlaying_MessageBoxContent {
            get {
                return ResourceManager.GetString("ScalingDuringPlaying_MessageBoxContent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Action Unavailable.
        /// </summary>
        public static string ScalingDuringPlaying_MessageBoxTitle {
            get {
                return ResourceManager.GetString("ScalingDuringPlaying_MessageBoxTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to H.
        /// </summary>
        public static string ScalingHeight_HeaderText {
            get {
                return ResourceManager.GetString("ScalingHeight_HeaderText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to W.
        /// </summary>
        public static string ScalingWidth_HeaderText {
            get {
                return ResourceManager.GetString("ScalingWidth_HeaderText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to An error has occurred while reading the SCC file.
        /// </summary>
        public static string SCCFileIssue {
            get {
                return ResourceManager.GetString("SCCFileIssue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SCC input file frame rate does not appear to be 2997 fps.
        /// </summary>
        public static string SCCNot2997 {
            get {
                return ResourceManager.GetString("SCCNot2997", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search.
        /// </summary>
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This segment type does not exist, please add it first..
        /// </summary>
        public static string SegmentTypeDoesNotExist {
            get {
                return ResourceManager.GetString("SegmentTypeDoesNotExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please select the required frame rate for input SCC file.
        /// </summary>
        public static string SelectSCCFrameRate {
            get {
                return ResourceManager.GetString("SelectSCCFrameRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send Notification.
        /// </summary>
        public static string SendNotificationForQcReport_Prompt_Title {
            get {
                return ResourceManager.GetString("SendNotificationForQcReport_Prompt_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The following email sending task(s) failed: 
        ///{0}.
        /// </summary>
        public static string SendNotificationForQcReport_Result_Failed_MessageContent {
            get {
                return ResourceManager.GetString("SendNotificationForQcReport_Result_Failed_MessageContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email Sending Results.
        /// </summary>
        public static string SendNotificationForQcReport_Result_MessageBoxTitle {
            get {
                return ResourceManager.GetString("SendNotificationForQcReport_Result_MessageBoxTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All email sending task have been submitted successfully, please check your inbox after a few seconds.
        /// </summary>
        public static string SendNotificationForQcReport_Result_Successful_MessageContent {
            get {
                return ResourceManager.GetString("SendNotificationForQcReport_Result_Successful_MessageContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please wait while we are submitting the email sending task(s)...
        /// </summary>
        public static string SendNotificationForQcReport_SendingNotice_Message {
            get {
                return ResourceManager.GetString("SendNotificationForQcReport_SendingNotice_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send OTP Email.
        /// </summary>
        public static string SendOTPEmail {
            get {
                return ResourceManager.GetString("SendOTPEmail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Share link has been copied into Windows&apos; clipboard, you can open your email client and paste it in the body of the email.
        /// </summary>
        public static string SendProjectInvite_CopyToClipboard_MessageContent {
            get {
                return ResourceManager.GetString("SendProjectInvite_CopyToClipboard_MessageContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Success! Share Link Copied.
        /// </summary>
        public static string SendProjectInvite_CopyToClipboard_MessageTitle {
            get {
                return ResourceManager.GetString("SendProjectInvite_CopyToClipboard_MessageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to We are about create an email containing the link to access the shared project. If Iris cannot create the email by itself, just copy the link and use it in your preferred email client..
        /// </summary>
        public static string SendProjectInvite_OpenEmailClient_MessageContent {
            get {
                return ResourceManager.GetString("SendProjectInvite_OpenEmailClient_MessageContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email Share Link.
        /// </summary>
        public static string SendProjectInvite_OpenEmailClient_MessageTitle {
            get {
                return ResourceManager.GetString("SendProjectInvite_OpenEmailClient_MessageTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Share link has been copied into Windows&apos; clipboard, you can open your email client and paste it in the body of the email.
        /// </summary>
        public static string SendSharedLink_CopyToClipboard_MessageContent {
            get {
                return ResourceManager.GetString("SendSharedLink_CopyToClipboard_MessageContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Success! Share Link Copied.
        /// </summary>
        public static string SendSharedLink_CopyToClipboard_MessageTitle {
            get {
                return ResourceManager.GetString("SendSharedLink_CopyToClipboard_MessageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to We are sending files from your media library to share using Iris Relay - please send the link that we{&apos;}ll copy to your clipboard.
        /// </summary>
        public static string SendSharedLink_OpenEmailClient_MessageContent {
            get {
                return ResourceManager.GetString("SendSharedLink_OpenEmailClient_MessageContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send Via Iris Relay.
        /// </summary>
        public static string SendSharedLink_OpenEmailClient_MessageTitle {
            get {
                return ResourceManager.GetString("SendSharedLink_OpenEmailClient_MessageTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The server&apos;s license doesn&apos;t allow auto login at the moment, please turn it off first if you are keen to login again..
        /// </summary>
        public static string ServerLicenseUnavailableAutoLogin {
            get {
                return ResourceManager.GetString("ServerLicenseUnavailableAutoLogin", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Set Active.
        /// </summary>
        public static string SetActive {
            get {
                return ResourceManager.GetString("SetActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set Up User Account.
        /// </summary>
        public static string SetupUserAccount {
            get {
                return ResourceManager.GetString("SetupUserAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear.
        /// </summary>
        public static string ShortcutKeysMappingHelper_Clear {
            get {
                return ResourceManager.GetString("ShortcutKeysMappingHelper_Clear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show All Subtitles Viewer.
        /// </summary>
        public static string ShowAllSubtitlesViewer {
            get {
                return ResourceManager.GetString("ShowAllSubtitlesViewer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show Control Timecode.
        /// </summary>
        public static string ShowControlTimeCode {
            get {
                return ResourceManager.GetString("ShowControlTimeCode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show Frame Count.
        /// </summary>
        public static string ShowFrameCount {
            get {
                return ResourceManager.GetString("ShowFrameCount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show/Hide All Curio Windows.
        /// </summary>
        public static string ShowHideAllCurioWindow {
            get {
                return ResourceManager.GetString("ShowHideAllCurioWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show/Hide All Messaging Window.
        /// </summary>
        public static string ShowHideAllMessagingWindow {
            get {
                return ResourceManager.GetString("ShowHideAllMessagingWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Mixer Output On Audio Input.
        /// </summary>
        public static string ShowMixerOutputOnAudioInput {
            get {
                return ResourceManager.GetString("ShowMixerOutputOnAudioInput", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show Play Time.
        /// </summary>
        public static string ShowPlayTime {
            get {
                return ResourceManager.GetString("ShowPlayTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Subtiles converted from &apos;{0}&apos; using format &apos;{1}&apos; have been saved to &apos;{2}&apos;.
        /// </summary>
        public static string ShowSubtitlesAs {
            get {
                return ResourceManager.GetString("ShowSubtitlesAs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show Track Timecode.
        /// </summary>
        public static string ShowTrackTimeCode {
            get {
                return ResourceManager.GetString("ShowTrackTimeCode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to You have been signed out from Iris as you or another user signed in elsewhere with this account..
        /// </summary>
        public static string SignedOutFromElsewhere {
            get {
                return ResourceManager.GetString("SignedOutFromElsewhere", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to You have been signed out from Iris for inactivity.
        /// </summary>
        public static string SignedOutFromInactivity {
            get {
                return ResourceManager.GetString("SignedOutFromInactivity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sign In.
        /// </summary>
        public static string SignIn {
            get {
                return ResourceManager.GetString("SignIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Signing out....
        /// </summary>
        public static string SigningOutMessage {
            get {
                return ResourceManager.GetString("SigningOutMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Signing out, please wait a second....
        /// </summary>
        public static string SigningOutPleaseWait {
            get {
                return ResourceManager.GetString("SigningOutPleaseWait", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Speaker config.
        /// </summary>
        public static string SpeakerConfig {
            get {
                return ResourceManager.GetString("SpeakerConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker Config for Output Loudness Measurement.
        /// </summary>
        public static string SpeakerConfigForOutputLoudnessMeasurement {
            get {
                return ResourceManager.GetString("SpeakerConfigForOutputLoudnessMeasurement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string SpeakerConfigForOutputLoudnessMeasurement_Name {
            get {
                return ResourceManager.GetString("SpeakerConfigForOutputLoudnessMeasurement_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string SpeakerConfigForOutputLoudnessMeasurement_Name_FieldHeader {
            get {
                return ResourceManager.GetString("SpeakerConfigForOutputLoudnessMeasurement_Name_FieldHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker Config.
        /// </summary>
        public static string SpeakerConfigForOutputLoudnessMeasurement_SpeakerConfig {
            get {
                return ResourceManager.GetString("SpeakerConfigForOutputLoudnessMeasurement_SpeakerConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker Config.
        /// </summary>
        public static string SpeakerConfigForOutputLoudnessMeasurement_SpeakerConfig_FieldHeader {
            get {
                return ResourceManager.GetString("SpeakerConfigForOutputLoudnessMeasurement_SpeakerConfig_FieldHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start Channel Index.
        /// </summary>
        public static string SpeakerConfigForOutputLoudnessMeasurement_StartChannelIndex {
            get {
                return ResourceManager.GetString("SpeakerConfigForOutputLoudnessMeasurement_StartChannelIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start Channel Index.
        /// </summary>
        public static string SpeakerConfigForOutputLoudnessMeasurement_StartChannelIndex_FieldHeader {
            get {
                return ResourceManager.GetString("SpeakerConfigForOutputLoudnessMeasurement_StartChannelIndex_FieldHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Color Range:.
        /// </summary>
        public static string Spectrascope_ColorRange {
            get {
                return ResourceManager.GetString("Spectrascope_ColorRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graticules:.
        /// </summary>
        public static string Spectrascope_Graticules {
            get {
                return ResourceManager.GetString("Spectrascope_Graticules", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to RGB Primaries:.
        /// </summary>
        public static string Spectrascope_RGBPrimaries {
            get {
                return ResourceManager.GetString("Spectrascope_RGBPrimaries", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Size:.
        /// </summary>
        public static string Spectrascope_Size {
            get {
                return ResourceManager.GetString("Spectrascope_Size", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start frame must be less than end frame!.
        /// </summary>
        public static string StartFrameMustBeLessThanEndFrame {
            get {
                return ResourceManager.GetString("StartFrameMustBeLessThanEndFrame", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start timecode must be less than end timecode!.
        /// </summary>
        public static string StartTimecodeMustBeLessThanEndTimeCode {
            get {
                return ResourceManager.GetString("StartTimecodeMustBeLessThanEndTimeCode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The time you entered is out of range..
        /// </summary>
        public static string StartTimeIsOutOfRange {
            get {
                return ResourceManager.GetString("StartTimeIsOutOfRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start time must be less than end time!.
        /// </summary>
        public static string StartTimeMustBeLessThanEndTime {
            get {
                return ResourceManager.GetString("StartTimeMustBeLessThanEndTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start time should be less than end time, before fine tuning!.
        /// </summary>
        public static string StartTimeShouldBeLessThanEndTime {
            get {
                return ResourceManager.GetString("StartTimeShouldBeLessThanEndTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Channel #{0}&#xA;{1} Errors found in the first {2} seconds.
        /// </summary>
        public static string StatisticsErrorIndictator_AFD_Tooltip_Format {
            get {
                return ResourceManager.GetString("StatisticsErrorIndictator_AFD_Tooltip_Format", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Channel #{0}&#xA;{1} Errors found in the first {2} seconds.
        /// </summary>
        public static string StatisticsErrorIndictator_Audio_Tooltip_Format {
            get {
                return ResourceManager.GetString("StatisticsErrorIndictator_Audio_Tooltip_Format", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}&#xA;CPU spiked to {1}%, total CPU utilization (first 2 seconds): {2}%.
        /// </summary>
        public static string StatisticsErrorIndictator_CPU_Tooltip_Format {
            get {
                return ResourceManager.GetString("StatisticsErrorIndictator_CPU_Tooltip_Format", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Channel #{0}&#xA;{1} Errors found in the first {2} seconds.
        /// </summary>
        public static string StatisticsErrorIndictator_SDI_Tooltip_Format {
            get {
                return ResourceManager.GetString("StatisticsErrorIndictator_SDI_Tooltip_Format", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Channel #{0}&#xA;{1} Errors found in the first {2} seconds.
        /// </summary>
        public static string StatisticsErrorIndictator_Video_Tooltip_Format {
            get {
                return ResourceManager.GetString("StatisticsErrorIndictator_Video_Tooltip_Format", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to CGMS.
        /// </summary>
        public static string StatuslPanel_CGMS {
            get {
                return ResourceManager.GetString("StatuslPanel_CGMS", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to AFD.
        /// </summary>
        public static string StatusPanel_AFD {
            get {
                return ResourceManager.GetString("StatusPanel_AFD", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to AFD Changes.
        /// </summary>
        public static string StatusPanel_AFD_Changes {
            get {
                return ResourceManager.GetString("StatusPanel_AFD_Changes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to AudioBitrate.
        /// </summary>
        public static string StatusPanel_AudioBitrate {
            get {
                return ResourceManager.GetString("StatusPanel_AudioBitrate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Audio Buffers(%).
        /// </summary>
        public static string StatusPanel_AudioBuffers {
            get {
                return ResourceManager.GetString("StatusPanel_AudioBuffers", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Audio Errors.
        /// </summary>
        public static string StatusPanel_AudioErrors {
            get {
                return ResourceManager.GetString("StatusPanel_AudioErrors", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to CPU Usage.
        /// </summary>
        public static string StatusPanel_CPUUsage {
            get {
                return ResourceManager.GetString("StatusPanel_CPUUsage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File Format.
        /// </summary>
        public static string StatusPanel_FileFormat {
            get {
                return ResourceManager.GetString("StatusPanel_FileFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Genlock.
        /// </summary>
        public static string StatusPanel_Genlock {
            get {
                return ResourceManager.GetString("StatusPanel_Genlock", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In/Out Duration.
        /// </summary>
        public static string StatusPanel_InOutDuration {
            get {
                return ResourceManager.GetString("StatusPanel_InOutDuration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Playback Audio Mode.
        /// </summary>
        public static string StatusPanel_PCAudioMode {
            get {
                return ResourceManager.GetString("StatusPanel_PCAudioMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Playback Format.
        /// </summary>
        public static string StatusPanel_PlayFormat {
            get {
                return ResourceManager.GetString("StatusPanel_PlayFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Program Rating.
        /// </summary>
        public static string StatusPanel_ProgramRating {
            get {
                return ResourceManager.GetString("StatusPanel_ProgramRating", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Card No.
        /// </summary>
        public static string StatusPanel_SDI_CardNo {
            get {
                return ResourceManager.GetString("StatusPanel_SDI_CardNo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Channel.
        /// </summary>
        public static string StatusPanel_SDI_Channel {
            get {
                return ResourceManager.GetString("StatusPanel_SDI_Channel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SDI Errors.
        /// </summary>
        public static string StatusPanel_SDIErrors {
            get {
                return ResourceManager.GetString("StatusPanel_SDIErrors", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Total Frames.
        /// </summary>
        public static string StatusPanel_TotalFrames {
            get {
                return ResourceManager.GetString("StatusPanel_TotalFrames", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Total Time.
        /// </summary>
        public static string StatusPanel_TotalTime {
            get {
                return ResourceManager.GetString("StatusPanel_TotalTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VideoBitrate.
        /// </summary>
        public static string StatusPanel_VideoBitrate {
            get {
                return ResourceManager.GetString("StatusPanel_VideoBitrate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Video Buffers(%).
        /// </summary>
        public static string StatusPanel_VideoBuffers {
            get {
                return ResourceManager.GetString("StatusPanel_VideoBuffers", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Video Errors.
        /// </summary>
        public static string StatusPanel_VideoErrors {
            get {
                return ResourceManager.GetString("StatusPanel_VideoErrors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interleaved.
        /// </summary>
        public static string StereoscopicDisplayMode_Interleaved {
            get {
                return ResourceManager.GetString("StereoscopicDisplayMode_Interleaved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Left Only.
        /// </summary>
        public static string StereoscopicDisplayMode_LeftOnly {
            get {
                return ResourceManager.GetString("StereoscopicDisplayMode_LeftOnly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Left/Right.
        /// </summary>
        public static string StereoscopicDisplayMode_LeftRight {
            get {
                return ResourceManager.GetString("StereoscopicDisplayMode_LeftRight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Right Only.
        /// </summary>
        public static string StereoscopicDisplayMode_RightOnly {
            get {
                return ResourceManager.GetString("StereoscopicDisplayMode_RightOnly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Top/Bottom.
        /// </summary>
        public static string StereoscopicDisplayMode_TopBottom {
            get {
                return ResourceManager.GetString("StereoscopicDisplayMode_TopBottom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit read stream configuration.
        /// </summary>
        public static string StreamsPlayback_EditReadStreamConfigButton_Tooltip {
            get {
                return ResourceManager.GetString("StreamsPlayback_EditReadStreamConfigButton_Tooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add new read stream configuration.
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_Add_WindowTitle {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_Add_WindowTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Command Arguments:.
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_CommandArguments {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_CommandArguments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Command Arguments.
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_CommandArguments_FieldHeader {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_CommandArguments_FieldHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use {filename} for media filename, {filenameWithoutExt} for media filename without extension.
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_CommandArguments_Hint {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_CommandArguments_Hint", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Either {filename} or {filenameWithoutExt} is not specified..
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_CommandArgumentsMissingRequiredMacros {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_CommandArgumentsMissingRequiredMacros", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Command exe:.
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_CommandExe {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_CommandExe", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Command exe.
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_CommandExe_FieldHeader {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_CommandExe_FieldHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The executable file path that supports reading dual/multi streams.
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_CommandExe_Hint {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_CommandExe_Hint", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit read stream configuration.
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_Edit_WindowTitle {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_Edit_WindowTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name:.
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_Name {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_Name_FieldHeader {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_Name_FieldHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please enter command argument(s)..
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_PleaseEnterCommandArguments {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_PleaseEnterCommandArguments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter command exe..
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_PleaseEnterCommandExe {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_PleaseEnterCommandExe", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please enter a name..
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_PleaseEnterName {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_PleaseEnterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please use another name, since the name you entered already exists..
        /// </summary>
        public static string StreamsPlayback_ReadStreamConfig_SameNameExists {
            get {
                return ResourceManager.GetString("StreamsPlayback_ReadStreamConfig_SameNameExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select a subtitle cache folder.
        /// </summary>
        public static string SubtitleCacheFolder_BrowseDialog_Description {
            get {
                return ResourceManager.GetString("SubtitleCacheFolder_BrowseDialog_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enter a pair of start and end timeCode, the subtitle time IN and OUT will be updated, TimeCode to Time completes automatically with either realtime timeCode value (if available) or calculated value (treat the file as starting at 00h)..
        /// </summary>
        public static string SubtitleTimeCodeToTimeWillUseEitherRealTimeCodeOrCalculated {
            get {
                return ResourceManager.GetString("SubtitleTimeCodeToTimeWillUseEitherRealTimeCodeOrCalculated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Project &apos;{0}&apos; (size {1}KB) successfully exported to &apos;{2}&apos;..
        /// </summary>
        public static string SuccessExportProject {
            get {
                return ResourceManager.GetString("SuccessExportProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File successfully saved.
        /// </summary>
        public static string SuccessfullySaved {
            get {
                return ResourceManager.GetString("SuccessfullySaved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} successfully updated.
        /// </summary>
        public static string SuccessfullyUpdated {
            get {
                return ResourceManager.GetString("SuccessfullyUpdated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The user has successfully signed out.
        /// </summary>
        public static string SuccessfulSignOut {
            get {
                return ResourceManager.GetString("SuccessfulSignOut", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Project &apos;{0}&apos; (size {1}KB) from &apos;{2}&apos; successfully imported..
        /// </summary>
        public static string SuccessImportProject {
            get {
                return ResourceManager.GetString("SuccessImportProject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Global VANC config successfully saved..
        /// </summary>
        public static string SuccessSave {
            get {
                return ResourceManager.GetString("SuccessSave", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Switch SDI card No. &amp; channel.
        /// </summary>
        public static string SwitchSDICardNoChannel {
            get {
                return ResourceManager.GetString("SwitchSDICardNoChannel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SDI Card not found.
        /// </summary>
        public static string SwitchSDICardNoChannel_CardNotDetected {
            get {
                return ResourceManager.GetString("SwitchSDICardNoChannel_CardNotDetected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Card No. &apos;{0}&apos; not detected, Channel No. &apos;{1}&apos; is not allowed to set as playback channel..
        /// </summary>
        public static string SwitchSDICardNoChannel_FailMessageContent {
            get {
                return ResourceManager.GetString("SwitchSDICardNoChannel_FailMessageContent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Switch SDI card No. &amp; channel Failed.
        /// </summary>
        public static string SwitchSDICardNoChannel_FailMessageTitle {
            get {
                return ResourceManager.GetString("SwitchSDICardNoChannel_FailMessageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SDI Card No..
        /// </summary>
        public static string SwitchSDICardNoChannel_Field_SDI_CardNo {
            get {
                return ResourceManager.GetString("SwitchSDICardNoChannel_Field_SDI_CardNo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SDI Channel No..
        /// </summary>
        public static string SwitchSDICardNoChannel_Field_SDI_ChannelNo {
            get {
                return ResourceManager.GetString("SwitchSDICardNoChannel_Field_SDI_ChannelNo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Switch Sony VTR Com Port.
        /// </summary>
        public static string SwitchSonyVTRComPort {
            get {
                return ResourceManager.GetString("SwitchSonyVTRComPort", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Couldn&apos;t switch command port to &apos;{0}&apos;, Current command port remains unchanged..
        /// </summary>
        public static string SwitchSonyVTRComPort_FailMessageContent {
            get {
                return ResourceManager.GetString("SwitchSonyVTRComPort_FailMessageContent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Switch ComPort Failed.
        /// </summary>
        public static string SwitchSonyVTRComPort_FailMessageTitle {
            get {
                return ResourceManager.GetString("SwitchSonyVTRComPort_FailMessageTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Com Port Name.
        /// </summary>
        public static string SwitchSonyVTRComPort_Field_COMPort {
            get {
                return ResourceManager.GetString("SwitchSonyVTRComPort_Field_COMPort", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to same com port VDCP already exist.
        /// </summary>
        public static string SwitchSonyVTRComPort_Status_SAME_COM_PORT_VDCP_EXIST {
            get {
                return ResourceManager.GetString("SwitchSonyVTRComPort_Status_SAME_COM_PORT_VDCP_EXIST", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Playback status was in working mode..
        /// </summary>
        public static string SwitchSonyVTRComPort_Status_SKIP {
            get {
                return ResourceManager.GetString("SwitchSonyVTRComPort_Status_SKIP", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to You&apos;re not connected to an Iris Wormhole server with the Tachyon option enabled, please contact us stating you would like to access Tacyon Wormhole, and ensure you are a Time For Wormholes customer..
        /// </summary>
        public static string TachyonWormhole_NotConfigNotice {
            get {
                return ResourceManager.GetString("TachyonWormhole_NotConfigNotice", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This tag may already exist.
        /// </summary>
        public static string TagMayAlreadyExist {
            get {
                return ResourceManager.GetString("TagMayAlreadyExist", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The time code you entered is out of the range of the current system.
        /// </summary>
        public static string TCOutOfRange {
            get {
                return ResourceManager.GetString("TCOutOfRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select a temp folder.
        /// </summary>
        public static string TempFolder_BrowseDialog_Description {
            get {
                return ResourceManager.GetString("TempFolder_BrowseDialog_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The entered passwords do not match, please retype them..
        /// </summary>
        public static string ThePasswordsDoNotMatch {
            get {
                return ResourceManager.GetString("ThePasswordsDoNotMatch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Iris could not find content that matches what you searched for, please use another keyword to search like words you saw from the caption track..
        /// </summary>
        public static string TimecodeSearch_CouldNotFind_MessageBoxContent {
            get {
                return ResourceManager.GetString("TimecodeSearch_CouldNotFind_MessageBoxContent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Could Not Find Matched Content.
        /// </summary>
        public static string TimecodeSearch_CouldNotFind_MessageBoxTitle {
            get {
                return ResourceManager.GetString("TimecodeSearch_CouldNotFind_MessageBoxTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Timecode - TCR -.
        /// </summary>
        public static string TimecodeTCR {
            get {
                return ResourceManager.GetString("TimecodeTCR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time Display.
        /// </summary>
        public static string TimeDisplay {
            get {
                return ResourceManager.GetString("TimeDisplay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time &apos;{0}&apos; is not on frame boundary for frame rate {1} fps..
        /// </summary>
        public static string TimeIsNotOnFrameBoundary {
            get {
                return ResourceManager.GetString("TimeIsNotOnFrameBoundary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No Data - the loudness (Output) timeline is not visible when the output exceeds 0 dbFS..
        /// </summary>
        public static string Timeline_NoData {
            get {
                return ResourceManager.GetString("Timeline_NoData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle All Subtitles Viewer.
        /// </summary>
        public static string ToggleAllSubtitlesViewer {
            get {
                return ResourceManager.GetString("ToggleAllSubtitlesViewer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EIA-608 Captions Terminal.
        /// </summary>
        public static string ToolWindow_Title_Captions_Terminal_Window {
            get {
                return ResourceManager.GetString("ToolWindow_Title_Captions_Terminal_Window", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to EIA-608 Captions Terminal CC1.
        /// </summary>
        public static string ToolWindow_Title_Captions_Terminal_Window_CC1 {
            get {
                return ResourceManager.GetString("ToolWindow_Title_Captions_Terminal_Window_CC1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to EIA-608 Captions Terminal CC2.
        /// </summary>
        public static string ToolWindow_Title_Captions_Terminal_Window_CC2 {
            get {
                return ResourceManager.GetString("ToolWindow_Title_Captions_Terminal_Window_CC2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to EIA-608 Captions Terminal CC3.
        /// </summary>
        public static string ToolWindow_Title_Captions_Terminal_Window_CC3 {
            get {
                return ResourceManager.GetString("ToolWindow_Title_Captions_Terminal_Window_CC3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to EIA-608 Captions Terminal CC4.
        /// </summary>
        public static string ToolWindow_Title_Captions_Terminal_Window_CC4 {
            get {
                return ResourceManager.GetString("ToolWindow_Title_Captions_Terminal_Window_CC4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to DVB Captions Terminal.
        /// </summary>
        public static string ToolWindow_Title_Captions_Terminal_Window_DVB {
            get {
                return ResourceManager.GetString("ToolWindow_Title_Captions_Terminal_Window_DVB", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to EIA-608 Captions Terminal S1.
        /// </summary>
        public static string ToolWindow_Title_Captions_Terminal_Window_S1 {
            get {
                return ResourceManager.GetString("ToolWindow_Title_Captions_Terminal_Window_S1", resourceCulture);
            }
        }
    }
}
