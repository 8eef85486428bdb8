/*
 * Builds RSA key pairs and X.509 certificates with BouncyCastle, then writes them to PEM files.
 * There are two entry points: a single self-signed certificate, or a three-level root,
 * intermediate and leaf chain. For each level of the chain, the private key is written to disk
 * first, and GetDnQualifier then reads that file back. From it, GetDnQualifier derives a DN
 * qualifier string and an AuthorityKeyIdentifier. Both are stored on that level's config before
 * the certificate is built, because BuildDistinguishedName and the certificate generators read
 * them from the config. Failures in the public methods come back as a GenerationResult, not as
 * exceptions.
 */
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using IXVELIO.DataTypeHandle;
using System;
using System.IO;

namespace CommonControls.Code.DCP.Encryption
{
    public class CertificateGenerator
    {
        private const int DefaultKeySize = 2048;
        private const string SignatureAlgorithm = "SHA256WithRSA";
        /// <summary>
        /// The number of days each chain certificate's validity is moved back from the moment of
        /// creation. It is static and not readonly, so every call in the process shares the current
        /// value.
        /// </summary>
        private static int GetNotBeforeDateBufferNoOfDays = 30;

        /// <summary>
        /// Holds the caller's input and, during chain generation, per-level state. Serial,
        /// DnQualifier and AuthorityKeyIdentifier are filled in by GenerateCertificateChain for
        /// each level.
        /// </summary>
        public class CertificateConfig
        {
            public string OrganizationName { get; set; } = "DorsaDex";
            public string OrganizationUnit { get; set; } = "DorsaDex";
            public string CommonName { get; set; } = "smpte-430-2";
            public string PrivateKeyPassphrase { get; set; }
            /// <summary>
            /// The default of 365000 days is about a thousand years. The root gets the full value,
            /// the intermediate one day less and the leaf two days less.
            /// </summary>
            public int ValidDays { get; set; } = 365000;
            public int KeySize { get; set; } = DefaultKeySize;
            public string OutputDirectory { get; set; }
            /// <summary>
            /// Chain generation overwrites this with fixed values. The single self-signed path
            /// ignores it and draws a random serial.
            /// </summary>
            public Org.BouncyCastle.Math.BigInteger Serial { get; set; }
            /// <summary>
            /// BuildDistinguishedName uses this as the DN qualifier attribute whenever no explicit
            /// qualifier is passed to it.
            /// </summary>
            public string DnQualifier { get; set; }
            public AuthorityKeyIdentifier AuthorityKeyIdentifier { get; set; }
        }

        /// <summary>
        /// On failure, Success is false, Error holds the exception message and both paths stay
        /// null.
        /// </summary>
        public class GenerationResult
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public string Error { get; set; }
            public string PublicCertPath { get; set; }
            public string PrivateKeyPath { get; set; }
        }

        public class DnQualifierResult
        {
            public string DnQualifier { get; set; }
            public AuthorityKeyIdentifier AuthorityKeyIdentifier { get; set; }
        }

