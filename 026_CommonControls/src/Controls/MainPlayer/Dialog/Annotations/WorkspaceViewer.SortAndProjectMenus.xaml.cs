using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using static CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage;
using CommonControls.resources;
using DatabaseCOM;
using Newtonsoft.Json;
using Npgsql;
using IXVELIO.WPF.Controls;
using IXVELIO.WPF.Transversing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for WorkspaceViewer.xaml
    /// </summary>
    public partial class WorkspaceViewer : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        #region SortCriteria

        public SortCriteria sortCriteria
        {
            get { return _sortCriteria; }
            set
            {
                if (_sortCriteria == value) return;
                _sortCriteria = value;
                this.OnPropertyChanged("sortCriteria");
            }
        }

        public bool SortAscending
        {
            get { return _SortAscending; }
            set
            {
                if (_SortAscending == value) return;
                _SortAscending = value;
                this.OnPropertyChanged("SortAscending");
            }
        }

        public void SortProjects(WorkspaceNode wsNode)
        {
            // With fewer than two nodes the order cannot change, so this returns without touching
            // the collection.
            if (wsNode == null || wsNode.nodes == null || wsNode.nodes.Count < 2) return;
            try
            {
                // Decorate-sort-undecorate: compute each node's primary sort key once per sort.
                var entries = new List<NodeSortEntry>(wsNode.nodes.Count);
                foreach (var node in wsNode.nodes)
                    entries.Add(new NodeSortEntry(node, GetPrimarySortKey(node, sortCriteria)));

                var primary = GetPrimaryComparison(sortCriteria);
                bool descending = !SortAscending;
                // Asset names are often unique, so the date tie-break is skipped for them and
                // equal names go straight to the ID compare.
                bool useDateTieBreak = sortCriteria != SortCriteria.AssetName;

                // The comparer is consistent: primary key, then newest DateCreated (not for
                // AssetName), then ascending ID, so ties never depend on the original order. Only
                // the primary key is reversed for descending; the tie-breaks always keep their own
                // direction.
                entries.Sort((a, b) =>
                {
                    int cmp = primary(a, b);
                    if (descending)
                        cmp = -cmp;
                    if (cmp != 0)
                        return cmp;

                    if (useDateTieBreak)
                    {
                        // Newest first.
                        cmp = b.Node.DateCreated.CompareTo(a.Node.DateCreated);
                        if (cmp != 0)
                            return cmp;
                    }

                    // DateCreated is one-second resolution; fall back to a deterministic ID compare.
                    return a.Node.ID.CompareTo(b.Node.ID);
                });

                // Replay the already-sorted sequence; node count/content unchanged.
                ApplySortedOrder(wsNode.nodes, entries);
            }
            catch (Exception) // Avoid currently unexplained "Sequence contains no elements" exceptions. Could be a race condition between background ProjectExplorer \ UI threads...
            {
                // Do nothing with these exceptions.
            }
        }

        /// <summary>
        /// Each sort criterion maps to one key type, so every Key in a single sort compares against
        /// its own type. Missing or unparsable numeric details become 0, which puts those nodes
        /// together at the low end instead of throwing.
        /// </summary>
        private static IComparable GetPrimarySortKey(BaseNode node, SortCriteria criteria)
        {
            switch (criteria)
            {
                case SortCriteria.AssetName:
                    return node.Name ?? string.Empty;
                case SortCriteria.Description:
                    return node.Details ?? string.Empty;
                case SortCriteria.Filename:
                    return WorkspaceTree.GetPropertyFromProjectDetails(node.Details, "File") ?? string.Empty;
                case SortCriteria.Filesize:
                    // A file size is stored as display text and converted to bytes, so sizes in
                    // different units compare by their real magnitude.
                    return WorkspaceTree.FileSizeToBytes(WorkspaceTree.GetPropertyFromProjectDetails(node.Details, "Filesize"));
                case SortCriteria.DisplayWidth:
                    return SafeToInt64(WorkspaceTree.GetPropertyFromProjectDetails(node.Details, "Display Width"));
                case SortCriteria.DisplayHeight:
                    return SafeToInt64(WorkspaceTree.GetPropertyFromProjectDetails(node.Details, "Display Height"));
                case SortCriteria.FrameRate:
                    return SafeToDouble(WorkspaceTree.GetPropertyFromProjectDetails(node.Details, "Frame Rate"));
                case SortCriteria.TotalFrames:
                    return SafeToInt64(WorkspaceTree.GetPropertyFromProjectDetails(node.Details, "Total Frames"));
                case SortCriteria.VideoCodec:
                    return WorkspaceTree.GetPropertyFromProjectDetails(node.Details, "Video Codec") ?? string.Empty;
                case SortCriteria.AudioCodec:
                    return WorkspaceTree.GetPropertyFromProjectDetails(node.Details, "Audio Codec") ?? string.Empty;
                case SortCriteria.AudioChannels:
                    return SafeToInt32(WorkspaceTree.GetPropertyFromProjectDetails(node.Details, "Audio Channels"));
                default:
                    return node.Name ?? string.Empty;
            }
        }

        private static Comparison<NodeSortEntry> GetPrimaryComparison(SortCriteria criteria)
        {
            // The AssetName keys are always strings, so the cast holds. An ordinal ignore-case
            // compare makes "alpha" and "Alpha" equal, and those then fall through to the ID
            // tie-break.
            if (criteria == SortCriteria.AssetName)
                return (a, b) => StringComparer.OrdinalIgnoreCase.Compare((string)a.Key, (string)b.Key);

            // The other keys compare by their own CompareTo. Strings use the culture-aware
            // default, and numbers use their value, so 10 sorts after 9.
            return (a, b) => a.Key.CompareTo(b.Key);
        }

        private static long SafeToInt64(string value)
        {
            // TryParse uses the current culture. A value such as "1,920" may parse or fail
            // depending on the locale, and a failure gives 0.
            return long.TryParse(value, out var result) ? result : 0L;
        }

        private static int SafeToInt32(string value)
        {
            return int.TryParse(value, out var result) ? result : 0;
        }

        private static double SafeToDouble(string value)
        {
            // The frame rate parse is culture-dependent, so "29.97" can read differently where a
            // comma is the decimal separator.
            return double.TryParse(value, out var result) ? result : 0d;
        }
        #endregion

        #region Item clicked menus

        // The project node with the given ID among the current folder's items, or null.
        ProjectNode findNode(int iProjectID)
        {
            if (CurrentNode == null) return null;
            return CurrentNode.nodes.OfType<ProjectNode>().FirstOrDefault(n => n.ID == iProjectID);
        }

        // Opens the project with the given ID when it is among the current folder's items.
        void OpenProjectAndPlay(int iProjectID)
        {
            OpenProjectAndPlay(findNode(iProjectID));
        }

        // Opens the given project node in the player, prompting to download any missing assets first when applicable.
        void OpenProjectAndPlay(ProjectNode node, bool bAskDownload = true)
        {
            if (node != null)
            {
                try
                {
                    cPostGresDatabase db = cPostGresDatabase.Instance();
                    ProjectDetails project = PersonalProjectDetails.GetProjectDetails(node.ID, db);
                    if (project != null)
                    {
                        PersonalProjectDetails details = PersonalProjectDetails.GetPersonalProjectDetails(project, db);
                        if (details != null)
                        {
                            AssetPackage assetPackage = details.assets;
                            List<Attachments.UploadFiles> nonExistingFiles = new List<Attachments.UploadFiles>();
                            if (bAskDownload)
                            {
                                // The missing assets are gathered only when asking is enabled. A
                                // call with bAskDownload false plays whatever exists without
                                // prompting.
                                var nonExistentAssets = GetNonExistentFilesFromAsset(assetPackage, nonExistingFiles);
                                if (nonExistentAssets != null && nonExistentAssets.Count > 0)
                                {
                                    // Check if we can download it
                                    string ftpFolderDetails = project.FTPFolderDetails;
                                    // A prompt appears only when the project has download details.
                                    // Without them, play goes ahead with the files missing.
                                    if (ftpFolderDetails != null && ftpFolderDetails != "")
                                    {
                                        // No is the default: the project plays with missing
                                        // assets. Cancel aborts, and Yes downloads instead of
                                        // playing.
                                        MessageBoxResult mb = MessageBox.Show(Strings.MustDownloadBeforePlaying, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.No);
                                        if (mb == MessageBoxResult.Cancel)
                                            return;
                                        if (mb == MessageBoxResult.Yes)
                                        {
                                            // Download it now
                                            var attachment = new Attachments()
                                            {
                                                 MessageType = Attachments.eMessageType.PACKAGE,
                                                 Files = JsonConvert.DeserializeObject<List<Attachments.UploadFiles>>(ftpFolderDetails),
                                                 ID = project.ProjectID
                                            };

                                            node.attachment = attachment;
                                            DownloadAttachment(node, true);
                                            // Playing is not started here, because the project is
                                            // only opened once the download completes.
                                            return;
                                        }
                                    }
                                }
                            }
                            bool bHasEditAccess = m_projectManager.ProjectExplorer.UserCanEditProject(CurrentWorkspace, axPlayerController.annotations.loggedInUser.ID);
                            if (axPlayerController.annotations.OpenProjectAndPlayFile(details, true, bHasEditAccess))
                            {
                                // The node is queued for a thumbnail refresh only when opening
                                // succeeds.
                                AddToRefreshList(node);   // Trigger list to start looking for thumbnail for newly opened item, will be picked up in next backgroundSearchForRefreshedNodes iteration
                                axPlayerController.annotations.ForceRefreshAllAnnotationThumbnails();  // Try to guarantee newly opened project is re-checked instead of hoping a background thread finds it in time!
                            }
                        }
                    }
                }
                catch (NpgsqlException exNpgSql) { cPostGresDatabase.ReconnectOnDBException(exNpgSql, false); }
                catch (IOException exIO) { cPostGresDatabase.ReconnectOnDBException(exIO, false); }
                catch (UnrecognisedPglException exUPgl) { cPostGresDatabase.ReconnectOnDBException(exUPgl, false); }
                catch (Exception ex)
                {
                    cPostGresDatabase.ReconnectOnDBException(ex, false);
                }
            }
        }

        /// <summary>
        /// Enables an inline rename on the given project node.
        /// </summary>
        /// <param name="node">The project node to rename.</param>
        void Rename(ProjectNode node)
        {
            if (node != null)
            {
                m_currentlyEditingProject = node;
                node.IsEditing = true;
            }
        }

        /// <summary>
        /// Deletes the currently selected projects after confirming with the user.
        /// </summary>
        void Delete()
        {
            // Background updates are paused so the node list cannot change between reading the
            // selection and deleting. Every path leads to the resume at the end of the method.
            SuspendGetNodesThread(); // stop from getting updated items from the background thread

            ObservableCollection<BaseNode> deletionNodes = GetSelectedItems();
            if (deletionNodes.Count > 0)
            {
                // This checks whether any selected node is the open project, so the open project
                // can be closed before it is deleted.
                bool bHasProjectOpen = axPlayerController.annotations.currentProject != null && deletionNodes.FirstOrDefault(x => x.ID == axPlayerController.annotations.currentProject.ProjectID) != null ;
                MessageBoxResult mb;
                if (!bHasProjectOpen)
                    mb = MessageBox.Show(Strings.AskDeleteProject, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                else
                    mb = MessageBox.Show(Strings.AskDeleteOpenedPackage, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                if (mb == MessageBoxResult.Yes)
                {
                    try
                    {
                        if (bHasProjectOpen)
                        {
                            // The open project must finish closing before its records are deleted.
                            axPlayerController.WaitForProjectClosed();
                        }

                        m_projectManager.DeleteProjects(deletionNodes,CurrentNode);
                        CurrentNode.OnPropertyChanged("nodes");

                        if (bHasProjectOpen)
                        {
                            // The workspace is cleared before CloseFile so that closing does not
                            // act on the deleted project.
                            axPlayerController.annotations.currentWorkspace = null;
                            axPlayerController.CloseFile();
                        }

                    }
                    catch (NpgsqlException exNpgSql) { cPostGresDatabase.ReconnectOnDBException(exNpgSql, false); }
                    catch (IOException exIO) { cPostGresDatabase.ReconnectOnDBException(exIO, false); }
                    catch (UnrecognisedPglException exUPgl) { cPostGresDatabase.ReconnectOnDBException(exUPgl, false); }
                    catch (Exception ex)
                    {
                        cPostGresDatabase.ReconnectOnDBException(ex, false);
                    }
                }

            }
            ResumeGetNodesThread();
        }

        /// <summary>
        /// Closes the currently opened project.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Thumbnail processes are stopped first so they cannot keep using the project files
            // while the project closes.
            KillAllThumbnailProcesses();

            axPlayerController.WaitForProjectClosed();
            axPlayerController.annotations.currentWorkspace = null;
            axPlayerController.CloseFile();
           
        }

        /// <summary>
        /// Plays the project associated with the clicked item.
        /// </summary>
        /// <param name="sender">The Play menu item.</param>
        /// <param name="e">The routed event data.</param>
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            ProjectNode node = GetSelectedItem();
            if (node != null)
            {
                OpenProjectAndPlay(node);
            }
        }
        ProjectNode GetParent(DependencyObject source)
        {
            ProjectNode node = null;
            if (workspaceMode == WorkspaceMode.LIST_VIEW)
            {
                DataGridRow dr = source.FindParent<DataGridRow>();
                if (dr != null)
                {
                    node = dr.DataContext as ProjectNode;
                }
            }
            else
            {
                var item = source.FindParent<ListBoxItem>();
                if (item != null)
                {
                    node = item.DataContext as ProjectNode;
                }
            }
            return node;
        }

        /// <summary>
        /// Renames the currently selected project.
        /// </summary>
        private void Rename_Click(object sender, RoutedEventArgs e)
        {
            ProjectNode node = GetSelectedItem();
            if (node != null)
            {
                Rename(node);
            }
        }

        /// <summary>
        /// Deletes the selected project(s).
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            Delete();
        }

        private void Cut_Click(object sender, RoutedEventArgs e)
        {
            m_projectManager.SetCut(GetSelectedItems(), ManageProjects.WorkspaceTreeClipboard.enumItemsType.PROJECT);
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            m_projectManager.SetCopy(GetSelectedItems(), ManageProjects.WorkspaceTreeClipboard.enumItemsType.PROJECT);
        }

        private void Paste_Click(object sender, RoutedEventArgs e)
        {
            Paste();
        }

        /// <summary>
        /// Pastes the current clipboard into the current node, applying move or duplicate semantics.
        /// </summary>
        private void Paste()
        {
            // Paste runs with the background refresh paused. SetSelectedItems then selects the
            // pasted copies.
            SuspendGetNodesThread(); // stop from getting updated items from the background thread
            var unique = m_projectManager.PasteToWorkspace(CurrentNode); //Paste cut/copy
            SetSelectedItems(unique);
            ResumeGetNodesThread();  // resume background thread
        }

        /// <summary>
        /// Marks a project to be added to the list of thumbnails that need to be refreshed
        /// </summary>
        /// <param name="projectNode">Node to add to refresh</param>
        private void AddToRefreshList(ProjectNode projectNode)
        {
            // Clear any cached thumbnail up-front so the UI drops the stale image.
            projectNode.imgSource = null;

            // The forced-ID set is shared with the background thumbnail thread, so it is locked
            // here. Re-adding the same ID is harmless for a set, and otherwise depends on the
            // collection type.
            lock (m_forceThumbnailRefreshLock)
            {
                m_forceThumbnailRefreshProjectIDs.Add(projectNode.ID);
            }

            // The refresh list is kept free of duplicate IDs, so a node selected twice is queued
            // once.
            if (!m_thumbnailsToRefresh.Any(i => i.ID == projectNode.ID))
            {
                m_thumbnailsToRefresh.Add(projectNode);
            }
        }

        /// <summary>
        /// ContextMenu > Refresh thumbnail
        /// </summary>
        private void RefreshThumbnail_Click(object sender, RoutedEventArgs e)
        {
            var selectedItems = GetSelectedItems();
            foreach (var item in selectedItems)
            {
                var projectNode = item as ProjectNode;
                if (projectNode == null) continue;

                AddToRefreshList(projectNode);
            }
        }

        /// <summary>
        /// ContextMenu > Refresh Thumbnails
        /// </summary>
        private void RefreshThumbnails_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentNode == null) return;

            foreach (var item in CurrentNode.nodes)
            {
                var projectNode = item as ProjectNode;
                if (projectNode == null) continue;

                AddToRefreshList(projectNode);
            }
        }

        private void AddAssetToProject(AssetPackage asset)
        {
            ProjectNode projNode = m_projectManager.ProjectExplorer.CreateProject(CurrentNode, asset, false);
            if (projNode != null)
            {
                projNode.Selected = true;
                CurrentNode.OnPropertyChanged("nodes");
                SortProjects(CurrentNode);
            }
        }

        private void Annotations_AddAssetToProjectEvent(object sender, AddAssetToProjectEventArgs e)
        {
            AddAssetToProject(e.Asset);
        }

        #region Create Asset & Create Project

        /// <summary>
        /// Creates a new project from a video file chosen by the user.
        /// </summary>
        public void CreateAssetWithNewVideo()
        {
            SuspendGetNodesThread();
            var assetPack = axPlayerController.GetAssetPackageByOpenAssetControlForProject(false, null); // Create project - open video file route
            if (assetPack != null)
            {
                CreateProjectWithAssetPackage(assetPack);
            }
            ResumeGetNodesThread();
        }

        private void NewVideo_Click(object sender, RoutedEventArgs e)
        {
            CreateAssetWithNewVideo();
        }

        /// <summary>
        /// Creates a new project from an image sequence folder chosen by the user.
        /// </summary>
        public void CreateAssetWithImageSequence()
        {
            SuspendGetNodesThread();
            var assetPack = axPlayerController.GetAssetPackageByOpenAssetControlForProject(true, null); // Create project - image sequence route
            if (assetPack != null)
            {
                CreateProjectWithAssetPackage(assetPack);                
            }
            ResumeGetNodesThread();
        }

        private void NewImageSequenceFolder_Click(object sender, RoutedEventArgs e)
        {
            CreateAssetWithImageSequence();
        }

        /// <summary>
        /// Creates a new project from a network stream URL chosen by the user.
        /// </summary>
        public void CreateAssetWithNewUrl()
        {
            SuspendGetNodesThread();
            var assetPack = axPlayerController.GetAssetPackageByOpenNetworkStreamControl(); // Create project - open network stream route
            if (assetPack != null)
            {
                CreateProjectWithAssetPackage(assetPack);
            }
            ResumeGetNodesThread();
        }

        /// <summary>
        /// Creates a project from the supplied asset package and adds it to the current workspace node.
        /// </summary>
        /// <param name="asset">The asset package to turn into a project.</param>
        public void CreateProjectWithAssetPackageInCurrentNode(AssetPackage asset)
        {
            SuspendGetNodesThread();
            if (asset != null)
            {
                CreateProjectWithAssetPackage(asset);
            }
            ResumeGetNodesThread();
        }

        /// <summary>
        /// Creates a project from the supplied asset package and adds it to the explorer.
        /// </summary>
        private void CreateProjectWithAssetPackage(AssetPackage asset)
        {
            m_currentlyEditingProject = m_projectManager.ProjectExplorer.CreateProject(CurrentNode, asset, false);
            if (m_currentlyEditingProject != null && CurrentWorkspace != null)
            {
                ClearSelectedItems();
                // The ID is added to the workspace so that the explorer keeps the project in the
                // regenerated list.
                CurrentWorkspace.ProjectIDs.Add(m_currentlyEditingProject.ID);  // Explorer uses ProjectIDs to generate WS list

                CurrentNode.OnPropertyChanged("nodes");
                // The order is sorted before selecting and scrolling, so the scroll targets the
                // new node's final position.
                SortProjects(CurrentNode);

                m_currentlyEditingProject.Selected = true;
                // The new project opens straight into an inline rename.
                m_currentlyEditingProject.IsEditing = true;

                ProjectNode clicked = m_currentlyEditingProject;
                ScrollNodeIntoView(clicked);
            }
        }

        /// <summary>
        /// Scrolls the supplied project node into the explorer view.
        /// </summary>
        /// <param name="nodeToScroll">The project node to bring into view.</param>
        private void ScrollNodeIntoView(ProjectNode nodeToScroll)
        {
            // Scroll after a fresh project has been successfully created.
            if (nodeToScroll == null)
            {
                return;
            }

            Action scroll = () =>
            {
                var sc = (workspaceMode == WorkspaceMode.LIST_VIEW) ? (ItemsControl)WorkspaceItemsListView : (ItemsControl)WorkspaceItemsGridView;
                // If the node is not in the view yet, for example when it is filtered out, nothing
                // is scrolled.
                int index = sc.Items.IndexOf(nodeToScroll);
                if (index < 0)
                {
                    return;
                }

                sc.UpdateLayout();

                // The rows presenter is used for the DataGrid and the wrap panel for thumbnails.
                // Either can be null before templates are applied, which drops through to the
                // fallbacks below.
                Panel itemsHost = (sc is DataGrid) ? (Panel)FindVisualChildOfType<DataGridRowsPresenter>(sc) : (Panel)FindVisualChildOfType<VirtualizingWrapPanel>(sc);
                var virtualHost = itemsHost as VirtualizingPanel;
                var scrollViewer = FindVisualChildOfType<ScrollViewer>(sc);

                if (scrollViewer != null && sc.Items.Count > 0 && scrollViewer.ExtentHeight > 0)
                {
                    // We're missing a row / column - might not be expandeding right at the minute, hence using pixel values instead!
                    double avgHeight = scrollViewer.ExtentHeight / sc.Items.Count;
                    double targetOffset = index * avgHeight;

                    // The offset is clamped so that an item near the end scrolls to the bottom
                    // instead of past it. With an extent of 2000 and a viewport of 500, the
                    // maximum offset is 1500.
                    double maxOffset = Math.Max(0, scrollViewer.ExtentHeight - scrollViewer.ViewportHeight);
                    if (targetOffset > maxOffset)
                    {
                        targetOffset = maxOffset;
                    }

                    scrollViewer.ScrollToVerticalOffset(targetOffset);
                }
                else if (sc is DataGrid dataGrid)
                {
                    dataGrid.ScrollIntoView(nodeToScroll);
                }
                else if (virtualHost != null)
                {
                    virtualHost.BringIndexIntoViewPublic(index);
                }
                else if (sc is ListBox listBox)
                {
                    listBox.ScrollIntoView(nodeToScroll);
                }
            };

            // Try after layout update
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                scroll();
                // And again after idle layout pass
                Application.Current.Dispatcher.BeginInvoke(scroll, DispatcherPriority.ContextIdle);
            }), DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Returns the primary items host panel for the given items control.
        /// </summary>
        /// <param name="itemsControl">The items control whose host panel is required.</param>
        /// <returns>The host panel, or <c>null</c> when none can be found.</returns>
        private static Panel GetItemsHostPanel(ItemsControl itemsControl)
        {
            // Return the real host panel, not the DataGrid itself.
            return FindItemsHostPanel(itemsControl);
        }

        /// <summary>
        /// Recursively searches for an items host panel under the supplied visual root.
        /// </summary>
        /// <param name="root">The visual tree root to search.</param>
        /// <returns>The first items host panel encountered, or <c>null</c> when none is found.</returns>
        private static Panel FindItemsHostPanel(DependencyObject root)
        {
            if (root == null) return null;

            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);

                if (child is Panel panel && panel.IsItemsHost)
                    return panel;

                var found = FindItemsHostPanel(child);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// Recursively searches for the first visual child of the given type under the supplied root.
        /// </summary>
        /// <typeparam name="T">The visual type to search for.</typeparam>
        /// <param name="root">The visual tree root to search.</param>
        /// <returns>The first matching visual child, or <c>default(T)</c> when none is found.</returns>
        private static T FindVisualChildOfType<T>(DependencyObject root) where T : DependencyObject
        {
            if (root == null) return null;

            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);

                if (child is T typed)
                    return typed;

                var found = FindVisualChildOfType<T>(child);
                if (found != null)
                    return found;
            }

            return null;
        }

        private void NewUrl_Click(object sender, RoutedEventArgs e)
        {
            CreateAssetWithNewUrl();
        }

        #endregion

        #region Projects Context Menu

        /// <summary>
        /// Enables or disables project context menu items based on the current selection.
        /// </summary>
        /// <param name="cm">The project context menu.</param>
        void EnableDisableProjectContextMenuOptions(ContextMenu cm)
        {
            foreach (var item in cm.Items)
            {
                var mi = item as MenuItem;
                if (mi != null)
                {
                    // Everything is re-enabled first, because the same context menu instance is
                    // reused and would otherwise keep the state from its last opening.
                    mi.IsEnabled = true;
                }
            }

            // No items selected
            if (GetSelectedItems().Count == 0)
            {
                foreach (var item in cm.Items)
                {
                    var mi = item as MenuItem;
                    if (mi != null)
                    {
                        mi.IsEnabled = false;
                    }
                }
            }
            // Multi-select?
            else if (GetSelectedItems().Count > 1)
            {
                // Disable rename and play options
                MenuItem mi = LogicalTreeHelper.FindLogicalNode(cm, "menuRename") as MenuItem;
                if (mi != null)
                    mi.IsEnabled = false; // Can't rename multiple items

                mi = LogicalTreeHelper.FindLogicalNode(cm, "menuPlay") as MenuItem;
                if (mi != null)
                    mi.IsEnabled = false; // Can't play multiple items
            }
        }

        /// <summary>
        /// Enables or disables workspace explorer context menu options based on user permissions and state.
        /// </summary>
        /// <param name="cm">The workspace context menu.</param>
        void EnableDisableWorkspaceExplorerContextMenuOptions(ContextMenu cm)
        {
            if (CurrentWorkspace == null || axPlayerController.annotations.loggedInUser == null) return;
            bool bIsProjectCreator = (axPlayerController.annotations.loggedInUser.ID == CurrentWorkspace.Creator);
            // The workspace creator always has create and edit rights, without a permission
            // lookup.
            bool bHasCreateProjectAccess = bIsProjectCreator ? true : m_projectManager.ProjectExplorer.UserCanCreateProject(CurrentWorkspace, axPlayerController.annotations.loggedInUser.ID);
            bool bHasEdit = bIsProjectCreator ? true : m_projectManager.ProjectExplorer.UserCanEditProject(CurrentWorkspace, axPlayerController.annotations.loggedInUser.ID);

            MenuItem mi = LogicalTreeHelper.FindLogicalNode(cm, "menuSort") as MenuItem;
            if (mi != null)
            {
                // A null project manager also disables sorting here, although the paste check
                // below still uses it.
                if (this.m_projectManager == null || this.m_projectManager.searchResults != null)
                {
                    // Don't sort during a search
                    mi.IsEnabled = false; // Can't sort while searching
                }
                else if (CurrentNode.nodes.Count == 0)
                {
                    // Don't sort an empty workspace - nothing to sort!
                    mi.IsEnabled = false; // Can't sort when empty (nothing to sort)
                }
            }

            mi = LogicalTreeHelper.FindLogicalNode(cm, "menuClose") as MenuItem;
            if (mi != null)
            {
                ObservableCollection<BaseNode> selectedItems = GetSelectedItems();
                if (selectedItems != null && selectedItems.Count == 1 && axPlayerController.annotations.currentProject != null && selectedItems[0].ID == axPlayerController.annotations.currentProject.ProjectID)
                {
                    mi.IsEnabled = true;
                }
                else
                {
                    // Must be open to close it...
                    mi.IsEnabled = false;
                }
            }

            bool bHasValidLicense = !string.IsNullOrEmpty(axPlayerController.annotations.loggedInUser.license);
            // Add Assets...
            MenuItem[] menuItemsToCanEditAccess = new MenuItem[] {
                                            LogicalTreeHelper.FindLogicalNode(cm, "menuAddPackage") as MenuItem,
                                            LogicalTreeHelper.FindLogicalNode(cm, "menuAddImageSequenceFolder") as MenuItem,
                                            LogicalTreeHelper.FindLogicalNode(cm, "menuAddNetworkstreamUrl") as MenuItem
                                                            };

            foreach (MenuItem menuItem in menuItemsToCanEditAccess)
            {
                if (menuItem != null) menuItem.IsEnabled = (bHasCreateProjectAccess && bHasValidLicense);
            }

            // Paste
            MenuItem menu = LogicalTreeHelper.FindLogicalNode(cm, "menuPaste") as MenuItem;
            // Paste needs create rights, a license, and something on the clipboard.
            if (menu != null) menu.IsEnabled = (bHasCreateProjectAccess && bHasValidLicense && !m_projectManager.ClipboardEmpty());

            // Cut, Copy, and Delete
            MenuItem[] menuItemsToDeleteAccess = new MenuItem[] {
                                            LogicalTreeHelper.FindLogicalNode(cm, "menuCut") as MenuItem,
                                            LogicalTreeHelper.FindLogicalNode(cm, "menuCopy") as MenuItem,
                                            LogicalTreeHelper.FindLogicalNode(cm, "menuDelete") as MenuItem
                                                };
            foreach (MenuItem menuItem in menuItemsToDeleteAccess)
            {
                if (menuItem != null) menuItem.IsEnabled = bHasCreateProjectAccess;
            }

            // Rename
            foreach (MenuItem menuItem in new MenuItem[] {
                                            LogicalTreeHelper.FindLogicalNode(cm, "menuRename") as MenuItem,
                                            LogicalTreeHelper.FindLogicalNode(cm, "menuAddDescription") as MenuItem
                                                }){
                if (menuItem != null) menuItem.IsEnabled = bHasEdit;
            }
        }

        /// <summary>
        /// Shows the project context menu on the selected project when the right mouse button is pressed.
        /// </summary>
        /// <param name="sender">The project grid cell.</param>
        /// <param name="e">The mouse button event data.</param>
        private void Project_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (cPostGresDatabase.Instance() == null)
                return;
            // Without a license, no project context menu is shown.
            if (!string.IsNullOrEmpty(axPlayerController.annotations.loggedInUser.license))
            {
                PreventMouseClickCancellingSelected(e);
                ContextMenu cm = this.FindResource("ProjectContextMenu") as ContextMenu;
                cm.DataContext = this;

                EnableDisableProjectContextMenuOptions(cm);

                if (cm != null) cm.IsOpen = true;
            }            
        }

        #endregion

        #region Workspace Explorer Context Menu

        /// <summary>
        /// Shows the workspace context menu when the right mouse button is pressed.
        /// </summary>
        private void WorkspaceItems_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (cPostGresDatabase.Instance() == null) 
                return;

            if (!string.IsNullOrEmpty(axPlayerController.annotations.loggedInUser.license))
            {
                bool itemClicked = false;
                // A click on a project container is left to the project handler, and only a click
                // on empty space opens the explorer menu.
                var item = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;

                if (item != null)
                    itemClicked = true;

                if (!itemClicked)
                {
                    if (CurrentNode != null)
                    {
                        ContextMenu cm = this.FindResource("ExplorerContextMenu") as ContextMenu;
                        cm.DataContext = this;

                        EnableDisableWorkspaceExplorerContextMenuOptions(cm);

                        if (cm != null) cm.IsOpen = true;

                        // The event is marked handled so the preview right-click does not go on to
                        // select or open anything else.
                        e.Handled = true;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Clears the selection when the user clicks on empty space in the workspace.
        /// </summary>
        private void WorkspaceItemsGridView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (cPostGresDatabase.Instance() == null) 
                return;

            WorkspaceItemsGridView.Focus();

            // A click outside any container clears the selection.
            var item = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;

            if (item == null)
            {
                ClearSelectedItems(); //Clicked on black area
            }
        }

        /// <summary>
        /// Focuses and selects all the text inside the visible rename text box so the user can type immediately.
        /// </summary>
        /// <param name="tb">The text box to focus.</param>
        private void SetTextFocus(TextBox tb)
        {
            if (CurrentNode != null && tb != null)
            {
                tb.Focus();
                // All the text is selected so that typing replaces the old name.
                tb.SelectAll();
            }
        }

        /// <summary>
        /// Handles the rename text box becoming visible.
        /// </summary>
        private void tbEditingName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            SetTextFocus(tb);
        }
        #endregion
    }
}
