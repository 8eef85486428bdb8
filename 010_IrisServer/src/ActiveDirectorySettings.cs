/*
 * Packs an Active Directory server address, port and SSL flag into one newline-separated string,
 * and unpacks it again. EncryptActiveDirectorySettings writes the encrypted address, the encrypted
 * port and a plain "1" or "0" flag as three lines. DecryptActiveDirectorySettings splits on the
 * same Environment.NewLine that AppendLine wrote, so the two round-trip only when both run with
 * the same line ending.
 */
using CommonClass;
using System;
using System.Linq;
using System.Text;

namespace IrisServer
{
    public class ActiveDirectorySettings
    {
        public static bool DecryptActiveDirectorySettings(string sEncryptedActiveDirectorySettings, ref string sActiveDirectoryIPAddress, ref int iActiveDirectoryPort, ref bool bActiveDirectoryUseSSL)
        {
            if (sEncryptedActiveDirectorySettings != null)
            {
                // split by lineterminator
                string[] sSettings = sEncryptedActiveDirectorySettings.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                // The flag line has no trailing newline, so a well-formed string splits into
                // exactly three parts. A string that ends in a newline splits into four parts and
                // returns false.
                if (sSettings.Length == 3)
                {

                    try
                    {
                        IXVELIO.Security.Cryptography.StringCrypt crypter = new IXVELIO.Security.Cryptography.StringCrypt();
                        // The outputs are written one by one, so if a later step fails, the
                        // caller's address may already be changed even though false is returned.
                        sActiveDirectoryIPAddress = crypter.Decrypt(sSettings[0]) ?? throw new FormatException();

                        string sActiveDirectoryPort = crypter.Decrypt(sSettings[1]) ?? throw new FormatException();
                        // A port that is not numeric makes Convert.ToInt32 throw; the exception is
                        // caught below and the method returns false.
                        iActiveDirectoryPort = Convert.ToInt32(sActiveDirectoryPort);

                        // "1" is true, anything else is false
                        bActiveDirectoryUseSSL = ((sSettings[2] == "1") ? true : false);

                        return true;
                    }
                    catch (Exception ex)
                    {
                    }

                }
            }

            return false;
        }

        public static string EncryptActiveDirectorySettings(string sADIPAddress, string sADPort, bool bUseSSL)
        {
            try
            {
                StringBuilder sbADString = new StringBuilder();

                IXVELIO.Security.Cryptography.StringCrypt crypt = new IXVELIO.Security.Cryptography.StringCrypt();

                // address and port will be encrypted
                string sEncryptedAddress = crypt.Encrypt(sADIPAddress);
                string sEncryptedPort = crypt.Encrypt(sADPort);

                // address and port
                sbADString.Append(sEncryptedAddress);
                sbADString.AppendLine();

                sbADString.Append(sEncryptedPort);
                sbADString.AppendLine();


                // the SSL flag is written unencrypted as "1" or "0"
                if (bUseSSL == true)
                {
                    sbADString.Append("1");
                }
                else
                {
                    sbADString.Append("0");
                }

                return sbADString.ToString();

            }
            catch (Exception ex)
            {


            }
            return null;
        }
    }

}
