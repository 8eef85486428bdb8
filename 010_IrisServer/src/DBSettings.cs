using Newtonsoft.Json;
using System;
using System.IO;

namespace IrisServer
{
    /*
     * A class to save the database connection credentials
     */
    public class DBSettings
    {
        /// <summary>
        /// Json.NET uses this when reading, and WriteSettings uses it to build the copy that gets
        /// written.
        /// </summary>
        private DBSettings()
        {
        }

        public DBSettings(string sIPAddress, string sPort, string sUsername, string sPassword)
        {
            this.IPAddress = sIPAddress;
            this.Port = sPort;
            this.Username = sUsername;
            this.Password = sPassword;
        }

        /// <summary>
        /// Write the database settings with an encrypted password
        /// </summary>
        public void WriteSettings()
        {
            // create an encrypted version of this so we don't save the password as plaintext
            DBSettings dbsettings = new DBSettings();
            dbsettings.IPAddress = this.IPAddress;
            dbsettings.Port = this.Port;
            dbsettings.Username = this.Username;
            IXVELIO.Security.Cryptography.StringCrypt crypt = new IXVELIO.Security.Cryptography.StringCrypt();
            dbsettings.Password = crypt.Encrypt(this.Password);

            // Creates the folder first so the first save does not fail on a fresh install.
            Directory.CreateDirectory(Path.GetDirectoryName(sDBSettingsFilename));
            StreamWriter sw = new StreamWriter(sDBSettingsFilename, false);
            sw.WriteLine(JsonConvert.SerializeObject(dbsettings));
            sw.Close();
        }

        /// <summary>
        /// Read the database settings and decrypt the password
        /// </summary>
        /// <returns></returns>
        public static DBSettings ReadSettings()
        {
            try
            {
                // A missing file, bad JSON, an empty file (which leaves e null) or a failed
                // decrypt all fall through to the defaults below.
                StreamReader sr = new StreamReader(sDBSettingsFilename);
                var sJson = sr.ReadLine();
                DBSettings e = null;
                if (sJson != null)
                {
                    e = JsonConvert.DeserializeObject<DBSettings>(sJson);
                }
                // Not reached when deserializing throws, so the reader is then left open until
                // collected.
                sr.Close();
                IXVELIO.Security.Cryptography.StringCrypt crypt = new IXVELIO.Security.Cryptography.StringCrypt();
                e.Password = e.Password == null ? null : crypt.Decrypt(e.Password) ?? throw new FormatException();
                return e;
            }
            catch (Exception ex)
            {

            }
            // fall back to a configuration that is probably right for setup.
            return new DBSettings()
            {
                IPAddress = "LocalHost",
                Port = "5432",
                Username = "",
                Password = ""
            };
        }

        /// <summary>
        /// Kept next to email.json under the shared public base folder.
        /// </summary>
        private static string sDBSettingsFilename = Path.Combine(Config.Paths.PRODUCT_PUBLIC_BASE, "db.json");


        public string IPAddress { get; set; }
        public string Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }





}
