/*
 * Holds outgoing mail settings and stores them as one JSON line in email.json under the product
 * base directory. WriteSettings saves a copy whose password is encrypted, and ReadSettings
 * decrypts it back, so a write followed by a read returns the plain password.
 */
using CommonClass;
using Newtonsoft.Json;
using System.IO;

namespace IrisServer
{
    /// <summary>
    /// Whole object is written as one JSON line, the password encrypted as in db.json.
    /// </summary>
    public class EmailSettings
    {
        public string FromAddress { get; set; }
        public string DisplayName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string SMTP { get; set; }
        public int Port { get; set; }

        /// <summary>
        /// Json.NET writes this enum as its number by default, so reordering the members changes
        /// how existing files are read.
        /// </summary>
        public enum eEncryption
        {
            None,
            SSL,
            TLS,
            Auto
        }

        public eEncryption Encryption { get; set; }

        private EmailSettings() { }

        public EmailSettings(string sFromAddress, string sDisplayName, string sUsername, string sPassword, string sSMTP, int iPort, eEncryption encryption)
        {
            this.FromAddress = sFromAddress;
            this.DisplayName = sDisplayName;
            this.Username = sUsername;
            this.Password = sPassword;
            this.SMTP = sSMTP;
            this.Port = iPort;
            this.Encryption = encryption;
        }

     
        public static string sEmailSettingsFilename = Path.Combine(Config.Paths.PRODUCT_PUBLIC_BASE, "email.json");


        public void WriteSettings()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(sEmailSettingsFilename));
            // The shallow copy receives the encrypted password, while this instance keeps the
            // plain one that the caller still uses.
            EmailSettings saved = (EmailSettings)this.MemberwiseClone();
            saved.Password = new IXVELIO.Security.Cryptography.StringCrypt().Encrypt(this.Password);
            StreamWriter sw = new StreamWriter(sEmailSettingsFilename, false);
            sw.WriteLine(JsonConvert.SerializeObject(saved));
            sw.Close();
        }


        public static EmailSettings ReadSettings()
        {
            // There is no try block here, so a missing file throws to the caller instead of
            // yielding defaults.
            StreamReader sr = new StreamReader(sEmailSettingsFilename);
            var sJson = sr.ReadLine();
            EmailSettings e = null;
            if (sJson != null)
            {
                e = JsonConvert.DeserializeObject<EmailSettings>(sJson);
                // A file saved before the password was encrypted holds it as plain text, which
                // does not decrypt and is kept as it is.
                e.Password = new IXVELIO.Security.Cryptography.StringCrypt().Decrypt(e.Password) ?? e.Password;

            }
            sr.Close();
            // An empty file leaves e null, so callers can get null back.
            return e;
        }
    }




}
