/*
 * Holds one role's description, id and name, without scopes.
 */
namespace CurioAPI.Data.Roles
{
    public class Roles
    {
        public string description { get; set; }

        public string id { get; set; }

        public string name { get; set; }
    }
}
