/*
 * Builds a two-level certificate chain with BouncyCastle and returns it as .NET X509Certificate2
 * objects. CreateCACertificate makes a self-signed RSA CA and hands back its private key through
 * an out parameter. CreateSelfSignedCertificate makes a server-authentication certificate for a
 * list of DNS names, signs it with that key under the issuer's name and attaches its own private
 * key. GenerateSelfSignedCertificates calls them in that order, because the second needs the
 * first's key, and returns both certificates.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;
using System.Linq;

namespace IXVELIO.Security.Cryptography.Certificates.SelfSigned {


    public class SelfSignedCertificateHelper {

        /// <summary>
        /// Certificate carries its private key; CA_Certificate does not, and the CA key is
        /// discarded once the server certificate is signed.
        /// </summary>
        public class SelfSignedCertificates {
            public X509Certificate2 Certificate = null;
            public X509Certificate2 CA_Certificate = null;
        }

        /// <summary>
        /// notValidAfterMonths defaults to 12 * 100 = 1200 months, which is 100 years counted from
        /// 00:00 UTC of the day of creation.
        /// </summary>
        public static X509Certificate2 CreateCACertificate(string subjectName, out AsymmetricKeyParameter CaPrivateKey, int notValidAfterMonths = 12 * 100) {

            const int keyStrength = 2048;

            // Generating Random Numbers
            var randomGenerator = new CryptoApiRandomGenerator();
            // This SecureRandom supplies the randomness for the serial number, the key generation
            // and the signature.
            var random = new SecureRandom(randomGenerator);

            // The Certificate Generator
            var certificateGenerator = new X509V3CertificateGenerator();

            // Serial Number
            var serialNumber = BigIntegers.CreateRandomInRange(BigInteger.One, BigInteger.ValueOf(Int64.MaxValue), random);
            // The serial is drawn from 1 up to Int64.MaxValue, so it is positive and fits in 8
            // bytes.
            certificateGenerator.SetSerialNumber(serialNumber);

            // Issuer and Subject Name
            var subjectNameX509 = new X509Name(subjectName);
            // Issuer equals subject, which makes the CA self-signed; a certificate it signs has to
            // use this same DN as its issuer.
            var issuerDN = subjectNameX509;
            certificateGenerator.SetIssuerDN(issuerDN);
            certificateGenerator.SetSubjectDN(subjectNameX509);

            // Valid For
            var notBefore = DateTime.UtcNow.Date;

            // CA Certificates have to be valid for a longer period of time
            var notAfter = notBefore.AddMonths(notValidAfterMonths);

            certificateGenerator.SetNotBefore(notBefore);
            certificateGenerator.SetNotAfter(notAfter);

            // Subject Public Key
            AsymmetricCipherKeyPair subjectKeyPair;

            var keyGenerationParameters = new KeyGenerationParameters(random, keyStrength);
            var keyPairGenerator = new RsaKeyPairGenerator();
            keyPairGenerator.Init(keyGenerationParameters);
            subjectKeyPair = keyPairGenerator.GenerateKeyPair();

            certificateGenerator.SetPublicKey(subjectKeyPair.Public);



            // Mark the certificate as a CA that may sign certificates and CRLs.
            certificateGenerator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(true));
            // Both extensions are critical, so a verifier that does not understand them has to
            // reject the certificate; KeyUsage limits this key to signing certificates and CRLs.
            certificateGenerator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign));

            const string signatureAlgorithm = "SHA512WITHRSA";



            // Self-sign the certificate
            var asymmetricCipherKeyPair = subjectKeyPair;
            var issuerPrivKey = asymmetricCipherKeyPair.Private;
            var issuerSigSerialnumber = random;



            // The factory signs with the CA's own private key, so the certificate verifies against
            // the public key it contains.
            var signatureFactory = new Asn1SignatureFactory(signatureAlgorithm, issuerPrivKey, issuerSigSerialnumber);

            // Generating certificate
            var bouncyCert = certificateGenerator.Generate(signatureFactory);

            //Convert Certificate To .NET

            var certificate = new X509Certificate2(bouncyCert.GetEncoded());
            certificate.FriendlyName = subjectName;
            // The returned X509Certificate2 is built from the encoded certificate alone and has no
            // private key; the key leaves through CaPrivateKey so it can sign the server
            // certificate.
            CaPrivateKey = subjectKeyPair.Private;

            return certificate;
        }


        /// <summary>
        /// issuerPrivKey signs the new certificate and issuerSubjectName becomes its issuer DN;
        /// both have to belong to the same CA for the chain to verify.
        /// </summary>
        public static X509Certificate2 CreateSelfSignedCertificate(string subjectName, IEnumerable<string> issueToDomains, string issuerSubjectName, AsymmetricKeyParameter issuerPrivKey, int notValidAfterMonths = 12 * 100) {

            const int keyStrength = 2048;




            // Generating Random Numbers
            var randomGenerator = new CryptoApiRandomGenerator();
            var random = new SecureRandom(randomGenerator);
            const string signatureAlgorithm = "SHA512WITHRSA";
            var issuerSigSerialnumber = random;
            // The signature factory uses the issuer's key, not the new key pair generated below.
            var signatureFactory = new Asn1SignatureFactory(signatureAlgorithm, issuerPrivKey, issuerSigSerialnumber);






            // The Certificate Generator
            var certificateGenerator = new X509V3CertificateGenerator();

            // Each domain becomes one DNS-name entry of the non-critical subject alternative name
            // extension; an empty list gives an empty sequence.
            var sanBuilder = issueToDomains.Select(d => (Asn1Encodable)new GeneralName(GeneralName.DnsName, d));
            var sanExtension = new DerSequence(sanBuilder.ToArray());
            certificateGenerator.AddExtension(X509Extensions.SubjectAlternativeName.Id, false, sanExtension);

            // This extension is critical, so it restricts the certificate to the single purpose
            // listed.
            certificateGenerator.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(new List<DerObjectIdentifier> { new DerObjectIdentifier("1.3.6.1.5.5.7.3.1") // server auth
            }));


            // Serial Number
            var serialNumber = BigIntegers.CreateRandomInRange(BigInteger.One, BigInteger.ValueOf(Int64.MaxValue), random);
            certificateGenerator.SetSerialNumber(serialNumber);

            // Issuer and Subject Name
            var subjectNameX509 = new X509Name(subjectName);

            // The issuer DN is parsed from the string passed in, so it has to match the CA's
            // subject for name chaining; GenerateSelfSignedCertificates passes the same CA_DN to
            // both methods.
            var issuerDN = new X509Name(issuerSubjectName);
            certificateGenerator.SetIssuerDN(issuerDN);
            certificateGenerator.SetSubjectDN(subjectNameX509);

            // Valid For
            var notBefore = DateTime.UtcNow.Date;

            var notAfter = notBefore.AddMonths(notValidAfterMonths);

            certificateGenerator.SetNotBefore(notBefore);
            certificateGenerator.SetNotAfter(notAfter);

            // Subject Public Key
            AsymmetricCipherKeyPair subjectKeyPair;
            var keyGenerationParameters = new KeyGenerationParameters(random, keyStrength);
            var keyPairGenerator = new RsaKeyPairGenerator();
            keyPairGenerator.Init(keyGenerationParameters);
            subjectKeyPair = keyPairGenerator.GenerateKeyPair();

            certificateGenerator.SetPublicKey(subjectKeyPair.Public);


            // Generating certificate
            var bouncyCert = certificateGenerator.Generate(signatureFactory);


            // Corresponding private key
            PrivateKeyInfo info = PrivateKeyInfoFactory.CreatePrivateKeyInfo(subjectKeyPair.Private);

            // The key goes from its PKCS#8 wrapper to the inner PKCS#1 RSA structure, so that all
            // eight CRT components can be read into RsaPrivateCrtKeyParameters.
            var seq = (Asn1Sequence)Asn1Object.FromByteArray(info.ParsePrivateKey().GetDerEncoded());

            var rsa = RsaPrivateKeyStructure.GetInstance(seq);
            RsaPrivateCrtKeyParameters rsaparams = new RsaPrivateCrtKeyParameters(
                rsa.Modulus, rsa.PublicExponent, rsa.PrivateExponent, rsa.Prime1, rsa.Prime2, rsa.Exponent1, rsa.Exponent2, rsa.Coefficient);

            //Convert Certificate To .NET

            var certificate = new X509Certificate2(bouncyCert.GetEncoded());
            // DotNetUtilities.ToRSA turns the CRT parameters into a .NET RSA object, and assigning
            // it makes the returned certificate carry its private key.
            certificate.PrivateKey = DotNetUtilities.ToRSA(rsaparams);


            return certificate;
        }



        /// <summary>
        /// Example: issueToDomain "localhost" and commonName "Test CA" give a CA with subject
        /// CN=Test CA, and a server certificate with subject CN=localhost, issuer CN=Test CA and
        /// one SAN entry, DNS localhost.
        /// </summary>
        public static SelfSignedCertificates GenerateSelfSignedCertificates(string issueToDomain, string commonName) {

            AsymmetricKeyParameter CA_privateKey = null;
            var CA_DN = "CN=" + commonName;
            var DN = "CN=" + issueToDomain;

            var CA_Certificate = SelfSignedCertificateHelper.CreateCACertificate(CA_DN, out CA_privateKey);




            var certificate = SelfSignedCertificateHelper.CreateSelfSignedCertificate(DN, new List<string> { issueToDomain }, CA_DN, CA_privateKey);





            return new SelfSignedCertificates {
                Certificate = certificate,
                CA_Certificate = CA_Certificate
            };
        }

    }





}
