/*
 * Forwards remote calls about annotation projects, annotations and their message threads,
 * data-detection XML import and export, account details, DCP certificates and KDMs, logs, captions
 * code pages and video toolbar and waveform settings to the player controller and host manager
 * objects this class holds. Each method wraps its work in TaskRun or TaskRunInMainUIThread,
 * passing null or false as the first argument for methods that return a result. Work on the shared
 * annotations object runs on the main UI thread in one of two ways: through TaskRunInMainUIThread,
 * or through a blocking Dispatcher.Invoke inside TaskRun. The logged-in user and the current
 * project ID live on that annotations object. Most message calls do nothing, or return null or
 * false, when no user is logged in.
 */
using CaptionsDecoderLibrary;
using CommonControls.Code.DCP.Encryption;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AnnotationsXML;
using CommonControls.Code.MainPlayer.WebSocket;
using CommonControls.Code.MainPlayer.WebSocket.Account;
using CommonControls.Code.MainPlayer.WebSocket.AssetsErrors;
using CommonControls.resources;
using IrisDB;
using static IXVELIO.Util.Logger;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;

namespace CommonControls.Code.MainPlayer.WebSocket.Services
{
using Annotations = CommonControls.Code.MainPlayer.Data.Annotations;
    public partial class AXPlayerControllerService : IAXPlayerControllerService
    {
        /// <summary>
        /// Runs on the TaskRun helper rather than the UI thread and returns whatever GetIAProject
        /// gives for the ID.
        /// </summary>
        public async Task<IAProjectResult> GetProject(int iProjectID)
        {
            return await this.TaskRun(null, () => axPlayerController.annotations.GetIAProject(iProjectID));
        }

        /// <summary>
        /// The lookup needs a logged-in user, because the user's ID is passed with the name. With
        /// no user logged in the result is false and no lookup is made.
        /// </summary>
        public async Task<bool> ProjectNameExists(string sProjectName)
        {
            bool bExists = await TaskRunInMainUIThread(false, () =>
            {
                var user = axPlayerController.annotations.loggedInUser;

                if (user != null)
                {
                    return axPlayerController.annotations.ProjectNameExists(user.ID, sProjectName);
                }

                return false;
            });

            return bExists;
        }

        /// <summary>
        /// Closes the current project on the main UI thread and returns nothing.
        /// </summary>
        public async Task CloseProject()
        {
            await TaskRunInMainUIThread(() => axPlayerController.annotations.CloseIAProject());
        }

        /// <summary>
        /// Steps run in a fixed order on the main UI thread: optional membership step, close the
        /// current project, open the requested one, attach the Dolby Vision result, then optionally
        /// refresh thumbnails.
        /// </summary>
        public async Task<Annotations.OpenProjectResult> OpenIAProject(int iProjectNumber, bool bAddLoggedInUserToProjectMembers = false, bool forceRefreshAnnotationThumbnails = false)
        {
            return await TaskRunInMainUIThread(null, () =>
            {
                if (bAddLoggedInUserToProjectMembers)
                {
                    // Make sure logged in user is a member
                    axPlayerController.annotations.GetAssetPackagesForUser(axPlayerController.annotations.loggedInUser.ID, iProjectNumber);
                }

                // The current project is closed before the open call, so if opening then fails, no
                // project is left open rather than the previous one.
                axPlayerController.annotations.CloseIAProject();

                var result = axPlayerController.annotations.OpenProjectByID(iProjectNumber, false, true, true, false);

                if (result != null)
                {
                    // Attached whenever a result object comes back, even when its success flag is
                    // false. It is built from the controller's current asset metadata and frame
                    // rate at the moment of opening.
                    result.DolbyVisionDataAfterParsedResult = AXPlayerControllerService.DolbyVisionDataAfterParsedResult.Create(axPlayerController.assetMetadata, axPlayerController.FrameRate);
                }

                // Check to see if thumbnails need to be refreshed.
                if (forceRefreshAnnotationThumbnails && result != null && result.success)
                {
                    // Only reached when the caller asked for it and the open reported success, so
                    // a null or failed result never triggers a refresh of all thumbnails.
                    axPlayerController.annotations.ForceRefreshAllAnnotationThumbnails();
                }

                return result;
            });
        }

