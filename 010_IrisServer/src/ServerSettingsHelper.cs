/*
 * Turns a server connection record into one encrypted string and back. EncryptServerSettings
 * serializes the whole ServerSettings object to JSON and encrypts that text. DecryptServerSettings
 * decrypts and deserializes it, and ImportServerSettingsDBSFile feeds it a file's full contents.
 */
using CommonClass;
using Newtonsoft.Json;
using IXVELIO.Security.Cryptography;
using System;
using System.IO;

namespace IrisServer
{
    public class ServerSettingsHelper
    {
        public class ServerSettings
        {
            public string IPAddress { get; set; }
            public int Port { get; set; }
            public string User { get; set; }
            public string Password { get; set; }
        }
        public static ServerSettings DecryptServerSettings(string sEncryptedDatabaseSettings)
        {
            ServerSettings localSettings = null;
            try
            {

                if (sEncryptedDatabaseSettings != null)
                {
                    // Any exception from decrypting or parsing is caught, so both bad input and
                    // null input give null.
                    localSettings = JsonConvert.DeserializeObject<ServerSettings>(GetCrypter().Decrypt(sEncryptedDatabaseSettings));
                }
            }
            catch (Exception ex)
            {


            }
            return localSettings;
        }

        /// <summary>
        /// A new StringCrypt is made on each call; no instance is shared between calls.
        /// </summary>
        private static StringCrypt GetCrypter()
        {
            return new IXVELIO.Security.Cryptography.StringCrypt();
        }

        public static string EncryptServerSettings(ServerSettings settings)
        {
            string json = null;
            try
            {
                json = JsonConvert.SerializeObject(settings);

                return GetCrypter().Encrypt(json);
            }
            catch (Exception ex)
            {


            }
            // Only reached when serialization or encryption threw; null is then returned so
            // no unencrypted JSON text leaves this method.
            return null;
        }



        public static ServerSettings ImportServerSettingsDBSFile(string sFile)
        {
            // The file is read outside any try block, so a missing or unreadable file throws to
            // the caller.
            return DecryptServerSettings(File.ReadAllText(sFile));
        }

    }





}
