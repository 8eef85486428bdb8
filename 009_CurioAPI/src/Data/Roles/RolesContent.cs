/*
 * Wraps a list of Roles, each without scopes.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Roles
{
    public class RolesContent
    {
        public List<Roles> roles { get; set; }
    }
}
