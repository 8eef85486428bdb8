/*
 * Converts Active Directory connection settings (host, port, SSL flag) to and from an encrypted
 * string by delegating to IrisServer.ActiveDirectorySettings. Decode returns null when decryption
 * reports failure or throws.
 */
namespace IrisWebServerFromDotNetUtil.Code.ActiveDirectory
{
    public class ActiveDirectorySettings
    {
        public class Data
        {
            public string host { get; set; }
            public int port_no { get; set; }
            public bool use_ssl { get; set; }
        }

        public static Data Decode(string encrypted)
        {
            string host = null;
            int port_no = -1;
            bool use_ssl = false;
            try
            {
                // The three locals are filled through ref parameters; a false return discards
                // them.
                if (!IrisServer.ActiveDirectorySettings.DecryptActiveDirectorySettings(encrypted
                    , ref host
                    , ref port_no
                    , ref use_ssl))
                {
                    return null;
                }

                return new Data
                {
                    host = host,
                    port_no = port_no,
                    use_ssl = use_ssl
                };
            }
            catch (System.Exception)
            {
            }

            return null;
        }
        /// <summary>
        /// The port goes to the encryptor as text from int.ToString(), while Decode gets it back as
        /// an int through a ref parameter.
        /// </summary>
        public static string Encode(Data data)
        {
           return IrisServer.ActiveDirectorySettings.EncryptActiveDirectorySettings(data.host, data.port_no.ToString(), data.use_ssl);
        }
    }
}
