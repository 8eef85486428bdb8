/*
 * Connects to and disconnects from a network share with explicit credentials through the Win32
 * NetUseAdd and NetUseDel calls. Login stores the path and credentials in fields, optionally
 * removes an earlier connection to that path, and then adds a new one. NetUseDelete reuses the
 * stored path. Each call records its Win32 result in LastError, so a caller checks the returned
 * bool and then reads LastError for the reason.
 */
using System.Runtime.InteropServices;

namespace IXVELIO.Network
{
    /// <summary>
    /// The constructor that takes arguments logs in at once but discards the result, so callers
    /// must read LastError to learn whether it succeeded.
    /// </summary>
    public class UNCAccess { 

        /// <summary>
        /// extern function to add connection
        /// NetUseAdd(string UncServerName, uint Level, ref USE_INFO_2 Buf, out uint ParmError)
        /// </summary>
        [DllImport("NetApi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern uint NetUseAdd(
            string UncServerName,
            uint Level,
            ref USE_INFO_2 Buf,
            out uint ParmError);

        /// <summary>
        /// extern function to remove connection 
        /// NetUseDel(string UncServerName, string UseName, uint ForceCond)
        /// </summary>
        [DllImport("NetApi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern uint NetUseDel(
            string UncServerName,
            string UseName,
            uint ForceCond);

        #region Private variables

        /// <summary>
        /// The path stays stored after Login so that NetUseDelete can remove the same connection.
        /// </summary>
        string sUNCPath;
        string sUser;
        string sPassword;
        string sDomain;
        /// <summary>
        /// Holds the return code of the most recent NetUseAdd or NetUseDel call, or the Win32 error
        /// when the call itself throws.
        /// </summary>
        int iLastError;

        #endregion //Private variables

        #region Constructors

        /// <summary>
        /// Creates an instance with no connection; Login must be called before NetUseDelete has a
        /// path to remove.
        /// </summary>
        public UNCAccess() { }

        public UNCAccess(string UNCPath, string User, string Domain, string Password) {
            Login(UNCPath, User, Domain, Password);
        }

        #endregion //Constructors

        #region Properties

        /// <summary>
        /// return last error code
        ///    ERROR_SESSION_CREDENTIAL_CONFLICT = 1219
        /// </summary>
        public int LastError { get { return iLastError; } }

        #endregion //Properties

        #region Public functions
        /// <summary>
        /// connect to UNC share path
        /// </summary>
        /// <param name="UNCPath">UNC share path</param>
        /// <param name="User">username</param>
        /// <param name="Domain">domain</param>
        /// <param name="Password">password</param>
        /// <returns>true on success</returns>
        public bool Login(string UNCPath, string User, string Domain, string Password, bool deletePreviousFirst = false) {
            // The fields are assigned before the optional delete, so NetUseDelete removes any
            // connection to the new path, not an earlier one.
            sUNCPath = UNCPath;
            sUser = User;
            sPassword = Password;
            sDomain = Domain;

            if(deletePreviousFirst)
                NetUseDelete();

            // With deletePreviousFirst, the result of the delete is ignored, but LastError is then
            // overwritten by the add.
            return NetUseWithCredentials();
        }

        /// <summary>
        /// NetUseAdd returns this code when a connection to the same server already exists under
        /// other credentials; it is counted as success.
        /// </summary>
        private const int ERROR_SESSION_CREDENTIAL_CONFLICT = 1219;

        /// <summary>
        /// An extended version UNCAccessWithCredentials
        /// </summary>
        /// <returns>true on success</returns>
        private bool NetUseWithCredentials() {
            // Fills a USE_INFO_2 record and calls NetUseAdd at information level 2 on the local
            // machine, since the server name is null.
            try {
                uint returncode;

                // ui2_local stays null, so the share is connected without a drive letter.
                USE_INFO_2 useinfo = new USE_INFO_2();

                useinfo.ui2_remote = sUNCPath;
                useinfo.ui2_username = sUser;
                useinfo.ui2_domainname = sDomain;
                useinfo.ui2_password = sPassword;
                // Assignment type 0 requests a disk-device connection.
                useinfo.ui2_asg_type = 0;
                useinfo.ui2_usecount = 1;

                uint paramErrorIndex;

                returncode = NetUseAdd(null, 2, ref useinfo, out paramErrorIndex);

                iLastError = (int)returncode;

                // Success means code 0, or 1219 when the server is already connected under
                // different credentials.
                return returncode == 0 || returncode == ERROR_SESSION_CREDENTIAL_CONFLICT;
            }
            catch {
                // An exception from the P/Invoke itself lands here, and the last Win32 error is
                // recorded instead of a return code.
                iLastError = Marshal.GetLastWin32Error();
                return false;
            }
        }


        /// <summary>
        /// Disconnect the share path if exists
        /// </summary>
        /// <returns></returns>
        public bool NetUseDelete() {
            try {
                // Force level 2 removes the connection even with open files or devices. A null
                // stored path, as before any Login, is passed straight through.
                uint returncode = NetUseDel(null, sUNCPath, 2);

                iLastError = (int)returncode;

                // Only code 0 counts as success here; unlike the add, 1219 does not.
                return returncode == 0;
            }
            catch {
                iLastError = Marshal.GetLastWin32Error();
                return false;
            }
        }

        #endregion //Public functions

        #region USE_INFO_2 STRUCT
        /// <summary>
        /// The sequential Unicode layout must match the native USE_INFO_2 record field for field,
        /// so the order of these fields must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct USE_INFO_2 {
            internal string ui2_local;
            internal string ui2_remote;
            internal string ui2_password;
            /// <summary>
            /// Status and refcount are output fields in the native record and are left at zero
            /// here.
            /// </summary>
            internal uint ui2_status;
            internal uint ui2_asg_type;
            internal uint ui2_refcount;
            internal uint ui2_usecount;
            internal string ui2_username;
            internal string ui2_domainname;
        }
        #endregion //USE_INFO_2 STRUCT
    }
}
