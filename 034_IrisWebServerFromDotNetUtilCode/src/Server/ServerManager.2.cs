/*
 * Server administration entry points, each wrapping an IrisWebServerLibrary call and turning
 * exceptions or failure states into a result object with a message. The CurioAPISettings update
 * and the nginx port read both create a Manager and call LoadConfigurations before touching
 * manager.configurations, while the nginx port update calls a static Manager method instead.
 * Database credentials are written to the shared ConnectionManager instance and saved; the MFA
 * code reads that same instance when it connects. The service restart maps the ServiceManager
 * outcome to a message.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;

namespace IrisWebServerFromDotNetUtil.Code.Server
{
    class ServerManager
    {
        public class UpdateCurioAPISettingsParam
        {
            public string IrisWebServerBaseDir { get; set; }
            public IrisWebServerLibrary.Curio.APISettings CurioAPISettings { get; set; }

            public static UpdateCurioAPISettingsParam Deserialize(string json) {
                return JsonConvert.DeserializeObject<UpdateCurioAPISettingsParam>(json);
            }
        }



        /// <summary>
        /// Every failure, including bad JSON, missing settings and missing configurations, is
        /// raised as an exception so that the single catch puts its message into ErrorMsg.
        /// </summary>
        public static IrisWebServerLibrary.Configurations.UpdateCurioAPISettingsResult UpdateCurioAPISettings(string json) {
            IrisWebServerLibrary.Configurations.UpdateCurioAPISettingsResult result = null;

            try {
                var param = UpdateCurioAPISettingsParam.Deserialize(json);
                if (param == null)
                    throw new Exception("Fail to parse UpdateCurioAPISettingsParam");

                if (param.CurioAPISettings == null)
                    throw new Exception("Fail to parse UpdateCurioAPISettingsParam");

                var manager = new IrisWebServerLibrary.Manager();

                // Configurations must be loaded from the given base directory before
                // UpdateCurioAPISettings can be called on them. A null base directory is passed
                // through unchanged.
                manager.LoadConfigurations(param.IrisWebServerBaseDir);

                if (manager.configurations == null)
                    throw new Exception("Fail to read nginx / php configurations.");

                result = manager.configurations.UpdateCurioAPISettings(param.CurioAPISettings);
            }
            catch (Exception err) {
                if (result == null)
                    result = new IrisWebServerLibrary.Configurations.UpdateCurioAPISettingsResult();
                result.ErrorMsg = err.Message;
            }

            // Guarantees a non-null result even when the library call returns null without
            // throwing.
            if (result == null)
                result = new IrisWebServerLibrary.Configurations.UpdateCurioAPISettingsResult();

            return result;
        }






        public class RestartServerResult
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }



        /// <summary>
        /// The Restart call has no try/catch here, so an exception from it reaches the caller
        /// rather than landing in ErrMsg.
        /// </summary>
        public static RestartServerResult RestartServer() {
            var result = new RestartServerResult();

            var manager = new IrisWebServerLibrary.Service.ServiceManager();

            var actionResult = manager.Restart();

            // A null outcome, and any state other than SUCCESS or FAILED_SERVICE_NOT_REGISTERED,
            // both get the generic message.
            if (actionResult != null) {
                if (actionResult.result == IrisWebServerLibrary.Service.ServiceManager.ServiceActionResult.Result.SUCCESS) {
                    result.Success = true;
                    return result;
                }
                else if (actionResult.result == IrisWebServerLibrary.Service.ServiceManager.ServiceActionResult.Result.FAILED_SERVICE_NOT_REGISTERED) {
                    result.ErrMsg = "Service not registered.";
                }
                else
                    result.ErrMsg = "Fail to restart service";
            }
            else
                result.ErrMsg = "Fail to restart service";

            return result;
        }





        /// <summary>
        /// The DefaultValue attributes declare host localhost, port 5432 and useSSL true.
        /// UpdateDatabaseConnectionSettings applies none of them itself, so a null port is still
        /// rejected there.
        /// </summary>
        public class UpdateDatabaseConnectionSettings_Params : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            [DefaultValue("localhost")]
            public string host { get; set; }
            [DefaultValue(5432)]
            public int? port { get; set; }
            [DefaultValue(true)]
            public bool useSSL { get; set; }
            public string username { get; set; }
            public string password { get; set; }
        }

        public class UpdateDatabaseConnectionSettings_Result
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }

        public static UpdateDatabaseConnectionSettings_Result UpdateDatabaseConnectionSettings(UpdateDatabaseConnectionSettings_Params settings) {
            var result = new UpdateDatabaseConnectionSettings_Result();

            if (settings == null) {
                result.ErrMsg = "Please provide database connection settings";
                return result;
            }

            var host = settings.host;
            var port = settings.port;
            var username = settings.username;
            var password = settings.password;
            var useSSL = settings.useSSL;

            // Host, username and password are trimmed before validation, so whitespace-only values
            // count as empty and a password with leading or trailing spaces is stored without
            // them.
            if (host != null)
                host = host.Trim();
            if (username != null)
                username = username.Trim();
            if (password != null)
                password = password.Trim();

            if (host.IsNullOrEmpty()) {
                result.ErrMsg = "Please provide database connection host";
                return result;
            }

            // Only presence is checked, so any integer port, including 0 or a negative number,
            // passes.
            if (port == null) {
                result.ErrMsg = "Please provide database connection port number";
                return result;
            }

            if (username.IsNullOrEmpty()) {
                result.ErrMsg = "Please provide database connection username";
                return result;
            }

            if (password.IsNullOrEmpty()) {
                result.ErrMsg = "Please provide database connection password";
                return result;
            }

            try {
                var cm = IrisWebServerLibrary.Database.ConnectionManager.Instance;
                // The new credentials replace those on the shared instance before SaveCredentials
                // persists them, and GenerateTwoFactorAuthData picks them up on its next call.
                cm.credentials = new IrisWebServerLibrary.Database.Credentials()
                {
                    Host = host,
                    Port = port,
                    UserName = username,
                    Password = password,
                    UseSSL = useSSL
                };
                cm.SaveCredentials();

                result.Success = true;

            }
            catch (Exception err) {
                result.ErrMsg = err.Message;
            }

            return result;

        }









        public class UpdateNginxPortNo_Params : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            public int? portNo { get; set; }
            public int? portNoSSL { get; set; }
        }

        public class UpdateNginxPortNo_Result
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }

        public static UpdateNginxPortNo_Result UpdateNginxPortNo(UpdateNginxPortNo_Params param) {
            var result = new UpdateNginxPortNo_Result();

            if (param == null) {
                result.ErrMsg = "Please provide valid parameters";
                return result;
            }

            try {
                // Both port numbers are passed as given, nulls included. Neither is validated
                // here, and success is reported whenever the call does not throw.
                IrisWebServerLibrary.Manager.UpdateNginxPortNo(param.portNo, param.portNoSSL);

                result.Success = true;
            }
            catch (Exception err) {
                result.ErrMsg = err.Message;
            }

            return result;
        }





        public class GetNginxPortNo_Result
        {
            public bool Success { get; set; }
            public int? portNo { get; set; }
            public int? portNoSSL { get; set; }
            public string ErrMsg { get; set; }
        }

        public static GetNginxPortNo_Result GetNginxPortNo() {
            var result = new GetNginxPortNo_Result();

            try {

                var manager = new IrisWebServerLibrary.Manager();
                // Loads with a null base directory, unlike UpdateCurioAPISettings, which passes
                // the caller's directory.
                manager.LoadConfigurations(null);

                // Missing configurations or a missing nginx section throw NullReferenceException,
                // which the catch turns into ErrMsg with Success false.
                var nginx = manager.configurations.nginx;

                result.portNo = nginx.portNo;
                result.portNoSSL = nginx.portNoSSL;
                result.Success = true;
            }
            catch (Exception err) {
                result.ErrMsg = err.Message;
            }


            return result;
        }







    }
}
