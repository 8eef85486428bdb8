/*
 * Carries a new role's description, name and scope strings, with no id.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Roles
{
    public class CreateRole
    {
        public string description { get; set; }
        public string name { get; set; }
        public List<string> scopes { get; set; }
    }
}
