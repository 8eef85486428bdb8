/*
 * Reads and writes message data in PostgreSQL for two pairs of tables: generalmessages with
 * generalreceivedmessages, and messages with receivedmessages. Most methods build SQL text, fill a
 * dictionary of named parameters and pass both to m_DBConnector, which runs the statement and
 * returns a DataTable, a DataRow, a scalar or nothing. A sent message lives in the message table,
 * and a receiver's copy lives in the received table, whose message_received flag records whether
 * that receiver has fetched it; the read queries join the two to find new, exportable or
 * conversation rows. Batch inserts build one multi-row INSERT whose parameter names carry a row
 * counter, and return the new ids through RETURNING. Two methods wrap their steps in
 * BeginTransaction and Commit and roll back on any exception.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using DatabaseCOM;
using static IrisDB.WorkspacesExporter;

namespace IrisDB
{
	public partial class cPostGresDatabase : IcDatabase, IDisposable
	{
        /// <summary>
        /// Picks one of three export queries from the two option flags and returns one row per sent
        /// message and receipt pair for the given projects. The left join keeps a message that has
        /// no receipt rows, with the received columns null, while a message with three receipt rows
        /// comes back three times. The inner join on users drops messages whose sender_id has no
        /// users row. Ordering by sent_message_id keeps the rows of one message next to each other.
        /// </summary>
        public DataTable GeneralMessages_GetSentAndReceivedGeneralMessages(List<int> projectIDs, WorkspaceExportOptions workspaceExportOptions)
        {
            // Null or empty input returns null rather than a table; without this check the query
            // would contain an empty IN () list, which PostgreSQL rejects.
            if (projectIDs == null || projectIDs.Count == 0)
            {
                return null;
            }

            // The ids are turned into text and put directly into the IN list rather than bound as
            // parameters, which is why the call at the end passes no parameter dictionary.
            string sItems = projectIDs.Select(x => x.ToString()).sJoin(',', "", "", "");
            string query = null;
            // Flag combinations: messages without thumbnails selects only attachment_type=0 rows
            // with thumbnail_exists fixed at 0; messages with thumbnails selects all rows and
            // computes thumbnail_exists per row; thumbnails alone selects only rows that have a
            // thumbnail, fixed at 1; neither flag returns null.
            if (workspaceExportOptions.MessageBoardMessages)
            {
                if (!workspaceExportOptions.MessageBoardThumbnails)
                {
                    // attachment_type=0 leaves out attachment messages, so thumbnail_exists is a
                    // constant 0 that keeps the column set identical to the other two variants.
                    query =
                        "select GeneralMessages.message_id as sent_message_id,GeneralMessages.status_id,\r\n" +
                        "GeneralMessages.project_id,GeneralMessages.message_text,GeneralMessages.sender_id,GeneralMessages.sent_time,\r\n" +
                        "GeneralMessages.folder_location,GeneralMessages.attachment_downloaded_path as sent_attachment_downloaded_path,\r\n" +
                        "GeneralReceivedMessages.received_message_id,GeneralReceivedMessages.receiver_id,GeneralReceivedMessages.message_id as original_sent_message_id,\r\n" +
                        "GeneralReceivedMessages.message_received,GeneralReceivedMessages.attachment_downloaded_path as received_attachment_downloaded_path,\r\n" +
                        "users.login,\r\n" +
                        "0 as thumbnail_exists\r\n" +
                        "from GeneralMessages\r\n" +
                        "left join GeneralReceivedMessages \r\n" +
                        "on GeneralMessages.message_id = GeneralReceivedMessages.message_id\r\n" +
                        "inner join users\r\n" +
                        "on users.user_id=GeneralMessages.sender_id\r\n" +
                        "where GeneralMessages.project_id in ("+ sItems + ") and attachment_type=0 order by sent_message_id";
                }
                else
                {
                    // The CASE marks each row 1 or 0 from whether attachment_thumbnail is null, so
                    // callers learn which rows have a thumbnail without the bytes being selected.
                    query =
                        "select GeneralMessages.message_id as sent_message_id,GeneralMessages.status_id,\r\n" +
                        "GeneralMessages.project_id,GeneralMessages.message_text,GeneralMessages.sender_id,GeneralMessages.sent_time,\r\n" +
                        "GeneralMessages.folder_location,GeneralMessages.attachment_downloaded_path as sent_attachment_downloaded_path,\r\n" +
                        "GeneralReceivedMessages.received_message_id,GeneralReceivedMessages.receiver_id,GeneralReceivedMessages.message_id as original_sent_message_id,\r\n" +
                        "GeneralReceivedMessages.message_received,GeneralReceivedMessages.attachment_downloaded_path as received_attachment_downloaded_path,\r\n" +
                        "users.login,\r\n" +
                        "case when GeneralMessages.attachment_thumbnail is null then 0\r\n" +
                        "else 1\r\n" +
                        "end as thumbnail_exists\r\n" +
                        "from GeneralMessages\r\n" +
                        "left join GeneralReceivedMessages \r\n" +
                        "on GeneralMessages.message_id = GeneralReceivedMessages.message_id\r\n" +
                        "inner join users\r\n" +
                        "on users.user_id=GeneralMessages.sender_id\r\n" +
                        "where GeneralMessages.project_id in ("+ sItems + ") order by sent_message_id";
                }

                
            }
            else
            {
                // With message export off and thumbnails off too there is nothing to export, so
                // null is returned without a database call.
                if(!workspaceExportOptions.MessageBoardThumbnails)
                {
                    return null;
                }

                // The thumbnail filter in the where clause guarantees every returned row has one,
                // so thumbnail_exists is the constant 1.
                query =
                    "select GeneralMessages.message_id as sent_message_id,GeneralMessages.status_id,\r\n" +
                    "GeneralMessages.project_id,GeneralMessages.message_text,GeneralMessages.sender_id,GeneralMessages.sent_time,\r\n" +
                    "GeneralMessages.folder_location,GeneralMessages.attachment_downloaded_path as sent_attachment_downloaded_path,\r\n" +
                    "GeneralReceivedMessages.received_message_id,GeneralReceivedMessages.receiver_id,GeneralReceivedMessages.message_id as original_sent_message_id,\r\n" +
                    "GeneralReceivedMessages.message_received,GeneralReceivedMessages.attachment_downloaded_path as received_attachment_downloaded_path,\r\n" +
                    "users.login,\r\n" +
                    "1 as thumbnail_exists\r\n" +
                    "from GeneralMessages\r\n" +
                    "left join GeneralReceivedMessages \r\n" +
                    "on GeneralMessages.message_id = GeneralReceivedMessages.message_id\r\n" +
                    "inner join users\r\n" +
                    "on users.user_id=GeneralMessages.sender_id\r\n" +
                    "where GeneralMessages.attachment_thumbnail is not null and GeneralMessages.project_id in ("+ sItems + ") order by sent_message_id";
            }



            // The cast only gives the null argument a type; no values need binding because
            // everything is already in the query text.
            return m_DBConnector.ExecuteSQL_to_DataTable(query, (Dictionary<string, object>)null);
        }

        public DataTable GeneralMessages_InsertGeneralMessages(List<GeneralMessageDetails> messages)
        {
            // Null or empty input returns null; otherwise the statement would end in values with
            // no tuple and fail.
            if(messages == null || messages.Count == 0)
            {
                return null;
            }

            // Serves both as the parameter-name suffix and as the test for whether a separating
            // comma is needed.
            int iRowCounter = 0;

            Dictionary<string, Object> dSqlParameters = new Dictionary<string, object>();

            StringBuilder sbInsertQuery = new StringBuilder("insert into generalmessages \r\n" +
                "(status_id,message_text,sender_id,sent_time,project_id,\r\n" +
                "attachment_type,attachment,filename,attachment_properties,\r\n" +
                "attachment_thumbnail,folder_location,attachment_downloaded_path) \r\n" +
                "values ");

            foreach (GeneralMessageDetails message in messages)
            {
                string statusKey = "@status"+iRowCounter.ToString();
                string messageTextKey = "@messageText"+iRowCounter.ToString();
                string senderIDKey = "@senderID"+iRowCounter.ToString();
                string sentTimeKey = "@sentTime"+iRowCounter.ToString();
                string projectIDKey = "@projectID"+iRowCounter.ToString();
                string attachmentTypeKey = "@attachmentType"+iRowCounter.ToString();
                string attachmentKey = "@attachment"+iRowCounter.ToString();
                string filenameKey = "@filename"+iRowCounter.ToString();
                string attachmentPropertiesKey = "@attachmentProperties"+iRowCounter.ToString();
                string attachmentThumbnailKey = "@attachmentThumbnail"+iRowCounter.ToString();
                string folderLocationKey = "@folderLocation"+iRowCounter.ToString();
                string attachmentDownloadedPathKey = "@attachmentDownloadedPath"+iRowCounter.ToString();

                dSqlParameters.Add(statusKey, message.Status);
                dSqlParameters.Add(messageTextKey, message.MessageText);
                dSqlParameters.Add(senderIDKey, message.NewSenderID);
                dSqlParameters.Add(sentTimeKey, message.SentTime);
                dSqlParameters.Add(projectIDKey, message.NewProjectID);
                dSqlParameters.Add(attachmentTypeKey, message.AttachmentType);
                dSqlParameters.Add(attachmentKey, message.Attachment);
                dSqlParameters.Add(filenameKey, message.Filename);
                dSqlParameters.Add(attachmentPropertiesKey, message.AttachmentProperties);
                dSqlParameters.Add(attachmentThumbnailKey, message.AttachmentThumbnail);
                dSqlParameters.Add(folderLocationKey, message.FolderLocation);
                dSqlParameters.Add(attachmentDownloadedPathKey, message.AttachmentDownloadedPath);



                StringBuilder sbValues = new StringBuilder();
                // A comma precedes every tuple after the first, giving (…),(…) with no trailing
                // comma.
                if(iRowCounter > 0)
                {
                    sbValues.Append(',');
                }
                sbValues.Append('(');
                sbValues.Append(statusKey); sbValues.Append(',');
                sbValues.Append(messageTextKey); sbValues.Append(',');
                sbValues.Append(senderIDKey); sbValues.Append(',');
                // TO_TIMESTAMP parses the bound value as text in year-month-day order with a
                // 24-hour clock; a value in another layout makes the whole insert fail. The
                // messages table below uses a month-day-year layout instead.
                sbValues.Append("TO_TIMESTAMP("+sentTimeKey+",'YYYY-MM-DD HH24:MI:SS')"); sbValues.Append(',');
                sbValues.Append(projectIDKey); sbValues.Append(',');
                sbValues.Append(attachmentTypeKey); sbValues.Append(',');
                sbValues.Append(attachmentKey); sbValues.Append(',');
                sbValues.Append(filenameKey); sbValues.Append(',');
                sbValues.Append(attachmentPropertiesKey); sbValues.Append(',');
                sbValues.Append(attachmentThumbnailKey); sbValues.Append(',');
                sbValues.Append(folderLocationKey); sbValues.Append(',');
                sbValues.Append(attachmentDownloadedPathKey);
                sbValues.Append(')');

                sbInsertQuery.Append(sbValues);

                iRowCounter++;
            }

            return m_DBConnector.ExecuteSQL_to_DataTable(sbInsertQuery.ToString()+" returning message_id", dSqlParameters);
        }




        /// <summary>
        /// Reads the attachment columns of one general message, returning the thumbnail as raw
        /// bytes, unlike the list overload below, which returns base64 text.
        /// </summary>
        public DataTable GetGeneralMessageAttachments(int iMessageID)
        {
            Dictionary<string,Object> dParameters = new Dictionary<string, object>();
            dParameters.Add("@messageID", iMessageID);


            return m_DBConnector.ExecuteSQL_to_DataTable("select \r\n" +
                "attachment_type,attachment,filename,attachment_properties,attachment_thumbnail from generalmessages\r\n" +
                "where message_id=@messageID", dParameters);
        }

        /// <summary>
        /// Returns one page of attachment rows for the given ids. Ordering by message_id gives
        /// offset and limit a stable slice: iOffset 20 with iPageSize 10 returns rows 21 to 30 in
        /// id order. encode turns the thumbnail into base64 text inside the query.
        /// </summary>
        public DataTable GetGeneralMessageAttachments(List<string> messageWithAttachmentIDs, int iOffset, int iPageSize)
        {
            // Null or empty input returns null, which also keeps an empty IN () list out of the
            // query.
            if (messageWithAttachmentIDs == null || messageWithAttachmentIDs.Count == 0)
            {
                return null;
            }

            Dictionary<string, Object> dParameters = new Dictionary<string, object>();

            dParameters.Add("@offset", iOffset);
            dParameters.Add("@pagesize", iPageSize);

            List<string> idKeys = new List<string>();
            foreach (string sID in messageWithAttachmentIDs)
            {
                // Each id gets its own parameter, @messageID0, @messageID1 and so on, numbered by
                // how many keys are already in the list.
                string sKey = "@messageID" + idKeys.Count.ToString();
                long lID;
                // Numeric text is bound as a long, so "42" becomes 42; text that does not parse is
                // bound unchanged as a string.
                dParameters.Add(sKey, long.TryParse(sID, out lID) ? (object)lID : sID);
                idKeys.Add(sKey);
            }
            string sItems = string.Join(",", idKeys);


            return m_DBConnector.ExecuteSQL_to_DataTable("select message_id,\r\n" +
                "attachment_type,attachment,filename,attachment_properties,encode(attachment_thumbnail,'base64') as attachment_thumbnail from generalmessages\r\n" +
                "where message_id in ("+sItems+") order by message_id offset @offset limit @pagesize", dParameters);
        }


        /// <summary>
        /// Lists one project's general messages that the user given as iSenderID has not yet
        /// received, oldest first. The receiver test sits in the left join's ON clause, so only
        /// that user's receipt row is joined; a message with no receipt row for the user has a null
        /// message_received and counts as new, as does one flagged false. Plain messages
        /// (attachment_type 0) always qualify; attachment messages qualify only once
        /// folder_location is set.
        /// </summary>
        public DataTable GeneralReceivedMessages_GetNewGeneralReceivedMessages(int iSenderID,int iProjectID)
        {
            Dictionary<string, Object> dParameters = new Dictionary<string, object>();
            dParameters.Add("@senderID", iSenderID);
            dParameters.Add("@projectID", iProjectID);




            return m_DBConnector.ExecuteSQL_to_DataTable("select GeneralMessages.message_id, received_message_id, sender_id,message_text,login,sent_time,attachment,attachment_type,\r\n" +
                "filename,attachment_properties,encode(attachment_thumbnail,'base64') as attachment_thumbnail,folder_location,\r\n" +
                "GeneralMessages.attachment_downloaded_path,GeneralMessages.message_source,project_id,\r\n" +
                "users.first_name, users.last_name\r\n" +
                "from GeneralMessages\r\n" +
                "left join GeneralReceivedMessages \r\n" +
                "on GeneralMessages.message_id = GeneralReceivedMessages.message_id and GeneralReceivedMessages.receiver_id=@senderID\r\n" +
                "inner join users\r\n" +
                "on users.user_id = GeneralMessages.sender_id\r\n" +
                "where (message_received=false or message_received is null) and project_id=@projectID\r\n" +
                "and (GeneralMessages.attachment_type = 0 or GeneralMessages.folder_location is not null)\r\n" +
                "order by sent_time", dParameters);



        }

        /// <summary>
        /// Covers every project whose workspace_id matches, but uses an inner join. Only messages
        /// that already have a receipt row for the user with message_received false are returned,
        /// unlike the project variant, where a missing receipt row also counts as new. Only text
        /// and sender columns come back.
        /// </summary>
        public DataTable GeneralReceivedMessages_GetWorkspaceNewGeneralReceivedMessages(int iSenderID, int iWorkspaceID)
        {
            Dictionary<string, Object> dParameters = new Dictionary<string, object>();
            dParameters.Add("@senderID", iSenderID);
            dParameters.Add("@workspaceID", iWorkspaceID);

            return m_DBConnector.ExecuteSQL_to_DataTable("select GeneralReceivedMessages.message_id, received_message_id, sender_id,message_text,login,sent_time from GeneralMessages\r\n" +
                "inner join GeneralReceivedMessages \r\n" +
                "on GeneralMessages.message_id = GeneralReceivedMessages.message_id\r\n" +
                "inner join users\r\n" +
                "on users.user_id = GeneralMessages.sender_id\r\n" +
                "where GeneralReceivedMessages.receiver_id=@senderID and message_received=false and project_id in (select project_id from projects where workspace_id=@workspaceID)\r\n" +
                "order by sent_time", dParameters);


        }

        /// <summary>
        /// Flags one receipt row as received; an id that matches no row changes nothing.
        /// </summary>
        public void GeneralReceivedMessages_SetGeneralReceivedMessageAsReceived(int iReceivedMessageID)
        {
            Dictionary<string, Object> dParameters = new Dictionary<string, object>();
            dParameters.Add("@receivedMessageId", iReceivedMessageID);
                
            m_DBConnector.ExecuteNonQuery("UPDATE GeneralReceivedMessages set message_received=true where \r\n" +
                "received_message_id=@receivedMessageId", dParameters);


        }

        /// <summary>
        /// Any count above zero means a receipt row with this id exists.
        /// </summary>
        public bool GeneralReceivedMessages_GeneralReceivedMessageExists(int iReceivedMessageID)
        {
            Dictionary<string, Object> dParameters = new Dictionary<string, object>();
            dParameters.Add("@receivedMessageID", iReceivedMessageID);

            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(received_message_id) FROM GeneralReceivedMessages WHERE \r\n" +
                "received_message_id=@receivedMessageID", dParameters);

            return (iCount > 0);
        }

        /// <summary>
        /// Overwrites every column of an existing receipt row, including the receiver and message
        /// it points to.
        /// </summary>
        public void GeneralReceivedMessages_UpdateGeneralReceivedMessage(int iReceivedMessageID, int iReceiverID, int iMessageID, bool bMessageReceived)
        {
            Dictionary<string, Object> dParameters = new Dictionary<string, object>();

            dParameters.Add("@receivedMessageId", iReceivedMessageID);
            dParameters.Add("@receiverId", iReceiverID);
            dParameters.Add("@messageID", iMessageID);
            dParameters.Add("@messageReceived", bMessageReceived);

            // This writes to GeneralReceivedMessages, the same table the existence check in the
            // caller reads.
            m_DBConnector.ExecuteNonQuery("UPDATE GeneralReceivedMessages set receiver_id=@receiverId, message_id=@messageID, \r\n" +
                "message_received=@messageReceived where received_message_id=@receivedMessageId", dParameters);




        }

        /// <summary>
        /// Adds one receipt row and returns its generated received_message_id from RETURNING.
        /// </summary>
        public int GeneralReceivedMessages_InsertGeneralReceivedMessage(int iReceiverID, int iMessageID, bool bMessageReceived)
        {
            Dictionary<string, Object> dParameters = new Dictionary<string, object>();

            dParameters.Add("@receiverId", iReceiverID);
            dParameters.Add("@messageID", iMessageID);
            dParameters.Add("@messageReceived", bMessageReceived);

            return m_DBConnector.ExecuteSQL_to<int>("INSERT INTO GeneralReceivedMessages (receiver_id, message_id, message_received) VALUES\r\n" +
                "                    (@receiverId, @messageID, @messageReceived) returning received_message_id", dParameters);


        }

        /// <summary>
        /// Updates and returns the given id when it is non-null and present. Otherwise it runs the
        /// same insert as GeneralReceivedMessages_InsertGeneralReceivedMessage and returns the new
        /// id, so a null or vanished id yields a different id from the one passed in. The existence
        /// check and the write are separate statements.
        /// </summary>
        public int GeneralReceivedMessages_InsertOrUpdateGeneralReceivedMessage(int? iReceivedMessageID, int iReceiverID, int iMessageID, bool bMessageReceived)
        {

            if (iReceivedMessageID != null && GeneralReceivedMessages_GeneralReceivedMessageExists(iReceivedMessageID.Value))
            {
                GeneralReceivedMessages_UpdateGeneralReceivedMessage(iReceivedMessageID.Value,
                    iReceiverID, iMessageID, bMessageReceived);
                return iReceivedMessageID.Value;
            }
            else
            {
                Dictionary<string, Object> dParameters = new Dictionary<string, object>();

                dParameters.Add("@receiverId", iReceiverID);
                dParameters.Add("@messageID", iMessageID);
                dParameters.Add("@messageReceived", bMessageReceived);

                return m_DBConnector.ExecuteSQL_to<int>("INSERT INTO generalreceivedmessages (receiver_id, message_id, message_received) VALUES\r\n" +
                    "                    (@receiverId, @messageID, @messageReceived) returning received_message_id", dParameters);
            }


        }

        /// <summary>
        /// Returns the download path on this user's receipt row for the message.
        /// </summary>
        public string GeneralReceivedMessages_ReceivedMessageDownloadAttachmentPath(int iMessageID, int iUserID)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@messageID", iMessageID }, { "@UserID", iUserID } };
            DataRow drMessage = m_DBConnector.ExecuteSQL_to_DataRow("select attachment_downloaded_path " +
                "from generalreceivedmessages where message_id=@messageId and receiver_id=@UserID", dParams);

            // A missing row and a DBNull column both give null.
            if (drMessage != null && drMessage["attachment_downloaded_path"] != System.DBNull.Value)
            {
                return drMessage["attachment_downloaded_path"].ToString();
            }

            return null;
        }

        public DataTable GeneralReceivedMessages_InsertGeneralReceivedMessages(List<GeneralReceivedMessageDetails> receivedMessages)
        {
            // Null or empty input returns null rather than running an INSERT with no tuples.
            if (receivedMessages == null || receivedMessages.Count == 0)
            {
                return null;
            }

            int iRowCounter = 0;

            Dictionary<string, Object> dSqlParameters = new Dictionary<string, object>();

            StringBuilder sbInsertQuery = new StringBuilder("insert into generalreceivedmessages \r\n" +
                "(receiver_id,message_id,message_received,attachment_downloaded_path) \r\n" +
                "values ");

            foreach (GeneralReceivedMessageDetails receivedMessage in receivedMessages)
            {
                string receiverIDKey = "@ReceiverID" + iRowCounter.ToString();
                string messageIDKey = "@MessageID" + iRowCounter.ToString();
                string messageReceivedKey = "@MessageReceived" + iRowCounter.ToString();
                string attachmentDownloadedPathKey = "@AttachmentDownloadedPath" + iRowCounter.ToString();

                dSqlParameters.Add(receiverIDKey, receivedMessage.NewReceiverID);
                dSqlParameters.Add(messageIDKey, receivedMessage.NewSentMessageID);
                dSqlParameters.Add(messageReceivedKey, receivedMessage.MessageReceived);
                dSqlParameters.Add(attachmentDownloadedPathKey, receivedMessage.AttachmentDownloadedPath);


                StringBuilder sbValues = new StringBuilder();
                if (iRowCounter > 0)
                {
                    sbValues.Append(',');
                }
                sbValues.Append('(');
                sbValues.Append(receiverIDKey); sbValues.Append(',');
                sbValues.Append(messageIDKey); sbValues.Append(',');
                sbValues.Append(messageReceivedKey); sbValues.Append(',');
                sbValues.Append(attachmentDownloadedPathKey);
                sbValues.Append(')');

                sbInsertQuery.Append(sbValues);

                iRowCounter++;
            }

            return m_DBConnector.ExecuteSQL_to_DataTable(sbInsertQuery.ToString() + " returning received_message_id", dSqlParameters);

        }
        /// <summary>
        /// Looks the message up by id alone, whatever its sender; Messages_InsertOrUpdateMessage
        /// uses it to choose between update and insert.
        /// </summary>
        public bool Messages_MessageExists(int iMessageID )
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@iMessageID", iMessageID } };
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(message_id) FROM messages WHERE message_id=@iMessageID", dParams);
            return (iCount > 0);
        }

        /// <summary>
        /// Hands the check unchanged to GeneralMessages_FTPUploadedLocationExistsInAnotherMessage.
        /// </summary>
        public bool Messages_FTPUploadedLocationExistsInAnotherMessage(int iMessageID, string sFTPUploadedLocation)
        {
            return GeneralMessages_FTPUploadedLocationExistsInAnotherMessage(iMessageID, sFTPUploadedLocation);
        }

        /// <summary>
        /// Also requires the user to be the sender, so it returns false for a message the user only
        /// received; Messages_UpdateMessageAttachmentDownloadPath uses this to choose which table
        /// to write.
        /// </summary>
        public bool Messages_MessageExists(int iMessageID,int iUserID )
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@iMessageID", iMessageID },{"@UserID", iUserID} };
            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(message_id) FROM messages WHERE message_id=@iMessageID and sender_id=@UserID", dParams);
            return (iCount > 0);
        }

        /// <summary>
        /// True only when the user sent the message and its messages row has a download path;
        /// receipt rows are not read.
        /// </summary>
        public bool Messages_MessageDownloadedAttachment(int iMessageID, int iUserID)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() 
            { 
                { "@iMessageID", iMessageID },
                {"@UserID", iUserID}
            };

            int iCount = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(message_id) FROM messages "+
                "WHERE message_id=@iMessageID and sender_id=@UserID and attachment_downloaded_path is not null", dParams);
            return (iCount > 0);
        }

        /// <summary>
        /// Reads the sender's own path from the messages row; returns null when the user is not the
        /// sender, the message is missing or no path is set.
        /// </summary>
        public string Messages_MessageDownloadAttachmentPath(int iMessageID, int iUserID)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@messageID", iMessageID }, { "@UserID", iUserID } };
            DataRow drMessage = m_DBConnector.ExecuteSQL_to_DataRow("select attachment_downloaded_path " +
                "from messages where message_id=@messageId and sender_id=@UserID", dParams);

            if (drMessage != null && drMessage["attachment_downloaded_path"] != System.DBNull.Value)
            {
                return drMessage["attachment_downloaded_path"].ToString();
            }

            return null;
        }
        /// <summary>
        /// Stores the download path on whichever side the user is on: the messages row if the user
        /// sent it, otherwise through ReceivedMessages_UpdateReceivedMessageAttachmentDownloadPath.
        /// The check and the write run inside one transaction and commit together.
        /// </summary>
        public void Messages_UpdateMessageAttachmentDownloadPath(int iMessageID, int iUserID, string sDownloadPath)
        {
            try
            {
                m_DBConnector.BeginTransaction();

                if (Messages_MessageExists(iMessageID, iUserID))
                {
                    Dictionary<string, object> dParams = new Dictionary<string, object>() {
                    { "@messageID", iMessageID },
                    { "@UserID", iUserID },
                    { "@DownloadPath", sDownloadPath }
                };
                    m_DBConnector.ExecuteNonQuery("UPDATE messages set \r\n" +
                        "attachment_downloaded_path=@DownloadPath where message_id=@messageId and sender_id=@UserID", dParams);
                }
                else
                {
                    ReceivedMessages_UpdateReceivedMessageAttachmentDownloadPath(iMessageID, iUserID, sDownloadPath);
                }



                m_DBConnector.Commit();
            }
            catch (Exception)
            {
                // The exception is not rethrown, so the method returns normally and the caller
                // cannot tell that the path was not stored.
                m_DBConnector.Rollback();
            }
        }


        /// <summary>
        /// Sets folder_location for one message; the transactional Messages_InsertAttachment
        /// overload calls it right after creating the row.
        /// </summary>
        public void Messages_UpdateMessageAttachmentUploadPath(int iMessageID, string sUploadPath)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@messageID", iMessageID }, { "@UploadPath", sUploadPath } };
            m_DBConnector.ExecuteNonQuery("UPDATE messages set \r\n" +
                "folder_location=@UploadPath where message_id=@messageId", dParams);
        }

        /// <summary>
        /// Overwrites text, sender and sent time of one message. TO_TIMESTAMP reads sSentTime in
        /// month-day-year order, then 24-hour time, and text in another layout makes the update
        /// fail.
        /// </summary>
        public void Messages_UpdateMessage(int iMessageID, String sMessageText, int iSenderID, string sSentTime)
        {

            Dictionary<string, object> dParams = new Dictionary<string, object>() {
                { "@messageID", iMessageID },
                { "@messageText", sMessageText },
                { "@senderID", iSenderID },
                { "@sentTime", sSentTime }
                 };
            m_DBConnector.ExecuteNonQuery("UPDATE messages set \r\n" +
                "message_text=@messageText, \r\n" +
                "sender_id=@senderID, sent_time=TO_TIMESTAMP(@sentTime,'MM-dd-yyyy HH24:MI:SS') where message_id=@messageId", dParams);



        }

        /// <summary>
        /// Changes only the text; sender, time and receipt flags stay as they are.
        /// </summary>
        public void Messages_UpdateMessage(int iMessageID, string sMessageText)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@messageID", iMessageID }, { "@messageText", sMessageText } };
            m_DBConnector.ExecuteNonQuery("UPDATE messages set \r\n" +
                "message_text=@messageText where message_id=@messageId", dParams);
        }

        /// <summary>
        /// Replaces the text and marks every receipt row of that message as unread, so each
        /// receiver gets the edited message as new again.
        /// </summary>
        public void Messages_UpdateMessageAndSetAsUnread(int iMessageID, string sMessageText)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() {
                { "@messageID", iMessageID },
                { "@messageText", sMessageText }
            };

            // Update messages and receivedmessages for all receivers
            string query = @"
        WITH update_message AS (
            UPDATE messages 
            SET message_text = @messageText 
            WHERE message_id = @messageID
        ),
        update_received AS (
            UPDATE receivedmessages 
            SET message_received = false 
            WHERE message_id = @messageID 
              -- AND receiver_id = @receiverID
        )
        SELECT 1;";

            // PostgreSQL runs data-modifying CTEs even when the final SELECT 1 does not refer to
            // them, and because this is a single statement, both updates apply or neither does.
            m_DBConnector.ExecuteNonQuery(query, dParams);
        }

        /// <summary>
        /// Writes the thumbnail bytes and the attachment properties together in one update.
        /// </summary>
        public void Messages_UpdateAttachmentThumbnail(int iMessageID, byte[] thumbnail, string sProperties)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@messageID", iMessageID }, 
                { "@thumbnail", thumbnail }, { "@Properties", sProperties } };
            m_DBConnector.ExecuteNonQuery("UPDATE messages set \r\n" +
                "attachment_thumbnail=@thumbnail, attachment_properties=@Properties where message_id=@messageId", dParams);
        }



        /// <summary>
        /// Updates text, sender and time when iMessageID names an existing message, and returns
        /// that id. Otherwise it inserts a new message under iAnnotationID and returns the
        /// generated message_id. The annotation id is used only on the insert path, so an update
        /// never moves a message to another annotation.
        /// </summary>
        public int Messages_InsertOrUpdateMessage(int? iMessageID, String sMessageText, int iSenderID, string sSentTime, long iAnnotationID)
        {

            if(iMessageID != null && Messages_MessageExists(iMessageID.Value))
            {
                Messages_UpdateMessage(iMessageID.Value, sMessageText, iSenderID, sSentTime);
                return iMessageID.Value;
            }
            else
            {
                Dictionary<string, object> dParams = new Dictionary<string, object>()
                {
                    { "@messageText", sMessageText },
                    { "@annotationID", iAnnotationID },
                    { "@senderID", iSenderID },
                    { "@sentTime", sSentTime }                     
                };

                return m_DBConnector.ExecuteSQL_to<int>("INSERT INTO messages (annotation_id, message_text, sender_id, sent_time) VALUES\r\n" +
                "                    (@annotationID, @messageText, @senderID, TO_TIMESTAMP(@sentTime,'MM-dd-yyyy HH24:MI:SS')) returning message_id", dParams);

                
            }

        }

        /// <summary>
        /// Creates a message through the database function insert_message and returns the row it
        /// selects, with columns mess_id and ts. The annotation id is bound as an int, and
        /// iMessageSource defaults to 0.
        /// </summary>
        public DataRow Messages_InsertMessage(String sMessageText, int iSenderID, string sSentTime, long iAnnotationID, int iMessageSource = 0)
        {

            Dictionary<string, object> dParams = new Dictionary<string, object>() {
            { "@messageText", sMessageText },
            { "@annotationID", (int)iAnnotationID },
            { "@senderID", iSenderID },
            { "@messageSource", iMessageSource } };

            return m_DBConnector.ExecuteSQL_to_DataRow("select mess_id, ts from insert_message(@messageText, @senderID, @annotationID, @messageSource)", dParams);  
            
        }

        public DataRow Messages_GetFTPFolderLocation(int iMessageID)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@MessageID", iMessageID }};
            return m_DBConnector.ExecuteSQL_to_DataRow("select folder_location from messages where message_id=@MessageID", dParams);
        }

        /// <summary>
        /// Creates an attachment message through the insert_attachment function and returns its
        /// mess_id and ts row; it does not set the upload location, which the overload below adds.
        /// </summary>
        public DataRow Messages_InsertAttachment(int iAttachmentType, string sFilename, string sDownloadedPath, string sProperties, byte[] thumbnail, int iSenderID, string sSentTime,
            int iAnnotationID)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() {
            { "@AttachmentType", iAttachmentType },
            { "@Filename", sFilename },
            { "@FullPath", sDownloadedPath},
            { "@Properties", sProperties},
            { "@thumbnail", thumbnail},
            { "@annotationID", iAnnotationID },
            { "@senderID", iSenderID } };

            return m_DBConnector.ExecuteSQL_to_DataRow("select mess_id, ts from insert_attachment(@AttachmentType, @Filename,@FullPath,@Properties, @thumbnail, @senderID, @annotationID)", dParams);
        }

        /// <summary>
        /// Creates the attachment message and then sets its upload path, within one transaction so
        /// both steps commit together. The new id comes from the mess_id column of the first step's
        /// row. On any exception the work is rolled back and null is returned in place of the row.
        /// </summary>
        public DataRow Messages_InsertAttachment(int iAttachmentType, string sFilename, string sDownloadedPath, string sUploadedPath, string sProperties, byte[] thumbnail, int iSenderID, string sSentTime,
            int iAnnotationID)
        {
            try
            {
                m_DBConnector.BeginTransaction();
                DataRow drNew = Messages_InsertAttachment(iAttachmentType, sFilename, sDownloadedPath, sProperties, thumbnail, iSenderID, sSentTime, iAnnotationID);
                // Convert.ToInt32 accepts the column as any numeric type; a DBNull value throws
                // and ends in the rollback below.
                int iMessageID = Convert.ToInt32(drNew["mess_id"]);
                Messages_UpdateMessageAttachmentUploadPath(iMessageID, sUploadedPath);
                m_DBConnector.Commit();
                return drNew;
            }
            catch (Exception)
            {
                m_DBConnector.Rollback();
                return null;
            }
        }

        /// <summary>
        /// Returns the raw attachment bytes along with their type and filename.
        /// </summary>
        public DataRow Messages_GetAttachment(int iMessageID)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@MessageID", iMessageID } };

            return m_DBConnector.ExecuteSQL_to_DataRow("select attachment,attachment_type,filename from messages where message_id=@MessageID", dParams);
        }

        public void Messages_DeleteMessage(int iMessageID)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@messageID", iMessageID } };
            m_DBConnector.ExecuteNonQuery("delete from messages where message_id=@messageID", dParams);
        }




        public DataTable Messages_GetMessageByID(int iMessageID)
        {

            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@messageID", iMessageID } };
            return m_DBConnector.ExecuteSQL_to_DataTable("select * from messages where message_id=@messageID", dParams);
        }

        public DataTable Messages_GetMessagesBySender(int iSenderID)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@senderID", iSenderID } };
            return m_DBConnector.ExecuteSQL_to_DataTable("select * from messages where sender_id=@senderID", dParams);
        }

        public DataTable Messages_GetMessagesByMessagingGroup(int iMessagingGroupID)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@messagingGroupID", iMessagingGroupID } };
            return m_DBConnector.ExecuteSQL_to_DataTable("select * from messages where messaging_group_id=@messagingGroupID", dParams);
        }

        /// <summary>
        /// Returns direct messages between two users in both directions, with the columns of both
        /// joined tables. The null messaging_group_id test leaves out group messages, the inner
        /// join drops messages that have no receipt row, and message_id breaks ties in sent_time.
        /// </summary>
        public DataTable Messages_GetMessagesInOneToOneChat(int iSenderID, int iReceiverID)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@senderID", iSenderID }, { "@receiverID", iReceiverID } };
            return m_DBConnector.ExecuteSQL_to_DataTable("select * from messages\r\n" +
                "inner join receivedmessages \r\n" +
                "on messages.message_id = receivedmessages.message_id\r\n" +
                "where ((messages.sender_id=@senderID and receivedmessages.receiver_id=@receiverID)\r\n" +
                "or (messages.sender_id=@receiverID and receivedmessages.receiver_id=@senderID))\r\n" +
                "and messages.messaging_group_id is null \r\n" +
                "order by sent_time,messages.message_id", dParams);
        }

        /// <summary>
        /// iReceiverID is compared with messaging_group_id, so this returns that group's messages
        /// which the user sent or holds a receipt row for. The join gives one row per receipt;
        /// group by message_id folds them back to one row per message.
        /// </summary>
        public DataTable Messages_GetSenderReceiverConversation(int iSenderID, int iReceiverID)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>()
            { { "@senderID", iSenderID }, { "@receiverID", iReceiverID } };
            return m_DBConnector.ExecuteSQL_to_DataTable("select messages.* from messages\r\n" +
                "inner join receivedmessages \r\n" +
                "on messages.message_id = receivedmessages.message_id\r\n" +
                "where ((messages.sender_id=@senderID and messages.messaging_group_id=@receiverID)\r\n" +
                "or (messages.messaging_group_id=@receiverID and receivedmessages.receiver_id=@senderID))\r\n" +
                "group by messages.message_id\r\n" +
                "order by sent_time,messages.message_id", dParams);
        }

        /// <summary>
        /// Lists one annotation's messages that the user sent, or received with message_received
        /// true, oldest first. The left join yields one row per receipt, which group by message_id
        /// folds back to one. The outer join adds login and names, dropping messages whose sender
        /// has no users row. The thumbnail comes back as base64 text.
        /// </summary>
        public DataTable Messages_GetMessagesInProject(int iSenderID, long lAnnotationID)
        {
            Dictionary<string, object> dParams = new Dictionary<string, object>() { { "@senderID", iSenderID }, { "@annotationID", lAnnotationID } };
            return m_DBConnector.ExecuteSQL_to_DataTable("select message_id,sender_id,message_text,login,sent_time,\r\n" +
                "attachment_type,filename,attachment_properties,attachment_thumbnail,folder_location,attachment_downloaded_path,message_source,\r\n" +
                "users.first_name,users.last_name\r\n" +
                "from\r\n" +
                "(\r\n" +
                "select messages.sender_id, messages.sent_time, messages.message_id, messages.message_text,\r\n" +
                "messages.attachment_type,messages.filename,messages.attachment_properties, encode(attachment_thumbnail,'base64') as attachment_thumbnail,\r\n" +
                "messages.folder_location,messages.attachment_downloaded_path,messages.message_source\r\n" +
                "from messages\r\n" +
                "left join receivedmessages \r\n" +
                "on messages.message_id = receivedmessages.message_id\r\n" +
                "where (((messages.sender_id=@senderID)\r\n" +
                "or (receivedmessages.receiver_id=@senderID and receivedmessages.message_received=true)))\r\n" +
                "and annotation_id=@annotationID \r\n" +
                "group by messages.message_id\r\n" +
                ") as a\r\n" +
                "inner join users\r\n" +
                "on users.user_id = a.sender_id\r\n" +
                "order by a.sent_time,a.message_id", dParams);

            
        }

    }

}
