using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Threading;
using CommonControls.Code;
using static CommonControls.Code.MainPlayer.Data.AnnotationsXML;
using System.Windows.Threading;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.AnnotationProject;
using Npgsql;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Markup;
using System.ComponentModel.DataAnnotations;
using DatabaseCOM;
using CaptionsDecoderLibrary;
using static CommonClass.Data.AssetPackage;
using WebView2 = Microsoft.Web.WebView2.Wpf.WebView2;
using CoreWebView2WebMessageReceivedEventArgs = Microsoft.Web.WebView2.Core.CoreWebView2WebMessageReceivedEventArgs;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for AnnotationControl.xaml
    /// </summary>
    public partial class AnnotationControl : UserControl
    {
        #region BACKGROUND WORKER - CHECK FOR NEW MESSAGES

        /// <summary>
        /// Runs on the worker thread until cancellation is requested. Each pass serves general,
        /// annotation and data detection message requests, then unread messages, then deletions,
        /// then waits. The whole pass runs inside thisLock2, including its sleeps and the wait of
        /// up to five seconds. Any other code that locks thisLock2 therefore waits for a full pass.
        /// </summary>
        private void backgroundWorkerCheckMessages_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;

            // When true, the wait at the end of the pass is skipped and the flag is reset. It
            // starts true, so the second pass follows the first with no five-second wait. Loading
            // requested messages sets it again, so replies to a request arrive quickly.
            bool bFullDelay = true;

            // The helper is created on the first run only and kept in the field, so a restarted
            // worker reuses the same helper and its connection state.
            if (threadDBHelperCheckMessages == null)
            {
                threadDBHelperCheckMessages = SetThreadsDBConnections();
            }

            var threadDBHelper = threadDBHelperCheckMessages;

            while (!worker.CancellationPending)
            {
                // The lock covers the connection check as well. If the connection is closed, the
                // else branch sleeps 10 ms and loops, so the worker stays alive while disconnected
                // and resumes once CurrentConnectionOpen is true again.
                lock (thisLock2)
                {
                    if (axPlayerController.annotations.CurrentConnectionOpen)
                    {
                        try
                        {
                            // After logout no queries are made; the pass only sleeps 10 ms below
                            // and checks again, so the worker idles without ending.
                            if (!m_bUserLoggedOut)
                            {
                                if (axPlayerController.annotations.currentProject != null && axPlayerController.annotations.CurrentConnectionOpen && axPlayerController.annotations.loggedInUser != null)
                                {
                                    Thread.Sleep(100);

                                    // If the helper has lost its database, a reconnect is
                                    // attempted, and a failure is reported through
                                    // m_bCloseDBConnection. The pass still continues, and the
                                    // later GetDB null checks skip the queries that need a
                                    // connection.
                                    if (threadDBHelper.GetDB() == null)
                                    {
                                        if (!ChangeThreadsDBConnections(threadDBHelper))
                                        {
                                            m_bCloseDBConnection = true;
                                        }
                                    }

                                    try
                                    {
                                        if (axPlayerController.annotations != null && axPlayerController.annotations.currentProject != null && axPlayerController.annotations.loggedInUser != null)
                                        {
                                            IAGeneralMessagesListByID generalMessagesToSendToIA = null;

                                            IAGeneralMessagesListByID unreadGeneralMessagesToSendToIA = null;

                                            #region CHECK FOR GENERAL CHAT MESSAGES TO LOAD
                                            // The request is read into a local and the shared
                                            // field is set to null before it is served, so one
                                            // request is handled only once even if the fetch below
                                            // fails.
                                            var generalMessagesToLoad = axPlayerController.annotations.generalMessagesToLoad;
                                            if (generalMessagesToLoad != null)
                                            {
                                                axPlayerController.annotations.generalMessagesToLoad = null;

                                                // A UserID of 0 or an empty Sender means the
                                                // logged-in user is used. For example, a request
                                                // with UserID 0 and Sender "" is filled with
                                                // loggedInUser.ID and loggedInUser.userName before
                                                // the query runs.
                                                if (generalMessagesToLoad.UserID == 0)
                                                {
                                                    generalMessagesToLoad.UserID = axPlayerController.annotations.loggedInUser.ID;
                                                }
                                                if (string.IsNullOrEmpty(generalMessagesToLoad.Sender))
                                                {
                                                    generalMessagesToLoad.Sender = axPlayerController.annotations.loggedInUser.userName;
                                                }

                                                // If no database is available, the request has
                                                // already been cleared, so nothing is loaded for it
                                                // and GeneralChatHistory keeps its previous value.
                                                cPostGresDatabase threadDB = threadDBHelper.GetDB();
                                                if (threadDB != null)
                                                {
                                                    generalMessagesToSendToIA = axPlayerController.annotations.GetGeneralChatMessages(threadDB, generalMessagesToLoad.UserID, generalMessagesToLoad.Sender, generalMessagesToLoad.Receiver, generalMessagesToLoad.ProjectID);

                                                    // The fetched list both replaces GeneralChatHistory
                                                    // here and is raised as a received-message event
                                                    // further down, after the unread check.
                                                    axPlayerController.annotations.GeneralChatHistory = CreateGeneralChatHistory(generalMessagesToSendToIA, generalMessagesToLoad.UserID, generalMessagesToLoad.Sender, generalMessagesToLoad.Receiver);

                                                    Thread.Sleep(100);
                                                }
                                            }
                                            #endregion

                                            #region CHECK FOR UNREAD GENERAL CHAT MESSAGES

                                            // GetUnreadGeneralMessages records every unread row as
                                            // received while it builds the list. It returns null
                                            // when there is nothing unread, which skips the block
                                            // below.
                                            unreadGeneralMessagesToSendToIA = GetUnreadGeneralMessages(threadDBHelper);

                                            if (unreadGeneralMessagesToSendToIA != null && unreadGeneralMessagesToSendToIA.messages != null && unreadGeneralMessagesToSendToIA.messages.Count > 0)
                                            {
                                                // The unread list is copied into GeneralMessageInfo
                                                // objects without attachments. Each object takes the
                                                // list's projectID, and the whole list replaces
                                                // UnreadGeneralMessages rather than being appended
                                                // to it.
                                                List<GeneralMessageInfo> unreadGeneralMessages = new List<GeneralMessageInfo>();
                                                foreach (var unreadGeneralMessage in unreadGeneralMessagesToSendToIA.messages)
                                                {
                                                    unreadGeneralMessages.Add(new GeneralMessageInfo()
                                                    {
                                                        messageID = unreadGeneralMessage.messageID,
                                                        message = unreadGeneralMessage.message,
                                                        attachment = null,
                                                        msgSender = unreadGeneralMessage.msgSender,
                                                        senderID = unreadGeneralMessage.senderID,
                                                        timeStampUTC = unreadGeneralMessage.timeStampUTC,
                                                        projectID = unreadGeneralMessagesToSendToIA.projectID
                                                    });
                                                }

                                                axPlayerController.annotations.UnreadGeneralMessages = unreadGeneralMessages;

                                                Thread.Sleep(100);
                                            }



                                            #endregion


                                            // Dispatcher.Invoke is synchronous, so the worker
                                            // waits here until the UI thread has run every
                                            // OnReceivedGeneralMessage handler. Handlers can touch
                                            // UI elements directly, and a slow handler stalls this
                                            // loop while thisLock2 is held.
                                            if (generalMessagesToSendToIA != null && generalMessagesToSendToIA.messages.Count > 0)
                                            {
                                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                                {
                                                    var messageEvent = new CommonControls.Code.MainPlayer.Data.Annotations.ReceivedAnnotationMessageEventArgs()
                                                    {
                                                        messages = generalMessagesToSendToIA
                                                    };

                                                    axPlayerController.annotations.OnReceivedGeneralMessage(messageEvent);
                                                }));
                                            }

                                            // Unread general messages are raised through the same
                                            // event as requested history, so handlers see both
                                            // kinds through one entry point.
                                            if (unreadGeneralMessagesToSendToIA != null && unreadGeneralMessagesToSendToIA.messages.Count > 0)
                                            {
                                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                                {
                                                    var messageEvent = new CommonControls.Code.MainPlayer.Data.Annotations.ReceivedAnnotationMessageEventArgs()
                                                    {
                                                        messages = unreadGeneralMessagesToSendToIA
                                                    };

                                                    axPlayerController.annotations.OnReceivedGeneralMessage(messageEvent);
                                                }));
                                            }

                                            #region CHECK FOR ANNOTATION CHAT MESSAGES TO LOAD 
                                            // Annotation history requests are served the same way
                                            // as general ones: read, clear, then load. Setting
                                            // bFullDelay skips the end-of-pass wait, so the next
                                            // pass, including the unread check, starts after about
                                            // 100 ms instead of up to five seconds.
                                            var messagesToLoad = axPlayerController.annotations.messagesToLoad;
                                            if (messagesToLoad != null)
                                            {
                                                axPlayerController.annotations.messagesToLoad = null;
                                                GetAnnotationChatMessages(threadDBHelper, messagesToLoad.UserID, messagesToLoad.Sender, messagesToLoad.Receiver, messagesToLoad.AnnotationID);
                                                bFullDelay = true;
                                                Thread.Sleep(100);
                                            }
                                            #endregion

                                            #region CHECK FOR UNREAD CHAT MESSAGES IN THE CURRENT ANNOTATION
                                            // Unread Chat Messages for the current annotation are only re-checked
                                            // when there are no annotation messages to load.
                                            else if (axPlayerController.annotations.UnreadAnnotationMessages == null || axPlayerController.annotations.UnreadAnnotationMessages.Rows.Count == 0)
                                            {
                                                // A negative CurrentAnnotationTabID skips the query
                                                // entirely. An ID of 0 or more is passed to
                                                // GetUnreadMessages, which picks that ID for the
                                                // non-data-detection case.
                                                if (axPlayerController.annotations.CurrentAnnotationTabID > -1)
                                                {
                                                    GetUnreadMessages(threadDBHelper);
                                                    Thread.Sleep(100);
                                                }
                                            }
                                            #endregion

                                            #region CHECK FOR DATA DETECTION CHAT MESSAGES TO LOAD 
                                            // This repeats the annotation request handling with
                                            // the data detection flag set. A pass can serve an
                                            // annotation request and a data detection request in
                                            // turn.
                                            var dataDetectionsMessagesToLoad = axPlayerController.annotations.dataDetectionsMessagesToLoad;
                                            if (dataDetectionsMessagesToLoad != null)
                                            {
                                                axPlayerController.annotations.dataDetectionsMessagesToLoad = null;
                                                GetAnnotationChatMessages(threadDBHelper, dataDetectionsMessagesToLoad.UserID, dataDetectionsMessagesToLoad.Sender, dataDetectionsMessagesToLoad.Receiver, dataDetectionsMessagesToLoad.AnnotationID, true);
                                                bFullDelay = true;
                                                Thread.Sleep(100);
                                            }
                                            #endregion

                                            #region CHECK FOR UNREAD CHAT MESSAGES IN THE CURRENT DATA DETECTION
                                            // Unread Chat Messages for the current data detection are only re-checked
                                            // when there are no data detection messages to load.
                                            else if (axPlayerController.annotations.UnreadDataDetectionMessages == null || axPlayerController.annotations.UnreadDataDetectionMessages.Rows.Count == 0)
                                            {
                                                // This mirrors the annotation case. It runs only for
                                                // a dataDetectionID of 0 or more, and the true flag
                                                // makes GetUnreadMessages use dataDetectionID and
                                                // the data detection event and property.
                                                if (axPlayerController.annotations.dataDetectionID > -1)
                                                {
                                                    GetUnreadMessages(threadDBHelper, true);
                                                    Thread.Sleep(100);
                                                }
                                            }
                                            #endregion

                                            #region CHECK FOR DELETED ANNOTATION MESSAGES IN THE CURRENT ANNOTATION

                                            // Only deletions newer than
                                            // ReadAnnotationMessagesTimeStamp are fetched. The IDs
                                            // are collected on the worker and raised as one list
                                            // in a single UI-thread call, and no event is raised
                                            // when the table has no rows.
                                            var deletedMessages = axPlayerController.annotations.GetDeletedAnnotationMessagesByTime(threadDBHelper, axPlayerController.annotations.ReadAnnotationMessagesTimeStamp);

                                            if (deletedMessages != null)
                                            {
                                                List<int> deleteMessageList = new List<int>();
                                                foreach (DataRow row in deletedMessages.Rows)
                                                {
                                                    int deleteMessageID = Convert.ToInt32(row["message_id"]);
                                                    deleteMessageList.Add(deleteMessageID);
                                                }

                                                //Invoke Dispatcher to update the UI from a different thread.
                                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                                {
                                                    if (deleteMessageList != null && deleteMessageList.Count > 0)
                                                    {
                                                        var messageEvent = new CommonControls.Code.MainPlayer.Data.Annotations.DeleteAnnotationMessagesArgs()
                                                        {
                                                            messageIds = deleteMessageList
                                                        };

                                                        axPlayerController.annotations.OnDeleteAnnotationMessages(messageEvent);
                                                    }
                                                }));

                                                // The read timestamp is moved forward to the
                                                // database server's own time, so the next query
                                                // starts from the server clock and not the local
                                                // one. This happens whenever a table came back, even
                                                // an empty one. If no database or no time is
                                                // available, the old timestamp stays and the same
                                                // deletions can be reported again on the next pass.
                                                cPostGresDatabase threadDB = threadDBHelper.GetDB();
                                                if (threadDB != null)
                                                {
                                                    DataRow dbResult = threadDB.System_GetSystemTime();
                                                    object dataTimeStamp = dbResult["current_utc_time"];

                                                    if (dataTimeStamp != DBNull.Value)
                                                    {
                                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                                        {
                                                            // The timestamp is written on the UI thread, and the
                                                            // next pass reads it from the worker when it calls
                                                            // GetDeletedAnnotationMessagesByTime.
                                                            axPlayerController.annotations.ReadAnnotationMessagesTimeStamp = Convert.ToDateTime(dataTimeStamp);
                                                        }));
                                                    }
                                                }
                                            }

                                            #endregion


                                            #region CHECK FOR DELETED GENERAL MESSAGES

                                            // Deleted general messages are raised one at a time,
                                            // with one Invoke per row, unlike annotation
                                            // deletions, which go out as a single list. iMessageID
                                            // is declared inside the loop, so each delegate
                                            // captures its own row's value.
                                            var deletedGeneralMessages = axPlayerController.annotations.GetDeletedGeneralMessagesByTime(threadDBHelper, axPlayerController.annotations.ReadGeneralMessagesTimeStamp);

                                            if (deletedGeneralMessages != null)
                                            {
                                                foreach (DataRow row in deletedGeneralMessages.Rows)
                                                {
                                                    int iMessageID = Convert.ToInt32(row["message_id"]);

                                                    //Invoke Dispatcher to update the UI from a different thread.
                                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        var messageEvent = new CommonControls.Code.MainPlayer.Data.Annotations.DeleteGeneralMessageArgs()
                                                        {
                                                            messageId = iMessageID
                                                        };

                                                        axPlayerController.annotations.OnDeleteGeneralMessage(messageEvent);
                                                    }));
                                                }

                                                // This follows the annotation case: the timestamp
                                                // advances to the server time after any returned
                                                // table, even an empty one, so the next query asks
                                                // only for later deletions.
                                                cPostGresDatabase threadDB = threadDBHelper.GetDB();
                                                if (threadDB != null)
                                                {
                                                    DataRow dbResult = threadDB.System_GetSystemTime();
                                                    object dataTimeStamp = dbResult["current_utc_time"];

                                                    if (dataTimeStamp != DBNull.Value)
                                                    {
                                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                                        {
                                                            axPlayerController.annotations.ReadGeneralMessagesTimeStamp = Convert.ToDateTime(dataTimeStamp);
                                                        }));
                                                    }
                                                }
                                            }
                                            #endregion

                                            // Either the wait is skipped once and the flag is
                                            // reset, or the loop waits up to 5000 ms in 50 ms
                                            // steps, which is 100 checks. The wait ends early on
                                            // cancellation, or when a new annotation or data
                                            // detection request appears; a request found that way
                                            // sets bFullDelay, so the pass after it also skips the
                                            // wait. For example, a request left 1.2 s into the
                                            // wait is picked up about 1.2 s later, not 5 s later.
                                            if (bFullDelay)
                                            {
                                                bFullDelay = false;
                                            }
                                            else
                                            {
                                                for (int index = 0; index < 5000; index += 50)
                                                {
                                                    if (worker.CancellationPending)
                                                        break;

                                                    if (axPlayerController.annotations.messagesToLoad != null || axPlayerController.annotations.dataDetectionsMessagesToLoad != null)
                                                    {
                                                        bFullDelay = true;
                                                        break;
                                                    }

                                                    Thread.Sleep(50);
                                                }
                                            }
                                        }
                                    }
                                    catch (NpgsqlException ex)
                                    {
                                        // Database, IO and unrecognised-protocol failures only
                                        // raise the close-connection flag, and the loop retries
                                        // after 10 ms without the long wait.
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
                                    catch (Exception ex)
                                    {
                                        // For any other failure, the exception is written to the
                                        // debug output and the loop waits up to five seconds in 50
                                        // ms steps. Cancellation cuts the wait short, so a fault
                                        // that repeats does not spin the loop.
                                        Debug.WriteLine(ex);
                                        for (int index = 0; index < 5000 && !worker.CancellationPending; index += 50)
                                        {
                                            Thread.Sleep(50);
                                        }
                                    }
                                }
                            }
                            Thread.Sleep(10);
                        }
                        catch (Exception ex)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                }
            }

            // Every exit from the loop follows a cancellation check, and setting e.Cancel makes
            // RunWorkerCompleted report Cancelled as true.
            e.Cancel = true;
        }

        /// <summary>
        /// Fetches the logged-in user's unread general messages for the current project. A first
        /// pass over the rows rewrites macro text and records each message as received; a second
        /// pass converts the rows into a list. Because the macros are rewritten in the row before
        /// GetMessageFromDataRowForAnnotationID reads it, the returned text is the processed text.
        /// Returns null when the table is null or empty.
        /// </summary>
        private IAGeneralMessagesListByID GetUnreadGeneralMessages(AnnotationsDBHelper threadDBHelper)
        {
            var unreadGeneralMessages = axPlayerController.annotations.GetGeneralUnreadMessages(threadDBHelper, axPlayerController.annotations.loggedInUser.ID, axPlayerController.annotations.currentProject.ProjectID);

            if (unreadGeneralMessages != null)
            {
                // The column check runs once per table, so a result without message_source is
                // returned as stored, with no macro processing.
                bool bMacroExists = unreadGeneralMessages.Columns.Contains("message_source");

                //mark all unread messages as read
                foreach (DataRow row in unreadGeneralMessages.Rows)
                {
                    int messageID = Convert.ToInt32(row["message_id"]);

                    // Process Macros
                    if (bMacroExists)
                    {
                        var messageSource = Convert.ToUInt16(row["message_source"]);

                        // Only rows whose message_source is 1 have their message_text replaced
                        // with the result of ProcessMacroIris, and the changed value is written
                        // back into the same DataRow.
                        if (messageSource == 1)
                        {
                            if (row["message_text"] != null)
                            {
                                row["message_text"] = CommonControls.Code.MainPlayer.AnnotationProject.ImportReportAsAnnotationsHelper.ProcessMacroIris(axPlayerController, row["message_text"].ToString());
                            }
                        }
                    }

                    // When no database is available, the row is not recorded as received but is
                    // still returned in the list below.
                    cPostGresDatabase threadDB = threadDBHelper.GetDB();
                    if (threadDB != null)
                    {
                        //Create Received General message in the Database
                        threadDB.GeneralReceivedMessages_InsertOrUpdateGeneralReceivedMessage(null, axPlayerController.annotations.loggedInUser.ID, messageID, true);
                    }
                }

                if (unreadGeneralMessages.Rows.Count > 0)
                {
                    IAGeneralMessagesListByID unreadGeneralMessagesToSendToIA = new IAGeneralMessagesListByID();

                    foreach (DataRow row in unreadGeneralMessages.Rows)
                    {
                        var message = axPlayerController.annotations.GetMessageFromDataRowForAnnotationID(row);

                        if (message != null)
                        {
                            //GET PROJECT ID TO ADD TO RAISED EVENT
                            unreadGeneralMessagesToSendToIA.projectID = Convert.ToInt32(row["project_id"]);

                            IAMessagesList.Message unreadMessage = new IAMessagesList.Message();
                            unreadMessage.messageID = message.messageID;
                            unreadMessage.message = message.message;
                            unreadMessage.msgSender = message.msgSender;
                            unreadMessage.senderID = message.senderID;
                            // SpecifyKind labels the stored time as UTC without shifting it, so
                            // consumers that convert to local time treat it as UTC and not as
                            // local time.
                            unreadMessage.timeStampUTC = DateTime.SpecifyKind(message.timeStampUTC, DateTimeKind.Utc);

                            unreadGeneralMessagesToSendToIA.messages.Add(unreadMessage);
                        }
                    }

                    return unreadGeneralMessagesToSendToIA;
                }
            }

            return null;
        }
        /// <summary>
        /// Loads unread messages for the current annotation tab, or for the current data detection
        /// when bDataDetections is true, and handles the rows as in the general case. The table is
        /// stored in UnreadAnnotationMessages or UnreadDataDetectionMessages, then set back to null
        /// only after an event is raised. The worker checks that property to decide whether to
        /// query again. These events are raised directly on the calling worker thread, not through
        /// the Dispatcher.
        /// </summary>
        private void GetUnreadMessages(AnnotationsDBHelper threadDBHelper, bool bDataDetections=false)
        {
            cPostGresDatabase threadDB = threadDBHelper.GetDB();
            if (threadDB != null)
            {
                // The annotation tab ID is the default; the flag swaps in dataDetectionID. The ID
                // chosen here is also stamped on the outgoing list, so handlers know which item
                // the messages belong to.
                long annotationID = axPlayerController.annotations.CurrentAnnotationTabID;
                if(bDataDetections)
                {
                    annotationID = axPlayerController.annotations.dataDetectionID;
                }
                var unreadMessages = axPlayerController.annotations.GetAnnotationUnreadMessages(threadDBHelper, axPlayerController.annotations.loggedInUser.ID, annotationID);

                if (unreadMessages != null)
                {
                    bool bMacroExists = unreadMessages.Columns.Contains("message_source");

                    //mark all unread messages as read
                    foreach (DataRow row in unreadMessages.Rows)
                    {
                        int messageID = Convert.ToInt32(row["message_id"]);

                        // Process Macros
                        if (bMacroExists)
                        {
                            var messageSource = Convert.ToUInt16(row["message_source"]);

                            if (messageSource == 1)
                            {
                                if (row["message_text"] != null)
                                {
                                    row["message_text"] = CommonControls.Code.MainPlayer.AnnotationProject.ImportReportAsAnnotationsHelper.ProcessMacroIris(axPlayerController, row["message_text"].ToString());
                                }
                            }
                        }

                        // Create Received message in the Database
                        threadDB.ReceivedMessages_InsertOrUpdateReceivedMessage(null, axPlayerController.annotations.loggedInUser.ID, messageID, true);
                    }
                }
                // The table is stored even when it is null or empty, which lets the worker's next
                // pass query again. A table with rows is replaced by null below only when at least
                // one row converts into a message.
                if (bDataDetections)
                {
                    axPlayerController.annotations.UnreadDataDetectionMessages = unreadMessages;
                }
                else
                {
                    axPlayerController.annotations.UnreadAnnotationMessages = unreadMessages;
                }

                if (unreadMessages != null && unreadMessages.Rows.Count > 0)
                {
                    IAAnnotationMessagesListByID unreadMessagesToSendToIA = new IAAnnotationMessagesListByID();
                    unreadMessagesToSendToIA.annotationID = annotationID;

                    //call to raise Unread messages Event
                    foreach (DataRow row in unreadMessages.Rows)
                    {
                        var message = axPlayerController.annotations.GetMessageFromDataRowForAnnotationID(row);

                        if (message != null)
                        {
                            string attachmentThumbnailBase64Encoded = null;
                            // The thumbnail is taken from the row, not the converted message, and
                            // a DBNull column becomes a null string.
                            if (row["attachment_thumbnail"] != DBNull.Value)
                            {
                                attachmentThumbnailBase64Encoded = row["attachment_thumbnail"].ToString();
                            }

                            // An Attachment object is always attached to the message. When the
                            // message has no attachment, its fields keep their defaults, so
                            // consumers get an empty attachment instead of null.
                            IAMessagesList.Attachment attachment = new IAMessagesList.Attachment();
                            if (message.attachment != null)
                            {
                                attachment.filename = message.attachment.Filename;
                                attachment.attachmentType = message.attachment.AttachmentType;
                                attachment.properties = message.attachment.Properties;
                                attachment.thumbnailBase64Encoded = attachmentThumbnailBase64Encoded;
                                attachment.uploadedPath = message.attachment.UploadedPath;
                                attachment.downloadedPath = message.attachment.DownloadedPath;
                            }

                            IAMessagesList.Message unreadMessage = new IAMessagesList.Message();
                            unreadMessage.messageID = message.messageID;
                            unreadMessage.message = message.message;
                            unreadMessage.attachment = attachment;
                            unreadMessage.msgSender = message.msgSender;
                            unreadMessage.senderID = message.senderID;
                            unreadMessage.timeStampUTC = DateTime.SpecifyKind(message.timeStampUTC, DateTimeKind.Utc);

                            unreadMessagesToSendToIA.messages.Add(unreadMessage);
                        }
                    }

                    if (unreadMessagesToSendToIA.messages.Count > 0)
                    {
                        if (bDataDetections)
                        {
                            var messageEvent = new CommonControls.Code.MainPlayer.Data.Annotations.ReceivedAnnotationMessageEventArgs()
                            {
                                messages = unreadMessagesToSendToIA
                            };

                            axPlayerController.annotations.OnReceivedDataDetectionMessage(messageEvent);
                            axPlayerController.annotations.UnreadDataDetectionMessages = null;
                        }
                        else
                        {
                            var messageEvent = new CommonControls.Code.MainPlayer.Data.Annotations.ReceivedAnnotationMessageEventArgs()
                            {
                                messages = unreadMessagesToSendToIA
                            };

                            axPlayerController.annotations.OnReceivedAnnotationMessage(messageEvent);
                            axPlayerController.annotations.UnreadAnnotationMessages = null;
                        }
                    }
                }
            }
        }

        public String DataExchangeFilename { get; set; } = null;

        /// <summary>
        /// Runs the conversion utility from the application directory and blocks until it exits.
        /// All three paths are required, and if any is null nothing runs and no output is written.
        /// Each value is wrapped in double quotes, and quotes in the product string are doubled so
        /// that it stays one argument; for example, a"b is passed as a""b.
        /// </summary>
        public void ConvertTimecodeToFramesWithAXUtilities(String sVideoFilename, String sTimecodesFilename, String sOutputFilename)
        {
            if (sVideoFilename != null && sTimecodesFilename != null && sOutputFilename != null)
            {
                Process process = new Process();
                StringBuilder sb = new StringBuilder();
                sb.Append(axPlayerController.GenerateProductString().Replace("\"", "\"\""));

                process.StartInfo.Arguments = "/outputfilename=\"" + sOutputFilename + "\" /videofilename=\"" + sVideoFilename + "\" /timecodesfile=\"" + sTimecodesFilename + "\" /ProductInfo=\"" + sb.ToString() + "\"";
                process.StartInfo.FileName = CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.ApplicationDirectory + "\\AXUtilities.exe";
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                // Standard output is redirected and read asynchronously with no handler attached.
                // This drains the pipe so the child process is not stalled by a full buffer while
                // WaitForExit blocks.
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                //Start conversion.
                process.Start();

                // give up CPU time
                process.PriorityClass = ProcessPriorityClass.BelowNormal;
                process.BeginOutputReadLine();
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Converts each annotation's timecode to a frame number through the external utility, then
        /// updates the matching loaded annotations. The input file gets one "id,timecode" line per
        /// dictionary entry, and the output is read back as "id,frame" lines. For example, an
        /// output line "12,25" gives annotation 12 a frameNumber of 25 and a time from
        /// GetTimeFromFrame(25, FrameRate, false). Nothing happens if either argument is null or
        /// the dictionary is empty.
        /// </summary>
        private void RecalculateTimecodeToFrames(ObservableCollection<Annotation> LoadedAnnotations, Dictionary<int, String> AnnotationIDTimeCodes)
        {
            if (LoadedAnnotations != null && AnnotationIDTimeCodes != null && AnnotationIDTimeCodes.Count > 0)
            {
                StreamWriter timecodeSW = null;
                // GetTempFileName creates an empty file, so the path exists before the writer
                // opens it. The writer is created lazily on the first pair, which always happens
                // because the dictionary is known to be non-empty here.
                String sTimecodesFilename = System.IO.Path.GetTempFileName();
                foreach (KeyValuePair<int, String> pair in AnnotationIDTimeCodes)
                {
                    if (timecodeSW == null)
                    {
                        timecodeSW = new StreamWriter(sTimecodesFilename);
                    }

                    if (timecodeSW != null)
                    {
                        timecodeSW.WriteLine(pair.Key.ToString() + "," + pair.Value.ToString());
                    }
                }

                if (timecodeSW != null)
                {
                    // The writer must be closed before the utility starts, so every line is
                    // flushed to disk; otherwise the utility could read a truncated timecode file.
                    timecodeSW.Close();
                }

                // The output file also exists empty from the start. If the utility writes nothing,
                // the read loop finds no lines and no annotation changes.
                String sOutputFilename = System.IO.Path.GetTempFileName();
                // Frames are always computed against the first video of the current asset package,
                // whatever the annotations belong to.
                ConvertTimecodeToFramesWithAXUtilities(axPlayerController.currentAssetPackage.videos[0].path, sTimecodesFilename, sOutputFilename);

                if (timecodeSW != null)
                {
                    timecodeSW.Dispose();
                }

                // The using block closes the reader before File.Delete runs below; an open reader
                // would keep the file locked and the delete would fail.
                using (StreamReader FrameNumbersSR = new StreamReader(sOutputFilename))
                {
                    String line = null;
                    while ((line = FrameNumbersSR.ReadLine()) != null)
                    {
                        String[] FrameNumbersKeyValue = line.Split(',');
                        // Lines that do not split into exactly two fields are skipped, and IDs
                        // with no matching annotation in LoadedAnnotations are ignored.
                        if (FrameNumbersKeyValue.Length == 2)
                        {
                            int iAnnotationID = Convert.ToInt32(FrameNumbersKeyValue[0]);
                            Annotation anno = LoadedAnnotations.FirstOrDefault(x => x.AnnotationID == iAnnotationID);

                            if (anno != null)
                            {
                                // The frame is parsed as a 32-bit value and then widened to long
                                // for frameNumber and GetTimeFromFrame.
                                long tempFrameNumber = Convert.ToInt32(FrameNumbersKeyValue[1]);

                                anno.frameNumber = tempFrameNumber;
                                anno.time = VideoMaths.GetTimeFromFrame(tempFrameNumber, axPlayerController.FrameRate, false);
                            }
                        }
                    }
                }

                File.Delete(sTimecodesFilename);
                File.Delete(sOutputFilename);
            }
        }
        #endregion

        #region BACKGROUND WORKER - CHECK FOR ANNOTATION CHANGES
        /// <summary>
        /// Runs on its own worker thread until cancelled. Each pass reconnects if needed, applies
        /// annotation priorities, and then, only when the user is not interacting, resyncs the data
        /// detection type lists and reloads the project's annotations into m_updatedAnnotations and
        /// m_updatedDataDetections. Unlike the message loop it does not take thisLock2; it uses
        /// thisLock only around type list updates. Passes are spaced by m_iSleepCountRepetition
        /// steps of 100 ms.
        /// </summary>
        private void backgroundWorkerCheckAnnotationChanges_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;

            if (threadDBHelperCheckAnnotations == null)
            {
                threadDBHelperCheckAnnotations = SetThreadsDBConnections();
            }

            var threadDBHelper = threadDBHelperCheckAnnotations;

            while (!worker.CancellationPending)
            {
                if (axPlayerController.annotations.CurrentConnectionOpen)
                {
                    if (axPlayerController.annotations.currentProject != null && axPlayerController.annotations.CurrentConnectionOpen && axPlayerController.annotations.loggedInUser != null)
                    {
                        try
                        {
                            Thread.Sleep(10);

                            // A missing database triggers a reconnect attempt, as in the message
                            // loop, and a failure sets m_bCloseDBConnection while the pass carries
                            // on.
                            if (threadDBHelper.GetDB() == null)
                            {
                                if (!ChangeThreadsDBConnections(threadDBHelper))
                                {
                                    m_bCloseDBConnection = true;
                                }
                            }

                            if (worker.CancellationPending)
                                break;

                            // Every priority in the list is applied again on each pass, from the
                            // worker thread.
                            if (axPlayerController.annotations.AnnotationPriorities != null)
                            {
                                foreach (AnnotationPriority apriority in axPlayerController.annotations.AnnotationPriorities)
                                    axPlayerController.annotations.SetPriority(apriority);
                            }

                            if (worker.CancellationPending)
                                break;

                            // Database reads are skipped while the user moves a shape, drags a
                            // handle, holds mouse capture or has text box focus. In that case the
                            // pass goes straight to the 10 ms sleep and tries again, with no long
                            // wait.
                            if (!axPlayerController.annotations.MoveShape && !m_bDragHandle && !m_bMouseCapture && !m_bMouseCapture && !m_bTextboxFocus)
                            {
                                int iStartX = 0, iStartY = 0, iSrcWidth = 0, iSrcHeight = 0;
                                // The active picture's position and size are read once per pass
                                // and passed to GetAnnotationsFromDatabase; they stay 0 if the
                                // controller leaves them unchanged.
                                axPlayerController.GetActivePicturePos(ref iStartX, ref iStartY, ref iSrcWidth, ref iSrcHeight);

                                if (axPlayerController.annotations.CurrentConnectionOpen)
                                {
                                    try
                                    {
                                        // Interaction is checked again after reading the picture
                                        // position because the user may have started dragging or
                                        // typing in the meantime. If so, both pending result
                                        // fields are set to null instead of being refreshed.
                                        if (axPlayerController.annotations.MoveShape || m_bDragHandle || m_bMouseCapture || m_bTextboxFocus)
                                        {
                                            m_updatedAnnotations = null;
                                            m_updatedDataDetections = null;
                                        }
                                        else
                                        {
                                            if (axPlayerController.annotations.annotations != null)
                                            {
                                                //Test whether the thread needs to be cancelled at this point
                                                if (worker.CancellationPending)
                                                    break;

                                                //Get the data detections. Only those reports that have been attached to a clip
                                                var dataDetections = threadDBHelper.GetDB().Projects_GetDataDetectionsList(axPlayerController.annotations.currentProject.ProjectID);

                                                //Test whether the thread needs to be cancelled at this point
                                                if (worker.CancellationPending)
                                                    break;

                                                Annotation.DataDetection importedReportSegments = null; // Data detections and their types from the JSON
                                                                                                        //Minor optimisation. No point if no reports are attached to a clip.
                                                if (dataDetections != null)
                                                {

                                                    // The data_detection_list column holds the text that
                                                    // GetDataDetectionFromJSON parses. An empty value
                                                    // takes the else branch, which clears the type
                                                    // lists.
                                                    String sXML = dataDetections["data_detection_list"].ToString();
                                                    if (!string.IsNullOrEmpty(sXML))
                                                    {
                                                        //Test whether the thread needs to be cancelled at this point
                                                        if (worker.CancellationPending)
                                                            break;

                                                        //Get the data detections from the JSON
                                                        importedReportSegments = CommonControls.Code.MainPlayer.Data.Annotations.GetDataDetectionFromJSON(sXML);

                                                        //Test whether the thread needs to be cancelled at this point
                                                        if (worker.CancellationPending)
                                                            break;

                                                        // If the parsed data has no types, the current
                                                        // grouped and flat lists are kept unchanged.
                                                        if (importedReportSegments.dataDetectionTypes != null)
                                                        {
                                                            //Get the Data Detection Types in order of their type and group
                                                            ListCollectionView groupedDataDetectionTypes = DataDetectionTypes.SetAsCollection(importedReportSegments.dataDetectionTypes);

                                                            //Test whether the thread needs to be cancelled at this point
                                                            if (worker.CancellationPending)
                                                                break;

                                                            //The new list does not match the one that we already have
                                                            if (!DataDetectionTypes.CompareGroupedSegments(axPlayerController.annotations.groupedDataDetectionsTypes, groupedDataDetectionTypes))
                                                            {
                                                                // Under thisLock, the grouped list and the sync
                                                                // event are set synchronously on the UI thread, and
                                                                // the flat dataDetectionTypes list is set on the
                                                                // worker after Invoke returns. Both lists change
                                                                // within one locked section.
                                                                lock (thisLock)
                                                                {
                                                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                                                    {
                                                                        //Set the new group data detection types, used to show the tree list of data detection types
                                                                        axPlayerController.annotations.groupedDataDetectionsTypes = groupedDataDetectionTypes;
                                                                        // The grouped view's items are cast to
                                                                        // DataDetectionTypeAndGroup to build the list that
                                                                        // goes out with the event.
                                                                        List<CommonControls.Code.MainPlayer.Data.Annotations.DataDetectionTypeAndGroup> syncedDataDetectionsList = groupedDataDetectionTypes.Cast<CommonControls.Code.MainPlayer.Data.Annotations.DataDetectionTypeAndGroup>().ToList();
                                                                        //Call the event so the data detections list is set
                                                                        var messageEvent = new CommonControls.Code.MainPlayer.Data.Annotations.SyncedDataDetectionsListEventArgs()
                                                                        {
                                                                            syncedDataDetectionsList = syncedDataDetectionsList
                                                                        };

                                                                        axPlayerController.annotations.OnSyncedDataDetectionsList(messageEvent);
                                                                    }));

                                                                    //Extract the individual segment types
                                                                    axPlayerController.annotations.dataDetectionTypes = CommonControls.Code.MainPlayer.Data.Annotations.ExtractIndividualSegmentTypes(importedReportSegments.dataDetectionTypes);
                                                                }
                                                            }

                                                            //Test whether the thread needs to be cancelled at this point
                                                            if (worker.CancellationPending)
                                                                break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        //Test whether the thread needs to be cancelled at this point
                                                        if (worker.CancellationPending)
                                                            break;

                                                        //There are no data detections for this clip. Make the lists empty.
                                                        if (axPlayerController.annotations.dataDetectionTypes != null || axPlayerController.annotations.groupedDataDetectionsTypes != null)
                                                        {
                                                            lock (thisLock)
                                                            {
                                                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                                                {
                                                                    axPlayerController.annotations.dataDetectionTypes = null;
                                                                    axPlayerController.annotations.groupedDataDetectionsTypes = null;
                                                                    var messageEvent = new CommonControls.Code.MainPlayer.Data.Annotations.SyncedDataDetectionsListEventArgs()
                                                                    {
                                                                        syncedDataDetectionsList = null
                                                                    };

                                                                    axPlayerController.annotations.OnSyncedDataDetectionsList(messageEvent);
                                                                }));
                                                            }
                                                        }

                                                        //Test whether the thread needs to be cancelled at this point
                                                        if (worker.CancellationPending)
                                                            break;
                                                    }
                                                }

                                                //Test whether the thread needs to be cancelled at this point
                                                if (worker.CancellationPending)
                                                    break;

                                                //Get the database connections, we will only do it once per loop
                                                cPostGresDatabase threadDB = threadDBHelper.GetDB();
                                                if (threadDB != null)
                                                {//Get all the annotations of this project and user from the Database
                                                    // All annotations for the current project and user
                                                    // are loaded in one call, using the picture geometry
                                                    // read at the start of the pass.
                                                    var annList = axPlayerController.annotations.GetAnnotationsFromDatabase(axPlayerController.annotations.currentProject.ProjectID, axPlayerController.annotations.loggedInUser.ID, threadDB, iStartX, iStartY, iSrcWidth, iSrcHeight);

                                                    ////Test whether the thread needs to be cancelled at this point
                                                    if (worker.CancellationPending)
                                                        break;

                                                    // m_updatedAnnotations is set on the worker even
                                                    // when annList is null. m_updatedDataDetections is
                                                    // recomputed on the UI thread only if a project is
                                                    // still open and annList is non-null; otherwise it
                                                    // keeps its previous value.
                                                    m_updatedAnnotations = annList;

                                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        if (axPlayerController.annotations.currentProject != null)
                                                        {
                                                            if (annList != null)
                                                            {
                                                                // Only annotations of type DATA_DETECTION are
                                                                // converted into the data detection list.
                                                                m_updatedDataDetections = CommonControls.Code.MainPlayer.Data.Annotations.ConvertAnnotationsToDataDetections(annList.Where(x => x.type == Annotation.ANNOTATION_TYPE.DATA_DETECTION));
                                                            }
                                                        }
                                                    }));
                                                }
                                            }
                                        }

                                        //Test whether the thread needs to be cancelled at this point
                                        if (worker.CancellationPending)
                                            break;

                                        // The idle wait between passes is m_iSleepCountRepetition
                                        // steps of 100 ms, so a value of 30 gives about three
                                        // seconds. Cancellation is checked at every step.
                                        for (int i = 0; i < m_iSleepCountRepetition; i++)
                                        {
                                            if (worker.CancellationPending)
                                            {
                                                e.Cancel = true;
                                                break;
                                            }
                                            Thread.Sleep(100);
                                        }

                                        if (worker.CancellationPending)
                                        {
                                            e.Cancel = true;
                                            break;
                                        }
                                    }
                                    catch (NpgsqlException)
                                    {
                                        // As in the message loop, these failures raise the
                                        // close-connection flag, and the next pass follows after
                                        // the 10 ms sleep with no idle wait.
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
                                    catch (Exception ex)
                                    {
                                        // Other failures are written to the debug output, followed
                                        // by the usual idle wait, which cancellation can cut
                                        // short.
                                        Debug.WriteLine(ex);
                                        for (int i = 0; i < m_iSleepCountRepetition && !worker.CancellationPending; i++)
                                        {
                                            Thread.Sleep(100);
                                        }
                                    }
                                }
                            }

                            Thread.Sleep(10);
                        }
                        catch (Exception ex)
                        {
                            // A failure outside the inner handler is swallowed and the loop goes
                            // straight to the next pass.
                            continue;
                        }
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                }
                else
                {
                    Thread.Sleep(10);
                }
            }

            // The loop exits only through its while condition or a break after a
            // CancellationPending check, so this marks the run as cancelled for
            // RunWorkerCompleted.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        #endregion
    }
}
