/*
 * A WPF dialog that lets the user choose which groups a folder is shared with. Initialise stores
 * the folder and copies the caller's group list into a new bound collection, so ticking boxes
 * changes only the copies. OK sets the folder's Shared flag from whether any group is ticked, then
 * closes with a true DialogResult. A separate save path passes the folder and the ticked groups to
 * a BackgroundWorker. The worker opens its own database helper and writes the sharing in one
 * transaction. On error it rolls back, logs, and marks the controller's annotations connection as
 * closed on the UI thread.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using Newtonsoft.Json;
using Npgsql;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for folderGroupsSelector.xaml
    /// </summary>
    public partial class folderGroupsSelector : RWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds at most one save worker; it is reset to null once waited out, so
        /// CreateSaveGroupSettingsThread can build a fresh one.
        /// </summary>
        private BackgroundWorker backgroundWorkerSaveGroupSettings;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the handler to a local before the null check means a handler removed between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        public folderGroupsSelector()
        {
            this.InitializeComponent();
            // The controller obtained here is used later by the worker's error handlers to mark
            // the annotations connection closed.
            axPlayerController = AXPlayerController.Instance(null, false, null);
        }

        private ObservableCollection<Groups> _groups;
        public ObservableCollection<Groups> groups
        {
            get { return _groups; }
            set
            {
                // Assigning the same collection again raises no PropertyChanged, so bindings are
                // not refreshed for nothing.
                if (object.Equals(_groups, value))
                {
                    return;
                }
                _groups = value;
                OnPropertyChanged("groups");
            }
        }

        private FolderNode _CurrentFolder;
        public FolderNode CurrentFolder
        {
            get { return _CurrentFolder; }
            set
            {
                if (object.Equals(_CurrentFolder, value))
                {
                    return;
                }
                _CurrentFolder = value;
                OnPropertyChanged("CurrentFolder");
            }
        }

        /// <summary>
        /// Call this before showing the dialog: the OK handler and the save path both dereference
        /// CurrentFolder and groups.
        /// </summary>
        public void Initialise(FolderNode folder, ObservableCollection<Groups> groupsSource)
        {
            CurrentFolder = folder;
            CopyGroups(groupsSource);
        }

        private void CopyGroups(ObservableCollection<Groups> groupsSource)
        {
            // A new collection is built on every call, and each row gets new Groups and
            // FolderGroup objects, so edits to IncludeGroup do not reach groupsSource.
            groups = new ObservableCollection<Groups>();
            foreach (var inputGroup in groupsSource)
            {
                groups.Add(new Groups
                {
                    IncludeGroup = inputGroup.IncludeGroup,
                    groupDetails = new FolderGroup
                    {
                        ID = inputGroup.groupDetails.ID,
                        rights = inputGroup.groupDetails.rights,
                        GroupName = inputGroup.groupDetails.GroupName,
                        listOfRights=CommonControls.Code.MainPlayer.Data.Annotations.GetRightsInfo(inputGroup.groupDetails.rights)
                    }
                });
            }
        }

        /// <summary>
        /// Row model pairing a group's details with the tick state shown in the dialog.
        /// </summary>
        public class Groups
        {
            public FolderGroup groupDetails { get; set; }
            public bool IncludeGroup { get; set; }
        }

        private AXPlayerController _axPlayerController;
        public AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                if (object.Equals(_axPlayerController, value))
                {
                    return;
                }
                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }

        private void groupsSelectorControl_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            spinningControl.IsAdornerVisible = true;
            // Example: with three groups and two ticked, Count is 2 and Shared becomes true; with
            // none ticked it becomes false. The list itself is only counted here.
            List<FolderGroup> SharedGroups = groups.Where(x => x.IncludeGroup).Select(x => x.groupDetails).ToList();
            CurrentFolder.Shared = (SharedGroups.Count > 0);
            // This true value is what ShowDialog returns to the caller.
            DialogResult = true;
            spinningControl.IsAdornerVisible = false;
            Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// The connection settings are filled into the locals by ref, and a new helper is built on
        /// each call, so each worker run gets its own helper.
        /// </summary>
        private AnnotationsDBHelper SetThreadsDBConnections()
        {
            string IPaddress = "";
            string serverDBName = "";
            string userID = "";
            string password = "";
            cPostGresDatabase.GetDBConnection(ref IPaddress, ref serverDBName, ref userID, ref password);
            return new AnnotationsDBHelper(true, IPaddress, serverDBName, userID, password);
        }

        private void CreateSaveGroupSettingsThread()
        {
            // Waiting first cancels and drains any running save and leaves the field null, so the
            // block below then runs.
            WaitForSaveGroupSettingsThreadClosed();
            if (backgroundWorkerSaveGroupSettings == null)
            {
                backgroundWorkerSaveGroupSettings = new BackgroundWorker();
                backgroundWorkerSaveGroupSettings.WorkerSupportsCancellation = true;
                backgroundWorkerSaveGroupSettings.DoWork += new System.ComponentModel.DoWorkEventHandler(backgroundWorkerSaveGroupSettings_DoWork);

                List<object> ListArguments = new List<object>();
                // The ticked groups are worked out on the UI thread. They are passed with the
                // folder as a two-item list, in the order DoWork expects.
                List<FolderGroup> SharedGroups = groups.Where(x => x.IncludeGroup).Select(x => x.groupDetails).ToList();
                CurrentFolder.Shared = (SharedGroups.Count > 0);
                ListArguments.Add(CurrentFolder);
                ListArguments.Add(SharedGroups);
                backgroundWorkerSaveGroupSettings.RunWorkerAsync(ListArguments);
            }
        }

        private void WaitForSaveGroupSettingsThreadClosed()
        {
            if (backgroundWorkerSaveGroupSettings != null)
            {
                // CancelAsync only requests cancellation. The loop sleeps 10 ms and calls DoEvents
                // between checks, and returns only once IsBusy is false.
                backgroundWorkerSaveGroupSettings.CancelAsync();
                while (backgroundWorkerSaveGroupSettings.IsBusy)
                {
                    System.Threading.Thread.Sleep(10);
                    ApplicationExtensions.DoEvents(Application.Current);
                }
                backgroundWorkerSaveGroupSettings = null;
            }
        }

        private void backgroundWorkerSaveGroupSettings_DoWork(object sender, DoWorkEventArgs e)
        {
            // Anything other than the two-item list built in CreateSaveGroupSettingsThread skips
            // all database work.
            List<object> ArgumentValues = e.Argument as List<object>;
            if ((ArgumentValues != null) && (ArgumentValues.Count == 2))
            {
                BackgroundWorker worker = sender as BackgroundWorker;

                // The helper and database are created on the worker thread itself.
                AnnotationsDBHelper dbHelper = SetThreadsDBConnections();
                cPostGresDatabase db = dbHelper.GetDB();

                FolderNode folder = ArgumentValues[0] as FolderNode;
                if ((worker != null) && (folder != null))
                {
                    int folderId = folder.ID;
                    List<FolderGroup> sharedGroups = ArgumentValues[1] as List<FolderGroup>;
                    // The shared-flag update, the everyone-share and the group rows go in one
                    // transaction, so a failure in any of them undoes all of them.
                    db.BeginTransaction();
                    try
                    {
                        db.Folders_UpdateSharedFolder(folderId, folder.Shared);
                        // ID -1 stands for everyone, but only the first entry is checked for it.
                        // Example: IDs [-1, 4, 7] call Folders_ShareEveryone, then add groups 4
                        // and 7.
                        if ((sharedGroups.Count > 0) && sharedGroups[0].ID == -1) //Shared with everyone
                        {
                            db.Folders_ShareEveryone(folderId);
                        }
                        // The -1 entry is always filtered out here. When nothing is ticked, an
                        // empty list is still passed.
                        db.Folders_AddSharedFolders(folderId, sharedGroups.Where(x => x.ID != -1).ToList());
                        db.Commit();
                    }
                    catch (NpgsqlException Ex)
                    {
                        // Every catch does the same three steps: roll back, log synchronously on
                        // the UI thread through Invoke, then queue through BeginInvoke the reset
                        // of CurrentConnectionOpen.
                        db.Rollback();
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            cPostGresDatabase.LogError(Ex);
                        }));
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            axPlayerController.annotations.CurrentConnectionOpen = false;
                        }));
                    }
                    catch (System.IO.IOException Ex)
                    {
                        db.Rollback();
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            cPostGresDatabase.LogError(Ex);
                        }));
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            axPlayerController.annotations.CurrentConnectionOpen = false;
                        }));
                    }
                    catch (DatabaseCOM.UnrecognisedPglException Ex)
                    {
                        db.Rollback();
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            cPostGresDatabase.LogError(Ex);
                        }));
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            axPlayerController.annotations.CurrentConnectionOpen = false;
                        }));
                    }
                    catch (Exception Ex)
                    {
                        // Catches any exception not matched by the three handlers above and treats
                        // it the same way.
                        db.Rollback();
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            cPostGresDatabase.LogError(Ex);
                        }));
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            axPlayerController.annotations.CurrentConnectionOpen = false;
                        }));
                    }
                }
                // Reached after the try on both the success path and the handled-error path, so
                // the helper's connection is closed once the save ends.
                if (dbHelper != null)
                {
                    dbHelper.CloseConnectionAndDestroyInstance();
                }
            }
        }

    }
}
