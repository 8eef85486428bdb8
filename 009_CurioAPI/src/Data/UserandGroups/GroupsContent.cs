/*
 * A list of groups, each with an id, a name and a description, as a plain data shape.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.UserandGroups
{
    public class GroupsContent
    {
        public List<Groups> groups { get; set; }
    }

    public class Groups
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
    }
}
