using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace IXVELIO.Security.Cryptography
{
    /// <summary>
    /// AES-256 in CBC mode with PKCS7 padding; the cipher text is Base64. The key and IV are
    /// the UTF-8 bytes of the strings given when those are 32 and 16 bytes long; other lengths
    /// are brought to size through SHA-256 (key) and MD5 (IV).
    /// </summary>
    public class AES256CBCEncryptor : Encryptor
    {
        private readonly byte[] key;
        private readonly byte[] iv;

        public AES256CBCEncryptor(string secretKey, string secretIV)
        {
            key = Encoding.UTF8.GetBytes(secretKey);
            if (key.Length != 32)
                using (var sha = SHA256.Create())
                    key = sha.ComputeHash(key);

            iv = Encoding.UTF8.GetBytes(secretIV);
            if (iv.Length != 16)
                using (var md5 = MD5.Create())
                    iv = md5.ComputeHash(iv);
        }

        private byte[] Process(bool forEncryption, byte[] input)
        {
            var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new AesEngine()), new Pkcs7Padding());
            cipher.Init(forEncryption, new ParametersWithIV(new KeyParameter(key), iv));
            return cipher.DoFinal(input);
        }

        public override string Encrypt(string plainText)
        {
            if (plainText == null)
                return null;
            return Convert.ToBase64String(Process(true, Encoding.UTF8.GetBytes(plainText)));
        }

        /// <summary>Text that is not this cipher's output throws (FormatException, InvalidCipherTextException ...).</summary>
        public override string Decrypt(string cipherText)
        {
            if (cipherText == null)
                return null;
            return Encoding.UTF8.GetString(Process(false, Convert.FromBase64String(cipherText)));
        }
    }
}
