/*
 * Runs the annotation, annotation shape, group and logout queries against the PostgreSQL tables
 * through m_DBConnector. Each call builds a dictionary of named parameters instead of putting
 * values into the SQL text. Reads return a DataTable, a DataRow or a scalar; both annotation
 * listings share AnnotationColumns, whose unread count depends on an @userID parameter the caller
 * must add. Writes return nothing, and the single-ID deletes forward to their list overloads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IrisDB
{
    /// <summary>
    /// The annotation, group and logout calls the player (026) makes on the database.
    /// </summary>
    public partial class cPostGresDatabase : IcDatabase, IDisposable
    {
        // Per annotation: the text of its latest message and how many of its messages the user
        // has not read.
        private const string AnnotationColumns = @"annotations.annotation_id,annotations.project_id,annotations.frame_number,
annotations.frame_number_end,annotations.timecode,annotations.timecode_end,annotations.time,annotations.time_end,
annotations.data_detection,annotations.annotation_text,annotations.time_stamp,annotations.username,annotations.colour as annotation_colour,
annotations.priority,annotations.type,annotations.thumbnail,annotations.ctc,annotations.is_locked,
(select message_text from messages where messages.annotation_id=annotations.annotation_id
    order by sent_time desc, message_id desc limit 1) as message_text,
(select count(*) from messages inner join receivedmessages on receivedmessages.message_id=messages.message_id
    where messages.annotation_id=annotations.annotation_id and receivedmessages.receiver_id=@userID
    and receivedmessages.message_received=false) as numunread";

        /// <summary>
        /// Every annotation of the project in id order; an annotation with no messages gets a null
        /// message_text and a numunread of 0, since count(*) over no rows is 0.
        /// </summary>
        public DataTable annotations_GetAnnotations(int iProjectID, int iUserID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@projectID", iProjectID);
            parameters.Add("@userID", iUserID);
            // The latest message is chosen by sent_time, then by the higher message_id when two
            // share a time.
            return m_DBConnector.ExecuteSQL_to_DataTable("select " + AnnotationColumns + @"
from annotations where annotations.project_id=@projectID order by annotations.annotation_id", parameters);
        }

        /// <summary>
        /// One row per annotation and shape (shape columns empty for an annotation without
        /// shapes), the rows of one annotation next to each other.
        /// </summary>
        public DataTable annotations_GetAnnotationsAndShapes(int iProjectID, int iUserID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@projectID", iProjectID);
            parameters.Add("@userID", iUserID);
            // The left join keeps annotations without shapes, and sorting by annotation_id then
            // shape_id keeps one annotation's rows together in shape order, so a reader can start
            // a new annotation whenever annotation_id changes. The annotation colour is aliased
            // annotation_colour in AnnotationColumns so it does not clash with the shape's colour
            // column.
            return m_DBConnector.ExecuteSQL_to_DataTable("select " + AnnotationColumns + @",
annotationshapes.shape_id,annotationshapes.colour,annotationshapes.shape,annotationshapes.annotation_shape_text,
annotationshapes.line_type,annotationshapes.line_thickness,annotationshapes.font_name,annotationshapes.font_size,
annotationshapes.xpos,annotationshapes.ypos,annotationshapes.width,annotationshapes.length,annotationshapes.original_height
from annotations
left join annotationshapes on annotationshapes.annotation_id=annotations.annotation_id
where annotations.project_id=@projectID order by annotations.annotation_id, annotationshapes.shape_id", parameters);
        }

        public DataTable annotations_GetAnnotationShapesByAnnotationID(int iAnnotationID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@annotationID", iAnnotationID);
            // All shape columns of one annotation, in shape_id order.
            return m_DBConnector.ExecuteSQL_to_DataTable("select * from annotationshapes where annotation_id=@annotationID order by shape_id", parameters);
        }

        public DataRow annotations_GetAnnotation_ProjectIDAndFrameNumber(long lAnnotationID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@annotationID", lAnnotationID);
            // Only the project and start frame, looked up by annotation id.
            return m_DBConnector.ExecuteSQL_to_DataRow("select project_id, frame_number from annotations where annotation_id=@annotationID", parameters);
        }

        public bool annotations_AnnotationLocked(long lFrame)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@frame", lFrame);
            // True when at least one annotation on that frame number has is_locked=1; no project
            // filter is applied, so annotations of every project are counted.
            return m_DBConnector.ExecuteSQL_to<int>("select count(*) from annotations where frame_number=@frame and is_locked=1", parameters) > 0;
        }

        public bool annotations_AnnotationshapeExists(int iShapeID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@shapeID", iShapeID);
            // Existence is tested as a count above zero.
            return m_DBConnector.ExecuteSQL_to<int>("select count(*) from annotationshapes where shape_id=@shapeID", parameters) > 0;
        }

        /// <summary>
        /// True when any annotation of the project carries segment data (data_detection).
        /// </summary>
        public bool annotations_ProjectContainsSegmentData(int iProjectID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@projectID", iProjectID);
            // Only a null data_detection counts as no segment data.
            return m_DBConnector.ExecuteSQL_to<int>("select count(*) from annotations where project_id=@projectID and data_detection is not null", parameters) > 0;
        }

        public void annotations_DeleteAnnotation(int iAnnotationID)
        {
            // Wraps the single id in a list so both overloads run the same statement.
            annotations_DeleteAnnotation(new List<int> { iAnnotationID });
        }

        public void annotations_DeleteAnnotation(List<int> annotationIDs)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@annotationIDs", annotationIDs);
            // The whole list is sent as the one @annotationIDs parameter.
            m_DBConnector.ExecuteNonQuery("delete from annotations where annotation_id in (@annotationIDs)", parameters);
        }

        public void annotations_DeleteAnnotationShape(int iShapeID)
        {
            annotations_DeleteAnnotationShape(new List<int> { iShapeID });
        }

        public void annotations_DeleteAnnotationShape(IEnumerable<int> shapeIDs)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // ToList enumerates the sequence once, before the query runs, and hands the connector
            // a List like the annotation delete does.
            parameters.Add("@shapeIDs", shapeIDs.ToList());
            m_DBConnector.ExecuteNonQuery("delete from annotationshapes where shape_id in (@shapeIDs)", parameters);
        }

        public void annoations_UpdateDataDetections(long lAnnotationID, string sDataDetectionsAsJSON)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@annotationID", lAnnotationID);
            parameters.Add("@dataDetections", sDataDetectionsAsJSON);
            // The server casts the text to json, so text that is not valid JSON makes the update
            // fail; a null string stores null.
            m_DBConnector.ExecuteNonQuery("update annotations set data_detection=cast(@dataDetections as json) where annotation_id=@annotationID", parameters);
        }

        public int getProjectPositionReference(int iProjectID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@projectID", iProjectID);
            // Reads the project's annotation_position_reference from the projects table.
            return m_DBConnector.ExecuteSQL_to<int>("select annotation_position_reference from projects where project_id=@projectID", parameters);
        }

        /// <summary>
        /// Stores the edited start and end frames of each annotation. The frames are absolute, so
        /// the position reference, display mode, frame rate and current frame the caller passes
        /// change nothing here.
        /// </summary>
        public void annotations_UpdateEditedAnnotation(List<EditedAnnotation> editedAnnotations, int iPositionReference, int iDisplayMode, double dblFrameRate, bool bDropFrame, long lCurrentFrame)
        {
            // One update per annotation, each its own statement; an empty list runs nothing. The
            // dictionary is rebuilt each pass because the same parameter names are reused.
            foreach (EditedAnnotation editedAnnotation in editedAnnotations)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@annotationID", editedAnnotation.annotationID);
                parameters.Add("@frameNumber", editedAnnotation.frameNumber);
                parameters.Add("@frameNumberEnd", editedAnnotation.frameNumberEnd);
                m_DBConnector.ExecuteNonQuery("update annotations set frame_number=@frameNumber, frame_number_end=@frameNumberEnd where annotation_id=@annotationID", parameters);
            }
        }

        public DataTable Users_GetGroupFromUser(int iUserID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@userID", iUserID);
            // The groups the user belongs to, through usergrouprelationship, sorted by group name.
            return m_DBConnector.ExecuteSQL_to_DataTable(@"select groups.group_id, groups.group_rights, groups.name from groups
inner join usergrouprelationship on usergrouprelationship.group_id=groups.group_id
where usergrouprelationship.user_id=@userID order by groups.name", parameters);
        }

        /// <summary>
        /// Closes a session the user left without logging out.
        /// </summary>
        public void Users_MarkProperLogout(int iUserID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@userID", iUserID);
            // The "and logged_in" condition touches only a row still marked logged in, so calling
            // this again keeps the first logout time. now() at time zone 'utc' stores the current
            // UTC time without a zone.
            m_DBConnector.ExecuteNonQuery("update users set logged_in=false, logged_out_time=now() at time zone 'utc' where user_id=@userID and logged_in", parameters);
        }
    }
}
