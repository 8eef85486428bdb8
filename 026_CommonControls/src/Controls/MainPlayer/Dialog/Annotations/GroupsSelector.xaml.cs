/*
 * Lets the user pick which groups belong to a workspace and saves that choice to a PostgreSQL
 * database on a background worker. The caller sets WorkspaceID and calls CopyGroups, so this
 * dialog edits its own copy of the group list. On OK, the details of the included groups go to a
 * BackgroundWorker that, in one transaction, removes the workspace's member groups and adds the
 * chosen ones. The UI thread waits for the worker, and the dialog closes with DialogResult true
 * only if the commit succeeded. On failure the transaction is rolled back, the error is logged on
 * the UI thread, and the player's annotation connection is marked closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IXVELIO.WPF.Windows.RWindow;
using System.ComponentModel;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using Npgsql;
using DatabaseCOM;
using System.IO;
using System.Data;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public partial class groupsSelector : RWindow, INotifyPropertyChanged
    {
        #region "Variables"

        private ObservableCollection<Groups> _groupsCollection;
        /// <summary>
        /// Raises "groups" only when a different collection instance is assigned; adding or
        /// removing items inside the collection does not raise it.
        /// </summary>
        public ObservableCollection<Groups> groups
        {
            get { return _groupsCollection; }
            set
            {
                if (Object.Equals(_groupsCollection, value)) return;
                _groupsCollection = value;
                OnPropertyChanged("groups");
            }
        }

        private int _WorkspaceID;
        public int WorkspaceID
        {
            get { return _WorkspaceID; }
            set
            {
                if (_WorkspaceID == value) return;
                _WorkspaceID = value;
                OnPropertyChanged("WorkspaceID");
            }
        }

        /// <summary>
        /// Builds new Groups and WorkspaceGroup objects instead of reusing the source items, so
        /// edits made in this dialog do not change the caller's list. listOfRights is rebuilt from
        /// rights through GetRightsInfo rather than copied. An item whose groupDetails is null
        /// throws NullReferenceException.
        /// </summary>
        public void CopyGroups(ObservableCollection<Groups> groupsSource)
        {
            groups = new ObservableCollection<Groups>();

            foreach (Groups group in groupsSource)
            {
                groups.Add(new Groups { IncludeGroup = group.IncludeGroup, groupDetails = new WorkspaceGroup { ID = group.groupDetails.ID, rights = group.groupDetails.rights, listOfRights = CommonControls.Code.MainPlayer.Data.Annotations.GetRightsInfo(group.groupDetails.rights), GroupName = group.groupDetails.GroupName, currentProjectStartDate = group.groupDetails.currentProjectStartDate, currentProjectEndDate = group.groupDetails.currentProjectEndDate } });
            }
        }

        private AXPlayerController _axPlayerController;
        public AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                if (Object.Equals(_axPlayerController, value)) return;
                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }
        private BackgroundWorker backgroundWorkerSaveGroupSettings;
        /// <summary>
        /// Volatile because the worker thread writes it and the UI thread reads it once the wait
        /// loop ends.
        /// </summary>
        private volatile bool saveGroupSettingsSucceeded;
        #endregion
        #region "Constructor"

        public groupsSelector()
        {
            InitializeComponent();
            // The shared controller is used only in the worker's error paths, to flag the
            // annotation connection as closed.
            axPlayerController = AXPlayerController.Instance();
        }
        #endregion

        #region "Event Handlers"

        private void groupsSelectorControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Blocks inside this handler until the save finishes, with the spinner adorner shown the
        /// whole time. If the save fails, the dialog stays open so the user can press OK again or
        /// cancel.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            spinningControl.IsAdornerVisible = true;
            CreateSaveGroupSettingsThread();

            // The worker is finished at this point and the field is cleared, so the next click
            // creates a fresh worker.
            WaitForSaveGroupSettingsThreadClosed();

            if (!saveGroupSettingsSucceeded)
            {
                spinningControl.IsAdornerVisible = false;
                return;
            }

            DialogResult = true;
            spinningControl.IsAdornerVisible = false;
            Close();
        }

        /// <summary>
        /// Closes without saving anything, and the caller sees DialogResult false.
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        #endregion
        #region "Methods"

        /// <summary>
        /// Reads the connection settings into the four strings through ref and opens a separate
        /// helper for this run, so the worker does not share the UI thread's connection.
        /// </summary>
        private AnnotationsDBHelper SetThreadsDBConnections()
        {
            string host = "";
            string database = "";
            string username = "";
            string password = "";
            cPostGresDatabase.GetDBConnection(ref host, ref database, ref username, ref password);
            return new AnnotationsDBHelper(true, host, database, username, password);
        }

        
        private void CreateSaveGroupSettingsThread()
        {
            // Waits for any earlier worker and clears the field first, so the null check below
            // always succeeds and each call starts a new worker.
            WaitForSaveGroupSettingsThreadClosed();

            if (backgroundWorkerSaveGroupSettings == null)
            {
                backgroundWorkerSaveGroupSettings = new BackgroundWorker();
                backgroundWorkerSaveGroupSettings.WorkerSupportsCancellation = true;
                backgroundWorkerSaveGroupSettings.DoWork += backgroundWorkerSaveGroupSettings_DoWork;
                List<object> parameters = new List<object>();
                parameters.Add(WorkspaceID);
                // ToList takes a snapshot on the UI thread before the worker starts, so the worker
                // never reads the observable collection. For example, with three groups of which
                // two have IncludeGroup true, the worker receives a list of two WorkspaceGroup
                // objects.
                parameters.Add(groups.Where(x => x.IncludeGroup == true).Select(x => x.groupDetails).ToList());
                // Reset before every run so that a success from an earlier attempt cannot carry
                // over.
                saveGroupSettingsSucceeded = false;
                backgroundWorkerSaveGroupSettings.RunWorkerAsync(parameters);
            }
        }

        private void WaitForSaveGroupSettingsThreadClosed()
        {
            if (backgroundWorkerSaveGroupSettings != null)
            {
                // CancelAsync only sets CancellationPending, and DoWork does not read it, so in
                // practice the loop waits until the save has completed.
                backgroundWorkerSaveGroupSettings.CancelAsync();
                while (backgroundWorkerSaveGroupSettings.IsBusy == true)
                {
                    System.Threading.Thread.Sleep(10);
                    // The worker's error paths block on Dispatcher.Invoke, and that call can only
                    // complete if this thread runs dispatcher work while it loops.
                    Application.Current.DoEvents();
                }
                backgroundWorkerSaveGroupSettings = null;
            }
        }


        /// <summary>
        /// Expects the two-item list built in CreateSaveGroupSettingsThread. Any other argument
        /// makes this method do nothing, and the success flag stays false.
        /// </summary>
        private void backgroundWorkerSaveGroupSettings_DoWork(object sender, DoWorkEventArgs e)
        {
            List<object> arguments = e.Argument as List<object>;
            if (arguments != null && arguments.Count == 2)
            {
                BackgroundWorker backgroundWorker = sender as BackgroundWorker;
                // The helper is created before the sender check and is closed at the end either
                // way.
                AnnotationsDBHelper annotationDBHelper = SetThreadsDBConnections();
                cPostGresDatabase dbWork = annotationDBHelper.GetDB();

                if (backgroundWorker != null)
                {
                    int workspaceID = Convert.ToInt32(arguments[0]);
                    List<WorkspaceGroup> groups = arguments[1] as List<WorkspaceGroup>;
                    // Remove and add share one transaction, so if either step fails, the rollback
                    // leaves the workspace's earlier membership intact.
                    dbWork.BeginTransaction();
                    try
                    {
                        dbWork.Workspaces_RemoveWorkspaceMemberGroups(workspaceID);
                        dbWork.Workspaces_AddWorkspaceMembersGroup(workspaceID, groups);
                        dbWork.Commit();
                        // Set only after Commit returns, which is the one way the OK handler lets
                        // the dialog close.
                        saveGroupSettingsSucceeded = true;
                    }
                    catch (NpgsqlException ex)
                    {
                        // Every catch branch does the same three things: roll back, log
                        // synchronously on the UI thread, then queue a step that marks the
                        // annotation connection as closed.
                        dbWork.Rollback();
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            cPostGresDatabase.LogError(ex);
                        }));

                        Application.Current.Dispatcher.BeginInvoke(
                                                                     new Action(delegate ()
                                                                     {
                                                                         axPlayerController.annotations.CurrentConnectionOpen = false;
                                                                     }));
                    }
                    catch (IOException ex)
                    {
                        dbWork.Rollback();
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            cPostGresDatabase.LogError(ex);
                        }));

                        Application.Current.Dispatcher.BeginInvoke(
                                                                     new Action(delegate ()
                                                                     {
                                                                         axPlayerController.annotations.CurrentConnectionOpen = false;
                                                                     }));
                    }
                    catch (UnrecognisedPglException ex)
                    {
                        dbWork.Rollback();

                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            cPostGresDatabase.LogError(ex);
                        }));

                        Application.Current.Dispatcher.BeginInvoke(
                                                                     new Action(delegate ()
                                                                     {
                                                                         axPlayerController.annotations.CurrentConnectionOpen = false;
                                                                     }));
                    }
                    catch (Exception ex)
                    {
                        dbWork.Rollback();

                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            cPostGresDatabase.LogError(ex);
                        }));

                        Application.Current.Dispatcher.BeginInvoke(
                                                                     new Action(delegate ()
                                                                     {
                                                                         axPlayerController.annotations.CurrentConnectionOpen = false;
                                                                     }));
                    }
                }
                if (annotationDBHelper != null)
                {
                    // Runs after both success and a caught failure, and releases this run's
                    // connection.
                    annotationDBHelper.CloseConnectionAndDestroyInstance();
                }
            }
        }

        #endregion
        #region "Property Changed"

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that a subscriber removed on another thread
            // between the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Pairs a selection flag with a group's details. Only entries with IncludeGroup true are
        /// written to the database.
        /// </summary>
        public class Groups
        {
            public bool IncludeGroup { get; set; }
            public WorkspaceGroup groupDetails { get; set; }
        }
    }
}
