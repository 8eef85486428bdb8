/*
 * Keeps the annotation list and the chat panel of the instant-messaging control in step with the
 * player controller and its annotations model. Property-change handlers on the controller, the
 * annotations model and the current project reset or rebuild state when the asset package or
 * project changes, and re-select an annotation when its ID changes. Sync events flow through
 * update, delete and add steps that edit projectAnnotations in place. filteredProjectAnnotations
 * is then rebuilt from projectAnnotations by annotation type, and selection and navigation flags
 * are read from that filtered list. Static helpers turn a priority number into a colour.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for InstantMessaging.xaml
    /// </summary>
    public partial class InstantMessaging : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Handles controller property changes by name; any name not matched below is ignored.
        /// </summary>
        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "totalFrames")
            {
                if (projectAnnotations != null)
                {
                    // Reads totalFrames once so every annotation is checked against the same frame
                    // count. Only the upper bound is tested here: with 100 frames, frame 99 is in
                    // range and frame 100 is out.
                    Int64 _totalFrames = axPlayerController.totalFrames;
                    foreach (ProjectAnnotation _projectAnnotation in projectAnnotations)
                    {
                        bool _startOutOfRange = _projectAnnotation.frameNumber >= _totalFrames;
                        bool _endOutOfRange = _projectAnnotation.frameNumber_end >= _totalFrames;

                        // Each flag is written only when its value differs, so unchanged
                        // annotations are not assigned to again.
                        if (_projectAnnotation.startOutOfRange != _startOutOfRange)
                            _projectAnnotation.startOutOfRange = _startOutOfRange;

                        if (_projectAnnotation.endOutOfRange != _endOutOfRange)
                            _projectAnnotation.endOutOfRange = _endOutOfRange;
                    }
                }
            }
            else if (e.PropertyName == "positionDisplayMode")
            {
                // The display mode decides how frame numbers become start, end and duration
                // strings, so all of them are rebuilt.
                UpdateAnnotationsTimes();
            }
            else if (e.PropertyName == "timeCodeTrack")
            {
                StateSettings _stateSettings = StateSettingsManager.Instance.data;

                // A timecode track change matters only when tab headers show TC. Dispatcher.Invoke
                // runs the rebuild on the UI thread and waits for it, because the handler may be
                // raised on another thread.
                if (_stateSettings.annotationMessages.tabDisplayMode == AnnotationTabHeaderDisplayMode.TC)
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { UpdateAnnotationsTimes(); }));
            }
            else if (e.PropertyName == "IsExtendedFrameCountForTimecode")
            {
                StateSettings _stateSettings = StateSettingsManager.Instance.data;

                // Extended frame counting affects both TC and CTC header modes, so either mode
                // triggers a rebuild on the UI thread.
                if (_stateSettings.annotationMessages.tabDisplayMode == AnnotationTabHeaderDisplayMode.TC ||
                    _stateSettings.annotationMessages.tabDisplayMode == AnnotationTabHeaderDisplayMode.CTC)
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { UpdateAnnotationsTimes(); }));
            }
            else if (e.PropertyName == "currentAssetPackage")
            {
                // Attachment transfers belong to the previous package, so they are cancelled
                // before any chat state is reset.
                axPlayerController.annotations.CancelAllInstantMessagingAttachmentDownloads();
                axPlayerController.annotations.CancelAllInstantMessagingAttachmentUploads();

                if (axPlayerController.annotations.currentProject != null)
                {
                    // Clears the cached chat history and the control's copy together, so neither
                    // one still shows the old package's messages. The tab ID is set to -1 so no
                    // annotation tab stays current.
                    m_ChatHistory = null;
                    this.chatCtrl.chatHistory = null;
                    axPlayerController.annotations.CurrentAnnotationTabID = -1;

                    // Removing the handler before adding it means it is attached to the current
                    // project exactly once, even if this branch runs again for the same project.
                    axPlayerController.annotations.currentProject.PropertyChanged -= currentProject_PropertyChanged;
                    axPlayerController.annotations.currentProject.PropertyChanged += currentProject_PropertyChanged;

                    // Users are cleared and the change is broadcast with a null list, so listeners
                    // drop the old members before new ones arrive.
                    axPlayerController.annotations.usersInChat = null;
                    axPlayerController.annotations.OnChangedProjectUsers(new CommonControls.Code.MainPlayer.Data.Annotations.ChangedProjectUsersArgs { projectUsers = null });

                    this.chatCtrl.individualContacts.contactsList = null;

                }
            }
        }

        private void AxPlayerController_AppSettingsApplied(object sender, EventArgs e)
        {
            // The CTC offset is copied from app settings only when headers are in CTC mode. In
            // other modes m_ctcOffset keeps its previous value.
            AppSettings _appSettings = AppSettingsManager.Instance.data;
            if (StateSettingsManager.Instance.data.annotationMessages.tabDisplayMode == AnnotationTabHeaderDisplayMode.CTC)
            {
                if (m_ctcOffset != _appSettings.playback.controlTimeCodeStart)
                    m_ctcOffset = _appSettings.playback.controlTimeCodeStart;
            }
        }

        private void annotations_NewAnnotationMessagesEvent(object sender, NewAnnotationMessagesEventArgs e)
        {
            // Forwards the incoming message with its annotation ID and system-user flag to
            // AddMessage.
            AddMessage(e.message, e.anID, e.systemUser);
        }

        private void annotations_NewAnnotationEvent(object sender, NewAnnotationEventArgs e)
        {
            // A null frame number creates an annotation through the parameterless overload.
            // Otherwise the given frame is passed along with 0.
            if (e.frameNumber == null)
                NewAnnotation();
            else
                NewAnnotation(e.frameNumber.Value, 0);
        }

        private void currentProject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the project's member list changes, the chat users are rebuilt from it and the
            // same collection is given to the contacts list, so both refer to one object.
            if (e.PropertyName == "ProjectMembers")
            {
                axPlayerController.annotations.usersInChat = UpdateUsersInChat(axPlayerController.annotations.currentProject.ProjectMembers);
                this.chatCtrl.individualContacts.contactsList = axPlayerController.annotations.usersInChat;
            }
        }

        /// <summary>
        /// Builds a fresh contact for each project member, copying ID and user name and starting
        /// with zero waiting messages. An empty member list gives an empty collection; a null list
        /// throws in the foreach.
        /// </summary>
        private ObservableCollection<IndividualContact> UpdateUsersInChat(ObservableCollection<IrisUser> ProjectMembers)
        {
            ObservableCollection<IndividualContact> individualContacts = new ObservableCollection<IndividualContact>();
            
            foreach (var item in ProjectMembers)
            {
                IndividualContact individualContact = new IndividualContact();
                individualContact.ID = item.ID;
                individualContact.name = item.userName;
                individualContact.MessagesWaiting = 0;
                individualContacts.Add(individualContact);
            }
            return individualContacts;
        }
        /// <summary>
        /// Drops both the full list and the filtered list together, so the filtered view never
        /// outlives its source.
        /// </summary>
        private void ClearAnnotations()
        {
            projectAnnotations = null;
            filteredProjectAnnotations = null;
        }

        /// <summary>
        /// Handles annotations-model property changes by name; names not matched below are ignored.
        /// </summary>
        private void annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "annotations")
            {
                // The local lists are cleared only when the model's list is null or empty. A
                // non-empty list does not change the local lists here.
                if (axPlayerController.annotations.annotations == null || axPlayerController.annotations.annotations.Count == 0)
                {
                    ClearAnnotations();
                }
            }
            else if(e.PropertyName == "bRefreshUsers")
            {
                // Fetches the chat users and hands them to the contacts list before colouring
                // them. Colours are set on those same contact objects, so the list shows them.
                axPlayerController.annotations.usersInChat = axPlayerController.annotations.GetUsersInChat();
                this.chatCtrl.individualContacts.contactsList = axPlayerController.annotations.usersInChat;
                foreach (var contact in axPlayerController.annotations.usersInChat)
                {
                    contact.userColour = axPlayerController.annotations.userColours.GetColourFromUser(contact.ID);
                }
                // Broadcasts the new users after converting them, so listeners get the same set
                // the contacts list shows.
                axPlayerController.annotations.OnChangedProjectUsers(new CommonControls.Code.MainPlayer.Data.Annotations.ChangedProjectUsersArgs
                                                                                        {
                                                                                            projectUsers = axPlayerController.annotations.convertProjectUsersToIAUsers(axPlayerController.annotations.usersInChat)
                                                                                        });
            }
            else if (e.PropertyName == "currentProject")
            {
                // On a project switch, edit mode, transfers, selection and the current tab are
                // reset before the new project is wired up.
                editMessage = false;

                axPlayerController.annotations.CancelAllInstantMessagingAttachmentDownloads();
                axPlayerController.annotations.CancelAllInstantMessagingAttachmentUploads();

                selectedAnnotation = null;

                axPlayerController.annotations.CurrentAnnotationTabID = -1;

                if (axPlayerController.annotations.currentProject != null)
                {
                    // Detach then attach, so the member-list handler is attached once to the new
                    // project.
                    axPlayerController.annotations.currentProject.PropertyChanged -= currentProject_PropertyChanged;
                    axPlayerController.annotations.currentProject.PropertyChanged += currentProject_PropertyChanged;

                }

                this.chatCtrl.individualContacts.contactsList = null;

                // Starts the new project with an empty list that sync events will fill.
                // filteredProjectAnnotations is not rebuilt at this point.
                projectAnnotations = new ObservableCollection<ProjectAnnotation>();

                if (axPlayerController.annotations.currentProject != null)
                {
                    // With a project loaded, chat input is enabled; the other branch resets the
                    // chat UI and disables it.
                    this.chatCtrl.IsEnabled = true;
                }
                else
                {
                    // With no project, listeners are told the annotation list changed. Then the
                    // chat history, navigation flags, entry text and search controls are reset.
                    axPlayerController.OnPropertyChanged("projectAnnotations");

                    m_ChatHistory = null;
                    this.chatCtrl.chatHistory = null;
                    selectedFirstAnnotation = false;
                    selectedLastAnnotation = false;

                    this.chatCtrl.MessageEntry.Text = null;
                    this.chatCtrl.textBoxSearch.Text = null;
                    this.chatCtrl.SearchPrev.IsEnabled = false;
                    this.chatCtrl.SearchNext.IsEnabled = false;

                    this.chatCtrl.IsEnabled = false;


                }
            }
            else if (e.PropertyName == "CurrentAnnotationTabID")
            {
                // Selects the annotation whose ID matches the newly current tab.
                SelectAnnotation(axPlayerController.annotations.CurrentAnnotationTabID);

            }
            else if (e.PropertyName == "annotationID")
            {
                // IDs below zero mean nothing is selected, so nothing happens.
                if (axPlayerController.annotations.annotationID > -1)
                {
                    bool annotationSelectionChanged = true;
                    
                    // The local variable hides the selectedAnnotation field; the field is reached
                    // through this.
                    Annotation selectedAnnotation = axPlayerController.annotations.FindAnnotationObjectByID((int)axPlayerController.annotations.annotationID);
                    // The selection counts as unchanged when the found annotation has the same
                    // start frame as the one already selected. For example, both at frame 120
                    // means no reselect.
                    if ((selectedAnnotation != null) && (this.selectedAnnotation != null) && (selectedAnnotation.frameNumber == this.selectedAnnotation.frameNumber))
                        annotationSelectionChanged = false;

                    if (annotationSelectionChanged)
                    {
                        if (selectedAnnotation != null)
                        {
                            // SelectAnnotation searches only the filtered list, so the filter type
                            // is switched and the list rebuilt first. Otherwise an annotation of
                            // another type would not be found.
                            if (selectedAnnotation.type != axPlayerController.annotations.annotationType)
                            {
                                axPlayerController.annotations.annotationType = selectedAnnotation.type;
                                FilterAnnotations();
                            }

                            SelectAnnotation(axPlayerController.annotations.annotationID);
                        }
                    }
                }
            }
            else if (e.PropertyName == "CanLoadAnnotationChatHistory")
            {
                // Only a true value is acted on. The flag is set back to false at the end, and a
                // false value falls through this guard.
                if (axPlayerController.annotations.CanLoadAnnotationChatHistory == true)
                {
                    // The loaded history is applied only if it belongs to the current tab. A
                    // history for another tab leads to a fresh reload instead.
                    if (axPlayerController.annotations.AnnotationChatHistory != null &&
                        axPlayerController.annotations.AnnotationChatHistory.chatHistoryID == axPlayerController.annotations.CurrentAnnotationTabID)
                    {
                        List<string> chatAttachmentsToUpload = new List<string>();

                        foreach (ChatMessage chatMessage in axPlayerController.annotations.AnnotationChatHistory.chatMessages)
                        {
                            // Messages without a colour get one from the sender ID. Messages that
                            // already have a colour keep it.
                            if (chatMessage.userColour == null)
                            {
                                chatMessage.userColour = axPlayerController.annotations.userColours.GetColourFromUser(chatMessage.senderID);
                            }
                            var messageAttachment = chatMessage.attachment;
                            if(messageAttachment != null)
                            {
                                // Only the logged-in user's own attachments are handled here, and
                                // only when an FTP address is set.
                                if(chatMessage.senderID == axPlayerController.annotations.loggedInUser.ID && axPlayerController.annotations.FTPIPAddress != null)
                                {
                                    if (messageAttachment.UploadedPath == null || messageAttachment.UploadedPath == "")
                                    {
                                        //In this scenario it was uploaded by themselves from a different workspace/project, so it never got uploaded.
                                        chatAttachmentsToUpload.Add(messageAttachment.DownloadedPath);
                                        // Marks the attachment as started, with progress -1,
                                        // before queueing it for upload.
                                        messageAttachment.StartedUpload = true;
                                        messageAttachment.UploadProgress = -1;
                                        axPlayerController.annotations.AddAttachmentToUploadQueue(messageAttachment);
                                    }
                                    // A missing thumbnail is requested for the user's own
                                    // attachments, whether or not they needed an upload.
                                    if (messageAttachment.thumbnail == null)
                                        axPlayerController.annotations.AddThumbnailForAttachment(messageAttachment);
                                }
                            }
                        }

                        // The processed history is cached locally and handed to the chat control.
                        // The loading adorner is then hidden.
                        m_ChatHistory = axPlayerController.annotations.AnnotationChatHistory;

                        this.chatCtrl.chatHistory = m_ChatHistory;
                        this.chatCtrl.adornerLoadingMessage.IsAdornerVisible = false;

                        // The model's pending history is cleared after handing it over, so the
                        // same history is not applied twice.
                        axPlayerController.annotations.AnnotationChatHistory = null;


                    }
                    else
                    {
                        // A missing or mismatched history falls back to reloading messages.
                        ReloadMessages();
                    }

                    // Resets the flag so the next true value triggers a new load.
                    axPlayerController.annotations.CanLoadAnnotationChatHistory = false;

                }

            }
            else if (e.PropertyName == "bRefreshAnnotationMessages")
            {
                // An explicit refresh request reloads the messages of the current annotation.
                ReloadMessages();
            }

        }

        /// <summary>
        /// Backing fields for the first/last flags; both are false when nothing in the filtered
        /// list is selected.
        /// </summary>
        private bool _selectedFirstAnnotation;
        private bool _selectedLastAnnotation;

        /// <summary>
        /// True when the selected annotation is at index 0 of the filtered list. Changing it also
        /// signals prevAnnotationAvailable, which is derived from it.
        /// </summary>
        public bool selectedFirstAnnotation
        {
            get { return _selectedFirstAnnotation; }
            set
            {
                if (_selectedFirstAnnotation != value)
                {
                    _selectedFirstAnnotation = value;
                    OnPropertyChanged("prevAnnotationAvailable");
                    OnPropertyChanged("selectedFirstAnnotation");
                }
            }
        }

        /// <summary>
        /// True when the selected annotation is the last one in the filtered list. Changing it also
        /// signals nextAnnotationAvailable.
        /// </summary>
        public bool selectedLastAnnotation
        {
            get { return _selectedLastAnnotation; }
            set
            {
                if (_selectedLastAnnotation != value)
                {
                    _selectedLastAnnotation = value;
                    OnPropertyChanged("nextAnnotationAvailable");
                    OnPropertyChanged("selectedLastAnnotation");
                }
            }
        }

        /// <summary>
        /// False for a null or empty filtered list. Otherwise true unless the first item is
        /// selected; with three items and index 1 selected, both prev and next are true.
        /// </summary>
        public bool prevAnnotationAvailable
        {
            get
            {
                if ((this.filteredProjectAnnotations == null) || (this.filteredProjectAnnotations.Count == 0))
                    return false;

                return !this.selectedFirstAnnotation;
            }
        }
        /// <summary>
        /// Same as prevAnnotationAvailable, but based on whether the last filtered item is
        /// selected.
        /// </summary>
        public bool nextAnnotationAvailable
        {
            get
            {
                if ((this.filteredProjectAnnotations == null) || (this.filteredProjectAnnotations.Count == 0))
                    return false;

                return !this.selectedLastAnnotation;
            }
        }

        /// <summary>
        /// Searches the filtered list for the ID. It sets the field, the first/last flags and the
        /// current annotation for a match, and a null list leaves everything unchanged.
        /// </summary>
        private void SelectAnnotation(long lAnnotationID)
        {
            if (this.filteredProjectAnnotations != null)
            {
                int nCount = this.filteredProjectAnnotations.Count;
                
                bool bSelectedFirstAnnotation = false;
                bool bSelectedLastAnnotation = false;

                // The loop does not stop at a match. If the ID is absent, both flags end up false
                // and selectedAnnotation keeps its previous value.
                for (int i = 0; i < nCount; i++)
                {
                    ProjectAnnotation projectAnnotation = this.filteredProjectAnnotations[i];
                    if (lAnnotationID == projectAnnotation.annotationID)
                    {
                        this.selectedAnnotation = projectAnnotation;
                        // With nCount 1, index 0 is both first and last, so both flags are set.
                        if (i == 0)
                            bSelectedFirstAnnotation = true;

                        if (i == (nCount - 1))
                            bSelectedLastAnnotation = true;

                        ChangeAnnotation(lAnnotationID);
                    }
                }

                // Flags are written after the loop; their setters raise change notifications only
                // when a value differs.
                this.selectedFirstAnnotation = bSelectedFirstAnnotation;
                this.selectedLastAnnotation = bSelectedLastAnnotation;
            }
        }

        private void Annotations_SyncedAnnotationEvent(object sender, SyncedAnnotationEventArgs e)
        {
            SyncAnnotations(e.syncedAnnotations);
        }

        /// <summary>
        /// Updates run before deletes and adds, so edits apply to existing rows and additions see
        /// the list after removals. The checked-all button is refreshed last.
        /// </summary>
        private void SyncAnnotations(AnnotationChanges syncedAnnotations)
        {
            UpdateAnnotations(syncedAnnotations.updatedAnnotations);
            DeleteAnnotations(syncedAnnotations.deletedAnnotations);
            AddAnnotations(syncedAnnotations.addedAnnotations);

            UpdateCheckedAllbutton();
        }

        private void UpdateAnnotations(List<Annotation> updatedAnnotations)
        {
            // Nothing happens if the local list is null or the update list is null or empty.
            if ((this.projectAnnotations != null) && (updatedAnnotations != null) && (updatedAnnotations.Count > 0))
            {
                // Create a dictionary of all the project annotations for constant search by key for performance reasons.
                Dictionary<int, ProjectAnnotation> projectAnnotationsDictionary = this.projectAnnotations.ToDictionary(pa => pa.annotationID);
                // These three locals are reused across iterations and passed by ref to the time
                // formatter.
                string start = null, end = null, duration = null;
                foreach (Annotation updatedAnnotation in updatedAnnotations)
                {
                    ProjectAnnotation projAnnot;
                    // Updates for IDs not shown locally are skipped. ToDictionary above throws if
                    // two local annotations share an ID.
                    if (projectAnnotationsDictionary.TryGetValue(updatedAnnotation.AnnotationID, out projAnnot))
                    {
                        // Both frame numbers must be present; an update missing either is skipped
                        // entirely.
                        if ((updatedAnnotation.frameNumber != null) && (updatedAnnotation.frameNumber_end != null))
                        {
                            GetAnnotationTimesBasedOnDisplayMode(updatedAnnotation, ref start, ref end, ref duration);

                            // Update project annotation for the currently displayed annotations.
                            ProjectAnnotation projectAnnotation = projAnnot;

                            // Duration is invalid when the end comes before the start. For
                            // example, start 50 and end 40 gives -10.
                            projectAnnotation.durationInvalid = ((updatedAnnotation.frameNumber_end - updatedAnnotation.frameNumber) < 0);
                            // Out of range means below 0 or at or past totalFrames. With 100
                            // frames, 100 and -1 are out and 0 and 99 are in.
                            projectAnnotation.startOutOfRange = ((updatedAnnotation.frameNumber >= axPlayerController.totalFrames) || (updatedAnnotation.frameNumber < 0));
                            projectAnnotation.endOutOfRange = ((updatedAnnotation.frameNumber_end >= axPlayerController.totalFrames) || (updatedAnnotation.frameNumber_end < 0));
                            projectAnnotation.frameNumber = (Int64)updatedAnnotation.frameNumber;
                            projectAnnotation.frameNumber_end = (Int64)updatedAnnotation.frameNumber_end;
                            projectAnnotation.start = start;
                            projectAnnotation.end = end;
                            projectAnnotation.duration = duration;
                            // Objects are changed in place, so the filtered list sees the new
                            // values without being rebuilt. Type is not updated, so filter
                            // membership stays the same.
                            projectAnnotation.unreadMessages = updatedAnnotation.NumUnreadMsgs;
                            projectAnnotation.priority = updatedAnnotation.Priority;
                            projectAnnotation.QCMessages = updatedAnnotation.QCMessages;
                            projectAnnotation.extendedTC = updatedAnnotation.extendedTC;
                            // A missing detection count leaves the previous count in place, while
                            // the detection list is always replaced.
                            if (updatedAnnotation.CountDataDetections.HasValue)
                            {
                                projectAnnotation.CountDataDetections = updatedAnnotation.CountDataDetections.Value;
                            }
                            projectAnnotation.dataDetections = updatedAnnotation.DataDetections;
                            projectAnnotation.ThumbnailData = updatedAnnotation.thumbnail;
                            projectAnnotation.ThumbnailMessage = updatedAnnotation.thumbnailMessage;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts new annotations into projectAnnotations in ascending frame order, skipping IDs
        /// already present. The filter and listeners are then refreshed.
        /// </summary>
        private void AddAnnotations(List<Annotation> addedAnnotations)
        {
            if (addedAnnotations == null || addedAnnotations.Count == 0)
                return;
            
            if (projectAnnotations == null)
            {
                projectAnnotations = new ObservableCollection<ProjectAnnotation>();
            }

            // i is shared across all added annotations, so each scan resumes where the previous
            // one stopped. This gives sorted positions when the added list is itself in ascending
            // frame order.
            int i = 0;
            string start = null, end = null, duration = null;
            //Create a Hash Set, so we can use Contains for fast lookups
            var existingAnnotationIDs = new HashSet<int>(projectAnnotations.Select(p => p.annotationID));
            foreach (Annotation newAnnotation in addedAnnotations)
            {
                if (!existingAnnotationIDs.Contains(newAnnotation.AnnotationID))
                {
                    // A missing detection object is replaced by an empty one with an empty list,
                    // so later code always finds a list.
                    if (newAnnotation.DataDetections == null)
                    {
                        newAnnotation.DataDetections = new CommonControls.Code.MainPlayer.Data.Annotation.DataDetection();
                        newAnnotation.DataDetections.DataDetectionList = new List<string>();
                    }
                    bool bFoundSlot = false;

                    ProjectAnnotation projectAnnotation = null;
                    // Remembers the selection so the grid scrolls only if this insert changed it.
                    ProjectAnnotation oldSelectedAnnotation = this.selectedAnnotation;
                    
                    while (i < projectAnnotations.Count() && !bFoundSlot)
                    {
                        // Meeting the same ID during the scan stops it without inserting, so the
                        // ID is not listed twice.
                        if (newAnnotation.AnnotationID != projectAnnotations[i].annotationID)
                        {
                            // The first existing row with a later start frame marks the slot. For
                            // existing frames [10, 30] and a new one at 20, the scan skips 10,
                            // then inserts at index 1 before 30.
                            if (newAnnotation.frameNumber < projectAnnotations[i].frameNumber)
                            {
                                GetAnnotationTimesBasedOnDisplayMode(newAnnotation, ref start, ref end, ref duration);

                                // If either frame is null, the slot still counts as found but
                                // nothing is inserted. A null start frame never compares as lower,
                                // so it falls through to the append path.
                                if ((newAnnotation.frameNumber != null) && (newAnnotation.frameNumber_end != null))
                                {
                                    projectAnnotation = new ProjectAnnotation
                                    {
                                        durationInvalid = ((newAnnotation.frameNumber_end - newAnnotation.frameNumber) < 0),
                                        startOutOfRange = ((newAnnotation.frameNumber >= axPlayerController.totalFrames) || (newAnnotation.frameNumber < 0)),
                                        endOutOfRange = ((newAnnotation.frameNumber_end >= axPlayerController.totalFrames) || (newAnnotation.frameNumber_end < 0)),
                                        frameNumber = (Int64)newAnnotation.frameNumber,
                                        frameNumber_end = (Int64)newAnnotation.frameNumber_end,
                                        annotationID = newAnnotation.AnnotationID,
                                        start = start,
                                        end = end,
                                        duration = duration,
                                        unreadMessages = newAnnotation.NumUnreadMsgs,
                                        priority = newAnnotation.Priority,
                                        QCMessages = newAnnotation.QCMessages,
                                        extendedTC = newAnnotation.extendedTC,
                                        dataDetections = newAnnotation.DataDetections,
                                        type = newAnnotation.type,
                                        ThumbnailData = newAnnotation.thumbnail,
                                        ThumbnailMessage = newAnnotation.thumbnailMessage
                                    };


                                    if (newAnnotation.CountDataDetections.HasValue)
                                    {
                                        projectAnnotation.CountDataDetections = newAnnotation.CountDataDetections.Value;
                                    }

                                    if (i < projectAnnotations.Count())
                                    {
                                        projectAnnotations.Insert(i, projectAnnotation);
                                    }
                                    else
                                    {
                                        projectAnnotations.Add(projectAnnotation);
                                    }
                                    // An added annotation whose ID equals the model's selected ID
                                    // becomes the selection.
                                    if (projectAnnotation.annotationID == axPlayerController.annotations.annotationID)
                                    {
                                        this.selectedAnnotation = projectAnnotation;
                                    }
                                }
                                bFoundSlot = true;
                            }

                            // Also advances after an insert, so the next scan starts past the new
                            // row. Continuing the example with a later annotation at 40: it scans
                            // from index 2, passes 30 and is appended.
                            i++;
                        }
                        else
                        {
                            // To prevent that when changing an annotation to a new time gets added then as new and even the old one also stays valid.
                            bFoundSlot = true;
                        }
                    }
                    
                    // No later frame was found, so the annotation goes at the end. Again this is
                    // only done when both frames are present.
                    if (!bFoundSlot)
                    {
                        GetAnnotationTimesBasedOnDisplayMode(newAnnotation, ref start, ref end, ref duration);

                        if ((newAnnotation.frameNumber != null) && (newAnnotation.frameNumber_end != null))
                        {
                            projectAnnotation = new ProjectAnnotation
                            {
                                durationInvalid = ((newAnnotation.frameNumber_end - newAnnotation.frameNumber) < 0),
                                startOutOfRange = ((newAnnotation.frameNumber >= axPlayerController.totalFrames) || (newAnnotation.frameNumber < 0)),
                                endOutOfRange = ((newAnnotation.frameNumber_end >= axPlayerController.totalFrames) || (newAnnotation.frameNumber_end < 0)),
                                frameNumber = (Int64)newAnnotation.frameNumber,
                                frameNumber_end = (Int64)newAnnotation.frameNumber_end,
                                annotationID = newAnnotation.AnnotationID,
                                start = start,
                                end = end,
                                duration = duration,
                                unreadMessages = newAnnotation.NumUnreadMsgs,
                                priority = newAnnotation.Priority,
                                QCMessages = newAnnotation.QCMessages,
                                extendedTC = newAnnotation.extendedTC,
                                dataDetections = newAnnotation.DataDetections,
                                type = newAnnotation.type,
                                ThumbnailData = newAnnotation.thumbnail,
                                ThumbnailMessage = newAnnotation.thumbnailMessage
                            };
                            if (newAnnotation.CountDataDetections.HasValue)
                            {
                                projectAnnotation.CountDataDetections = newAnnotation.CountDataDetections.Value;
                            }

                            projectAnnotations.Add(projectAnnotation);
                            if (projectAnnotation.annotationID == axPlayerController.annotations.annotationID)
                            {
                                this.selectedAnnotation = projectAnnotation;
                            }
                        }
                    }

                    // Scrolls the grid only when this annotation changed the selection, not on
                    // every insert.
                    if ((selectedAnnotation != null) && (oldSelectedAnnotation != selectedAnnotation))
                        dgAnnotations.ScrollIntoView(selectedAnnotation);
                }
            }

            // Rebuilt once after all inserts, then listeners are told the list changed.
            FilterAnnotations();
            axPlayerController.OnPropertyChanged("projectAnnotations");
        }

        private void DeleteAnnotations(List<long> annotationsToDelete)
        {
            // A null or empty delete list does nothing, including no filter rebuild or
            // notification.
            if (annotationsToDelete != null && annotationsToDelete.Count > 0)
            {
                if (projectAnnotations != null)
                {
                    // Removes every row whose ID appears in the delete list; IDs not present are
                    // ignored.
                    projectAnnotations.RemoveAll(x => annotationsToDelete.Select(y => y).Contains(x.annotationID));
                }

                // The filter is rebuilt even when projectAnnotations is null, which leaves
                // filteredProjectAnnotations null.
                FilterAnnotations();

                UpdateCheckedAllbutton();
                UpdateDeleteButton();

                // When the deleted set included the current annotation, its drawing shapes and
                // selected shape IDs are cleared and the flag is reset.
                if (m_bDeletedCurrentAnnotation == true)
                {
                    // Clear checked annotations. e.g. when deleted by another user
                    axPlayerController.annotations.annotationDrawingShapes.Clear();
                    axPlayerController.annotations.SelectedShapeIDs.Clear();

                    if (axPlayerController.annotations.annotationDrawing != null)
                    {
                        axPlayerController.annotations.annotationDrawing.ClearShapes();
                    }

                    m_bDeletedCurrentAnnotation = false;
                }

                axPlayerController.OnPropertyChanged("projectAnnotations");
            }
        }

        /// <summary>
        /// Replaces filteredProjectAnnotations with a new collection of rows whose type matches the
        /// model's current type. The rows are the same objects as in projectAnnotations.
        /// </summary>
        private void FilterAnnotations()
        {
            if (projectAnnotations != null)
            {
                filteredProjectAnnotations = projectAnnotations.Where(x => x.type == axPlayerController.annotations.annotationType).ToObservableCollection();
            }
            else
            {
                filteredProjectAnnotations = null;
            }
        }

        /// <summary>
        /// Recomputes the start, end and duration strings of every row from its frames, using the
        /// current display mode. The same three locals are reused across rows.
        /// </summary>
        private void UpdateAnnotationsTimes()
        {
            if (projectAnnotations != null)
            {
                string start = null, end = null, duration = null;
                foreach (ProjectAnnotation projectAnnotation in projectAnnotations)
                {
                    GetAnnotationTimesBasedOnDisplayMode(projectAnnotation, ref start, ref end, ref duration);

                    projectAnnotation.start = start;
                    projectAnnotation.end = end;
                    projectAnnotation.duration = duration;
                }
            }
        }

        /// <summary>
        /// With a workspace, the colour is looked up by exact priority value and falls back to
        /// black if none matches. Without one, the legacy table is indexed by priority, giving null
        /// when the index is past its end.
        /// </summary>
        public static Color? GetPriorityColor(int iPriority)
        {
            Color? _color = null;

            WorkspaceDetails _workspace = AXPlayerController.Instance().annotations.currentWorkspace;
            if (_workspace != null)
            {
                // only new colours        
                WorkspaceDetails.Settings.ColorCode _wcColorCode = _workspace.WorkspaceSettings.colorCodesDescriptions.FirstOrDefault(cc => (cc.value == iPriority));
                if (_wcColorCode != null)
                    _color = _wcColorCode.color;
                else
                    _color = Color.FromRgb(0, 0, 0);
            }
            else
            {
                // legacy
                if (iPriority < WorkspaceDetails.Settings.colorCodes.Count)
                    _color = WorkspaceDetails.Settings.colorCodes[iPriority];
            }

            return _color;
        }

        /// <summary>
        /// Returns the same nullable colour as GetPriorityColor: a value when one was found,
        /// otherwise null.
        /// </summary>
        public static Color? GetPriorityColorBrushColor(int iPriority)
        {
            Color? _priorityColorBrush = GetPriorityColor(iPriority);

            if (_priorityColorBrush.HasValue == true)
            {
                return _priorityColorBrush.Value;
            }

            return null;
        }

        /// <summary>
        /// Wraps the colour in a new brush on every call, or returns null when no colour exists.
        /// </summary>
        public static Brush GetPriorityColorBrush(int iPriority)
        {
            Color? _priorityColorBrush = GetPriorityColor(iPriority);
            if (_priorityColorBrush.HasValue == true)
            {
                return new SolidColorBrush { Color = _priorityColorBrush.Value };
            }

            return null;
        }

        /// <summary>
        /// The flag is raised only during the IsChecked assignment. Handlers run by that assignment
        /// can then tell the change came from code, not the user.
        /// </summary>
        private void CheckMenuItem(MenuItem menuItemByName)
        {
            m_bDontUpdatePriority = true;
            menuItemByName.IsChecked = true;
            m_bDontUpdatePriority = false;
        }
    }
}
