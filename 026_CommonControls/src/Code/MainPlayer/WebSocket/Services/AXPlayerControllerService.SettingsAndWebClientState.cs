/*
 * Part of the player controller service that answers requests by wrapping each piece of work in
 * the class's TaskRun or TaskRunInMainUIThread helpers and awaiting the task they return. The work
 * falls into a few groups: loudness graph series toggling, options and package reader settings,
 * Dolby Vision display, frame offsets and output mode, persisted web client window and favourites
 * state, asset metadata templates, and project QC data. These methods share the class's
 * wampHostManager, axPlayerController and openFileManager fields. Web client setters share one
 * order: get or create the settingsForWebClient object, change one field, then call
 * SaveIrisSettings.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.WebSocket.Options;
using CommonControls.resources;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CommonControls.Code.MainPlayer.WebSocket.Services
{
    public partial class AXPlayerControllerService : IAXPlayerControllerService
    {
        public async Task ToggleLoudnessGraph(string name)
        {
            await TaskRun(
                () =>
                {
                    // The settings come from a shared singleton, so toggling a series here changes
                    // the same config objects other code reads. A null settings object, monitor or
                    // series list makes the call a no-op.
                    var settings = ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data;
                    if (settings != null && settings.loudnessMonitor != null && settings.loudnessMonitor.seriesConfigs != null)
                    {
                        bool bFound = false;
                        // The loop stops at the first config whose FieldName equals name, so only
                        // that one is toggled and any later duplicates are left alone. If no
                        // FieldName matches, nothing changes.
                        for (int i = 0; !bFound && i < settings.loudnessMonitor.seriesConfigs.Count; i++)
                        {
                            var config = settings.loudnessMonitor.seriesConfigs[i];
                            if (config.FieldName == name)
                            {
                                bFound = true;
                                // BeginInvoke only queues the flip on the UI dispatcher and
                                // returns at once, so the awaited task can finish before
                                // IsSelected actually changes. Because config is declared inside
                                // the loop, the lambda captures this match rather than a shared
                                // variable.
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    config.IsSelected = !config.IsSelected;
                                }));
                            }
                        }
                    }
                });
        }

        public async Task<string> GetSettingsInJsonForOptions()
        {
            return await TaskRun(
                null,
                () =>
                {
                    // Pure pass-through: the JSON text is whatever the helper produces.
                    return OptionsForIrisAnywhereHelper.GetSettingsInJsonForOptions();
                });
        }

        public async Task<OptionsForIrisAnywhereHelper.SetOptionsFromSettingsInJsonResult> SetOptionsFromSettingsInJson(string dataInJson, string packageReaderSettingsInJson, string shortcutKeysMappingsInJson)
        {
            return await TaskRun(
                null,
                () =>
                {
                    // The helper also gets wampHostManager. The options JSON, package reader
                    // settings JSON and shortcut key mappings JSON travel as three separate
                    // strings.
                    return OptionsForIrisAnywhereHelper.SetOptionsFromSettingsInJson(wampHostManager, dataInJson, packageReaderSettingsInJson, shortcutKeysMappingsInJson);
                });
        }

        public async Task<PackageReader.Data.Settings> GetPackageReaderSettings()
        {
            return await TaskRun(
                null,
                () =>
                {
                    return OptionsForIrisAnywhereHelper.GetPackageReaderSettings();
                });
        }

        public async Task SetHDRApplyMode(AXPlayerWrapper.HDRMode mode)
        {
            await TaskRunInMainUIThread(
                () =>
                {
                    // The mode goes straight to the HDR command. Nothing here checks whether the
                    // player has HDR content.
                    Commands.HDR.DoSetHDRSimulateionMode(mode);
                });
        }

        public async Task SetDolbyVisionSelectedTargetDisplay(int ID)
        {
            await TaskRun(
                () =>
                {
                    // The three guards walk the metadata chain one level at a time, so a missing
                    // piece at any level ends the call quietly instead of throwing.
                    if (this.axPlayerController.assetMetadata == null)
                        return;

                    if (this.axPlayerController.assetMetadata.dolby == null)
                        return;

                    if (this.axPlayerController.assetMetadata.dolby.dolbyVision == null)
                        return;

                    // Dispatcher.Invoke runs the lookup and the SetTargetDisplay call on the UI
                    // thread and blocks this worker until they finish. The try/catch discards any
                    // exception, such as a null TargetDisplays list, so the task still completes
                    // normally.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            // The first display with a matching ID wins. An ID with no match
                            // leaves the current target display as it is.
                            var targetDisplay = this.axPlayerController.assetMetadata.dolby.dolbyVision.TargetDisplays.FirstOrDefault(td => td.ID == ID);
                            if (targetDisplay == null)
                                return;

                            // When dolbyVisionMgr is null the ?. skips the call, so the lookup has
                            // no effect.
                            this.axPlayerController.dolbyVisionMgr?.SetTargetDisplay(targetDisplay);
                        }
                        catch (Exception) { }
                    });
                });
        }

        public async Task SetDolbyVisionStreamSelectedOutputMode(AXPlayerWrapper.DolbyVisionStreamOutputMode outputMode)
        {
            await TaskRunInMainUIThread(
                () =>
                {
                    // Dispatcher.Invoke runs SetOutputMode synchronously on the UI thread. If
                    // dolbyVisionStreamMgr is null, the resulting exception is caught and dropped,
                    // so the caller cannot tell a failed set from a successful one.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            this.axPlayerController.dolbyVisionStreamMgr.SetOutputMode(outputMode);
                        }
                        catch (Exception) { }
                    });
                });
        }

        /// <summary>
        /// With no argument the offset falls back to the data's FirstShotFrameOffset. For example,
        /// value null and FirstShotFrameOffset 24 gives AdjustedFrameOffset 24, while value 10
        /// gives 10 whatever the first shot offset is.
        /// </summary>
        public async Task SetDolbyVisionDataAdjustedFrameOffset(long? value = null)
        {
            await TaskRun(
                () =>
                {
                    if (this.axPlayerController.assetMetadata == null)
                        return;

                    if (this.axPlayerController.assetMetadata.dolby == null)
                        return;

                    if (this.axPlayerController.assetMetadata.dolby.dolbyVision == null)
                        return;

                    DolbyVision.Data.DolbyVisionData dolbyVision = this.axPlayerController.assetMetadata.dolby.dolbyVision;
                    if (value == null)
                        value = dolbyVision.FirstShotFrameOffset;
                    // When both the argument and FirstShotFrameOffset are null,
                    // AdjustedFrameOffset keeps its previous value instead of being cleared.
                    if (value == null)
                        return;

                    dolbyVision.AdjustedFrameOffset = value.Value;
                });
        }

        public async Task SetDolbyVisionDataConvertForNotMatchFrameRate()
        {
            await TaskRun(
                () =>
                {
                    if (this.axPlayerController.assetMetadata == null)
                        return;

                    if (this.axPlayerController.assetMetadata.dolby == null)
                        return;

                    if (this.axPlayerController.assetMetadata.dolby.dolbyVision == null)
                        return;

                    List<DolbyVision.Data.DolbyVisionEachData>? dolbyVisionEachDatas = this.axPlayerController.assetMetadata.dolby.dolbyVision.DolbyVisionEachDatas;
                    // A null or empty per-entry list ends the call before anything is flagged or
                    // reapplied.
                    if (dolbyVisionEachDatas.IsNullOrEmpty())
                        return;

                    // Every entry gets ConvertForNotMatchFrameRate set to true, and nothing here
                    // ever sets it back to false. The flags are set before ApplyTargetDisplay
                    // runs, so that call sees all entries already marked.
                    dolbyVisionEachDatas.ForEach(d => { d.ConvertForNotMatchFrameRate = true; });
                    this.axPlayerController.dolbyVisionMgr?.ApplyTargetDisplay();
                });
        }

        /// <summary>
        /// Unlike SetDolbyVisionDataAdjustedFrameOffset, the offset here is required and has no
        /// fallback. It is still dropped quietly when any part of the metadata chain is missing.
        /// </summary>
        public async Task SetDolbyVisionAdjustedFrameOffset(long offset)
        {
            await TaskRun(
                () =>
                {
                    if (this.axPlayerController.assetMetadata != null &&
                        this.axPlayerController.assetMetadata.dolby != null &&
                        this.axPlayerController.assetMetadata.dolby.dolbyVision != null)
                    {
                        this.axPlayerController.assetMetadata.dolby.dolbyVision.AdjustedFrameOffset = offset;
                    }
                });
        }

        public async Task SaveRecentFiles(List<string> files)
        {
            await TaskRun(
                () =>
                {
                    // Without a settings manager there is nowhere to store the list, so the call
                    // does nothing.
                    if (wampHostManager.irisAppSettingsManager == null)
                        return;

                    var client = wampHostManager.irisAppSettingsManager.settingsForWebClient;
                    // The web client settings object is created on first use and attached to the
                    // manager, so later calls find it. This repeats GetSettingsForClient inline.
                    if (client == null)
                    {
                        client = new IrisAppSettings.Data.SettingsForIrisAnywhereWebClient();
                        wampHostManager.irisAppSettingsManager.settingsForWebClient = client;
                    }

                    // The list is stored before saving, so if SaveIrisSettings throws, the new
                    // recent files stay in memory without being written.
                    client.RecentFiles = files;

                    try
                    {
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                    }
                    catch (Exception) { }
                });
        }

        /// <summary>
        /// Shared lookup for the web client setters. It returns null only when
        /// irisAppSettingsManager is missing, and otherwise lazily creates and attaches
        /// settingsForWebClient so callers can change it directly. It does not go through TaskRun
        /// itself; callers invoke it inside their own task lambdas.
        /// </summary>
        IrisAppSettings.Data.SettingsForIrisAnywhereWebClient? GetSettingsForClient()
        {
            if (wampHostManager.irisAppSettingsManager == null)
                return null;

            var client = wampHostManager.irisAppSettingsManager.settingsForWebClient;
            if (client == null)
            {
                client = new IrisAppSettings.Data.SettingsForIrisAnywhereWebClient();
                wampHostManager.irisAppSettingsManager.settingsForWebClient = client;
            }

            return client;
        }

        public async Task<IrisAppSettings.Data.FavouriteFoldersStatus> WebClientAddFolderToFavourites(string folder)
        {
            return await TaskRun(
                null,
                () =>
                {
                    var result = new IrisAppSettings.Data.FavouriteFoldersStatus();

                    // A null client can only mean the settings manager is missing, which is
                    // reported with the generic localized error.
                    var client = GetSettingsForClient();
                    if (client == null)
                    {
                        result.success = false;
                        result.errorMessage = Strings.FailedToAddToFavouritesUnknownError;
                        return result;
                    }

                    try
                    {
                        // The client's own status replaces the blank result. Save runs whatever
                        // that status reports, so a refused add is still followed by a save.
                        result = client.AddToFavourites(folder);
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                        return result;
                    }
                    catch (Exception ex)
                    {
                        result.success = false;
                        result.errorMessage = ex.Message;
                        return result;
                    }
                });
        }

        public async Task<IrisAppSettings.Data.FavouriteFoldersStatus> WebClientDeleteFolderFromFavourites(string folder)
        {
            return await TaskRun(
                null,
                () =>
                {
                    var result = new IrisAppSettings.Data.FavouriteFoldersStatus();

                    // Same flow as adding: the missing-manager case uses its own localized delete
                    // error.
                    var client = GetSettingsForClient();
                    if (client == null)
                    {
                        result.success = false;
                        result.errorMessage = Strings.FailedToDeleteFromFavouritesUnknownError;
                        return result;
                    }

                    try
                    {
                        // Single-folder overload of DeleteFromFavourites. Save follows whether or
                        // not the status reports success.
                        result = client.DeleteFromFavourites(folder);
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                        return result;
                    }
                    catch (Exception ex)
                    {
                        result.success = false;
                        result.errorMessage = ex.Message;
                        return result;
                    }
                });
        }

        public async Task<IrisAppSettings.Data.FavouriteFoldersStatus> WebClientDeleteFoldersFromFavourites(List<string> folders)
        {
            return await TaskRun(
                null,
                () =>
                {
                    var result = new IrisAppSettings.Data.FavouriteFoldersStatus();

                    // Batch form of the delete. It reports the same unknown-error string as the
                    // single-folder delete when the manager is missing.
                    var client = GetSettingsForClient();
                    if (client == null)
                    {
                        result.success = false;
                        result.errorMessage = Strings.FailedToDeleteFromFavouritesUnknownError;
                        return result;
                    }

                    try
                    {
                        // The whole list goes to the list overload in one call, so a single status
                        // covers all folders. There is no per-folder result here.
                        result = client.DeleteFromFavourites(folders);
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                        return result;
                    }
                    catch (Exception ex)
                    {
                        result.success = false;
                        result.errorMessage = ex.Message;
                        return result;
                    }
                });
        }

        /// <summary>
        /// Template for all the save-state methods below: skip when no settings manager exists, set
        /// one field, then save. Save exceptions are swallowed, so the in-memory value stays
        /// changed even when writing it out fails.
        /// </summary>
        public async Task WebClientGridViewSaveState(bool bGridView)
        {
            await TaskRun(
                () =>
                {
                    var client = GetSettingsForClient();
                    if (client == null)
                        return;

                    client.FMGridView = bGridView;

                    try
                    {
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                    }
                    catch (Exception) { }
                });
        }

        public async Task WebClientProjectViewerSaveState(string json)
        {
            await TaskRun(
                () =>
                {
                    var client = GetSettingsForClient();
                    if (client == null)
                        return;

                    // The window state JSON is stored as received. Nothing in this method parses
                    // or checks it.
                    client.ProjectViewerToolWindowInJson = json;

                    try
                    {
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                    }
                    catch (Exception) { }
                });
        }

        public async Task WebClientLiveCaptionsTerminalViewerSaveState(string json)
        {
            await TaskRun(
                () =>
                {
                    var client = GetSettingsForClient();
                    if (client == null)
                        return;

                    // Same store-then-save flow for the live captions terminal viewer window.
                    client.LiveCaptionsTerminalViewerToolWindowInJson = json;

                    try
                    {
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                    }
                    catch (Exception) { }
                });
        }

        public async Task WebClientTimelineSaveState(string json)
        {
            await TaskRun(
                () =>
                {
                    var client = GetSettingsForClient();
                    if (client == null)
                        return;

                    // Same store-then-save flow for the timeline window JSON.
                    client.TimelineToolWindowInJson = json;

                    try
                    {
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                    }
                    catch (Exception) { }
                });
        }

        public async Task WebClientAssetMetadataSaveState(string json)
        {
            await TaskRun(
                () =>
                {
                    var client = GetSettingsForClient();
                    if (client == null)
                        return;

                    // Same store-then-save flow for the asset metadata window JSON.
                    client.AssetMetadataToolWindowInJson = json;

                    try
                    {
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                    }
                    catch (Exception) { }
                });
        }

        public async Task WebClientAudioWaveformsSaveState(string json)
        {
            await TaskRun(
                () =>
                {
                    var client = GetSettingsForClient();
                    if (client == null)
                        return;

                    // Same store-then-save flow for the audio waveforms window JSON.
                    client.AudioWaveformsToolWindowInJson = json;

                    try
                    {
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                    }
                    catch (Exception) { }
                });
        }

        public async Task WebClientDocumentViewerSaveState(string json)
        {
            await TaskRun(
                () =>
                {
                    var client = GetSettingsForClient();
                    if (client == null)
                        return;

                    // Same store-then-save flow for the document viewer JSON.
                    client.DocumentViewerInJson = json;

                    try
                    {
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                    }
                    catch (Exception) { }
                });
        }

        public async Task WebClientCurioSaveStateItemId(string itemId)
        {
            await TaskRun(
                () =>
                {
                    var client = GetSettingsForClient();
                    if (client == null)
                        return;

                    // The Curio sub-object is created on first use. ItemId and SearchParamsInJson
                    // live on the same object, so saving one keeps the other's stored value.
                    if (client.Curio == null)
                        client.Curio = new IrisAppSettings.Data.SettingsForIrisAnywhereWebClient.CurioInfo();

                    client.Curio.ItemId = itemId;

                    try
                    {
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                    }
                    catch (Exception) { }
                });
        }

        public async Task WebClientCurioSaveStateSearchParams(string searchParamsInJson)
        {
            await TaskRun(
                () =>
                {
                    var client = GetSettingsForClient();
                    if (client == null)
                        return;

                    // Same lazy creation as the item id setter, so either Curio setter may be
                    // called first.
                    if (client.Curio == null)
                        client.Curio = new IrisAppSettings.Data.SettingsForIrisAnywhereWebClient.CurioInfo();

                    client.Curio.SearchParamsInJson = searchParamsInJson;

                    try
                    {
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                    }
                    catch (Exception) { }
                });
        }

        public async Task WebClientSubtitleViewerSaveState(string json)
        {
            await TaskRun(
                () =>
                {
                    var client = GetSettingsForClient();
                    if (client == null)
                        return;

                    // Same store-then-save flow for the subtitle viewer JSON.
                    client.SubtitleViewerInJson = json;

                    try
                    {
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                    }
                    catch (Exception) { }
                });
        }

        public async Task WebClientAnnotationsViewerSaveState(string json)
        {
            await TaskRun(
                () =>
                {
                    var client = GetSettingsForClient();
                    if (client == null)
                        return;

                    // Same store-then-save flow for the annotations viewer window JSON.
                    client.AnnotationsViewerToolWindowInJson = json;

                    try
                    {
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                    }
                    catch (Exception) { }
                });
        }

        public async Task WebClientGeneralMessagesViewerSaveState(string json)
        {
            await TaskRun(
                () =>
                {
                    var client = GetSettingsForClient();
                    if (client == null)
                        return;

                    // Same store-then-save flow for the general messages viewer window JSON.
                    client.GeneralMessagesViewerToolWindowInJson = json;

                    try
                    {
                        wampHostManager.irisAppSettingsManager.SaveIrisSettings();
                    }
                    catch (Exception) { }
                });
        }

        public async Task PackageReaderQuit()
        {
            await TaskRun(
                () =>
                {
                    // Forwards to openFileManager. No result or error is returned to the caller.
                    openFileManager.PackageReaderQuit();
                });
        }

        public async Task AssetMetadataSetSelectedTemplateById(int? id)
        {
            await TaskRun(
                () =>
                {
                    // Template selection lives on a shared ValidationManager singleton, so this
                    // changes the current template for every user of that manager.
                    var m = Singleton<AssetMetadataValidations.ValidationManager>.Instance;
                    // A null id is the only way to clear the selection.
                    if (id == null)
                    {
                        m.currentTemplate = null;
                        return;
                    }

                    // An empty or null template list leaves the current template as it was.
                    if (m.templateList.IsNullOrEmpty())
                        return;

                    // OfType skips templates that are not OnlineTemplate, and a null onlineData
                    // compares unequal to id. For example, id 7 with a local template and an
                    // online template whose id is 7 selects the online one.
                    var onlineTemplate = m.templateList.OfType<AssetMetadataValidations.OnlineTemplate>().FirstOrDefault(t => t.onlineData?.id == id);
                    // When nothing matches, the previous template stays selected instead of being
                    // cleared.
                    if (onlineTemplate != null)
                        m.currentTemplate = onlineTemplate;
                });
        }

        public async Task<AssetMetadataValidationForIrisCloudHelper.TemplateSaveResult> AssetMetadataSaveTemplate(string templateInJson)
        {
            return await TaskRun(
                null,
                () =>
                {
                    // The template methods from here on are thin wrappers: each helper call runs
                    // inside TaskRun, and its result object is returned to the caller unchanged.
                    return AssetMetadataValidationForIrisCloudHelper.SaveTemplate(templateInJson);
                });
        }

        public async Task<AssetMetadataValidationForIrisCloudHelper.AddNewTemplateResult> AssetMetadataAddNewTemplate()
        {
            return await TaskRun(
                null,
                () =>
                {
                    // Creating a new template takes no arguments, so anything it needs must come
                    // from the helper's own state.
                    return AssetMetadataValidationForIrisCloudHelper.AddNewTemplate();
                });
        }

        public async Task<AssetMetadataValidationForIrisCloudHelper.RemoveTemplateResult> AssetMetadataRemoveTemplate(int id)
        {
            return await TaskRun(
                null,
                () =>
                {
                    // Removal is by numeric id, the same key type that
                    // AssetMetadataSetSelectedTemplateById matches against.
                    return AssetMetadataValidationForIrisCloudHelper.RemoveTemplate(id);
                });
        }

        public async Task<AssetMetadataValidationForIrisCloudHelper.ImportTemplateResult> AssetMetadataImportTemplate(string description, string fileContent)
        {
            return await TaskRun(
                null,
                () =>
                {
                    // Import takes the file content as a string along with a description.
                    return AssetMetadataValidationForIrisCloudHelper.ImportTemplate(description, fileContent);
                });
        }

        public async Task<AssetMetadataValidationForIrisCloudHelper.ExportTemplateResult> AssetMetadataExportTemplate(int id)
        {
            return await TaskRun(
                null,
                () =>
                {
                    return AssetMetadataValidationForIrisCloudHelper.ExportTemplate(id);
                });
        }

        public async Task<AssetMetadataValidationForIrisCloudHelper.SaveCurrentMetadataAsNewTemplateResult> AssetMetadataSaveCurrentMetadataAsNewTemplate(string description)
        {
            return await TaskRun(
                null,
                () =>
                {
                    // Builds a template from whatever metadata is current at that moment, under
                    // the given description.
                    return AssetMetadataValidationForIrisCloudHelper.SaveCurrentMetadataAsNewTemplate(description);
                });
        }

        public async Task<AnnotationProject.ProjectsManager.Project_SaveQCResult_Result> Project_SaveQCResult(string qcResult)
        {
            return await TaskRun(
                null,
                () =>
                {
                    // The QC result string is handed to the annotation project manager's project
                    // manager. Its result type reports the outcome.
                    return wampHostManager.annotationProjectManager.projectManager.SaveProjectQCResult(qcResult);
                });
        }

        public async Task<AnnotationProject.ProjectsManager.Project_LoadQCResult_Result> Project_LoadQCResult()
        {
            return await TaskRun(
                null,
                () =>
                {
                    // Loading is the counterpart of Project_SaveQCResult and goes through the same
                    // project manager.
                    return wampHostManager.annotationProjectManager.projectManager.LoadProjectQCResult();
                });
        }

        public async Task<string> Project_QCResult_GetStateJSON()
        {
            // GetStateJSON is called while the argument list is evaluated, on the caller's thread
            // and before TaskRun is entered. The lambda-based methods, by contrast, defer their
            // work to TaskRun. TaskRun receives whatever GetStateJSON returns.
            return await TaskRun<string>(null, Controls.MainPlayer.QCResult.QCResultDialog.QcResultInterface.GetStateJSON(axPlayerController, wampHostManager.annotationProjectManager));
        }

        public async Task<WebSocket.Project.QCReport.QCReportManager.GenerateQCReport_Result> Project_GenerateQCReport(WebSocket.Project.QCReport.QCReportManager.GenerateQCReport_Param param)
        {
            return await TaskRun(
                null,
                () =>
                {
                    // Report generation is passed to wampHostManager's qcReportManager along with
                    // its parameter object.
                    return wampHostManager.qcReportManager.GenerateQCReport(param);
                });
        }

        public async Task<WebSocket.Project.Notification.NotificationManager.SendNotificationForQCReport_Result> Project_SendNotificationForQCReport(WebSocket.Project.Notification.NotificationManager.SendNotificationForQCReport_Param param)
        {
            // As in Project_QCResult_GetStateJSON, SendNotificationForQCReport is called while the
            // argument is evaluated, before TaskRun is entered, rather than inside a lambda.
            return await TaskRun(
                null,
                wampHostManager.notificationManager.SendNotificationForQCReport(param));
        }

        public async Task SetAnnotationsType(MainPlayer.Data.Annotation.ANNOTATION_TYPE type)
        {
            await TaskRunInMainUIThread(
                () =>
                {
                    // The annotation type is written straight onto the player controller's
                    // annotations object.
                    this.axPlayerController.annotations.annotationType = type;
                });
        }

        public async Task<MainPlayer.Data.Annotation.ANNOTATION_TYPE?> GetAnnotationsType()
        {
            return await TaskRunInMainUIThread<MainPlayer.Data.Annotation.ANNOTATION_TYPE?>(null,
                () =>
                {
                    // Reads the same field that SetAnnotationsType writes. The return type is
                    // nullable.
                    return this.axPlayerController.annotations.annotationType;
                });
        }
    }
}
