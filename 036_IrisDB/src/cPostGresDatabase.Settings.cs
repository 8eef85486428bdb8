/*
 * Stores and reads application settings in PostgreSQL: environment profiles and presets, per-user
 * IrisAnywhere settings, log rows, multi-factor, multi-server and Active Directory entries from
 * the irissystem table, QC report configurations, QC result forms and per-domain FTP settings.
 * Every query goes through the m_DBConnector property with a dictionary of named parameters, and
 * list values are bound directly where the SQL writes in (@...). Several writers first look up
 * whether a row exists and then choose UPDATE or INSERT. The irissystem readers turn any exception
 * into a null result. The installer methods for QC data only touch their own installer or default
 * rows, which leaves the priority rules in QCReport_GetConfig_ForIris and QCResult_GetForm intact.
 */
using DatabaseCOM;
using IrisDB.Encryption;
using Newtonsoft.Json;
using Npgsql;
using NpgsqlTypes;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Security.Cryptography;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IrisDB
{
    public partial class cPostGresDatabase : IcDatabase, IDisposable
    {
        #region EnvironmentProfile
        /// <summary>
        /// Overwrites data_json of profile id. With checkExist true, an extra lookup runs first and
        /// returns PROFILE_ID_NOT_EXIST for an unknown id. With false, the UPDATE runs anyway and
        /// SUCCESS is returned even if no row matched, because the affected row count is never
        /// read.
        /// </summary>
        public EnvironmentProfile_SaveProfileResult EnvironmentProfile_SaveTo(int userID, EnvironmentProfile_Data profile, int id, bool checkExist = true)
        {
            EnvironmentProfile_SaveProfileResult result = new EnvironmentProfile_SaveProfileResult();

            if (checkExist == true)
            {
                if (EnvironmentProfile_CheckExist(id) == false)
                {
                    result.state = EnvironmentProfile_SaveProfileResult.State.PROFILE_ID_NOT_EXIST;
                    return result;
                }
            }

            string sql = @"
UPDATE environmentprofiles
SET data_json = @data_json
WHERE id = @id";

            // Wrapping data_json in ValueWithType with NpgsqlDbType.Json makes the string bind as
            // a json parameter rather than as text.
            var p = new Dictionary<string, object>()
            {
                {"@data_json", new cNpgsqlConnector.ValueWithType(){ value = profile.data_json, type = NpgsqlDbType.Json } },
                {"@id", id },
                };

            m_DBConnector.ExecuteNonQuery(sql, p);

            result.state = EnvironmentProfile_SaveProfileResult.State.SUCCESS;
            return result;
        }
        /// <summary>
        /// Deletes every profile whose id is in profileIDs with one statement. SUCCESS is returned
        /// without checking how many rows went, so ids that do not exist cause no error.
        /// </summary>
        public EnvironmentProfile_RemoveProfileResult EnvironmentProfile_Delete(int userID, List<int> profileIDs)
        {
            EnvironmentProfile_RemoveProfileResult result = new EnvironmentProfile_RemoveProfileResult();
            string sql = @"
DELETE FROM environmentprofiles
WHERE id in (@ids)";

            var p = new Dictionary<string, object>()
            {
                {"@ids", profileIDs }
            };

            m_DBConnector.ExecuteNonQuery(sql, p);
            result.state = EnvironmentProfile_RemoveProfileResult.State.SUCCESS;
            return result;
        }
        /// <summary>
        /// Renames a profile only when no other profile in the checked scope has the same trimmed
        /// description. The scope is the given groups when groupIDs has entries, otherwise the
        /// user. Order matters: the existence check runs first, so an unknown id reports
        /// PROFILE_ID_NOT_EXIST before any duplicate check.
        /// </summary>
        public EnvironmentProfile_RenameProfileResult EnvironmentProfile_Rename(int userID, int id, string description, List<int> groupIDs)
        {
            EnvironmentProfile_RenameProfileResult result = new EnvironmentProfile_RenameProfileResult();

            if (description != null)
            {
                // The description is trimmed before the duplicate lookup and the UPDATE, so "A "
                // and "A" count as the same name; a null description stays null.
                description = description.Trim();
            }

            if (EnvironmentProfile_CheckExist(id) == false)
            {
                result.state = EnvironmentProfile_RenameProfileResult.State.PROFILE_ID_NOT_EXIST;
                return result;
            }

            bool bNeedCheckWithGroupIDs = !groupIDs.IsNullOrEmpty();
            List<int> iProfileIDWithSameDescription = null;

            if (bNeedCheckWithGroupIDs == true)
            {
                iProfileIDWithSameDescription = EnvironmentProfile_GetIDsWithSameDescription_InGroup(groupIDs, description);
            }
            else
            {
                iProfileIDWithSameDescription = EnvironmentProfile_GetIDsWithSameDescription(userID, description);
            }

            // The profile's own id is excluded, so keeping its current name passes. For example,
            // matches [5, 9] while renaming 5 give a count of 1 and SAME_DESCRIPTION_EXIST, while
            // matches [5] give 0 and the UPDATE runs.
            int iCountOfDiff = iProfileIDWithSameDescription.Where(eid => eid != id).Count();

            if (iCountOfDiff > 0)
            {
                result.state = EnvironmentProfile_RenameProfileResult.State.SAME_DESCRIPTION_EXIST;
                return result;
            }

            string sql = @"
UPDATE environmentprofiles
SET
description = @description
WHERE
id = @id
";

            var p = new Dictionary<string, object>()
            {
                {"@description", description },
                {"@id", id},
                };

            m_DBConnector.ExecuteNonQuery(sql, p);

            result.state = EnvironmentProfile_RenameProfileResult.State.SUCCESS;
            return result;
        }
        /// <summary>
        /// Reads the environment_profile column of one group as a string through ExecuteSQL_to.
        /// </summary>
        public string EnvironmentProfile_GetGroupDefaultProfileJson(int groupID)
        {
            string sql = @"
select
environment_profile 
from
groups
where 
group_id = @groupID
";

            var p = new Dictionary<string, object>()
             {
                 { "@groupID",groupID}
             };
            return m_DBConnector.ExecuteSQL_to<string>(sql, p);
        }
        /// <summary>
        /// Returns one entry per listed group that has a default profile. Groups without one are
        /// simply absent, so the result is not positionally aligned with groupIDs. An empty query
        /// result gives an empty list, not null.
        /// </summary>
        public List<GroupEnvironmentProfile> EnvironmentProfile_GetGroupDefaultProfilesJson(List<int> groupIDs)
        {
            List<GroupEnvironmentProfile> result = new List<GroupEnvironmentProfile>();

            string sql = @"
select
group_id,
environment_profile 
from
groups
where 
group_id in (@groupIDs)
and 
environment_profile IS NOT NULL
";

            var p = new Dictionary<string, object>()
             {
                 { "@groupIDs",groupIDs}
             };


            DataTable table = m_DBConnector.ExecuteSQL_to_DataTable(sql, p);

            if (table.Rows.Count <= 0)
            {
                return result;
            }

            foreach (DataRow row in table.Rows)
            {
                // Besides the SQL NULL filter, rows rejected by IsNullOrEmpty(true) are skipped,
                // so only non-empty profile strings reach the result.
                if (row.Field<string>("environment_profile").IsNullOrEmpty(true))
                {
                    continue;
                }

                result.Add(new GroupEnvironmentProfile()
                {
                    groupID = row.Field<int>("group_id"),
                    environmentProfile = row.Field<string>("environment_profile")
                });
            }

            return result;
        }

        /// <summary>
        /// Lists all presets without their data_json column, so data_json stays unset on the
        /// returned objects. The Select is deferred: objects are built each time the sequence is
        /// enumerated, from the already loaded table.
        /// </summary>
        public IEnumerable<EnvironmentProfilePreset_Data> EnvironmentProfile_GetAllEnvironmentProfilePresetsWithoutDataJson()
        {
            string sql = @"
SELECT
id,
description,
creation_date
FROM
environmentprofiles_presets
";

            var p = new Dictionary<string, object>()
             {
             };

            DataTable table = m_DBConnector.ExecuteSQL_to_DataTable(sql, p);

            // SpecifyKind only relabels creation_date as Local without shifting the clock value.
            // The single-preset reader below does not do this, so the two can differ in Kind.
            return table.Rows.OfType<DataRow>().Select(row => new EnvironmentProfilePreset_Data()
            {
                id = row.Field<int>("id"),
                description = row.Field<string>("description"),
                creation_date = DateTime.SpecifyKind( row.Field<DateTime>("creation_date"),DateTimeKind.Local)
            });
        }
        /// <summary>
        /// Loads one preset including data_json. creation_date keeps whatever DateTimeKind the data
        /// row delivers.
        /// </summary>
        public EnvironmentProfilePreset_Data EnvironmentProfile_GetEnvironmentProfilePreset(int presetID)
        {
            string sql = @"
SELECT
id,
description,
data_json,
creation_date
FROM
environmentprofiles_presets
WHERE
id = @id
";

            var p = new Dictionary<string, object>()
             {
                 { "@id",presetID }
             };

            DataRow row = m_DBConnector.ExecuteSQL_to_DataRow(sql, p);

            return new EnvironmentProfilePreset_Data()
            {
                id = row.Field<int>("id"),
                description = row.Field<string>("description"),
                data_json = row.Field<string>("data_json"),
                creation_date = row.Field<DateTime>("creation_date")
            };
        }
        #endregion

        #region IrisAnywhere
        /// <summary>
        /// Returns the user's IrisAnywhere settings, or null when the user has no row. The table
        /// name is double-quoted because PostgreSQL folds unquoted identifiers to lower case and
        /// the name is mixed case.
        /// </summary>
        public IrisAnywhere_Settings_SettingsData IrisAnywhere_Settings_GetSettings(int userID)
        {
            string sql = @"
            SELECT 
            user_id,
            settings,
            browser_client_docking_layout
            FROM
            ""users_IrisAnywhere_Settings""
            WHERE
            user_id = @userID
            ";

            var p = new Dictionary<string, object>()
            {
                {"@userID",userID }
            };

            DataRow row = m_DBConnector.ExecuteSQL_to_DataRow(sql, p);

            if (row == null)
            {
                return null;
            }

            return new IrisAnywhere_Settings_SettingsData()
            {
                user_id = row.Field<int>("user_id"),
                settings = row.Field<string>("settings"),
                browser_client_docking_layout = row.Field<string>("browser_client_docking_layout")
            };
        }
        /// <summary>
        /// Upsert done in two steps: count rows for the user, then UPDATE or INSERT. Only the
        /// settings column is written, so browser_client_docking_layout is left unchanged on update
        /// and is not supplied on insert.
        /// </summary>
        public void IrisAnywhere_Settings_SaveSettings(int userID, IrisAnywhere_Settings_SettingsData data)
        {
            string sql = @"
            SELECT 
            count(user_id)
            FROM
            ""users_IrisAnywhere_Settings""
            WHERE
            user_id = @userID
            ";

            var p = new Dictionary<string, object>()
            {
                {"@userID",userID }
            };

            bool bRecordExist = m_DBConnector.ExecuteSQL_to<int>(sql, p) > 0;

            // A fresh dictionary is built because both the UPDATE and the INSERT need @settings
            // bound as json in addition to @userID.
            p = new Dictionary<string, object>()
            {
                {"@userID",userID },
                {"@settings",new cNpgsqlConnector.ValueWithType(){ value= data.settings, type = NpgsqlTypes.NpgsqlDbType.Json} }
            };

            if (bRecordExist == true)
            {
                sql = @"
UPDATE
""users_IrisAnywhere_Settings""
SET
settings = @settings
WHERE
user_id = @userID
                ";
                m_DBConnector.ExecuteNonQuery(sql, p);
                return;
            }

            sql = @"
INSERT INTO
""users_IrisAnywhere_Settings""
(
    user_id,
    settings
)
VALUES
(
    @userID,
    @settings
)
";
            m_DBConnector.ExecuteNonQuery(sql, p);
        }

        /// <summary>
        /// Returns log rows whose time falls between the two local bounds, with both ends
        /// inclusive. The bounds are converted to UTC and formatted as strings without fractional
        /// seconds, then cast with ::timestamp and compared against log_time at time zone 'utc'.
        /// Because the sub-second part is dropped, an end bound of 10:15:30.750 local becomes the
        /// whole second 10:15:30 in UTC.
        /// </summary>
        public DataTable GetLogs(DateTime dtLogStartLocalTime, DateTime dtLogEndLocalTime)
        {
            var p = new Dictionary<string, object>();

            p.Add("@startDate", dtLogStartLocalTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));
            p.Add("@endDate", dtLogEndLocalTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));

            return m_DBConnector.ExecuteSQL_to_DataTable(@"select log_id, ip_address, log_user, log_time, severity, log_text, app_version, app_id, user_full_details, other_data
from logs where (log_time at time zone 'utc') >= @startDate::timestamp and (log_time at time zone 'utc') <= @endDate::timestamp
", p);
        }
        #endregion

        #region MultiFactorAuthentication
        /// <summary>
        /// Reads the multi-factor settings JSON from value1 of the irissystem row whose type is
        /// MultiFactorAuthentication_Settings. The query has limit 1 and no ORDER BY, so if
        /// duplicates exist an arbitrary one wins. A missing row, an empty value or any failure
        /// returns null, so callers cannot tell "not configured" from "unreadable".
        /// </summary>
        public MultiFactorAuthenticationSettings MultiFactorAuthentication_GetSettings()
        {
            var p = new Dictionary<string, object>()
            {
                {"@settingName", "MultiFactorAuthentication_Settings" }
            };

            string sql = @"
SELECT
value1
FROM
irissystem
WHERE
type = :settingName
limit 1
            ";

            DataRow result = m_DBConnector.ExecuteSQL_to_DataRow(sql, p);

            if (result == null)
            {
                return null;
            }

            try
            {
                // A NULL column comes back as DBNull, whose ToString is an empty string, so it
                // ends at the empty check below.
                string value1 = result["value1"].ToString();

                if (value1.IsNullOrEmpty(false))
                {
                    return null;
                }

                MultiFactorAuthenticationSettings settingData = JsonConvert.DeserializeObject<MultiFactorAuthenticationSettings>(value1);

                if (settingData != null)
                {
                    if (settingData.smtp_settings != null)
                    {
                        // Only the SMTP password is stored encrypted inside the JSON. It is
                        // decrypted in place after deserialization, and only when non-empty. A
                        // decrypt exception falls into the catch and the whole result becomes
                        // null.
                        if (settingData.smtp_settings.password.IsNullOrEmpty(false) == false)
                        {
                            CredentialsEncryptor crypt = new CredentialsEncryptor();
                            settingData.smtp_settings.password = crypt.Decrypt(settingData.smtp_settings.password);
                        }
                    }
                }

                return settingData;
            }
            catch (Exception)
            {

            }

            return null;
        }
        #endregion

        #region QC_Report
        /// <summary>
        /// Probes whether the qc_report_configs table can be queried. Any exception from the probe,
        /// such as a missing table, is reported as false.
        /// </summary>
        public bool QCReport_Config_SchemaSupported()
        {
            try
            {
                string sql = @"
SELECT
1
FROM
qc_report_configs 
LIMIT 1";

                m_DBConnector.ExecuteSQL_to<int>(sql, null);

                return true;
            }
            catch (Exception)
            {

            }

            return false;
        }

		/// <summary>
		/// Fetches both the Default and the DefaultFromInstaller configs in one query and prefers
		/// Default. The optional time filter applies to both rows. So if only the installer row
		/// changed after the threshold, the installer config is returned even though a Default row
		/// exists.
		/// </summary>
		public QCReport_Data QCReport_GetConfig_ForIris(DateTime? lastUpdatedAtGreaterThan = null)
		{
			List<QCReport_Data> reports = QCReport_GetConfig(lastUpdatedAtGreaterThan,new List<QCReport_ConfigID>() {
				QCReport_ConfigID.Default,
                QCReport_ConfigID.DefaultFromInstaller

			});

			if (reports.IsNullOrEmpty()==true)
			{
				return null;
			}


			//most recently priority
			var foundReport = reports.FirstOrDefault(c => c.config_id == (int)QCReport_ConfigID.Default);
			if (foundReport!=null)
			{
				return foundReport;
			}

			//least priority
			return reports.FirstOrDefault(c => c.config_id == (int)QCReport_ConfigID.DefaultFromInstaller);

		}
        /// <summary>
        /// Single-id wrapper over the list query. If several rows share the config_id, the first
        /// returned row is used, and with no ORDER BY which one that is is not fixed.
        /// </summary>
        public QCReport_Data QCReport_GetConfig(DateTime? lastUpdatedAtGreaterThan = null, QCReport_ConfigID configID = QCReport_ConfigID.Default)
        {
            List<QCReport_Data> results = QCReport_GetConfig(lastUpdatedAtGreaterThan,new List<QCReport_ConfigID>() { configID });

            if (results.IsNullOrEmpty() == true)
            {
                return null;
            }

            return results.FirstOrDefault();
        }

        /// <summary>
        /// Builds the query step by step. WHERE 1=1 lets each optional filter be appended as AND
        /// without tracking whether it is the first. Null or empty configIDs means no id filter, so
        /// all configs are returned. A null table gives an empty list.
        /// </summary>
        public List<QCReport_Data> QCReport_GetConfig(DateTime? lastUpdatedAtGreaterThan = null,IEnumerable<QCReport_ConfigID> configIDs=null)
        {
            var p = new Dictionary<string, object>();

            string sql = @"
SELECT
id,
config_id,
data,
last_updated_at
FROM
qc_report_configs
WHERE 1=1
";
            if (configIDs.IsNullOrEmpty()==false)
            {
                sql += @"
AND config_id in (@configIDs)
";
                // Enum values are cast to int because config_id is compared as an integer column.
                p.Add("@configIDs", configIDs.Cast<int>().ToList());
            }

            if (lastUpdatedAtGreaterThan.HasValue == true)
            {
                sql += @" AND last_updated_at > @lastUpdatedAt";
                p.Add("@lastUpdatedAt", lastUpdatedAtGreaterThan);
            }

            List<QCReport_Data> results = new List<QCReport_Data>();

            DataTable table = m_DBConnector.ExecuteSQL_to_DataTable(sql, p);

            if (table == null)
            {
                return results;
            }

            foreach (DataRow row in table.Rows)
            {
                results.Add(new QCReport_Data()
                {
                    id = row.Field<int>("id"),
                    config_id = row.Field<int>("config_id"),
                    data = row.Field<byte[]>("data"),
                    last_updated_at = row.Field<DateTime>("last_updated_at")
                });
            }

            return results;
        }

        /// <summary>
        /// Wraps raw zip bytes into a QCReport_Data for the given config id. The id and
        /// last_updated_at fields are left unset and are not sent by the insert.
        /// </summary>
        public void QCReport_InsertConfig(byte[] zipBinaryData, QCReport_ConfigID configID = QCReport_ConfigID.Default)
        {
            QCReport_Data data = new QCReport_Data()
            {
                config_id = (int)configID,
                data = zipBinaryData
            };

            QCReport_InsertConfig(data);
        }

        /// <summary>
        /// Always inserts a new row and does no existence check for config_id; the installer path
        /// below decides between insert and update.
        /// </summary>
        public void QCReport_InsertConfig(QCReport_Data data)
        {
            string sql = @"
INSERT INTO 
qc_report_configs
(
    config_id,
    data
)
VALUES
(
    @configID,
    @data
)
";

            var p = new Dictionary<string, object>()
            {
                {"@configID",data.config_id },
                {"@data",data.data }
            };

            m_DBConnector.ExecuteNonQuery(sql, p);
        }

        /// <summary>
        /// Updates by config_id, so every row with that config id gets the new data.
        /// last_updated_at is not set by this statement.
        /// </summary>
        private void QCReport_UpdateConfig(QCReport_Data data)
        {
            string sql = @"
UPDATE
qc_report_configs
SET
data = @data
WHERE
config_id = @configID
";

            var p = new Dictionary<string, object>()
            {
                {"@configID",data.config_id },
                {"@data",data.data }
            };

            m_DBConnector.ExecuteNonQuery(sql, p);
        }

        /// <summary>
        /// Stores installer-supplied report config bytes under DefaultFromInstaller. It inserts if
        /// no such row is found (looked up without a time filter) and otherwise overwrites the
        /// data. Default rows are never touched, so a Default config keeps priority in
        /// QCReport_GetConfig_ForIris.
        /// </summary>
        public void QCReport_InsertOrUpdateConfig_FromInstaller(byte[] zipBinaryData)
        {
            var installerConfigID = QCReport_ConfigID.DefaultFromInstaller;

            var installerData = QCReport_GetConfig(configID: installerConfigID);

            if (installerData == null)
            {
                QCReport_InsertConfig(zipBinaryData, installerConfigID);
                return;
            }

            QCReport_UpdateConfig(new QCReport_Data()
            {
                config_id = (int)installerConfigID,
                data = zipBinaryData,
            });
        }
        #endregion

        #region QCResult
        /// <summary>
        /// Same probe as for report configs, against qc_result_form; any exception means false.
        /// </summary>
        public bool QCResult_Form_SchemaSupported()
        {
            try
            {
                string sql = @"
SELECT
1
FROM
qc_result_form
LIMIT 1";

                m_DBConnector.ExecuteSQL_to<int>(sql, null);

                return true;
            }
            catch (Exception)
            {

            }

            return false;
        }
        /// <summary>
        /// The inner query sorts by is_default ascending, and PostgreSQL orders false before true,
        /// so a non-default form is picked when one exists and the default only otherwise. With a
        /// reference form, that single row is returned only if it is newer with the same is_default
        /// or its is_default differs. Otherwise the result is null, meaning no change. The filter
        /// applies after limit 1, so it never falls back to another row.
        /// </summary>
        public QCResult_Form_Data QCResult_GetForm(QCResult_Form_Data referenceForm = null)
        {
            var p = new Dictionary<string, object>();

            DateTime? lastUpdatedAt = null;

            bool isDefault = false;

            if (referenceForm != null)
            {
                lastUpdatedAt = referenceForm.last_updated_at;
                isDefault = referenceForm.is_default;
            }

            string sql = @"
select
id,
data,
last_updated_at,
is_default
from
(

select
*
from
qc_result_form
order by is_default asc 
limit 1

) a
where 1=1 
";
            // For example, a reference that is the default form, with a non-default form now
            // present, yields the non-default row through is_default != @isDefault.
            if (lastUpdatedAt.HasValue == true)
            {
                sql += @" 
AND (
    (last_updated_at > @lastUpdatedAt AND is_default = @isDefault) OR
    (is_default != @isDefault)
)";
                p.Add("@lastUpdatedAt", lastUpdatedAt);
                p.Add("@isDefault", isDefault);
            }


            DataRow row = m_DBConnector.ExecuteSQL_to_DataRow(sql, p);

            if (row == null)
            {
                return null;
            }

            return new QCResult_Form_Data()
            {
                id = row.Field<int>("id"),
                data = row.Field<byte[]>("data"),
                last_updated_at = row.Field<DateTime>("last_updated_at"),
                is_default = row.Field<bool>("is_default")
            };
        }
        /// <summary>
        /// Reads the row flagged is_default; with several flagged rows, limit 1 without ORDER BY
        /// picks any one.
        /// </summary>
        public QCResult_Form_Data QCResult_GetDefaultForm()
        {
            string sql = @"
select
id,
data,
last_updated_at,
is_default
from
qc_result_form
where is_default = true
limit 1
";

            DataRow row = m_DBConnector.ExecuteSQL_to_DataRow(sql, null);

            if (row == null)
            {
                return null;
            }

            return new QCResult_Form_Data()
            {
                id = row.Field<int>("id"),
                data = row.Field<byte[]>("data"),
                last_updated_at = row.Field<DateTime>("last_updated_at"),
                is_default = row.Field<bool>("is_default")
            };
        }
        /// <summary>
        /// Loads the full status table. value is read as short, so the column must come back as a
        /// 16-bit integer or Field&lt;short&gt; throws. A null table gives an empty list.
        /// </summary>
        public List<QCResult_Status_Data> QCReport_GetStatusList()
        {
            var p = new Dictionary<string, object>();

            string sql = @"
SELECT
value,
description,
background_color,
foreground_color
FROM
qc_result_status
";

            List<QCResult_Status_Data> results = new List<QCResult_Status_Data>();

            DataTable table = m_DBConnector.ExecuteSQL_to_DataTable(sql, p);

            if (table == null)
            {
                return results;
            }

            foreach (DataRow row in table.Rows)
            {
                results.Add(new QCResult_Status_Data()
                {
                    value = row.Field<short>("value"),
                    description = row.Field<string>("description"),
                    backgroundColor = row.Field<string>("background_color"),
                    foregroundColor = row.Field<string>("foreground_color")
                });
            }

            return results;
        }
        /// <summary>
        /// Inserts a form with only data and is_default supplied; id and last_updated_at are not
        /// sent.
        /// </summary>
        public void QCResult_InsertForm(QCResult_Form_Data data)
        {
            string sql = @"
INSERT INTO 
qc_result_form
(    
    data,
    is_default
)
VALUES
(
    @data,
    @isDefault
)
";
            var p = new Dictionary<string, object>()
            {
                {"@data",data.data },
                {"@isDefault",data.is_default }
            };

            m_DBConnector.ExecuteNonQuery(sql, p);
        }
        /// <summary>
        /// Replaces only the data of the form with the given id; is_default is unchanged.
        /// </summary>
        private void QCResult_UpdateForm(QCResult_Form_Data data)
        {
            string sql = @"
UPDATE
qc_result_form
SET
data = @data
WHERE
id = @id
";
            var p = new Dictionary<string, object>()
            {
                {"@data",data.data },
                {"@id",data.id }
            };

            m_DBConnector.ExecuteNonQuery(sql, p);
        }
        /// <summary>
        /// Puts installer bytes into the default form: it inserts a new is_default row when none
        /// exists, otherwise it overwrites the existing default's data by its id. Non-default forms
        /// are unaffected, so QCResult_GetForm still prefers them.
        /// </summary>
        public void QCResult_InsertOrUpdateDefaultForm_FromInstaller(byte[] zipBinaryData)
        {
            var defaultForm = QCResult_GetDefaultForm();

            if (defaultForm == null)
            {
                var form = new QCResult_Form_Data()
                {
                    is_default = true,
                };

                form.data = zipBinaryData;

                QCResult_InsertForm(form);
                return;
            }

            defaultForm.data = zipBinaryData;

            QCResult_UpdateForm(defaultForm);
        }
        #endregion

        #region MultiServer
        /// <summary>
        /// Reads value1 of the MultiServer_Settings row and hands it to
        /// MultipleServer.GetMultipleServerConfigFromSecretKey. A missing row, an empty value, an
        /// unsuccessful result or any exception all give null.
        /// </summary>
        public MultipleServer.MultipleServerConfig MultiServer_GetSettings()
        {
            var p = new Dictionary<string, object>()
            {
                {"@settingName", "MultiServer_Settings" }
            };

            string sql = @"
SELECT
value1
FROM
irissystem
WHERE
type = :settingName
limit 1
            ";

            DataRow result = m_DBConnector.ExecuteSQL_to_DataRow(sql, p);

            if (result == null)
            {
                return null;
            }

            try
            {
                string value1 = result["value1"].ToString();

                if (value1.IsNullOrEmpty(false))
                {
                    return null;
                }

                var getSuccess = MultipleServer.GetMultipleServerConfigFromSecretKey(value1);

                if (getSuccess.Success == false)
                {
                    return null;
                }

                return getSuccess.Config;
            }
            catch (Exception)
            {

            }

            return null;
        }
        /// <summary>
        /// Returns the IDs of all configured servers. It returns null, not an empty list, when
        /// there is no config or the server list is empty.
        /// </summary>
        public List<string> MultiServer_GetServerIDs_CouldAccessLicense()
        {
            var config = MultiServer_GetSettings();

            if (config == null)
            {
                return null;
            }

            if (config.servers.IsNullOrEmpty() == true)
            {
                return null;
            }

            return config.servers.Select(s => s.ID).ToList();
        }
        #endregion

        #region FTPSettings
        /// <summary>
        /// Stores one domain's FTP settings string and maximum file size, updating the domain_code
        /// row if the count finds one and inserting otherwise. The \r\n inside the count query is
        /// only whitespace.
        /// </summary>
        public void FTP_Settings_StoreFTPSettings(string sDomainName, long lMaxFileSize, string sEncryptedFTPSettings)
        {
            var p = new Dictionary<string, object>();
            p.Add("@DomainName", sDomainName);
            string sql = "SELECT COUNT(domain_code) FROM domainftpsettings WHERE \r\ndomain_code=@DomainName";
            bool bExist = m_DBConnector.ExecuteSQL_to<int>(sql, p) > 0;
            p = new Dictionary<string, object>();
            p.Add("@FTPSettings", sEncryptedFTPSettings);
            p.Add("@DomainName", sDomainName);
            p.Add("@FileSize", lMaxFileSize);
            if (bExist)
            {
                sql = "update domainftpsettings set ftpsettings=@FTPSettings,maxfilesize=@FileSize where domain_code=@DomainName";
                m_DBConnector.ExecuteNonQuery(sql, p);
            }
            else
            {
                sql = "insert into domainftpsettings (domain_code,ftpsettings,maxfilesize) values (@DomainName,@FTPSettings,@FileSize)";
                m_DBConnector.ExecuteNonQuery(sql, p);
            }
        }

        #endregion
        #region ActiveDirectory
        /// <summary>
        /// Writes the type ActiveDirectorySettings row, with the given string in value1 and the
        /// enabled flag as the text "1" or "0" in value2. This row is separate from the
        /// ActiveDirectorySettings_Credentials row read below. The INSERT runs only when the UPDATE
        /// in the CTE returned no rows.
        /// </summary>
        public void StoreActiveDirectorySettings(string sEncryptedADSettings, bool bEnabled)
        {
            Dictionary<string, object> p = new Dictionary<string, object>();
            p.Add("@type", "ActiveDirectorySettings");
            p.Add("@value1", sEncryptedADSettings.ToString());
            p.Add("@value2", bEnabled ? "1" : "0");

            // Based on the best of my knowledge, this is the best way to both UPDATE and INSERT REPLACE without worrying about unsetting other fields if not supplied.
            m_DBConnector.ExecuteNonQuery("WITH upsert AS (UPDATE irissystem SET value1=@value1,value2=@value2 WHERE type=@type returning *)\r\n    INSERT INTO irissystem (type,value1,value2) SELECT @type,@value1,@value2 WHERE NOT EXISTS (SELECT * FROM upsert);", p);
        }
        /// <summary>
        /// Unlike the multi-factor settings, the whole value1 is decrypted first and then parsed as
        /// JSON credentials. A missing row, a decrypt failure or bad JSON all give null.
        /// </summary>
        public ActiveDirectory_LDAPQueryCredentials ActiveDirectory_GetLDAPQueryCredentials()
        {
            var p = new Dictionary<string, object>()
            {
                {"@settingName", "ActiveDirectorySettings_Credentials" }
            };

            string sql = @"
SELECT
value1
FROM
irissystem
WHERE
type = :settingName
limit 1
            ";

            DataRow result = m_DBConnector.ExecuteSQL_to_DataRow(sql, p);

            if (result == null)
            {
                return null;
            }

            try
            {
                string value1 = result["value1"].ToString();

                var credentials = Newtonsoft.Json.JsonConvert.DeserializeObject<ActiveDirectory_LDAPQueryCredentials>(new Encryption.CredentialsEncryptor().Decrypt(value1));

                return credentials;
            }
            catch (Exception)
            {

            }

            return null;
        }
        #endregion

        /// <summary>
        /// Static accessor over m_sDBName, shared by all instances.
        /// </summary>
        public static string DBName
        {
            get { return m_sDBName; }
        }

        /// <summary>
        /// Every query in this class goes through this property. Each assignment calls attachEvent
        /// with the new connector, so assigning the same connector twice calls attachEvent twice.
        /// </summary>
        protected cDBConnector m_DBConnector
        {
            get
            {
                return _m_DBConnector;
            }

            set
            {
                _m_DBConnector = value;

                attachEvent(_m_DBConnector);
            }
        }

        /// <summary>
        /// returns instance of the database object.
        /// </summary>
        public static cPostGresDatabase Instance()
        {
            return NewInstance();
        }

        /// <summary>
        /// Static, so one timestamp is shared by all instances. ResetLastDBRequestTimeStamp sets it
        /// to local DateTime.Now.
        /// </summary>
        public static DateTime LastDBRequestTimeStamp
        {
            get { return m_dtLastDBRequestTimeStamp; }
            set { m_dtLastDBRequestTimeStamp = value; }
        }

        public static void ResetLastDBRequestTimeStamp()
        {
            LastDBRequestTimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Only clears the static instance field; nothing is disposed here.
        /// </summary>
        public static void Reset()
        {
            instance = null;
        }
    }
}
