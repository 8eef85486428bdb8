/*
 * Holds database connection details for the site and converts them to and from indented JSON,
 * using one shared set of Json.NET settings. The password stays plain text in memory and passes
 * through CredentialsEncryptingJsonConverter on both serialization and deserialization. Copies
 * made by Clone and CloneWithSerializeString are therefore JSON round trips, not field-by-field
 * copies.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using IrisDB.Encryption;
using Newtonsoft.Json;
using IXVELIO.Object;
using IXVELIO.Serialization;
using IXVELIO.Serialization.JsonNet;

namespace IrisWebServerLibrary.Database
{
    /// <summary>
    /// Class, which wraps required DB credentials for the Iris Platform Site.
    /// </summary>
    public class Credentials : ObjectWithApplyDefaultValue, ISerializable
    {
        /// <summary>
        /// Shared by Serialize and Deserialize; replacing or changing this public static instance
        /// alters every later round trip.
        /// </summary>
        public static JsonSerializerSettings jsonSerializerSettings = JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored();

        private string m_Host;
        /// <summary>
        /// Database server host IP or hostname
        /// </summary>
        [DefaultValue("localhost")]
        public string Host
        {
            get
            {
                return m_Host;
            }
            set
            {
                if (string.Equals(m_Host, value, StringComparison.Ordinal))
                {
                    return;
                }

                m_Host = value;
                OnPropertyChanged(nameof(Host));
            }
        }

        /// <summary>
        /// Nullable, so an absent port stays null. Range and DefaultValue are only attributes, and
        /// the setter itself accepts any value.
        /// </summary>
        private int? m_Port;
        /// <summary>
        /// Database server port number
        /// </summary>
        [DefaultValue(5432)]
        [Range(0, 65535)]
        public int? Port
        {
            get
            {
                return m_Port;
            }
            set
            {
                if (m_Port == value)
                {
                    return;
                }

                m_Port = value;
                OnPropertyChanged(nameof(Port));
            }
        }

        private bool m_UseSSL;
        /// <summary>
        /// Whether if database server requires SSL / TLS connection
        /// </summary>
        [DefaultValue(true)]
        public bool UseSSL
        {
            get
            {
                return m_UseSSL;
            }

            set
            {
                if (m_UseSSL == value)
                {
                    return;
                }

                m_UseSSL = value;
                OnPropertyChanged(nameof(UseSSL));
            }
        }

        private string m_UserName;
        /// <summary>
        /// Database username credential
        /// </summary>
        public string UserName
        {
            get
            {
                return m_UserName;
            }

            set
            {
                if (string.Equals(m_UserName, value, StringComparison.Ordinal))
                {
                    return;
                }

                m_UserName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        private string m_Password;
        /// <summary>
        /// Database user password credential
        /// <para>[Note] Plain text field, only encrypted while serialization</para>
        /// </summary>
        [JsonConverter(typeof(CredentialsEncryptingJsonConverter))]
        public string Password
        {
            get
            {
                return m_Password;
            }

            set
            {
                if (string.Equals(m_Password, value, StringComparison.Ordinal))
                {
                    return;
                }

                m_Password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// Serialize credential data
        /// <para>Be carefull, it is static methods that will serialize the argument!</para>
        /// </summary>
        public static string Serialize(Credentials data)
        {
            // Produces indented output; serializing a null argument returns the JSON text "null".
            return JsonConvert.SerializeObject(data, Formatting.Indented, jsonSerializerSettings);
        }

        /// <summary>
        /// Serialize current credential data
        /// </summary>
        public string Serialize()
        {
            return Credentials.Serialize(this);
        }

        /// <summary>
        /// Deserialize passed json string to Credentials object
        /// </summary>
        public static Credentials Deserialize(string json)
        {
            return JsonConvert.DeserializeObject<Credentials>(json, jsonSerializerSettings);
        }

        /// <summary>
        /// Deep copy made by serializing and then deserializing, so the password goes through the
        /// converter in both directions and only JSON-serialized members carry over.
        /// </summary>
        public Credentials Clone()
        {
            return Credentials.Deserialize(Serialize());
        }

        public CredentialsWithInitialSerializeString CloneWithSerializeString()
        {
            // The object is serialized once, so the stored string and the copy reflect the same
            // state even if this object changes later.
            var serializeStr = this.Serialize();

            return new CredentialsWithInitialSerializeString()
            {
                data = Credentials.Deserialize(serializeStr),
                serializeString = serializeStr
            };
        }
    }


    /// <summary>
    /// Pairs a Credentials copy with its serialized text through the generic base; it adds no
    /// members of its own.
    /// </summary>
    public class CredentialsWithInitialSerializeString : DataWithInitialSerializeString<Credentials>
    {

    }
}
