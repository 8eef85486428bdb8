/*
 * Converts FTP connection settings between a plain Data object and an encrypted string, handing
 * the actual encryption and decryption to the IrisServer FTPSettings routines. Decode returns null
 * both when decryption reports failure and when it throws, so callers must check for null before
 * using the result.
 */
using System;
namespace IrisWebServerFromDotNetUtil.Code.FTP
{
    public class FTPSettings
    {
        public class Data
        {
            public string ip_address { get; set; }
            public int port_no { get; set; }
            public string username { get; set; }
            public string password { get; set; }
            public bool use_ssl { get; set; }
        }

        /// <summary>
        /// The locals start as null, port -1 and SSL off, and are filled through the ref
        /// parameters; they are only packed into a Data object when DecryptFTPSettings returns
        /// true.
        /// </summary>
        public static Data Decode(string encrypted)
        {
            string ip_address = null;
            int port_no = -1;
            string username = null;
            string password = null;
            bool use_ssl = false;
            try
            {
                if (IrisServer.FTPSettings.DecryptFTPSettings(encrypted, ref ip_address, ref port_no, ref username, ref password, ref use_ssl) == false)
                {
                    return null;
                }

                return new Data
                {
                    ip_address = ip_address,
                    port_no = port_no,
                    username = username,
                    password = password,
                    use_ssl = use_ssl
                };
            }
            catch (Exception e) { }

            return null;
        }

        public static string Encode(Data data)
        {
            // The port is converted to its decimal string before being handed to the encryptor.
            return IrisServer.FTPSettings.EncryptFTPSettings(data.ip_address, data.port_no.ToString(), data.username, data.password, data.use_ssl);
        }
    }
}
