using System;
using System.Security.Cryptography;
using System.Text;

namespace IXVELIO.Security.Cryptography
{
    /// <summary>
    /// Symmetric string encryption under a pass phrase (AES, key from SHA-256 of the phrase, IV
    /// from MD5 of it), Base64 out. The same text under the same phrase always gives the same
    /// cipher text, so stored values can be compared encrypted.
    /// </summary>
    public class StringCrypt
    {
        private const string DEFAULT_KEY = "<STRING_CRYPT_KEY>";

        private readonly byte[] key;
        private readonly byte[] iv;

        public StringCrypt() : this(DEFAULT_KEY)
        {
        }

        public StringCrypt(string sKey)
        {
            byte[] phrase = Encoding.UTF8.GetBytes(sKey ?? "");
            using (var sha = SHA256.Create())
                key = sha.ComputeHash(phrase);
            using (var md5 = MD5.Create())
                iv = md5.ComputeHash(phrase);
        }

        public string Encrypt(string sPlainText)
        {
            if (sPlainText == null)
                return null;
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(key, iv))
            {
                byte[] input = Encoding.UTF8.GetBytes(sPlainText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(input, 0, input.Length));
            }
        }

        /// <summary>Text that was not encrypted under this phrase gives null.</summary>
        public string Decrypt(string sEncryptedText)
        {
            if (sEncryptedText == null)
                return null;
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(key, iv))
            {
                try
                {
                    byte[] input = Convert.FromBase64String(sEncryptedText);
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(input, 0, input.Length));
                }
                catch (Exception e) when (e is FormatException || e is CryptographicException)
                {
                    return null;
                }
            }
        }
    }
}
