namespace CommonControls.resources
{
    public partial class Strings {

        public static string DCPManager_ImportCertificate_Import_ConfirmPromptContent {
            get {
                return ResourceManager.GetString("DCPManager_ImportCertificate_Import_ConfirmPromptContent", resourceCulture);
            }
        }

        public static string DCPManager_ImportCertificate_Import_ConfirmPromptTitle {
            get {
                return ResourceManager.GetString("DCPManager_ImportCertificate_Import_ConfirmPromptTitle", resourceCulture);
            }
        }

        public static string DCPManager_ImportCertificate_ImportError_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DCPManager_ImportCertificate_ImportError_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DCPManager_ImportCertificate_ImportSuccess_MessageBoxContent {
            get {
                return ResourceManager.GetString("DCPManager_ImportCertificate_ImportSuccess_MessageBoxContent", resourceCulture);
            }
        }

        public static string DCPManager_ImportCertificate_ImportSuccess_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DCPManager_ImportCertificate_ImportSuccess_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DCPManager_ImportingKDM_Notice {
            get {
                return ResourceManager.GetString("DCPManager_ImportingKDM_Notice", resourceCulture);
            }
        }

        public static string DCPManager_ImportKDM {
            get {
                return ResourceManager.GetString("DCPManager_ImportKDM", resourceCulture);
            }
        }

        public static string DCPManager_ImportKDM_ErrorPromptTitle {
            get {
                return ResourceManager.GetString("DCPManager_ImportKDM_ErrorPromptTitle", resourceCulture);
            }
        }

        public static string DCPManager_ImportKDM_OverrideExistPromptContent {
            get {
                return ResourceManager.GetString("DCPManager_ImportKDM_OverrideExistPromptContent", resourceCulture);
            }
        }

        public static string DCPManager_ImportKDM_OverrideExistPromptTitle {
            get {
                return ResourceManager.GetString("DCPManager_ImportKDM_OverrideExistPromptTitle", resourceCulture);
            }
        }

        public static string DCPManager_ImportKDM_RemoveConfirmPromptContent_StringFormat {
            get {
                return ResourceManager.GetString("DCPManager_ImportKDM_RemoveConfirmPromptContent_StringFormat", resourceCulture);
            }
        }

        public static string DCPManager_ImportKDM_RemoveConfirmPromptTitle {
            get {
                return ResourceManager.GetString("DCPManager_ImportKDM_RemoveConfirmPromptTitle", resourceCulture);
            }
        }

        public static string DCPManager_RemoveKDM {
            get {
                return ResourceManager.GetString("DCPManager_RemoveKDM", resourceCulture);
            }
        }

        public static string DCPManager_UseCurrentMachineCertificate {
            get {
                return ResourceManager.GetString("DCPManager_UseCurrentMachineCertificate", resourceCulture);
            }
        }

        public static string DCPManager_UseCurrentMachineCertificate_ConfirmPromptContent {
            get {
                return ResourceManager.GetString("DCPManager_UseCurrentMachineCertificate_ConfirmPromptContent", resourceCulture);
            }
        }

        public static string DCPManager_UseCurrentMachineCertificate_ConfirmPromptTitle {
            get {
                return ResourceManager.GetString("DCPManager_UseCurrentMachineCertificate_ConfirmPromptTitle", resourceCulture);
            }
        }

        public static string DCPManager_UseUniversalCertificate {
            get {
                return ResourceManager.GetString("DCPManager_UseUniversalCertificate", resourceCulture);
            }
        }

        public static string DCPManager_UseUniversalCertificate_ConfirmPromptContent {
            get {
                return ResourceManager.GetString("DCPManager_UseUniversalCertificate_ConfirmPromptContent", resourceCulture);
            }
        }

        public static string DCPManager_UseUniversalCertificate_ConfirmPromptTitle {
            get {
                return ResourceManager.GetString("DCPManager_UseUniversalCertificate_ConfirmPromptTitle", resourceCulture);
            }
        }

        public static string DeactivationCode {
            get {
                return ResourceManager.GetString("DeactivationCode", resourceCulture);
            }
        }

