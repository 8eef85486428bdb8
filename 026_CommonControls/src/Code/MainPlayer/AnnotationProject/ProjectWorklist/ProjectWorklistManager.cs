/*
 * Keeps a group's worklist of annotation projects in step with a database, and shows or hides its
 * docking panel as the login state changes. Events from the annotation project manager (login
 * changes, the login dialog closing) and from the docking manager lead down one of two paths. When
 * the worklist cannot be loaded, the items are cleared, the panel is hidden and polling stops.
 * When it can, the items are loaded, the panel is shown and a background worker starts polling.
 * Each polling round reloads the items incrementally and then refreshes their extended details.
 * Items_ForGroup is the shared state that both the UI-thread path and the worker path read, edit
 * in place and replace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using IXVELIO.Object;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.AnnotationProject.ProjectWorklist.Data;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Database;
using IXVELIO.ProgramPattern;

namespace CommonControls.Code.MainPlayer.AnnotationProject.ProjectWorklist
{
    /// <summary>
    /// A class to managem IRIS Group Annotation Project's worklist
    /// </summary>
    public class ProjectWorklistManager : INotifyPropertyChanged
    {
        #region Class Helper

        /// <summary>
        /// Holds at most one BackgroundWorker at a time. Start stops any worker this helper already
        /// owns before it creates the next one.
        /// </summary>
        public class FetchChangesHelper
        {
            #region Public Enumerations

            /// <summary>
            /// Pause between polling rounds in milliseconds: 10000 ms is 10 seconds.
            /// </summary>
            public const Int32 IntervalInMilliseconds = 10000;

            #endregion


            #region Public Properties

            public AnnotationProjectManager apm { get; set; }
            public BackgroundWorker BW { get; set; }

            #endregion


            #region Constructors

            public FetchChangesHelper(AnnotationProjectManager inApm)
            {
                apm = inApm;
            }

            #endregion


            #region Public Methods

            /// <summary>
            /// Requests cancellation, then loops, calling DoEvents each pass, until the worker is
            /// no longer busy or 60 seconds have gone by. The reference is dropped in both cases,
            /// so after a timeout the worker may still be running.
            /// </summary>
            public void Stop()
            {
                if (BW != null)
                {
                    BW.CancelAsync();
                    var datetimeStart = DateTime.Now;
                    var taskWaittingTooLong = false;

                    while (BW.IsBusy && !taskWaittingTooLong)
                    {
                        Application.Current.DoEvents();
                        if (DateTime.Now.Subtract(datetimeStart).TotalSeconds > 60)
                        {
                            taskWaittingTooLong = true;
                        }
                    }
                    BW = null;
                }
            }

            public void Start(DoWorkEventHandler doWork)
            {
                Stop();

                var db = apm.getDbNewInstance();
                // This local shadows the BW property. Storing it in the property before starting
                // is what lets a later Stop find and cancel it.
                BackgroundWorker BW = new BackgroundWorker()
                {
                    WorkerSupportsCancellation = true,
                };

                this.BW = BW;

                // The handler receives this worker as its sender, which BW_FetchChanges_DoWork
                // needs in order to check CancellationPending.
                BW.DoWork += doWork;
                BW.RunWorkerAsync();
            }

            #endregion
        }

        #endregion


        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        #region Private Fields

        private AnnotationProjectManager apm;

        #endregion


        #region Public Properties

        /// <summary>
        /// The setter notifies only when a different collection reference is assigned. LoadItems
        /// replaces the whole collection, which raises the event. Edits in place, such as removals
        /// or assigning Data, do not raise it.
        /// </summary>
        public ObservableCollection<WorklistItem_ForGroup> Items_ForGroup
        {
            get => __Items_ForGroup;
            set
            {
                if (Object.Equals(__Items_ForGroup, value)) return;
                __Items_ForGroup = value;
                OnPropertyChanged(nameof(Items_ForGroup));
            }
        }
        private ObservableCollection<WorklistItem_ForGroup> __Items_ForGroup;

        #endregion


        #region Private Properties

        FetchChangesHelper HelperFetchChanges
        {
            get => __HelperFetchChanges;
            set
            {
                if (Object.Equals(__HelperFetchChanges, value)) return;
                __HelperFetchChanges = value;
                OnPropertyChanged(nameof(HelperFetchChanges));
            }
        }
        FetchChangesHelper __HelperFetchChanges;

        /// <summary>
        /// SchemaSupported is one of the three conditions of CanLoadWorkList, so changing it
        /// notifies CanLoadWorkList as well.
        /// </summary>
        bool SchemaSupported
        {
            get => __SchemaSupported;
            set
            {
                if (__SchemaSupported == value) return;
                __SchemaSupported = value;

                OnPropertyChanged(nameof(CanLoadWorkList));
                OnPropertyChanged(nameof(SchemaSupported));
            }
        }
        bool __SchemaSupported;

        /// <summary>
        /// All three conditions must hold. SchemaSupported starts false and is set only by
        /// CheckSchemaSupported after a login, so the worklist cannot load until that check
        /// succeeds.
        /// </summary>
        public bool CanLoadWorkList => apm.IsLogin && apm.loggedInUser.IsInGroup && SchemaSupported;

        #endregion


        #region Constructors

        /// <summary>
        /// Each handler is removed before it is added, so it is attached at most once to each
        /// source for this instance.
        /// </summary>
        public ProjectWorklistManager(AnnotationProjectManager in_apm)
        {
            this.apm = in_apm;

            this.apm.PropertyChanged -= this.Apm_PropertyChanged;
            this.apm.PropertyChanged += this.Apm_PropertyChanged;

            var axPlayerController = AXPlayerController.Instance();
            axPlayerController.PropertyChanged -= axPlayerController_PropertyChanged;
            axPlayerController.PropertyChanged += axPlayerController_PropertyChanged;
            axPlayerController.DockingManagerReady -= this.AxPlayerController_DockingManagerReady;
            axPlayerController.DockingManagerReady += this.AxPlayerController_DockingManagerReady;

            // Listens to its own events. A change to SchemaSupported therefore raises
            // CanLoadWorkList a second time.
            this.PropertyChanged -= this.ProjectWorklistManager_PropertyChanged;
            this.PropertyChanged += this.ProjectWorklistManager_PropertyChanged;
        }

        #endregion


        #region Private Methods

        void ProjectWorklistManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SchemaSupported))
            {
                OnPropertyChanged(nameof(CanLoadWorkList));
            }
        }

        /// <summary>
        /// Once the docking manager is ready, its Loaded and LayoutApplied events are hooked. The
        /// worklist panel is then hidden again after a layout is loaded or applied while the
        /// worklist cannot be loaded.
        /// </summary>
        private void AxPlayerController_DockingManagerReady(object sender, EventArgs e)
        {
            var mdm = MainDockingManager.Instance();

            mdm.dockingMgr.Loaded -= this.Mdm_Loaded;
            mdm.dockingMgr.Loaded += this.Mdm_Loaded;

            mdm.LayoutApplied -= this.Mdm_LayoutApplied;
            mdm.LayoutApplied += this.Mdm_LayoutApplied;
        }

        void Mdm_Loaded(object sender, RoutedEventArgs e)
        {
            this.DoActionWhenIsNotLogin();
        }

        void Mdm_LayoutApplied(object sender, EventArgs e)
        {
            this.DoActionWhenIsNotLogin();
        }

        /// <summary>
        /// A change to IsLogin re-runs the schema check and the hide path. The closing of the login
        /// dialog queues the load path on the dispatcher with BeginInvoke, so it runs after this
        /// handler returns.
        /// </summary>
        void Apm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.apm.IsLogin))
            {
                OnPropertyChanged(nameof(CanLoadWorkList));
                CheckSchemaSupported();
                DoActionWhenIsNotLogin();
            }
            else if (e.PropertyName == nameof(this.apm.IsLoginDialogClosed))
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.DoActionWhenLogin();
                }));
            }
        }

        private void axPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var axPlayerController = AXPlayerController.Instance();
        }

        /// <summary>
        /// Does nothing while logged out, which leaves the previous SchemaSupported value in place.
        /// If the query fails, the empty error callback also leaves it unchanged.
        /// </summary>
        void CheckSchemaSupported()
        {
            if (!apm.IsLogin)
            {
                return;
            }

            apm.DoAction(adb =>
            {
                SchemaSupported = adb.db.ProjectWorklist_ForGroup_SchemaSupported();
            }, ex =>
            {

            });
        }

        /// <summary>
        /// Acts only when CanLoadWorkList is false. Clearing the items also makes RefreshDetails
        /// cancel on its next check.
        /// </summary>
        void DoActionWhenIsNotLogin()
        {
            if (this.CanLoadWorkList)
            {
                return;
            }

            var mdm = MainDockingManager.Instance();

            this.Items_ForGroup = null;
            mdm.HidePanel(MainDockingManager.AppDockPanel.PanelID.ProjectWorklist);
            if (this.HelperFetchChanges != null)
            {
                this.HelperFetchChanges.Stop();
                this.HelperFetchChanges = null;
            }
        }

        /// <summary>
        /// Runs on the UI thread when reached through the dispatcher. The first load is
        /// synchronous, then the panel is shown, and only after that does polling begin on a new
        /// helper.
        /// </summary>
        void DoActionWhenLogin()
        {
            var mdm = MainDockingManager.Instance();
            if (!this.CanLoadWorkList)
            {
                this.DoActionWhenIsNotLogin();
                return;
            }
            
            this.LoadItems();
            mdm.ShowPanel(MainDockingManager.AppDockPanel.PanelID.ProjectWorklist);
            {
                var helper = new FetchChangesHelper(apm);
                this.HelperFetchChanges = helper;
                helper.Start(BW_FetchChanges_DoWork);
            }
        }

        #endregion


        #region Help Class Methods

        /// <summary>
        /// Each round checks for cancellation, opens a fresh database instance, loads the items,
        /// checks again, refreshes the details, and then sleeps. The using block disposes that
        /// instance at the end of each round. Cancellation is only noticed at these checks, so a
        /// Stop can wait through a full round plus the sleep.
        /// </summary>
        void BW_FetchChanges_DoWork(object sender, DoWorkEventArgs e)
        {
            var BW = sender as BackgroundWorker;

            if (BW == null)
            {
                return;
            }

            while (true)
            {
                if (BW.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                {
                    using (var db = apm.getDbNewInstance())
                    {
                        if (db != null)
                        {
                            this.LoadItems(db);

                            if (BW.CancellationPending)
                            {
                                e.Cancel = true;
                                break;
                            }

                            this.RefreshDetails(db);
                        }
                    }
                }

                // A 10-second sleep, well under the 60-second limit that Stop waits.
                Thread.Sleep(FetchChangesHelper.IntervalInMilliseconds);
            }
        }

        /// <summary>
        /// Replaces the ExtendedDetails of current items with JSON-cloned copies of the matching
        /// items returned for the user's groups. The cutoff is the newest Project.LastUpdatedAt
        /// among the current items. Returned items whose IDs are not in the list are ignored.
        /// </summary>
        void RefreshDetails(cPostGresDatabase db = null)
        {
            if (db == null)
            {
                // With no database passed in, it falls back to apm.dbAndIsLogin. If that is also
                // null, nothing happens.
                db = apm.dbAndIsLogin;
            }
            if (db == null)
            {
                return;
            }

            var axPlayerController = AXPlayerController.instance;
            Func<bool> cancelFunc = () =>
            {
                if (!this.CanLoadWorkList)
                {
                    return true;
                }

                if (this.Items_ForGroup.IsNullOrEmpty())
                {
                    return true;
                }

                return false;
            };

            // The cancel check rejects an empty or null list, so the Max call below never runs on
            // an empty sequence.
            if (cancelFunc())
            {
                return;
            }

            apm.DoAction(adb =>
            {
                var StatusDateTime_Latest = this.Items_ForGroup.Max(e => e.Data.ExtendedDetails.Project.LastUpdatedAt);

                if (cancelFunc())
                {
                    return;
                }

                // The ?. operator together with IsNullOrEmpty stops the query when there is no
                // user or the user has no groups.
                var groupIDs = apm.loggedInUser?.GroupIDs;
                if (groupIDs.IsNullOrEmpty())
                {
                    return;
                }
                var changes = db.ProjectWorklist_ForGroup_GetItems_ByGroupID_DetailsChanged(groupIDs, StatusDateTime_Latest);

                if (changes.Items.IsNullOrEmpty())
                {
                    return;
                }

                foreach (var item in this.Items_ForGroup)
                {
                    var changedItem = changes.Items.FirstOrDefault(ritem => ritem.ID == item.ID);
                    if (changedItem != null)
                    {
                        item.Data.ExtendedDetails = changedItem.Data.ExtendedDetails.CloneByJsonSerialization();
                    }
                }
            }, ex =>
            {
            }, db: db);
        }

        /// <summary>
        /// Merges the database result into the list. Items listed as deleted are removed. Existing
        /// items keep their object but get cloned Data. New items are appended. The result is
        /// re-sorted by ItemOrder into a new collection. The current project may be closed if it
        /// left the list, and the first item's project may be opened.
        /// </summary>
        void LoadItems(cPostGresDatabase db = null)
        {
            if (db == null)
            {
                db = apm.dbAndIsLogin;
            }
            if (db == null)
            {
                return;
            }

            var axPlayerController = AXPlayerController.instance;
            Func<bool> cancelFunc = () =>
            {
                // Loading also stops while the annotations are logging out, in addition to the
                // CanLoadWorkList check.
                if (axPlayerController.annotations.LoggingOut)
                {
                    return true;
                }

                if (!this.CanLoadWorkList)
                {
                    return true;
                }

                return false;
            };

            if (cancelFunc())
            {
                return;
            }

            apm.DoAction(adb =>
            {
                // Captured once, so the branch taken below reflects the list as it was at the
                // start of this call.
                var haveItem = !this.Items_ForGroup.IsNullOrEmpty();

                if (cancelFunc())
                {
                    return;
                }

                DateTime? LastUpdatedAt_Max = null;
                List<int> ItemIDs = null;

                if (cancelFunc())
                {
                    return;
                }

                if (haveItem)
                {
                    ItemIDs = new List<int>();
                    foreach (var item in this.Items_ForGroup)
                    {
                        // Finds the largest Data.LastUpdatedAt while collecting the IDs. For
                        // example, values 5, 9, 7 give 5, then 9, and 9 is kept because 7 <= 9.
                        if (LastUpdatedAt_Max != null && item.Data.LastUpdatedAt <= LastUpdatedAt_Max)
                        {
                        }
                        else
                        {
                            LastUpdatedAt_Max = item.Data.LastUpdatedAt;
                        }

                        ItemIDs.Add(item.ID);
                    }
                }

                if (cancelFunc())
                {
                    return;
                }

                var groupIDs = apm.loggedInUser?.GroupIDs;
                if (groupIDs.IsNullOrEmpty())
                {
                    return;
                }
                // With no current items, both the timestamp and the ID list are null and are
                // passed as null.
                var rs = db.ProjectWorklist_ForGroup_GetItems_ByGroupID(groupIDs, LastUpdatedAt_Max, ItemIDs);

                if (cancelFunc())
                {
                    return;
                }

                // When nothing was returned and nothing was deleted, the collection stays as it is
                // and no project is opened.
                if (rs.Items.IsNullOrEmpty() && rs.ItemIDsDeleted.IsNullOrEmpty())
                {
                    return;
                }

                var needCheck = false;
                IEnumerable<WorklistItem_ForGroup> Items;
                if (haveItem)
                {
                    this.Items_ForGroup.RemoveAll(l => rs.ItemIDsDeleted.Contains(l.ID));

                    var currentProject = apm.projectManager.currentProject;
                    if (currentProject != null)
                    {
                        // If no remaining item has the open project's ID, the project is closed on
                        // the UI thread. Invoke blocks until that finishes. needCheck is then set
                        // so that the first item's project can be opened below.
                        var projectClosed = !this.Items_ForGroup.Any(n => n.Data.ProjectID == currentProject.ProjectID);
                        if (projectClosed)
                        {
                            if (cancelFunc())
                            {
                                return;
                            }

                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                axPlayerController.annotations.CloseProject();
                            }));

                            needCheck = true;
                        }
                    }
                    else
                    {
                        // When no project is open, needCheck is set so that the first item's
                        // project can be opened.
                        needCheck = true;
                    }

                    var itemsToAdd = new List<WorklistItem_ForGroup>();
                    itemsToAdd.AddRange(rs.Items);
                    foreach (var item in this.Items_ForGroup)
                    {
                        // A returned item that matches an existing ID updates that row and is
                        // taken out of itemsToAdd. Only items with unseen IDs are left to append.
                        var changedItem = itemsToAdd.FirstOrDefault(ritem => ritem.ID == item.ID);
                        if (changedItem != null)
                        {
                            item.Data = changedItem.Data.CloneByJsonSerialization();

                            itemsToAdd.Remove(changedItem);
                        }
                    }

                    // Concat is lazy. It is only enumerated when the new collection is built
                    // below.
                    Items = this.Items_ForGroup.Concat(itemsToAdd);
                }
                else
                {
                    if (cancelFunc())
                    {
                        return;
                    }
                    Items = rs.Items;
                    needCheck = true;
                }

                // OrderBy is stable, so items with equal ItemOrder keep the order from the
                // concatenation. Assigning here raises the change notification from whichever
                // thread LoadItems is running on.
                this.Items_ForGroup = new ObservableCollection<WorklistItem_ForGroup>(Items.OrderBy(o => o.Data.ItemOrder));
                if (needCheck)
                {
                    if (cancelFunc())
                    {
                        return;
                    }

                    if (!this.Items_ForGroup.IsNullOrEmpty())
                    {
                        // The first project is opened automatically only with a valid license or
                        // the forceDemo argument.
                        if (LicenseMgr.Instance().HasValidLicense || InstanceManager.Instance.args.forceDemo)
                        {
                            var item = this.Items_ForGroup.First();

                            // Dispatched with Invoke because this code may be running on the
                            // polling worker's thread.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                apm.projectManager.OpenProjectByID_WithoutShowingModifyAssetDialog(item.Data.ProjectID);
                            }));
                        }
                    }
                }
            }, ex =>
            {
            }, db: db);
        }

        #endregion
    }
}
