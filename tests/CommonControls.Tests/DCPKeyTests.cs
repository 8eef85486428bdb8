using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using CommonControls.Code.DCP.Encryption;
using Xunit;

namespace CommonControls.Tests
{
    // BouncyCastle's type initializers can fail under Mono when two threads start them at once,
    // so the tests reaching it run one after another.
    [Collection("BouncyCastle")]
    public class DCPKeyTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "cc_dcp_" + Guid.NewGuid().ToString("N"));
        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        [Fact]
        public void GeneratedChainLeafKeyDecryptsAContentKeyOnlyForItsOwnCertificate()
        {
            var res = CertificateGenerator.GenerateCertificateChain(new CertificateGenerator.CertificateConfig { OutputDirectory = dir, PrivateKeyPassphrase = "secret", KeySize = 2048 });
            Assert.True(res.Success, res.Error);
            Assert.True(File.Exists(Path.Combine(dir, "dc-certificate-chain")));

            // The leaf key is written with the passphrase: only the right one opens it.
            Assert.Null(CryptoHelper.LoadPrivateKeyFromPEM(File.ReadAllBytes(res.PrivateKeyPath), new List<string> { "wrong" }));
            var leafKey = CryptoHelper.LoadPrivateKeyFromPEM(File.ReadAllBytes(res.PrivateKeyPath), new List<string> { "wrong", "secret" });
            Assert.Equal("secret", leafKey.passphrase);
            var leafCert = CryptoHelper.LoadPublicCertificate(File.ReadAllBytes(res.PublicCertPath));
            Assert.True(CryptoHelper.IsMatchingKeyPairs(leafKey.privateKey, leafCert));

            // A content key encrypted (RSA-OAEP, as in a KDM) for the leaf certificate comes back.
            var contentKey = new byte[16];
            new Random(7).NextBytes(contentKey);
            var cipher = Convert.ToBase64String(((RSACryptoServiceProvider)leafCert.PublicKey.Key).Encrypt(contentKey, true));
            Assert.Equal(contentKey, CryptoHelper.DecryptWithPrivateKey(leafKey.privateKey, cipher));

            // The intermediate's key belongs to another certificate: it neither matches nor decrypts.
            var otherKey = CryptoHelper.LoadPrivateKeyFromPEM(File.ReadAllBytes(Path.Combine(dir, "intermediate.key")), new List<string> { "" });
            Assert.False(CryptoHelper.IsMatchingKeyPairs(otherKey.privateKey, leafCert));
            Assert.Empty(CryptoHelper.DecryptWithPrivateKey(otherKey.privateKey, cipher));
        }
    }
}
