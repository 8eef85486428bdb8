/*
 * Holds a group's database ID, directory GUID text, name and integer rights value; the empty
 * constructor leaves ID and rights at 0.
 */
namespace CommonControls.Code.MainPlayer.Data
{
    public class Group
    {
        public Group()
        {
        }

        public Group(int iID, string sName, string sGUID, int iGroupRights)
        {
            ID = iID;
            Name = sName;
            GUID = sGUID;
            GroupRights = iGroupRights;
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public string GUID { get; set; }

        public int GroupRights { get; set; }
    }
}
