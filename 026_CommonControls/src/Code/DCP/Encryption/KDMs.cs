/*
 * Keeps a folder of KDM XML files as an observable list of KDM objects and turns each file's keys
 * into CipherData records. Loading a KDM reads the plaintext key list from its required extensions
 * and sets PENDING, or NOT_VALID when reading fails. DecryptAndValid then decrypts each encrypted
 * key block with a certificate's private key, parses it by byte offset, and sets READY. The KDMs
 * container reloads the folder, restores files from a setting, imports and removes entries, and
 * revalidates every entry on a BackgroundWorker. Lookups by CPL id and key id return the key whose
 * validity window contains the current time.
 */
using static CommonControls.Code.DCP.Encryption.CertificateManager;
using static CommonControls.Code.DCP.Encryption.DCPManagerData;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.IO;
using IXVELIO.Object;
using IXVELIO.XML;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CommonControls.Code.DCP.Encryption
{
    /// <summary>
    /// Container shared by the UI and import/remove callers; kdms, cert and the current worker are
    /// the state every method here reads, and kdmChanged is the notification raised after list
    /// edits.
    /// </summary>
    public class KDMs : ObjectWithApplyDefaultValue
    {
        public class Paths
        {
            public Paths() { }
            public static readonly string KDMDir = DCPManagerData.Paths.UserBaseDir + "\\" + "KDM";
        }

        public class FileDialogFilter
        {
            public FileDialogFilter() { }
            public static readonly List<FileDialogExtensions.FD_Filter> Open =
                new List<FileDialogExtensions.FD_Filter>() { new FileDialogExtensions.FD_Filter()
                    { description ="KDM files", exts = new List<string>() { ".xml"} }
                };
        }

        public const string KDMExt = ".xml";

        public class Tags
        {
            public Tags() { }
            public const string UUIDPrefix = "urn:uuid:";
        }

        /// <summary>
        /// Base for KDM: ciphers holds one record per key, filled from public XML by Load or from
        /// decrypted blocks by DecryptAndValid.
        /// </summary>
        public class KDMData
        {
            /// <summary>
            /// One key entry; every setter compares with the current value (ordinal for strings)
            /// and raises a change notification only when the value differs, and JsonProperty fixes
            /// the serialized names.
            /// </summary>
            public class CipherData : ObjectWithApplyDefaultValue
            {
                [JsonProperty(PropertyName = "structure_id")]
                public string structureID { get { return _structureID; } set { if (String.Equals(_structureID, value, StringComparison.Ordinal)) return; _structureID = value; OnPropertyChanged("structureID"); } }
                private string _structureID;

                [JsonProperty(PropertyName = "signer_thumbprint")]
                public string signerThumbprint { get { return _signerThumbprint; } set { if (String.Equals(_signerThumbprint, value, StringComparison.Ordinal)) return; _signerThumbprint = value; OnPropertyChanged("signerThumbprint"); } }
                private string _signerThumbprint;

                [JsonProperty(PropertyName = "cpl_id")]
                public string cplID { get { return _cplID; } set { if (String.Equals(_cplID, value, StringComparison.Ordinal)) return; _cplID = value; OnPropertyChanged("cplID"); } }
                private string _cplID;

                [JsonProperty(PropertyName = "key_type")]
                public string keyType { get { return _keyType; } set { if (String.Equals(_keyType, value, StringComparison.Ordinal)) return; _keyType = value; OnPropertyChanged("keyType"); } }
                private string _keyType;

                [JsonProperty(PropertyName = "key_id")]
                public string keyID { get { return _keyID; } set { if (String.Equals(_keyID, value, StringComparison.Ordinal)) return; _keyID = value; OnPropertyChanged("keyID"); } }
                private string _keyID;

                [JsonProperty(PropertyName = "not_valid_before")]
                public DateTime notValidBefore { get { return _notValidBefore; } set { if (_notValidBefore == value) return; _notValidBefore = value; OnPropertyChanged("notValidBefore"); } }
                private DateTime _notValidBefore;

                [JsonProperty(PropertyName = "not_valid_After")]
                public DateTime notValidAfter { get { return _notValidAfter; } set { if (_notValidAfter == value) return; _notValidAfter = value; OnPropertyChanged("notValidAfter"); } }
                private DateTime _notValidAfter;

                [JsonProperty(PropertyName = "key_data")]
                public string keyData { get { return _keyData; } set { if (String.Equals(_keyData, value, StringComparison.Ordinal)) return; _keyData = value; OnPropertyChanged("keyData"); } }
                private string _keyData;
            }

            public ObservableCollection<CipherData> ciphers { get; set; }
        }

        public class KDM : KDMData, INotifyPropertyChanged
        {
            public class CipherDataParser
            {
                public enum MessageType
                {
                    /// <summary>
                    /// bytesLength is the total size of one decrypted key block; GetMessageType
                    /// compares it to the array length to pick the layout.
                    /// </summary>
                    [MessageTypeAttribute(138)]
                    SMPTE,
                    [MessageTypeAttribute(134)]
                    INTEROP,
                }
                
                public class MessageTypeAttribute : Attribute
                {
                    public int bytesLength { get; set; }
                    public MessageTypeAttribute(int inBytesLength)
                    {
                        this.bytesLength = inBytesLength;
                    }
                }
                

                /// <summary>
                /// Returns the layout whose attribute length equals data.Length, e.g. 134 bytes
                /// gives INTEROP; any other length falls back to the first enum value, SMPTE,
                /// because FirstOrDefault on an enum yields its zero value.
                /// </summary>
                public static MessageType GetMessageType(byte[] data)
                {
                    return EnumHelper.ToEnumerable<MessageType>().FirstOrDefault(mt => mt.GetAttribute<MessageTypeAttribute>().bytesLength == data.Length);
                }

                public class Processors
                {
                    public Processors() { }

                    /// <summary>
                    /// Formats 16 bytes as 32 lowercase hex characters split 8-4-4-4-12, so bytes
                    /// 00..0f become "00010203-0405-0607-0809-0a0b0c0d0e0f"; fewer than 16 bytes
                    /// make Substring throw.
                    /// </summary>
                    public static Func<byte[], string> ToUUID = d =>
                    {
                        string data = d.Select(dd => dd.ToString("x2")).sJoin("");

                        return new List<string>() { data.Substring(0, 8), data.Substring(8, 4), data.Substring(12, 4), data.Substring(16, 4), data.Substring(20, 12) }.sJoin("-");
                    };
                    

                    /// <summary>
                    /// Each processor converts one fixed-size slice from Parse: hex for the 16-byte
                    /// structure id and key data, Base64 for the 20-byte thumbprint (28
                    /// characters), UUID text for ids, ASCII for the 4-byte key type.
                    /// </summary>
                    public static Func<byte[], string> structureID = d => d.Select(dd => dd.ToString("x2")).sJoin("");
                    public static Func<byte[], string> signerThumbprint = d =>
                    {
                        return Convert.ToBase64String(d);
                    };

                    public static Func<byte[], string> cplID = d => ToUUID(d);
                    public static Func<byte[], string> keyType = d => Encoding.ASCII.GetString(d);
                    public static Func<byte[], string> keyID = d => ToUUID(d);
                    /// <summary>
                    /// The 25-byte ASCII timestamps go through DateTime.Parse, which uses the
                    /// current culture and converts a string with an offset to local time, matching
                    /// the DateTime.Now comparison in GetEncryptedKey.
                    /// </summary>
                    public static Func<byte[], DateTime> notValidBefore = d => DateTime.Parse(Encoding.ASCII.GetString(d));
                    public static Func<byte[], DateTime> notValidAfter = d => DateTime.Parse(Encoding.ASCII.GetString(d));
                    public static Func<byte[], string> keyData = d => d.Select(dd => dd.ToString("x2")).sJoin("");
                }

                

                /// <summary>
                /// Slices the decrypted block at fixed offsets; SMPTE carries a 4-byte key type
                /// after the CPL id, so every later field shifts by o = 4, e.g. key id starts at 56
                /// for SMPTE and 52 for INTEROP.
                /// </summary>
                public static CipherData Parse(byte[] data)
                {
                    MessageType messageType = GetMessageType(data);

                    CipherData ret = new CipherData();

                    var dataList = data.ToList();

                    ret.structureID = Processors.structureID(dataList.GetRange(0, 16).ToArray());     // 16 bytes
                    ret.signerThumbprint = Processors.signerThumbprint(dataList.GetRange(16, 20).ToArray());     // 20 bytes
                    ret.cplID = Processors.cplID(dataList.GetRange(36, 16).ToArray());    // 16 bytes
                    // Totals check the layouts: 16+20+16+4+16+25+25+16 = 138 for SMPTE and 134
                    // without the key type for INTEROP; a shorter array makes GetRange throw,
                    // which DecryptAndValid turns into NOT_VALID.
                    int o = messageType == MessageType.INTEROP ? 0 : 4;
                    if (messageType != MessageType.INTEROP) ret.keyType = Processors.keyType(dataList.GetRange(52, 4).ToArray());                     // 4 bytes
                    ret.keyID = Processors.keyID(dataList.GetRange(52 + o, 16).ToArray());    // 16 bytes
                    ret.notValidBefore = Processors.notValidBefore(dataList.GetRange(68 + o, 25).ToArray()); // 25 bytes
                    ret.notValidAfter = Processors.notValidAfter(dataList.GetRange(93 + o, 25).ToArray());
                    ret.keyData = Processors.keyData(dataList.GetRange(118 + o, 16).ToArray());

                    return ret;
                }
            }



            /// <summary>
            /// PENDING means loaded but not yet decrypted, READY means every encrypted key
            /// decrypted and parsed, NOT_VALID means loading or decryption threw.
            /// </summary>
            public enum Status
            {
                PENDING,
                READY,
                NOT_VALID
            }

            [DefaultValue(Status.PENDING)]
            public Status status { get { return _status; } set { if (_status == value) return; _status = value; OnPropertyChanged("status"); } }
            private Status _status;

            /// <summary>
            /// Also raises fileName because fileName falls back to the file name of this path when
            /// no explicit name is set.
            /// </summary>
            public string filePath { get { return _filePath; } set { if (String.Equals(_filePath, value, StringComparison.Ordinal)) return; _filePath = value; OnPropertyChanged("fileName"); OnPropertyChanged("filePath"); } }
            private string _filePath;

            /// <summary>
            /// ImportForIA sets this explicitly, since its KDM has data but no path.
            /// </summary>
            public string fileName { get { return _fileName.IsNullOrEmpty(true) ? Path.GetFileName(filePath) : _fileName; } set { if (String.Equals(_fileName, value, StringComparison.Ordinal)) return; _fileName = value; OnPropertyChanged("fileName"); } }
            private string _fileName;

            /// <summary>
            /// Arrays compare by reference here, so assigning a new array with equal contents still
            /// raises a notification.
            /// </summary>
            public byte[] fileData { get { return _fileData; } set { if (object.Equals(_fileData, value)) return; _fileData = value; OnPropertyChanged("fileData"); } }
            private byte[] _fileData;

            /// <summary>
            /// Identifier used by RemoveForIA; it is generated per object, so each folder reload
            /// gives the same file a new uuid.
            /// </summary>
            public string uuid { get { return _uuid; } set { if (String.Equals(_uuid, value, StringComparison.Ordinal)) return; _uuid = value; OnPropertyChanged("uuid"); } }
            private string _uuid;

            /// <summary>
            /// Both constructors generate the uuid first; the path constructor then loads at once,
            /// and Load catches its own errors, so a bad file yields a NOT_VALID object rather than
            /// an exception.
            /// </summary>
            public KDM() { GenerateUUID(); }
            public KDM(string inFilePath) { GenerateUUID(); this.filePath = inFilePath; Load(); }

            void GenerateUUID()
            {
                // uuid is null on a new object, so this always assigns "KDM_" plus a new GUID
                // here.
                if (uuid.IsNullOrEmpty(true)) uuid = "KDM_" + Guid.NewGuid().ToString();
            }

            /// <summary>
            /// Reads only the unencrypted part: one CipherData per TypedKeyId, sharing the
            /// message's CPL id and validity window, without keyData.
            /// </summary>
            public void Load()
            {
                this.status = Status.PENDING;
                // Ciphers are replaced before the try so a failed load leaves an empty list rather
                // than stale records.
                this.ciphers = new ObservableCollection<CipherData>();

                try
                {
                    // Bytes already in fileData are reused; otherwise the file at filePath is
                    // read, which throws when the path is null or missing.
                    if (fileData.IsNullOrEmpty()) fileData = File.ReadAllBytes(filePath);

                    XDocument doc;

                    using (MemoryStream ms = new MemoryStream(fileData))
                        doc = XDocument.Load(ms);

                    // Namespaces are stripped so the XPath expressions below can use bare element
                    // names.
                    doc.StripNamespace();

                    XElement requiredExt = doc.XPathSelectElement(@"DCinemaSecurityMessage/AuthenticatedPublic/RequiredExtensions/KDMRequiredExtensions");

                    // A document without this element returns with status still PENDING and no
                    // ciphers.
                    if (requiredExt == null) return;

                    // A missing child element makes Value throw on null, which lands in the catch
                    // and marks the KDM NOT_VALID.
                    string cplID = requiredExt.XPathSelectElement(@"CompositionPlaylistId").Value;
                    DateTime validBefore = Convert.ToDateTime(requiredExt.XPathSelectElement(@"ContentKeysNotValidBefore").Value);
                    DateTime validAfter = Convert.ToDateTime(requiredExt.XPathSelectElement(@"ContentKeysNotValidAfter").Value);

                    foreach (XElement e in requiredExt.XPathSelectElements(@"KeyIdList/TypedKeyId"))
                    {
                        string keyID = e.XPathSelectElement(@"KeyId").Value;
                        string keyType = e.XPathSelectElement(@"KeyType").Value;

                        CipherData data = new CipherData()
                        {
                            cplID = cplID.TrimStart(Tags.UUIDPrefix),
                            notValidBefore = validBefore,
                            notValidAfter = validAfter,
                            keyID = keyID.TrimStart(Tags.UUIDPrefix),
                            keyType = keyType
                        };

                        this.ciphers.Add(data);
                    }
                }
                catch (Exception ex)
                {
                    this.status = Status.NOT_VALID;
                }
            }

            /// <summary>
            /// Replaces the public ciphers with records parsed from each decrypted CipherValue, so
            /// keyData becomes available; callers that want a fresh pass must reset status from
            /// READY first, as DecryptAndValidAllKDM does.
            /// </summary>
            public void DecryptAndValid(Certificate cert)
            {
                if (this.status == Status.READY) return;

                this.ciphers = new ObservableCollection<CipherData>();
                
                try
                {
                    if (fileData.IsNullOrEmpty()) fileData = File.ReadAllBytes(filePath);

                    XDocument doc;

                    using (MemoryStream ms = new MemoryStream(fileData))
                        doc = XDocument.Load(ms);

                    doc.StripNamespace();

                    XElement dcinemaSecureMessage = doc.XPathSelectElement("/DCinemaSecurityMessage");
                    // Thrown only to reach the catch below, which marks the KDM NOT_VALID.
                    if (dcinemaSecureMessage == null) throw new Exception("Not a DCinemaSecurityMessage");


                    foreach (XElement e in dcinemaSecureMessage.XPathSelectElements(@"AuthenticatedPrivate/EncryptedKey/CipherData/CipherValue"))
                    {
                        // Any block the certificate cannot decrypt or that Parse cannot slice ends
                        // the loop; ciphers keep the blocks parsed so far while status becomes
                        // NOT_VALID.
                        byte[] decryptedData = cert.DecryptWithPrivateKey(e.Value);
                        ciphers.Add(CipherDataParser.Parse(decryptedData));
                    }
                }
                catch (Exception ex)
                {
                    this.status = Status.NOT_VALID;
                    return;
                }

                // READY is set only after every block parsed, including when the message holds no
                // encrypted keys.
                this.status = Status.READY;
            }

            /// <summary>
            /// Deletes the backing file only; removing the object from the list is up to
            /// KDMs.Remove.
            /// </summary>
            public void Remove()
            {
                if (File.Exists(filePath)) File.Delete(filePath);
            }

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Copies the delegate first so a handler removed on another thread between the check
            /// and the call does not cause a null call.
            /// </summary>
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
            }


        }



        #region KDM
        private ObservableCollection<KDM> _kdms;
        /// <summary>
        /// Replacing the whole collection raises a notification; edits to it come from the
        /// collection's own events.
        /// </summary>
        public ObservableCollection<KDM> kdms { get { return _kdms; } set { if (Object.Equals(_kdms, value)) return; _kdms = value; OnPropertyChanged("kdms"); } }

        /// <summary>
        /// The worker currently revalidating; a new run cancels it before taking its place.
        /// </summary>
        private BackgroundWorker bwDecrypt { get { return _bwDecrypt; } set { if (Object.Equals(_bwDecrypt, value)) return; _bwDecrypt = value; OnPropertyChanged("bwDecrypt"); } }
        private BackgroundWorker _bwDecrypt;

        public Certificate cert { get { return _cert; } set { if (Object.Equals(_cert, value)) return; _cert = value; OnPropertyChanged("cert"); } }
        private Certificate _cert;

        public bool kdmDecrypting { get { return _kdmDecrypting; } set { if (_kdmDecrypting == value) return; _kdmDecrypting = value; OnPropertyChanged("kdmDecrypting"); } }
        private bool _kdmDecrypting;

        /// <summary>
        /// Each OnKdmChanged assigns a new object, which never equals the old one, so every call
        /// raises a change for listeners.
        /// </summary>
        public object kdmChanged { get { return _kdmChanged; } set { if (Object.Equals(_kdmChanged, value)) return; _kdmChanged = value; OnPropertyChanged("kdmChanged"); } }
        private object _kdmChanged;
        public void OnKdmChanged() { this.kdmChanged = new object(); }

        /// <summary>
        /// Loading starts a background decryption that uses cert, so the certificate is set first.
        /// </summary>
        public KDMs(Certificate inCert) { this.cert = inCert; this.Load(); }

        /// <summary>
        /// Builds a fresh list from every *.xml file in the KDM folder, creating the folder if
        /// needed, then hands it to Load(list), which starts revalidation.
        /// </summary>
        public void Load()
        {
            ObservableCollection<KDM> kdmList = new ObservableCollection<KDM>();
            DirectoryHelper.CreateDirectoryIfNotExist(Paths.KDMDir);

            DirectoryInfo di = new DirectoryInfo(Paths.KDMDir);
            foreach (FileInfo fi in di.GetFiles("*" + KDMExt))
            {
                try
                {
                    KDM kdm = new KDM(fi.FullName);
                    kdmList.Add(kdm);
                }
                catch (Exception ex)
                {
                    continue;
                }
            }

            this.Load(kdmList);
        }

        /// <summary>
        /// Replaces the folder content with the files stored in the setting and reloads; a null
        /// setting or list leaves the folder untouched.
        /// </summary>
        public void RestoreToLocal(DCP_KDM_Setting setting)
        {
            if (setting == null) return;

            List<DCP_KDM_Setting.KDM_File> kdms = setting.KDMs;

            if (kdms == null) return;

            string dir = KDMs.Paths.KDMDir;

            DirectoryHelper.CreateDirectoryIfNotExist(dir);
            // The folder is emptied before writing, so files absent from the setting are gone
            // afterwards.
            DirectoryHelper.ClearDirectory(dir);

            string fullDir = Path.GetFullPath(dir);

            foreach (DCP_KDM_Setting.KDM_File kdm in kdms)
            {
                if (kdm == null) continue;

                string targetPath = Path.GetFullPath(Path.Combine(dir, kdm.fileName));
                // Only names that resolve directly inside the folder are written; "sub\\a.xml" or
                // "..\\a.xml" resolve to another directory and are skipped.
                if (!string.Equals(Path.GetDirectoryName(targetPath), fullDir, StringComparison.OrdinalIgnoreCase)) continue;

                File.WriteAllBytes(targetPath, kdm.data);
            }

            this.Load();
        }

        /// <summary>
        /// The given list becomes the live one and all its entries are revalidated asynchronously,
        /// so statuses are PENDING until the worker reaches them.
        /// </summary>
        public void Load(ObservableCollection<KDM> kdList)
        {
            this.kdms = kdList;
            this.DecryptAndValidAllKDMAsync();
        }

        public void Reload()
        {
            DecryptAndValidAllKDMAsync();
        }

        /// <summary>
        /// Validates and decrypts before touching the folder, throwing on failure; with overwrite
        /// false an existing file name throws ExistingException, otherwise the copy replaces the
        /// file and the list entry with the same target path.
        /// </summary>
        public void Import(string kdmFile, bool overwrite = false)
        {
            KDM kdm = new KDM(kdmFile);
            if (kdm.status == KDM.Status.NOT_VALID) throw new Exception("It is not a proper KDM");

            kdm.DecryptAndValid(cert);
            if (kdm.status != KDM.Status.READY) throw new Exception("KDM is not matched with private key");

            // The target keeps only the source file name, so imports of equal names from different
            // folders collide.
            string kdmFilePath = KDMs.Paths.KDMDir + "\\" + Path.GetFileName(kdmFile);

            bool existFile = File.Exists(kdmFilePath);
            if (!overwrite)
            {
                if (existFile) throw new ExistingException("KDM with same file name is exist");
            }

            File.Copy(kdmFile, kdmFilePath, true);
            // The object already holds its decrypted ciphers, so it is added as READY without
            // another pass.
            kdm.filePath = kdmFilePath;

            if (existFile)
            {
                KDM old = kdms.FirstOrDefault(kk => kk.filePath == kdmFilePath);
                if (old != null) this.kdms.Remove(old);
            }

            kdms.Add(kdm);
            OnKdmChanged();
        }

        /// <summary>
        /// Reports failures through ImportKDM_Result instead of exceptions; the KDM is built from
        /// bytes in memory and no file is written, so a later folder Load will not include it.
        /// </summary>
        public ImportKDM_Result ImportForIA(string kdmFile, bool overwrite = false)
        {
            ImportKDM_Result ret = new ImportKDM_Result();

            try
            {
                KDM k = new KDM();
                k.fileName = Path.GetFileName(kdmFile);
                k.fileData = File.ReadAllBytes(kdmFile);

                k.Load();
                if (k.status == KDM.Status.NOT_VALID)
                {
                    ret.ErrorCode = ImportKDM_Result.eErrorCode.NotValidKDM;
                    ret.ErrMsg = "It is not a proper KDM";
                    return ret;
                }

                k.DecryptAndValid(cert);
                if (k.status != KDM.Status.READY)
                {
                    ret.ErrorCode = ImportKDM_Result.eErrorCode.KDMNotMatchWithPrivateKey;
                    ret.ErrMsg = "KDM is not matched with private key";
                    return ret;
                }

                // Duplicates are matched by file name ignoring case, unlike Import, which matches
                // by full path.
                KDM existingKdm = kdms.FirstOrDefault(kdm => string.Equals(kdm.fileName, k.fileName, StringComparison.OrdinalIgnoreCase));
                bool kdmExist = existingKdm != null;

                if (!overwrite)
                {
                    if (kdmExist)
                    {
                        ret.ErrorCode = ImportKDM_Result.eErrorCode.KDMWithSameNameExist;
                        ret.ErrMsg = "KDM with same name is exist";
                        return ret;
                    }
                }

                // The list change runs on the application dispatcher because the collection raises
                // change events that bound UI reads on that thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (kdmExist) kdms.Remove(existingKdm);
                    kdms.Add(k);
                });
                OnKdmChanged();
                ret.Success = true;
            }
            catch (Exception ex)
            {
                // Exceptions from reading the file or the dispatcher leave ErrorCode at Unknown
                // with the message copied.
                ret.ErrMsg = ex.Message;
            }

            return ret;
        }


		/// <summary>
		/// Thrown by Import so callers can tell a name clash apart from an invalid KDM and offer to
		/// overwrite.
		/// </summary>
		public class ExistingException : Exception { public ExistingException(string message) : base(message) { } }

		public class ImportKDM_Result
        {
            public enum eErrorCode
            {
                Unknown =0,
                NotValidKDM = 1,
                KDMNotMatchWithPrivateKey = 2,
                KDMWithSameNameExist = 3,
            }

            public bool Success { get; set; }
            public eErrorCode ErrorCode { get; set; }
            public string ErrMsg { get; set; }
        }


        public class RemoveKDM_Result
        {
            public enum eErrorCode
            {
                Unknown = 0,
                KDM_uuid_NotSpecified = 1,
                KDM_NotFound = 2,
            }

            public bool Success { get; set; }
            public eErrorCode ErrorCode { get; set; }
            public string ErrMsg { get; set; }
        }


        /// <summary>
        /// Deletes the file, removes the entry and notifies listeners, all on the calling thread.
        /// </summary>
        public void Remove(KDM kdm)
        {
            kdm.Remove();
            kdms.Remove(kdm);
            OnKdmChanged();
        }
        /// <summary>
        /// Removes the entry matching uuid from the list on the dispatcher thread; the backing file
        /// is not deleted here.
        /// </summary>
        public RemoveKDM_Result RemoveForIA(string kdm_uuid)
        {
            RemoveKDM_Result ret = new RemoveKDM_Result();

            if (kdm_uuid.IsNullOrEmpty(true))
            {
                ret.ErrorCode = RemoveKDM_Result.eErrorCode.KDM_uuid_NotSpecified;
                ret.ErrMsg = "KDM uuid is not specified.";
                return ret;
            }

            // The uuid changes on every reload, so it must come from the current list.
            KDM kdm = kdms.FirstOrDefault(k => k.uuid == kdm_uuid);

            if (kdm == null)
            {
                ret.ErrorCode = RemoveKDM_Result.eErrorCode.KDM_NotFound;
                ret.ErrMsg = "KDM with specified uuid is not found.";
                return ret;
            }

            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    kdms.Remove(kdm);
                });
                OnKdmChanged();
                ret.Success = true;
            }
            catch (Exception ex)
            {
                ret.ErrMsg = ex.Message;
            }

            return ret;
        }




        /// <summary>
        /// Cancellation is cooperative: the old worker stops only when it next checks
        /// CancellationPending between KDMs, and may still finish its current decryption.
        /// </summary>
        public void DecryptAndValidAllKDMAsync()
        {
            if (bwDecrypt != null) bwDecrypt.CancelAsync();

            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += (sender, e) =>
            {
                this.DecryptAndValidAllKDM((BackgroundWorker)sender);
            };
            bw.RunWorkerCompleted += (sender, e) =>
            {
            };

            bw.RunWorkerAsync();
            // Stored after starting, so a call to DecryptAndValidAllKDM() right now checks this
            // worker's cancellation flag.
            this.bwDecrypt = bw;
        }

        /// <summary>
        /// Runs on the calling thread but still stops if the stored worker has been cancelled.
        /// </summary>
        public void DecryptAndValidAllKDM()
        {
            DecryptAndValidAllKDM(bwDecrypt);
        }

        /// <summary>
        /// First marks every KDM PENDING so DecryptAndValid does not skip those already READY, then
        /// decrypts each in turn; work is done on a snapshot so list edits during the run do not
        /// break the loop.
        /// </summary>
        private void DecryptAndValidAllKDM(BackgroundWorker worker)
        {
            this.kdmDecrypting = true;
            List<KDM> list = kdms.ToList();
            foreach (KDM k in list)
            {
                k.status = KDM.Status.PENDING;
                // An early return leaves kdmDecrypting true; the worker that replaced this one
                // sets it again and clears it when it finishes.
                if (worker != null && worker.CancellationPending) return;
            }
            foreach (KDM k in list)
            {
                k.DecryptAndValid(cert);
                if (worker != null && worker.CancellationPending) return;
            }

            this.kdmDecrypting = false;
        }

        /// <summary>
        /// Finds KDMs with a cipher matching both ids and decrypts each; trimming writes back into
        /// key, so the caller's object is changed too.
        /// </summary>
        public IEnumerable<KDM> GetMatchingKDM(KDM_MatchingKey key, bool trimUUID = true)
        {
            if (trimUUID)
            {
                key.cplID = key.cplID.TrimStart(KDMs.Tags.UUIDPrefix);
                key.keyID = key.keyID.TrimStart(KDMs.Tags.UUIDPrefix);
            }


            // The query is lazy, so each enumeration re-runs the filter against the current
            // ciphers, which after decryption are the records holding keyData.
            var ret = kdms.Where(k => k.ciphers.Any(c => c.cplID == key.cplID && c.keyID == key.keyID));

            ret.ForEach(k =>
            {
                k.DecryptAndValid(cert);
            });

            return ret;
        }

        public enum GetEncryptedKeyResult
        {
            NOT_FOUND,
            FOUND_BUT_NOT_VALID_PERIOD,
            FOUND
        }

        /// <summary>
        /// Gives the keyData hex of the first matching cipher valid now; encryptedKey is only
        /// assigned on FOUND.
        /// </summary>
        public GetEncryptedKeyResult GetEncryptedKey(ref string encryptedKey, string cplID, string keyID, bool trimUUID = true)
        {
            var cipherList = GetMatchingKDMCipher(cplID, keyID, true);
            if (cipherList.IsNullOrEmpty()) return GetEncryptedKeyResult.NOT_FOUND;

            DateTime now = DateTime.Now;
            // Both bounds are exclusive: a cipher whose window ends at exactly the current time
            // counts as not valid and yields FOUND_BUT_NOT_VALID_PERIOD.
            var valid = cipherList.FirstOrDefault(cc => cc.notValidBefore < now && now < cc.notValidAfter);
            if (valid != null)
            {
                encryptedKey = valid.keyData;

                return GetEncryptedKeyResult.FOUND;
            }
            else return GetEncryptedKeyResult.FOUND_BUT_NOT_VALID_PERIOD;
        }

        public IEnumerable<KDMData.CipherData> GetMatchingKDMCipher(string cplID, string keyID, bool trimUUID = true)
        {
            return GetMatchingKDMCipher(new KDM_MatchingKey() { cplID = cplID, keyID = keyID }, trimUUID);
        }
        public class KDM_MatchingKey
        {
            public string cplID, keyID;
        }

        /// <summary>
        /// Returns null when either id is null, otherwise only the ciphers matching both ids within
        /// the matching KDMs, after those KDMs were decrypted.
        /// </summary>
        public IEnumerable<KDMData.CipherData> GetMatchingKDMCipher(KDM_MatchingKey key, bool trimUUID = true)
        {
            if (key.keyID == null || key.cplID == null) return null;

            // key has already been trimmed by GetMatchingKDM here, so the inner filter compares
            // the same bare ids.
            return GetMatchingKDM(key, trimUUID).SelectMany(k => k.ciphers.Where(c => c.cplID == key.cplID && c.keyID == key.keyID));
        }



        #endregion
    }
}
