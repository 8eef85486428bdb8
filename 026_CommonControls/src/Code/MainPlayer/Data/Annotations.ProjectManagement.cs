/*
 * Loads projects from the PostgreSQL database into PersonalProjectDetails objects, turns a rights
 * integer into per-permission flags, and creates, copies, reparents or deletes workspaces,
 * projects and folders for the logged-in user. These methods are one part of the partial
 * Annotations class and share its state: loggedInUser, currentWorkspace, CurrentConnectionOpen,
 * workspaceChangedMade and the data detection fields. GetProjectByID opens a transaction on the
 * shared cPostGresDatabase instance, picks the matching row through GetProjectFromDataTable, then
 * adds custom metadata and, if asked, annotations. The methods with try blocks do not rethrow:
 * they log the exception on the UI dispatcher, set CurrentConnectionOpen to false and report
 * failure through their return value. Rights flow from GetProjectRights or GetWorkspaceRights
 * through GetRights to GetRightsInfo.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Layout;
using CommonControls.Controls.MainPlayer;
using CommonControls.Controls.MainPlayer.Dialog;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using static CommonControls.Code.MainPlayer.Data.AnnotationsXML;
using IrisDB;
using IrisDB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;
using CommonControls.Code.MainPlayer.Database;
using cPostGresDatabase = CommonControls.Code.MainPlayer.Database.cPostGresDatabase;
using System.Data;
using System.Windows;
using Npgsql;
using DatabaseCOM;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Annotations : IXVELIO.Object.ObjectWithNotifyChanges
    {
        #region Project management

        /// <summary>
        /// Reads the project's data_detection_list value through Projects_GetDataDetectionsList and
        /// parses that JSON with GetDataDetectionFromJSON. A DBNull column becomes an empty string
        /// through ToString, so both a missing and an empty list return null. Unlike
        /// GetProjectByID, this method opens no transaction and catches nothing, so database errors
        /// reach the caller.
        /// </summary>
        public DataDetectionTypes GetProjectDataDetections(int iProjectID, cPostGresDatabase db)
        {
            string sDataDetectionsList = db.Projects_GetDataDetectionsList(iProjectID)["data_detection_list"].ToString();
            if (!String.IsNullOrEmpty(sDataDetectionsList))
            {
                return GetDataDetectionFromJSON(sDataDetectionsList).dataDetectionTypes;
            }
            return null;
        }

        /// <summary>
        /// Builds one PersonalProjectDetails from the rows of Project_GetProjectDetails, where each
        /// row pairs the project with one member (member_id) and that member's comma-separated
        /// groups. The row is chosen in this order: the last row whose member_id is the logged-in
        /// user's ID, then the last row whose groups share an ID with the user's groups. With
        /// bOverrideUserCheck the first row is used. Returns null for a null or empty table, when
        /// no row matches, or when creation_date is DBNull.
        /// </summary>
        private PersonalProjectDetails GetProjectFromDataTable(System.Data.DataTable dataProjects, int iProjectID, bool bOverrideUserCheck=false)
        {
            PersonalProjectDetails curProject = null;

            if (dataProjects != null && dataProjects.Rows.Count > 0)
            {
                // The logged-in user and their groups are read through the controller singleton's
                // annotations object, not through this instance's fields.
                AXPlayerController pc = AXPlayerController.Instance();
                ObservableCollection<IrisUser> collMemberUsers = null;
                // iIdx holds the row matched by user ID and iGroupIdx the row matched by group.
                // Each stays null when nothing matches.
                int? iIdx = null;
                int? iGroupIdx = null;
                // With the override flag the first row is taken and neither members nor groups are
                // examined.
                if (bOverrideUserCheck && dataProjects.Rows.Count > 0)
                {
                    iIdx = 0;
                }
                else
                {
                    // The loop never breaks, so later matches overwrite earlier ones. With user
                    // rows at 1 and 3, iIdx ends as 3.
                    for (int i=0; i < dataProjects.Rows.Count; i++)
                    {
                        DataRow drProject = dataProjects.Rows[i];
                        int iMemberUserID = Convert.ToInt32(drProject["member_id"]);
                        string sGroups = null;
                        // Group matching runs only when the row has a groups value and the
                        // logged-in user has a Groups collection. For example, groups "3,7" with
                        // the user in group 7 sets iGroupIdx to this row's index.
                        if (drProject["groups"] != DBNull.Value)
                        {
                            if (pc.annotations.loggedInUser.Groups != null)
                            {
                                sGroups = drProject["groups"].ToString();
                                if (sGroups != null)
                                {
                                    // Each piece is compared as a string with group.ID.ToString()
                                    // and is not trimmed, so a piece " 7" does not match the ID 7.
                                    string[] sGroupIDs = sGroups.Split(',');
                                    for (int j = 0; j < sGroupIDs.Length; j++)
                                    {
                                        string sGroupID = sGroupIDs[j];
                                        foreach (Group group in pc.annotations.loggedInUser.Groups)
                                        {
                                            if (sGroupID == group.ID.ToString())
                                            {
                                                iGroupIdx = i;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // store the correct index for this user/project/data
                        if (iMemberUserID == pc.annotations.loggedInUser.ID || bOverrideUserCheck)
                        {
                            iIdx = i;
                        }
                    }
                }

                // A row matched by user ID wins over a row matched by group. In C#, comparing a
                // null int? with >= 0 gives false, so a missing index falls through. Example: user
                // row 2 and group row 0 give 2; no user row and group row 1 give 1; neither leaves
                // iFinalIdx null, and the method returns null.
                int? iFinalIdx = null;
                if (iIdx >= 0)
                {
                    iFinalIdx = iIdx;
                }
                else if (iGroupIdx >= 0)
                {
                    iFinalIdx = iGroupIdx;
                }

                // time to grab the correct data
                if (iFinalIdx >= 0)
                {
                    // member_id and workspace_id go through Convert.ToInt32, which throws on
                    // DBNull. GetProjectByID catches that and rolls back.
                    DataRow drProject = dataProjects.Rows[(int)iFinalIdx];
                    int iMemberUserID = Convert.ToInt32(drProject["member_id"]);
                    int iWorkspaceId = Convert.ToInt32(drProject["workspace_id"]);
                    AssetPackage assets = null;
                    // asset_settings holds the project's own asset package JSON. If it is DBNull
                    // or does not deserialize, the package is rebuilt from original_assets. That
                    // second Deserialize has no try block, so its exception reaches the caller.
                    if (drProject["asset_settings"] != DBNull.Value)
                    {
                        try
                        {
                            assets = AssetPackage.Deserialize(drProject["asset_settings"].ToString());
                        }
                        catch
                        {
                            assets = null;
                        }
                    }
                    if (assets == null)
                    {
                        assets = AssetPackage.Deserialize(drProject["original_assets"].ToString());
                    }

                    // All other values
                    
                    string sProjectName = drProject["name"].ToString().Trim();
                    // Trim runs before this check, so a name made only of spaces also becomes
                    // "<Unnamed>".
                    if (sProjectName.Length == 0)
                    {
                        sProjectName = "<Unnamed>";
                    }
                    string sCreator = drProject["login"].ToString().Trim();
                    
                    // creation_date also decides whether the project is built at all. When it is
                    // DBNull, curProject stays null and the method returns null, even though a row
                    // was matched.
                    object oCreated = drProject["creation_date"];
                    string sDate = "";
                    string sTime = "";

                    if (oCreated != DBNull.Value)
                    {
                        // ToLocalTime treats a Utc or Unspecified value as UTC and converts it,
                        // then the display text is built as "MM-dd-yyyy HH:mm" from the local
                        // value. DateCreatedFromServer keeps the unconverted value; SpecifyKind
                        // only relabels it as Utc and does not shift the clock time.
                        DateTime dtCreated = Convert.ToDateTime(oCreated);
                        DateTime dtLocalDateTime = dtCreated.ToLocalTime();
                        sTime = dtLocalDateTime.ToString("HH:mm");
                        sDate = dtLocalDateTime.ToString("MM-dd-yyyy");
                        // environmentprofile_preset_id is optional, and a DBNull value leaves the
                        // preset null.
                        int? iEnvironmentProfilePresetId = null;
                        if (drProject["environmentprofile_preset_id"] != DBNull.Value)
                        {
                            iEnvironmentProfilePresetId = Convert.ToInt32(drProject["environmentprofile_preset_id"]);
                        }

                        // annotation_position_reference goes through Convert.ToInt16 and is cast
                        // to AnnotationTimeReference, and addedpredefinedannotations goes through
                        // Convert.ToBoolean. Both throw on DBNull, so these columns must be filled
                        // for a row to load.
                        curProject = new PersonalProjectDetails() 
                        { 
                            ProjectID = iProjectID, 
                            ProjectName = sProjectName, 
                            Creator = sCreator, 
                            OriginalAssets = drProject["original_assets"].ToString(), 
                            DateCreated = sDate + " " + sTime, 
                            DateCreatedFromServer = DateTime.SpecifyKind(dtCreated, DateTimeKind.Utc), 
                            ProjectMembers = collMemberUsers, 
                            assets = assets, 
                            WorkspaceID = iWorkspaceId, 
                            annotationPositionReference = (AnnotationTimeReference)Convert.ToInt16(drProject["annotation_position_reference"]),
                            environmentProfilePresetId = iEnvironmentProfilePresetId,
                            AddedPredefinedAnnotations = Convert.ToBoolean(drProject["addedpredefinedannotations"])
                        };

                        // A non-empty detection list also rewrites this instance's
                        // dataDetectionTypes and groupedDataDetectionsTypes fields. Loading a
                        // project therefore changes shared state, not just the returned object.
                        string dataDetections = drProject["data_detection_list"].ToString();
                        if (!String.IsNullOrEmpty(dataDetections))
                        {
                            Annotation.DataDetection dataDetection = GetDataDetectionFromJSON(dataDetections);

                            // backwards compatibility
                            if (dataDetection == null)
                            {
                                // A null parse result or a null list is replaced with an empty
                                // one, so the code below can assign into it.
                                dataDetection = new Annotation.DataDetection();
                            }
                            if (dataDetection.DataDetectionList == null)
                            {
                                dataDetection.DataDetectionList = new List<string>();
                            }


                            if (dataDetection.dataDetectionTypes != null)
                            {
                                // ExtractIndividualSegmentTypes produces the string list kept both
                                // in the instance field and on the parsed object's
                                // DataDetectionList. SetAsCollection builds the grouped form from
                                // the same types. When dataDetectionTypes is null, both instance
                                // fields keep their previous values.
                                dataDetectionTypes = ExtractIndividualSegmentTypes(dataDetection.dataDetectionTypes);
                                dataDetection.DataDetectionList = dataDetectionTypes;
                                groupedDataDetectionsTypes = DataDetectionTypes.SetAsCollection(dataDetection.dataDetectionTypes);
                            }
                        }
                    }

                    // add user ID as member of this project
                    if (collMemberUsers != null)
                    {
                        DateTime startDate = IrisDB.cPostGresDatabase.GetStartDate(drProject["start_date"]);
                        DateTime endDate = IrisDB.cPostGresDatabase.GetEndDate(drProject["end_date"]);
                        if (startDate != DateTime.MinValue) { startDate = startDate.ToLocalTime(); }
                        if (endDate != DateTime.MinValue) { endDate = endDate.ToLocalTime(); }
                        IrisUser member = new IrisUser()
                        {
                            ID = iMemberUserID,
                            userName = drProject["login"].ToString(),
                            rights = Convert.ToInt32(drProject["user_rights"]),
                            currentProjectStartDate = startDate,
                            currentProjectEndDate = endDate
                        };
                        collMemberUsers.Add(member);
                    }
                }
            }
            return curProject;
        }

        /// <summary>
        /// Static, so it works with whatever connection the caller passes, including
        /// GetProjectByID's open transaction. lastUpdatedTime is handed to
        /// Projects_GetCustomMetadata unchanged. Returns an empty list, never null, when the table
        /// is null or has no rows. Each row becomes one ProjectCustomMetadata, in row order.
        /// </summary>
        public static List<BaseNode.ProjectCustomMetadata> GetCustomMetadata(cPostGresDatabase db, int iProjectID, DateTime lastUpdatedTime)
        {
            List<BaseNode.ProjectCustomMetadata> lCustomData = new List<BaseNode.ProjectCustomMetadata>();
            System.Data.DataTable customData = db.Projects_GetCustomMetadata(iProjectID, lastUpdatedTime);
            if (customData != null)
            {
                for (int i = 0; i < customData.Rows.Count; i++)
                {
                    DataRow drCustomData = customData.Rows[i];
                    // id and custom_column_id throw on DBNull through Convert.ToInt32. value and
                    // header become empty strings through ToString.
                    int iCustomMetadataID = Convert.ToInt32(drCustomData["id"]);
                    int iCustomMetadataColumnID = Convert.ToInt32(drCustomData["custom_column_id"]);
                    string sValue = drCustomData["value"].ToString();
                    string sHeader = drCustomData["header"].ToString();
                    object oUpdated = drCustomData["updated_time"];
                    if (oUpdated != DBNull.Value)
                    {
                        DateTime dtUpdated = Convert.ToDateTime(oUpdated);
                        DateTime dtUpdatedLocal = dtUpdated.ToLocalTime();
                    }
                    BaseNode.ProjectCustomMetadata cmetadata = new BaseNode.ProjectCustomMetadata()
                    {
                        ID = iCustomMetadataID,
                        CustomColumnID = iCustomMetadataColumnID,
                        CustomColumnHeader = sHeader,
                        MetadataValue = sValue
                    };
                    lCustomData.Add(cmetadata);
                }
            }

            return lCustomData;
        }

        /// <summary>
        /// Loads one project, its custom metadata and, when bGetAnnotations is set, its annotations
        /// and data detections, all in one transaction on the shared database instance.
        /// bOverrideUserCheck is passed to GetProjectFromDataTable to take the first row whatever
        /// its member. An exception stops the work at that step, and curProject is returned as far
        /// as it was filled, so a caller can get a project without metadata or annotations. The
        /// result is null when no row matched or when the failure came before the project was
        /// built.
        /// </summary>
        public PersonalProjectDetails GetProjectByID(int iProjectID, bool bGetAnnotations = false, bool bOverrideUserCheck = false)
        {
            PersonalProjectDetails curProject = null;

            cPostGresDatabase db = cPostGresDatabase.Instance();
            try
            {

                // The transaction starts before any read, so every read below shares it and the
                // Commit or Rollback below has one to end.
                db.BeginTransaction();

                System.Data.DataTable dataProjects = db.Project_GetProjectDetails(iProjectID);
                curProject = GetProjectFromDataTable(dataProjects, iProjectID, bOverrideUserCheck);

                // DateTime.MinValue, the lowest DateTime value, is passed as the time argument of
                // GetCustomMetadata.
                DateTime mostRecentCustomMetadataUpdate = DateTime.MinValue;
                if (curProject != null)
                {
                    curProject.customMetadata = GetCustomMetadata(db, iProjectID, mostRecentCustomMetadataUpdate);
                }


                if (bGetAnnotations && curProject != null)
                {
                    int iLat = 0;
                    int iLng = 0;
                    int iYaw = 0;
                    int iPitch = 0;

                    // Annotations are read for this instance's loggedInUser through the same db
                    // object, so they are part of the open transaction. A null loggedInUser throws
                    // here and ends in the generic catch.
                    ObservableCollection<Annotation> annotations = GetAnnotationsFromDatabase(iProjectID, loggedInUser.ID, db, iLat, iLng, iYaw, iPitch);
                    curProject.annotations = annotations;

                    if (annotations != null)
                    {
                        // Only annotations of type DATA_DETECTION are converted. A null annotation
                        // collection sets dataDetections to null explicitly.
                        curProject.dataDetections = ConvertAnnotationsToDataDetections(annotations.Where(x => x.type == Annotation.ANNOTATION_TYPE.DATA_DETECTION));
                    }
                    else
                    {
                        curProject.dataDetections = null;
                    }

                }

                // Commit is reached only when every read above succeeded.
                db.Commit();
            }
            catch (Npgsql.NpgsqlException ex)
            {
                // The four catch blocks act the same way: roll back, log through
                // cPostGresDatabase.LogError on the UI dispatcher, and set CurrentConnectionOpen
                // to false. Dispatcher.Invoke blocks until the UI thread has run the logger.
                // Called from the UI thread, it runs the logger directly.
                db.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            catch (System.IO.IOException ex)
            {
                db.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                db.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                db.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }


            return curProject;
        }

        /// <summary>
        /// The method is static, so LastActivityTimeStamp is shared by every instance. DateTime.Now
        /// is local time, so any comparison with this stamp has to use local time as well.
        /// </summary>
        public static void ResetLastActivityTimeStamp()
        {
            LastActivityTimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Passes the TEMPORARY status and the user's ID to DeleteWorkspace. A null user does
        /// nothing. There is no try block, so database errors reach the caller.
        /// </summary>
        public void ClearOldTempProject(IrisUser user)
        {
            if (user != null)
            {
                cPostGresDatabase db = cPostGresDatabase.Instance();
                db.DeleteWorkspace((int)PersonalProjectDetails.PROJECT_STATUS.TEMPORARY, user.ID);
            }
        }

        /// <summary>
        /// Creates a TEMPORARY-status workspace named "New Project" from the given assets, with no
        /// project name, through the same CreateWorkspace used for IA workspaces.
        /// </summary>
        public void CreateTempProject(IrisUser user, AssetPackage assets)
        {
            CreateWorkspaceAndProjectResult res = CreateWorkspace("New Project", null, assets, PersonalProjectDetails.PROJECT_STATUS.TEMPORARY);
            int iTempWorkspaceID = res.IDs.workspaceID;
        }

        /// <summary>
        /// Returns what the database reports about a workspace with this name. Any exception is
        /// logged, marks the connection closed and gives false, so false means either that the name
        /// is free or that the lookup failed.
        /// </summary>
        public bool WorkspaceNameExists(string sWorkspaceName)
        {
            try
            {
                cPostGresDatabase db = cPostGresDatabase.Instance();
                return db.Workspaces_WorkspaceNameExists(sWorkspaceName);
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            catch (System.IO.IOException ex)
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
            return false;
        }

        /// <summary>
        /// Deletes, in one call, the user's workspaces whose status is IA or TEMPORARY. There is no
        /// transaction or rollback here, and errors are logged and swallowed, so the caller gets no
        /// sign of failure.
        /// </summary>
        public void DeleteIAWorkspacesByUser(int iUserID)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            try
            {
                List<int> iStatuses = new List<int>() { (int)PersonalProjectDetails.PROJECT_STATUS.IA, (int)PersonalProjectDetails.PROJECT_STATUS.TEMPORARY };
                db.Workspace_DeleteIAWorkspacesByUserID(iUserID, iStatuses);
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            catch (System.IO.IOException ex)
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
        }

        /// <summary>
        /// Turns the integer rights value into one boolean per permission by passing the same value
        /// to each matching CreateUser.Can... check. A new permission needs a property on Rights, a
        /// line here, a copy in GetRights and an explicit false in both null-user branches below.
        /// </summary>
        public static Rights GetRightsInfo(int iRights)
        {
            return new Rights()
            {
                ManageProjectUsersAndGroups = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanManageUsers(iRights),
                CreateProjects = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanCreateProjects(iRights),
                MessageBoard = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanUseMessageBoard(iRights),
                AnnotationMessages = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanUseAnnotationMessages(iRights),
                AnnotationDrawings = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanUseAnnotationDrawings(iRights),
                DeleteMessages = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanDeleteMessages(iRights),
                AddAttachments = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanAddAttachments(iRights),
                ImportSegmentData = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanImportSegmentData(iRights),
                EditProjects = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanEditProjects(iRights),
                DeleteProjects = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanDeleteProjects(iRights),
                RenameProjects = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanRenameProjects(iRights),
                SetQCResult = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanSetQCResult(iRights),
                EditImageOrTextOverlay = CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanEditImageOrTextOverlay(iRights)
            };
        }

        /// <summary>
        /// Copies each flag from Rights into a ProjectRightsResults and sets success to true. This
        /// method itself never reports failure.
        /// </summary>
        public ProjectRightsResults GetRights(int iRights)
        {
            ProjectRightsResults rightsResults = new ProjectRightsResults();
            Rights rights = GetRightsInfo(iRights);

            rightsResults.ManageProjectUsersAndGroups = rights.ManageProjectUsersAndGroups;
            rightsResults.CreateProjects = rights.CreateProjects;
            rightsResults.MessageBoard = rights.MessageBoard;
            rightsResults.AnnotationMessages = rights.AnnotationMessages;
            rightsResults.AnnotationDrawings = rights.AnnotationDrawings;
            rightsResults.DeleteMessages = rights.DeleteMessages;
            rightsResults.AddAttachments = rights.AddAttachments;
            rightsResults.ImportSegmentData = rights.ImportSegmentData;
            rightsResults.EditProjects = rights.EditProjects;
            rightsResults.DeleteProjects = rights.DeleteProjects;
            rightsResults.RenameProjects = rights.RenameProjects;
            rightsResults.SetQCResult = rights.SetQCResult;
            rightsResults.EditImageOrTextOverlay = rights.EditImageOrTextOverlay;

            rightsResults.success = true;
            
            return rightsResults;
        }

        /// <summary>
        /// With no logged-in user this returns success false with CannotGetGroupSettings.
        /// GetProjectRights(null) instead returns every flag false with success true.
        /// </summary>
        public ProjectRightsResults GetProjectRights()
        {
            if (loggedInUser != null)
            {
                return GetProjectRights(loggedInUser);
            }
            else
            {
                return new ProjectRightsResults() { success = false, error = resources.Strings.CannotGetGroupSettings };
            }
        }

        /// <summary>
        /// Project rights come from the current workspace's value for this user
        /// (currentWorkspace.GetRights), not from user.rights. When currentWorkspace is null, the
        /// result is a new ProjectRightsResults with its default values. Any exception sets success
        /// false with CannotGetGroupSettings and is not logged. A null user gets every flag false
        /// and success true.
        /// </summary>
        public ProjectRightsResults GetProjectRights(IrisUser user)
        {
            ProjectRightsResults rightsResults = new ProjectRightsResults();
            if (user != null)
            {
                try
                {
                    if (currentWorkspace != null)
                    {
                        int iUserRights = currentWorkspace.GetRights(user.ID);
                        rightsResults = GetRights(iUserRights);
                    }
                }
                catch (Npgsql.NpgsqlException)
                {
                    rightsResults.success = false;
                    rightsResults.error = resources.Strings.CannotGetGroupSettings;
                }
                catch (System.IO.IOException)
                {
                    rightsResults.success = false;
                    rightsResults.error = resources.Strings.CannotGetGroupSettings;
                }
                catch (DatabaseCOM.UnrecognisedPglException)
                {
                    rightsResults.success = false;
                    rightsResults.error = resources.Strings.CannotGetGroupSettings;
                }
                catch (Exception)
                {
                    rightsResults.success = false;
                    rightsResults.error = resources.Strings.CannotGetGroupSettings;
                }
                return rightsResults;
            }
            else
            {
                rightsResults.ManageProjectUsersAndGroups = false;
                rightsResults.CreateProjects = false;
                rightsResults.MessageBoard = false;
                rightsResults.AnnotationMessages = false;
                rightsResults.AnnotationDrawings = false;
                rightsResults.DeleteMessages = false;
                rightsResults.AddAttachments = false;
                rightsResults.ImportSegmentData = false;
                rightsResults.EditProjects = false;
                rightsResults.DeleteProjects = false;
                rightsResults.RenameProjects = false;
                rightsResults.SetQCResult = false;
                rightsResults.EditImageOrTextOverlay = false;
                rightsResults.success = true;
                return rightsResults;
            }
        }

        /// <summary>
        /// Same null-user handling as GetProjectRights, but the rights come from the user object
        /// rather than the workspace.
        /// </summary>
        public ProjectRightsResults GetWorkspaceRights()
        {
            if (loggedInUser != null)
            {
                return GetWorkspaceRights(loggedInUser);
            }
            else
            {
                return new ProjectRightsResults() { success = false, error = resources.Strings.CannotGetGroupSettings };
            }
        }

        /// <summary>
        /// Workspace rights come straight from user.rights and do not touch currentWorkspace or the
        /// database, so no exception handling is needed here.
        /// </summary>
        public ProjectRightsResults GetWorkspaceRights(IrisUser user)
        {
            ProjectRightsResults rightsResults = new ProjectRightsResults();
            if (user != null)
            {
                rightsResults = GetRights(user.rights);
                return rightsResults;
            }
            else
            {
                rightsResults.ManageProjectUsersAndGroups = false;
                rightsResults.CreateProjects = false;
                rightsResults.MessageBoard = false;
                rightsResults.AnnotationMessages = false;
                rightsResults.AnnotationDrawings = false;
                rightsResults.DeleteMessages = false;
                rightsResults.AddAttachments = false;
                rightsResults.ImportSegmentData = false;
                rightsResults.EditProjects = false;
                rightsResults.DeleteProjects = false;
                rightsResults.RenameProjects = false;
                rightsResults.SetQCResult = false;
                rightsResults.EditImageOrTextOverlay = false;
                rightsResults.success = true;
                return rightsResults;
            }
        }

        /// <summary>
        /// Uses the controller's current asset package. Both names may be null and are passed on
        /// unchanged.
        /// </summary>
        public CreateWorkspaceAndProjectResult CreateIAWorkspaceAndProjectsFromCurrentAssetPackage(string sWorkspaceName = null, string sProjectName = null)
        {
            AXPlayerController pc = AXPlayerController.Instance();
            AssetPackage assets = pc.currentAssetPackage;
            return CreateIAWorkspaceAndProjectsByAssetPackage(assets, sWorkspaceName, sProjectName);
        }

        /// <summary>
        /// Fixes the status to IA and passes true as CreateWorkspace's last argument.
        /// CreateTempProject passes TEMPORARY and leaves that argument at its default.
        /// </summary>
        public CreateWorkspaceAndProjectResult CreateIAWorkspaceAndProjectsByAssetPackage(AssetPackage assets, string sWorkspaceName, string sProjectName)
        {
            return CreateWorkspace(sWorkspaceName, sProjectName, assets, PersonalProjectDetails.PROJECT_STATUS.IA, true);
        }

        /// <summary>
        /// Creates an IA-status workspace for the logged-in user in folder iFolderID (default -1)
        /// inside its own transaction, then makes it the currentWorkspace. The user check comes
        /// before any database work. The result starts as a failure with workspaceID -1 and only
        /// becomes a success after Commit.
        /// </summary>
        public CreateWorkspaceResult CreateIAWorkspace(string sWorkspaceName, int iFolderID = -1)
        {
            CreateWorkspaceResult result = new CreateWorkspaceResult();

            if (loggedInUser == null)
            {
                result.errorMessage = resources.Strings.WorkspaceNotCreatedUserNotLoggedIn;
                result.success = false;
                return result;
            }

            result.success = false;
            result.workspaceID = -1;

            int iWorkspaceID = -1;
            cPostGresDatabase AxCPostGresDatabase = cPostGresDatabase.Instance();
            try
            {
                // The transaction opens before the name check, so a null name has to roll back
                // before returning. An empty string is not rejected here.
                AxCPostGresDatabase.BeginTransaction();
                if (sWorkspaceName == null)
                {
                    AxCPostGresDatabase.Rollback();
                    result.errorMessage = resources.Strings.ProjectNameNotSpecified;
                    result.success = false;
                    return result;
                }

                // The user's rights, ID and GroupIDs are sent together with the IA status. A null
                // row means nothing was created, so the transaction is rolled back, the connection
                // is marked closed and DBErrorOccurredCreatingProject is reported.
                DataRow drCreateWorkspace = AxCPostGresDatabase.Workspace_CreateWorkspace(sWorkspaceName, loggedInUser.rights, iFolderID, loggedInUser.ID, loggedInUser.GroupIDs, (int)PersonalProjectDetails.PROJECT_STATUS.IA, false);
                if (drCreateWorkspace == null)
                {
                    AxCPostGresDatabase.Rollback();
                    CurrentConnectionOpen = false;
                    result.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                    result.success = false;
                    return result;
                }

                iWorkspaceID = Convert.ToInt32(drCreateWorkspace["ws_id"]);
                // currentWorkspace switches to the new workspace before Commit, so later
                // GetProjectRights calls read rights from it.
                currentWorkspace = WorkspaceTree.GetWorkspaceDetails(iWorkspaceID);
                AxCPostGresDatabase.Commit();

                result.workspaceID = iWorkspaceID;
                result.success = true;
                // workspaceChangedMade is set only on success. PasteFolder and IAReparentFolders
                // set the same flag.
                workspaceChangedMade = true;

            }
            catch (Npgsql.NpgsqlException ex)
            {
                // Npgsql and UnrecognisedPgl errors report the fixed
                // DBErrorOccurredCreatingProject text. IO and generic errors put ex.Message into
                // AddWorkspaceException. Every catch rolls back first.
                AxCPostGresDatabase.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                result.success = false;
            }
            catch (System.IO.IOException ex)
            {
                AxCPostGresDatabase.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = String.Format(resources.Strings.AddWorkspaceException, ex.Message);
                result.success = false;
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                AxCPostGresDatabase.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                result.success = false;
            }
            catch (Exception ex)
            {
                AxCPostGresDatabase.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = String.Format(resources.Strings.AddWorkspaceException, ex.Message);
                result.success = false;
            }

            return result;
        }


        /// <summary>
        /// Picks the asset package: the controller's current one when no file name is given,
        /// otherwise one built by CreateAssetPackageForSingleFile for that file. It then delegates
        /// with IA status.
        /// </summary>
        public CreateProjectResult CreateIAProjectInWorkspace(int iWorkspaceID, string sProjectName, string sFileName = null)
        {
            AXPlayerController pc = AXPlayerController.Instance();
            AssetPackage assets;
            if (sFileName == null)
            {
                 assets = pc.currentAssetPackage;
            }
            else
            {
                assets = pc.CreateAssetPackageForSingleFile(sFileName);
            }
            return CreateIAProjectInWorkspace(iWorkspaceID, sProjectName, assets, PersonalProjectDetails.PROJECT_STATUS.IA);
        }

        /// <summary>
        /// Adds a project to an existing workspace through CreateProjectInWorkspace and opens no
        /// transaction of its own. A null name becomes "New Asset Package". Null assets give
        /// NoAssetPackageSupplied without any database call. The status argument is passed on as an
        /// int, and projectID stays -1 on every failure.
        /// </summary>
        public CreateProjectResult CreateIAProjectInWorkspace(int iWorkspaceID, string sProjectName, AssetPackage assets, PersonalProjectDetails.PROJECT_STATUS status)
        {
            CreateProjectResult result = new CreateProjectResult();

            if (loggedInUser == null)
            {
                result.errorMessage = resources.Strings.ProjectNotCreatedUserNotLoggedIn;
                result.success = false;
                return result;
            }
            result.success = false;
            result.projectID = -1;

            cPostGresDatabase AxCPostGresDatabase = cPostGresDatabase.Instance();
            try
            {
                if (assets != null)
                {
                    if (sProjectName == null)
                    {
                        sProjectName = "New Asset Package";
                    }
                    // success becomes true whenever CreateProjectInWorkspace returns without
                    // throwing, whatever ID it returns.
                    int iProjectID = CreateProjectInWorkspace(iWorkspaceID, sProjectName, assets, (int)status, false);
                    result.projectID = iProjectID;
                    result.success = true;
                }
                else
                {
                    result.errorMessage = resources.Strings.NoAssetPackageSupplied;
                    result.success = false;
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
                // Uses the same message mapping as CreateIAWorkspace but has no rollback, because
                // this method opened no transaction.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                result.success = false;
            }
            catch (System.IO.IOException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = String.Format(resources.Strings.AddWorkspaceException, ex.Message);
                result.success = false;
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                result.success = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = String.Format(resources.Strings.AddWorkspaceException, ex.Message);
                result.success = false;
            }
            return result;
        }

        /// <summary>
        /// Copies folder iSourceFolderID into iTargetFolderID with one Workspaces_CopyFolder call.
        /// A logged-in user is required, but the user is not passed to the database. Failures reuse
        /// the project-creation error texts.
        /// </summary>
        public PasteFolderResult PasteFolder(int iSourceFolderID, int iTargetFolderID)
        {
            PasteFolderResult result = new PasteFolderResult();

            if (loggedInUser == null)
            {
                result.errorMessage = resources.Strings.ProjectNotCreatedUserNotLoggedIn;
                result.success = false;
                return result;
            }

            cPostGresDatabase AxCPostGresDatabase = cPostGresDatabase.Instance();
            try
            {
                // workspaceChangedMade is set only after the copy returns without an exception.
                AxCPostGresDatabase.Workspaces_CopyFolder(iSourceFolderID, iTargetFolderID);
                workspaceChangedMade = true;
                result.success = true;
            }
            catch (Npgsql.NpgsqlException ex)
            {
                // These catches match CreateIAProjectInWorkspace: no rollback, the connection is
                // marked closed, and the message depends on the exception type.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                result.success = false;
            }
            catch (System.IO.IOException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = String.Format(resources.Strings.AddWorkspaceException, ex.Message);
                result.success = false;
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                result.success = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = String.Format(resources.Strings.AddWorkspaceException, ex.Message);
                result.success = false;
            }

            return result;
        }

        /// <summary>
        /// Moves the listed folders under targetFolderID. The TEMPORARY and IA statuses are passed
        /// to Workspace_ReparentFolders together with the folder IDs. The list is passed on as
        /// given, including when it is empty. A logged-in user is required first.
        /// </summary>
        public ReparentResult IAReparentFolders(List<int>  sourceFolderIDs, int targetFolderID)
        {
            List<int> folderStatuses = new List<int>() { (int)PersonalProjectDetails.PROJECT_STATUS.TEMPORARY, (int)PersonalProjectDetails.PROJECT_STATUS.IA };

            ReparentResult result = new ReparentResult();

            if (loggedInUser == null)
            {
                result.errorMessage = resources.Strings.ProjectNotCreatedUserNotLoggedIn;
                result.success = false;
                return result;
            }

            cPostGresDatabase AxCPostGresDatabase = cPostGresDatabase.Instance();
            try
            {
                // On success workspaceChangedMade is set. Errors are logged and mapped to the same
                // texts as PasteFolder.
                AxCPostGresDatabase.Workspace_ReparentFolders(sourceFolderIDs, targetFolderID, folderStatuses);
                workspaceChangedMade = true;
                result.success = true;
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                result.success = false;
            }
            catch (System.IO.IOException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = String.Format(resources.Strings.AddWorkspaceException, ex.Message);
                result.success = false;
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = resources.Strings.DBErrorOccurredCreatingProject;
                result.success = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
                result.errorMessage = String.Format(resources.Strings.AddWorkspaceException, ex.Message);
                result.success = false;
            }

            return result;
        }
        #endregion
    }
}
