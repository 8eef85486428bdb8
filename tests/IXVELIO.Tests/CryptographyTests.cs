/*
 * Checks that `StringCrypt` round-trips text and returns null on a wrong key or on input that is
 * not its cipher text. Also checks that an `Encryptor` wrapping `AES256CBCEncryptor` produces
 * output that the inner encryptor can decrypt.
 */
using IXVELIO.Security.Cryptography;
using Xunit;

namespace IXVELIO.Tests
{
    public class CryptographyTests
    {
        [Fact]
        public void StringCryptRoundTripsAndDependsOnTheKey()
        {
            var crypt = new StringCrypt("key one");
            string encrypted = crypt.Encrypt("secret text");

            Assert.NotEqual("secret text", encrypted);
            Assert.Equal("secret text", crypt.Decrypt(encrypted));
            // Text that is not its cipher text gives null, as the licence readers expect.
            Assert.Null(new StringCrypt("key two").Decrypt(encrypted));
            // Input that is not in the cipher-text format also gives null rather than throwing.
            Assert.Null(crypt.Decrypt("not cipher text"));
        }

        [Fact]
        public void Aes256CbcRoundTripsThroughAWrappingEncryptor()
        {
            Encryptor aes = new AES256CBCEncryptor("<SECRET_KEY>", "<SECRET_IV>");
            // The wrapper is given the AES encryptor to work through.
            var wrapper = new Encryptor(aes);
            string encrypted = wrapper.Encrypt("{\"a\":1}");

            Assert.NotEqual("{\"a\":1}", encrypted);
            // The wrapper's output is decrypted by the inner encryptor directly, so both must use
            // the same format.
            Assert.Equal("{\"a\":1}", aes.Decrypt(encrypted));
        }
    }
}