        /// <summary>
        /// Loads an RSA private key from a PEM file and rebuilds its public key in DER form. It
        /// hashes that encoding with SHA-1 after dropping its first 24 bytes. The Base64 of the
        /// hash becomes the DN qualifier, and the raw hash becomes the key identifier of the
        /// returned AuthorityKeyIdentifier. The issuer name and serial of that identifier come from
        /// the arguments. A null CA_DirName means the root case.
        /// </summary>
        public static DnQualifierResult GetDnQualifier(CertificateConfig config, string keyFilePath, Org.BouncyCastle.Math.BigInteger CA_SerialNumber, X509Name CA_DirName, string password = null)
        {
            byte[] publicKeyDer;
            using (StreamReader sr = File.OpenText(keyFilePath))
            {
                // A password finder is attached only when a non-empty password is given. An empty
                // string reads the file as unencrypted PEM.
                PemReader pemReader = string.IsNullOrEmpty(password)
                    ? new PemReader(sr)
                    : new PemReader(sr, new PasswordFinder(password));

                object pemObject = pemReader.ReadObject();
                if (pemObject == null)
                    throw new InvalidDataException("Could not parse a valid PEM structure.");

                AsymmetricKeyParameter privateKeyParam;
                // PEM private keys can come back as a full key pair or as a bare key parameter, so
                // both shapes are accepted here.
                if (pemObject is AsymmetricCipherKeyPair keyPair)
                    privateKeyParam = keyPair.Private;
                else if (pemObject is AsymmetricKeyParameter keyParam)
                    privateKeyParam = keyParam;
                else
                    throw new InvalidCastException("Unsupported private key structure.");

                // This cast throws InvalidCastException for any key that is not an RSA key with
                // CRT parameters.
                RsaPrivateCrtKeyParameters rsaPriv = (RsaPrivateCrtKeyParameters)privateKeyParam;

                // The public key is rebuilt from the modulus and public exponent alone, so the
                // result depends only on the key and not on how the file stored it.
                publicKeyDer = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(
                        new RsaKeyParameters(false, rsaPriv.Modulus, rsaPriv.PublicExponent))
                    .GetDerEncoded();
            }
            // The length must be greater than 24 so that at least one byte is left to hash. For
            // example, a 100-byte encoding leaves 76 bytes.
            if (publicKeyDer.Length <= 24)
                throw new InvalidOperationException("Public key data is too short to skip 24 bytes.");
            byte[] publicKeyNoPrefix = new byte[publicKeyDer.Length - 24];
            Buffer.BlockCopy(publicKeyDer, 24, publicKeyNoPrefix, 0, publicKeyNoPrefix.Length);
            byte[] sha1Hash;
            using (System.Security.Cryptography.SHA1 sha1 = System.Security.Cryptography.SHA1.Create())
            {
                sha1Hash = sha1.ComputeHash(publicKeyNoPrefix);
            }

            // A 20-byte SHA-1 hash always encodes to 28 Base64 characters, ending in one '=' pad.
            string dnQualifier = Convert.ToBase64String(sha1Hash).Trim();
            // Each '/' in the Base64 text is turned into a backslash followed by '/'.
            dnQualifier = dnQualifier.Replace("/", @"\/");

            // Create the issuer distinguished name (root CA name) to be used in AuthorityKeyIdentifier
            if (CA_DirName == null)//root certificate
            {
                // This uses the same config, qualifier and "ROOT" role that
                // GenerateRootCertificate later passes through config.DnQualifier. That keeps the
                // issuer name in the root's AuthorityKeyIdentifier equal to the root's own subject
                // name.
                CA_DirName = BuildDistinguishedName(config, dnQualifier, "ROOT");
            }

            GeneralNames principalCa = new GeneralNames(
                new GeneralName(GeneralName.DirectoryName, CA_DirName));

            // The key identifier is the hash of the key read from keyFilePath. The issuer name and
            // serial are whatever the caller supplied for the signing CA.
            AuthorityKeyIdentifier authorityKeyIdentifier = new AuthorityKeyIdentifier(sha1Hash, principalCa, CA_SerialNumber);

            return new DnQualifierResult
            {
                DnQualifier = dnQualifier,
                AuthorityKeyIdentifier = authorityKeyIdentifier
            };
        }

