/*
 * Wraps the encrypt and decrypt routines of IrisServer.FTPSettings in a plain Data object. Decode
 * turns an encrypted string into Data, and Encode turns Data back into an encrypted string.
 */
using IrisServer;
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
        /// Returns null when decryption reports false and also when it throws. The locals are
        /// copied into Data only on success.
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
                if (IrisServer.FTPSettings.DecryptFTPSettings(encrypted, ref ip_address, ref port_no, ref username, ref password, ref use_ssl))
                {
                    return new Data { ip_address = ip_address, port_no = port_no, username = username, password = password, use_ssl = use_ssl };
                }
            }
            catch (Exception)
            {

            }

            return null;
        }

        public static string Encode(Data data)
        {
            // The port is passed on as its decimal text, so 21 becomes "21". A null data argument
            // throws here.
            return IrisServer.FTPSettings.EncryptFTPSettings(data.ip_address, data.port_no.ToString(), data.username, data.password, data.use_ssl);
        }
    }
}