        public static string DecryptedParams {
            get {
                return ResourceManager.GetString("DecryptedParams", resourceCulture);
            }
        }

        public static string DefaultAudioSource {
            get {
                return ResourceManager.GetString("DefaultAudioSource", resourceCulture);
            }
        }

        public static string DefaultAudioSourceAndShowMixerOutputOnAudioInput {
            get {
                return ResourceManager.GetString("DefaultAudioSourceAndShowMixerOutputOnAudioInput", resourceCulture);
            }
        }

        public static string DefaultColourRange {
            get {
                return ResourceManager.GetString("DefaultColourRange", resourceCulture);
            }
        }

        public static string DefaultMonitor {
            get {
                return ResourceManager.GetString("DefaultMonitor", resourceCulture);
            }
        }

        public static string DeleteAttachments {
            get {
                return ResourceManager.GetString("DeleteAttachments", resourceCulture);
            }
        }

        public static string DeletedAnnotationMessage {
            get {
                return ResourceManager.GetString("DeletedAnnotationMessage", resourceCulture);
            }
        }

        public static string DeletedAnnotationsMessage {
            get {
                return ResourceManager.GetString("DeletedAnnotationsMessage", resourceCulture);
            }
        }

        public static string DeleteFolderException {
            get {
                return ResourceManager.GetString("DeleteFolderException", resourceCulture);
            }
        }

        public static string DeleteProjectException {
            get {
                return ResourceManager.GetString("DeleteProjectException", resourceCulture);
            }
        }

        public static string DeleteSelectedAnnotations {
            get {
                return ResourceManager.GetString("DeleteSelectedAnnotations", resourceCulture);
            }
        }

        public static string DeleteTag {
            get {
                return ResourceManager.GetString("DeleteTag", resourceCulture);
            }
        }

        public static string Deleting_with_3_dots {
            get {
                return ResourceManager.GetString("Deleting_with_3_dots", resourceCulture);
            }
        }

        public static string DirAlreadyExists {
            get {
                return ResourceManager.GetString("DirAlreadyExists", resourceCulture);
            }
        }

        public static string DisplaySize {
            get {
                return ResourceManager.GetString("DisplaySize", resourceCulture);
            }
        }

        public static string DisplayType {
            get {
                return ResourceManager.GetString("DisplayType", resourceCulture);
            }
        }

        public static string DockBottom {
            get {
                return ResourceManager.GetString("DockBottom", resourceCulture);
            }
        }

        public static string DockingLayout_ExportedFail_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayout_ExportedFail_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayout_ExportedSuccess_MessageBoxContent {
            get {
                return ResourceManager.GetString("DockingLayout_ExportedSuccess_MessageBoxContent", resourceCulture);
            }
        }

        public static string DockingLayout_ExportedSuccess_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayout_ExportedSuccess_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayout_ImportedFail_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayout_ImportedFail_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayout_ImportedSuccess_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayout_ImportedSuccess_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayout_ImportSuccess_MessageBoxContent {
            get {
                return ResourceManager.GetString("DockingLayout_ImportSuccess_MessageBoxContent", resourceCulture);
            }
        }

        public static string DockingLayout_Reset_Confirm_MessageBoxContent {
            get {
                return ResourceManager.GetString("DockingLayout_Reset_Confirm_MessageBoxContent", resourceCulture);
            }
        }

        public static string DockingLayout_Reset_Confirm_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayout_Reset_Confirm_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_ApplyingLayout {
            get {
                return ResourceManager.GetString("DockingLayoutManage_ApplyingLayout", resourceCulture);
            }
        }

        public static string DockingLayoutManage_ApplySelectedToCurrent_Local {
            get {
                return ResourceManager.GetString("DockingLayoutManage_ApplySelectedToCurrent_Local", resourceCulture);
            }
        }

        public static string DockingLayoutManage_ApplySelectedToCurrent_Workspace {
            get {
                return ResourceManager.GetString("DockingLayoutManage_ApplySelectedToCurrent_Workspace", resourceCulture);
            }
        }