        /// <summary>
        /// Returns null when there is no annotations object or no logged-in user. Otherwise it
        /// reads general chat messages from the PostgreSQL database singleton for that user, name
        /// and the project ID currently held on annotations. It runs off the UI thread.
        /// </summary>
        public async Task<IAGeneralMessagesListByID> LoadMessageBoard()
        {
            return await this.TaskRun(null, () =>
            {
                IAGeneralMessagesListByID generalMessageBoard = null;
                
                if (axPlayerController.annotations != null && axPlayerController.annotations.loggedInUser != null)
                {
                    generalMessageBoard = axPlayerController.annotations.GetGeneralChatMessages(CommonControls.Code.MainPlayer.Database.cPostGresDatabase.Instance(), axPlayerController.annotations.loggedInUser.ID,
                        axPlayerController.annotations.loggedInUser.userName, null, axPlayerController.annotations.projectIDForIA);
                }

                return generalMessageBoard;
            });
        }

        /// <summary>
        /// Returns the annotations list together with its data detection types, as built by the
        /// annotations object.
        /// </summary>
        public async Task<AnnotationsListWithDataDetectionTypes> LoadAnnotations()
        {
            return await this.TaskRun(null, () => axPlayerController.annotations.GetAnnotationsListWithDataDetectionTypes());
        }

        /// <summary>
        /// Inserts annotations from the XML file, then replaces the grouped data detection types on
        /// annotations with a collection built from the result. If the result carries no grouped
        /// types, the stored grouping is set to null rather than kept.
        /// </summary>
        public async Task<LoadAnnotationsXMLResults> LoadDataDetectionAnnotationsFromXML(string filePath)
        {
            return await this.TaskRun(null, () =>
            {
                var loadAnnotationsXMLResults = axPlayerController.annotations.InsertAnnotationsByXMLFile(filePath);

                // For example, importing a file with grouped types and then one without leaves
                // groupedDataDetectionsTypes null after the second import.
                axPlayerController.annotations.groupedDataDetectionsTypes = loadAnnotationsXMLResults.groupedDataDetectionsTypes != null
                    ? DataDetectionTypes.SetAsCollection(loadAnnotationsXMLResults.groupedDataDetectionsTypes)
                    : null;

                return loadAnnotationsXMLResults;
            });
        }

        /// <summary>
        /// Same flow as the file-based import, but the XML comes in as a string and is handed to
        /// InsertAnnotationsByXMLString.
        /// </summary>
        public async Task<LoadAnnotationsXMLResults> LoadDataDetectionAnnotationsFromXMLString(string sXML)
        {
            return await this.TaskRun(null, () =>
            {
                var loadAnnotationsXMLResults = axPlayerController.annotations.InsertAnnotationsByXMLString(sXML);

                // Mirrors the file import: the grouping is replaced or cleared to match the string
                // just imported.
                axPlayerController.annotations.groupedDataDetectionsTypes = loadAnnotationsXMLResults.groupedDataDetectionsTypes != null
                    ? DataDetectionTypes.SetAsCollection(loadAnnotationsXMLResults.groupedDataDetectionsTypes)
                    : null;

                return loadAnnotationsXMLResults;
            });
        }

