/*
 * Extends the online profile with a list of group entries and a derived HasGroups flag, and checks
 * those groups against the groups of a logged-in IrisUser. The check also copies current names
 * from the user's groups onto the matching entries, so the profile's stored names follow renames
 * made elsewhere.
 */
using CommonControls.Code.MainPlayer.Data;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Linq;
using static CommonControls.Code.MainPlayer.Data.IrisUser;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data
{
    public class EnvironmentProfileOnlineGroup : EnvironmentProfileOnline
    {
        /// <summary>
        /// List of user in groups
        /// </summary>
        List<GroupData> v_Groups;
        public List<GroupData> Groups
        {
            get
            {
                return v_Groups;
            }
            set
            {
                if (object.Equals(v_Groups, value))
                {
                    return;
                }

                v_Groups = value;
                // HasGroups is computed from Groups, so it is announced here too. This fires only
                // when a different list is assigned, not when the existing list is edited.
                OnPropertyChanged(nameof(HasGroups));
                OnPropertyChanged(nameof(Groups));
            }
        }
        /// <summary>
        /// Left out of JSON because it is always recomputed from Groups.
        /// </summary>
        [JsonIgnore]
        public bool HasGroups
        {
            get
            {
                return !Groups.IsNullOrEmpty();
            }
        }

        /// <summary>
        /// Check if all user groups appeared in logged in user groups.
        /// Also update name in this data due to name change in these group members.
        /// </summary>
        /// <returns></returns>
        public bool CheckGroupsAppearedInLoggedInUserGroups(IrisUser irisUser)
        {
            if (irisUser == null)
                return false;

            if (Groups.IsNullOrEmpty())
                return false;

            var loggedInUserGroups = irisUser.Groups;
            if (loggedInUserGroups.IsNullOrEmpty())
                return false;


            // Example: the profile has groups with IDs 1 and 2, and the user has only ID 1. Group
            // 1 takes the user's name, group 2 finds no match, and the loop stops and returns
            // false; the rename already made is kept.
            bool result = true;
            foreach (var g in Groups)
            {
                var match = loggedInUserGroups.FirstOrDefault(lg => lg.ID == g.ID);
                if (match == null)
                {
                    result = false;
                    break;
                }

                // This edits the profile's own GroupData objects and bypasses the Groups setter,
                // so this profile raises no Groups or HasGroups notification for it.
                g.Name = match.Name;
            }

            return result;
        }





        public new static EnvironmentProfileOnlineGroup Deserialize(string json)
        {
            return DeserializeGeneric<EnvironmentProfileOnlineGroup>(json);
        }
        public new string Serialize()
        {
            return SerializeGeneric(this);
        }
        public new EnvironmentProfileOnlineGroup Clone()
        {
            return Deserialize(Serialize());
        }
    }
}
