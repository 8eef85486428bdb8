/*
 * Describes one role as read back: description, id, name and its scope strings.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Roles
{
    public class RetrieveRoles
    {
        public string description { get; set; }

        public string id { get; set; }

        public string name { get; set; }

        public List<string> scopes { get; set; }
    }
}
