/*
 * Builds and sends audit-log queries. GetAuditWithResponse picks a base path, scoped to one item
 * when an ID is given, appends any filters set on an AuditParameters object as query parameters,
 * and returns the raw response. GetAudit deserializes that response into AuditContent.
 * AuditParameters only holds the filters, and members left unset are not sent.
 */
using CurioAPI.API.Items;
using CurioAPI.Data.Audit;
using Newtonsoft.Json;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CurioAPI.API.Audit
{
    public class CurioAuditAPI
    {
        public static string m_sAuditGetRequestString = "/api/data/audit/{0}";
        public static string m_sAuditGetRequestStringWithoutParams = "/api/data/audit";

        public string GetAuditWithResponse(HTTPWebRequests webRequest, AuditParameters parameters, string sItemID = null)
        {
            // With a null or empty item ID, the query runs against the whole audit collection
            // rather than one item.
            string sFullURL = m_sAuditGetRequestStringWithoutParams;
            if (!string.IsNullOrEmpty(sItemID))
            {
                sFullURL = string.Format(m_sAuditGetRequestString, sItemID); ;
            }

            if (parameters != null)
            {
                // Only filters the caller set are added. A null string or a nullable without a
                // value is skipped, but an empty string or a page of 0 is still sent.
                var parameter = new Dictionary<string, string>();
                if (parameters.user_id != null)
                {
                    parameter["user_id"] = parameters.user_id;
                }
                if (parameters.group_id != null)
                {
                    parameter["group_id"] = parameters.group_id;
                }
                if (parameters.target_kind != null)
                {
                    parameter["target_kind"] = parameters.target_kind;
                }
                if (parameters.target_id != null)
                {
                    parameter["target_id"] = parameters.target_id;
                }
                if (parameters.action_key != null)
                {
                    parameter["action_key"] = parameters.action_key;
                }
                if (parameters.from.HasValue)
                {
                    // The date bounds are converted with ToRfc3339String before they go into the
                    // query.
                    parameter["from"] = parameters.from.Value.ToRfc3339String();
                }
                if (parameters.to.HasValue)
                {
                    parameter["to"] = parameters.to.Value.ToRfc3339String();
                }
                if (parameters.order != null)
                {
                    parameter["order"] = parameters.order;
                }
                if (parameters.page.HasValue)
                {
                    parameter["page"] = parameters.page.Value.ToString();
                }
                if (parameters.count.HasValue)
                {
                    parameter["count"] = parameters.count.Value.ToString();
                }
                // When every filter is unset, the dictionary stays empty and control falls through
                // to the plain GET below. A parameters object with nothing set therefore behaves
                // the same as null.
                if (parameter.Count > 0)
                {
                    // sFullURL is passed by ref so the helper can replace it with the URL that
                    // carries the query. For example, item "abc" with user_id "u1" and page 2
                    // sends the /api/data/audit/abc path with those two parameters.
                    webRequest.BuildUrlFromParams(ref sFullURL, parameter);
                    return webRequest.Get(sFullURL);
                }
            }

            return webRequest.Get(sFullURL);
        }

        public AuditContent GetAudit(HTTPWebRequests webRequest, AuditParameters parameters, string sItemID = null)
        {
            return JsonConvert.DeserializeObject<AuditContent>(GetAuditWithResponse(webRequest, parameters, sItemID));
        }
    }

    /// <summary>
    /// Holds the optional filters for an audit query. Each member name is also the query key it is
    /// sent under.
    /// </summary>
    public class AuditParameters
    {
        public string user_id { get; set; }
        public string group_id { get; set; }
        public string target_kind { get; set; }
        public string target_id { get; set; }
        public string action_key { get; set; }
        public DateTime? from { get; set; }
        public DateTime? to { get; set; }
        public string order { get; set; }
        public int? page { get; set; }
        public int? count { get; set; }

    }
}
