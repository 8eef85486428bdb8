/*
 * Defines the snapshot shapes that DCPManager.GetData fills: a certificate summary, a KDM list
 * with validity windows for each key, and a flag for use of the current machine certificate. The
 * three top-level properties raise PropertyChanged through the base class only when the new value
 * differs. For the two reference-typed properties, that check uses object.Equals. These nested
 * classes have no Equals override, so the check compares references, and assigning a fresh but
 * identical snapshot still raises the event.
 */
using System;
using System.Collections.Generic;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.WebSocket.DCPManager.Data
{
    public class DCPManagerData : ObjectWithApplyDefaultValue
    {
        #region CLASSES
        public class Certificate
        {
            public Code.DCP.Encryption.CertificateManager.Certificate.Status status { get; set; }
            /// <summary>
            /// Nullable, unlike status, so a certificate with no known type can still be reported.
            /// </summary>
            public Code.DCP.Encryption.CertificateManager.Certificate.CertType? certType { get; set; }
        }

        public class KDMs
        {
            public List<KDM> kdms { get; set; }
            public class KDM
            {
                public string uuid { get; set; }
                public Code.DCP.Encryption.KDMs.KDM.Status status { get; set; }
                public string filePath { get; set; }
                public string fileName { get; set; }
                public List<CipherData> ciphers { get; set; }
                /// <summary>
                /// One key entry from a KDM; the CPL ID ties it to a composition, and the two dates
                /// bound the window in which the key applies.
                /// </summary>
                public class CipherData
                {
                    public string cplID { get; set; }
                    public string keyType { get; set; }
                    public string keyID { get; set; }
                    public DateTime notValidBefore { get; set; }
                    public DateTime notValidAfter { get; set; }
                }
            }
        }
        #endregion



        #region PROPERTIES
        private Certificate _Certificate;
        public Certificate certificate
        {
            get
            {
                return _Certificate;
            }
            set
            {
                // Reference comparison, so only assigning the very same Certificate instance is
                // skipped.
                if (object.Equals(_Certificate, value)) return;
                _Certificate = value;
                OnPropertyChanged("certificate");
            }
        }

        private bool _UsingCurrentMachineCertificate;
        public bool usingCurrentMachineCertificate
        {
            get
            {
                return _UsingCurrentMachineCertificate;
            }
            set
            {
                // Plain value comparison; setting the same bool twice raises the event only once.
                if (_UsingCurrentMachineCertificate == value) return;
                _UsingCurrentMachineCertificate = value;
                OnPropertyChanged("usingCurrentMachineCertificate");
            }
        }

        private KDMs _KDMs;
        public KDMs kdms
        {
            get
            {
                return _KDMs;
            }
            set
            {
                // As with certificate, a new KDMs object always counts as a change, even if its
                // contents match.
                if (object.Equals(_KDMs, value)) return;
                _KDMs = value;
                OnPropertyChanged("kdms");
            }
        }
        #endregion
    }
}