        public static string DockingLayoutManage_Export {
            get {
                return ResourceManager.GetString("DockingLayoutManage_Export", resourceCulture);
            }
        }

        public static string DockingLayoutManage_Import {
            get {
                return ResourceManager.GetString("DockingLayoutManage_Import", resourceCulture);
            }
        }

        public static string DockingLayoutManage_LayoutIsDeleted {
            get {
                return ResourceManager.GetString("DockingLayoutManage_LayoutIsDeleted", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RemoveSelected_Local {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RemoveSelected_Local", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RemoveSelected_Local_Confirm_MessageBoxContent {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RemoveSelected_Local_Confirm_MessageBoxContent", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RemoveSelected_Local_Confirm_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RemoveSelected_Local_Confirm_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RemoveSelected_Workspace {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RemoveSelected_Workspace", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RemoveSelected_Workspace_Confirm_MessageBoxContent {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RemoveSelected_Workspace_Confirm_MessageBoxContent", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RemoveSelected_Workspace_Confirm_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RemoveSelected_Workspace_Confirm_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RemoveSelected_Workspace_RemoveError_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RemoveSelected_Workspace_RemoveError_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RenameLayout_Local_DialogTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RenameLayout_Local_DialogTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RenameLayout_Local_Field_Filename {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RenameLayout_Local_Field_Filename", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RenameLayout_Local_FileWithSameNameDoesExist {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RenameLayout_Local_FileWithSameNameDoesExist", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RenameLayout_Local_SaveError_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RenameLayout_Local_SaveError_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RenameLayout_Workspace_DialogTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RenameLayout_Workspace_DialogTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RenameLayout_Workspace_Field_Description {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RenameLayout_Workspace_Field_Description", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RenameLayout_Workspace_SameDescriptionDoesExist {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RenameLayout_Workspace_SameDescriptionDoesExist", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RenameLayout_Workspace_SaveError_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RenameLayout_Workspace_SaveError_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RenameSelected_Local {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RenameSelected_Local", resourceCulture);
            }
        }

        public static string DockingLayoutManage_RenameSelected_Workspace {
            get {
                return ResourceManager.GetString("DockingLayoutManage_RenameSelected_Workspace", resourceCulture);
            }
        }

        public static string DockingLayoutManage_ResetLayout {
            get {
                return ResourceManager.GetString("DockingLayoutManage_ResetLayout", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutAsNew_Local {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutAsNew_Local", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutAsNew_Local_DialogTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutAsNew_Local_DialogTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutAsNew_Local_Field_Filename {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutAsNew_Local_Field_Filename", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutAsNew_Local_FileWithSameNameDoesExist {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutAsNew_Local_FileWithSameNameDoesExist", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutAsNew_Local_SaveError_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutAsNew_Local_SaveError_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutAsNew_Workspace {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutAsNew_Workspace", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutAsNew_Workspace_DialogTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutAsNew_Workspace_DialogTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutAsNew_Workspace_Field_Description {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutAsNew_Workspace_Field_Description", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutAsNew_Workspace_SaveError_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutAsNew_Workspace_SaveError_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutToSelected_Local {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutToSelected_Local", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutToSelected_Local_Confirm_MessageBoxContent {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutToSelected_Local_Confirm_MessageBoxContent", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutToSelected_Local_Confirm_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutToSelected_Local_Confirm_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutToSelected_Local_SaveError_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutToSelected_Local_SaveError_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutToSelected_Local_SaveSuccess_MessageBoxContent {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutToSelected_Local_SaveSuccess_MessageBoxContent", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutToSelected_Local_SaveSuccess_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutToSelected_Local_SaveSuccess_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_Confirm_MessageBoxContent {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_Confirm_MessageBoxContent", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_Confirm_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_Confirm_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_SaveError_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_SaveError_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_SaveSuccess_MessageBoxContent {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_SaveSuccess_MessageBoxContent", resourceCulture);
            }
        }

        public static string DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_SaveSuccess_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_SaveSuccess_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DockingLayoutManageDialogTitle {
            get {
                return ResourceManager.GetString("DockingLayoutManageDialogTitle", resourceCulture);
            }
        }

        public static string DockLeft {
            get {
                return ResourceManager.GetString("DockLeft", resourceCulture);
            }
        }

        public static string DockPosition {
            get {
                return ResourceManager.GetString("DockPosition", resourceCulture);
            }
        }

        public static string DockRight {
            get {
                return ResourceManager.GetString("DockRight", resourceCulture);
            }
        }

        public static string DockTop {
            get {
                return ResourceManager.GetString("DockTop", resourceCulture);
            }
        }

        public static string DocumentViewer_BrowseFile {
            get {
                return ResourceManager.GetString("DocumentViewer_BrowseFile", resourceCulture);
            }
        }

        public static string DocumentViewer_CloseFile {
            get {
                return ResourceManager.GetString("DocumentViewer_CloseFile", resourceCulture);
            }
        }

        public static string DocumentViewer_DropToOpenFile {
            get {
                return ResourceManager.GetString("DocumentViewer_DropToOpenFile", resourceCulture);
            }
        }

        public static string DocumentViewer_FailedGoToPosition_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DocumentViewer_FailedGoToPosition_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DocumentViewer_FailedGoToPosition_OpenVideoFileFirst {
            get {
                return ResourceManager.GetString("DocumentViewer_FailedGoToPosition_OpenVideoFileFirst", resourceCulture);
            }
        }

        public static string DocumentViewer_FailedToOpenFile_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DocumentViewer_FailedToOpenFile_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DocumentViewer_NoFileOpened {
            get {
                return ResourceManager.GetString("DocumentViewer_NoFileOpened", resourceCulture);
            }
        }

        public static string DolbyEMetadata_Program {
            get {
                return ResourceManager.GetString("DolbyEMetadata_Program", resourceCulture);
            }
        }

        public static string DolbyVisionFrameRateNotMatched_PromptConvertFrameRate_MessageBoxContent {
            get {
                return ResourceManager.GetString("DolbyVisionFrameRateNotMatched_PromptConvertFrameRate_MessageBoxContent", resourceCulture);
            }
        }

        public static string DolbyVisionFrameRateNotMatched_PromptConvertFrameRate_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DolbyVisionFrameRateNotMatched_PromptConvertFrameRate_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DolbyVisionMetadata_EditFrameOffset_DialogTitle {
            get {
                return ResourceManager.GetString("DolbyVisionMetadata_EditFrameOffset_DialogTitle", resourceCulture);
            }
        }

        public static string DolbyVisionMetadata_FailToParse_MessageBoxContent {
            get {
                return ResourceManager.GetString("DolbyVisionMetadata_FailToParse_MessageBoxContent", resourceCulture);
            }
        }

        public static string DolbyVisionMetadata_FailToParse_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DolbyVisionMetadata_FailToParse_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DolbyVisionMetadata_FrameOffsetIsNonZeroWarning {
            get {
                return ResourceManager.GetString("DolbyVisionMetadata_FrameOffsetIsNonZeroWarning", resourceCulture);
            }
        }

        public static string DolbyVisionMetadata_FrameOffsetIsNonZeroWarning_MessageBoxContent {
            get {
                return ResourceManager.GetString("DolbyVisionMetadata_FrameOffsetIsNonZeroWarning_MessageBoxContent", resourceCulture);
            }
        }

        public static string DolbyVisionMetadata_FrameOffsetIsNonZeroWarning_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DolbyVisionMetadata_FrameOffsetIsNonZeroWarning_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DolbyVisionMetadata_InvalidFormat_MessageBoxContent {
            get {
                return ResourceManager.GetString("DolbyVisionMetadata_InvalidFormat_MessageBoxContent", resourceCulture);
            }
        }

        public static string DolbyVisionMetadata_NotSupportedVersion_MessageBoxContent {
            get {
                return ResourceManager.GetString("DolbyVisionMetadata_NotSupportedVersion_MessageBoxContent", resourceCulture);
            }
        }

        public static string DolbyVisionMetadata_NotSupportedVersionOrInvalidFormat_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DolbyVisionMetadata_NotSupportedVersionOrInvalidFormat_MessageBoxTitle", resourceCulture);
            }
        }

        public static string DolbyVisionValidateByMetafier_WindowTitle {
            get {
                return ResourceManager.GetString("DolbyVisionValidateByMetafier_WindowTitle", resourceCulture);
            }
        }

        public static string DontShowAgain {
            get {
                return ResourceManager.GetString("DontShowAgain", resourceCulture);
            }
        }

        public static string DontShowSignInOnStartup {
            get {
                return ResourceManager.GetString("DontShowSignInOnStartup", resourceCulture);
            }
        }

        public static string DownloadBeforeAddProject {
            get {
                return ResourceManager.GetString("DownloadBeforeAddProject", resourceCulture);
            }
        }

        public static string DownloadBeforeOpen {
            get {
                return ResourceManager.GetString("DownloadBeforeOpen", resourceCulture);
            }
        }

        public static string DropFolderSettings {
            get {
                return ResourceManager.GetString("DropFolderSettings", resourceCulture);
            }
        }

        public static string DropFrameMismatch {
            get {
                return ResourceManager.GetString("DropFrameMismatch", resourceCulture);
            }
        }

        public static string DropFrameMismatchForCTC {
            get {
                return ResourceManager.GetString("DropFrameMismatchForCTC", resourceCulture);
            }
        }

        public static string DurationMustBeGreaterThanZero {
            get {
                return ResourceManager.GetString("DurationMustBeGreaterThanZero", resourceCulture);
            }
        }

        public static string EmailInUse {
            get {
                return ResourceManager.GetString("EmailInUse", resourceCulture);
            }
        }

        public static string EnableEmulateRollUpSubtitleViewer {
            get {
                return ResourceManager.GetString("EnableEmulateRollUpSubtitleViewer", resourceCulture);
            }
        }

        public static string EnableLiveTerminalViewers {
            get {
                return ResourceManager.GetString("EnableLiveTerminalViewers", resourceCulture);
            }
        }

        public static string EnableLoudnessMeasurementOfAudioTracksInOpenedFilePackage {
            get {
                return ResourceManager.GetString("EnableLoudnessMeasurementOfAudioTracksInOpenedFilePackage", resourceCulture);
            }
        }

        public static string EnableMultiAudioTrackSelection {
            get {
                return ResourceManager.GetString("EnableMultiAudioTrackSelection", resourceCulture);
            }
        }

        public static string EnableObtainLicenseFromServer {
            get {
                return ResourceManager.GetString("EnableObtainLicenseFromServer", resourceCulture);
            }
        }

        public static string EnableOverlay {
            get {
                return ResourceManager.GetString("EnableOverlay", resourceCulture);
            }
        }

        public static string EnableRememeberLastSelectedLiveCaptionTrackType {
            get {
                return ResourceManager.GetString("EnableRememeberLastSelectedLiveCaptionTrackType", resourceCulture);
            }
        }

        public static string EnableSDIOverlay {
            get {
                return ResourceManager.GetString("EnableSDIOverlay", resourceCulture);
            }
        }

        public static string EnableSubtitleViewers {
            get {
                return ResourceManager.GetString("EnableSubtitleViewers", resourceCulture);
            }
        }

        public static string EncryptingData {
            get {
                return ResourceManager.GetString("EncryptingData", resourceCulture);
            }
        }

        public static string EndFrameMustBeLessThanStartrame {
            get {
                return ResourceManager.GetString("EndFrameMustBeLessThanStartrame", resourceCulture);
            }
        }

        public static string EndOfWAMPLogin {
            get {
                return ResourceManager.GetString("EndOfWAMPLogin", resourceCulture);
            }
        }

        public static string EndTimecodeMustBeGreaterThanStartTimeCode {
            get {
                return ResourceManager.GetString("EndTimecodeMustBeGreaterThanStartTimeCode", resourceCulture);
            }
        }

        public static string EndTimeIsOutOfRange {
            get {
                return ResourceManager.GetString("EndTimeIsOutOfRange", resourceCulture);
            }
        }

        public static string EndTimeMustBeLessThanStartTime {
            get {
                return ResourceManager.GetString("EndTimeMustBeLessThanStartTime", resourceCulture);
            }
        }

        public static string EnterFolderName {
            get {
                return ResourceManager.GetString("EnterFolderName", resourceCulture);
            }
        }

        public static string EnterProjectName {
            get {
                return ResourceManager.GetString("EnterProjectName", resourceCulture);
            }
        }

        public static string EnterWorkspaceName {
            get {
                return ResourceManager.GetString("EnterWorkspaceName", resourceCulture);
            }
        }

        public static string Environment_Profiles_NoSelectedGroup {
            get {
                return ResourceManager.GetString("Environment_Profiles_NoSelectedGroup", resourceCulture);
            }
        }

        public static string EnvironmentProfile_ExportProfile_MessageBoxTitle {
            get {
                return ResourceManager.GetString("EnvironmentProfile_ExportProfile_MessageBoxTitle", resourceCulture);
            }
        }

        public static string EnvironmentProfile_ImportProfile_MessageBoxTitle {
            get {
                return ResourceManager.GetString("EnvironmentProfile_ImportProfile_MessageBoxTitle", resourceCulture);
            }
        }

        public static string ErrorProcessingResults {
            get {
                return ResourceManager.GetString("ErrorProcessingResults", resourceCulture);
            }
        }

        public static string ErrorSavingAssetPackage {
            get {
                return ResourceManager.GetString("ErrorSavingAssetPackage", resourceCulture);
            }
        }

        public static string ErrorsInSubtitleFiles {
            get {
                return ResourceManager.GetString("ErrorsInSubtitleFiles", resourceCulture);
            }
        }

        public static string Everyone {
            get {
                return ResourceManager.GetString("Everyone", resourceCulture);
            }
        }

        public static string ExceptionDuringLogin {
            get {
                return ResourceManager.GetString("ExceptionDuringLogin", resourceCulture);
            }
        }

        public static string ExceptionParsingXMLFile {
            get {
                return ResourceManager.GetString("ExceptionParsingXMLFile", resourceCulture);
            }
        }

        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }

        public static string ExpiredLicense {
            get {
                return ResourceManager.GetString("ExpiredLicense", resourceCulture);
            }
        }

        public static string ExpiresIn {
            get {
                return ResourceManager.GetString("ExpiresIn", resourceCulture);
            }
        }

        public static string ExportAnnotationFailed {
            get {
                return ResourceManager.GetString("ExportAnnotationFailed", resourceCulture);
            }
        }

        public static string ExportAnnotations {
            get {
                return ResourceManager.GetString("ExportAnnotations", resourceCulture);
            }
        }

        public static string ExportAnnotationsCancelled {
            get {
                return ResourceManager.GetString("ExportAnnotationsCancelled", resourceCulture);
            }
        }

        public static string ExportAnnotationsSuccess {
            get {
                return ResourceManager.GetString("ExportAnnotationsSuccess", resourceCulture);
            }
        }

        public static string ExportCouldTakeLongTime {
            get {
                return ResourceManager.GetString("ExportCouldTakeLongTime", resourceCulture);
            }
        }

        public static string ExportDolbyVisionMetadataXML {
            get {
                return ResourceManager.GetString("ExportDolbyVisionMetadataXML", resourceCulture);
            }
        }

        public static string ExportFailedDueToNetworkError {
            get {
                return ResourceManager.GetString("ExportFailedDueToNetworkError", resourceCulture);
            }
        }

        public static string ExportFailedDueToUnknownError {
            get {
                return ResourceManager.GetString("ExportFailedDueToUnknownError", resourceCulture);
            }
        }

        public static string ExportProject {
            get {
                return ResourceManager.GetString("ExportProject", resourceCulture);
            }
        }
    }
}
