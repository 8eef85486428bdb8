/*
 * Converts directory connection settings (host, port and SSL flag) between an encrypted string and
 * a plain Data object by delegating both directions to IrisServer.ActiveDirectorySettings.
 */
using System;
using IrisServer;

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

        /// <summary>
        /// Returns null when decryption reports failure or throws; otherwise the values filled in
        /// through the ref parameters are copied into a new Data.
        /// </summary>
        public static Data Decode(string encrypted)
        {
            string host = null;
            int port_no = -1;
            bool use_ssl = false;

            try
            {
                if(!IrisServer.ActiveDirectorySettings.DecryptActiveDirectorySettings(encrypted, ref host, ref port_no, ref use_ssl))
                {
                    return null;
                }

                return new Data
                {
                    host = host,
                    port_no = port_no,
                    use_ssl = use_ssl,
                };
            }
            catch(Exception) { }

            return null;
        }

        public static string Encode(Data data)
        {
            // The port is passed in its decimal string form, so 636 becomes "636".
            return IrisServer.ActiveDirectorySettings.EncryptActiveDirectorySettings(data.host, data.port_no.ToString(), data.use_ssl);
        }
    }
}
