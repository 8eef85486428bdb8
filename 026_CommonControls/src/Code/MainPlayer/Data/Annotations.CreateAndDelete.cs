/*
 * Creates, copies, reparents and deletes workspaces, folders and projects through the shared
 * cPostGresDatabase instance, and builds license strings from the licensing data held by
 * AXPlayerController. Most public methods first check loggedInUser, call one or more database
 * methods, set workspaceChangedMade or projectChangedMade on success, and return a result object
 * with a success flag and a localized error message. In most methods a failure does not propagate:
 * it is logged through cPostGresDatabase.LogError on the WPF dispatcher and CurrentConnectionOpen
 * is set false. Several paths replace currentProject with a new PersonalProjectDetails built from
 * the inserted row's proj_id and ts columns. CreateWorkspace puts the workspace insert and the
 * project insert in one transaction, so the project helpers it calls run with bUseTransaction
 * false.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Database;
using IrisLicenseGenerator;
using IXVELIO.DataTypeHandle;
using IXVELIO.Network;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Annotations : ObjectWithNotifyChanges
    {
#region Reparenting

        /// <summary>
        /// Moves every workspace in sourceWorkspaceIDs under targetFolderID with one database call
        /// that also receives the user's ID. Returns a ReparentResult whose success is true only
        /// when that call did not throw. On failure, errorMessage holds a localized string;
        /// database errors reuse the project-creation message.
        /// </summary>
        public ReparentResult ReparentWorkspaces(List<int> sourceWorkspaceIDs, int targetFolderID)
        {
            ReparentResult res = new ReparentResult();
            // Without a logged-in user no database call is made; the user's ID is needed as the
            // last argument below.
            if (loggedInUser == null)
            {
                res.errorMessage = resources.Strings.ProjectNotCreatedUserNotLoggedIn;
                res.success = false;
                return res;
            }

            cPostGresDatabase db = cPostGresDatabase.Instance();
            try
            {
                db.Workspace_ReparentWorkspaces(sourceWorkspaceIDs, targetFolderID, loggedInUser.ID);

                // The change flag is set only after the database call has returned without
                // throwing, so a failed reparent leaves it untouched.
                workspaceChangedMade = true;
                res.success = true;
            }
            catch (Npgsql.NpgsqlException ex)
            {
                // Dispatcher.Invoke blocks until LogError has run on the UI thread, and only then
                // does this method go on to fill in the result.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                // Every catch branch marks the connection as closed, whatever the exception type,
                // so later code sees the same state after any failure.
                CurrentConnectionOpen = false;
                // Npgsql errors get a fixed message with no detail, while the IOException and
                // general branches put ex.Message into the text through string.Format.
                res.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                res.success = false;
            }

            catch (IOException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                // The exception text becomes part of the message shown to the user, so its wording
                // depends on the exception thrown.
                res.errorMessage = string.Format(resources.Strings.AddWorkspaceException, ex.Message);
                res.success = false;
            }

            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                res.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                res.success = false;
            }

            catch (Exception ex)
            {
                // The general catch has to stay after the specific ones; C# rejects a catch for a
                // derived exception placed after a catch for its base type.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                res.errorMessage = string.Format(resources.Strings.AddWorkspaceException, ex.Message);
                res.success = false;
            }

            // Reached on both success and handled failure; callers must read res.success rather
            // than expect an exception.
            return res;
        }

#endregion Reparenting
  
        /// <summary>
        /// Copies the listed workspaces into targetFolderID. Login is checked first and the
        /// messages and error handling match ReparentWorkspaces, but the copy call itself is given
        /// no user ID.
        /// </summary>
        public CopyWorkspaceResult CopyWorkspaces(List<int> sourceWorkspaceIDs, int targetFolderID)
        {
            CopyWorkspaceResult res = new CopyWorkspaceResult();

            if(loggedInUser == null)
            {
                res.errorMessage = resources.Strings.ProjectNotCreatedUserNotLoggedIn;
                res.success = false;
                return res;
            }

            cPostGresDatabase db = cPostGresDatabase.Instance();
            try
            {
                // The user's ID is not passed here; the login check above only decides whether the
                // copy runs at all.
                db.Workspace_CopyWorkspaceToFolder(sourceWorkspaceIDs, targetFolderID);

                // Set only when the copy did not throw; any catch below leaves the flag as it was.
                workspaceChangedMade = true;
                res.success = true;
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                res.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                res.success = false;
            }

            catch (IOException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                res.errorMessage = string.Format(resources.Strings.AddWorkspaceException, ex.Message);
                res.success = false;
            }

            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                res.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                res.success = false;
            }

            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                res.errorMessage = string.Format(resources.Strings.AddWorkspaceException, ex.Message);
                res.success = false;
            }

            // success is true only when the copy call returned; every catch path sets it false.
            return res;
        }

#region Create Project/Workspace
        /// <summary>
        /// Creates a workspace and its first project from an asset package inside one database
        /// transaction and returns both new IDs. Names left null are derived from the asset file
        /// name. On success it updates currentWorkspace, makes the new project current and raises
        /// the created-workspace event. Any exception rolls the transaction back, logs the error
        /// and returns success false with IDs of -1.
        /// </summary>
        public CreateWorkspaceAndProjectResult CreateWorkspace(string sWorkspaceName, string sProjectName, AssetPackage assets,
            PersonalProjectDetails.PROJECT_STATUS status = PersonalProjectDetails.PROJECT_STATUS.QCPRO,
            bool bCheckProjectNameDoesNotExist = false)
        {
            CreateWorkspaceAndProjectResult res = new CreateWorkspaceAndProjectResult();
            if (loggedInUser == null)
            {
                res.errorMessage = resources.Strings.WorkspaceNotCreatedUserNotLoggedIn;
                res.success = false;
                return res;
            }

            // Both IDs start at -1, so a caller that reads them after a failed call sees -1 rather
            // than stale or default values.
            res.success = false;

            res.IDs = new WorkspaceAndProjectIDs();
            res.IDs.workspaceID = -1;
            res.IDs.projectID = -1;

            int iWorkspaceID = -1;


            cPostGresDatabase db = cPostGresDatabase.Instance();
            try
            {
                // A null asset package skips the transaction entirely; only the else branch runs
                // and reports the missing package.
                if (assets != null)
                {
                    // The transaction covers the workspace insert, the project insert and the
                    // asset save done inside CreateProjectInWorkspace, so an exception from any of
                    // them rolls all of them back in the catch blocks.
                    db.BeginTransaction();

                    string sAssetName = null;
                    string availableOpenFilePath = assets.availableOpenFilePath;
                    if (availableOpenFilePath != null)
                    {
                        // Trimming first removes surrounding spaces before the file name is taken,
                        // e.g. " C:\clips\a.mov " gives "a.mov". sAssetName stays null when the
                        // package has no open path.
                        sAssetName = Path.GetFileName(availableOpenFilePath.Trim());
                    }
                
                    // When no workspace name is given, the name comes from the asset's file name.
                    // The numeric suffix of the last returned name that ends in digits is taken,
                    // and one is added to it. For example, if the last name is "clip.mov7", 8 is
                    // appended to the asset name.
                    if (sWorkspaceName == null)
                    {
                        sWorkspaceName = sAssetName;

                        // Only the final row returned is examined below, so the order of rows from
                        // this query decides which numeric suffix is used.
                        DataTable dt = db.Workspace_GetWorkspaceNamesEndingInNumeric(sWorkspaceName);
                        if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                        {
                            string last = dt.Rows[dt.Rows.Count - 1]["name"].ToString();
                            if (last != null)
                            {
                                Match match = Regex.Match(last, @"\d+$");
                                if (match != null)
                                {
                                    int res1;
                                    // int.TryParse fails on a digit run too large for an int; in
                                    // that case the name stays as the bare asset name.
                                    if (int.TryParse(match.Value, out res1))
                                    {
                                        sWorkspaceName = sWorkspaceName + (res1 + 1);
                                    }
                                }
                                else
                                {
                                    sWorkspaceName += "1";
                                }
                            }
                        }
                    }

                    DataRow row = db.Workspace_CreateWorkspace(sWorkspaceName, loggedInUser.rights, -1, loggedInUser.ID, loggedInUser.GroupIDs, (int)status, false);
                    // A null row means the workspace insert produced nothing; the transaction is
                    // rolled back and the method returns before any project insert is attempted.
                    if (row == null)
                    {
                        db.Rollback();
                        CurrentConnectionOpen = false;
                        res.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                        res.success = false;
                        return res;
                    }

                    // ws_id from the returned row is the new workspace key; it is passed to the
                    // project insert and returned in res.IDs.
                    iWorkspaceID = System.Convert.ToInt32(row["ws_id"]);

                    // Now insert the project

                    if(sProjectName == null)
                    {
                        // The project name falls back to the asset file name, and to "New Project"
                        // when there is no asset name, e.g. a package without an open path.
                        string sDefaultProjectName = "New Project";
                        if (!sAssetName.IsNullOrEmpty())
                        {
                            sDefaultProjectName = sAssetName;
                        }
                        sProjectName = sDefaultProjectName;
                    }

                    // The status is passed on so the project gets the same status as the
                    // workspace. SetAsCurrentProject keeps its default of true, so the new project
                    // becomes current and the controller's current asset package is saved without
                    // opening another transaction.
                    int iProjectID = CreateProjectInWorkspace(iWorkspaceID, sProjectName, assets, (int)status);
                    // currentWorkspace is refreshed before Commit; if this throws, the catch below
                    // rolls back both inserts.
                    currentWorkspace = WorkspaceTree.GetWorkspaceDetails(iWorkspaceID, false);

                    // Only this Commit makes the workspace and project visible together; none of
                    // the earlier writes is committed on its own.
                    db.Commit();

                    res.IDs.workspaceID = iWorkspaceID;
                    res.IDs.projectID = iProjectID;
                    res.success = true;

                    // The created event fires only after a successful commit and carries both new
                    // IDs.
                    OnCreatedWorkspace(new CreatedWorkspaceArgsArgs() { workspaceID = iWorkspaceID, projectID = iProjectID});
                }
                else
                {
                    res.errorMessage = resources.Strings.AssetPackageNotSuppliedCreatingProject;
                    res.success = false;
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
                // Each catch rolls back before logging, so a workspace without its project is not
                // committed.
                db.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                res.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                res.success = false;

            }

            catch (System.IO.IOException ex)
            {
                db.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                res.errorMessage = string.Format(resources.Strings.AddWorkspaceException, ex.Message);
                res.success = false;
            }

            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                db.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                res.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                res.success = false;

            }

            catch (Exception ex)
            {
                db.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                res.errorMessage = string.Format(resources.Strings.AddWorkspaceException, ex.Message);
                res.success = false;
            }


            // success is true only on the path that reached Commit; every other path has set it
            // false.
            return res;
        }

#endregion CreateProject

#region Close/Delete Project/Workspace

#region Project

        /// <summary>
        /// Deletes one project inside a transaction. The delete is refused when the database
        /// reports the project as opened by another user, and the project is closed first if it is
        /// the current one. With no logged-in user nothing is done and res is returned as it was
        /// constructed.
        /// </summary>
        public DeleteProjectResult DeleteIAProject(int iProjectID)
        {
            DeleteProjectResult res = new DeleteProjectResult();

            cPostGresDatabase db = cPostGresDatabase.Instance();
            try
            {
                if (loggedInUser != null)
                {
                    db.BeginTransaction();

                    // The check receives the current user's ID, the project ID and
                    // iMinsAfterNoHearbeatTillProjectCanBeClosed; a true result rolls back the
                    // transaction opened above and returns the refusal message.
                    if (db.Projects_ProjectOpenedByAnotherUser(loggedInUser.ID, iProjectID, iMinsAfterNoHearbeatTillProjectCanBeClosed))
                    {
                        res.errorMessage = resources.Strings.CannotDeleteProject;
                        res.success = false;
                        db.Rollback();
                        return res;
                    }

                    // Closing happens before the row is deleted and inside the open transaction;
                    // if the close or the delete throws, the catch rolls both back.
                    if(currentProject != null && currentProject.ProjectID == iProjectID)
                    {
                        // call the core close project method
                        CloseIAProject();
                    }

                    db.Projects_DeleteProject(iProjectID);

                    db.Commit();

                    // projectChangedMade is set only after Commit, never on the refusal or failure
                    // paths.
                    projectChangedMade = true;
                    res.success = true;
                }

            }
            catch (Exception)
            {
                // This catch logs nothing and leaves CurrentConnectionOpen unchanged, unlike the
                // create methods; every exception gets the same fixed message.
                db.Rollback();
                res.errorMessage = resources.Strings.DBErrorOccuredDuringDeletingWorkspace;
                res.success = false;
            }

            return res;
        }

#endregion

#region Folder

        /// <summary>
        /// Deletes a folder with a single database call, without a login check or a transaction.
        /// Any exception is turned into a message that includes ex.Message, and nothing is logged.
        /// </summary>
        public DeleteFolderResult DeleteFolder(int iFolderID)
        {
            DeleteFolderResult res = new DeleteFolderResult();

            try
            {
                cPostGresDatabase db = cPostGresDatabase.Instance();
                db.Folders_DeleteFolder(iFolderID);
                // Folder changes are recorded through workspaceChangedMade, the same flag the
                // workspace operations use.
                workspaceChangedMade = true;
                res.success = true;
            }
            catch (Exception ex)
            {
                res.errorMessage = string.Format(resources.Strings.DeleteFolderException, ex.Message);
                res.success = false;
            }

            return res;
        }

#endregion Folder

#region Workspace

        /// <summary>
        /// Deletes a workspace unless the current project belongs to it; in that case it returns
        /// the refusal message and leaves the database untouched. A delete failure puts ex.Message
        /// into the error text.
        /// </summary>
        public DeleteWorkspaceResult DeleteIAWorkspace(int iWorkspaceID)
        {
            DeleteWorkspaceResult res = new DeleteWorkspaceResult();

            // Only the current project's WorkspaceID is checked; other projects in the workspace
            // do not block the delete here.
            if (currentProject != null && currentProject.WorkspaceID == iWorkspaceID)
            {
                res.errorMessage = resources.Strings.CantDeleteWorkspaceAssetPackageOpened;
                res.success = false;
            }
            else
            {
                try
                {
                    cPostGresDatabase db = cPostGresDatabase.Instance();
                    db.DeleteWorkspace(iWorkspaceID);
                    workspaceChangedMade = true;
                    res.success = true;
                }
                catch (Exception ex)
                {
                    res.errorMessage = string.Format(resources.Strings.DeleteProjectException, ex.Message);
                    res.success = false;
                }
            }

            // The deleted-workspace event is raised in every case, including the refusal and a
            // failed delete; handlers receive only the workspace ID, not the result.
            OnDeletedWorkspace(new DeletedWorkspaceArgsArgs() { workspaceID = iWorkspaceID });

            return res;
        }

#endregion Workspace

#endregion




        /// <summary>
        /// Builds currentProject from an inserted project row, saves the controller's current asset
        /// package into it when there is one, and clears all annotations. When the row's ts column
        /// is DBNull nothing at all happens: currentProject, the annotation IDs and the annotations
        /// stay as they were.
        /// </summary>
        private void CreateProjectFromDataRow(DataRow row, int iWorkspaceID, string sProjectName, int iStatus, bool bUseTransaction = true)
        {
            int iProjID = System.Convert.ToInt32(row["proj_id"]);
            object csts = row["ts"];
            if (csts != DBNull.Value)
            {
                DateTime ts = System.Convert.ToDateTime(csts);

                // ToLocalTime treats a value of Unspecified kind as UTC, so the display date is
                // the server time shifted into the machine's time zone.
                DateTime localTime = ts.ToLocalTime();

                // The display text is month-day-year followed by hours and minutes, with the local
                // time and no seconds.
                string time = localTime.ToString("HH:mm");
                string date = localTime.ToString("MM-dd-yyyy");
                string sDateCreated = date + " " + time;

                ObservableCollection<IrisUser> projectMembers = new ObservableCollection<IrisUser>();

                projectMembers.Add(loggedInUser);

                // DateCreatedFromServer keeps the original clock value and only relabels its kind
                // as UTC, while DateCreated holds the local display string built above.
                currentProject = new PersonalProjectDetails
                {
                    ProjectID = iProjID,
                    WorkspaceID = iWorkspaceID,
                    ProjectName = sProjectName,
                    OriginalAssets = "",
                    DateCreated = sDateCreated,
                    DateCreatedFromServer = DateTime.SpecifyKind(ts, DateTimeKind.Utc),
                    ProjectMembers = projectMembers,
                    status = (PersonalProjectDetails.PROJECT_STATUS)iStatus
                };
                // The player controller is fetched as a shared instance; its current asset
                // package, not any package passed to the caller, is what gets saved into the new
                // project.
                AXPlayerController controller = AXPlayerController.Instance(null, false, null);
                if (controller.currentAssetPackage != null)
                {
                    // bUseTransaction is forwarded so that a caller already inside a transaction,
                    // such as CreateWorkspace through CreateProjectInWorkspace, does not have a
                    // second one opened.
                    SaveAssetsPackageToProject(controller.currentAssetPackage, currentProject, bUseTransaction: bUseTransaction);
                    controller.AnnotationMode = false;
                    // Resetting both IDs to -1, together with turning annotation mode off, means
                    // no annotation from the previous project stays selected in the new one.
                    annotationID = -1;
                    dataDetectionID = -1;

                }
                ClearAllAnnotations();
            }
        }
        /// <summary>
        /// Inserts a project with the serialized asset package into a workspace and returns its
        /// proj_id, or -1 when no user is logged in. When SetAsCurrentProject is true the row is
        /// also turned into currentProject without a transaction of its own, which relies on the
        /// caller's transaction.
        /// </summary>
        public int CreateProjectInWorkspace(int iWorkspaceID, string sProjectName, AssetPackage assets, int iStatus = 1, bool SetAsCurrentProject = true)
        {
            if (loggedInUser != null)
            {
                cPostGresDatabase db = cPostGresDatabase.Instance();
                
                // With a null package sAssets is null here, where the other insert helpers in this
                // class pass an empty string.
                string sAssets = assets?.Serialize();

                bool bIsUNCPath = false;
                // The UNC flag is set only for a package that is not an image sequence and whose
                // first video's unc_path PathHelper reports as UNC; later videos are not checked.
                if (assets != null && !assets.isImageSequence && assets.videos != null && assets.videos.Count > 0 && PathHelper.PathIsUNC(assets.videos[0].unc_path))
                {
                    bIsUNCPath = true;
                }

                
                DataRow row = db.InsertProjectBasedOnAssetsIntoWorkspace(sAssets, sProjectName, iStatus, loggedInUser.ID, iWorkspaceID, bIsUNCPath, 2);

                if (SetAsCurrentProject)
                {
                    // bUseTransaction is false because this method is called inside
                    // CreateWorkspace's open transaction.
                    CreateProjectFromDataRow(row, iWorkspaceID, sProjectName, iStatus, bUseTransaction: false);
                }
                return System.Convert.ToInt32(row["proj_id"]);
            }

            return -1;
        }


        /// <summary>
        /// Inserts a project with an empty asset string and no workspace, passing -1 as the
        /// workspace ID, then makes it current. bUseTransaction keeps its default of true, so any
        /// asset save runs in its own transaction. Nothing happens when no user is logged in.
        /// </summary>
        public void CreateProject(string sProjectName, int iStatus = 1)
        {
            if(loggedInUser != null)
            {
                DataRow row = cPostGresDatabase.Instance().Projects_InsertProjectBasedOnAssets("", sProjectName, iStatus, loggedInUser.ID);
                CreateProjectFromDataRow(row, -1, sProjectName, iStatus);
            }
        }


        /// <summary>
        /// Inserts a folder under iParentFolderID and returns its new ID in the result, or -1 on
        /// failure. It has the same login check, logging and connection-state handling as the
        /// workspace methods, but with folder-specific messages.
        /// </summary>
        public CreateFolderResult CreateFolder(string sFolderName, int iParentFolderID)
        {
            CreateFolderResult res = new CreateFolderResult();
            if (loggedInUser == null)
            {
                res.errorMessage = resources.Strings.FolderNotCreatedUserNotLoggedIn;
                res.success = false;
                return res;
            }

            res.success = false;
            res.folderID = -1;

            try
            {
                cPostGresDatabase db = cPostGresDatabase.Instance();

                // The folder date is stored as UTC text with seconds, unlike project dates, which
                // are shown in local time without seconds. The ':' in a custom format is the
                // current culture's time separator, so the text can differ by locale.
                DateTime now = DateTime.Now.ToUniversalTime();
                string time = now.ToString("HH:mm:ss");
                string date = now.ToString("MM-dd-yyyy");
                string sDateCreated = date + " " + time;

                // The returned ID is stored in res only after the insert succeeds; a throw leaves
                // folderID at -1.
                int newFolderID = db.Workspace_InsertFolder(sFolderName, sDateCreated, iParentFolderID, loggedInUser.ID);

                res.folderID = newFolderID;

                workspaceChangedMade = true;

                res.success = true;
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                res.errorMessage = resources.Strings.DBErrorOccurredCreatingFolder;
                res.success = false;

            }

            catch (IOException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                res.errorMessage = string.Format(resources.Strings.AddFolderException, ex.Message);
                res.success = false;
            }

            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                res.errorMessage = resources.Strings.DBErrorOccurredCreatingFolder;
                res.success = false;

            }

            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                res.errorMessage = string.Format(resources.Strings.AddFolderException, ex.Message);
                res.success = false;
            }

            return res;
        }

        /// <summary>
        /// Records the new name on currentWorkspace and raises a "SaveAsWorkspace" property change
        /// for listeners to act on; no database call is made here. currentWorkspace must be set
        /// before this is called.
        /// </summary>
        public void SaveWorkspaceAs(int iWorkspaceID, string sName)
        {

            currentWorkspace.NewName = sName;
            currentWorkspace.OnPropertyChanged("SaveAsWorkspace");
        }
        /// <summary>
        /// Inserts a project with status 1 into a workspace and returns its ID, or -1 when no user
        /// is logged in, the insert returns no row, or anything throws. With bChangeProject true
        /// and a non-null ts, currentProject is replaced, with timecode-based annotation positions
        /// and the given package as its assets. Unlike CreateProjectFromDataRow, it saves no assets
        /// and clears no annotations.
        /// </summary>
        public int InsertProjectBasedOnAssetsIntoWorkspace(string sProjectName, AssetPackage assetPackage, int iWorkspaceID, bool bChangeProject = true)
        {
            try
            {
                if (loggedInUser != null)
                {
                    cPostGresDatabase db = cPostGresDatabase.Instance();

                    // An empty string, not null, is sent when no asset package is given.
                    string sAssets = "";

                    if (assetPackage != null)
                    {
                        sAssets = assetPackage.Serialize();
                    }

                    // No UNC check is done on this path; the flag passed to the insert stays
                    // false.
                    bool bIsUNCPath = false;

                    // just insert into the workspace -- created from the asset?
                    DataRow row = db.InsertProjectBasedOnAssetsIntoWorkspace(sAssets, sProjectName, 1, loggedInUser.ID, iWorkspaceID, bIsUNCPath, 2);
                   
                    if(row != null)
                    {
                        int iProjID = System.Convert.ToInt32(row["proj_id"]);
                        if (bChangeProject)
                        {
                            // When ts is DBNull the project is still inserted and its ID returned,
                            // but currentProject is left unchanged.
                            object csts = row["ts"];

                            if (csts != DBNull.Value)
                            {
                                DateTime ts = System.Convert.ToDateTime(csts);

                                DateTime localTime = ts.ToLocalTime();

                                string time = localTime.ToString("HH:mm");
                                string date = localTime.ToString("MM-dd-yyyy");
                                string sDateCreated = date + " " + time;

                                ObservableCollection<IrisUser> projectMembers = new ObservableCollection<IrisUser>();

                                projectMembers.Add(loggedInUser);

                                currentProject = new PersonalProjectDetails
                                {
                                    ProjectID = iProjID,
                                    WorkspaceID = iWorkspaceID,
                                    ProjectName = sProjectName,
                                    OriginalAssets = sAssets,
                                    DateCreated = sDateCreated,
                                    DateCreatedFromServer = DateTime.SpecifyKind(ts, DateTimeKind.Utc),
                                    ProjectMembers = projectMembers,
                                    annotationPositionReference = Annotations.AnnotationTimeReference.TIMECODE
                                };

                                currentProject.assets = assetPackage;
                            }
                        }
                        
                        return iProjID;

                    }

                   
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }

            catch (IOException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }

            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }

            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }

            // Reached when no user is logged in, when the insert returned no row, or after any
            // logged exception.
            return -1;
        }
        /// <summary>
        /// Inserts a project outside any workspace with status 1 and returns the raw row, or null
        /// when no user is logged in or the insert returned nothing.
        /// </summary>
        private DataRow CreateProjectFromAssetAsDataRow(string sProjectName, string sAssets)
        {
            if (loggedInUser != null)
            {
                DataRow row = cPostGresDatabase.Instance().Projects_InsertProjectBasedOnAssets(sAssets, sProjectName, 1, loggedInUser.ID);
                if (row != null)
                {
                    return row;
                }
            }

            return null;
        }
        /// <summary>
        /// Inserts a project from the package and returns its ID, or -1 when no row came back;
        /// unlike the other project creators it does not change currentProject.
        /// </summary>
        public int CreateProjectFromAsset(string sProjectName, AssetPackage assetPackage)
        {
            string sAssets = "";

            if (assetPackage != null)
            {
                sAssets = assetPackage.Serialize();
            }

            DataRow row = CreateProjectFromAssetAsDataRow(sProjectName, sAssets);
            if (row != null)
            {
                return System.Convert.ToInt32(row["proj_id"]);
            }
            
            return -1;
        }
        /// <summary>
        /// Inserts a project outside any workspace and makes it current with the given status and
        /// assets. It returns -1 when no user is logged in or no row came back. When ts is DBNull
        /// the row has still been inserted, but -1 is returned and currentProject is not replaced.
        /// WorkspaceID is not set on the new details object.
        /// </summary>
        public int SaveAsProjectBasedOnAssets(string sProjectName, AssetPackage assetPackage, int iStatus = 1)
        {
            if (loggedInUser != null)
            {
                string sAssets = "";

                if (assetPackage != null)
                {
                    sAssets = assetPackage.Serialize();
                }

                DataRow row = CreateProjectFromAssetAsDataRow(sProjectName, sAssets);
                if (row != null)
                {
                    int iProjID = System.Convert.ToInt32(row["proj_id"]);
                    object csts = row["ts"];
                    if (csts != DBNull.Value)
                    {
                        DateTime ts = System.Convert.ToDateTime(csts);

                        DateTime localTime = ts.ToLocalTime();

                        string time = localTime.ToString("HH:mm");
                        string date = localTime.ToString("MM-dd-yyyy");
                        string sDateCreated = date + " " + time;

                        ObservableCollection<IrisUser> projectMembers = new ObservableCollection<IrisUser>();

                        projectMembers.Add(loggedInUser);

                        currentProject = new PersonalProjectDetails
                        {
                            ProjectID = iProjID,
                            ProjectName = sProjectName,
                            OriginalAssets = sAssets,
                            DateCreated = sDateCreated,
                            DateCreatedFromServer = DateTime.SpecifyKind(ts, DateTimeKind.Utc),
                            ProjectMembers = projectMembers,
                            status = (PersonalProjectDetails.PROJECT_STATUS)iStatus
                        };

                        currentProject.assets = assetPackage;

                        return iProjID;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Renames only the in-memory current project; nothing is written until SaveCurrentProject
        /// runs. currentProject must be set.
        /// </summary>
        public void SetProjectName(string sName)
        {
            currentProject.ProjectName = sName;
        }


        /// <summary>
        /// Writes currentProject to the database with the literal 1 and returns true, or false
        /// after logging when anything throws. Every failure also marks the connection as closed.
        /// </summary>
        public bool SaveCurrentProject()
        {
            bool res = true;

            try
            {
                cPostGresDatabase.Instance().Projects_UpdateProject(currentProject, 1);
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;

                res = false;
            }

            catch (IOException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;

                res = false;
            }

            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;

                res = false;
            }

            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;

                res = false;
            }

            return res;
        }

        /// <summary>
        /// A static pass-through to the given database instance; it differs from
        /// UpdateUserCustomerID only in the database method it calls.
        /// </summary>
        public static void UpdateLoggedInUserCustomerID(cPostGresDatabase db, int iUserID, string sCustomerID, string sAppID)
        {
            db.Users_UpdateLoggedInUserCustomerID(iUserID, sCustomerID, sAppID);
        }

        /// <summary>
        /// Same arguments as UpdateLoggedInUserCustomerID, but it calls the database's per-user
        /// update instead.
        /// </summary>
        public static void UpdateUserCustomerID(cPostGresDatabase db, int iUserID, string sCustomerID, string sAppID)
        {
            db.Users_UpdateUserCustomerID(iUserID, sCustomerID, sAppID);
        }

        /// <summary>
        /// When the license manager reports a valid license, builds a new license string from the
        /// email and the controller's issue and expiry dates for use at the next login. It returns
        /// null when there is no valid license, no issue date, a non-permanent license without an
        /// expiry date, a date in the wrong format, or any other exception.
        /// </summary>
        public static string CreateServerLicenseFromHardwareLicense(string sEmail)
        {
            try
            {
                AXPlayerController axPlayerController = AXPlayerController.Instance(null, false, null);

                // Get the current license if one exists and check that the license is valid
                if (MainPlayer.Applications.LicenseMgr.Instance().HasValidLicense)
                {
                    string sLicStartDate = null;

                    // Get the license start date

                    sLicStartDate = axPlayerController.LicenseIssueDate;

                    if (!string.IsNullOrEmpty(sLicStartDate))
                    {
                        try
                        {
                            // ParseExact with the invariant culture accepts only text in exactly
                            // this layout; a mismatch throws, the inner catch swallows it, and the
                            // method returns null.
                            DateTime dtLicStartDate = DateTime.ParseExact(sLicStartDate, "ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture);

                            // A permanent license keeps DateTime.MaxValue as its end date; only
                            // non-permanent licenses read the expiry text.
                            DateTime dtLicExpDate = DateTime.MaxValue; // Default back to maxvalue if there is no expiry date (perpetual license)
                                                                       // Get the license expiry date
                            if (!(axPlayerController.LicenseIsPermanent))
                            {
                                string sLicExpDate = axPlayerController.LicenseExpiryDate;

                                if (!string.IsNullOrEmpty(sLicExpDate))
                                {
                                    dtLicExpDate = DateTime.ParseExact(sLicExpDate, "ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    return null; // No expiry date (permanent) and no expiry date - this is an error!
                                }
                            }

                            // Generate an encrypted license from the user's email and license dates - will be used to login successfully on network license server next restart

                            string sAutoLoginLicenseString = LicenseGenerator.GenerateLicense(sEmail, dtLicStartDate.ToUniversalTime(), dtLicExpDate.ToUniversalTime(), sLICGENKEY, Config.LicenseConfig.AppVersion);

                            return sAutoLoginLicenseString;
                        }
                        catch (Exception)
                        {
                            // Do nothing
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing
            }

            return null;
        }


        /// <summary>
        /// Decrypts and parses the hardware license and the auto-login license, picks the validity
        /// dates, and generates a new license for the email. It returns null on any exception,
        /// including a failed decrypt or parse.
        /// </summary>
        public static string GenerateLicenseFromEmail(string sEmail, string sAutoLoginLicenseString, string sHardwareLicense)
        {
            try
            {

                // Decrypt hardware licence to get details of available features (license type, number of annotations etc) - 
                LicenseDetails hardwareLicDetails = LicenseGenerator.ParseLicense(LicenseGenerator.DecryptTrialLicense(sHardwareLicense), sEmail, Config.LicenseConfig.AppVersion, Config.ProductInfo.LicAppTypeInString);

                // Decrypt auto login license to get the original license's validity period - 
                // all other details are from current hw license
                LicenseDetails softwareLicDetails = LicenseGenerator.ParseLicense(LicenseGenerator.DecryptTrialLicense(sAutoLoginLicenseString), Config.LicenseConfig.AppVersion, Config.ProductInfo.LicAppTypeInString);

                // Take the licence start/end date from the auto login license (not the network/HW license before 

                DateTime dtUTCLicStartDate = hardwareLicDetails.dtUTCStartDate;
                // The dates start as the hardware license's UTC start and end and are replaced
                // only in the cases checked below.
                DateTime dtUTCLicEndDate = hardwareLicDetails.dtUTCEndDate;

                string dateformat = "MM-dd-yyyy HH:mm";
                // Both comparison values are built by converting a DateTime extreme to UTC,
                // formatting it as "MM-dd-yyyy HH:mm" and parsing it back with the current
                // culture, which drops seconds and finer parts.
                DateTime maxDate = System.Convert.ToDateTime(DateTime.MinValue.ToUniversalTime().ToString(dateformat));
                DateTime minDate = System.Convert.ToDateTime(DateTime.MaxValue.ToUniversalTime().ToString(dateformat));

                // When the auto-login license could not be parsed into details, the hardware dates
                // are used unchanged.
                if (softwareLicDetails != null)
                {
                    // The auto-login dates are taken in three cases: the hardware end and start
                    // equal the values built from MaxValue and MinValue respectively, the hardware
                    // license has expired, or it has not yet started, as LicenseGenerator reports.
                    if ((dtUTCLicEndDate == minDate) && (dtUTCLicStartDate == maxDate))
                    {
                        dtUTCLicStartDate = softwareLicDetails.dtUTCStartDate;
                        dtUTCLicEndDate = softwareLicDetails.dtUTCEndDate;
                    }
                    else if (LicenseGenerator.LicenseExpired(hardwareLicDetails))
                    {
                        dtUTCLicStartDate = softwareLicDetails.dtUTCStartDate;
                        dtUTCLicEndDate = softwareLicDetails.dtUTCEndDate;
                    }
                    else if (!LicenseGenerator.LicenseStarted(hardwareLicDetails))
                    {
                        dtUTCLicStartDate = softwareLicDetails.dtUTCStartDate;
                        dtUTCLicEndDate = softwareLicDetails.dtUTCEndDate;
                    }
                }
                // Generate a new encrypted license based on updated available features from server and the license dates from the auto login license

                string sServerRespondLicense = LicenseGenerator.GenerateLicense(sEmail, dtUTCLicStartDate, dtUTCLicEndDate, sLICGENKEY, Config.LicenseConfig.AppVersion); // default to  license app type

                return sServerRespondLicense;
            }
            catch (Exception)
            {
                // Do nothing
            }
            return null;
        }

        /// <summary>
        /// True only when the saved settings have AutoLogin switched on and also hold a non-empty
        /// AutoLoginCustomerID; either one alone gives false.
        /// </summary>
        public bool AutoLoginEnabled()
        {
            AppSettings appSettings = AppSettingsManager.Instance.data;
            return appSettings.annotations.AutoLogin && !string.IsNullOrEmpty(appSettings.annotations.AutoLoginCustomerID);

        }


    }
}
