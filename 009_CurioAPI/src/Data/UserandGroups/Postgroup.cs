/*
 * Group creation payload holding a name and a description, with no id.
 */
namespace CurioAPI.Data.UserandGroups
{
    public class Postgroup
    {
        public string name { get; set; }
        public string description { get; set; }
    }
}
