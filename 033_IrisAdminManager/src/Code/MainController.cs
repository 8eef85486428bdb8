/*
 * Changes the PostgreSQL password of the configured database user, stores it in the saved
 * credentials and restarts the services, all through one shared controller instance.
 * ResetDatabasePassword checks the new password, connects with the current credentials and runs
 * ALTER USER. It then writes the password into the connection manager's credentials and saves
 * them, and finally restarts PostgreSQL and the web server service. Any exception stops the
 * remaining steps and is returned as a message instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVELIO.DataTypeHandle;

namespace IrisAdminManager.Code
{
    public class MainController : IXVELIO.ProgramPattern.Singleton<MainController>
    {
        public IrisWebServerLibrary.Database.ConnectionManager connectionManager { get; set; }

        /// <summary>
        /// Credentials are loaded once, here; ResetDatabasePassword later reads and changes this
        /// same credentials object.
        /// </summary>
        public MainController() : base()
        {
            this.connectionManager = new IrisWebServerLibrary.Database.ConnectionManager();
            this.connectionManager.LoadCredentials();
        }

        /// <summary>
        /// Success stays false unless every step finished. ErrMsgs gets at most one message, from
        /// the first exception caught.
        /// </summary>
        public class ResetDatabasePasswordResult
        {
            public bool Success { get; set; } = false;
            public List<string> ErrMsgs { get; set; } = new List<string>();
        }
        public async Task<ResetDatabasePasswordResult> ResetDatabasePassword(string newPassword)
        {
            ResetDatabasePasswordResult rs = new ResetDatabasePasswordResult();
            try
            {
                // Each check throws, so its message reaches the caller through ErrMsgs rather than
                // as an exception.
                if (newPassword.IsNullOrEmpty())
                {
                    throw new Exception("Please provide password");
                }

                if (newPassword.Contains(" "))
                {
                    throw new Exception("Space character is not allowed in password");
                }

                if (newPassword.Contains("'"))
                {
                    throw new Exception("Single quote character is not allowed in password");
                }

                //******************** Postgresql command to change pw ********************//
                var credential = this.connectionManager.credentials;
                var sb = new Npgsql.NpgsqlConnectionStringBuilder();
                sb.Host = credential.Host;
                // Falls back to 5432, PostgreSQL's default port, when no port is stored.
                sb.Port = credential.Port.HasValue ? credential.Port.Value : 5432;
                sb.Password = credential.Password;
                sb.Username = credential.UserName;
                sb.SslMode = Npgsql.SslMode.VerifyFull;
                sb.TrustServerCertificate = false;
                using (var npg = new Npgsql.NpgsqlConnection(sb.ConnectionString))
                {
                    await npg.OpenAsync();

                    // The user name and the new password go straight into the command text, with
                    // the password between single quotes; spaces and single quotes were rejected
                    // above.
                    using (Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand("ALTER USER " + sb.Username + " PASSWORD '" + newPassword + "'", npg))
                    {
                        await cmd.ExecuteNonQueryAsync();
                    }

                    npg.Close();
                }
                //******************** Save pw to Iris Web Server ********************// 
                credential.Password = newPassword;
                // Runs only after ALTER USER has succeeded, so a failed change leaves the stored
                // credentials as they were.
                this.connectionManager.SaveCredentials();

                //******************** Restart Services ********************// 
                IrisWebServerLibrary.Service.ServiceManager cs = new IrisWebServerLibrary.Service.ServiceManager();

                cs.RestartPostgresqlService();
                var stpos = cs.Restart();
                // A non-success result becomes an exception. NOT_REGISTERED gets its own message;
                // otherwise the service's exception is rethrown if present.
                if (stpos != null && stpos.result != IrisWebServerLibrary.Service.ServiceManager.ServiceActionResult.Result.SUCCESS)
                {
                    switch(stpos.result)
                    {
                        case IrisWebServerLibrary.Service.ServiceManager.ServiceActionResult.Result.NOT_REGISTERED:
                            throw new Exception("Service not registered.");
                        default:
                            if (stpos.ex != null) throw stpos.ex;
                            else throw new Exception("Fail to restart service.");
                    }
                }
                else if (stpos == null)
                {
                    // A null result also counts as a failed restart.
                    throw new Exception("Fail to restart service.");
                }
                rs.Success = true;
            }
            catch(Exception ex)
            {
                rs.ErrMsgs.Add(ex.Message);
            }

            return rs;
        }
    }
}
