/*
 * Shows one workspace's projects in an icon or list view and keeps that view in step with the
 * server database. The view mode is saved to the application settings. SwitchWorkspaceNode cancels
 * package transfers and thumbnail processes, stops the node-fetching worker and clears CurrentNode
 * and CurrentWorkspace before it starts a new worker for the chosen workspace. That worker opens
 * its own database connection and loads the projects once, applying the result on the user
 * interface thread. Every five seconds it then compares the shown nodes with the server's,
 * removing, inserting (in the current sort order) and updating nodes. A separate worker and a list
 * of running processes handle thumbnail generation, and thisLock guards the project IDs and names
 * that the worker writes.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using IXVELIO.WPF.Controls;

#endregion


namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
  public partial class WorkspaceViewer : UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// The settings store this as List or Grid: LIST_VIEW is saved as List and any other value as
    /// Grid, and only a saved List reads back as LIST_VIEW.
    /// </summary>
    public enum WorkspaceMode
    {
      ICON_VIEW,
      LIST_VIEW,
    }

    // workspaceViewerControl, waitControl, WorkspaceItemsListView, ColumnAssetName and
    // WorkspaceItemsGridView are declared by WorkspaceViewer.xaml.

    public WorkspaceViewer()
    {
      // The saved view mode is shown from the start (set on the field: the property would write
      // it back to the settings).
      m_workspaceMode = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.annotations.assetPackageViewMode ==
                        AppSettings.Annotations.AssetPackageViewMode.List
        ? WorkspaceMode.LIST_VIEW
        : WorkspaceMode.ICON_VIEW;

      InitializeComponent();

      axPlayerController.annotations.AddAssetToProjectEvent += Annotations_AddAssetToProjectEvent;
      axPlayerController.annotations.PackageDownloaded += Annotations_PackageDownloaded;
      axPlayerController.annotations.FinishedPackageDownload += Annotations_FinishedPackageDownload;
      axPlayerController.annotations.PackageUpload += Annotations_PackageUpload;
    }

#region Properties

    /// <summary>
    /// Replaced on the user interface thread by the first successful load with the custom columns
    /// that GetWorkspaceDetailsWithProjects returned, so it can be null if that call left them
    /// null.
    /// </summary>
    public List<CustomMetaDataColumns> metadataColumnsList; // to store the details of the columns to display

    // Backing fields and state used by the other WorkspaceViewer parts.
    private AXPlayerController axPlayerController = AXPlayerController.Instance();
    private SortCriteria _sortCriteria;
    private bool _SortAscending;
    /// <summary>
    /// Taken by the node-fetching worker when it adds to CurrentWorkspace.ProjectIDs and when it
    /// renames a shown node.
    /// </summary>
    private readonly object thisLock = new object();
    private DateTime m_lastLeftClick = DateTime.MinValue;
    /// <summary>
    /// KillAllThumbnailProcesses replaces this with a new empty collection rather than clearing it,
    /// so anything still holding the old instance keeps its items.
    /// </summary>
    private ObservableCollection<ProjectNode> m_thumbnailsToRefresh = new ObservableCollection<ProjectNode>();
    /// <summary>
    /// Guards m_runningThumbnailProcesses; KillAllThumbnailProcesses kills and clears the list
    /// while holding it.
    /// </summary>
    private readonly object m_thumbnailProcessesLock = new object();
    private readonly List<ThumbnailProcess> m_runningThumbnailProcesses = new List<ThumbnailProcess>();
    /// <summary>
    /// Guards m_forceThumbnailRefreshProjectIDs, which KillAllThumbnailProcesses empties under this
    /// lock.
    /// </summary>
    private readonly object m_forceThumbnailRefreshLock = new object();
    private readonly HashSet<int> m_forceThumbnailRefreshProjectIDs = new HashSet<int>();

    /// <summary>
    /// The field initializer runs before the constructor body, so the constructor's read of the
    /// saved mode always replaces this value.
    /// </summary>
    private WorkspaceMode m_workspaceMode = WorkspaceMode.ICON_VIEW;


    public ListBox lbPackages { get { return WorkspaceItemsGridView; } }


    public WorkspaceMode workspaceMode
    {
      get => m_workspaceMode;
      // Equal values return early, so the settings are written and PropertyChanged is raised only
      // on a real change.
      set
      {
        if (m_workspaceMode == value)
          return;
        m_workspaceMode = value;
        OnPropertyChanged("workspaceMode");
        SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.annotations.assetPackageViewMode =
          value == WorkspaceMode.LIST_VIEW
            ? AppSettings.Annotations.AssetPackageViewMode.List
            : AppSettings.Annotations.AssetPackageViewMode.Grid;
      }
    }


    private WorkspaceNode m_CurrentNode = null;


    /// <summary>
    /// The node-fetching worker compares this with its own workspace node and skips the server
    /// comparison once another node, or null, is shown.
    /// </summary>
    public WorkspaceNode CurrentNode
    {
      get => m_CurrentNode;
      set
      {
        if (Equals(m_CurrentNode, value))
          return;
        m_CurrentNode = value;
        OnPropertyChanged("CurrentNode");
      }
    }


    private ManageProjects m_manageProjects;


    /// <summary>
    /// Raises a change notification under its own name only when a different ManageProjects
    /// instance is assigned.
    /// </summary>
    public ManageProjects m_projectManager
    {
      get => m_manageProjects;
      set
      {
        if (Equals(m_manageProjects, value))
          return;
        m_manageProjects = value;
        OnPropertyChanged("m_projectManager");
      }
    }
    
    /// <summary>
    /// The ManageProjects dialog that holds this viewer; its project explorer and clipboard are
    /// used for the viewer's commands.
    /// </summary>
    public void SetProjectManagerControl(ManageProjects projectManager)
    {
      m_projectManager = projectManager;
    }

    /// <summary>
    /// Raised on the user interface thread after the first load of a workspace and after any poll
    /// that finds a change.
    /// </summary>
    public event EventHandler<EventArgs> UpdateSearchIndexEvent;

    protected void OnUpdateSearchIndex(EventArgs args)
    {
      if (UpdateSearchIndexEvent != null)
        UpdateSearchIndexEvent(this, args);
    }

    #endregion


    public event PropertyChangedEventHandler PropertyChanged;


    public virtual void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    #region Show/Hide Thumbnails

    private bool m_bToggleThumbnails; /// <summary>
    /// When true, thumbnails are on.
    /// When false, thumbnails are off
    /// </summary>


    public bool ToggleThumbnails
    {
      get => m_bToggleThumbnails;
      set
      {
        if (m_bToggleThumbnails == value)
          return;
        m_bToggleThumbnails = value;
        OnPropertyChanged("ToggleThumbnails");
      }
    }


    private bool m_bAdvancedFilter;


    public bool AdvancedFilter
    {
      get => m_bAdvancedFilter;
      set
      {
        if (m_bAdvancedFilter == value)
          return;
        m_bAdvancedFilter = value;
        OnPropertyChanged("AdvancedFilter");
      }
    }

    #endregion

    #region Show/Hide Extra Metadata

    private WorkspaceDetails m_currentWorkspace = null; /// <summary>
    /// The <see cref="CurrentWorkspace" /> property's value.
    /// </summary>


    public WorkspaceDetails CurrentWorkspace
    {
      get => m_currentWorkspace;
      set
      {
        if (Equals(m_currentWorkspace, value))
          return;
        m_currentWorkspace = value;
        OnPropertyChanged("CurrentWorkspace");
      }
    }

    #endregion

    #region Background thread to create thumbnail images

    /// <summary>
    /// CreateGenerateThumbnailsThread replaces this worker and CloseGenerateThumbnailsThread sets
    /// it to null, so a null value reads as "not running".
    /// </summary>
    private BackgroundWorker backgroundWorkerGenerateThumbnails = null;
    private string m_sThumbnailFile = "";
    private int m_iWidth = 0;
    private int m_iHeight = 0;
    private const int m_iThumbnailWidth = 640;
    private const int m_iMaxConcurrentThumbnailGeneration = 5; // limit the number of concurrent thumbnail generation at a time to reduce stress on the system
    private const double m_dblThumbnailGenerationprocessTimeOut = 900d; // If something hangs for many mins we need to kill it off
    /// <summary>
    /// KillAllThumbnailProcesses sets this to true before it kills the running processes.
    /// </summary>
    private bool m_bCancelCurrentThreadGenerateThumbnailsOperation = false;

    private StateSettings settingsData = new();


    /// <summary>
    /// Reads the address, name, user and password through cPostGresDatabase.GetDBConnection and
    /// builds a separate AnnotationsDBHelper for the calling worker. The caller owns it and must
    /// call CloseConnectionAndDestroyInstance, as backgroundWorkerGetNodes_DoWork does in its
    /// finally block.
    /// </summary>
    private AnnotationsDBHelper SetThreadsDBConnections()
    {
      var sDBAddress = "";
      var sDBName = "";
      var sDBUsername = "";
      var sDBPassword = "";

      cPostGresDatabase.GetDBConnection(ref sDBAddress, ref sDBName, ref sDBUsername, ref sDBPassword);

      return new AnnotationsDBHelper(true, sDBAddress, sDBName, sDBUsername, sDBPassword);
    }

    /// <summary>
    /// Returns false when no worker exists, otherwise the worker's IsBusy flag.
    /// </summary>
    private bool ThumbnailThreadRunning()
    {
      if (backgroundWorkerGenerateThumbnails == null)
      {
        return false;
      }
      return backgroundWorkerGenerateThumbnails.IsBusy;
    }

    /// <summary>
    /// CloseGenerateThumbnailsThread always leaves the field null, so the null check below always
    /// passes and every call starts a fresh worker. The old worker is only asked to cancel; nothing
    /// here waits for it to end.
    /// </summary>
    private void CreateGenerateThumbnailsThread()
    {
      CloseGenerateThumbnailsThread();

      if (backgroundWorkerGenerateThumbnails == null)
      {
        backgroundWorkerGenerateThumbnails = new BackgroundWorker();
        backgroundWorkerGenerateThumbnails.WorkerSupportsCancellation = true;
        backgroundWorkerGenerateThumbnails.DoWork += backgroundWorkerGenerateThumbnails_DoWork;
        backgroundWorkerGenerateThumbnails.RunWorkerAsync();
      }
    }

    /// <summary>
    /// Kills the tracked processes first, then calls CancelAsync, which only sets
    /// CancellationPending for DoWork to observe. Dropping the reference makes
    /// ThumbnailThreadRunning return false at once, even if the old worker is still finishing.
    /// </summary>
    private void CloseGenerateThumbnailsThread(bool bCalledFromDestructor = false)
    {
      if (backgroundWorkerGenerateThumbnails != null)
      {
        KillAllThumbnailProcesses();

        backgroundWorkerGenerateThumbnails.CancelAsync();

        backgroundWorkerGenerateThumbnails = null;
      }
    }

    /// <summary>
    /// Sets the cancel flag before taking the lock. Each process is killed in its own try block, so
    /// one failing kill does not stop the rest, and the list is emptied afterwards.
    /// </summary>
    private void KillAllThumbnailProcesses()
    {
      m_bCancelCurrentThreadGenerateThumbnailsOperation = true;
      lock (m_thumbnailProcessesLock)
      {
        // kill any running thumbnail processes that are running
        for (var i = 0; i < m_runningThumbnailProcesses.Count; i++)
        {
          try
          {
            m_runningThumbnailProcesses[i].KillProcess();
          }
          catch
          {
          }
        }

        m_runningThumbnailProcesses.Clear();
      }
      lock (m_forceThumbnailRefreshLock) m_forceThumbnailRefreshProjectIDs.Clear();

      m_thumbnailsToRefresh = new ObservableCollection<ProjectNode>();
    }

#endregion

    #region Background thread to fetch nodes from the server database

    private BackgroundWorker backgroundWorkerGetNodes = null;
    /// <summary>
    /// Set by SuspendGetNodesThread and ResumeGetNodesThread; volatile so the worker sees each
    /// change on its next 100 ms check.
    /// </summary>
    private volatile bool bSuspendGetNodesThread = false;
    /// <summary>
    /// Written by the worker: true while it idles because of a suspend request, false once it
    /// resumes fetching, so callers can tell when a suspend has taken effect.
    /// </summary>
    private volatile bool bGetNodesThreadSuspended = false;

    /// <summary>
    /// Starts a worker only when none is referenced; CloseGetNodesThread nulls the field, so
    /// SwitchWorkspaceNode's close-then-create sequence always starts a new one. The workspace node
    /// is passed as the worker's argument.
    /// </summary>
    private void CreateGetNodesThread(WorkspaceNode wsNode)
    {
      if (backgroundWorkerGetNodes == null)
      {
        backgroundWorkerGetNodes = new BackgroundWorker();
        backgroundWorkerGetNodes.WorkerSupportsCancellation = true;
        backgroundWorkerGetNodes.DoWork += backgroundWorkerGetNodes_DoWork;
        backgroundWorkerGetNodes.RunWorkerAsync(wsNode);
      }
    }

    // How often the shown workspace is compared with the server.
    private const int m_iGetNodesIntervalMs = 5000;

    /// <summary>
    /// Loads the workspace's projects on its own database connection and shows them, then keeps
    /// comparing the shown projects with the server's until cancelled: deleted, inserted and
    /// modified projects are applied to the view (the Check functions hand their changes to the
    /// user interface thread). While suspended it only waits.
    /// </summary>
    private void backgroundWorkerGetNodes_DoWork(object sender, DoWorkEventArgs e)
    {
      // Exits at once, before any connection is opened, when the sender or argument has the wrong
      // type or no user is logged in.
      var worker = sender as BackgroundWorker;
      var wsNode = e.Argument as WorkspaceNode;
      if (worker == null || wsNode == null || axPlayerController.annotations.loggedInUser == null)
        return;

      // Created before the try so the finally block can close it on every path out of the loop,
      // including exceptions thrown from the dispatched callbacks.
      var dbHelper = SetThreadsDBConnections();
      try
      {
        var bLoaded = false;
        while (!worker.CancellationPending)
        {
          // While suspended, no database read is made; the worker only checks the flag and
          // cancellation every 100 ms.
          if (bSuspendGetNodesThread)
          {
            bGetNodesThreadSuspended = true;
            System.Threading.Thread.Sleep(100);
            continue;
          }
          bGetNodesThreadSuspended = false;

          // Fresh collections on each pass: GetWorkspaceDetailsWithProjects fills serverNodes and
          // customColumns, and the returned details are null when the workspace could not be read.
          var serverNodes = new ObservableCollection<BaseNode>();
          List<CustomMetaDataColumns> customColumns = null;
          var wsDetails = WorkspaceTree.GetWorkspaceDetailsWithProjects(wsNode.ID, serverNodes, ref customColumns,
            axPlayerController.annotations.loggedInUser.ID, dbHelper.GetDB(), DateTime.MinValue);

          // The database call can take a long time, so cancellation is checked again before any
          // result reaches the user interface.
          if (worker.CancellationPending)
            break;

          // A workspace that could not be read is tried again at the next interval.
          if (!bLoaded && wsDetails != null)
          {
            // Dispatcher.Invoke is synchronous, so the worker waits here until the user interface
            // has applied the load. The serverNodes collection from this first pass becomes
            // wsNode.nodes, and later passes compare against it. The wait adorner shown by
            // SwitchWorkspaceNode is hidden only here.
            bLoaded = true;
            Application.Current.Dispatcher.Invoke(() =>
            {
              metadataColumnsList = customColumns;
              CurrentWorkspace = wsDetails;
              wsNode.nodes = serverNodes;
              CurrentNode = wsNode;
              SortProjects(wsNode);
              waitControl.IsAdornerVisible = false;
              OnUpdateSearchIndex(EventArgs.Empty);
              if (!ThumbnailThreadRunning())
                CreateGenerateThumbnailsThread();
            });
          }
          else if (bLoaded && wsDetails != null && CurrentNode == wsNode)
          {
            // `|=` on bool does not short-circuit, so all three checks run on every pass. Deletion
            // runs first and also brings each node's metadata ID list in line with the server
            // before modified metadata is merged.
            var bChanged = CheckDeletedProjectNodes(wsNode.nodes, serverNodes);
            bChanged |= CheckInsertedProjectNodes(wsNode.nodes, serverNodes);
            bChanged |= CheckModifiedProjectNodes(wsNode.nodes, serverNodes);
            if (bChanged)
              Application.Current.Dispatcher.Invoke(() => OnUpdateSearchIndex(EventArgs.Empty));
          }

          // Sleeps in 100 ms steps so that a cancellation is noticed within about 100 ms rather
          // than after the full interval (5000 / 100 = 50 steps).
          for (var waited = 0; waited < m_iGetNodesIntervalMs && !worker.CancellationPending; waited += 100)
            System.Threading.Thread.Sleep(100);
        }
        // Reports the run as cancelled when the loop ended because cancellation was requested.
        e.Cancel = worker.CancellationPending;
      }
      finally
      {
        dbHelper.CloseConnectionAndDestroyInstance();
      }
    }

    /// <summary>
    /// CancelAsync only requests a stop; the worker may still be inside a database call and exits
    /// at its next CancellationPending check. Clearing the field lets CreateGetNodesThread start a
    /// new worker straight away, so two workers can briefly overlap.
    /// </summary>
    private void CloseGetNodesThread()
    {
      if (backgroundWorkerGetNodes != null)
      {
        backgroundWorkerGetNodes.CancelAsync();

        backgroundWorkerGetNodes = null;
      }
    }

    /// <summary>
    /// Walks the client nodes. Each node that still exists on the server loses custom metadata
    /// whose IDs the server no longer lists and takes the server's ID list. Nodes missing from the
    /// server are removed. Returns true only when a node is removed; metadata-only changes return
    /// false.
    /// </summary>
    private bool CheckDeletedProjectNodes(ObservableCollection<BaseNode> clientNodes,
      ObservableCollection<BaseNode> serverNodes)
    {
      var refreshPage = false;

      if (clientNodes == null)
      {
        return false;
      }

      // Nothing on the server, so clear the client nodes.
      if (serverNodes == null)
      {
        // With no server collection, every client node is cleared here, the loop below then sees
        // zero nodes, and the method returns false.
        Application.Current.Dispatcher.Invoke(() => { clientNodes.Clear(); });
      }

      // Iterates backwards so that RemoveAt(i) only shifts nodes that have already been visited.
      for (var i = clientNodes.Count - 1; i >= 0; i--)
      {
        // Does the node still exists on the server.
        var clientNode = clientNodes[i];
        var foundNode = serverNodes?.FirstOrDefault(x => x.ID == clientNode.ID);
        if (foundNode != null)
        {
          // Process the custom metadata
          var deletedListCustomMetadata = new List<BaseNode.CustomMetadata>();
          for (var j = clientNode.listCustomMetadataIDs.Count -
                       1;
               j >= 0;
               j--)
          {
            if (clientNode.listCustomMetadataIDs.Count > 0)
            {
              // Check whether any of the clients list of custom metadata has been removed on the server.
              var bFound = false;
              // Linear search that stops at the first matching ID.
              for (var k = 0; k < foundNode.listCustomMetadataIDs.Count && !bFound; k++)
              {
                if (foundNode.listCustomMetadataIDs[k] ==
                    clientNode.listCustomMetadataIDs[j])
                {
                  bFound = true;
                }
              }

              if (!bFound)
              {
                var customMetadata =
                  clientNode.listCustomMetadata.FirstOrDefault(x => x.ID == clientNode.listCustomMetadataIDs[j]);
                if (customMetadata != null)
                {
                  deletedListCustomMetadata.Add(customMetadata);
                }
              }
            }
          }

          // Remove the deleted custom metadata.
          if (deletedListCustomMetadata.Count > 0)
          {
            // The surviving entries are chosen on the worker thread; the collection itself is only
            // changed inside the dispatched call.
            var newCustomMetadataList = clientNode.listCustomMetadata
              .Where(x => deletedListCustomMetadata.Contains(x) == false).ToList();

            // Replace the custom metadata, so we don't have any deleted ones.
            Application.Current.Dispatcher.Invoke(
              () =>
              {
                clientNode.listCustomMetadata.Clear();
                foreach (var customMetadata in newCustomMetadataList)
                {
                  clientNode.listCustomMetadata.Add(customMetadata);
                }
              });
          }

          // Keep the client node's list of custom metadata IDs in step with the server.
          Application.Current.Dispatcher.Invoke(() =>
          {
            clientNode.listCustomMetadataIDs.Clear();
            foreach (var id in foundNode.listCustomMetadataIDs)
            {
              clientNode.listCustomMetadataIDs.Add(id);
            }
          });
        }
        else
        {
          // When the removed node is the project open in the player, the player is told to show
          // its no-project message before the node disappears.
          if (axPlayerController.annotations.currentProject != null)
          {
            if (clientNode.ID == axPlayerController.annotations.currentProject.ProjectID)
              Application.Current.Dispatcher.Invoke(
                () => { axPlayerController.ShowNoProjectMessage(true); });
          }

          // Remove the node from the user interface.
          Application.Current.Dispatcher.Invoke(() => { clientNodes.RemoveAt(i); });
          refreshPage = true;
        }
      }

      return refreshPage;
    }

    /// <summary>
    /// Adds each server node whose ID is not among the client nodes at its sorted position and
    /// records its ID in CurrentWorkspace.ProjectIDs. It relies on CurrentWorkspace having been set
    /// by the first load, and returns true if any node was added.
    /// </summary>
    private bool CheckInsertedProjectNodes(ObservableCollection<BaseNode> clientNodes,
      ObservableCollection<BaseNode> serverNodes)
    {
      var addedNodes = false;

      // Check to see of clientNodes are null.
      if (serverNodes == null)
        return false;

      if (clientNodes == null)
        return false;

      // Check to add any removed nodes back to the list
      foreach (var node in serverNodes)
      {
        // Does the node already exist on the client.
        var clientNode = clientNodes.FirstOrDefault(x => x.ID == node.ID);
        if (clientNode == null)
        {
          addedNodes = true;

          // Insert the added node in the correct order for the current sort criteria.
          AddNodeInCorrectOrder(clientNodes, node);
          
          // Add the Project ID to the list of project ids for the Current Workspace
          if (!CurrentWorkspace.ProjectIDs.Any(x => x == node.ID))
          {
            lock(thisLock)
              CurrentWorkspace.ProjectIDs.Add(node.ID);
          }
        }
      }

      return addedNodes;
    }

    /// <summary>
    /// Returns a negative value when nodeToInsert belongs before nodeToCompare under the current
    /// criterion and direction, and a positive value when it belongs after. For ascending
    /// AssetName, inserting "apple" against "Banana" gives a negative value, because
    /// OrdinalIgnoreCase ignores case. Descending swaps the arguments or the signs. Null nodes
    /// return 0.
    /// </summary>
    private int ApplySortCriteria(BaseNode nodeToInsert, BaseNode nodeToCompare)
    {
      var result = 0;

      if (nodeToInsert != null && nodeToCompare != null)
      {
        try
        {
          switch (sortCriteria)
          {
            case SortCriteria.AssetName:
              if (SortAscending)
                result = string.Compare(nodeToInsert.Name, nodeToCompare.Name, StringComparison.OrdinalIgnoreCase);
              else
                result = string.Compare(nodeToCompare.Name, nodeToInsert.Name, StringComparison.OrdinalIgnoreCase);
              break;
            case SortCriteria.Description:
              if (SortAscending)
                result = string.Compare(nodeToInsert.Details, nodeToCompare.Details, StringComparison.OrdinalIgnoreCase);
              else
                result = string.Compare(nodeToCompare.Details, nodeToInsert.Details, StringComparison.OrdinalIgnoreCase);
              break;
            case SortCriteria.Filename:
              if (SortAscending)
                result = string.Compare(
                  WorkspaceTree.GetPropertyFromProjectDetails(nodeToInsert.Details, "File"),
                  WorkspaceTree.GetPropertyFromProjectDetails(nodeToCompare.Details, "File"),
                  StringComparison.OrdinalIgnoreCase);
              else
                result = string.Compare(
                  WorkspaceTree.GetPropertyFromProjectDetails(nodeToCompare.Details, "File"),
                  WorkspaceTree.GetPropertyFromProjectDetails(nodeToInsert.Details, "File"),
                  StringComparison.OrdinalIgnoreCase);
              break;
            // Sizes are converted with FileSizeToBytes and compared as numbers with explicit -1, 0
            // or 1 results.
            case SortCriteria.Filesize:
              long sizeInBytes1 = WorkspaceTree.FileSizeToBytes(
                WorkspaceTree.GetPropertyFromProjectDetails(nodeToInsert.Details, "Filesize"));
              long sizeInBytes2 = WorkspaceTree.FileSizeToBytes(
                WorkspaceTree.GetPropertyFromProjectDetails(nodeToCompare.Details, "Filesize"));
              if (SortAscending)
              {
                if (sizeInBytes1 < sizeInBytes2)
                  result = -1;
                else if (sizeInBytes1 > sizeInBytes2) result = 1;
              }
              else
              {
                if (sizeInBytes1 < sizeInBytes2)
                  result = 1;
                else if (sizeInBytes1 > sizeInBytes2) result = -1;
              }

              break;
            case SortCriteria.DisplayWidth:
              // Convert throws on text it cannot parse; the catch below then leaves result at 0
              // and skips both tie-breaks.
              long width1 = Convert.ToInt64(WorkspaceTree.GetPropertyFromProjectDetails(nodeToInsert.Details, "Display Width"));
              long width2 = Convert.ToInt64(WorkspaceTree.GetPropertyFromProjectDetails(nodeToCompare.Details, "Display Width"));
              if (SortAscending)
              {
                if (width1 < width2)
                  result = -1;
                else if (width1 > width2) result = 1;
              }
              else
              {
                if (width1 < width2)
                  result = 1;
                else if (width1 > width2) result = -1;
              }

              break;
            case SortCriteria.DisplayHeight:
              long height1 = Convert.ToInt64(WorkspaceTree.GetPropertyFromProjectDetails(nodeToInsert.Details, "Display Height"));
              long height2 = Convert.ToInt64(WorkspaceTree.GetPropertyFromProjectDetails(nodeToCompare.Details, "Display Height"));
              if (SortAscending)
              {
                if (height1 < height2)
                  result = -1;
                else if (height1 > height2) result = 1;
              }
              else
              {
                if (height1 < height2)
                  result = 1;
                else if (height1 > height2) result = -1;
              }

              break;
            case SortCriteria.FrameRate:
              double frameRate1 = Convert.ToDouble(WorkspaceTree.GetPropertyFromProjectDetails(nodeToInsert.Details, "Frame Rate"));
              double frameRate2 = Convert.ToDouble(WorkspaceTree.GetPropertyFromProjectDetails(nodeToCompare.Details, "Frame Rate"));
              if (SortAscending)
              {
                if (frameRate1 < frameRate2)
                  result = -1;
                else if (frameRate1 > frameRate2) result = 1;
              }
              else
              {
                if (frameRate1 < frameRate2)
                  result = 1;
                else if (frameRate1 > frameRate2) result = -1;
              }

              break;
            case SortCriteria.TotalFrames:
              long frames1 = Convert.ToInt64(WorkspaceTree.GetPropertyFromProjectDetails(nodeToInsert.Details, "Total Frames"));
              long frames2 = Convert.ToInt64(WorkspaceTree.GetPropertyFromProjectDetails(nodeToCompare.Details, "Total Frames"));
              if (SortAscending)
              {
                if (frames1 < frames2)
                  result = -1;
                else if (frames1 > frames2) result = 1;
              }
              else
              {
                if (frames1 < frames2)
                  result = 1;
                else if (frames1 > frames2) result = -1;
              }

              break;
            case SortCriteria.VideoCodec:
              if (SortAscending)
                result = string.Compare(
                  WorkspaceTree.GetPropertyFromProjectDetails(nodeToInsert.Details, "Video Codec"),
                  WorkspaceTree.GetPropertyFromProjectDetails(nodeToCompare.Details, "Video Codec"),
                  StringComparison.OrdinalIgnoreCase);
              else
                result = string.Compare(
                  WorkspaceTree.GetPropertyFromProjectDetails(nodeToCompare.Details, "Video Codec"),
                  WorkspaceTree.GetPropertyFromProjectDetails(nodeToInsert.Details, "Video Codec"),
                  StringComparison.OrdinalIgnoreCase);
              break;
            case SortCriteria.AudioCodec:
              if (SortAscending)
                result = string.Compare(
                  WorkspaceTree.GetPropertyFromProjectDetails(nodeToInsert.Details, "Audio Codec"),
                  WorkspaceTree.GetPropertyFromProjectDetails(nodeToCompare.Details, "Audio Codec"),
                  StringComparison.OrdinalIgnoreCase);
              else
                result = string.Compare(
                  WorkspaceTree.GetPropertyFromProjectDetails(nodeToCompare.Details, "Audio Codec"),
                  WorkspaceTree.GetPropertyFromProjectDetails(nodeToInsert.Details, "Audio Codec"),
                  StringComparison.OrdinalIgnoreCase);
              break;
            case SortCriteria.AudioChannels:
              int channels1 = Convert.ToInt32(WorkspaceTree.GetPropertyFromProjectDetails(nodeToInsert.Details, "Audio Channels"));
              int channels2 = Convert.ToInt32(WorkspaceTree.GetPropertyFromProjectDetails(nodeToCompare.Details, "Audio Channels"));
              if (SortAscending)
              {
                if (channels1 < channels2)
                  result = -1;
                else if (channels1 > channels2) result = 1;
              }
              else
              {
                if (channels1 < channels2)
                  result = 1;
                else if (channels1 > channels2) result = -1;
              }

              break;
          }

          // if the column being sorted compares equal
          // then we want to sort by the inserted Date
          // (the master default order)
          if (result == 0)
          {
            // Ties fall back to DateCreated compared as text, whatever the sort direction; the
            // node whose date string sorts higher is placed first.
            result = string.Compare(nodeToCompare.DateCreated, nodeToInsert.DateCreated, StringComparison.OrdinalIgnoreCase);
          }
          
          if (result == 0)
          {
            // if secondary sort by date is also same default to ID
            long id1 = nodeToInsert.ID;
            long id2 = nodeToCompare.ID;
            if (id1 < id2)
              result = 1;
            else if (id1 > id2) result = -1;
          }
        }
        catch (Exception ex)
        {
        }
      }

      return result;
    }

    /// <summary>
    /// Assumes nodes is already in the current sort order. It finds the first ProjectNode that the
    /// new node sorts before and inserts there, or appends when none is found. Example, ascending
    /// by name: [A, C, E] plus D compares positive with A and C, negative with E, so D lands at
    /// index 2.
    /// </summary>
    private void AddNodeInCorrectOrder(ObservableCollection<BaseNode> nodes, BaseNode nodeToInsert)
    {
      var iFoundIndex = -1;
      for (var i = 0; iFoundIndex == -1 && i < nodes.Count; i++)
      {
        var node = nodes[i];
        // The exact-type test skips any entry that is not precisely a ProjectNode, so such entries
        // are never chosen as the insertion point.
        if (node.GetType() == typeof(ProjectNode))
        {
          var iSortFlag = ApplySortCriteria(nodeToInsert, node);
          if (iSortFlag < 0)
          {
            iFoundIndex = i;
          }
        }
      }

      Application.Current.Dispatcher.Invoke((Action)(() =>
      {
        if (iFoundIndex > -1)
        {
          nodes.Insert(iFoundIndex, nodeToInsert);
        }
        else
        {
          nodes.Add(nodeToInsert);
        }
      }));
    }

    /// <summary>
    /// For nodes present on both sides, when CustomMetaDataChanged reports a difference, the client
    /// metadata is merged with the server's: entries for columns the server lacks are kept, the
    /// others take the server entry, and server entries not yet present are appended. The content
    /// is then replaced on the user interface thread. A changed Name is copied under thisLock.
    /// Returns true if either kind of change happened.
    /// </summary>
    private bool CheckModifiedProjectNodes(ObservableCollection<BaseNode> clientNodes,
      ObservableCollection<BaseNode> serverNodes)
    {
      var updateNodes = false;

      // Check to see of clientNodes are null.
      if (serverNodes == null)
        return false;

      if (clientNodes == null)
        return false;

      // Update any changed nodes.
      foreach (var node in serverNodes)
      {
        // Find the node in the client nodes.
        var foundNode = clientNodes.FirstOrDefault(x => x.ID == node.ID);
        if (foundNode != null)
        {
          // Update the found node, if the custom metadata has changed.
          if (CustomMetaDataChanged(node, foundNode))
          {
            updateNodes = true;

            // Check to see if the custom metadata already exists, if it does then update, otherwise keep it. 
            var updatedCustomMetadata = new List<BaseNode.CustomMetadata>();
            // The walk runs backwards, so the RemoveAt(i) calls below do not shift entries still
            // to be visited, and the merged list is built in reverse client order.
            for (var i = foundNode.listCustomMetadata.Count - 1; i >= 0; i--)
            {
              var customMetadata = foundNode.listCustomMetadata[i];
              var foundCustomMetadata = node.listCustomMetadata.FirstOrDefault(x=>x.CustomColumnID == customMetadata.CustomColumnID);
              if (foundCustomMetadata == null)
              {
                updatedCustomMetadata.Add(customMetadata);
              }
              else
              {
                // Update the Metadata.
                updatedCustomMetadata.Add(foundCustomMetadata);
                Application.Current.Dispatcher.Invoke(
                  () => { foundNode.listCustomMetadata.RemoveAt(i); });
              }
            }

            // Add any Custom Metadata that does not currently exist in the Customer Metadata list for the found node
            foreach (var customMetadata in node.listCustomMetadata)
            {
              // A server entry that already replaced a client entry is in the list by the same
              // reference, so Contains stops it being added twice.
              if (!updatedCustomMetadata.Contains(customMetadata))
                updatedCustomMetadata.Add(customMetadata);
            }

            // Set the Custom Metadata for the found node.
            Application.Current.Dispatcher.Invoke(() =>
            {
              // Remove all the Package's Custom Metadata
              foundNode.listCustomMetadata.Clear();

              // Add the Custom Metadata to the found node.
              foreach (var customMetadata in updatedCustomMetadata)
              {
                foundNode.listCustomMetadata.Add(customMetadata);
              }
            });
          }

          // Update any changed nodes.
          if (node.Name != foundNode.Name)
          {
            updateNodes = true;
            // The name is written from the worker thread under thisLock, not through the
            // dispatcher.
            lock(thisLock)
              foundNode.Name = node.Name;
            
          }
        }
      }

      return updateNodes;
    }

    /// <summary>
    /// Compares the two lists position by position on CustomColumnID and MetadataValue. When the
    /// counts differ, it reports a change only if the server node has any metadata. For example, 0
    /// server entries against 2 client entries returns false; CheckDeletedProjectNodes removes
    /// entries whose IDs the server no longer lists.
    /// </summary>
    private bool CustomMetaDataChanged(BaseNode node, BaseNode foundNode)
    {
      if (node.listCustomMetadata.Count == foundNode.listCustomMetadata.Count)
      {
        // The lists are of the same size, so need to check whether they have the same data.
        for (var i = 0; i < node.listCustomMetadata.Count; i++)
        {
          if (node.listCustomMetadata[i].CustomColumnID != foundNode.listCustomMetadata[i].CustomColumnID)
          {
            return true;
          }
          else
          {
            if (node.listCustomMetadata[i].MetadataValue != foundNode.listCustomMetadata[i].MetadataValue)
            {
              return true;
            }
          }
        }
      }
      else
      {
        // Still have metadata, so has changed.
        if (node.listCustomMetadata.Count > 0)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Only sets the flag; the worker notices it within 100 ms and then sets
    /// bGetNodesThreadSuspended.
    /// </summary>
    private void SuspendGetNodesThread()
    {
      bSuspendGetNodesThread = true;
    }

    /// <summary>
    /// The worker clears bGetNodesThreadSuspended on its next check and then fetches again.
    /// </summary>
    private void ResumeGetNodesThread()
    {
      bSuspendGetNodesThread = false;
    }

#endregion

    #region User interface events

    private ProjectNode m_currentlyEditingProject = null;
    private ProjectNode m_currentlyEditingProjectDescription = null;
    private ProjectNode m_lastProjectNodeSelected = null;

    /// <summary>
    /// Runs the same teardown as SwitchWorkspaceNode without starting a new worker. It calls
    /// KillAllThumbnailProcesses, not CloseGenerateThumbnailsThread, so the thumbnail worker object
    /// is kept.
    /// </summary>
    public void DeselectWorkspaceNode()
    {
      axPlayerController.annotations.CancelAllPackageDownloads();
      axPlayerController.annotations.CancelAllPackageUploads();

      // Close any existing thumbnail processing threads.
      KillAllThumbnailProcesses();

      // Close any existing get node threads.
      CloseGetNodesThread();

      // Clear the workspace nodes. 
      CurrentNode = null;
      CurrentWorkspace = null;
    }

    /// <summary>
    /// Selecting the workspace already shown does nothing unless bForceSwitch is set. A null wsNode
    /// tears the view down and shows nothing. Clearing CurrentNode before the new worker starts
    /// makes any worker still finishing fail its CurrentNode check.
    /// </summary>
    public void SwitchWorkspaceNode(WorkspaceNode wsNode, bool bForceSwitch = false)
    {
      if (!bForceSwitch && wsNode != null && CurrentNode != null &&
          wsNode.ID == CurrentNode.ID) return; // don't do any thing

      axPlayerController.annotations.CancelAllPackageDownloads();
      axPlayerController.annotations.CancelAllPackageUploads();

      // Close any existing thumbnail processing threads.
      KillAllThumbnailProcesses();

      // Close any existing get node threads.
      CloseGetNodesThread();

      // Clear the workspace nodes, thus they will be cleared in the user interface. 
      CurrentNode = null;
      CurrentWorkspace = null;

      // Create a thread to get all the workspace nodes
      if (wsNode != null)
      {
        // The adorner stays visible until the new worker's first successful load hides it.
        waitControl.IsAdornerVisible = true;
        CreateGetNodesThread(wsNode);
      }
    }

    private SortCriteria m_lastSortCriteria;

    #endregion

    #region Hover events

    private bool m_bHoverActive = false;
    private Point lastMousePos;
    private bool bStartDrag = false;
    private bool m_bContextMenuOpened = false;

    #endregion
  }
}