        /// <summary>
        /// Writes the XML for the given annotation IDs to a temporary file and reads it back. It
        /// then encodes the text as UTF-8, gzip-compresses it and returns it as Base64 in savedXML.
        /// When generation reports failure, savedXML is left unset and the generator's own result
        /// is returned.
        /// </summary>
        public async Task<IASaveAnnotationsXMLResults> SaveDataDetectionAnnotationsToXML(List<int> annotationIDs)
        {
            return await this.TaskRun(null, () =>
            {
                string tempFile = null;

                try
                {
                    // Path.GetTempFileName creates an empty file on disk and returns its path,
                    // which is why the finally block must delete it even when later steps throw.
                    tempFile = Path.GetTempFileName();

                    var saveAnnotationsXMLResults = axPlayerController.annotations.GenerateXMLFromAnnotations(tempFile, annotationIDs);
                    var saveAnnotationsXMLResult = new IASaveAnnotationsXMLResults { results = saveAnnotationsXMLResults };

                    if (saveAnnotationsXMLResults.success == true)
                    {
                        string savedXml = File.ReadAllText(tempFile);
                        var plainTextBytes = Encoding.UTF8.GetBytes(savedXml);
                    
                        string base64String = null;
                        using (MemoryStream outputStream = new MemoryStream())
                        {
                            // The inner using must end before ToArray is called. Disposing the
                            // GZipStream writes the last compressed block and the gzip footer, so
                            // reading the buffer earlier would give truncated data.
                            // MemoryStream.ToArray still works after the gzip stream closes it.
                            using (GZipStream gZipStream = new GZipStream(outputStream, CompressionMode.Compress))
                            {
                                gZipStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                            }
                            // Base64 turns every 3 bytes into 4 characters, so for example 3,000
                            // compressed bytes become a 4,000-character string.
                            base64String = Convert.ToBase64String(outputStream.ToArray());
                        }

                        saveAnnotationsXMLResult.savedXML = base64String;
                    }

                    return saveAnnotationsXMLResult;
                }
                catch (Exception e)
                {
                    // A fresh result is built because the exception may come before
                    // GenerateXMLFromAnnotations returns anything. The exception text is formatted
                    // into the localized ExportAnnotationFailed string.
                    var saveAnnotationsXMLResults = new SaveAnnotationsXMLResults();

                    saveAnnotationsXMLResults.success = false;
                    saveAnnotationsXMLResults.errorMessage = String.Format(Strings.ExportAnnotationFailed, e.Message);

                    var saveAnnotationsXMLResult = new IASaveAnnotationsXMLResults { results = saveAnnotationsXMLResults };

                    return saveAnnotationsXMLResult;
                }
                finally
                {
                    // tempFile is still null if GetTempFileName itself threw. The existence check
                    // and the inner catch keep cleanup from replacing the already chosen return
                    // value with an exception.
                    try
                    {
                        if (tempFile != null && File.Exists(tempFile))
                        {
                            File.Delete(tempFile);
                        }
                    }
                    catch (Exception)
                    {
                        // Don't worry if temp file fails to be removed.
                    }
                }
            });
        }

        /// <summary>
        /// Returns whatever DoesCurrentProjectContainSegmentData reports for the currently open
        /// project.
        /// </summary>
        public async Task<bool> GetIfCurrentProjectContainsSegmentData()
        {
            return await this.TaskRun(false, () => axPlayerController.annotations.DoesCurrentProjectContainSegmentData());
        }

        /// <summary>
        /// Returns the data detection annotations and their list in one object.
        /// </summary>
        public async Task<DataDetectionAnnotationsAndList> LoadDataDetections()
        {
            return await this.TaskRun(null, () => axPlayerController.annotations.GetDataDetectionAnnotationsAndList());
        }

        /// <summary>
        /// Creates the annotation on the main UI thread. It then raises the "annotations" property
        /// change and sets AnnotationListChanged, in that order, after the new annotation exists.
        /// </summary>
        public async Task AddIAAnnotation(Annotation.ANNOTATION_TYPE type)
        {
            await TaskRunInMainUIThread(() =>
            {
                axPlayerController.annotations.NewAnnotation(0, type, true);
                axPlayerController.annotations.OnPropertyChanged("annotations");
                axPlayerController.annotations.AnnotationListChanged = true;
            });
        }

