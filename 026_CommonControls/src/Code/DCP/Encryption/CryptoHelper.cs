/*
 * Loads an RSA private key from PEM bytes by trying a list of passphrases, and an X.509
 * certificate from raw bytes. It then checks that the two belong together by encrypting a fixed
 * test message with the certificate's public key and decrypting it with the private key. Parsing
 * uses BouncyCastle, and the key is turned into a .NET RSACryptoServiceProvider, so the matching
 * and decryption helpers work on .NET types. Key, certificate and decryption failures are reported
 * as null, false or an empty array instead of being thrown.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace CommonControls.Code.DCP.Encryption
{
    public class CryptoHelper
    {
        /// <summary>
        /// Hands a fixed passphrase to PemReader; GetPassword returns a copy, so whatever the
        /// reader does to the returned array leaves the stored password intact.
        /// </summary>
        public class PasswordStore : IPasswordFinder
        {
            private char[] password;
            public PasswordStore(char[] password)
            {
                this.password = password;
            }

            public char[] GetPassword()
            {
                return (char[])password.Clone();
            }
        }
        public class PrivateKeyData
        {
            public RSACryptoServiceProvider privateKey { get; set; }
            public string passphrase { get; set; }
        }
        /// <summary>
        /// Fixed plaintext for IsMatchingKeyPairs; these bytes must come back unchanged after an
        /// encrypt and decrypt round trip.
        /// </summary>
        public static byte[] testBytes = Encoding.ASCII.GetBytes("Hello world!");
        /// <summary>
        /// Returns the key opened by the first passphrase that works, or null when the data is
        /// empty or no passphrase works. With no list, only one attempt is made, without a
        /// passphrase.
        /// </summary>
        public static PrivateKeyData LoadPrivateKeyFromPEM(byte[] fileData, List<string> passphraseTryList = null)
        {
            if (fileData.IsNullOrEmpty())
            {
                return null;
            }
            if (passphraseTryList == null)
            {
                passphraseTryList = new List<string> { null };
            }
            // Sorts the caller's list in place; the default comparer puts null before any string,
            // so {"b", null, "a"} is tried as null, "a", "b", and the attempt without a passphrase
            // comes first.
            passphraseTryList.Sort();
            foreach (var passphrase in passphraseTryList)
            {
                // A new reader over the same bytes is made for each attempt, since a failed read
                // leaves the earlier stream partly consumed.
                using (StreamReader stringReader = new StreamReader(new MemoryStream(fileData)))
                {
                    PemReader pemReader = null;
                    if (!passphrase.IsNullOrEmpty())
                    {
                        try
                        {
                            var passwordFinder = new PasswordStore(passphrase.ToCharArray());
                            pemReader = new PemReader(stringReader, passwordFinder);
                        }
                        catch { }
                    }
                    else
                    {
                        try
                        {
                            pemReader = new PemReader(stringReader);
                        }
                        catch { }

                    }
                    if (pemReader != null)
                    {
                        try
                        {
                            var keyPairObject = pemReader.ReadObject();
                            if (keyPairObject == null)
                            {
                                throw new Exception("fail to read pem");
                            }
                            // Anything other than a key pair counts as a failure for this
                            // passphrase; the throws here land in the empty catch below, which
                            // moves on to the next passphrase.
                            var keyPair = keyPairObject as AsymmetricCipherKeyPair;
                            if (keyPair == null)
                            {
                                throw new Exception("fail to read pem");
                            }
                            // The private part must be RSA CRT parameters; any other key type
                            // makes the cast throw, and this attempt is skipped. The passphrase
                            // that worked is returned so that callers can reuse it.
                            return new PrivateKeyData
                            {
                                privateKey = (RSACryptoServiceProvider)DotNetUtilities.ToRSA((RsaPrivateCrtKeyParameters)keyPair.Private),
                                passphrase = passphrase
                            };
                        }
                        catch
                        { }
                    }
                }
            }
            return null;
        }

        public static X509Certificate2 LoadPublicCertificate(byte[] fileData)
        {
            if (fileData.IsNullOrEmpty())
            {
                return null;
            }
            try
            {
                // Malformed bytes make the constructor throw, which is reported as null.
                return new X509Certificate2(fileData);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Equal bytes after the round trip mean the keys match. Any failure yields false,
        /// including a certificate whose key is not an RSACryptoServiceProvider or a padding
        /// mismatch. OAEP selects the padding for both steps.
        /// </summary>
        public static bool IsMatchingKeyPairs(RSACryptoServiceProvider privateRSA, X509Certificate2 publicCert, bool OAEP = true)
        {
            try
            {
                var data = testBytes;
                var encrypted = ((RSACryptoServiceProvider)publicCert.PublicKey.Key).Encrypt(data, OAEP);
                return privateRSA.Decrypt(encrypted, OAEP).SequenceEqual(data);
            }
            catch
            {

            }
            return false;
        }

        public static byte[] DecryptWithPrivateKey(RSACryptoServiceProvider privateRSA, string data, bool OAEP = true)
        {
            // Invalid Base64 throws from here, because only the decryption below is guarded; a
            // decryption failure returns an empty array instead.
            var payload = Convert.FromBase64String(data);
            try
            {
                return privateRSA.Decrypt(payload, OAEP);
            }
            catch (System.Exception)
            {
            }
            return new byte[0];
        }

    }
}
