/*
 * User data in which UserContent lists full User records, while CreateUser, UpdateUser and
 * PatchUser carry subsets of those fields for creation, full update and partial update.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.UserandGroups
{
    public class UserContent
    {
        public List<User> users { get; set; }
    }


    public class User
    {
        public string id { get; set; }
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public bool enabled { get; set; }
        public string role_id { get; set; }
        /// <summary>
        /// Named with a capital P while its neighbours are lowercase, and name-based serializers
        /// carry that spelling through as written.
        /// </summary>
        public string Password { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
    }

    public class CreateUser
    {
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string role_id { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// Has enabled but no Password, unlike CreateUser, which has Password but no enabled.
    /// </summary>
    public class UpdateUser
    {
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string role_id { get; set; }
        public bool enabled { get; set; }
    }

    public class PatchUser
    {
        /// <summary>
        /// Only two fields, and admin appears in no other user class here.
        /// </summary>
        public bool admin { get; set; }
        public string last_name { get; set; }
    }

    

}
