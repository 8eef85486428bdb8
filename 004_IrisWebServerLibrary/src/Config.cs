/*
 * Holds the web server's settings for the Nginx and PHP FastCGI binaries under baseDir, saves and
 * loads them as JSON, and rewrites the Nginx conf file to match them. Every conf edit follows one
 * pattern: read the file, find a marker-delimited section with a regex, rebuild it from the
 * match's prefix and suffix groups around a new value, and write the file back only if the text
 * changed. Nginx and Php keep a reference to their owning Configurations and derive all their
 * paths from its baseDir. Some updates also read database credentials, write the Nginx SSL port
 * into the database or load API settings from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;

using Newtonsoft.Json;

using IrisDB;
using IrisDB.API;
using IrisWebServerLibrary.Database;

using CommonClass;

using IXVELIO.IO;
using IXVELIO.Util;
using IXVELIO.Object;
using IXVELIO.Serialization;
using IXVELIO.Serialization.JsonNet;
using IXVELIO.DataTypeHandle;
using IXVELIO.Network;

namespace IrisWebServerLibrary
{
	/// <summary>
	/// Only a container for the nested Paths class; instances carry no state.
	/// </summary>
	public class Config
	{
		public Config()
		{

		}

		public class Paths
		{
			/// <summary>
			/// Cached result of PublicProductDir; null until the first access.
			/// </summary>
			static string _PublicProductDir;
			public static string PublicProductDir
			{
				get
				{
					// On first access, sets the shared folder-name fields in CommonClass.Config
					// before reading PRODUCT_PUBLIC, then creates the directory and caches the
					// path. Later calls return the cache without touching those fields or
					// rechecking that the directory exists.
					if (_PublicProductDir == null)
					{
						CommonClass.Config.COMPANY_FOLDER_NAME = CommonClass.Config_DorsaDex.COMPANY_FOLDER_NAME;
						CommonClass.Config.PRODUCT_FOLDER_NAME = "Iris Server";

						var baseDir = CommonClass.Config.Paths.PRODUCT_PUBLIC;

						DirectoryHelper.CreateDirectoryIfNotExist(baseDir);

						_PublicProductDir = baseDir;
					}

					return _PublicProductDir;
				}
			}

			public static string AuthenticateLogLocation
			{
				get
				{
					// Only combines paths; unlike PublicProductDir, the logs\Authentication folder
					// itself is not created here.
					return Path.Combine(PublicProductDir, "logs", "Authentication");
				}
			}

			public static string DBSetupLogLocation
			{
				get
				{
					return Path.Combine(PublicProductDir, "logs", "IrisDBSetup");
				}
			}


		}
	}

	public class Configurations : ObjectWithApplyDefaultValue, ISerializable
	{
		/// <summary>
		/// Static and writable; ShouldSerializebaseDir compares against it, so changing it changes
		/// which baseDir values are left out of the JSON.
		/// </summary>
		public static string DEFAULT_BASE_DIR = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IrisWebServer");
		string _baseDir;
		// Left out of the JSON when it is the default (ShouldSerializebaseDir), so loading must keep
		// the constructor's value rather than populate it with null.
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string baseDir
		{
			get
			{
				return _baseDir;
			}
			set
			{
				// Ordinal comparison, so a path that differs only in letter case counts as a
				// change and raises the notification.
				if (string.Equals(_baseDir, value, StringComparison.Ordinal))
				{
					return;
				}
				_baseDir = value;
				OnPropertyChanged("baseDir");
			}
		}

		Nginx _nginx;
		public Nginx nginx
		{
			get
			{
				return _nginx;
			}
			set
			{
				if (Object.Equals(_nginx, value))
				{
					return;
				}
				_nginx = value;
				OnPropertyChanged("nginx");
			}
		}

		Php _php;
		public Php php
		{
			get
			{
				return _php;
			}
			set
			{
				if (Object.Equals(_php, value))
				{
					return;
				}
				_php = value;
				OnPropertyChanged("php");
			}
		}

		bool _isDevelopment;
		public bool isDevelopment
		{
			get
			{
				return _isDevelopment;
			}
			set
			{
				if (_isDevelopment == value)
				{
					return;
				}
				_isDevelopment = value;
				OnPropertyChanged("isDevelopment");
			}
		}

		#region Nginx Config Regex

		/// <summary>
		/// Supplies the credentials that UpdateAPIServerConfig and UpdateProxyServerConfig use to
		/// open the database.
		/// </summary>
		Database.ConnectionManager cm = new Database.ConnectionManager();

		/// <summary>
		/// Captures the plain HTTP listen port between the SERVER_PORT_NO markers. For "listen
		/// 8020;" the prefix ends at "listen ", port is "8020" and the suffix starts at ";".
		/// Markers match case-insensitively, and "." spans newlines because of Singleline.
		/// </summary>
		Regex regex_NginxPortNo = new Regex(@"
            (?<prefix>\#\s\[\[\[SERVER_PORT_NO_START\]\]\][\S\s].+?listen.+?)
            (?<port>[0-9]{1,5})
            (?<suffix>\;[\S\s].+?\[\[\[SERVER_PORT_NO_END\]\]\])
            ", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

		/// <summary>
		/// Like regex_NginxPortNo, but between the HTTPS markers. The suffix needs whitespace and
		/// then "ssl;", so "listen 8021 ssl;" yields port "8021".
		/// </summary>
		Regex regex_NginxPortNoSSL = new Regex(@"
            (?<prefix>\#[\s]\[\[\[SERVER_HTTPS_PORT_NO_START\]\]\][\S\s].+?listen.+?)
            (?<port>[0-9]{1,5})
            (?<suffix>[\s]{1,}ssl\;[\S\s].+?\[\[\[SERVER_HTTPS_PORT_NO_END\]\]\])
            ", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

		/// <summary>
		/// Captures everything between the PHP_CGI_PORT_NOS markers as entries, so that the
		/// per-line port regex can run on that block alone.
		/// </summary>
		Regex regex_PhpCGIPortNos_Block = new Regex(@"
            (?<prefix>\#\s\[\[\[PHP_CGI_PORT_NOS_START\]\]\][\s]+?)
            (?<entries>.+?)
            (?<suffix>[\s]+?\#\s\[\[\[PHP_CGI_PORT_NOS_END\]\]\])
            ", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

		Regex regex_PhpCGIPortNo = new Regex(@"
            (?<prefix>server\s127\.0\.0\.1:)
            (?<port>[0-9]{1,5})
            (?<suffix>;)
            ", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

		/// <summary>
		/// Captures the ssl_certificate value up to the first ";" inside the SSL_CERT markers. A
		/// separate marker pair keeps it apart from ssl_certificate_key.
		/// </summary>
		Regex regex_SSLCert = new Regex(@"
            (?<prefix>\[\[\[SSL_CERT_START\]\]\][\S\s].+?ssl_certificate\s{0,})
            (?<entry>.+?)
            (?<suffix>\;[\S\s].+?\[\[\[SSL_CERT_END\]\]\])
            ", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

		Regex regex_SSLCertKey = new Regex(@"
            (?<prefix>\[\[\[SSL_CERT_KEY_START\]\]\][\S\s].+?ssl_certificate_key\s{0,})
            (?<entry>.+?)
            (?<suffix>\;[\S\s].+?\[\[\[SSL_CERT_KEY_END\]\]\])
            ", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

		/// <summary>
		/// The value after "set $proxy_server " may be empty, since entry is ".{0,}?". The other
		/// entry groups need at least one character.
		/// </summary>
		Regex regex_ProxyServerProxyPass = new Regex(@"
            (?<prefix>\[\[\[PROXY_SERVER_PROXY_PASS_START\]\]\][\S\s]+?set[\s]\$proxy_server[\s])
            (?<entry>.{0,}?)
            (?<suffix>\;[\S\s].+?\[\[\[PROXY_SERVER_PROXY_PASS_END\]\]\])
            ", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

		/// <summary>
		/// Entry is the text from the marker up to the first ";". UpdateCurioAPISettings toggles a
		/// "return " directive inside it.
		/// </summary>
		Regex regex_ProxyServerDisable = new Regex(@"
            (?<prefix>\[\[\[PROXY_SERVER_DISABLE_START\]\]\][\S\s]+?)
            (?<entry>.+?)
            (?<suffix>\;[\S\s].+?\[\[\[PROXY_SERVER_DISABLE_END\]\]\])
            ", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

		Regex regex_ProxyServerResolver = new Regex(@"
            (?<prefix>\[\[\[PROXY_SERVER_RESOLVER_START\]\]\][\S\s]+?resolver[\s])
            (?<entry>.+?)
            (?<suffix>\;[\S\s].+?\[\[\[PROXY_SERVER_RESOLVER_END\]\]\])
            ", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

        #endregion

        /// <summary>
        /// Two certificate locations: Custom is an absolute folder under the public product
        /// directory, and System is the relative path written into the Nginx conf.
        /// </summary>
        public class SSLCertPaths
		{
			public class Custom
			{
				public static string BaseDir
				{
					get
					{
						// Creates the WebServer\Certs folder on every access, so Cert and CertKey
						// always point into an existing directory.
						var path = Path.Combine(Config.Paths.PublicProductDir, @"WebServer\Certs");

						DirectoryHelper.CreateDirectoryIfNotExist(path);
						return path;
					}
				}
				public static string Cert
				{
					get
					{
						return Path.Combine(BaseDir, "cert.crt");
					}
				}
				public static string CertKey
				{
					get
					{
						return Path.Combine(BaseDir, "cert.key");
					}
				}
			}
			public class System
			{
				public static string BaseDir
				{
					get
					{
						// Relative, and never created here. ApplyToNginxConf writes Cert quoted,
						// e.g. "certs\cert.crt" on Windows.
						return "certs";
					}
				}
				public static string Cert
				{
					get
					{
						return Path.Combine(BaseDir, "cert.crt");
					}
				}
				public static string CertKey
				{
					get
					{
						return Path.Combine(BaseDir, "cert.key");
					}
				}
			}
		}

		/// <summary>
		/// Sets baseDir before creating Nginx and Php. Both hold this instance and read baseDir on
		/// each path access, so a later baseDir change moves every derived path. JSON loading
		/// starts from these constructor values.
		/// </summary>
		public Configurations()
		{
			baseDir = DEFAULT_BASE_DIR;
			nginx = new Nginx(this);
			php = new Php(this);
		}

		#region Update API Settings 
		/// <summary>
		/// Parse failures come back in ErrorMsg rather than being thrown. A null result from
		/// Deserialize is reported by the overload below.
		/// </summary>
		public UpdateCurioAPISettingsResult UpdateCurioAPISettings(string apiSettingsJson)
		{
			UpdateCurioAPISettingsResult r = null;
			try
			{
				r = UpdateCurioAPISettings(Curio.APISettings.Deserialize(apiSettingsJson));
			}
			catch (Exception err)
			{
				if (r == null)
				{
					r = new UpdateCurioAPISettingsResult();
				}
				r.ErrorMsg = err.Message;
			}
			return r;
		}

		/// <summary>
		/// Rewrites two conf sections from the API settings: the proxy_server target, then the
		/// disable block. Each Match runs on the already-edited copy. A missing file or missing
		/// marker stops the method before anything is written.
		/// </summary>
		public UpdateCurioAPISettingsResult UpdateCurioAPISettings(Curio.APISettings apiSettings)
		{
			UpdateCurioAPISettingsResult r = new UpdateCurioAPISettingsResult();
			try
			{
				if (apiSettings == null)
				{
					throw new Exception("Fail to parse Curio API Settings");
				}

				if (!File.Exists(nginx.confPath))
				{
					throw new Exception("Nginx conf file does not exist : " + nginx.confPath);
				}

				String nginxConfStr = File.ReadAllText(nginx.confPath);
				String nginxConfStr_Copy = nginxConfStr;

				Match match_ProxyPass = regex_ProxyServerProxyPass.Match(nginxConfStr_Copy);

				if (!match_ProxyPass.Success)
				{
					throw new Exception("Nginx config file corrupted");
				}

				String newURIStr = apiSettings.URI;
				if (newURIStr != null)
				{
					newURIStr = newURIStr.Trim().TrimEnd('\\', '/');
				}

				if (newURIStr.IsNullOrEmpty())
				{
					newURIStr = "https://apiserver.dorsadex.com";
				}

				nginxConfStr_Copy = regex_ProxyServerProxyPass.Replace(nginxConfStr_Copy,
					match_ProxyPass.Groups["prefix"]?.ToString() + newURIStr + match_ProxyPass.Groups["suffix"]?.ToString()
				);

				Match match_ProxyServerDisable = regex_ProxyServerDisable.Match(nginxConfStr_Copy);

				if (!match_ProxyServerDisable.Success)
				{
					throw new Exception("Nginx config file corrupted");
				}

				string proxyServerDisableContentIsDisableString = match_ProxyServerDisable.Groups["entry"].Value;
				// Proxy active only when both flags are set. Then "return 503" becomes "#return
				// 503", which disables the short-circuit. Otherwise a commented line is restored.
				// Only the entry's first non-space character is checked, but Replace changes every
				// occurrence in the entry.
				if (apiSettings.is_enabled && apiSettings.is_proxy_enabled)
				{
					if (!proxyServerDisableContentIsDisableString.Trim().StartsWith("#"))
					{
						proxyServerDisableContentIsDisableString = proxyServerDisableContentIsDisableString.Replace("return ", "#return ");
					}
				}
				else
				{
					if (proxyServerDisableContentIsDisableString.Trim().StartsWith("#"))
					{
						proxyServerDisableContentIsDisableString = proxyServerDisableContentIsDisableString.Replace("#return ", "return ");
					}
				}

				nginxConfStr_Copy = regex_ProxyServerDisable.Replace(nginxConfStr_Copy,
					match_ProxyServerDisable.Groups["prefix"]?.ToString() + proxyServerDisableContentIsDisableString + match_ProxyServerDisable.Groups["suffix"]?.ToString()
				);

				// Unchanged text counts as success and skips the write, so the file is not
				// rewritten needlessly.
				if (string.Equals(nginxConfStr, nginxConfStr_Copy, StringComparison.Ordinal))
				{
					r.Success = true;

					return r;
				}

				File.WriteAllText(nginx.confPath, nginxConfStr_Copy);

				r.Success = true;

				return r;
			}
			catch (Exception err)
			{
				r.ErrorMsg = err.Message;
			}

			return r;
		}

		public void RegisterBackupTask()
		{
			try
			{
                // The batch script is found relative to the folder holding nginx.exe. Any failure,
                // including a missing script, is swallowed and the caller is not told.
                string nginxDir = Path.GetDirectoryName(nginx.exePath);
                string scriptsPath = Path.Combine(nginxDir, "html/web/Code/Iris/Backup/RegisterBackupTask.bat");

                ProcessHelper.RunProcess(scriptsPath, null, null, false, 20000, true, true);
			}
			catch (Exception)
			{

			}

		}

		//Set DB APIServerConfig Port No
		public UpdateAPIServerConfigResult UpdateAPIServerConfig()
		{
			// Takes the HTTPS port from the conf file and stores it as the API server port in the
			// database, keeping the other settings in the existing row. If no row exists, a new
			// APIServerConfig is used.
			var r = new UpdateAPIServerConfigResult();
			try
			{
				var cd = cm.credentials;
				if (cd == null)
				{
					throw new Exception("Could not get database credentials");
				}

				var IrisDB = new cPostGresDatabase(cd.Host, cd.Port.ToString(), cd.UserName, cd.Password, false);

				if (IrisDB == null)
				{
					throw new Exception("Could not connect to database");
				}

				var nginxPortNo = GetNginxConfPortNoSSL();

				// When the conf is missing or unreadable as a port, nothing is written, yet
				// Success is still set.
				if (nginxPortNo != null)
				{
					var curSettings = IrisDB.APIServer_GetAPIServerConfig();

					if (curSettings == null)
					{
						curSettings = new APIServerConfig();
					}

					curSettings.Port = nginxPortNo;

					API.API.UpdateAPIServerConfig(IrisDB, curSettings);
				}

				r.Success = true;

				return r;
			}
			catch (Exception err)
			{
				r.Exception = err;
			}
			return r;
		}

		/// <summary>
		/// Order matters only in that both edit the same conf file in turn; both results are
		/// discarded.
		/// </summary>
		public void UpdateProxyServer()
		{
			UpdateProxyServerConfig();
			UpdateProxyServerResolver();
		}

		/// <summary>
		/// Loads the API settings from the database and hands them to UpdateCurioAPISettings. Its
		/// ErrorMsg is rethrown so that it ends up in this result.
		/// </summary>
		public UpdateProxyServerConfigResult UpdateProxyServerConfig()
		{
			var r = new UpdateProxyServerConfigResult();
			try
			{
				var cd = cm.credentials;

				if (cd == null)
				{
					throw new Exception("Could not get database credentials");
				}

				var IrisDB = new cPostGresDatabase(cd.Host, cd.Port.ToString(), cd.UserName, cd.Password, false);

				var apiSettings = Curio.APISettings.GetAPISettingsFromDatabase(IrisDB);

				if (apiSettings == null)
				{
					throw new Exception("Could not get Curio API settings");
				}

				var updateApiSettingsResult = UpdateCurioAPISettings(apiSettings);

				if (!updateApiSettingsResult.Success)
				{
					throw new Exception(updateApiSettingsResult.ErrorMsg);
				}

				r.Success = true;

				IrisDB.CloseConnection();
			}
			catch (Exception err)
			{
				r.ErrorMsg = err.Message;
			}
			return r;
		}

		public UpdateProxyServerResolverResult UpdateProxyServerResolver()
		{
			var r = new UpdateProxyServerResolverResult();
			try
			{
				if (!File.Exists(nginx.confPath))
				{
					throw new Exception("Nginx conf file does not exist : " + nginx.confPath);
				}

				String nginxConfStr = File.ReadAllText(nginx.confPath);
				String nginxConfStr_Copy = nginxConfStr;

				Match match = regex_ProxyServerResolver.Match(nginxConfStr_Copy);

				if (!match.Success)
				{
					throw new Exception("Nginx config file corrupted");
				}

				// Only IPv4 servers are kept, so the resolver line holds no IPv6 addresses.
				var dnsServers = NetworkHelper.GetDNSServersForCurrentMachine()
					.Where(dns => dns.AddressFamily == AddressFamily.InterNetwork)
					;

				var googleDNS = "8.8.8.8";

				var resolveServersLine = (
					from dns in dnsServers select dns.ToString()
				)
				.Append(googleDNS)
				.sJoin(" ");

				nginxConfStr_Copy = regex_ProxyServerResolver.Replace(nginxConfStr_Copy,
					match.Groups["prefix"]?.ToString() + resolveServersLine + match.Groups["suffix"]?.ToString()
				);

				if (string.Equals(nginxConfStr, nginxConfStr_Copy, StringComparison.Ordinal))
				{
					r.Success = true;

					return r;
				}

				File.WriteAllText(nginx.confPath, nginxConfStr_Copy);

				r.Success = true;

				return r;
			}
			catch (Exception err)
			{
				r.ErrorMsg = err.Message;
			}

			return r;
		}
		#endregion


		#region Nginx Proc
		/// <summary>
		/// Returns null in three cases: the conf file is missing, the HTTPS marker block is not
		/// found, or conversion fails. The regex allows at most five digits, so the conversion
		/// cannot overflow an int.
		/// </summary>
		public int? GetNginxConfPortNoSSL()
		{
			if (!File.Exists(nginx.confPath))
			{
				return null;
			}

			String nginxConf = File.ReadAllText(nginx.confPath);

			Match match_NginxPortNoSSL = regex_NginxPortNoSSL.Match(nginxConf);

			if (!match_NginxPortNoSSL.Success)
			{
				return null;
			}

			try
			{
				return Convert.ToInt32(match_NginxPortNoSSL.Groups["port"].Value);
			}
			catch (Exception)
			{

			}
			return null;
		}

		/// <summary>
		/// Writes the current nginx ports, PHP CGI ports and System certificate paths into the
		/// conf, in five passes over one in-memory copy. A missing file returns silently, but any
		/// missing marker block throws before anything is written.
		/// </summary>
		public void ApplyToNginxConf()
		{
			if (!File.Exists(nginx.confPath))
			{
				return;
			}

			String nginxConfStr = File.ReadAllText(nginx.confPath);
			String nginxConfStr_Copy = nginxConfStr;

			Match match_NginxPortNo = regex_NginxPortNo.Match(nginxConfStr_Copy);

			if (!match_NginxPortNo.Success)
			{
				throw new Exception("Nginx config file corrupted");
			}

			nginxConfStr_Copy = regex_NginxPortNo.Replace(nginxConfStr_Copy,
				match_NginxPortNo.Groups["prefix"]?.ToString() + nginx.portNo.ToString() + match_NginxPortNo.Groups["suffix"]?.ToString()
			);


			Match match_NginxPortNoSSL = regex_NginxPortNoSSL.Match(nginxConfStr_Copy);

			if (!match_NginxPortNoSSL.Success)
			{
				throw new Exception("Nginx config file corrupted");
			}

			nginxConfStr_Copy = regex_NginxPortNoSSL.Replace(nginxConfStr_Copy,
				match_NginxPortNoSSL.Groups["prefix"]?.ToString() + nginx.portNoSSL.ToString() + match_NginxPortNoSSL.Groups["suffix"]?.ToString()
			);


			Match match_Php_Block = regex_PhpCGIPortNos_Block.Match(nginxConfStr_Copy);

			if (!match_Php_Block.Success)
			{
				throw new Exception("Nginx config file corrupted");
			}

			var phpCGIPortNoSection = match_Php_Block.Groups["entries"].Value;

			// Each upstream line in the block takes the next entry of php.cgiPorts, in order. With
			// the defaults, four lines become 8031 to 8034. cgiPorts must hold at least as many
			// entries as there are matched lines, or the list indexer throws.
			int phpCGIPortIndex = 0;
			phpCGIPortNoSection = regex_PhpCGIPortNo.Replace(phpCGIPortNoSection, (Match m) =>
			{
				return m.Groups["prefix"]?.ToString() + php.cgiPorts[phpCGIPortIndex++].ToString() + m.Groups["suffix"]?.ToString();
			});

			nginxConfStr_Copy = regex_PhpCGIPortNos_Block.Replace(nginxConfStr_Copy,
				match_Php_Block.Groups["prefix"]?.ToString() + phpCGIPortNoSection + match_Php_Block.Groups["suffix"]?.ToString()
			);

			Match match_SSLCert = regex_SSLCert.Match(nginxConfStr_Copy);

			if (!match_SSLCert.Success)
			{
				throw new Exception("Nginx config file corrupted");
			}

			// Quoted so that the path survives spaces when Nginx parses it.
			string sslCertNewEntryString = "\"" + SSLCertPaths.System.Cert + "\"";

			nginxConfStr_Copy = regex_SSLCert.Replace(nginxConfStr_Copy,
				match_SSLCert.Groups["prefix"]?.ToString() + sslCertNewEntryString + match_SSLCert.Groups["suffix"]?.ToString()
			);


			Match match_SSLCertKey = regex_SSLCertKey.Match(nginxConfStr_Copy);

			if (!match_SSLCertKey.Success)
			{
				throw new Exception("Nginx config file corrupted");
			}

			string sslCertKeyNewEntryString = "\"" + SSLCertPaths.System.CertKey + "\"";

			nginxConfStr_Copy = regex_SSLCertKey.Replace(nginxConfStr_Copy,
				match_SSLCertKey.Groups["prefix"]?.ToString() + sslCertKeyNewEntryString + match_SSLCertKey.Groups["suffix"]?.ToString()
			);

			// Write only on change, as in the other updaters.
			if (string.Equals(nginxConfStr, nginxConfStr_Copy, StringComparison.Ordinal))
			{
				return;
			}

			File.WriteAllText(nginx.confPath, nginxConfStr_Copy);
		}

		/// <summary>
		/// Stores the ports in memory before rewriting. If ApplyToNginxConf throws on a corrupted
		/// file, the new values stay set but the file is unchanged. phpCGIportNos is copied into a
		/// new list.
		/// </summary>
		public void ApplyNewPortNo(
			int nginxPortNo,
			int nginxPortNoSSL,
			IEnumerable<int> phpCGIportNos
		)
		{
			if (!File.Exists(nginx.confPath))
			{
				throw new Exception("Nginx config file not found");
			}

			nginx.portNo = nginxPortNo;
			nginx.portNoSSL = nginxPortNoSSL;
			php.cgiPorts = phpCGIportNos.ToList();

			ApplyToNginxConf();
		}
		#endregion

		#region Serialize and Deserialize

		/// <summary>
		/// Omits baseDir from the JSON when it equals DEFAULT_BASE_DIR as compared by
		/// EqualsWithTrimAndIgnoreCase. On load, the constructor's default then remains.
		/// </summary>
		public bool ShouldSerializebaseDir()
		{
			return !baseDir.EqualsWithTrimAndIgnoreCase(DEFAULT_BASE_DIR);
		}

		/// <summary>
		/// IgnoreAndPopulate drops values equal to their DefaultValue attribute on save and fills
		/// them back in on load. For example, portNo 8020 is not written, yet reads back as 8020.
		/// </summary>
		public static JsonSerializerSettings jsonSerializerSettings = JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored(js =>
		{
			js.DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate;
		});

		public static String Serialize(Configurations data)
		{
			return JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented, jsonSerializerSettings);
		}

		public String Serialize()
		{
			return Serialize(this);
		}

		public static Configurations Deserialize(String json)
		{
			return JsonConvert.DeserializeObject<Configurations>(json, jsonSerializerSettings);
		}

		/// <summary>
		/// data is a fresh object built from the JSON, so editing it leaves this instance
		/// untouched. serializeString keeps the exact text it was built from.
		/// </summary>
		public ConfigurationsWithInitialSerializeString CloneWithSerializeString()
		{
			var ss = this.Serialize();

			return new ConfigurationsWithInitialSerializeString
			{
				data = Deserialize(ss),
				serializeString = ss,
			};
		}

		#endregion

		/// <summary>
		/// Nginx port settings plus paths that are derived from the owner's baseDir and excluded
		/// from JSON.
		/// </summary>
		public class Nginx : ObjectWithApplyDefaultValue
		{
			int _portNo;
			int _portNoSSL;
			/// <summary>
			/// Back-reference to the owner, set by the constructor. baseDir and every path below
			/// dereference it.
			/// </summary>
			public Configurations configurations;

			string baseDir
			{
				get
				{
					return Path.Combine(configurations.baseDir, "nginx");
				}
			}

			[JsonIgnore]
			public string exePath
			{
				get
				{
					return Path.Combine(baseDir, "nginx.exe");
				}
			}

			[JsonIgnore]
			public string confPath
			{
				get
				{
					return Path.Combine(baseDir, "conf", "nginx.conf");
				}
			}

			/// <summary>
			/// Serves as the JSON default for the plain HTTP port, written into the SERVER_PORT_NO
			/// block.
			/// </summary>
			[DefaultValue(8020)]
			public int portNo
			{
				get
				{
					return _portNo;
				}
				set
				{
					if (_portNo == value)
					{
						return;
					}
					_portNo = value;
					OnPropertyChanged("portNo");
				}
			}

			[DefaultValue(8021)]
			public int portNoSSL
			{
				get
				{
					return _portNoSSL;
				}
				set
				{
					if (_portNoSSL == value)
					{
						return;
					}
					_portNoSSL = value;
					OnPropertyChanged("portNoSSL");
				}
			}

			public Nginx(Configurations inConfigurations)
			{
				configurations = inConfigurations;
			}
		}

		/// <summary>
		/// PHP FastCGI settings. cgiPorts maps one to one onto the upstream lines in the Nginx
		/// conf.
		/// </summary>
		public class Php : ObjectWithApplyDefaultValue
		{
			/// <summary>
			/// Shared template; the constructor copies it, and ShouldSerializecgiPorts compares
			/// against it.
			/// </summary>
			static List<int> DEFAULT_CGI_PORTS = new List<int>
			{
				8031,
				8032,
				8033,
				8034,
			};

			string _cgiHost;
			List<int> _cgiPorts;
			int _PHP_FCGI_MAX_REQUESTS;
			int _PHP_FCGI_CHILDREN;


			public Configurations configurations;

			string baseDir
			{
				get
				{
					return Path.Combine(configurations.baseDir, "php");
				}
			}

			/// <summary>
			/// JsonIgnore means the value is never saved or loaded, so the DefaultValue plays no
			/// part in JSON.
			/// </summary>
			[DefaultValue("localhost")]
			[JsonIgnore]
			public string cgiHost
			{
				get
				{
					return _cgiHost;
				}
				set
				{
					if (string.Equals(_cgiHost, value, StringComparison.Ordinal))
					{
						return;
					}
					_cgiHost = value;
					OnPropertyChanged("cgiHost");
				}
			}

			[JsonIgnore]
			public string cgiPath
			{
				get
				{
					return Path.Combine(baseDir, "php-cgi.exe");
				}
			}

			[JsonIgnore]
			public string iniPath
			{
				get
				{
					return Path.Combine(baseDir, "php.ini");
				}
			}

			// Replaced, not filled: reading into the list in place would append the saved ports
			// to the defaults. Left out of the JSON when it holds the defaults
			// (ShouldSerializecgiPorts), so loading keeps the constructor's list.
			[JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace, DefaultValueHandling = DefaultValueHandling.Ignore)]
			public List<int> cgiPorts
			{
				get
				{
					return _cgiPorts;
				}
				set
				{
					if (object.Equals(_cgiPorts, value))
					{
						return;
					}
					_cgiPorts = value;
					OnPropertyChanged("cgiPorts");
				}
			}

			/// <summary>
			/// Order is not compared, so [8034, 8033, 8032, 8031] counts as default and is omitted.
			/// Loading then gives the constructor's order, 8031 to 8034.
			/// </summary>
			public bool ShouldSerializecgiPorts()
			{
				return !(cgiPorts.All(DEFAULT_CGI_PORTS.Contains) && cgiPorts.Count == DEFAULT_CGI_PORTS.Count);
			}

			/// <summary>
			/// Omitted from the JSON at 1000 and populated with 1000 when absent, through the
			/// shared serializer settings.
			/// </summary>
			[DefaultValue(1000)]
			public int PHP_FCGI_MAX_REQUESTS
			{
				get
				{
					return _PHP_FCGI_MAX_REQUESTS;
				}
				set
				{
					if (_PHP_FCGI_MAX_REQUESTS == value)
					{
						return;
					}
					_PHP_FCGI_MAX_REQUESTS = value;
					OnPropertyChanged("PHP_FCGI_MAX_REQUESTS");
				}
			}

			[DefaultValue(25)]
			public int PHP_FCGI_CHILDREN
			{
				get
				{
					return _PHP_FCGI_CHILDREN;
				}
				set
				{
					if (_PHP_FCGI_CHILDREN == value)
					{
						return;
					}
					_PHP_FCGI_CHILDREN = value;
					OnPropertyChanged("PHP_FCGI_CHILDREN");
				}
			}


			public Php(Configurations inConfigurations)
			{
				configurations = inConfigurations;
				// Assigns a copy of the shared static list, so mutating cgiPorts in place on one
				// instance leaves the defaults and the ShouldSerializecgiPorts comparison intact.
				cgiPorts = new List<int>(DEFAULT_CGI_PORTS);
			}
		}

		/// <summary>
		/// Serves as the return value of both UpdateCurioAPISettings overloads. On failure,
		/// ErrorMsg holds the exception message.
		/// </summary>
		public class UpdateCurioAPISettingsResult
		{
			public bool Success { get; set; } = false;
			public string ErrorMsg { get; set; }
		}

		/// <summary>
		/// Unlike the other results, this one keeps the whole exception rather than just its
		/// message.
		/// </summary>
		public class UpdateAPIServerConfigResult
		{
			public bool Success { get; set; } = false;
			public Exception Exception { get; set; }
		}

		public class UpdateProxyServerConfigResult
		{
			public bool Success { get; set; } = false;
			public string ErrorMsg { get; set; }
		}

		public class UpdateProxyServerResolverResult
		{
			public bool Success { get; set; } = false;
			public string ErrorMsg { get; set; }
		}
	}

	/// <summary>
	/// Pairs a cloned Configurations with the JSON it was built from, as produced by
	/// CloneWithSerializeString. The event is declared to meet INotifyPropertyChanged.
	/// </summary>
	public class ConfigurationsWithInitialSerializeString : DataWithInitialSerializeString<Configurations>, System.ComponentModel.INotifyPropertyChanged
	{
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
	}
}
