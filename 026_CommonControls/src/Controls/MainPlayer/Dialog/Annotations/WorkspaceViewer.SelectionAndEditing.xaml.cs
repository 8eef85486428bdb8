/*
 * Handles selection, inline editing, keyboard shortcuts, drag and drop and context-menu state for
 * the project items listed in the workspace viewer. Selection lives only in each node's Selected
 * flag inside CurrentNode.nodes, so the helpers here clear those flags and then set the ones they
 * want. A name or description edit is tracked by m_currentlyEditingProject or
 * m_currentlyEditingProjectDescription: the field is set when editing starts, and cleared when the
 * edit is committed on lost focus or cancelled with Escape. Mouse-up drives selection and
 * double-click opening, and mouse-move starts a drag of the selected nodes. Drag start is
 * suppressed while a drag is running or the context menu has been opened. The file also builds the
 * list of an asset's local files and accepts chat video attachments dropped onto the grid.
 */
using CommonClass.Data;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using CommonControls.Code.MainPlayer.Database;
using DatabaseCOM;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Controls;
using IXVELIO.WPF.Transversing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
  /// <summary>
  /// Interaction logic for WorkspaceViewer.xaml
  /// </summary>
  public partial class WorkspaceViewer : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Reorders target in place with Move so that its first sortedEntries.Count items follow
        /// sortedEntries, without clearing or re-adding items. Positions before i are already
        /// settled, so for each i the expected node is searched for only from i + 1 onward and
        /// moved into place. Example: target [C,A,B] with sorted [A,B,C]: at i=0, A is found at 1,
        /// giving [A,C,B]; at i=1, B is found at 2, giving [A,B,C]; at i=2 the item already
        /// matches. target must hold at least as many items as sortedEntries, because target[i] is
        /// read directly.
        /// </summary>
        private static void ApplySortedOrder(ObservableCollection<BaseNode> target, List<NodeSortEntry> sortedEntries)
        {
            int listCount = sortedEntries.Count;
            for (int i = 0; i < listCount; i++)
            {
                var expectedItem = sortedEntries[i].Node;
                if (!ReferenceEquals(target[i], expectedItem))
                {
                    // -1 means the node was not found further on, so the foundIndex > i test fails
                    // and that position is left unchanged.
                    int foundIndex = -1;
                    for (int j = i + 1; j < target.Count; j++)
                    {
                        if (ReferenceEquals(target[j], expectedItem))
                        {
                            foundIndex = j;
                            break;
                        }
                    }

                    if (foundIndex > i)
                    {
                        target.Move(foundIndex, i);
                    }
                }
            }
        }

        /// <summary>
        /// Commits a rename when the name textbox loses focus. The new name is saved through
        /// ProjectExplorer.RenameProject, then copied onto the node and, if one is loaded, onto the
        /// player's current project. The method re-sorts and reselects the node, and finally clears
        /// m_currentlyEditingProject. Because of the null guard, a later focus change does nothing,
        /// and so does one that follows Escape.
        /// </summary>
        private void tbEditingName_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is TextBox tb && m_currentlyEditingProject != null)
            {
                m_projectManager.ProjectExplorer.RenameProject(m_currentlyEditingProject, tb.Text);
                m_currentlyEditingProject.IsEditing = false;
                m_currentlyEditingProject.Name = tb.Text;
                if (axPlayerController.annotations.currentProject != null)
                {
                    axPlayerController.annotations.currentProject.ProjectName = tb.Text;
                }

                // Details is rebuilt as a "Name = <name>" line and a blank line, placed in front
                // of the old details after StripNameFromAssetMetadata has removed their name part.
                // This stops the name line from being repeated.
                StringBuilder str = new StringBuilder();
                str.AppendLine("Name = " + m_currentlyEditingProject.Name);
                str.AppendLine();
                m_currentlyEditingProject.Details = str + WorkspaceTree.StripNameFromAssetMetadata(m_currentlyEditingProject.Details);

                m_currentlyEditingProject.Selected = true;

                // The new name can change the node's sorted position, so sorting happens before
                // the "nodes" change notification and before the renamed node is reselected on its
                // own.
                SortProjects(CurrentNode);

                if (CurrentNode != null)
                {
                    CurrentNode.OnPropertyChanged("nodes");
                }

                SetSelectedItem(m_currentlyEditingProject);

                // Cleared last, because every step above reads this field.
                m_currentlyEditingProject = null;
            }
        }

        /// <summary>
        /// Focus goes into the textbox as soon as it loads, so typing starts editing at once.
        /// </summary>
        private void tbEditingName_Loaded(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            SetTextFocus(tb);
        }

        /// <summary>
        /// Return only clears IsEditing and leaves m_currentlyEditingProject set, so the actual
        /// rename is saved by the LostKeyboardFocus handler. Escape puts the stored Name back into
        /// the textbox and clears the field, so that handler's guard then skips the save and the
        /// typed text is discarded.
        /// </summary>
        private void tbEditingName_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox tb)
            {
                if (e.Key == Key.Return)
                {
                    m_currentlyEditingProject.IsEditing = false;
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    if (m_currentlyEditingProject != null)
                    {
                        tb.Text = m_currentlyEditingProject.Name;
                        m_currentlyEditingProject.IsEditing = false;
                        m_currentlyEditingProject.Selected = true;
                        m_currentlyEditingProject = null;
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new collection of the selected nodes in the order of CurrentNode.nodes. It
        /// returns an empty collection, not null, when there is no current node.
        /// </summary>
        public ObservableCollection<BaseNode> GetSelectedItems()
        {
            if (CurrentNode == null)
                return new ObservableCollection<BaseNode>();

            return CurrentNode.nodes.Where(x => x.Selected).ToObservableCollection<BaseNode>();
        }

        /// <summary>
        /// Only stores the ID string as a pending selection. SetSelectedItems(string) applies it
        /// and resets it to null.
        /// </summary>
        public void SetSelectedItemsOnWorkspaceChange(string sItems)
        {
            axPlayerController.annotations.sSelectNodesOnWorkspaceChange = sItems;
        }

        private void ClearSelectedItems()
        {
            if (CurrentNode != null)
            {
                foreach (var node in CurrentNode.nodes)
                {
                    node.Selected = false;
                }
            }
        }

        /// <summary>
        /// sItems is one ID compared with each node's ID.ToString(), so every node whose ID text
        /// matches becomes selected, and a null sItems just clears the selection. The pending
        /// workspace-change selection is reset only when CurrentNode and its nodes exist.
        /// </summary>
        public void SetSelectedItems(string sItems)
        {
            if (CurrentNode != null)
            {
                if (CurrentNode.nodes != null)
                {
                    if (sItems == null)
                    {
                        lock (thisLock)
                        {
                            ClearSelectedItems();
                        }
                    }
                    else
                    {
                        // Where is lazy, so the match actually runs when the collection is built
                        // inside the lock below.
                        var selItems = CurrentNode.nodes.Where(nodes => sItems.Equals(nodes.ID.ToString()));
                        lock (thisLock)
                        {
                            // The private overload clears the existing selection first and scrolls
                            // the first match into view.
                            SetSelectedItems(new ObservableCollection<BaseNode>(selItems));
                        }
                    }

                    axPlayerController.annotations.sSelectNodesOnWorkspaceChange = null;
                }
            }
        }

        /// <summary>
        /// Replaces the selection with items and scrolls only the first item into view, and only
        /// when bScrollIntoView is true. The scroll is sent to the UI thread with
        /// Dispatcher.Invoke, which waits for it to run. A null items leaves the current selection
        /// untouched, while an empty collection clears it.
        /// </summary>
        private void SetSelectedItems(ObservableCollection<BaseNode> items, bool bScrollIntoView = true)
        {
            if (items != null)
            {
                ClearSelectedItems();
                bool scrollRequested = false;

                foreach (var node in items)
                {
                    if (!scrollRequested && bScrollIntoView)
                    {
                        Application.Current.Dispatcher.Invoke(() => WorkspaceItemsListView.ScrollIntoView(node));
                        scrollRequested = true;
                    }

                    lock (thisLock)
                        node.Selected = true;
                }
            }
        }

        /// <summary>
        /// Single-selection helper: it clears all flags and selects item. Passing null therefore
        /// just cancels the selection.
        /// </summary>
        private void SetSelectedItem(BaseNode item)
        {
            ClearSelectedItems();
            if (item != null)
                item.Selected = true;
        }

        /// <summary>
        /// bStartDrag stays true for the whole DoDragDrop call, which does not return until the
        /// drag ends, so Project_PreviewMouseMove cannot start a second drag. The payload is keyed
        /// by the ObservableCollection&lt;BaseNode&gt; type. GetSelectedItems never returns null,
        /// so an empty selection still starts a drag with an empty collection.
        /// </summary>
        private void StartDrag(MouseEventArgs e)
        {
            bStartDrag = true;
            if (e.OriginalSource is DependencyObject)
            {
                ObservableCollection<BaseNode> items = GetSelectedItems();
                if (items != null)
                {
                    DataObject data = new DataObject(typeof(ObservableCollection<BaseNode>), items);
                    DragDrop.DoDragDrop(WorkspaceItemsGridView, data, DragDropEffects.Move);
                }
            }

            bStartDrag = false;
        }

        /// <summary>
        /// With Shift or Ctrl held, the click is left entirely to the list control, so its own
        /// extend or toggle selection applies. Otherwise, clicking a project that is already
        /// selected keeps the whole selection, and clicking one that is not selected makes it the
        /// only selection. In both cases the event is marked handled so the control does not
        /// reselect on its own.
        /// </summary>
        private void PreventMouseClickCancellingSelected(MouseButtonEventArgs e)
        {
            // Do nothing if shift or control pressed
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                return;
            }
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }

            // Carry out actions
            if (e.OriginalSource is DependencyObject o)
            {
                ProjectNode project = null;

                // The item container differs by view: a DataGridRow in list view and a ListBoxItem
                // otherwise. The project is that container's DataContext.
                if (workspaceMode == WorkspaceMode.LIST_VIEW)
                {
                    DataGridRow element = o.FindParent<DataGridRow>(null);
                    if (element != null)
                    {
                        project = element.DataContext as ProjectNode;
                    }
                }
                else
                {
                    ListBoxItem element = o.FindParent<ListBoxItem>(null);
                    if (element != null)
                    {
                        project = element.DataContext as ProjectNode;
                    }
                }

                if (project != null)
                {
                    ObservableCollection<BaseNode> selItems = GetSelectedItems();
                    if (selItems.FirstOrDefault(x => x == project) == null)
                    {
                        SetSelectedItem(project);
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// A plain click with no Shift or Ctrl selects only the project under the pointer, and
        /// modifier clicks leave the flags alone. This reads CurrentNode.nodes without a null
        /// check, so it relies on a current node existing whenever a project is found.
        /// </summary>
        private void HandleSelection(MouseButtonEventArgs e)
        {
            if (e.OriginalSource is DependencyObject o)
            {
                ProjectNode project = GetParent(o);
                if (project != null)
                {
                    if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift) && !Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        foreach (var node in CurrentNode.nodes)
                        {
                            node.Selected = false;
                        }

                        project.Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Left-button-up handler. It does nothing without a database instance or while a name is
        /// being edited. It applies selection first, then measures the time since the previous
        /// left-up, which is recorded on every click, even one that hits no project.
        /// </summary>
        private void Project_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
           if (cPostGresDatabase.Instance() == null)
                return;

            if ((m_currentlyEditingProject != null) && (m_currentlyEditingProject.IsEditing))
            {
                return;
            }

            HandleSelection(e);

            DateTime dtThisClick = DateTime.Now;
            TimeSpan timeSpan = dtThisClick - m_lastLeftClick;
            m_lastLeftClick = dtThisClick;

            if (e.OriginalSource is DependencyObject o)
            {
                ProjectNode element = GetParent(o);
                if (element != null)
                {
                    m_projectManager.UpdateSearchResultsPosition(element);
                    // Example: two clicks 300 ms apart on the same project with a 500 ms system
                    // double-click time pass this test. The project opens and plays only if the
                    // previous click was on the same node and that node is the only selected item.
                    if ((timeSpan.TotalMilliseconds) <= System.Windows.Forms.SystemInformation.DoubleClickTime)
                    {
                        ObservableCollection<BaseNode> selItems = GetSelectedItems();
                        if ((element != null) && ((object)m_lastProjectNodeSelected == element) && (selItems != null) && (selItems.Count == 1) && (selItems[0] == element))
                        {
                            OpenProjectAndPlay(element, true);
                        }
                    }

                    // Updated after the double-click test, so the comparison above always uses the
                    // previous click's node.
                    m_lastProjectNodeSelected = element;
                }
                // An element with no DataContext is the empty area below the rows, and clicking it
                // clears the selection.
                if (o is FrameworkElement e2)
                {
                    // Treat clicking gap at bottom of grid as Cancel Selected
                    if (e2.DataContext == null)
                    {
                        SetSelectedItem(null);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a drag when the left button is held and the pointer moves far enough, but not
        /// while renaming, not while a drag is running and not after the context menu has opened.
        /// In list view the pointer must be over a row.
        /// </summary>
        private void Project_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if ((m_currentlyEditingProject != null) && (m_currentlyEditingProject.IsEditing))
            {
                return;
            }

            object originalSource = e.OriginalSource;
            if (workspaceMode == WorkspaceMode.LIST_VIEW)
            {
                DataGridRow element = (originalSource as DependencyObject).FindParent<DataGridRow>(null);
                if (element == null)
                    return;
            }

            // Positions are relative to the window, and lastMousePos is updated on every move
            // event, so the threshold compares consecutive move events rather than the distance
            // from the press point. Example: with a minimum distance of 4, steps of exactly 4
            // pixels never exceed it, so no drag starts.
            Point mousePos = e.GetPosition(null);
            if (e.LeftButton == MouseButtonState.Pressed && bStartDrag==false && m_bContextMenuOpened==false)
            {

                // If so, check that the mouse has moved by more than the minimum allowable distance
                if (Math.Abs(mousePos.X - lastMousePos.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(mousePos.Y - lastMousePos.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    StartDrag(e);
                }
            }
            lastMousePos = mousePos;
        }

        /// <summary>
        /// No shortcut works unless the user has a non-empty license and may create projects in the
        /// current workspace. None of the keys are marked handled.
        /// </summary>
        private void WorkspaceItems_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (string.IsNullOrEmpty(axPlayerController.annotations.loggedInUser.license)) return;
            if (!m_projectManager.ProjectExplorer.UserCanCreateProject(CurrentWorkspace, axPlayerController.annotations.loggedInUser.ID)) return;

            // Delete is ignored while a name or description edit is active, so Delete in the edit
            // textbox does not remove projects.
            if (e.Key == Key.Delete && ((m_currentlyEditingProject == null) && (m_currentlyEditingProjectDescription == null)))
            {
                Delete();
            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                switch (e.Key)
                {
                    case Key.A:
                        // Ctrl+A selects every node without scrolling. Ctrl+C and Ctrl+X store the
                        // selection in the project manager's clipboard as PROJECT items.
                        SetSelectedItems(CurrentNode.nodes, false);
                        break;
                    case Key.C:
                        m_projectManager.SetCopy(GetSelectedItems(), ManageProjects.WorkspaceTreeClipboard.enumItemsType.PROJECT);
                        break;
                    case Key.X:
                        m_projectManager.SetCut(GetSelectedItems(), ManageProjects.WorkspaceTreeClipboard.enumItemsType.PROJECT);
                        break;
                    case Key.V:
                        Paste(); // Paste already uses the copy buffer and cut buffer
                        break;
                }
            }
        }

        /// <summary>
        /// Records the node being described and raises its IsEditingDescription flag. The edit is
        /// committed by tbEditingDescription_LostKeyboardFocus or cancelled with Escape.
        /// </summary>
        private void EditDescription(ProjectNode node)
        {
            if (node != null)
            {
                m_currentlyEditingProjectDescription = node;
                node.IsEditingDescription = true;
            }
        }
        /// <summary>
        /// Runs between SuspendGetNodesThread and ResumeGetNodesThread. Only the first selected
        /// item is edited, and only if it is a ProjectNode.
        /// </summary>
        private void menuAddDescription_Click(object sender, RoutedEventArgs e)
        {
            SuspendGetNodesThread();
            ProjectNode project = GetSelectedItem();
            if (project != null)
            {
                EditDescription(project);
            }
            ResumeGetNodesThread();
        }

        /// <summary>
        /// Saves the description through UpdateProjectDescription, copies it onto the node, keeps
        /// the node selected and clears the tracking field so later focus changes do nothing.
        /// </summary>
        private void tbEditingDescription_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is TextBox tb && m_currentlyEditingProjectDescription != null)
            {
                m_projectManager.ProjectExplorer.UpdateProjectDescription(m_currentlyEditingProjectDescription, tb.Text, true);
                m_currentlyEditingProjectDescription.IsEditingDescription = false;
                m_currentlyEditingProjectDescription.Description = tb.Text;
                m_currentlyEditingProjectDescription.Selected = true;
                m_currentlyEditingProjectDescription = null;
            }
        }

        /// <summary>
        /// Focus is requested both on load and on every visibility change, including when the
        /// textbox is hidden.
        /// </summary>
        private void tbEditingDescription_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var tb = sender as TextBox;
            SetTextFocus(tb);
        }

        private void tbEditingDescription_Loaded(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            SetTextFocus(tb);
        }

        /// <summary>
        /// Works like the name editor. Return only ends editing and leaves the save to the
        /// lost-focus handler. Escape restores the stored description and clears the field so that
        /// handler skips the save.
        /// </summary>
        private void tbEditingDescription_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox tb)
            {
                if (e.Key == Key.Return)
                {
                    m_currentlyEditingProjectDescription.IsEditingDescription = false;
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    if (m_currentlyEditingProjectDescription != null)
                    {
                        tb.Text = m_currentlyEditingProjectDescription.Description;
                        m_currentlyEditingProjectDescription.IsEditingDescription = false;
                        m_currentlyEditingProjectDescription.Selected = true;
                        m_currentlyEditingProjectDescription = null;
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the download straight to the annotations controller. bOpenAfterDownload is
        /// forwarded unchanged.
        /// </summary>
        private void DownloadAttachment(ProjectNode node, bool bOpenAfterDownload = false)
        {
            axPlayerController.annotations.DownloadPackage(node, bOpenAfterDownload);
        }

        /// <summary>
        /// Adds an UploadFiles entry to the caller's files list for each local file of the asset
        /// that exists, and returns the paths that do not. Each entry is typed by kind and carries
        /// the asset serialized again. Audio channels and subtitles are read only inside the videos
        /// block, so an asset with no videos adds none of them. Example: one existing video and one
        /// missing audio file add a VIDEO entry and return [audio path].
        /// </summary>
        private List<string> GetNonExistentFilesFromAsset(Code.MainPlayer.Data.AssetPackage asset, List<Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.UploadFiles> files)
        {
            List<string> nonExistentLocalFiles = new List<string>();
            if (asset != null)
            {
                if (asset.isImageSequence && asset.imageSequences != null)
                {
                    for (int i = 0; i < asset.imageSequences.Count; i++)
                    {
                        // A sequence directory that does not exist is skipped without being
                        // reported as missing. Only files found by listing a directory can be
                        // added.
                        if (Directory.Exists(asset.imageSequences[i].dirPath))
                        {
                            string[] imgSeqFiles = new string[] { };
                            try
                            {
                                // Image sequence directory could have files deleted from it, which would mean the folder path would not equal the number of actual images in the directory
                                imgSeqFiles = Directory.GetFiles(asset.imageSequences[i].dirPath);
                            }
                            catch (Exception)
                            { }
                            // A failed listing leaves the empty array, so that sequence adds
                            // nothing. A file removed between listing and this check goes to the
                            // missing list.
                            foreach (string imgSeqFile in imgSeqFiles)
                            {
                                if (File.Exists(imgSeqFile))
                                {
                                    var file = new Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.UploadFiles()
                                    {
                                        AttachmentType = Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.UploadFiles.eAttachmentType.IMAGE_SEQUENCE,
                                        DownloadedPath = imgSeqFile,
                                        Filename = Path.GetFileName(imgSeqFile),
                                        AssetPackage = asset?.Serialize()
                                    };
                                    files.Add(file);
                                }
                                else
                                {
                                    nonExistentLocalFiles.Add(imgSeqFile);
                                }
                            }
                        }
                    }
                }
                if (asset.videos != null && asset.videos.Count > 0)
                {
                    if (asset.videos != null)
                    {
                        foreach (var video in asset.videos)
                        {
                            if (File.Exists(video.path))
                            {
                                var file = new Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.UploadFiles()
                                {
                                    AttachmentType = Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.UploadFiles.eAttachmentType.VIDEO,
                                    DownloadedPath = video.path,
                                    Filename = Path.GetFileName(video.path),
                                    AssetPackage = asset?.Serialize()
                                };
                                files.Add(file);
                            }
                            else
                            {
                                nonExistentLocalFiles.Add(video.path);
                            }
                        }
                    }
                    if (asset.audioChannels != null)
                    {
                        foreach (var chnl in asset.audioChannels)
                        {
                            if (chnl.audios != null)
                            {
                                foreach (var audio in chnl.audios)
                                {
                                    if (File.Exists(audio.path))
                                    {
                                        var file = new Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.UploadFiles()
                                        {
                                            AttachmentType = Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.UploadFiles.eAttachmentType.AUDIO,
                                            DownloadedPath = audio.path,
                                            Filename = Path.GetFileName(audio.path),
                                            AssetPackage = asset?.Serialize()
                                        };
                                        files.Add(file);
                                    }
                                    else
                                    {
                                        nonExistentLocalFiles.Add(audio.path);
                                    }
                                }
                            }
                        }
                    }
                    if (asset.subtitles != null)
                    {
                        foreach (var sub in asset.subtitles)
                        {
                            if (File.Exists(sub.path))
                            {
                                var file = new Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.UploadFiles()
                                {
                                    AttachmentType = Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.UploadFiles.eAttachmentType.SUBTITLE,
                                    DownloadedPath = sub.path,
                                    Filename = Path.GetFileName(sub.path),
                                    AssetPackage = asset?.Serialize()
                                };
                                files.Add(file);
                            }
                            else
                            {
                                nonExistentLocalFiles.Add(sub.path);
                            }
                        }
                    }
                }
            }

            return nonExistentLocalFiles;
        }

        /// <summary>
        /// Returns the first selected item in list order when it is a ProjectNode, and null when
        /// nothing is selected or that item is another node type.
        /// </summary>
        private ProjectNode GetSelectedItem()
        {
            ObservableCollection<BaseNode> selectedItems = GetSelectedItems();
            ProjectNode selectedProjectNode = null;
            if ((selectedItems != null) && (selectedItems.Count > 0))
            {
                var item = selectedItems[0];
                if (item is ProjectNode)
                {
                    selectedProjectNode = item as ProjectNode;
                }
            }
            return selectedProjectNode;
        }
        /// <summary>
        /// Loads the selected project's details and then its personal details from the database.
        /// Their assets are raised through OnAddAssetToAnnotationMessages, and nothing happens if
        /// either lookup returns null.
        /// </summary>
        private void menuSendAttachment_Click(object sender, RoutedEventArgs e)
        {
            long nTabID = axPlayerController.annotations.CurrentAnnotationTabID;
            ProjectNode selectedProjectNode = GetSelectedItem();
            if(selectedProjectNode != null)
            {
                cPostGresDatabase database = cPostGresDatabase.Instance();
            ProjectDetails pd = PersonalProjectDetails.GetProjectDetails(selectedProjectNode.ID, database);
            if (pd != null)
            {
                PersonalProjectDetails ppd = PersonalProjectDetails.GetPersonalProjectDetails(pd, database);
                if (ppd != null)
                {
                    object param = new AddAssetToAnnotationMessagesEventArgs()
                    {
                        Asset = ppd.assets
                    };
                    axPlayerController.annotations.OnAddAssetToAnnotationMessages(param as AddAssetToAnnotationMessagesEventArgs);
                }
            }
          }
        }

        /// <summary>
        /// Sets the context menu's item states each time it opens. With no workspace or user it
        /// returns early, leaving states from the previous opening. bIsCreatorOrAdmin is true only
        /// when the user's ID equals the workspace's Creator. m_bContextMenuOpened is set here and
        /// blocks drag start in Project_PreviewMouseMove.
        /// </summary>
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Precalculate roles and permission
            if (CurrentWorkspace == null || axPlayerController.annotations.loggedInUser == null)
            {
                return;
            }
            bool bIsCreatorOrAdmin = axPlayerController.annotations.loggedInUser.ID == CurrentWorkspace.Creator;
            bool userCanCreateProject = m_projectManager.ProjectExplorer.UserCanCreateProject(CurrentWorkspace, axPlayerController.annotations.loggedInUser.ID);

            m_bContextMenuOpened = true;
            ContextMenu cm = FindResource("ProjectContextMenu") as ContextMenu;

            if (cm != null)
            {
                EnableDisableWorkspaceExplorerContextMenuOptions(cm);

                foreach (var item in cm.Items)
                {
                    if (item is MenuItem mnuItem)
                    {
                        // Checks the store-annotations submenu item that matches the selected
                        // project's annotationPositionReference. Nothing is changed when the user
                        // lacks rights or no project is selected.
                        if (mnuItem.Name == "menuStoreAnnotations" && mnuItem.Items != null)
                        {
                            if (bIsCreatorOrAdmin || userCanCreateProject)
                            {
                                ProjectNode selectedProjectNode = GetSelectedItem();
                                foreach (MenuItem menu in mnuItem.Items)
                                {
                                    if (selectedProjectNode != null)
                                    {
                                        if (menu.Name == "menuAnnotationsAsFrames")
                                        {
                                            menu.IsChecked = selectedProjectNode.annotationPositionReference == AnnotationTimeReference.FRAME;
                                        }
                                        else if (menu.Name == "menuAnnotationsAsTime")
                                        {
                                            menu.IsChecked = selectedProjectNode.annotationPositionReference == AnnotationTimeReference.TIME;
                                        }
                                        else if (menu.Name == "menuAnnotationsAsTimecode")
                                        {
                                            menu.IsChecked = selectedProjectNode.annotationPositionReference == AnnotationTimeReference.TIMECODE;
                                        }
                                    }
                                }
                            }
                        }
                        else if (mnuItem.Name == "menuUpload")
                        {
                            // Upload needs rights plus a configured FTP address.
                            if (bIsCreatorOrAdmin || userCanCreateProject)
                            {
                                if (axPlayerController.annotations.FTPIPAddress == null)
                                {
                                    mnuItem.IsEnabled = false;
                                }
                                else
                                {
                                    mnuItem.IsEnabled = true;
                                }
                            }
                            else
                            {
                                mnuItem.IsEnabled = false;
                            }
                        }
                        else if (mnuItem.Name == "menuDownload")
                        {
                            // Download first follows the same rule as upload. If a project is
                            // selected, its own check then runs and replaces that result.
                            if (bIsCreatorOrAdmin || userCanCreateProject)
                            {
                                if (axPlayerController.annotations.FTPIPAddress == null)
                                {
                                    mnuItem.IsEnabled = false;
                                }
                                else
                                {
                                    mnuItem.IsEnabled = true;
                                }
                            }
                            else
                            {
                                mnuItem.IsEnabled = false;
                            }
                            ProjectNode selectedProjectNode = GetSelectedItem();
                            if (selectedProjectNode != null)
                            {
                                // CanDownload is a nullable flag. When it is null, the project's
                                // FTP folder details are read from the database and an empty value
                                // disables the item. When it is set, its value is used directly.
                                if (selectedProjectNode.CanDownload == null)
                                {
                                    cPostGresDatabase database = cPostGresDatabase.Instance();
                                    ProjectDetails pd = PersonalProjectDetails.GetProjectDetails(selectedProjectNode.ID, database);
                                    if (pd != null)
                                    {
                                        string ftpFolder = pd.FTPFolderDetails;
                                        if (string.IsNullOrEmpty(ftpFolder))
                                        {
                                            mnuItem.IsEnabled = false;
                                        }
                                        else
                                        {
                                            mnuItem.IsEnabled = true;
                                        }
                                    }
                                }
                                else
                                {
                                    mnuItem.IsEnabled = (bool)selectedProjectNode.CanDownload;
                                }
                            }
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only a dragged collection of chat messages whose first attachment is a video,
        /// showing a Move effect. Any other chat collection shows None and is marked handled, and
        /// other data shows None without being handled.
        /// </summary>
        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ObservableCollection<Controls.MainPlayer.Dialog.Chat.ChatMessage>)))
            {
                if (e.Data.GetData(typeof(ObservableCollection<Controls.MainPlayer.Dialog.Chat.ChatMessage>)) is ObservableCollection<Controls.MainPlayer.Dialog.Chat.ChatMessage> attachments && attachments.Count > 0 && attachments[0].attachment.AttachmentType == Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.eAttachmentType.VIDEO)
                {
                    e.Effects = DragDropEffects.Move;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }

                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Only the first dropped attachment is used, and its type is not checked again here. When
        /// EnsureAttachmentNotUploadingBeforeDoingDownload returns false, the user is asked whether
        /// to download it. No, which is the default button, returns before the event is marked
        /// handled, and Yes starts DownloadAttachment.
        /// </summary>
        private void Grid_Drop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            if (e.Data.GetDataPresent(typeof(ObservableCollection<Controls.MainPlayer.Dialog.Chat.ChatMessage>)))
            {
                if (e.Data.GetData(typeof(ObservableCollection<Controls.MainPlayer.Dialog.Chat.ChatMessage>)) is ObservableCollection<Controls.MainPlayer.Dialog.Chat.ChatMessage> attachments && attachments.Count > 0)
                {
                    if (!axPlayerController.annotations.EnsureAttachmentNotUploadingBeforeDoingDownload(attachments[0].attachment))
                    {
                        if (MessageBox.Show(string.Format(resources.Strings.DownloadBeforeAddProject, attachments[0].attachment.Filename), Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                        {
                            return;
                        }
                        axPlayerController.annotations.DownloadAttachment(attachments[0], false, true);
                    }
                }

                e.Handled = true;
            }
        }
    }
}
