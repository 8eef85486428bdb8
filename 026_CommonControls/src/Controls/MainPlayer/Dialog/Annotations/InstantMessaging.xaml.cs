/*
 * Drives an annotation messaging panel. It keeps the project's annotations, a filtered subset and
 * the selected annotation as notifying properties, and points an embedded chat control at the
 * message history of one annotation at a time. The constructor ties the control to the singleton
 * player controller, subscribing to its annotation events so that deletions, imports and thumbnail
 * resets reach the view, and turns file drops into attachments. Chat setup for an annotation
 * exists in two forms: InitialiseChat runs it on the calling thread, while
 * CreateChangeAnnotationThread hands it to a background worker that reads the database time first
 * and then updates the chat on the UI thread. A second worker, started on Loaded and cancelled on
 * Unloaded, keeps recounting data detections for the filtered annotations.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    using Data = CommonControls.Code.MainPlayer.Data;
    using Database = CommonControls.Code.MainPlayer.Database;

    /// <summary>
    /// Interaction logic for InstantMessaging.xaml
    /// </summary>
    public partial class InstantMessaging : UserControl, INotifyPropertyChanged
    {
        public partial class Checked : INotifyPropertyChanged
        {
            public long AnnotationID { get; set; }
            public bool Check { get; set; }
            public event PropertyChangedEventHandler PropertyChanged;

            public void OnPropertyChanged(String info)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
            }
        }

        private const bool bDoNotValidateAnnotationTimes = true;

        private ObservableCollection<Checked> checkedAnnotation;

        public ObservableCollection<Checked> CheckedAnnotations
        {
            get => checkedAnnotation;
            set
            {
                // For an ObservableCollection, object.Equals compares references, so assigning the
                // same instance raises nothing. Changes inside the collection are reported only by
                // the collection's own CollectionChanged.
                if (object.Equals(checkedAnnotation, value))
                {
                    return;
                }
                checkedAnnotation = value;
                OnPropertyChanged("CheckedAnnotations");
            }
        }

        private ObservableCollection<ProjectAnnotation> m_projectAnnotations;
        public ObservableCollection<ProjectAnnotation> projectAnnotations
        {
            get => m_projectAnnotations;
            set
            {
                if (object.Equals(m_projectAnnotations, value))
                {
                    return;
                }
                m_projectAnnotations = value;
                OnPropertyChanged("projectAnnotations");
            }
        }

        private bool m_bSync = false;
        private bool m_bDeletedCurrentAnnotation = false;
        private bool m_bDontUpdatePriority = false;
        private bool m_bGenericChatOpened = false;
        private Chat.ChatMessage currentContextMenuChatMessage;
        private AppSettings.Playback.ControlTimeCode m_ctcOffset;
        private TextBox currentEditTextBox;
        private TextBlock currentEditTextBlock;
        private TextBox prevEditTextBox;
        private TextBlock prevEditTextBlock;
        private bool m_stateFlag1;
        private bool m_stateFlag2;
        private DataGridCell cell;
        private DispatcherTimer m_thumbnailToolTipTimer;
        private DispatcherTimer m_thumbnailToolTipCloseTimer;
        private Grid m_pendingThumbnailToolTipCell;
        private Grid m_openThumbnailToolTipCell;
        private bool m_thumbnailToolTipCloseArmed;
        private bool m_isMouseOverThumbnailToolTip;
        private bool m_isMouseOverThumbnailToolTipImage;
        private byte[] m_invalidThumbnailBytes;

        private ObservableCollection<ProjectAnnotation> m_filteredProjectAnnotations;
        public ObservableCollection<ProjectAnnotation> filteredProjectAnnotations
        {
            get => m_filteredProjectAnnotations; 
            set
            {
                if (object.Equals(m_filteredProjectAnnotations, value))
                {
                    return;
                }
                m_filteredProjectAnnotations = value;
                // The prevAnnotationAvailable and nextAnnotationAvailable notifications are raised
                // along with this property's own, so anything bound to those names re-reads them
                // whenever the filtered collection is replaced.
                OnPropertyChanged("prevAnnotationAvailable");
                OnPropertyChanged("nextAnnotationAvailable");
                OnPropertyChanged("filteredProjectAnnotations");
            }
        }

        public ProjectAnnotation annSelected = null;
        public ProjectAnnotation selectedAnnotation 
        { 
            get => annSelected; 
            set 
            {
                if (object.Equals(annSelected, value))
                {
                    return;
                }
                annSelected = value;
                OnPropertyChanged("selectedAnnotation");
                // Runs synchronously on the application dispatcher, so the setter returns only
                // after the chat controls are updated. With no selection, message entry and search
                // are disabled. Otherwise ChatEnabled decides, from the logged-in user's rights,
                // whether they are enabled.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(
                    delegate ()
                    {
                        if (value is null)
                        {
                            chatCtrl.MessageEntry.IsEnabled = false;
                            chatCtrl.textBoxSearch.IsEnabled = false;
                        }
                        else
                        {
                            chatCtrl.MessageEntry.IsEnabled = ChatEnabled();
                            chatCtrl.textBoxSearch.IsEnabled = ChatEnabled();
                        }
                    }
                ));
            }
        }

        private Chat.ChatHistory m_chatHistoryData;
        /// <summary>
        /// A private property that still raises "m_ChatHistory" on change. Every switch of the
        /// shown history goes through this setter.
        /// </summary>
        private Chat.ChatHistory m_ChatHistory
        {
            get => m_chatHistoryData;
            set
            {
                if (object.Equals(m_chatHistoryData, value))
                {
                    return;
                }
                m_chatHistoryData = value;
                OnPropertyChanged("m_ChatHistory");
            }
        }

        private bool m_editMessage = false;
        private bool editMessage 
        {
            get => m_editMessage;
            set
            {
                if (m_editMessage != value)
                {
                    m_editMessage = value;
                    OnPropertyChanged("editMessage");
                }
              
            } 
        }

        private bool m_bDisplayWaitMessage =false;
        public bool DisplayWaitMessage
        {
            get => m_bDisplayWaitMessage;
            set
            {
                if (m_bDisplayWaitMessage != value)
                {
                    m_bDisplayWaitMessage = value;
                    OnPropertyChanged("DisplayWaitMessage");
                }
               
            }
        }

        private bool m_checked = false;
        public bool chck
        {
            get => m_checked;
            set
            {
                if (m_checked != value)
                {
                    m_checked = value;
                    OnPropertyChanged("chck");
                }
               
            }
        }

        /// <summary>
        /// ProjectAnnotation carries its frame range directly, so this overload forwards it without
        /// any null checks.
        /// </summary>
        private void GetAnnotationTimesBasedOnDisplayMode(ProjectAnnotation projectAnnotation, ref string start, ref string end, ref string duration)
        {
            GetAnnotationTimesBasedOnDisplayMode(projectAnnotation.frameNumber, projectAnnotation.frameNumber_end, 
                projectAnnotation.extendedTC,  ref start, ref end, ref duration);
        }

        private void GetAnnotationTimesBasedOnDisplayMode(Data.Annotation annotation, ref string start, ref string end, ref string duration)
        {
            // Formats only when both frame numbers are present. Otherwise start, end and duration
            // keep the values the caller passed in.
            if (annotation.frameNumber.HasValue && annotation.frameNumber_end.HasValue)
            {
                GetAnnotationTimesBasedOnDisplayMode(annotation.frameNumber.Value, annotation.frameNumber_end.Value, annotation.extendedTC, ref start, ref end, ref duration);
            }
        }

        private void GetAnnotationTimesBasedOnDisplayMode(long frameNumber, long frameNumber_end, Data.ExtendedTCDisplay extendedTC, 
            ref string start, ref string end, ref string duration)
        {
            // Start and end are reset, but duration is not. When a timecode mode has no
            // extendedTC, or the mode matches no case, start and end come back null and duration
            // keeps the caller's value.
            start = null;
            end = null;
            switch (axPlayerController.positionDisplayMode)
            {
                case Data.AXPlayerWrapper.PositionDisplayMode.TCR:
                    // TCR and CTC take ready-made strings from extendedTC instead of the frame
                    // numbers. The duration is derived from those two timecode strings at the
                    // player's frame rate.
                    if (extendedTC != null)
                    {
                        start = extendedTC.Timecode;
                        end = extendedTC.TimecodeEnd;
                        duration = IXVELIO.Util.VideoMaths.GetDurationFromTimecode(start, end, axPlayerController.FrameRate);
                    }
                    break;
                case Data.AXPlayerWrapper.PositionDisplayMode.CTC:
                    if (extendedTC != null)
                    {
                        start = extendedTC.CTC;
                        end = extendedTC.CTCEnd;
                        duration = IXVELIO.Util.VideoMaths.GetDurationFromTimecode(start, end, axPlayerController.FrameRate);
                    }
                    break;
                case Data.AXPlayerWrapper.PositionDisplayMode.FRAME:
                    {
                        start = axPlayerController.GetDisplayFrameNo(frameNumber).ToString();
                        end = axPlayerController.GetDisplayFrameNo(frameNumber_end).ToString();

                        // Calculate duration (frame based so add one)
                        frameNumber_end++;
                        // The range includes both ends. For example, frames 100 to 124 become
                        // 124+1-100 = 25 frames.
                        duration = (frameNumber_end - frameNumber).ToString();
                    }
                    break;
                case Data.AXPlayerWrapper.PositionDisplayMode.TIME:
                    {
                        // Times use '.' as the separator. The duration is the inclusive frame
                        // count converted the same way, so frames 0 to 24 are formatted as the
                        // time span of 25 frames.
                        start = IXVELIO.Util.VideoMaths.GetTimeFromFrame(frameNumber, axPlayerController.FrameRate, true, '.');
                        end = IXVELIO.Util.VideoMaths.GetTimeFromFrame(frameNumber_end, axPlayerController.FrameRate, true, '.');

                        // Calculate duration (frame based so add one)
                        frameNumber_end++;
                        duration = IXVELIO.Util.VideoMaths.GetTimeFromFrame((frameNumber_end - frameNumber), axPlayerController.FrameRate, true, '.');
                    }
                    break;
            }
        }

        private AXPlayerController m_axPlayerController = null;
        public AXPlayerController axPlayerController
        {
            get => m_axPlayerController;
            set
            {
                if (object.Equals(m_axPlayerController, value))
                {
                    return;
                }
                m_axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }

        BackgroundWorker backgroundWorkerChangeAnnotation = null;
        BackgroundWorker backgroundWorkerUpdateSegmentCounts = null;
        public InstantMessaging()
        {

            // The controller is taken before InitializeComponent, so bindings created from the
            // XAML already find it set.
            axPlayerController = AXPlayerController.Instance();

            InitializeComponent();

            ChatControl_Loaded();

            // The first delegate handles a drop and the second decides whether a drag is accepted.
            // With no logged-in user the drag is accepted, otherwise the user's rights decide. A
            // drop with no FTP address configured is refused, with a message box only in GUI mode.
            IXVELIO.Util.UIHelper.Attach(ChatControl,
                (String[] files, System.Windows.DragEventArgs e) =>
                {
                    if (axPlayerController.annotations.FTPIPAddress == null)
                    {
                        if (AXPlayerController.Instance().isGUIMode())
                        {
                            MessageBox.Show(resources.Strings.NoFTPSettingsUpload, "",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        return;
                    }
                    AddAttachment(files, false);
                }
            , (System.Windows.DragEventArgs e) =>
            {
               if (axPlayerController.annotations.loggedInUser != null)
               {
                   return CreateUser.CanAddAttachments(axPlayerController.annotations.loggedInUser.rights);

               }
               return true;
            }
            );

            axPlayerController.annotations.AddAttachment += Annotations_AddAttachment;
            // Removing a handler before adding it keeps at most one subscription of this
            // instance's handler on those events. The events subscribed with += alone get no such
            // guard.
            axPlayerController.annotations.PropertyChanged -= annotations_PropertyChanged;
            axPlayerController.annotations.PropertyChanged += annotations_PropertyChanged;

            axPlayerController.annotations.NewAnnotationEvent += annotations_NewAnnotationEvent;
            axPlayerController.annotations.NewAnnotationMessagesEvent += annotations_NewAnnotationMessagesEvent;
            axPlayerController.annotations.SyncedAnnotationEvent += Annotations_SyncedAnnotationEvent;
            axPlayerController.annotations.GenerateAnnotationThumbnailsEvent -= Annotations_GenerateAnnotationThumbnailsEvent;
            axPlayerController.annotations.GenerateAnnotationThumbnailsEvent += Annotations_GenerateAnnotationThumbnailsEvent;
            axPlayerController.annotations.AddAssetToAnnotationMessagesEvent += Annotations_AddAssetToAnnotationMessagesEvent;
            axPlayerController.annotations.AddedAnnotationMessageEvent += Annotations_AddedAnnotationMessageEvent;
            axPlayerController.AppSettingsApplied += AxPlayerController_AppSettingsApplied;
            axPlayerController.PropertyChanged -= new PropertyChangedEventHandler(AxPlayerController_PropertyChanged);
            axPlayerController.PropertyChanged += new PropertyChangedEventHandler(AxPlayerController_PropertyChanged);
            axPlayerController.annotations.ImportedSegmentDataEvent -= Annotations_ImportedSegmentDataEvent;
            axPlayerController.annotations.ImportedSegmentDataEvent += Annotations_ImportedSegmentDataEvent;
            axPlayerController.annotations.DeleteAnnotationsMessageEvent -= Annotations_DeleteAnnotationsMessageEvent;
            axPlayerController.annotations.DeleteAnnotationsMessageEvent += Annotations_DeleteAnnotationsMessageEvent;
            axPlayerController.annotations.UpdateAnnotationTimesEvent += Annotations_UpdateAnnotationTimesEvent;


            AppSettings appSettings = AppSettingsManager.Instance.data;
            // The control-timecode start is read once here from the application settings and is
            // not refreshed by this constructor.
            m_ctcOffset = appSettings.playback.controlTimeCodeStart;

            // The count worker starts when the control is loaded and keeps looping
            // until it is cancelled when the control is unloaded.
            Loaded += (s, e) => CreateUpdateSegmentCountsThreadThread();
            Unloaded += (s, e) => CloseCheckAnnotationsThread();
        }
        ~InstantMessaging()
        {
            // The finalizer also stops the segment-count worker, in case the control is collected
            // while it is still running.
            CloseCheckAnnotationsThread();
        }



        #region Annotations event handlers
        private void Annotations_UpdateAnnotationTimesEvent(object sender, EventArgs e)
        {
            UpdateAnnotationsTimes();
        }
        private void Annotations_GenerateAnnotationThumbnailsEvent(object sender, Data.Annotations.GenerateAnnotationThumbnailsEventArgs e)
        {
            // Events for another project, or raised while no project is open, are ignored.
            if (axPlayerController.annotations?.currentProject == null || axPlayerController.annotations.currentProject.ProjectID != e.ProjectID)
            {
                return;
            }

            var refreshThumbnails = new Action(() =>
            {
                if (projectAnnotations != null)
                {
                    foreach (ProjectAnnotation projectAnnotation in projectAnnotations)
                    {
                        // Sets ThumbnailData to null on every loaded annotation.
                        projectAnnotation.ThumbnailData = null;
                    }
                }
            });

            // The reset runs on the dispatcher thread. It runs directly when already there, and
            // otherwise through a synchronous Invoke, because the event can arrive on either kind
            // of thread.
            if (Dispatcher.CheckAccess())
            {
                refreshThumbnails();
            }
            else
            {
                Dispatcher.Invoke(refreshThumbnails);
            }
        }



        private void Annotations_DeleteAnnotationsMessageEvent(object sender, Data.Annotations.DeleteAnnotationMessagesArgs e)
        {
            if (e != null)
            {
                List<int> messageIds = e.messageIds;
                if (m_ChatHistory != null)
                {
                    // Deletes the given IDs from the history currently shown. The "chatMessages"
                    // notification then makes the chat view re-read its messages. Null args or no
                    // current history do nothing.
                    m_ChatHistory.DeleteMessages(messageIds);
                    m_ChatHistory.OnPropertyChanged("chatMessages");
                }
            }
        }

        private void Annotations_ImportedSegmentDataEvent(object sender, EventArgs e)
        {
            // The combo box is changed through the application dispatcher, because the import
            // event may be raised off the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(
                delegate ()
                {
                    cbAnnotationType.SelectedIndex = 1;
                }
            ));
        }

        private void LoadQCMessages(long iAnnotationID)
        {
            if (projectAnnotations != null)
            {
                // Takes the first annotation with a matching ID. When none matches, or
                // projectAnnotations is null, the current chat history is left as it is.
                ProjectAnnotation projectAnnotation = projectAnnotations.FirstOrDefault(x => x.annotationID == iAnnotationID);
                if (projectAnnotation != null)
                {
                    m_ChatHistory = projectAnnotation.QCMessages;
                    chatCtrl.chatHistory = m_ChatHistory;
                }
            }
        }
        #endregion

        #region Start / Close Populate Segment Counts Thread
        private void CreateUpdateSegmentCountsThreadThread()
        {
            // A running worker is only asked to cancel and is not waited for. Its loop exits at
            // its next cancellation check, while the field already refers to the new worker.
            if (backgroundWorkerUpdateSegmentCounts != null && backgroundWorkerUpdateSegmentCounts.IsBusy)
            {
                backgroundWorkerUpdateSegmentCounts.CancelAsync();
            }
            backgroundWorkerUpdateSegmentCounts = new BackgroundWorker();
            backgroundWorkerUpdateSegmentCounts.WorkerSupportsCancellation = true;
            backgroundWorkerUpdateSegmentCounts.DoWork += new DoWorkEventHandler(backgroundWorkerUpdateSegmentCounts_DoWork);
            backgroundWorkerUpdateSegmentCounts.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerUpdateSegmentCounts_RunWorkerCompleted);
            backgroundWorkerUpdateSegmentCounts.RunWorkerAsync();
        }

        private void CloseCheckAnnotationsThread()
        {
            try
            {
                if (backgroundWorkerUpdateSegmentCounts != null)
                {
                    // IsBusy is cleared by the completion that is posted back to the thread that
                    // started the worker. When that thread is the UI thread, this loop must keep
                    // dispatching with DoEvents, or IsBusy would never turn false.
                    backgroundWorkerUpdateSegmentCounts.CancelAsync();

                    while (backgroundWorkerUpdateSegmentCounts.IsBusy == true)
                    {
                        Thread.Sleep(0);
                        System.Windows.Application.Current.DoEvents();
                    }
                    // The field is set to null so a later Loaded starts a fresh worker.
                    backgroundWorkerUpdateSegmentCounts = null;
                }
            }
            catch (Exception ex)
            {
                // do nothing
            }
        }

        private void backgroundWorkerUpdateSegmentCounts_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            e.Result = null;
            // Each pass sleeps 50 ms before counting, so counting runs at most about 20 times a
            // second. filteredProjectAnnotations is read anew on each pass, so a replaced
            // collection is picked up.
            while (!worker.CancellationPending)
            {
                try
                {
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        e.Result = null;
                        break;
                    }
                    Thread.Sleep(50);
                    // An exception thrown by a single pass is swallowed and the loop continues
                    // with the next pass.
                    Data.Annotations.CountDataDetectionsForAnnotationsViewer(filteredProjectAnnotations, axPlayerController);
                }
                catch (Exception ex)
                {
                    // do nothing
                }
            }
        }

        private void backgroundWorkerUpdateSegmentCounts_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //next line must be last line
            backgroundWorkerUpdateSegmentCounts = null;
        }
        #endregion

        #region Start / Close Thread
        private void CreateChangeAnnotationThread(long iAnnotationID, int iUserID, string sSender)
        {
            // Follows the same pattern as the segment-count worker: a busy predecessor is asked to
            // cancel and then replaced without waiting.
            if (backgroundWorkerChangeAnnotation != null && backgroundWorkerChangeAnnotation.IsBusy)
            {
                backgroundWorkerChangeAnnotation.CancelAsync();
            }
            backgroundWorkerChangeAnnotation = new BackgroundWorker();
            backgroundWorkerChangeAnnotation.WorkerSupportsCancellation = true;
            backgroundWorkerChangeAnnotation.DoWork += new DoWorkEventHandler(BackgroundWorkerChangeAnnotation_DoWork);
            backgroundWorkerChangeAnnotation.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkerChangeAnnotation_RunWorkerCompleted);
            // The order matters. DoWork reads index 0 as the annotation ID, 1 as the user ID and 2
            // as the sender.
            List<object> args = new List<object>() { iAnnotationID, iUserID, sSender };
            backgroundWorkerChangeAnnotation.RunWorkerAsync(args);
        }


        private void BackgroundWorkerChangeAnnotation_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // next line must be last line
            backgroundWorkerChangeAnnotation = null;

        }

        private bool ChatEnabled()
        {
            // Reads the rights of the logged-in user, so it relies on a user being logged in when
            // it is called.
            return CreateUser.CanUseAnnotationMessages(axPlayerController.annotations.loggedInUser.rights);
        }

        #region thread to change annotation 
        private void BackgroundWorkerChangeAnnotation_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            e.Result = null;

            try
            {
                // Cancellation is checked only once, before any work, so a cancel requested later
                // does not stop the database read or the UI update.
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    e.Result = null;
                    return;
                }

                List<object> args = e.Argument as List<object>;
                long iAnnotationID = System.Convert.ToInt64(args[0]);
                int iUserID = System.Convert.ToInt32(args[1]);
                string sSender = args[2].ToString();
                // The database is reached through a per-thread helper from
                // SetThreadsDBConnections. With no helper or no database, the method returns
                // without changing the chat.
                Data.AnnotationsDBHelper helper = SetThreadsDBConnections();
                if (helper != null)
                {
                    Database.cPostGresDatabase db = helper.GetDB();
                    if (db is null)
                        return;
                    // The read timestamp comes from the database's current_utc_time value, not the
                    // local clock. It is left unchanged when the column is DBNull.
                    var dateRecord = db.System_GetSystemTime();
                    object iiie = dateRecord["current_utc_time"];
                    if (iiie != DBNull.Value)
                        axPlayerController.annotations.ReadAnnotationMessagesTimeStamp = Convert.ToDateTime(iiie);

                    // All chat and annotation state is changed inside a synchronous Invoke on the
                    // UI thread, because those objects are bound to the view.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(
                        delegate ()
                        {
                            // Loading of chat history is switched off and the loading adorner
                            // shown. messagesToLoad records which annotation, user and sender the
                            // next load is for.
                            axPlayerController.annotations.CanLoadAnnotationChatHistory = false;
                            chatCtrl.adornerLoadingMessage.IsAdornerVisible = true;
                            axPlayerController.annotations.messagesToLoad = new Data.AnnotationMessagesToLoad() { UserID = iUserID, Sender = sSender, AnnotationID = iAnnotationID };

                            if (axPlayerController.annotations.currentProject != null)
                            {
                                // The shown history is replaced by an empty one. Contacts get
                                // their colours from the user-colour table before
                                // OnChangedProjectUsers is raised with the converted user list.
                                m_ChatHistory = new Chat.ChatHistory();
                                foreach (Chat.IndividualContact contact in axPlayerController.annotations.usersInChat)
                                {
                                    contact.userColour = axPlayerController.annotations.userColours.GetColourFromUser(contact.ID);
                                }

                                axPlayerController.annotations.CurrentAnnotationTabID = iAnnotationID;
                                axPlayerController.annotations.OnChangedProjectUsers(new Data.Annotations.ChangedProjectUsersArgs() { projectUsers = axPlayerController.annotations.convertProjectUsersToIAUsers(axPlayerController.annotations.usersInChat) });
                            }
                            if (axPlayerController.annotations.usersInChat != null)
                            {
                                chatCtrl.individualContacts.contactsList = axPlayerController.annotations.usersInChat;
                            }
                        }
                        ));
                }
            }
            catch (Exception ex)
            {
                // do nothing
            }
        }
        #endregion

        #region change anotation
        private void InitialiseChat(long iAnnotationID, int iUserID, string sSender)
        {
            // Performs the same steps as the change-annotation worker, but on the calling thread
            // and through the singleton database instance instead of a per-thread helper.
            var record = CommonControls.Code.MainPlayer.Database.cPostGresDatabase.Instance().System_GetSystemTime();
            object ii = record["current_utc_time"];
            if (ii != DBNull.Value)
                axPlayerController.annotations.ReadAnnotationMessagesTimeStamp = Convert.ToDateTime(ii);
            // updated chat to show current message time. 
            axPlayerController.annotations.CanLoadAnnotationChatHistory = false;
            chatCtrl.adornerLoadingMessage.IsAdornerVisible = true;
            axPlayerController.annotations.messagesToLoad = new Data.AnnotationMessagesToLoad() { UserID = iUserID, Sender = sSender, AnnotationID = iAnnotationID };

            if (axPlayerController.annotations.currentProject != null)
            {
                m_ChatHistory = new Chat.ChatHistory();
                foreach (Chat.IndividualContact contact in axPlayerController.annotations.usersInChat)
                {
                    contact.userColour = axPlayerController.annotations.userColours.GetColourFromUser(contact.ID);
                }

                axPlayerController.annotations.CurrentAnnotationTabID = iAnnotationID;
                axPlayerController.annotations.OnChangedProjectUsers(new Data.Annotations.ChangedProjectUsersArgs() { projectUsers = axPlayerController.annotations.convertProjectUsersToIAUsers(axPlayerController.annotations.usersInChat) });
            }
            if (axPlayerController.annotations.usersInChat != null)
            {
                chatCtrl.individualContacts.contactsList = axPlayerController.annotations.usersInChat;
            }
        }
        #endregion

        #endregion

        private object getcurrentposition()
        {
            // WPF's Width is NaN when no explicit width was set, so a present grid can return NaN.
            // 150 is returned only when datagrd is null.
            if (datagrd != null)
                return datagrd.Width;
            else
                return 150D;
        }

        private void InitialiseChatControl()
        {
            // When a splitter drag completes, ChatSplitter_DragCompleted is called. At startup the
            // contacts-list width is restored from the saved state settings.
            chatCtrl.ChatSplitter.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(ChatSplitter_DragCompleted);
            StateSettings s_state = StateSettingsManager.Instance.data;
            chatCtrl.SplitterWidth.Width = new GridLength((double)s_state.annotationMessages.contactsListWidth);

            // The same cmCurrentAnnotation resource serves hyperlinks and the message area.
            chatCtrl.hyperlinkContextMenu = this.FindResource("cmCurrentAnnotation") as ContextMenu;
            chatCtrl.menuItemReloadMessages.Click += menuItemReloadMessages_Click;

            // The message scroll viewer is fetched only once chatCtrl has loaded. If
            // GetChatMessageControl returns null, the context menu and its opening handler are not
            // attached.
            chatCtrl.Loaded += (object sender, RoutedEventArgs e) =>
            {
                System.Windows.Controls.ScrollViewer chatMsgControl = chatCtrl.GetChatMessageControl();
                if (chatMsgControl != null)
                {
                    chatMsgControl.ContextMenu = (ContextMenu)this.FindResource("cmCurrentAnnotation");
                    chatMsgControl.ContextMenuOpening += chatMsgControl_ContextMenuOpening;
                }
            };
            // Attachment download, upload, cancel and double-click actions raised by the chat
            // control are routed to this control's handlers.
            chatCtrl.DoubleClickAttachmentEvent += ChatControl_DoubleClickAttachmentEvent;
            chatCtrl.DownloadAttachmentEvent += ChatControl_DownloadAttachmentEvent;
            chatCtrl.UploadAttachmentEvent += ChatControl_UploadAttachmentEvent;
            chatCtrl.CancelDownloadAttachmentEvent += ChatControl_CancelDownloadAttachmentEvent;
            chatCtrl.CancelUploadAttachmentEvent += ChatControl_CancelUploadAttachmentEvent;
        }
    }
}
