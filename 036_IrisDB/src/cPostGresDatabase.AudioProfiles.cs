/*
 * Holds the bulk annotation and shape inserts used on import, thumbnail updates, some system
 * settings, and the storage for audio mixing and audio routing profiles. Profile visibility is
 * decided in SQL: a user sees profiles owned by any user whose login has the same text after '@',
 * and mixing profiles can also be shared with groups through audiomixings_group_share. Saves first
 * look for another visible profile with the same description, ignoring case and surrounding
 * spaces, and report a result state instead of throwing. ValueWithType wraps parameters that need
 * an explicit Npgsql type: integer arrays and jsonb.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using NpgsqlTypes;
using System.Text;
using Newtonsoft.Json;
using System.Data.Common;
using IXVELIO.DataTypeHandle;

namespace IrisDB
{
    public partial class cPostGresDatabase : IcDatabase, IDisposable
    {
        public DataTable Annotations_InsertAnnotationShapes(List<AnnotationShapeDetails> annotationShapes)
        {
            // A null or empty list returns null, not a table, so callers must check; without this
            // the statement would end in "values " and be invalid SQL.
            if (annotationShapes == null || annotationShapes.Count == 0) return null;
            // The row index, used both as the parameter suffix and to decide whether a comma goes
            // before the row.
            int dupCount = 0;
            var parasDict = new Dictionary<string, object>();
            StringBuilder strBuilder = new StringBuilder("insert into annotationshapes \r\n" +
                "(annotation_id,colour,shape,annotation_shape_text,line_type,line_thickness,font_name,font_size,xpos,ypos,width,length,original_height) \r\n" +
                "values ");
            foreach (var item in annotationShapes)
            {
                string p_AnnotationID = "@AnnotationID" + dupCount;
                string p_Colour = "@Colour" + dupCount;
                string p_Shape = "@Shape" + dupCount;
                string p_AnnotationShapeText = "@AnnotationShapeText" + dupCount;
                string p_LineType = "@LineType" + dupCount;
                string p_LineThickness = "@LineThickness" + dupCount;
                string p_FontName = "@FontName" + dupCount;
                string p_FontSize = "@FontSize" + dupCount;
                string p_Xpos = "@Xpos" + dupCount;
                string p_Ypos = "@Ypos" + dupCount;
                string p_Width = "@Width" + dupCount;
                string p_Length = "@Length" + dupCount;
                string p_OriginalHeight = "@OriginalHeight" + dupCount;

                // Each shape is stored under item.NewAnnotationID.
                parasDict.Add(p_AnnotationID, item.NewAnnotationID);
                parasDict.Add(p_Colour, item.Colour);
                parasDict.Add(p_Shape, item.Shape);
                parasDict.Add(p_AnnotationShapeText, item.AnnotationShapeText);
                parasDict.Add(p_LineType, item.LineType);
                parasDict.Add(p_LineThickness, item.LineThickness);
                parasDict.Add(p_FontName, item.FontName);
                parasDict.Add(p_FontSize, item.FontSize);
                parasDict.Add(p_Xpos, item.Xpos);
                parasDict.Add(p_Ypos, item.Ypos);
                parasDict.Add(p_Width, item.Width);
                parasDict.Add(p_Length, item.Length);
                parasDict.Add(p_OriginalHeight, item.OriginalHeight);

                StringBuilder perItem_StrBuilder = new StringBuilder();
                // A comma goes before every row except the first.
                if (dupCount > 0) perItem_StrBuilder.Append(',');
                perItem_StrBuilder.Append('(');
                perItem_StrBuilder.Append(p_AnnotationID);
                perItem_StrBuilder.Append(',');
                perItem_StrBuilder.Append(p_Colour);
                perItem_StrBuilder.Append(',');
                perItem_StrBuilder.Append(p_Shape);
                perItem_StrBuilder.Append(',');
                perItem_StrBuilder.Append(p_AnnotationShapeText);
                perItem_StrBuilder.Append(',');
                perItem_StrBuilder.Append(p_LineType);
                perItem_StrBuilder.Append(',');
                perItem_StrBuilder.Append(p_LineThickness);
                perItem_StrBuilder.Append(',');
                perItem_StrBuilder.Append(p_FontName);
                perItem_StrBuilder.Append(',');
                perItem_StrBuilder.Append(p_FontSize);
                perItem_StrBuilder.Append(',');
                perItem_StrBuilder.Append(p_Xpos);
                perItem_StrBuilder.Append(',');
                perItem_StrBuilder.Append(p_Ypos);
                perItem_StrBuilder.Append(',');
                perItem_StrBuilder.Append(p_Width);
                perItem_StrBuilder.Append(',');
                perItem_StrBuilder.Append(p_Length);
                perItem_StrBuilder.Append(',');
                perItem_StrBuilder.Append(p_OriginalHeight);
                // The order of parameters in the row must match the column list of the insert.
                perItem_StrBuilder.Append(')');

                strBuilder.Append(perItem_StrBuilder);

                dupCount++;
            }
            // returning shape_id gives a one-column table with one row per inserted shape.
            return m_DBConnector.ExecuteSQL_to_DataTable(strBuilder.ToString() + " returning shape_id", parasDict);
        }

        /// <summary>
        /// Inserts the imported annotations in one statement, under their NewProjectID, and
        /// returns the new annotation_id values in the order given.
        /// </summary>
        public DataTable Annotations_InsertAnnotations(List<AnnotationDetails> annotations)
        {
            // A null or empty list returns null for the same reason as the shape insert.
            if (annotations == null || annotations.Count == 0) return null;
            int dupCount = 0;
            var parasDict = new Dictionary<string, object>();
            StringBuilder strBuilder = new StringBuilder("insert into annotations \r\n" +
                "(project_id,frame_number,frame_number_end,username,colour,time_stamp,annotation_text,priority,ctc,timecode,timecode_end,time,time_end,type,data_detection) \r\n" +
                "values ");
            foreach (var item in annotations)
            {
                // The array is created again for each annotation because the suffixes are appended
                // to it in place below.
                string[] names = { "@ProjectID", "@FrameNumber", "@FrameNumberEnd", "@Username", "@Colour", "@TimeStamp", "@AnnotationText",
                    "@Priority", "@CTC", "@Timecode", "@TimecodeEnd", "@Time", "@TimeEnd", "@Type", "@SegmentData" };
                // names, values and the column list of the insert must line up by position: index
                // 5 is time_stamp and index 14 is data_detection, which the two lines after the
                // loop rely on. Type is stored as its integer value.
                object[] values = { item.NewProjectID, item.FrameNumber, item.FrameNumberEnd, item.Username, item.Colour, item.TimeStamp, item.AnnotationText,
                    item.Priority, item.CTC, item.Timecode, item.TimecodeEnd, item.Time, item.TimeEnd, (int)item.Type, item.SegmentData };
                for (int i = 0; i < names.Length; i++)
                {
                    // For the first annotation "@ProjectID" becomes "@ProjectID0", and so on for
                    // every field.
                    names[i] += dupCount;
                    parasDict.Add(names[i], values[i]);
                }
                // time_stamp is text in the export's "yyyy-MM-dd HH:mm:ss" layout; data_detection is
                // json text, empty when the annotation has none.
                names[5] = "TO_TIMESTAMP(" + names[5] + ",'YYYY-MM-DD HH24:MI:SS')";
                // The parameters are already in the dictionary, so only the SQL text changes: for
                // row 0, field 5 becomes TO_TIMESTAMP(@TimeStamp0,'YYYY-MM-DD HH24:MI:SS'). nullif
                // turns an empty SegmentData into NULL before the json cast, so an annotation
                // without segment data does not fail the cast.
                names[14] = "cast(nullif(" + names[14] + ",'') as json)";

                if (dupCount > 0) strBuilder.Append(',');
                // Adds one row as a parenthesised, comma-separated list of the parameter names and
                // wrapped expressions.
                strBuilder.Append('(').Append(string.Join(",", names)).Append(')');

                dupCount++;
            }
            // returning annotation_id gives one row per inserted annotation.
            return m_DBConnector.ExecuteSQL_to_DataTable(strBuilder.ToString() + " returning annotation_id", parasDict);
        }

        public DataRow GetSessionTimeOutTime()
        {
            // The setting is looked up by its type, "SessionTimeout", passed as a parameter.
            string s_sql = @"SELECT value1 FROM irissystem WHERE type = @sessiontimeout";

            var dict = new Dictionary<string, object>();
            dict.Add("@sessiontimeout", "SessionTimeout");

            // Returns the row holding value1 for the caller to read.
            return m_DBConnector.ExecuteSQL_to_DataRow(s_sql, dict);
        }

        public void Annotations_UpdateThumbnail(long iAnnotationID, byte[] image)
        {
            var dict = new Dictionary<string, object>();
            dict.Add("@annotationID", iAnnotationID);
            dict.Add("@image", image);

            // The returned value is ignored; only the update matters.
            m_DBConnector.ExecuteSQL_to<int>("Update annotations set thumbnail=@image where annotation_id=@annotationID", dict);
        }

        public void Annotations_ResetProjectThumbnail(long iProjectID)
        {
            var dict = new Dictionary<string, object>();
            dict.Add("@projectID", iProjectID);

            // Clears the thumbnail of every annotation in the project at once.
            m_DBConnector.ExecuteSQL_to<int>("Update annotations set thumbnail=null where project_id=@projectID", dict);
        }

        public void Annotations_ResetAnnotationThumbnail(long iAnnotationID)
        {
            var dict = new Dictionary<string, object>();
            dict.Add("@annotationID", iAnnotationID);

            // Clears the thumbnail of one annotation.
            m_DBConnector.ExecuteSQL_to<int>("Update annotations set thumbnail=null where annotation_id=@annotationID", dict);
        }

        // API server config
        public API.APIServerConfig APIServer_GetAPIServerConfig()
        {
            try
            {
                // The configuration is the system setting named APIServer_SETTING_NAME; no row
                // means no configuration, and null is returned.
                DataRow drConfig = System_GetSystemInfo(APIServer_SETTING_NAME);

                if (drConfig == null)
                {
                    return null;
                }
            
                // value1 holds the configuration as JSON text, read back with Newtonsoft.Json.
                API.APIServerConfig config = (API.APIServerConfig)JsonConvert.DeserializeObject(drConfig["value1"].ToString(), typeof(API.APIServerConfig));

                return config;
            }
            catch (Exception)
            {
            }

            // Every exception in the block above is caught, so a configuration that cannot be read
            // also returns null, the same as a missing one.
            return null;
        }
        public void APIServer_UpdateAPIServerConfig(API.APIServerConfig config)
        {
            // Stored as JSON so APIServer_GetAPIServerConfig can read it back.
            string configInJson = JsonConvert.SerializeObject(config);

            // The two statements together act as an upsert: the insert adds a row only when no row
            // of this type exists, and the update then writes the value, so afterwards the row
            // holds the new JSON whether or not it existed before. IrisSystem and irissystem name
            // the same table, as PostgreSQL folds unquoted names to lower case.
            var insertSql = @"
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
            var dict = new Dictionary<string, object>();
            dict.Add("@type", APIServer_SETTING_NAME);
            dict.Add("@value1", configInJson);
            m_DBConnector.ExecuteNonQuery(insertSql, dict);

            insertSql = @"
UPDATE
irissystem
SET
value1 = @value1
WHERE
type = @type
";

            // The update reuses the same parameters as the insert.
            m_DBConnector.ExecuteNonQuery(insertSql, dict);
        }

        // Audio Mixings
        public bool AudioMixingsProfiles_SchemaSupported()
        {
            // True when a public table named audiomixings exists.
            var sql = @"
            SELECT EXISTS (
               SELECT 1
               FROM   information_schema.tables
               WHERE  table_schema = 'public'
               AND    table_name = 'audiomixings'
            );
            ";

            return m_DBConnector.ExecuteSQL_to<bool>(sql, null);
        }
        public IEnumerable<AudioMixingsProfiles_Data> AudioMixingsProfiles_GetProfiles(int userID, List<int> groupIDs)
        {
            // With no group ids, both the group clause and its @groupIDs parameter are left out.
            bool groupsIDsProvided = !groupIDs.IsNullOrEmpty();

            // The inner query gives each mixing the ids of groups it is shared with; for an
            // unshared mixing the left join makes array_agg yield {NULL}, which array_remove turns
            // into an empty array. A profile is returned when its owner's login has the same text
            // after '@' as the caller's, lowered and trimmed, or when its groups overlap the
            // caller's (&&). When a login has no '@', POSITION gives 0, so the substring starts at
            // 1 and the whole login is compared.
            var sql = $@"
    SELECT * FROM
    (
	    SELECT 
        dl.*,
        array_remove(array_agg(dls.group_id), null) as group_ids
        FROM
	    audiomixings dl
	    LEFT JOIN
	    audiomixings_group_share dls
	    ON
	    dl.id = dls.audiomixing_id
        group by dl.id
    )
    a
    WHERE
    user_id IN
    (
	    SELECT user_id
	    FROM
	    (
		    SELECT user_id, lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) as udomain FROM users
	    ) a
	    WHERE a.udomain IN (SELECT lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) FROM users WHERE user_id = @userID)
    )
    {(groupsIDsProvided ? @" OR a.group_ids && @groupIDs " : "")}
ORDER BY a.description
            ";

            var parsDic = new Dictionary<string, object>()
            {
                { "@userID", userID},
            };

            if (groupsIDsProvided)
            {
                // The overlap needs an integer array, so the list is sent with an explicit Array |
                // Integer type.
                parsDic.Add("@groupIDs", new DatabaseCOM.cNpgsqlConnector.ValueWithType() {
                    type = NpgsqlDbType.Array | NpgsqlDbType.Integer,
                    value = groupIDs
                });
            }

            var dt = m_DBConnector.ExecuteSQL_to_DataTable(sql, parsDic);

            // The table is already filled, but the mapping to AudioMixingsProfiles_Data runs
            // lazily each time the result is enumerated. A null group_ids value stays null in the
            // profile.
            return dt.AsEnumerable().Select(row => {
                return new AudioMixingsProfiles_Data()
                {
                    id = row.Field<int>("id"),
                    description = row.Field<string>("description"),
                    data_json = row.Field<string>("data_json"),
                    user_id = row.Field<int>("user_id"),
                    group_ids = row.Field<int[]>("group_ids")?.ToList()
                };
            });
        }
        /// <summary>
        /// Inserts one profile owned by userID and returns the id generated for it.
        /// </summary>
        int AudioMixingsProfiles_InsertAudioMixing_AndGetNewID(int userID, AudioMixingsProfiles_Data profile)
        {
            var sql = @"
INSERT INTO audiomixings
(
description,
data_json,
user_id
)
VALUES
(
@description,
@data_json,
@userID
)
RETURNING id
";

            // data_json is sent typed as jsonb to match how it is stored.
            var parsDic = new Dictionary<string, object>()
            {
                { "@description", profile.description},
                { "@data_json", new DatabaseCOM.cNpgsqlConnector.ValueWithType() { value = profile.data_json, type = NpgsqlDbType.Jsonb } },
                { "@userID", userID },
            };

            return m_DBConnector.ExecuteSQL_to<int>(sql, parsDic);
        }
        /// <summary>
        /// Only personal profiles, those with no group share row, owned by a user of the caller's
        /// domain. Descriptions are compared lowered and trimmed on both sides, so " Mix " matches
        /// "mix".
        /// </summary>
        List<int> AudioMixingsProfiles_GetIDsWithSameDescription(int userID, string description)
        {
            var sql = @"
SELECT a.id FROM
(
    select * from 
    audiomixings
    where id not in (select audiomixing_id from audiomixings_group_share)
)
a
WHERE user_id in
(
    select user_id
    from
    (
        SELECT user_id, lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) as udomain from users 
    ) a 
    where a.udomain in (select lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) from users where user_id = @userID)
)
AND
lower(trim(description)) = lower(trim(@description))
";

            var parsDic = new Dictionary<string, object>()
            {
                { "@description", description },
                { "@userID", userID },
            };

            return m_DBConnector.ExecuteSQL_to_List<int>(sql, parsDic);
        }
        /// <summary>
        /// A new personal profile: when another profile in scope already has the description and
        /// overwrite is false, nothing is written and SAME_DESCRIPTION_EXIST is returned. With
        /// overwrite, the match gets the new data_json; otherwise a new row is inserted.
        /// </summary>
        public AudioMixingsProfiles_SaveProfileResult AudioMixingsProfiles_SaveNew(int userID, AudioMixingsProfiles_Data profile, bool overwrite = false)
        {
            AudioMixingsProfiles_SaveProfileResult saveResult = new AudioMixingsProfiles_SaveProfileResult();

            if (profile.description != null)
            {
                // The trimmed description is what gets stored and compared; a null description
                // stays null.
                profile.description = profile.description.Trim();
            }
            var idsSharingSameDescriptions = AudioMixingsProfiles_GetIDsWithSameDescription(userID, profile.description);

            if (!overwrite && idsSharingSameDescriptions.Count > 0)
            {
                saveResult.state = AudioMixingsProfiles_SaveProfileResult.State.SAME_DESCRIPTION_EXIST;
                return saveResult;
            }

            if (idsSharingSameDescriptions.Count > 0)
            {
                // The query sets no order, so with several matches any one of them may be taken.
                int idToBeOverwriten = idsSharingSameDescriptions.First();

                // No existence check is needed, as the id was just read from the table;
                // saveOverwriteID tells the caller which profile was replaced.
                saveResult = AudioMixingsProfiles_SaveTo(userID, profile, idToBeOverwriten, checkExist: false);
                saveResult.saveOverwriteID = idToBeOverwriten;

                return saveResult;
            }
            else
            {
                // No profile has this description, so a new row is inserted and its id returned as
                // saveNewID.
                int idForNewProfile = AudioMixingsProfiles_InsertAudioMixing_AndGetNewID(userID, profile);

                saveResult.saveNewID = idForNewProfile;
                saveResult.state = AudioMixingsProfiles_SaveProfileResult.State.SUCCESS;

                return saveResult;
            }            
        }
        /// <summary>
        /// Profiles shared with any of the given groups whose description matches lowered and
        /// trimmed.
        /// </summary>
        List<int> AudioMixingsProfiles_GetIDsWithSameDescription_InGroup(List<int> groupIDs, string description)
        {
            var sql = @"
SELECT dl.id FROM
audiomixings dl
inner join audiomixings_group_share dls
on dl.id = dls.audiomixing_id
WHERE 
dls.group_id = any(@groupIDs)
and
lower(trim(dl.description)) = lower(trim(@description))
";

            var parsDic = new Dictionary<string, object>()
            {
                { "@description", description },
                { "@groupIDs", new DatabaseCOM.cNpgsqlConnector.ValueWithType() { type = NpgsqlDbType.Array | NpgsqlDbType.Integer, value = groupIDs } }
            };

            return m_DBConnector.ExecuteSQL_to_List<int>(sql, parsDic);
        }
        /// <summary>
        /// Same flow as AudioMixingsProfiles_SaveNew, but the name clash is looked for among
        /// profiles shared with the given groups, and a newly inserted profile is shared with each
        /// of them.
        /// </summary>
        public AudioMixingsProfiles_SaveProfileResult AudioMixingsProfiles_SaveNew_InGroup(int userID, AudioMixingsProfiles_Data profile, List<int> groupIDs, bool overwrite = false)
        {
            AudioMixingsProfiles_SaveProfileResult saveResult = new AudioMixingsProfiles_SaveProfileResult();

            if (profile.description != null)
            {
                profile.description = profile.description.Trim();
            }
            var idsSharingSameDescriptions = AudioMixingsProfiles_GetIDsWithSameDescription_InGroup(groupIDs, profile.description);

            if (!overwrite && idsSharingSameDescriptions.Count > 0)
            {
                saveResult.state = AudioMixingsProfiles_SaveProfileResult.State.SAME_DESCRIPTION_EXIST;
                return saveResult;
            }

            if (idsSharingSameDescriptions.Count > 0)
            {
                int idToBeOverwriten = idsSharingSameDescriptions.First();

                // The matching profile gets the new data_json; its shares and description stay as
                // they are.
                saveResult = AudioMixingsProfiles_SaveTo(userID, profile, idToBeOverwriten, checkExist: false);

                return saveResult;
            }
            else
            {
                int idForNewProfile = AudioMixingsProfiles_InsertAudioMixing_AndGetNewID(userID, profile);
                saveResult.saveNewID = idForNewProfile;

                // Insert audiomixings_group_share
                var shareProfileSql = @"
INSERT INTO audiomixings_group_share
(
audiomixing_id,
group_id
)
SELECT @audiomixingID, @groupID
WHERE NOT EXISTS (SELECT 1 FROM audiomixings_group_share WHERE audiomixing_id = @audiomixingID and group_id = @groupID)
";
                // One share row per group; NOT EXISTS stops a repeated id from adding a second
                // row, so [3, 3] gives one share. An empty list inserts the profile with no share,
                // which makes it a personal profile in the other queries.
                foreach (var gid in groupIDs)
                {
                    var parsDic = new Dictionary<string, object>()
                    {
                        { "@audiomixingID", idForNewProfile },
                        { "@groupID", gid }
                    };

                    m_DBConnector.ExecuteNonQuery(shareProfileSql, parsDic);
                }
                

                saveResult.saveNewID = idForNewProfile;
                saveResult.state = AudioMixingsProfiles_SaveProfileResult.State.SUCCESS;

                return saveResult;
            }
        }
        /// <summary>
        /// True when a mixing with this id exists.
        /// </summary>
        bool AudioMixingsProfiles_CheckExist(int id)
        {
            var sql = @"
SELECT count(1) 
FROM 
audiomixings
WHERE id = @id";

            var parsDic = new Dictionary<string, object>()
            {
                { "@id", id},
            };

            return m_DBConnector.ExecuteSQL_to<int>(sql, parsDic) > 0;
        }
        /// <summary>
        /// Replaces only the data_json of the profile with this id; its description, owner and
        /// shares stay as they are.
        /// </summary>
        public AudioMixingsProfiles_SaveProfileResult AudioMixingsProfiles_SaveTo(int userID, AudioMixingsProfiles_Data profile, int id, bool checkExist = true)
        {
            AudioMixingsProfiles_SaveProfileResult saveResult = new AudioMixingsProfiles_SaveProfileResult();

            // Callers that just read the id from the table pass checkExist false to skip this
            // lookup.
            if (checkExist && !AudioMixingsProfiles_CheckExist(id))
            {
                saveResult.state = AudioMixingsProfiles_SaveProfileResult.State.PROFILE_ID_NOT_EXIST;
                return saveResult;
            }

            var sql = @"
UPDATE audiomixings
SET data_json = @data_json
WHERE id = @id";

            var parsDic = new Dictionary<string, object>()
            {
                { "@data_json", new DatabaseCOM.cNpgsqlConnector.ValueWithType() { value = profile.data_json, type = NpgsqlDbType.Jsonb } },
                { "@id", id},
            };

            // With checkExist false and no row for the id, the update changes nothing and SUCCESS
            // is still returned.
            m_DBConnector.ExecuteNonQuery(sql, parsDic);

            saveResult.state = AudioMixingsProfiles_SaveProfileResult.State.SUCCESS;
            return saveResult;
        }
        public AudioMixingsProfiles_RemoveProfileResult AudioMixingsProfiles_Delete(int userID, List<int> profileIDs)
        {
            AudioMixingsProfiles_RemoveProfileResult removeResult = new AudioMixingsProfiles_RemoveProfileResult();

            var sql = @"
DELETE FROM audiomixings
WHERE id in (@ids)";

            var parsDic = new Dictionary<string, object>()
            {
                { "@ids", profileIDs},
            };

            m_DBConnector.ExecuteNonQuery(sql, parsDic);

            removeResult.state = AudioMixingsProfiles_RemoveProfileResult.State.SUCCESS;
            return removeResult;
        }
        /// <summary>
        /// Renames a profile after checking that it exists and that no other profile in the same
        /// scope has the new description. The scope is the given groups when there are any,
        /// otherwise the caller's personal profiles.
        /// </summary>
        public AudioMixingsProfiles_RenameProfileResult AudioMixingsProfiles_Rename(int userID, int id, string description, List<int> groupIDs)
        {
            AudioMixingsProfiles_RenameProfileResult renameResult = new AudioMixingsProfiles_RenameProfileResult();

            if (description != null)
            {
                description = description.Trim();
            }

            if (!AudioMixingsProfiles_CheckExist(id))
            {
                renameResult.state = AudioMixingsProfiles_RenameProfileResult.State.PROFILE_ID_NOT_EXIST;
                return renameResult;
            }

            bool groupIDsProvided = !groupIDs.IsNullOrEmpty();

            List<int> idsSharingSameDescriptions = null;

            if (groupIDsProvided)
            {
                idsSharingSameDescriptions = AudioMixingsProfiles_GetIDsWithSameDescription_InGroup(groupIDs, description);
            }
            else
            {
                idsSharingSameDescriptions = AudioMixingsProfiles_GetIDsWithSameDescription(userID, description);
            }

            // The profile's own id is excluded, so changing only case or spacing is allowed.
            // Example: renaming profile 7 from "mix" to "Mix" returns [7], which is filtered out,
            // so the rename goes ahead.
            if (idsSharingSameDescriptions.Where(eid => eid != id).Count() > 0 )
            {
                renameResult.state = AudioMixingsProfiles_RenameProfileResult.State.SAME_DESCRIPTION_EXIST;
                return renameResult;
            }

            var sql = @"
UPDATE audiomixings
SET
description = @description
WHERE
id = @id
";

            var parsDic = new Dictionary<string, object>()
            {
                { "@description", description},
                { "@id", id},
            };

            // Only the description changes.
            m_DBConnector.ExecuteNonQuery(sql, parsDic);

            renameResult.state = AudioMixingsProfiles_RenameProfileResult.State.SUCCESS;
            return renameResult;         
        }

        // Audio Routing
        public string AudioRoutingProfilesForWorkspace_GetLastAudioRoutingInJson(int workspaceID)
        {
            // The last audio routing stored on the workspace row, as JSON text.
            var sql = @"
            SELECT
            audio_routing
            FROM
            workspaces
            WHERE workspace_id = @workspaceID
            ";

            var parsDic = new Dictionary<string, object>()
            {
                { "@workspaceID", workspaceID },
            };

            var arJson = m_DBConnector.ExecuteSQL_to<string>(sql, parsDic);

            return arJson;
        }
        public void AudioRoutingProfilesForWorkspace_SaveLastAudioRoutingInJson(int workspaceID, string audioRoutingJSON)
        {
            // The server casts the text to json, so text that is not valid JSON makes the update
            // fail.
            var sql = @"
            UPDATE
            workspaces
            SET audio_routing = CAST(@audioRouting AS json)
            WHERE workspace_id = @workspaceID
            ";

            var parsDic = new Dictionary<string, object>()
            {
                { "@audioRouting", audioRoutingJSON },
                { "@workspaceID", workspaceID },
            };

            m_DBConnector.ExecuteNonQuery(sql, parsDic);
        }

        public bool AudioRoutingProfiles_SchemaSupported()
        {
            // True when a public table named audioroutingprofiles exists.
            var sql = @"
            SELECT EXISTS (
               SELECT 1
               FROM   information_schema.tables
               WHERE  table_schema = 'public'
               AND    table_name = 'audioroutingprofiles'
            );
            ";

            return m_DBConnector.ExecuteSQL_to<bool>(sql, null);
        }
        public IEnumerable<AudioRoutingProfiles_Data> AudioRoutingProfiles_GetProfiles(int userID)
        {
            // Routing profiles owned by any user whose login has the same text after '@' as the
            // caller's, sorted by description; routing profiles have no group sharing.
            var sql = @"
            SELECT
            id,
            description,
            setting_json,
            activation_code,
            user_id
            FROM
            audioroutingprofiles
WHERE user_id in
(
select user_id
from
(
SELECT user_id, lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) as udomain from users 
) a 
where a.udomain in (select lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) from users where user_id = @userID)
)
ORDER BY description";
            var parsDic = new Dictionary<string, object>()
            {
                { "@userID", userID},
            };

            var dt = m_DBConnector.ExecuteSQL_to_DataTable(sql, parsDic);

            // As with the mixing profiles, rows are mapped lazily each time the result is
            // enumerated.
            return dt.AsEnumerable().Select(row => {
                return new AudioRoutingProfiles_Data() {
                    id = row.Field<int>("id"),
                    description = row.Field<string>("description"),
                    setting_json = row.Field<string>("setting_json"),
                    activation_code = row.Field<string>("activation_code"),
                    user_id = row.Field<int>("user_id"),
                };
            });
        }
        /// <summary>
        /// Deletes the profile with this id.
        /// </summary>
        public void AudioRoutingProfiles_DeleteProfile(int id, int userID)
        {
            var sql = @"
            DELETE
            FROM
            audioroutingprofiles
            WHERE
            id = @id
            ";

            var parsDic = new Dictionary<string, object>()
            {
                { "@id", id},
            };

            m_DBConnector.ExecuteNonQuery(sql, parsDic);
        }
        public AudioRoutingProfiles_SaveProfileResult AudioRoutingProfiles_SaveProfile(int userID, AudioRoutingProfiles_Data profile)
        {
            // A profile with an id is updated in place; one without an id is inserted.
            bool IDProvided = profile.id.HasValue;

            // check the  description is not duplicated
            var sqlDesCheck = $@"
            select
            count(0)
            from
            audioroutingprofiles ar
            where
            {(IDProvided ? @"
            id != @id
            and
            " : "")}
            lower(description) = lower(trim(@description))
            and
            (
           
user_id in
(
select user_id
from
(
SELECT user_id, lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) as udomain from users 
) a 
where a.udomain in (select lower(trim(SUBSTRING(login FROM POSITION('@' IN login)+1))) from users where user_id = @userID)
)

            )";

            var desCheckParsDic = new Dictionary<string, object>() {
                { "@userID", userID },
                { "@description", profile.description }
            };

            if (IDProvided)
            {
                // @id is added only when the SQL refers to it.
                desCheckParsDic.Add("@id", profile.id);
            }

            var descriptionCount = m_DBConnector.ExecuteSQL_to<int>(sqlDesCheck, desCheckParsDic);

            if (descriptionCount > 0)
            {
                return new AudioRoutingProfiles_SaveProfileResult() { state = AudioRoutingProfiles_SaveProfileResult.State.SAME_DESCRIPTION_EXIST };
            }

            if (!IDProvided)
            {
                // A new profile starts with a null activation_code, and its setting_json is cast
                // to json on the server.
                sqlDesCheck = $@"
                INSERT INTO audioroutingprofiles
                (
                description,
                setting_json,
                activation_code,
                user_id
                )
                VALUES
                (
                @description,
                CAST(@setting_json AS json),
                null,
                @userID
                )
                RETURNING id;
                ";

                desCheckParsDic = new Dictionary<string, object>() {
                    { "@userID", userID },
                    { "@description", profile.description},
                    { "@setting_json", profile.setting_json},
                };

                int newID = m_DBConnector.ExecuteSQL_to<int>(sqlDesCheck, desCheckParsDic);
                // The new id is written back into the caller's profile, so a later save of the
                // same object updates this row instead of inserting another.
                profile.id = newID;
            }
            else
            {
                // For an existing profile only setting_json is written; the description was
                // checked but is not changed.
                sqlDesCheck = @"
                UPDATE audioroutingprofiles
                SET
                setting_json = CAST(@setting_json AS json)
                WHERE id = @id
                ";

                desCheckParsDic = new Dictionary<string, object>() {
                    { "@setting_json", profile.setting_json},
                    { "@id", profile.id},
                };

                m_DBConnector.ExecuteNonQuery(sqlDesCheck, desCheckParsDic);
            }

            // SUCCESS is returned for both the insert and the update.
            return new AudioRoutingProfiles_SaveProfileResult() { state = AudioRoutingProfiles_SaveProfileResult.State.SUCCESS };
        }

        public void SetAdmin(string sAdminUserName, string sAdminPassword, bool bPasswordAlreadyEncrypted = false)
        {
            // Nothing happens when the user name or the password is null.
            if (sAdminUserName != null && sAdminPassword != null)
            {
                // bPasswordAlreadyEncrypted is passed on unchanged to UpdateWebAdminUser.
                UpdateWebAdminUser(sAdminUserName, sAdminPassword, bPasswordAlreadyEncrypted);
            }
        }
    }
}