        /// <summary>
        /// Creates the root, intermediate and leaf in that order, because each signer's key and
        /// certificate must exist before the next level. Each level writes its key, derives its DN
        /// data, builds its certificate and writes it. The root and intermediate PEMs are then
        /// joined into a chain file. The leaf's paths are returned.
        /// </summary>
        public static GenerationResult GenerateCertificateChain(CertificateConfig config)
        {
            try
            {
                // Validation sits inside the try, so a null config or missing directory comes back
                // as a failed result rather than an exception.
                if (config == null)
                    throw new ArgumentNullException(nameof(config));

                if (string.IsNullOrWhiteSpace(config.OutputDirectory))
                    throw new ArgumentException("Output directory must be specified", nameof(config.OutputDirectory));

                if (!Directory.Exists(config.OutputDirectory))
                    Directory.CreateDirectory(config.OutputDirectory);

                // Clone configs
                var rootConfig = config.CloneByJsonSerialization();
                // Each level works on its own config obtained from the caller's config through the
                // clone helper. Per-level Serial, DnQualifier and AuthorityKeyIdentifier values
                // are set on these copies, not on the caller's object.
                var intermediateConfig = config.CloneByJsonSerialization();
                var leafConfig = config.CloneByJsonSerialization();

                // The serials are fixed at 5, 6 and 7, so every generated chain reuses the same
                // three serial numbers.
                rootConfig.Serial = new Org.BouncyCastle.Math.BigInteger("5");
                intermediateConfig.Serial = new Org.BouncyCastle.Math.BigInteger("6");
                leafConfig.Serial = new Org.BouncyCastle.Math.BigInteger("7");

                // === Root CA ===
                var rootKeyPair = GenerateRsaKeyPair(rootConfig.KeySize);
                string rootCertPath = Path.Combine(rootConfig.OutputDirectory, "ca.self-signed.pem");
                string rootKeyPath = Path.Combine(rootConfig.OutputDirectory, "ca.key");
                // The root key is written with no passphrase argument, so it is stored
                // unencrypted.
                ExportPrivateKeyToPem(rootKeyPair.Private, rootKeyPath);
                // Passing a null CA name makes GetDnQualifier name the root itself as issuer, with
                // the root's own serial.
                var rootDnResult = GetDnQualifier(rootConfig, rootKeyPath, rootConfig.Serial, null, rootConfig.PrivateKeyPassphrase);

                // These must be set before GenerateRootCertificate, which reads both from
                // rootConfig.
                rootConfig.DnQualifier = rootDnResult.DnQualifier;
                rootConfig.AuthorityKeyIdentifier = rootDnResult.AuthorityKeyIdentifier;

                var rootCertificate = GenerateRootCertificate(rootKeyPair, rootConfig);
                ExportCertificateToPem(rootCertificate, rootCertPath);

                // === Intermediate CA ===
                var intermediateKeyPair = GenerateRsaKeyPair(intermediateConfig.KeySize);
                string intermediateCertPath = Path.Combine(intermediateConfig.OutputDirectory, "intermediate.self-signed.pem");
                string intermediateKeyPath = Path.Combine(intermediateConfig.OutputDirectory, "intermediate.key");
                ExportPrivateKeyToPem(intermediateKeyPair.Private, intermediateKeyPath);
                // The issuer name and serial for the intermediate's AuthorityKeyIdentifier come
                // from the root certificate just built.
                var intermediateDnResult = GetDnQualifier(intermediateConfig, intermediateKeyPath, rootCertificate.SerialNumber, rootCertificate.SubjectDN, intermediateConfig.PrivateKeyPassphrase);
                intermediateConfig.DnQualifier = intermediateDnResult.DnQualifier;
                intermediateConfig.AuthorityKeyIdentifier = intermediateDnResult.AuthorityKeyIdentifier;
                // The intermediate is signed with the root's private key.
                var intermediateCertificate = GenerateIntermediateCertificate(intermediateKeyPair, rootKeyPair.Private, rootCertificate, intermediateConfig);
                ExportCertificateToPem(intermediateCertificate, intermediateCertPath);

                // === Leaf Certificate ===
                var leafKeyPair = GenerateRsaKeyPair(leafConfig.KeySize);
                string leafCertPath = Path.Combine(leafConfig.OutputDirectory, "leaf.self-signed.pem");
                string leafKeyPath = Path.Combine(leafConfig.OutputDirectory, "leaf.key");
                // Only the leaf key is encrypted with the configured passphrase. The same
                // passphrase is passed to GetDnQualifier so it can read this file back.
                ExportPrivateKeyToPem(leafKeyPair.Private, leafKeyPath, leafConfig.PrivateKeyPassphrase);

                var leafDnResult = GetDnQualifier(leafConfig, leafKeyPath, intermediateCertificate.SerialNumber, intermediateCertificate.SubjectDN, leafConfig.PrivateKeyPassphrase);
                leafConfig.DnQualifier = leafDnResult.DnQualifier;
                leafConfig.AuthorityKeyIdentifier = leafDnResult.AuthorityKeyIdentifier;

                // The leaf is signed with the intermediate's private key, and its issuer name is
                // the intermediate's subject.
                var leafCertificate = GenerateLeafCertificate(leafKeyPair, intermediateKeyPair.Private, intermediateCertificate, leafConfig);
                ExportCertificateToPem(leafCertificate, leafCertPath);

                // Create certificate chain file
                CreateCertificateChain(Path.Combine(config.OutputDirectory, "dc-certificate-chain"), rootCertPath, intermediateCertPath);

                // Only the leaf's certificate and key paths are reported. The CA files stay in the
                // output directory.
                return new GenerationResult
                {
                    Success = true,
                    Message = "Certificate chain generated successfully",
                    PublicCertPath = leafCertPath,
                    PrivateKeyPath = leafKeyPath
                };
            }
            catch (Exception ex)
            {
                // Any exception from any step, including the wrapped chain-file error, ends up
                // here with its message copied to Error.
                return new GenerationResult
                {
                    Success = false,
                    Error = ex.Message,
                    Message = "Failed to generate certificate chain"
                };
            }
        }

