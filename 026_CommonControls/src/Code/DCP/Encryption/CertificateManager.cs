/*
 * Keeps one active DCP certificate (a PEM public certificate plus a private key) in a per-user
 * folder and reports whether it is usable. The key can come from a bundled universal set, a
 * per-machine set that is generated on demand, or files the user imports. Every load path ends in
 * GetCertificate, which tries a list of passphrases on the private key, classifies where the key
 * came from, and sets a Status. Every change to the active folder first zips the folder's current
 * contents into an archive, then clears it, then writes the new files. A passphrase supplied with
 * the key is stored encrypted beside it and is read back on the next load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using CommonControls.resources;
using Ionic.Zip;
using Newtonsoft.Json;
using IXVELIO.Attributes;
using IXVELIO.DataTypeHandle;
using IXVELIO.IO;
using IXVELIO.Object;
using IXVELIO.Security.Cryptography;

namespace CommonControls.Code.DCP.Encryption
{
    /// <summary>
    /// Owns the active Certificate and the folder it is loaded from. The constructor loads a
    /// certificate right away, so a new instance already reflects what is on disk.
    /// </summary>
    public class CertificateManager : ObjectWithApplyDefaultValue
    {
        #region Constant
        /// <summary>
        /// Key given to the StringCrypt that encrypts passphrase.txt and serves
        /// TextEncrypt/TextDecrypt; changing it makes passphrase files already written unreadable.
        /// </summary>
        public const string DEFAULT_ENCRYPTION_KEY = "DEFAULT_ENCRYPTION_KEY_PLACEHOLDER";
        /// <summary>
        /// Used in two ways: joined with "_" and the identity ID it builds the passphrase for
        /// generated machine keys, and on its own it is the passphrase that marks a key as
        /// UNIVERSAL in GetCertificate.
        /// </summary>
        public const string PRIVATE_KEY_PASSPHRASE_PREFIX = "PRIVATE_KEY_PASSPHRASE_PREFIX_PLACEHOLDER";
        public const string ARCHIVE_EXT = ".zip";
        /// <summary>
        /// ArchiveCertificate prunes down to this many zips before writing a new one, so at most 99
        /// old archives plus the new one remain.
        /// </summary>
        public const int ARCHIVE_MAX_COUNT = 99;
        /// <summary>
        /// This pattern sorts as text in the same order as in time, which lets the pruning sort
        /// archives by file name to find the oldest ones.
        /// </summary>
        public const string ARCHIVE_NAME_DATE_FORMAT = "yyyyMMdd_HHmmss";

        #endregion
        #region Temp file names declarations
        /// <summary>
        /// Fixed locations. CertDir holds the active set, CertMachineDir holds the per-machine
        /// generated set, and CertUniversalDir holds the bundled set; the machine and universal
        /// sets are copied into CertDir when they are chosen.
        /// </summary>
        public class Paths
        {
            public static readonly string CertDir = Path.Combine(DCPManagerData.Paths.UserBaseDir, "Certificates");
            public static readonly string CertPublic = Path.Combine(CertDir, "leaf.self-signed.pem");
            public static readonly string CertPrivate = Path.Combine(CertDir, "leaf.key");
            /// <summary>
            /// Holds the import passphrase, encrypted with stringCrypt; it sits in CertDir and is
            /// therefore removed whenever CertDir is cleared.
            /// </summary>
            public static readonly string CertPrivatePassPhrase = Path.Combine(CertDir, "passphrase.txt");
            public static readonly string GenerateScriptBatch = Path.Combine(DCPManagerData.Paths.BaseDir, "scripts\\generateCerts.bat");
            public static readonly string CertArchiveDir = Path.Combine(DCPManagerData.Paths.UserBaseDir, "CertificatesArchive");

            public static readonly string CertUniversalDir = Path.Combine(DCPManagerData.Paths.BaseDir, "CertificatesUniversal");
            public static readonly string CertMachineDir = Path.Combine(DCPManagerData.Paths.MachineBaseDir, "CertificatesMachine");
            public static readonly string CertMachinePublic = Path.Combine(CertMachineDir, "leaf.self-signed.pem");
            public static readonly string CertMachinePrivate = Path.Combine(CertMachineDir, "leaf.key");
            public static readonly string CertUniversalPublic = Path.Combine(CertUniversalDir, "leaf.self-signed.pem");
            public static readonly string CertUniversalPrivate = Path.Combine(CertUniversalDir, "leaf.key");
        }
        #endregion

        /// <summary>
        /// File dialog filters: PublicCertificateSave for saving a .pem export, PrivateKeyImport
        /// for choosing a .key file.
        /// </summary>
        public class FileDialogFilter
        {
            public static readonly List<FileDialogExtensions.FD_Filter> PublicCertificateSave = new List<FileDialogExtensions.FD_Filter>()
            {
                new FileDialogExtensions.FD_Filter()
                {
                    description = "PEM files",
                    exts = new List<string>()
                    {
                        ".pem"
                    }
                }
            };
            public static readonly List<FileDialogExtensions.FD_Filter> PrivateKeyImport = new List<FileDialogExtensions.FD_Filter>()
            {
                new FileDialogExtensions.FD_Filter()
                {
                    description = "Key files",
                    exts = new List<string>() { ".key" }
                }
            };
        }

        #region class GenerateConfig
        /// <summary>
        /// Subject fields and options for certificate generation. The JSON names O, OU and CN are
        /// the X.509 distinguished-name abbreviations.
        /// </summary>
        public class GenerateConfig : ObjectWithApplyDefaultValue
        {
            private string _organizationName;
            [DefaultValue("DorsaDex")]
            [JsonProperty(PropertyName = "O")]
            public string organizationName { get { return _organizationName; } set { if (string.Equals(_organizationName, value, StringComparison.Ordinal)) { return; } _organizationName = value; OnPropertyChanged("organizationName"); } }

            private string _organizationUnit;
            [DefaultValue("DorsaDex")]
            [JsonProperty(PropertyName = "OU")]
            public string organizationUnit { get { return _organizationUnit; } set { if (string.Equals(_organizationUnit, value, StringComparison.Ordinal)) { return; } _organizationUnit = value; OnPropertyChanged("organizationUnit"); } }

            private string _commonName;
            [DefaultValue("smpte-430-2")]
            [JsonProperty(PropertyName = "CN")]
            public string commonName { get { return _commonName; } set { if (string.Equals(_commonName, value, StringComparison.Ordinal)) { return; } _commonName = value; OnPropertyChanged("commonName"); } }

            private int _validDays;
            /// <summary>
            /// 365000 days is about 1000 years, so generated certificates in practice do not
            /// expire.
            /// </summary>
            [DefaultValue(365000)]
            public int validDays { get { return _validDays; } set { if (_validDays == value) { return; } _validDays = value; OnPropertyChanged("validDays"); } }

            private bool _usePassphrase;
            /// <summary>
            /// When true, UseMachineCertificate protects the generated key with the identity
            /// passphrase (privateKeyPassphrase); when false, it passes no passphrase.
            /// </summary>
            [DefaultValue(true)]
            public bool usePassphrase { get { return _usePassphrase; } set { if (_usePassphrase == value) { return; } _usePassphrase = value; OnPropertyChanged("usePassphrase"); } }

            private string _passphrase;
            public string passphrase { get { return _passphrase; } set { if (string.Equals(_passphrase, value, StringComparison.Ordinal)) { return; } _passphrase = value; OnPropertyChanged("passphrase"); } }

            private string _outputDir;
            public string outputDir { get { return _outputDir; } set { if (string.Equals(_outputDir, value, StringComparison.Ordinal)) { return; } _outputDir = value; OnPropertyChanged("outputDir"); } }
        }
        #endregion

        #region class Certificate
        /// <summary>
        /// Result of loading a key pair: the parsed public certificate, the decrypted private key,
        /// where the key came from, its status, and the raw bytes it was built from.
        /// </summary>
        public class Certificate : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// certType is nullable and stays null when no private key was loaded, so NOT_AVAILABLE
            /// is never assigned by GetCertificate.
            /// </summary>
            public enum CertType
            {
                [LocalizedDescription("DCP_CertificateType_Universal", typeof(Strings))] NOT_AVAILABLE,
                [LocalizedDescription("DCP_CertificateType_Universal", typeof(Strings))] UNIVERSAL,
                [LocalizedDescription("DCP_CertificateType_CurrentMachine", typeof(Strings))] CURRENT_MACHINE,
                [LocalizedDescription("DCP_CertificateType_Custom", typeof(Strings))] CUSTOM,
            }
            public enum Status
            {
                READY,
                MISSING,
                MISSING_PRIVATE_KEY,
                MISSING_PUBLIC_KEY,
                PUBLIC_KEY_NOT_MATCH_WITH_PRIVATE_KEY,
            }

            private Status _status;
            /// <summary>
            /// MISSING is also what GetCertificate leaves when both parts load but the subject has
            /// no dnQualifier.
            /// </summary>
            [DefaultValue(Status.MISSING)]
            public Status status { get { return _status; } set { if (_status == value) { return; } _status = value; OnPropertyChanged("status"); } }

            private System.Security.Cryptography.X509Certificates.X509Certificate2 _publicCert;
            public System.Security.Cryptography.X509Certificates.X509Certificate2 publicCert { get { return _publicCert; } set { if (Equals(_publicCert, value)) { return; } _publicCert = value; OnPropertyChanged("publicCert"); } }

            private CryptoHelper.PrivateKeyData _privateKeyData;
            public CryptoHelper.PrivateKeyData privateKeyData { get { return _privateKeyData; } set { if (Equals(_privateKeyData, value)) { return; } _privateKeyData = value; OnPropertyChanged("privateKeyData"); } }

            private CertType? _certType;
            public CertType? certType { get { return _certType; } set { if (_certType == value) { return; } _certType = value; OnPropertyChanged("certType"); } }

            /// <summary>
            /// Raw input kept so ExportPublicCertifcateForIA can return the original public
            /// certificate bytes without reading the disk again.
            /// </summary>
            private CertificateBinaryData _certFileData;
            public CertificateBinaryData certFileData { get { return _certFileData; } set { if (Equals(_certFileData, value)) { return; } _certFileData = value; OnPropertyChanged("certFileData"); } }

            /// <summary>
            /// Needs privateKeyData to be non-null. GetCertificate leaves it null when the key file
            /// was absent or the PEM load returned null, and then this call throws
            /// NullReferenceException.
            /// </summary>
            public byte[] DecryptWithPrivateKey(string data)
            {
                return CryptoHelper.DecryptWithPrivateKey(privateKeyData.privateKey, data);
            }
        }
        #endregion

        #region props
        /// <summary>
        /// Encrypts passphrases before they are written to passphrase.txt and decrypts them when
        /// they are read back.
        /// </summary>
        private StringCrypt stringCrypt = new StringCrypt(DEFAULT_ENCRYPTION_KEY);

        /// <summary>
        /// Passphrases GetCertificate tries in order: the identity passphrase, the bare prefix (the
        /// universal key), prefix + "_None", and null for an unencrypted key. A caller's own
        /// passphrase is put in front of these per call.
        /// </summary>
        public List<string> privateKeyPassphraseTryList;

        private GenerateConfig _generateConfig;
        public GenerateConfig generateConfig { get { return _generateConfig; } set { if (Equals(_generateConfig, value)) { return; } _generateConfig = value; OnPropertyChanged("generateConfig"); } }

        private Certificate _certificate;
        public Certificate certificate { get { return _certificate; } set { if (Equals(_certificate, value)) { return; } _certificate = value; OnPropertyChanged("certificate"); } }

        private string _identityID;
        /// <summary>
        /// Also raises a change for privateKeyPassphrase, because that value is derived from
        /// identityID.
        /// </summary>
        private string identityID { get { return _identityID; } set { if (string.Equals(_identityID, value, StringComparison.Ordinal)) { return; } _identityID = value; OnPropertyChanged("privateKeyPassphrase"); OnPropertyChanged("identityID"); } }
        /// <summary>
        /// For identity "42" this gives PRIVATE_KEY_PASSPHRASE_PREFIX + "_42". It is the first
        /// entry of the try list and the passphrase used for generated machine keys.
        /// </summary>
        public string privateKeyPassphrase { get { return PRIVATE_KEY_PASSPHRASE_PREFIX + "_" + identityID; } }

        private bool _usingCurrentMachineCertificate;
        /// <summary>
        /// Busy flag for binding. It is true while UseMachineCertificate runs and is reset in its
        /// finally block even when generation throws.
        /// </summary>
        public bool usingCurrentMachineCertificate { get { return _usingCurrentMachineCertificate; } set { if (_usingCurrentMachineCertificate == value) { return; } _usingCurrentMachineCertificate = value; OnPropertyChanged("usingCurrentMachineCertificate"); } }

        private BackgroundWorker _bwUseMachineCertificate;
        private BackgroundWorker bwUseMachineCertificate { get { return _bwUseMachineCertificate; } set { if (Equals(_bwUseMachineCertificate, value)) { return; } _bwUseMachineCertificate = value; OnPropertyChanged("bwUseMachineCertificate"); } }
        #endregion

        public CertificateManager(string inIdentityID)
        {
            // identityID has to be set before the try list is built, because the list's first
            // entry reads privateKeyPassphrase.
            identityID = inIdentityID;
            privateKeyPassphraseTryList = new List<string>() { privateKeyPassphrase, PRIVATE_KEY_PASSPHRASE_PREFIX, PRIVATE_KEY_PASSPHRASE_PREFIX + "_None", null };

            // Both folders are created up front. Later code lists files in and copies files into
            // them without checking that they exist.
            DirectoryHelper.CreateDirectoryIfNotExist(Paths.CertDir);
            DirectoryHelper.CreateDirectoryIfNotExist(Paths.CertMachineDir);

            generateConfig = new GenerateConfig();
            LoadCertificateFromLocal();
        }

        /// <summary>
        /// Keeps a dated zip of CertDir before that folder is replaced. If the archive folder is
        /// new it is only created; otherwise it is pruned first.
        /// </summary>
        private void ArchiveCertificate()
        {
            string archiveDir = Paths.CertArchiveDir;
            if (!Directory.Exists(archiveDir))
            {
                Directory.CreateDirectory(archiveDir);
            }
            else
            {
                // Sorting by name puts the newest first. With 102 zips, GetRange(99, 3) picks the
                // three oldest, and they are deleted.
                List<FileInfo> archives = new DirectoryInfo(archiveDir).GetFiles("*" + ARCHIVE_EXT).OrderByDescending(f => f.Name).ToList();
                int cnt = archives.Count;
                if (ARCHIVE_MAX_COUNT < cnt)
                {
                    archives.GetRange(ARCHIVE_MAX_COUNT, cnt - ARCHIVE_MAX_COUNT).ForEach(f =>
                    {
                        File.Delete(f.FullName);
                    });
                }
            }

            // An empty CertDir produces no zip, so a first-time setup leaves no empty archive.
            if (!(new DirectoryInfo(Paths.CertDir).GetFiles().Count() > 0))
            { return; }

            // The name has second resolution, e.g. 20240101_120000.zip for noon.
            string archivePath = Paths.CertArchiveDir + "\\" + DateTime.Now.ToString(ARCHIVE_NAME_DATE_FORMAT) + ARCHIVE_EXT;
            using (ZipFile zip = new ZipFile())
            {
                zip.AddDirectory(Paths.CertDir);
                zip.Save(archivePath);
            }
        }

        public string TextEncrypt(string value)
        {
            return stringCrypt.Encrypt(value);
        }
        public string TextDecrypt(string value)
        {
            return stringCrypt.Decrypt(value);
        }

        #region Generate and Load
        /// <summary>
        /// Loads the active set. If the result is MISSING (no readable parts, or a subject with no
        /// dnQualifier), the bundled universal set is copied in and loaded instead.
        /// </summary>
        public void LoadCertificateFromLocal()
        {
            LoadCertificate();
            if (certificate.status == Certificate.Status.MISSING)
            {
                ImportUniversalCertificate();
            }
        }
        /// <summary>
        /// The stored passphrase is always read from CertDir's passphrase.txt, even when the key
        /// paths point elsewhere, such as the machine folder. An empty or absent file leaves the
        /// passphrase null, and then only the try list is used.
        /// </summary>
        public Certificate LoadCertificateFromFile(string certPrivateKeyPath, string certPublicKeyPath)
        {
            ImportCertificateData certFiles = new ImportCertificateData()
            {
                privateKeyPath = certPrivateKeyPath,
                publicCertPath = certPublicKeyPath
            };

            string passphrasePath = Paths.CertPrivatePassPhrase;
            if (File.Exists(passphrasePath))
            {
                string passphrase = File.ReadAllText(passphrasePath);
                if (!passphrase.IsNullOrEmpty())
                { certFiles.privateKeyPassphrase = this.stringCrypt.Decrypt(passphrase); }
            }
            return GetCertificate(certFiles);
        }
        public void LoadCertificate()
        {
            // Reassigning certificate raises a change even when the content is unchanged, because
            // it is always a new object.
            Certificate localCertificate = LoadCertificateFromFile(Paths.CertPrivate, Paths.CertPublic);
            certificate = localCertificate;
        }
        /// <summary>
        /// A file that is missing or unreadable is simply left out (the exception is swallowed).
        /// The absence then shows up in the status as MISSING_PRIVATE_KEY, MISSING_PUBLIC_KEY or
        /// MISSING.
        /// </summary>
        public Certificate GetCertificate(ImportCertificateData data)
        {
            CertificateBinaryData binaryData = new CertificateBinaryData() { privateKeyPassphrase = data.privateKeyPassphrase };
            try
            {
                binaryData.privateKeyFile = new CertificateBinaryData.FileData() { fileName = Path.GetFileName(data.privateKeyPath), fileData = File.ReadAllBytes(data.privateKeyPath) };
            }
            catch (Exception) { }
            try
            {
                binaryData.publicCertFile = new CertificateBinaryData.FileData() { fileName = Path.GetFileName(data.publicCertPath), fileData = File.ReadAllBytes(data.publicCertPath) };
            }
            catch (Exception) { }
            return GetCertificate(binaryData);
        }
        /// <summary>
        /// Turns raw bytes into a Certificate. It returns null only when data is null; otherwise it
        /// always returns an object whose status tells the caller what loaded.
        /// </summary>
        public Certificate GetCertificate(CertificateBinaryData data)
        {
            if (data == null)
            {
                return null;
            }

            Certificate rs = new Certificate();

            // The try list is copied, so the per-call insert below does not change the shared
            // privateKeyPassphraseTryList.
            List<string> passphraseTry = new List<string>(privateKeyPassphraseTryList);
            Certificate.Status status = Certificate.Status.MISSING;
            // A caller passphrase is tried first unless it is empty or starts with the prefix;
            // prefix-based ones are already covered by the standard list.
            if (!data.privateKeyPassphrase.IsNullOrEmpty() && !data.privateKeyPassphrase.StartsWith(PRIVATE_KEY_PASSPHRASE_PREFIX))
            { passphraseTry.Insert(0, data.privateKeyPassphrase); }

            if (data.privateKeyFile != null)
            {
                // privateKeyData.passphrase records which entry of passphraseTry opened the key,
                // and the classification below relies on it.
                rs.privateKeyData = CryptoHelper.LoadPrivateKeyFromPEM(data.privateKeyFile.fileData, passphraseTry);
                CryptoHelper.PrivateKeyData value = rs.privateKeyData;
                if (value != null)
                {
                    // Order matters: a key opened with the bare prefix is UNIVERSAL even if its
                    // bytes also match the machine key; otherwise a byte match with
                    // CertificatesMachine/leaf.key means CURRENT_MACHINE, and anything else is
                    // CUSTOM.
                    if (value.passphrase == PRIVATE_KEY_PASSPHRASE_PREFIX)
                    {
                        rs.certType = Certificate.CertType.UNIVERSAL;
                    }
                    else if (FileHelper.FilesEqual(data.privateKeyFile.fileData, Paths.CertMachinePrivate))
                    {
                        rs.certType = Certificate.CertType.CURRENT_MACHINE;
                    }
                    else
                    {
                        rs.certType = Certificate.CertType.CUSTOM;
                    }
                }
            }
            if (data.publicCertFile != null)
            {
                rs.publicCert = CryptoHelper.LoadPublicCertificate(data.publicCertFile.fileData);
            }

            if (rs.privateKeyData != null && rs.publicCert != null)
            {
                // The certificate is accepted only if its subject contains a dnQualifier attribute
                // (checked without regard to case). If SubjectName or Name is null the lifted
                // comparison is false, so status stays MISSING even though both parts loaded.
                if (rs.publicCert.SubjectName?.Name?.IndexOf("dnQualifier=", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    status = Certificate.Status.READY;
                    // The key pair is checked only after the subject check passes, so a mismatch
                    // is reported only for certificates that carry a dnQualifier.
                    if (!CryptoHelper.IsMatchingKeyPairs(rs.privateKeyData.privateKey, rs.publicCert))
                    {
                        status = Certificate.Status.PUBLIC_KEY_NOT_MATCH_WITH_PRIVATE_KEY;
                    }
                }
            }
            else if (rs.publicCert != null)
            { status = Certificate.Status.MISSING_PRIVATE_KEY; }
            else if (rs.privateKeyData != null)
            { status = Certificate.Status.MISSING_PUBLIC_KEY; }

            rs.status = status;
            rs.certFileData = data;
            return rs;
        }


        /// <summary>
        /// Runs UseMachineCertificate on a BackgroundWorker and reports any exception through
        /// callback, on completion. The handlers are attached only on the first call, so that
        /// call's loadAfterFinish and callback are used by every later run.
        /// </summary>
        public void UseMachineCertificateAsync(bool loadAfterFinish = true, Action<Exception> callback = null)
        {
            // Set before the worker starts, so bound UI sees the busy state at once instead of
            // only once DoWork begins.
            usingCurrentMachineCertificate = true;

            if (bwUseMachineCertificate == null)
            {
                // Shared by the DoWork and RunWorkerCompleted closures: DoWork stores the caught
                // exception and completion passes it to callback.
                Exception ex = null;
                bwUseMachineCertificate = new BackgroundWorker();
                bwUseMachineCertificate.WorkerSupportsCancellation = true;
                bwUseMachineCertificate.DoWork += (sender, e) =>
                {
                    // Cleared at the start of each run so an error from an earlier run is not
                    // reported again.
                    ex = null;
                    try
                    {
                        UseMachineCertificate(loadAfterFinish);
                    }
                    catch (Exception exception) { ex = exception; }
                };
                bwUseMachineCertificate.RunWorkerCompleted += (sender, e) =>
                {
                    if (callback != null) { callback(ex); }
                };
            }
            else
            {
                // A run already in progress performs the same work, so no second run is started.
                if (bwUseMachineCertificate.IsBusy) { return; }
                bwUseMachineCertificate.CancelAsync();
            }

            bwUseMachineCertificate.RunWorkerAsync();
        }

        /// <summary>
        /// Makes the machine certificate the active one, generating it first if needed. Exceptions
        /// from archiving, generation or copying reach the caller.
        /// </summary>
        public void UseMachineCertificate(bool loadAfterGeneration = true)
        {
            usingCurrentMachineCertificate = true;

            try
            {
                ArchiveCertificate();

                string machineDir = Paths.CertMachineDir;

                // True when both machine files exist. In that case they are loaded and checked
                // before any decision to generate.
                bool needGeneration = (File.Exists(Paths.CertMachinePublic) && File.Exists(Paths.CertMachinePrivate));

                bool executedGeneration = true;
                if (needGeneration)
                {
                    Certificate localCertificate = LoadCertificateFromFile(Paths.CertMachinePrivate, Paths.CertMachinePublic);
                    // Any status other than MISSING keeps the existing machine pair, including
                    // MISSING_PUBLIC_KEY and a key mismatch, so generation runs only when no
                    // usable pair was found.
                    if (localCertificate != null && localCertificate.status != Certificate.Status.MISSING)
                    { executedGeneration = false; }
                }
                if (executedGeneration)
                {
                    CertificateGenerator.CertificateConfig config = new CertificateGenerator.CertificateConfig
                    {
                        OrganizationName = this.generateConfig.organizationName,
                        OrganizationUnit = this.generateConfig.organizationUnit,
                        CommonName = this.generateConfig.commonName,
                        ValidDays = this.generateConfig.validDays,
                        PrivateKeyPassphrase = generateConfig.usePassphrase ? privateKeyPassphrase : null,
                        OutputDirectory = machineDir
                    };

                    CertificateGenerator.GenerationResult result = CertificateGenerator.GenerateCertificateChain(config);

                    if (!result.Success)
                    {
                        throw new Exception("Failed to generate certificate chain: " + result.Error);
                    }
                }

                string certDir = Paths.CertDir;

                // CertDir has to be emptied because File.Copy below does not overwrite and would
                // throw on an existing file with the same name.
                DirectoryHelper.ClearDirectory(certDir);

                DirectoryInfo dirInfo = new DirectoryInfo(machineDir);
                FileInfo[] generatedFiles = dirInfo.GetFiles();

                // Every file in the machine folder is copied, not only the key and certificate, so
                // anything else the generator leaves there also becomes part of the active set.
                foreach (FileInfo fileInfo in generatedFiles)
                {
                    File.Copy(fileInfo.FullName, certDir + "\\" + Path.GetFileName(fileInfo.FullName));
                }
                if (loadAfterGeneration)
                {
                    // After this load the copied key matches CertificatesMachine/leaf.key byte for
                    // byte, so it is classified CURRENT_MACHINE unless it opened with the bare
                    // prefix.
                    LoadCertificate();
                }
            }
            finally
            {
                usingCurrentMachineCertificate = false;
            }
        }
        #endregion

        #region Export
        /// <summary>
        /// Copies the on-disk active public certificate to exportFilePath. It does nothing when
        /// there is no such file, and read or write errors are swallowed, so the caller gets no
        /// failure signal.
        /// </summary>
        public void ExportPublicCertifcate(string exportFilePath)
        {
            string sourceFile = Paths.CertPublic;

            if (!File.Exists(sourceFile))
                return;

            try
            {
                byte[] sourceData = File.ReadAllBytes(sourceFile);
                File.WriteAllBytes(exportFilePath, sourceData);
            }
            catch (Exception)
            {
            }
        }
        public class ExportPublicCertificate_Result
        {
            public enum eErrorCode
            {
                Unknown,
                NoCertificateFound,
            }
            public bool Success { get; set; }
            public eErrorCode ErrorCode { get; set; }
            public string ErrMsg { get; set; }
            public CertificateBinaryData.FileData Certificate { get; set; }
        }
        /// <summary>
        /// Returns the in-memory public certificate bytes kept in certFileData, not the file on
        /// disk. Success stays false and ErrorCode is NoCertificateFound when any link in that
        /// chain is null.
        /// </summary>
        public ExportPublicCertificate_Result ExportPublicCertifcateForIA()
        {
            ExportPublicCertificate_Result rs = new ExportPublicCertificate_Result();
            if (this.certificate == null || this.certificate.certFileData == null || this.certificate.certFileData.publicCertFile == null)
            {
                rs.ErrorCode = ExportPublicCertificate_Result.eErrorCode.NoCertificateFound;
                rs.ErrMsg = "No certificate found";
                return rs;
            }
            rs.Certificate = this.certificate.certFileData.publicCertFile;
            rs.Success = true;
            return rs;
        }
        #endregion

        #region Import
        /// <summary>
        /// Replaces the active set with the bundled universal files. If that folder is missing,
        /// CertDir is left empty and the load reports MISSING.
        /// </summary>
        public void ImportUniversalCertificate()
        {
            string sourceDir = Paths.CertUniversalDir;
            string targetDir = Paths.CertDir;

            ArchiveCertificate();

            // This also removes passphrase.txt, so the universal key has to open through the
            // standard try list (the bare prefix).
            DirectoryHelper.ClearDirectory(targetDir);

            if (Directory.Exists(sourceDir))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(sourceDir);
                FileInfo[] files = dirInfo.GetFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    FileInfo fileInfo = files[i];
                    File.Copy(fileInfo.FullName, targetDir + "\\" + Path.GetFileName(fileInfo.FullName));
                }
            }

            LoadCertificate();
        }
        /// <summary>
        /// Loads the universal pair into memory only: nothing is archived or written to CertDir.
        /// Any failure is swallowed and leaves certificate as it was.
        /// </summary>
        public void ImportUniversalCertificateForIA()
        {
            try
            {
                CertificateBinaryData binaryData = new CertificateBinaryData();
                var passphrasePath = Paths.CertPrivatePassPhrase;
                // The passphrase comes from the active folder's passphrase.txt, and it is tried
                // ahead of the standard list when it does not start with the prefix.
                if (File.Exists(passphrasePath))
                {
                    var passphrase = File.ReadAllText(passphrasePath);
                    if (!passphrase.IsNullOrEmpty())
                        binaryData.privateKeyPassphrase = this.stringCrypt.Decrypt(passphrase);
                }
                try
                {
                    var privateCertPath = Paths.CertUniversalPrivate;
                    binaryData.privateKeyFile = new CertificateBinaryData.FileData() { fileData = File.ReadAllBytes(privateCertPath), fileName = Path.GetFileName(privateCertPath) };
                }
                catch (Exception)
                {
                }
                try
                {
                    var publiceCertPath = Paths.CertUniversalPublic;
                    binaryData.publicCertFile = new CertificateBinaryData.FileData() { fileData = File.ReadAllBytes(publiceCertPath), fileName = Path.GetFileName(publiceCertPath) };
                }
                catch (Exception)
                {
                }

                Certificate localCertificate = GetCertificate(binaryData);
                certificate = localCertificate;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Imports a user key pair from file paths. The key must exist and load, and validation
        /// happens before anything on disk is touched, so a rejected import leaves the active
        /// folder intact.
        /// </summary>
        public void ImportCertifcate(ImportCertificateData data)
        {
            ImportCertificateData certFiles = data;
            if (!File.Exists(certFiles.privateKeyPath))
            {
                throw new Exception("Private key file does not exist.");
            }

            Certificate localCertificate = GetCertificate(data);
            // MISSING_PUBLIC_KEY and PUBLIC_KEY_NOT_MATCH_WITH_PRIVATE_KEY pass this check, so a
            // key without a certificate, or with a mismatched one, can still be imported.
            if (localCertificate.status == Certificate.Status.MISSING_PRIVATE_KEY || localCertificate.status == Certificate.Status.MISSING)
            {
                throw new Exception("It is not a valid certificate or passphrase does not match.");
            }

            ArchiveCertificate();

            DirectoryHelper.ClearDirectory(Paths.CertDir);

            File.Copy(certFiles.privateKeyPath, Paths.CertPrivate, true);
            // The certificate file is copied only if it parsed. An unreadable one is dropped, and
            // the active set then holds only the key.
            if (localCertificate.publicCert != null)
            {
                File.Copy(certFiles.publicCertPath, Paths.CertPublic, true);
            }
            // The passphrase is stored encrypted so later loads try it first. With no passphrase
            // no file is written, and the old one is already gone with the clear.
            if (!certFiles.privateKeyPassphrase.IsNullOrEmpty())
            {
                File.WriteAllText(Paths.CertPrivatePassPhrase, stringCrypt.Encrypt(certFiles.privateKeyPassphrase));
            }

            certificate = localCertificate;
        }

        /// <summary>
        /// Same as the path-based import but from bytes. It returns silently when data or its
        /// private key is null, does no status check, and writes whatever bytes were given.
        /// </summary>
        public void ImportCertifcate(CertificateBinaryData data)
        {
            CertificateBinaryData certFiles = data;
            if (certFiles == null) { return; }
            if (certFiles.privateKeyFile == null) { return; }

            // Parsed before the folder is cleared, but its status is not checked, so invalid bytes
            // still replace the active files.
            Certificate localCertificate = GetCertificate(data);

            ArchiveCertificate();

            DirectoryHelper.ClearDirectory(Paths.CertDir);

            CertificateBinaryData.FileData privateKeyFile = certFiles.privateKeyFile;
            if (privateKeyFile != null)
            { File.WriteAllBytes(Paths.CertPrivate, privateKeyFile.fileData); }


            CertificateBinaryData.FileData publicCertFile = certFiles.publicCertFile;
            if (publicCertFile != null)
            { File.WriteAllBytes(Paths.CertPublic, publicCertFile.fileData); }

            string privateKeyPassphrase = certFiles.privateKeyPassphrase;
            if (!privateKeyPassphrase.IsNullOrEmpty())
            {
                File.WriteAllText(Paths.CertPrivatePassPhrase, stringCrypt.Encrypt(privateKeyPassphrase));
            }

            certificate = localCertificate;
        }
        /// <summary>
        /// Outcome of ImportCertifcateForIA. ErrorCode is meaningful only when Success is false.
        /// </summary>
        public class ImportCertificate_Result
        {
            public enum eErrorCode
            {
                Unknown,
                FailToReadCertificate,
                PrivateKeyFileNotFound,
                NotValidCertificateOrPassPhraseNotMatch,
            }
            public bool Success { get; set; }
            public eErrorCode ErrorCode { get; set; }
            public string ErrMsg { get; set; }
        }
        /// <summary>
        /// Paths and passphrase for a file-based import. It raises PropertyChanged so dialogs can
        /// bind to it.
        /// </summary>
        public class ImportCertificateData : INotifyPropertyChanged
        {
            private string _privateKeyPath;
            public string privateKeyPath { get { return _privateKeyPath; } set { if (string.Equals(_privateKeyPath, value, StringComparison.Ordinal)) { return; } _privateKeyPath = value; OnPropertyChanged("privateKeyPath"); } }

            private string _publicCertPath;
            public string publicCertPath { get { return _publicCertPath; } set { if (string.Equals(_publicCertPath, value, StringComparison.Ordinal)) { return; } _publicCertPath = value; OnPropertyChanged("publicCertPath"); } }

            private string _privateKeyPassphrase;
            public string privateKeyPassphrase { get { return _privateKeyPassphrase; } set { if (string.Equals(_privateKeyPassphrase, value, StringComparison.Ordinal)) { return; } _privateKeyPassphrase = value; OnPropertyChanged("privateKeyPassphrase"); } }

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// In-memory key pair with an optional plain-text passphrase. Either file may be null, and
        /// GetCertificate reflects this in the status.
        /// </summary>
        public class CertificateBinaryData : INotifyPropertyChanged
        {
            private FileData _privateKeyFile;
            public FileData privateKeyFile { get { return _privateKeyFile; } set { if (Equals(_privateKeyFile, value)) { return; } _privateKeyFile = value; OnPropertyChanged("privateKeyFile"); } }

            private FileData _publicCertFile;
            public FileData publicCertFile { get { return _publicCertFile; } set { if (Equals(_publicCertFile, value)) { return; } _publicCertFile = value; OnPropertyChanged("publicCertFile"); } }

            public class FileData
            {
                public string fileName { get; set; }
                public byte[] fileData { get; set; }
            }

            private string _privateKeyPassphrase;
            public string privateKeyPassphrase { get { return _privateKeyPassphrase; } set { if (string.Equals(_privateKeyPassphrase, value, StringComparison.Ordinal)) { return; } _privateKeyPassphrase = value; OnPropertyChanged("privateKeyPassphrase"); } }

            private string _privateKeyPassphrase_Encrypted;
            public string privateKeyPassphrase_Encrypted { get { return _privateKeyPassphrase_Encrypted; } set { if (string.Equals(_privateKeyPassphrase_Encrypted, value, StringComparison.Ordinal)) { return; } _privateKeyPassphrase_Encrypted = value; OnPropertyChanged("privateKeyPassphrase_Encrypted"); } }

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Validates like ImportCertifcate but sets certificate in memory only, with nothing
        /// archived or copied to CertDir. Errors come back in the result instead of as exceptions.
        /// </summary>
        public CertificateManager.ImportCertificate_Result ImportCertifcateForIA(CertificateManager.ImportCertificateData data)
        {
            var rs = new CertificateManager.ImportCertificate_Result();
            try
            {
                // A null or empty path makes File.Exists return false, so it is reported as
                // PrivateKeyFileNotFound.
                if (!File.Exists(data.privateKeyPath))
                {
                    rs.ErrorCode = CertificateManager.ImportCertificate_Result.eErrorCode.PrivateKeyFileNotFound;
                    rs.ErrMsg = "Private key file does not exist.";
                    return rs;
                }
                Certificate localCertificate = GetCertificate(data);
                if (localCertificate.status == CertificateManager.Certificate.Status.MISSING_PRIVATE_KEY || localCertificate.status == CertificateManager.Certificate.Status.MISSING)
                {
                    rs.ErrorCode = CertificateManager.ImportCertificate_Result.eErrorCode.NotValidCertificateOrPassPhraseNotMatch;
                    rs.ErrMsg = "It is not a valid certificate or passphrase does not match.";
                    return rs;
                }
                certificate = localCertificate;
                rs.Success = true;
            }
            catch (Exception ex)
            {
                // Any unexpected exception, such as a parse error from the crypto helpers, ends up
                // here with its message appended on a new line.
                rs.ErrorCode = CertificateManager.ImportCertificate_Result.eErrorCode.FailToReadCertificate;
                rs.ErrMsg = "Fail to read certificate. " + Environment.NewLine + ex.Message;
            }
            return rs;
        }
        #endregion
    }
}
