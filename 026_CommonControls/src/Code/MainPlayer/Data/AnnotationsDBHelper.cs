/*
 * Wraps a PostgreSQL database object, held in m_db, for annotation, message, attachment, project
 * and user-session work, and passes nearly every call straight to a matching method on it. The
 * constructor picks between a private database object and the one returned by the static Instance
 * method, and ChangeConnection and ResetDB later swap m_db. Only CloseConnection, CancelCommand
 * and the shape-list delete check m_db for null, so the other methods throw NullReferenceException
 * if setup failed. Enum arguments are cast to int before they reach the database layer, and some
 * calls choose between annotation and general message tables by eMessageType.
 */
using CommonControls.Code.MainPlayer.Database;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace CommonControls.Code.MainPlayer.Data
{
	public class AnnotationsDBHelper
    {
		/// <summary>
		/// Set by InitialiseDB, ChangeConnection or ResetDB; null after a failed private
		/// construction, and every unguarded call then throws.
		/// </summary>
		cPostGresDatabase m_db;

		public AnnotationsDBHelper(bool bNewInstance, string sIPAddress, string sPortNumber, string sUserID, string sPassword)
        {
			InitialiseDB(bNewInstance, sIPAddress, sPortNumber, sUserID, sPassword);
        }

        /// <summary>
        /// With bNewInstance true, a constructor exception is swallowed and leaves m_db null; the
        /// Instance path has no catch, so its exceptions reach the caller of the constructor.
        /// </summary>
        private void InitialiseDB(bool bNewInstance, string sIPAddress, string sPortNumber, string sUserID, string sPassword)
		{
			if (bNewInstance)
			{
				try
				{
					m_db = new cPostGresDatabase(sIPAddress, sPortNumber, sUserID, sPassword);
                }
				catch (Exception)
                {
					m_db = null;
                }
			}
            else
            {
				m_db = cPostGresDatabase.Instance(sIPAddress, sPortNumber, sUserID, sPassword);
			}
		}

		/// <summary>
		/// Does nothing when m_db is null and swallows any exception from the close, so it can be
		/// called more than once.
		/// </summary>
		public void CloseConnection()
		{
			if (m_db != null)
			{
				try
				{
					m_db.CloseConnection();
				}
				catch (System.Exception)
				{ }
			}
		}

		public void CancelCommand()
		{
			if (m_db != null)
			{
				m_db.CancelCommand();
			}
		}

		/// <summary>
		/// Only delegates to CloseConnection, and m_db keeps its reference afterwards.
		/// </summary>
		public void CloseConnectionAndDestroyInstance()
		{
			CloseConnection();
		}

		/// <summary>
		/// Makes the same database call as SendHeartBeat further down, so either name gives the
		/// same result.
		/// </summary>
		public void SendHeartbeat(int iUserID, string sAppID)
		{
			m_db.Users_SendHeartBeat(iUserID, sAppID);
		}

		public void DeleteOldOpenedProjects(int iUserID, int iMinutes, int? iProjectID = null)
        {
			m_db.Projects_DeleteOldEntriesFromOpenedProjects(iUserID, iMinutes, iProjectID);
        }

		public void SendUpdateOpenedProjectTimestamp(int iUserID, int iProjectID)
		{
			m_db.SendUpdateOpenedProjectTimestamp(iUserID, iProjectID);
        }


		public bool LoggedInTime(int iUserID, string appID, DateTime timeStamp)
		{
			return m_db.Users_LoggedInTimeBelongsToCurrentSession(iUserID, appID, timeStamp);
		}
		
		public bool LoggedIn(int iUserID)
		{
			return m_db.Users_LoggedIn(iUserID);
		}

		/// <summary>
		/// Closes the current connection first, then replaces m_db with the object from Instance
		/// for the new server details; an exception from Instance leaves the old, closed object in
		/// m_db.
		/// </summary>
		public void ChangeConnection(string sIPAddress, string sPortNumber, string sUserID, string sPassword)
        {
			CloseConnectionAndDestroyInstance();

			m_db = cPostGresDatabase.Instance(sIPAddress, sPortNumber, sUserID, sPassword);
        }

		public cPostGresDatabase GetDB()
		{
			return m_db;
		}

		/// <summary>
		/// m_db is cleared before construction, so if the constructor throws, m_db stays null
		/// rather than keeping the previous object.
		/// </summary>
		public void ResetDB(string sIPAddress, string sPortNumber, string sUserID, string sPassword)
		{
			m_db = null;
			m_db = new cPostGresDatabase(sIPAddress, sPortNumber, sUserID, sPassword);
		}

		public DataTable GetAnnotations(int iProjectID, int iUserID)
		{
			return m_db.annotations_GetAnnotations(iProjectID, iUserID);
		}

		public DataTable GetAnnotationsAndShapes(int iProjectID, int iUserID)
		{
			return m_db.annotations_GetAnnotationsAndShapes(iProjectID, iUserID);
		}

		public DataTable annotations_GetAnnotationShapesByAnnotationID(int iAnnotationID)
		{
			return m_db.annotations_GetAnnotationShapesByAnnotationID(iAnnotationID);
		}

		public void annotations_DeleteAnnotation(int iAnnotationID)
		{
			m_db.annotations_DeleteAnnotation(iAnnotationID);
		}

		public void annotations_DeleteAnnotation(List<int> AnnotationIDs)
		{
			m_db.annotations_DeleteAnnotation(AnnotationIDs);
		}

		public void annotations_DeleteAnnotationShape(int iAnnotationShapeID)
		{
			m_db.annotations_DeleteAnnotationShape(iAnnotationShapeID);
		}

		/// <summary>
		/// A null or empty collection returns at once without touching the database.
		/// </summary>
		public void annotations_DeleteAnnotationShape(ObservableCollection<int> iAnnotationShapeIDs)
		{
			if (iAnnotationShapeIDs != null && iAnnotationShapeIDs.Count > 0)
			{
				m_db.annotations_DeleteAnnotationShape(iAnnotationShapeIDs);
			}
		}

		/// <summary>
		/// The last two arguments are false and false; the flag-updating overload below passes true
		/// in the first of these positions and bStoreAsFramesOnly in the second.
		/// </summary>
		public void InsertAnnotationMessages(List<AnnotationMessagesHelper> annotationsMessages, List<string> generalMessages, int iProjectID, int iSenderID, Annotations.MessageSource messageSource)
		{
			m_db.annotations_InsertAnnotationMessages(annotationsMessages, generalMessages, iProjectID, iSenderID, (int)messageSource, false, false);
		}

		/// <summary>
		/// Passes false for the update flag and true in the position the flag-updating overload
		/// fills from bStoreAsFramesOnly.
		/// </summary>
		public void InsertAnnotationFromQCReport(List<QCReportAnnotation> listQCAnnotations, List<string> generalMessages, int iProjectID, int iSenderID, Annotations.MessageSource messageSource)
		{
			m_db.annotations_InsertAnnotationFromQCReport(listQCAnnotations, generalMessages, iProjectID, iSenderID, (int)messageSource, false, true);
		}

		/// <summary>
		/// The database method takes the project ID first, so the two arguments are passed in the
		/// reverse of this method's order.
		/// </summary>
		public void InsertQcResultFromQCReport(string qcResult, int iProjectID)
        {
			m_db.Projects_SaveQCResult(iProjectID, qcResult);
		}

		/// <summary>
		/// Like InsertQcResultFromQCReport, the arguments are reversed to match the database
		/// method's project-ID-first order.
		/// </summary>
		public void InsertDataDetectionListFromQCReport(string dataDetectionListJsonString, int iProjectID)
		{
			m_db.Projects_UpdateDataDetectionsList(iProjectID, dataDetectionListJsonString);
		}

		public int InsertAnnotation(Annotation annotation, int iProjectID)
		{
			return m_db.annotations_InsertAnnotation(annotation, iProjectID);
		}

		public void InsertAnnotationMessagesAndUpdatePredefinedAnnotationFlag(List<AnnotationMessagesHelper> annotationsMessages, List<string> generalMessages, int iProjectID, int iSenderID, Annotations.MessageSource messageSource, bool bStoreAsFramesOnly = false)
		{
			m_db.annotations_InsertAnnotationMessages(annotationsMessages, generalMessages, iProjectID, iSenderID, (int)messageSource, true, bStoreAsFramesOnly);
		}

		/// <summary>
		/// A null annotation returns -1 without any database call; annotationShape is not checked
		/// here and goes on as given.
		/// </summary>
		public int annotations_InsertAnnotationDrawingShapeToDatabase(Annotation annotation, AnnotationDrawingShape annotationShape, int iProjectID, int iLeft, int iTop, int iWidth, int iHeight, double dblDPIX, double dblDPIY)
		{
			if (annotation != null)
			{
				return m_db.annotations_InsertAnnotationDrawingShapeToDatabase(annotation, annotationShape, iProjectID, iLeft, iTop, iWidth, iHeight, dblDPIX, dblDPIY);
			}
			return -1;
		}

		/// <summary>
		/// Makes the same database call as annotations_UpdateAnnotationShape.
		/// </summary>
		public void UpdateAnnotationInDatabase(AnnotationDrawingShape annotationShape)
		{
			m_db.annotations_UpdateAnnotationShape(annotationShape);
		}

		public void UpdateAnnotationShapePropertiesInDatabase(List<AnnotationDrawingShape> annotationShapes)
		{
			m_db.UpdateAnnotationShapePropertiesInDatabase(annotationShapes);
		}


		public void SaveAssetsToProject(string sAssets, int iProjectID, int iUserID, bool bUpdateOriginalAssets, bool bUseTransaction = true, bool bClearThumbnail = true)
		{
			m_db.Projects_SaveAssetsToProject(sAssets, iProjectID, iUserID, bUpdateOriginalAssets, bUseTransaction, bClearThumbnail);
		}

		public void DownloadedAssets(string sAssets, int iProjectID, int iUserID, bool bUpdateOriginalAssets)
		{
			m_db.ProjectMembers_DownloadedAssets(sAssets, iProjectID, iUserID, bUpdateOriginalAssets);
		}

		public bool AnnotationLocked(long iFrame)
		{
			return m_db.annotations_AnnotationLocked(iFrame);
		}

		public int CopyProject(int iProjectID)
		{
			return m_db.Projects_CopyProject(iProjectID);
		}

		public void UpdateLoggedInStatusIfSameSession(int iUserID, DateTime timeStamp, bool bLoggedIn, int iIrisVersion, string sAppID)
		{
			m_db.Users_UpdateLoggedInStatusIfSameSession(iUserID, timeStamp, bLoggedIn, iIrisVersion, sAppID);
		}

		public int WriteAnnotationShapeToDatabase(AnnotationDrawingShape annotationShape, int iLeft, int iTop, int iWidth, int iHeight, int iAnnotationID, double dblDPIX, double dblDPIY)
		{
			return m_db.WriteAnnotationShapeToDatabase(annotationShape, iLeft, iTop, iWidth, iHeight, iAnnotationID, dblDPIX, dblDPIY);
		}

		public void UpdateAnnotationShapePosInDatabase(AnnotationDrawingShape annotationShape, double dblStartXPercent, double dblStartYPercent)
		{
			m_db.annotations_UpdateAnnotationShapePos(annotationShape, dblStartXPercent, dblStartYPercent);
		}

		public void UpdateAnnotationShapePosInDatabase(List<AnnotationDrawingShape> shapes)
        {
			m_db.annotations_UpdateAnnotationShapePos(shapes);
		}

		public void UpdateAnnotationShapeDimensionsInDatabase(AnnotationDrawingShape annotationShape, double dblStartXPercent, double dblStartYPercent, double dblWidthPercent, double dblHeightPercent)
		{
			m_db.annotations_UpdateAnnotationShapeDimensions(annotationShape, dblStartXPercent, dblStartYPercent, dblWidthPercent, dblHeightPercent);
		}

		public void SendHeartBeat(int iUserID, string sAppID)
		{
			m_db.Users_SendHeartBeat(iUserID, sAppID);
		}

		/// <summary>
		/// Only ANNOTATION reads from the annotation message table; every other eMessageType,
		/// GENERAL included, falls through to the general message lookup.
		/// </summary>
		public DataRow Messages_GetDownloadPath(int iMessageID, CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.eMessageType messageType)
		{
			if (messageType == CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.eMessageType.ANNOTATION)
				return m_db.Messages_GetFTPFolderLocation(iMessageID);
			return m_db.GeneralMessages_GetFTPFolderLocation(iMessageID);
		}

		/// <summary>
		/// The database call takes sProperties before thumbnail, the reverse of this method's
		/// order, and gets a literal null in its seventh argument with the annotation ID last.
		/// </summary>
		public DataRow InsertAttachment(CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.eAttachmentType attachmentType, string sFilename, string sDownloadedPath, byte[] thumbnail, string sProperties, int iUserID, int iAnnotationID)
		{
			return m_db.Messages_InsertAttachment((int)attachmentType, sFilename, sDownloadedPath, sProperties, thumbnail, iUserID, null, iAnnotationID);
		}
		/// <summary>
		/// Same argument reordering as InsertAttachment, but the last argument is a project ID and
		/// the call goes to the general message attachment table.
		/// </summary>
		public DataRow InsertGeneralAttachment(CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.eAttachmentType attachmentType, string sFilename, string sDownloadedPath, byte[] thumbnail, string sProperties, int iUserID, int iProjectID)
		{
			return m_db.GeneralMessages_InsertAttachment((int)attachmentType, sFilename, sDownloadedPath, sProperties, thumbnail, iUserID, null, iProjectID);
		}

		public void SetPackageUploadedPath(int iProjectID, string sUploadPath, string sAssetPackage, int iUserID)
		{
			m_db.Project_UpdateUploadPath(iProjectID, sUploadPath, sAssetPackage, iUserID);
		}

		/// <summary>
		/// Only ANNOTATION and GENERAL are handled; any other eMessageType makes no database call.
		/// </summary>
		public void SetUploadedPath(int iMessageID, string sUploadPath, CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.eMessageType MessageType)
		{
			if (MessageType == CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.eMessageType.ANNOTATION)
				m_db.Messages_UpdateMessageAttachmentUploadPath(iMessageID, sUploadPath);
			else if (MessageType == CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.eMessageType.GENERAL)
				m_db.GeneralMessages_UpdateMessageAttachmentUploadPath(iMessageID, sUploadPath);
		}

		/// <summary>
		/// Unlike SetUploadedPath, any type that is not ANNOTATION is treated as general here.
		/// </summary>
		public void SetDownloadedPath(int iMessageID, int iUserID, string sDownloadPath, CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.eMessageType MessageType)
		{
			if (MessageType == CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.eMessageType.ANNOTATION)
				m_db.Messages_UpdateMessageAttachmentDownloadPath(iMessageID, iUserID, sDownloadPath);
			else
				m_db.GeneralMessages_UpdateMessageAttachmentDownloadPath(iMessageID, iUserID, sDownloadPath);
		}

		public DataTable GetGeneralUnreadMessages(int iUserID, int iProjectID)
		{
			return m_db.GeneralReceivedMessages_GetNewGeneralReceivedMessages(iUserID, iProjectID);
		}

		public DataTable GetWorkspaceGeneralUnreadMessages(int iUserID, int iWorkspaceID)
		{
			return m_db.GeneralReceivedMessages_GetWorkspaceNewGeneralReceivedMessages(iUserID, iWorkspaceID);
		}

		public void annotations_UpdateAnnotationShape(AnnotationDrawingShape annotationShape)
        {
			m_db.annotations_UpdateAnnotationShape(annotationShape);
		}

		/// <summary>
		/// Takes the annotation ID as long, matching GetMessagesInProject and GetAnnotation.
		/// </summary>
		public DataTable GetAnnotationUnreadMessages(int iUserID, long iAnnotationID)
		{
			return m_db.ReceivedMessages_GetNewReceivedMessages(iUserID, iAnnotationID);
		}

		public void SetGeneralMessageReceived(int iMessageID)
		{
			m_db.GeneralReceivedMessages_SetGeneralReceivedMessageAsReceived(iMessageID);
		}

		public void SetAnnotationMessageReceived(int iMessageID)
		{
			m_db.ReceivedMessages_SetReceivedMessageAsReceived(iMessageID);
		}

		public void SetAnnotationMessagesReceived(List<int> MessageIDs)
		{
			m_db.ReceivedMessages_SetReceivedMessagesAsReceived(MessageIDs);
		}

		public void SetPriority(AnnotationPriority priority)
        {
			m_db.annotations_UpdateAnnotationPriority(priority);
		}

		/// <summary>
		/// Returns the int result of the database insert-or-update.
		/// </summary>
		public int SendAnnotationMessage(AnnotationMessagesToSend message)
        {
			return m_db.Messages_InsertOrUpdateMessage(message);
		}

		public DataRow GetProjectByID(int iProjectID)
		{
			return m_db.Project_GetProjectByID(iProjectID);
		}

		public DataTable GetMessagesInProject(int iUserID, long iAnnotationID)
		{
			return m_db.Messages_GetMessagesInProject(iUserID, iAnnotationID);
		}

		/// <summary>
		/// Returns the database row looked up by annotation ID.
		/// </summary>
		public DataRow GetAnnotation(long annotationID)
		{
			return m_db.annotations_GetAnnotation_ProjectIDAndFrameNumber(annotationID);
		}


		/// <summary>
		/// Nullable result passed through as the database method returns it.
		/// </summary>
		public int? ProjectMembers_GetProjectMember_ProjectID(long projectMemberAssetPackageID)
		{
			return m_db.ProjectMembers_GetProjectMember_ProjectID(projectMemberAssetPackageID);
		}

		public DataRow GetSessionTimeOutTime()
		{
			return m_db.GetSessionTimeOutTime();
		}
	}
}
