/*
 * Holds the settings for an external API connection and loads them from the system-info table.
 * Each setter returns early on an unchanged value, so OnPropertyChanged fires only on real
 * changes. The API key goes through the encrypting JSON converter whenever Json.NET serializes or
 * deserializes this object.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using IXVELIO.Object;
using System.Data;

namespace IrisWebServerLibrary.Curio
{
    /// <summary>
    /// Convenient class, used for Serialization and UI display
    /// </summary>
    public class APISettings : ObjectWithApplyDefaultValue
    {
        private string m_APIkey;
        /// <summary>
        /// Curio API Token
        /// </summary>
        [JsonConverter(typeof(IrisDB.Encryption.CredentialsEncryptingJsonConverter))]
        public string APIkey
        {
            get
            {
                return m_APIkey;
            }

            set
            {
                if (string.Equals(m_APIkey, value, StringComparison.Ordinal))
                {
                    return;
                }

                m_APIkey = value;
                this.OnPropertyChanged(nameof(APIkey));
            }
        }

        private string m_URI;
        /// <summary>
        /// Curio website URI
        /// </summary>
        public string URI
        {
            get
            {
                return m_URI;
            }

            set
            {
                if (string.Equals(m_URI, value, StringComparison.Ordinal))
                {
                    return;
                }

                m_URI = value;
                this.OnPropertyChanged(nameof(URI));
            }
        }

        private bool m_is_enabled = false;
        /// <summary>
        /// Whether if Curio API is enabled or not
        /// </summary>
        [DefaultValue(false)]
        public bool is_enabled
        {
            get
            {
                return m_is_enabled;
            }

            set
            {
                if (m_is_enabled == value)
                {
                    return;
                }

                m_is_enabled = value;
                this.OnPropertyChanged(nameof(is_enabled));
            }
        }

        private bool m_is_proxy_enabled = false;
        [DefaultValue(false)]
        public bool is_proxy_enabled
        {
            get
            {
                return m_is_proxy_enabled;
            }

            set
            {
                if (m_is_proxy_enabled == value)
                {
                    return;
                }

                m_is_proxy_enabled = value;
                this.OnPropertyChanged(nameof(is_proxy_enabled));
            }
        }

        /// <summary>
        /// Uses Json.NET defaults rather than the shared settings that Credentials passes; a JSON
        /// "null" yields null.
        /// </summary>
        public static APISettings Deserialize(string json)
        {
            return JsonConvert.DeserializeObject<APISettings>(json);
        }

        /// <summary>
        /// Returns null when db is null or any exception occurs. Returns an all-default instance
        /// when the "curioAPI" row is missing or its value1 is DBNull. Otherwise returns the object
        /// deserialized from the JSON stored in value1.
        /// </summary>
        public static APISettings GetAPISettingsFromDatabase(IrisDB.cPostGresDatabase db)
        {
            if(db == null)
            {
                return null;
            }

            try
            {
                var settings = new APISettings();

                DataRow row = db.System_GetSystemInfo("curioAPI");
                if(row != null && row["value1"] != DBNull.Value)
                {
                    settings = JsonConvert.DeserializeObject<APISettings>(row["value1"].ToString());
                }

                return settings;
            }
            catch(Exception)
            {

            }

            // Reached only after an exception. Callers must tell this null apart from the default
            // instance, which means no row is stored.
            return null;
        }
    }
}
