/*
 * Keeps the logged-in user's saved audio routing profiles in sync with a PostgreSQL database and
 * applies them through the AudioRoutingManager. It also stores the last routing for each
 * workspace. Login changes drive the flow: a login runs the schema check and then the profile
 * load, and a logout clears the list. A workspace switch restores that workspace's stored routing,
 * and closing a workspace saves the current one. Four TaskProcess objects wrap the check, load,
 * delete and save jobs, and canDoAction is false while any of them runs. Blocking database work
 * runs on the thread pool with a fresh connection, and changes to the bound collection go through
 * the WPF dispatcher.
 */
using IXVELIO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using IrisDB;
using Npgsql;
using CommonControls.Code.MainPlayer.AnnotationProject;
using IXVELIO.ProgramPattern;
using IXVELIO.ProgramPattern.Tasks;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.AudioRoutingManager
{
    // Inside the namespace so that Annotations names the player's class, not the CommonControls.Annotations namespace.
    using Annotations = CommonControls.Code.MainPlayer.Data.Annotations;


    #region ProfilesManager_Online

    /// <summary>
    /// Bindable facade over the online profiles: the profile list, the schema flag and the four
    /// process objects all raise PropertyChanged. Derived flags such as canDoAction have no setter,
    /// so the setters they depend on raise their names as well.
    /// </summary>
    public class ProfilesManager_Online : INotifyPropertyChanged
    {

        /// <summary>
        /// Set once in the constructor. It receives every applied routing (ApplyProfile) and
        /// supplies the current routing for saves (GetCurrentAudioRoutingSetting).
        /// </summary>
        private AudioRoutingManager audioRoutingManager;

        /// <summary>
        /// Raises on whatever thread the caller is on. The null-conditional call means nothing
        /// happens when nobody is subscribed.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region properties

        /// <summary>
        /// Writing this field directly skips the change notification that the profiles setter
        /// raises.
        /// </summary>
        public ObservableCollection<AudioRoutingProfile_Online> _profiles;
        /// <summary>
        /// The getter lazily creates an empty collection, so reads never yield null, even right
        /// after null is assigned. The setter notifies only when a different instance is assigned.
        /// </summary>
        public ObservableCollection<AudioRoutingProfile_Online> profiles
        {
            get
            {
                if (_profiles == null)
                {
                    _profiles = new ObservableCollection<AudioRoutingProfile_Online>();
                }
                return _profiles;
            }
            set
            {
                if (Equals(_profiles, value)) return;
                _profiles = value;
                OnPropertyChanged("profiles");
            }
        }

        bool _dbSupported;
        /// <summary>
        /// Besides its own name, the setter raises isEnabledAndDBSupported and canDoAction, because
        /// both are computed from this flag and cannot notify by themselves.
        /// </summary>
        public bool dbSupported
        {
            get { return _dbSupported; }
            set
            {
                if (_dbSupported == value) return;
                _dbSupported = value;
                OnPropertyChanged("isEnabledAndDBSupported");
                OnPropertyChanged("canDoAction");
                OnPropertyChanged("dbSupported");
            }
        }

        /// <summary>
        /// Read live from the AnnotationProjectManager singleton on every access, with no cached
        /// copy. apm_PropertyChanged raises "isEnabled" when IsLogin changes.
        /// </summary>
        public bool isEnabled
        {
            get
            {
                var apm = Singleton<AnnotationProjectManager>.Instance;
                return apm.IsLogin;
            }
        }

        public bool isEnabledAndDBSupported
        {
            get { return isEnabled && dbSupported; }
        }

        /// <summary>
        /// Example: logged in, dbSupported true, and saveProcess.isRunning true gives false. The
        /// value becomes true only when all four processes are idle.
        /// </summary>
        public bool canDoAction
        {
            get
            {
                return isEnabled && dbSupported && !loadProcess.isRunning && !checkDBProcess.isRunning && !deleteProcess.isRunning && !saveProcess.isRunning;
            }
        }

        #endregion

        /// <summary>
        /// The four processes are created before any handler is attached, so canDoAction never
        /// dereferences null once construction finishes. All subscriptions use WeakEventManager, so
        /// the long-lived singleton sources hold no strong reference that would keep this manager
        /// alive.
        /// </summary>
        public ProfilesManager_Online(AudioRoutingManager in_AudioRoutingManager)
        {
            loadProcess = new LoadTaskProcess();
            checkDBProcess = new CheckDBProcess();
            deleteProcess = new DeleteProcess();
            saveProcess = new SaveProcess();

            audioRoutingManager = in_AudioRoutingManager;

            var apm = Singleton<AnnotationProjectManager>.Instance;
            WeakEventManager<AnnotationProjectManager, PropertyChangedEventArgs>.AddHandler(apm, "PropertyChanged", apm_PropertyChanged);
            WeakEventManager<WorkspaceManager, PropertyChangedEventArgs>.AddHandler(apm.workspaceManager, "PropertyChanged", wm_PropertyChanged);

            var annotation = AXPlayerController.Instance().annotations;
            // Subscribes to the player's CloseWorkspace event, which carries the details of the
            // workspace being closed.
            WeakEventManager<Annotations, Annotations.WorkspaceDetailsArgs>.AddHandler(annotation, "CloseWorkspace", annotations_CloseWorkspace);
        }

        #region event

        /// <summary>
        /// This is an async void event handler, so the raiser does not wait for the awaits below.
        /// Only IsLogin changes are acted on; every other property name is ignored.
        /// </summary>
        private async void apm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var apm = Singleton<AnnotationProjectManager>.Instance;
            if (e.PropertyName == nameof(apm.IsLogin))
            {
                OnPropertyChanged("isEnabled");
                if (isEnabled)
                {
                    // The schema check runs first and the load runs after it. A successful load
                    // then cancels any still-running check and forces dbSupported to true.
                    await CheckDBSupportedAsync();
                    await LoadAllProfilesAsync();
                }
                else
                {
                    // On logout the existing collection is emptied in place rather than replaced,
                    // so bindings keep the same instance.
                    ClearProfiles();
                }

                #region update switch DB when select new project

                // IsLogin is read again here after the awaits, so this reflects the login state at
                // this moment. Any login re-enables per-workspace routing, undoing an earlier
                // undefined-column shutdown.
                if (apm.IsLogin)
                {
                    dbSupportedForWorkspace = true;
                }

                #endregion
            }
        }

        /// <summary>
        /// Only currentWorkspace changes trigger a load. The load runs synchronously on the thread
        /// that raised the event.
        /// </summary>
        private void wm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var apm = Singleton<AnnotationProjectManager>.Instance;
            var wm = apm.workspaceManager;
            if (e.PropertyName == nameof(wm.currentWorkspace))
            {
                LoadAudioRoutingFromWorkspace();
            }
        }

        /// <summary>
        /// Uses the workspace from the event args rather than currentWorkspace, so the routing is
        /// saved against the workspace being closed.
        /// </summary>
        private void annotations_CloseWorkspace(object sender, Annotations.WorkspaceDetailsArgs e)
        {
            var workspace = e.wsDetails;
            SaveAudioRoutingToWorkspace(workspace);
        }
        #endregion

        #region load/save audio routing to database by workspace

        /// <summary>
        /// Gate for the per-workspace load and save. It starts true and is cleared by
        /// CheckDBExceptionForAudioRoutingFromWorkspace.
        /// </summary>
        bool dbSupportedForWorkspace = true;

        /// <summary>
        /// Only PostgresException errors are inspected. Any other exception type returns without
        /// changing the gate.
        /// </summary>
        private void CheckDBExceptionForAudioRoutingFromWorkspace(Exception ex)
        {
            if(!(ex is PostgresException pgEx)) return;
            switch(pgEx.SqlState)
            {
                // PostgresException.SqlState is the five-character SQLSTATE text, and 42703 is
                // undefined_column. When it matches, per-workspace routing is switched off until
                // the next login sets the flag back to true; any other error leaves it on.
                case "42703":
                    dbSupportedForWorkspace = false;
                    break;
            }
        }

        /// <summary>
        /// Applies the routing last stored for the current workspace. It returns without action
        /// when the gate is off, no workspace is current, or dbAndIsLogin yields null.
        /// </summary>
        private void LoadAudioRoutingFromWorkspace()
        {
            if (!dbSupportedForWorkspace) return;

            var apm = Singleton<AnnotationProjectManager>.Instance;
            var workspace = apm.workspaceManager.currentWorkspace;
            if (workspace == null) return;
            var workspaceID = workspace.WorkspaceID;
            var db = apm.dbAndIsLogin;
            if (db == null) return;

            string audioRoutingJSON = null;
            // The callback fills audioRoutingJSON, which is read right after DoAction returns. If
            // the callback fails or never assigns it, the value stays null and the method returns
            // at the empty check.
            apm.DoAction(dbActionEvent => 
            {
                audioRoutingJSON = db.AudioRoutingProfilesForWorkspace_GetLastAudioRoutingInJson(workspaceID);
            },
            //onErr
            db_ex =>
            {
                CheckDBExceptionForAudioRoutingFromWorkspace(db_ex);
            });

            if (audioRoutingJSON.IsNullOrEmpty()) return;

            try
            {
                // A null result or a throwing deserialize leaves the current routing untouched.
                // The exception is caught below and not reported.
                var audioRoutingSetting = AudioRoutingProfile.Setting.Deserialize(audioRoutingJSON);
                if (audioRoutingSetting == null) return;
                // The stored settings are wrapped in a throwaway online profile with no id or
                // description, only so they can go through ApplyProfile.
                audioRoutingManager.ApplyProfile(new AudioRoutingProfile_Online { settings = audioRoutingSetting }, true);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Saves the current routing as the last routing of the given workspace, guarded by the
        /// same gate and login checks as the load.
        /// </summary>
        private void SaveAudioRoutingToWorkspace(WorkspaceDetails workspace)
        {
            if (!dbSupportedForWorkspace) return;
            
            if (workspace == null) return;
            var workspaceID = workspace.WorkspaceID;

            var apm = Singleton<AnnotationProjectManager>.Instance;
            var db = apm.dbAndIsLogin;
            if (db == null) return;

            string audioRoutingJSON = null;
            // Serialization runs before any database work. If it throws, the method returns and no
            // transaction is opened.
            try
            {
                audioRoutingJSON = audioRoutingManager.GetCurrentAudioRoutingSetting().Serialize();
            }
            catch (Exception ex)
            {
                return;
            }

            // The write runs inside a transaction. A failure goes to the error callback, which may
            // switch per-workspace routing off.
            apm.DoActionWithTransaction(dbActionEvent =>
            {
                db.AudioRoutingProfilesForWorkspace_SaveLastAudioRoutingInJson(workspaceID, audioRoutingJSON);
            },
            //onErr
            db_ex =>
            {
                CheckDBExceptionForAudioRoutingFromWorkspace(db_ex);
            });
        }

        #endregion

        #region checkDBProcess

        /// <summary>
        /// Replacing the process object raises canDoAction too, since canDoAction reads its
        /// isRunning.
        /// </summary>
        public CheckDBProcess checkDBProcess
        {
            get { return _checkDBProcess; }
            set
            {
                if (Equals(_checkDBProcess, value)) return;
                _checkDBProcess = value;
                OnPropertyChanged("canDoAction");
                OnPropertyChanged("checkDBProcess");
            }
        }
        CheckDBProcess _checkDBProcess;

        /// <summary>
        /// Binds TaskProcess to CheckDBResult and adds no members.
        /// </summary>
        public class CheckDBProcess : TaskProcess<CheckDBResult>
        {
        }

        /// <summary>
        /// Carries the schema-support answer next to the TaskResult status.
        /// </summary>
        public class CheckDBResult : TaskResult
        {
            bool _dbSupported;
            public bool dbSupported
            {
                get { return _dbSupported; }
                set
                {
                    if (_dbSupported == value) return;
                    _dbSupported = value;
                    OnPropertyChanged("dbSupported");
                }
            }
        }

        /// <summary>
        /// Runs the check through the process wrapper. Results are stored in lastResult only when
        /// IsCallingCancelToken accepts this token. dbSupported is copied only on OK; NO_RESULT
        /// (logged out) and CANCEL leave it as it was. Because of ConfigureAwait(false), the
        /// property notification may fire off the UI thread.
        /// </summary>
        public Task<CheckDBResult> CheckDBSupportedAsync()
        {
            return checkDBProcess.WrapperForAsyncTask(
                async (process, cancelToken) =>
                {
                    var rs = await CheckDBSupportedAsync(cancelToken).ConfigureAwait(false);
                    if (process.IsCallingCancelToken(cancelToken))
                    {
                        process.lastResult = rs;
                        switch (rs.status)
                        {
                            case TaskResult.Status.OK:
                                dbSupported = rs.dbSupported;
                                break;
                            case TaskResult.Status.NO_RESULT:
                                break;
                            case TaskResult.Status.CANCEL:
                                break;
                        }
                    }
                    return rs;
                });
        }

        /// <summary>
        /// Task.Run moves the blocking database query onto the thread pool.
        /// </summary>
        private Task<CheckDBResult> CheckDBSupportedAsync(CancellationToken cancelToken)
        {
            return Task.Run(() => CheckDBSupported(cancelToken));
        }

        /// <summary>
        /// Reports NO_RESULT when not logged in. Otherwise it opens a new database instance, and
        /// the finally closes that connection even when the query throws.
        /// </summary>
        private CheckDBResult CheckDBSupported(CancellationToken cancelToken)
        {
            return TaskHelper.WrapperForTaskResult<CheckDBResult>(
                rs =>
                {
                    //no project selected dialog appears: stop
                    var apm = Singleton<AnnotationProjectManager>.Instance;
                    if (!isEnabled)
                    {
                        rs.status = TaskResult.Status.NO_RESULT;
                        return;
                    }

                    using (var db = apm.getDbNewInstance())
                    {
                        try
                        {
                            rs.dbSupported = db.AudioRoutingProfiles_SchemaSupported();
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        finally
                        {
                            db.CloseConnection();
                        }
                    }

                    // Cancellation is checked only after the query completes, so a cancel
                    // requested during the query takes effect afterwards. OK is set only when both
                    // the query and this check pass.
                    cancelToken.ThrowIfCancellationRequested();

                    rs.status = TaskResult.Status.OK;
                });
        }
        #endregion

        #region loadProcess

        /// <summary>
        /// Replacing the load process raises canDoAction as well.
        /// </summary>
        public LoadTaskProcess loadProcess
        {
            get { return _loadTask; }
            set
            {
                if (Equals(_loadTask, value)) return;
                _loadTask = value;
                OnPropertyChanged("canDoAction");
                OnPropertyChanged("loadProcess");
            }
        }
        LoadTaskProcess _loadTask;

        public class LoadTaskProcess : TaskProcess<LoadProfilesResult>
        {

        }

        /// <summary>
        /// Holds the freshly built profile collection until LoadAllProfilesAsync decides whether to
        /// publish it.
        /// </summary>
        public class LoadProfilesResult : TaskResult
        {
            public ObservableCollection<AudioRoutingProfile_Online> profiles
            {
                get { return _profiles; }
                set
                {
                    if (Equals(_profiles, value)) return;
                    _profiles = value;
                    OnPropertyChanged("profiles");
                }
            }
            private ObservableCollection<AudioRoutingProfile_Online> _profiles;
        }

        /// <summary>
        /// On OK, the loaded collection replaces the bound one through a synchronous dispatcher
        /// Invoke. The check process is cancelled because a successful read already shows that the
        /// schema works, and dbSupported is set to true. NO_RESULT and CANCEL change nothing.
        /// </summary>
        public Task<LoadProfilesResult> LoadAllProfilesAsync()
        {
            return loadProcess.WrapperForAsyncTask(
                async (process, cancelToken) =>
                {
                    var rs = await GetAllProfilesFromDBAsync(cancelToken).ConfigureAwait(false);
                    if (process.IsCallingCancelToken(cancelToken))
                    {
                        process.lastResult = rs;
                        switch (rs.status)
                        {
                            case TaskResult.Status.OK:

                                //success to load so set current profiles
                                var uiDispatcher = System.Windows.Application.Current.Dispatcher;
                                uiDispatcher.Invoke(() =>
                                {
                                    profiles = rs.profiles;
                                });

                                //and cancel to check DB process because it already loaded all from DB
                                checkDBProcess.Cancel();

                                //update dbSupported
                                dbSupported = true;

                                break;
                            case TaskResult.Status.NO_RESULT:
                                break;
                            case TaskResult.Status.CANCEL:
                                break;
                        }
                    }
                    return rs;
                });
        }

        /// <summary>
        /// Cancels the running load through its process. The background work only notices this at
        /// the cancellation check after the query.
        /// </summary>
        public void LoadAllProfilesAsyncCancel()
        {
            loadProcess.Cancel();
        }

        /// <summary>
        /// Uses CancellationToken.None, so this overload cannot be cancelled.
        /// </summary>
        private Task<LoadProfilesResult> GetAllProfilesFromDBAsync()
        {
            return GetAllProfilesFromDBAsync(CancellationToken.None);
        }

        private Task<LoadProfilesResult> GetAllProfilesFromDBAsync(CancellationToken cancelToken)
        {
            return Task.Run(() => GetAllProfilesFromDB(cancelToken));
        }

        /// <summary>
        /// Builds a new collection on the worker thread. Because nothing is bound to it yet,
        /// filling it there touches no UI-bound list. A query or deserialize exception on any row
        /// aborts the whole load after the connection is closed.
        /// </summary>
        private LoadProfilesResult GetAllProfilesFromDB(CancellationToken cancelToken)
        {
            return TaskHelper.WrapperForTaskResult<LoadProfilesResult>(
                rs =>
                {
                    //no project selected dialog appears: stop
                    var apm = Singleton<AnnotationProjectManager>.Instance;
                    if (!isEnabled)
                    {
                        rs.status = TaskResult.Status.NO_RESULT;
                        return;
                    }

                    var _profiles = new ObservableCollection<AudioRoutingProfile_Online>();
                    using (var db = apm.getDbNewInstance())
                    {
                        try
                        {
                            // The query is filtered by the logged-in user's ID, so only that
                            // user's profiles are listed.
                            var loadedData = db.AudioRoutingProfiles_GetProfiles(apm.loggedInUser.ID);
                            foreach (var d in loadedData)
                            {
                                _profiles.Add(new AudioRoutingProfile_Online
                                {
                                    id = d.id,
                                    description = d.description,
                                    settings = AudioRoutingProfile.Setting.Deserialize(d.setting_json),
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        finally
                        {
                            db.CloseConnection();
                        }
                    }

                    // The result is attached before the cancellation check, but it is returned
                    // with a non-OK status if cancelled, and LoadAllProfilesAsync then ignores it.
                    rs.profiles = _profiles;

                    cancelToken.ThrowIfCancellationRequested();

                    rs.status = TaskResult.Status.OK;
                });
        }
        #endregion

        #region deleteProcess

        /// <summary>
        /// Replacing the delete process raises canDoAction as well.
        /// </summary>
        public DeleteProcess deleteProcess
        {
            get { return _deleteProcess; }
            set
            {
                if (Equals(_deleteProcess, value)) return;
                _deleteProcess = value;
                OnPropertyChanged("canDoAction");
                OnPropertyChanged("deleteProcess");
            }
        }
        DeleteProcess _deleteProcess;

        public class DeleteProcess : TaskProcess<DeleteResult>
        {

        }
        public class DeleteResult : TaskResult
        {
            public DeleteResult()
            {
            }
        }

        /// <summary>
        /// After storing lastResult, no status triggers any action. The caller reads the outcome
        /// from the returned result.
        /// </summary>
        public Task<DeleteResult> DeleteAsync(AudioRoutingProfile_Online profile)
        {
            return deleteProcess.WrapperForAsyncTask(
                async (process, cancelToken) =>
                {
                    var rs = await DeleteAsync(cancelToken, profile).ConfigureAwait(false);
                    if (process.IsCallingCancelToken(cancelToken))
                    {
                        process.lastResult = rs;
                        switch (rs.status)
                        {
                            case TaskResult.Status.OK:
                                break;
                            case TaskResult.Status.NO_RESULT:
                                break;
                            case TaskResult.Status.CANCEL:
                                break;
                        }
                    }
                    return rs;
                });
        }

        private Task<DeleteResult> DeleteAsync(CancellationToken cancelToken, AudioRoutingProfile_Online profile)
        {
            return Task.Run(() => Delete(cancelToken, profile));
        }

        /// <summary>
        /// The database delete runs first, then the list removal via a synchronous dispatcher
        /// Invoke, then the commit. If the delete throws, for example through profile.id.Value on a
        /// profile that was never saved, the transaction rolls back and the list is left as is.
        /// </summary>
        private DeleteResult Delete(CancellationToken cancelToken, AudioRoutingProfile_Online profile)
        {
            return TaskHelper.WrapperForTaskResult<DeleteResult>(
                rs =>
                {
                    //no project selected dialog appears: stop
                    var apm = Singleton<AnnotationProjectManager>.Instance;
                    if (!isEnabled)
                    {
                        rs.status = TaskResult.Status.NO_RESULT;
                        return;
                    }

                    using (var db = apm.getDbNewInstance())
                    {
                        db.BeginTransaction();
                        try
                        {
                            db.AudioRoutingProfiles_DeleteProfile(profile.id.Value, apm.loggedInUser.ID);

                            var uiDispatcher = System.Windows.Application.Current.Dispatcher;
                            uiDispatcher.Invoke(() =>
                            {
                                // Matches on id rather than on the instance, so an entry with the
                                // same id is removed even if it is a different object.
                                profiles.RemoveAll(p => p.id == profile.id);
                            });

                            db.Commit();
                        }
                        catch (Exception ex)
                        {
                            db.Rollback();
                            throw ex;
                        }
                        finally
                        {
                            db.CloseConnection();
                        }
                    }

                    cancelToken.ThrowIfCancellationRequested();

                    rs.status = TaskResult.Status.OK;
                });
        }

        /// <summary>
        /// Cancels the delete through its process. The delete itself is committed before the
        /// cancellation check.
        /// </summary>
        public void DeleteAsyncCancel()
        {
            deleteProcess.Cancel();
        }
        #endregion

        #region Load

        /// <summary>
        /// Synchronous result for Load. The constructor gives errMsgs an empty list, so callers can
        /// enumerate it without a null check.
        /// </summary>
        public class LoadResult
        {
            public enum State
            {
                FAIL, SUCCESS
            }
            public State state { get; set; }
            public List<string> errMsgs { get; set; }
            public Exception ex { get; set; }
            public LoadResult()
            {
                errMsgs = new List<string>();
            }
        }

        /// <summary>
        /// Applies profile.Clone() rather than the list entry itself. Whenever the method returns,
        /// state is SUCCESS with no messages. An exception from Clone or ApplyProfile propagates to
        /// the caller instead.
        /// </summary>
        public LoadResult Load(AudioRoutingProfile_Online profile)
        {
            var loadResult = new LoadResult();

            audioRoutingManager.ApplyProfile(profile.Clone(), true);

            loadResult.state = LoadResult.State.SUCCESS;

            return loadResult;
        }

        /// <summary>
        /// The profiles getter never returns null, so the check always passes. Clear raises
        /// CollectionChanged on the calling thread.
        /// </summary>
        private void ClearProfiles()
        {
            if (profiles != null)
            {
                profiles.Clear();
            }
        }
        #endregion

        #region saveProcess

        /// <summary>
        /// Replacing the save process raises canDoAction as well.
        /// </summary>
        public SaveProcess saveProcess
        {
            get { return _saveProcess; }
            set
            {
                if (Equals(_saveProcess, value)) return;
                _saveProcess = value;
                OnPropertyChanged("canDoAction");
                OnPropertyChanged("saveProcess");
            }
        }
        SaveProcess _saveProcess;

        public class SaveProcess : TaskProcess<SaveResult>
        {
            /// <summary>
            /// Set just before each background save: ADD_NEW when the profile has no id, otherwise
            /// UPDATE.
            /// </summary>
            public SaveMode mode
            {
                get { return _mode; }
                set
                {
                    if (_mode == value) return;
                    _mode = value;
                    OnPropertyChanged("mode");
                }
            }
            SaveMode _mode;
        }

        public class SaveResult : TaskResult
        {
            /// <summary>
            /// Holds the database's save outcome, whose state decides whether Save commits or rolls
            /// back.
            /// </summary>
            public IrisDB.cPostGresDatabase.AudioRoutingProfiles_SaveProfileResult result
            {
                get { return _result; }
                set
                {
                    if (Equals(_result, value)) return;
                    _result = value;
                    OnPropertyChanged("result");
                }
            }
            IrisDB.cPostGresDatabase.AudioRoutingProfiles_SaveProfileResult _result;
        }

        /// <summary>
        /// The current routing is written into the caller's profile object on the calling thread,
        /// before the wrapper runs. The saved snapshot therefore reflects the routing at call time.
        /// </summary>
        public Task<SaveResult> SaveAsync(AudioRoutingProfile_Online profile)
        {
            //before save update current profile name
            profile.settings = audioRoutingManager.GetCurrentAudioRoutingSetting();

            return saveProcess.WrapperForAsyncTask(
                async (process, cancelToken) =>
                {
                    // Example: a new profile with a null id gives ADD_NEW; a profile loaded with
                    // id 7 gives UPDATE.
                    saveProcess.mode = profile.id == null? SaveMode.ADD_NEW: SaveMode.UPDATE;
                    var rs = await SaveAsync(cancelToken, profile).ConfigureAwait(false);
                    if (process.IsCallingCancelToken(cancelToken))
                    {
                        process.lastResult = rs;
                        switch (rs.status)
                        {
                            case TaskResult.Status.OK:
                                break;
                            case TaskResult.Status.NO_RESULT:
                                break;
                            case TaskResult.Status.CANCEL:
                                break;
                        }
                    }
                    return rs;
                });
        }

        private Task<SaveResult> SaveAsync(CancellationToken cancelToken, AudioRoutingProfile_Online profile)
        {
            return Task.Run(() => Save(cancelToken, profile));
        }

        /// <summary>
        /// Any state other than SUCCESS throws, which reaches the catch and rolls the transaction
        /// back. profile.id then takes whatever profileData.id holds after the call; for an update
        /// this is the id that was passed in. Only a profile that had no id is appended to the
        /// list, on the UI thread and before the commit.
        /// </summary>
        private SaveResult Save(CancellationToken cancelToken, AudioRoutingProfile_Online profile)
        {
            return TaskHelper.WrapperForTaskResult<SaveResult>(
                rs =>
                {
                    //no project selected dialog appears: stop
                    var apm = Singleton<AnnotationProjectManager>.Instance;
                    if (!isEnabled)
                    {
                        rs.status = TaskResult.Status.NO_RESULT;
                        return;
                    }

                    using (var db = apm.getDbNewInstance())
                    {
                        db.BeginTransaction();
                        try
                        {
                            var profileData = new IrisDB.cPostGresDatabase.AudioRoutingProfiles_Data
                            {
                                id = profile.id,
                                setting_json = profile.settings.Serialize(),
                                description = profile.description
                            };
                            // The save is scoped to the logged-in user's ID, the same ID used when
                            // loading and deleting.
                            var r = db.AudioRoutingProfiles_SaveProfile(apm.loggedInUser.ID, profileData);
                            rs.result = r;

                            if (rs.result.state != IrisDB.cPostGresDatabase.AudioRoutingProfiles_SaveProfileResult.State.SUCCESS)
                            {
                                throw new Exception();
                            }

                            //update profiles
                            bool oldProfileDataExists = profile.id != null;
                            profile.id = profileData.id;
                            if (!oldProfileDataExists)
                            {
                                var uiDispatcher = System.Windows.Application.Current.Dispatcher;
                                uiDispatcher.Invoke(() =>
                                {
                                    profiles.Add(profile);
                                });
                            }

                            db.Commit();
                        }
                        catch (Exception ex)
                        {
                            db.Rollback();
                            throw ex;
                        }
                        finally
                        {
                            db.CloseConnection();
                        }
                    }

                    cancelToken.ThrowIfCancellationRequested();

                    rs.status = TaskResult.Status.OK;
                });
        }

        /// <summary>
        /// Cancels the save through its process. The save itself is committed before the
        /// cancellation check.
        /// </summary>
        public void SaveAsyncCancel()
        {
            saveProcess.Cancel();
        }
        #endregion

    }

    #endregion


}
