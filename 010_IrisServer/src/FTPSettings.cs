/*
 * Packs FTP connection details into one newline-separated string and unpacks them.
 * EncryptFTPSettings writes the encrypted URL, port, username and password, followed by a plain
 * "1" or "0" SSL flag, five lines in all. DecryptFTPSettings expects that same order and count.
 */
using CommonClass;
using System;
using System.Linq;
using System.Text;

namespace IrisServer
{
    public class FTPSettings
    {
        /// <summary>
        /// There is no try block, so any exception from encryption reaches the caller instead of
        /// turning into null.
        /// </summary>
        public static string EncryptFTPSettings(string sUrl, string sPort, string sUsername, string sPassword, bool bUseSSL)
        {
            StringBuilder sbVariables = new StringBuilder();

            IXVELIO.Security.Cryptography.StringCrypt crypt = new IXVELIO.Security.Cryptography.StringCrypt();

            string sEncryptedUrl = crypt.Encrypt(sUrl);

            string sEncryptedPort = crypt.Encrypt(sPort);

            string sEncryptedUsername = crypt.Encrypt(sUsername);
            string sEncryptedPassword = crypt.Encrypt(sPassword);

            sbVariables.Append(sEncryptedUrl);
            sbVariables.AppendLine();

            sbVariables.Append(sEncryptedPort);
            sbVariables.AppendLine();

            sbVariables.Append(sEncryptedUsername);
            sbVariables.AppendLine();

            sbVariables.Append(sEncryptedPassword);
            sbVariables.AppendLine();

            // "1" is true, "0" is false
            if (bUseSSL == true)
            {
                sbVariables.Append("1");
            }
            else
            {
                sbVariables.Append("0");
            }

            return sbVariables.ToString();
        }

        public static bool DecryptFTPSettings(string sEncryptedFTPSettings, ref string sFTPIPAddress, ref int iPort, ref string sFTPUsername, ref string sFTPPassword, ref bool bUseSSL)
        {

            if (sEncryptedFTPSettings != null)
            {
                // split by lineterminator
                string[] sSettings = sEncryptedFTPSettings.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                // Five parts are required: the four encrypted lines plus the flag, which has no
                // trailing newline. Any other count returns false without touching the outputs.
                if (sSettings.Length == 5)
                {
                    IXVELIO.Security.Cryptography.StringCrypt crypt = new IXVELIO.Security.Cryptography.StringCrypt();
                    try
                    {
                        sFTPIPAddress = crypt.Decrypt(sSettings[0]) ?? throw new FormatException();
                        // The port is decrypted and parsed in one step; a null decryption or
                        // non-numeric text throws, and the method returns false.
                        iPort = Convert.ToInt32(crypt.Decrypt(sSettings[1]) ?? throw new FormatException());
                        sFTPUsername = crypt.Decrypt(sSettings[2]) ?? throw new FormatException();
                        sFTPPassword = crypt.Decrypt(sSettings[3]) ?? throw new FormatException();
                        // The ref outputs are assigned in order, so a failure on the username or
                        // password leaves the address and port already changed while false is
                        // returned.
                        bUseSSL = ((sSettings[4] == "1") ? true : false);
                        return true;
                    }
                    catch (Exception ex)
                    {


                    }
                }
            }
            return false;
        }

        
    }

}
