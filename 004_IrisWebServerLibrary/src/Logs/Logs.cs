/*
 * Reads log entries for a time range from the Iris PostgreSQL database and returns them as plain
 * LogEntry objects. GetLogs opens a database with the ConnectionManager singleton's credentials,
 * fetches rows inside a transaction, copies each row's columns onto a LogEntry, and commits. Any
 * exception rolls back and records the message, leaving Success false. Entries mapped before the
 * failure stay in the list.
 */
using IrisDB;
using IrisWebServerLibrary.Database;
using IrisWebServerLibrary.Generic;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace IrisWebServerLibrary.Logs
{
    public class Logs
    {
        #region For Result
        public class GetLogsResult : LogicResult
        {
            public enum eErrorCode
            {
                START_AND_END_DATES_MUST_BE_SUPPLIED,
                FAIL_TO_GET_DB_CREDENTIALS
            }

            public eErrorCode ErrorCode { get; set; }

            public GetLogsResult() : base()
            {
                logs = new List<LogEntry>();
            }

            /// <summary>
            /// Created by the constructor, so a failed call returns an empty or partly filled list,
            /// never null.
            /// </summary>
            public List<LogEntry> logs;
        }
        #endregion

        #region For Logs
        /// <summary>
        /// Flat copy of one log row. Property names differ from column names, e.g. logLevel comes
        /// from severity and user from log_user.
        /// </summary>
        public class LogEntry
        {
            public int id { get; set; }
            public string ipAddress { get; set; }
            public string user { get; set; }
            public DateTime logTime { get; set; }
            public string logLevel { get; set; }
            public string logText { get; set; }
            public string appVersion { get; set; }
            public string appID { get; set; }
            public string userFullDetails { get; set; }
            public string otherData { get; set; }
        }
        #endregion

        /// <summary>
        /// Both bounds are passed to db.GetLogs as given; no time-zone conversion happens here.
        /// </summary>
        public static GetLogsResult GetLogs(DateTime dtLogStartLocalTime, DateTime dtLogEndLocalTime)
        {
            GetLogsResult r = new GetLogsResult();

            cPostGresDatabase db = null;

            try
            {

                var credentials = ConnectionManager.Instance.credentials;
                if (credentials == null)
                {
                    r.ErrorCode = GetLogsResult.eErrorCode.FAIL_TO_GET_DB_CREDENTIALS;
                    r.ErrMsgs.Add("Could not get database credentials");
                    return r;
                }
                db = new cPostGresDatabase(credentials.Host, credentials.Port.ToString(), credentials.UserName, credentials.Password, false, false);

                db.BeginTransaction();

                var logs = db.GetLogs(dtLogStartLocalTime, dtLogEndLocalTime);
                foreach (System.Data.DataRow log in logs.Rows)
                {
                    LogEntry l = new LogEntry();
                    // Convert.ToInt32 and Convert.ToDateTime throw on DBNull, failing the whole
                    // call. ToString turns DBNull text columns into empty strings.
                    l.id = Convert.ToInt32(log["log_id"]);
                    l.ipAddress = log["ip_address"].ToString();
                    l.user = log["log_user"].ToString();
                    l.logTime = Convert.ToDateTime(log["log_time"]);
                    l.logLevel = log["severity"].ToString();
                    l.logText = log["log_text"].ToString();
                    l.appVersion = log["app_version"].ToString();
                    l.appID = log["app_id"].ToString();
                    l.userFullDetails = log["user_full_details"].ToString();
                    l.otherData = log["other_data"].ToString();

                    r.logs.Add(l);
                }
 

                db.Commit();
                r.Success = true;
            }
            catch (Exception ex)
            {
                // db is still null if the failure came before the connection was created, so there
                // is nothing to roll back.
                if (db != null)
                    db.Rollback();
                
                // The catch sets no ErrorCode, so a false Success plus the message is the failure
                // signal here.
                r.ErrMsgs.Add(ex.Message);
            }

            return r;
        }


    }
}
