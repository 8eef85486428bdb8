/*
 * Handles the workspace viewer's package transfer commands and its view and sort menus. Upload and
 * download both start from the selected project node: its project details are read through the
 * database singleton, and the JSON file list stored in FTPFolderDetails decides whether an upload
 * is a re-upload and whether a download is possible at all. The queuing itself is handed to
 * axPlayerController.annotations, and its transfer events then update the matching project node.
 * Row buttons retry or dismiss transfers through the ProjectNode bound as each button's
 * DataContext. The sort menus store a criterion and re-sort the current node, pausing the
 * node-loading thread around the sort when no search results are shown, and the remaining handlers
 * track context menu state and store the annotation time reference.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Controls.CustomMessageBox;
using static CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage;
using static CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments;
using Newtonsoft.Json;
using IXVELIO.WPF.Transversing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for WorkspaceViewer.xaml
    /// </summary>
    public partial class WorkspaceViewer : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Checks the project's asset package against the disk and queues whichever of its files
        /// can be uploaded under the project and workspace IDs. If some files are missing, the user
        /// chooses between continuing without them and cancelling. If no uploadable files are left,
        /// nothing is queued and an information box is shown instead.
        /// </summary>
        private void UploadAttachment(CommonControls.Code.MainPlayer.Data.PersonalProjectDetails personalProjDetails)
        {
                CommonControls.Code.MainPlayer.Data.AssetPackage package = personalProjDetails.assets;

                List<UploadFiles> uploadFilesWithPath = new List<UploadFiles>();
                // The returned list names package files that are not on disk. uploadFilesWithPath
                // goes in empty and is read afterwards as the files to upload, so its later count
                // decides whether anything is queued.
                List<string> lstNonExistentFilesInDisk = GetNonExistentFilesFromAsset(package, uploadFilesWithPath);

                if ((lstNonExistentFilesInDisk != null) && (lstNonExistentFilesInDisk.Count > 0))
                {
                    // The dialog content is built in code as a two-row grid. The message sits on
                    // an auto-height row and the list fills the star row below it, so a long list
                    // takes the remaining height and scrolls vertically.
                    CustomMessageBox.CustomMessageBox msgBox = new CustomMessageBox.CustomMessageBox();
                    ListBox listBox = new ListBox();
                    listBox.ItemsSource = lstNonExistentFilesInDisk;
                    ScrollViewer.SetVerticalScrollBarVisibility(listBox, ScrollBarVisibility.Auto);
                    TextBlock textMessageInfo  = new TextBlock();
                    textMessageInfo.Text = CommonControls.resources.Strings.FilesNotExist;
                    textMessageInfo.Margin = new Thickness(0, 0, 0, 10);
                    Grid myGrid = new Grid();
                    RowDefinition myRowDefinition1 = new RowDefinition();
                    myRowDefinition1.Height = GridLength.Auto;
                    myGrid.RowDefinitions.Add(myRowDefinition1);
                    RowDefinition myRowDefinition2 = new RowDefinition();
                    myRowDefinition2.Height = new GridLength(1, GridUnitType.Star);
                    myGrid.RowDefinitions.Add(myRowDefinition2);
                    myGrid.Children.Add(textMessageInfo);
                    myGrid.Children.Add(listBox);
                    Grid.SetRow(textMessageInfo, 0);
                    Grid.SetRow(listBox, 1);
                    msgBox.Content = myGrid;
                    msgBox.button = MessageBoxButton.OKCancel;
                    msgBox.TEXT_Okay = "Continue without the above files";
                    msgBox.TEXT_Cancel = "Cancel";
                    // OK is the default result, so accepting the dialog continues with the files
                    // that do exist.
                    msgBox.defaultResult = MessageBoxResult.OK;
                    msgBox.icon = MessageBoxImage.Exclamation;

                    // Only a Cancel result aborts the upload. Any other result falls through and
                    // queues the files that were found.
                    if (msgBox.ShowDialog() == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                }
                // This branch is reached when every file was missing or the package listed none,
                // and also after the user chose to continue past missing files.
                if ((uploadFilesWithPath != null) && (uploadFilesWithPath.Count > 0))
                {
                    axPlayerController.annotations.AddPackageFileAttachments(uploadFilesWithPath, personalProjDetails.ProjectID, personalProjDetails.WorkspaceID);
                }
                else
                {
                    MessageBox.Show(CommonControls.resources.Strings.NoFilesInPackage, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            
        }

        /// <summary>
        /// Starts an upload for the selected project. A non-empty FTPFolderDetails means files were
        /// uploaded before, so the user must confirm a re-upload, and the old remote folder is
        /// queued for deletion before the new files are gathered and queued. A missing project or
        /// missing details ends the handler silently.
        /// </summary>
        private void menuUpload_Click(object sender, RoutedEventArgs e)
        {
            CommonControls.Code.MainPlayer.Data.ProjectNode selectedProject = GetSelectedItem();
            if (selectedProject != null)
            {
                CommonControls.Code.MainPlayer.Database.cPostGresDatabase db = CommonControls.Code.MainPlayer.Database.cPostGresDatabase.Instance();
                ProjectDetails pd = CommonControls.Code.MainPlayer.Data.PersonalProjectDetails.GetProjectDetails(selectedProject.ID, db);
                if (pd != null)
                {
                    string uploadFilesString = pd.FTPFolderDetails;
                    if ((uploadFilesString != null) && (uploadFilesString != ""))
                    {
                        // No is both the default button and the choice that stops the handler, so
                        // the earlier upload stays as it is unless the user explicitly answers
                        // Yes.
                        if (MessageBox.Show(CommonControls.resources.Strings.ReuploadAgain, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                        {
                            return;
                        }
                        // before we populate the new upload files we should delete the directory of the remote path
                        List<UploadFiles> uploadFilesFromDeleteFtp = JsonConvert.DeserializeObject<List<UploadFiles>>(uploadFilesString);
                        if ((uploadFilesFromDeleteFtp != null) && (uploadFilesFromDeleteFtp.Count > 0))
                        {
                            // The remote folder comes from the first stored file's UploadedPath
                            // with its last two segments dropped. Example:
                            // "root/proj/pkg/file.mov" splits into four parts, i runs from 0 to 1,
                            // and the result is "root/proj". A path with two or fewer segments
                            // queues no deletion.
                            string[] splitted = uploadFilesFromDeleteFtp[0].UploadedPath.Split('/');
                            StringBuilder pathToDelete = new StringBuilder();
                            if ((splitted != null) && (splitted.Length > 2))
                            {
                                for (int i = 0; i < splitted.Length - 2; i++)
                                {                                    
                                    // A separator is written only between segments, so no trailing
                                    // slash appears. A path starting with "/" gives an empty first
                                    // segment: "/a/b/c/d" splits into five parts and yields
                                    // "/a/b", which keeps the leading slash.
                                    if (i > 0)
                                    {
                                        pathToDelete.Append('/');
                                    }
                                    pathToDelete.Append(splitted[i]);
                                }
                                axPlayerController.annotations.AddAttachmentToDeleteDirectoryQueue(pathToDelete.ToString());
                            }
                        }
                    }
                    // The personal details carry the asset package that UploadAttachment reads. If
                    // they cannot be loaded, nothing is uploaded, although a directory deletion
                    // may already have been queued above.
                    CommonControls.Code.MainPlayer.Data.PersonalProjectDetails personalProjDetails = CommonControls.Code.MainPlayer.Data.PersonalProjectDetails.GetPersonalProjectDetails(pd, db);                    
                    if (personalProjDetails != null)
                    {
                        // Any failure while collecting or queuing files is shown to the user, so
                        // they know when the upload could not be started.
                        try
                        {
                            UploadAttachment(personalProjDetails);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }        
            }
        }

        /// <summary>
        /// Builds a PACKAGE attachment from the selected project's stored JSON file list, sets it
        /// on the node and hands the node to DownloadAttachment. Its ID is the project ID, which
        /// the download events later use to find the node or open the project. The context menu and
        /// the new-download icon both use this method.
        /// </summary>
        private void ExecuteDownload()
        {
            CommonControls.Code.MainPlayer.Data.ProjectNode selectedProject = GetSelectedItem();
            if (selectedProject != null)
            {
                CommonControls.Code.MainPlayer.Database.cPostGresDatabase db = CommonControls.Code.MainPlayer.Database.cPostGresDatabase.Instance();
                ProjectDetails pd = CommonControls.Code.MainPlayer.Data.PersonalProjectDetails.GetProjectDetails(selectedProject.ID, db);
                if (pd != null)
                {
                    string uploadFilesString = pd.FTPFolderDetails;
                    if ((uploadFilesString == null) || (uploadFilesString == ""))
                    {
                        MessageBox.Show(CommonControls.resources.Strings.PackageFilesNotUploaded, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    try
                    {
                        // Deserialization runs inside the initializer, before the node's
                        // attachment is replaced, so malformed JSON leaves the previous attachment
                        // on the node. Only JsonReaderException is caught and reported as an
                        // invalid path; other exceptions are not caught here.
                        Attachments downloadedAttachments = new Attachments() { MessageType = Attachments.eMessageType.PACKAGE, Files = JsonConvert.DeserializeObject<List<UploadFiles>>(uploadFilesString), ID = pd.ProjectID };
                        selectedProject.attachment = downloadedAttachments;
                        DownloadAttachment(selectedProject, false);
                    }
                    catch (Newtonsoft.Json.JsonReaderException)
                    {
                        MessageBox.Show(CommonControls.resources.Strings.InvalidFTPPath, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }        
            }
        }

        private void menuDownload_Click(object sender, RoutedEventArgs e)
        {
            ExecuteDownload();
        }

        /// <summary>
        /// Opens and plays the project whose ID is carried by the downloaded attachment. For
        /// downloads started by ExecuteDownload, that ID is the project ID.
        /// </summary>
        private void Annotations_PackageDownloaded(object sender, PackageDownloadedArgs e)
        {
            OpenProjectAndPlay(e.Attachment.ID);
        }

        /// <summary>
        /// Looks up the node by the attachment ID, clears its NewDownload flag and adds it to the
        /// refresh list. If no node matches, the event is ignored.
        /// </summary>
        private void Annotations_FinishedPackageDownload(object sender, FinishedPackageDownloadArgs e)
        {
            CommonControls.Code.MainPlayer.Data.ProjectNode node = findNode(e.Attachment.ID);
            if (node != null)
            {
                node.NewDownload = false;
                AddToRefreshList(node);
            }
        }

        /// <summary>
        /// Gives the uploaded attachment to the first direct child of CurrentNode whose ID matches,
        /// so that row reflects the upload. Children that are not ProjectNode instances are
        /// skipped, bFound ends the loop at the first match, and deeper descendants are never
        /// searched.
        /// </summary>
        private void Annotations_PackageUpload(object sender, PackageUploadArgs e)
        {
            if ((CurrentNode != null) && (CurrentNode.nodes != null))
            {
                bool bFound = false;
                for (int i = 0; (i < CurrentNode.nodes.Count) && (!bFound); ++i)
                {
                    CommonControls.Code.MainPlayer.Data.ProjectNode projNode = CurrentNode.nodes[i] as CommonControls.Code.MainPlayer.Data.ProjectNode;
                    if (projNode != null)
                    {
                        if (e.Attachment.ID == projNode.ID)
                        {
                            bFound = true;
                            projNode.attachment = e.Attachment;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Confirms before cancelling a running download. No is the default, and any answer other
        /// than Yes leaves the download running. The attachment comes from the ProjectNode bound to
        /// the clicked button.
        /// </summary>
        private void ButtonCancelDownloadAttachment_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                if (MessageBox.Show(CommonControls.resources.Strings.CancelDownload, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                {
                    return;
                }
                CommonControls.Code.MainPlayer.Data.ProjectNode projectNode = btn.DataContext as CommonControls.Code.MainPlayer.Data.ProjectNode;
                axPlayerController.annotations.CancelAttachmentDownload(projectNode.attachment);
            }
        }

        /// <summary>
        /// Confirms before cancelling a running upload, again with No as the default. The project's
        /// folder location is reset in the database first; because both calls share one try block,
        /// a failed reset means CancelAttachmentUpload is never reached.
        /// </summary>
        private void ButtonCancelUploadAttachment_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                if (MessageBox.Show(CommonControls.resources.Strings.CancelUpload, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                {
                    return;
                }
                CommonControls.Code.MainPlayer.Data.ProjectNode projectNode = btn.DataContext as CommonControls.Code.MainPlayer.Data.ProjectNode;
                CommonControls.Code.MainPlayer.Database.cPostGresDatabase db = CommonControls.Code.MainPlayer.Database.cPostGresDatabase.Instance();
                try
                {
                    db.Project_ResetFolderLocation(projectNode.ID);
                    axPlayerController.annotations.CancelAttachmentUpload(projectNode.attachment);
                }
                catch (Exception) {}
            }
        }

        /// <summary>
        /// Retries a failed download. The failed flag is cleared first. If
        /// EnsureAttachmentNotUploadingBeforeDoingDownload returns true, the handler stops there;
        /// otherwise the package is downloaded again with the attachment's original
        /// OpenAfterDownload choice.
        /// </summary>
        private void ButtonRetryDownload_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                CommonControls.Code.MainPlayer.Data.ProjectNode project = btn.DataContext as CommonControls.Code.MainPlayer.Data.ProjectNode;
                project.attachment.FailedDownload = false;
                if (axPlayerController.annotations.EnsureAttachmentNotUploadingBeforeDoingDownload(project.attachment))
                {
                    return;
                }
                axPlayerController.annotations.DownloadPackage(project, project.attachment.OpenAfterDownload);
            }
        }

        /// <summary>
        /// Retries a failed upload by clearing its failed flag and putting the same attachment back
        /// on the upload queue.
        /// </summary>
        private void ButtonRetryUpload_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                CommonControls.Code.MainPlayer.Data.ProjectNode project = btn.DataContext as CommonControls.Code.MainPlayer.Data.ProjectNode;
                project.attachment.FailedUpload = false;
                axPlayerController.annotations.AddAttachmentToUploadQueue(project.attachment);
            }
        }

        /// <summary>
        /// Dismisses a failed upload by clearing its flag only. Nothing is queued again.
        /// </summary>
        private void ButtonCancelUpload_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                CommonControls.Code.MainPlayer.Data.ProjectNode project = btn.DataContext as CommonControls.Code.MainPlayer.Data.ProjectNode;
                project.attachment.FailedUpload = false;                
            }
        }

        /// <summary>
        /// Dismisses a failed download. If that download was meant to open the project when it
        /// finished, the project is still opened by the attachment ID.
        /// </summary>
        private void ButtonCancelDownload_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                CommonControls.Code.MainPlayer.Data.ProjectNode project = btn.DataContext as CommonControls.Code.MainPlayer.Data.ProjectNode;
                project.attachment.FailedDownload = false;
                if (project.attachment.OpenAfterDownload)
                {
                    OpenProjectAndPlay(project.attachment.ID);
                }
            }
        }
        /// <summary>
        /// The new-download icon starts the same download as the context menu item.
        /// </summary>
        private void NewDownloadIcon_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExecuteDownload();
        }

        /// <summary>
        /// Reloads by switching to the current node again with true passed. Nothing happens unless
        /// both a workspace and a node are current.
        /// </summary>
        private void menuReloadProject_Click(object sender, RoutedEventArgs e)
        {
            if ((CurrentWorkspace != null) && (CurrentNode != null))
            {
                SwitchWorkspaceNode(CurrentNode, true);
            }
        }
        /// <summary>
        /// Re-sorts the projects under CurrentNode and then raises the search index update. The
        /// node-loading thread is suspended only when a project manager exists and has no search
        /// results. The same flag guards the resume, so a resume never runs without its matching
        /// suspend.
        /// </summary>
        private void SortProjectsAndUpdateSearchIndex()
        {
            bool suspendResume = (m_projectManager != null) && (m_projectManager.searchResults == null);
            if (suspendResume)
            {
                SuspendGetNodesThread();
            }
            SortProjects(CurrentNode);
            OnUpdateSearchIndex(new EventArgs());
            if (suspendResume)
            {
                ResumeGetNodesThread();
            }
        }

        /// <summary>
        /// Both combo boxes re-sort through the shared helper without changing sortCriteria here.
        /// </summary>
        private void cbSortBy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SortProjectsAndUpdateSearchIndex();
        }

        private void cbSortType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SortProjectsAndUpdateSearchIndex();
        }

        /// <summary>
        /// The criterion menu items below differ only in the SortCriteria value they store before
        /// calling the shared re-sort.
        /// </summary>
        private void menuAssetName_Click(object sender, RoutedEventArgs e)
        {
            sortCriteria = SortCriteria.AssetName;
            SortProjectsAndUpdateSearchIndex();
        }

        private void menuFileName_Click(object sender, RoutedEventArgs e)
        {
            sortCriteria = SortCriteria.Filename;
            SortProjectsAndUpdateSearchIndex();
        }

        private void menuFileSize_Click(object sender, RoutedEventArgs e)
        {
            sortCriteria = SortCriteria.Filesize;
            SortProjectsAndUpdateSearchIndex();
        }

        private void menuDisplayWidth_Click(object sender, RoutedEventArgs e)
        {
            sortCriteria = SortCriteria.DisplayWidth;
            SortProjectsAndUpdateSearchIndex();
        }

        /// <summary>
        /// Despite the handler's name, this item stores DisplayHeight.
        /// </summary>
        private void menuFileHeight_Click(object sender, RoutedEventArgs e)
        {
            sortCriteria = SortCriteria.DisplayHeight;
            SortProjectsAndUpdateSearchIndex();
        }

        private void menuFrameRate_Click(object sender, RoutedEventArgs e)
        {
            sortCriteria = SortCriteria.FrameRate;
            SortProjectsAndUpdateSearchIndex();
        }

        private void menuTotalFrames_Click(object sender, RoutedEventArgs e)
        {
            sortCriteria = SortCriteria.TotalFrames;
            SortProjectsAndUpdateSearchIndex();
        }

        private void menuVideoCodec_Click(object sender, RoutedEventArgs e)
        {
            sortCriteria = SortCriteria.VideoCodec;
            SortProjectsAndUpdateSearchIndex();
        }

        private void menuAudioCodec_Click(object sender, RoutedEventArgs e)
        {
            sortCriteria = SortCriteria.AudioCodec;
            SortProjectsAndUpdateSearchIndex();
        }

        private void menuAudioChannels_Click(object sender, RoutedEventArgs e)
        {
            sortCriteria = SortCriteria.AudioChannels;
            SortProjectsAndUpdateSearchIndex();
        }

        /// <summary>
        /// The ascending and descending items change no field in this code; they only run the
        /// shared re-sort.
        /// </summary>
        private void menuAssetAscending_Click(object sender, RoutedEventArgs e)
        {
            SortProjectsAndUpdateSearchIndex();
        }

        private void menuAssetDescending_Click(object sender, RoutedEventArgs e)
        {
            SortProjectsAndUpdateSearchIndex();
        }


        /// <summary>
        /// The thumbnail toggle writes straight into settingsData.projectThumbnails. Nothing in
        /// these handlers refreshes the list.
        /// </summary>
        private void menuThumbnailsToggle_Checked(object sender, RoutedEventArgs e)
        {
            settingsData.projectThumbnails.showThumbnails = true;
        }

        private void menuThumbnailsToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            settingsData.projectThumbnails.showThumbnails = false;
        }
        /// <summary>
        /// Gives the list keyboard focus when the left button is released over it.
        /// </summary>
        private void WorkspaceItemsListView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.WorkspaceItemsListView.Focus();
        }

        /// <summary>
        /// Marking RequestBringIntoView as handled keeps the enclosing ScrollViewer from scrolling
        /// a row into view when that row is focused or selected.
        /// </summary>
        private void WorkspaceItemsListViewRow_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Marking the tunnelling press as handled keeps the list's own handlers for the left mouse
        /// press from running, unless they were registered to receive handled events.
        /// </summary>
        private void WorkspaceItemsListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// This and the next close handler clear the same flag that the opening handler sets, so
        /// either menu closing marks the menu as closed.
        /// </summary>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            m_bContextMenuOpened = false;
        }

        private void ContextMenu_Closed_1(object sender, RoutedEventArgs e)
        {
            m_bContextMenuOpened = false;
        }

        private void ContextMenu_ContextMenuOpening_1(object sender, ContextMenuEventArgs e)
        {
            m_bContextMenuOpened = true;
        }
        /// <summary>
        /// Walks up the visual tree from the click source until it reaches a DataGridCell or a
        /// DataGridColumnHeader. Only a cell is returned; a header click and a click outside any
        /// cell both give null.
        /// </summary>
        private DataGridCell clickedCell(DependencyObject dep)
        {
            while ((dep != null) && (!(dep is DataGridCell) && !(dep is DataGridColumnHeader)))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }
            if (dep is DataGridCell)
            {
                return dep as DataGridCell;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// On a right-click over a cell, when a user with a non-empty license is logged in, the
        /// event is left unhandled. In every other case with a current node, the explorer context
        /// menu opens with this control as its DataContext, and the event is marked handled.
        /// Nothing happens at all without a database instance.
        /// </summary>
        private void WorkspaceItemsListView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            CommonControls.Code.MainPlayer.Database.cPostGresDatabase db = CommonControls.Code.MainPlayer.Database.cPostGresDatabase.Instance();
            // If we don't have a database we cannot handle but lets just exit.
            if (db == null)
            {
                return;
            }
            DataGridCell clicked = clickedCell(e.OriginalSource as DependencyObject);
            bool bMenuOpened = false;
            if (clicked != null)
            {
                if (!(string.IsNullOrEmpty(axPlayerController.annotations.loggedInUser.license)))
                {
                    if (clicked != null)
                    {
                        bMenuOpened = true;
                    }
                }
            }
            if ((!bMenuOpened) && (CurrentNode != null))
            {
                ContextMenu contextMenu = this.FindResource("ExplorerContextMenu") as ContextMenu;
                contextMenu.DataContext = this;
                // The options are enabled or disabled before the menu opens, so it reflects the
                // current state.
                EnableDisableWorkspaceExplorerContextMenuOptions(contextMenu);
                if (contextMenu != null)
                {
                    contextMenu.IsOpen = true;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Stores the frame reference in the database first and only then on the node. Because both
        /// steps share the try block, a failing database call leaves the node unchanged.
        /// </summary>
        private void menuAnnotationsAsFrames_Click(object sender, RoutedEventArgs e)
        {
            CommonControls.Code.MainPlayer.Data.ProjectNode projNode = GetSelectedItem();
            CommonControls.Code.MainPlayer.Database.cPostGresDatabase db = CommonControls.Code.MainPlayer.Database.cPostGresDatabase.Instance();
            try
            {
                db.Project_ChangeAnnotationTimeReference(projNode.ID, (Int32)AnnotationTimeReference.FRAME);
                projNode.annotationPositionReference = AnnotationTimeReference.FRAME;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same as the frame handler, but stores the time reference in the database and then on the
        /// node.
        /// </summary>
        private void menuAnnotationsAsTime_Click(object sender, RoutedEventArgs e)
        {
            CommonControls.Code.MainPlayer.Data.ProjectNode projNode = GetSelectedItem();
            CommonControls.Code.MainPlayer.Database.cPostGresDatabase db = CommonControls.Code.MainPlayer.Database.cPostGresDatabase.Instance();
            try
            {
                db.Project_ChangeAnnotationTimeReference(projNode.ID, (Int32)AnnotationTimeReference.TIME);
                projNode.annotationPositionReference = AnnotationTimeReference.TIME;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same as the frame handler, but stores the timecode reference in the database and then on
        /// the node.
        /// </summary>
        private void menuAnnotationsAsTimecode_Click(object sender, RoutedEventArgs e)
        {
            CommonControls.Code.MainPlayer.Data.ProjectNode projNode = GetSelectedItem();
            CommonControls.Code.MainPlayer.Database.cPostGresDatabase db = CommonControls.Code.MainPlayer.Database.cPostGresDatabase.Instance();
            try
            {
                db.Project_ChangeAnnotationTimeReference(projNode.ID, (Int32)AnnotationTimeReference.TIMECODE);
                projNode.annotationPositionReference = AnnotationTimeReference.TIMECODE;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Opens the environment profile selector modally, owned by the parent window and seeded
        /// with the project's ID and its current profile ID. Its result is not read here.
        /// </summary>
        private void menuEnvironmentProfile_Click(object sender, RoutedEventArgs e)
        {
            CommonControls.Code.MainPlayer.Data.ProjectNode projNode = GetSelectedItem();
            if (projNode != null)
            {
                environmentProfileSelector envProfileSelector = new environmentProfileSelector() { Owner = this.FindParentWindow() };
                envProfileSelector.SetEnvironmentProfilesFromProject(projNode.ID, projNode.environmentProfileID);
                envProfileSelector.ShowDialog();
            }
        }

        /// <summary>
        /// Only when the dialog returns true and reports Edited are the chosen profile and time
        /// reference copied to the node. The time reference also becomes the application-wide
        /// annotation storage setting. Cancelling, or confirming without edits, changes nothing.
        /// </summary>
        private void menuOptions_Click(object sender, RoutedEventArgs e)
        {
            CommonControls.Code.MainPlayer.Data.ProjectNode projNode = GetSelectedItem();
            if (projNode != null)
            {
                projectOptions optionsDlg = new projectOptions() { Owner = this.FindParentWindow() };
                optionsDlg.SetEnvironmentProfilesFromProject(projNode.ID, projNode.environmentProfileID);
                optionsDlg.SetAnnotationTimeReference(projNode.annotationPositionReference);
                if (optionsDlg.ShowDialog() == true)
                {
                    if (optionsDlg.Edited)
                    {
                        projNode.environmentProfileID = optionsDlg.CurrentProfile.ProfileID;
                        projNode.annotationPositionReference = optionsDlg.CurrentAnnotationTimeReference;
                        AppSettings sett = AppSettingsManager.Instance.data;
                        // The three references map one-to-one onto the storage values Frame, Time
                        // and Timecode. Any other reference value leaves the application setting
                        // as it was.
                        if ((Int32)optionsDlg.CurrentAnnotationTimeReference == (Int32)AnnotationTimeReference.FRAME)
                        {
                            sett.annotations.annotationStorage = AppSettings.Annotations.AnnotationStorage.Frame;
                        }
                        else if (optionsDlg.CurrentAnnotationTimeReference == AnnotationTimeReference.TIME)
                        {
                            sett.annotations.annotationStorage = AppSettings.Annotations.AnnotationStorage.Time;
                        }
                        else if (optionsDlg.CurrentAnnotationTimeReference == AnnotationTimeReference.TIMECODE)
                        {
                            sett.annotations.annotationStorage = AppSettings.Annotations.AnnotationStorage.Timecode;
                        }

                    }
                }
            }
        }
    }
}
