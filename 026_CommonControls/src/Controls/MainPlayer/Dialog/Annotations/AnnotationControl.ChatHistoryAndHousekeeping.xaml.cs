/*
 * Keeps the annotation dialog's chat and transfer state in step with the database. It starts the
 * workspace-change worker with a packed argument list, turns stored or received messages into
 * ChatHistory objects and UI events, and rewrites an asset package's file paths to point at its
 * downloaded files. The housekeeping worker loops until cancelled; on each pass while the
 * connection is open it pushes queued attachments and packages, runs a capped pool of thumbnail
 * processes, deletes queued directories one at a time, and drives one upload and one download at a
 * time by polling progress values. It also checks the login, sends heartbeats and refreshes
 * opened-project timestamps, each on its own interval. The parts share state through
 * axPlayerController.annotations, and database and I/O exceptions are caught and raise
 * m_bCloseDBConnection instead of propagating.
 */
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.WorkspaceDetails;
using CommonControls.Code.MainPlayer.Database;
using DatabaseCOM;
using Newtonsoft.Json;
using Npgsql;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using Path = System.IO.Path;
using static CommonControls.Code.MainPlayer.Data.Annotations;


namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for AnnotationControl.xaml
    /// </summary>
    public partial class AnnotationControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Starts the background worker that checks for workspace changes, replacing any worker
        /// already running. All arguments reach backgroundWorkerCheckWorkspaceChanges_DoWork as one
        /// List&lt;object&gt; passed through RunWorkerAsync.
        /// </summary>
        private void InitialiseCheckWorkspaceChangesThread(IAWorkspaces workspaces, int iPageNumber, int iNumItemsPerPage, bool bSortCreationdate, string[] sSearchWorkspaceNames = null, int? sSearchOperator = null)
        {
            // An existing worker is closed first, with false passed through to
            // CloseCheckWorkspaceChangesThread.
            if (backgroundWorkerCheckWorkspaces != null)
                CloseCheckWorkspaceChangesThread(false);

            // The field is tested again rather than assumed to be clear: a new worker is created
            // only if the close call left the field null, so if the old worker is still set
            // nothing new is started.
            if (backgroundWorkerCheckWorkspaces == null)
            {
                backgroundWorkerCheckWorkspaces = new System.ComponentModel.BackgroundWorker();
                // Enables CancelAsync on this worker; with this property false,
                // BackgroundWorker.CancelAsync throws InvalidOperationException.
                backgroundWorkerCheckWorkspaces.WorkerSupportsCancellation = true;
                backgroundWorkerCheckWorkspaces.DoWork += new System.ComponentModel.DoWorkEventHandler(backgroundWorkerCheckWorkspaceChanges_DoWork);

                // The argument list is positional: workspaces, page number, items per page, search
                // names, sort flag, search operator. This is not the parameter order, because the
                // names come before the sort flag, so whatever reads e.Argument must index in this
                // order. Null search names and a null operator are still added as entries, so the
                // list always holds six items.
                List<object> args = new List<object>();

                args.Add(workspaces);
                args.Add(iPageNumber);
                args.Add(iNumItemsPerPage);
                args.Add(sSearchWorkspaceNames);
                args.Add(bSortCreationdate);
                args.Add(sSearchOperator);

                backgroundWorkerCheckWorkspaces.RunWorkerAsync(args);
            }
        }

        /// <summary>
        /// Loads every stored message for one annotation and builds two views of them at once: a
        /// ChatHistory for the dialog and an IAAnnotationMessagesListByID payload for the
        /// received-message events. bDataDetections chooses which event is raised and whether the
        /// shared AnnotationChatHistory is replaced.
        /// </summary>
        private void GetAnnotationChatMessages(AnnotationsDBHelper threadDBHelper, int iUserID, string sSender, string sReceiver, long iAnnotationID, bool bDataDetections = false)
        {
            ChatHistory annotationChatHistory = new ChatHistory();

            annotationChatHistory.senderID = iUserID;
            annotationChatHistory.sender = sSender;

            annotationChatHistory.NewChat();
            // The history is keyed by the annotation ID, the same value that goes into
            // IAmessagesToSend.annotationID below.
            annotationChatHistory.chatHistoryID = iAnnotationID;

            try
            {
                // GetMessagesInProject can return null. The null case and the zero-row case both
                // skip message building, but when bDataDetections is false they still fall through
                // and store an empty history.
                DataTable messages = axPlayerController.annotations.GetMessagesInProject(threadDBHelper, iUserID, iAnnotationID);

                if (messages != null)
                {
                    if (messages.Rows.Count > 0)
                    {
                        // The presence of the message_source column is checked once for the whole
                        // table and passed to every row parse, instead of being tested per row.
                        bool bContainsMessageType = messages.Columns.Contains("message_source");

                        IAAnnotationMessagesListByID IAmessagesToSend = new IAAnnotationMessagesListByID();
                        IAmessagesToSend.annotationID = iAnnotationID;

                        foreach (DataRow messageRow in messages.Rows)
                        {
                            // Rows for which GetMessageFromDataRowForAnnotationID returns null are
                            // skipped, so they appear neither in the history nor in the event
                            // payload.
                            AnnotationMessageInfo message = axPlayerController.annotations.GetMessageFromDataRowForAnnotationID(messageRow, bContainsMessageType);

                            if (message != null)
                            {
                                #region attachment

                                // The thumbnail is read straight from the row as base64 text; a
                                // DBNull column leaves it null.
                                string sThumbnailBase64Encoded = null;

                                if (messageRow["attachment_thumbnail"] != DBNull.Value)
                                {
                                    sThumbnailBase64Encoded = messageRow["attachment_thumbnail"].ToString();
                                }

                                // This object is created for every message, even one without an
                                // attachment, so newMessage.attachment is never null. A message
                                // without an attachment carries an Attachment whose fields are
                                // left unset.
                                IAMessagesList.Attachment newAttachment = new IAMessagesList.Attachment();

                                // The dialog-side attachment stays null when the message has none,
                                // and AddMessage receives it as null.
                                ChatMessage.Attachments attachment = null;

                                if (message.attachment != null)
                                {
                                    byte[] thumbnail = null;

                                    // An empty string is treated like null and gives no thumbnail.
                                    // Malformed base64 makes FromBase64String throw
                                    // FormatException, which lands in the catch-all below and
                                    // raises m_bCloseDBConnection.
                                    if (sThumbnailBase64Encoded != null && sThumbnailBase64Encoded.Length > 0)
                                    {
                                        thumbnail = System.Convert.FromBase64String(sThumbnailBase64Encoded);
                                    }

                                    // The dialog copy holds the decoded bitmap and is tagged
                                    // ANNOTATION with the message ID. The housekeeping loop checks
                                    // this tag to choose Messages_UpdateAttachmentThumbnail when
                                    // it writes a thumbnail for the attachment.
                                    attachment = new ChatMessage.Attachments()
                                    {
                                        MessageType = ChatMessage.Attachments.eMessageType.ANNOTATION,
                                        ID = message.messageID,
                                        Filename = message.attachment.Filename,
                                        AttachmentType = message.attachment.AttachmentType,
                                        Properties = message.attachment.Properties,
                                        thumbnail = ImageHelper.GetBitmapFromByteArray(thumbnail),
                                        UploadedPath = message.attachment.UploadedPath,
                                        DownloadedPath = message.attachment.DownloadedPath
                                    };

                                    // The event payload keeps the thumbnail as the original base64
                                    // text instead of a bitmap, alongside the same file name,
                                    // type, properties and paths.
                                    newAttachment.filename = message.attachment.Filename;
                                    newAttachment.attachmentType = message.attachment.AttachmentType;
                                    newAttachment.properties = message.attachment.Properties;
                                    newAttachment.thumbnailBase64Encoded = sThumbnailBase64Encoded;
                                    newAttachment.uploadedPath = message.attachment.UploadedPath;
                                    newAttachment.downloadedPath = message.attachment.DownloadedPath;
                                }
                                #endregion

                                IAMessagesList.Message newMessage = new IAMessagesList.Message();
                                newMessage.messageID = message.messageID;
                                newMessage.message = message.message;
                                newMessage.attachment = newAttachment;
                                newMessage.msgSender = message.msgSender;
                                newMessage.senderID = message.senderID;
                                // SpecifyKind relabels the stored time as UTC without shifting it;
                                // for example, a value of 10:00 stays 10:00 but is now marked Utc.
                                newMessage.timeStampUTC = DateTime.SpecifyKind(message.timeStampUTC, DateTimeKind.Utc);

                                IAmessagesToSend.messages.Add(newMessage);

                                // The history entry uses local time and is flagged as the user's
                                // own when the sender ID equals iUserID. It gets a null colour
                                // here, unlike the general-chat histories below, which look up a
                                // colour per user.
                                annotationChatHistory.AddMessage(
                                    message.messageID,
                                    message.message,
                                    attachment,
                                    message.senderID,
                                    message.msgSender,
                                    message.senderID == iUserID,
                                    null,
                                    message.timeStampUTC.ToLocalTime());
                            }
                        }

                        // The event is raised only when at least one row produced a message, so an
                        // annotation whose rows all parse to null raises nothing.
                        if (IAmessagesToSend.messages.Count > 0)
                        {
                            if (bDataDetections)
                            {
                                // Dispatcher.Invoke runs the handler synchronously on the
                                // application's UI thread and blocks the calling thread until the
                                // handler returns.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    axPlayerController.annotations.OnReceivedDataDetectionMessage(new CommonControls.Code.MainPlayer.Data.Annotations.ReceivedAnnotationMessageEventArgs()
                                    {
                                        messages = IAmessagesToSend
                                    });
                                }));
                            }
                            else
                            {
                                // Ordinary annotation messages go to OnReceivedAnnotationMessage;
                                // the payload is built the same way and only the event differs.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    axPlayerController.annotations.OnReceivedAnnotationMessage(new CommonControls.Code.MainPlayer.Data.Annotations.ReceivedAnnotationMessageEventArgs()
                                    {
                                        messages = IAmessagesToSend
                                    });
                                }));
                            }
                        }
                    }
                }

                // Only the annotation path replaces the shared history, and it does so even when
                // no rows came back, leaving an empty ChatHistory that carries this annotation's
                // ID. Data-detection loads never touch it.
                if (!bDataDetections)
                {
                    axPlayerController.annotations.AnnotationChatHistory = annotationChatHistory;
                }
            }
            catch (NpgsqlException)
            {
                // Every catch here, the catch-all included, only raises m_bCloseDBConnection and
                // rethrows nothing. A history built before the exception is not stored, because
                // the assignment above is skipped.
                m_bCloseDBConnection = true;
            }
            catch (IOException)
            {
                m_bCloseDBConnection = true;
            }
            catch (UnrecognisedPglException)
            {
                m_bCloseDBConnection = true;
            }
            catch (Exception)
            {
                m_bCloseDBConnection = true;
            }
        }

        /// <summary>
        /// Builds a ChatHistory from already-received general messages, decoding each attachment
        /// thumbnail and colouring each sender through userColours. Both generalMessages and its
        /// messages list are dereferenced without a null check, so callers must pass non-null
        /// values; no receiver is set.
        /// </summary>
        private void AddToChatHistory(IAGeneralMessagesListByID generalMessages, int iUserID, string sSender)
        {
            ChatHistory chatHistory = new ChatHistory();

            chatHistory.senderID = iUserID;
            chatHistory.sender = sSender;

            chatHistory.NewChat();

            foreach (IAMessagesList.Message message in generalMessages.messages)
            {
                // Stays null for messages that have no attachment.
                ChatMessage.Attachments attachments = null;

                if (message.attachment != null)
                {
                    ImageSource bitmap = null;


                    // A null or empty base64 string gives a null thumbnail; otherwise the bitmap
                    // is decoded here, on the calling thread.
                    if (!string.IsNullOrEmpty(message.attachment.thumbnailBase64Encoded))
                    {
                        bitmap = ImageHelper.GetBitmapFromByteArray(System.Convert.FromBase64String(message.attachment.thumbnailBase64Encoded));
                    }

                    // The GENERAL tag makes the housekeeping loop write any thumbnail generated
                    // for this attachment with GeneralMessages_UpdateAttachmentThumbnail.
                    attachments = new ChatMessage.Attachments()
                    {
                        MessageType = ChatMessage.Attachments.eMessageType.GENERAL,
                        ID = message.messageID,
                        Filename = message.attachment.filename,
                        AttachmentType = message.attachment.attachmentType,
                        Properties = message.attachment.properties,
                        thumbnail = bitmap,
                        UploadedPath = message.attachment.uploadedPath,
                        DownloadedPath = message.attachment.downloadedPath,
                    };
                }

                // Timestamps are converted to local time for display. A message counts as the
                // user's own when its sender ID equals iUserID, and its colour comes from
                // GetColourFromUser for that sender.
                chatHistory.AddMessage(
                    message.messageID,
                    message.message,
                    attachments,
                    message.senderID,
                    message.msgSender,
                    message.senderID == iUserID,
                    axPlayerController.annotations.userColours.GetColourFromUser(message.senderID),
                    message.timeStampUTC.ToLocalTime());
            }
        }

        /// <summary>
        /// Performs the same conversion as AddToChatHistory but returns the new history and also
        /// records sReceiver. A null generalMessages or a null message list is tolerated and yields
        /// an empty history after NewChat.
        /// </summary>
        private ChatHistory CreateGeneralChatHistory(IAGeneralMessagesListByID generalMessages, int iUserID, string sSender, string sReceiver)
        {
            ChatHistory chatHistory = new ChatHistory();

            chatHistory.senderID = iUserID;
            chatHistory.sender = sSender;
            chatHistory.receiver = sReceiver;

            chatHistory.NewChat();

            // With no messages the caller still gets a fresh, empty ChatHistory rather than null.
            if (generalMessages != null)
            {
                if (generalMessages.messages != null)
                {
                    foreach (IAMessagesList.Message message in generalMessages.messages)
                    {
                        ChatMessage.Attachments attachments = null;

                        // Attachments are converted exactly as in AddToChatHistory: the base64
                        // thumbnail is decoded to a bitmap, the type is GENERAL, and the paths and
                        // properties are copied.
                        if (message.attachment != null)
                        {
                            ImageSource bitmap = null;

                            if (!string.IsNullOrEmpty(message.attachment.thumbnailBase64Encoded))
                            {
                                bitmap = ImageHelper.GetBitmapFromByteArray(System.Convert.FromBase64String(message.attachment.thumbnailBase64Encoded));
                            }

                            attachments = new ChatMessage.Attachments()
                            {
                                MessageType = ChatMessage.Attachments.eMessageType.GENERAL,
                                ID = message.messageID,
                                Filename = message.attachment.filename,
                                AttachmentType = message.attachment.attachmentType,
                                Properties = message.attachment.properties,
                                thumbnail = bitmap,
                                UploadedPath = message.attachment.uploadedPath,
                                DownloadedPath = message.attachment.downloadedPath,
                            };
                        }

                        chatHistory.AddMessage(
                            message.messageID,
                            message.message,
                            attachments,
                            message.senderID,
                            message.msgSender,
                            message.senderID == iUserID,
                            axPlayerController.annotations.userColours.GetColourFromUser(message.senderID),
                            message.timeStampUTC.ToLocalTime()
                            );
                    }
                }
            }

            return chatHistory;
        }

        /// <summary>
        /// Rewrites the file paths recorded in an asset package so they point at the copies a
        /// finished download left on disk, taking them from the attachment's DownloadPaths or
        /// per-file DownloadedPath. Image-sequence packages map directory paths by index; other
        /// packages match files per media type by position and file name.
        /// </summary>
        private void SetPaths(AssetPackage destAsset, ChatMessage.Attachments attachment)
        {
            // A null package leaves nothing to update.
            if (destAsset != null)
            {
                if (destAsset.isImageSequence)
                {
                    // Paths are copied only when the download produced exactly one path per image
                    // sequence. A count mismatch, or a missing list on either side, leaves every
                    // directory path unchanged.
                    if (destAsset.imageSequences != null && attachment.DownloadPaths !=null && (attachment.DownloadPaths.Count == destAsset.imageSequences.Count))
                    {
                        // The mapping is purely by index: DownloadPaths[i] becomes
                        // imageSequences[i].dirPath.
                        for (int i = 0; i < attachment.DownloadPaths.Count; i++)
                        {
                            destAsset.imageSequences[i].dirPath = attachment.DownloadPaths[i];
                        }
                    }
                }
                else
                {
                    // Separate counters pair the n-th downloaded file of each type with the n-th
                    // asset entry of that type. For example, take Files = [video a.mp4, audio
                    // x.wav, video b.mp4] and videos = [a.mp4, c.mp4]. The first video matches
                    // a.mp4 and is rewritten. The second compares b.mp4 with c.mp4, does not
                    // match, and c.mp4 keeps its old path.
                    int iVideoIndex = 0;
                    int iAudioIndex = 0;
                    int iSubtitleIndex = 0;

                    foreach (ChatMessage.Attachments.UploadFiles file in attachment.Files)
                    {
                        if (file.AttachmentType == ChatMessage.Attachments.UploadFiles.eAttachmentType.VIDEO)
                        {
                            if (destAsset.videos != null && iVideoIndex < destAsset.videos.Count)
                            {
                                // Only the file-name part of the stored path is compared, so an
                                // entry is remapped only when its name equals that of the
                                // downloaded file at the same position.
                                if (file.Filename == Path.GetFileName(destAsset.videos[iVideoIndex].path))
                                {
                                    destAsset.videos[iVideoIndex].path = file.DownloadedPath;
                                    // The package's open path follows the first video only, and
                                    // only when that video's name matched.
                                    if (iVideoIndex == 0)
                                    {
                                        destAsset.openFilePath = file.DownloadedPath;
                                    }
                                }
                            }

                            // The counter advances whether or not the name matched, so one
                            // mismatch does not shift the pairing of later videos.
                            iVideoIndex++;
                        }
                        else if (file.AttachmentType == ChatMessage.Attachments.UploadFiles.eAttachmentType.AUDIO)
                        {
                            // Only the first audio channel is updated, and only when at least
                            // one audio channel exists.
                            if (destAsset.audioChannels != null && destAsset.audioChannels.Any() && destAsset.audioChannels[0].audios != null && iAudioIndex < destAsset.audioChannels[0].audios.Count)
                            {
                                // As with videos, the audio entry is replaced only when its file
                                // name matches the downloaded file at the same position.
                                if (file.Filename == Path.GetFileName(destAsset.audioChannels[0].audios[iAudioIndex].path))
                                {
                                    destAsset.audioChannels[0].audios[iAudioIndex].path = file.DownloadedPath;
                                }
                            }

                            iAudioIndex++;
                        }
                        else if (file.AttachmentType == ChatMessage.Attachments.UploadFiles.eAttachmentType.SUBTITLE)
                        {
                            if (destAsset.subtitles != null && iSubtitleIndex < destAsset.subtitles.Count)
                            {
                                if (file.Filename == Path.GetFileName(destAsset.subtitles[iSubtitleIndex].path))
                                {
                                    destAsset.subtitles[iSubtitleIndex].path = file.DownloadedPath;
                                }
                            }

                            // The subtitle counter also advances on a mismatch. Files of any other
                            // attachment type are ignored and advance no counter.
                            iSubtitleIndex++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Housekeeping loop run by a BackgroundWorker until cancellation is requested. On each
        /// pass while the annotations connection is open, it handles queued attachments and
        /// packages, thumbnail generation, directory deletion, one upload and one download, and
        /// then the login and heartbeat checks. It then waits about 110 ms before the next pass.
        /// Exceptions are caught inside the pass, so a failure does not end the loop.
        /// </summary>
        private void backgroundWorkerHouseKeeping_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The handler's sender is cast only so CancellationPending can be read between steps.
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;
            // The helper lives in a field, so its connection is created once and reused if the
            // worker is started again.
            if (threadDBHelperHouseKeeping == null)
            {
                threadDBHelperHouseKeeping = SetThreadsDBConnections();
            }

            CommonControls.Code.MainPlayer.Data.AnnotationsDBHelper threadDBHelper = threadDBHelperHouseKeeping;

            // Thumbnail processes are tracked only for this run of the loop. thumbnailProcessCount
            // mirrors the list length and caps new starts at m_iMaxConcurrentThumbnailGeneration.
            List<ThumbnailProcess> thumbnailProcesses = new List<ThumbnailProcess>();
            int thumbnailProcessCount = 0;

            // Starting the timer at now delays the first login check by a full iCheckLoginStatus
            // interval.
            DateTime dtLastCheckLoginStatus = DateTime.Now;


            // The loop ends only when cancellation is requested, so the e.Cancel assignment after
            // it runs on every exit that does not return early.
            while (!worker.CancellationPending)
            {
                // While the connection is closed, the pass skips all work, the login and heartbeat
                // checks included, and only waits.
                if (axPlayerController.annotations.CurrentConnectionOpen)
                {
                    #region SQL Calls
                    try
                    {
                        // The short sleeps keep the loop from spinning. The CancellationPending
                        // checks after them let a cancel take effect mid-pass instead of only
                        // after a full pass.
                        System.Threading.Thread.Sleep(10);

                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }

                        // A missing connection is reopened through ChangeThreadsDBConnections. If
                        // that fails, the close flag is raised but the pass carries on, and later
                        // database calls may then fail and be caught below.
                        if (threadDBHelper.GetDB() == null)
                        {
                            if (!ChangeThreadsDBConnections(threadDBHelper))
                            {
                                m_bCloseDBConnection = true;
                            }
                        }

                        // After a logout, the transfer, thumbnail and deletion work is skipped,
                        // while the login and heartbeat section further down still runs.
                        if (!m_bUserLoggedOut)
                        {
                            if (axPlayerController.annotations.CurrentConnectionOpen)
                            {
                                if (axPlayerController.annotations.loggedInUser != null)
                                {
                                    System.Threading.Thread.Sleep(10);

                                    if (worker.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        return;
                                    }

                                    // The same reconnect attempt is repeated just before the
                                    // transfer work starts.
                                    if (threadDBHelper.GetDB() == null)
                                    {
                                        if (!ChangeThreadsDBConnections(threadDBHelper))
                                        {
                                            m_bCloseDBConnection = true;
                                        }
                                    }
                                    try
                                    {
                                        if (axPlayerController.annotations != null)
                                        {
                                            if (axPlayerController.annotations.loggedInUser != null)
                                            {
                                                if (axPlayerController.annotations.currentProject != null)
                                                {
                                                    #region Add File Attachments
                                                    // Attachments are handed to the database one key at
                                                    // a time. This block needs both a current project
                                                    // and a current workspace, because both IDs are read
                                                    // on every call.
                                                    if (axPlayerController.annotations.FileAttachments != null)
                                                    {
                                                        foreach (KeyValuePair<int, FileAttachmentsForUpload> pair in axPlayerController.annotations.FileAttachments)
                                                        {
                                                            System.Threading.Thread.Sleep(10);

                                                            if (worker.CancellationPending)
                                                            {
                                                                e.Cancel = true;
                                                                return;
                                                            }

                                                            int iID = pair.Key;
                                                            List<string> lFiles = pair.Value.Files;

                                                            // Annotation attachments are stored with both the
                                                            // project ID and the workspace ID; general
                                                            // attachments below use only the workspace ID.
                                                            axPlayerController.annotations.AddFileAttachmentsToDB(lFiles, iID, threadDBHelper, axPlayerController.annotations.currentProject.ProjectID, axPlayerController.annotations.currentWorkspace.WorkspaceID);
                                                        }
                                                    }
                                                    if (axPlayerController.annotations.GeneralFileAttachments != null)
                                                    {
                                                        foreach (KeyValuePair<int, FileAttachmentsForUpload> pair in axPlayerController.annotations.GeneralFileAttachments)
                                                        {
                                                            System.Threading.Thread.Sleep(10);

                                                            if (worker.CancellationPending)
                                                            {
                                                                e.Cancel = true;
                                                                return;
                                                            }

                                                            int iID = pair.Key;
                                                            List<string> lFiles = pair.Value.Files;

                                                            axPlayerController.annotations.AddGeneralFileAttachmentsToDB(lFiles, iID, threadDBHelper, axPlayerController.annotations.currentWorkspace.WorkspaceID);
                                                        }
                                                    }
                                                    #endregion
                                                }
                                                #region Add File Packages
                                                // Packages are prepared whenever a user is logged
                                                // in, even with no current project open, because
                                                // this block sits outside the project check.
                                                if (axPlayerController.annotations.PackagesForUpload != null)
                                                {
                                                    foreach (KeyValuePair<int, PackageAttachment> pair in axPlayerController.annotations.PackagesForUpload)
                                                    {
                                                        System.Threading.Thread.Sleep(10);

                                                        if (worker.CancellationPending)
                                                        {
                                                            e.Cancel = true;
                                                            return;
                                                        }

                                                        int iID = pair.Key;
                                                        PackageAttachment attachment = pair.Value;

                                                        // Each queued package is prepared with the workspace
                                                        // ID held in its own PackageAttachment.
                                                        axPlayerController.annotations.PreparePackageForUpload(attachment.Files, iID, attachment.WorkspaceID);
                                                        // Clearing the property does not stop this foreach,
                                                        // which keeps enumerating the dictionary it already
                                                        // fetched. Later passes read whatever
                                                        // PackagesForUpload returns at that time.
                                                        axPlayerController.annotations.PackagesForUpload = null;
                                                    }
                                                }
                                                #endregion
                                            }
                                        }

                                        #region Add Thumbnails for Attachments
                                        // Thumbnails are handled in two phases per pass: start new
                                        // processes for queued attachments, then poll the running
                                        // ones and collect their results.
                                        if (axPlayerController.annotations.currentProject != null)
                                        {
                                            if (axPlayerController.annotations.thumbnailsForAttachents.Count > 0)
                                            {
                                                // An attachment is started only while its
                                                // ProcessThumbnails flag is clear and only once its
                                                // downloaded file exists; the others stay queued and
                                                // are retried on later passes. Starts stop once
                                                // thumbnailProcessCount reaches
                                                // m_iMaxConcurrentThumbnailGeneration. For example,
                                                // with a cap of 2 and five ready files, two start
                                                // now and the rest wait for a free slot.
                                                for (int i = 0; i < axPlayerController.annotations.thumbnailsForAttachents.Count; i++)
                                                {
                                                    if (worker.CancellationPending)
                                                    {
                                                        break;
                                                    }

                                                    ChatMessage.Attachments attachment = axPlayerController.annotations.thumbnailsForAttachents[i];

                                                    if (attachment != null)
                                                    {
                                                        if (!attachment.ProcessThumbnails)
                                                        {
                                                            if (System.IO.File.Exists(attachment.DownloadedPath))
                                                            {
                                                                if (thumbnailProcessCount < m_iMaxConcurrentThumbnailGeneration)
                                                                {
                                                                    ThumbnailProcess thumbnailProcess = new ThumbnailProcess();

                                                                    try
                                                                    {
                                                                        // The call receives 640, the attachment and the
                                                                        // workspace's thumbnail position percentage, so it
                                                                        // needs a current workspace with thumbnail settings.
                                                                        thumbnailProcess.CreateThumbnailprocess(640, attachment, axPlayerController.annotations.currentWorkspace.WorkspaceSettings.thumbnailOption.positionInPercent);
                                                                        thumbnailProcessCount++;
                                                                        thumbnailProcesses.Add(thumbnailProcess);
                                                                        // The count, the list entry and the
                                                                        // ProcessThumbnails flag are set only after the
                                                                        // start succeeds. A failed start is swallowed and
                                                                        // leaves the attachment unflagged, so a later pass
                                                                        // tries it again.
                                                                        attachment.ProcessThumbnails = true;
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    System.Threading.Thread.Sleep(1);
                                                }
                                            }

                                            // Every tracked process is polled each pass. One
                                            // running longer than
                                            // m_dblThumbnailGenerationprocessTimeOut is killed;
                                            // once HasExited reports true, it is collected the
                                            // same way as one that finished normally.
                                            for (int i = 0; i < thumbnailProcesses.Count; i++)
                                            {
                                                System.Threading.Thread.Sleep(1);

                                                if (worker.CancellationPending)
                                                {
                                                    break;
                                                }

                                                ThumbnailProcess thumbnailProcess = thumbnailProcesses[i];

                                                if (thumbnailProcess.RunningTime() > m_dblThumbnailGenerationprocessTimeOut)
                                                {
                                                    thumbnailProcess.KillProcess();
                                                }

                                                if (thumbnailProcess.HasExited())
                                                {
                                                    try
                                                    {
                                                        StringBuilder sbFileProperties = new StringBuilder();

                                                        sbFileProperties.AppendLine("Name = " + Path.GetFileName(thumbnailProcess.Attachment.Filename));
                                                        sbFileProperties.AppendLine();

                                                        thumbnailProcess.ReadDataFromTempFile();

                                                        thumbnailProcess.Attachment.Properties = sbFileProperties.ToString() + axPlayerController.annotations.GenerateAssetMetadata(thumbnailProcess.FileProperties,thumbnailProcess.assetPackage);

                                                        // Without a thumbnail file, only the in-memory
                                                        // Properties change: nothing is written to the
                                                        // database, and the attachment is still removed from
                                                        // the queue below.
                                                        if (thumbnailProcess.ThumbnailFileName != null)
                                                        {
                                                            byte[] bytes = FileUtil.GetBytesFromFile(thumbnailProcess.ThumbnailFileName, true);

                                                            cPostGresDatabase cpgDB = threadDBHelper.GetDB();

                                                            // The table written depends on the message type.
                                                            // PACKAGE attachments, or a missing connection, get
                                                            // neither update, though the bitmap is still set
                                                            // below.
                                                            if (cpgDB != null)
                                                            {
                                                                if (thumbnailProcess.Attachment.MessageType == ChatMessage.Attachments.eMessageType.ANNOTATION)
                                                                {
                                                                    cpgDB.Messages_UpdateAttachmentThumbnail(thumbnailProcess.Attachment.ID, bytes, thumbnailProcess.Attachment.Properties);
                                                                }
                                                                else if (thumbnailProcess.Attachment.MessageType == ChatMessage.Attachments.eMessageType.GENERAL)
                                                                {
                                                                    cpgDB.GeneralMessages_UpdateAttachmentThumbnail(thumbnailProcess.Attachment.ID, bytes, thumbnailProcess.Attachment.Properties);
                                                                }
                                                            }
                                                            System.Threading.Thread.Sleep(1);

                                                            // The bitmap is set on the shared attachment object
                                                            // from this worker thread. Any failure in this block
                                                            // is swallowed and does not stop the cleanup.
                                                            thumbnailProcess.Attachment.thumbnail = ImageHelper.GetBitmapFromByteArray(bytes);
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {

                                                    }

                                                    // Cleanup runs whether or not reading the results
                                                    // succeeded: the attachment leaves the thumbnail
                                                    // queue, its flag is cleared, and a slot frees up
                                                    // for the next start.
                                                    axPlayerController.annotations.RemoveThumbnailForAttachemnt(thumbnailProcess.Attachment);
                                                    thumbnailProcess.Attachment.ProcessThumbnails = false;

                                                    thumbnailProcesses.Remove(thumbnailProcess);
                                                    thumbnailProcessCount--;
                                                    // Stepping i back keeps the element that slid into
                                                    // this index from being skipped. For example, with
                                                    // [A, B, C] and A exiting at i = 0, A is removed, i
                                                    // becomes -1, the loop increments it to 0, and B is
                                                    // checked next.
                                                    i--;
                                                }
                                            }
                                        }
                                        #endregion
                                        if (worker.CancellationPending)
                                        {
                                            e.Cancel = true;
                                            return;
                                        }

                                        #region Delete Directories
                                        // Only one directory is deleted at a time. When none is in
                                        // progress, the first queued path becomes
                                        // CurrentDirectoryDeleting and its deletion starts; later
                                        // passes only poll FTPDeleteDirectoryProgress.
                                        if (axPlayerController.annotations.CurrentDirectoryDeleting == null)
                                        {
                                            if (axPlayerController.annotations.directoriesToDelete != null && axPlayerController.annotations.directoriesToDelete.Count > 0)
                                            {
                                                axPlayerController.annotations.CurrentDirectoryDeleting = axPlayerController.annotations.directoriesToDelete[0];
                                                // The server address gets ":" plus the port only
                                                // when a port is set. For example, host with port
                                                // "2121" becomes "host:2121", while a null or empty
                                                // port leaves "host" unchanged.
                                                FileUtil.FTPDeleteDirectory(
                                                    axPlayerController.annotations.FTPIPAddress + (axPlayerController.annotations.FTPPort != null && axPlayerController.annotations.FTPPort != "" ? ":" + axPlayerController.annotations.FTPPort : ""),
                                                        axPlayerController.annotations.CurrentDirectoryDeleting,
                                                        axPlayerController.annotations.FTPUsername,
                                                        axPlayerController.annotations.FTPPassword,
                                                        axPlayerController.annotations.FTPUseSSL);
                                            }
                                        }
                                        else
                                        {
                                            // Only a progress value of exactly 101 ends the
                                            // current deletion; the path is then dequeued and the
                                            // next pass starts the following one. Any other value
                                            // keeps this directory as current, and the queue
                                            // waits.
                                            if (FileUtil.FTPDeleteDirectoryProgress == 101)
                                            {
                                                axPlayerController.annotations.directoriesToDelete.Remove(axPlayerController.annotations.CurrentDirectoryDeleting);
                                                axPlayerController.annotations.CurrentDirectoryDeleting = null;
                                            }
                                        }
                                        #endregion

                                        #region Upload Attachments
                                        // Upload handling is a three-state machine over
                                        // CurrentAttachmentUploading. A pending cancel request is
                                        // handled first, an idle state takes the next queued
                                        // attachment, and otherwise the running upload is polled.
                                        if (axPlayerController.annotations.CurrentAttachmentUploading != null && axPlayerController.annotations.CurrentAttachmentUploading.CancelUpload)
                                        {
                                            // The request flag is reset before CancelFTPUpload is
                                            // called, so the cancel is issued only once; the UI is
                                            // told through CancelledUpload on the dispatcher.
                                            axPlayerController.annotations.CurrentAttachmentUploading.CancelUpload = false;
                                            FileUtil.CancelFTPUpload();

                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                axPlayerController.annotations.CancelledUpload();
                                            }));
                                        }
                                        else if (axPlayerController.annotations.CurrentAttachmentUploading == null)
                                        {
                                            if (axPlayerController.annotations.attachmentsToUpload != null && axPlayerController.annotations.attachmentsToUpload.Count > 0)
                                            {
                                                // The head of attachmentsToUpload becomes current
                                                // but is not removed from the queue here, and
                                                // StartUploadNextAttachment is called straight
                                                // after.
                                                axPlayerController.annotations.CurrentAttachmentUploading = axPlayerController.annotations.attachmentsToUpload[0];
                                                axPlayerController.annotations.StartUploadNextAttachment();
                                            }
                                        }
                                        else
                                        {
                                            // Outside of thread to prevent dead locks when another thread is using the UI
                                            int iprogress = FileUtil.FTPUploadProgress;

                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                // Values of 101 and above are not shown as progress;
                                                // they are handled as outcomes further down.
                                                if (iprogress < 101)
                                                {
                                                    if (axPlayerController.annotations.CurrentAttachmentUploading.Files != null)
                                                    {
                                                        // For multi-file uploads, progress is scaled over
                                                        // all files, with FileNumber counting from 1:
                                                        // ((FileNumber - 1) * 100 + progress) / (Files.Count
                                                        // * 100) * 100. For example, file 2 of 4 at 50 gives
                                                        // (100 + 50) / 400 * 100 = 37.5, which the int cast
                                                        // makes 37.
                                                        int iTotalProgress = (int)((((axPlayerController.annotations.CurrentAttachmentUploading.FileNumber - 1) * 100) + iprogress) / (double)((axPlayerController.annotations.CurrentAttachmentUploading.Files.Count) * 100) * 100);
                                                        axPlayerController.annotations.SetUploadProgress(iTotalProgress);
                                                    }
                                                    else
                                                        axPlayerController.annotations.SetUploadProgress(iprogress);
                                                }
                                            }));

                                            // A value of 101 is handled as a finished upload: the
                                            // uploaded location is written to the database, and
                                            // FinishUpload runs on the UI thread.
                                            if (iprogress == 101)
                                            {
                                                // The serialised file list is stored as a package
                                                // path only after the last file of a multi-file
                                                // upload, together with the first file's
                                                // AssetPackage and the user ID. Every other
                                                // completion, single-file uploads included, stores
                                                // UploadedPath with the attachment's MessageType.
                                                if (axPlayerController.annotations.CurrentAttachmentUploading.Files != null && axPlayerController.annotations.CurrentAttachmentUploading.FileNumber == axPlayerController.annotations.CurrentAttachmentUploading.Files.Count)
                                                {
                                                    string sSerialisedJSON = JsonConvert.SerializeObject(axPlayerController.annotations.CurrentAttachmentUploading.Files);
                                                    threadDBHelper.SetPackageUploadedPath(axPlayerController.annotations.CurrentAttachmentUploading.ID, sSerialisedJSON, axPlayerController.annotations.CurrentAttachmentUploading.Files[0].AssetPackage, axPlayerController.annotations.loggedInUser.ID);
                                                }
                                                else
                                                {
                                                    threadDBHelper.SetUploadedPath(axPlayerController.annotations.CurrentAttachmentUploading.ID, axPlayerController.annotations.CurrentAttachmentUploading.UploadedPath, axPlayerController.annotations.CurrentAttachmentUploading.MessageType);
                                                }

                                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                                {
                                                    axPlayerController.annotations.FinishUpload();
                                                }));
                                            }
                                            else if (iprogress == 102)
                                            {
                                                // The failure callback runs directly on this worker
                                                // thread, whereas the finish and cancel callbacks go
                                                // through the dispatcher.
                                                axPlayerController.annotations.FailedUpload();
                                            }
                                            else if (iprogress == 103)
                                            {
                                                // A value of 103 is reported with CancelledUpload,
                                                // the same call used above for a cancel request.
                                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                                {
                                                    axPlayerController.annotations.CancelledUpload();
                                                }));
                                            }
                                        }
                                        #endregion

                                        #region Download Attachments
                                        // Downloads follow the same three-state scheme as uploads,
                                        // using CurrentAttachmentDownloading and
                                        // FTPDownloadProgress.
                                        if (axPlayerController.annotations.CurrentAttachmentDownloading != null && axPlayerController.annotations.CurrentAttachmentDownloading.CancelDownload)
                                        {
                                            axPlayerController.annotations.CurrentAttachmentDownloading.CancelDownload = false;
                                            FileUtil.CancelFTPDownload();

                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                axPlayerController.annotations.CancelledDownload();
                                            }));
                                        }
                                        else if (axPlayerController.annotations.CurrentAttachmentDownloading == null)
                                        {
                                            if (axPlayerController.annotations.attachmentsToDownload != null && axPlayerController.annotations.attachmentsToDownload.Count > 0)
                                            {
                                                axPlayerController.annotations.CurrentAttachmentDownloading = axPlayerController.annotations.attachmentsToDownload[0];

                                                // PACKAGE attachments are fetched item by item
                                                // through StartDownloadNextItemInPackage. Other
                                                // types start with StartDownloadNextAttachment,
                                                // which receives this thread's database helper.
                                                if (axPlayerController.annotations.CurrentAttachmentDownloading.MessageType == ChatMessage.Attachments.eMessageType.PACKAGE)
                                                {
                                                    axPlayerController.annotations.StartDownloadNextItemInPackage();
                                                }
                                                else
                                                {
                                                    axPlayerController.annotations.StartDownloadNextAttachment(threadDBHelper);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Outside of thread to prevent dead locks when another thread is using the UI
                                            int iprogress = FileUtil.FTPDownloadProgress;

                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                if (iprogress < 101)
                                                {
                                                    if (axPlayerController.annotations.CurrentAttachmentDownloading.Files != null)
                                                    {
                                                        // Uses the same overall-progress scaling as uploads.
                                                        // For example, file 3 of 3 at 20 gives (200 + 20) /
                                                        // 300 * 100 = 73.3, shown as 73.
                                                        int iTotalProgress = (int)((((axPlayerController.annotations.CurrentAttachmentDownloading.FileNumber - 1) * 100) + iprogress) / (double)((axPlayerController.annotations.CurrentAttachmentDownloading.Files.Count) * 100) * 100);

                                                        axPlayerController.annotations.SetDownloadProgress(iTotalProgress);
                                                    }
                                                    else
                                                        axPlayerController.annotations.SetDownloadProgress(iprogress);
                                                }
                                            }));

                                            // On completion, a multi-file download whose last file
                                            // has arrived also has its asset package rewritten.
                                            // FinishDownload runs on the UI thread for every
                                            // completion, whatever its file count.
                                            if (iprogress == 101)
                                            {
                                                if (axPlayerController.annotations.CurrentAttachmentDownloading.Files != null)
                                                {
                                                    if (axPlayerController.annotations.CurrentAttachmentDownloading.FileNumber == axPlayerController.annotations.CurrentAttachmentDownloading.Files.Count)
                                                    {
                                                        // The attachment's ID is used as the assets project
                                                        // ID for the project lookup.
                                                        int iAssetsProjectID = axPlayerController.annotations.CurrentAttachmentDownloading.ID;

                                                        var db = threadDBHelper.GetDB();

                                                        if (db != null)
                                                        {
                                                            // The project's original assets are loaded and
                                                            // deserialised into an AssetPackage. SetPaths then
                                                            // points them at the downloaded files, and the
                                                            // package is serialised back to JSON and saved with
                                                            // DownloadedAssets for the logged-in user.
                                                            AssetPackage destAsset = CommonControls.Code.MainPlayer.Data.AssetPackage.Deserialize(PersonalProjectDetails.GetPersonalProjectDetails(PersonalProjectDetails.GetProjectDetails(iAssetsProjectID, db), db).OriginalAssets);
                                                            SetPaths(destAsset, axPlayerController.annotations.CurrentAttachmentDownloading);
                                                            string sSerialisedJSON = JsonConvert.SerializeObject(destAsset);
                                                            threadDBHelper.DownloadedAssets(sSerialisedJSON, iAssetsProjectID, axPlayerController.annotations.loggedInUser.ID, false);
                                                        }
                                                    }
                                                }
                                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                                {
                                                    axPlayerController.annotations.FinishDownload();
                                                }));
                                            }
                                            else if (iprogress == 102)
                                            {
                                                // A value of 102 is reported on the UI thread with
                                                // FailedDownload.
                                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                                {
                                                    axPlayerController.annotations.FailedDownload();
                                                }));
                                            }
                                            else if (iprogress == 103)
                                            {
                                                // A value of 103 is reported with CancelledDownload,
                                                // the same call used for a cancel request above.
                                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                                {
                                                    axPlayerController.annotations.CancelledDownload();
                                                }));
                                            }
                                        }
                                        #endregion

                                        #region Connection Flags
                                        // While no failure has raised m_bCloseDBConnection, every
                                        // pass confirms the connection to the UI by setting
                                        // DBConnectionEstablished on the UI thread.
                                        if (!m_bCloseDBConnection)
                                        {
                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                axPlayerController.annotations.DBConnectionEstablished = true;
                                            }));
                                        }
                                        #endregion
                                    }
                                    catch (NpgsqlException)
                                    {
                                        // Database and I/O errors raise the close flag. Any other
                                        // exception is swallowed without touching the flag, and
                                        // the pass continues to the login checks.
                                        m_bCloseDBConnection = true;
                                    }
                                    catch (IOException)
                                    {
                                        m_bCloseDBConnection = true;
                                    }
                                    catch (UnrecognisedPglException)
                                    {
                                        m_bCloseDBConnection = true;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }

                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }

                        #region Call Login/Heartbeat
                        // The login check, the heartbeat and opened-project upkeep run on elapsed
                        // time rather than on every pass.
                        DateTime now = DateTime.Now;

                        // This interval is compared in seconds, while the heartbeat and
                        // opened-project intervals below are compared in minutes.
                        if (now.Subtract(dtLastCheckLoginStatus).TotalSeconds >= Code.MainPlayer.Data.Annotations.iCheckLoginStatus)
                        {
                            // The timer resets only when a user is logged in, so with no user the
                            // interval test is re-evaluated on every pass.
                            if (axPlayerController.annotations.loggedInUser != null)
                            {
                                dtLastCheckLoginStatus = now;

                                CommandLineArgs args = Code.MainPlayer.Applications.InstanceManager.Instance.args;

                                // The check is skipped only when the config explicitly disables
                                // it. A missing args object, config or setting counts as not
                                // disabled, because null != true.
                                if (args == null || args.irisCloudConfig?.InitSetting?.DisableSignedOutFromAnotherPlaceCheck != true)
                                {
                                    if (axPlayerController.annotations.loggedInUser.LoggedInTime != null)
                                    {
                                        // If LoggedInTime returns false for this user, app type
                                        // and recorded login time, the user is flagged as logging
                                        // out and as signed out from another place; nothing else
                                        // happens here.
                                        if (!threadDBHelper.LoggedInTime(axPlayerController.annotations.loggedInUser.ID, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductInfo.LicAppTypeInString, axPlayerController.annotations.loggedInUser.LoggedInTime.Value))
                                        {
                                            axPlayerController.annotations.LoggingOut = true;
                                            axPlayerController.annotations.SignedOutFromAnotherPlace = true;
                                        }
                                    }
                                }

                                // m_dtLastHeartbeat is a field, so the heartbeat schedule carries
                                // over if the worker is restarted. It is tested only when the
                                // login check fires; for example, with a 5-minute heartbeat and a
                                // 30-second login interval, a heartbeat goes out on about every
                                // tenth check.
                                if (now.Subtract(m_dtLastHeartbeat).TotalMinutes >= Code.MainPlayer.Data.Annotations.iHeartbeatInterval)
                                {
                                    m_dtLastHeartbeat = now;

                                    threadDBHelper.SendHeartbeat(axPlayerController.annotations.loggedInUser.ID, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductInfo.LicAppTypeInString);
                                }

                                if (axPlayerController.annotations.currentProject != null)
                                {
                                    // The opened-project timestamp is refreshed only for the
                                    // current project, on its own minute-based interval.
                                    if (now.Subtract(m_dtLastUpdateOfOpenedProjects).TotalMinutes >= Code.MainPlayer.Data.Annotations.iUpdateOpenedProjectsInterval)
                                    {
                                        m_dtLastUpdateOfOpenedProjects = now;

                                        threadDBHelper.SendUpdateOpenedProjectTimestamp(axPlayerController.annotations.loggedInUser.ID, axPlayerController.annotations.currentProject.ProjectID);
                                    }
                                }

                                // Old opened-project entries for this user are pruned on every
                                // login check, using the number of minutes without a heartbeat
                                // after which a project can be closed.
                                threadDBHelper.DeleteOldOpenedProjects(axPlayerController.annotations.loggedInUser.ID, Code.MainPlayer.Data.Annotations.iMinsAfterNoHearbeatTillProjectCanBeClosed);
                            }
                        }
                        #endregion
                    }
                    catch (NpgsqlException)
                    {
                        // Handled as in the inner block, for errors from the reconnect or login
                        // calls: database and I/O errors raise the close flag, and others are
                        // swallowed.
                        m_bCloseDBConnection = true;
                    }
                    catch (IOException)
                    {
                        m_bCloseDBConnection = true;
                    }
                    catch (UnrecognisedPglException)
                    {
                        m_bCloseDBConnection = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                #endregion

                // Between passes the loop waits about 110 ms: one 10 ms sleep, then up to ten
                // more, with cancellation checked after each so a stop request is seen within
                // about 10 ms.
                System.Threading.Thread.Sleep(10);

                for (int iCount = 0; iCount < 10; iCount++)
                {
                    System.Threading.Thread.Sleep(10);
                    if (worker.CancellationPending)
                    {
                        break;
                    }
                }
            }

            // Reached only after CancellationPending ends the loop, so the worker's result reports
            // cancellation on this path too.
            e.Cancel = true;
        }
    }
}
