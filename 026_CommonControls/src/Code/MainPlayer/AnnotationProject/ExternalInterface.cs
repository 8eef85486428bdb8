/*
 * Builds invitation letters, shared-link letters and mailto strings for annotation workspaces and
 * projects. Each public method first needs a non-null info object and a logged-in user from the
 * player controller's annotations, and returns null if either is missing. The letter builders read
 * the PostgreSQL connection settings and pack them, with the workspace, project and frame, into an
 * AnnotationProjectParams. ToUrl turns that into a link, which is placed into a localized template
 * through FormatWith. In HTML mode, links become anchors, text from the inputs is HTML-encoded,
 * and the letter is wrapped in a page whose newlines become line breaks.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using static CommonControls.Code.MainPlayer.Applications.CommandLineArgs;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;
using System;

namespace CommonControls.Code.MainPlayer.AnnotationProject
{
    public static class ExternalInterface
    {
        /// <summary>
        /// Describes what a link points at. frameNo is optional; it goes into the link parameters
        /// unchanged, while GetSharedLink shows it one-based in the letter text.
        /// </summary>
        public class SharedLinkInformation
        {
            public int? frameNo { get; set; }
            public WorkspaceDetails workspaceDetails { get; set; }
            public PersonalProjectDetails projectDetails { get; set; }
        }

        /// <summary>
        /// Adds the recipient. The plain address becomes the login to activate in the link, and the
        /// name-formatted form is used in the letter and mailto text.
        /// </summary>
        public class InvitationInformation : SharedLinkInformation
        {
            public string receiverEmail { get; set; }
            public string receiverName { get; set; }
            /// <summary>
            /// Computed again on every read from the two properties above, so it always matches
            /// their current values.
            /// </summary>
            public string receiverEmailWithName { get { return IXVELIO.Util.Email.GetEmailFormat(receiverEmail, receiverName); } }
        }

        public static string GetInvitationLetterHTML(InvitationInformation invitationInfo)
        {
            return GetInvitationLetter(invitationInfo, true);
        }

        /// <summary>
        /// Uses the workspace template when workspaceDetails is set, even if projectDetails is also
        /// set. Otherwise it uses the project template, even when projectDetails is null; in that
        /// case projectName stays empty and projectID stays null.
        /// </summary>
        public static string GetInvitationLetter(InvitationInformation invitationInfo, bool inHTML = false)
        {
            if (invitationInfo == null) return null;

            var annotations = AXPlayerController.Instance().annotations;
            var loggedInUser = annotations.loggedInUser;
            if (loggedInUser == null) return null;

            var appSetting = AppSettingsManager.Instance.data;

            // The bare address goes into the link parameters, and the name-formatted version goes
            // into the visible letter text.
            string receiverEmail = invitationInfo.receiverEmail;
            var receiverEmailWithName = invitationInfo.receiverEmailWithName;
            var senderEmail = loggedInUser.GetEmailFormat();
            var frameNo = invitationInfo.frameNo;
            int? workspaceID = null;
            int? projectID = null;

            string workspaceName = "";
            if (invitationInfo.workspaceDetails != null)
            {
                workspaceID = invitationInfo.workspaceDetails.WorkspaceID;
                workspaceName = invitationInfo.workspaceDetails.Name;
            }

            string projectName = "";
            if (invitationInfo.projectDetails != null)
            {
                projectID = invitationInfo.projectDetails.ProjectID;
                projectName = invitationInfo.projectDetails.ProjectName;
            }

            string appDownloadLink = "http://support.dorsadex.tv";
            string dbServerAddress = null;
            string dbPortAsString = null;
            string dbUsername = null;
            string dbPassword = null;
            bool useCloudService = false;
            // Fills all five locals by ref. The defaults above only remain if the call leaves them
            // untouched.
            Database.cPostGresDatabase.GetDBConnection(ref dbServerAddress, ref dbPortAsString, ref dbUsername, ref dbPassword, ref useCloudService);
            AnnotationProjectParams.DatabaseConnection dbConnectionParams = new AnnotationProjectParams.DatabaseConnection();
            dbConnectionParams.ipAddress = dbServerAddress;
            // For the cloud service only the address is copied, and port, username and password
            // keep the DatabaseConnection defaults. Otherwise all four values travel inside the
            // generated link.
            if (useCloudService == false)
            {
                // Convert.ToInt32 gives 0 for a null string and throws FormatException for text
                // that is not a number.
                dbConnectionParams.portNo = Convert.ToInt32(dbPortAsString);
                dbConnectionParams.username = dbUsername;
                dbConnectionParams.password = dbPassword;
            }
            AnnotationProjectParams paramsToSend = new AnnotationProjectParams
            {
                loginToBeActivated = receiverEmail,
                workspaceID = workspaceID,
                projectID = projectID,
                useCloudService = useCloudService,
                databaseConnection = dbConnectionParams,
                frameNo = frameNo,
            };
            var specialLink = paramsToSend.ToUrl();

            // The anchors are built before the other fields are encoded, so the anchor markup
            // itself is kept. The four text fields are encoded so that characters such as < and &
            // in names or addresses display as text.
            if (inHTML)
            {
                appDownloadLink = "<a href=\"" + appDownloadLink + "\">" + appDownloadLink + "</a>";
                specialLink = "<a href=\"" + specialLink + "\">" + specialLink + "</a>";

                receiverEmailWithName = System.Net.WebUtility.HtmlEncode(receiverEmailWithName);
                workspaceName = System.Net.WebUtility.HtmlEncode(workspaceName);
                projectName = System.Net.WebUtility.HtmlEncode(projectName);
                senderEmail = System.Net.WebUtility.HtmlEncode(senderEmail);
            }

            string letter = "";
            if (invitationInfo.workspaceDetails != null)
            {
                letter = resources.Strings.Annotations_InvitationToWorkspaceLetterTemplate.FormatWith(new
                {
                    receiverEmail = receiverEmailWithName,
                    senderEmail = senderEmail,
                    workspaceName = workspaceName,
                    accessLink = appDownloadLink,
                    loginLink = specialLink,
                    supportEmail = Config.SupportEmailAddress,
                    CompanyName = Config.CompanyFullName,
                });
            }
            else
            {
                letter = resources.Strings.Annotations_InvitationToProjectLetterTemplate.FormatWith(new
                {
                    receiverEmail = receiverEmailWithName,
                    senderEmail = senderEmail,
                    projectName = projectName,
                    accessLink = appDownloadLink,
                    loginLink = specialLink,
                    supportEmail = Config.SupportEmailAddress,
                    CompanyName = Config.CompanyFullName,
                });
            }

            if (inHTML)
            {
                // Only exact Environment.NewLine sequences become <br/>; a lone line feed from a
                // template stays as it is. The right-click context menu is also suppressed in the
                // rendered page.
                letter = "<html><body oncontextmenu=\"return false;\"><div style=\"word-wrap:break-word;\">" + letter.Replace(Environment.NewLine, "<br/>") + "</div></body></html>";
            }

            return letter;
        }

        /// <summary>
        /// Produces a mailto with a recipient and a subject only. The subject template receives
        /// just senderEmail. The recipient and subject are added without URL escaping.
        /// </summary>
        public static string GetInvitationMailTo(InvitationInformation invitationInfo)
        {
            if (invitationInfo == null) return null;

            var annotations = AXPlayerController.Instance().annotations;
            var loggedInUser = annotations.loggedInUser;
            if (loggedInUser == null) return null;

            string receiverEmail = invitationInfo.receiverEmailWithName;
            var senderEmail = loggedInUser.GetEmailFormat();

            var isWorkspace = invitationInfo.workspaceDetails != null;

            string temp = "";
            if (isWorkspace)
            {
                temp = resources.Strings.Annotations_InvitationToWorkspaceMailSubjectTemplate;
            }
            else
            {
                temp = resources.Strings.Annotations_InvitationToProjectMailSubjectTemplate;
            }

            // Member access binds tighter than +, so FormatWith applies only to the subject
            // template, not to the whole concatenated string.
            return "mailto:" + receiverEmail + "?subject=" + temp
                .FormatWith(new { senderEmail = senderEmail });
        }

        /// <summary>
        /// Always produces HTML, because inHTML is fixed to true. projectDetails is dereferenced
        /// without a check, so it must be non-null; otherwise a NullReferenceException is thrown.
        /// </summary>
        public static string GetSharedLink(SharedLinkInformation sharedLinkInfo)
        {
            bool inHTML = true;

            if (sharedLinkInfo == null) return null;

            var annotations = AXPlayerController.Instance().annotations;
            var loggedInUser = annotations.loggedInUser;
            if (loggedInUser == null) return null;

            var appSetting = AppSettingsManager.Instance.data;

            var senderEmail = loggedInUser.GetEmailFormat();
            var frameNo = sharedLinkInfo.frameNo;
            int projectID = sharedLinkInfo.projectDetails.ProjectID;
            string projectName = sharedLinkInfo.projectDetails.ProjectName;
            // Converts to a one-based display number. For example, frameNo 0 is shown as frame 1,
            // while the link keeps 0; null stays null.
            var uiFrameNo = frameNo == null ? (int?)null : frameNo.Value + 1;

            string dbServerAddress = null;
            string dbPortAsString = null;
            string dbUsername = null;
            string dbPassword = null;
            bool useCloudService = false;
            Database.cPostGresDatabase.GetDBConnection(ref dbServerAddress, ref dbPortAsString, ref dbUsername, ref dbPassword, ref useCloudService);
            AnnotationProjectParams.DatabaseConnection dbConnectionParams = new AnnotationProjectParams.DatabaseConnection();
            dbConnectionParams.ipAddress = dbServerAddress;
            if (useCloudService == false)
            {
                dbConnectionParams.portNo = Convert.ToInt32(dbPortAsString);
                dbConnectionParams.username = dbUsername;
                dbConnectionParams.password = dbPassword;
            }
            // Unlike an invitation, this link has no login to activate and no workspace ID, only
            // the project, frame and database settings.
            AnnotationProjectParams paramsToSend = new AnnotationProjectParams
            {
                projectID = projectID,
                useCloudService = useCloudService,
                databaseConnection = dbConnectionParams,
                frameNo = frameNo,
            };
            var specialLink = paramsToSend.ToUrl();

            if (inHTML)
            {
                specialLink = "<a href=\"" + specialLink + "\">" + specialLink + "</a>";

                senderEmail = System.Net.WebUtility.HtmlEncode(senderEmail);
            }

            string letter = resources.Strings.Annotations_SharedLinkLetterTemplate.FormatWith(new
            {
                senderEmail = senderEmail,
                projectName = projectName,
                frameNo = uiFrameNo,
                loginLink = specialLink,
                supportEmail = Config.SupportEmailAddress,
                CompanyName = Config.CompanyFullName,
            });

            if (inHTML)
            {
                letter = "<html><body oncontextmenu=\"return false;\"><div style=\"word-wrap:break-word;\">" + letter.Replace(Environment.NewLine, "<br/>") + "</div></body></html>";
            }

            return letter;
        }

        /// <summary>
        /// Returns a mailto with an empty recipient, so the mail client asks for the address. Only
        /// the subject is filled, from the shared-link template and the sender's formatted email.
        /// </summary>
        public static string GetSharedLinkMailTo(SharedLinkInformation sharedLinkInfo)
        {
            if (sharedLinkInfo == null) return null;

            var annotations = AXPlayerController.Instance().annotations;
            var loggedInUser = annotations.loggedInUser;
            if (loggedInUser == null) return null;

            var senderEmail = loggedInUser.GetEmailFormat();

            return "mailto:" + "" + "?subject=" + resources.Strings.Annotations_SharedLinkMailSubjectTemplate
                .FormatWith(new { senderEmail = senderEmail });
        }
    }
}
