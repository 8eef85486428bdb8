using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.IrisCloud;
using CommonControls.Code.MainPlayer.MediaMatch.MediaMatchWeb;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.Applications
{
    /// <summary>
    /// The launch options of the player, as CommandLineArgumentsHelper.ParseCommandLineArgs fills
    /// them from the command line (or from an IrisPlayer://cmdlink/ protocol link). The same
    /// object travels through the instance pipe when a second start hands its options to the
    /// running player.
    /// </summary>
    public class CommandLineArgs
    {
        public string filepath;
        public AssetPackage assetPackage = new AssetPackage();

        public bool forceDemo;
        public bool forcePlay;
        // set once the forced play has been done, so it is not repeated
        public bool forcePlay_HANDLED;
        public bool closeFile;
        public bool QuitAfterStarted;
        public bool addToPlaylist;

        public int? sdiCardNo;
        public int? sdiChannel;
        public int? COMPort;

        public IrisCloudConfig irisCloudConfig;
        public MediaMatchForWebStartConfig mediaMatchForWebStartConfig;
        public IrisQCManagerWebAPI.Data.AssignedJob irisQCJob;

        public AnnotationProjectParams annotationParams;

        public List<QuameRoerFile> QCReportFiles = new List<QuameRoerFile>();
        public List<Import3rdPartyReportHelper.ImportReportParam> quameroReports = new List<Import3rdPartyReportHelper.ImportReportParam>();
        public List<Import3rdPartyReportHelper.ImportReportParam> obreroReports = new List<Import3rdPartyReportHelper.ImportReportParam>();
        public bool RequireSignIn;

        public AXPlayerWrapper.PlaylistMode? playlistMode;
        public AudioRoutingMappings audioRoutingMappings;

        public int? instanceSyncHostPortNo;
        public int? instanceSyncConnectPortNo;

        public string loadDockingLayoutName;
        public int? groupID;
        public string groupName;
        public int? projectID;
        public string userLoginEmail;
        public string userLoginPassword;

        // whether the option was given; when not, ApplyStateSettingsWhenNeeded takes it from the settings
        public bool enableEmbeddedAudioParamExist;
        public bool enableEmbeddedSubtitleParamExist;
        public bool enableSubtitlePreProcessingParamExist;
        public bool enableSubtitlePreProcessingForVideoSourceFileExist;
        public bool enableSubtitlesDeepScanParamExist;

        /// <summary>a video was given (a plain file path or /video)</summary>
        public bool NeedToOpenVideo()
        {
            return !assetPackage.videos.IsNullOrEmpty();
        }

        /// <summary>/imagesequencefolder found an image sequence</summary>
        public bool NeedToOpenImageSequence()
        {
            return assetPackage.isImageSequence;
        }

        /// <summary>
        /// /audiorouting, /mute and /unmute: channel numbers are kept zero-based.
        /// </summary>
        public class AudioRoutingMappings
        {
            public bool clearMappingFirst;
            public List<Route> routes;
            public MuteChannels muteChannels;
            public MuteChannels unmuteChannels;

            public class Route
            {
                public int outputChannelNo;
                public List<int> inputChannelNo = new List<int>();
            }

            public class MuteChannels
            {
                public bool applyAll;
                public List<int> channels = new List<int>();
            }
        }

        /// <summary>
        /// The link sent in project invitations and shared links
        /// (IrisPlayer://annotation/?login=...&amp;workspaceid=...): ToUrl writes it and Parse
        /// reads it back from /protocol or from the Open Link dialog.
        /// </summary>
        public class AnnotationProjectParams
        {
            private const string LINK_PREFIX = "IrisPlayer://annotation/";

            public string loginToBeActivated;
            public int? workspaceID;
            public int? projectID;
            public int? frameNo;
            public bool useCloudService;
            public DatabaseConnection databaseConnection;

            public class DatabaseConnection
            {
                public string ipAddress;
                public int portNo;
                public string username;
                public string password;
            }

            public string ToUrl()
            {
                var query = HttpUtility.ParseQueryString(string.Empty);
                if (loginToBeActivated != null) query["login"] = loginToBeActivated;
                if (workspaceID.HasValue) query["workspaceid"] = workspaceID.Value.ToString();
                if (projectID.HasValue) query["projectid"] = projectID.Value.ToString();
                if (frameNo.HasValue) query["frameno"] = frameNo.Value.ToString();
                if (useCloudService) query["cloud"] = "1";
                if (databaseConnection != null)
                {
                    if (databaseConnection.ipAddress != null) query["dbaddress"] = databaseConnection.ipAddress;
                    if (!useCloudService)
                    {
                        query["dbport"] = databaseConnection.portNo.ToString();
                        if (databaseConnection.username != null) query["dbuser"] = databaseConnection.username;
                        if (databaseConnection.password != null) query["dbpassword"] = databaseConnection.password;
                    }
                }
                return LINK_PREFIX + "?" + query.ToString();
            }

            /// <summary>
            /// Returns null when the text is not an annotation link; a link whose numbers do not
            /// parse throws a FormatException.
            /// </summary>
            public static AnnotationProjectParams Parse(string link)
            {
                if (link == null) return null;
                link = link.Trim();
                if (!link.StartsWith(LINK_PREFIX, StringComparison.OrdinalIgnoreCase)) return null;

                string queryText = link.Substring(LINK_PREFIX.Length).TrimStart('?');
                NameValueCollection query = HttpUtility.ParseQueryString(queryText);

                var result = new AnnotationProjectParams();
                result.loginToBeActivated = query["login"];
                result.workspaceID = ParseNumber(query["workspaceid"]);
                result.projectID = ParseNumber(query["projectid"]);
                result.frameNo = ParseNumber(query["frameno"]);
                result.useCloudService = query["cloud"] == "1";
                if (query["dbaddress"] != null)
                {
                    result.databaseConnection = new DatabaseConnection()
                    {
                        ipAddress = query["dbaddress"],
                        portNo = ParseNumber(query["dbport"]) ?? 0,
                        username = query["dbuser"],
                        password = query["dbpassword"],
                    };
                }
                return result;
            }

            private static int? ParseNumber(string value)
            {
                if (value.IsNullOrEmpty()) return null;
                return int.Parse(value);
            }
        }
    }
}
