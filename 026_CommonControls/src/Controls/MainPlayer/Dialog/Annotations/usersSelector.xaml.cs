/*
 * Modal dialog that lets the user choose which members of a workspace group get override rights,
 * and saves that choice to the PostgreSQL database. CopyUsers wraps each
 * WorkspaceGroupMemberRights in a UserOverrideRights row, and each row starts selected when the
 * member already has override rights. On OK the window shows a spinner, starts a BackgroundWorker
 * with the workspace ID and the rows, and loops until the worker ends before closing. The worker
 * opens its own database helper and, in one transaction, clears and re-adds the workspace's
 * override users. On failure it rolls back, logs the error and marks the annotations connection as
 * closed.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer;
using IXVELIO.WPF.Windows.RWindow;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using Xceed.Wpf.Toolkit;
using Npgsql;
using IrisDB;
using DatabaseCOM;
using CommonControls.Code.MainPlayer.Database;
using cPostGresDatabase = CommonControls.Code.MainPlayer.Database.cPostGresDatabase;
using System.Threading;
using CommonControls.Controls.LoadingAdornedControl;
using static CommonControls.Code.MainPlayer.Data.IAProjectsResults;
using TwoFactorAuthNet;
using System.Diagnostics.Eventing.Reader;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for usersSelector.xaml
    /// </summary>
    public partial class usersSelector : RWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Row shown in the selector: a member's rights plus a selected flag the dialog reads back
        /// when saving.
        /// </summary>
        public class UserOverrideRights
        {
            public bool selected
            {
                get; set; 
            }

            public WorkspaceGroupMemberRights workspaceGroupMemberRights
            {
                get; set;
            }
        }

        #region Properties
        public ObservableCollection<UserOverrideRights> users
        {
            get { return _users; }
            set
            {
                if (object.Equals(_users, value))
                    return;
                _users = value;
                OnPropertyChanged("users");
            }
        }
        private ObservableCollection<UserOverrideRights> _users = null;

        public int WorkspaceID
        {
            get { return _WorkspaceID; }
            set
            {
                if (_WorkspaceID == value)
                    return;
                _WorkspaceID = value;
                OnPropertyChanged("WorkspaceID");
            }
        }
        private int _WorkspaceID = 0;

        /// <summary>
        /// Builds a new collection instead of filling the old one, so the setter raises
        /// PropertyChanged and bindings pick up the new list; a member starts selected only if its
        /// overrideRights is not null.
        /// </summary>
        public void CopyUsers(ObservableCollection<WorkspaceGroupMemberRights> users)
        {
            this.users = new ObservableCollection<UserOverrideRights>();
            foreach (WorkspaceGroupMemberRights workspaceGroupMemberRights in users)
                this.users.Add(new UserOverrideRights() { workspaceGroupMemberRights = workspaceGroupMemberRights, selected = workspaceGroupMemberRights.overrideRights != null });
        }

        public AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                if (object.Equals(_axPlayerController, value))
                    return;
                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }
        private AXPlayerController _axPlayerController = null;
        #endregion

        public usersSelector()
        {
            InitializeComponent();
            // Takes the shared player controller, whose annotations object is told about a lost
            // connection when a save fails.
            axPlayerController = AXPlayerController.Instance(null, false, null);
        }

        /// <summary>
        /// From the user's side the save is synchronous: the worker is started and then waited on
        /// before DialogResult is set. The worker reports failures only through the error log and
        /// the annotations connection flag, not through DialogResult.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            spinningControl.IsAdornerVisible = true;
            CreateSaveGroupSettingsThread();
            WaitForSaveGroupSettingsThreadClosed();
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
        /// Each save builds its own AnnotationsDBHelper from the connection settings that
        /// cPostGresDatabase supplies, and the worker closes that helper when it is done.
        /// </summary>
        private AnnotationsDBHelper SetThreadsDBConnections()
        {
            String sName = "", sPassword = "", sHost = "", sPort = "";
            cPostGresDatabase.GetDBConnection(ref sName, ref sPassword, ref sHost, ref sPort);
            return new AnnotationsDBHelper(true, sName, sPassword, sHost, sPort);
        }

        #region SaveGroupSettingsThread
        /// <summary>
        /// Holds the single save worker; it is set back to null once a wait on it has finished.
        /// </summary>
        private BackgroundWorker backgroundWorkerSaveGroupSettings = null;
        private void CreateSaveGroupSettingsThread()
        {
            // Waiting first discards any earlier worker and leaves the field null, so the null
            // check below always passes and a new worker is created.
            WaitForSaveGroupSettingsThreadClosed();
            if (backgroundWorkerSaveGroupSettings == null)
            {
                backgroundWorkerSaveGroupSettings = new BackgroundWorker();
                backgroundWorkerSaveGroupSettings.WorkerSupportsCancellation = true;
                backgroundWorkerSaveGroupSettings.DoWork += backgroundWorkerSaveGroupSettings_DoWork;
                // The workspace ID and the row collection travel as a two-item list in Argument;
                // DoWork checks that count before using them.
                List<object> data = new List<object>();
                data.Add(WorkspaceID);
                data.Add(users);
                backgroundWorkerSaveGroupSettings.RunWorkerAsync(data);
            }
        }

        private void WaitForSaveGroupSettingsThreadClosed()
        {
            if (backgroundWorkerSaveGroupSettings != null)
            {
                // DoWork never reads CancellationPending, so this request does not stop a running
                // save. The loop below waits until the worker finishes, sleeping 10 ms and calling
                // DoEvents between checks.
                backgroundWorkerSaveGroupSettings.CancelAsync();
                while (backgroundWorkerSaveGroupSettings.IsBusy)
                {
                    Thread.Sleep(10);
                    Application.Current.DoEvents();
                }
                backgroundWorkerSaveGroupSettings = null;
            }
        }

        private void backgroundWorkerSaveGroupSettings_DoWork(object sender, DoWorkEventArgs e)
        {
            List<object> data = e.Argument as List<object>;
            // A malformed argument skips the whole save, including opening a connection.
            if (data != null && data.Count == 2)
            {
                BackgroundWorker worker = sender as BackgroundWorker;
                AnnotationsDBHelper _dbHelper = SetThreadsDBConnections();
                cPostGresDatabase db = _dbHelper.GetDB();
                if (worker != null)
                {
                    int iWorkspaceID = Convert.ToInt32(data[0]);
                    // Holds every row of the users collection, selected or not, exactly as
                    // CreateSaveGroupSettingsThread passed it.
                    ObservableCollection<UserOverrideRights> selectedUsers = data[1] as ObservableCollection<UserOverrideRights>;
                    db.BeginTransaction();
                    try
                    {
                        // The removal and the re-adding share one transaction, so a failure part
                        // way through is undone by Rollback and the previous set of override users
                        // stays in place.
                        db.Workspaces_RemoveWorkspaceOverrideUsers(iWorkspaceID);
                        db.Workspaces_AddWorkspaceOverrideUsers(iWorkspaceID, selectedUsers);
                        db.Commit();
                    }
                    catch (NpgsqlException exp)
                    {
                        db.Rollback();
                        // Invoke blocks this worker until the UI thread has logged the error; the
                        // connection flag update is queued with BeginInvoke and does not wait.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            cPostGresDatabase.LogError(exp);
                        }));
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            axPlayerController.annotations.CurrentConnectionOpen = false;
                        }));
                    }
                    catch (IOException exp)
                    {
                        db.Rollback();
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            cPostGresDatabase.LogError(exp);
                        }));
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            axPlayerController.annotations.CurrentConnectionOpen = false;
                        }));
                    }
                    catch (UnrecognisedPglException exp)
                    {
                        db.Rollback();
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            cPostGresDatabase.LogError(exp);
                        }));
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            axPlayerController.annotations.CurrentConnectionOpen = false;
                        }));
                    }
                    catch (Exception exp) //Any unanticipated errors
                    {
                        // Every catch, including this catch-all, takes the same three steps: roll
                        // back, log on the UI thread, then mark the annotations connection as
                        // closed.
                        db.Rollback();
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            cPostGresDatabase.LogError(exp);
                        }));
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            axPlayerController.annotations.CurrentConnectionOpen = false;
                        }));
                    }
                }
                // Closes the per-save connection after either a commit or a handled failure.
                if (_dbHelper != null)
                    _dbHelper.CloseConnectionAndDestroyInstance();
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
