/*
 * Describes a sign-in outcome for the web client: a success flag with error text, an optional
 * return code, directory groups, the user, a docking layout string and license details.
 */
using System.Collections.Generic;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
    public class SignInResult
    {
        public bool success;
        public string errMsg;

        public ELOGINRESULT? returnCode;
        public List<ADGroup> adGroups;
        public UserData user;

        public string browserClientDockingLayout;

        public LicenseInfo licenseInfo;

        public class ADGroup
        {
            public int id;
            public string name;
        }

        public class LicenseInfo
        {
            public AnnotationProjectManager.LicenseStatus licenseStatus;
            /// <summary>
            /// Starts as true, so the notice is flagged unless this is turned off.
            /// </summary>
            public bool showLicenseExpireOrIsAboutToExpireNotice = true;
        }
    }
}
