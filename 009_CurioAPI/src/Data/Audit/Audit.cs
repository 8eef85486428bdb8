/*
 * Holds one page of deserialized audit events, each naming a user, an action key and a target kind
 * and ID, with its time kept as a string, plus the total and page number.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Audit
{
    public class audit_event
    {
        public string id { get; set; }
        public string user_id { get; set; }
        public string action_key { get; set; }
        public string target_kind { get; set; }
        public string target_id { get; set; }
        public string time { get; set; }
    }

    public class AuditContent
    {
        public List<audit_event> audit_events { get; set; }
        public int total { get; set; }
        public int page { get; set; }
    }
}
