/*
 * Defines the record types that carry rows for users, annotations, messages, projects, workspaces,
 * profiles, QC data and settings, and runs the queries that use them. Every database call goes
 * through m_DBConnector, mostly with a dictionary of named parameters. The workspace member and
 * parent inserts build one multi-row INSERT with numbered parameter names, so a whole list is
 * written in a single statement. Status and per-user settings methods first check whether a row
 * exists, then insert or update. Whitelist_Save depends on its order of steps: it makes sure the
 * flag row exists, sets the flag, clears the email table, then re-inserts each entry.
 */
using DatabaseCOM;
using Newtonsoft.Json;
using Npgsql;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using Whitelist = IrisDB.DorsaDex.Whitelist;

namespace IrisDB
{
  public partial class cPostGresDatabase : IcDatabase, IDisposable
  {
    #region Constructor / Destructor
    #region Class Members
    #region UsersTypes
    /// <summary>
    /// Row carrier for user data, passed in and out of the database as plain properties with no
    /// logic of its own.
    /// </summary>
    public class UserDetails
    {
      public int UserID { get; set; } //Not used when inserting for first time, used when retrieving,deleting or updating. This is automatically generated in the database
      public bool SuperUser { get; set; }
      public int StatusID { get; set; }
      public string Name { get; set; }
      public string Login { get; set; }
      public string FirstName { get; set; }
      public string LastName { get; set; }
      public string Company { get; set; }
      public string DiallingCode { get; set; }
      public string TelephoneNumber { get; set; }
      public string Extension { get; set; }
      public string Country { get; set; }
      public string License { get; set; }
      public int LicenseType { get; set; }
      public int UserRights { get; set; }
      public int NewUserID { get; set; }
    }

