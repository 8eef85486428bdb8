/*
 * Checks the JSON.NET helpers. A per-property converter keeps a password encrypted in JSON,
 * error-ignoring settings skip only the member that fails, and cloning through JSON gives a
 * separate object.
 */
using IXVELIO.DataTypeHandle;
using IXVELIO.Security.Cryptography;
using IXVELIO.Serialization.JsonNet;
using Newtonsoft.Json;
using Xunit;

namespace IXVELIO.Tests
{
    public class SerializationTests
    {
        public class TestEncryptingJsonConverter : EncryptingJsonConverter
        {
            public override void SetEncryptor()
            {
                // The base converter uses the `encryptor` field, which this override fills in.
                encryptor = new AES256CBCEncryptor("<SECRET_KEY>", "<SECRET_IV>");
            }
        }

        public class Credentials
        {
            public string user { get; set; }

            /// <summary>
            /// Only this property goes through the encrypting converter; `user` is written as plain
            /// text.
            /// </summary>
            [JsonConverter(typeof(TestEncryptingJsonConverter))]
            public string password { get; set; }
        }

        public class Numbers
        {
            public int a { get; set; }
            public int b { get; set; }
        }

        [Fact]
        public void EncryptingConverterKeepsOnlyCipherTextInJson()
        {
            string json = JsonConvert.SerializeObject(new Credentials { user = "u", password = "p4ss" });

            // The JSON holds only cipher text, which the converter decrypts again when reading.
            Assert.DoesNotContain("p4ss", json);
            Assert.Equal("p4ss", JsonConvert.DeserializeObject<Credentials>(json).password);
        }

        [Fact]
        public void ErrorIgnoringSettingsSkipTheBadMemberOnly()
        {
            var settings = JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored(null);
            // "a" cannot be read as an int. The error is ignored, so "a" keeps its default of 0
            // while "b" is still read.
            var numbers = JsonConvert.DeserializeObject<Numbers>("{\"a\":\"not a number\",\"b\":2}", settings);

            Assert.Equal(0, numbers.a);
            Assert.Equal(2, numbers.b);
        }

        [Fact]
        public void CloneByJsonSerializationMakesADeepCopy()
        {
            var original = new Credentials { user = "u", password = "p" };
            // The clone goes through JSON in both directions, so the password also passes through
            // the converter's encrypt and decrypt.
            var clone = ((object)original).CloneByJsonSerialization<Credentials>();

            Assert.NotSame(original, clone);
            Assert.Equal("p", clone.password);
        }
    }
}