        /// <summary>
        /// Produces one self-signed certificate and key in the output directory. It uses the same
        /// leaf file names as the chain path, so running both into one directory overwrites those
        /// files.
        /// </summary>
        public static GenerationResult GenerateCertificate(CertificateConfig config)
        {
            try
            {
                if (config == null)
                    throw new ArgumentNullException(nameof(config));

                if (string.IsNullOrWhiteSpace(config.OutputDirectory))
                    throw new ArgumentException("Output directory must be specified", nameof(config.OutputDirectory));

                if (!Directory.Exists(config.OutputDirectory))
                    Directory.CreateDirectory(config.OutputDirectory);

                var keyPair = GenerateRsaKeyPair(config.KeySize);

                // Export private key
                string privateKeyPath = Path.Combine(config.OutputDirectory, "leaf.key");
                // The key is encrypted with AES-256-CBC when a non-blank passphrase is set,
                // otherwise it is written in plain form.
                ExportPrivateKeyToPem(keyPair.Private, privateKeyPath, config.PrivateKeyPassphrase);

                // Generate and export certificate
                var certificate = GenerateSelfSignedCertificate(keyPair, config);
                // The certificate is written after its key file, so a failure here can leave a key
                // file with no certificate beside it.
                string certPath = Path.Combine(config.OutputDirectory, "leaf.self-signed.pem");
                ExportCertificateToPem(certificate, certPath);

                return new GenerationResult
                {
                    Success = true,
                    Message = "Certificate generated successfully",
                    PublicCertPath = certPath,
                    PrivateKeyPath = privateKeyPath
                };
            }
            catch (Exception ex)
            {
                return new GenerationResult
                {
                    Success = false,
                    Error = ex.Message,
                    Message = "Failed to generate certificate"
                };
            }
        }

