/*
 * Turns local file paths into attachment records for an annotation or, as "general" attachments,
 * for a project. Each existing file under the size limit is classified by extension and given a
 * thumbnail. It is then inserted through the database helper, announced through an event on the UI
 * dispatcher and queued for upload. Paths that got a message id are removed from the caller's
 * list. The class also keeps pending upload lists per annotation or project ID, and offers
 * project, workspace and folder queries and renames, most of which turn database exceptions into
 * result objects with success set to false and a localized message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Xml.Linq;
using System.Threading;

using DatabaseCOM;
using Newtonsoft.Json.Linq;
using Npgsql;
using WampSharp.V2.Realm;

using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Database;
using static CommonControls.Controls.MainPlayer.Dialog.Annotations.folderGroupsSelector;
using CommonControls.resources;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using ChatMessage = CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage;

namespace CommonControls.Code.MainPlayer.Data
{
  public partial class Annotations : ObjectWithNotifyChanges
  {
    #region--------------adding annotations

    #region add message attachments
    /// <summary>
    /// Walks every path in files and skips those that no longer exist or are too large. It then
    /// classifies the file, builds a thumbnail, inserts the row, sets the database id, project and
    /// workspace, and queues the upload. Paths that received a message id are removed from files
    /// after the loop, because removing them inside the foreach would throw
    /// InvalidOperationException. Missing files, oversized files and failed inserts stay in the
    /// caller's list.
    /// </summary>
    public void AddFileAttachmentsToDB(List<string> files, int iAnnotationID, AnnotationsDBHelper dbHelper, int iProjectID, int iWorkspaceID)
    {
      // Created only when the first file succeeds, so a run where nothing is stored allocates
      // nothing and the removal step below is skipped.
      List<string> completedAttachment = null;
      foreach (string filePath in files)
      {
        int? iMessageId = null;
        Thread.Sleep(1);
        if (File.Exists(filePath))
        {
          FileInfo fileInfo = new FileInfo(filePath);
          long size = fileInfo.Length;
          // The comparison is strict, so a file of exactly MaxFileAttachmentSize bytes is skipped
          // and stays in the list.
          if (size < MaxFileAttachmentSize)
          {
            ImageSource thumbnail = null;
            byte[] thumbnailBytes = null;
            // The extension has no leading dot and keeps its case. The Contains checks below
            // compare ordinally, so "photo.JPG" matches neither array and goes on to the video
            // check.
            string extension = Path.GetExtension(filePath).TrimStart(new char[] { '.' });
            string[] acceptedThumbnailImages = new string[] { "jpg", "bmp", "gif", "png" };
            string[] acceptedAttachmentText = new string[] { "txt", "ini" };
            // Default type for anything not matched below. It may still be upgraded to
            // BINARY_WITH_THUMBNAIL if a file icon can be produced.
            ChatMessage.Attachments.eAttachmentType attachmentType = ChatMessage.Attachments.eAttachmentType.BINARY;
            if (acceptedAttachmentText.Contains(extension))
            {
              attachmentType = ChatMessage.Attachments.eAttachmentType.TEXT;
            }
            else if (acceptedThumbnailImages.Contains(extension))
            {
              attachmentType = ChatMessage.Attachments.eAttachmentType.IMAGE;
              // Image files are decoded, scaled to a 128x72 thumbnail and stored as PNG bytes. A
              // decode failure here treats the file as binary and uses the icon fallback below.
              try
              {
                thumbnailBytes = ImageHelper.ConvertBMPToPNG(ImageHelper.ResizeImage(ImageHelper.ConvertByteArrayToBitmap(File.ReadAllBytes(filePath)), new System.Drawing.Size(128, 72)));
                thumbnail = ImageHelper.GetBitmapFromByteArray(thumbnailBytes);
              }
              catch (Exception ex)
              {
                thumbnailBytes = null;
                thumbnail = null;
                attachmentType = ChatMessage.Attachments.eAttachmentType.BINARY;
              }
            }
            else if (Config.FileDialogFilters.IS_SUPPORTED_VIDEO(filePath) && (extension.ToLower() != "xml"))
            {
              attachmentType = ChatMessage.Attachments.eAttachmentType.VIDEO;
            }

            // Reached for text, video and plain binary files, and for images whose decode failed.
            // For example, "notes.txt" is set to TEXT above, gets the shell icon here and ends as
            // BINARY_WITH_THUMBNAIL. If the icon cannot be made, the type set above stays and the
            // thumbnail remains null.
            if (thumbnailBytes == null)
            {
              // some other files, auto thumbnailbytes
              try
              {
                thumbnailBytes = ImageHelper.ConvertIconToPNG(ImageHelper.GetFileIcon(filePath));
                thumbnail = ImageHelper.GetBitmapFromByteArray(thumbnailBytes);
                if (attachmentType != ChatMessage.Attachments.eAttachmentType.VIDEO)
                {
                  attachmentType = ChatMessage.Attachments.eAttachmentType.BINARY_WITH_THUMBNAIL;
                }
              }
              catch (Exception ex) { }//no thumbnail
            }

            string filename = System.IO.Path.GetFileName(filePath);
            // Properties holds two lines, "File = name" and "Filesize = ..." in the units chosen
            // by ConvertDigitalUnitsFromBytes, with no trailing newline after the size.
            StringBuilder propertiesBuilder = new StringBuilder();
            propertiesBuilder.AppendLine("File = " + filename);
            propertiesBuilder.Append("Filesize = " + Maths.ConvertDigitalUnitsFromBytes(size));
            // New attachments start as awaiting upload with UploadProgress -1 and StartedUpload
            // true. The ID, project and workspace are filled in only after the insert succeeds.
            ChatMessage.Attachments attachment = new ChatMessage.Attachments()
            {
              MessageType = ChatMessage.Attachments.eMessageType.ANNOTATION,
              Filename = filename,
              DownloadedPath = filePath,
              AttachmentType = attachmentType,
              thumbnail = thumbnail,
              thumbnailBytes = thumbnailBytes,
              AwaitingUpload = true, // initial condition is awaiting upload, plug into upload manager
              UploadProgress = -1,
              StartedUpload = true,
              Properties = propertiesBuilder.ToString()
            };
            // Returns null on any database failure. The attachment is then neither queued nor
            // counted as completed, so its path remains in files.
            iMessageId = AddAttachmentToDB(attachment, iAnnotationID, dbHelper);
            if (iMessageId != null)
            {
              // The database message id must be set before queueing, so the upload queue works
              // with the stored row's id.
              attachment.ID = iMessageId.Value;
              attachment.ProjectID = iProjectID;
              attachment.WorkspaceID = iWorkspaceID;
              AddAttachmentToUploadQueue(attachment);
              if (attachmentType == ChatMessage.Attachments.eAttachmentType.VIDEO)
              {
                // Video attachments get the extra AddThumbnailForAttachment step after being
                // queued, because the code above gave them only the file icon.
                AddThumbnailForAttachment(attachment);
              }
            }
          }//file size is ok
          // Null here means the file was too large or the insert failed. Only paths with an id are
          // collected for removal.
          if (iMessageId != null)
          {
            if (completedAttachment == null)
            {
              completedAttachment = new List<string>();
            }
            completedAttachment.Add(filePath);
          }
        }//file exists
      }

      // remove all added files

      if (completedAttachment != null)
      {
        foreach (string completedFile in completedAttachment)
        {
          // List.Remove drops the first matching entry. A path listed twice that succeeds twice is
          // collected twice, so both copies are removed.
          files.Remove(completedFile);
        }
      }
    }

    /// <summary>
    /// Same pipeline as AddFileAttachmentsToDB. The differences are that attachments use the
    /// GENERAL message type and each row is tied to iProjectID through AddGeneralAttachmentToDB
    /// instead of to an annotation.
    /// </summary>
    public void AddGeneralFileAttachmentsToDB(List<string> files, int iProjectID, AnnotationsDBHelper dbHelper, int iWorkspaceID)
    {
      List<string> completedAttachment = null;
      foreach (string filePath in files)
      {
        int? iMessageId = null;
        Thread.Sleep(1);
        if (File.Exists(filePath))
        {
          FileInfo fileInfo = new FileInfo(filePath);
          long size = fileInfo.Length;
          if (size < MaxFileAttachmentSize)
          {
            ImageSource thumbnail = null;
            byte[] thumbnailBytes = null;
            string extension = Path.GetExtension(filePath).TrimStart(new char[] { '.' });
            string[] acceptedThumbnailImages = new string[] { "jpg", "bmp", "gif", "png" };
            string[] acceptedAttachmentText = new string[] { "txt", "ini" };
            ChatMessage.Attachments.eAttachmentType attachmentType = ChatMessage.Attachments.eAttachmentType.BINARY;
            if (acceptedAttachmentText.Contains(extension))
            {
              attachmentType = ChatMessage.Attachments.eAttachmentType.TEXT;
            }
            else if (acceptedThumbnailImages.Contains(extension))
            {
              attachmentType = ChatMessage.Attachments.eAttachmentType.IMAGE;
              try
              {
                thumbnailBytes = ImageHelper.ConvertBMPToPNG(ImageHelper.ResizeImage(ImageHelper.ConvertByteArrayToBitmap(File.ReadAllBytes(filePath)), new System.Drawing.Size(128, 72)));
                thumbnail = ImageHelper.GetBitmapFromByteArray(thumbnailBytes);
              }
              catch (Exception ex)
              {
                thumbnailBytes = null;
                thumbnail = null;
                attachmentType = ChatMessage.Attachments.eAttachmentType.BINARY;
              }
            }
            else if (Config.FileDialogFilters.IS_SUPPORTED_VIDEO(filePath) && (extension.ToLower() != "xml"))
            {
              attachmentType = ChatMessage.Attachments.eAttachmentType.VIDEO;
            }

            if (thumbnailBytes == null)
            {
              // some other files, auto thumbnailbytes
              try
              {
                thumbnailBytes = ImageHelper.ConvertIconToPNG(ImageHelper.GetFileIcon(filePath));
                thumbnail = ImageHelper.GetBitmapFromByteArray(thumbnailBytes);
                if (attachmentType != ChatMessage.Attachments.eAttachmentType.VIDEO)
                {
                  attachmentType = ChatMessage.Attachments.eAttachmentType.BINARY_WITH_THUMBNAIL;
                }
              }
              catch (Exception ex) { }//no thumbnail
            }

            string filename = System.IO.Path.GetFileName(filePath);
            StringBuilder propertiesBuilder = new StringBuilder();
            propertiesBuilder.AppendLine("File = " + filename);
            propertiesBuilder.Append("Filesize = " + Maths.ConvertDigitalUnitsFromBytes(size));
            ChatMessage.Attachments attachment = new ChatMessage.Attachments()
            {
              MessageType = ChatMessage.Attachments.eMessageType.GENERAL,
              Filename = filename,
              DownloadedPath = filePath,
              AttachmentType = attachmentType,
              thumbnail = thumbnail,
              thumbnailBytes = thumbnailBytes,
              AwaitingUpload = true, // initial condition is awaiting upload, plug into upload manager
              UploadProgress = -1,
              StartedUpload = true,
              Properties = propertiesBuilder.ToString()
            };
            // On null the file stays in files and nothing is queued. On success
            // OnAddGeneralAttachment has already been raised on the UI thread.
            iMessageId = AddGeneralAttachmentToDB(attachment, iProjectID, dbHelper);
            if (iMessageId != null)
            {
              attachment.ID = iMessageId.Value;
              attachment.ProjectID = iProjectID;
              attachment.WorkspaceID = iWorkspaceID;
              AddAttachmentToUploadQueue(attachment);
              if (attachmentType == ChatMessage.Attachments.eAttachmentType.VIDEO)
              {
                AddThumbnailForAttachment(attachment);
              }
            }
          }//file size is ok
          if (iMessageId != null)
          {
            if (completedAttachment == null)
            {
              completedAttachment = new List<string>();
            }
            completedAttachment.Add(filePath);
          }
        }//file exists
      }

      // remove all added files

      if (completedAttachment != null)
      {
        foreach (string completedFile in completedAttachment)
        {
          files.Remove(completedFile);
        }
      }
    }

    /// <summary>
    /// Wraps the whole list of upload files in one PACKAGE attachment. No database row is inserted,
    /// so ID is set to the project ID. OnPackageUpload is raised directly on the calling thread,
    /// without the dispatcher the insert methods use, and before the attachment enters the upload
    /// queue.
    /// </summary>
    public void PreparePackageForUpload(List<ChatMessage.Attachments.UploadFiles> packages, int iProjectID, int iWorkspaceID)
    {
      ChatMessage.Attachments attachment = new ChatMessage.Attachments()
      {
        MessageType = ChatMessage.Attachments.eMessageType.PACKAGE,
        Files = packages,
        AwaitingUpload = true, // initial condition is awaiting upload, plug into upload manager
        UploadProgress = -1,
        StartedUpload = true,
        ID = iProjectID,
        ProjectID = iProjectID,
        WorkspaceID = iWorkspaceID
      };
      this.OnPackageUpload(new PackageUploadArgs() { Attachment = attachment });
      AddAttachmentToUploadQueue(attachment);
    }

    /// <summary>
    /// return message id
    /// </summary>
    /// <param name="attachment"></param>
    /// <param name="iAnnotationID"></param>
    /// <param name="dbHelper"></param>
    /// <returns></returns>
    private int? AddAttachmentToDB(ChatMessage.Attachments attachment, int iAnnotationID, AnnotationsDBHelper dbHelper)
    {
      // The user id comes from the logged-in user on the controller instance, so a user must be
      // logged in before attachments can be stored.
      AXPlayerController controller = AXPlayerController.Instance(null, false, null);
      int iUserID = controller.annotations.loggedInUser.ID;
      DataRow dataRow = null;
      // Each failure type is handled the same way: the error is logged on the UI thread through
      // Dispatcher.Invoke, and the annotations' CurrentConnectionOpen flag is cleared. dataRow
      // stays null, so the method returns null.
      try
      {
        dataRow = dbHelper.InsertAttachment(attachment.AttachmentType, attachment.Filename, attachment.DownloadedPath, attachment.thumbnailBytes, attachment.Properties, iUserID, iAnnotationID);
      }
      catch (NpgsqlException ex)
      {
        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
        controller.annotations.CurrentConnectionOpen = false;
      }
      catch (System.IO.IOException ex)
      {
        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
        controller.annotations.CurrentConnectionOpen = false;
      }
      catch (UnrecognisedPglException ex)
      {
        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
        controller.annotations.CurrentConnectionOpen = false;
      }
      catch (Exception ex)
      {
        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
        controller.annotations.CurrentConnectionOpen = false;
      }
      if (dataRow != null)
      {
        // The inserted row must carry mess_id and ts. These conversions run outside the try block,
        // so a missing or DBNull value throws to the caller.
        int iMessageId = Convert.ToInt32(dataRow["mess_id"]);
        Object obj = dataRow["ts"];
        DateTime timeStamp = Convert.ToDateTime(obj);
        // Dispatcher.Invoke blocks until the UI thread has run OnAddAttachment. Listeners
        // therefore see the new message id before the caller sets the attachment ID and queues the
        // upload.
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
          this.OnAddAttachment(new AttachmentArgs() { AnnotationID = iAnnotationID, Attachment = attachment, MessageID = iMessageId, Timestamp = timeStamp, UserID = iUserID });
        }));
        return iMessageId;
      }
      return null;
    }

    private int? AddGeneralAttachmentToDB(ChatMessage.Attachments attachment, int iProjectID, AnnotationsDBHelper dbHelper)
    {
      // Mirrors AddAttachmentToDB, but inserts through InsertGeneralAttachment keyed by iProjectID
      // and raises OnAddGeneralAttachment, with the same logging and CurrentConnectionOpen
      // handling on failure.
      AXPlayerController controller = AXPlayerController.Instance(null, false, null);

      int iUserID = controller.annotations.loggedInUser.ID;
      DataRow dataRow = null;
      try
      {
        dataRow = dbHelper.InsertGeneralAttachment(attachment.AttachmentType, attachment.Filename, attachment.DownloadedPath, attachment.thumbnailBytes, attachment.Properties, iUserID, iProjectID);
      }
      catch (NpgsqlException ex)
      {
        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
        controller.annotations.CurrentConnectionOpen = false;
      }
      catch (System.IO.IOException ex)
      {
        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
        controller.annotations.CurrentConnectionOpen = false;
      }
      catch (UnrecognisedPglException ex)
      {
        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
        controller.annotations.CurrentConnectionOpen = false;
      }
      catch (Exception ex)
      {
        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
        controller.annotations.CurrentConnectionOpen = false;
      }
      if (dataRow != null)
      {
        int iMessageId = Convert.ToInt32(dataRow["mess_id"]);
        Object obj = dataRow["ts"];
        DateTime timeStamp = Convert.ToDateTime(obj);
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
          this.OnAddGeneralAttachment(new GeneralAttachmentArgs() { ProjectID = iProjectID, Attachment = attachment, MessageID = iMessageId, Timestamp = timeStamp, UserID = iUserID });
        }));
        return iMessageId;
      }
      return null;
    }
    #endregion

    #region file attachments
    /// <summary>
    /// might contain image/file/video attachment with thumbnails and other properties
    /// </summary>
    /// <param name="Filenames">files to add to the upload list of the annotation</param>
    /// <param name="iAnnotationID"></param>
    /// <param name="iWorkspaceID"></param>
    public void AddFileAttachments(List<string> Filenames, int iAnnotationID, int iWorkspaceID)
    {
      // A null or empty list clears the pending entry for this annotation instead of adding
      // nothing, which is how a caller detaches every pending file.
      if ((Filenames == null) || (Filenames.Count == 0))
      { // remove this annotation if file attachments no longer attached
        if (FileAttachments != null)
        {
          FileAttachments.Remove(iAnnotationID);
        }
        return;
      }

      // The dictionary is created lazily, so it can be null until the first non-empty call.
      if (FileAttachments == null)
      {
        FileAttachments = new Dictionary<int, FileAttachmentsForUpload>();
      }
      FileAttachmentsForUpload attachedFile;
      // An existing entry is reused, so repeated calls append to the same Files collection rather
      // than replacing it.
      if (FileAttachments.ContainsKey(iAnnotationID))
      {
        attachedFile = FileAttachments[iAnnotationID];
      }
      else
      {
        attachedFile = new FileAttachmentsForUpload();
        FileAttachments[iAnnotationID] = attachedFile;
      }

      // add files into upload list
      foreach (string filePath in Filenames)
      {
        FileAttachments[iAnnotationID].Files.Add(filePath);
      }
    }

    /// <summary>
    /// Same as AddFileAttachments, but keeps pending paths in GeneralFileAttachments keyed by
    /// project ID. A null or empty list removes that project's entry.
    /// </summary>
    public void AddGeneralFileAttachments(List<string> Filenames, int iProjectID)
    {
      if ((Filenames == null) || (Filenames.Count == 0))
      { // remove this annotation if file attachments no longer attached
        if (GeneralFileAttachments != null)
        {
          GeneralFileAttachments.Remove(iProjectID);
        }
        return;
      }

      if (GeneralFileAttachments == null)
      {
        GeneralFileAttachments = new Dictionary<int, FileAttachmentsForUpload>();
      }
      FileAttachmentsForUpload attachedFile;
      if (GeneralFileAttachments.ContainsKey(iProjectID))
      {
        attachedFile = GeneralFileAttachments[iProjectID];
      }
      else
      {
        attachedFile = new FileAttachmentsForUpload();
        GeneralFileAttachments[iProjectID] = attachedFile;
      }

      // add files into upload list
      foreach (string filePath in Filenames)
      {
        GeneralFileAttachments[iProjectID].Files.Add(filePath);
      }
    }
    #endregion
    #endregion

    #region Projects IA Tree

    #region get projects
    /// <summary>
    /// Checks the name against the user's projects, excluding those in status 5 or 1, so a project
    /// being deleted or in error does not block reuse of its name. With no database available the
    /// method returns false, reporting the name as free.
    /// </summary>
    public bool ProjectNameExists(int iUserID, string sProjectName)
    {
      List<int> statuseDisallow = new List<int>();
      statuseDisallow.Add(5); //deleting
      statuseDisallow.Add(1); //error
      cPostGresDatabase db = dbHelper?.GetDB();
      if (db != null)
      {
        return (db.Projects_ProjectNameExists(iUserID, sProjectName, statuseDisallow));
      }
      return false;
    }

    /// <summary>
    /// Builds project details from one row. It returns null when the row is null or creation_date
    /// is DBNull, so a project without a creation date is treated as not found.
    /// </summary>
    private IAProjectDetails GetProjectDetailsFromDataRow(DataRow row, int iProjectID)
    {
      if (row != null)
      {
        int workspaceID = Convert.ToInt32(row["workspace_id"]);
        string projectName = row["name"].ToString();
        string creator = row["login"].ToString();
        // A DBNull asset_settings becomes null rather than an empty string, which lets
        // UpdateAssetSettingsToUseMasterIfNull pick the project up later.
        string assetSettings = row["asset_settings"] == DBNull.Value ? null : row["asset_settings"].ToString();
        Object objCreationDate = row["creation_date"];
        DateTime creationDate;
        byte[] thumbnail = null;
        // DBNull.ToString() returns an empty string, so AssetMetadata is never null here.
        string sAssetMetadata = row["asset_metadata"].ToString();

        JObject joQCResult = null;
        if (row["qc_result"] != DBNull.Value)
        {
          string sCurrentResult = row["qc_result"].ToString();
          if (sCurrentResult != null)
          {
            // A qc_result that is not valid JSON is ignored, and qcResult is left null.
            try
            {
              joQCResult = JObject.Parse(sCurrentResult);
            }
            catch (Exception ex)
            {
            }
          }
        }

        StringBuilder propertiesBuilder = new StringBuilder();
        propertiesBuilder.AppendLine("Name = " + projectName);
        propertiesBuilder.AppendLine();
        if (row["thumbnail"] != DBNull.Value)
        {
          thumbnail = (byte[])row["thumbnail"];
        }
        if (objCreationDate != DBNull.Value)
        {
          // SpecifyKind only relabels the value as UTC and does not shift the clock, so the
          // database value is taken to be UTC already.
          creationDate = DateTime.SpecifyKind(Convert.ToDateTime(objCreationDate), DateTimeKind.Utc);

          return new IAProjectDetails()
          {
            WorkspaceID = workspaceID,
            ProjectID = iProjectID,
            Creator = creator,
            AssetSettings = assetSettings,
            DateCreated = creationDate,
            ProjectName = projectName,
            Thumbnail = thumbnail,
            qcResult = joQCResult,
            AssetMetadata = sAssetMetadata
          };
        }
        else
        {
          return null;
        }
      }
      return null;
    }

    /// <summary>
    /// Fills AssetSettings for projects that have none from each project's stored original assets,
    /// using one query for the whole batch. Projects with no returned row keep their null or empty
    /// value, and returned rows whose project ID was not requested are ignored.
    /// </summary>
    private void UpdateAssetSettingsToUseMasterIfNull(cPostGresDatabase db, ObservableCollection<IAProjectDetails> projectsList)
    {
      if ((projectsList != null) && (projectsList.Count > 0))
      {
        //find out what projects has no asset setting ID
        Dictionary<int, IAProjectDetails> dictProjectID = new Dictionary<int, IAProjectDetails>();
        List<int> lstProjID = new List<int>();
        for (int iIndex = 0; iIndex < projectsList.Count; iIndex++)
        {
          IAProjectDetails details = projectsList[iIndex];
          if (String.IsNullOrEmpty(details.AssetSettings))
          {
            // Keyed by project ID. If the list holds two details with the same ID, only the later
            // one is updated, though both IDs are sent to the query.
            dictProjectID[details.ProjectID] = details;
            lstProjID.Add(details.ProjectID);
          }
        }

        // Skips the database call when every project already has asset settings.
        if ((lstProjID != null) && (lstProjID.Count > 0))
        {
          DataTable dbRet = db.Project_GetProjectOriginalAssets(lstProjID);
          if (dbRet != null)
          {
            foreach (DataRow row in dbRet.Rows)
            {
              int iProjID = Convert.ToInt32(row["project_id"]);
              if (dictProjectID.ContainsKey(iProjID))
              {
                IAProjectDetails details = dictProjectID[iProjID];
                if (details != null)
                {
                  details.AssetSettings = row["original_assets"].ToString();
                }
              }
            }
          }
        }
      }
    }

    private void UpdateAssetSettingsToUseMasterIfNull(cPostGresDatabase db, IAProjectDetails projDetails)
    {
      // Wraps the single project so both overloads share one code path.
      ObservableCollection<IAProjectDetails> projDetailsList = new ObservableCollection<IAProjectDetails>() { projDetails };
      UpdateAssetSettingsToUseMasterIfNull(db, projDetailsList);
    }

    /// <summary>
    /// Stores the given asset package as the project's original assets. These are what
    /// UpdateAssetSettingsToUseMasterIfNull copies into projects without their own settings. It
    /// opens and closes its own connection, and there is no try, so exceptions reach the caller.
    /// </summary>
    public void SetAsMaster(string sCurrentAssetPackage, int iProjectID, int iUserID)
    {
      cPostGresDatabase db = NewDBInstance();
      db.Project_UpdateOriginalAssets(iProjectID, sCurrentAssetPackage, iUserID);
      db.CloseConnection();
    }

    /// <summary>
    /// Uses a fresh connection and succeeds only when the row exists and has a creation date. Every
    /// exception type maps to the same CouldNotGetProjectFromDB message, so the caller cannot tell
    /// a missing project from a connection error.
    /// </summary>
    public IAProjectResult GetIAProject(int iProjectID)
    {
      IAProjectResult result = new IAProjectResult();
      try
      {
        cPostGresDatabase db = NewDBInstance();
        DataRow dbRet = db.Project_GetIAProjectByID(iProjectID);
        result.project = GetProjectDetailsFromDataRow(dbRet, iProjectID);
        UpdateAssetSettingsToUseMasterIfNull(db, result.project);
        db.CloseConnection();
        if (result.project != null)
        {
          result.success = true;
        }
        else
        {
          result.success = false;
          result.errorMessage = Strings.CouldNotGetProjectFromDB;
        }
      }
      catch (NpgsqlException ex)
      {
        result.success = false;
        result.errorMessage = Strings.CouldNotGetProjectFromDB;
      }
      catch (System.IO.IOException ex)
      {
        result.success = false;
        result.errorMessage = Strings.CouldNotGetProjectFromDB;
      }
      catch (UnrecognisedPglException ex)
      {
        result.success = false;
        result.errorMessage = Strings.CouldNotGetProjectFromDB;
      }
      catch (Exception ex)
      {
        result.success = false;
        result.errorMessage = Strings.CouldNotGetProjectFromDB;
      }
      return result;
    }

    /// <param name="iProjectID"></param>
    /// <param name="iNumItemsPerPage">number of items per page used in the ProjectTree</param>
    /// <returns><para>success - true if no errors enountered, false otherwise</para>
    /// <para>errorMessage - empty on success, otherwise an explanation of the error</para>
    /// <para>pageNumber - the calculated page number based on the ProjectID and number of item per page</para>
    /// </returns>
    public GetPageNumberResult GetPageNumberFromProjectID(int iProjectID, int iNumItemsPerPage)
    {
      GetPageNumberResult result = new GetPageNumberResult();
      try
      {
        // A new instance is opened here and closed after the query, unlike the rename methods,
        // which use the shared dbHelper connection.
        cPostGresDatabase db = NewDBInstance();
        int iUserId = AXPlayerController.Instance(null, false, null).annotations.loggedInUser.ID;

        // The page is computed within the project's own workspace, so the workspace is looked up
        // first from the project ID.
        int iWorkspaceID = db.GetWorkspaceIDFromProjectID(iProjectID); // get work space id from projectId
        List<int> iProjectIDs = new List<int> { iProjectID };
        DataTable dbRet = db.GetProjectPageNumber(iUserId, iWorkspaceID, iNumItemsPerPage, false, null, iProjectIDs);
        db.CloseConnection();

        if (dbRet != null && dbRet.Rows.Count > 0)
        {
          // Only the first row is read. For example, a database page_number of 0 becomes page 1,
          // and 2 becomes 3.
          int iPageNumber = Convert.ToInt32(dbRet.Rows[0]["page_number"]);

          // dbRet page_number is 0 page based, increment page number by 1 to normalise it to 1 page based.
          iPageNumber += 1;

          result.pageNumber = iPageNumber;
          result.success = true;
        }
        else
        {
          // An empty result reports CouldNotGetProjectPageNumberFromDB, while any exception below
          // reports FailedToRenameProjectInDB, so the two cases carry different messages.
          result.success = false;
          result.errorMessage = Strings.CouldNotGetProjectPageNumberFromDB;
        }
      }
      catch (NpgsqlException)
      {
        result.success = false;
        result.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      catch (System.IO.IOException)
      {
        result.success = false;
        result.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      catch (UnrecognisedPglException)
      {
        result.success = false;
        result.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      catch (Exception)
      {
        result.success = false;
        result.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      return result;
    }

    /// <summary>
    /// Renames in the database on the shared dbHelper connection. currentProject's name is updated
    /// whenever a project is loaded, without comparing its ID with iProjectID. projectChangedMade
    /// is set on success, and a null dbHelper ends in the general catch as a failure.
    /// </summary>
    public RenameProjectResult RenameProject(int iProjectID, string sName)
    {
      RenameProjectResult ret = new RenameProjectResult();
      try
      {
        cPostGresDatabase db = dbHelper.GetDB();
        db.Projects_RenameProject(iProjectID, sName);
        if (currentProject != null)
        {
          currentProject.ProjectName = sName;
        }
        projectChangedMade = true;
        ret.success = true;
      }
      catch (NpgsqlException)
      {
        ret.success = false;
        ret.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      catch (System.IO.IOException)
      {
        ret.success = false;
        ret.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      catch (UnrecognisedPglException)
      {
        ret.success = false;
        ret.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      catch (Exception)
      {
        ret.success = false;
        ret.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      return ret;
    }

    /// <summary>
    /// Same pattern as RenameProject for workspaces. It updates currentWorkspace's name when one is
    /// loaded, sets workspaceChangedMade on success, and reports failures with the
    /// FailedToRenameProjectInDB message.
    /// </summary>
    public RenameWorkspaceResult RenameWorkspace(int iWorkspaceID, string sName)
    {
      RenameWorkspaceResult ret = new RenameWorkspaceResult();
      try
      {
        cPostGresDatabase db = dbHelper.GetDB();
        db.Workspace_RenameWorkspace(iWorkspaceID, sName);
        if (currentWorkspace != null)
        {
          currentWorkspace.Name = sName;
        }
        workspaceChangedMade = true;
        ret.success = true;
      }
      catch (NpgsqlException)
      {
        ret.success = false;
        ret.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      catch (System.IO.IOException)
      {
        ret.success = false;
        ret.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      catch (UnrecognisedPglException)
      {
        ret.success = false;
        ret.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      catch (Exception)
      {
        ret.success = false;
        ret.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      return ret;
    }

    /// <summary>
    /// Only the database row and the workspaceChangedMade flag change, because no in-memory folder
    /// object is updated here.
    /// </summary>
    public RenameFolderResult RenameFolder(int iFolderID, string sName)
    {
      RenameFolderResult ret = new RenameFolderResult();
      try
      {
        cPostGresDatabase db = dbHelper.GetDB();
        db.Workspace_RenameFolder(iFolderID, sName);
        workspaceChangedMade = true;
        ret.success = true;
      }
      catch (NpgsqlException)
      {
        ret.success = false;
        ret.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      catch (System.IO.IOException)
      {
        ret.success = false;
        ret.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      catch (UnrecognisedPglException)
      {
        ret.success = false;
        ret.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      catch (Exception)
      {
        ret.success = false;
        ret.errorMessage = Strings.FailedToRenameProjectInDB;
      }
      return ret;
    }

    public IAProjectsResults GetIAProjectsForUser(int iUserID, int iPageNumber, int iNumItemsPerPage, string sSearchProjectName=null)
    {
      // Uses the shared cPostGresDatabase instance and has no try, so exceptions from the overload
      // reach the caller.
      cPostGresDatabase db = cPostGresDatabase.Instance();
      return GetIAProjectsForUser(db, iUserID, iPageNumber, iNumItemsPerPage, sSearchProjectName);
    }

    /// <summary>
    /// Any exception is swallowed and turned into a null return, so callers must null-check the
    /// result instead of looking for an error message.
    /// </summary>
    public IAProjectsResultsWithUnreadMessages GetIAProjectsForWorkspace(int iUserID, int iWorkspaceID, int iPageNumber, int iNumItemsPerPage, bool bSortCreationdate, string sSearchProjectName = null)
    {
      try
      {
        cPostGresDatabase db = cPostGresDatabase.Instance();
        return GetIAProjectsForWorkspace(db,iUserID, iWorkspaceID, iPageNumber, iNumItemsPerPage, bSortCreationdate, true, sSearchProjectName);
      }
      catch (Exception ex)
      {
        return null;
      }
    }
    #endregion

    #region workspace settings
    /// <summary>
    /// Loads the workspace, replaces its Settings object wholesale and saves it through the
    /// AnnotationProjectManager singleton's workspace manager. Only a failed lookup returns success
    /// false. Exceptions from the lookup or the save are not caught and reach the caller.
    /// </summary>
    public SetWorkspaceSettingsResult SetIAWorkspaceSettings(int iWorkspaceID, WorkspaceDetails.Settings workspaceSettings)
    {
      SetWorkspaceSettingsResult ret = new SetWorkspaceSettingsResult();
      cPostGresDatabase db = cPostGresDatabase.Instance();
      WorkspaceDetails workspaceDetails = WorkspaceTree.GetWorkspaceDetails(iWorkspaceID, db);
      if (workspaceDetails == null)
      {
        ret.success = false;
        ret.errorMessage = Strings.FailedToGetWorkspacesFromDatabase;
        return ret;
      }
      ret.workspaceID = workspaceDetails.WorkspaceID;
      workspaceDetails.WorkspaceSettings = workspaceSettings;
      Singleton<AnnotationProjectManager>.Instance.workspaceManager.SaveSettings(workspaceDetails);
      ret.success = true;
      return ret;
    }
    #endregion

    #region workspace folder tree
    /// <summary>
    /// gets all the folders and files, need to use the tree iterator to get the
    /// specific one that is loaded in raw
    /// </summary>
    /// <param name="iWorkspaceID"></param>
    /// <returns></returns>
    public WorkspaceDetails GetWorkspaceDetails(int iWorkspaceID)
    {
      // Returns null when there is no helper or it yields no connection, so callers see "no
      // database" and "no workspace" the same way.
      cPostGresDatabase db = dbHelper?.GetDB();
      if (db != null)
      {
        return (WorkspaceTree.GetWorkspaceDetails(db, iWorkspaceID, true));
      }
      return (null);
    }
    #endregion

    #region library gets
    /// <summary>
    /// Builds one entry per row returned for the folder. A row with no group_id is the Everyone
    /// group, given ID -1 and AllPrivileges. A group counts as included when the row's folder_id
    /// equals iFolderID.
    /// </summary>
    public ObservableCollection<Groups> GetFolderGroups(cPostGresDatabase db, int iFolderID, bool bIsSharedFolder)
    {
      ObservableCollection<Groups> groups = new ObservableCollection<Groups>();

      DataTable dataTable = db.Folders_GetFolderGroups(iFolderID);
      int includeCount = 0;
      bool includeEveryoneGroup = false;
      if (dataTable != null)
      {
        foreach (DataRow dataRow in dataTable.Rows)
        {
          // For example, with iFolderID 12, a row with folder_id 12 is included and counted, while
          // a row with DBNull or another folder_id is listed but not included.
          bool toBeIncluded = ((dataRow["folder_id"] != DBNull.Value) && (Convert.ToInt32(dataRow["folder_id"]) == iFolderID));

          if (toBeIncluded)
          {
            includeCount += 1;
          }

          int groupID;
          string groupName;
          int rights = 0;
          if (dataRow["group_id"] == DBNull.Value)
          {
            // -1 is the ID shared by every Everyone entry, whether it comes from a row or is
            // inserted below.
            groupID = -1;
            groupName = Strings.Everyone;
            includeEveryoneGroup = true;
            rights = AllPrivileges;
          }
          else
          {
            groupID = Convert.ToInt32(dataRow["group_id"]);
            groupName = dataRow["name"].ToString();
            rights = Convert.ToInt32(dataRow["group_rights"]);
          }
          groups.Add(new Groups() { IncludeGroup = toBeIncluded, groupDetails = new FolderGroup() { ID = groupID, rights = rights, GroupName = groupName, listOfRights = GetRightsInfo(rights) } });
        }
      }

      // insert everyone group if not found
      if (!includeEveryoneGroup)
      {
        // When no Everyone row came back, one is inserted at index 0. It is included only when no
        // other group was included and the folder is shared. For example, a shared folder whose
        // rows all have a null folder_id gets Everyone included, while a single matching group row
        // makes includeCount 1 and leaves Everyone excluded.
        groups.Insert(0, new Groups() { IncludeGroup=((includeCount==0)&bIsSharedFolder), groupDetails = new FolderGroup() {  ID = -1, rights = AllPrivileges, GroupName = Strings.Everyone, listOfRights = GetRightsInfo(AllPrivileges) } });
      }

      return (groups);
      }
    #endregion
  }
  #endregion
}
