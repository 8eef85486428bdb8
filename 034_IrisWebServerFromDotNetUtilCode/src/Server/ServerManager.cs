/*
 * Static operations for server administration: updating the Curio API settings, restarting the
 * service, changing the database credentials and reading or changing the nginx port numbers. Each
 * operation reports its outcome in a small result object with a success flag and a message, and
 * does not throw to the caller. The database credentials are stored on the ConnectionManager
 * singleton and saved there, and QCReportManager.GenerateQCReport later reads them from the same
 * instance.
 */
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using System;
using IrisWebServerLibrary.Service;
using Newtonsoft.Json;
using IrisWebServerLibrary.Database;

namespace IrisWebServerFromDotNetUtil.Code.Server
{
    class ServerManager
    {
        public class UpdateCurioAPISettingsParam
        {
            public string IrisWebServerBaseDir { get; set; }

            public IrisWebServerLibrary.Curio.APISettings CurioAPISettings { get; set; }

            /// <summary>
            /// There is no catch here, so invalid JSON throws, and UpdateCurioAPISettings turns
            /// that into its ErrorMsg.
            /// </summary>
            public static UpdateCurioAPISettingsParam Deserialize(string json)
            {
                return JsonConvert.DeserializeObject<UpdateCurioAPISettingsParam>(json);
            }
        }
        
        public class RestartServerResult
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }

        /// <summary>
        /// The attributes declare localhost, 5432 and SSL on as the defaults for host, port and
        /// useSSL.
        /// </summary>
        public class UpdateDatabaseConnectionSettings_Params : ObjectWithApplyDefaultValue
        {
            [System.ComponentModel.DefaultValue("localhost")]
            public string host { get; set; }

            [System.ComponentModel.DefaultValue(5432)]
            public int? port { get; set; }

            [System.ComponentModel.DefaultValue(true)]
            public bool useSSL { get; set; }

            public string username { get; set; }

            public string password { get; set; }
        }

