/*
 * Returns logged-in-user license statistics for one server, narrowed to one customer, wrapped in a
 * result object that carries a success flag, error code and messages. Callers pass either a JSON
 * string, which is parsed into the params type, or the params object directly. The params are
 * validated first. The server's stats are then loaded from a PostgreSQL database built from the
 * shared ConnectionManager credentials. Licenses belonging to other customers are removed before
 * the result is returned.
 */
using static CommonControls.Code.MainPlayer.Data.Authentication;
using CommonControls.Code.MainPlayer.Database;
using IrisWebServerLibrary.Database;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace IrisWebServerFromDotNetUtil.Code.License
{
    public class LicenseUsageStatsManager
    {
        /// <summary>
        /// Unparsable JSON leaves param null because the exception is swallowed, so the overload
        /// reports NO_VALID_PARAMS instead of throwing.
        /// </summary>
        public static LicenseUsageStatsResult GetLicenseUsageStats(string args)
        {
            LicenseUsageStatsParams param = null;
            try
            {
                param = JsonConvert.DeserializeObject<LicenseUsageStatsParams>(args);
            }
            catch(Exception e) { }
            
            return GetLicenseUsageStats(param);
        }

        public class LicenseUsageStatsParams
        {
            public string server_id { get; set; }
            public string customer_id { get; set; }
        }

        public class LicenseUsageStatsResult
        {
            public bool Success { get; set; }
            /// <summary>
            /// Stays at OTHERS (0) on success, since only the failure paths assign it.
            /// </summary>
            public eErrorCode ErrorCode { get; set; }
            public List<string> ErrorMsgs { get; set; } = new List<string>();
            public LicenseRoot Stats { get; set; }
            public enum eErrorCode
            {
                OTHERS = 0,
                NO_VALID_PARAMS,
                FAIL_TO_GET_STATS,
            }
        }
        /// <summary>
        /// Checks run in the order null, server_id, customer_id, and the first failure returns with
        /// Success still false and a single message.
        /// </summary>
        public static LicenseUsageStatsResult GetLicenseUsageStats(LicenseUsageStatsParams param)
        {
            LicenseUsageStatsResult result = new LicenseUsageStatsResult();
            if (param == null)
            {
                result.ErrorCode = LicenseUsageStatsResult.eErrorCode.NO_VALID_PARAMS;
                result.ErrorMsgs.Add("No valid params provided");
                return result;
            }
            if(param.server_id.IsNullOrEmpty())
            {
                result.ErrorCode = LicenseUsageStatsResult.eErrorCode.NO_VALID_PARAMS;
                result.ErrorMsgs.Add("Please specify server id");
                return result;
            }
            if(param.customer_id.IsNullOrEmpty())
            {
                result.ErrorCode = LicenseUsageStatsResult.eErrorCode.NO_VALID_PARAMS;
                result.ErrorMsgs.Add("Please specify customer id");
                return result;
            }
            try
            {
                Credentials creds = Singleton<ConnectionManager>.Instance.credentials;
                // Credentials are read from the singleton on every call, and a new database object
                // is built for each request.
                var statsData = CommonControls.Code.MainPlayer.Data.Authentication.GetLoggedInUsersForEachProduct(new cPostGresDatabase(creds.Host, creds.Port.ToString(),
                    creds.UserName, creds.Password, false, false), param.server_id);
                
                // A null result, or one with no licenses, is stored unchanged and still counts as
                // success. With licenses for customers "A" and "B" and a customer_id of "A", only
                // the "A" entries are kept.
                if(statsData != null && !statsData.Licenses.IsNullOrEmpty())
                {
                    //we will only take the stats data relevant to this customer
                    statsData.Licenses = statsData.Licenses.Where(l => l.CustomerId == param.customer_id).ToList();
                }
                result.Stats = statsData;
                result.Success = true;
            }
            catch(Exception e)
            {
                // Any exception from the connection or the query becomes FAIL_TO_GET_STATS with
                // its message, and Stats stays null.
                result.ErrorCode = LicenseUsageStatsResult.eErrorCode.FAIL_TO_GET_STATS;
                result.ErrorMsgs.Add(e.Message);
            }
            
            return result;
        }
    }
}
