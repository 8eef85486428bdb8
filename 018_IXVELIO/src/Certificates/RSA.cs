using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace IXVELIO.Certificates
{
    public class RSA
    {
        private const string _begin = "-----BEGIN ";
        private const string _end = "-----END ";
        private const string _private = "PRIVATE KEY";
        private const string _public = "PUBLIC KEY";
        private const string _rsaPublic = "RSA PUBLIC KEY";
        private class _pemHeaders : Dictionary<string, string>
        {
        }

        /// <summary>
        /// From the OpenSSL documentation for the PEM header Proc-Type.
        /// General pattern is:
        /// [Proc-Type: 4,ENCRYPTED
        ///  DEK - info: DES - EDE3,D0E9B75FB379481D]
        /// "The Proc-Type header must be the first header line of an encapsulated PEM message if the 
        ///  message is encrypted “ENCRYPTED”. It specifies that the message is to be parsed by a PEM 
        ///  module and is to be treated specially (i.e., interpreted differently from a “standard” 
        ///  RFC 2045 message). The value 4 means that 4 processing steps (in the PEM sense) were carried out:
        ///    1.Proprietary techniques are used to identify recipient’s public key.
        ///    2.Proprietary techniques are used to generate unique IV for this message.
        ///    3.An RFC 1421 body is constructed from the original message according to the definition on page 6.
        ///    4.Proprietary techniques are used to encrypt the RFC 1421 message body with the session key.
        ///  This header is required for all PEM messages."
        /// </summary>
        private sealed class _alg
        {
            public enum BaseAlg
            {
                AES_128,
                AES_192,
                AES_256,
                BF,
                DES,
                DES_EDE,
                DES_EDE3,
                RC2,
                RC2_40,
                RC2_64,
            }
            public enum Mode
            {
                CBC,
                CFB,
                ECB,
                OFB,
            }

            private BaseAlg _baseAlg;
            private Mode _mode;

            /// <summary>
            /// Parse the Base algo and mode from the "DEK-Info"
            /// </summary>
            /// <param name="alg">In the form of algorithm-mode, i.e. "DES-EDE3-CBC"</param>
            public _alg(string alg)
            {
                try
                {
                    _mode = Mode.ECB;
                    switch (alg.Trim())
                    {
                        case "DES-EDE":
                            _baseAlg = BaseAlg.DES_EDE;
                            return;
                        case "DES-EDE3":
                            _baseAlg = BaseAlg.DES_EDE3;
                            return;
                        default:
                            var dash = alg.LastIndexOf('-');
                            if (dash >= 0)
                            {
                                _baseAlg = (BaseAlg) _parseVal(typeof(BaseAlg), alg.Before(dash));
                                _mode = (Mode) _parseVal(typeof(Mode), alg.After(dash));
                                return;
                            }
                            break;
                    }
                }
                catch (ArgumentException e)
                {
                    Log.Exception(e);
                }
                throw new ArgumentException("Unknown DEK algorithm '{0}'", alg);
            }

            public BaseAlg AlgBase
            {
                get { return _baseAlg; }
            }

            public Mode AlgMode
            {
                get { return _mode; }
            }

            // use .NET 2.0 Enum.Parse()
            private Func<Type, string, Enum> _parseVal = (t, s) =>
            {
                s = s.Replace('-', '_'); // 'Triple-DES' -> 'Triple_DES' for FX 2 & 3
                return (Enum) Enum.Parse(t, s);
            };
        }

        /// <summary>
        /// Load RSA key from PEM format string
        /// </summary>
        /// <param name="data">The key data</param>
        public static RSACryptoServiceProvider FromPem(string data)
        {
            return FromPem(data, null);
        }

        /// <summary>
        /// Load RSA key from PEM format string
        /// </summary>
        /// <param name="data">The key data</param>
        /// <param name="passKey">An optional passkey if the data is encrypted.</param>
        public static RSACryptoServiceProvider FromPem(string data, string passKey)
        {
            using (var reader = new StringReader(data))
            {
                var header = reader.ReadLine();
                if (header.NotNull() && header.StartsWith(_begin))
                {
                    header = header.Substring(_begin.Length);
                    var dash = header.IndexOf('-');
                    if (dash > 0)
                    {
                        var type = header.Before(dash);
                        return _loadPem(reader, type, passKey);
                    }
                }
            }
            throw new ArgumentException("This is not valid PEM format", "data",
                new FormatException("PEM start identifier is invalid or not found."));
        }

        /// <summary>
        /// Load the RSA private key from the string.
        /// </summary>
        /// <param name="reader">The StringReader containing the PEM formatted data.</param>
        /// <param name="type">The type of key, i.e. 'PRIVATE KEY' or 'PUBLIC KEY'.</param>
        /// <returns>The RSACryptoServiceProvider containing the loaded key.</returns>
        private static RSACryptoServiceProvider _loadPem(StringReader reader, string type, string passkey)
        {
            var line = "";
            var end = _end + type;
            var headers = new _pemHeaders();
            var body = new StringBuilder();

            // read the PEM encapsulated key.
            while ((line = reader.ReadLine()) != null && (line.IndexOf(end) == -1))
            {
                if (line == null)
                    throw new FormatException("PEM end identifier is invalid or not found.");

                var ix = line.IndexOf(':');
                if (ix >= 0)
                {
                    // We have a header
                    var name = line.Substring(0, ix).Trim();
                    if (name.StartsWith("X-"))
                    {
                        name = name.Substring(2); // remove the X- prefix in RFC 1421
                    }
                    var value = line.After(ix).Trim();

                    if (!headers.ContainsKey(name))
                    {
                        headers.Add(name, value);
                    }
                    else
                        throw new FormatException("Duplicate header {0} in PEM data.".Substitute(name));
                }
                else
                {
                    body.Append(line);
                }
            }

            // Lines must be base64 encoded and cannot be empty. Block size is four chars only (no line continuations).
            if (body.Length % 4 != 0)
                throw new FormatException("PEM data is invalid or truncated.");

            return _createPem(type, headers, Convert.FromBase64String(body.ToString()), passkey);
        }

        private static RSACryptoServiceProvider _createPem(string type, _pemHeaders headers, byte[] body,
            string passkey)
        {
            if (type.EndsWith(_private))
            {
                return _fromPrivateKey(type, headers, body, passkey);
            }
            else
                throw new NotSupportedException(
                    "Import of {0} is not supported. Only RSA private key import is supported.".Substitute(type));
        }

        private static RSACryptoServiceProvider _fromPrivateKey(string type, _pemHeaders headers, byte[] body,
            string passkey)
        {
            // import type is 'RSA PRIVATE KEY'
            type = type.Before(type.Length - _private.Length).Trim();
            if (headers.TryGet("Proc-Type") == "4,ENCRYPTED")
            {
                if (passkey.IsEmpty())
                    throw new ArgumentException("Passkey is mandatory for encrypted PEM object");

                // get the type of private key coding.
                var deki = headers.TryGet("DEK-Info").Split(',');
                if (deki.Length > 1)
                {
                    var alg = new _alg(deki[0]);

                    // the salt is converted from HEX to bytes.
                    var sl = deki[1].Length;
                    byte[] salt = new byte[sl / 2];
                    for (var i = 0; i < sl / 2; ++i)
                    {
                        var hexDig = deki[1].Substring(2 * i, 2);
                        salt[i] = byte.Parse(hexDig, NumberStyles.AllowHexSpecifier);
                    }

                    body = _decodePem(body, passkey, alg, salt);
                    if (body != null)
                    {
                        return _decodeRsaPrivateKey(body);
                    }
                }
                else
                    throw new FormatException("DEK information is invalid or truncated.");
            }

            return _decodeRsaPrivateKey(body);
        }

        private static byte[] _padInt(byte[] value, int length)
        {
            if (value.Length >= length)
                return value;
            var padded = new byte[length];
            Array.Copy(value, 0, padded, length - value.Length, value.Length);
            return padded;
        }

        private static Func<BinaryReader, byte[]> _readInt = r =>
        {
            int s = _getIntSize(r);
            return r.ReadBytes(s);
        };

        private static Func<BinaryReader, int> _getIntSize = (reader) =>
        {
            byte lowbyte = 0x00;
            byte highbyte = 0x00;
            int count = 0;
            byte check = reader.ReadByte();
            if (check != 0x02)
                return 0;

            check = reader.ReadByte();

            if (check == 0x81)
            {
                count = reader.ReadByte();
            }
            else if (check == 0x82)
            {
                highbyte = reader.ReadByte();
                lowbyte = reader.ReadByte();
                byte[] modint = {lowbyte, highbyte, 0x00, 0x00};
                count = BitConverter.ToInt32(modint, 0);
            }
            else
            {
                count = check;
            }

            while (reader.ReadByte() == 0x00)
            {
                count -= 1;
            }

            reader.BaseStream.Seek(-1, SeekOrigin.Current);
            return count;
        };

        /// <summary>
        /// The OpenSSL private key is a PKCS#1 structure encoded in ASN.1, the following implementation assumes a PKCS#1 key.
        /// 
        ///PrivateKey ::= SEQUENCE {
        ///version Version,//(0)
        ///modulus           INTEGER,  -- n
        ///publicExponent    INTEGER,  -- e
        ///privateExponent   INTEGER,  -- d
        ///prime1            INTEGER,  -- p
        ///prime2            INTEGER,  -- q
        ///exponent1         INTEGER,  -- d mod(p - 1)
        ///exponent2         INTEGER,  -- d mod(q - 1)
        ///coefficient       INTEGER,  -- (inverse of q) mod p
        ///otherPrimeInfos   OtherPrimeInfos OPTIONAL }
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        private static RSACryptoServiceProvider _decodeRsaPrivateKey(byte[] body)
        {
            // wrap Memory Stream with BinaryReader for easy reading 
            using (var mem = new MemoryStream(body))
            using (var reader = new BinaryReader(mem))
            {
                try
                {
                    ushort twobytes = reader.ReadUInt16();
                    if (twobytes == 0x8130) // data read as little endian 
                        reader.ReadByte();
                    else if (twobytes == 0x8230)
                        reader.ReadInt16();
                    else
                        return null;

                    twobytes = reader.ReadUInt16();
                    if (twobytes != 0x0102)
                        return null;

                    if (reader.ReadByte() != 0x00)
                        return null;

                    byte[] MODULUS = _readInt(reader);
                    byte[] E = _readInt(reader);
                    byte[] D = _readInt(reader);
                    byte[] P = _readInt(reader);
                    byte[] Q = _readInt(reader);
                    byte[] DP = _readInt(reader);
                    byte[] DQ = _readInt(reader);
                    byte[] IQ = _readInt(reader);

                    var provider = new RSACryptoServiceProvider();
                    var half = (MODULUS.Length + 1) / 2;
                    var paras = new RSAParameters()
                    {
                        Modulus = MODULUS,
                        Exponent = E,
                        D = _padInt(D, MODULUS.Length),
                        P = _padInt(P, half),
                        Q = _padInt(Q, half),
                        DP = _padInt(DP, half),
                        DQ = _padInt(DQ, half),
                        InverseQ = _padInt(IQ, half)
                    };

                    provider.ImportParameters(paras);
                    return provider;
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                }
                finally
                {
                    reader.Close();
                }
            }

            return null;
        }

        private static byte[] _decodePem(byte[] body, string passkey, _alg alg, byte[] salt)
        {
            // encrypted only supports 3DES-CBC keys
            if (alg.AlgBase != _alg.BaseAlg.DES_EDE3 || alg.AlgMode != _alg.Mode.CBC)
                throw new NotSupportedException("Only 3DES-CBC keys are supported.");

            var key = _get3DesKey(salt, passkey);
            if (key == null)
                throw new ApplicationException("Unable to calculate 3DES key for decryption.");

            var bytes = _decryptRsaKey(body, key, salt);
            if (bytes == null)
                throw new ApplicationException("Unable to decrypt RSA private key.");

            return bytes;
        }

        /// <summary>
        /// Decrypt the key using TripleDES
        /// </summary>
        /// <param name="body">The encrypted data.</param>
        /// <param name="desKey">The 3DES key (derived from passkey).</param>
        /// <param name="iv">The salt used to generate the key.</param>
        /// <returns></returns>
        private static byte[] _decryptRsaKey(byte[] body, byte[] desKey, byte[] iv)
        {
            byte[] bytes = null;
            using (MemoryStream msDecrypt = new MemoryStream())
            {
                var des = TripleDES.Create();
                des.Key = desKey;
                des.IV = iv; // OpenSSL uses the IV parameter as the Salt.

                try
                {
                    using (var cs = new CryptoStream(msDecrypt, des.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(body, 0, body.Length);
                        cs.Close();
                    }
                    bytes = msDecrypt.ToArray();
                }
                catch (CryptographicException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    Log.Exception(e, "Failed to write crypto stream.");
                }
            }
            return bytes;
        }

        /// <summary>
        /// Derive the 3DES secret key from the secret phrase and salt provided in the PEM file.
        /// </summary>
        /// <param name="salt">The salt obtained from the DEK-Info PEM entry.</param>
        /// <param name="passkey">The passkey for decrypting the key.</param>
        /// <returns></returns>
        private static byte[] _get3DesKey(byte[] salt, string passkey)
        {
            const int KEY_LEN = 16;
            const int ROUNDS = 2;
            const int ITERATION = 1;

            byte[] keymaterial = new byte[KEY_LEN * ROUNDS];
            byte[] pass = Encoding.ASCII.GetBytes(passkey);
            byte[] data00 = new byte[salt.Length + pass.Length];

            Array.Copy(pass, data00, pass.Length);
            Array.Copy(salt, 0, data00, pass.Length, salt.Length);

            var md5 = new MD5CryptoServiceProvider();
            byte[] result = null;
            byte[] hashtarget = new byte[KEY_LEN + data00.Length];

            for (var j = 0; j < ROUNDS; j++)
            {
                if (j == 0)
                    result = data00;
                else
                {
                    Array.Copy(result, hashtarget, result.Length);
                    Array.Copy(data00, 0, hashtarget, result.Length, data00.Length);
                    result = hashtarget;
                }

                for (var i = 0; i < ITERATION; i++)
                    result = md5.ComputeHash(result);

                Array.Copy(result, 0, keymaterial, j * KEY_LEN, result.Length);
            }

            byte[] key3Des = new byte[24];
            Array.Copy(keymaterial, key3Des, key3Des.Length);
            return key3Des;
        }
    }
}
