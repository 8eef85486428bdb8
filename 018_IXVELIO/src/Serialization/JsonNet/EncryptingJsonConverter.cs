using System;
using IXVELIO.Security.Cryptography;
using Newtonsoft.Json;

namespace IXVELIO.Serialization.JsonNet
{
    /// <summary>
    /// Keeps a string member encrypted in JSON: written as the encryptor's cipher text, read
    /// back as plain text. A derived converter picks the cipher in SetEncryptor. Null and empty
    /// strings are written and read as they are.
    /// </summary>
    public abstract class EncryptingJsonConverter : JsonConverter
    {
        protected Encryptor encryptor;

        protected EncryptingJsonConverter()
        {
            SetEncryptor();
        }

        public abstract void SetEncryptor();

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            string plain = value as string;
            writer.WriteValue(string.IsNullOrEmpty(plain) ? plain : encryptor.Encrypt(plain));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string cipher = reader.Value as string;
            return string.IsNullOrEmpty(cipher) ? cipher : encryptor.Decrypt(cipher);
        }
    }
}
