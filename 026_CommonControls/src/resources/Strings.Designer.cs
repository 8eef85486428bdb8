namespace CommonControls.resources {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    public partial class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CommonControls.resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string About_BuildType32Bit {
            get {
                return ResourceManager.GetString("About_BuildType32Bit", resourceCulture);
            }
        }
        
        public static string About_BuildType64Bit {
            get {
                return ResourceManager.GetString("About_BuildType64Bit", resourceCulture);
            }
        }
        
        public static string About_Copyright {
            get {
                return ResourceManager.GetString("About_Copyright", resourceCulture);
            }
        }
        
        public static string About_EndUserLicenseAgreent {
            get {
                return ResourceManager.GetString("About_EndUserLicenseAgreent", resourceCulture);
            }
        }
        
        public static string AccountBlackListed {
            get {
                return ResourceManager.GetString("AccountBlackListed", resourceCulture);
            }
        }
        
        public static string AccountLocked {
            get {
                return ResourceManager.GetString("AccountLocked", resourceCulture);
            }
        }
        
        public static string AccountLockedMinutesAndSeconds {
            get {
                return ResourceManager.GetString("AccountLockedMinutesAndSeconds", resourceCulture);
            }
        }
        
        public static string AccountNotWhiteListed {
            get {
                return ResourceManager.GetString("AccountNotWhiteListed", resourceCulture);
            }
        }
        
        public static string ActivationCodeInvalid {
            get {
                return ResourceManager.GetString("ActivationCodeInvalid", resourceCulture);
            }
        }
        
        public static string ActiveDirectoryAccess {
            get {
                return ResourceManager.GetString("ActiveDirectoryAccess", resourceCulture);
            }
        }
        
        public static string ActiveDirectorySettings {
            get {
                return ResourceManager.GetString("ActiveDirectorySettings", resourceCulture);
            }
        }
        
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        public static string AddCustomVideoScaling_WindowTitle {
            get {
                return ResourceManager.GetString("AddCustomVideoScaling_WindowTitle", resourceCulture);
            }
        }
        
        public static string AddFolderException {
            get {
                return ResourceManager.GetString("AddFolderException", resourceCulture);
            }
        }
        
        public static string AddPredefinedMarkers_MessageBoxContent {
            get {
                return ResourceManager.GetString("AddPredefinedMarkers_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string AddPredefinedMarkers_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AddPredefinedMarkers_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AddTag {
            get {
                return ResourceManager.GetString("AddTag", resourceCulture);
            }
        }
        
        public static string AddWorkspaceException {
            get {
                return ResourceManager.GetString("AddWorkspaceException", resourceCulture);
            }
        }
        
        public static string ADNotAffectedUntilSwitchedOn {
            get {
                return ResourceManager.GetString("ADNotAffectedUntilSwitchedOn", resourceCulture);
            }
        }
        
        public static string ADNotLicensed {
            get {
                return ResourceManager.GetString("ADNotLicensed", resourceCulture);
            }
        }
        
        public static string ADSettingsNotFound {
            get {
                return ResourceManager.GetString("ADSettingsNotFound", resourceCulture);
            }
        }
        
        public static string AllRightsReserved {
            get {
                return ResourceManager.GetString("AllRightsReserved", resourceCulture);
            }
        }
        
        public static string AlreadyDownloaded {
            get {
                return ResourceManager.GetString("AlreadyDownloaded", resourceCulture);
            }
        }

        public static string AnnotationProject_DateCreated {
            get {
                return ResourceManager.GetString("AnnotationProject_DateCreated", resourceCulture);
            }
        }

        public static string AnnotationProject_ProjectName {
            get {
                return ResourceManager.GetString("AnnotationProject_ProjectName", resourceCulture);
            }
        }
        
        public static string Annotations_InvitationToProjectLetterTemplate {
            get {
                return ResourceManager.GetString("Annotations_InvitationToProjectLetterTemplate", resourceCulture);
            }
        }
        
        public static string Annotations_InvitationToProjectMailSubjectTemplate {
            get {
                return ResourceManager.GetString("Annotations_InvitationToProjectMailSubjectTemplate", resourceCulture);
            }
        }
        
        public static string Annotations_InvitationToWorkspaceLetterTemplate {
            get {
                return ResourceManager.GetString("Annotations_InvitationToWorkspaceLetterTemplate", resourceCulture);
            }
        }
        
        public static string Annotations_InvitationToWorkspaceMailSubjectTemplate {
            get {
                return ResourceManager.GetString("Annotations_InvitationToWorkspaceMailSubjectTemplate", resourceCulture);
            }
        }
        
        public static string Annotations_SharedLinkLetterTemplate {
            get {
                return ResourceManager.GetString("Annotations_SharedLinkLetterTemplate", resourceCulture);
            }
        }
        
        public static string Annotations_SharedLinkMailSubjectTemplate {
            get {
                return ResourceManager.GetString("Annotations_SharedLinkMailSubjectTemplate", resourceCulture);
            }
        }
        
        public static string AnnotationsToolbox {
            get {
                return ResourceManager.GetString("AnnotationsToolbox", resourceCulture);
            }
        }
        
        public static string AnotherUserWantsToLogIn {
            get {
                return ResourceManager.GetString("AnotherUserWantsToLogIn", resourceCulture);
            }
        }
        
        public static string APIAuthenticateResult {
            get {
                return ResourceManager.GetString("APIAuthenticateResult", resourceCulture);
            }
        }
        
        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }
        
        public static string AskDeleteFolder {
            get {
                return ResourceManager.GetString("AskDeleteFolder", resourceCulture);
            }
        }
        
        public static string AskDeleteOpenedPackage {
            get {
                return ResourceManager.GetString("AskDeleteOpenedPackage", resourceCulture);
            }
        }
        
        public static string AskDeleteOpenedProject {
            get {
                return ResourceManager.GetString("AskDeleteOpenedProject", resourceCulture);
            }
        }
        
        public static string AskDeleteProject {
            get {
                return ResourceManager.GetString("AskDeleteProject", resourceCulture);
            }
        }
        
        public static string AskDeleteWorkspace {
            get {
                return ResourceManager.GetString("AskDeleteWorkspace", resourceCulture);
            }
        }
        
        public static string AskMoveVideo {
            get {
                return ResourceManager.GetString("AskMoveVideo", resourceCulture);
            }
        }
        
        public static string AskReplaceAnnotationsAndSegmentData {
            get {
                return ResourceManager.GetString("AskReplaceAnnotationsAndSegmentData", resourceCulture);
            }
        }
        
        public static string AskResetPassword {
            get {
                return ResourceManager.GetString("AskResetPassword", resourceCulture);
            }
        }
        
        public static string AskSaveCurrentProject {
            get {
                return ResourceManager.GetString("AskSaveCurrentProject", resourceCulture);
            }
        }
        
        public static string AskSupportToResetPassword {
            get {
                return ResourceManager.GetString("AskSupportToResetPassword", resourceCulture);
            }
        }
        
        public static string AspectRatio {
            get {
                return ResourceManager.GetString("AspectRatio", resourceCulture);
            }
        }
        
        public static string AspectRatio_Actual {
            get {
                return ResourceManager.GetString("AspectRatio_Actual", resourceCulture);
            }
        }
        
        public static string AssetMetadata_AS_11 {
            get {
                return ResourceManager.GetString("AssetMetadata_AS_11", resourceCulture);
            }
        }
        
        public static string AssetMetadata_AS_11_CoreFramework {
            get {
                return ResourceManager.GetString("AssetMetadata_AS_11_CoreFramework", resourceCulture);
            }
        }
        
        public static string AssetMetadata_AS_11_SegmentationFramework {
            get {
                return ResourceManager.GetString("AssetMetadata_AS_11_SegmentationFramework", resourceCulture);
            }
        }
        
        public static string AssetMetadata_AS_11_UKDPPFramework {
            get {
                return ResourceManager.GetString("AssetMetadata_AS_11_UKDPPFramework", resourceCulture);
            }
        }
        
        public static string AssetMetadata_Audios {
            get {
                return ResourceManager.GetString("AssetMetadata_Audios", resourceCulture);
            }
        }
        
        public static string AssetMetadata_ClearFilteredText {
            get {
                return ResourceManager.GetString("AssetMetadata_ClearFilteredText", resourceCulture);
            }
        }
        
        public static string AssetMetadata_CollapseAllXmlNodes {
            get {
                return ResourceManager.GetString("AssetMetadata_CollapseAllXmlNodes", resourceCulture);
            }
        }
        
        public static string AssetMetadata_CurrentMetadataSaveAsOnlineTemplate {
            get {
                return ResourceManager.GetString("AssetMetadata_CurrentMetadataSaveAsOnlineTemplate", resourceCulture);
            }
        }
        
        public static string AssetMetadata_CurrentMetadataSaveAsTemplate {
            get {
                return ResourceManager.GetString("AssetMetadata_CurrentMetadataSaveAsTemplate", resourceCulture);
            }
        }
        
        public static string AssetMetadata_CurrentTemplate {
            get {
                return ResourceManager.GetString("AssetMetadata_CurrentTemplate", resourceCulture);
            }
        }
        
        public static string AssetMetadata_EnterFilterCriteria {
            get {
                return ResourceManager.GetString("AssetMetadata_EnterFilterCriteria", resourceCulture);
            }
        }
        
        public static string AssetMetadata_ExpandAllXmlNodes {
            get {
                return ResourceManager.GetString("AssetMetadata_ExpandAllXmlNodes", resourceCulture);
            }
        }
        
        public static string AssetMetadata_ExternalSubtitles {
            get {
                return ResourceManager.GetString("AssetMetadata_ExternalSubtitles", resourceCulture);
            }
        }
        
        public static string AssetMetadata_FileIsNotLoaded {
            get {
                return ResourceManager.GetString("AssetMetadata_FileIsNotLoaded", resourceCulture);
            }
        }
        
        public static string AssetMetadata_General {
            get {
                return ResourceManager.GetString("AssetMetadata_General", resourceCulture);
            }
        }
        
        public static string AssetMetadata_Loudness {
            get {
                return ResourceManager.GetString("AssetMetadata_Loudness", resourceCulture);
            }
        }
        
        public static string AssetMetadata_RequireSaveToOnlineTemplate {
            get {
                return ResourceManager.GetString("AssetMetadata_RequireSaveToOnlineTemplate", resourceCulture);
            }
        }
        
        public static string AssetMetadata_ShowFieldsWithErrorOnly {
            get {
                return ResourceManager.GetString("AssetMetadata_ShowFieldsWithErrorOnly", resourceCulture);
            }
        }
        
        public static string AssetMetadata_Subtitles {
            get {
                return ResourceManager.GetString("AssetMetadata_Subtitles", resourceCulture);
            }
        }
        
        public static string AssetMetadata_Timecodes {
            get {
                return ResourceManager.GetString("AssetMetadata_Timecodes", resourceCulture);
            }
        }
        
        public static string AssetMetadata_Track {
            get {
                return ResourceManager.GetString("AssetMetadata_Track", resourceCulture);
            }
        }
        
        public static string AssetMetadata_Videos {
            get {
                return ResourceManager.GetString("AssetMetadata_Videos", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_AddOnlineTemplate {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_AddOnlineTemplate", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_AddTemplate {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_AddTemplate", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_AddTrack {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_AddTrack", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ConfirmRemoveTemplate_MessageBoxContent {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ConfirmRemoveTemplate_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ConfirmRemoveTemplate_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ConfirmRemoveTemplate_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ConfirmRemoveTrack_MessageBoxContent {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ConfirmRemoveTrack_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ConfirmRemoveTrack_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ConfirmRemoveTrack_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_CreateOnlineTemplateFail_MessageBoxContent {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_CreateOnlineTemplateFail_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_CreateOnlineTemplateFail_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_CreateOnlineTemplateFail_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_CurrentMetadataSaveAsOnlineTemplateSaved_MessageBoxContent {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_CurrentMetadataSaveAsOnlineTemplateSaved_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_CurrentMetadataSaveAsOnlineTemplateSaved_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_CurrentMetadataSaveAsOnlineTemplateSaved_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_CurrentMetadataSaveAsTemplateSaved_MessageBoxContent {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_CurrentMetadataSaveAsTemplateSaved_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_CurrentMetadataSaveAsTemplateSaved_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_CurrentMetadataSaveAsTemplateSaved_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ExportTemplate {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ExportTemplate", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ExportTemplateFail_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ExportTemplateFail_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ImportTemplate {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ImportTemplate", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ImportTemplate_Description {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ImportTemplate_Description", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ImportTemplate_ImportAsLocalTemplate {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ImportTemplate_ImportAsLocalTemplate", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ImportTemplate_ImportAsOnlineTemplate {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ImportTemplate_ImportAsOnlineTemplate", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ImportTemplate_TemplateFile {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ImportTemplate_TemplateFile", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ImportTemplateFail_FileDoesNotExist {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ImportTemplateFail_FileDoesNotExist", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ImportTemplateFail_FileIsNotAPropertyTemplateFile {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ImportTemplateFail_FileIsNotAPropertyTemplateFile", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ImportTemplateFail_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ImportTemplateFail_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ImportTemplateSuccess_MessageBoxContent {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ImportTemplateSuccess_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_ImportTemplateSuccess_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_ImportTemplateSuccess_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_OnlineTemplateSavedError_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_OnlineTemplateSavedError_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_OnlineTemplateSavedError_PleaseEnterDescription {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_OnlineTemplateSavedError_PleaseEnterDescription", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_OnlineTemplateSavedError_SameDescriptionExist {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_OnlineTemplateSavedError_SameDescriptionExist", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_PleaseChooseTemplate {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_PleaseChooseTemplate", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_RemoveTemplate {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_RemoveTemplate", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_RemoveTemplateFail_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_RemoveTemplateFail_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_RemoveTrack {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_RemoveTrack", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_TemplateChangedPrompt_MessageBoxContent {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_TemplateChangedPrompt_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_TemplateChangedPrompt_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_TemplateChangedPrompt_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_TemplateChangedWindowClosePrompt_MessageBoxContent {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_TemplateChangedWindowClosePrompt_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_TemplateChangedWindowClosePrompt_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_TemplateChangedWindowClosePrompt_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_TemplateDescription {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_TemplateDescription", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_TemplateFileFilterDescription {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_TemplateFileFilterDescription", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_TemplateSaved_MessageBoxContent {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_TemplateSaved_MessageBoxContent", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_TemplateSaved_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_TemplateSaved_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_TemplateSavedError_MessageBoxTitle {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_TemplateSavedError_MessageBoxTitle", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_TemplateSavedError_PleaseEnterDescription {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_TemplateSavedError_PleaseEnterDescription", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_TemplateSavedError_SameDescriptionExist {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_TemplateSavedError_SameDescriptionExist", resourceCulture);
            }
        }
        
        public static string AssetMetadataValidationsManage_Title {
            get {
                return ResourceManager.GetString("AssetMetadataValidationsManage_Title", resourceCulture);
            }
        }
        
        public static string AssetPackageNotSuppliedCreatingProject {
            get {
                return ResourceManager.GetString("AssetPackageNotSuppliedCreatingProject", resourceCulture);
            }
        }
        
        public static string AssetsSearchPaths {
            get {
                return ResourceManager.GetString("AssetsSearchPaths", resourceCulture);
            }
        }
        
        public static string AssetsSearchPaths_FolderBrowserDialogDescription {
            get {
                return ResourceManager.GetString("AssetsSearchPaths_FolderBrowserDialogDescription", resourceCulture);
            }
        }
        
        public static string AudioControls {
            get {
                return ResourceManager.GetString("AudioControls", resourceCulture);
            }
        }
        
        public static string AudioDefault {
            get {
                return ResourceManager.GetString("AudioDefault", resourceCulture);
            }
        }
        
        public static string AudioInput {
            get {
                return ResourceManager.GetString("AudioInput", resourceCulture);
            }
        }
        
        public static string AudioLevels {
            get {
                return ResourceManager.GetString("AudioLevels", resourceCulture);
            }
        }
        
        public static string AudioLoudness_Input {
            get {
                return ResourceManager.GetString("AudioLoudness_Input", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_AddCustomLoudnessMeasurementStandard_WindowTitle {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_AddCustomLoudnessMeasurementStandard_WindowTitle", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_AudioSource {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_AudioSource", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessMeasurementStandard {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessMeasurementStandard", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessMeasurementStandard_Description {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessMeasurementStandard_Description", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessMeasurementStandard_LoudnessMeasurement {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessMeasurementStandard_LoudnessMeasurement", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessMeasurementStandard_PleaseEnterDescription {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessMeasurementStandard_PleaseEnterDescription", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessMeasurementStandard_SameDescriptionExists {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessMeasurementStandard_SameDescriptionExists", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessMeasurementStandard_WindowTitle {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessMeasurementStandard_WindowTitle", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessProfile_BaseOnProfile {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessProfile_BaseOnProfile", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessProfile_Gating {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessProfile_Gating", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessProfile_Gating_Relative {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessProfile_Gating_Relative", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessProfile_Gating_Speech {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessProfile_Gating_Speech", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessProfile_MomentaryWindow {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessProfile_MomentaryWindow", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessProfile_ShortTermWindow {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessProfile_ShortTermWindow", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessProfile_TargetLoudness {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessProfile_TargetLoudness", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessProfile_TargetLoudnessTolerance {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessProfile_TargetLoudnessTolerance", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessProfile_TruePeakThreshold {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessProfile_TruePeakThreshold", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_CustomLoudnessProfile_UseBS1770_3FIRFilter {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_CustomLoudnessProfile_UseBS1770_3FIRFilter", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_DefaultLoudnessMeasurementStandard {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_DefaultLoudnessMeasurementStandard", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_DefaultLoudnessMeasurementStandard_Standard {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_DefaultLoudnessMeasurementStandard_Standard", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_Dialnorm {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_Dialnorm", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_DialnormTolerance {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_DialnormTolerance", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_DisplayValueDecimalPlace {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_DisplayValueDecimalPlace", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_DolbyDialogueIntelligence_SpeechDetectionThreshold {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_DolbyDialogueIntelligence_SpeechDetectionThreshold", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_DolbyDialogueIntelligence_UseTruePeakDCBlock {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_DolbyDialogueIntelligence_UseTruePeakDCBlock", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_DolbyDialogueIntelligence_UseTruePeakEmphasis {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_DolbyDialogueIntelligence_UseTruePeakEmphasis", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_EditCustomLoudnessMeasurementStandard_WindowTitle {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_EditCustomLoudnessMeasurementStandard_WindowTitle", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_HistoricalPeriod {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_HistoricalPeriod", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_Legends_Dialnorm {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_Legends_Dialnorm", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_Legends_TargetLoudness {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_Legends_TargetLoudness", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_Legends_TruePeak {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_Legends_TruePeak", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_LoudnessAxisRange {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_LoudnessAxisRange", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_LoudnessDecoderType_DolbyDialogueIntelligence {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_LoudnessDecoderType_DolbyDialogueIntelligence", resourceCulture);
            }
        }
        
        public static string AudioLoudnessMeter_LoudnessDecoderType_Standard {
            get {
                return ResourceManager.GetString("AudioLoudnessMeter_LoudnessDecoderType_Standard", resourceCulture);
            }
        }
    }
}
