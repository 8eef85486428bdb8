namespace CommonControls.resources {
    public partial class Strings {
        public static string ExportSettings {
            get {
                return ResourceManager.GetString("ExportSettings", resourceCulture);
            }
        }

        public static string FailedADLoginNoSettingsFound {
            get {
                return ResourceManager.GetString("FailedADLoginNoSettingsFound", resourceCulture);
            }
        }

        public static string FailedADLoginNotLicensed {
            get {
                return ResourceManager.GetString("FailedADLoginNotLicensed", resourceCulture);
            }
        }

        public static string FailedExportReason {
            get {
                return ResourceManager.GetString("FailedExportReason", resourceCulture);
            }
        }

        public static string FailedOTPEmailSend {
            get {
                return ResourceManager.GetString("FailedOTPEmailSend", resourceCulture);
            }
        }

        public static string FailedSave {
            get {
                return ResourceManager.GetString("FailedSave", resourceCulture);
            }
        }

        public static string FailedToAddToFavouritesAlreadyExists {
            get {
                return ResourceManager.GetString("FailedToAddToFavouritesAlreadyExists", resourceCulture);
            }
        }

        public static string FailedToAddToFavouritesMaxReached {
            get {
                return ResourceManager.GetString("FailedToAddToFavouritesMaxReached", resourceCulture);
            }
        }

        public static string FailedToAddToFavouritesUnknownError {
            get {
                return ResourceManager.GetString("FailedToAddToFavouritesUnknownError", resourceCulture);
            }
        }

        public static string FailedToCreateExportThread {
            get {
                return ResourceManager.GetString("FailedToCreateExportThread", resourceCulture);
            }
        }

        public static string FailedToDeleteFromFavouritesDoesNotExist {
            get {
                return ResourceManager.GetString("FailedToDeleteFromFavouritesDoesNotExist", resourceCulture);
            }
        }

        public static string FailedToDeleteFromFavouritesUnknownError {
            get {
                return ResourceManager.GetString("FailedToDeleteFromFavouritesUnknownError", resourceCulture);
            }
        }

        public static string FailedToExportDolbyVisionMetadataXML_MessageBoxTitle {
            get {
                return ResourceManager.GetString("FailedToExportDolbyVisionMetadataXML_MessageBoxTitle", resourceCulture);
            }
        }

        public static string FailedToGetProjectsFromDatabase {
            get {
                return ResourceManager.GetString("FailedToGetProjectsFromDatabase", resourceCulture);
            }
        }

        public static string FailedToGetServerLicense {
            get {
                return ResourceManager.GetString("FailedToGetServerLicense", resourceCulture);
            }
        }

        public static string FailedToGetWorkspacesFromDatabase {
            get {
                return ResourceManager.GetString("FailedToGetWorkspacesFromDatabase", resourceCulture);
            }
        }

        public static string FailedToImportXMLFile {
            get {
                return ResourceManager.GetString("FailedToImportXMLFile", resourceCulture);
            }
        }

        public static string FailedToParseXMLFile {
            get {
                return ResourceManager.GetString("FailedToParseXMLFile", resourceCulture);
            }
        }

        public static string FailedToRenameProjectInDB {
            get {
                return ResourceManager.GetString("FailedToRenameProjectInDB", resourceCulture);
            }
        }

        public static string FailedToSave {
            get {
                return ResourceManager.GetString("FailedToSave", resourceCulture);
            }
        }

        public static string FailedToSendOTPByEmail {
            get {
                return ResourceManager.GetString("FailedToSendOTPByEmail", resourceCulture);
            }
        }

        public static string FailedToSendPasswordEmail {
            get {
                return ResourceManager.GetString("FailedToSendPasswordEmail", resourceCulture);
            }
        }

        public static string FailExportProject {
            get {
                return ResourceManager.GetString("FailExportProject", resourceCulture);
            }
        }

        public static string FailImportProject {
            get {
                return ResourceManager.GetString("FailImportProject", resourceCulture);
            }
        }

        public static string FileAlreadyExists {
            get {
                return ResourceManager.GetString("FileAlreadyExists", resourceCulture);
            }
        }

        public static string FileAspect {
            get {
                return ResourceManager.GetString("FileAspect", resourceCulture);
            }
        }

        public static string FileCannotOpen {
            get {
                return ResourceManager.GetString("FileCannotOpen", resourceCulture);
            }
        }

        public static string FileDiff_ExportFileDiffMarkersForSource1 {
            get {
                return ResourceManager.GetString("FileDiff_ExportFileDiffMarkersForSource1", resourceCulture);
            }
        }

        public static string FileDiff_ExportFileDiffMarkersForSource2 {
            get {
                return ResourceManager.GetString("FileDiff_ExportFileDiffMarkersForSource2", resourceCulture);
            }
        }

        public static string FileDiff_ExportFileDiffReport {
            get {
                return ResourceManager.GetString("FileDiff_ExportFileDiffReport", resourceCulture);
            }
        }

        public static string FileDiff_ExportFileDiffReportInXML {
            get {
                return ResourceManager.GetString("FileDiff_ExportFileDiffReportInXML", resourceCulture);
            }
        }

        public static string FileInProjectCannotBeOpened {
            get {
                return ResourceManager.GetString("FileInProjectCannotBeOpened", resourceCulture);
            }
        }

        public static string FileNotExistDownloadFirst {
            get {
                return ResourceManager.GetString("FileNotExistDownloadFirst", resourceCulture);
            }
        }

        public static string FileNotUploaded {
            get {
                return ResourceManager.GetString("FileNotUploaded", resourceCulture);
            }
        }

        public static string FileProperties_FailToExecute {
            get {
                return ResourceManager.GetString("FileProperties_FailToExecute", resourceCulture);
            }
        }

        public static string FileProperties_Loading {
            get {
                return ResourceManager.GetString("FileProperties_Loading", resourceCulture);
            }
        }

        public static string FileProperties_SaveAs {
            get {
                return ResourceManager.GetString("FileProperties_SaveAs", resourceCulture);
            }
        }

        public static string FileProperties_WindowTitle {
            get {
                return ResourceManager.GetString("FileProperties_WindowTitle", resourceCulture);
            }
        }

        public static string FilesNotExist {
            get {
                return ResourceManager.GetString("FilesNotExist", resourceCulture);
            }
        }

        public static string FilesSelectionPanel_Order {
            get {
                return ResourceManager.GetString("FilesSelectionPanel_Order", resourceCulture);
            }
        }

        public static string FilesSelectionPanel_Path {
            get {
                return ResourceManager.GetString("FilesSelectionPanel_Path", resourceCulture);
            }
        }

        public static string FilesTooBig {
            get {
                return ResourceManager.GetString("FilesTooBig", resourceCulture);
            }
        }

        public static string FitToWindow {
            get {
                return ResourceManager.GetString("FitToWindow", resourceCulture);
            }
        }

        public static string FolderAlreadyExists {
            get {
                return ResourceManager.GetString("FolderAlreadyExists", resourceCulture);
            }
        }

        public static string FolderNameExists {
            get {
                return ResourceManager.GetString("FolderNameExists", resourceCulture);
            }
        }

        public static string FolderNotCreatedUserNotLoggedIn {
            get {
                return ResourceManager.GetString("FolderNotCreatedUserNotLoggedIn", resourceCulture);
            }
        }

        public static string FolderNotEmpty {
            get {
                return ResourceManager.GetString("FolderNotEmpty", resourceCulture);
            }
        }

        public static string ForcedLogoutDueToShutdown {
            get {
                return ResourceManager.GetString("ForcedLogoutDueToShutdown", resourceCulture);
            }
        }

        public static string FoundInvalidCustomerID {
            get {
                return ResourceManager.GetString("FoundInvalidCustomerID", resourceCulture);
            }
        }

        public static string FrameNumberGreaterOrEqualToZero {
            get {
                return ResourceManager.GetString("FrameNumberGreaterOrEqualToZero", resourceCulture);
            }
        }

        public static string FrameNumberNotNegative {
            get {
                return ResourceManager.GetString("FrameNumberNotNegative", resourceCulture);
            }
        }

        public static string FromMetadata {
            get {
                return ResourceManager.GetString("FromMetadata", resourceCulture);
            }
        }

        public static string FTPSettingsNotInDatabase {
            get {
                return ResourceManager.GetString("FTPSettingsNotInDatabase", resourceCulture);
            }
        }

        public static string FullJPEGRange {
            get {
                return ResourceManager.GetString("FullJPEGRange", resourceCulture);
            }
        }

        public static string FullRange {
            get {
                return ResourceManager.GetString("FullRange", resourceCulture);
            }
        }

        public static string FullScreen {
            get {
                return ResourceManager.GetString("FullScreen", resourceCulture);
            }
        }

        public static string FullScreenWarning_MessageBoxContent {
            get {
                return ResourceManager.GetString("FullScreenWarning_MessageBoxContent", resourceCulture);
            }
        }

        public static string FullScreenWarning_MessageBoxTitle {
            get {
                return ResourceManager.GetString("FullScreenWarning_MessageBoxTitle", resourceCulture);
            }
        }

        public static string FullScreenWindowMode {
            get {
                return ResourceManager.GetString("FullScreenWindowMode", resourceCulture);
            }
        }

        public static string GeneralContextMenu_Audios {
            get {
                return ResourceManager.GetString("GeneralContextMenu_Audios", resourceCulture);
            }
        }

        public static string GeneralContextMenu_CopyCurrentPositionDisplayToClipboard {
            get {
                return ResourceManager.GetString("GeneralContextMenu_CopyCurrentPositionDisplayToClipboard", resourceCulture);
            }
        }

        public static string GeneralContextMenu_DockingLayout {
            get {
                return ResourceManager.GetString("GeneralContextMenu_DockingLayout", resourceCulture);
            }
        }

        public static string GeneralContextMenu_Subtitles {
            get {
                return ResourceManager.GetString("GeneralContextMenu_Subtitles", resourceCulture);
            }
        }

        public static string GeneralContextMenu_Tools {
            get {
                return ResourceManager.GetString("GeneralContextMenu_Tools", resourceCulture);
            }
        }

        public static string GenerateImportFiles {
            get {
                return ResourceManager.GetString("GenerateImportFiles", resourceCulture);
            }
        }

        public static string GenerateOTP {
            get {
                return ResourceManager.GetString("GenerateOTP", resourceCulture);
            }
        }

        public static string GenerateQCReport {
            get {
                return ResourceManager.GetString("GenerateQCReport", resourceCulture);
            }
        }

        public static string GenerateQcReport_GeneratingNotice_Message {
            get {
                return ResourceManager.GetString("GenerateQcReport_GeneratingNotice_Message", resourceCulture);
            }
        }

        public static string GenerateQcReport_Prompt_Title {
            get {
                return ResourceManager.GetString("GenerateQcReport_Prompt_Title", resourceCulture);
            }
        }

        public static string GenerateQCReportWithCustomSettings {
            get {
                return ResourceManager.GetString("GenerateQCReportWithCustomSettings", resourceCulture);
            }
        }

        public static string GenlockStatus_LOCKED {
            get {
                return ResourceManager.GetString("GenlockStatus_LOCKED", resourceCulture);
            }
        }

        public static string GenlockStatus_NA {
            get {
                return ResourceManager.GetString("GenlockStatus_NA", resourceCulture);
            }
        }

        public static string GenlockStatus_UNLOCKED {
            get {
                return ResourceManager.GetString("GenlockStatus_UNLOCKED", resourceCulture);
            }
        }

        public static string GetAPIServerConfig {
            get {
                return ResourceManager.GetString("GetAPIServerConfig", resourceCulture);
            }
        }

        public static string GetMFASettings {
            get {
                return ResourceManager.GetString("GetMFASettings", resourceCulture);
            }
        }

        public static string GetSettingsForDB {
            get {
                return ResourceManager.GetString("GetSettingsForDB", resourceCulture);
            }
        }

        public static string GettingADSettings {
            get {
                return ResourceManager.GetString("GettingADSettings", resourceCulture);
            }
        }

        public static string GettingLicense {
            get {
                return ResourceManager.GetString("GettingLicense", resourceCulture);
            }
        }

        public static string GetUserDetailsFromDB {
            get {
                return ResourceManager.GetString("GetUserDetailsFromDB", resourceCulture);
            }
        }

        public static string Graticules {
            get {
                return ResourceManager.GetString("Graticules", resourceCulture);
            }
        }

        public static string DorsaDexFarm_DownloadFile_Completed_MessgeBoxContent {
            get {
                return ResourceManager.GetString("DorsaDexFarm_DownloadFile_Completed_MessgeBoxContent", resourceCulture);
            }
        }

        public static string DorsaDexFarm_DownloadFile_Completed_MessgeBoxTitle {
            get {
                return ResourceManager.GetString("DorsaDexFarm_DownloadFile_Completed_MessgeBoxTitle", resourceCulture);
            }
        }

        public static string DorsaDexFarm_DownloadFile_Fail_MessgeBoxContent {
            get {
                return ResourceManager.GetString("DorsaDexFarm_DownloadFile_Fail_MessgeBoxContent", resourceCulture);
            }
        }

        public static string DorsaDexFarm_DownloadFile_Fail_MessgeBoxTitle {
            get {
                return ResourceManager.GetString("DorsaDexFarm_DownloadFile_Fail_MessgeBoxTitle", resourceCulture);
            }
        }

        public static string DorsaDexFarm_DownloadFile_NotValidPath_MessgeBoxContent {
            get {
                return ResourceManager.GetString("DorsaDexFarm_DownloadFile_NotValidPath_MessgeBoxContent", resourceCulture);
            }
        }

        public static string DorsaDexFarm_DownloadFile_NotValidPath_MessgeBoxTitle {
            get {
                return ResourceManager.GetString("DorsaDexFarm_DownloadFile_NotValidPath_MessgeBoxTitle", resourceCulture);
            }
        }

        public static string DorsaDexFarm_DownloadingNotice_StringFormat {
            get {
                return ResourceManager.GetString("DorsaDexFarm_DownloadingNotice_StringFormat", resourceCulture);
            }
        }

        public static string DorsaDexFarm_LoadingPageNotice {
            get {
                return ResourceManager.GetString("DorsaDexFarm_LoadingPageNotice", resourceCulture);
            }
        }

        public static string DorsaDexFarm_NotConfigNotice {
            get {
                return ResourceManager.GetString("DorsaDexFarm_NotConfigNotice", resourceCulture);
            }
        }

        public static string DorsaDexFarm_NotLoginNotice {
            get {
                return ResourceManager.GetString("DorsaDexFarm_NotLoginNotice", resourceCulture);
            }
        }

        public static string DorsaDexFarm_OpenUNCPath_FileNotAccessible_MessgeBoxContent {
            get {
                return ResourceManager.GetString("DorsaDexFarm_OpenUNCPath_FileNotAccessible_MessgeBoxContent", resourceCulture);
            }
        }

        public static string DorsaDexFarm_OpenUNCPath_FileNotAccessible_MessgeBoxTitle {
            get {
                return ResourceManager.GetString("DorsaDexFarm_OpenUNCPath_FileNotAccessible_MessgeBoxTitle", resourceCulture);
            }
        }

        public static string DorsaDexFarm_OpenUNCPath_NotValidPath_MessgeBoxContent {
            get {
                return ResourceManager.GetString("DorsaDexFarm_OpenUNCPath_NotValidPath_MessgeBoxContent", resourceCulture);
            }
        }

        public static string DorsaDexFarm_OpenUNCPath_NotValidPath_MessgeBoxTitle {
            get {
                return ResourceManager.GetString("DorsaDexFarm_OpenUNCPath_NotValidPath_MessgeBoxTitle", resourceCulture);
            }
        }

        public static string DorsaDexFarm_PreviousDownloadFound_PromptMessageBoxContent {
            get {
                return ResourceManager.GetString("DorsaDexFarm_PreviousDownloadFound_PromptMessageBoxContent", resourceCulture);
            }
        }

        public static string DorsaDexFarm_PreviousDownloadFound_PromptMessageBoxTitle {
            get {
                return ResourceManager.GetString("DorsaDexFarm_PreviousDownloadFound_PromptMessageBoxTitle", resourceCulture);
            }
        }

        public static string DorsaDexLinguaAPIIsNotInstalled {
            get {
                return ResourceManager.GetString("DorsaDexLinguaAPIIsNotInstalled", resourceCulture);
            }
        }

        public static string DorsaDexWhisperAPIIsNotInstalled {
            get {
                return ResourceManager.GetString("DorsaDexWhisperAPIIsNotInstalled", resourceCulture);
            }
        }

        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }

        public static string GroupNoLongerAvailable {
            get {
                return ResourceManager.GetString("GroupNoLongerAvailable", resourceCulture);
            }
        }

        public static string HardwareInterface {
            get {
                return ResourceManager.GetString("HardwareInterface", resourceCulture);
            }
        }

        public static string HardwareLicenseFromServerExpired {
            get {
                return ResourceManager.GetString("HardwareLicenseFromServerExpired", resourceCulture);
            }
        }

        public static string HDRHistogram {
            get {
                return ResourceManager.GetString("HDRHistogram", resourceCulture);
            }
        }

        public static string HDRLineRange {
            get {
                return ResourceManager.GetString("HDRLineRange", resourceCulture);
            }
        }

        public static string HDRSimulation {
            get {
                return ResourceManager.GetString("HDRSimulation", resourceCulture);
            }
        }

        public static string Hide {
            get {
                return ResourceManager.GetString("Hide", resourceCulture);
            }
        }

        public static string HideAllSubtitlesViewer {
            get {
                return ResourceManager.GetString("HideAllSubtitlesViewer", resourceCulture);
            }
        }

        public static string HistoryView {
            get {
                return ResourceManager.GetString("HistoryView", resourceCulture);
            }
        }

        public static string Icon_Asset_Audio_Tooltip {
            get {
                return ResourceManager.GetString("Icon_Asset_Audio_Tooltip", resourceCulture);
            }
        }

        public static string Icon_Asset_DolbyVision_Tooltip {
            get {
                return ResourceManager.GetString("Icon_Asset_DolbyVision_Tooltip", resourceCulture);
            }
        }

        public static string Icon_Asset_ImageSequence_Tooltip {
            get {
                return ResourceManager.GetString("Icon_Asset_ImageSequence_Tooltip", resourceCulture);
            }
        }

        public static string Icon_Asset_IMFMarker_Tooltip {
            get {
                return ResourceManager.GetString("Icon_Asset_IMFMarker_Tooltip", resourceCulture);
            }
        }

        public static string Icon_Asset_Subtitle_Tooltip {
            get {
                return ResourceManager.GetString("Icon_Asset_Subtitle_Tooltip", resourceCulture);
            }
        }

        public static string Icon_Asset_Video_Tooltip {
            get {
                return ResourceManager.GetString("Icon_Asset_Video_Tooltip", resourceCulture);
            }
        }

        public static string Icon_Encompass_Segment_EOM_Tooltip {
            get {
                return ResourceManager.GetString("Icon_Encompass_Segment_EOM_Tooltip", resourceCulture);
            }
        }

        public static string Icon_Encompass_Segment_SOM_Tooltip {
            get {
                return ResourceManager.GetString("Icon_Encompass_Segment_SOM_Tooltip", resourceCulture);
            }
        }

        public static string ImageSequenceIsNotSupported_MessageBoxContent {
            get {
                return ResourceManager.GetString("ImageSequenceIsNotSupported_MessageBoxContent", resourceCulture);
            }
        }

        public static string ImageSequenceIsNotSupported_MessageBoxTitle {
            get {
                return ResourceManager.GetString("ImageSequenceIsNotSupported_MessageBoxTitle", resourceCulture);
            }
        }

        public static string ImgSavedFail {
            get {
                return ResourceManager.GetString("ImgSavedFail", resourceCulture);
            }
        }

        public static string ImgSavedSuccess {
            get {
                return ResourceManager.GetString("ImgSavedSuccess", resourceCulture);
            }
        }

        public static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }

        public static string ImportAnnotations {
            get {
                return ResourceManager.GetString("ImportAnnotations", resourceCulture);
            }
        }

        public static string ImportDBSettings {
            get {
                return ResourceManager.GetString("ImportDBSettings", resourceCulture);
            }
        }

        public static string ImportLicense {
            get {
                return ResourceManager.GetString("ImportLicense", resourceCulture);
            }
        }

        public static string ImportProject {
            get {
                return ResourceManager.GetString("ImportProject", resourceCulture);
            }
        }

        public static string ImportQCReportToPlayer_FailedToOpenAssetPackage {
            get {
                return ResourceManager.GetString("ImportQCReportToPlayer_FailedToOpenAssetPackage", resourceCulture);
            }
        }

        public static string ImportQCReportToPlayer_FailedToOpenVideoFile_StringFormat {
            get {
                return ResourceManager.GetString("ImportQCReportToPlayer_FailedToOpenVideoFile_StringFormat", resourceCulture);
            }
        }

        public static string ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_Aurora {
            get {
                return ResourceManager.GetString("ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_Aurora", resourceCulture);
            }
        }

        public static string ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_Baton {
            get {
                return ResourceManager.GetString("ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_Baton", resourceCulture);
            }
        }

        public static string ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_IrisJson {
            get {
                return ResourceManager.GetString("ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_IrisJson", resourceCulture);
            }
        }

        public static string ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_IrisXml {
            get {
                return ResourceManager.GetString("ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_IrisXml", resourceCulture);
            }
        }

        public static string ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_QScan {
            get {
                return ResourceManager.GetString("ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_QScan", resourceCulture);
            }
        }

        public static string ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_TelestreamCloud {
            get {
                return ResourceManager.GetString("ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_TelestreamCloud", resourceCulture);
            }
        }

        public static string ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_Obrero {
            get {
                return ResourceManager.GetString("ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_Obrero", resourceCulture);
            }
        }

        public static string ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_Quamero {
            get {
                return ResourceManager.GetString("ImportQCReportToPlayer_ImportedSuccess_MessageBoxContent_Quamero", resourceCulture);
            }
        }

        public static string ImportQCReportToPlayer_ThePlayingFileDifferentFromReportPrompt_MessageBoxContent_StringFormat {
            get {
                return ResourceManager.GetString("ImportQCReportToPlayer_ThePlayingFileDifferentFromReportPrompt_MessageBoxContent_StringFormat", resourceCulture);
            }
        }

        public static string ImportQCReportToPlayer_TheReportVideoFileDoesNotExist_MessageBoxContent_StringFormat {
            get {
                return ResourceManager.GetString("ImportQCReportToPlayer_TheReportVideoFileDoesNotExist_MessageBoxContent_StringFormat", resourceCulture);
            }
        }

        public static string ImportQCReportToProject_MessageBoxTitle_Aurora {
            get {
                return ResourceManager.GetString("ImportQCReportToProject_MessageBoxTitle_Aurora", resourceCulture);
            }
        }

        public static string ImportQCReportToProject_MessageBoxTitle_Baton {
            get {
                return ResourceManager.GetString("ImportQCReportToProject_MessageBoxTitle_Baton", resourceCulture);
            }
        }

        public static string ImportQCReportToProject_MessageBoxTitle_IrisJson {
            get {
                return ResourceManager.GetString("ImportQCReportToProject_MessageBoxTitle_IrisJson", resourceCulture);
            }
        }

        public static string ImportQCReportToProject_MessageBoxTitle_IrisXml {
            get {
                return ResourceManager.GetString("ImportQCReportToProject_MessageBoxTitle_IrisXml", resourceCulture);
            }
        }

        public static string ImportQCReportToProject_MessageBoxTitle_QScan {
            get {
                return ResourceManager.GetString("ImportQCReportToProject_MessageBoxTitle_QScan", resourceCulture);
            }
        }

        public static string ImportQCReportToProject_MessageBoxTitle_TelestreamCloud {
            get {
                return ResourceManager.GetString("ImportQCReportToProject_MessageBoxTitle_TelestreamCloud", resourceCulture);
            }
        }

        public static string ImportQCReportToProject_MessageBoxTitle_Obrero {
            get {
                return ResourceManager.GetString("ImportQCReportToProject_MessageBoxTitle_Obrero", resourceCulture);
            }
        }

        public static string ImportQCReportToProject_MessageBoxTitle_Quamero {
            get {
                return ResourceManager.GetString("ImportQCReportToProject_MessageBoxTitle_Quamero", resourceCulture);
            }
        }

        public static string ImportQCReportToProject_PleaseOpenAProjectToImport_MessageBoxContent {
            get {
                return ResourceManager.GetString("ImportQCReportToProject_PleaseOpenAProjectToImport_MessageBoxContent", resourceCulture);
            }
        }

        public static string ImportQCReportToProject_PleaseOpenFileFirst_MessageBoxContent {
            get {
                return ResourceManager.GetString("ImportQCReportToProject_PleaseOpenFileFirst_MessageBoxContent", resourceCulture);
            }
        }

        public static string ImportQCReportToProject_PleaseSignInAndOpenAProjectToImport_MessageBoxContent {
            get {
                return ResourceManager.GetString("ImportQCReportToProject_PleaseSignInAndOpenAProjectToImport_MessageBoxContent", resourceCulture);
            }
        }

        public static string ImportSegmentDataType {
            get {
                return ResourceManager.GetString("ImportSegmentDataType", resourceCulture);
            }
        }

        public static string ImportSettings {
            get {
                return ResourceManager.GetString("ImportSettings", resourceCulture);
            }
        }

        public static string ImportQuameroer {
            get {
                return ResourceManager.GetString("ImportQuameroer", resourceCulture);
            }
        }

        public static string InactivityMessage {
            get {
                return ResourceManager.GetString("InactivityMessage", resourceCulture);
            }
        }

        public static string IncorrectDBVersion {
            get {
                return ResourceManager.GetString("IncorrectDBVersion", resourceCulture);
            }
        }

        public static string InputLoudnessMeasurementConfig_Add_WindowTitle {
            get {
                return ResourceManager.GetString("InputLoudnessMeasurementConfig_Add_WindowTitle", resourceCulture);
            }
        }

        public static string InputLoudnessMeasurementConfig_Edit_WindowTitle {
            get {
                return ResourceManager.GetString("InputLoudnessMeasurementConfig_Edit_WindowTitle", resourceCulture);
            }
        }

        public static string InputLoudnessMeasurementConfig_WindowTitle {
            get {
                return ResourceManager.GetString("InputLoudnessMeasurementConfig_WindowTitle", resourceCulture);
            }
        }

        public static string InTimeIsLaterThanOutTime {
            get {
                return ResourceManager.GetString("InTimeIsLaterThanOutTime", resourceCulture);
            }
        }

        public static string InTimeIsLessThanPrevLineOutTime {
            get {
                return ResourceManager.GetString("InTimeIsLessThanPrevLineOutTime", resourceCulture);
            }
        }

        public static string INVALID_CUSTOMER_ID {
            get {
                return ResourceManager.GetString("INVALID_CUSTOMER_ID", resourceCulture);
            }
        }

        public static string InvalidCustomerID {
            get {
                return ResourceManager.GetString("InvalidCustomerID", resourceCulture);
            }
        }

        public static string InvalidDBSettingsFile {
            get {
                return ResourceManager.GetString("InvalidDBSettingsFile", resourceCulture);
            }
        }

        public static string InvalidDuration {
            get {
                return ResourceManager.GetString("InvalidDuration", resourceCulture);
            }
        }

        public static string InvalidEmail {
            get {
                return ResourceManager.GetString("InvalidEmail", resourceCulture);
            }
        }

        public static string InvalidEmailOTP {
            get {
                return ResourceManager.GetString("InvalidEmailOTP", resourceCulture);
            }
        }

        public static string InvalidFormatFrame {
            get {
                return ResourceManager.GetString("InvalidFormatFrame", resourceCulture);
            }
        }

        public static string InvalidFormatTimecode {
            get {
                return ResourceManager.GetString("InvalidFormatTimecode", resourceCulture);
            }
        }

        public static string InvalidFTPPath {
            get {
                return ResourceManager.GetString("InvalidFTPPath", resourceCulture);
            }
        }

        public static string InvalidGroupLicense {
            get {
                return ResourceManager.GetString("InvalidGroupLicense", resourceCulture);
            }
        }

        public static string InvalidGroupLicense_MediaMatch {
            get {
                return ResourceManager.GetString("InvalidGroupLicense_MediaMatch", resourceCulture);
            }
        }

        public static string InvalidPageNumber {
            get {
                return ResourceManager.GetString("InvalidPageNumber", resourceCulture);
            }
        }

        public static string InvalidProjectXML {
            get {
                return ResourceManager.GetString("InvalidProjectXML", resourceCulture);
            }
        }

        public static string InvalidServerLicenseSwitchToTrial {
            get {
                return ResourceManager.GetString("InvalidServerLicenseSwitchToTrial", resourceCulture);
            }
        }

        public static string InvalidSubtitleFormat {
            get {
                return ResourceManager.GetString("InvalidSubtitleFormat", resourceCulture);
            }
        }

        public static string InvalidThumbnail {
            get {
                return ResourceManager.GetString("InvalidThumbnail", resourceCulture);
            }
        }

        public static string InvalidTime {
            get {
                return ResourceManager.GetString("InvalidTime", resourceCulture);
            }
        }

        public static string InvalidTimecode {
            get {
                return ResourceManager.GetString("InvalidTimecode", resourceCulture);
            }
        }

        public static string InvalidTimingAtLine {
            get {
                return ResourceManager.GetString("InvalidTimingAtLine", resourceCulture);
            }
        }

        public static string InvalidUserLicense {
            get {
                return ResourceManager.GetString("InvalidUserLicense", resourceCulture);
            }
        }

        public static string InvalidUserLicense_MediaMatch {
            get {
                return ResourceManager.GetString("InvalidUserLicense_MediaMatch", resourceCulture);
            }
        }

        public static string IrisAccountWithThatEmailExists {
            get {
                return ResourceManager.GetString("IrisAccountWithThatEmailExists", resourceCulture);
            }
        }

        public static string IrisDatabaseAction_NetworkError {
            get {
                return ResourceManager.GetString("IrisDatabaseAction_NetworkError", resourceCulture);
            }
        }

        public static string IrisDatabaseAction_NotLogin {
            get {
                return ResourceManager.GetString("IrisDatabaseAction_NotLogin", resourceCulture);
            }
        }

        public static string IrisDatabaseAction_NotLoginGroup {
            get {
                return ResourceManager.GetString("IrisDatabaseAction_NotLoginGroup", resourceCulture);
            }
        }

        public static string LanguageCode {
            get {
                return ResourceManager.GetString("LanguageCode", resourceCulture);
            }
        }

        public static string LDAPConnectionFail {
            get {
                return ResourceManager.GetString("LDAPConnectionFail", resourceCulture);
            }
        }

        public static string LDAPConnectionSuccess {
            get {
                return ResourceManager.GetString("LDAPConnectionSuccess", resourceCulture);
            }
        }
    }
}
