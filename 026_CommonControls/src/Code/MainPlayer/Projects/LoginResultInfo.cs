/*
 * Carries a login attempt's outcome as settable properties: the user, the result code, and
 * optional license and failure details.
 */
using static CommonControls.Code.MainPlayer.Data.Annotations;
using System;

namespace CommonControls.Code.MainPlayer.Projects
{
    public class LoginResultInfo
    {
        public Data.IrisUser user { get; set; }
        public ELOGINRESULT loginResult { get; set; }
        /// <summary>
        /// Stays null unless a caller assigns it.
        /// </summary>
        public int? licenseDaysTillExpiry { get; set; }
        public DateTime? lastFailedLoginTime { get; set; }
    }
}
