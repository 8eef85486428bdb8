/*
 * Keeps the logged-in user's docking layouts in three observable lists, one per SaveType value, in
 * step with a database reached through the annotation project manager. When the manager reports a
 * login, a single-run background task reloads the lists by sorting each database row into the own
 * or group list, depending on whether its group IDs overlap the user's. The public actions add,
 * overwrite, delete, rename and import layouts inside the manager's transaction wrapper, and each
 * one changes the in-memory list only after its database call in the same action has returned.
 * When an update or rename reports that the row no longer exists, that entry is dropped from its
 * list before the exception is rethrown.
 */
using CommonControls.Code.API;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.ApplicationSettings.MainDockingManager;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.IrisUser;
using CommonControls.Code.MainPlayer.Database;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern.Tasks;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace CommonControls.Code.MainPlayer.AnnotationProject
{
    public class DockingLayoutManager : ObjectWithNotifyChanges
    {
        #region variables
        /// <summary>
        /// Supplies the logged-in user, the database instances and the transaction wrapper, so
        /// every load and action depends on it.
        /// </summary>
        AnnotationProjectManager apm;

        /// <summary>
        /// Selects which list and which database call an action uses. Most actions treat every
        /// value other than USER as a group layout.
        /// </summary>
        public enum SaveType
        {
            USER,
            GROUP,
            PUBLIC
        }
        #endregion

        #region Properties
        ObservableCollection<OnlineDockingLayoutData> _layouts;
        /// <summary>
        /// Each setter raises a change only for a new reference. LoadLayouts swaps in whole new
        /// collections, so bindings see a single replacement rather than one event per item.
        /// </summary>
        public ObservableCollection<OnlineDockingLayoutData> layouts { get { return _layouts; } set { if (object.Equals(_layouts, value)) return; _layouts = value; OnPropertyChanged("layouts"); } }
        ObservableCollection<OnlineDockingLayoutData> _group_layouts;
        public ObservableCollection<OnlineDockingLayoutData> group_layouts { get { return _group_layouts; } set { if (object.Equals(_group_layouts, value)) return; _group_layouts = value; OnPropertyChanged("group_layouts"); } }
        ObservableCollection<OnlineDockingLayoutData> _public_layouts;
        public ObservableCollection<OnlineDockingLayoutData> public_layouts { get { return _public_layouts; } set { if (object.Equals(_public_layouts, value)) return; _public_layouts = value; OnPropertyChanged("public_layouts"); } }
        #endregion

        #region Task Manager
        #region Load_Layouts
        public class LoadLayoutsTaskResult : TaskResult
        {
        }
        /// <summary>
        /// Pairs LoadLayoutsTask with its result callback inside the library's single-run task
        /// process.
        /// </summary>
        public class LoadLayoutsTaskProcess : TaskProcessWithSingleRun<LoadLayoutsTaskResult>
        {
            public LoadLayoutsTaskProcess(Func<CancellationToken, LoadLayoutsTaskResult> inAction, Action<LoadLayoutsTaskResult> inResultCallback) : base(inAction, inResultCallback)
            {

            }
        }
        LoadLayoutsTaskProcess _loadLayoutsTaskProcess;
        public LoadLayoutsTaskProcess loadLayoutsTaskProcess { get { return _loadLayoutsTaskProcess; } set { if (object.Equals(_loadLayoutsTaskProcess, value)) return; _loadLayoutsTaskProcess = value; OnPropertyChanged("loadLayoutsTaskProcess"); } }
        #endregion
        #endregion

        #region Constructors
        public DockingLayoutManager(AnnotationProjectManager in_apm)
        {
            apm = in_apm;

            layouts = new ObservableCollection<OnlineDockingLayoutData>();
            group_layouts = new ObservableCollection<OnlineDockingLayoutData>();
            public_layouts = new ObservableCollection<OnlineDockingLayoutData>();

            {
                // Removing before adding keeps the handler from being registered twice. The weak
                // event manager lets the project manager raise the event without holding this
                // object alive.
                WeakEventManager<AnnotationProjectManager, PropertyChangedEventArgs>.RemoveHandler(apm, "PropertyChanged", apm_PropertyChanged);
                WeakEventManager<AnnotationProjectManager, PropertyChangedEventArgs>.AddHandler(apm, "PropertyChanged", apm_PropertyChanged);
            }

            // Created after the three lists exist, so a login event that triggers a load always
            // has collections to replace.
            loadLayoutsTaskProcess = new LoadLayoutsTaskProcess(LoadLayoutsTask,
                                                                LoadLayoutsTaskResultHandle);
        }
        #endregion

        #region Task Manager Functions
        /// <summary>
        /// Reloads only when IsLogin changes and is now true. A logout leaves the current lists as
        /// they are.
        /// </summary>
        async void apm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsLogin")
            {
                if (apm.IsLogin)
                {
                    await loadLayoutsTaskProcess.RunActionTaskAsync();
                }
            }
        }

        #region Load_Layouts
        /// <summary>
        /// Runs LoadLayouts synchronously and checks cancellation only once it finishes, so a
        /// cancel request does not interrupt the database query. The status becomes Success only if
        /// neither the load nor the cancellation check threw.
        /// </summary>
        LoadLayoutsTaskResult LoadLayoutsTask(CancellationToken cancelToken)
        {
            return TaskHelper.WrapperForTaskResult<LoadLayoutsTaskResult>(rs =>
            {
                LoadLayouts();

                cancelToken.ThrowIfCancellationRequested();

                rs.status = TaskResult.Status.Success;

                return;
            });
        }
        /// <summary>
        /// The lists are already replaced inside LoadLayouts, so this callback does not need to
        /// touch them.
        /// </summary>
        void LoadLayoutsTaskResultHandle(LoadLayoutsTaskResult rs)
        {
            if (rs.status == TaskResult.Status.Success)
            {

            }
            else if (rs.status == TaskResult.Status.Cancel)
            {

            }
        }

        void LoadLayouts()
        {
            // With no user or no manager there is nothing to query, and the existing lists stay as
            // they are.
            if (apm?.loggedInUser is null)
            {
                return;
            }

            // These locals shadow the properties. They are filled first and assigned at the end,
            // so a failure partway through leaves the previous lists in place.
            var layouts = new ObservableCollection<OnlineDockingLayoutData>();
            var group_layouts = new ObservableCollection<OnlineDockingLayoutData>();
            var public_layouts = new ObservableCollection<OnlineDockingLayoutData>();

            var userID = apm.loggedInUser.ID;
            var groupIDs = apm.loggedInUser.GroupIDs;
            var groups = apm.loggedInUser.Groups;

            // Without any group IDs every row lands in the own list, and layout.groups is never
            // set.
            var hasGroupIDs = !groupIDs.IsNullOrEmpty();

            DataTable resultTable = null;
            try
            {
                using (var db = apm.getDbNewInstance())
                {
                    resultTable = db.DockingLayout_LoadLayouts(userID, groupIDs);

                    db.CloseConnection();
                }

                // The rows come back as filtered by the database call for this user ID and these
                // group IDs.
                foreach (DataRow row in resultTable.Rows)
                {
                    var layout = new OnlineDockingLayoutData()
                    {
                        id = Convert.ToInt32(row["id"]),
                        description = row["description"].ToString(),
                        data = MainDockingManager.DockingLayoutData.DeserializeData(row["layout_json"].ToString())
                    };

                    // Worked example: the user has groups {3, 7} and a row has group_ids {5, 7}.
                    // layout.groups becomes [5, 7], and 5 gets a null name because it is not among
                    // the user's Groups. The layout goes to group_layouts because 7 matches. A row
                    // with {5} alone still gets its groups set but lands in the own list.
                    var isGroupLayout = false;
                    if (hasGroupIDs)
                    {
                        if (row["group_ids"] != DBNull.Value)
                        {
                            // The column is read directly as an int array, so it must hold an
                            // integer array when it is not DBNull.
                            var gIDs = row.Field<int[]>("group_ids");
                            if (gIDs.IsNullOrEmpty() == false)
                            {
                                var lstGroup = new List<GroupData>();
                                foreach (var g_id in gIDs)
                                {
                                    var group_name = groups.FirstOrDefault(g => g.ID == g_id)?.Name;
                                    lstGroup.Add(new GroupData()
                                    {
                                        ID = g_id,
                                        Name = group_name
                                    });
                                    if (groupIDs.Contains(g_id))
                                    {
                                        isGroupLayout = true;
                                    }
                                }
                                layout.groups = lstGroup;
                            }
                        }
                    }
                    if (isGroupLayout)
                    {
                        group_layouts.Add(layout);
                    }
                    else
                    {
                        layouts.Add(layout);
                    }
                }

                // All three properties are replaced together only after every row has parsed, so
                // bindings never see a half-built set.
                this.layouts = layouts;
                this.group_layouts = group_layouts;
                this.public_layouts = public_layouts;
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
        #endregion

        #region Layout Actions
        /// <summary>
        /// Does nothing for a null layout or when apm.dbAndIsLogin is null. For non-USER types,
        /// layout.groups must be set because its IDs are passed to the save.
        /// </summary>
        public void AddNewLayout(OnlineDockingLayoutData layout, SaveType saveType)
        {
            if (layout == null) return;

            var db = apm.dbAndIsLogin;
            if (db is null)
            {
                return;
            }

            // The database calls go through db, fetched above, rather than the adb argument.
            // Rethrowing in onException keeps the in-memory list from being changed when the save
            // fails.
            apm.DoActionWithTransaction(adb =>
            {
                if (saveType == SaveType.USER)
                {
                    db.DockingLayout_SaveNew(layout, apm.loggedInUser.ID);
                    this.layouts.Add(layout);
                }
                else
                {
                    db.DockingLayout_SaveNew_InGroup(layout, apm.loggedInUser.ID, layout.groups.Select(g => g.ID).ToList());
                    this.group_layouts.Add(layout);
                }
            },
            faild: null,
            finallyCall: null,
            onCancel: null,
            onException: ex =>
            {
                throw ex;
            },
            close: null,
            usePopupMsgBox: true);
        }

        /// <summary>
        /// Only USER and GROUP have a list to clean up. A PUBLIC layout is left untouched.
        /// </summary>
        void RemoveNotExistLayout(OnlineDockingLayoutData layout, SaveType saveType)
        {
            if (saveType == SaveType.USER)
            {
                layouts.Remove(layout);
            }
            else if (saveType == SaveType.GROUP)
            {
                group_layouts.Remove(layout);
            }
        }
        /// <summary>
        /// Overwrites the chosen layout with the current docking arrangement. For GROUP it throws
        /// before any database work if the layout has no groups.
        /// </summary>
        public void SaveCurrentLayoutToSelectedLayout(OnlineDockingLayoutData layout, SaveType saveType)
        {
            if (layout == null) return;

            var db = apm.dbAndIsLogin;
            if (db is null)
            {
                return;
            }

            if (saveType == SaveType.GROUP)
            {
                if (layout.hasGroups == false)
                {
                    throw new Exception("Selected layout is not saved as group layout");
                }
            }

            if (layout.data == null)
            {
                layout.data = new MainDockingManager.DockingLayoutData.JsonData();
            }

            // The current docking state is serialized before the transaction starts, so the stored
            // XML is exactly what was on screen when the call was made.
            var dockingManager = MainDockingManager.Instance();
            // Kept so a failed update can restore the in-memory layout to what the database still
            // holds.
            string originalXml = layout.data.xml;
            string xml = dockingManager.GetSerializeXML();

            apm.DoActionWithTransaction(adb =>
            {
                layout.data.xml = xml;
                db.DockingLayout_UpdateLayout(layout);
            },
            faild: null,
            finallyCall: null,
            onCancel: null,
            onException: (ex) =>
            {
                // Restored first so the object matches the database even if it is then removed
                // from its list.
                layout.data.xml = originalXml;
                if (ex is cPostGresDatabase.DockingLayout_EntryDoesNotExistException exx)
                {
                    RemoveNotExistLayout(layout, saveType);
                }
                throw ex;
            },
            close: null,
            usePopupMsgBox: true);
        }

        /// <summary>
        /// Count() enumerates the sequence once just to reject an empty input. The same sequence is
        /// enumerated again by the delete call and by RemoveRange.
        /// </summary>
        public void Delete(IEnumerable<OnlineDockingLayoutData> layouts, SaveType saveType)
        {
            if (layouts == null || layouts.Count() <= 0) return;

            var db = apm.dbAndIsLogin;
            if (db is null)
            {
                return;
            }

            apm.DoActionWithTransaction(adb =>
            {
                db.DockingLayout_Delete(layouts);

                // The list is updated only if DockingLayout_Delete returned without throwing.
                // Non-USER types remove from group_layouts.
                if (saveType == SaveType.USER)
                {
                    this.layouts.RemoveRange(layouts);
                }
                else
                {
                    this.group_layouts.RemoveRange(layouts);
                }
            },
            faild: null,
            finallyCall: null,
            onCancel: null,
            onException: (ex) =>
            {
                throw ex;
            },
            close: null,
            usePopupMsgBox: true);
        }

        /// <summary>
        /// USER renames pass the user ID to the database, while group renames pass only the layout.
        /// </summary>
        public void Rename(OnlineDockingLayoutData layout, string newDescription, SaveType saveType)
        {
            if (layout == null) return;

            var db = apm.dbAndIsLogin;
            if (db is null)
            {
                return;
            }

            apm.DoActionWithTransaction(adb =>
            {
                if (saveType == SaveType.USER)
                {
                    db.DockingLayout_Rename(layout, newDescription, apm.loggedInUser.ID);
                }
                else
                {
                    db.DockingLayout_Rename_InGroup(layout, newDescription);
                }
                // The description changes only after the database rename succeeds, so a failure
                // leaves the old name showing.
                layout.description = newDescription;
            },
            faild: null,
            finallyCall: null,
            onCancel: null,
            onException: (ex) =>
            {
                if (ex is cPostGresDatabase.DockingLayout_EntryDoesNotExistException exx)
                {
                    RemoveNotExistLayout(layout, saveType);
                }
                throw ex;
            },
            close: null,
            usePopupMsgBox: true);
        }

        /// <summary>
        /// Inserts each layout, and when a description already exists it appends a counter until
        /// the insert is accepted. This changes the description on the passed object.
        /// </summary>
        public void Import(IEnumerable<OnlineDockingLayoutData> datas, SaveType saveType)
        {
            if (datas.IsNullOrEmpty()) return;

            var db = apm.dbAndIsLogin;
            if (db is null)
            {
                return;
            }

            var userID = apm.loggedInUser.ID;

            apm.DoActionWithTransaction(adb =>
            {
                foreach (var d in datas)
                {
                    // Worked example: importing "Main" when "Main" and "Main_1" already exist
                    // tries "Main", then "Main_1", then saves as "Main_2". The counter restarts at
                    // 1 for each item.
                    var isInserted = true;
                    var org_desc = d.description;
                    var counter = 1;
                    while (isInserted)
                    {
                        try
                        {
                            if (saveType == SaveType.USER)
                            {
                                db.DockingLayout_SaveNew(d, userID);
                            }
                            else
                            {
                                db.DockingLayout_SaveNew_InGroup(d, userID, d.groups.Select(g => g.ID).ToList());
                            }
                            isInserted = false;
                        }
                        catch (cPostGresDatabase.DockingLayout_SameDescriptionExistException ex)
                        {
                            d.description = $"{org_desc}_{counter++}";
                        }
                    }

                    // Each layout is added to its list as soon as its own insert succeeds, before
                    // the next item is tried.
                    if (saveType == SaveType.USER)
                    {
                        this.layouts.Add(d);
                    }
                    else
                    {
                        this.group_layouts.Add(d);
                    }
                }
            },
            faild: null,
            finallyCall: null,
            onCancel: null,
            onException: (ex) =>
            {
                throw ex;
            },
            close: null,
            usePopupMsgBox: true);
        }
        #endregion
    }
}
