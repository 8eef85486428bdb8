/*
 * Extends the Annotations class with one thumbnail-refresh method, a set of shared static
 * settings, and the nested event-argument, data and enum types used to pass project, workspace,
 * annotation, data-detection, message and login data around. ForceRefreshAnnotationThumbnail is
 * the only behaviour here. It finds one annotation and clears its cached thumbnail. It then queues
 * the annotation's ID in annotationDrawing's pending-update collection and, if a project is open,
 * hands that project's ID to OnGenerateAnnotationThumbnails in a
 * GenerateAnnotationThumbnailsEventArgs. The static fields and the two static thumbnail ID lists
 * belong to the type, so every Annotations instance shares them.
 */
using CommonClass;
using CommonControls.Controls.MainPlayer;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using IrisDB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVELIO;
using IXVELIO.Object;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;
using Xceed.Wpf.AvalonDock.Layout;
using CommonControls.Code.MainPlayer.AnnotationProject;
using static CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments;
using Microsoft.Win32;
using DatabaseCOM;
using CaptionsDecoderLibrary;
using CommonControls.Code.MainPlayer.WebSocket.Services;
using WampSharp.V2.Rpc;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Annotations : ObjectWithNotifyChanges
    {
        /// <summary>
        /// Returns silently when the annotation list, annotationDrawing or its pending-ID
        /// collection is null, so it can be called before those exist. Calling it twice for ID 7
        /// clears the thumbnail twice but leaves ID 7 in the pending collection only once.
        /// </summary>
        public void ForceRefreshAnnotationThumbnail(int iAnnotationID)
        {
            if (annotations == null || annotationDrawing == null || annotationDrawing.AnnotationIDsRequireThumbnailUpdate == null)
            {
                return;
            }

            // FirstOrDefault stops at the first match, so if two annotations ever shared an ID
            // only the first would have its thumbnail cleared; an unknown ID ends the call with
            // nothing changed.
            Annotation foundAnnotation = annotations.FirstOrDefault(a => a.AnnotationID == iAnnotationID);
            if (foundAnnotation == null)
            {
                return;
            }

            foundAnnotation.thumbnail = null;
            // The Contains check keeps the pending collection free of duplicates, so repeated
            // refresh requests for the same annotation do not queue it again.
            if (!annotationDrawing.AnnotationIDsRequireThumbnailUpdate.Contains(iAnnotationID))
            {
                annotationDrawing.AnnotationIDsRequireThumbnailUpdate.Add(iAnnotationID);
            }

            // With no current project, no generation request is sent, but the ID stays queued and
            // the thumbnail stays cleared.
            if (currentProject != null)
            {
                OnGenerateAnnotationThumbnails(new GenerateAnnotationThumbnailsEventArgs()
                {
                    ProjectID = currentProject.ProjectID
                });
            }
        }

        /// <summary>
        /// Public static and not readonly, so any code can change it at run time, and the new value
        /// is seen by every Annotations instance.
        /// </summary>
        public static int DEFAULT_GROUP = 1;

        /// <summary>
        /// Timing settings shared by all instances; as mutable statics they can be overwritten at
        /// run time, and the name suffix is the only hint of their unit.
        /// </summary>
        public static int iDefaultInactiveMinsToSignOut = 0;
        public static int iHeartbeatInterval = 2;
        public static int iUpdateOpenedProjectsInterval = 2;
        public static int iCheckLoginStatus = 30;
        /// <summary>
        /// 2 * 2 evaluates to 4, twice the project-closing value on the next line.
        /// </summary>
        public static int iMinsAfterNoHearbeatTillUserCanBeForciblyLoggedOff = 2 * 2;
        public static int iMinsAfterNoHearbeatTillProjectCanBeClosed = 2;

        /// <summary>
        /// Placeholder labels in angle brackets, used where a data detection has no type or no
        /// group.
        /// </summary>
        public static string sUndefinedDataDetectionType = "<undefined>";
        public static string sUncategorizedDataDetectionGroup = "<uncategorized>";


        /// <summary>
        /// Pairs a saved file's name with the image format (JPG, PNG or BMP) it was written in.
        /// </summary>
        public class SavedBitmapFileDetails
        {
            public string FileName { get; set; }
            public SaveScreenGrabFormat Format { get; set; }
        }

        public class SaveWorkspaceDetailsEventArgs : EventArgs
        {
            public WorkspaceNode node { get; set; }
        }

        public class WriteAssetPackageBackToProjectEventArgs : EventArgs
        {
            public AssetPackage assetPackage { get; set; }
        }

        public class ChangedUserGroupEventArgs : EventArgs
        {
            public int? groupID { get; set; }
        }

        /// <summary>
        /// Carries one page of a project sync request: PageNumber and NumItemsPerPage select the
        /// page, TotalItems holds the overall count, and projectIDToUnreadMessages maps each
        /// project ID to an unread-message count.
        /// </summary>
        public class StartSyncProjectsEventArgs : EventArgs
        {
            public int WorkspaceID { get; set; }
            public IAProjects projects { get; set; }
            public int PageNumber { get; set; }
            public int NumItemsPerPage { get; set; }
            public int TotalItems { get; set; }
            public bool SortCreationdate { get; set; }
            public string SearchProjectName { get; set; }
            public WorkspaceDetails.Settings settings { get; set; }
            public Dictionary<int, int> projectIDToUnreadMessages { get; set; }
        }

        public class SyncedIAProjectsEventArgs : EventArgs
        {
            public IAProjectsResults syncedProjects { get; set; }
        }

        public class SyncedIAWorkspaceSettingsEventArgs : EventArgs
        {
            public WorkspaceDetails.Settings syncedSettings { get; set; }
        }

        public class GenerateIAProjectThumbnailsEventArgs : EventArgs
        {
            public int WorkspaceID { get; set; }
            public List<IAProjectDetails> projects { get; set; }
        }

        public class GenerateAnnotationThumbnailsEventArgs : EventArgs
        {
            public int ProjectID { get; set; }
        }

        /// <summary>
        /// SearchOperator is nullable, so a request can leave it unset, while SearcWorkspaceNames
        /// holds the names to search for.
        /// </summary>
        public class StartSyncWorkspacesEventArgs : EventArgs
        {
            public WorkspaceDetails.IAWorkspaces workspaces { get; set; }
            public int PageNumber { get; set; }
            public int NumItemsPerPage { get; set; }
            public bool SortCreationdate { get; set; }
            public string[] SearcWorkspaceNames { get; set; }
            public int? SearchOperator { get; set; }
        }

        public class SyncedIAWorkspacesEventArgs : EventArgs
        {
            public IATreeChanges workspaceChanges { get; set; }
        }

        public class SyncedAnnotationEventArgs : EventArgs
        {
            public AnnotationChanges syncedAnnotations { get; set; }
        }

        public class SyncedDataDetectionsListEventArgs : EventArgs
        {
            public List<DataDetectionTypeAndGroup> syncedDataDetectionsList { get; set; }
        }

        public class SyncedDataDetectionEventArgs : EventArgs
        {
            public DataDetectionChanges syncedDataDetections { get; set; }
        }

        /// <summary>
        /// Holds the project's users as an ObservableCollection, so a bound WPF view can follow
        /// later additions and removals.
        /// </summary>
        public class ChangedProjectUsersArgs : EventArgs
        {
            public ObservableCollection <IAProjectUser> projectUsers { get; set; }
        }
        

        /// <summary>
        /// Carries the workspace ID together with a project ID.
        /// </summary>
        public class CreatedWorkspaceArgsArgs : EventArgs
        {
            public int workspaceID { get; set; }
            public int projectID { get; set; }
        }

        public class DeletedWorkspaceArgsArgs : EventArgs
        {
            public int workspaceID { get; set; }
        }

        /// <summary>
        /// A null workspaceID means no workspace is current.
        /// </summary>
        public class ChangedCurrentWorkspaceArgsArgs : EventArgs
        {
            public int? workspaceID { get; set; }
        }

        public class AddedAnnotationMessageEventArgs : EventArgs
        {
            public int messageID { get; set; }
            public int userID { get; set; }
            public int annotationID { get; set; }
            public string message { get; set; }
            public DateTime timeStamp { get; set; }
        }

        public class ReceivedAnnotationMessageEventArgs : EventArgs
        {
            public IAMessagesList messages { get; set; }
        }

        public class UpdatedProjectEventArgs : EventArgs
        {
            public int ProjectID { get; set; }
        }

        /// <summary>
        /// Uses a public field rather than a property, unlike most argument types above; the same
        /// holds for the message, attachment and package argument types below.
        /// </summary>
        public class WorkspaceIDsUpdatedEventArgs : EventArgs
        {
            public List<int> workspaceIds;
        }

        public class SelectFrameEventArgs : EventArgs
        {
            public int FrameNumber { get; set; }
        }

        public class DeleteAnnotationMessagesArgs : EventArgs
        {
            public List<int> messageIds;
        }

        public class DeleteGeneralMessageArgs : EventArgs
        {
            public int messageId;
        }

        /// <summary>
        /// Identifies an attachment by annotation and message ID; GeneralAttachmentArgs below has
        /// the same shape but carries a ProjectID instead of an AnnotationID.
        /// </summary>
        public class AttachmentArgs : EventArgs
        {
            public int AnnotationID;
            public int MessageID;
            public ChatMessage.Attachments Attachment;
            public int UserID;
            public DateTime Timestamp;
        }

        public class GeneralAttachmentArgs : EventArgs
        {
            public int ProjectID;
            public int MessageID;
            public ChatMessage.Attachments Attachment;
            public int UserID;
            public DateTime Timestamp;
        }

        public class PackageUploadArgs : EventArgs
        {
            public ChatMessage.Attachments Attachment;
        }

        public class PackageDownloadedArgs : EventArgs
        {
            public ChatMessage.Attachments Attachment;
        }

        public class FinishedPackageDownloadArgs : EventArgs
        {
            public ChatMessage.Attachments Attachment;
        }

        public class WorkspaceDetailsArgs : EventArgs
        {
            public WorkspaceDetails wsDetails;
        }

        /// <summary>
        /// The constructor starts Files as an empty list, so callers can Add paths at once without
        /// a null check.
        /// </summary>
        public class FileAttachmentsForUpload
        {
            public List<string> Files { get; set; }
            public int iWorkspaceID { get; set; }

            public FileAttachmentsForUpload()
            {
                Files = new List<string>();
            }
        }

        /// <summary>
        /// As with FileAttachmentsForUpload, Files starts empty so entries can be appended straight
        /// away.
        /// </summary>
        public class PackageAttachment
        {
            public int WorkspaceID { get; set; }
            public List<UploadFiles> Files { get; set; }

            public PackageAttachment()
            {
                Files = new List<UploadFiles>();
            }
        }

        public class DataDetectionTypeAndGroup
        {
            public string dataDetectionType { get; set; }
            public string dataDetectionGroup { get; set; }
        }

        /// <summary>
        /// Bundles annotation changes and data-detection changes so both can travel together as one
        /// object.
        /// </summary>
        public class AnnotationAndDataDetectionChanges
        {
            public AnnotationChanges annotationChanges { get; set; }
            public DataDetectionChanges dataDetectionChanges { get; set; }
        }

        /// <summary>
        /// Added and updated annotations travel as full objects, while deletions carry only their
        /// IDs as long values; dataDetectionsList lists the type and group pairs involved.
        /// </summary>
        public class AnnotationChanges
        {
            public List<Annotation> updatedAnnotations { get; set; }
            public List<Annotation> addedAnnotations { get; set; }
            public List<long> deletedAnnotations { get; set; }
            public List<DataDetectionTypeAndGroup> dataDetectionsList { get; set; }
        }

        /// <summary>
        /// Mirrors AnnotationChanges for imported data detections, with deletions again given only
        /// as long IDs and the types as plain strings.
        /// </summary>
        public class DataDetectionChanges
        {
            public List<AnnotationsXML.ImportedAnnotation> updatedDataDetections { get; set; }
            public List<AnnotationsXML.ImportedAnnotation> addedDataDetections { get; set; }
            public List<long> deletedDataDetections { get; set; }
            public List<string> dataDetectionTypes { get; set; }
        }

        /// <summary>
        /// A null frameNumber leaves the frame unspecified.
        /// </summary>
        public class NewAnnotationEventArgs : EventArgs
        {
            public int? frameNumber;
        }

        public class AddAssetToProjectEventArgs : EventArgs
        {
            public AssetPackage Asset;
        }

        public class AddAssetToAnnotationMessagesEventArgs : EventArgs
        {
            public AssetPackage Asset;
        }

        public class AddAssetToGeneralAnnotationMessagesEventArgs : EventArgs
        {
            public AssetPackage Asset;
        }

        public enum SaveScreenGrabFormat
        {
            JPG,
            PNG,
            BMP
        };

        /// <summary>
        /// systemUser marks whether the message comes from a system user rather than a person.
        /// </summary>
        public class NewAnnotationMessagesEventArgs : EventArgs
        {
            public long anID;
            public string message;
            public bool systemUser;
        }

        public enum MessageSource
        {
            USER,
            QC,
            PRE_DEFINED
        };

        /// <summary>
        /// Position and size in integer units, given by the left and top edge plus width and
        /// height.
        /// </summary>
        public class Resize
        {
            public int left { get; set; }
            public int top { get; set; }
            public int width { get; set; }
            public int height { get; set; }
        }

        /// <summary>
        /// NONE is the first member and so the default value, meaning nothing is cut or copied.
        /// </summary>
        public enum eClipBoardMode
        {
            NONE,
            CUT,
            COPY
        }

        /// <summary>
        /// Only OK is given a value (0); INVALID, EXPIRED and CANNOT_GET_STATUS follow implicitly
        /// as 1, 2 and 3.
        /// </summary>
        public enum CUSTOMERID_STATUS
        {
            OK = 0,
            INVALID,
            EXPIRED,
            CANNOT_GET_STATUS
        }

        /// <summary>
        /// success reports the outcome, and the two messages can carry an error or a warning; the
        /// last two properties carry the results of importing segment data and of parsing Dolby
        /// Vision data.
        /// </summary>
        public class OpenProjectResult
        {
            public bool success { get; set; }
            public bool modifiedAssets { get; set; }
            public string errorMessage { get; set; }
            public string warningMessage { get; set; }

            public CommonControls.Code.MainPlayer.AnnotationProject.ProjectsManager.ImportSegmentDataFilesOrQcReportFilesOnFirstLoadOfProjectResult importSegmentDataResult { get; set; }
            public CommonControls.Code.MainPlayer.WebSocket.Services.AXPlayerControllerService.DolbyVisionDataAfterParsedResult DolbyVisionDataAfterParsedResult { get; set; }
        }

        /// <summary>
        /// Values are implicit and follow declaration order from SUCCESS = 0, so inserting a member
        /// anywhere but the end renumbers every member after it.
        /// </summary>
        public enum ELOGINRESULT
        {
            SUCCESS,
            WRONG_DB_VERSION,
            NO_FTP_SETTINGS_IN_DB,
            USER_DOES_NOT_EXIST,
            CANNOT_ACCESS_DB,
            PRINCIPAL_NAME_NOT_SPECIFIED,
            USER_NOT_IN_GROUP,
            CANNOT_AUTHENTICATE_USER_WITH_ACTIVE_DIRECTORY,
            ACTIVE_DIRECTORY_SETTINGS_NOT_FOUND,
            ANOTHER_ACCOUNT_WITH_THAT_EMAIL_EXISTS,
            CANNOT_ACCESS_LDAP_SERVER,
            NO_USERNAME_OR_PASSWORD_SPECIFIED,
            LICENSE_ISSUE,
            INVALID_PARAMETERS,
            CANCELLED_LOGIN,
            NOT_AD_USER,
            AD_NOT_LICENSED,
            INVALID_CUSTOMER_ID,
            MAX_CONCURRENT_USERS_REACHED,
            BLACK_LISTED,
            NOT_WHITE_LISTED,
            GROUP_NO_LONGER_AVAILABLE,
            NO_GROUP_SELECTED,
            FAILED_TO_SEND_OTP,
            UNKNOWN_AUTHENTICATION_ERROR,
            WAIT_FOR_GETTING_BACK_SENT_OTP,
            OTP_NOT_VERIFIED,
            ACCOUNT_LOCKED,
            EXCEPTION,
            CANNOT_FIND_ADMIN_V9
        }

        public enum ACCOUNTTYPE
        {
            IRIS,
            ACTIVEDIRECTORY
        }

        /// <summary>
        /// Selects whether an annotation's position is expressed as a frame number, a time, or a
        /// timecode.
        /// </summary>
        public enum AnnotationTimeReference
        {
            FRAME,
            TIME,
            TIMECODE
        }


        /// <summary>
        /// Static lists shared by every Annotations instance that live for the whole process,
        /// holding annotation IDs whose thumbnails failed or were unavailable.
        /// </summary>
        public static List<int> m_FailedThumbnailAnnotationID = new List<int>();
        public static List<int> m_UnavailableThumbnailAnnotationID = new List<int>();
    }
}