        public class UpdateDatabaseConnectionSettings_Result
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }

        public class UpdateNginxPortNo_Params : ObjectWithApplyDefaultValue
        {
            public int? portNo { get; set; }

            public int? portNoSSL { get; set; }
        }

        public class UpdateNginxPortNo_Result
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }

        public class GetNginxPortNo_Result
        {
            public bool Success { get; set; }
            public int? portNo { get; set; }
            public int? portNoSSL { get; set; }
            public string ErrMsg { get; set; }
        }



        /// <summary>
        /// Loads the nginx and PHP configurations from IrisWebServerBaseDir and hands the new
        /// settings to them. Every failure is turned into a result carrying the exception message,
        /// and the method never returns null.
        /// </summary>
        public static IrisWebServerLibrary.Configurations.UpdateCurioAPISettingsResult UpdateCurioAPISettings(string json)
        {
            IrisWebServerLibrary.Configurations.UpdateCurioAPISettingsResult ret = null;

            try
            {
                UpdateCurioAPISettingsParam param = UpdateCurioAPISettingsParam.Deserialize(json);
                if (param == null)
                {
                    throw new Exception("Fail to parse UpdateCurioAPISettingsParam");
                }

                if (param.CurioAPISettings == null)
                {
                    throw new Exception("Fail to parse UpdateCurioAPISettingsParam");
                }

                IrisWebServerLibrary.Manager irisWebServerManager = new IrisWebServerLibrary.Manager();
                irisWebServerManager.LoadConfigurations(param.IrisWebServerBaseDir);
                if (irisWebServerManager.configurations == null)
                {
                    throw new Exception("Fail to read nginx / php configurations.");
                }

                ret = irisWebServerManager.configurations.UpdateCurioAPISettings(param.CurioAPISettings);
            }
            catch (Exception e)
            {
                if (ret == null)
                {
                    ret = new IrisWebServerLibrary.Configurations.UpdateCurioAPISettingsResult();
                }
                ret.ErrorMsg = e.Message;
            }

            // Covers a null returned by the configurations' own update call.
            if (ret == null)
            {
                ret = new IrisWebServerLibrary.Configurations.UpdateCurioAPISettingsResult();
            }

            return ret;
        }

        /// <summary>
        /// Maps the service restart outcome to a result: SUCCESS gives Success true, NOT_REGISTERED
        /// gives its own message, and any other outcome or a null result gives a generic failure
        /// message.
        /// </summary>
        public static RestartServerResult RestartServer()
        {
            RestartServerResult ret = new RestartServerResult();

            ServiceManager.ServiceActionResult result = new ServiceManager().Restart();
            if (result != null)
            {
                if (result.result == ServiceManager.ServiceActionResult.Result.SUCCESS)
                {
                    ret.Success = true;
                    return ret;
                }
                else if (result.result == ServiceManager.ServiceActionResult.Result.NOT_REGISTERED)
                {
                    ret.ErrMsg = "Service not registered.";
                }
                else
                {
                    ret.ErrMsg = "Fail to restart service";
                }
            }
            else
            {
                ret.ErrMsg = "Fail to restart service";
            }

            return ret;
        }

        /// <summary>
        /// Trims host, username and password, then checks the fields in order and returns the first
        /// missing one as the error. For example, a host of "  " trims to empty and fails with the
        /// host message before the port is checked.
        /// </summary>
        public static UpdateDatabaseConnectionSettings_Result UpdateDatabaseConnectionSettings(UpdateDatabaseConnectionSettings_Params settings)
        {
            UpdateDatabaseConnectionSettings_Result ret = new UpdateDatabaseConnectionSettings_Result();

            if (settings == null)
            {
                ret.ErrMsg = "Please provide database connection settings";
                return ret;
            }

            string host = settings.host;
            int? port = settings.port;
            string username = settings.username;
            string password = settings.password;
            bool useSSL = settings.useSSL;

            host = host?.Trim();
            username = username?.Trim();
            // The password is trimmed as well, so " secret " is stored as "secret".
            password = password?.Trim();

            if (host.IsNullOrEmpty(false))
            {
                ret.ErrMsg = "Please provide database connection host";
                return ret;
            }

            // Only a missing port is rejected; its value is not range-checked here.
            if (port == null)
            {
                ret.ErrMsg = "Please provide database connection port number";
                return ret;
            }

            if (username.IsNullOrEmpty(false))
            {
                ret.ErrMsg = "Please provide database connection username";
                return ret;
            }

            if (password.IsNullOrEmpty(false))
            {
                ret.ErrMsg = "Please provide database connection password";
                return ret;
            }

            try
            {
                // The singleton's credentials are replaced before SaveCredentials runs, so they
                // take effect in memory even if saving then throws.
                var c = Singleton<ConnectionManager>.Instance;
                var credentials = new Credentials() { Host = host, Port = port, UserName = username, Password = password, UseSSL = useSSL };
                c.credentials = credentials;
                c.SaveCredentials();

                ret.Success = true;
            }
            catch (Exception e)
            {
                ret.ErrMsg = e.Message;
            }

            return ret;
        }

        public static UpdateNginxPortNo_Result UpdateNginxPortNo(UpdateNginxPortNo_Params param)
        {
            UpdateNginxPortNo_Result ret = new UpdateNginxPortNo_Result();

            if (param == null)
            {
                ret.ErrMsg = "Please provide valid parameters";
                return ret;
            }

            try
            {
                // Both port numbers are passed as they are, nulls included.
                IrisWebServerLibrary.Manager.UpdateNginxPortNo(param.portNo, param.portNoSSL);

                ret.Success = true;
            }
            catch (Exception e)
            {
                ret.ErrMsg = e.Message;
            }

            return ret;
        }

        public static GetNginxPortNo_Result GetNginxPortNo()
        {
            GetNginxPortNo_Result ret = new GetNginxPortNo_Result();
            
            try
            {
                IrisWebServerLibrary.Manager 
                    manager = new IrisWebServerLibrary.Manager();

                // A null base directory is passed, unlike UpdateCurioAPISettings, which passes the
                // caller's directory.
                manager.LoadConfigurations(null);

                // If the configurations or their nginx section are missing, the resulting
                // exception is caught and its message is returned with Success false.
                IrisWebServerLibrary.Configurations.Nginx nginx = manager.configurations.nginx;
                ret.portNo = nginx.portNo;
                ret.portNoSSL = nginx.portNoSSL;    

                ret.Success = true;
            }
            catch (Exception e)
            {
                ret.ErrMsg = e.Message;
            }

            return ret;
        }
    }
}
