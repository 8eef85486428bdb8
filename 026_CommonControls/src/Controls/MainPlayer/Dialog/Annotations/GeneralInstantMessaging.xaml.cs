/*
 * Runs a project's general message board as a WPF user control that links the shared annotations
 * object from AXPlayerController with the chat control named GeneralChat and handles that
 * control's events. Text and attachment messages are written to PostgreSQL through
 * cPostGresDatabase first and are added to m_ChatHistory only after the database returns the new
 * message row. Uploads, downloads and server folder removals are passed to queues on annotations.
 * Project changes, contact refreshes and newly published histories arrive as annotations
 * PropertyChanged notifications and rebuild the contact list and chat state. Database failures
 * caught here are logged on the UI dispatcher and set CurrentConnectionOpen to false, which stops
 * polling for new messages and the loading of contacts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Npgsql;

using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using Database = CommonControls.Code.MainPlayer.Database;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using Drawing = System.Drawing;
using DatabaseCOM;

using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using IXVELIO.WPF.Transversing;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public partial class GeneralInstantMessaging : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// History that the add, delete and lookup methods act on. InstantiateChat replaces it with
        /// an empty history, and SetGeneralChatHistory replaces it with the history that
        /// annotations publishes and also gives that history to the chat control.
        /// </summary>
        Chat.ChatHistory m_ChatHistory = null;
        /// <summary>
        /// Backing field for usersInChat. While it is null, the next read of the property loads the
        /// contacts from the database.
        /// </summary>
        private ObservableCollection<IndividualContact> m_usersInChat = null;

        /// <summary>
        /// The contacts of the current chat. The getter loads them lazily through GetUsersInChat.
        /// The setter compares through the getter, so if the field is still null, a set first
        /// queries the database just to make that comparison. Assigning an equal value, by
        /// object.Equals, returns early and raises no PropertyChanged.
        /// </summary>
        private ObservableCollection<IndividualContact> usersInChat
        {
            get
            {
                if (m_usersInChat == null)
                {
                    m_usersInChat = GetUsersInChat();
                }
                return m_usersInChat;
            }
            set
            {
                if (object.Equals(usersInChat, value))
                {
                    return;
                }
                else
                {
                    m_usersInChat = value;
                }
                this.OnPropertyChanged("usersInChat");
            }
        }

        private AXPlayerController _axPlayerController;

        /// <summary>
        /// The player controller whose annotations object supplies the project, user, FTP settings
        /// and queues. Changing it also raises usersInChat, so anything bound to the contacts reads
        /// them again after the controller changes.
        /// </summary>
        public AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                if (object.Equals(_axPlayerController, value))
                {
                    return;
                }
                else
                {
                    _axPlayerController = value;
                }
                this.OnPropertyChanged("usersInChat");
                this.OnPropertyChanged("axPlayerController");
            }
        }

        /// <summary>
        /// Maps user IDs to display colours. GetUsersInChat replaces it with a new instance, so
        /// colours are assigned again from a fresh map each time the contacts are reloaded.
        /// </summary>
        UserColours userColours = new UserColours();
        /// <summary>
        /// Message under the mouse when the context menu last opened, taken from the DataContext of
        /// the "SentMessage" element. It is null when the menu opened anywhere else. Copy, delete,
        /// open and download read it.
        /// </summary>
        ChatMessage currentContextMenuChatMessage = null;
        /// <summary>
        /// ID of the "System" account. It stays 0 until GetUsersInChat finds that row. AddMessage
        /// uses it so that messages sent as System are stored but not echoed into the local
        /// history.
        /// </summary>
        private int m_iSystemID;

        /// <summary>
        /// The controller singleton is read first because every later step, including the attach
        /// callbacks, reads its annotations object.
        /// </summary>
        public GeneralInstantMessaging()
        {
            this.axPlayerController = AXPlayerController.Instance();

            this.InitializeComponent();

            // UIHelper.Attach gets two lambdas for the chat control. The first receives a list of
            // files plus event args and turns them into attachments. The second returns whether
            // attaching is allowed at that moment.
            UIHelper.Attach(
                this.ChatControl,
                (files, e) => {
                    // Without an FTP address, attachments cannot be uploaded, so the user is told
                    // and nothing is added.
                    if (this.axPlayerController.annotations.FTPIPAddress == null)
                    {
                        MessageBox.Show(CommonControls.resources.Strings.NoFTPSettingsUpload, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                    AddAttachment(files); 
                },
                (e => {
                    // Allowed only when a project is open. If a user is logged in, that user must
                    // also have attachment rights. With no logged-in user and an open project, the
                    // lambda returns true.
                    if (this.axPlayerController.annotations.currentProject != null)
                    {
                        if ((this.axPlayerController.annotations.loggedInUser != null) &&
                            !CreateUser.CanAddAttachments(this.axPlayerController.annotations.loggedInUser.rights))
                        {
                            return false;
                        }
                        return true;
                    }
                    return false;
                })
            );

            // Restores the contacts column width that ChatSplitter_DragCompleted saved on an
            // earlier drag.
            var stateSettings = StateSettingsManager.Instance.data;
            this.GeneralChat.SplitterWidth.Width = new System.Windows.GridLength(stateSettings.messageBoard.contactsListWidth);

            // With no project the whole chat is disabled. annotations_PropertyChanged enables it
            // again when a project becomes current.
            if (this.axPlayerController.annotations.currentProject == null)
            {
                this.GeneralChat.IsEnabled = false;
            }

            // The chat's own menu items are moved into the shared "GeneralChatContextMenu"
            // resource so that one menu holds both sets.
            var contextMenu = this.FindResource("GeneralChatContextMenu") as ContextMenu;

            // Each item is removed before it is added because a WPF element can belong to only one
            // items collection. The i-- keeps the index at 0, since each removal shifts the rest
            // down. With items A, B, C: A is removed at 0, i returns to 0, B is now at 0, and so
            // on until the source list is empty.
            for (int i = 0; i < this.GeneralChat.ContextMenu.Items.Count; i++)
            {
                object mi = this.GeneralChat.ContextMenu.Items[i];
                this.GeneralChat.ContextMenu.Items.Remove(mi);
                i--;
                contextMenu.Items.Add(mi);
            }
            // The same merged menu is used for plain messages and for hyperlinks.
            // GeneralChat_ContextMenuOpening hides whichever items do not fit the click target.
            this.GeneralChat.ContextMenu = contextMenu;
            this.GeneralChat.hyperlinkContextMenu = contextMenu;

            // GetNewMessagesEvent triggers reading of unread messages, and SentMessageEvent stores
            // a typed message. Both go through the database paths further down.
            this.GeneralChat.GetNewMessagesEvent += new EventHandler<EventArgs>(chatControl_GetNewMessagesEvent);
            this.GeneralChat.SentMessageEvent += new EventHandler<Chat.Chat.SentMessageArgs>(chatControl_SentMessageEvent);

            this.GeneralChat.ChatSplitter.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(ChatSplitter_DragCompleted);
            this.GeneralChat.ContextMenuOpening += new ContextMenuEventHandler(GeneralChat_ContextMenuOpening);

            this.GeneralChat.menuItemReloadMessages.Click += new RoutedEventHandler(menuItemReloadMessages_Click);

            this.GeneralChat.menuItemDeleteMessage.Click += new RoutedEventHandler(menuItemDeleteMessage_Click);

            // Annotations notifications drive project switches, contact refreshes, deletions made
            // elsewhere, and attachments or assets added from other parts of the player.
            this.axPlayerController.annotations.PropertyChanged += new PropertyChangedEventHandler(annotations_PropertyChanged);
            this.axPlayerController.annotations.AddGeneralAttachment += new EventHandler<GeneralAttachmentArgs>(Annotations_AddGeneralAttachment);
            this.axPlayerController.annotations.AddAssetToGeneralAnnotationMessagesEvent += new EventHandler<AddAssetToGeneralAnnotationMessagesEventArgs>(Annotations_AddAssetToGeneralAnnotationMessagesEvent);
            this.axPlayerController.annotations.DeleteGeneralMessageEvent += new EventHandler<DeleteGeneralMessageArgs>(Annotations_DeleteGeneralMessageEvent);

            this.GeneralChat.DoubleClickAttachmentEvent += new EventHandler<Chat.Chat.DoubleClickAttachmentArgs>(ChatControl_DoubleClickAttachmentEvent);
            this.GeneralChat.DownloadAttachmentEvent += new EventHandler<Chat.Chat.DownloadAttachmentArgs>(ChatControl_DownloadAttachmentEvent);
            this.GeneralChat.UploadAttachmentEvent += new EventHandler<Chat.Chat.UploadAttachmentArgs>(ChatControl_UploadAttachmentEvent);
            this.GeneralChat.CancelDownloadAttachmentEvent += new EventHandler<Chat.Chat.CancelDownloadAttachmentArgs>(ChatControl_CancelDownloadAttachmentEvent);
            this.GeneralChat.CancelUploadAttachmentEvent += new EventHandler<Chat.Chat.CancelUploadAttachmentArgs>(ChatControl_CancelUploadAttachmentEvent);

            // After a mouse-up in the chat, focus goes back to the message list (see the handler).
            this.GeneralChat.MouseUp += new MouseButtonEventHandler(GeneralChat_MouseUp);

            // Initialise Chat from project
            if (this.axPlayerController.annotations.currentProject != null)
            {
                // This handles a project that is already open when the control is built. Later
                // project changes go through annotations_PropertyChanged. This branch reads
                // loggedInUser.ID, so a logged-in user is expected whenever a project is current.
                this.GeneralChat.MessageEntry.IsEnabled = true;
                this.GeneralChat.textBoxSearch.IsEnabled = true;
                this.usersInChat = GetUsersInChat();
                this.GeneralChat.individualContacts.contactsList = usersInChat;

                InstantiateChat(this.axPlayerController.annotations.loggedInUser.ID);
            }
        }

        /// <summary>
        /// Removes a message that annotations reports as deleted. It does nothing when no history
        /// exists yet.
        /// </summary>
        private void Annotations_DeleteGeneralMessageEvent(object sender, DeleteGeneralMessageArgs e)
        {
            if (e != null)
            {
                int iMsgId = e.messageId;
                if (m_ChatHistory != null)
                {
                    m_ChatHistory.DeleteMessage(iMsgId);
                    // Raising chatMessages by hand makes views bound to the history collection
                    // refresh after the removal.
                    m_ChatHistory.OnPropertyChanged("chatMessages");
                }
            }
        }

// set focus back to the Messages to allow scroll wheel of the mouse to work
        private void GeneralChat_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.GeneralChat.ChatMessage.Focus();
        }

        /// <summary>
        /// Adds an attachment message announced by annotations. The true argument is the flag that
        /// UpdateNewMessages sets by comparing the sender with the logged-in user. The message is
        /// skipped when the sender is not in the contact list. The UTC timestamp is shown in local
        /// time.
        /// </summary>
        private void Annotations_AddGeneralAttachment(object sender, GeneralAttachmentArgs e)
        {
            IndividualContact user = GetUserInChat(e.UserID);

            int iProjectID = this.axPlayerController.annotations.currentProject.ProjectID;

            if (user != null)
            {
                m_ChatHistory.AddMessage(e.MessageID, "", e.Attachment, e.UserID, user.name, true, user.userColour, e.Timestamp.ToLocalTime());

            }
        }

        /// <summary>
        /// Only the first video of the asset package is attached. A package with no videos, or a
        /// null package, adds nothing. SendNodesToAttachment raises this event, so its assets
        /// arrive here.
        /// </summary>
        private void Annotations_AddAssetToGeneralAnnotationMessagesEvent(object sender, AddAssetToGeneralAnnotationMessagesEventArgs e)
        {
            AssetPackage pkg = e.Asset;
            if ((pkg != null) && (pkg.videos != null) && (pkg.videos.Count > 0))
            {
                this.AddAttachment(new string[] { pkg.videos[0].path });
            }
        }

        /// <summary>
        /// Rebuilds the menu state on every opening. It resets the stored message, sets every item
        /// visible again, and then hides or disables items according to the click target, whether
        /// an attachment is present, and the user's rights.
        /// </summary>
        private void GeneralChat_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            this.currentContextMenuChatMessage = null;
            ContextMenu mel = this.GeneralChat.ContextMenu;

            List<FrameworkElement> listHyperlinks = new List<FrameworkElement>();
            List<FrameworkElement> listDeletes = new List<FrameworkElement>();

            // FindParentAndSelf is used to look for a Hyperlink at or above the clicked element.
            // Its result decides whether the hyperlink items or the delete items are shown.
            var originalSource = e.OriginalSource as DependencyObject;
            var hyperlink = originalSource.FindParentAndSelf<Hyperlink>();
            bool isHyperlink = hyperlink != null;
            // Only an element named "SentMessage" counts as a message. Its DataContext becomes the
            // message that copy, delete, open and download act on.
            var sentMessageEl = originalSource.FindParentAndSelf<FrameworkElement>(x => x is FrameworkElement && x.Name == "SentMessage");
            if (sentMessageEl != null)
            {
                this.currentContextMenuChatMessage = sentMessageEl.DataContext as ChatMessage;
            }

            // For example, a right-click on a plain text message leaves the current message set
            // with no attachment. That collapses download, open and PasteSeparator, enables paste
            // only when CanPasteFromClipboard allows it, and enables copy.
            foreach (object mi in mel.Items)
            {
// make the context menu hyperlink items identifable
                var m_mi = mi as FrameworkElement;

                if (m_mi != null) { m_mi.Visibility = Visibility.Visible; }

                if ((m_mi.Name == "menuItem_hyperlink_copy") ||
                    (m_mi.Name == "menuItem_hyperlink_open") ||
                    (m_mi.Name == "separator_hyperlink"))
                {
                    listHyperlinks.Add(m_mi);
                    continue;
                }
                else
                {
                    // The rights checks run only when a user is logged in. Without one, every
                    // non-hyperlink item stays visible and keeps its current enabled state.
                    if (this.axPlayerController.annotations.loggedInUser != null)
                    {
                        if (((m_mi.Name == "menuItemDownloadAttachment") ||
                            (m_mi.Name == "menuItemOpenAttachment") ||
                            (m_mi.Name == "PasteSeparator")) && ((this.currentContextMenuChatMessage == null) ||
                                (this.currentContextMenuChatMessage.attachment == null)))
                        {
                            m_mi.Visibility = Visibility.Collapsed;
                        }
                        else if ((m_mi.Name == "menuItemDeleteMessage"))
                        {
                            listDeletes.Add(m_mi);
                            // Delete items are collected here and their visibility is decided
                            // after the loop. Being enabled depends only on the user's delete
                            // rights.
                            m_mi.IsEnabled = CreateUser.CanDeleteMessages(this.axPlayerController.annotations.loggedInUser.rights);
                        }

                        // Over an attachment message, paste is hidden. Anywhere else, paste is
                        // enabled only when the clipboard holds something CanPasteFromClipboard
                        // accepts.
                        if (m_mi.Name == "menuItemPaste" && this.currentContextMenuChatMessage != null && this.currentContextMenuChatMessage.attachment != null)
                        {
                            m_mi.Visibility = Visibility.Collapsed;
                        }
                        else if (m_mi.Name == "menuItemPaste")
                        {
                            m_mi.IsEnabled = this.CanPasteFromClipboard();
                        }
                        else if (m_mi.Name == "menuItemCopy")
                        {
                            // Because && binds tighter than ||, copy is enabled when at least one
                            // attachment is selected, or else when any message was right-clicked.
                            m_mi.IsEnabled = this.GeneralChat.SelectedAttachments != null && this.GeneralChat.SelectedAttachments.Count > 0 || this.currentContextMenuChatMessage != null;
                        }
                    }
                }
            }

            // Hyperlink items show only over a hyperlink. Delete items are shown only over a sent
            // message and only when no hyperlink was hit. Over a hyperlink, they keep the Visible
            // state set in the loop.
            listHyperlinks.ForEach(mi => { mi.Visibility = isHyperlink ? Visibility.Visible : Visibility.Collapsed; });
            if (isHyperlink == false) { listDeletes.ForEach(mi => { mi.Visibility = sentMessageEl != null ? Visibility.Visible : Visibility.Collapsed; }); }
        }

        private void menuItemDeleteMessage_Click(object sender, RoutedEventArgs e)
        {
            DeleteMessage();
        }

        /// <summary>
        /// Bulk delete: removes the messages from the database first, then from the view. The
        /// returned table lists the upload folders of those messages, and each one is queued for
        /// removal on the file server.
        /// </summary>
        private void DeleteMessages(ObservableCollection<ChatMessage> attachments)
        {
            // A null collection does nothing. The database call comes first, so if it fails the
            // view keeps the messages and the connection is marked closed.
            if (attachments != null)
            {
                DataTable dtFoldersForMsg;
                try
                {
                    dtFoldersForMsg = Database.cPostGresDatabase.Instance().GeneralMessages_DeleteMessages(attachments);
                }
                catch (Exception ex)
                {
                    // The error is logged through the application dispatcher so logging runs on
                    // the UI thread whatever thread this runs on.
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        Database.cPostGresDatabase.LogError(ex);
                    }));

                    this.axPlayerController.annotations.CurrentConnectionOpen = false;
                    return;
                }
                // The view is updated only after the database delete has returned.
                m_ChatHistory.DeleteMessages(attachments);

                if (dtFoldersForMsg != null)
                {
                    foreach (DataRow dr in dtFoldersForMsg.Rows)
                    {
                        // Each row's "folder" holds a stored upload path. Only its directory part
                        // is queued for removal.
                        string folder = dr["folder"].ToString();
                        if (folder != null)
                        {
                            try
                            {
                                // Slashes are turned into backslashes so Path.GetDirectoryName can
                                // split the path, then turned back. For example, "p/12/ab/f.png"
                                // becomes "p\12\ab\f.png", then "p\12\ab", then "p/12/ab".
                                this.axPlayerController.annotations.AddAttachmentToDeleteDirectoryQueue(Path.GetDirectoryName(folder.Replace('/', '\\')).Replace('\\', '/'));
                            }
                            catch (System.Exception)
                            {
                                // Handle if no directory
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A selection of attachments takes priority. It is deleted in bulk after one confirmation,
        /// and the selection is cleared. Only when nothing is selected does the message under the
        /// context menu get deleted, with its text shown in the question.
        /// </summary>
        private void DeleteMessage()
        {
            if (this.GeneralChat.SelectedAttachments != null && this.GeneralChat.SelectedAttachments.Count > 0)
            {
                if (MessageBox.Show(CommonControls.resources.Strings.DeleteAttachments, "", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    this.DeleteMessages(this.GeneralChat.SelectedAttachments);
                    this.GeneralChat.SelectedAttachments = null;
                }
                return;
            }

            int iMessageID = this.currentContextMenuChatMessage.id.Value;
            string strConfirm = "Are you sure to delete the message \"" + this.currentContextMenuChatMessage.messageText + "\"?";
            if (MessageBox.Show(strConfirm, "Delete message", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                return;
            }
            this.DeleteMessage(iMessageID);
        }

        /// <summary>
        /// Deletes one message: first the database row, then the history entry. After that, the
        /// server folder of its attachment is queued for removal when no other message still points
        /// at it.
        /// </summary>
        private void DeleteMessage(int iMessageID)
        {
            try
            {
                Database.cPostGresDatabase database = Database.cPostGresDatabase.Instance();

                database.GeneralMessages_DeleteMessage(iMessageID);
                // The message is fetched before it leaves the history because its attachment paths
                // are still needed afterwards to decide on the folder removal.
                ChatMessage chatMessage = m_ChatHistory.GetMessage(iMessageID);
                m_ChatHistory.DeleteMessage(iMessageID);
                // The active search is run again so its results no longer include the deleted
                // message.
                GeneralChat.Search(false);

                if (chatMessage != null && chatMessage.attachment != null)
                {
                    if (this.axPlayerController.annotations.FTPIPAddress != null && chatMessage.attachment.UploadedPath != null && chatMessage.attachment.UploadedPath != "")
                    {
                        // DropAttachments can store the same UploadedPath in several messages. The
                        // folder is queued only when the database reports no other message using
                        // that location, so shared uploads survive.
                        if (database.GeneralMessages_FTPUploadedLocationExistsInAnotherMessage(iMessageID, chatMessage.attachment.UploadedPath) == false)
                        {
                            this.axPlayerController.annotations.AddAttachmentToDeleteDirectoryQueue(Path.GetDirectoryName(chatMessage.attachment.UploadedPath.Replace('/', '\\')).Replace('\\', '/'));
                        }
                    }
                }

            }
            catch (NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (IOException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
        }

        /// <summary>
        /// Shows the loading adorner, gives the chat control an empty history, and resets the local
        /// state. The history shown afterwards comes from SetGeneralChatHistory when annotations
        /// publishes GeneralChatHistory.
        /// </summary>
        private void menuItemReloadMessages_Click(object sender, RoutedEventArgs e)
        {
            this.GeneralChat.adornerLoadingMessage.IsAdornerVisible = true;
            this.GeneralChat.chatHistory = new Chat.ChatHistory();
            // DoEvents lets WPF render the adorner and the emptied history before the thread
            // blocks in the sleep and the database call that follow.
            IXVELIO.DataTypeHandle.ApplicationExtensions.DoEvents(Application.Current);
            System.Threading.Thread.Sleep(500);
            InstantiateChat(this.axPlayerController.annotations.loggedInUser.ID);
            this.GeneralChat.adornerLoadingMessage.IsAdornerVisible = false;
        }

        /// <summary>
        /// Saves the new contacts column width into the state settings. The constructor reads it
        /// back on the next load.
        /// </summary>
        private void ChatSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            var stateSettings = StateSettingsManager.Instance.data;
            stateSettings.messageBoard.contactsListWidth = this.GeneralChat.SplitterWidth.Width.Value;
        }

        /// <summary>
        /// Subscribed only when annotations_PropertyChanged opens a project. A change of members
        /// replaces the contact list and resets the chat state.
        /// </summary>
        private void currentProject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ProjectMembers")
            {
                this.usersInChat = UpdateUsersInChat(this.axPlayerController.annotations.currentProject.ProjectMembers);
                this.GeneralChat.individualContacts.contactsList = this.usersInChat;

                InstantiateChat(this.axPlayerController.annotations.loggedInUser.ID);
            }
        }

        /// <summary>
        /// Builds contacts straight from the in-memory member list, with no database query. The
        /// "System" contact and user colours are not set here; InstantiateChat, which runs right
        /// after in the caller, assigns the colours.
        /// </summary>
        private ObservableCollection<IndividualContact> UpdateUsersInChat(ObservableCollection<IrisUser> ProjectMembers)
        {
            ObservableCollection<IndividualContact> tempList = new ObservableCollection<IndividualContact>();
            foreach (IrisUser user in ProjectMembers)
            {
                IndividualContact newUser = new IndividualContact();
                newUser.ID = user.ID;
                newUser.name = user.userName;
                newUser.MessagesWaiting = 0;
                tempList.Add(newUser);
            }
            return tempList;
        }

        /// <summary>
        /// Dispatches on the name of the annotations property that changed. Names that are not
        /// listed are ignored.
        /// </summary>
        private void annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "currentProject")
            {
                // Transfers that are still running belong to the previous project, so every
                // download and upload is cancelled before the switch.
                this.axPlayerController.annotations.CancelAllGeneralMessagingAttachmentDownloads();
                this.axPlayerController.annotations.CancelAllGeneralMessagingAttachmentUploads();

                if (this.axPlayerController.annotations.currentProject != null)
                {
                    this.GeneralChat.IsEnabled = true;
                    // Typing and searching depend on the user's message board rights. The chat
                    // itself is enabled for any open project.
                    this.GeneralChat.MessageEntry.IsEnabled = CreateUser.CanUseMessageBoard(this.axPlayerController.annotations.loggedInUser.rights);
                    this.GeneralChat.textBoxSearch.IsEnabled = CreateUser.CanUseMessageBoard(this.axPlayerController.annotations.loggedInUser.rights);
                    this.GeneralChat.MessageEntry.Focus();

                    // Listens for member changes of the new project (see
                    // currentProject_PropertyChanged).
                    this.axPlayerController.annotations.currentProject.PropertyChanged += new PropertyChangedEventHandler(currentProject_PropertyChanged);

                    this.usersInChat = GetUsersInChat();
                    this.GeneralChat.individualContacts.contactsList = usersInChat;

                    InstantiateChat(this.axPlayerController.annotations.loggedInUser.ID);
                }
                else
                {
                    // With no project, every piece of chat state is cleared and the control is
                    // disabled, so nothing from the previous project stays visible.
                    this.GeneralChat.individualContacts.contactsList = new ObservableCollection<IndividualContact>();
                    this.GeneralChat.chatHistory = new Chat.ChatHistory();
                    this.GeneralChat.MessageEntry.Text = null;
                    this.GeneralChat.textBoxSearch.Text = null;
                    this.GeneralChat.SearchPrev.IsEnabled = false;
                    this.GeneralChat.SearchNext.IsEnabled = false;
                    this.GeneralChat.IsEnabled = false;
                }
            }
            else if (e.PropertyName == "bRefreshUsers")
            {
                // Reloads the contacts and recolours them from the fresh colour map that
                // GetUsersInChat has just created, without resetting the chat history.
                this.usersInChat = GetUsersInChat();
                this.GeneralChat.individualContacts.contactsList = usersInChat;
                foreach (IndividualContact user in this.usersInChat)
                {
                    user.userColour = this.userColours.GetColourFromUser(user.ID);
                }
            }
            else if (e.PropertyName == "bRefreshGeneralMessages") 
            {
                // Reloads the contacts and resets the chat state. The new history itself arrives
                // through GeneralChatHistory.
                this.usersInChat = GetUsersInChat();
                this.GeneralChat.individualContacts.contactsList = usersInChat;
                InstantiateChat(this.axPlayerController.annotations.loggedInUser.ID);
            }
            else if (e.PropertyName == "GeneralChatHistory")
            {
                SetGeneralChatHistory(this.axPlayerController.annotations.GeneralChatHistory);
            }
        }

        /// <summary>
        /// May be called from a background thread. In that case it calls itself again synchronously
        /// on the control's dispatcher, so the field and the chat control are always set on the UI
        /// thread.
        /// </summary>
        private void SetGeneralChatHistory(ChatHistory chatHistory)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(() =>
                {
                    SetGeneralChatHistory(chatHistory);

                });
            }
            else
            {
                this.m_ChatHistory = chatHistory;
                this.GeneralChat.chatHistory = this.m_ChatHistory;
            }
        }

        /// <summary>
        /// Searches the current contacts for the given ID and returns null when none matches.
        /// Callers skip adding a message to the history when the sender is not found.
        /// </summary>
        private IndividualContact GetUserInChat(int iSenderID)
        {
            IndividualContact foundUser = null;

            bool bFound = false;
            for (int i = 0; i < this.usersInChat.Count && !bFound; i++)
            {
                if (this.usersInChat[i].ID == iSenderID)
                {
                    foundUser = this.usersInChat[i];
                }
            }
            return foundUser;
        }

        /// <summary>
        /// Stores a text message for the current project. When senderID is given, the message is
        /// saved under that user instead of the logged-in one. The database returns the new row,
        /// and only its mess_id and ts are used for the local copy.
        /// </summary>
        private void AddMessage(int? iUserID, string sMessage, int? senderID = null)
        {
            try
            {
                Database.cPostGresDatabase database = Database.cPostGresDatabase.Instance();
                int currentUserID = this.axPlayerController.annotations.loggedInUser.ID;
                if(senderID != null)
                {
                    currentUserID = senderID.Value;
                }

                DataRow dr = database.GeneralMessages_InsertGeneralMessage(sMessage, currentUserID, this.axPlayerController.annotations.currentProject.ProjectID);
                if(dr != null)
                {
                    int iMessageID = Convert.ToInt32(dr["mess_id"]);
                    DateTime ts = Convert.ToDateTime(dr["ts"]);
                    // Messages sent under the System ID are stored but not added to the local
                    // history. Any other sender must be in the contact list to be shown.
                    if(currentUserID != m_iSystemID)
                    {
                        IndividualContact user = GetUserInChat(currentUserID);
                        if (user != null)
                        {
                            m_ChatHistory.AddMessage(iMessageID, sMessage, null, currentUserID, user.name, true, user.userColour, ts.ToLocalTime());
                        }
                    }
                }
                else
                {
                    // A null row means the insert returned nothing. If the user agrees, the same
                    // arguments are sent again recursively, once for each Yes.
                    if(MessageBox.Show("The last message was not sent successfully. Do you want to try again?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        AddMessage(iUserID, sMessage, senderID);
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (IOException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }

        }

        /// <summary>
        /// Messages typed with no project open are dropped, because there is no project ID to store
        /// them under.
        /// </summary>
        private void chatControl_SentMessageEvent(object sender, Chat.Chat.SentMessageArgs e)
        {
            if (this.axPlayerController.annotations.currentProject != null)
            {
                this.AddMessage(e.ID, e.message, null);
            }
        }

        /// <summary>
        /// Unread messages are read only while the connection is flagged open. After a logged
        /// failure, polling does nothing.
        /// </summary>
        private void chatControl_GetNewMessagesEvent(object sender, EventArgs e)
        {
            if (this.axPlayerController.annotations.CurrentConnectionOpen)
            {
                UpdateNewMessages();
            }
        }

        /// <summary>
        /// Loads the contacts of the current project. The list holds the "System" account first,
        /// when it exists, then every member row the database returns. On a closed connection, with
        /// no project, or after an error, it returns an empty or partly filled collection instead
        /// of throwing.
        /// </summary>
        private ObservableCollection<IndividualContact> GetUsersInChat()
        {
            // A new colour map is created for every load, so colours are assigned again from
            // scratch.
            userColours = new UserColours();

            ObservableCollection<IndividualContact> newUsersInChat = new ObservableCollection<IndividualContact>();

            if (this.axPlayerController.annotations.CurrentConnectionOpen && this.axPlayerController.annotations.currentProject != null)
            {
                try
                {
                    Database.cPostGresDatabase database = Database.cPostGresDatabase.Instance();

                    // Add System
                    DataRow systemRow = database.Users_GetUserByEmail("System");
                    IndividualContact newUser = new IndividualContact();
                    // The System account is looked up by email. Its ID is kept in m_iSystemID so
                    // that AddMessage can tell its messages apart.
                    if (systemRow != null)
                    {
                        newUser.ID = Convert.ToInt32(systemRow["user_id"]);
                        newUser.name = systemRow["login"].ToString();
                        newUser.MessagesWaiting = 0;
                        newUsersInChat.Add(newUser);
                        m_iSystemID = newUser.ID;
                    }

                    // Add the rest
                    DataTable projectMembers = database.ProjectMembers_GetMembersByProjectID(this.axPlayerController.annotations.currentProject.ProjectID, axPlayerController.annotations.loggedInUser.ID);

                    if (projectMembers != null)
                    {
                        foreach (DataRow member in projectMembers.Rows)
                        {
                            newUser = new IndividualContact();
                            newUser.ID = Convert.ToInt32(member["user_id"]);
                            string FirstName = "";
                            // Null name columns become empty strings, so one missing part is
                            // treated the same as an empty one.
                            if (member["first_name"] != DBNull.Value)
                            {
                                FirstName = member["first_name"].ToString();
                            }
                            string LastName = "";
                            if (member["last_name"] != DBNull.Value)
                            {
                                LastName = member["last_name"].ToString();
                            }
                            // If both are empty just use login
                            if (((FirstName == null || FirstName.Length == 0) && (LastName == null || LastName.Length == 0)))
                            {
                                newUser.name = member["login"].ToString();
                            }
                            else
                            {
                                // Example: first name "Ann", last name empty, login "ann1" gives
                                // "Ann  <ann1>" with two spaces. Only when both names are empty is
                                // the bare login used.
                                newUser.name = FirstName + " " + LastName + " <" + member["login"].ToString() + ">";
                            }
                            newUser.MessagesWaiting = 0;
                            newUsersInChat.Add(newUser);
                        }
                    }
                }
                catch (NpgsqlException ex)
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        Database.cPostGresDatabase.LogError(ex);
                    }));

                    this.axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                catch (IOException ex)
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        Database.cPostGresDatabase.LogError(ex);
                    }));

                    this.axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                catch (UnrecognisedPglException ex)
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        Database.cPostGresDatabase.LogError(ex);
                    }));

                    this.axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        Database.cPostGresDatabase.LogError(ex);
                    }));

                    this.axPlayerController.annotations.CurrentConnectionOpen = false;
                }
            }

            return newUsersInChat;
        }

        private void InstantiateChat(int iUser1)
        {
            // Populate Time
            object current_utc_time = Database.cPostGresDatabase.Instance().System_GetSystemTime()["current_utc_time"];
            // Stores the server's UTC time as ReadGeneralMessagesTimeStamp, using the database
            // clock rather than the local one. A NULL result leaves the previous value in place.
            if (current_utc_time != DBNull.Value)
            {
                this.axPlayerController.annotations.ReadGeneralMessagesTimeStamp = Convert.ToDateTime(current_utc_time);
            }

            // Starts a fresh, empty local history and gives each current contact its colour from
            // the colour map.
            m_ChatHistory = new ChatHistory();
            if (usersInChat != null)
            {
                foreach (var user in usersInChat)
                {
                    user.userColour = userColours.GetColourFromUser(user.ID);
                }
            }
        }

        /// <summary>
        /// Moves the unread messages that annotations collected into the local history. It requires
        /// a project, a logged-in user and a non-null list, and clears the list afterwards so the
        /// same messages are never added twice.
        /// </summary>
        private void UpdateNewMessages()
        {
            if (this.axPlayerController.annotations.currentProject != null)
            {
                if (this.axPlayerController.annotations.loggedInUser != null)
                {
                    if (this.axPlayerController.annotations.UnreadGeneralMessages != null)
                    {
                        foreach (GeneralMessageInfo messageInfo in this.axPlayerController.annotations.UnreadGeneralMessages)
                        {
                            // The loop stops at the first message from another project. Any
                            // messages after it are also skipped, and they are discarded when the
                            // list is cleared below.
                            if (this.axPlayerController.annotations.currentProject.ProjectID != messageInfo.projectID)
                            {
                                break;
                            }
                            this.m_ChatHistory.AddMessage(
                                        messageInfo.messageID,
                                        messageInfo.message,
                                        messageInfo.attachment,
                                        messageInfo.senderID,
                                        messageInfo.msgSender,
                                        messageInfo.senderID == this.axPlayerController.annotations.loggedInUser.ID,
                                        this.userColours.GetColourFromUser(messageInfo.senderID),
                                        messageInfo.timeStampUTC.ToLocalTime()
                                        );
                        }
                        // Setting the list to null marks everything as consumed. The next poll
                        // adds only messages that arrive after this point.
                        this.axPlayerController.annotations.UnreadGeneralMessages = null;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the attachment of the right-clicked message. It needs FTP settings and a message
        /// with an ID that is still in the local history.
        /// </summary>
        private void menuItemOpenAttachment_Click(object sender, RoutedEventArgs e)
        {
            if (this.axPlayerController.annotations.FTPIPAddress == null)
            {
                MessageBox.Show(CommonControls.resources.Strings.NoFTPSettingsOpenAttachment, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (this.currentContextMenuChatMessage == null)
            {
                return;
            }
            if (!this.currentContextMenuChatMessage.id.HasValue)
            {
                return;
            }
            int? iMessageID = this.currentContextMenuChatMessage.id;
            ChatMessage message = m_ChatHistory.GetMessage(iMessageID.Value);
            if ((message != null) && iMessageID.HasValue)
            {
                OpenAttachment(message);
            }
        }

        /// <summary>
        /// Attaches a still of the current video frame. Playback is paused first so the frame does
        /// not change while it is captured.
        /// </summary>
        private void menuItemCaptureScreen_Click(object sender, RoutedEventArgs e)
        {
            if (this.axPlayerController.annotations.FTPIPAddress == null)
            {
                MessageBox.Show(CommonControls.resources.Strings.NoFTPSettingsCaptureScreen, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            axPlayerController.Pause();

            // The annotation index at the current position is recomputed from the player position.
            // Whether an annotation is present decides how the frame is grabbed.
            var ann = this.axPlayerController.annotations.GetAnnotationByIndex(this.axPlayerController.annotations.AnnotationIndexAtCurrentPos);
            this.axPlayerController.annotations.AnnotationIndexAtCurrentPos = this.axPlayerController.annotations.FindAnnotation(this.axPlayerController.positionFromOCXEvent);

            string bitmapFile = null;
            if (this.axPlayerController.annotations.AnnotationIndexAtCurrentPos != null)
            {
                // The configured temporary folder is used, or the system temp path when that
                // setting is empty. A random name such as "k2x9q1ab.3fz" gives the file
                // "k2x9q1ab.png".
                string destDir = Code.MainPlayer.ApplicationSettings.AppSettingsManager.Instance.data.general.getTempFolderPath();
                if (String.IsNullOrEmpty(destDir)) { destDir = Path.GetTempPath(); }
                bitmapFile = Path.Combine(destDir, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".png");

                // With an annotation at the current position, annotations saves the grab as PNG. A
                // failed save clears the path so nothing is attached.
                if (!this.axPlayerController.annotations.SaveScreenGrab(bitmapFile, SaveScreenGrabFormat.PNG)) { bitmapFile = null; }
            }
            else
            {
                // Without an annotation, the controller writes an actual-size screen bitmap and
                // returns its path, which may be null.
                bitmapFile = this.axPlayerController.GetScreenBitmap(AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);
            }

            if (bitmapFile != null)
            {
                // The thumbnail is the grabbed file scaled to 128 by 72 pixels, a 16:9 frame, and
                // converted to PNG bytes. The same bytes are stored in the database and shown as
                // the thumbnail.
                byte[] bFrame = ImageHelper.ConvertBMPToPNG(ImageHelper.ResizeImage(ImageHelper.ReadBMPFileIntoBitmap(bitmapFile), new Drawing.Size(128, 72)));
                DateTime dt = DateTime.Now.ToUniversalTime();
                string sTime = dt.ToString("HH-mm-ss");
                string sDateTime = dt.ToString("MM-dd-yyyy") + " " + sTime;

                // Properties
                StringBuilder file_properties = new StringBuilder();
                // Properties hold two lines, the file name and its size converted to readable
                // units from the byte count.
                long iBitmapSize = new FileInfo(bitmapFile).Length;
                file_properties.AppendLine("File = " + Path.GetFileName(bitmapFile));
                file_properties.Append("Filesize = " + Maths.ConvertDigitalUnitsFromBytes(iBitmapSize));

                // Add to Attachment list
                ChatMessage.Attachments attachment = new ChatMessage.Attachments()
                {
                    MessageType = ChatMessage.Attachments.eMessageType.GENERAL,
                    Filename = Path.GetFileNameWithoutExtension(Path.GetFileName(bitmapFile)) + ".png",
                    DownloadedPath = bitmapFile,
                    AttachmentType = ChatMessage.Attachments.eAttachmentType.IMAGE,
                    Properties = file_properties.ToString(),
                    thumbnail = ImageHelper.GetBitmapFromByteArray(bFrame),
                    thumbnailBytes = bFrame,
                    AwaitingUpload = true,
                    UploadProgress = -1,
                    StartedUpload = true,
                    DeleteAfterUpload = true // Will delete the file from a temp folder...
                };
                // The attachment is marked as already awaiting upload with progress -1. It is
                // saved and queued through AddAttachment(Attachments), and the temporary file is
                // removed after the upload.
                this.AddAttachment(attachment);
            }
        }

        /// <summary>
        /// Turns file paths into project attachments. Nothing happens without an FTP address or
        /// when bAddToUploads is false. The constructor's lambda and the drop and paste handlers
        /// call it with the default.
        /// </summary>
        private void AddAttachment(string[] files, bool bAddToUploads = true)
        {
            if (this.axPlayerController.annotations.FTPIPAddress != null)
            {
                List<string> foldersTooBig = new List<string>();

                int iProjectID = this.axPlayerController.annotations.currentProject.ProjectID;

                List<string> newfiles = new List<string>();
                if (bAddToUploads)
                {
                    // FileSizesAreOK receives the requested files and two empty lists to fill. The
                    // accepted files are handed to annotations as general attachments of the
                    // current project only when it returns true.
                    if(this.axPlayerController.annotations.FileSizesAreOK(foldersTooBig, newfiles, files))
                    {
                        this.axPlayerController.annotations.AddGeneralFileAttachments(newfiles, iProjectID);
                    }
                }
            }
        }

        /// <summary>
        /// Stores a prepared attachment as a message and queues its upload. The database row must
        /// exist first, because its mess_id becomes the attachment ID.
        /// </summary>
        private void AddAttachment(ChatMessage.Attachments attachment)
        {
            try
            {
                Database.cPostGresDatabase database = Database.cPostGresDatabase.Instance();
                int iProjectID = this.axPlayerController.annotations.currentProject.ProjectID;
                int currentUserID = this.axPlayerController.annotations.loggedInUser.ID;

                DataRow dr = database.GeneralMessages_InsertAttachment(
                    (int)attachment.AttachmentType,
                    attachment.Filename,
                    attachment.DownloadedPath,
                    attachment.Properties,
                    attachment.thumbnailBytes,
                    currentUserID,
                    null, iProjectID);

                if (dr != null)
                {
                    int iMessageID = Convert.ToInt32(dr["mess_id"]);
                    // ID, project and workspace are written onto the attachment before it is
                    // queued, so the upload queue receives an attachment already tied to its
                    // message.
                    attachment.ID = iMessageID;
                    attachment.ProjectID = iProjectID;
                    attachment.WorkspaceID = this.axPlayerController.annotations.currentWorkspace.WorkspaceID;

                    this.axPlayerController.annotations.AddAttachmentToUploadQueue(attachment);

                    DateTime ts = Convert.ToDateTime(dr["ts"]);
                    IndividualContact user = GetUserInChat(currentUserID);
                    if (user != null)
                    {
                        // The local copy is shown as the logged-in user's own message, using the
                        // server timestamp converted to local time.
                        m_ChatHistory.AddMessage(iMessageID, "", attachment, currentUserID, user.name, true, user.userColour, ts.ToLocalTime());
                    }
                }
                else
                {
                    // On a null row the user can retry, which calls this method again with the
                    // same attachment.
                    if (MessageBox.Show("The last message was not sent successfully. Do you want to try again?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        AddAttachment(attachment);
                    }
                }

            }
            catch (NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (IOException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
        }

        /// <summary>
        /// Reposts existing attachment messages as new general messages of the current project
        /// without uploading again. The stored UploadedPath is reused, which is why DeleteMessage
        /// checks for other messages before removing a server folder.
        /// </summary>
        private void DropAttachments(ObservableCollection<ChatMessage> messages)
        {
            try
            {
                Database.cPostGresDatabase database = Database.cPostGresDatabase.Instance();
                int iProjectID = this.axPlayerController.annotations.currentProject.ProjectID;
                int currentUserID = this.axPlayerController.annotations.loggedInUser.ID;
                foreach(ChatMessage message in messages)
                {
                    // A deep copy is changed, so the source message keeps its own selection, type
                    // and ID.
                    ChatMessage.Attachments attchmnt = message.attachment.DeepCopy();
                    attchmnt.Selected = false;
                    attchmnt.MessageType = CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.eMessageType.GENERAL;

                    // Unlike AddAttachment(Attachments), this insert passes the UploadedPath and
                    // re-encodes the displayed thumbnail to PNG bytes, and no upload is queued.
                    DataRow dr = database.GeneralMessages_InsertAttachment(
                        (int)attchmnt.AttachmentType,
                        attchmnt.Filename,
                        attchmnt.DownloadedPath,
                        attchmnt.UploadedPath,
                        attchmnt.Properties,
                        ImageHelper.ConvertImageSourceToBytes(new PngBitmapEncoder(), attchmnt.thumbnail),
                        currentUserID,
                        null, iProjectID);

                    if (dr != null)
                    {
                        int iMessageID = Convert.ToInt32(dr["mess_id"]);
                        attchmnt.ID = iMessageID;
                        DateTime ts = Convert.ToDateTime(dr["ts"]);
                        IndividualContact user = GetUserInChat(currentUserID);
                        if (user != null)
                        {
                            m_ChatHistory.AddMessage(iMessageID, "", attchmnt, currentUserID, user.name, true, user.userColour, ts.ToLocalTime());
                        }
                    }
                    else
                    {
                        // The retry goes through AddAttachment(Attachments). That path inserts
                        // without the uploaded path and queues an upload of the copy.
                        if (MessageBox.Show("The last message was not sent successfully. Do you want to try again?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                        {
                            AddAttachment(attchmnt);
                        }
                    }

                }
            }
            catch (NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (IOException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
        }

        /// <summary>
        /// Downloads an attachment and then opens it, after a confirmation. Messages without an ID
        /// are ignored.
        /// </summary>
        private void OpenAttachment(ChatMessage message)
        {
            if (message.id.HasValue)
            {
                var attachment = message.attachment;
                // A true result means the attachment is still uploading, and the download is
                // abandoned.
                if (this.axPlayerController.annotations.EnsureAttachmentNotUploadingBeforeDoingDownload(attachment))
                {
                    return;
                }
                if (System.Windows.MessageBox.Show(string.Format(CommonControls.resources.Strings.DownloadBeforeOpen, attachment.Filename), "", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.No)
                {
                    return;
                }
                this.axPlayerController.annotations.DownloadAttachment(message, true);
            }
        }

        /// <summary>
        /// A double-click opens the attachment through the same confirm-and-download path as the
        /// context menu. It needs FTP settings and a message that is still in the history.
        /// </summary>
        private void ChatControl_DoubleClickAttachmentEvent(object sender, Chat.Chat.DoubleClickAttachmentArgs e)
        {
            if (this.axPlayerController.annotations.FTPIPAddress == null)
            {
                MessageBox.Show(CommonControls.resources.Strings.NoFTPSettingsDownload, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (e.ID.HasValue)
            {
                var message = m_ChatHistory.GetMessage(e.ID.Value);
                if (message != null)
                {
                    OpenAttachment(message);
                }
            }
        }

        /// <summary>
        /// Downloads without asking. The attachment's own OpenAfterDownload flag decides whether it
        /// opens once the download finishes.
        /// </summary>
        private void ChatControl_DownloadAttachmentEvent(object sender, Chat.Chat.DownloadAttachmentArgs e)
        {
            if (e.ID.HasValue)
            {
                var message = m_ChatHistory.GetMessage(e.ID.Value);
                var attachment = message.attachment;
                if (this.axPlayerController.annotations.EnsureAttachmentNotUploadingBeforeDoingDownload(attachment))
                {
                    return;
                }
                this.axPlayerController.annotations.DownloadAttachment(message, attachment.OpenAfterDownload);
            }
        }

        /// <summary>
        /// Puts the message's attachment back on the upload queue for a new attempt.
        /// </summary>
        private void ChatControl_UploadAttachmentEvent(object sender, Chat.Chat.UploadAttachmentArgs e)
        {
            if (e.ID.HasValue)
            {
                var message = m_ChatHistory.GetMessage(e.ID.Value);
                this.axPlayerController.annotations.AddAttachmentToUploadQueue(message.attachment);
            }
        }

        /// <summary>
        /// Asks before cancelling. The message is fetched from the history only after the user
        /// agrees.
        /// </summary>
        private void ChatControl_CancelDownloadAttachmentEvent(object sender, Chat.Chat.CancelDownloadAttachmentArgs e)
        {
            int iMsgID = e.ID.Value;

            if (MessageBox.Show(CommonControls.resources.Strings.CancelDownload, "", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                return;
            }

            var message = m_ChatHistory.GetMessage(iMsgID);

            this.axPlayerController.annotations.CancelAttachmentDownload(message.attachment);
        }

        /// <summary>
        /// Cancelling an upload also deletes its message. DeleteMessage(int) then removes the
        /// database row and the history entry, and may queue the server folder for removal.
        /// </summary>
        private void ChatControl_CancelUploadAttachmentEvent(object sender, Chat.Chat.CancelUploadAttachmentArgs e)
        {
            int iMsgID = e.ID.Value;

            if (MessageBox.Show(CommonControls.resources.Strings.CancelUpload, "", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                return;
            }

            try
            {
                var message = m_ChatHistory.GetMessage(iMsgID);

                this.axPlayerController.annotations.CancelAttachmentUpload(message.attachment);

                DeleteMessage(iMsgID);
            }
            catch (NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (IOException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Database.cPostGresDatabase.LogError(ex);
                }));

                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
        }

        /// <summary>
        /// Looks up the local download path in the sent messages first, then in the received
        /// messages, both for the logged-in user. It returns null when neither has one.
        /// </summary>
        private string GetDownloadedPath(int iMessageID)
        {
            Database.cPostGresDatabase database = Database.cPostGresDatabase.Instance();
            string downloadedPath = database.GeneralMessages_MessageDownloadAttachmentPath(iMessageID, this.axPlayerController.annotations.loggedInUser.ID);
            if (downloadedPath == null)
            {
                downloadedPath = database.GeneralReceivedMessages_ReceivedMessageDownloadAttachmentPath(iMessageID, this.axPlayerController.annotations.loggedInUser.ID);
            }
            return downloadedPath;
        }

        /// <summary>
        /// Downloads the right-clicked attachment after the FTP, message and upload checks, then
        /// asks for confirmation using the file name.
        /// </summary>
        private void menuItemDownloadAttachmentMessage_Click(object sender, RoutedEventArgs e)
        {
            if (this.axPlayerController.annotations.FTPIPAddress == null)
            {
                MessageBox.Show(CommonControls.resources.Strings.NoFTPSettingsDownload, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (this.currentContextMenuChatMessage == null)
            {
                return;
            }
            if (!this.currentContextMenuChatMessage.id.HasValue)
            {
                return;
            }
            int? iMessageID = this.currentContextMenuChatMessage.id;

            ChatMessage message = m_ChatHistory.GetMessage(iMessageID.Value);
            if ((message != null) && iMessageID.HasValue)
            {
                if (this.axPlayerController.annotations.EnsureAttachmentNotUploadingBeforeDoingDownload(message.attachment))
                {
                    return;
                }
                GetDownloadedPath(iMessageID.Value);

                if (MessageBox.Show(string.Format(CommonControls.resources.Strings.ReallyDownload,message.attachment.Filename), "", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                {
                    return;
                }

                this.axPlayerController.annotations.DownloadAttachment(message);
            }
        }

        /// <summary>
        /// Decides the drag cursor. It refuses when the user lacks attachment rights or no project
        /// is open. It accepts project nodes, and chat messages whose first item is an annotation
        /// attachment. It refuses everything else.
        /// </summary>
        private void GeneralChat_DragOver(object sender, DragEventArgs e)
        {
            if ((this.axPlayerController.annotations.loggedInUser != null) && !CreateUser.CanAddAttachments(this.axPlayerController.annotations.loggedInUser.rights))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            if (this.axPlayerController.annotations.currentProject == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            // Project nodes from a tree are accepted as a move. GeneralChat_Drop turns them into
            // their asset files.
            if (e.Data.GetDataPresent(typeof(ObservableCollection<BaseNode>)))
            {
                var nodes = e.Data.GetData(typeof(ObservableCollection<BaseNode>)) as ObservableCollection<BaseNode>;

                if (nodes != null)
                {
                    e.Effects = DragDropEffects.Move;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
                e.Handled = true;
                return;
            }

            // Only the first dragged message is checked. Its attachment type must be ANNOTATION
            // for the drag to show as a move.
            if (e.Data.GetDataPresent(typeof(ObservableCollection<ChatMessage>)))
            {
                var nodes = e.Data.GetData(typeof(ObservableCollection<ChatMessage>)) as ObservableCollection<ChatMessage>;

                if (nodes != null
                     & nodes[0].attachment.MessageType == ChatMessage.Attachments.eMessageType.ANNOTATION)
                {
                    e.Effects = DragDropEffects.Move;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
                e.Handled = true;
                return;
            }

            // This last case is left unhandled, so other handlers may still set their own effect.
            e.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// Adds the assets of the given project node to the general messages.
        /// </summary>
        /// <param name="node">The project node whose assets are added</param>
        private void SendNodesToAttachment(ProjectNode node)
        {
            if(node != null)
            {
                var database = Database.cPostGresDatabase.Instance();
                // Loads the project's details and then its personal details. A null at either step
                // stops without adding anything.
                var projtmp = PersonalProjectDetails.GetProjectDetails(node.ID, database);
                if (projtmp != null)
                {
                    var proj = PersonalProjectDetails.GetPersonalProjectDetails(projtmp, database);
                    if (proj != null)
                    {
                        // The assets are sent through annotations. This control's
                        // Annotations_AddAssetToGeneralAnnotationMessagesEvent handler then
                        // attaches the first video.
                        this.axPlayerController.annotations.OnAddAssetToGeneralAnnotationMessages(new AddAssetToGeneralAnnotationMessagesEventArgs() { Asset = proj.assets });
                    }
                }
            }
        }

        /// <summary>
        /// Dropped project nodes become attachments of their asset files. Dropped chat messages are
        /// reposted through DropAttachments. Both need FTP settings.
        /// </summary>
        private void GeneralChat_Drop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;

            if (e.Data.GetDataPresent(typeof(ObservableCollection<BaseNode>)))
            {
                if (this.axPlayerController.annotations.FTPIPAddress == null)
                {
                    MessageBox.Show(CommonControls.resources.Strings.NoFTPSettingsUpload, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                var nodes = e.Data.GetData(typeof(ObservableCollection<BaseNode>)) as ObservableCollection<BaseNode>;

                if (nodes != null)
                {
                    if (nodes.Count > 0)
                    {
                        Database.cPostGresDatabase database = Database.cPostGresDatabase.Instance();
                        // The assets of every dropped node are fetched in one query for the
                        // logged-in user.
                        List<int> ids = nodes.Select(x => x.ID).ToList();
                        DataTable projectsAssets = database.Project_GetProjectAssets(ids, this.axPlayerController.annotations.loggedInUser.ID);
                        if (projectsAssets != null && projectsAssets.Rows != null && projectsAssets.Rows.Count > 0)
                        {
                            // Asset settings are keyed by asset name. When two rows share a name,
                            // the later row replaces the earlier one.
                            Dictionary<string, string> paths = new Dictionary<string, string>();
                            foreach (DataRow projectRow in projectsAssets.Rows)
                            {
                                paths[projectRow["name"].ToString()] = projectRow["asset_settings"].ToString();
                            }

                            var missingFiles = new List<string>();
                            List<string> newfilePaths = new List<string>();
                            // FilesExist fills the lists of missing files and resolved paths. The
                            // resolved files are attached only when it returns true.
                            if (this.axPlayerController.annotations.FilesExist(missingFiles, newfilePaths, paths))
                            {
                                this.AddAttachment(newfilePaths.ToArray());
                            }
                        }
                    }
                }

                e.Handled = true;
                return;
            }

            if (e.Data.GetDataPresent(typeof(ObservableCollection<ChatMessage>)))
            {
                if (this.axPlayerController.annotations.FTPIPAddress == null)
                {
                    MessageBox.Show(CommonControls.resources.Strings.NoFTPSettingsUpload, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                var nodes = e.Data.GetData(typeof(ObservableCollection<ChatMessage>)) as ObservableCollection<ChatMessage>;

                if (nodes != null)
                {
                    this.DropAttachments(nodes);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Saves a clipboard bitmap to a temporary PNG and sends it as an image attachment. Without
        /// FTP settings it returns silently.
        /// </summary>
        private void SendBitmapAsAttachment(BitmapSource bmpSource)
        {
            if (this.axPlayerController.annotations.FTPIPAddress == null)
            {
                return;
            }

            // The WPF bitmap is encoded to PNG in memory and rewound to the start so
            // System.Drawing can read it into a GDI bitmap.
            MemoryStream outStream = new MemoryStream();
            PngBitmapEncoder enc = new PngBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(bmpSource));
            enc.Save(outStream);

            outStream.Seek(0, System.IO.SeekOrigin.Begin);
            Drawing.Bitmap bitmap = new Drawing.Bitmap(outStream);

            // GetTempFileName creates an empty file such as "tmp1A2B.tmp". The image is written to
            // that name with ".png" appended, "tmp1A2B.tmp.png", and that full name becomes the
            // attachment file name.
            string bitmapFile = Path.GetTempFileName() + ".png";
            bitmap.Save(bitmapFile, System.Drawing.Imaging.ImageFormat.Png);

            // The thumbnail is the same 128 by 72 PNG used by screen capture. The properties text
            // is built the same way.
            byte[] bFrame = ImageHelper.ConvertBMPToPNG(ImageHelper.ResizeImage(bitmap, new Drawing.Size(128, 72)));
            DateTime dt = DateTime.Now.ToUniversalTime();
            string sTime = dt.ToString("HH-mm-ss");
            string sDateTime = dt.ToString("MM-dd-yyyy") + " " + sTime;

            // Properties
            StringBuilder file_properties = new StringBuilder();
            long iBitmapSize = new FileInfo(bitmapFile).Length;
            file_properties.AppendLine("File = " + Path.GetFileName(bitmapFile));
            file_properties.Append("Filesize = " + Maths.ConvertDigitalUnitsFromBytes(iBitmapSize));

            // Add to Attachment list
            ChatMessage.Attachments attachment = new ChatMessage.Attachments()
            {
                MessageType = ChatMessage.Attachments.eMessageType.GENERAL,
                Filename = Path.GetFileName(bitmapFile),
                DownloadedPath = bitmapFile,
                AttachmentType = ChatMessage.Attachments.eAttachmentType.IMAGE,
                Properties = file_properties.ToString(),
                thumbnail = ImageHelper.GetBitmapFromByteArray(bFrame),
                thumbnailBytes = bFrame,
                DeleteAfterUpload = true
            };
            // AddAttachment(Attachments) stores the message and queues the upload.
            // DeleteAfterUpload then removes the temporary PNG.
            this.AddAttachment(attachment);
        }

        /// <summary>
        /// Paste is possible only for a logged-in user with attachment rights, and only when the
        /// clipboard holds internal attachments, files, a bitmap or text.
        /// </summary>
        private bool CanPasteFromClipboard()
        {
            var dataObj = Clipboard.GetDataObject();
            bool clipboardEmpty = this.axPlayerController.annotations.ClipboardEmpty();

            if (this.axPlayerController.annotations.loggedInUser != null && CreateUser.CanAddAttachments(this.axPlayerController.annotations.loggedInUser.rights))
            {
                if (!clipboardEmpty || dataObj.GetDataPresent(DataFormats.FileDrop) || dataObj.GetDataPresent(DataFormats.Bitmap) || dataObj.GetDataPresent(DataFormats.Text))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A right-clicked text message is copied as plain text. Otherwise the selected attachments
        /// go to the clipboard handled by annotations.
        /// </summary>
        private void Copy()
        {
            Clipboard.Clear();
            if(this.currentContextMenuChatMessage != null && this.currentContextMenuChatMessage.attachment == null)
            {
                Clipboard.SetDataObject(this.currentContextMenuChatMessage.messageText);
            }
            else
            {
                this.axPlayerController.annotations.CopyAttachmentsToClipboard(this.GeneralChat.SelectedAttachments);
            }
        }

        private void menuItemCopy_Click(object sender, RoutedEventArgs e)
        {
            this.Copy();
        }

        /// <summary>
        /// When several formats are present, the order below decides: files first, then a bitmap,
        /// then text, and internal attachments last.
        /// </summary>
        private void Paste()
        {
            var dataObj = Clipboard.GetDataObject();
            if (this.CanPasteFromClipboard())
            {
                if (dataObj.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] filesToPaste = (string[])dataObj.GetData(DataFormats.FileDrop);
                    if (filesToPaste != null && filesToPaste.Length > 0)
                    {
                        AddAttachment(filesToPaste);
                    }
                }
                else if (dataObj.GetDataPresent(DataFormats.Bitmap))
                {
                    BitmapSource bitmapSrc = dataObj.GetData(DataFormats.Bitmap) as BitmapSource;
                    if (bitmapSrc != null)
                    {
                        this.SendBitmapAsAttachment(bitmapSrc);
                    }
                }
                else if (dataObj.GetDataPresent(DataFormats.Text))
                {
                    // Text is appended to the entry box rather than sent. The caret moves to the
                    // end so typing continues after the pasted text.
                    string text = dataObj.GetData(DataFormats.UnicodeText) as string;
                    if(text != null)
                    {
                        this.GeneralChat.MessageEntry.Text += text;
                        this.GeneralChat.MessageEntry.Focus();
                        this.GeneralChat.MessageEntry.CaretIndex = this.GeneralChat.MessageEntry.Text.Length;
                    }
                }
                else if (!this.axPlayerController.annotations.ClipboardEmpty())
                {
                    // Internal clipboard attachments are reposted with their existing uploaded
                    // paths, as for a drop.
                    this.DropAttachments(this.axPlayerController.annotations.ClipboardAttachments);
                }
            }
        }

        private void menuItemPaste_Click(object sender, RoutedEventArgs e)
        {
            this.Paste();
        }

        /// <summary>
        /// Handles Ctrl+V, Ctrl+C and Delete before the chat control sees them. Both Ctrl shortcuts
        /// run only when CanPasteFromClipboard returns true.
        /// </summary>
        private void ChatControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (this.CanPasteFromClipboard())
                {
                    if (e.Key == Key.V)
                    {
                        this.Paste();
                        e.Handled = true;
                    }
                    else if (e.Key == Key.C)
                    {
                        this.Copy();
                        e.Handled = true;
                    }
                }
            }
            else if (Keyboard.IsKeyDown(Key.Delete))
            {
                // Delete acts only on selected attachments. Nothing is done while the message
                // entry has focus, so the key still edits the typed text there.
                if (this.GeneralChat.SelectedAttachments == null || this.GeneralChat.SelectedAttachments.Count == 0)
                {
                    return;
                }
                else if (this.GeneralChat.MessageEntry.IsFocused)
                {
                    return; 
                }
                this.DeleteMessage();
                e.Handled = true;
            }
        }


        /// <summary>
        /// Routed commands owned by this control, each with its display text and name.
        /// </summary>
        public class Commands
        {
            public readonly static RoutedUICommand CaptureScreenInGeneral = new RoutedUICommand("Capture Video Frame", "CaptureScreenInGeneral", typeof(GeneralInstantMessaging));
            public readonly static RoutedUICommand PasteFromClipboardIntoGeneral = new RoutedUICommand("Paste from Clipboard", "PasteFromClipboardIntoGeneral", typeof(GeneralInstantMessaging));
            public readonly static RoutedUICommand CopyAttachment = new RoutedUICommand("Copy Attachment", "CopyAttachment", typeof(GeneralInstantMessaging));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name. Nothing happens when there are no
        /// subscribers.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
