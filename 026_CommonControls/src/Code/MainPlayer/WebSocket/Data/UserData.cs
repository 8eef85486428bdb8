/*
 * Carries a signed-in user's identity: login and names, an optional nullable primary group with
 * its name, the full group list, and access flags.
 */
using CommonControls.Code.MainPlayer.Data;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
    public class UserData
    {
        public int id;
        public string login;
        public string firstName;
        public string lastName;
        public int? groupId;
        public string groupName;
        public List<IrisUser.GroupData> groups;
        public bool isActiveDirectoryLogin;
        
        public string productID;
        public bool hasCurioAccess;
    }
}
