/*
 * Exposes annotation, project, workspace and folder operations as awaitable service methods, each
 * wrapping a call on the shared axPlayerController.annotations object inside TaskRunInMainUIThread
 * or TaskRun. Creating, renaming, deleting, moving and rights queries go through the
 * main-UI-thread helper, while the setters for remembered folder, workspace, project and page
 * values and several database queries use TaskRun. Most methods return the annotations layer's own
 * result object; a few build their own result and set success and errorMessage from a permission
 * check or a caught exception. One shared helper turns asset package JSON into a
 * Data.AssetPackage, and the project and workspace listings raise sync events so messaging and
 * thumbnails follow the page just fetched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.WebSocket.Services
{
using Data = CommonControls.Code.MainPlayer.Data;
public partial class AXPlayerControllerService : IAXPlayerControllerService
{
    /// <summary>
    /// Deletes the given annotations and raises change notifications so bindings refresh. It then
    /// points the current tab at the annotations object's annotationID and returns that ID.
    /// </summary>
    public async Task<long> DeleteAnnotations(List<int> annotationIDs)
    {
        return await TaskRunInMainUIThread<long>(-1, () =>
        {
            axPlayerController.annotations.DeleteAnnotationByIDs(annotationIDs);
            // Notify the annotations property changed because it won't happen automatically
            axPlayerController.annotations.OnPropertyChanged("annotations");
            axPlayerController.annotations.AnnotationListChanged = true; // notify annotation table binding

            // CurrentAnnotationTabIndex won't work because you can have more than one tab per annotationId
            axPlayerController.annotations.CurrentAnnotationTabID = axPlayerController.annotations.annotationID;

            // The returned value is whatever annotationID holds after DeleteAnnotationByIDs, the
            // same value just copied into CurrentAnnotationTabID.
            return axPlayerController.annotations.annotationID;
        });
    }

    /// <summary>
    /// Unlike DeleteAnnotations, this only removes the records through DeleteAnnotationsFromDB and
    /// raises no change notifications or tab updates.
    /// </summary>
    public async Task DeleteDataDetections(List<int> annotationIDs)
    {
        await TaskRunInMainUIThread(() =>
        {
            axPlayerController.annotations.DeleteAnnotationsFromDB(annotationIDs);
        });
    }

    public async Task<ObservableCollection<Controls.MainPlayer.Dialog.Chat.IAProjectUser>> GetProjectUsers()
    {
      // Runs through TaskRun but hands the conversion to the application dispatcher, so
      // usersInChat is read and converted on the UI thread while the caller awaits.
      return await TaskRun<ObservableCollection<Controls.MainPlayer.Dialog.Chat.IAProjectUser>>(null, () =>
      {
        ObservableCollection<Controls.MainPlayer.Dialog.Chat.IAProjectUser> users = null;

        // Dispatcher.Invoke waits for the delegate to finish, so users already holds the converted
        // collection when the return below reads it.
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {

          users = axPlayerController.annotations.convertProjectUsersToIAUsers(axPlayerController.annotations.usersInChat);
        });

        return users;
      });


    }

    /// <summary>
    /// Builds a Data.AssetPackage from its JSON. When image sequence JSON is supplied, it attaches
    /// the parsed sequences and flags the package as an image sequence. Any exception while
    /// deserializing or parsing is swallowed and yields null, which both callers treat as a parse
    /// failure.
    /// </summary>
    Data.AssetPackage GenerateAssetPackageFromImageSequence(string assetPackageInJson, string imageSequenceAssetsInJson) {
      Data.AssetPackage assetPackage = null;
      try {
        // The asset package JSON is deserialized first; an exception here leaves assetPackage null
        // and skips the image sequence step.
        Data.AssetPackage deserializedAssetPackage = Data.AssetPackage.Deserialize(assetPackageInJson);

        // Null or empty image sequence JSON skips this branch, so the package is returned as
        // deserialized with its image sequence fields untouched.
        if (imageSequenceAssetsInJson.IsNullOrEmpty() == false) {
          // The JSON is read as a collection of ImageSequenceAssetWithAnalyze and passed to
          // Parser.GetImageSequenceAssets, whose output replaces imageSequences.
          var result = Code.MainPlayer.ImageSequence.Parser.GetImageSequenceAssets(JsonConvert.DeserializeObject<ObservableCollection<ImageSequence.ImageSequenceAssetWithAnalyze>>(imageSequenceAssetsInJson));
          deserializedAssetPackage.isImageSequence = true;
          deserializedAssetPackage.imageSequences = result;
        }

        // This assignment happens only after every step has succeeded, so a failure partway
        // through never returns a half-filled package.
        assetPackage = deserializedAssetPackage;

      } catch (Exception) {
      }

      return assetPackage;
    }

    /// <summary>
    /// Creates a project from asset package JSON, optionally combined with image sequence JSON. If
    /// the helper returns null, a failed CreateProjectResult is returned and the creation method is
    /// never called.
    /// </summary>
    public async Task<Data.CreateProjectResult> CreateProjectWithAssetPackageInWorkspace(int iWorkspaceID, string sProjectName, string assetPackageInJson, string imageSequenceAssetsInJson = null)
    {
      return await TaskRunInMainUIThread<Data.CreateProjectResult>(null, () =>
      {
        Data.AssetPackage assetPackage = GenerateAssetPackageFromImageSequence(assetPackageInJson, imageSequenceAssetsInJson);
        
        if(assetPackage == null) {
          return new Data.CreateProjectResult {
            success = false,
            errorMessage = "Fail to parse asset Package from this json string"
          };
        }

        // Projects created this way always get the PROJECT_STATUS.IA status.
        return axPlayerController.annotations.CreateIAProjectInWorkspace(iWorkspaceID, sProjectName, assetPackage, Data.PersonalProjectDetails.PROJECT_STATUS.IA);
      });
    }

    /// <summary>
    /// Calls the same creation method as above, but with a file path instead of parsed asset JSON,
    /// and passes no status argument.
    /// </summary>
    public async Task<Data.CreateProjectResult> CreateProjectInWorkspace(int iWorkspaceID, string sProjectName, string filePath)
    {
      return await TaskRunInMainUIThread<Data.CreateProjectResult>(null, () =>
      {
        return axPlayerController.annotations.CreateIAProjectInWorkspace(iWorkspaceID, sProjectName, filePath);
      });
    }

    public async Task<Data.CreateFolderResult> CreateFolder(string sFolderName, int targetFolderID)
    {
      return await TaskRunInMainUIThread<Data.CreateFolderResult>(null, () =>
      {
        return axPlayerController.annotations.CreateFolder(sFolderName, targetFolderID);
      });
    }

    /// <summary>
    /// Forwards directly to the annotations layer, and its PasteFolderResult is returned unchanged.
    /// </summary>
    public async Task<Data.PasteFolderResult> PasteFolder(int iSourceFolderID, int iTargetFolderID)
    {
      return await TaskRunInMainUIThread<Data.PasteFolderResult>(null, () =>
      {
        return axPlayerController.annotations.PasteFolder(iSourceFolderID, iTargetFolderID);
      });
    }

    /// <summary>
    /// Moves several folders under one target folder in a single call and returns the annotations
    /// layer's ReparentResult.
    /// </summary>
    public async Task<Data.ReparentResult> ReparentFolders(List<int> sourceFolderIDs, int targetFolderID)
    {
      return await TaskRunInMainUIThread<Data.ReparentResult>(null, () =>
      {
        return axPlayerController.annotations.IAReparentFolders(sourceFolderIDs, targetFolderID);
      });
    }

    /// <summary>
    /// Handles workspaces the same way ReparentFolders handles folders, placing each listed
    /// workspace under targetFolderID.
    /// </summary>
    public async Task<Data.ReparentResult> ReparentWorkspaces(List<int> sourceWorkspaceIDs, int targetFolderID)
    {
      return await TaskRunInMainUIThread<Data.ReparentResult>(null, () =>
      {
        return axPlayerController.annotations.ReparentWorkspaces(sourceWorkspaceIDs, targetFolderID);
      });
    }

    /// <summary>
    /// Copies the listed workspaces into the target folder rather than moving them.
    /// </summary>
    public async Task<Data.CopyWorkspaceResult> CopyWorkspacesToFolder(List<int> sourceWorkspaceIDs, int targetFolderID)
    {
      return await TaskRunInMainUIThread<Data.CopyWorkspaceResult>(null, () =>
      {
        return axPlayerController.annotations.CopyWorkspaces(sourceWorkspaceIDs, targetFolderID);
      });
    }


    /// <summary>
    /// Only stores the page number on the annotations object; GetCurrentWorkspaceProjectSettings
    /// later reads it back as WorkspacePage.
    /// </summary>
    public async Task SetWorkspacePageNumber(int pageNumber)
    {
      await TaskRun(() =>
      {
        axPlayerController.annotations.workspacePageNumberForIA = pageNumber;
      });
    }

    /// <summary>
    /// Stored the same way as the workspace page and read back as ProjectPage.
    /// </summary>
    public async Task SetProjectPageNumber(int pageNumber)
    {
      await TaskRun(() =>
      {
        axPlayerController.annotations.projectPageNumberForIA = pageNumber;
      });
    }

    /// <summary>
    /// Finds the page that holds the given project for the given page size; the calculation itself
    /// lives in the annotations layer.
    /// </summary>
    public async Task<Data.GetPageNumberResult> GetProjectPageNumberFromProjectID(int projectID, int iNumItemsPerPage)
    {
      return await TaskRun<Data.GetPageNumberResult>(null, () =>
      {
        return axPlayerController.annotations.GetPageNumberFromProjectID(projectID, iNumItemsPerPage);
      });
    }


    /// <summary>
    /// The view mode is written into the in-memory settings object held by
    /// AppSettingsManager.Instance.
    /// </summary>
    public async Task SetAssetPackageViewModeMode(ApplicationSettings.AppSettings.Annotations.AssetPackageViewMode assetPackageViewMode)
    {
      await TaskRun(() =>
      {
        ApplicationSettings.AppSettingsManager.Instance.data.annotations.assetPackageViewMode = assetPackageViewMode;
      });
    }
    
    /// <summary>
    /// Together with the workspace and project setters below, this stores a value that
    /// GetCurrentWorkspaceProjectSettings returns as part of one snapshot.
    /// </summary>
    public async Task SetFolderID(int folderID)
    {
      await TaskRun(() =>
      {
        axPlayerController.annotations.folderIDForIA = folderID;
      });
    }

    public async Task SetWorkspaceID(int workspaceID)
    {
      await TaskRun(() =>
      {
        axPlayerController.annotations.workspaceIDForIA = workspaceID;
      });
    }

    public async Task SetProjectID(int projectID)
    {
      await TaskRun(() =>
      {
       axPlayerController.annotations.projectIDForIA = projectID;
      });
    }

    public async Task<Data.SetWorkspaceSettingsResult> SetWorkspaceSettings(
      int iWorkspaceID,
      Data.WorkspaceDetails.Settings workspaceSettings
      )
    {
      return await TaskRunInMainUIThread<Data.SetWorkspaceSettingsResult>(null, () =>
      {
        return axPlayerController.annotations.SetIAWorkspaceSettings(iWorkspaceID, workspaceSettings);
      });
    }


    /// <summary>
    /// Returns the logged-in user's rights on one workspace. success is set only when the workspace
    /// details exist and a user is logged in; otherwise the new result is returned with its default
    /// values.
    /// </summary>
    public async Task<Data.WorkspaceDetailsResult> GetWorkspaceDetails(int iWorkspaceID)
    {
      return await TaskRunInMainUIThread<Data.WorkspaceDetailsResult>(null, () =>
      {
        var results = new Data.WorkspaceDetailsResult();
        var workspaceDetails = axPlayerController.annotations.GetWorkspaceDetails(iWorkspaceID);
        if (workspaceDetails != null)
        {
          var user = axPlayerController.annotations.loggedInUser;
          if (user != null)
          {
            // Rights are looked up by the logged-in user's ID, so the same workspace can report
            // different rights for different users.
            var rights = workspaceDetails.GetRights(user.ID);
            results.rights = rights;
            results.success = true;
          }
        }

        return results;
      });
    }

    /// <summary>
    /// This query takes no ID, and neither does GetWorkspaceRights below; choosing the project or
    /// workspace is left to the annotations object.
    /// </summary>
    public async Task<Data.ProjectRightsResults> GetProjectRights()
    {
      return await TaskRunInMainUIThread<Data.ProjectRightsResults>(null, () =>
      {
        return axPlayerController.annotations.GetProjectRights();
      });
    }

    public async Task<Data.ProjectRightsResults> GetWorkspaceRights()
    {
      return await TaskRunInMainUIThread<Data.ProjectRightsResults>(null, () =>
      {
        return axPlayerController.annotations.GetWorkspaceRights();
      });
    }

    /// <summary>
    /// The new workspace is created under parentFolderID and the annotations layer's result is
    /// returned as is.
    /// </summary>
    public async Task<Data.CreateWorkspaceResult> CreateWorkspace(string sWorkspaceName, int parentFolderID)
    {
      return await TaskRunInMainUIThread<Data.CreateWorkspaceResult>(null, () =>
      {
        return axPlayerController.annotations.CreateIAWorkspace(sWorkspaceName, parentFolderID);
      });
    }

    public async Task<Data.RenameProjectResult> RenameProject(int iProjectID, string sProjectName)
    {
      return await TaskRunInMainUIThread<Data.RenameProjectResult>(null, () =>
      {
        return axPlayerController.annotations.RenameProject(iProjectID, sProjectName);
      });
    }

    public async Task<Data.RenameWorkspaceResult> RenameWorkspace(int iWorkspaceID, string sWorkspaceName)
    {
      return await TaskRunInMainUIThread<Data.RenameWorkspaceResult>(null, () =>
      {
        return axPlayerController.annotations.RenameWorkspace(iWorkspaceID, sWorkspaceName);
      });
    }

    public async Task<Data.RenameFolderResult> RenameFolder(int iFolderID, string sFolderName)
    {
      return await TaskRunInMainUIThread<Data.RenameFolderResult>(null, () =>
      {
        return axPlayerController.annotations.RenameFolder(iFolderID, sFolderName);
      });

    }

    /// <summary>
    /// Regenerates thumbnails for one page of a workspace, limited to the given project IDs.
    /// Nothing is returned, so callers only learn that the work has finished.
    /// </summary>
    public async Task RefreshThumbnails(int iWorkspaceID, int iPageNumber, int iNumItemsPerPage, List<int> projectIDsFilter)
    {
      await TaskRunInMainUIThread(() => axPlayerController.annotations.RefreshIAThumbnails(iWorkspaceID, iPageNumber, iNumItemsPerPage, projectIDsFilter));
    }

    public async Task<Data.DeleteProjectResult> DeleteProject(int iProjectID)
    {
      return await TaskRunInMainUIThread<Data.DeleteProjectResult>(null, () =>
      {
        return axPlayerController.annotations.DeleteIAProject(iProjectID);
      });

    }

    public async Task<Data.DeleteFolderResult> DeleteFolder(int iFolderID)
    {
      return await TaskRunInMainUIThread<Data.DeleteFolderResult>(null, () =>
      {
        return axPlayerController.annotations.DeleteFolder(iFolderID);
      });

    }

    /// <summary>
    /// Like the project and folder deletes above, this returns the result object built by the
    /// annotations layer.
    /// </summary>
    public async Task<Data.DeleteWorkspaceResult> DeleteWorkspace(int iWorkspaceID)
    {
      return await TaskRunInMainUIThread<Data.DeleteWorkspaceResult>(null, () =>
      {
        return axPlayerController.annotations.DeleteIAWorkspace(iWorkspaceID);
      });
    }

    public async Task<Data.IAProjectsResults> GetGroups(
      int iWorkspaceID,
      int iPageNumber,
      int iNumItemsPerPage,
      string sSearchGroupName = null
      )
    {
      return await TaskRunInMainUIThread<Data.IAProjectsResults>(null, () =>
      {
        return null;
      });
    }

    /// <summary>
    /// Reads the groups attached to a folder through the shared PostgreSQL database instance. Any
    /// exception becomes success set to false, with the exception message as errorMessage.
    /// </summary>
    public async Task<Data.IAFolderGroupResults> GetFolderGroups(
      int iFolderID,
      bool bIsSharedFolder
      )
    {
      // The result is created before TaskRun and filled inside the lambda, which returns this same
      // instance on both the success and the failure path.
      var result = new Data.IAFolderGroupResults();
      return await TaskRun<Data.IAFolderGroupResults>(null, () =>
      {
        try
        {
          var db = Database.cPostGresDatabase.Instance();
          result.groups = axPlayerController.annotations.GetFolderGroups(
            db,
            iFolderID,
            bIsSharedFolder
          );
          result.success = true;
        }
        catch (Exception e)
        {
          result.success = false;
          result.errorMessage = e.Message;
        }

        return result;
      });
    }

    /// <summary>
    /// Replaces the member groups of either a folder or a workspace, chosen by iIsFolder, after
    /// checking that the logged-in user may manage users.
    /// </summary>
    public async Task<Data.WorkspaceDetails.UpdateFolderWorkspaceGroupsResults> UpdateFolderWorkspaceGroups(
      bool iIsFolder,
      int iFolderOrWorkspaceID,
      List<int> groupIDs
      )
    {
      var result = new Data.WorkspaceDetails.UpdateFolderWorkspaceGroupsResults();
      return await TaskRun<Data.WorkspaceDetails.UpdateFolderWorkspaceGroupsResults>(null, () =>
      {
        try
        {

          // The permission check comes first, so no group change is attempted without the right.
          // If no user is logged in, reading rights throws, and the catch below reports that
          // exception's message instead.
          if (!Controls.MainPlayer.Dialog.Annotations.CreateUser.CanManageUsers(axPlayerController.annotations.loggedInUser.rights)) {
            result.success = false;
            result.errorMessage = resources.Strings.NoPermissionToManageGroups;
            return result;
          }

          // true selects UpdateFolderMemberGroups and false selects UpdateWorkspaceMemberGroups;
          // the one ID parameter names either kind.
          if (iIsFolder)
          {
            result.success = axPlayerController.annotations.UpdateFolderMemberGroups(iFolderOrWorkspaceID,
              groupIDs);
          }
          else
          {
            result.success = axPlayerController.annotations.UpdateWorkspaceMemberGroups(iFolderOrWorkspaceID,
              groupIDs);
          }
        }
        catch (Exception e)
        {
          result.success = false;
          result.errorMessage = e.Message;
        }

        return result;
      });
    }


    /// <summary>
    /// Changes the start and end dates of one group on a workspace, behind the same manage-users
    /// check as UpdateFolderWorkspaceGroups.
    /// </summary>
    public async Task<Data.WorkspaceDetails.UpdateWorkspaceGroupDatesResults> UpdateWorkspaceGroupDates(int iWorkspaceID, int iGroupID, string sStartDate, string sEndDate)
    {
      var result = new Data.WorkspaceDetails.UpdateWorkspaceGroupDatesResults();
      return await TaskRun<Data.WorkspaceDetails.UpdateWorkspaceGroupDatesResults>(null, () =>
      {
        try
        {

          if (!Controls.MainPlayer.Dialog.Annotations.CreateUser.CanManageUsers(axPlayerController.annotations.loggedInUser.rights)) {
            result.success = false;
            result.errorMessage = resources.Strings.NoPermissionToManageGroups;
            return result;
          }
          
          // The date strings are passed on unparsed. The returned boolean becomes success, and
          // errorMessage stays unset when it is false.
          result.success = axPlayerController.annotations.UpdateWorkspaceGroupDates(iWorkspaceID, iGroupID, sStartDate, sEndDate);

        }
        catch (Exception e)
        {
          result.success = false;
          result.errorMessage = e.Message;
        }

        return result;
      });
    }

    /// <summary>
    /// Sets the asset package as the master asset package.
    /// </summary>
    /// <param name="assetPackageInJson">The assets to save.</param>
    /// <param name="iProjectID">The project to save the assets to.</param>
    /// <returns>Result will be a with a null error message if successful, otherwise the
    /// error message will be set.</returns>
    public async Task<Data.SaveProjectAssetsResults> SetAsMasterProject(string assetPackageInJson, int iProjectID)
    {
        var result = new Data.SaveProjectAssetsResults();

        // A null package is rejected before any task runs and returns the
        // CouldNotSaveNullAssetPackage message.
        if (assetPackageInJson != null) {
          return await TaskRun<Data.SaveProjectAssetsResults>(null, () =>
          {
            try
            {
              // The raw JSON string goes on unparsed, together with the logged-in user's ID.
              // success is true whenever SetAsMaster returns without throwing.
              axPlayerController.annotations.SetAsMaster(assetPackageInJson,
                iProjectID, axPlayerController.annotations.loggedInUser.ID);
              result.success = true;
            }
            catch (Exception e)
            {
              result.success = false;
              result.errorMessage = e.Message;
            }

            return result;
          });
        }
        else {
          result.success = false;
          result.errorMessage = resources.Strings.CouldNotSaveNullAssetPackage;
        }

        return result;
    }

    /// <summary>
    /// Saves the asset package to the database as annotations owned by the current
    /// user
    /// </summary>
    /// <param name="assetPackageInJson">The assets to save.</param>
    /// <param name="iProjectID">The project to save the assets to.</param>
    /// <returns>Result will be a with a null error message if successful, otherwise the
    /// error message will be set.</returns>
    public async Task<Data.SaveProjectAssetsResults> SaveProjectAssetsForCurrentUser(int iProjectID, string assetPackageInJson, string imageSequenceAssetsInJson=null)
    {
        var result = new Data.SaveProjectAssetsResults();

        // The task runs if either JSON string is non-null. A null asset package JSON still reaches
        // the helper, where any exception from deserializing it becomes the parse failure below.
        if (assetPackageInJson != null || imageSequenceAssetsInJson != null) {
          return await TaskRun<Data.SaveProjectAssetsResults>(null, () =>
          {
            Data.AssetPackage assetPackage = GenerateAssetPackageFromImageSequence(assetPackageInJson, imageSequenceAssetsInJson);

            if(assetPackage == null) {
              result.success = false;
              result.errorMessage = "Fail to parse asset Package from this json string";
              return result;
            }
            // The parsed package, possibly carrying image sequences, is serialized back to JSON
            // because the save method takes a string. A false return maps to
            // ErrorSavingAssetPackage.
            result.success = axPlayerController.annotations.IASaveAssetsPackageToProject(Newtonsoft.Json.JsonConvert.SerializeObject(assetPackage), iProjectID,
              axPlayerController.annotations.loggedInUser.ID);
            if (!result.success) {
              result.errorMessage = resources.Strings.ErrorSavingAssetPackage;
            }

            return result;
          });
        }
        else {
          result.success = false;
          result.errorMessage = resources.Strings.CouldNotSaveNullAssetPackage;
        }

        return result;
    }

    /// <summary>
    /// Fetches one page of the logged-in user's projects and, on success, raises the start-sync
    /// event with that page. It returns null when no user is logged in.
    /// </summary>
    public async Task<Data.IAProjectsResults> GetProjects(int iPageNumber, int iNumItemsPerPage, string sSearchProjectName = null)
    {
      return await TaskRun<Data.IAProjectsResults>(null, () =>
      {
        var user = axPlayerController.annotations.loggedInUser;
        if (user != null)
        {
          Data.IAProjectsResults result = axPlayerController.annotations.GetIAProjectsForUser(user.ID, iPageNumber,
            iNumItemsPerPage, sSearchProjectName);

          // For messaging - sync the projects
          if (result.success)
          {
            // result.projects is read here, so a successful result must carry a projects page. No
            // unread-message map is supplied on this path.
            axPlayerController.annotations.OnStartSyncProjects(new Data.Annotations.StartSyncProjectsEventArgs
            {
              projects = result.projects,
              PageNumber = iPageNumber,
              NumItemsPerPage = iNumItemsPerPage,
              TotalItems = result.projects.totalItems,
              SearchProjectName = sSearchProjectName,
              settings = result.settings,
              projectIDToUnreadMessages = null
            });
          }

          return result;
        }

        return null;
      });
    }

    /// <summary>
    /// Stops any current project sync, fetches one page of a workspace's projects, and restarts
    /// sync and thumbnail generation for that page.
    /// </summary>
    public async Task<Data.IAProjectsResults> GetProjectsByWorkspaceID(int iWorkspaceID, int iPageNumber, int iNumItemsPerPage, bool bSortCreationdate, string sSearchProjectName = null)
    {
      return await TaskRun<Data.IAProjectsResults>(null, () =>
      {
        var user = axPlayerController.annotations.loggedInUser;
        if (user != null)
        {
          // Sync is stopped before the query, so the previously followed page is dropped before
          // the new page replaces it.
          axPlayerController.annotations.OnStopSyncProjects(new EventArgs() { });

          Data.IAProjectsResultsWithUnreadMessages results = axPlayerController.annotations.GetIAProjectsForWorkspace(
            user.ID,
            iWorkspaceID,
            iPageNumber,
            iNumItemsPerPage,
            bSortCreationdate,
            sSearchProjectName
          );

          // For messaging - sync the projects
          if (results != null && results.success)
          {
            // Unlike the user-wide listing, this event carries the workspace, the sort order and
            // the unread-message map.
            axPlayerController.annotations.OnStartSyncProjects(new Data.Annotations.StartSyncProjectsEventArgs
            {
              WorkspaceID = iWorkspaceID,
              projects = results.projects,
              PageNumber = iPageNumber,
              NumItemsPerPage = iNumItemsPerPage,
              TotalItems = results.projects.totalItems,
              SortCreationdate = bSortCreationdate,
              SearchProjectName = sSearchProjectName,
              settings = results.settings,
              projectIDToUnreadMessages = results.projectIDToUnreadMessages
            });

            // For thumbnails - must be done after syncing projects for messaging
            if (results.projects.projects != null)
            {
              // ToList copies the projects into a separate list for the thumbnail event.
              var thumbnailProjects = results.projects.projects.ToList();
              axPlayerController.annotations.OnGenerateIAProjectThumbnails(new Data.Annotations.GenerateIAProjectThumbnailsEventArgs
              {
                WorkspaceID = iWorkspaceID,
                projects = thumbnailProjects
              });
            }
          }
          return results;
        }

        return null;
      });
    }

    /// <summary>
    /// Lists the workspaces visible to the user, passing both the user ID and the user's group IDs
    /// along with the optional name filters and search operator.
    /// </summary>
    public async Task<Data.WorkspaceDetails.IAWorkspacesResults> GetWorkspaces(int iPageNumber, int iNumItemsPerPage, bool bSortCreationdate,
      string[] sSearchWorkspaceNames = null, int? iSearchOperator = null)
    {
      return await TaskRun<Data.WorkspaceDetails.IAWorkspacesResults>(null, () =>
      {
        var user = axPlayerController.annotations.loggedInUser;
        if (user != null)
        {
          Data.WorkspaceDetails.IAWorkspacesResults results =
            axPlayerController.annotations.GetIAWorkspaces(Database.cPostGresDatabase.Instance(), user.ID, user.GroupIDs, iPageNumber, iNumItemsPerPage, bSortCreationdate, sSearchWorkspaceNames, iSearchOperator);

          // For messaging and IA workspace badge updating - sync the workspaces
          if (results != null && results.success)
          {
            // Unlike project sync, no stop event is raised first, and no total item count is
            // passed.
            axPlayerController.annotations.OnStartSyncWorkspaces(new Data.Annotations.StartSyncWorkspacesEventArgs()
            {
              workspaces = results.workspaces,
              PageNumber = iPageNumber,
              NumItemsPerPage = iNumItemsPerPage,
              SortCreationdate = bSortCreationdate,
              SearcWorkspaceNames = sSearchWorkspaceNames,
              SearchOperator = iSearchOperator
            });
          }
          return results;
        }

        return null;
      });

    }

    /// <summary>
    /// Collects the five values stored by SetFolderID, SetWorkspaceID, SetProjectID and the two
    /// page setters into one snapshot, read on the main UI thread.
    /// </summary>
    public async Task<Data.WorkspaceAndProjectSettingsForIA> GetCurrentWorkspaceProjectSettings()
    {

      return await TaskRunInMainUIThread<Data.WorkspaceAndProjectSettingsForIA>(null, () =>
      {
        return new Data.WorkspaceAndProjectSettingsForIA
        {
          folderID = axPlayerController.annotations.folderIDForIA,
          workspaceID = axPlayerController.annotations.workspaceIDForIA,
          projectID = axPlayerController.annotations.projectIDForIA,
          WorkspacePage = axPlayerController.annotations.workspacePageNumberForIA,
          ProjectPage = axPlayerController.annotations.projectPageNumberForIA
        };
      });
    }

    /// <summary>
    /// Returns the annotations layer's string for the project's data detections unchanged.
    /// </summary>
    public async Task<string> GetProjectDataDetectionsList(int iProjectID)
    {
      return await TaskRunInMainUIThread<string>(null, () =>
      {
        return axPlayerController.annotations.Project_GetProjectDataDetectionsList(iProjectID);
      });
    }
  }
}
