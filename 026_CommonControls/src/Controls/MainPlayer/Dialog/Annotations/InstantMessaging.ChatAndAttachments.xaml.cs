/*
 * Backs the chat and attachment side of the annotation messaging panel. CreateChatControl builds
 * the chat control and wires its send, poll, download, upload and cancel events to handlers here,
 * which call into axPlayerController.annotations and the PostgreSQL database. A text message or
 * attachment is shown in m_ChatHistory only after its insert returns a row, using that row's
 * mess_id and ts, and only for a sender found in usersInChat. The target annotation comes from
 * selectedAnnotation or dgAnnotations.SelectedItem. A caught exception in the database paths is
 * logged on the UI thread and sets CurrentConnectionOpen to false, and while it stays false
 * chatControl_GetNewMessagesEvent skips polling.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using CommonControls.resources;
using System.Windows.Media.Imaging;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.ProgramPattern;
using CommonControls.Code.MainPlayer.Diagnostics;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using System.Data;
using IXVELIO.Util;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.Data.Annotations;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for InstantMessaging.xaml
    /// </summary>
    public partial class InstantMessaging : UserControl, INotifyPropertyChanged
    {
        #region Right click menus events and handlers

        /// <summary>
        /// Enable the context menu on the table items.
        /// </summary>
        private void item_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The flag is true when the generic chat was opened, and then the priority ticks are
            // left as they are. It is cleared at the end of every call, so it suppresses only this
            // one opening.
            if (!m_bGenericChatOpened)
            {
                TabItem tabItem = (TabItem)sender;

                if (tabItem != null && tabItem.Tag != null)
                {
                    Annotation annotation = (Annotation)(tabItem.Tag);
                    // The menu item is looked up by name in the context menu's logical tree, built
                    // from the annotation's priority; for example, priority 3 gives the name
                    // "Priority3".
                    var item = LogicalTreeHelper.FindLogicalNode(tabItem.ContextMenu, "Priority" + annotation.Priority.ToString()) as MenuItem;

                    if (item != null)
                    {
                        CheckMenuItem(item);
                    }
                    else
                    {
                        // If no item matches the priority, for example priority 0 or 13, every
                        // item from Priority1 to Priority12 is unchecked, so no tick from an
                        // earlier annotation is left showing.
                        for (int iCount = 1; iCount <= 12; iCount++)
                        {
                            string sKey = "Priority" + iCount.ToString();
                            MenuItem subItem = LogicalTreeHelper.FindLogicalNode(tabItem.ContextMenu, sKey) as MenuItem;
                            if (subItem != null)
                            {
                                subItem.IsChecked = false;
                            }
                        }
                    }
                }
            }
            // Reset after every opening, so a later opening of this menu updates the priority
            // ticks again.
            m_bGenericChatOpened = false;
        }
        #endregion

        #region Mouse event handlers

        private void item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion


        #region Add to Toolbar Methods

        /// <summary>
        /// Get the user in the chat with the corresponding id.
        /// </summary>
        /// <param name="iSenderID"></param>
        /// <returns></returns>
        private IndividualContact GetUserInChat(int iSenderID)
        {
            bool bFound = false;
            IndividualContact returnContact = null;

            // Scans usersInChat by ID for the contact that sent a message or attachment.
            for (int i = 0; i < axPlayerController.annotations.usersInChat.Count && !bFound; i++)
            {
                if (axPlayerController.annotations.usersInChat[i].ID == iSenderID)
                {
                    returnContact = axPlayerController.annotations.usersInChat[i];
                }
            }

            // Null when no contact has the ID; every caller shown treats null as "do not display"
            // rather than failing.
            return returnContact;

        }

        private void Annotations_AddedAnnotationMessageEvent(object sender, AddedAnnotationMessageEventArgs e)
        {
            // Invoke runs the update on the application's dispatcher thread and blocks the caller
            // until it finishes, so the chat control is changed only from that thread, whatever
            // thread raised the event.
            Application.Current.Dispatcher.Invoke(() =>
            {
                AddMessageToChatControl(e.timeStamp, e.messageID, e.message, e.userID);
            });
        }

        private void AddMessageToChatControl(DateTime timeStamp, int iMessageId, string sMessage, int iUserID)
        {
            IndividualContact starter = GetUserInChat(iUserID);

            // A message from a sender who is not in usersInChat, or one that arrives before the
            // chat history exists, is dropped from the display without an error.
            if (starter != null && m_ChatHistory != null)
            {
                // ToLocalTime treats a value whose Kind is Utc or Unspecified as UTC, so the
                // database time is shown in the machine's local zone.
                m_ChatHistory.AddMessage(iMessageId, sMessage, null, iUserID, starter.name, true, starter.userColour, timeStamp.ToLocalTime());
            }
        }

        /// <summary>
        /// Stores a text message against an annotation, then echoes it into the chat only if that
        /// annotation is still the selected one. bIsSystemUser chooses whether it is sent as the
        /// system ID or as the logged-in user.
        /// </summary>
        private void AddMessage(String sMessage, long iAnnotationID, bool bIsSystemUser = false)
        {
            try
            {
                var database = cPostGresDatabase.Instance();

                int userID;
                if (bIsSystemUser)
                {
                    userID = axPlayerController.annotations.m_iSystemID;
                }
                else
                {
                    userID = axPlayerController.annotations.loggedInUser.ID;
                }

                // A null row means the insert failed. Exceptions go to the catch blocks below
                // instead.
                DataRow row = axPlayerController.annotations.AddAnnotationMessage(iAnnotationID, sMessage, userID);
                if (row != null)
                {
                    // This check keeps a message sent to an annotation that has since been
                    // deselected out of the chat now on screen. The message is still stored.
                    if (selectedAnnotation != null && selectedAnnotation.annotationID == iAnnotationID)
                    {
                        // The ID and timestamp come from the inserted row, so the displayed
                        // message carries the same ID and time as the stored one.
                        int iMessageId = Convert.ToInt32(row["mess_id"]);
                        DateTime timeStamp = Convert.ToDateTime(row["ts"]);

                        AddMessageToChatControl(timeStamp, iMessageId, sMessage, userID);
                    }
                }
                else
                {
                    // The default is No, so outside GUI mode a failed send is not retried.
                    // In GUI mode, No is the default button.
                    MessageBoxResult messageBoxResult = MessageBoxResult.No;
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        messageBoxResult = System.Windows.MessageBox.Show("The last message was not sent successfully. Do you want to try again?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    }

                    // The retry recurses with the same text, annotation ID and sender flag. It
                    // needs some annotation to be selected, but still sends to iAnnotationID. Each
                    // further failure asks again.
                    if (messageBoxResult == MessageBoxResult.Yes && selectedAnnotation != null)
                    {
                        // The retry sends to the same annotation, as the same user.
                        AddMessage(sMessage, iAnnotationID, bIsSystemUser);
                    }
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
                // Every catch below does the same work: it logs on the dispatcher thread and marks
                // the connection closed, which stops chatControl_GetNewMessagesEvent from polling.
                // The catches differ only in the exception type they match.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    cPostGresDatabase.LogError(ex);
                });
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (System.IO.IOException ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    cPostGresDatabase.LogError(ex);
                });
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    cPostGresDatabase.LogError(ex);
                });
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    cPostGresDatabase.LogError(ex);
                });
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }

            return;
        }


        /// <summary>
        /// Add an attachment to the Chat control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Annotations_AddAttachment(object sender, AttachmentArgs e)
        {
            // Handles an attachment that has just been recorded. It is shown only when its
            // AnnotationID matches the annotation selected in the grid and its sender is in
            // usersInChat.
            IndividualContact starter = GetUserInChat(e.UserID);

            if (dgAnnotations.SelectedItem != null)
            {
                ProjectAnnotation annotation = dgAnnotations.SelectedItem as ProjectAnnotation;
                if (annotation != null)
                {
                    int iAnnotationID = annotation.annotationID;
                    if (starter != null && e.AnnotationID == iAnnotationID)
                    {
                        // An attachment is shown as a message with empty text, carrying the
                        // attachment object.
                        m_ChatHistory.AddMessage(e.MessageID, "", e.Attachment, e.UserID, starter.name, true, starter.userColour, e.Timestamp.ToLocalTime());
                    }
                }
            }
        }

        private void Annotations_AddAssetToAnnotationMessagesEvent(object sender, AddAssetToAnnotationMessagesEventArgs e)
        {
            var asset = e.Asset;
            // Only the asset's first video path is attached. An asset that is null, or has no
            // videos, is ignored.
            if (asset?.videos != null &&
                asset.videos.Count > 0)
            {
                AddAttachment(new string[] { asset.videos[0].path });
            }
        }

        /// <summary>
        /// Attaches files from disk to the annotation selected in the grid. Nothing happens when no
        /// FTP address is set or no ProjectAnnotation is selected.
        /// </summary>
        private void AddAttachment(string[] files, bool bIsSystemUser = false)
        {
            // Can't do it if there is no address for the ftp.
            if (axPlayerController.annotations.FTPIPAddress == null)
            {
                return;
            }

            if (dgAnnotations.SelectedItem != null)
            {
                ProjectAnnotation annotation = dgAnnotations.SelectedItem as ProjectAnnotation;
                if (annotation != null)
                {
                    int iAnnotationID = annotation.annotationID;
                    List<string> okFileNames = new List<string>();
                    List<string> errorFileNames = new List<string>();

                    // FileSizesAreOK puts the files that are too big in its first list and the
                    // accepted ones in its second, so errorFileNames holds the files to attach.
                    // Attachments are added only when it returns true.
                    if (axPlayerController.annotations.FileSizesAreOK(okFileNames, errorFileNames, files))
                    {
                        axPlayerController.annotations.AddFileAttachments(errorFileNames, iAnnotationID, axPlayerController.annotations.currentWorkspace.WorkspaceID);
                    }
                }
            }
        }

        /// <summary>
        /// Records one attachment object as a message on the selected annotation, then queues it
        /// for upload and shows it in the chat.
        /// </summary>
        private void AddAttachment(ChatMessage.Attachments attachment, bool bIsSystemUser = false)
        {
			try
			{
				var database = cPostGresDatabase.Instance();

				if (dgAnnotations.SelectedItem != null)
				{
					ProjectAnnotation annotation = dgAnnotations.SelectedItem as ProjectAnnotation;
					if (annotation != null)
					{
						int iAnnotationID = annotation.annotationID;
                        // The sender is the system ID when bIsSystemUser is set, otherwise the
                        // logged-in user.
                        int iUserID;
                        if(bIsSystemUser)
                        {
                            iUserID = axPlayerController.annotations.m_iSystemID;
                        }
                        else
                        {
                            iUserID = axPlayerController.annotations.loggedInUser.ID;
                        }

                        // The attachment's stored thumbnailBytes are passed as they are.
                        // DropAttachments instead re-encodes the thumbnail image.
                        DataRow newRow = database.Messages_InsertAttachment((int)attachment.AttachmentType, attachment.Filename, attachment.DownloadedPath, attachment.Properties, attachment.thumbnailBytes, iUserID, null, iAnnotationID);
						if (newRow != null)
						{
							int iMessageID = Convert.ToInt32(newRow["mess_id"]);
                            // ID, project and workspace are stamped on the attachment before it is
                            // queued, so the queued upload carries the new message ID and the
                            // current project and workspace.
                            attachment.ID = iMessageID;
                            attachment.ProjectID = axPlayerController.annotations.currentProject.ProjectID;
                            attachment.WorkspaceID = axPlayerController.annotations.currentWorkspace.WorkspaceID;
                            axPlayerController.annotations.AddAttachmentToUploadQueue(attachment);
							// The display uses the server timestamp from the inserted row.
							DateTime timeStamp = Convert.ToDateTime(newRow["ts"]);

							IndividualContact starter = GetUserInChat(iUserID);

							if (starter != null)
							{
								m_ChatHistory.AddMessage(iMessageID, "", attachment, iUserID, starter.name, true, starter.userColour, timeStamp.ToLocalTime());
							}
						}
						else
						{
                            // With No as the default, outside GUI mode a failed insert is not
                            // retried.
                            MessageBoxResult messageBoxResult = MessageBoxResult.No;
                            if (AXPlayerController.Instance().isGUIMode())
                            {
                                messageBoxResult = System.Windows.MessageBox.Show("The last message was not sent successfully. Do you want to try again?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                            }

                            // The retry repeats the whole insert, queue and display path for the
                            // same attachment object.
                            if (messageBoxResult == MessageBoxResult.Yes)
                            {
                                // The retry inserts as the same user.
                                AddAttachment(attachment, bIsSystemUser);
                            }
                        }
					}
				}
			}
			catch (Npgsql.NpgsqlException ex)
			{
				Application.Current.Dispatcher.Invoke(() =>
				{
					cPostGresDatabase.LogError(ex);
				});
				axPlayerController.annotations.CurrentConnectionOpen = false;
			}
			catch (System.IO.IOException ex)
			{
				Application.Current.Dispatcher.Invoke(() =>
				{
					cPostGresDatabase.LogError(ex);
				});
				axPlayerController.annotations.CurrentConnectionOpen = false;
			}
			catch (DatabaseCOM.UnrecognisedPglException ex)
			{
				Application.Current.Dispatcher.Invoke(() =>
				{
					cPostGresDatabase.LogError(ex);
				});
				axPlayerController.annotations.CurrentConnectionOpen = false;
			}
			catch (Exception ex)
			{
				Application.Current.Dispatcher.Invoke(() =>
				{
					cPostGresDatabase.LogError(ex);
				});
				axPlayerController.annotations.CurrentConnectionOpen = false;
			}
		}

        /// <summary>
        /// Re-posts dropped chat messages' attachments to the selected annotation as the logged-in
        /// user, one insert per message. A failure on one message does not stop the rest, but an
        /// exception ends the loop.
        /// </summary>
        private void DropAttachments(ObservableCollection<ChatMessage> messages)
        {
            try
            {
                var database = cPostGresDatabase.Instance();

                if (dgAnnotations.SelectedItem != null)
                {
                    ProjectAnnotation annotation = dgAnnotations.SelectedItem as ProjectAnnotation;
                    if (annotation != null)
                    {
                        int iAnnotationID = annotation.annotationID;
                        int iUserID = axPlayerController.annotations.loggedInUser.ID;

                        foreach (ChatMessage cm in messages)
                        {
                            // The copy is changed and stored, so the dropped message's own
                            // attachment keeps its Selected state and message type.
                            ChatMessage.Attachments attachment = cm.attachment.DeepCopy();
                            attachment.Selected = false;
                            attachment.MessageType = ChatMessage.Attachments.eMessageType.ANNOTATION;
                            // The thumbnail image is encoded to PNG bytes for storage. This call
                            // also passes UploadedPath, which the AddAttachment insert does not.
                            DataRow newRow = database.Messages_InsertAttachment((int)attachment.AttachmentType, attachment.Filename, attachment.DownloadedPath, attachment.UploadedPath, attachment.Properties, ImageHelper.ConvertImageSourceToBytes(new PngBitmapEncoder(), attachment.thumbnail), iUserID, null, iAnnotationID);
                            if (newRow != null)
                            {
                                int iMessageID = Convert.ToInt32(newRow["mess_id"]);
                                // Unlike AddAttachment, this path does not queue the copy for
                                // upload or set its project and workspace.
                                attachment.ID = iMessageID;
                                DateTime timeStamp = Convert.ToDateTime(newRow["ts"]);

                                IndividualContact starter = GetUserInChat(iUserID);

                                if (starter != null)
                                {
                                    m_ChatHistory.AddMessage(iMessageID, "", attachment, iUserID, starter.name, true, starter.userColour, timeStamp.ToLocalTime());
                                }
                            }
                            else
                            {
                                // Here the default is Yes, so outside GUI mode a failed insert
                                // goes straight to AddAttachment. That call inserts into the
                                // annotation selected at that moment and, on success, also queues
                                // an upload.
                                MessageBoxResult messageBoxResult = MessageBoxResult.Yes;
                                if (AXPlayerController.Instance().isGUIMode())
                                {
                                    messageBoxResult = System.Windows.MessageBox.Show("The last message was not sent successfully. Do you want to try again?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                                }

                                if (messageBoxResult == MessageBoxResult.Yes)
                                {
                                    AddAttachment(attachment);
                                }
                            }
                        }
                    }
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    cPostGresDatabase.LogError(ex);
                });
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (System.IO.IOException ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    cPostGresDatabase.LogError(ex);
                });
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    cPostGresDatabase.LogError(ex);
                });
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    cPostGresDatabase.LogError(ex);
                });
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
        }

        #endregion

        #region Chat Control event handlers

        /// <summary>
        /// Sending a message from the chat control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chatControl_SentMessageEvent(object sender, CommonControls.Controls.MainPlayer.Dialog.Chat.Chat.SentMessageArgs e)
        {
            // Nothing is sent without a current project and a selected annotation. The message
            // goes to the selected annotation's ID.
            if (axPlayerController.annotations.currentProject != null && selectedAnnotation != null)
            {
                AddMessage(e.message, selectedAnnotation.annotationID);
            }
        }

        /// <summary>
        /// Updates the chat control with the new messages
        /// of the selected annotation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chatControl_GetNewMessagesEvent(object sender, EventArgs e)
        {
            // Polling is skipped while the connection is flagged as closed after an error, and
            // also when the selected grid row is not a ProjectAnnotation.
            if (axPlayerController.annotations.CurrentConnectionOpen && dgAnnotations.SelectedItem != null)
            {
                ProjectAnnotation annotation = dgAnnotations.SelectedItem as ProjectAnnotation;
                if (annotation != null)
                {
                    int iAnnotationID = annotation.annotationID;
                    UpdateNewMessages(iAnnotationID);
                }
            }
        }

        /// <summary>
        /// Builds and wires a new chat control. It returns null after logging any exception, so
        /// callers must handle a null control.
        /// </summary>
        private CommonControls.Controls.MainPlayer.Dialog.Chat.Chat CreateChatControl()
        {
            Controls.MainPlayer.Dialog.Chat.Chat chatControl = null;

            try
            {
                chatControl = new CommonControls.Controls.MainPlayer.Dialog.Chat.Chat();
                chatControl.ChatSplitter.DragCompleted += ChatSplitter_DragCompleted;

                var state = StateSettingsManager.Instance.data;
                // Restores the contacts column width saved by ChatSplitter_DragCompleted.
                chatControl.SplitterWidth.Width = new GridLength(state.annotationMessages.contactsListWidth);

                chatControl.hyperlinkContextMenu = this.FindResource("cmCurrentAnnotation") as ContextMenu;
                chatControl.menuItemReloadMessages.Click += menuItemReloadMessages_Click;

                // The message ScrollViewer is fetched when the control has loaded. If it is null,
                // it gets neither the annotation context menu nor the opening handler.
                chatControl.Loaded += (object sender, RoutedEventArgs e) =>
                {
                    ScrollViewer chatMsgControl = chatControl.GetChatMessageControl();
                    if (chatMsgControl != null)
                    {
                        chatMsgControl.ContextMenu = (ContextMenu)this.FindResource("cmCurrentAnnotation");
                        chatMsgControl.ContextMenuOpening += chatMsgControl_ContextMenuOpening;
                    }
                };

                chatControl.GetNewMessagesEvent += chatControl_GetNewMessagesEvent;
                chatControl.SentMessageEvent += chatControl_SentMessageEvent;
                chatControl.DoubleClickAttachmentEvent += ChatControl_DoubleClickAttachmentEvent;
                chatControl.DownloadAttachmentEvent += ChatControl_DownloadAttachmentEvent;
                chatControl.UploadAttachmentEvent += ChatControl_UploadAttachmentEvent;
                chatControl.CancelDownloadAttachmentEvent += ChatControl_CancelDownloadAttachmentEvent;
                chatControl.CancelUploadAttachmentEvent += ChatControl_CancelUploadAttachmentEvent;
                // The contacts list is given the same usersInChat that GetUserInChat searches for
                // senders.
                chatControl.individualContacts.contactsList = axPlayerController.annotations.usersInChat;
            }
            catch (Exception ex)
            {
                Singleton<Log>.Instance.AddErrorDatabase(ex.ToString());
                return null;
            }

            return chatControl;
        }

        private void ChatControl_CancelUploadAttachmentEvent(object sender, Chat.Chat.CancelUploadAttachmentArgs e)
        {
            // Reading Value needs the event to carry an ID.
            int iID = e.ID.Value;
            // The default is Yes, so outside GUI mode the cancel goes ahead without asking.
            MessageBoxResult messageBoxResult = MessageBoxResult.Yes;
            if (AXPlayerController.Instance().isGUIMode())
            {
                messageBoxResult = System.Windows.MessageBox.Show(resources.Strings.CancelUpload, "", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            }

            if (messageBoxResult != MessageBoxResult.Yes)
            {
                return;
            }

            try
            {
                // Cancelling an upload is done by deleting the attachment's message. A failure is
                // logged and marks the connection closed, like the other database paths.
                DeleteMessage(iID);
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    cPostGresDatabase.LogError(ex);
                });
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (System.IO.IOException ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    cPostGresDatabase.LogError(ex);
                });
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    cPostGresDatabase.LogError(ex);
                });
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    cPostGresDatabase.LogError(ex);
                });
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
        }

        private void ChatControl_CancelDownloadAttachmentEvent(object sender, Controls.MainPlayer.Dialog.Chat.Chat.CancelDownloadAttachmentArgs e)
        {
            int iID = e.ID.Value;
            // The default is Yes, so outside GUI mode the download is cancelled without asking.
            MessageBoxResult messageBoxResult = MessageBoxResult.Yes;
            if (AXPlayerController.Instance().isGUIMode())
            {
                messageBoxResult = System.Windows.MessageBox.Show(resources.Strings.CancelDownload, "", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            }

            if (messageBoxResult != MessageBoxResult.Yes)
            {
                return;
            }

            // The attachment to cancel is found through its chat message by ID.
            ChatMessage chatMessage = m_ChatHistory.GetMessage(iID);
            axPlayerController.annotations.CancelAttachmentDownload(chatMessage.attachment);
        }

        /// <summary>
        /// Double click an attachment to
        /// download and open
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChatControl_DoubleClickAttachmentEvent(object sender, CommonControls.Controls.MainPlayer.Dialog.Chat.Chat.DoubleClickAttachmentArgs e)
        {
            // If can't download, can't open.
            if (axPlayerController.annotations.FTPIPAddress == null)
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    System.Windows.MessageBox.Show(resources.Strings.NoFTPSettingsDownload, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                return;
            }

            if (e.ID.HasValue == true)
            {
                // A missing ID, or an ID with no message in the chat history, is ignored.
                ChatMessage chatMessage = m_ChatHistory.GetMessage(e.ID.Value);
                if (chatMessage != null)
                {
                    OpenAttachment(chatMessage);
                }
            }
        }

        /// <summary>
        /// Get the downloaded path of the attachment
        /// </summary>
        /// <param name="iMessageID"></param>
        /// <returns></returns>
        private string GetDownloadedPath(int iMessageID)
        {
            // Looks for the local path of a downloaded attachment for the logged-in user: first in
            // sent messages, then, if that gives null, in received messages. Null means neither
            // has a path.
            cPostGresDatabase database = cPostGresDatabase.Instance();

            string localPath = database.Messages_MessageDownloadAttachmentPath(iMessageID, axPlayerController.annotations.loggedInUser.ID);
            if (localPath == null)
            {
                localPath = database.ReceivedMessages_ReceivedMessageDownloadAttachmentPath(iMessageID, axPlayerController.annotations.loggedInUser.ID);
            }
            return localPath;
        }

        /// <summary>
        /// Download and open the attachment
        /// </summary>
        /// <param name="message"></param>
        private void OpenAttachment(ChatMessage message)
        {
            if (message.id.HasValue == true)
            {
                ChatMessage.Attachments attachment = message.attachment;

                // When this returns true, the open is abandoned and nothing is downloaded.
                if (axPlayerController.annotations.EnsureAttachmentNotUploadingBeforeDoingDownload(attachment))
                    return;

                MessageBoxResult messageBoxResult = MessageBoxResult.Yes;
                if (AXPlayerController.Instance().isGUIMode())
                {
                    messageBoxResult = System.Windows.MessageBox.Show(string.Format(resources.Strings.DownloadBeforeOpen, attachment.Filename), "", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                }

                // Only No stops the download, so outside GUI mode the attachment is downloaded
                // with no prompt.
                if (messageBoxResult == MessageBoxResult.No)
                {
                    return;
                }

                // Passes true where ChatControl_DownloadAttachmentEvent passes the attachment's
                // OpenAfterDownload flag, so a double-click always asks for the file to be opened.
                axPlayerController.annotations.DownloadAttachment(message, true);
            }
        }

        private void ChatControl_UploadAttachmentEvent(object sender, Chat.Chat.UploadAttachmentArgs e)
        {
            if (e.ID.HasValue)
            {
                // Puts the existing message's attachment back on the upload queue without
                // inserting a new message row.
                ChatMessage chatMessage = m_ChatHistory.GetMessage(e.ID.Value);
                axPlayerController.annotations.AddAttachmentToUploadQueue(chatMessage.attachment);
            }
        }

        /// <summary>
        /// The user has requested to download an attachment
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChatControl_DownloadAttachmentEvent(object sender, CommonControls.Controls.MainPlayer.Dialog.Chat.Chat.DownloadAttachmentArgs e)
        {
            if (e.ID.HasValue == true)
            {
                ChatMessage chatMessage = m_ChatHistory.GetMessage(e.ID.Value);

                // The same upload check as OpenAttachment, but here the attachment's own
                // OpenAfterDownload flag decides whether it opens afterwards.
                if (axPlayerController.annotations.EnsureAttachmentNotUploadingBeforeDoingDownload(chatMessage.attachment))
                    return;

                axPlayerController.annotations.DownloadAttachment(chatMessage, chatMessage.attachment.OpenAfterDownload);
            }
        }
        #endregion

        #region Other Events

        /// <summary>
        /// Save the messages contact width when the splitter is dragged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChatSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            var state = StateSettingsManager.Instance.data;
            // The width is written to the state data that CreateChatControl reads, so a chat
            // control built later starts at this width.
            state.annotationMessages.contactsListWidth = chatCtrl.SplitterWidth.Width.Value;
        }
        #endregion
    }
}
