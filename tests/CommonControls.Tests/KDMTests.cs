using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using CommonControls.Code.DCP.Encryption;
using Xunit;

namespace CommonControls.Tests
{
    [Collection("BouncyCastle")]
    public class KDMTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "cc_kdm_" + Guid.NewGuid().ToString("N"));
        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        static byte[] Uuid(string hex) => Enumerable.Range(0, 16).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();

        // A KDM whose encrypted key block (SMPTE layout, 138 bytes; Interop, 134 bytes without the
        // key type) is sealed with the given certificate.
        static byte[] MakeKDM(System.Security.Cryptography.X509Certificates.X509Certificate2 recipient, byte[] contentKey, bool interop = false)
        {
            var block = new List<byte>();
            block.AddRange(new byte[16]);                                              // structure id
            block.AddRange(new byte[20]);                                              // signer thumbprint
            block.AddRange(Uuid("11111111222233334444555555555555"));                 // CPL id
            if (!interop) block.AddRange(Encoding.ASCII.GetBytes("MDIK"));
            block.AddRange(Uuid("aaaaaaaabbbbccccddddeeeeeeeeeeee"));                 // key id
            block.AddRange(Encoding.ASCII.GetBytes("2024-01-01T00:00:00+00:00"));
            block.AddRange(Encoding.ASCII.GetBytes("2034-01-01T00:00:00+00:00"));
            block.AddRange(contentKey);
            var cipher = Convert.ToBase64String(((RSACryptoServiceProvider)recipient.PublicKey.Key).Encrypt(block.ToArray(), true));
            return Encoding.UTF8.GetBytes(
                "<DCinemaSecurityMessage xmlns=\"http://www.smpte-ra.org/schemas/430-3/2006/ETM\"><AuthenticatedPublic><RequiredExtensions><KDMRequiredExtensions>" +
                "<CompositionPlaylistId>urn:uuid:11111111-2222-3333-4444-555555555555</CompositionPlaylistId>" +
                "<ContentKeysNotValidBefore>2024-01-01T00:00:00+00:00</ContentKeysNotValidBefore><ContentKeysNotValidAfter>2034-01-01T00:00:00+00:00</ContentKeysNotValidAfter>" +
                "<KeyIdList><TypedKeyId><KeyType>MDIK</KeyType><KeyId>urn:uuid:aaaaaaaa-bbbb-cccc-dddd-eeeeeeeeeeee</KeyId></TypedKeyId></KeyIdList>" +
                "</KDMRequiredExtensions></RequiredExtensions></AuthenticatedPublic>" +
                "<AuthenticatedPrivate><EncryptedKey><CipherData><CipherValue>" + cipher + "</CipherValue></CipherData></EncryptedKey></AuthenticatedPrivate></DCinemaSecurityMessage>");
        }

        [Fact]
        public void KDMForTheGeneratedCertificateGivesItsContentKeyBackAndOthersAreRefused()
        {
            var res = CertificateGenerator.GenerateCertificateChain(new CertificateGenerator.CertificateConfig { OutputDirectory = dir, PrivateKeyPassphrase = "secret", KeySize = 2048 });
            Assert.True(res.Success, res.Error);
            var leafCert = CryptoHelper.LoadPublicCertificate(File.ReadAllBytes(res.PublicCertPath));
            var leaf = new CertificateManager.Certificate
            {
                publicCert = leafCert,
                privateKeyData = CryptoHelper.LoadPrivateKeyFromPEM(File.ReadAllBytes(res.PrivateKeyPath), new List<string> { "secret" }),
            };
            var contentKey = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();

            var kdm = new KDMs.KDM { fileData = MakeKDM(leafCert, contentKey) };
            kdm.Load();
            Assert.Equal("aaaaaaaa-bbbb-cccc-dddd-eeeeeeeeeeee", kdm.ciphers.Single().keyID);
            kdm.DecryptAndValid(leaf);

            Assert.Equal(KDMs.KDM.Status.READY, kdm.status);
            var key = kdm.ciphers.Single();
            Assert.Equal("0102030405060708090a0b0c0d0e0f10", key.keyData);
            Assert.Equal("aaaaaaaa-bbbb-cccc-dddd-eeeeeeeeeeee", key.keyID);
            Assert.Equal("11111111-2222-3333-4444-555555555555", key.cplID);
            Assert.Equal("MDIK", key.keyType);

            // An Interop KDM, whose key block has no key type, gives the same key and dates back.
            var interop = new KDMs.KDM { fileData = MakeKDM(leafCert, contentKey, interop: true) };
            interop.DecryptAndValid(leaf);
            Assert.Equal(KDMs.KDM.Status.READY, interop.status);
            Assert.Equal("0102030405060708090a0b0c0d0e0f10", interop.ciphers.Single().keyData);
            Assert.Equal(new DateTime(2034, 1, 1, 0, 0, 0, DateTimeKind.Utc), interop.ciphers.Single().notValidAfter.ToUniversalTime());

            // Made for another certificate (the intermediate's), the KDM is refused.
            var other = new CertificateManager.Certificate
            {
                privateKeyData = CryptoHelper.LoadPrivateKeyFromPEM(File.ReadAllBytes(Path.Combine(dir, "intermediate.key")), new List<string> { "" }),
            };
            var foreign = new KDMs.KDM { fileData = MakeKDM(leafCert, contentKey) };
            foreign.DecryptAndValid(other);
            Assert.Equal(KDMs.KDM.Status.NOT_VALID, foreign.status);
        }

        [Fact]
        public void KDMsLookupGivesTheContentKeyForADCPReelsIds()
        {
            var res = CertificateGenerator.GenerateCertificateChain(new CertificateGenerator.CertificateConfig { OutputDirectory = dir, PrivateKeyPassphrase = "secret", KeySize = 2048 });
            Assert.True(res.Success, res.Error);
            var leafCert = CryptoHelper.LoadPublicCertificate(File.ReadAllBytes(res.PublicCertPath));
            var kdm = new KDMs.KDM { fileData = MakeKDM(leafCert, Enumerable.Range(1, 16).Select(i => (byte)i).ToArray()) };
            kdm.Load();
            var kdms = (KDMs)FormatterServices.GetUninitializedObject(typeof(KDMs)); // its constructor reads the user's KDM folder
            kdms.cert = new CertificateManager.Certificate { publicCert = leafCert, privateKeyData = CryptoHelper.LoadPrivateKeyFromPEM(File.ReadAllBytes(res.PrivateKeyPath), new List<string> { "secret" }) };
            kdms.kdms = new ObservableCollection<KDMs.KDM> { kdm };
            // A reel of a DCP as Load's copy carries it: the CPL's ids, no key.
            var reel = new CommonClass.Data.AssetPackage.VideoAsset { dcpData = new CommonClass.Data.AssetPackage.Asset.DCPData { cplID = "urn:uuid:11111111-2222-3333-4444-555555555555", keyID = "urn:uuid:aaaaaaaa-bbbb-cccc-dddd-eeeeeeeeeeee" } };

            // Load's lookup (AXPlayerController.GetEncryptedKey) past DCPManager.Instance, which needs WPF.
            string key = null;
            Assert.Equal(KDMs.GetEncryptedKeyResult.FOUND, kdms.GetEncryptedKey(ref key, reel.dcpData.cplID, reel.dcpData.keyID));
            Assert.Equal("0102030405060708090a0b0c0d0e0f10", key);
        }
    }
}