        /// <summary>
        /// Captures thumbnail bytes first and then stores them against the annotation ID, both
        /// inside one UI-thread call, so the two steps run together in that order.
        /// </summary>
        public async Task UpdateIAAnnotationThumbnail(int annotationID)
        {
            await TaskRunInMainUIThread(
                () =>
                {
                    var imageBytes = axPlayerController.annotations.CaptureAnnotationThumbnailBytes(640, null);
                    
                    axPlayerController.annotations.UpdateAnnotationThumbnail(annotationID, imageBytes);
                }
            );
        }

        /// <summary>
        /// The null-conditional makes this a no-op when no annotations object exists.
        /// </summary>
        public async Task ForceRefreshIAAnnotationThumbnail(int iAnnotationID)
        {
            await TaskRunInMainUIThread(() => axPlayerController.annotations?.ForceRefreshAnnotationThumbnail(iAnnotationID));
        }

        /// <summary>
        /// Like the single refresh above, this does nothing when annotations is null.
        /// </summary>
        public async Task ForceRefreshIAAllAnnotationThumbnails()
        {
            await TaskRunInMainUIThread(() => axPlayerController.annotations?.ForceRefreshAllAnnotationThumbnails());
        }

        /// <summary>
        /// Creates a data detection annotation on the main UI thread and returns nothing.
        /// </summary>
        public async Task AddDataDetectionAnnotation()
        {
            await TaskRunInMainUIThread(() => axPlayerController.annotations.CreateDataDetectionAnnotation());
        }

        /// <summary>
        /// The incoming string becomes the only entry of the list and is not split. A caller
        /// passing several detections in one string therefore stores a single entry. Unlike the
        /// other annotation edits, this runs through TaskRun without the UI dispatcher.
        /// </summary>
        public async Task UpdateAnnotationDataDetection(int iAnnotationID, string dataDetections)
        {
            await TaskRun(() =>
            {
                var annotationsDataDetections = new Annotation.DataDetection()
                                                {
                                                    DataDetectionList =
                                                        new List<string>
                                                        {
                                                            dataDetections
                                                        }
                                                };


                axPlayerController.annotations.UpdateDataDetections(iAnnotationID, annotationsDataDetections);
            });
        }

