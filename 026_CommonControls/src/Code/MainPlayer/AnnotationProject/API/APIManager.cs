/*
 * Builds the base URL the player's API client talks to, and keeps the notification service's
 * availability in step with the annotation manager's login state. The constructor subscribes to
 * the manager's PropertyChanged; each IsLogin change either asks the server whether notifications
 * are available or clears the flag and runs the logout handler. FetchAPIServerConfig prefers an
 * endpoint taken from application settings. For cloud login, or when that setting is blank, it
 * builds the URL from a server config stored in the database. Either way it writes the URL and its
 * source onto the API object of the AXPlayerController singleton.
 */
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.AnnotationProject.API
{
    public class APIManager : IXVELIO.Object.ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// Manager whose IsLogin changes drive the notification flag, and whose db supplies the
        /// stored server config.
        /// </summary>
        private AnnotationProjectManager apm;
        public Notification notification {
            get => _notification;
            set {
                if (object.Equals(_notification, value))
                    return;
                _notification = value;
                OnPropertyChanged(nameof(notification));
            }
        }
        private Notification _notification;
        public APIManager(AnnotationProjectManager in_apm)
            : base()
        {
            apm = in_apm;
            // Removing before adding means this handler is attached at most once to the manager.
            apm.PropertyChanged -= this.Apm_PropertyChanged;
            apm.PropertyChanged += this.Apm_PropertyChanged;

            // Set at construction so the login handler can always write isAvailable without a null
            // check.
            notification = new Notification();
        }

        /// <summary>
        /// On login this awaits a server check and sets isAvailable from the reply. On logout it
        /// clears the flag and lets the API object run its logout handling. Other property names
        /// are ignored.
        /// </summary>
        private async void Apm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName ?? "")
            {
                case nameof(AnnotationProjectManager.IsLogin):
                    {
                        var racp = MainPlayer.Data.AXPlayerController.Instance();
                        if (apm.IsLogin)
                        {
                            var chk = await racp.api.Notification.IsAvailable();
                            // The null-conditional makes a missing APIResponse compare as null, so
                            // isAvailable becomes false rather than throwing.
                            notification.isAvailable = chk.APIResponse?.Status == CommonControls.Code.API.Data.APIResponse.eStatus.SUCCESS;
                        }
                        else
                        {
                            notification.isAvailable = false;
                            racp.api.LogoutHandleAction();
                        }
                        break;
                    }
            }
        }

        public class Notification : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            public bool isAvailable {
                get => _isAvailable;
                set {
                    if (_isAvailable == value)
                        return;
                    _isAvailable = value;
                    OnPropertyChanged(nameof(isAvailable));
                }
            }
            private bool _isAvailable = false;
        }
        private IrisDB.API.APIServerConfig GetAPIServerConfig()
        {
            return GetAPIServerConfig(apm.db);
        }

        /// <summary>
        /// Returns the shared default config when there is no database or no stored config. Callers
        /// then get the same static instance, not a copy.
        /// </summary>
        public static IrisDB.API.APIServerConfig GetAPIServerConfig(MainPlayer.Database.cPostGresDatabase db)
        {
            if (db is null)
                return apiServerConfigDefault;
            var cur = db.APIServer_GetAPIServerConfig();
            if (cur is object)
                return cur;
            return apiServerConfigDefault;
        }

        /// <summary>
        /// No host, port 8021, SSL on. With a null Host, FetchAPIServerConfig substitutes the
        /// database connection IP.
        /// </summary>
        static IrisDB.API.APIServerConfig apiServerConfigDefault = new IrisDB.API.APIServerConfig() {
            Host = null,
            Port = 8021,
            SSL = true
        };
        /// <summary>
        /// Returns null when no URL is configured. Otherwise it trims whitespace and trailing slash
        /// or backslash, so that appending "/api" does not produce a doubled separator.
        /// </summary>
        public string EndpointBaseFromAppSettings()
        {
            var irisAdminServerSetting = ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data.annotations.irisAdminServerSetting;
            var EndpointBase = irisAdminServerSetting.EndpointBaseUrl;
            if (EndpointBase is object)
            {
                EndpointBase = EndpointBase.Trim();
                EndpointBase = EndpointBase.TrimEnd("/");
                EndpointBase = EndpointBase.TrimEnd(@"\");
            }
            return EndpointBase;
        }
        /// <summary>
        /// Fetch APIServerConfig to use for API server from the base server.
        /// The settings will be saved in the AXPlayerController again.
        /// </summary>
        public void FetchAPIServerConfig()
        {
            var racp = MainPlayer.Data.AXPlayerController.Instance();
            // Cloud login skips the app-settings URL entirely and always uses the database config.
            if (!ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data.login.CloudLogIn)
            {
                var EndpointBase = EndpointBaseFromAppSettings();
                // A null or empty configured URL falls through to the database route below.
                if (!EndpointBase.IsNullOrEmpty())
                {
                    racp.api.EndpointBase = EndpointBase + "/api";
                    racp.api.ServerConfigSource = CommonControls.Code.API.API.APIServerConfigSource.FromAppSettings;
                    return;
                }
                // else we will use the database approach
            }

            var apiServerConfig = GetAPIServerConfig();
            // Only an explicit false turns SSL off; any other value keeps https.
            var useSSL = true;
            if (apiServerConfig.SSL == false)
                useSSL = false;

            var EndpointHost = apiServerConfig.Host;
            // Without a stored host, the IP from the database connection settings is used as the
            // API host.
            if (EndpointHost.IsNullOrEmpty())
            {
                string databaseIP = "", databasePort = "", databaseUsername = "", databasePassword = "";
                MainPlayer.Database.cPostGresDatabase.GetDBConnection(ref databaseIP, ref databasePort, ref databaseUsername, ref databasePassword);
                EndpointHost = databaseIP;
            }
            EndpointHost = EndpointHost.TrimEnd("/");
            EndpointHost = EndpointHost.TrimEnd(@"\");

            // Precedence is CustomPort if set, then Port, then 8021. For example, Port 8021 with
            // CustomPort 9000 gives 9000.
            int? EndpointPort = apiServerConfig.Port;
            if (apiServerConfig.CustomPort is object)
            {
                EndpointPort = apiServerConfig.CustomPort;
            }
            if (EndpointPort is null)
                EndpointPort = 8021;

            racp.api.EndpointBase = (useSSL ? "https" : "http") + "://" + EndpointHost + ":" + EndpointPort + "/api";
            racp.api.ServerConfigSource = CommonControls.Code.API.API.APIServerConfigSource.DatabaseConnectionSettings;
        }
    }
}
