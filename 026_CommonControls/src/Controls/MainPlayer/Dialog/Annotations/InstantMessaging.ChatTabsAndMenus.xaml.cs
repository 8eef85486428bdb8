/*
 * Drives the right-click menus, annotation chat tabs and chat message actions of the instant
 * messaging control. When the chat area's menu opens, the handler records the message under the
 * cursor and its edit TextBox and TextBlock, and it sets which items show and which are enabled.
 * The Download and Open attachment handlers later read that message and look it up again in
 * m_ChatHistory by its id. Annotation actions (new, go to, priority, delete) go through
 * axPlayerController.annotations. Several methods catch database and I/O exceptions, log them
 * through the UI dispatcher and mark the connection as closed.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using IXVELIO.Util;
using IXVELIO.WPF.Transversing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using static CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage;
using static CommonControls.Code.MainPlayer.AnnotationProject.ExternalInterface;
using DatabaseCOM;
using Npgsql;
using System.Web;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public partial class InstantMessaging : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs before the chat area's menu shows. It rebuilds the per-click state that the click
        /// handlers read, then sets each item's visibility and enabled state. Hyperlink items
        /// appear only when the click landed inside a Hyperlink, and message items only when it
        /// landed inside the element named SentMessage.
        /// </summary>
        private void chatMsgControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // try find current chat message context
            currentContextMenuChatMessage = null;

            // The sender must be the ScrollViewer that carries the menu; any other sender gives
            // null here, and reading Items below would then throw.
            var ctx = (sender as ScrollViewer).ContextMenu;

            // these are only visible when the user right-clicked over a hyperlink
            var invisList = new List<FrameworkElement>();
            // only under specific circumstances such as the user owning the messages or being an admin can these be made enabled, otherwise they should remain disabled
            var visList = new List<FrameworkElement>();

            // Traverse upwards from the mouse click element
            DependencyObject originalSource = e.OriginalSource as DependencyObject;
            // Looks for a Hyperlink at the clicked element or among its ancestors, so a click on
            // text inside a link still counts as a hyperlink click.
            System.Windows.Documents.Hyperlink uiElementHyperlink = originalSource.FindParentAndSelf<System.Windows.Documents.Hyperlink>();
            bool isHyperlink = uiElementHyperlink != null;

            // The message container is recognised only by its Name, so renaming SentMessage in the
            // XAML would stop every message item from appearing.
            var sentMessageEl = originalSource.FindParentAndSelf<FrameworkElement>(g => g != null && g.Name == "SentMessage");
            if (sentMessageEl != null)
            {
                // If the container's DataContext is not a ChatMessage, the as-cast leaves null and
                // the menu treats the click as not being on a message.
                currentContextMenuChatMessage = sentMessageEl.DataContext as ChatMessage;
                currentEditTextBox = sentMessageEl.FindVisualChild<TextBox>();
                currentEditTextBlock = sentMessageEl.FindVisualChild<TextBlock>();
            }

            // Each item is first made visible and then collapsed or disabled by the rules below,
            // so visibility left over from the previous opening is reset every time.
            foreach (var item in ctx.Items)
            {
                var fwEl = item as FrameworkElement;
                if (fwEl != null)
                {
                    fwEl.Visibility = Visibility.Visible;
                }
                // Hyperlink items are set aside here and skip every other rule; their visibility
                // is decided after the loop from isHyperlink alone.
                if (fwEl.Name == "menuItem_hyperlink_copy" ||
                    fwEl.Name == "menuItem_hyperlink_open" ||
                    fwEl.Name == "separator_hyperlink")
                {
                    invisList.Add(fwEl);
                    continue;
                }
                // With no logged-in user none of the rights or ownership rules run, so each
                // non-hyperlink item stays visible with whatever IsEnabled it already had.
                if (axPlayerController.annotations.loggedInUser != null)
                {
                    if (fwEl.Name == "menuItemDownloadAttachment" ||
                        fwEl.Name == "menuItemOpenAttachment"
                        )
                    {
                        // Download and Open need a message that carries an attachment; otherwise
                        // the item is collapsed and the remaining checks are skipped for it.
                        if (currentContextMenuChatMessage == null || currentContextMenuChatMessage.attachment == null)
                        {
                            fwEl.Visibility = Visibility.Collapsed;
                            continue;
                        }
                    }
                    if (fwEl.Name == "menuItemDeleteMessage")
                    {
                        visList.Add(fwEl);
                        // Deleting depends only on the user's rights, not on who sent the message.
                        fwEl.IsEnabled = CreateUser.CanDeleteMessages(axPlayerController.annotations.loggedInUser.rights);
                    }
                    else if (fwEl.Name == "menuItemEditMessage")
                    {
                        visList.Add(fwEl);
                        // Editing is enabled only on the user's own messages, by comparing
                        // senderID with the logged-in ID; with no message under the cursor,
                        // IsEnabled is left unchanged.
                        if (currentContextMenuChatMessage != null)
                        {
                            fwEl.IsEnabled = (currentContextMenuChatMessage.senderID == axPlayerController.annotations.loggedInUser.ID);
                        }
                    }
                    else if (fwEl.Name == "menuItemSendInvite")
                    {
                        // The invite item is not put in visList, so whether a message was clicked
                        // does not change its visibility.
                        fwEl.IsEnabled = CreateUser.CanManageUsers(axPlayerController.annotations.loggedInUser.rights);
                    }

                    // Paste is hidden over a message that has an attachment; anywhere else it is
                    // enabled only when CanPasteFromClipboard reports something usable.
                    if (fwEl.Name == "menuItemPaste" && currentContextMenuChatMessage != null && currentContextMenuChatMessage.attachment != null)
                    {
                        fwEl.Visibility = Visibility.Collapsed;
                    }
                    else if (fwEl.Name == "menuItemPaste")
                    {
                        fwEl.IsEnabled = CanPasteFromClipboard();
                    }
                    else if (fwEl.Name == "menuItemCopy")
                    {
                        // Copy is enabled when at least one attachment is selected in the chat
                        // control or when the click landed on a message.
                        fwEl.IsEnabled = ((chatCtrl.SelectedAttachments != null) && (chatCtrl.SelectedAttachments.Count > 0))
                                          || (currentContextMenuChatMessage != null);
                    }
                }
            }

            // Hyperlink items are shown for hyperlink clicks and collapsed for every other click.
            invisList.ForEach((mi) =>
            {
                if (isHyperlink)
                    mi.Visibility = Visibility.Visible;
                else
                    mi.Visibility = Visibility.Collapsed;
            });

            // On a hyperlink click, Delete and Edit keep the visibility set in the loop; otherwise
            // they show only when a SentMessage element was under the cursor.
            if (!isHyperlink)
            {
                visList.ForEach((mi) =>
                {
                    if (sentMessageEl != null)
                        mi.Visibility = Visibility.Visible;
                    else
                        mi.Visibility = Visibility.Collapsed;
                });
            }

            // The priority submenu of the chat message control's menu is synced with the
            // annotation selected in the grid.
            m_bGenericChatOpened = true;
            var chatMsgCtrl = chatCtrl.GetChatMessageControl();
            ProjectAnnotation pa = dgAnnotations.SelectedItem as ProjectAnnotation;
            if (pa != null)
            {
                // Items are found by name, so for priority 3 the lookup is "Priority3"; the XAML
                // names must follow this pattern.
                string strPriorityNum = "Priority" + pa.priority;
                var menuItem = LogicalTreeHelper.FindLogicalNode(chatMsgCtrl.ContextMenu, strPriorityNum) as MenuItem;
                if (menuItem != null)
                {
                    CheckMenuItem(menuItem);
                }
                else
                {
                    // When no item matches the priority, Priority1 through Priority12 are all
                    // unchecked so that no earlier check stays visible.
                    for (int i = 1; i <= 12; i++)
                    {
                        strPriorityNum = "Priority" + i.ToString();
                        var temp = LogicalTreeHelper.FindLogicalNode(chatMsgCtrl.ContextMenu, strPriorityNum) as MenuItem;
                        if (temp != null)
                        {
                            temp.IsChecked = false;
                        }
                    }
                }
            }
        }

        #region Chat Related

        /// <summary>
        /// Gives a tab a chat control the first time, and reuses it on later calls because Content
        /// is then non-null. When the tab's Tag holds an annotation, it starts that annotation's
        /// chat and records it as the current annotation tab.
        /// </summary>
        void AddChatControlToTab(TabItem tab)
        {
            if (tab != null)
            {
                if (tab.Content == null)
                {
                    Chat.Chat chat = CreateChatControl();
                    tab.Content = chat;
                }
                if (tab.Tag != null)
                {
                    // Tag must be an Annotation or this cast throws, and loggedInUser must be set
                    // because its ID and name are read here.
                    int iAnnotationID = ((Annotation)tab.Tag).AnnotationID;
                    InstantiateChat(axPlayerController.annotations.loggedInUser.ID, axPlayerController.annotations.loggedInUser.userName, iAnnotationID, tab);
                    axPlayerController.annotations.CurrentAnnotationTabID = iAnnotationID;
                }
            }
        }

        private void ChangedTabs(System.Windows.Controls.TabItem prevTab, System.Windows.Controls.TabItem newTab)
        {
        }

        /// <summary>
        /// While m_bSync is set, tab changes are ignored, but the event is still marked handled.
        /// </summary>
        private void AnnotationsTab_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!m_bSync)
            {
                System.Windows.Controls.TabItem prevTab = null;
                if (e.RemovedItems.Count > 0)
                {
                    // Without a removed item, as on the first selection, prevTab stays null.
                    prevTab = (System.Windows.Controls.TabItem)e.RemovedItems[0];
                }

                // Checking e.Source leaves out SelectionChanged events that bubble up from
                // selectors inside the tab content, so only the TabControl's own change is acted
                // on.
                if (e.Source is System.Windows.Controls.TabControl && e.AddedItems.Count > 0)
                {
                    System.Windows.Controls.TabItem newTab = (System.Windows.Controls.TabItem)e.AddedItems[0];
                    if (prevTab != newTab)
                    {
                        ChangedTabs(prevTab, newTab);
                    }
                }
            }
            // Marking the routed event handled in every case stops it from reaching handlers on
            // ancestor elements.
            e.Handled = true;
        }

        /// <summary>
        /// Stores the database server's current UTC time as the read timestamp. For a tab that
        /// already has a chat control, it shows the loading adorner and records in messagesToLoad
        /// which user, sender name and annotation to load. Nothing here reads the messages
        /// themselves.
        /// </summary>
        private void InstantiateChat(int iUserID, string sSender, int iAnnotationID, TabItem tab)
        {
            var time = cPostGresDatabase.Instance().System_GetSystemTime();
            object iCurTime = time["current_utc_time"];
            // A DBNull time leaves the previous ReadAnnotationMessagesTimeStamp in place.
            if (iCurTime != DBNull.Value)
            {
                axPlayerController.annotations.ReadAnnotationMessagesTimeStamp = Convert.ToDateTime(iCurTime);
            }

            if (tab != null && tab.Content != null)
            {
                // Tab content must be a Chat.Chat; the cast throws for any other content.
                axPlayerController.annotations.CanLoadAnnotationChatHistory = false;
                ((Chat.Chat)tab.Content).adornerLoadingMessage.IsAdornerVisible = true;
                axPlayerController.annotations.messagesToLoad = new AnnotationMessagesToLoad
                {
                    UserID = iUserID,
                    Sender = sSender,
                    AnnotationID = iAnnotationID
                };

                if (axPlayerController.annotations.currentProject != null)
                {
                    // A new empty ChatHistory replaces m_ChatHistory only when a project is open.
                    // Each chat user gets a colour before OnChangedProjectUsers is raised, so the
                    // colours are set before listeners hear of the user list.
                    m_ChatHistory = new ChatHistory();
                    foreach (IndividualContact user in axPlayerController.annotations.usersInChat)
                    {
                        user.userColour = axPlayerController.annotations.userColours.GetColourFromUser(user.ID);
                    }
                    axPlayerController.annotations.OnChangedProjectUsers(new ChangedProjectUsersArgs { projectUsers = axPlayerController.annotations.convertProjectUsersToIAUsers(axPlayerController.annotations.usersInChat) });
                }
            }
        }

        /// <summary>
        /// Moves unread message rows for one annotation into m_ChatHistory and then drops the
        /// unread table, so the same rows are not added on a later call. It does nothing when the
        /// chat control has no history.
        /// </summary>
        private void UpdateNewMessages(int iAnnotationID)
        {
            if (chatCtrl.chatHistory == null)
            {
                return;
            }
            if (axPlayerController.annotations.currentProject != null &&
                axPlayerController.annotations.loggedInUser != null &&
                axPlayerController.annotations.UnreadAnnotationMessages != null)
            {
                if (axPlayerController.annotations.UnreadAnnotationMessages.Rows.Count > 0)
                {
                    foreach (DataRow rw in axPlayerController.annotations.UnreadAnnotationMessages.Rows)
                    {
                        // Rows are taken in order, and the loop stops at the first row for another
                        // annotation or one that cannot be converted. For example, with rows for
                        // annotations 5, 5, 7, 5 and iAnnotationID 5, only the first two are
                        // added.
                        int iAnnID = Convert.ToInt32(rw["annotation_id"]);
                        if (iAnnID != iAnnotationID)
                        {
                            break;
                        }
                        AnnotationMessageInfo amInfo = axPlayerController.annotations.GetMessageFromDataRowForAnnotationID(rw);
                        if (amInfo == null)
                        {
                            break;
                        }

                        // The own-message flag is true when the sender is the logged-in user, and
                        // the stored UTC time is converted to local time for display.
                        m_ChatHistory.AddMessage(new int?(amInfo.messageID),
                                                        amInfo.message,
                                                        amInfo.attachment,
                                                        amInfo.senderID,
                                                        amInfo.msgSender,
                                                        amInfo.senderID == axPlayerController.annotations.loggedInUser.ID,
                                                        axPlayerController.annotations.userColours.GetColourFromUser(amInfo.senderID),
                                                        amInfo.timeStampUTC.ToLocalTime());
                    }
                }
                // Cleared even when the table had no rows, so the same table is never processed
                // twice.
                axPlayerController.annotations.UnreadAnnotationMessages = null;
            }
        }

        /// <summary>
        /// A new annotation at the current position with no duration, as the New button makes.
        /// </summary>
        void NewAnnotation()
        {
            NewAnnotation(0);
        }

        /// <summary>
        /// Uses the annotation type currently selected in annotations for the new annotation.
        /// </summary>
        void NewAnnotation(int iNumFramesDuration)
        {
            axPlayerController.annotations.NewAnnotation(iNumFramesDuration, axPlayerController.annotations.annotationType, true);
        }

        /// <summary>
        /// Creates an annotation at the given frame only when no annotation is current, and
        /// otherwise does nothing. The index at that frame and annotationFrame are set before
        /// InsertAnnotation is called.
        /// </summary>
        void NewAnnotation(int iFrame, int iNumFramesDuration)
        {
            try
            {
                {
                    if (axPlayerController.annotations.GetCurrentAnnotation() == null)
                    {
                        axPlayerController.annotations.AnnotationIndexAtCurrentPos = axPlayerController.annotations.FindAnnotation((long)iFrame);
                        axPlayerController.annotations.annotationFrame = iFrame;
                        axPlayerController.annotations.InsertAnnotation(0, false, iNumFramesDuration, axPlayerController.annotations.annotationType,
                                                                        false);
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                // Dispatcher.Invoke runs the logging on the UI thread and waits for it to finish.
                // Each of the four catch branches logs the exception and marks the connection
                // closed in the same way, and the last branch covers any other exception.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (IOException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
        }

        /// <summary>
        /// The New button creates a zero-length annotation at the current position.
        /// </summary>
        private void Button_Click_NewAnnotation(object sender, RoutedEventArgs e)
        {
            NewAnnotation(0);
        }

        #endregion

        #region Context menu functions

        private void MenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Makes the priority submenu act as a single choice: checking one item unchecks its
        /// siblings. Unless m_bDontUpdatePriority is set, it then writes the item's priority to the
        /// annotation bound to the enclosing context menu, both locally and through SetPriority.
        /// </summary>
        private void MenuItem_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                var mi = (MenuItem)sender;
                if (mi != null)
                {
                    // Expects the item to sit in a parent MenuItem whose Parent is the
                    // ContextMenu. If the nesting differs, these direct casts throw into the
                    // catch-all below.
                    var mip = (MenuItem)mi.Parent;
                    if (mip != null)
                    {
                        // Cast<MenuItem> throws if the submenu holds anything that is not a
                        // MenuItem, such as a Separator.
                        var priorityItems = mip.Items.Cast<MenuItem>();
                        foreach (MenuItem item in priorityItems)
                        {
                            if (item != mi)
                            {
                                item.IsChecked = false;
                            }
                        }

                        // When m_bDontUpdatePriority is set, checking an item only moves the
                        // checkmark and nothing is saved.
                        if (!m_bDontUpdatePriority)
                        {
                            if (mi != null)
                            {
                                // The item's Tag holds the priority number, so a Tag of "4" gives
                                // 4. A non-numeric Tag, or one outside the Int16 range, throws.
                                int iPriority = Convert.ToInt16(mi.Tag);
                                var cm = (ContextMenu)mip.Parent;
                                if (cm != null)
                                {
                                    ProjectAnnotation pa = (cm.DataContext as ProjectAnnotation);
                                    if (pa != null)
                                    {
                                        // The bound model is updated before SetPriority is called,
                                        // so the displayed priority has already changed if the
                                        // save throws.
                                        pa.priority = iPriority;
                                        axPlayerController.annotations.SetPriority(
                                            new AnnotationPriority
                                            {
                                                AnnotationID = pa.annotationID,
                                                Priority = iPriority
                                            });
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (IOException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
        }

        /// <summary>
        /// Clearing the menu check turns off sending on Enter in the chat control, and the Checked
        /// handler below turns it on again.
        /// </summary>
        private void menuItemEnterSend_Unchecked(object sender, RoutedEventArgs e)
        {
            chatCtrl.isEnterSend = false;
        }

        private void menuItemEnterSend_Checked(object sender, RoutedEventArgs e)
        {
            chatCtrl.isEnterSend = true;
        }

        /// <summary>
        /// The annotation comes from the DataContext of the ContextMenu, so this item must be a
        /// direct child of that menu.
        /// </summary>
        private void MenuItem_GotoAnnotation(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            if (mi != null)
            {
                var cm = (ContextMenu)mi.Parent;
                if (cm != null)
                {
                    ProjectAnnotation pa = (cm.DataContext as ProjectAnnotation);
                    if (pa != null)
                    {
                        GoToAnnotation(pa);
                    }
                }
            }
        }

        /// <summary>
        /// Seeks to the annotation's start frame, or to its end frame when bStart is false, and
        /// plays afterwards if resumePlaybackAfterSelectingAnnotation is set. Valid frames run from
        /// 0 to totalFrames - 1, so with 1000 frames a frame of 1000 shows the warning instead.
        /// </summary>
        private void GoToAnnotation(ProjectAnnotation projAnnotation, bool bStart = true)
        {
            bool bShouldPlay = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.playback.resumePlaybackAfterSelectingAnnotation;
            if (bStart)
            {
                if (projAnnotation.frameNumber < axPlayerController.totalFrames && projAnnotation.frameNumber >= 0)
                {
                    axPlayerController.PlayIfStoppedAndGoToPosition((long)projAnnotation.frameNumber, bShouldPlay);
                }
                else
                {
                    MessageBox.Show(axPlayerController.mainWindowAsOwner, CommonControls.resources.Strings.CannotAccessAnnotationPosition, 
                        Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else
            {
                if (projAnnotation.frameNumber_end < axPlayerController.totalFrames && projAnnotation.frameNumber >= 0)
                {
                    axPlayerController.PlayIfStoppedAndGoToPosition((long)projAnnotation.frameNumber_end, bShouldPlay);
                }
                else
                {
                    MessageBox.Show(axPlayerController.mainWindowAsOwner, CommonControls.resources.Strings.CannotAccessAnnotationPosition,
                        Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            // Runs even when the position was out of range, so the annotation still becomes
            // current.
            axPlayerController.annotations.AnnotationListChanged = true;
            axPlayerController.annotations.annotationID = projAnnotation.annotationID;
        }

        private void DeleteAnnotations(List<int> AnnotationIDs)
        {
            // Works out whether the current annotation is among those deleted before deleting
            // them, because DeleteAnnotationByIDs may change annotationID; -1 means there is no
            // current annotation.
            long annotationIDBeforeDelete = axPlayerController.annotations.annotationID;

            m_bDeletedCurrentAnnotation = (((annotationIDBeforeDelete != -1) &&
                                           (AnnotationIDs != null) &&
                                           (AnnotationIDs.Any(x => x == annotationIDBeforeDelete))));
            axPlayerController.annotations.DeleteAnnotationByIDs(AnnotationIDs);
            // An annotationID of -1 after deletion means nothing is current, so contacts and
            // selection are cleared; otherwise the view switches to the annotation that is now
            // current.
            if (axPlayerController.annotations.annotationID == -1)
            {
                chatCtrl.individualContacts.contactsList = null;
                selectedAnnotation = null;
            }
            else
            {
                ChangeAnnotation(axPlayerController.annotations.annotationID);
            }
            // The property notification and AnnotationListChanged are raised after every deletion,
            // including when the chat was switched to another annotation.
            axPlayerController.annotations.OnPropertyChanged("annotations");
            axPlayerController.annotations.AnnotationListChanged = true;
        }

        /// <summary>
        /// Deletes one annotation by ID, always resets the current annotation to -1, and leaves
        /// annotation mode if it was active.
        /// </summary>
        private void DeleteAnnotation(int iAnnotationID)
        {
            try
            {
                axPlayerController.annotations.DeleteAnnotationByID(iAnnotationID);
                axPlayerController.annotations.annotationID = -1;
                axPlayerController.annotations.OnPropertyChanged("annotations");
                axPlayerController.annotations.AnnotationListChanged = true;
                if (axPlayerController.AnnotationMode)
                {
                    axPlayerController.annotations.OnExitAnnotationEvent(new EventArgs());
                }
            }
            catch (NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (IOException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
        }

        /// <summary>
        /// Deletes the annotation bound to the clicked item. When the item has no ProjectAnnotation
        /// DataContext, it deletes every annotation marked select in the filtered list. The
        /// confirmation is asked only in GUI mode; otherwise the code proceeds as if Yes was
        /// chosen.
        /// </summary>
        private void MenuItem_DeleteAnnotation(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBoxResult.Yes;
            if (AXPlayerController.Instance().isGUIMode())
            {
                result = MessageBox.Show("Do you really want to delete?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            }
            if (result == MessageBoxResult.Yes)
            {
                List<int> AnnotationIDs = null;
                MenuItem mi = sender as MenuItem;
                if (mi != null)
                {
                    ProjectAnnotation pa = mi.DataContext as ProjectAnnotation;
                    if (pa != null)
                    {
                        AnnotationIDs = new List<int> { pa.annotationID };
                    }
                }
                if (AnnotationIDs == null)
                {
                    // ToList never returns null, so an empty selection still reaches
                    // DeleteAnnotations with an empty list.
                    AnnotationIDs = filteredProjectAnnotations.Where(x => x.select == true).Select(y => y.annotationID).ToList();
                }
                if (AnnotationIDs != null)
                {
                    DeleteAnnotations(AnnotationIDs);
                    if (projectAnnotations != null)
                    {
                        // Builds a new collection without the deleted IDs instead of removing
                        // items in place. For example, deleting IDs 2 and 5 from 1, 2, 3, 5 leaves
                        // 1, 3.
                        projectAnnotations = new ObservableCollection<ProjectAnnotation>
                            (projectAnnotations.Where(pa => AnnotationIDs.Contains(pa.annotationID) == false));
                    }
                    UpdateExportButton();
                }
            }
        }

        #endregion

        /// <summary>
        /// Needs an FTP address and the message recorded when the menu opened, re-read from
        /// m_ChatHistory by its id. It stops if the attachment is still uploading, and in GUI mode
        /// it asks for confirmation, where No cancels the download.
        /// </summary>
        private void menuItemDownloadAttachmentMessage_Click(object sender, RoutedEventArgs e)
        {
            if (axPlayerController.annotations.FTPIPAddress == null)
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(CommonControls.resources.Strings.NoFTPSettingsDownload, "", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                return;
            }
            if (currentContextMenuChatMessage == null)
                return;
            if (!currentContextMenuChatMessage.id.HasValue)
                return;
            int? messageID = currentContextMenuChatMessage.id;
            ChatMessage chatMsg = m_ChatHistory.GetMessage(messageID.Value);
            if (chatMsg != null && messageID != null)
            {
                if (axPlayerController.annotations.EnsureAttachmentNotUploadingBeforeDoingDownload(chatMsg.attachment))
                {
                    return;
                }
                GetDownloadedPath(messageID.Value);
                MessageBoxResult result = MessageBoxResult.Yes;
                if (AXPlayerController.Instance().isGUIMode())
                {
                    // The attachment is read without a null check; the menu item shows only for
                    // messages that carry an attachment.
                    result = MessageBox.Show(String.Format(CommonControls.resources.Strings.ReallyDownload, chatMsg.attachment.Filename), "",
                                         MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                }
                if (result == MessageBoxResult.No)
                {
                    return;
                }
                axPlayerController.annotations.DownloadAttachment(chatMsg, false, false);
            }
        }

        /// <summary>
        /// Uses the same FTP and message checks as the download handler, then hands the message
        /// from m_ChatHistory to OpenAttachment.
        /// </summary>
        private void menuItemOpenAttachment_Click(object sender, RoutedEventArgs e)
        {
            if (axPlayerController.annotations.FTPIPAddress == null)
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(CommonControls.resources.Strings.NoFTPSettingsOpenAttachment, "", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                return;
            }
            if (currentContextMenuChatMessage == null)
                return;
            if (!currentContextMenuChatMessage.id.HasValue)
                return;
            int? messageID = currentContextMenuChatMessage.id;
            ChatMessage chatMsg = m_ChatHistory.GetMessage(messageID.Value);
            if (chatMsg != null && messageID != null)
            {
                OpenAttachment(chatMsg);
            }
        }

        /// <summary>
        /// Pauses playback and captures the current frame. If an annotation exists at the current
        /// position, the grab is saved as PNG to the configured temp folder, or to the system temp
        /// path when none is set. Otherwise GetScreenBitmap supplies the file. A thumbnail is then
        /// built and the image is added as an attachment.
        /// </summary>
        private void menuItemCaptureScreen_Click(object sender, RoutedEventArgs e)
        {
            if (axPlayerController.annotations.FTPIPAddress == null)
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(CommonControls.resources.Strings.NoFTPSettingsCaptureScreen, "", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                return;
            }
            axPlayerController.Pause();
            axPlayerController.annotations.GetAnnotationByIndex(axPlayerController.annotations.AnnotationIndexAtCurrentPos);
            axPlayerController.annotations.AnnotationIndexAtCurrentPos = axPlayerController.annotations.FindAnnotation(axPlayerController.positionFromOCXEvent);
            string sFilename = null;
            if (axPlayerController.annotations.AnnotationIndexAtCurrentPos != null)
            {
                string sTempFolder = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.general.getTempFolderPath();
                if (string.IsNullOrEmpty(sTempFolder))
                {
                    sTempFolder = Path.GetTempPath();
                }
                // GetRandomFileName returns a name with its own extension; that extension is
                // dropped and ".png" appended, so the file always ends in .png.
                sFilename = Path.Combine(sTempFolder, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".png");
                if (!axPlayerController.annotations.SaveScreenGrab(sFilename, SaveScreenGrabFormat.PNG))
                {
                    // A failed save leaves sFilename null, and nothing is attached.
                    sFilename = null;
                }
            }
            else
            {
                sFilename = axPlayerController.GetScreenBitmap(AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);
            }
            if (sFilename != null)
            {
                // The thumbnail is the captured image resized to 128 by 72 and encoded as PNG
                // bytes; the attachment keeps both the bytes and a bitmap made from them.
                byte[] data = IXVELIO.Util.ImageHelper.ConvertBMPToPNG(IXVELIO.Util.ImageHelper.ResizeImage(IXVELIO.Util.ImageHelper.ReadBMPFileIntoBitmap(sFilename),
                                                                                                    new System.Drawing.Size(128, 72)));
                var PropertiesStr = new StringBuilder();
                string FileName = Path.GetFileName(sFilename);
                long FileSize = new FileInfo(sFilename).Length;

                PropertiesStr.AppendLine($"File = {FileName}");
                // The Properties text has two lines: the file name, and the size converted from
                // bytes into a readable unit.
                PropertiesStr.Append($"Filesize = {Maths.ConvertDigitalUnitsFromBytes(FileSize)}");

                // The attachment starts with AwaitingUpload and StartedUpload set, UploadProgress
                // at -1 and DeleteAfterUpload set, and DownloadedPath points at the local capture.
                Attachments att = new Attachments
                {
                    MessageType = Attachments.eMessageType.ANNOTATION,
                    Filename = Path.GetFileNameWithoutExtension(Path.GetFileName(sFilename)) + ".png",
                    DownloadedPath = sFilename,
                    AttachmentType = Attachments.eAttachmentType.IMAGE,
                    Properties = PropertiesStr.ToString(),
                    thumbnail = IXVELIO.Util.ImageHelper.GetBitmapFromByteArray(data),
                    thumbnailBytes = data,
                    AwaitingUpload = true,
                    UploadProgress = -1,
                    StartedUpload = true,
                    DeleteAfterUpload = true
                };
                AddAttachment(att);
            }
        }

        /// <summary>
        /// Invites others to the selected annotation's start frame; frameNumber.Value throws if the
        /// annotation has no frame.
        /// </summary>
        private void menuItemSendInvite_Click(object sender, RoutedEventArgs e)
        {
            if (dgAnnotations.SelectedItem != null)
            {
                ProjectAnnotation pa = dgAnnotations.SelectedItem as ProjectAnnotation;
                if (pa != null)
                {
                    Annotation annotation = axPlayerController.annotations.FindAnnotationObjectByID(pa.annotationID);
                    if (annotation != null)
                    {
                        SendInvite((int)annotation.frameNumber.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the SendSharedLink dialog as a modal dialog owned by this control's window, and
        /// waits until it closes. SizeToContent is set to Manual so the fixed 640 by 480 size takes
        /// effect.
        /// </summary>
        private void SendInvite(int iFrameNumber)
        {
            var dlg = IXVELIO.WPF.Windows.RWindow.RWindow.WindowWrapperForDialog(new SendSharedLink
            {
                sharedLinkInfo = new SharedLinkInformation
                {
                    frameNo = iFrameNumber,
                    projectDetails = axPlayerController.annotations.currentProject
                }
            }, Window.GetWindow(this));
            dlg.Title = "Share Annotation";
            dlg.SizeToContent = SizeToContent.Manual;
            dlg.Width = 640;
            dlg.Height = 480;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Replaces the chat control's history with an empty one before InitialiseChat loads the
        /// selected annotation's messages again; with no selection, nothing happens.
        /// </summary>
        private void ReloadMessages()
        {
            if (dgAnnotations.SelectedItem != null)
            {
                ProjectAnnotation pa = dgAnnotations.SelectedItem as ProjectAnnotation;
                if (pa != null)
                {
                    chatCtrl.chatHistory = new ChatHistory();
                    InitialiseChat(pa.annotationID, axPlayerController.annotations.loggedInUser.ID, axPlayerController.annotations.loggedInUser.userName);
                }
            }
        }

        private void menuItemReloadMessages_Click(object sender, RoutedEventArgs e)
        {
            ReloadMessages();
        }

        private void DeleteMessages(ObservableCollection<ChatMessage> attachments)
        {
            if (attachments != null)
            {
                // The database call comes first, so if it throws, the messages stay in the
                // view.
                DataTable dt = cPostGresDatabase.Instance().Messages_DeleteMessages(attachments);
                // Local removal happens only after the database call has returned.
                m_ChatHistory.DeleteMessages(attachments);
                if (dt != null)
                {
                    // Deleting the messages from the database still leaves their attachments on the server,
                    // so queue the attachment folders returned by Messages_DeleteMessages for deletion.
                    foreach (DataRow rw in dt.Rows)
                    {
                        // Slashes become backslashes so GetDirectoryName can take the parent, and
                        // then turn back into slashes. For example, "a/b/file.png" becomes "a/b",
                        // so the queued entry is the folder that holds the stored file.
                        string sFolder = rw["folder"].ToString();
                        if (sFolder != null)
                        {
                            axPlayerController.annotations.AddAttachmentToDeleteDirectoryQueue(Path.GetDirectoryName(sFolder.Replace('/', '\\')).Replace('\\', '/'));
                        }
                    }
                }
            }
        }
    }
}