        /// <summary>
        /// The user check runs on the task, and the delete itself is marshalled onto the UI
        /// dispatcher. Dispatcher.Invoke blocks until the delegate finishes, so result is set
        /// before it is returned. With no logged-in user the result is null.
        /// </summary>
        public async Task<DeleteMessageResult> DeleteAnnotationMessages(int iMessageID)
        {
            return await this.TaskRun(null, () =>
            {
                DeleteMessageResult result = null;

                if (axPlayerController.annotations != null && axPlayerController.annotations.loggedInUser != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        result = axPlayerController.annotations.DeleteMessage(iMessageID);
                    });
                }

                return result;
            });
        }

        /// <summary>
        /// Same pattern as the delete: the user is checked on the task, the edit runs synchronously
        /// on the dispatcher through UpdateMessageAndSetAsUnread, and null is returned with no
        /// logged-in user.
        /// </summary>
        public async Task<UpdateMessageResult> UpdateAnnotationMessages(int iMessageID, string sMessage)
        {
            return await this.TaskRun(null, () =>
            {
                UpdateMessageResult result = null;

                if (axPlayerController.annotations != null && axPlayerController.annotations.loggedInUser != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        result = axPlayerController.annotations.UpdateMessageAndSetAsUnread(iMessageID, sMessage);
                    });
                }

                return result;
            });
        }

        /// <summary>
        /// Loads nothing and returns nothing. It records a request object on annotations, holding
        /// the logged-in user's ID and name and the annotation ID, and makes that annotation the
        /// current tab. Both assignments happen together on the UI dispatcher.
        /// </summary>
        public async Task RequestAnnotationMessages(int iAnnotationID)
        {
            await TaskRun(() =>
            {
                if (axPlayerController.annotations != null && axPlayerController.annotations.loggedInUser != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        axPlayerController.annotations.messagesToLoad = new AnnotationMessagesToLoad
                                                                                 {
                                                                                     UserID = axPlayerController.annotations.loggedInUser.ID,
                                                                                     Sender = axPlayerController.annotations.loggedInUser.userName,
                                                                                     AnnotationID = iAnnotationID
                                                                                 };
                        axPlayerController.annotations.CurrentAnnotationTabID = iAnnotationID;
                    });
                }
            });
        }

        /// <summary>
        /// Records a general-messages request for the given project in the same way, with no tab
        /// change. It does nothing when no user is logged in.
        /// </summary>
        public async Task RequestGeneralMessages(int iProjectID)
        {
            await TaskRun(() =>
            {
                if (axPlayerController.annotations != null && axPlayerController.annotations.loggedInUser != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        axPlayerController.annotations.generalMessagesToLoad = new GeneralMessagesToLoad
                                                                                 {
                                                                                     UserID = axPlayerController.annotations.loggedInUser.ID,
                                                                                     Sender = axPlayerController.annotations.loggedInUser.userName,
                                                                                     ProjectID = iProjectID
                                                                                 };
                    });
                }
            });
        }

        /// <summary>
        /// Works like the annotation message request, but stores the request in
        /// dataDetectionsMessagesToLoad and sets dataDetectionID instead of the current tab ID.
        /// </summary>
        public async Task RequestDataDetectionMessages(int iAnnotationID)
        {
            await TaskRun(() =>
            {
                if (axPlayerController.annotations != null && axPlayerController.annotations.loggedInUser != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        axPlayerController.annotations.dataDetectionsMessagesToLoad = new AnnotationMessagesToLoad
                                                                                 {
                                                                                     UserID = axPlayerController.annotations.loggedInUser.ID,
                                                                                     Sender = axPlayerController.annotations.loggedInUser.userName,
                                                                                     AnnotationID = iAnnotationID
                                                                                 };
                        axPlayerController.annotations.dataDetectionID = iAnnotationID;
                    });
                }
            });
        }

        /// <summary>
        /// Changes only the in-memory application setting; this method does not save it.
        /// </summary>
        public async Task ToggleShowPriorityNumbers(bool bShow)
        {
            await TaskRun(() =>
            {
                AppSettingsManager.Instance.data.annotations.showPriorityNumbers = bShow;
            });
        }

        /// <summary>
        /// Clears the unread annotation messages by setting them to null, off the UI thread.
        /// Nothing happens if annotations is missing.
        /// </summary>
        public async Task ReadAnnotationMessages()
        {
            await TaskRun(() =>
            {
                if (axPlayerController.annotations != null)
                {
                    axPlayerController.annotations.UnreadAnnotationMessages = null;
                }
            });
        }

        /// <summary>
        /// Returns false when there is no user, when the insert throws, or when it returns no row.
        /// On success it reads the stored timestamp from column "ts" and the new message ID from
        /// column "mess_id". It then raises OnAddedAnnotationMessage on the task thread, not the
        /// dispatcher, before returning true.
        /// </summary>
        public async Task<bool> AddAnnotationMessage(int iAnnotationID, string sMessage)
        {
            return await this.TaskRun(false, () =>
            {
                if (axPlayerController.annotations != null && axPlayerController.annotations.loggedInUser != null)
                {
                    DataRow row = null;

                    try
                    {
                        row = axPlayerController.annotations.AddAnnotationMessage(iAnnotationID, sMessage, axPlayerController.annotations.loggedInUser.ID);
                    }
                    catch(Exception)
                    {
                        return false;
                    }
                    
                    if (row != null)
                    {
                        // The timestamp comes from the database row rather than the local clock,
                        // so the event carries the time the insert stored.
                        object timestampobj = row["ts"];

                        axPlayerController.annotations.OnAddedAnnotationMessage(new Annotations.AddedAnnotationMessageEventArgs
                        {
                            timeStamp = Convert.ToDateTime(timestampobj),
                            messageID = Convert.ToInt32(row["mess_id"]),
                            annotationID = iAnnotationID,
                            message = sMessage,
                            userID = axPlayerController.annotations.loggedInUser.ID
                        });

                        return true;
                    }
                }

                return false;
            });
        }

        /// <summary>
        /// Same insert-and-check flow as AddAnnotationMessage but with no event. true means only
        /// that a row came back.
        /// </summary>
        public async Task<bool> AddGeneralMessage(int iProjectID, string sMessage)
        {
            return await this.TaskRun(false, () =>
            {
                if (axPlayerController.annotations != null && axPlayerController.annotations.loggedInUser != null)
                {
                    DataRow row = null;

                    try
                    {
                        row = axPlayerController.annotations.AddGeneralMessage(iProjectID, sMessage, axPlayerController.annotations.loggedInUser.ID);
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    if (row != null)
                    {
                        return true;
                    }
                }

                return false;
            });
        }

        /// <summary>
        /// bReturnValue is written inside the dispatcher delegate and read after it. This works
        /// because Invoke is synchronous. Any exception from SetPriority is swallowed, leaving the
        /// result false, which is also returned when no user is logged in.
        /// </summary>
        public async Task<bool> SetAnnotationPiority(int iAnnotationID, int iPriority)
        {
            return await this.TaskRun(false, () =>
            {
                var bReturnValue = false;

                if (axPlayerController.annotations != null && axPlayerController.annotations.loggedInUser != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            axPlayerController.annotations.SetPriority(new AnnotationPriority
                                                                       {
                                                                           AnnotationID = iAnnotationID,
                                                                           Priority = iPriority
                                                                       });

                            bReturnValue = true;
                        }
                        catch (Exception)
                        {

                        }
                    });
                }

                return bReturnValue;
            });
        }

        /// <summary>
        /// Returns the success value UpdateEditedAnnotation reports for the edited annotation.
        /// </summary>
        public async Task<bool> UpdateAnnotationTimes(cPostGresDatabase.EditedAnnotation editedAnnotation)
        {
            return await this.TaskRun(false, () => axPlayerController.annotations.UpdateEditedAnnotation(editedAnnotation));
        }

        /// <summary>
        /// Account and DCP calls from here on forward to managers on wampHostManager without
        /// touching the UI thread, returning their results as they stand.
        /// </summary>
        public async Task<CommonControls.Code.MainPlayer.WebSocket.Account.AccountManager.AccountDetailsData> Account_GetAccountDetails()
        {
            return await this.TaskRun(null, () => wampHostManager.accountManager.GetAccountDetails());
        }

        public async Task<CommonControls.Code.MainPlayer.WebSocket.Account.AccountManager.Account_SaveAccountDetails_Result> Account_SaveAccountDetails(CommonControls.Code.MainPlayer.WebSocket.Account.AccountManager.Account_SaveAccountDetails_Param param)
        {
            return await this.TaskRun(null, () => wampHostManager.accountManager.SaveAccountDetails(param));
        }

        public async Task<CommonControls.Code.MainPlayer.WebSocket.DCPManager.Data.DCPManagerData> DCPManager_GetData()
        {
            return await this.TaskRun(null, () => wampHostManager.dcpManager.GetData());
        }

        /// <summary>
        /// Runs the certificate switch on the task and returns nothing to the caller.
        /// </summary>
        public async Task DCPManager_UseUniversalCertificate()
        {
            await TaskRun(() => wampHostManager.dcpManager.UseUniversalCertificate());
        }

        public async Task<CertificateManager.ExportPublicCertificate_Result> DCPManager_ExportPublicCertificate()
        {
            return await this.TaskRun(null, () => wampHostManager.dcpManager.ExportPublicCertificate());
        }

        public async Task<CertificateManager.ImportCertificate_Result> DCPManager_ImportCertificate(CertificateManager.ImportCertificateData param)
        {
            return await this.TaskRun(null, () => wampHostManager.dcpManager.ImportCertificate(param));
        }

        public async Task<KDMs.RemoveKDM_Result> DCPManager_RemoveKDM(string kdm_uuid)
        {
            return await this.TaskRun(null, () => wampHostManager.dcpManager.RemoveKDM(kdm_uuid));
        }

        /// <summary>
        /// overwrite defaults to false and is passed through unchanged with the KDM file.
        /// </summary>
        public async Task<KDMs.ImportKDM_Result> DCPManager_ImportKDM(string kdmFile, bool overwrite = false)
        {
            return await this.TaskRun(null, () => wampHostManager.dcpManager.ImportKDM(kdmFile, overwrite));
        }

        /// <summary>
        /// Resets the static last-activity timestamp and then saves the Iris settings. Any
        /// exception from either step is swallowed, so a failure here never reaches the caller, and
        /// a failed reset also skips the save.
        /// </summary>
        private void OnRpcCallReceived()
        {
            try
            {
                Annotations.ResetLastActivityTimeStamp();
                wampHostManager.irisAppSettingsManager.SaveIrisSettings();
            }
            catch (Exception)
            {
                
            }
        }


        /// <summary>
        /// Clears the log handler on the task rather than the UI thread.
        /// </summary>
        public async Task ClearLogs()
        {
            await TaskRun(() =>
            {
                axPlayerController.logHandler.Clear();
            });
        }

        /// <summary>
        /// Adds the text with the given state, passing null and false as the remaining arguments
        /// unchanged.
        /// </summary>
        public async Task AddToLoggingViewer(string sLogText, LogState logState)
        {
            await TaskRun(() =>
            {
                axPlayerController.AddLog(sLogText, logState, null, false);
            });
        }

        /// <summary>
        /// Runs on the main UI thread. Page number, page size, filter and optional search text go
        /// to the log handler unchanged, and a null search text is passed as null.
        /// </summary>
        public async Task<CommonControls.Code.MainPlayer.Data.LogHandler.IALogResults> GetLogs(int iPageNumber, int iNumItemsPerPage, int iFilter, string sSearchLogMessage = null)
        {
            return await this.TaskRunInMainUIThread(null, () => axPlayerController.logHandler.GetLogs(iPageNumber, iNumItemsPerPage, iFilter, sSearchLogMessage));
        }

        /// <summary>
        /// Returns the captions decoder's current CodePages value, read on the task.
        /// </summary>
        public async Task<CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages> GetPACCodePageSetting()
        {
            return await this.TaskRun(null, () => axPlayerController.captionsDecoder.CodePages);
        }

        /// <summary>
        /// Does nothing when the users settings manager or its current settings object is null.
        /// Otherwise it clears the notice flag on that object without saving it here.
        /// </summary>
        public async Task DisableShowLicenseExpireOrIsAboutToExpireNotice()
        {
            await TaskRun(() =>
            {
                var irisSettings = wampHostManager.annotationProjectManager.usersSettingsManager?.CurrentIrisSettingsStoreToDB;

                if (irisSettings != null)
                {
                    irisSettings.showLicenseExpireOrIsAboutToExpireNotice = false;
                }

            });
        }

        /// <summary>
        /// Forwards the waveform error query to the assets errors manager and returns its result.
        /// </summary>
        public async Task<CommonControls.Code.MainPlayer.WebSocket.AssetsErrors.AssetsErrorsManager.VideoErrors_Waveforms_GetErrors_Result> AssetsErrors_VideoErrors_Waveforms_GetErrors(AssetsErrorsManager.VideoErrors_Waveforms_GetErrors_Param param)
        {
            return await this.TaskRun(null, () => wampHostManager.assetsErrorsManager.VideoErrors_Waveforms_GetErrors(param));
        }


        /// <summary>
        /// Forwards the vectorscope error query the same way.
        /// </summary>
        public async Task<CommonControls.Code.MainPlayer.WebSocket.AssetsErrors.AssetsErrorsManager.VideoErrors_Vectorscope_GetErrors_Result> AssetsErrors_VideoErrors_Vectorscope_GetErrors(AssetsErrorsManager.VideoErrors_Vectorscope_GetErrors_Param param)
        {
            return await this.TaskRun(null, () => wampHostManager.assetsErrorsManager.VideoErrors_Vectorscope_GetErrors(param));
        }



        /// <summary>
        /// Each video toolbar call forwards one value to the toolbar manager on the task with no
        /// checks here. For example, a line range start greater than its end is passed on
        /// unchanged.
        /// </summary>
        public async Task VideoToolbar_SetIsVisible(bool value)
        {
            await TaskRun(() => { wampHostManager.videoToolbarManager.SetIsVisible(value);
            });
        }

        public async Task VideoToolbar_SetShowLineRangeMarkers(bool value)
        {
            await TaskRun(() => { wampHostManager.videoToolbarManager.SetShowLineRangeMarkers(value);
            });
        }

        public async Task VideoToolbar_SetLineRangeMode(AXPlayerWrapper.LineRangeMode value)
        {
            await TaskRun(() => { wampHostManager.videoToolbarManager.SetLineRangeMode(value);
            });
        }

        public async Task VideoToolbar_SetLineRangeStart(int value)
        {
            await TaskRun(() => { wampHostManager.videoToolbarManager.SetLineRangeStart(value);
            });
        }

        public async Task VideoToolbar_SetLineRangeEnd(int value)
        {
            await TaskRun(() => { wampHostManager.videoToolbarManager.SetLineRangeEnd(value);
            });
        }

        /// <summary>
        /// Start and end active line calls take no value. The matching Clear calls below reset
        /// them.
        /// </summary>
        public async Task VideoToolbar_SetStartActiveLineOfVideo()
        {
            await TaskRun(() => { wampHostManager.videoToolbarManager.SetStartActiveLineOfVideo();
            });
        }

        public async Task VideoToolbar_SetEndActiveLineOfVideo()
        {
            await TaskRun(() => { wampHostManager.videoToolbarManager.SetEndActiveLineOfVideo();
            });
        }

        public async Task VideoToolbar_ClearStartActiveLineOfVideo()
        {
            await TaskRun(() => { wampHostManager.videoToolbarManager.ClearStartActiveLineOfVideo();
            });
        }

        public async Task VideoToolbar_ClearEndActiveLineOfVideo()
        {
            await TaskRun(() => { wampHostManager.videoToolbarManager.ClearEndActiveLineOfVideo();
            });
        }


        /// <summary>
        /// Each waveform call forwards its value to the waveforms manager on the task.
        /// </summary>
        public async Task Waveforms_SetShowErrors(bool value)
        {
            await TaskRun(() => { wampHostManager.waveformsManager.SetShowErrors(value);
            });
        }

        /// <summary>
        /// The percentage is not range-checked here, so a value such as 150 reaches the manager as
        /// is.
        /// </summary>
        public async Task Waveforms_SetErrorBlackThresholdPerecent(int value)
        {
            await TaskRun(() => { wampHostManager.waveformsManager.SetErrorBlackThresholdPerecent(value);
            });
        }

        public async Task Waveforms_SetErrorWhiteThresholdPerecent(int value)
        {
            await TaskRun(() => { wampHostManager.waveformsManager.SetErrorWhiteThresholdPerecent(value);
            });
        }

        /// <summary>
        /// Forwards the sync flag to the waveforms manager method named as it stands.
        /// </summary>
        public async Task Waveforms_SetLineRangeSyncFromVideoToolsCommonSettings(bool value)
        {
            await TaskRun(() => { wampHostManager.waveformsManager.SetLineRangeSyncFromVideoToolsCommonSettingss(value);
            });
        }
    }

}
