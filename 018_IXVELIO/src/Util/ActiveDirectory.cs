/*
 * Wraps Active Directory access over System.DirectoryServices and the Protocols and
 * AccountManagement libraries. Most operations first read defaultNamingContext from the server's
 * rootDSE and open a DirectoryEntry at the domain root with the caller's credentials. That entry
 * is then used to create users and groups, add group membership, list groups by name or GUID, or
 * find a user and gather their groups from the tokenGroups SIDs. GetCurrentUserGroups takes a
 * separate path through WindowsIdentity and UserPrincipal.Current for the account running the
 * process. Errors are mostly caught and reported through result objects or the optional Logger
 * rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using System.DirectoryServices.Protocols;
using System.Net;
using Newtonsoft.Json;
using System.ComponentModel;
using IXVELIO.Util;
using System.Linq;
using IXVELIO.Object;
using IXVELIO.DataTypeHandle;

namespace IXVELIO.Util
{
    /// <summary>
    /// Stateless static helpers. Every call opens its own directory entries from host, port and
    /// credentials, so nothing is cached between calls.
    /// </summary>
    public class ActiveDirectory
    {
        /// <summary>
        /// Forwards to the logger when one is given. A null logger is ignored and any exception
        /// from Log is swallowed, so a logging failure never interrupts a directory operation.
        /// GetGroups relies on this when it calls LogData without checking logger.
        /// </summary>
        private static void LogData(Logger logger, string sLogText, Logger.LogState logState)
        {
            try
            {
                if (logger != null)
                {
                    logger.Log(sLogText, logState, true, default(DateTime?), "--");
                }
            }
            catch(Exception ex)
            {
            }
        }

        /// <summary>
        /// Compared in GetGroups against COMException.ErrorCode after a cast to uint. Only
        /// UNKNOWN_USER_PASSWORD changes the outcome there.
        /// </summary>
        public enum LDAPERROR : uint
        {
            SUCCESS                 = 0x00000000,
            SERVER_NOT_OPERATIONAL  = 0x8007203A,
            UNKNOWN_USER_PASSWORD   = 0x8007052E,
        }

        /// <summary>
        /// Bit flags of a group's type, combined with OR. A global security group is ACCOUNT_GROUP
        /// | SECURITY_ENABLED = 0x80000002. Read as a signed int, as GroupDetails.groupType is, a
        /// set SECURITY_ENABLED bit makes the value negative: 0x80000002 becomes -2147483646.
        /// </summary>
        public enum ADGroupType : uint
        {
            BUILTIN_LOCAL_GROUP = 0x00000001,
            ACCOUNT_GROUP       = 0x00000002,
            RESOURCE_GROUP      = 0x00000004,
            UNIVERSAL_GROUP     = 0x00000008,
            APP_BASIC_GROUP     = 0x00000010,
            APP_QUERY_GROUP     = 0x00000020,
            SECURITY_ENABLED    = 0x80000000,

            // The ADS_GROUP_TYPE_ENUM names for the same bits.
            ADS_GROUP_TYPE_BUILTIN_LOCAL_GROUP = BUILTIN_LOCAL_GROUP,
            /// <summary>
            /// Each alias shares its value with a member above, so Enum.ToString on such a value
            /// may return either name.
            /// </summary>
            ADS_GROUP_TYPE_GLOBAL_GROUP        = ACCOUNT_GROUP,
            ADS_GROUP_TYPE_LOCAL_GROUP         = RESOURCE_GROUP,
            ADS_GROUP_TYPE_UNIVERSAL_GROUP     = UNIVERSAL_GROUP,
            ADS_GROUP_TYPE_SECURITY_ENABLED    = SECURITY_ENABLED,
        }

        /// <summary>
        /// Filled by the GetGroupDetailsFromActiveDirectory overloads. GUID is Guid.ToString() in
        /// the hyphenated form. groupType stays 0 when the details come from a Principal.
        /// </summary>
        public class GroupDetails
        {
            public string GUID { get; set; }
            public string GroupName { get; set; }
            public int groupType { get; set; }
        }

        /// <summary>
        /// GetGroups fills every field whose attribute exists. GetCurrentUserGroups fills only
        /// givenName, surName and NativeGUID. An attribute that is absent leaves its field null.
        /// </summary>
        public class UserDetails
        {
            public string NativeGUID { get; set; }
            public string givenName { get; set; }
            public string surName { get; set; }
            public string company { get; set; }
            public string homePhone { get; set; }
            public string country { get; set; }
            public string UPN { get; set; }
        }

        /// <summary>
        /// Returned by GetGroups and GetCurrentUserGroups. Only the fields of the path taken get
        /// set; the rest stay null.
        /// </summary>
        public class GetGroupsByUserResult : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// The aliases share values, so DetailsError and Exception both equal REQUEST_FAIL and
            /// cannot be told apart from each other or from REQUEST_FAIL.
            /// </summary>
            public enum Result
            {
                SUCCESS,
                CANNOT_FIND_USER,
                REQUEST_FAIL,
                NOT_AD_USER,
                COULD_NOT_GET_AD_CREDENTIALS_FOR_USERNAME_IS_AUTHENTICATED,
                // The spellings the player's callers use.
                noError = SUCCESS,
                UserNotADUser = NOT_AD_USER,
                CannotDetectCurrentUser = CANNOT_FIND_USER,
                DetailsError = REQUEST_FAIL,
                Exception = REQUEST_FAIL,
            }

            /// <summary>
            /// Keeps groupDetails non-null, so callers can enumerate it even on an early failure
            /// return.
            /// </summary>
            public GetGroupsByUserResult()
            {
                groupDetails = new List<GroupDetails>();
            }

            /// <summary>
            /// The attribute does not set the property by itself, and the enum's zero value is
            /// SUCCESS. A REQUEST_FAIL start depends on something applying the default. GetGroups
            /// leaves result untouched on a non-COM exception, when no root entry can be opened,
            /// and on a COM error other than UNKNOWN_USER_PASSWORD, so callers then see this
            /// starting value.
            /// </summary>
            [DefaultValue(Result.REQUEST_FAIL)]
            public Result result { get; set; }

            public List<GroupDetails> groupDetails { get; set; }

            public Exception exception { get; set; }

            /// <summary>
            /// Set by GetGroups to the user's entry, opened with the bind credentials.
            /// userPrincipal is set only by GetCurrentUserGroups.
            /// </summary>
            public DirectoryEntry userDirectoryEntry { get; set; }

            public UserPrincipal userPrincipal { get; set; }

            public UserDetails userDetails { get; set; }

            /// <summary>
            /// Raw COM error bits. Set only when GetGroups catches a COMException.
            /// </summary>
            public uint? ldapCOMExceptionErrorCode { get; set; }

            /// <summary>
            /// ident, identName and machineName record the Windows identity, serialized with
            /// Json.NET, and the machine name that GetCurrentUserGroups uses for its domain check.
            /// </summary>
            public string ident { get; set; }

            public string identName { get; set; }

            public string machineName { get; set; }
        }

        /// <summary>
        /// Optional separate bind account for GetGroups. It replaces the searched user's
        /// credentials only when sUsername is non-null.
        /// </summary>
        public class LoginCredentials
        {
            public string sUsername { get; set; }
            public string sPassword { get; set; }
        }

        /// <summary>
        /// Returned by GetAllGroups. success is set only once the search completes. moreAvailable
        /// reports that more groups matched than the requested size limit.
        /// </summary>
        public class GetGroupsResult
        {
            public bool success { get; set; }
            public Exception exception { get; set; }
            public List<GroupDetails> groupDetails;
            public bool moreAvailable { get; set; }

            public GetGroupsResult()
            {
                groupDetails = new List<GroupDetails>();
            }

            /// <summary>
            /// Used by GetAllGroups. It returns null unless objectGUID, name and GroupType are all
            /// present. A conversion failure also returns null, for example an objectGUID that is
            /// not a 16-byte array.
            /// </summary>
            public static GroupDetails GetGroupDetailsFromActiveDirectory(DirectoryEntry group)
            {
                if (group == null)
                {
                    return null;
                }
                object objectGUID = GetDirectoryEntryProperty(group, "objectGUID");
                if (objectGUID != null)
                {
                    GroupDetails groupDetails = new GroupDetails();
                    try
                    {
                        // The cast throws when the value is not a byte[], and the catch below
                        // turns that into null.
                        byte[] objectGUIDBuffer = (byte[])objectGUID;

                        // Guid(byte[]) needs exactly 16 bytes and throws ArgumentException
                        // otherwise.
                        Guid groupGuid = new Guid(objectGUIDBuffer);
                        string sGroupGuid = groupGuid.ToString();

                        object nameObject = GetDirectoryEntryProperty(group, "name");
                        string sName = "";
                        if (nameObject != null)
                        {
                            sName = nameObject.ToString();
                        }
                        else
                        {
                            return null;
                        }

                        object ogroupType = GetDirectoryEntryProperty(group, "GroupType");
                        if (ogroupType == null)
                        {
                            return null;
                        }
                        groupDetails.GroupName = sName;
                        groupDetails.GUID = sGroupGuid;
                        // GroupType must fit Int32 or Convert throws, which the catch turns into
                        // null.
                        groupDetails.groupType = Convert.ToInt32(ogroupType);
                        return groupDetails;
                    }
                    catch (Exception ex)
                    {
                        return null;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Creates CN=name directly under the domain root object. A null entry from
        /// GetInitDirectoryEntry makes dentry.Children throw; that exception is outside the try and
        /// reaches the caller. Failures inside the try are only logged, so the caller gets no
        /// result either way.
        /// </summary>
        public static void CreateUser(Logger logger, string sServerIP, int iPort, bool bUseSSL, string sLoginEmail, string sLoginPassword, string sNewUserName, string sNewUserPassword)
        {
            DirectoryEntry dentry = GetInitDirectoryEntry(sServerIP, iPort, bUseSSL, sLoginEmail, sLoginPassword);
            try
            {
                DirectoryEntry newUser = dentry.Children.Add("CN=" + sNewUserName, "user");
                // The object has to exist on the server before SetPassword can be invoked on it,
                // which is why it is committed before the Invoke and committed again afterwards.
                newUser.CommitChanges();
                dentry.CommitChanges();
                newUser.Invoke("SetPassword", new object[] { sNewUserPassword });
                newUser.CommitChanges();
            }
            catch (Exception e)
            {
                if (logger != null)
                {
                    LogData(logger, "CreateUser Exception" + e.StackTrace, Logger.LogState.ERROR);
                }
            }
        }

        /// <summary>
        /// Runs in one of two modes. With a parent name, it finds the first group with that name
        /// and adds the child group's distinguished name to the parent's member attribute. With a
        /// blank parent name, it creates the group under the domain root, as CreateGroup does. If
        /// either search finds nothing, nothing changes and nothing is logged.
        /// </summary>
        public static void ReparentGroup(Logger logger, string sServerIP, int iPort, bool bUseSSL, string sLoginEmail, string sLoginPassword, string sGroupName, string sParentGroupName)
        {
            try
            {
                DirectoryEntry dentry = GetInitDirectoryEntry(sServerIP, iPort, bUseSSL, sLoginEmail, sLoginPassword);
                if (!StringExtensions.IsNullOrEmpty(sParentGroupName, true))
                {
                    DirectorySearcher searcher = new DirectorySearcher(dentry);
                    // A nonzero PageSize makes FindAll page through every match instead of
                    // stopping at the server's per-query size limit.
                    searcher.PageSize = 1000;
                    string sName = "(name=" + EscapeLdapSearchFilter(sParentGroupName) + ")";
                    searcher.Filter = "(&(objectCategory=group)" + sName + ")";
                    searcher.SearchScope = System.DirectoryServices.SearchScope.Subtree;
                    SearchResultCollection queryCollection = searcher.FindAll();
                    if (queryCollection != null && queryCollection.Count > 0)
                    {
                        DirectoryEntry parentGroup = queryCollection[0].GetDirectoryEntry();
                        // The member DN is looked up by the group's name, wherever the group
                        // lives. Only the first group found with the parent's name is changed.
                        searcher.Filter = "(&(objectCategory=group)(name=" + EscapeLdapSearchFilter(sGroupName) + "))";
                        // Reuses the same searcher and root, so the child group is also looked up
                        // across the whole subtree.
                        SearchResult childResult = searcher.FindOne();
                        if (childResult != null)
                        {
                            parentGroup.Properties["member"].Add(childResult.GetDirectoryEntry().Properties["distinguishedName"].Value?.ToString());
                            parentGroup.CommitChanges();
                        }
                    }
                }
                else
                {
                    DirectoryEntry newGroup = dentry.Children.Add("CN=" + sGroupName, "group");
                    newGroup.Properties["sAmAccountName"].Value = sGroupName;
                    newGroup.CommitChanges();
                }
            }
            catch (Exception e)
            {
                if (logger != null)
                {
                    LogData(logger, "CreateUser Exception" + e.StackTrace, Logger.LogState.ERROR);
                }
            }
        }

        /// <summary>
        /// Creates CN=name under the domain root with sAMAccountName set to the same name. Any
        /// failure is logged and not thrown, including a missing root entry or a name that is
        /// already taken.
        /// </summary>
        public static void CreateGroup(Logger logger, string sIPAddress, int iPort, bool bUseSSL, string sLoginEmail, string sLoginPassword, string sGroupName)
        {
            try
            {
                DirectoryEntry newGroup = GetInitDirectoryEntry(sIPAddress, iPort, bUseSSL, sLoginEmail, sLoginPassword).Children.Add("CN=" + sGroupName, "group");
                newGroup.Properties["sAmAccountName"].Value = sGroupName;
                newGroup.CommitChanges();
            }
            catch (Exception e)
            {
                if (logger != null)
                {
                    LogData(logger, "CreateUser Exception" + e.StackTrace, Logger.LogState.ERROR);
                }
            }
        }

        /// <summary>
        /// Returns PropertyValueCollection.Value, which is the single value when there is one and
        /// an object[] when there are several. It returns null for a null entry, a null name or an
        /// absent property.
        /// </summary>
        public static object GetDirectoryEntryProperty(DirectoryEntry de, string sProperty)
        {
            if (de != null && sProperty != null)
            {
                if (de.Properties != null)
                {
                    if (de.Properties.Contains(sProperty))
                    {
                        return de.Properties[sProperty].Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the part before the '@' only when there is exactly one. "name@domain" gives
        /// "name"; "a@b@c" or a string without '@' gives null.
        /// </summary>
        private static string GetUsernameFromActiveDirectoryEmail(string sEmail)
        {
            if(sEmail != null)
            {
                string[] emailParts = sEmail.Split('@');
                if (emailParts.Length == 2)
                {
                    return emailParts[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps the text after the last backslash. "DOM\name" gives "name", "A\B\C" gives "C", and
        /// a string with no backslash comes back unchanged.
        /// </summary>
        private static string GetUsernameFromSAMAccountName(string sSAMAccountName)
        {
            if (sSAMAccountName != null)
            {
                string[] emailParts = sSAMAccountName.Split('\\');
                if (emailParts.Length > 1)
                {
                    return emailParts[emailParts.Length-1];
                }
                return sSAMAccountName;
            }
            return null;
        }

        /// <summary>
        /// Only a value with exactly one backslash yields the pair [domain, user]. A null, empty or
        /// differently shaped value yields null.
        /// </summary>
        private static string[] GetDomainAndUsernameFromNETBIOS(string sUsername)
        {
            if (!string.IsNullOrEmpty(sUsername))
            {
                string[] emailParts = sUsername.Split('\\');
                if (emailParts.Length == 2)
                {
                    return emailParts;
                }
            }
            return null;
        }

        public static bool ValidateCredentials(string sServerIP, int iPort, string sUsername, string sPassword)
        {
            bool result = false;
            try
            {
                LdapConnection ldapServer = new LdapConnection(new LdapDirectoryIdentifier(sServerIP, iPort));
                string[] parts = GetDomainAndUsernameFromNETBIOS(sUsername);
                if (parts != null && parts.Length == 2)
                {
                    // NetworkCredential takes user, password and domain in that order, so the pair
                    // from the split is reversed here.
                    NetworkCredential credential = new NetworkCredential(parts[1], sPassword, parts[0]);
                    ldapServer.Credential = credential;
                    ldapServer.Timeout = new TimeSpan(0, 0, 10);
                    ldapServer.AuthType = AuthType.Negotiate;
                    ldapServer.Bind(credential);
                    //Should be authenticated against domain controller
                    result = true;

                }
                else
                {
                    result = false;
                }

            }
            catch (LdapException e)
            {
                uint lERROR = (uint)e.ErrorCode;
                result = false;
            }
            catch (Exception e)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Walks memberOf upward recursively and appends each parent group to groups. It requires a
        /// server, an entry, a list, and either both email and password or bCurrentLoggedInUser. A
        /// group whose Guid is already in the list is neither added again nor descended into, which
        /// stops cycles between groups that were added.
        /// </summary>
        public static void GetParentGroups(DirectoryEntry groupEntry, string sServerIP, int iPort, string sEmail, string sPassword, bool bUseSSL, List<DirectoryEntry> groups, int iIterations, bool bCurrentLoggedInUser)
        {
            if (!string.IsNullOrEmpty(sServerIP))
            {
                if (((string.IsNullOrEmpty(sEmail) == false && string.IsNullOrEmpty(sPassword) == false) || bCurrentLoggedInUser)
                    && groupEntry != null && groups != null)
                {
                    if (groupEntry.Properties != null)
                    {
                        if (groupEntry.Properties.Contains("memberOf"))
                        {
                            PropertyValueCollection ldapgroups = groupEntry.Properties["memberOf"];
                            // The value count is read once before the loop.
                            for (int i = ldapgroups.Count, j = 0; j < i; j++)
                            {
                                if (ldapgroups[j] is string)
                                {
                                    try
                                    {
                                        DirectoryEntry de = new DirectoryEntry("LDAP://" + sServerIP + ":" + iPort.ToString() + "/" + (string)ldapgroups[j], sEmail, sPassword, bUseSSL ? AuthenticationTypes.Encryption : AuthenticationTypes.Secure);
                                        if(de.Name != null)
                                        {
                                            string groupName = null;
                                            try
                                            {
                                                // Strips the RDN prefix: a Name of "CN=Sales" gives
                                                // "Sales". A Name without '=' is kept whole, because
                                                // LastIndexOf returns -1 and Substring(0) is the
                                                // full string.
                                                groupName = de.Name.Substring((de.Name.LastIndexOf('=') + 1));
                                            }
                                            catch (ArgumentOutOfRangeException e) { }
                                            bool bResult = false;
                                            try
                                            {
                                                // Duplicates are detected by the objectGUID-based
                                                // Guid property, not by name, so same-named groups
                                                // in different containers are kept apart.
                                                bResult = groups.Any(x => x.Guid == de.Guid);
                                            }
                                            catch (ArgumentNullException e)
                                            {
                                            }
                                            if(!bResult)
                                            {
                                                if (!string.IsNullOrEmpty(groupName))
                                                {
                                                    groups.Add(de);
                                                }
                                                // A group with an empty name is not added but is
                                                // still descended into.
                                                GetParentGroups(de, sServerIP, iPort, sEmail, sPassword, bUseSSL, groups, iIterations - 1, bCurrentLoggedInUser);
                                            }

                                        }
                                    }
                                    catch (LdapException lEx)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        private static string BuildLDAPUri(string host, int port, bool useSSL, string sUsername, string sPassword)
        {
            string sPort = port.ToString();
            string uriName = "LDAP";

            string uriPath = uriName + "" + "://" + host + ":" + sPort + "/";
            try
            {
                DirectoryEntry root = null;
                if (useSSL)
                {
                    root = new DirectoryEntry(uriPath + "rootDSE", sUsername, sPassword, AuthenticationTypes.Encryption);
                }
                else
                {
                    // Without useSSL, DirectoryEntry uses its default authentication type, Secure.
                    root = new DirectoryEntry(uriPath + "rootDSE", sUsername, sPassword);
                }
                if (root != null)
                {
                    if (root.Properties["defaultNamingContext"].Count > 0)
                    {
                        object defaultNamingContext = root.Properties["defaultNamingContext"].Value;
                        return uriPath + defaultNamingContext.ToString();
                    }
                }

            }
            catch (Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns an entry bound at the domain root, or null when BuildLDAPUri fails. GetGroups
        /// and GetAllGroups check for null. The Create methods go straight to .Children, which
        /// throws on null; CreateGroup and ReparentGroup catch and log that, while CreateUser lets
        /// it reach the caller.
        /// </summary>
        private static DirectoryEntry GetInitDirectoryEntry(string host, int port, bool useSSL, string sUsername, string password)
        {
            string path = BuildLDAPUri(host, port, useSSL, sUsername, password);
            if (path != null)
            {
                if (useSSL)
                {
                    return new DirectoryEntry(path, sUsername, password, AuthenticationTypes.Encryption);
                }
                else
                {
                    if (path != null)
                    {
                        return new DirectoryEntry(path, sUsername, password);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds details from Principal.Guid and Name. groupType stays 0. It returns null when
        /// either is missing or reading them throws.
        /// </summary>
        public static GroupDetails GetGroupDetailsFromActiveDirectory(Principal group)
        {
            if (group == null)
            {
                return null;
            }

            if (group.Guid != null)
            {
                try
                {
                    string sGroupGuid = group.Guid.ToString();

                    if (group.Name != null)
                    {
                        string sName = group.Name;
                        GroupDetails groupDetails = new GroupDetails();
                        groupDetails.GroupName = sName;
                        groupDetails.GUID = sGroupGuid;
                        return groupDetails;
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same checks and returns the same result as the nested helper in
        /// GetGroupsResult. Details are returned only when objectGUID, name and GroupType are all
        /// readable; otherwise it returns null.
        /// </summary>
        public static GroupDetails GetGroupDetailsFromActiveDirectory(DirectoryEntry group)
        {
            if (group == null)
            {
                return null;
            }
            object objectGUID = GetDirectoryEntryProperty(group, "objectGUID");
            if (objectGUID != null)
            {
                try
                {
                    byte[] objectGUIDBuffer = (byte[])objectGUID;

                    Guid groupGuid = new Guid(objectGUIDBuffer);
                    string sGroupGuid = groupGuid.ToString();

                    object nameObject = GetDirectoryEntryProperty(group, "name");
                    string sName = "";
                    if (nameObject != null)
                    {
                        sName = nameObject.ToString();
                    }
                    else
                    {
                        return null;
                    }

                    object ogroupType = GetDirectoryEntryProperty(group, "GroupType");
                    if (ogroupType == null)
                    {
                        return null;
                    }
                    GroupDetails groupDetails = new GroupDetails();
                    groupDetails.GroupName = sName;
                    groupDetails.GUID = sGroupGuid;
                    groupDetails.groupType = Convert.ToInt32(ogroupType);
                    return groupDetails;
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// The ref list is replaced with a new one, so entries already in the caller's list are
        /// discarded. Only entries whose schema class name equals "group", ignoring case, and that
        /// produce both a name and a GUID are kept.
        /// </summary>
        public static void GetGroupDetailsFromActiveDirectory(List<DirectoryEntry> sGroups, ref List<GroupDetails> groupDetails)
        {
            groupDetails = new List<GroupDetails>();
            foreach (DirectoryEntry entry in sGroups)
            {
                if (entry != null)
                {
                    if (entry.SchemaEntry != null)
                    {
                        if (entry.SchemaEntry.Name != null && entry.SchemaEntry.Name.ToLower() == "group")
                        {
                            GroupDetails group = GetGroupDetailsFromActiveDirectory(entry);
                            if(group != null && group.GroupName != null && group.GUID != null)
                            {
                                groupDetails.Add(group);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bind credentials are the given user's unless loginAsUser supplies a username. The
        /// account to search for is always sUsername. The user is looked up under the domain root
        /// and user attributes are copied into userDetails. Groups come from tokenGroups and are
        /// converted to GroupDetails. A COM error for an unknown user or wrong password becomes
        /// CANNOT_FIND_USER. A null sUsername throws at Contains and lands in the general catch.
        /// </summary>
        public static GetGroupsByUserResult GetGroups(Logger logger, string sServerIP, int iPort, bool bUseSSL, string sUsername, string sPassword, LoginCredentials loginAsUser = null, ReferralChasingOption? referralChasing = null, bool bUseEmailDomain = false)
        {
            GetGroupsByUserResult getGroupsResult = new GetGroupsByUserResult();

            List<DirectoryEntry> responseGroups = new List<DirectoryEntry>();
            try
            {
                // bNoAt becomes true if either sUsername or the loginAsUser name lacks '@'. The
                // domain prefix is stripped from the bind login only when both contain '@'.
                bool bNoAt = false;
                if (!sUsername.Contains("@"))
                {
                    bNoAt = true;
                }

                string sBindPassword = sPassword;
                string sBindLogin = sUsername;
                if(loginAsUser != null)
                {
                    if (loginAsUser.sUsername != null)
                    {
                        if (!loginAsUser.sUsername.Contains("@"))
                        {
                            bNoAt = true;
                        }
                        sBindLogin = loginAsUser.sUsername;
                        sBindPassword = loginAsUser.sPassword;
                    }
                }
                if (!bNoAt)
                {
                    if (sBindLogin.Contains("\\"))
                    {
                        // Drops everything up to the first backslash: "DOM\name@domain" becomes
                        // "name@domain". "DOM\name" is kept whole, because it has no '@'.
                        sBindLogin = sBindLogin.Substring(sBindLogin.IndexOf("\\") + 1);
                    }
                }
                // The searched name is normalized separately from the bind login, by the same rule
                // applied to sUsername alone.
                string sNewUsername = sUsername;
                bool bNewUsernameNoAt = false;
                if (!sNewUsername.Contains("@"))
                {
                    bNewUsernameNoAt = true;
                }
                if (!bNewUsernameNoAt)
                {
                    if (sNewUsername.Contains("\\"))
                    {
                        sNewUsername = sNewUsername.Substring(sNewUsername.IndexOf("\\") + 1);
                    }
                }

                if (logger != null)
                {
                    LogData(logger, "ActiveDirectory component - Looking up user " + sBindLogin + " in LDAP server", Logger.LogState.INFO);
                }
                DirectoryEntry dentry = GetInitDirectoryEntry(sServerIP, iPort, bUseSSL, sBindLogin, sBindPassword);
                if (dentry != null)
                {
                    if (logger != null)
                    {
                        LogData(logger, "ActiveDirectory component - Found user " + sBindLogin + " in LDAP server", Logger.LogState.INFO);
                    }
                    DirectorySearcher searcher;

                    if (bNewUsernameNoAt)
                    {
                        // Without '@', the search matches sAMAccountName only, after removing any
                        // domain prefix: "DOM\name" searches for "name". The single-term OR is
                        // equivalent to the bare term.
                        searcher = new DirectorySearcher(dentry, string.Format("(|(SAMAccountName={0}))", EscapeLdapSearchFilter(GetUsernameFromSAMAccountName(sNewUsername))));
                    }
                    else
                    {
                        // With '@', the search matches the full UPN or the part before '@' as
                        // sAMAccountName. With more than one '@', the helper returns null and
                        // string.Format renders it empty, giving "(SAMAccountName=)".
                        searcher = new DirectorySearcher(dentry, string.Format("(|(userPrincipalName={0})(SAMAccountName={1}))", EscapeLdapSearchFilter(sNewUsername), EscapeLdapSearchFilter(GetUsernameFromActiveDirectoryEmail(sNewUsername))));
                    }

                    if(logger != null)
                    {
                        LogData(logger, "ActiveDirectory component - Looking up user properties in LDAP server", Logger.LogState.INFO);
                    }

                    // FindOne returns the first match or null, so an ambiguous name silently
                    // resolves to one account.
                    SearchResult userResult = searcher.FindOne();
                    if (userResult != null)
                    {
                        LogData(logger, "Looking for user " + sBindLogin + " in path " + userResult.Path, Logger.LogState.INFO);
                        // The user is reopened by path with the bind credentials, so the attribute
                        // reads and the later tokenGroups refresh run as that account.
                        DirectoryEntry user = new DirectoryEntry(userResult.Path, sBindLogin, sBindPassword);
                        if (user == null)
                        {
                            LogData(logger, "Did not find user in DirectoryEntry", Logger.LogState.INFO);
                            getGroupsResult.result = GetGroupsByUserResult.Result.CANNOT_FIND_USER;
                            return getGroupsResult;
                        }
                        if (logger != null)
                        {
                            LogData(logger, "ActiveDirectory component - Found user properties", Logger.LogState.INFO);
                        }

                        getGroupsResult.userDirectoryEntry = user;
                        UserDetails userDetails = new UserDetails();

                        if (user.NativeGuid != null)
                        {
                            userDetails.NativeGUID = user.NativeGuid;
                        }

                        object ogivenName = GetDirectoryEntryProperty(user, "givenName");
                        if (ogivenName != null)
                        {
                            userDetails.givenName = ogivenName.ToString();
                        }

                        object osurName = GetDirectoryEntryProperty(user, "sn");
                        if (osurName != null)
                        {
                            userDetails.surName = osurName.ToString();
                        }

                        object oCompany = GetDirectoryEntryProperty(user, "company");
                        if (oCompany != null)
                        {

                            userDetails.company = oCompany.ToString();
                        }

                        object oHomePhone = GetDirectoryEntryProperty(user, "homePhone");
                        if (oHomePhone != null)
                        {

                            userDetails.homePhone = oHomePhone.ToString();
                        }

                        object oCountry = GetDirectoryEntryProperty(user, "country");
                        if (oCountry != null)
                        {
                            userDetails.country = oCountry.ToString();
                        }

                        if (user.Properties != null)
                        {
                            // Attribute names are case-insensitive, so "UserPrincipalName" reads
                            // the userPrincipalName attribute. Value is null when it is absent.
                            if (user.Properties["UserPrincipalName"] != null)
                            {
                                if (user.Properties["UserPrincipalName"].Value != null)
                                {
                                    userDetails.UPN = user.Properties["UserPrincipalName"].Value.ToString();
                                }
                            }
                        }

                        getGroupsResult.userDetails = userDetails;

                        if (logger != null)
                        {
                            LogData(logger, "ActiveDirectory component - Now getting groups for the user", Logger.LogState.INFO);
                        }

                        // Groups are searched under the domain root entry, not under the user's
                        // entry.
                        GetGroupsFromDirectoryEntry(dentry, user, responseGroups);
                        if (responseGroups != null)
                        {
                            if (logger != null)
                            {
                                LogData(logger, "ActiveDirectory component - Found " + responseGroups.Count.ToString() + " groups", Logger.LogState.INFO);
                            }
                        }
                        else
                        {
                            if (logger != null)
                            {
                                LogData(logger, "ActiveDirectory component - No groups found for user", Logger.LogState.INFO);
                            }
                        }
                    }
                    else
                    {
                        LogData(logger, "Search for user failed with NULL", Logger.LogState.ERROR);
                    }

                    List<GroupDetails> details = new List<GroupDetails>();

                    // Keeps only entries of schema class group that yield a name and a GUID.
                    GetGroupDetailsFromActiveDirectory(responseGroups, ref details);
                    getGroupsResult.groupDetails = details;
                    getGroupsResult.result = GetGroupsByUserResult.Result.SUCCESS;
                }

            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // e.ErrorCode is a signed HRESULT. In the default unchecked context the cast keeps
                // its bits, so -2147023570 becomes 0x8007052E and can match the LDAPERROR values.
                getGroupsResult.ldapCOMExceptionErrorCode = (uint)e.ErrorCode;
                getGroupsResult.exception = e;
                LDAPERROR error = (LDAPERROR)(uint)e.ErrorCode;
                if (error == LDAPERROR.UNKNOWN_USER_PASSWORD)
                {
                    getGroupsResult.result = GetGroupsByUserResult.Result.CANNOT_FIND_USER;
                }
                LogData(logger, "GetGroups COM Exception" + e.StackTrace, Logger.LogState.ERROR);
            }
            catch (Exception e)
            {
                getGroupsResult.exception = e;
                LogData(logger, "GetGroups Exception" + e.StackTrace, Logger.LogState.ERROR);
            }
            return getGroupsResult;
        }

        /// <summary>
        /// tokenGroups is a constructed attribute, so it has to be requested explicitly through
        /// RefreshCache. Its SIDs include nested memberships. Each SID goes into one OR filter,
        /// such as "(&amp;(objectCategory=group)(|(objectSid=A)(objectSid=B)))", and every matching
        /// entry under the root is appended to groups. With no SIDs, no search runs.
        /// </summary>
        private static void GetGroupsFromDirectoryEntry(DirectoryEntry obEntry, DirectoryEntry obUser, List<DirectoryEntry> groups)
        {
            if(obUser != null && obEntry != null)
            {
                if (obUser.Properties["tokenGroups"] != null)
                {
                    DirectorySearcher mySearcher = new DirectorySearcher();
                    mySearcher.SearchRoot = obEntry;
                    obUser.RefreshCache(new string[] { "tokenGroups" });
                    StringBuilder builder = new StringBuilder("(&(objectCategory=group)(|");

                    if (obUser.Properties["tokenGroups"].Count > 0)
                    {
                        for (int i = 0; i < obUser.Properties["tokenGroups"].Count; i++)
                        {
                             //Convert object to SID and add to filter of DirectorySearcher
                            SecurityIdentifier sid = new SecurityIdentifier((byte[])obUser.Properties["tokenGroups"][i], 0);
                            if (sid != null)
                            {
                                builder.Append("(objectSid=" + sid.Value + ")");
                            }
                        }
                       
                        builder.Append("))");
                        mySearcher.Filter = builder.ToString();
                        SearchResultCollection results = mySearcher.FindAll();
                        foreach(SearchResult result in results)
                        {
                            if(result != null)
                            {
                                DirectoryEntry entry = result.GetDirectoryEntry();
                                if(entry != null)
                                {
                                    groups.Add(entry);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Invokes the ADSI Groups method to get the user's direct groups. It adds each one with a
        /// non-empty name after the last '=' and then walks that group's parents through
        /// GetParentGroups. The 100 passed there is only decremented, never tested, so depth is
        /// bounded only by the Guid duplicate check.
        /// </summary>
        private static void GetGroupsHelper(string sServerIP, int iPort, string sEmail, string sPassword, bool bUseSSL, DirectoryEntry obUser, List<DirectoryEntry> groups, bool bCurrentLoggedInUser)
        {
            //retrieve the nested groups of the user
            foreach (object group in (IEnumerable)obUser.Invoke("Groups"))
            {
                DirectoryEntry entry = new DirectoryEntry(group);

                string groupName = entry.Name.Substring((entry.Name.LastIndexOf('=') + 1));
                if(!string.IsNullOrEmpty(groupName))
                {
                    groups.Add(entry);
                }
                GetParentGroups(entry, sServerIP, iPort, sEmail, sPassword, bUseSSL, groups, 100, bCurrentLoggedInUser);
            }
        }

        /// <summary>
        /// Replaces each filter metacharacter with a backslash and its two-digit hex code, in the
        /// LDAP filter escaping style, and also escapes '/'. "a*b" becomes "a\2ab". Null returns
        /// null.
        /// </summary>
        private static string EscapeLdapSearchFilter(string searchFilter)
        {
            if (searchFilter == null)
            {
                return null;
            }
            StringBuilder escapedFilter = new StringBuilder();
            for(int i = 0; i < searchFilter.Length; i++)
            {
                char currentChar = searchFilter[i];
                switch(currentChar)
                {
                    case '\\':
                        escapedFilter.Append(@"\5c");
                        break;
                    case '*':
                        escapedFilter.Append(@"\2a");
                        break;
                    case '(':
                        escapedFilter.Append(@"\28");
                        break;
                    case ')':
                        escapedFilter.Append(@"\29");
                        break;
                    case '\u0000':
                        escapedFilter.Append(@"\00");
                        break;
                    case '/':
                        escapedFilter.Append(@"\2f");
                        break;
                    default:
                        escapedFilter.Append(currentChar);
                        break;
                }
            }
            return escapedFilter.ToString();
        }
        /// <summary>
        /// Renders a GUID string as backslash-escaped bytes for an objectGUID filter. ToByteArray
        /// stores the first three fields little-endian: "00112233-4455-6677-8899-aabbccddeeff"
        /// gives "\33\22\11\00\55\44\77\66\88\99\aa\bb\cc\dd\ee\ff". An unparsable string returns
        /// null.
        /// </summary>
        public static string Guid2OctetString(string objectGuid)
        {
            try
            {
                Guid guid = new Guid(objectGuid);
                byte[] byteGuid = guid.ToByteArray();
                string queryGuid = "";
                foreach (byte b in byteGuid)
                {
                    queryGuid += @"\" + b.ToString("x2");
                }
                return queryGuid;
            }
            catch (Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// The filter ANDs objectCategory=group with an optional name substring and optional GUID
        /// terms. With filter "sales" and two GUIDs, it becomes
        /// "(&amp;(objectCategory=group)(name=*sales*)(|(objectGUID=...)(objectGUID=...)))".
        /// success stays false when the root cannot be opened or the search throws.
        /// </summary>
        public static GetGroupsResult GetAllGroups(string sServerIP, int iPort, bool bUseSSL, string sUsername, string sPassword, string searchFilter = null, List<string> objectGUIDs = null, int iSizeLimit = 0)
        {
            GetGroupsResult result = new GetGroupsResult();

            List<DirectoryEntry> groups = new List<DirectoryEntry>();
            try
            {
                DirectoryEntry dentry = GetInitDirectoryEntry(sServerIP, iPort, bUseSSL, sUsername, sPassword);
                if (dentry != null)
                {
                    DirectorySearcher searcher = new DirectorySearcher(dentry);

                    if (iSizeLimit > 0)
                    {
                        // Asks for one more result than the limit so overflow can be detected.
                        // With a limit of 50 the server returns up to 51; if 51 come back, 50 are
                        // converted and moreAvailable is set.
                        searcher.SizeLimit = (iSizeLimit + 1);
                    }

                    string sName = "";
                    if (!StringExtensions.IsNullOrEmpty(searchFilter, true))
                    {
                        sName = "(name=*" + EscapeLdapSearchFilter(searchFilter) + "*)";
                    }

                    string sGuid = "";
                    if (!objectGUIDs.IsNullOrEmpty())
                    {
                        List<string> guids = new List<string>();
                        foreach (string guid in objectGUIDs)
                        {
                            string octetGuid = Guid2OctetString(guid);
                            if (octetGuid != null)
                            {
                                guids.Add(octetGuid);
                            }
                        }

                        // When GUIDs were requested but none parsed, the method reports success
                        // with no groups instead of searching without a GUID term, which would
                        // return every group.
                        if (guids.Count == 0)
                        {
                            result.success = true;
                            return result;
                        }

                        sGuid = guids.Select(guid => "(objectGUID=" + guid + ")").sJoin("");
                        if (guids.Count > 1)
                        {
                            sGuid = "(|" + sGuid + ")";
                        }
                    }


                    searcher.Filter = $"(&(objectCategory=group)" + sName + sGuid + ")";
                    searcher.SearchScope = System.DirectoryServices.SearchScope.Subtree;
                    SearchResultCollection queryCollection = searcher.FindAll();

                    List<GroupDetails> groupDetails = new List<GroupDetails>();
                    if (queryCollection != null)
                    {
                        // A limit of 0 means no cap, so every returned entry is converted.
                        int iLength = (iSizeLimit == 0) ? queryCollection.Count : Math.Min(queryCollection.Count, iSizeLimit);
                        for (int i = 0; i < iLength; i++)
                        {
                            DirectoryEntry deGroup = queryCollection[i].GetDirectoryEntry();
                            // Entries that lack objectGUID, name or GroupType are skipped.
                            var oResult = GetGroupsResult.GetGroupDetailsFromActiveDirectory(deGroup);
                            if (oResult != null)
                            {
                                groupDetails.Add(oResult);
                            }

                            groups.Add(deGroup);
                        }
                    }

                    if (iSizeLimit > 0 && queryCollection.Count > iSizeLimit)
                    {
                        result.moreAvailable = true;
                    }

                    result.groupDetails = groupDetails;
                    result.success = true;
                }
            }
            catch (LdapException e)
            {
                result.exception = e;
            }
            catch (Exception e)
            {
                result.exception = e;
            }



            return result;
        }

        /// <summary>
        /// Reads configurationNamingContext from the entry at server:port and searches that
        /// container for objects with any NETBIOSName, loading dnsroot and ncname. It keeps those
        /// whose first dnsroot equals sDomain by case-sensitive ordinal comparison. It returns null
        /// when an input is empty or setup fails.
        /// </summary>
        public static IEnumerable<SearchResult> DomainExists(string sServerIP, int iPort, string sUsername, string sPassword, string sDomain)
        {
            if (string.IsNullOrEmpty(sServerIP)
                || string.IsNullOrEmpty(sUsername)
                || string.IsNullOrEmpty(sPassword)
                || string.IsNullOrEmpty(sDomain))
            {
                return null;
            }
            try
            {
                DirectoryEntry entry = new DirectoryEntry("LDAP://" + sServerIP + ":" + iPort.ToString(), sUsername, sPassword);
                string sConfigurationNamingContext = (string)entry.Properties["configurationNamingContext"].Value;
                DirectorySearcher searcher = new DirectorySearcher(new DirectoryEntry("LDAP://" + sServerIP + ":" + iPort.ToString() + "/" + sConfigurationNamingContext, sUsername, sPassword))
                {
                    Filter = "(NETBIOSName=*)",
                };
                searcher.PropertiesToLoad.Add("dnsroot");
                searcher.PropertiesToLoad.Add("ncname");

                // The LINQ query is returned unevaluated. FindAll and the dnsroot comparison run
                // only when the caller enumerates it.
                return from SearchResult domainPartition in searcher.FindAll().Cast<SearchResult>()
                       where domainPartition.Properties["dnsroot"][0].ToString() == sDomain
                       select domainPartition;
            }
            catch(LdapException lDapEx)
            {
            }
            catch(Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// Tries an anonymous bind with automatic binding off and a 10-second timeout. It returns
        /// true only if Bind completes. Only LdapException is caught, so other exception types
        /// reach the caller.
        /// </summary>
        public static bool TestLDAPConnection(string sServerIP, int iPort)
        {
            bool bResult = false;
            LdapConnection ldapServer = new LdapConnection(new LdapDirectoryIdentifier(sServerIP + ":" + iPort.ToString()));
            TimeSpan opTimeOut = new TimeSpan(0, 0, 0, 10);
            try
            {
                ldapServer.AuthType = AuthType.Anonymous;
                ldapServer.AutoBind = false;
                ldapServer.Timeout = opTimeOut;
                ldapServer.Bind();
                bResult = true;
                /* Test connection succeeded */
                ldapServer.Dispose();
            }
            catch (LdapException e)
            {
                /* Test connection failed */
            }
            return bResult;
        }

        /// <summary>
        /// Compares the text before the first backslash of the Windows identity name with the
        /// machine name, using case-sensitive ordinal comparison. "MYPC\local" on machine MYPC
        /// gives false; "CORP\name" gives true.
        /// </summary>
        private static bool IsDomain(WindowsIdentity identity, string sMachineName)
        {
            if(identity.Name.Split('\\')[0] != sMachineName)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works on the Windows account running the process. A local account returns NOT_AD_USER
        /// early. Otherwise it collects UserPrincipal.Current's authorization groups, which include
        /// nested security groups, through the Principal overload, so every groupType stays 0. Any
        /// exception becomes CANNOT_FIND_USER, with the exception stored.
        /// </summary>
        public static GetGroupsByUserResult GetCurrentUserGroups(string host, int port)
        {
            GetGroupsByUserResult getGroupsResult = new GetGroupsByUserResult();

            List<DirectoryEntry> responseGroups = new List<DirectoryEntry>();
            try
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();

                if(identity != null)
                {
                    getGroupsResult.ident = JsonConvert.SerializeObject(identity);
                    getGroupsResult.identName = identity.Name;
                }
                string name = Environment.MachineName;
                getGroupsResult.machineName = name;

                if(identity != null && name != null)
                {
                    if (!IsDomain(identity, name))
                    {
                        getGroupsResult.result = GetGroupsByUserResult.Result.NOT_AD_USER;
                        return getGroupsResult;
                    }
                }

                UserPrincipal currentPrincipal = GetCurrentPrincipal();
                if (currentPrincipal != null)
                {
                    PrincipalSearchResult<Principal> principalResult = currentPrincipal.GetAuthorizationGroups();
                    List<GroupDetails> details = new List<GroupDetails>();

                    if (principalResult != null)
                    {
                        foreach (Principal principal in principalResult)
                        {
                            if (principal != null)
                            {
                                GroupDetails group = GetGroupDetailsFromActiveDirectory(principal);
                                if (group != null && group.GroupName != null && group.GUID != null)
                                {

                                    details.Add(group);
                                }
                            }
                        }
                    }
                    UserDetails userDetails = new UserDetails();
                    userDetails.givenName = currentPrincipal.GivenName;
                    userDetails.surName = currentPrincipal.Surname;
                    // GetUnderlyingObject yields a DirectoryEntry for directory-backed principals.
                    // The as-cast leaves null otherwise, and NativeGUID then stays null.
                    var objDirectoryEntry = (currentPrincipal.GetUnderlyingObject() as DirectoryEntry);
                    if (objDirectoryEntry != null)
                    {
                        userDetails.NativeGUID = objDirectoryEntry.NativeGuid;
                    }

                    getGroupsResult.userDetails = userDetails;
                    getGroupsResult.groupDetails = details;
                    getGroupsResult.userPrincipal = currentPrincipal;
                    getGroupsResult.result = GetGroupsByUserResult.Result.SUCCESS;
                }
                else
                {
                    getGroupsResult.result = GetGroupsByUserResult.Result.CANNOT_FIND_USER;
                }
            }


            catch (Exception e)
            {
                getGroupsResult.result = GetGroupsByUserResult.Result.CANNOT_FIND_USER;
                getGroupsResult.exception = e;
            }
            return getGroupsResult;
        }

        /// <summary>
        /// UserPrincipal.Current resolves the process account against its context. Exceptions from
        /// it reach the caller; GetCurrentUserGroups catches them.
        /// </summary>
        public static UserPrincipal GetCurrentPrincipal()
        {
            return UserPrincipal.Current;
            
        }
        /// <summary>
        /// Returns true only when the current principal resolves and has a UPN. Any exception gives
        /// false.
        /// </summary>
        public static bool CurrentPrincipalHasPrincipalName()
        {
            bool bReturn = false;
            try
            {
                bReturn = (UserPrincipal.Current.UserPrincipalName != null);
            }
            catch (Exception e)
            {
            }
            return bReturn;
        }
    }
}