    public void Workspaces_InsertWorkspaceMembers(List<WorkspaceMemberDetails> workspaceMembers)
    {
      // Leaving early matters here, because "values " followed by no tuples would be invalid SQL.
      if (workspaceMembers == null || workspaceMembers.Count == 0)
        return;

      // iCount makes each row's parameter keys unique, since Dictionary.Add throws on a duplicate
      // key. It also decides whether a comma goes before the tuple.
      int iCount = 0;

      Dictionary<string, object> aParams = new Dictionary<string, object>();
      //Builds a string for inserting multiple rows at the same time
      StringBuilder sSql = new StringBuilder(
        @"insert into workspacemembers 
(workspace_id,member_id,
date_added,start_date,end_date,
user_rights,view_message_history,layout) 
values ");
      foreach (WorkspaceMemberDetails workspaceMember in workspaceMembers)
      {
        // For example, the third member (iCount 2) gets "@WorkspaceID2" and "@MemberID2".
        string sWorkspaceIDKey = "@WorkspaceID" + iCount.ToString();
        string sMemberIDKey = "@MemberID" + iCount.ToString();

        string sDateAddedKey = "@DateAdded" + iCount.ToString();
        string sStartDateKey = "@StartDate" + iCount.ToString();
        string sEndDateKey = "@EndDate" + iCount.ToString();

        string sRightsKey = "@UserRights" + iCount.ToString();
        string sViewHistoryKey = "@ViewMessageHistory" + iCount.ToString();
        string sLayoutKey = "@Layout" + iCount.ToString();

        aParams.Add(sWorkspaceIDKey, workspaceMember.NewWorkspaceID);
        aParams.Add(sMemberIDKey, workspaceMember.NewMemberID);

        // The three dates are bound as strings and turned into timestamps inside SQL, so each must
        // match the 'YYYY-MM-DD HH24:MI:SS' pattern used below.
        aParams.Add(sDateAddedKey, workspaceMember.DateAdded);
        aParams.Add(sStartDateKey, workspaceMember.StartDate);
        aParams.Add(sEndDateKey, workspaceMember.EndDate);

        aParams.Add(sRightsKey, workspaceMember.UserRights);
        aParams.Add(sViewHistoryKey, workspaceMember.ViewMessageHistory);
        aParams.Add(sLayoutKey, workspaceMember.Layout);

        StringBuilder sValues = new StringBuilder();
        // Only the second and later tuples get a leading comma, which keeps the VALUES list well
        // formed.
        if (iCount > 0)
          sValues.Append(",");
        sValues.Append("(");
        sValues.Append(sWorkspaceIDKey);
        sValues.Append(",");
        sValues.Append(sMemberIDKey);
        sValues.Append(",");
        // TO_TIMESTAMP parses the string parameter with a 24-hour clock; a string in any other
        // layout makes the server reject the statement.
        sValues.Append("TO_TIMESTAMP(" + sDateAddedKey + ",'YYYY-MM-DD HH24:MI:SS')");
        sValues.Append(",");
        sValues.Append("TO_TIMESTAMP(" + sStartDateKey + ",'YYYY-MM-DD HH24:MI:SS')");
        sValues.Append(",");
        sValues.Append("TO_TIMESTAMP(" + sEndDateKey + ",'YYYY-MM-DD HH24:MI:SS')");



        sValues.Append(",");
        sValues.Append(sRightsKey);
        sValues.Append(",");
        sValues.Append(sViewHistoryKey);

        sValues.Append(",");
        sValues.Append(sLayoutKey);

        sValues.Append(")");

        sSql.Append(sValues);

        iCount++;
      }

      // One round trip for the whole list; the parameter count grows by eight for each member.
      m_DBConnector.ExecuteNonQuery(sSql.ToString(), aParams);
    }

    /// <summary>
    /// Same multi-row pattern as the member insert, with three parameters per row. Each row links
    /// NewWorkspaceID to the shared parent folder, and the member's NewMemberID goes into the
    /// user_id column.
    /// </summary>
    public void Workspaces_InsertWorkspaceParents(List<WorkspaceMemberDetails> workspaceMembers, int iParentID)
    {

      if (workspaceMembers == null || workspaceMembers.Count == 0)
        return;

      int iCount = 0;

      Dictionary<string, object> aParams = new Dictionary<string, object>();
      //Builds a string for inserting multiple rows at the same time
      StringBuilder sSql = new StringBuilder(
        @"insert into workspaceparents 
(workspace_id,parent_folder_id,user_id) 
values ");
      foreach (WorkspaceMemberDetails workspaceMember in workspaceMembers)
      {
        string sWorkspaceIDKey = "@WorkspaceID" + iCount.ToString();
        string sParentFolderIDKey = "@ParentFolderID" + iCount.ToString();
        string sUserIDKey = "@UserID" + iCount.ToString();

        aParams.Add(sWorkspaceIDKey, workspaceMember.NewWorkspaceID);
        // The same iParentID is bound again for every row under a new numbered name, rather than
        // as one shared parameter.
        aParams.Add(sParentFolderIDKey, iParentID);
        aParams.Add(sUserIDKey, workspaceMember.NewMemberID);


        StringBuilder sValues = new StringBuilder();
        if (iCount > 0)
          sValues.Append(",");
        sValues.Append("(");
        sValues.Append(sWorkspaceIDKey);
        sValues.Append(",");
        sValues.Append(sParentFolderIDKey);
        sValues.Append(",");
        sValues.Append(sUserIDKey);
        sValues.Append(")");

        sSql.Append(sValues);

        iCount++;
      }

      m_DBConnector.ExecuteNonQuery(sSql.ToString(), aParams);
    }

    /// <summary>
    /// Sets the user rights override for a given user, matching login and workspace id
    /// </summary>
    /// <param name="iWorkspaceID"></param>
    /// <param name="sLogin"></param>
    public void Workspaces_SetWorkspaceRightsOverride( int iWorkspaceID, string sLogin, int iRights )
    {
      Dictionary<string, object> aParams = new Dictionary<string, object>();
      aParams.Add("@WSID", iWorkspaceID);
      aParams.Add("@Login", sLogin);
      aParams.Add("@Rights", iRights);

      // Works as an upsert. The CTE updates rows whose login matches after lower() and trim() on
      // both sides; only if it returned no row does the INSERT add one. Matching ignores case and
      // surrounding spaces, so " ABC" and "abc" hit the same row. An inserted row keeps the login
      // exactly as passed.
      m_DBConnector.ExecuteNonQuery(@"WITH upsert AS (
     UPDATE WorkspaceRightsOverrides SET override_rights=@Rights 
     WHERE lower(trim(login))=lower(trim(@Login)) AND workspace_id=@WSID
     RETURNING *
)
INSERT INTO WorkspaceRightsOverrides (workspace_id, login, override_rights)
SELECT @WSID, @Login, @Rights
WHERE NOT EXISTS (SELECT * FROM upsert)", aParams);

    }

    /// <summary>
    /// Deletes the user rights override for a given workspace and user
    /// </summary>
    /// <param name="iWorkspaceID"></param>
    /// <param name="sLogin"></param>
    public void Workspaces_DeleteWorkspaceRightsOverride( int iWorkspaceID, string sLogin )
    {
      Dictionary<string, object> aParams = new Dictionary<string, object>();
      aParams.Add("@WSID", iWorkspaceID);
      aParams.Add("@Login", sLogin);

      // Uses the same lowered, trimmed comparison as the override upsert, so it removes an
      // override stored under any case or spacing variant of the login.
      m_DBConnector.ExecuteNonQuery(@"delete from WorkspaceRightsOverrides where lower(trim(login))=lower(trim(@Login)) AND workspace_id=@WSID", aParams);
    }

    /// <summary>
    /// Returns the IDs from the list that are no longer in workspaces. With [3, 7] and only
    /// workspace 3 present, the result is one row with id 7. unnest keeps duplicates, so a repeated
    /// missing ID appears twice. A null or empty list returns null, not an empty table.
    /// </summary>
    public DataTable Workspaces_GetDeletedWorkspacesByID( List<int> checkDeletedWorkspaceIDs )
    {
      if (checkDeletedWorkspaceIDs != null && checkDeletedWorkspaceIDs.Count > 0)
      {
        int[] wsIDs = checkDeletedWorkspaceIDs.ToArray();

        Dictionary<string, object> aParams = new Dictionary<string, object>();
        // The array is wrapped in ValueWithType flagged Integer|Array so it binds as a PostgreSQL
        // integer array, matching the ::integer[] cast the query applies before unnest.
        aParams.Add("@wsIDs", new cNpgsqlConnector.ValueWithType() { type = NpgsqlTypes.NpgsqlDbType.Integer | NpgsqlTypes.NpgsqlDbType.Array, value = wsIDs });

        return m_DBConnector.ExecuteSQL_to_DataTable(@"SELECT id
FROM unnest(@wsIDs::integer[]) AS id
WHERE id NOT IN (SELECT workspace_id FROM workspaces)", aParams);
      }

      // Callers must handle null here as well as an empty DataTable.
      return null;
    }

    /// <summary>
    /// Same approach as the workspace check, applied to folder_id in folders; it also returns null
    /// for a null or empty list.
    /// </summary>
    public DataTable Workspaces_GetDeletedFoldersByID( List<int> checkDeletedFolderIDs )
    {
      if (checkDeletedFolderIDs != null && checkDeletedFolderIDs.Count > 0)
      {
        int[] folderIDs = checkDeletedFolderIDs.ToArray();

        Dictionary<string, object> aParams = new Dictionary<string, object>();
        aParams.Add("@folderIDs", new cNpgsqlConnector.ValueWithType() { type = NpgsqlTypes.NpgsqlDbType.Integer | NpgsqlTypes.NpgsqlDbType.Array, value = folderIDs });

        return m_DBConnector.ExecuteSQL_to_DataTable(@"SELECT id
FROM unnest(@folderIDs::integer[]) AS id
WHERE id NOT IN (SELECT folder_id FROM folders)", aParams);
      }
      return null;
    }
    #endregion UserTypes
    #region AnnotationsTypes

    /// <summary>
    /// Row carrier for an annotation. Frame numbers are long, and the timestamp and timecode values
    /// are kept as strings.
    /// </summary>
    public class AnnotationDetails
    {
      public int AnnotationID { get; set; } //Not used when inserting for first time, used when retrieving,deleting or updating. This is automatically generated in the database
      public int ProjectID { get; set; }
      public long FrameNumber { get; set; }
      public long FrameNumberEnd { get; set; }
      public string Username { get; set; }
      public string Colour { get; set; }
      public string TimeStamp { get; set; }
      public string AnnotationText { get; set; }
      public int Priority { get; set; }
      public string CTC { get; set; } //can be NULL
      public string Timecode { get; set; } //can be NULL
      public string TimecodeEnd { get; set; } //can be NULL
      public string Time { get; set; } //can be NULL
      public string TimeEnd { get; set; } //can be NULL
      public int NewAnnotationID { get; set; }
      public int NewProjectID { get; set; }

      /// <summary>
      /// Type holds an ANN_TYPE value, kept alongside SegmentData as part of the annotation record.
      /// </summary>
      public ANN_TYPE Type { get; set; }
      public string SegmentData { get; set; }
    }

    /// <summary>
    /// Row carrier for one drawn shape attached to an annotation; position and size are doubles and
    /// Shape is an int code.
    /// </summary>
    public class AnnotationShapeDetails
    {
      public int ShapeID { get; set; }
      public int AnnotationID { get; set; }
      public string Colour { get; set; }
      public int Shape { get; set; }
      public string AnnotationShapeText { get; set; }
      public int LineType { get; set; }
      public double LineThickness { get; set; }
      public string FontName { get; set; }
      public int FontSize { get; set; }
      public double Xpos { get; set; }
      public double Ypos { get; set; }
      public double Width { get; set; }
      public double Length { get; set; }
      public double OriginalHeight { get; set; }
      public int NewAnnotationID { get; set; }
    }

    /// <summary>
    /// Carries an annotation's new frame range and start/end strings after an edit; its property
    /// names are lower camel case, unlike the other records.
    /// </summary>
    public class EditedAnnotation
    {
      public string Editedduration { get; set; }
      public int annotationID { get; set; }
      public long frameNumber { get; set; }
      public long frameNumberEnd { get; set; }
      public string start { get; set; }
      public string end { get; set; }
    }
    #endregion AnnotationsTypes

    #region Audio Mixers Profiles Types
    /// <summary>
    /// Uses public fields rather than properties. id is nullable, and group_ids lists the groups
    /// linked to the profile.
    /// </summary>
    public class AudioMixingsProfiles_Data
    {
      public int? id;
      public string description;
      public string data_json;
      public int user_id;
      public List<int> group_ids;
    }
    #endregion

    #region AudioMixingsProfilesTypes
    public class AudioMixingsProfiles_SaveProfileResult
    {
      /// <summary>
      /// FAIL is the first member and so has value 0; a result whose state is never assigned reads
      /// as FAIL.
      /// </summary>
      public enum State
      {
        FAIL,
        SUCCESS,
        SAME_DESCRIPTION_EXIST,
        PROFILE_ID_NOT_EXIST
      }


      /// <summary>
      /// saveNewID and saveOverwriteID are separate nullable IDs, so a result can carry either,
      /// both or neither.
      /// </summary>
      public State state
      {
        get;
        set;
      }


      public int? saveNewID
      {
        get;
        set;
      }


      public int? saveOverwriteID
      {
        get;
        set;
      }

    }

    public struct AudioMixingsProfiles_RemoveProfileResult
    {
      /// <summary>
      /// This is a struct, so default(AudioMixingsProfiles_RemoveProfileResult) has state FAIL, the
      /// zero enum value.
      /// </summary>
      public enum State
      {
        FAIL,
        SUCCESS
      }

      public State state
      {
        get;
        set;
      }

    }


    public struct AudioMixingsProfiles_RenameProfileResult
    {
      /// <summary>
      /// As with the other results, an unassigned state defaults to FAIL.
      /// </summary>
      public enum State
      {
        FAIL,
        SUCCESS,
        SAME_DESCRIPTION_EXIST,
        PROFILE_ID_NOT_EXIST
      }

      public State state
      {
        get;
        set;
      }
    }


    #endregion

    #region AudioRoutingProfilesTypes
    /// <summary>
    /// setting_json holds the routing settings as a JSON string; id is nullable.
    /// </summary>
    public class AudioRoutingProfiles_Data
    {
      public int? id;
      public string description;
      public string setting_json; //string format
      public string activation_code;
      public int user_id;
    }

    public class AudioRoutingProfiles_SaveProfileResult
    {
      /// <summary>
      /// FAIL is again the zero value and so the default state.
      /// </summary>
      public enum State
      {
        FAIL,
        SUCCESS,
        SAME_DESCRIPTION_EXIST
      }


      public State state
      {
        get;
        set;
      }

    }

    #endregion

    #region Environment Profile Preset
    /// <summary>
    /// Preset record with a nullable id, a JSON payload string and a creation date.
    /// </summary>
    public class EnvironmentProfilePreset_Data
    {
      public int? id;
      public string description;
      public string data_json;
      public DateTime creation_date;
    }
    #endregion

    #region Environment Profile

    /// <summary>
    /// Same shape as the audio mixing profile data: nullable id, JSON string, owner user_id and
    /// linked group_ids.
    /// </summary>
    public class EnvironmentProfile_Data
    {
      public int? id;
      public string description;
      public string data_json;
      public int user_id;
      public List<int> group_ids;
    }

    public class EnvironmentProfile_SaveProfileResult
    {
      /// <summary>
      /// FAIL is the zero, default value of State.
      /// </summary>
      public enum State
      {
        FAIL,
        SUCCESS,
        SAME_DESCRIPTION_EXIST,
        PROFILE_ID_NOT_EXIST
      }


      public State state
      {
        get;
        set;
      }


      public int? saveNewID
      {
        get;
        set;
      }


      public int? saveOverwriteID
      {
        get;
        set;
      }

    }

    /// <summary>
    /// As a struct with a FAIL-first enum, its default value reports FAIL.
    /// </summary>
    public struct EnvironmentProfile_RemoveProfileResult
    {
      public enum State
      {
        FAIL,
        SUCCESS
      }

      public State state
      {
        get;
        set;
      }

    }


    /// <summary>
    /// Rename result with the same four states as the save result; an unset state reads as FAIL.
    /// </summary>
    public struct EnvironmentProfile_RenameProfileResult
    {
      public enum State
      {
        FAIL,
        SUCCESS,
        SAME_DESCRIPTION_EXIST,
        PROFILE_ID_NOT_EXIST
      }

      public State state
      {
        get;
        set;
      }
    }

    /// <summary>
    /// Pairs a group ID with an environment profile held as a string.
    /// </summary>
    public class GroupEnvironmentProfile
    {
      public int groupID;

      public string environmentProfile;
    }

    #endregion

    #region IrisAnywhere_Settings
    /// <summary>
    /// user_id is nullable; both settings and the docking layout are held as strings.
    /// </summary>
    public class IrisAnywhere_Settings_SettingsData
    {
      public int? user_id;
      public string settings;
      public string browser_client_docking_layout;
    }
    #endregion

    #region MultiFactorAuthenticationSettings
    /// <summary>
    /// Holds the on/off flag together with the SMTP settings object.
    /// </summary>
    public class MultiFactorAuthenticationSettings
    {
      public bool is_enabled;
      public IXVELIO.Util.Email.SMTPSetting smtp_settings;
    }
    #endregion

    #region QCReports
    /// <summary>
    /// data holds a JSON document as bytes rather than as a string.
    /// </summary>
    public class QCReport_Data
    {
      public int id;
      public int config_id;
      public byte[] data; //json string
      public DateTime last_updated_at;

      /// <summary>
      /// Computed from config_id: -1 gives true, and 0 or any positive value gives false.
      /// </summary>
      public bool is_default_config {  get {  return config_id < 0; } }
    }
    #endregion

    #region QCResults
    public class QCResult_Form_Data
    {
      public int? id;
      public byte[] data; //json string
      public DateTime last_updated_at;

      /// <summary>
      /// Unlike QCReport_Data, default-ness is a stored flag here, not derived from an ID.
      /// </summary>
      public bool is_default;
    }

    /// <summary>
    /// value is a short code; both colours are kept as strings.
    /// </summary>
    public class QCResult_Status_Data
    {
      public short value;
      public string description;
      public string backgroundColor;
      public string foregroundColor;
    }
    #endregion

    #region ServicesAdminType

    /// <summary>
    /// Carries a username and password for LDAP queries as plain strings.
    /// </summary>
    public class ActiveDirectory_LDAPQueryCredentials
    {
      public string username { get; set; }
      public string password { get; set; }
    }

    #endregion

    #region MessagingTypes
    /// <summary>
    /// Row carrier for a message tied to a project. SentMessageID and MessageSource are nullable,
    /// unlike the other IDs.
    /// </summary>
    public class GeneralMessageDetails
    {
      public int MessageID { get; set; } //Not used when inserting for first time, used when retrieving,deleting or updating. This is automatically generated in the database
      public int Status { get; set; } //0 Not received, 1 Received
      public int ProjectID { get; set; }
      public string MessageText { get; set; }
      public int SenderID { get; set; }
      public string SentTime { get; set; }
      public int AttachmentType { get; set; } //0 = Thumbnail, 1 = File
      public byte[] Attachment { get; set; }
      public string Filename { get; set; }
      public string AttachmentProperties { get; set; }
      public byte[] AttachmentThumbnail { get; set; } //If the attachment is a file, a thumbnail needs to be inserted
      public string FolderLocation { get; set; }
      public string AttachmentDownloadedPath { get; set; }
      public int NewProjectID { get; set; }
      public int NewMessageID { get; set; }
      public int NewSenderID { get; set; }
      public int? SentMessageID { get; set; }
      public int? MessageSource { get; set; }
    }

    /// <summary>
    /// Tracks one receiver's copy of a sent message and where its attachment was downloaded.
    /// </summary>
    public class GeneralReceivedMessageDetails
    {
      public int ReceivedMessageID { get; set; }
      public int ReceiverID { get; set; }
      public int SentMessageID { get; set; }
      public bool MessageReceived { get; set; }
      public string AttachmentDownloadedPath { get; set; }
      public int NewReceiverID { get; set; }
      public int NewSentMessageID { get; set; }
    }

    /// <summary>
    /// Same layout as GeneralMessageDetails, but tied to an annotation instead of a project.
    /// </summary>
    public class MessageDetails
    {
      public int MessageID { get; set; } //Not used when inserting for first time, used when retrieving,deleting or updating. This is automatically generated in the database
      public int Status { get; set; } //0 Not received, 1 Received
      public int AnnotationID { get; set; }
      public string MessageText { get; set; }
      public int SenderID { get; set; }
      public string SentTime { get; set; }
      public int AttachmentType { get; set; } //0 = Thumbnail, 1 = File
      public byte[] Attachment { get; set; }
      public string Filename { get; set; }
      public string AttachmentProperties { get; set; }
      public byte[] AttachmentThumbnail { get; set; } //If the attachment is a file, a thumbnail needs to be inserted
      public string FolderLocation { get; set; }
      public string AttachmentDownloadedPath { get; set; }
      public int NewAnnotationID { get; set; }
      public int NewSenderID { get; set; }
      public int NewMessageID { get; set; }
    }

    public class ReceivedMessageDetails
    {
      public int ReceivedMessageID { get; set; }
      public int ReceiverID { get; set; }
      public int SentMessageID { get; set; }
      public bool MessageReceived { get; set; }
      public string AttachmentDownloadedPath { get; set; }
      public int NewSentMessageID { get; set; }
      public int NewReceiverID { get; set; }
    }
    #endregion

    #region MetadataManagementTypes
    /// <summary>
    /// Metadata template record; TemplateJSON holds the template as a JSON string.
    /// </summary>
    public class MetadataTemplateDetails
    {
      public int MetadataTemplateID { get; set; }
      public string Description { get; set; }
      public string TemplateJSON { get; set; }
      public string ActivationCode { get; set; }
      public int UserID { get; set; }
      public int NewUserID { get; set; }
      public int NewMetadataTemplateID { get; set; }
    }
    #endregion

    #region ProjectsTypes
    /// <summary>
    /// Membership row linking a member to a project, with per-member settings and metadata strings
    /// and dates kept as strings.
    /// </summary>
    public class ProjectMemberDetails
    {
      public int ProjectID { get; set; }
      public int MemberID { get; set; }
      public string AssetSettings { get; set; }
      public string ProjectAssetMetadata { get; set; }
      public string ProjectSettings { get; set; }
      public bool ViewMessageHistory { get; set; }
      public string DateAdded { get; set; }
      public string StartDate { get; set; }
      public string EndDate { get; set; }
      public int ProjectUserRights { get; set; }
      public byte[] Thumbnail { get; set; }
      public string AssetMetadata { get; set; }
      public string FullAssetMetadata { get; set; }
      public int NewProjectID { get; set; }
      public int NewMemberID { get; set; }
    }

    /// <summary>
    /// Project record; SegmentDataList and QCResult are strings stored with the project.
    /// </summary>
    public class ProjectDetails
    {
      public int ProjectID { get; set; }
      public string OriginalAssets { get; set; }
      public string Name { get; set; }
      public int StatusID { get; set; } //This is really only here because we need to Rename the status names using this class
      public string CreationDate { get; set; }
      public int UserID { get; set; }
      public string AssetMetadata { get; set; }
      public string Settings { get; set; }
      public int WorkspaceID { get; set; }
      public bool AddedPredefinedAnnotations { get; set; }
      public bool TimecodedAnnotations { get; set; }
      public string FolderLocation { get; set; }
      public string Description { get; set; }
      public int NewWorkspaceID { get; set; }
      public int NewUserID { get; set; }
      public int NewProjectID { get; set; }
      public string SegmentDataList { get; set; }
      public string QCResult { get; set; }
    }

    #endregion

    #region WorkspaceTypes
    /// <summary>
    /// Workspace record; the metadata template IDs are nullable because a workspace may have none.
    /// </summary>
    public class WorkspaceDetails
    {
      public int WorkspaceID { get; set; } //Not used when inserting for first time, used when retrieving,deleting or updating. This is automatically generated in the database
      public string Name { get; set; }
      public string CreationDate { get; set; }
      public string Settings { get; set; }
      public int Status { get; set; }
      public int Creator { get; set; }
      public int? MetadataTemplateID { get; set; } //can be NULL
      public int? NewMetadataTemplateID { get; set; } //can be NULL
      public int NewCreator { get; set; }
      public int NewWorkspaceID { get; set; }
    }

    /// <summary>
    /// The insert methods above read NewWorkspaceID and NewMemberID from this type; they do not
    /// read WorkspaceID or MemberID.
    /// </summary>
    public class WorkspaceMemberDetails
    {
      public int WorkspaceID { get; set; }
      public int MemberID { get; set; }
      public string DateAdded { get; set; }
      public string StartDate { get; set; }
      public string EndDate { get; set; }
      public int UserRights { get; set; }
      public bool ViewMessageHistory { get; set; }
      public string Layout { get; set; }
      public int NewWorkspaceID { get; set; }
      public int NewMemberID { get; set; }
    }

    #endregion

    #region IRIS_Settings_User
    /// <summary>
    /// user_id is nullable; settings holds JSON text, which SaveSettings binds as a json parameter.
    /// </summary>
    public class User_Iris_Settings_Data
    {
      public int? user_id;
      public string settings;
    }

    #endregion


    #endregion
    #endregion

    #region Methods
    #region Class Methods

    #region Status Table

    /// <summary>
    /// returns true if a status exists by name - false otherwise
    /// </summary>
    /// <param name="sStatusName"></param>
    /// <returns></returns>
    public bool Status_StatusExists(string sStatusName)
    {
      Dictionary<string, object> aParams = new Dictionary<string, object>();
      aParams.Add("@statusName", sStatusName);

      // Compares status_name with plain equality, unlike the login matching above, which lowers
      // and trims.
      return (m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(status_id) FROM status WHERE status_name=@statusName", aParams) > 0);
    }



    /// <summary>
    /// Updates the Status table, renames a status type with a new name
    /// </summary>
    /// <param name="sOldName"></param>
    /// <param name="sNewName"></param>
    public void Status_UpdateStatus(string sOldName, string sNewName)
    {
      Dictionary<string, object> aParams = new Dictionary<string, object>();
      aParams.Add("@oldName", sOldName);
      aParams.Add("@newName", sNewName);

      // Renames every row carrying the old name; if none match, nothing changes and no error is
      // raised.
      m_DBConnector.ExecuteNonQuery("UPDATE status set status_name=@newName where status_name=@oldName", aParams);
    }
    #endregion

    #region Status
    /// <summary>
    /// Creates a new status if it doesn't already exist
    /// </summary>
    /// <param name="sName"></param>
    /// <returns></returns>
    public int? Status_InsertStatusIfNotExists(string sName)
    {
      // Returns null when the status already exists, not the existing ID; a caller that needs the
      // ID in that case must look it up, for example with Status_GetStatusByName.
      int? iStatusID = null;
      if (!Status_StatusExists(sName))
      {
        Dictionary<string, object> aParams = new Dictionary<string, object>();
        aParams.Add("@name", sName);
        // "returning status_id" makes the INSERT yield the generated key as a scalar; the embedded
        // \r\n is only whitespace inside the SQL.
        iStatusID = m_DBConnector.ExecuteSQL_to<int>("INSERT INTO status (status_name) VALUES\r\n                    (@name) returning status_id", aParams);
      }

      return iStatusID;
    }

    /// <summary>
    /// Retrieves a status entry by ID
    /// </summary>
    /// <param name="iStatusID"></param>
    /// <returns></returns>
    public DataTable Status_GetStatusByID(int iStatusID)
    {
      Dictionary<string, object> aParams = new Dictionary<string, object>();
      aParams.Add("@statusID", iStatusID);

      // Returns all columns of the matching row; an unknown ID gives a table with no rows.
      return m_DBConnector.ExecuteSQL_to_DataTable("select * from status where status_id=@statusID", aParams);
    }



    /// <summary>
    /// Retrieves a status entry by name
    /// </summary>
    /// <param name="sStatusName"></param>
    /// <returns></returns>
    public DataTable Status_GetStatusByName(string sStatusName)
    {
      Dictionary<string, object> aParams = new Dictionary<string, object>();
      aParams.Add("@statusName", sStatusName);

      return m_DBConnector.ExecuteSQL_to_DataTable("select * from status where status_name=@statusName", aParams);
    }

    /// <summary>
    /// Gets all STATUS code
    /// </summary>
    /// <returns></returns>
    public DataTable Status_GetStatuses()
    {
      // Passes null for parameters because the query has none.
      return m_DBConnector.ExecuteSQL_to_DataTable("select * from status", null);
    }

    #endregion

    /// <summary>
    /// Reads value1 and value2 from the irissystem row whose type matches; Whitelist_Load and
    /// Whitelist_Save use this same table for their flag.
    /// </summary>
    public DataRow System_GetSystemInfo(string sType)
    {
      Dictionary<string, object> aParams = new Dictionary<string, object>();
      aParams.Add("@type", sType);
      return m_DBConnector.ExecuteSQL_to_DataRow("select value1, value2 from irissystem where type=@type", aParams);
    }

    public DataRow System_GetSystemTime()
    {
      // Takes the time from the database server, not the local clock. AT TIME ZONE 'UTC' turns
      // now() into a UTC timestamp without a zone.
      return m_DBConnector.ExecuteSQL_to_DataRow("SELECT now() AT TIME ZONE 'UTC' as current_utc_time");
    }

    #region IRIS_Settings_User
    /// <param name="userID"></param>
    /// <returns>null if no settings exist for the user</returns>
    public User_Iris_Settings_Data User_Iris_Settings_GetSettings(int userID, string appID = "IRIS")
    {
      // The table name is double-quoted because it has capitals; PostgreSQL folds unquoted
      // identifiers to lower case, so without quotes it would look for a different table.
      string query = @"
            SELECT
            user_id,
            settings
            FROM
            ""users_Iris_Settings""
            WHERE
            user_id = @userID
            AND
            app_id = @appID
            ";

      // Rows are keyed by user and app together, so one user can hold separate settings per appID,
      // with "IRIS" as the default.
      Dictionary<string, object> parameters = new Dictionary<string, object>() {
                  { "@userID", userID } ,
                  { "@appID", appID }
            };

      DataRow dt = m_DBConnector.ExecuteSQL_to_DataRow(query, parameters);
      // A null row means no settings exist for this user and app, which the method reports by
      // returning null.
      if (dt == null)
      {
        return null;
      }

      return new User_Iris_Settings_Data()
      {
        user_id = dt.Field<int>("user_id"),
        settings = dt.Field<string>("settings")
      };
    }

    /// <summary>
    /// Saves by counting matching rows and then running either an UPDATE or an INSERT. The row key
    /// comes from userID and appID; data.user_id is not read. data must not be null, since
    /// data.settings is read unconditionally.
    /// </summary>
    public void User_Iris_Settings_SaveSettings(int userID, User_Iris_Settings_Data data, string appID = "IRIS")
    {
      string query = @"
            SELECT
            count(user_id)
            FROM
            ""users_Iris_Settings""
            WHERE
            user_id = @userID
            AND
            app_id = @appID
            ";

      Dictionary<string, object> parameters = new Dictionary<string, object>() {
                  { "@userID", userID } ,
                  { "@appID", appID }
            };

      // Any count above zero takes the update branch.
      bool isExistsUserSettings = m_DBConnector.ExecuteSQL_to<int>(query, parameters) > 0;
      // settings is bound with type Json, so the string must be valid JSON or the server rejects
      // the statement.
      parameters = new Dictionary<string, object>() {
                  { "@userID", userID } ,
                  { "@settings", new cNpgsqlConnector.ValueWithType(){ value = data.settings, type = NpgsqlTypes.NpgsqlDbType.Json } },
                  { "@appID", appID }
            };

      if (isExistsUserSettings)
      {
        //update
        query = @"
UPDATE
""users_Iris_Settings""
SET
settings = @settings
WHERE
user_id = @userID
AND
app_id = @appID
                ";

        // Updates only the settings column and leaves the key columns as they are.
        m_DBConnector.ExecuteNonQuery(query, parameters);
      }
      else
      {
        //insert
        query = @"
INSERT INTO
""users_Iris_Settings""
(
    user_id,
    app_id,
    settings
)
VALUES
(
    @userID,
    @appID,
    @settings
)
";

        m_DBConnector.ExecuteNonQuery(query, parameters);
      }
    }
    #endregion

    #endregion Class Methods

        #region Whitelists
        /// <summary>
        /// Builds the whitelist state from two queries: the enabled flag from irissystem and every
        /// email from users_whitelist.
        /// </summary>
        public Whitelist.WhitelistSettings Whitelist_Load()
        {
            string query = @"
SELECT
value1
FROM
irissystem
WHERE
type = @settingName
";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@settingName", WHITELIST_SETTING_NAME);
            int value1 = m_DBConnector.ExecuteSQL_to<int>(query, parameters);
            bool isEnabled = false;
            try
            {
                // Only a value of exactly 1 enables the whitelist; 0 or any other number leaves it
                // disabled.
                isEnabled = value1 == 1;
            }
            catch (Exception)
            {

            }

            Whitelist.WhitelistSettings settings = new Whitelist.WhitelistSettings();
            settings.IsEnabled = isEnabled;

            query = @"
SELECT
email
FROM
users_whitelist
";
            // Reads every row with no filter or ORDER BY, so entry order is whatever the server
            // returns.
            DataTable results = m_DBConnector.ExecuteSQL_to_DataTable(query);

            ObservableCollection<Whitelist.WhitelistSettings.WhitelistEntry> entries = new ObservableCollection<Whitelist.WhitelistSettings.WhitelistEntry>();
            foreach (DataRow row in results.Rows)
            {
                Whitelist.WhitelistSettings.WhitelistEntry entry = new Whitelist.WhitelistSettings.WhitelistEntry();
                // A database NULL email becomes an empty string, because DBNull.ToString returns
                // "".
                entry.Email = row["email"].ToString();
                entries.Add(entry);
            }
            settings.Entries = entries;

            return settings;
        }

        /// <summary>
        /// Replaces the stored whitelist with the given settings; a null argument does nothing.
        /// </summary>
        public void Whitelist_Save(Whitelist.WhitelistSettings settings)
        {
            if (settings == null)
                return;

            // Inserts the flag row only if no row with this type exists. The unquoted IrisSystem
            // folds to irissystem, so both names refer to the same table.
            string query = @"
INSERT
INTO
irissystem
(
type,
value1
)
SELECT
@type,
@value1
WHERE NOT EXISTS (SELECT 1 FROM IrisSystem WHERE type = @type)
";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@type", WHITELIST_SETTING_NAME);
            parameters.Add("@value1", settings.IsEnabled ? 1 : 0);

            m_DBConnector.ExecuteNonQuery(query, parameters);

            query = @"
UPDATE
irissystem
SET
value1 = @value1
WHERE
type = @type
";
            // The UPDATE that follows, using the same parameters, sets the flag whether the row
            // was just inserted or already there.
            m_DBConnector.ExecuteNonQuery(query, parameters);

            //delete all
            query = @"
DELETE
FROM
users_whitelist
";
            // Clears every whitelist email before re-adding, so the table ends up holding only
            // what settings.Entries holds.
            m_DBConnector.ExecuteNonQuery(query);

            // Returning here, after the delete, leaves the whitelist table empty.
            if(settings.Entries.IsNullOrEmpty())
                return;

            query = @"
INSERT
INTO
users_whitelist
(
email
)
VALUES
(
    @email
)
";

            parameters = new Dictionary<string, object>();
            // One dictionary is reused; the @email value is overwritten before each single-row
            // insert.
            parameters.Add("@email", "");
            foreach (Whitelist.WhitelistSettings.WhitelistEntry entry in settings.Entries)
            {
                // Entries that fail this emptiness check are skipped rather than inserted.
                if (entry.Email.IsNullOrEmpty(true))
                    continue;

                // Emails are trimmed before insert, so " x " is stored as "x".
                parameters["@email"] = entry.Email.Trim();
                //insert
                m_DBConnector.ExecuteNonQuery(query, parameters);
            }
        }
        #endregion
        #endregion
    }
}
