/*
 * Declares enums nested in the cPostGresDatabase partial class, along with plain settings,
 * relationship and result types used with it. The multiple-server helpers turn a config of server
 * IDs into a secret key and back. To make a key, the config is serialized to JSON with
 * Newtonsoft.Json and passed to CredentialsEncryptor.Encrypt. To read one, the key is decrypted
 * and the JSON deserialized. Both helpers catch their exceptions and report the outcome through a
 * LogicResult holding Success and error messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;


using Npgsql;

using Newtonsoft.Json; //Newtonsoft.Json require reference
using IXVELIO.DataTypeHandle;



namespace IrisDB
{
    public partial class cPostGresDatabase : IcDatabase, IDisposable
    {
        private enum ACCOUNTTYPE
        {
            IRIS = 0,
            ACTIVEDIRECTORY = 1,
        }

        public enum ANN_TYPE
        {
            STANDARD = 0,
            DATA_DETECTION = 1,
        }

        /// <summary>
        /// attachment_type of messages, as the chat stores it; IMAGE_FILE is an image sent as a
        /// file, which becomes IMAGE once its thumbnail is made.
        /// </summary>
        public enum ATTACHMENT_TYPE
        {
            BINARY = 0,
            IMAGE = 1,
            TEXT = 2,
            VIDEO = 3,
            BINARY_WITH_THUMBNAIL_DEPRECATED = 4,
            BINARY_WITH_THUMBNAIL = 5,
            IMAGE_FILE = 6,
        }

        public enum LogLevel
        {
            INFO = 0,
            WARNING = 1,
            ERROR = 2,
            CRITICAL = 3,
        }

        public enum QCReport_ConfigID
        {
            Default = 0,
            DefaultFromInstaller = -1,
        }
    }

    public class DBConnectionSettings
    {
        public bool UseCloudService { get; set; }

        public string IPAddress { get; set; }
        public string Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

    }

    public class MultipleServer
    {
        public class LogicResult
        {
            public bool Success { get; set; }
            public List<string> ErrMsgs { get; set; }

            /// <summary>
            /// ErrMsgs is created here so callers can Add to it without a null check; Success
            /// starts false until a helper sets it.
            /// </summary>
            public LogicResult()
            {
                this.ErrMsgs = new List<string>();
            }
        }


        public class MultipleServerConfig
        {
            public class ServerConfig
            {
                public string ID;
            }
            /// <summary>
            /// Public field that Newtonsoft.Json serializes by name; it stays null after
            /// deserializing JSON that lacks it.
            /// </summary>
            public List<ServerConfig> servers;

            public string Serialize()
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(this);
            }

            public static MultipleServerConfig Deserialize(string json)
            {
                // Empty input returns null without attempting a parse.
                if (json.IsNullOrEmpty())
                {
                    return null;
                }

                // Parse exceptions are swallowed, so malformed JSON and empty input both yield
                // null and callers cannot tell them apart.
                try
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<MultipleServerConfig>(json);
                }
                catch (Exception)
                {
                }
                return null;
            }
        }

        public class GenerateSecretKeyForMultipleServerResult : LogicResult
        {
            public string GeneratedSecretKey { get; set; }
        }

        public static GenerateSecretKeyForMultipleServerResult GenerateSecretKeyForMultipleServer(MultipleServerConfig config)
        {
            GenerateSecretKeyForMultipleServerResult result = new GenerateSecretKeyForMultipleServerResult();
            try
            {
                // The exception is thrown into this method's own catch, so the message ends up in
                // ErrMsgs and Success stays false.
                if (config == null)
                {
                    throw new Exception("Please provide multiple server config");
                }


                // The key is the encrypted JSON of the whole config;
                // GetMultipleServerConfigFromSecretKey reverses exactly this by decrypting and
                // then deserializing.
                string secretKey = new IrisDB.Encryption.CredentialsEncryptor().Encrypt(config.Serialize());

                result.GeneratedSecretKey = secretKey;
                result.Success = true;
            }
            catch (Exception ex)
            {
                // Success is set only after encryption succeeds, so on this path it stays false
                // and GeneratedSecretKey stays null.
                result.ErrMsgs.Add(ex.Message);
                return result;
            }

            return result;
        }

        public class GetMultipleServerConfigFromSecretKeyResult : LogicResult
        {
            public MultipleServerConfig Config { get; set; }
        }

        public static GetMultipleServerConfigFromSecretKeyResult GetMultipleServerConfigFromSecretKey(string secretKey)
        {
            GetMultipleServerConfigFromSecretKeyResult result = new GetMultipleServerConfigFromSecretKeyResult();
            try
            {
                // A null or empty key is not an error: the result reports Success true with Config
                // left null.
                if (secretKey.IsNullOrEmpty() == false)
                {
                    var encryptor = new IrisDB.Encryption.CredentialsEncryptor();
                    // Deserialize returns null instead of throwing on bad JSON, so text that is
                    // not a config also gives Success true with a null Config. Only exceptions
                    // thrown during decryption reach ErrMsgs.
                    result.Config = MultipleServerConfig.Deserialize(encryptor.Decrypt(secretKey));
                }

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.ErrMsgs.Add(ex.Message);
                return result;
            }

            return result;
        }
    }

    public class LicenceActivationCodeRelationship
    {
        public string License { get; set; }
        public string ActivationCode { get; set; }
    }

    public class LicenseToDelete
    {
        public List<int> toBeRemovedList { get; set; }

        public LicenseToDelete()
        {
            // The list is created here so it is never null unless a caller assigns null.
            toBeRemovedList = new List<int>();
        }
    }

    public class EmailActivationCodeRelationship
    {
        public string Email { get; set; }
        public string ActivationCode { get; set; }
    }

}
