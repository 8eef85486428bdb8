/*
 * Holds the client settings for a remote HTTP API: the endpoint base address, a bearer access
 * token and where server settings come from. Each setting raises a change notification only when
 * it is set to a different value. The constructor creates one controller per API area and hands
 * each the same API instance, so all of them share this object. A request that needs
 * authentication goes through PrepareRequestRequiredAuthentication, which adds a bearer header
 * while a token is held. LogoutHandleAction clears the token, so later requests go out without
 * that header.
 */
using System;
using System.Net;
using System.ComponentModel;

using IXVELIO.Object;
using IXVELIO.DataTypeHandle;
using System.Web;

using CommonControls.Code.API.Controllers;

namespace CommonControls.Code.API
{
	public class API : ObjectWithApplyDefaultValue
	{
		/// <summary>
		/// No default value is declared for ServerConfigSource, so until it is assigned it reads
		/// DatabaseConnectionSettings, the enum's zero member.
		/// </summary>
		public enum APIServerConfigSource
		{
			DatabaseConnectionSettings,
			FromAppSettings,
		}

		public const string EndpointBasePrefix = "api";
		private string _EndpointBase;
		[DefaultValue("https://localhost:8021/api")]
		public string EndpointBase
		{
			get
			{
				return _EndpointBase;
			}
			set
			{
				// The comparison is ordinal, so a value that differs only in letter case still
				// counts as a change and raises the notification. Assigning the identical string
				// raises nothing.
				if (string.Equals(_EndpointBase, value, StringComparison.Ordinal))
					return;
				_EndpointBase = value;
				OnPropertyChanged("EndpointBase");
			}
		}

		private string _AccessToken;
		public string AccessToken
		{
			get
			{
				return _AccessToken;
			}
			set
			{
				// Null and empty are treated as different values here, so switching between them
				// notifies, even though PrepareRequestRequiredAuthentication treats both as having
				// no token.
				if (string.Equals(_AccessToken, value, StringComparison.Ordinal))
					return;
				_AccessToken = value;
				OnPropertyChanged("AccessToken");
			}
		}

		private APIServerConfigSource _ServerConfigSource;
		public APIServerConfigSource ServerConfigSource
		{
			get
			{
				return _ServerConfigSource;
			}
			set
			{
				if (_ServerConfigSource == value)
					return;
				_ServerConfigSource = value;
				OnPropertyChanged("ServerConfigSource");
			}
		}

		private AuthenticationController _Authentication;
		public AuthenticationController Authentication
		{
			get
			{
				return _Authentication;
			}
			set
			{
				// object.Equals falls back to reference equality unless the controller type
				// overrides Equals, so only assigning a different instance raises a notification.
				if (object.Equals(_Authentication, value))
					return;
				_Authentication = value;
				OnPropertyChanged("Authentication");
			}
		}

		private LogController _Log;
		public LogController Log
		{
			get
			{
				return _Log;
			}
			set
			{
				if (object.Equals(_Log, value))
					return;
				_Log = value;
				OnPropertyChanged("Log");
			}
		}

		private SystemUtilsController _SystemUtils;
		public SystemUtilsController SystemUtils
		{
			get
			{
				return _SystemUtils;
			}
			set
			{
				if (object.Equals(_SystemUtils, value))
					return;
				_SystemUtils = value;
				OnPropertyChanged("SystemUtils");
			}
		}

		private NotificationController _Notification;
		public NotificationController Notification
		{
			get
			{
				return _Notification;
			}
			set
			{
				if (object.Equals(_Notification, value))
					return;
				_Notification = value;
				OnPropertyChanged("Notification");
			}
		}

        private LicenseController _License;
        public LicenseController License
        {
            get
            {
                return _License;
            }
            set
            {
                if (object.Equals(_License, value))
                    return;
                _License = value;
                OnPropertyChanged("License");
            }
        }

		private ProjectController _Project;
		public ProjectController Project
		{
			get
			{
				return _Project;
			}
			set
			{
				if (object.Equals(_Project, value))
					return;
				_Project = value;
				OnPropertyChanged("Project");
			}
		}

		private QcReportConfigsController _QcReportConfigs;
		public QcReportConfigsController QcReportConfigs
		{
			get
			{
				return _QcReportConfigs;
			}
			set
			{
				if (object.Equals(_QcReportConfigs, value))
					return;
				_QcReportConfigs = value;
				OnPropertyChanged("QcReportConfigs");
			}
		}

		private QcResultFormController _QcResultForm;
		public QcResultFormController QcResultForm
		{
			get
			{
				return _QcResultForm;
			}
			set
			{
				if (object.Equals(_QcResultForm, value))
					return;
				_QcResultForm = value;
				OnPropertyChanged("QcResultForm");
			}
		}

		private QcResultStatusListController _QcResultStatusList;
		public QcResultStatusListController QcResultStatusList
		{
			get
			{
				return _QcResultStatusList;
			}
			set
			{
				if (object.Equals(_QcResultStatusList, value))
					return;
				_QcResultStatusList = value;
				OnPropertyChanged("QcResultStatusList");
			}
		}

		private MetadataTemplatesController _MetadataTemplates;
		public MetadataTemplatesController MetadataTemplates
		{
			get
			{
				return _MetadataTemplates;
			}
			set
			{
				if (object.Equals(_MetadataTemplates, value))
					return;
				_MetadataTemplates = value;
				OnPropertyChanged("MetadataTemplates");
			}
		}

		/// <summary>
		/// Each controller receives a reference to this instance rather than copies of its
		/// settings, so later changes to EndpointBase or AccessToken are visible through that
		/// reference.
		/// </summary>
		public API()
		{
			Authentication = new AuthenticationController(this);
			Log = new LogController(this);
			SystemUtils = new SystemUtilsController(this);
			Notification = new NotificationController(this);
            License = new LicenseController(this);
			Project = new ProjectController(this);
			QcReportConfigs = new QcReportConfigsController(this);
			QcResultForm = new QcResultFormController(this);
			QcResultStatusList = new QcResultStatusListController(this);
			MetadataTemplates = new MetadataTemplatesController(this);
        }
		/// <summary>
		/// Adds "Authorization: Bearer &lt;token&gt;" only while AccessToken is neither null nor
		/// empty. With no token, the request is left untouched.
		/// </summary>
		public void PrepareRequestRequiredAuthentication(HttpWebRequest request)
		{
			if (!AccessToken.IsNullOrEmpty())
				request.Headers.Add("Authorization", "Bearer " + AccessToken);
		}

		/// <summary>
		/// Logging out only drops the token; the controllers and the endpoint remain in place on
		/// the same object.
		/// </summary>
		public void LogoutHandleAction()
		{
			AccessToken = null;
		}

		/// <summary>
		/// Converts to UTC first, so local and UTC values for the same instant give the same text,
		/// and a value of unspecified kind is treated as local. The output keeps whole seconds,
		/// drops fractions, puts a literal T between date and time and ends with a literal Z.
		/// </summary>
		public string GetDateTimeString(DateTime dateTime)
		{
			return dateTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
		}
	}
}
