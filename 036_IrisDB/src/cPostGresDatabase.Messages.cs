/*
 * Runs the PostgreSQL queries for annotation messages, per-user receipt records, messaging groups
 * and their members, annotation and shape export rows, and metadata templates with their owning
 * users. Each method builds SQL text and passes it to m_DBConnector, together with a dictionary of
 * named parameters or null when integer IDs are written straight into an in (...) list. Methods
 * that take a list return null for a null or empty list without touching the database. Several
 * writers check for a row first and then update or insert, and the two bulk inserts send one
 * multi-row insert statement and return the generated ids.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using System.Globalization;
using Microsoft.Win32;
using System.Web.Hosting;
using DatabaseCOM;
using Npgsql;

namespace IrisDB
{
    public partial class cPostGresDatabase : IcDatabase, IDisposable
    {
        /// <summary>
        /// The left join gives one row per ReceivedMessages row of a message. A message with three
        /// receivers comes back three times, and a message with no receivers comes back once with
        /// the received_* columns null.
        /// </summary>
        public DataTable Messages_GetSentAndReceivedMessages(int iAnnotationID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@annotationID", iAnnotationID);

            // encode(...,'base64') returns the thumbnail as base64 text instead of raw bytes. The
            // two attachment_downloaded_path columns are aliased with sent_/received_ prefixes so
            // that they do not collide in the DataTable.
            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable("select Messages.message_id as sent_message_id,Messages.status_id,Messages.message_text,Messages.sender_id,\r\n" +
                    "Messages.sent_time,Messages.annotation_id,\r\n" +
                    "Messages.attachment_type,Messages.attachment,Messages.filename,Messages.attachment_properties,encode(Messages.attachment_thumbnail,'base64') as attachment_thumbnail,\r\n" +
                    "Messages.folder_location,Messages.attachment_downloaded_path as sent_attachment_downloaded_path,\r\n" +
                    "ReceivedMessages.received_message_id,ReceivedMessages.receiver_id,ReceivedMessages.message_id as original_sent_message_id,\r\n" +
                    "ReceivedMessages.message_received,ReceivedMessages.attachment_downloaded_path as received_attachment_downloaded_path\r\n" +
                    "from Messages\r\n" +
                    "left join ReceivedMessages \r\n" +
                    "on Messages.message_id = ReceivedMessages.message_id\r\n" +
                    "where Messages.annotation_id=@annotationID\r\n" +
                    "", dctParams);

            return dt;
        }

        /// <summary>
        /// Export variant of the query above. It selects no attachment, filename or thumbnail
        /// bytes, only a thumbnail_exists flag, and it adds the sender's login through an inner
        /// join on users, so a message whose sender_id has no users row is left out. Rows are
        /// ordered by sent_message_id, and there is still one row per receiver.
        /// </summary>
        public DataTable Messages_GetSentAndReceivedMessages(List<int> annotationIDs, WorkspacesExporter.WorkspaceExportOptions workspaceExportOptions)
        {
            // A null or empty list returns null here, which also keeps an empty "in ()" clause
            // from being sent.
            if (annotationIDs == null || annotationIDs.Count == 0)
            {
                return null;
            }

            // The IDs are integers, so they are written into the SQL text as a comma-separated
            // list rather than bound as parameters. For example, [4, 9, 15] becomes "4,9,15".
            string sAnnotationIDs = annotationIDs.Select(x => x.ToString()).sJoin(',');
            string sSQL = null;

            // The two option flags choose among four outcomes. Messages without thumbnails gives
            // text-only rows. Messages with thumbnails gives every message with a computed flag.
            // Thumbnails without messages gives only messages that have a thumbnail. Neither flag
            // returns null.
            if (workspaceExportOptions.AnnotationMessages)
            {
                // With messages exported but thumbnails not, only rows with attachment_type=0 are
                // kept and thumbnail_exists is the constant 0.
                if (!workspaceExportOptions.AnnotationMessageThumbnails)
                {
                    sSQL = "select Messages.message_id as sent_message_id,Messages.status_id,Messages.message_text,Messages.sender_id,\r\n" +
                        "Messages.sent_time,Messages.annotation_id,\r\n" +
                        "Messages.folder_location,Messages.attachment_downloaded_path as sent_attachment_downloaded_path,\r\n" +
                        "ReceivedMessages.received_message_id,ReceivedMessages.receiver_id,ReceivedMessages.message_id as original_sent_message_id,\r\n" +
                        "ReceivedMessages.message_received,ReceivedMessages.attachment_downloaded_path as received_attachment_downloaded_path,\r\n" +
                        "users.login,\r\n" +
                        "0 as thumbnail_exists\r\n" +
                        "from Messages\r\n" +
                        "left join ReceivedMessages \r\n" +
                        "on Messages.message_id = ReceivedMessages.message_id\r\n" +
                        "inner join users\r\n" +
                        "on users.user_id=Messages.sender_id\r\n" +
                        "where Messages.annotation_id in (" + sAnnotationIDs + ") and attachment_type=0 " + "order by sent_message_id";
                }
                else
                {
                    // With both flags set, every message of the annotations is returned, and
                    // thumbnail_exists is 1 when attachment_thumbnail is non-null and 0 otherwise.
                    sSQL = "select Messages.message_id as sent_message_id,Messages.status_id,Messages.message_text,Messages.sender_id,\r\n" +
                    "Messages.sent_time,Messages.annotation_id,\r\n" +
                    "Messages.folder_location,Messages.attachment_downloaded_path as sent_attachment_downloaded_path,\r\n" +
                    "ReceivedMessages.received_message_id,ReceivedMessages.receiver_id,ReceivedMessages.message_id as original_sent_message_id,\r\n" +
                    "ReceivedMessages.message_received,ReceivedMessages.attachment_downloaded_path as received_attachment_downloaded_path,\r\n" +
                    "users.login,\r\n" +
                    "case when Messages.attachment_thumbnail is null then 0\r\n" +
                    "else 1\r\n" +
                    "end as thumbnail_exists\r\n" +
                    "from Messages\r\n" +
                    "left join ReceivedMessages \r\n" +
                    "on Messages.message_id = ReceivedMessages.message_id\r\n" +
                    "inner join users\r\n" +
                    "on users.user_id=Messages.sender_id\r\n" +
                    "where Messages.annotation_id in (" + sAnnotationIDs + ") " + "order by sent_message_id";
                }
            }
            else
            {
                // With neither messages nor thumbnails requested there is nothing to export, so
                // null is returned before any query runs.
                if (!workspaceExportOptions.AnnotationMessageThumbnails)
                {
                    return null;
                }
                // Thumbnails only: the where clause keeps just the messages that have a thumbnail,
                // so thumbnail_exists can be the constant 1.
                sSQL = "select Messages.message_id as sent_message_id,Messages.status_id,Messages.message_text,Messages.sender_id,\r\n" +
                    "Messages.sent_time,Messages.annotation_id,\r\n" +
                    "Messages.folder_location,Messages.attachment_downloaded_path as sent_attachment_downloaded_path,\r\n" +
                    "ReceivedMessages.received_message_id,ReceivedMessages.receiver_id,ReceivedMessages.message_id as original_sent_message_id,\r\n" +
                    "ReceivedMessages.message_received,ReceivedMessages.attachment_downloaded_path as received_attachment_downloaded_path,\r\n" +
                    "users.login,\r\n" +
                    "1 as thumbnail_exists\r\n" +
                    "from Messages\r\n" +
                    "left join ReceivedMessages \r\n" +
                    "on Messages.message_id = ReceivedMessages.message_id\r\n" +
                    "inner join users\r\n" +
                    "on users.user_id=Messages.sender_id\r\n" +
                    "where Messages.attachment_thumbnail is not null and Messages.annotation_id in (" + sAnnotationIDs + ") " + "order by sent_message_id";
            }

            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, null);
        }

        /// <summary>
        /// The annotations of the given projects, one row per shape (shape columns empty for an
        /// annotation without shapes, or for all when drawings are not exported), ordered by
        /// annotation.
        /// </summary>
        public DataTable annotations_GetAnnotationsAndShapes(List<int> projectIDs, WorkspacesExporter.WorkspaceExportOptions workspaceExportOptions)
        {
            if (projectIDs == null || projectIDs.Count == 0)
            {
                return null;
            }

            // The project IDs are inlined as a comma-separated list in the same way as the
            // annotation IDs above. With drawings off, the appended " and false" sits in the
            // join's ON clause and not in WHERE. Because of that, every annotation is still kept
            // and only the shape match is suppressed. Sorting by annotation_id and then shape_id
            // puts all the shape rows of one annotation next to each other.
            string sProjectIDs = projectIDs.Select(x => x.ToString()).sJoin(',');
            string sSQL = "select annotations.annotation_id,annotations.project_id,annotations.frame_number,annotations.frame_number_end,\r\n" +
                "annotations.timecode,annotations.timecode_end,annotations.time,annotations.time_end,annotations.username,annotations.colour,\r\n" +
                "annotations.time_stamp,annotations.annotation_text,annotations.priority,annotations.ctc,annotations.type,annotations.data_detection,\r\n" +
                "annotationshapes.shape_id,annotationshapes.annotation_id as original_annotation_id,annotationshapes.colour as shape_colour,\r\n" +
                "annotationshapes.shape,annotationshapes.annotation_shape_text,annotationshapes.line_type,annotationshapes.line_thickness,\r\n" +
                "annotationshapes.font_name,annotationshapes.font_size,annotationshapes.xpos,annotationshapes.ypos,annotationshapes.width,\r\n" +
                "annotationshapes.length,annotationshapes.original_height\r\n" +
                "from annotations\r\n" +
                "left join annotationshapes on annotationshapes.annotation_id = annotations.annotation_id" +
                (workspaceExportOptions.AnnotationDrawings ? "" : " and false") + "\r\n" +
                "where annotations.project_id in (" + sProjectIDs + ") order by annotations.annotation_id, annotationshapes.shape_id";

            return m_DBConnector.ExecuteSQL_to_DataTable(sSQL, null);
        }

        /// <summary>
        /// Inserts all messages in one statement and returns a DataTable of the new message_id
        /// values. Each row's annotation_id and sender_id come from the NewAnnotationID and
        /// NewSenderID properties. Returns null for a null or empty list.
        /// </summary>
        public DataTable Messages_InsertMessages(List<MessageDetails> messages)
        {
            if (messages == null || messages.Count == 0)
            {
                return null;
            }

            // iCount numbers each message's parameters. Every parameter name must be unique in
            // dctParams, because Dictionary.Add throws on a repeated key.
            int iCount = 0;
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            StringBuilder sbSQL = new StringBuilder(@"insert into messages 
(status_id,annotation_id,message_text,sender_id,sent_time,
attachment_type,attachment,filename,attachment_properties,
attachment_thumbnail,folder_location,attachment_downloaded_path) 
values ");
            // For two messages the loop builds "values
            // (@status0,@annotationID0,...),(@status1,@annotationID1,...)", which is twelve
            // parameters per message.
            foreach (MessageDetails message in messages)
            {
                string sParamStatus = "@status" + iCount.ToString();
                string sParamAnnotationID = "@annotationID" + iCount.ToString();
                string sParamMessageText = "@messageText" + iCount.ToString();
                string sParamSenderID = "@senderID" + iCount.ToString();
                string sParamSentTime = "@sentTime" + iCount.ToString();
                string sParamAttachmentType = "@attachmentType" + iCount.ToString();
                string sParamAttachment = "@attachment" + iCount.ToString();
                string sParamFilename = "@filename" + iCount.ToString();
                string sParamAttachmentProperties = "@attachmentProperties" + iCount.ToString();
                string sParamAttachmentThumbnail = "@attachmentThumbnail" + iCount.ToString();
                string sParamFolderLocation = "@folderLocation" + iCount.ToString();
                string sParamAttachmentDownloadedPath = "@attachmentDownloadedPath" + iCount.ToString();

                // The order of these Adds does not matter. What matters is that the placeholders
                // appended below follow the column list in the insert header.
                dctParams.Add(sParamStatus, message.Status);
                dctParams.Add(sParamAnnotationID, message.NewAnnotationID);
                dctParams.Add(sParamMessageText, message.MessageText);
                dctParams.Add(sParamSenderID, message.NewSenderID);
                dctParams.Add(sParamSentTime, message.SentTime);
                dctParams.Add(sParamAttachmentType, message.AttachmentType);
                dctParams.Add(sParamAttachment, message.Attachment);
                dctParams.Add(sParamFilename, message.Filename);
                dctParams.Add(sParamAttachmentProperties, message.AttachmentProperties);
                dctParams.Add(sParamAttachmentThumbnail, message.AttachmentThumbnail);
                dctParams.Add(sParamFolderLocation, message.FolderLocation);
                dctParams.Add(sParamAttachmentDownloadedPath, message.AttachmentDownloadedPath);

                StringBuilder sbTempSQL = new StringBuilder();

                // A comma is written only before the second and later value tuples, so the list
                // has no leading or trailing comma.
                if (iCount > 0)
                {
                    sbTempSQL.Append(',');
                }

                sbTempSQL.Append('(');
                sbTempSQL.Append(sParamStatus);
                sbTempSQL.Append(',');
                sbTempSQL.Append(sParamAnnotationID);
                sbTempSQL.Append(',');
                sbTempSQL.Append(sParamMessageText);
                sbTempSQL.Append(',');
                sbTempSQL.Append(sParamSenderID);
                sbTempSQL.Append(',');
                // sent_time is parsed on the server by TO_TIMESTAMP with this pattern. The bound
                // SentTime value therefore has to be text laid out as four-digit year, month and
                // day, then a 24-hour time with seconds.
                sbTempSQL.Append("TO_TIMESTAMP(" + sParamSentTime + ",'YYYY-MM-DD HH24:MI:SS')");
                sbTempSQL.Append(',');
                sbTempSQL.Append(sParamAttachmentType);
                sbTempSQL.Append(',');
                sbTempSQL.Append(sParamAttachment);
                sbTempSQL.Append(',');
                sbTempSQL.Append(sParamFilename);
                sbTempSQL.Append(',');
                sbTempSQL.Append(sParamAttachmentProperties);
                sbTempSQL.Append(',');
                sbTempSQL.Append(sParamAttachmentThumbnail);
                sbTempSQL.Append(',');
                sbTempSQL.Append(sParamFolderLocation);
                sbTempSQL.Append(',');
                sbTempSQL.Append(sParamAttachmentDownloadedPath);
                sbTempSQL.Append(')');

                sbSQL.Append(sbTempSQL);

                iCount++;
            }

            // "returning message_id" makes the insert produce rows, which is why it runs through
            // ExecuteSQL_to_DataTable rather than ExecuteNonQuery.
            return m_DBConnector.ExecuteSQL_to_DataTable(sbSQL.ToString() + " returning message_id", dctParams);
        }

        public DataTable GetMessageAttachments(int iMessageID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@messageID", iMessageID);

            // Returns the attachment columns of a single message, with the thumbnail
            // base64-encoded. The table is empty when no message has that id.
            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable("select \r\n" +
                "attachment_type,attachment,filename,attachment_properties,encode(attachment_thumbnail,'base64') as attachment_thumbnail from messages\r\n" +
                "where message_id=@messageID", dctParams);

            return dt;
        }

        /// <summary>
        /// Paged fetch of attachment columns, including message_id, for many messages. iOffset is
        /// the number of rows to skip in message_id order, and iPageSize is the maximum number of
        /// rows returned.
        /// </summary>
        public DataTable GetMessageAttachments(List<string> messageWithAttachmentIDs, int iOffset, int iPageSize)
        {
            if (messageWithAttachmentIDs == null || messageWithAttachmentIDs.Count == 0)
            {
                return null;
            }

            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@offset", iOffset);
            dctParams.Add("@pagesize", iPageSize);

            // Each string ID is parsed as a long and written back in invariant form, and entries
            // that fail to parse are dropped before the list is inlined. For example, ["12", "x",
            // "007"] becomes "12,7".
            string sMessageWithAttachmentIDs = messageWithAttachmentIDs
                .Select(x => { long lID; return long.TryParse(x, out lID) ? lID.ToString(CultureInfo.InvariantCulture) : null; })
                .Where(x => x != null)
                .sJoin(',');

            // The order by message_id gives offset/limit a fixed sequence to page through. With
            // offset 100 and pagesize 50, rows 101 to 150 of the sorted set are returned.
            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable("select message_id,\r\n" +
                "attachment_type,attachment,filename,attachment_properties,encode(attachment_thumbnail,'base64') as attachment_thumbnail from messages\r\n" +
                "where message_id in (" + sMessageWithAttachmentIDs + ") order by message_id offset @offset limit @pagesize", dctParams);

            return dt;
        }

        /// <summary>
        /// Returns the ids of annotation messages whose deletion was logged in
        /// AnnotationMessagesDeleted after the given time.
        /// </summary>
        public DataTable Messages_GetDeletedAnnotationMessagesByTime(DateTime timestamp)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@timestamp", timestamp);

            // The comparison is strict, so a deletion logged exactly at timestamp is not returned.
            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable("select message_id from AnnotationMessagesDeleted where deleted_time > @timestamp", dctParams);

            return dt;
        }

        /// <summary>
        /// Same as the annotation variant, but reads GeneralMessagesDeleted. The strict &gt; again
        /// excludes rows logged exactly at timestamp.
        /// </summary>
        public DataTable Messages_GetDeletedGeneralMessagesByTime(DateTime timestamp)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@timestamp", timestamp);

            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable("select message_id from GeneralMessagesDeleted where deleted_time > @timestamp", dctParams);

            return dt;
        }

        /// <summary>
        /// Gets messages for a given project. Messages ids and Text column
        /// </summary>
        /// <param name="iProjectID"></param>
        /// <returns></returns>
        public DataTable Messages_GetMessagesByProjectID(int iProjectID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@ProjectID", iProjectID);

            // The inner join attaches each message's annotation timecode, frame and time. Messages
            // whose annotation_id has no matching annotations row are not returned, and
            // annotations without messages give no row.
            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable("select message_id,message_text,annotations.timecode,annotations.frame_number,annotations.time from messages\r\n" +
                "inner join annotations\r\n" +
                "on annotations.annotation_id=messages.annotation_id\r\n" +
                "where annotations.project_id=@ProjectID", dctParams);

            return dt;
        }

        /// <summary>
        /// Gets messages for a given AnnotationID.
        /// </summary>
        /// <param name="iAnnotationID"></param>
        /// <returns></returns>
        public DataTable Messages_GetMessagesByAnnotationID(int iAnnotationID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@AnnotationID", iAnnotationID);

            // Only the id and text columns are read. An annotation without messages gives an empty
            // table.
            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable("select message_id,message_text from messages\r\n" +
                "where annotation_id=@AnnotationID", dctParams);

            return dt;
        }

        /// <summary>
        /// Gets messages for a given project. Messages ids and Text column.
        /// Also gives Annotations without messages.
        /// </summary>
        /// <param name="iProjectID"></param>
        /// <returns></returns>
        public DataTable Messages_GetMessagesByProjectIDIncBlankMessages(int iProjectID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@ProjectID", iProjectID);

            // The right join keeps every annotation in the project. Annotations with no messages
            // give a row with message_id and message_text null, and annotation_id is still set,
            // because it comes from a.
            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable(@"
SELECT
m.message_id,
m.message_text,
a.annotation_id
FROM messages m
RIGHT JOIN annotations a
ON a.annotation_id = m.annotation_id
WHERE
a.project_id = @ProjectID
", dctParams);

            return dt;
        }

        /// <summary>
        /// Checks does messaginggroupmember exist
        /// </summary>
        /// <param name="iMessagingGroupID"></param>
        /// <param name="iMemberID"></param>
        /// <returns></returns>
        public bool MessagesGroupMembers_MessagingGroupMemberExists(int iMessagingGroupID, int iMemberID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@messagingGroupID", iMessagingGroupID);
            dctParams.Add("@memberID", iMemberID);

            // The result counts matching rows, so two duplicate membership rows give 2 and still
            // report true.
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(member_id) FROM messaginggroupmembers WHERE \r\n" +
                "messaging_group_id=@messagingGroupID and member_id=@memberID", dctParams);

            if (iCount > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Inserts new messaging group member and returns messaging group id.
        /// If member already exists returns null.
        /// </summary>
        /// <param name="iMessagingGroupID"></param>
        /// <param name="iMemberID"></param>
        /// <returns></returns>
        public int? MessagesGroupMembers_InsertMessagingGroupMember(int iMessagingGroupID, int iMemberID)
        {
            // Check-then-insert in two separate statements: when the membership already exists,
            // nothing is written and null is returned.
            if (!MessagesGroupMembers_MessagingGroupMemberExists(iMessagingGroupID, iMemberID))
            {
                Dictionary<string, object> dctParams = new Dictionary<string, object>();
                dctParams.Add("@messagingGroupID", iMessagingGroupID);
                dctParams.Add("@memberID", iMemberID);

                // The returning clause echoes the inserted messaging_group_id, so a successful
                // insert returns the same iMessagingGroupID that was passed in.
                int iMsgGroupID = m_DBConnector.ExecuteSQL_to<int>("INSERT INTO messaginggroupmembers (messaging_group_id, member_id) VALUES\r\n                    (@messagingGroupID, @memberID) returning messaging_group_id", dctParams);

                return iMsgGroupID;
            }
            return null;
        }

        /// <summary>
        /// Deletes messaging group member
        /// </summary>
        /// <param name="iMessagingGroupID"></param>
        /// <param name="iMemberID"></param>
        public void MessagesGroupMembers_DeleteMessagingGroupMember(int iMessagingGroupID, int iMemberID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@messagingGroupID", iMessagingGroupID);
            dctParams.Add("@memberID", iMemberID);

            // When no membership row matches, the delete simply affects nothing. Its affected-row
            // count is not read.
            m_DBConnector.ExecuteNonQuery("delete from messaginggroupmembers where messaging_group_id=@messagingGroupID and member_id=@memberID", dctParams);
        }

        /// <summary>
        /// Gets members by messaging group id.
        /// Returns datatable since the user classes are created somewhere else.
        /// </summary>
        /// <param name="iMessagingGroupID"></param>
        public DataTable MessagesGroupMembers_GetMembersByMessagingGroupID(int iMessagingGroupID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@messagingGroupID", iMessagingGroupID);

            // select * returns every column of messaginggroupmembers, one row per member of the
            // group.
            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable("select * from messaginggroupmembers where messaging_group_id=@messagingGroupID", dctParams);

            return dt;
        }

        /// <summary>
        /// Check is messaging group already in db, using messaging group id
        /// </summary>
        /// <param name="iMessagingGroupID"></param>
        /// <returns></returns>
        public bool MessagingGroups_MessagingGroupExists(int iMessagingGroupID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@messagingGroupID", iMessagingGroupID);

            // Counts rows with that id. Any count above zero means the group exists.
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(messaging_group_id) FROM messaginggroups WHERE messaging_group_id=@messagingGroupID", dctParams);

            if (iCount > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Gets row for messaging group by ID.
        /// </summary>
        /// <param name="iMessagingGroupID"></param>
        /// <returns></returns>
        public DataRow MessagingGroups_GetMessagingGroupByID(int iMessagingGroupID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@messagingGroupID", iMessagingGroupID);
            // The query selects every column of the group. The first row is returned, and null is
            // returned when the table is null or has no rows.
            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable("SELECT * from messaginggroups where messaging_group_id=@messagingGroupID", dctParams);
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                return dt.Rows[0];
            return null;
        }

        /// <summary>
        /// Updates messaging group
        /// </summary>
        /// <param name="iMessagingGroupID"></param>
        /// <param name="sName"></param>
        /// <param name="iStatusID"></param>
        public void MessagingGroups_UpdateMessagingGroup(int iMessagingGroupID, string sName, int iStatusID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@messagingGroupID", iMessagingGroupID);
            dctParams.Add("@statusID", iStatusID);
            dctParams.Add("@name", sName);
            // An id with no row updates nothing, and because the affected-row count is not read,
            // this method gives no sign of it.
            m_DBConnector.ExecuteNonQuery("UPDATE messaginggroups set status_id=@statusID, name=@name where \r\n" +
                "messaging_group_id=@messagingGroupID", dctParams);
        }

        /// <summary>
        /// Inserts new messaging group and returns new messaging group ID
        /// </summary>
        /// <param name="iStatusID"></param>
        /// <param name="sName"></param>
        public int MessagingGroups_InsertMessagingGroup(int iStatusID, string sName)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@statusId", iStatusID);
            dctParams.Add("@name", sName);
            // The returning clause yields the database-generated messaging_group_id, which
            // ExecuteSQL_to<int> reads back as the result.
            int iMessagingGroupID = m_DBConnector.ExecuteSQL_to<int>("INSERT INTO messaginggroups (status_id, name) VALUES\r\n                    (@statusID,@name) returning messaging_group_id", dctParams);
            return iMessagingGroupID;
        }

        /// <summary>
        /// Checks does messaging group already exists using messaging group id. If already exists updates and returns same id.
        /// If not exists inserts new and returns new messaging group id.
        /// </summary>
        /// <param name="iMessagingGroupID"></param>
        /// <param name="sName"></param>
        /// <param name="iStatusID"></param>
        public int MessagingGroups_InsertOrUpdateMessagingGroup(int iMessagingGroupID, string sName, int iStatusID)
        {
            // Existence is checked first. An existing group is updated in place and keeps its id.
            if (MessagingGroups_MessagingGroupExists(iMessagingGroupID))
            {
                MessagingGroups_UpdateMessagingGroup(iMessagingGroupID, sName, iStatusID);
                return iMessagingGroupID;
            }
            else
            {
                // In the insert path iMessagingGroupID is not written. The database assigns a new
                // id, so the returned value can differ from the one passed in. For example, asking
                // for missing group 7 may return 12.
                Dictionary<string, object> dctParams = new Dictionary<string, object>();

                dctParams.Add("@statusID", iStatusID);
                dctParams.Add("@name", sName);

                int iMsgGroupID = m_DBConnector.ExecuteSQL_to<int>("INSERT INTO messaginggroups (status_id, name) VALUES\r\n                    (@statusID,@name) returning messaging_group_id", dctParams);
                return iMsgGroupID;
            }
        }

        /// <summary>
        /// Deletes messaging group by id.
        /// </summary>
        /// <param name="iMessagingGroupID"></param>
        public void MessagingGroups_DeleteMessagingGroup(int iMessagingGroupID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@messagingGroupID", iMessagingGroupID);

            m_DBConnector.ExecuteNonQuery("delete from messaginggroups where messaging_group_id=@messagingGroupID", dctParams);
        }

        /// <summary>
        /// Gets distinct messaging groups with a new message that have not been received.
        /// </summary>
        public DataTable MessagingGroups_GetMessagingGroupsWithMessagesWaiting(int iUserID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@userID", iUserID);

            // Subquery a counts, per group, the unread receivedmessages rows addressed to the user
            // for messages that belong to a group. Its where clause filters on receivedmessages
            // columns, so only messages with such a row are counted. The right join to c, which is
            // one row per messaging group, keeps every group. A group with nothing waiting comes
            // back with its columns set and the a columns, including MessagesWaiting, null.
            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable(@"select c.*, a.* from
(
	select messages.messaging_group_id,count(receivedmessages.message_received) as MessagesWaiting from messages
	left join receivedmessages on
	messages.message_id=receivedmessages.message_id
	where receivedmessages.receiver_id=@userID and receivedmessages.message_received=false
	and messages.messaging_group_id is not null
	group by messages.messaging_group_id,receivedmessages.message_received
) as a
right join
(
    select messaginggroups.* from messaginggroups
	left join messages
	on messages.messaging_group_id=messaginggroups.messaging_group_id
	left join receivedmessages
	on messages.message_id=receivedmessages.message_id
    group by messaginggroups.messaging_group_id
    order by messaginggroups.name
) as c
on a.messaging_group_id=c.messaging_group_id", dctParams);

            return dt;
        }

        /// <summary>
        /// Check is received message already in db, using received_message_id
        /// </summary>
        /// <param name="iReceivedMessageID"></param>
        /// <returns></returns>
        public bool ReceivedMessages_ReceivedMessageExists(int iReceivedMessageID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@receivedMessageID", iReceivedMessageID);

            // Looks up a receipt by its own primary id. The overload below instead looks it up by
            // the sent message and receiver pair.
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(received_message_id) FROM receivedmessages WHERE \r\n" +
                "received_message_id=@receivedMessageID", dctParams);

            if (iCount > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Check is received message already in db, using original sent message id
        /// </summary>
        /// <param name="iMessageID"></param>
        /// <returns></returns>
        public bool ReceivedMessages_ReceivedMessageExists(int iMessageID, int iReceiverID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@iMessageID", iMessageID);
            dctParams.Add("@iReceiverID", iReceiverID);

            // A receipt is identified by the pair of sent message_id and receiver_id. A count
            // above zero means that receiver already has a receipt row for the message.
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(received_message_id) FROM receivedmessages WHERE \r\n" +
                "receiver_id=@iReceiverID and message_id=@iMessageID", dctParams);

            if (iCount > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Checks if the attachment of a received message is downloaded.
        /// </summary>
        /// <param name="iMessageID"></param>
        /// <param name="iUserID"></param>
        /// <returns></returns>
        public bool ReceivedMessages_ReceivedMessageDownloadedAttachment(int iMessageID, int iUserID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@iMessageID", iMessageID);
            dctParams.Add("@UserID", iUserID);

            // True when the receiver's receipt row for this message has a non-null
            // attachment_downloaded_path, meaning a download path has been recorded.
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(received_message_id) FROM receivedmessages WHERE message_id=@iMessageID and receiver_id=@UserID and attachment_downloaded_path is not null", dctParams);

            if (iCount > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Returns attachment download path for received message.
        /// </summary>
        /// <param name="iMessageID"></param>
        /// <param name="iUserID"></param>
        /// <returns></returns>
        public string ReceivedMessages_ReceivedMessageDownloadAttachmentPath(int iMessageID, int iUserID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@messageID", iMessageID);
            dctParams.Add("@UserID", iUserID);

            // Reads the path from the receipt row of the message and receiver pair.
            DataRow dr = m_DBConnector.ExecuteSQL_to_DataRow("select attachment_downloaded_path from receivedmessages where message_id=@messageId and receiver_id=@UserID", dctParams);

            // Returns null both when there is no receipt row and when the path column is SQL NULL.
            // Callers cannot tell these two cases apart.
            if (dr != null && dr["attachment_downloaded_path"] != DBNull.Value)
            {
                return dr["attachment_downloaded_path"].ToString();
            }
            return null;
        }

        /// <summary>
        /// Sets attachment download path for received message.
        /// </summary>
        /// <param name="iMessageID"></param>
        /// <param name="iUserID"></param>
        /// <returns></returns>
        public void ReceivedMessages_UpdateReceivedMessageAttachmentDownloadPath(int iMessageID, int iUserID, string sDownloadPath)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@messageID", iMessageID);
            dctParams.Add("@UserID", iUserID);
            dctParams.Add("@DownloadPath", sDownloadPath);

            // Sets the path on every receipt row matching the message and receiver pair. A missing
            // row is not created.
            m_DBConnector.ExecuteNonQuery("UPDATE receivedmessages set \r\n" +
                "attachment_downloaded_path=@DownloadPath where message_id=@messageId and receiver_id=@UserID", dctParams);
        }

        /// <summary>
        /// Sets message as received.
        /// </summary>
        /// <param name="iReceivedMessageID"></param>
        public void ReceivedMessages_SetReceivedMessageAsReceived(int iReceivedMessageID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@receivedMessageId", iReceivedMessageID);
            // Flags one receipt row, addressed by received_message_id, as received.
            m_DBConnector.ExecuteNonQuery("UPDATE receivedmessages set message_received=true where \r\n" +
                "received_message_id=@receivedMessageId", dctParams);
        }

        /// <summary>
        /// Marks several receipts as received in one update. The values in MessageIDs are matched
        /// against received_message_id, not message_id.
        /// </summary>
        public void ReceivedMessages_SetReceivedMessagesAsReceived(List<int> MessageIDs)
        {
            // A null or empty list runs no statement at all.
            if (MessageIDs != null && MessageIDs.Count > 0)
            {
                StringBuilder sbMsgIDs = new StringBuilder();

                // Builds the in-list by hand, so [3, 8] becomes "3,8" and the update reads
                // "received_message_id in (3,8)".
                for (int i = 0; i < MessageIDs.Count; i++)
                {
                    if (i > 0)
                        sbMsgIDs.Append(",");

                    sbMsgIDs.Append(MessageIDs[i].ToString());
                }

                m_DBConnector.ExecuteNonQuery("UPDATE receivedmessages set message_received=true where \r\n" +
                    "received_message_id in (" + sbMsgIDs.ToString() + ")", null);
            }
        }

        /// <summary>
        /// Updates received message
        /// </summary>
        /// <param name="iReceivedMessageID"></param>
        /// <param name="iReceiverID"></param>
        /// <param name="iMessageID"></param>
        /// <param name="bMessageReceived"></param>
        public void ReceivedMessages_UpdateReceivedMessage(int iReceivedMessageID, int iReceiverID, int iMessageID, bool bMessageReceived)
        {
            // Overwrites receiver_id, message_id and the received flag of the receipt with this
            // received_message_id, so the row can be moved to another message or receiver.
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@receivedMessageId", iReceivedMessageID);
            dctParams.Add("@receiverId", iReceiverID);
            dctParams.Add("@messageID", iMessageID);
            dctParams.Add("@messageReceived", bMessageReceived);
            m_DBConnector.ExecuteNonQuery("UPDATE receivedmessages set receiver_id=@receiverId, message_id=@messageID, \r\n" +
                "message_received=@messageReceived where received_message_id=@receivedMessageId", dctParams);
        }

        /// <summary>
        /// Updates received message status only.
        /// </summary>
        /// <param name="iReceiverID"></param>
        /// <param name="iMessageID"></param>
        /// <param name="bMessageReceived"></param>
        /// <returns>Returns received_message_id</returns>
        public int ReceivedMessages_UpdateReceivedMessageStatus(int iReceiverID, int iMessageID, bool bMessageReceived)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@receiverId", iReceiverID);
            dctParams.Add("@messageID", iMessageID);
            dctParams.Add("@messageReceived", bMessageReceived);
            // Changes only the flag, for the receipt matched by receiver and message, and returns
            // that row's received_message_id through the returning clause.
            return m_DBConnector.ExecuteSQL_to<int>("UPDATE receivedmessages set \r\n" +
                "message_received=@messageReceived where receiver_id=@receiverId and message_id=@messageID returning received_message_id", dctParams);
        }

        /// <summary>
        /// Checks if received message already exists in db using received_message_id or message_id and receiver_id (original sent message). If already exists
        /// then updates received message fields. Otherwise inserts new.
        /// Returns received_message_id.
        /// </summary>
        /// <param name="iReceivedMessageID"></param>
        /// <param name="iReceiverID"></param>
        /// <param name="iMessageID"></param>
        /// <param name="bMessageReceived"></param>
        /// <returns></returns>
        public int ReceivedMessages_InsertOrUpdateReceivedMessage(int? iReceivedMessageID, int iReceiverID, int iMessageID, bool bMessageReceived)
        {
            // Try to check with received_message_id
            if (iReceivedMessageID.HasValue)
            {
                // A received_message_id that is present but has no row does not fail. Control
                // falls through to the lookup by message and receiver below.
                if (ReceivedMessages_ReceivedMessageExists(iReceivedMessageID.Value))
                {
                    ReceivedMessages_UpdateReceivedMessage(iReceivedMessageID.Value, iReceiverID, iMessageID, bMessageReceived);
                    return iReceivedMessageID.Value;
                }
            }

            // Try to check with original sent message id
            if (ReceivedMessages_ReceivedMessageExists(iMessageID, iReceiverID))
            {
                // In this path only the received flag changes, and the stored received_message_id
                // is returned. For example, passing id 5 when no row 5 exists, with a receipt row
                // 11 for message 9 and receiver 2, updates row 11 and returns 11.
                return ReceivedMessages_UpdateReceivedMessageStatus(iReceiverID, iMessageID, bMessageReceived);
            }

            // Neither lookup found a receipt, so a new row is inserted and its generated
            // received_message_id is returned.
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@receiverId", iReceiverID);
            dctParams.Add("@messageID", iMessageID);
            dctParams.Add("@messageReceived", bMessageReceived);
            return m_DBConnector.ExecuteSQL_to<int>("INSERT INTO receivedmessages (receiver_id, message_id, message_received) VALUES\r\n                (@receiverId, @messageID, @messageReceived) returning received_message_id", dctParams);
        }

        /// <summary>
        /// Gets new received private messages for specific user.
        /// </summary>
        /// <param name="iSenderID"></param>
        /// <param name="iReceiverID"></param>
        /// <returns></returns>
        public DataTable ReceivedMessages_GetNewReceivedIndividualMessages(int iSenderID, int iReceiverID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@senderID", iSenderID);
            dctParams.Add("@receiverID", iReceiverID);

            // Selects unread receipts for messages with no messaging group, which makes them
            // one-to-one rather than group messages, oldest sent first. select * returns the
            // columns of both joined tables.
            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable("select * from messages\r\n" +
                "inner join receivedmessages \r\n" +
                "on messages.message_id = receivedmessages.message_id\r\n" +
                "where messages.sender_id=@receiverID and receivedmessages.receiver_id=@senderID and message_received=false\r\n" +
                "and messages.messaging_group_id is null\r\n" +
                "order by sent_time", dctParams);

            return dt;
        }

        /// <summary>
        /// Gets new received annotation messages specific to given user and annotation id
        /// </summary>
        /// <param name="iUserID"></param>
        /// <param name="lAnnotationID"></param>
        /// <returns></returns>
        public DataTable ReceivedMessages_GetNewReceivedMessages(int iUserID, long lAnnotationID)
        {
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            dctParams.Add("@userID", iUserID);
            dctParams.Add("@annotationID", lAnnotationID);

            // The receiver condition sits in the left join's ON clause. Because of that, messages
            // that have no receipt row for this user are still returned, with message_received
            // null, and they count as new alongside rows whose flag is false.
            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable(
                "select messages.message_id,sender_id,message_text,login,sent_time, received_message_id,attachment,attachment_type,\r\n" +
                "filename,attachment_properties,encode(attachment_thumbnail,'base64') as attachment_thumbnail,folder_location,messages.attachment_downloaded_path,\r\n" +
                "messages.message_source,annotation_id,\r\n" +
                "users.first_name,users.last_name\r\n" +
                "from messages\r\n" +
                "left join receivedmessages \r\n" +
                "on messages.message_id = receivedmessages.message_id and receivedmessages.receiver_id=@userID\r\n" +
                "inner join users\r\n" +
                "on users.user_id = messages.sender_id\r\n" +
                "where (message_received=false or message_received is null)\r\n" +
                "and (messages.attachment_type = 0 or messages.folder_location is not null)\r\n" +
                "and annotation_id=@annotationID \r\n" +
                "order by sent_time", dctParams);

            return dt;
        }

        /// <summary>
        /// Bulk counterpart of the single receipt insert. It uses the same numbered-parameter
        /// pattern as Messages_InsertMessages, with four parameters per receipt, and it writes the
        /// receiver_id and message_id values taken from NewReceiverID and NewSentMessageID.
        /// </summary>
        public DataTable ReceivedMessages_InsertReceivedMessages(List<ReceivedMessageDetails> receivedMessages)
        {
            if (receivedMessages == null || receivedMessages.Count == 0)
            {
                return null;
            }

            // iCount suffixes every parameter name, so three receipts use @ReceiverID0 to
            // @ReceiverID2 and so on, and no dictionary key repeats.
            int iCount = 0;
            Dictionary<string, object> dctParams = new Dictionary<string, object>();
            StringBuilder sbSQL = new StringBuilder(@"insert into receivedmessages 
(receiver_id,message_id,message_received,attachment_downloaded_path) 
values ");
            foreach (ReceivedMessageDetails receivedMessage in receivedMessages)
            {
                string sParamReceiverID = "@ReceiverID" + iCount.ToString();
                string sParamMessageID = "@MessageID" + iCount.ToString();
                string sParamMessageReceived = "@MessageReceived" + iCount.ToString();
                string sParamAttachmentDownloadedPath = "@AttachmentDownloadedPath" + iCount.ToString();

                dctParams.Add(sParamReceiverID, receivedMessage.NewReceiverID);
                dctParams.Add(sParamMessageID, receivedMessage.NewSentMessageID);
                dctParams.Add(sParamMessageReceived, receivedMessage.MessageReceived);
                dctParams.Add(sParamAttachmentDownloadedPath, receivedMessage.AttachmentDownloadedPath);

                StringBuilder sbTempSQL = new StringBuilder();

                // As in the message insert, only tuples after the first are prefixed with a comma.
                if (iCount > 0)
                {
                    sbTempSQL.Append(',');
                }

                sbTempSQL.Append('(');
                sbTempSQL.Append(sParamReceiverID);
                sbTempSQL.Append(',');
                sbTempSQL.Append(sParamMessageID);
                sbTempSQL.Append(',');
                sbTempSQL.Append(sParamMessageReceived);
                sbTempSQL.Append(',');
                sbTempSQL.Append(sParamAttachmentDownloadedPath);
                sbTempSQL.Append(')');

                sbSQL.Append(sbTempSQL);

                iCount++;
            }

            // Returns one row per inserted receipt, holding its generated received_message_id.
            return m_DBConnector.ExecuteSQL_to_DataTable(sbSQL.ToString() + " returning received_message_id", dctParams);
        }

        /// <summary>
        /// Returns the metadata templates used by the given workspaces, each row flattened with
        /// columns of the template's owning user. Returns null for a null or empty list.
        /// </summary>
        public DataTable MetadataTemplates_GetMetaDataTemplateByWorkspaceID(List<int> workspaceIDs)
        {
            if (workspaceIDs == null || workspaceIDs.Count == 0)
            {
                return null;
            }

            string sWorkspaceIDs = workspaceIDs.Select(x => x.ToString()).sJoin(',');

            // The in (subquery) form returns a template once even when several of the workspaces
            // share it. The inner join drops any template whose user_id has no users row.
            DataTable metadataTemplatesDT = m_DBConnector.ExecuteSQL_to_DataTable(@"select metadatatemplates.id, metadatatemplates.description,metadatatemplates.template_json,
metadatatemplates.activation_code,metadatatemplates.user_id,
Users.super_user,Users.status_id,Users.group_id,Users.name,
Users.login,Users.password,Users.reset_password,
Users.first_name,Users.last_name,
Users.company,Users.dialling_code,Users.telephone_number,Users.extension,
Users.country,Users.license,Users.license_type,Users.user_rights
from metadatatemplates
inner join users
on Users.user_id = metadatatemplates.user_id 
where id in
(
	select metadata_template_id from workspaces where workspaces.workspace_id in (" + sWorkspaceIDs + "))", null);

            return metadataTemplatesDT;
        }

        /// <summary>
        /// Returns the users that own the given metadata templates. Returns null for a null or
        /// empty list.
        /// </summary>
        public DataTable MetadataTemplates_GetMetaDataTemplateUserByMetadataTemplateID(List<int> metadataTemplateIDs)
        {
            if (metadataTemplateIDs == null || metadataTemplateIDs.Count == 0)
            {
                return null;
            }

            string sMetadataTemplateIDs = metadataTemplateIDs.Select(x => x.ToString()).sJoin(',');

            // Each user appears once even when that user owns several of the listed templates,
            // because users are filtered by in (subquery) rather than joined.
            DataTable metadataTemplateUsersDT = m_DBConnector.ExecuteSQL_to_DataTable(@"select Users.user_id,Users.super_user,Users.status_id,Users.group_id,Users.name,
Users.login,Users.password,Users.rights_id,Users.reset_password,
Users.first_name,Users.last_name,
Users.company,Users.dialling_code,Users.telephone_number,Users.extension,
Users.country,Users.license,Users.license_type,Users.creator_id,Users.user_rights
from users
where user_id in
(
	select user_id from metadatatemplates where id in (" + sMetadataTemplateIDs + "))", null);

            return metadataTemplateUsersDT;
        }
    }
}