        /// <summary>
        /// A fresh SecureRandom seeds each key pair, so every call yields an independent key of the
        /// requested bit size.
        /// </summary>
        private static AsymmetricCipherKeyPair GenerateRsaKeyPair(int keySize)
        {
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(new SecureRandom(), keySize));
            return keyGenerator.GenerateKeyPair();
        }

        /// <summary>
        /// Builds the self-signed root CA from config, using the same distinguished name for both
        /// subject and issuer. config.Serial, config.DnQualifier and config.AuthorityKeyIdentifier
        /// must already be set.
        /// </summary>
        private static X509Certificate GenerateRootCertificate(AsymmetricCipherKeyPair keyPair, CertificateConfig config)
        {
            var random = new SecureRandom();
            var certGen = new X509V3CertificateGenerator();

            certGen.SetSerialNumber(config.Serial);

            // Set issuer and subject to the same for root CA
            var distinguishedName = BuildDistinguishedName(config, null, "ROOT");
            // The subject includes ".ROOT" after the common name and the DN qualifier taken from
            // config.
            certGen.SetIssuerDN(distinguishedName);
            certGen.SetSubjectDN(distinguishedName);

            var notBefore = DateTime.UtcNow;
            // Despite its name, this value is the start of validity: now minus 30 days. For
            // example, a certificate created at noon on day 100 becomes valid from noon on day 70.
            var notAfter = notBefore.AddDays(-GetNotBeforeDateBufferNoOfDays);
            // The expiry is counted from now, not from the back-dated start. With ValidDays 10,
            // the certificate is valid for 40 days in total.
            var expiry = notBefore.AddDays(config.ValidDays);

            certGen.SetNotBefore(notAfter);
            certGen.SetNotAfter(expiry);
            certGen.SetPublicKey(keyPair.Public);

            // Add extensions
            var basicConstraints = new BasicConstraints(3); // CA:true, pathlen:3
            // Marked critical, so a verifier that does not understand basic constraints must
            // reject the certificate.
            certGen.AddExtension(X509Extensions.BasicConstraints, true, basicConstraints);

            // Key Usage: keyCertSign, cRLSign
            certGen.AddExtension(X509Extensions.KeyUsage, true,
                new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign));

            // Subject Key Identifier
            certGen.AddExtension(X509Extensions.SubjectKeyIdentifier, false,
                CreateSubjectKeyIdentifier(keyPair.Public));

            // This comes from GetDnQualifier, so its key identifier, issuer name and serial
            // describe the root itself.
            certGen.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, config.AuthorityKeyIdentifier);
            // Signed with the root's own private key, which makes it self-signed.
            var signatureFactory = new Asn1SignatureFactory(
                SignatureAlgorithm,
                keyPair.Private);

            return certGen.Generate(signatureFactory);
        }

        /// <summary>
        /// Builds the intermediate CA certificate. Its issuer is the root's subject and it is
        /// signed with the root's private key.
        /// </summary>
        private static X509Certificate GenerateIntermediateCertificate(
            AsymmetricCipherKeyPair keyPair,
            AsymmetricKeyParameter rootPrivateKey,
            X509Certificate rootCertificate,
            CertificateConfig config)
        {
            var random = new SecureRandom();
            var certGen = new X509V3CertificateGenerator();

            certGen.SetSerialNumber(config.Serial);

            // Set issuer to root CA, subject to intermediate
            var subjectDN = BuildDistinguishedName(config, null, "INTERMEDIATE");
            certGen.SetSubjectDN(subjectDN);
            // The issuer is copied from the root certificate, so it matches the root's subject
            // exactly, including the DN qualifier.
            certGen.SetIssuerDN(rootCertificate.SubjectDN);

            var notBefore = DateTime.UtcNow;
            var notAfter = notBefore.AddDays(-GetNotBeforeDateBufferNoOfDays);
            // ValidDays - 1 makes the intermediate expire one day before the root when both are
            // created at nearly the same moment. For example, 365000 gives 364999 days.
            var expiry = notBefore.AddDays(config.ValidDays - 1);

            certGen.SetNotBefore(notAfter);
            certGen.SetNotAfter(expiry);
            certGen.SetPublicKey(keyPair.Public);

            // Add extensions
            var basicConstraints = new BasicConstraints(2); // CA:true, pathlen:2
            // The path length limit of 2 is one less than the root's 3.
            certGen.AddExtension(X509Extensions.BasicConstraints, true, basicConstraints);

            certGen.AddExtension(X509Extensions.KeyUsage, true,
                new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign));

            certGen.AddExtension(X509Extensions.SubjectKeyIdentifier, false,
                CreateSubjectKeyIdentifier(keyPair.Public));

            certGen.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, config.AuthorityKeyIdentifier);

            // The root's private key signs, and verification therefore needs the root's public
            // key.
            var signatureFactory = new Asn1SignatureFactory(
                SignatureAlgorithm,
                rootPrivateKey);

            return certGen.Generate(signatureFactory);
        }

        /// <summary>
        /// Builds the end-entity certificate, signed by the intermediate. It cannot sign other
        /// certificates, and its key usage is limited to digital signature and key encipherment.
        /// </summary>
        private static X509Certificate GenerateLeafCertificate(AsymmetricCipherKeyPair keyPair,
            AsymmetricKeyParameter intermediatePrivateKey,
            X509Certificate intermediateCertificate,
            CertificateConfig config)
        {
            var random = new SecureRandom();
            var certGen = new X509V3CertificateGenerator();

            certGen.SetSerialNumber(config.Serial);

            // Set issuer to intermediate CA, subject to leaf
            var subjectDN = BuildDistinguishedName(config);
            // With no role, the common name is the configured name unchanged, because appending a
            // null string adds nothing.
            certGen.SetSubjectDN(subjectDN);
            certGen.SetIssuerDN(intermediateCertificate.SubjectDN);

            var notBefore = DateTime.UtcNow;
            var notAfter = notBefore.AddDays(-GetNotBeforeDateBufferNoOfDays);
            // ValidDays - 2 puts the leaf's expiry one day before the intermediate's and two days
            // before the root's.
            var expiry = notBefore.AddDays(config.ValidDays - 2);

            certGen.SetNotBefore(notAfter);
            certGen.SetNotAfter(expiry);
            certGen.SetPublicKey(keyPair.Public);

            // Add extensions
            var basicConstraints = new BasicConstraints(false); // CA:false for leaf
            // Critical with CA set to false, so the leaf cannot act as an issuer.
            certGen.AddExtension(X509Extensions.BasicConstraints, true, basicConstraints);

            // Key Usage: digitalSignature, keyEncipherment
            certGen.AddExtension(X509Extensions.KeyUsage, true,
                new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.KeyEncipherment));

            certGen.AddExtension(X509Extensions.SubjectKeyIdentifier, false,
                CreateSubjectKeyIdentifier(keyPair.Public));

            certGen.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, config.AuthorityKeyIdentifier);
            // The intermediate's private key signs, which links the leaf to the intermediate
            // certificate passed in.
            var signatureFactory = new Asn1SignatureFactory(
                SignatureAlgorithm,
                intermediatePrivateKey);

            return certGen.Generate(signatureFactory);
        }

        /// <summary>
        /// The identifier is derived by the library from the key's SubjectPublicKeyInfo. It does
        /// not use the 24-byte-trimmed hash from GetDnQualifier.
        /// </summary>
        private static SubjectKeyIdentifier CreateSubjectKeyIdentifier(AsymmetricKeyParameter publicKey)
        {
            return new SubjectKeyIdentifier(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(publicKey));
        }

        /// <summary>
        /// Builds a standalone self-signed certificate. Unlike the chain methods, it has a random
        /// serial, validity starting now, non-critical extensions and no key identifier extensions.
        /// </summary>
        private static X509Certificate GenerateSelfSignedCertificate(AsymmetricCipherKeyPair keyPair, CertificateConfig config)
        {
            var random = new SecureRandom();
            var certGen = new X509V3CertificateGenerator();

            // Set serial number
            var serialNumber = new Org.BouncyCastle.Math.BigInteger(160, random);
            // A random 160-bit positive integer is used as the serial, so repeated calls get
            // different serials.
            certGen.SetSerialNumber(serialNumber);

            // Set subject and issuer (same for self-signed)
            var distinguishedName = BuildDistinguishedName(config);
            // The DN has no role suffix and takes its qualifier from config.DnQualifier.
            certGen.SetIssuerDN(distinguishedName);
            certGen.SetSubjectDN(distinguishedName);

            // Set validity
            var notBefore = DateTime.UtcNow;
            var expiry = notBefore.AddDays(config.ValidDays);
            // Validity starts exactly now, with no 30-day back-dating.
            certGen.SetNotBefore(notBefore);
            certGen.SetNotAfter(expiry);

            // Set public key
            certGen.SetPublicKey(keyPair.Public);

            // Add extensions
            certGen.AddExtension(X509Extensions.BasicConstraints, false, new BasicConstraints(false));
            // Both extensions are non-critical here, and no subject or authority key identifier is
            // added.
            certGen.AddExtension(X509Extensions.KeyUsage, false,
                new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.KeyEncipherment));

            // Generate certificate
            var signatureFactory = new Asn1SignatureFactory(
                SignatureAlgorithm,
                keyPair.Private);

            return certGen.Generate(signatureFactory);
        }

        /// <summary>
        /// Builds an O, OU, CN and DN qualifier name. A non-blank role is appended to the common
        /// name after a dot. For example, CommonName "x" with role "ROOT" gives CN "x.ROOT".
        /// </summary>
        private static X509Name BuildDistinguishedName(CertificateConfig config, string DnQualifier = null, string role = null)
        {
            if (!string.IsNullOrWhiteSpace(role))
            { role = ("." + role); }
            // When role is null or blank it adds nothing, so CN is just config.CommonName.
            string CommonName = config.CommonName + role;
            var oids = new[]
            {
                X509Name.O, X509Name.OU, X509Name.CN, X509Name.DnQualifier
            };

            // An explicit DnQualifier argument wins over config.DnQualifier. GetDnQualifier relies
            // on this because the config's value is not set yet when it runs.
            var values = new[]
            {
                config.OrganizationName,
                config.OrganizationUnit,
                CommonName,
                DnQualifier ?? config.DnQualifier
            };

            return new X509Name(oids, values);
        }
        /// <summary>
        /// Builds the same name as BuildDistinguishedName, but with only O, OU and CN and no DN
        /// qualifier attribute.
        /// </summary>
        private static X509Name BuildDistinguishedName2(CertificateConfig config, string role = null)
        {
            if (!string.IsNullOrWhiteSpace(role))
            { role = ("." + role); }
            string CommonName = config.CommonName + role;

            var oids = new[]
            {
                X509Name.O, X509Name.OU, X509Name.CN
            };

            var values = new[]
            {
                config.OrganizationName,
                config.OrganizationUnit,
                CommonName,
            };
            return new X509Name(oids, values);
        }

        /// <summary>
        /// Writes the root PEM followed by a newline and the intermediate PEM into one file. The
        /// leaf is not included.
        /// </summary>
        private static void CreateCertificateChain(string chainPath, string rootCertPath, string intermediateCertPath)
        {
            try
            {
                // Read certificates and ensure they're released
                string rootCert = null;
                try
                {
                    rootCert = File.ReadAllText(rootCertPath);
                }
                finally
                {
                    // After each read, a full garbage collection runs and the method waits for
                    // pending finalizers before continuing.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }

                string intermediateCert = null;
                try
                {
                    intermediateCert = File.ReadAllText(intermediateCertPath);
                }
                finally
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }

                // Combine them
                string chain = rootCert + "\n" + intermediateCert;

                // Write the chain file, ensuring it's properly closed
                File.WriteAllText(chainPath, chain);
            }
            catch (Exception ex)
            {
                // Only the original message is carried into the new exception, not the inner
                // exception or its stack trace.
                throw new Exception($"Failed to create certificate chain file: {ex.Message}");
            }
        }

        /// <summary>
        /// Writes one certificate as PEM text in ASCII, replacing any existing file at filePath.
        /// </summary>
        private static void ExportCertificateToPem(X509Certificate certificate, string filePath)
        {
            try
            {
                // The false argument means an existing file is overwritten, not appended to.
                using (var streamWriter = new StreamWriter(filePath, false, System.Text.Encoding.ASCII))
                {
                    var pemWriter = new PemWriter(streamWriter);
                    pemWriter.WriteObject(certificate);
                    streamWriter.Flush();
                }
            }
            finally
            {
                // The forced collection runs whether the write succeeds or throws, and any
                // exception still propagates to the caller.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Writes a private key as PEM in ASCII, overwriting any existing file. The key is
        /// encrypted only when a non-blank passphrase is given.
        /// </summary>
        private static void ExportPrivateKeyToPem(Org.BouncyCastle.Crypto.AsymmetricKeyParameter privateKey,
            string filePath, string passphrase = null)
        {
            try
            {
                using (var streamWriter = new StreamWriter(filePath, false, System.Text.Encoding.ASCII))
                {
                    var pemWriter = new PemWriter(streamWriter);

                    if (!string.IsNullOrWhiteSpace(passphrase))
                    {
                        var random = new SecureRandom();
                        // The key is encrypted with AES-256-CBC from the passphrase, with a fresh
                        // SecureRandom supplying the random values.
                        pemWriter.WriteObject(privateKey, "AES-256-CBC", passphrase.ToCharArray(), random);
                    }
                    else
                    {
                        // Without a passphrase the key is written as plain PEM, which PemReader
                        // can read back with no password finder.
                        pemWriter.WriteObject(privateKey);
                    }
                    streamWriter.Flush();
                }
            }
            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Custom password finder for BouncyCastle PEM operations
        /// </summary>
        public class PasswordFinder : IPasswordFinder
        {
            /// <summary>
            /// Holds the passphrase that the PEM reader asks for when it meets an encrypted key.
            /// </summary>
            private readonly string _password;

            public PasswordFinder(string password)
            {
                _password = password;
            }

            public char[] GetPassword()
            {
                // Each call returns a new char array built from the stored string.
                return _password.ToCharArray();
            }
        }
    }
}
