/*
 * Holds the per-session state of the annotation and chat subsystem: sign-out and timeout flags,
 * the signed-in user, chat histories, refresh triggers, and the queues of attachments and packages
 * waiting for upload or download. Most members are properties that raise PropertyChanged only when
 * the value actually changes, so bound views and other listeners react to real transitions. The
 * methods build tooltip text from asset metadata XML, read general chat messages from PostgreSQL
 * into a list for other clients, check whether an attachment has finished uploading before a
 * download starts, and finish the current download. Database failures are logged on the UI
 * dispatcher and mark the connection as closed through CurrentConnectionOpen.
 */
using CaptionsDecoderLibrary;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Controls.MainPlayer;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using CommonControls.resources;
using DatabaseCOM;
using Ionic.Zip;
using IrisDB;
using Newtonsoft.Json;
using Npgsql;
using IXVELIO;
using IXVELIO.Object;
using SubtitleConverter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using cPostGresDatabase = CommonControls.Code.MainPlayer.Database.cPostGresDatabase;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Annotations : ObjectWithNotifyChanges
    {
        #region Events
        /// <summary>
        /// Raised through OnAddAttachment. The null check means calling it with no subscribers does
        /// nothing.
        /// </summary>
        public event EventHandler<AttachmentArgs> AddAttachment;
        public void OnAddAttachment(AttachmentArgs args)
        {
            if (AddAttachment != null)
            {
                AddAttachment(this, args);
            }
        }
        /// <summary>
        /// Raised through OnAddGeneralAttachment, which does nothing when no handler is subscribed.
        /// </summary>
        public event EventHandler<GeneralAttachmentArgs> AddGeneralAttachment;
        public void OnAddGeneralAttachment(GeneralAttachmentArgs args)
        {
            if (AddGeneralAttachment != null)
            {
                AddGeneralAttachment(this, args);
            }
        }
        /// <summary>
        /// Raised through OnPackageUpload. The handler runs synchronously on the caller's thread.
        /// </summary>
        public event EventHandler<PackageUploadArgs> PackageUpload;
        public void OnPackageUpload(PackageUploadArgs args)
        {
            if (PackageUpload != null)
            {
                PackageUpload(this, args);
            }
        }
        /// <summary>
        /// Raised by FinishDownload when a PACKAGE attachment finishes and was marked to open after
        /// download, in place of launching the file.
        /// </summary>
        public event EventHandler<PackageDownloadedArgs> PackageDownloaded;
        public void OnPackageDownloaded(PackageDownloadedArgs args)
        {
            if (PackageDownloaded != null)
            {
                PackageDownloaded(this, args);
            }
        }
        /// <summary>
        /// Raised by FinishDownload for every download that completes, before any
        /// open-after-download handling, so listeners see the finished attachment while it is still
        /// CurrentAttachmentDownloading.
        /// </summary>
        public event EventHandler<FinishedPackageDownloadArgs> FinishedPackageDownload;
        public void OnFinishedPackageDownload(FinishedPackageDownloadArgs args)
        {
            if(FinishedPackageDownload != null)
            {
                FinishedPackageDownload(this, args);
            }
        }
        #endregion
        /// <summary>
        /// Builds a multi-line tooltip from asset metadata XML: file path and size, size and frame
        /// details for the first video, then one block per audio track. It returns null when the
        /// XML is null or empty, or when the parser returns null. Each block's last line uses
        /// Append rather than AppendLine, and the next block starts its own line, so the result has
        /// no trailing newline. For two audio tracks the audio part reads "Audio Channel 0", its
        /// codec and channel count, a line break, then "Audio Channel 1" with its own two indented
        /// lines.
        /// </summary>
        public string GenerateAssetMetadata(string sXML, AssetPackage assetPackage)
        {            
            if (!string.IsNullOrEmpty(sXML))
            {           
                AssetMetadata assetMetadata = IXVELIO.ProgramPattern.Singleton<AssetMetadataManager>.Instance.ParseAssetMetadata_NotForCurrentAssetPackage(sXML);
                if (assetMetadata == null)
                    return null;
                StringBuilder tooltipAssetMetadata = new StringBuilder();
                // Only the first entry of videos is reported; any other video entries are ignored.
                if (assetMetadata.videos.Count > 0)
                {
                    // File and size are written only when the file exists locally, because
                    // FileInfo.Length needs a real file.
                    if (File.Exists(assetMetadata.videos[0].filename))
                    {
                        tooltipAssetMetadata.AppendLine("File = " + assetMetadata.videos[0].filename);
                        long filesize = new FileInfo(assetMetadata.videos[0].filename).Length;
                        tooltipAssetMetadata.AppendLine("Filesize = " + IXVELIO.Util.Maths.ConvertDigitalUnitsFromBytes(filesize));                        
                    }
                    else if (assetMetadata.videos[0].filename.Contains('%'))
                    {
                        tooltipAssetMetadata.AppendLine("File = " + Path.GetDirectoryName(assetMetadata.videos[0].filename));
                        tooltipAssetMetadata.AppendLine("Filesize = ");
                    }

                    tooltipAssetMetadata.AppendLine("Display Width = " + assetMetadata.videos[0].display_width);
                    tooltipAssetMetadata.AppendLine("Display Height = " + assetMetadata.videos[0].display_height);
                    tooltipAssetMetadata.AppendLine("Frame Rate = " + assetMetadata.videos[0].frame_rate);
                    // Network streams report "N/A" rather than the parsed frame count. A null
                    // assetPackage is treated as not a network stream.
                    tooltipAssetMetadata.AppendLine("Total Frames = " + ((assetPackage != null && assetPackage.isNetworkStream) ? "N/A" : assetMetadata.videos[0].total_frames.ToString()));
                    tooltipAssetMetadata.Append("Video Codec = " + assetMetadata.videos[0].video_codec);
                }
                else
                {
                    tooltipAssetMetadata.AppendLine("File = ");
                    tooltipAssetMetadata.AppendLine("Filesize = ");
                    tooltipAssetMetadata.AppendLine("Display Width = ");
                    tooltipAssetMetadata.AppendLine("Display Height = ");
                    tooltipAssetMetadata.AppendLine("Frame Rate = ");
                    tooltipAssetMetadata.AppendLine("Total Frames = ");
                    tooltipAssetMetadata.Append("Video Codec = ");
                }
                // Ends the "Video Codec" line that was written with Append, so the audio section
                // starts on a new line.
                tooltipAssetMetadata.AppendLine();
                if (assetMetadata.audios.Count > 0)
                {
                    for (int iAudioCount = 0; iAudioCount < assetMetadata.audios.Count; iAudioCount++)
                    {
                        // Every track after the first first closes the previous track's last line,
                        // which was written with Append.
                        if (iAudioCount > 0)
                        {
                            tooltipAssetMetadata.AppendLine(); 
                        }

                        tooltipAssetMetadata.AppendLine("Audio Channel " + iAudioCount);
                        tooltipAssetMetadata.AppendLine("    Audio Codec = " + assetMetadata.audios[iAudioCount].codec);
                        tooltipAssetMetadata.Append("    Audio Channels = " + assetMetadata.audios[iAudioCount].channels);
                    }
                }
                else
                {
                    tooltipAssetMetadata.AppendLine("Audio Codec = ");                    
                    tooltipAssetMetadata.Append("Audio Channels = ");
                }

                return tooltipAssetMetadata.ToString();

            }
            return null;
        }

        /// <summary>
        /// Short, static form of the tooltip: file size when the first video's file exists, then
        /// display width, height and frame rate. It returns null for empty XML or an unparsable
        /// result, but returns an empty string when the metadata has no video entries.
        /// </summary>
        public static string GenerateShortAssetMetadata(string sXML)
        {
            if (!string.IsNullOrEmpty(sXML))
            {               
                AssetMetadata assetMetadata = IXVELIO.ProgramPattern.Singleton<AssetMetadataManager>.Instance.ParseAssetMetadata_NotForCurrentAssetPackage(sXML);
                if (assetMetadata == null)
                    return null;
                StringBuilder tooltipAssetMetadata = new StringBuilder();
                if (assetMetadata.videos.Count > 0)
                {
                    if (File.Exists(assetMetadata.videos[0].filename))
                    {
                        long filesize = new FileInfo(assetMetadata.videos[0].filename).Length;
                        tooltipAssetMetadata.AppendLine("Filesize = " + IXVELIO.Util.Maths.ConvertDigitalUnitsFromBytes(filesize));
                    }

                    tooltipAssetMetadata.AppendLine("Display Width = " + assetMetadata.videos[0].display_width);
                    tooltipAssetMetadata.AppendLine("Display Height = " + assetMetadata.videos[0].display_height);
                    tooltipAssetMetadata.AppendLine("Frame Rate = " + assetMetadata.videos[0].frame_rate);
                }

                // Every line here is written with AppendLine, so any non-empty result ends with a
                // newline.
                return tooltipAssetMetadata.ToString();
            }
            return null;
        }

        /// <summary>
        /// OnCloseWorkspace raises this event only when the args carry non-null workspace details.
        /// The args themselves must not be null, because wsDetails is read from them.
        /// </summary>
        public event EventHandler<WorkspaceDetailsArgs> CloseWorkspace;
        public void OnCloseWorkspace(WorkspaceDetailsArgs args)
        {
            if (CloseWorkspace != null && args.wsDetails != null)
            {
                CloseWorkspace(this, args);
            }
        }

        /// <summary>
        /// Backing field for SignedOutFromClosingIris. Like the other flag properties, its setter
        /// returns early on an equal value, so no notification is raised for a repeated assignment.
        /// </summary>
        private bool _SignedOutFromClosingIris;
        public bool SignedOutFromClosingIris
        {
            get
            {
                return _SignedOutFromClosingIris;
            }
            set
            {
                if (_SignedOutFromClosingIris == value)
                    return;

                _SignedOutFromClosingIris = value;
                OnPropertyChanged("SignedOutFromClosingIris");
            }
        }

        /// <summary>
        /// Backing field for SignedOutFromAnotherPlace. The field and property names differ, so
        /// search for both when tracing uses.
        /// </summary>
        private bool m_bForcedSignout;
        public bool SignedOutFromAnotherPlace
        {
            get { return m_bForcedSignout; }
            set
            {
                if (m_bForcedSignout == value)
                    return;

                m_bForcedSignout = value;
                OnPropertyChanged("SignedOutFromAnotherPlace");
            }
        }
        /// <summary>
        /// Backing field for SignedOutDueToInactivity.
        /// </summary>
        private bool m_bTimedOut;
        public bool SignedOutDueToInactivity
        {
            get { return m_bTimedOut; }
            set
            {
                if (m_bTimedOut == value)
                    return;

                m_bTimedOut = value;
                OnPropertyChanged("SignedOutDueToInactivity");
            }
        }
        /// <summary>
        /// Nullable.Equals compares values, so assigning null when the ID is already null, or the
        /// same number twice, raises no change notification.
        /// </summary>
        private Nullable<Int32> _SystemUserID;
        public Nullable<Int32> SystemUserID
        {
            get
            {
                return _SystemUserID;
            }
            set
            {
                if (Nullable.Equals(_SystemUserID, value))
                    return;

                _SystemUserID = value;
                OnPropertyChanged("SystemUserID");
            }
        }

        /// <summary>
        /// Static, so one timestamp is shared by every Annotations instance. It raises no
        /// PropertyChanged, so bindings do not see updates to it.
        /// </summary>
        private static DateTime m_dtLastActivityTimeStamp;
        public static DateTime LastActivityTimeStamp
        {
            get { return m_dtLastActivityTimeStamp; }
            set { m_dtLastActivityTimeStamp = value; }
        }

        /// <summary>
        /// Set to true by GetGeneralChatMessages when at least one general message row is returned.
        /// Nothing in this file sets it back to false.
        /// </summary>
        private bool _GeneralMessagesLoaded;
        public bool GeneralMessagesLoaded
        {
            get
            {
                return _GeneralMessagesLoaded;
            }
            set
            {
                if (_GeneralMessagesLoaded == value)
                    return;

                _GeneralMessagesLoaded = value;
                OnPropertyChanged("GeneralMessagesLoaded");
            }
        }

        /// <summary>
        /// Unlike the other properties here, this setter has no equality check, so assigning the
        /// same message again still raises PropertyChanged.
        /// </summary>
        private string m_sLogMessage;
        public string LogMessage
        {
            get { return m_sLogMessage; }
            set
            {
                m_sLogMessage = value;
                OnPropertyChanged("LogMessage");
            }
        }

        private GeneralMessagesToLoad _generalMessagesToLoad;
        public GeneralMessagesToLoad generalMessagesToLoad
        {
            get
            {
                return _generalMessagesToLoad;
            }
            set
            {
                if (object.Equals(_generalMessagesToLoad, value))
                    return;

                _generalMessagesToLoad = value;
                OnPropertyChanged("generalMessagesToLoad");
            }
        }

        private AnnotationMessagesToLoad _messagesToLoad;
        public AnnotationMessagesToLoad messagesToLoad
        {
            get
            {
                return _messagesToLoad;
            }
            set
            {
                if (object.Equals(_messagesToLoad, value))
                    return;

                _messagesToLoad = value;
                OnPropertyChanged("messagesToLoad");
            }
        }

        private AnnotationMessagesToLoad _dataDetectionsMessagesToLoad;
        public AnnotationMessagesToLoad dataDetectionsMessagesToLoad
        {
            get
            {
                return _dataDetectionsMessagesToLoad;
            }
            set
            {
                if (object.Equals(_dataDetectionsMessagesToLoad, value))
                    return;

                _dataDetectionsMessagesToLoad = value;
                OnPropertyChanged("dataDetectionsMessagesToLoad");
            }
        }

        /// <summary>
        /// The refresh flags below are used mainly through RefreshGeneralMessages,
        /// RefreshAnnotationMessages and RefreshUsers, which raise the notification without
        /// changing the value.
        /// </summary>
        private bool _bRefreshGeneralMessages;
        public bool bRefreshGeneralMessages
        {
            get
            {
                return _bRefreshGeneralMessages;
            }
            set
            {
                if (_bRefreshGeneralMessages == value)
                    return;

                _bRefreshGeneralMessages = value;
                OnPropertyChanged("bRefreshGeneralMessages");
            }
        }

        private bool _bRefreshAnnotationMessages;
        public bool bRefreshAnnotationMessages
        {
            get
            {
                return _bRefreshAnnotationMessages;
            }
            set
            {
                if (_bRefreshAnnotationMessages == value)
                    return;

                _bRefreshAnnotationMessages = value;
                OnPropertyChanged("bRefreshAnnotationMessages");
            }
        }

        private bool _bRefreshUsers;
        public bool bRefreshUsers
        {
            get
            {
                return _bRefreshUsers;
            }
            set
            {
                if (_bRefreshUsers == value)
                    return;

                _bRefreshUsers = value;
                OnPropertyChanged("bRefreshUsers");
            }
        }

        /// <summary>
        /// Raises the notification directly, because assigning an unchanged value to
        /// bRefreshGeneralMessages would be swallowed by its equality check. Listeners on that
        /// property name reload general messages.
        /// </summary>
        public void RefreshGeneralMessages()
        {
            OnPropertyChanged("bRefreshGeneralMessages");
        }

        /// <summary>
        /// Triggers a reload of annotation messages without changing bRefreshAnnotationMessages,
        /// for the same reason as RefreshGeneralMessages.
        /// </summary>
        public void RefreshAnnotationMessages()
        {
            OnPropertyChanged("bRefreshAnnotationMessages");
        }

        /// <summary>
        /// Triggers a refresh of the user list by raising the bRefreshUsers notification alone.
        /// </summary>
        public void RefreshUsers()
        {
            OnPropertyChanged("bRefreshUsers");
        }

        private DateTime _ReadAnnotationMessagesTimeStamp;
        public DateTime ReadAnnotationMessagesTimeStamp
        {
            get
            {
                return _ReadAnnotationMessagesTimeStamp;
            }
            set
            {
                // DateTime equality compares ticks only, so two timestamps with the same ticks but
                // different DateTimeKind count as equal and raise no notification.
                if (EqualityComparer<DateTime>.Default.Equals(_ReadAnnotationMessagesTimeStamp, value))
                    return;

                _ReadAnnotationMessagesTimeStamp = value;
                OnPropertyChanged("ReadAnnotationMessagesTimeStamp");
            }
        }

        private DateTime _ReadGeneralMessagesTimeStamp;
        public DateTime ReadGeneralMessagesTimeStamp
        {
            get
            {
                return _ReadGeneralMessagesTimeStamp;
            }
            set
            {
                if (EqualityComparer<DateTime>.Default.Equals(_ReadGeneralMessagesTimeStamp, value))
                    return;

                _ReadGeneralMessagesTimeStamp = value;
                OnPropertyChanged("ReadGeneralMessagesTimeStamp");
            }
        }
        private bool _CanLoadAnnotationChatHistory;
        /// <summary>
        /// Just a flag for loading a workspace from the list of workspaces in the tray
        /// </summary>
        public bool CanLoadAnnotationChatHistory
        {
            get
            {
                return _CanLoadAnnotationChatHistory;
            }
            set
            {
                if (_CanLoadAnnotationChatHistory == value)
                    return;

                _CanLoadAnnotationChatHistory = value;
                OnPropertyChanged("CanLoadAnnotationChatHistory");
            }
        }

        /// <summary>
        /// Bound chat history for annotation messages. The equality check uses object.Equals, which
        /// is reference equality unless ChatHistory overrides it.
        /// </summary>
        private CommonControls.Controls.MainPlayer.Dialog.Chat.ChatHistory _AnnotationChatHistory;
        public CommonControls.Controls.MainPlayer.Dialog.Chat.ChatHistory AnnotationChatHistory
        {
            get
            {
                return _AnnotationChatHistory;
            }
            set
            {
                if (object.Equals(_AnnotationChatHistory, value))
                    return;

                _AnnotationChatHistory = value;
                OnPropertyChanged("AnnotationChatHistory");
            }
        }

        private CommonControls.Controls.MainPlayer.Dialog.Chat.ChatHistory _GeneralChatHistory;
        public CommonControls.Controls.MainPlayer.Dialog.Chat.ChatHistory GeneralChatHistory
        {
            get
            {
                return _GeneralChatHistory;
            }
            set
            {
                if (object.Equals(_GeneralChatHistory, value))
                    return;

                _GeneralChatHistory = value;
                OnPropertyChanged("GeneralChatHistory");
            }
        }

        /// <summary>
        /// Thin pass-through to the supplied helper. It adds no error handling, so database
        /// exceptions reach the caller.
        /// </summary>
        public DataRow GetProjectByID(AnnotationsDBHelper dbHelper, int iProjectID)
        {
            return dbHelper.GetProjectByID(iProjectID);
        }

        /// <summary>
        /// Pass-through to the helper for messages of one annotation, seen as the given user.
        /// Exceptions are not caught here.
        /// </summary>
        public System.Data.DataTable GetMessagesInProject(AnnotationsDBHelper dbHelper, int iUserID, long iAnnotationID)
        {
            return dbHelper.GetMessagesInProject(iUserID, iAnnotationID);
        }

        /// <summary>
        /// Loads the general chat messages of a project for a user and converts each row into an
        /// outgoing message, together with its attachment details and sender label. It returns null
        /// when the query returns no table or no rows, or when any exception occurs. On failure the
        /// error is logged on the UI thread and CurrentConnectionOpen is set false, which also
        /// resets DBConnectionEstablished.
        /// </summary>
        public IAGeneralMessagesListByID GetGeneralChatMessages(cPostGresDatabase db, int iUserID, string sSender, string sReceiver, int iProjectID)
        {
            try
            {
                System.Data.DataTable generalMessages = db.GeneralMessages_GetGeneralMessages(iUserID, iProjectID);

                if (generalMessages != null)
                {
                    if (generalMessages.Rows.Count > 0)
                    {
                        GeneralMessagesLoaded = true;
                    }

                    //get contents of the messages
                    if (generalMessages.Rows.Count > 0)
                    {
                        // The list is created only when rows exist, so callers never receive an
                        // empty list, only null.
                        IAGeneralMessagesListByID al = new IAGeneralMessagesListByID();
                        al.projectID = iProjectID;
                        foreach (DataRow row in generalMessages.Rows)
                        {
                            GeneralMessageInfo m = new GeneralMessageInfo();
                            m.messageID = Convert.ToInt32(row["message_id"]);
                            m.senderID = Convert.ToInt32(row["sender_id"]);
                            m.message = row["message_text"].ToString();

                            // Each name part becomes an empty string when the column is DBNull, so
                            // the concatenation below never contains the text of a null.
                            string sUserFirstName = (row["first_name"] != DBNull.Value) ? row["first_name"]?.ToString() : string.Empty;
                            string sUserLastName = (row["last_name"] != DBNull.Value) ? row["last_name"]?.ToString() : string.Empty;
                            string sUserName = (row["login"] != DBNull.Value) ? row["login"]?.ToString() : string.Empty;

                            // Trim drops the joining space when a part is empty. For example,
                            // first name "Ann", last name DBNull and login "ann1" give "Ann
                            // <ann1>". With all three columns empty the sender is an empty string.
                            m.msgSender = (sUserFirstName + " " + sUserLastName).Trim();
                            if (!string.IsNullOrEmpty(sUserName))
                            {
                                m.msgSender += " <" + sUserName + ">"; 
                            }

                            var currenttime = row["sent_time"];
                            // Convert.ToDateTime keeps whatever Kind the provider returns. The
                            // outgoing message below is stamped as UTC with SpecifyKind, which
                            // relabels the value without converting it.
                            m.timeStampUTC = Convert.ToDateTime(currenttime);

                            #region Get Attachments...
                            CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments attachmentDetails = null;
                            string sFilename = null;
                            IAMessagesList.Attachment attachment = null;
                            // An attachment is read only when the row has a filename. Otherwise
                            // message.attachment stays null.
                            if (row["filename"] != DBNull.Value)
                            {
                                attachment = new IAMessagesList.Attachment();
                                sFilename = row["filename"].ToString();
                                // The stored type is read as a 16-bit integer and then cast to
                                // eAttachmentType, so an out-of-range stored number becomes an
                                // unnamed enum value rather than an error.
                                int iAttachmentType = System.Convert.ToInt16(row["attachment_type"]);
                                string sProperties = null;
                                if (row["attachment_properties"] != DBNull.Value)
                                {
                                    sProperties = row["attachment_properties"].ToString();
                                }
                                System.Windows.Media.ImageSource thumbnail = null;
                                byte[] imageBytes = null;
                                string sThumbnail = null;
                                // The thumbnail column holds Base64 text that is decoded into an
                                // image for display. The same Base64 text is forwarded unchanged
                                // in thumbnailBase64Encoded.
                                if (row["attachment_thumbnail"] != DBNull.Value)
                                {
                                    sThumbnail = row["attachment_thumbnail"].ToString();
                                    if (sThumbnail.Length > 0)
                                        imageBytes = Convert.FromBase64String(sThumbnail);
                                    thumbnail = IXVELIO.Util.ImageHelper.GetBitmapFromByteArray(imageBytes);
                                }
                                string sFTPFolderLocation = null;
                                if (row["folder_location"] != null)
                                {
                                    sFTPFolderLocation = row["folder_location"].ToString();
                                }

                                string sDownloadedAttachment = null;
                                if (row["attachment_downloaded_path"] != null)
                                {
                                    sDownloadedAttachment = row["attachment_downloaded_path"].ToString();
                                }

                                // attachmentDetails is the instance handed to the upload and
                                // thumbnail helpers below. m.attachment is built separately from
                                // the same values, so it is a different object.
                                attachmentDetails = new ChatMessage.Attachments()
                                {
                                    MessageType = ChatMessage.Attachments.eMessageType.GENERAL,
                                    ID = m.messageID,
                                    Filename = sFilename,
                                    AttachmentType = (ChatMessage.Attachments.eAttachmentType)iAttachmentType,
                                    Properties = sProperties,
                                    thumbnail = thumbnail,
                                    UploadedPath = sFTPFolderLocation,
                                    DownloadedPath = sDownloadedAttachment
                                };

                                // An empty uploaded path means the file has not reached the FTP
                                // store yet. It is queued only when an FTP address is configured;
                                // otherwise it stays unqueued for this load.
                                if (attachmentDetails.UploadedPath == null || attachmentDetails.UploadedPath == "")
                                {
                                    //add each message attachment to the attachment dictionary ready to be uploaded.
                                    if (FTPIPAddress != null)
                                    {
                                        AddAttachmentToUploadQueue(attachmentDetails);
                                    }
                                }
                                // Asks for a thumbnail to be produced when the row had none.
                                if (attachmentDetails.thumbnail == null)
                                {
                                    AddThumbnailForAttachment(attachmentDetails);
                                }


                                m.attachment = new ChatMessage.Attachments()
                                {
                                    MessageType = ChatMessage.Attachments.eMessageType.GENERAL,
                                    ID = m.messageID,
                                    Filename = sFilename,
                                    AttachmentType = (ChatMessage.Attachments.eAttachmentType)iAttachmentType,
                                    Properties = sProperties,
                                    thumbnail = thumbnail,
                                    UploadedPath = sFTPFolderLocation,
                                    DownloadedPath = sDownloadedAttachment
                                };

                                #region Assign to the AttachmentList class for comms to other clients...
                                // Copies the attachment fields into the serialisable attachment
                                // sent to other clients. The thumbnail goes as the original Base64
                                // string, not as the decoded image.
                                if (m.attachment != null)
                                {
                                    attachment.filename = m.attachment.Filename;
                                    attachment.attachmentType = m.attachment.AttachmentType;
                                    attachment.properties = m.attachment.Properties;
                                    attachment.thumbnailBase64Encoded = sThumbnail;
                                    attachment.uploadedPath = m.attachment.UploadedPath;
                                    attachment.downloadedPath = m.attachment.DownloadedPath;
                                }
                                #endregion
                            }
                            #endregion

                            // Each row becomes one IAMessagesList.Message, added to the list in
                            // the order the query returned the rows.
                            IAMessagesList.Message message = new IAMessagesList.Message();
                            message.messageID = m.messageID;
                            message.message = m.message;
                            message.attachment = attachment;
                            message.msgSender = m.msgSender;
                            message.senderID = m.senderID;
                            message.timeStampUTC = DateTime.SpecifyKind(m.timeStampUTC, DateTimeKind.Utc);
                            al.messages.Add(message);
                        }

                        return al;
                    }
                }
            }
            catch (NpgsqlException npe)
            {
                // Logging is marshalled to the UI thread with Dispatcher.Invoke, which blocks this
                // thread until the log call finishes. This is needed when the method runs on a
                // worker thread.
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() => {
                    cPostGresDatabase.LogError(npe);
                }));
                // Marks the connection as lost, which through the setter also clears
                // DBConnectionEstablished and notifies usersInChat.
                CurrentConnectionOpen = false;
            }
            catch (IOException ioException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() => {
                    cPostGresDatabase.LogError(ioException);
                }));
                CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException pe)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() => {
                    cPostGresDatabase.LogError(pe);
                }));
                CurrentConnectionOpen = false;
            }
            catch (Exception e)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() => {
                    cPostGresDatabase.LogError(e);
                }));
                CurrentConnectionOpen = false;
            }
            return null;
        }

        /// <summary>
        /// The flags from here on are plain notifying booleans. Their meaning comes from the
        /// listeners that react to them, not from this file.
        /// </summary>
        private bool _UserLogout;
        public bool UserLogout
        {
            get
            {
                return _UserLogout;
            }
            set
            {
                if (_UserLogout == value)
                    return;

                _UserLogout = value;
                OnPropertyChanged("UserLogout");
            }
        }

        /// <summary>
        /// Horizontal DPI stored for other code to read. The setter uses exact double equality, so
        /// any change in value raises a notification.
        /// </summary>
        private double _dpiX;
        public double dpiX
        {
            get
            {
                return _dpiX;
            }
            set
            {
                if (_dpiX == value)
                    return;

                _dpiX = value;
                OnPropertyChanged("dpiX");
            }
        }

        private double _dpiY;
        public double dpiY
        {
            get
            {
                return _dpiY;
            }
            set
            {
                if (_dpiY == value)
                    return;

                _dpiY = value;
                OnPropertyChanged("dpiY");
            }
        }

        private bool _AnnotationListChanged;
        public bool AnnotationListChanged
        {
            get
            {
                return _AnnotationListChanged;
            }
            set
            {
                if (_AnnotationListChanged == value)
                    return;

                _AnnotationListChanged = value;
                OnPropertyChanged("AnnotationListChanged");
            }
        }

        /// <summary>
        /// The setter does nothing on an unchanged value. On a change to false it clears
        /// DBConnectionEstablished first. Every change then notifies both usersInChat and
        /// CurrentConnectionOpen, so chat user lists refresh whenever connectivity flips.
        /// </summary>
        public bool CurrentConnectionOpen
        {
            get
            {
                return m_bCurrentConnectionOpen;
            }
            set
            {
                if (m_bCurrentConnectionOpen == value)
                    return;

                if (!value)
                {
                    //connection lost or closed. Reset the Data base connection flag for Chat.
                    DBConnectionEstablished = false;
                }

                m_bCurrentConnectionOpen = value;
                // usersInChat is notified although it was not assigned here, so views bound to it
                // re-evaluate against the new connection state.
                OnPropertyChanged("usersInChat");
                OnPropertyChanged("CurrentConnectionOpen");
            }
        }

        private bool _SignOutInitiated;
        public bool SignOutInitiated
        {
            get
            {
                return _SignOutInitiated;
            }
            set
            {
                if (_SignOutInitiated == value)
                    return;

                _SignOutInitiated = value;
                OnPropertyChanged("SignOutInitiated");
            }
        }

        private bool _IgnoreUserTimeOut;
        public bool IgnoreUserTimeOut
        {
            get
            {
                return _IgnoreUserTimeOut;
            }
            set
            {
                if (_IgnoreUserTimeOut == value)
                    return;

                _IgnoreUserTimeOut = value;
                OnPropertyChanged("IgnoreUserTimeOut");
            }
        }

        private bool _LoggingOut;
        public bool LoggingOut
        {
            get
            {
                return _LoggingOut;
            }
            set
            {
                if (_LoggingOut == value)
                    return;

                _LoggingOut = value;
                OnPropertyChanged("LoggingOut");
            }
        }

        private bool bClosingProject;
        /// <summary>
        /// Just a flag to mean that a project is being closed, then some more routines that rely on the Project to be open my be avoided.
        /// </summary>
        public bool ClosingProject
        {
            get
            {
                return bClosingProject;
            }
            set
            {
                if (bClosingProject == value)
                    return;

                bClosingProject = value;
                OnPropertyChanged("ClosingProject");
            }
        }

        /// <summary>
        /// Equals on two dictionaries is reference equality, so assigning a different dictionary
        /// with the same contents still notifies. Changing entries inside the dictionary never
        /// raises a notification.
        /// </summary>
        private Dictionary<int, FileAttachmentsForUpload> m_FileAttachments;
        public Dictionary<int, FileAttachmentsForUpload> FileAttachments
        {
            get
            {
                return m_FileAttachments;
            }
            set
            {
                if (Equals(FileAttachments, value))
                    return;

                m_FileAttachments = value;
                OnPropertyChanged("FileAttachments");
            }
        }

        /// <summary>
        /// Same rules as FileAttachments, for attachments on general messages.
        /// </summary>
        private Dictionary<int, FileAttachmentsForUpload> m_GeneralFileAttachments;
        public Dictionary<int, FileAttachmentsForUpload> GeneralFileAttachments
        {
            get
            {
                return m_GeneralFileAttachments;
            }
            set
            {
                if (Equals(GeneralFileAttachments, value))
                    return;

                m_GeneralFileAttachments = value;
                OnPropertyChanged("GeneralFileAttachments");
            }
        }

        /// <summary>
        /// Packages waiting for upload, keyed by an integer. Only replacing the whole dictionary
        /// raises a notification.
        /// </summary>
        private Dictionary<int, PackageAttachment> m_packagesForUpload;
        public Dictionary<int, PackageAttachment> PackagesForUpload
        {
            get
            {
                return m_packagesForUpload;
            }
            set
            {
                if (Equals(PackagesForUpload, value))
                    return;

                m_packagesForUpload = value;
                OnPropertyChanged("PackagesForUpload");
            }
        }

        #region Project cancel upload
        /// <summary>
        /// Abandons the attachment being uploaded: it resets that attachment's progress and started
        /// flag, takes it out of attachmentsToUpload, and clears CurrentAttachmentUploading so
        /// another upload can start. It does nothing when no upload is current.
        /// </summary>
        public void CancelledUpload()
        {
            if (CurrentAttachmentUploading != null)
            {
                CurrentAttachmentUploading.UploadProgress = 0;
                CurrentAttachmentUploading.StartedUpload = false;
                attachmentsToUpload.Remove(CurrentAttachmentUploading);
                CurrentAttachmentUploading = null;
            }
        }
        #endregion

        #region Message Attachment Upload Function
        /// <summary>
        /// Returns true when the attachment's FTP folder location is not yet recorded in the
        /// database, meaning its upload has not finished and a download should not start. In GUI
        /// mode it also warns the user. It returns false when the location exists, and also when a
        /// database error occurs; in that case the error is logged and the controller's annotations
        /// instance is marked disconnected.
        /// </summary>
        public bool EnsureAttachmentNotUploadingBeforeDoingDownload(ChatMessage.Attachments attachment)
        {
            AXPlayerController controller = AXPlayerController.Instance();

            try
            {
                cPostGresDatabase db = cPostGresDatabase.Instance();
                DataRow row = null;

                // The lookup table depends on the message type. A type not listed here leaves row
                // null, which is treated below as still uploading.
                switch (attachment.MessageType)
                {
                    case ChatMessage.Attachments.eMessageType.ANNOTATION:
                        {
                            row = db.Messages_GetFTPFolderLocation(attachment.ID);
                            break;
                        }
                    case ChatMessage.Attachments.eMessageType.GENERAL:
                        {
                            row = db.GeneralMessages_GetFTPFolderLocation(attachment.ID);
                            break;
                        }
                    case ChatMessage.Attachments.eMessageType.PACKAGE:
                        {
                            row = db.Project_GetFTPFolderLocation(attachment.ID);
                            break;
                        }
                }

                // A missing row and a DBNull folder_location are both treated as an upload that
                // has not finished.
                if (row == null || row["folder_location"] == DBNull.Value)
                {
                    // display a warning message
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(Application.Current.MainWindow, string.Format(resources.Strings.CurrentlyUploading, attachment.Filename), Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);                        
                    }
                    return true;
                }

                return false;
            }
            catch (NpgsqlException npe)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() => {
                    cPostGresDatabase.LogError(npe);
                }));
                // The connection flag is cleared on the controller's annotations object, not
                // directly on this one.
                controller.annotations.CurrentConnectionOpen = false;
            }
            catch (IOException ioException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() => {
                    cPostGresDatabase.LogError(ioException);
                }));
                controller.annotations.CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException pe)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() => {
                    cPostGresDatabase.LogError(pe);
                }));
                controller.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception e)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() => {
                    cPostGresDatabase.LogError(e);
                }));
                controller.annotations.CurrentConnectionOpen = false;
            }

            return false;
        }
        #endregion

        #region Message Attachment Download Function
        /// <summary>
        /// Called to indicate that a download has finished.
        /// </summary>
        public void FinishDownload()
        {
            // Does nothing when no download is current.
            if (CurrentAttachmentDownloading != null)
            {
                bool bExtractFile = true;

                // For a multi-file item, the next file is started while FileNumber is below
                // Files.Count. The attachment then stays current and nothing below runs until the
                // last file has finished. For example, with three files this branch is taken while
                // FileNumber is 1 or 2, and completion runs once it reaches 3.
                if (CurrentAttachmentDownloading.Files != null)
                {
                    if (CurrentAttachmentDownloading.FileNumber < CurrentAttachmentDownloading.Files.Count)
                    {
                        bExtractFile = false;
                        StartDownloadNextItemInPackage();
                    }
                }

                if (bExtractFile)
                {
                    CurrentAttachmentDownloading.DownloadProgress = 0;
                    CurrentAttachmentDownloading.StartedDownload = false;

                    // check if the file is a package
                    if (CurrentAttachmentDownloading.Tag != null && (bool)CurrentAttachmentDownloading.Tag)
                    {
                        AXPlayerController controller = AXPlayerController.Instance();
                        StateSettings stateSettings = StateSettingsManager.Instance.data;
                        AssetPackage assetPackage = new AssetPackage
                        {
                            openFilePath = CurrentAttachmentDownloading.DownloadedPath,
                            videos = new ObservableCollection<CommonClass.Data.AssetPackage.VideoAsset>() { new CommonClass.Data.AssetPackage.VideoAsset() { path = CurrentAttachmentDownloading.DownloadedPath } },
                            enableEmbeddedAudio = stateSettings.browseAssets.enableEmbeddedAudio
                        };
                        controller.annotations.AddAnnotationToProject(assetPackage);
                    }
                    // FinishedPackageDownload is raised for every completed download, package or
                    // not, before any opening happens.
                    OnFinishedPackageDownload(new Annotations.FinishedPackageDownloadArgs()
                    {
                        Attachment = CurrentAttachmentDownloading
                    });
                    if (CurrentAttachmentDownloading.OpenAfterDownload)
                    {
                        // PACKAGE attachments are handed to PackageDownloaded listeners instead of
                        // being launched.
                        if (CurrentAttachmentDownloading.MessageType == ChatMessage.Attachments.eMessageType.PACKAGE)
                        {
                            OnPackageDownloaded(new PackageDownloadedArgs()
                            {
                                Attachment = CurrentAttachmentDownloading
                            });
                        }
                        else
                        {
                            try
                            {
                                // Process.Start on a file path opens it with the shell's
                                // associated application. If that fails, the error is reported
                                // only in GUI mode and is otherwise ignored.
                                System.Diagnostics.Process.Start(CurrentAttachmentDownloading.DownloadedPath);
                            }
                            catch (Exception)
                            {
                                if (AXPlayerController.Instance().isGUIMode())
                                {
                                    MessageBox.Show(Application.Current.MainWindow, string.Format(resources.Strings.CannotOpenFile, CurrentAttachmentDownloading.DownloadedPath), Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                }
                            }
                        }
                    }
                    // The item leaves the queue and CurrentAttachmentDownloading is cleared last,
                    // so the event handlers above can still read the current attachment.
                    attachmentsToDownload.Remove(CurrentAttachmentDownloading);
                    CurrentAttachmentDownloading = null;
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Folders that are unzipping for a package and waiting to be deleted when project is closed.
        /// </summary>
        public List<string> directoriesToDelete
        {
            // Returns the same list instance that is stored, so callers can add or remove entries
            // without raising a notification.
            get
            {
                return m_directoriesToDelete;
            }
            set
            {
                if (Equals(directoriesToDelete, value))
                    return;

                m_directoriesToDelete = value;
                OnPropertyChanged("directoriesToDelete");
            }
        }
        /// <summary>
        /// A list of attachments waiting to be uploaded.
        /// </summary>
        public List<ChatMessage.Attachments> attachmentsToUpload
        {
            // Returns the stored list. CancelledUpload removes entries from this list directly.
            get
            {
                return m_attachmentsToUpload;
            }
            set
            {
                if (Equals(attachmentsToUpload, value))
                    return;

                m_attachmentsToUpload = value;
                OnPropertyChanged("attachmentsToUpload");
            }
        }
        /// <summary>
        /// A list of attachments waiting to be downloaded.
        /// </summary>
        public List<ChatMessage.Attachments> attachmentsToDownload
        {
            // Returns the stored list. FinishDownload removes each completed attachment from it.
            get
            {
                return m_attachmentsToDownload;
            }
            set
            {
                if (Equals(attachmentsToDownload, value))
                    return;

                m_attachmentsToDownload = value;
                OnPropertyChanged("attachmentsToDownload");
            }
        }
    }
}
