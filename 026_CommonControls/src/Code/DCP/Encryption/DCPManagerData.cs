/*
 * Builds and keeps the DCP certificate and KDM state for one identity: a CertificateManager for
 * the certificate and a KDMs list tied to that certificate. A handler on the certificate manager
 * hands each new certificate to the KDM list and reloads it. A handler on the annotation project
 * manager reloads both from local storage when the user logs out. Get_DCP_KDM_Setting captures the
 * certificate bytes and KDM files as a DCP_KDM_Setting. Restore_DCP_KDM_Setting feeds such a
 * setting back, applying it to the running state while logged in and passing it to the local
 * restore methods otherwise.
 */
using CommonClass;
using static CommonClass.Config;
using CommonControls.Code.MainPlayer.AnnotationProject;
using static CommonControls.Code.MainPlayer.ApplicationSettings.Config;
using IXVELIO.DataTypeHandle;
using IXVELIO.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace CommonControls.Code.DCP.Encryption
{
    public class DCPManagerData : INotifyPropertyChanged
    {
        private string identityID;


        private CertificateManager _certMgr;
        public CertificateManager certMgr
        {
            get => _certMgr;
            set
            {
                if (Equals(_certMgr, value)) return;
                _certMgr = value;
                OnPropertyChanged("certMgr");
            }
        }
        private KDMs _kdms;
        public KDMs kdms { get => _kdms; set { if (Equals(_kdms, value)) return; _kdms = value; OnPropertyChanged("kdms"); } }

        /// <summary>
        /// Creates the user directory first, then the certificate manager, then the KDM list from
        /// that manager's current certificate.
        /// </summary>
        public DCPManagerData(string inIdentityID)
        {
            DirectoryHelper.CreateDirectoryIfNotExist(Paths.UserBaseDir, false);
            identityID = inIdentityID;
            certMgr = new CertificateManager(identityID);
            kdms = new KDMs(certMgr.certificate);
            // Keeps kdms in step with the certificate: when certMgr reports a change to its
            // certificate property, the KDM list gets the new certificate and reloads.
            certMgr.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(certMgr.certificate))
                {
                    kdms.cert = certMgr.certificate;
                    kdms.Reload();
                }
            };
            var apm = IXVELIO.ProgramPattern.Singleton<AnnotationProjectManager>.Instance;
            // Removing the handler before adding it keeps this object from being attached twice to
            // the shared manager.
            apm.PropertyChanged -= Apm_PropertyChanged;
            apm.PropertyChanged += Apm_PropertyChanged;
        }

        private void Apm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var apm = IXVELIO.ProgramPattern.Singleton<AnnotationProjectManager>.Instance;
            // Only a change of IsLogin to false, a logout, triggers a reload; a login does nothing
            // here.
            if (e.PropertyName == nameof(apm.IsLogin) && apm.IsLogin == false)
            {
                Reload();
            }
        }

        /// <summary>
        /// Loads the certificate before the KDMs; Apm_PropertyChanged calls this on logout.
        /// </summary>
        public void Reload()
        {
            certMgr.LoadCertificateFromLocal();
            kdms.Load();
        }

        public class Paths
        {
            /// <summary>
            /// Folders named DCPManager under the application directory, the user's settings
            /// directory and the product's public directory; the constructor creates only
            /// UserBaseDir.
            /// </summary>
            public static string BaseDir = Path.Combine(CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.ApplicationDirectory, "DCPManager");
            public static string UserBaseDir = Path.Combine(CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.ApplicationSettingsBaseDirectory, "DCPManager");
            public static string MachineBaseDir = Path.Combine(CommonClass.Config.Paths.PRODUCT_PUBLIC, "DCPManager");
        }

        public class DCP_KDM_Setting : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private CertificateManager.CertificateBinaryData _Certificate;
            public CertificateManager.CertificateBinaryData Certificate { get => _Certificate; set { if (Equals(_Certificate, value)) return; _Certificate = value; OnPropertyChanged("Certificate"); } }
            public class KDM_File
            {
                public string fileName { get; set; }
                public byte[] data { get; set; }
            }
            private List<KDM_File> _KDMs;
            public List<KDM_File> KDMs { get => _KDMs; set { if (Equals(_KDMs, value)) return; _KDMs = value; OnPropertyChanged("KDMs"); } }
        }
        /// <summary>
        /// Takes a snapshot of the current state. Certificate stays null when no certificate is
        /// loaded, and each KDM keeps only its file name and raw bytes.
        /// </summary>
        public DCP_KDM_Setting Get_DCP_KDM_Setting()
        {
            var data = new DCP_KDM_Setting();
            if (certMgr.certificate != null)
            {
                data.Certificate = certMgr.certificate.certFileData;
            }
            data.KDMs = kdms.kdms.Select(k => new DCP_KDM_Setting.KDM_File { data = k.fileData, fileName = k.fileName }).ToList();
            return data;
        }
        /// <summary>
        /// Used while logged in. Any exception is swallowed, including one from a null KDMs list.
        /// The new certificate is set before the KDM list is built, so a KDM whose Load throws
        /// leaves the new certificate in place beside the old KDMs.
        /// </summary>
        private void Apply_DCP_KDM_Setting(DCP_KDM_Setting setting)
        {
            if (setting == null)
            {
                return;
            }
            try
            {
                var cert = certMgr.GetCertificate(setting.Certificate);
                certMgr.certificate = cert;
                // This local shadows the kdms property; this.kdms below refers to the property.
                var kdms = setting.KDMs.Select(k =>
                {
                    var kdm = new KDMs.KDM { fileName = k.fileName, fileData = k.data };
                    kdm.Load();
                    return kdm;
                }).ToObservableCollection();
                this.kdms.Load(kdms);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Used while logged out; the certificate is imported before the KDMs, and a failure in
        /// either is swallowed.
        /// </summary>
        private void RestoreToLocal_DCP_KDM_Setting(DCP_KDM_Setting setting)
        {
            if (setting == null)
            {
                return;
            }
            try
            {
                certMgr.ImportCertifcate(setting.Certificate);
                kdms.RestoreToLocal(setting);
            }
            catch (Exception)
            {
            }
        }
        public void Restore_DCP_KDM_Setting(DCP_KDM_Setting setting)
        {
            if (setting == null)
            {
                return;
            }
            // While logged in, the setting is applied to the running state; otherwise it is
            // restored locally. Only one of the two paths runs.
            if (IXVELIO.ProgramPattern.Singleton<AnnotationProjectManager>.Instance.IsLogin)
            {
                Apply_DCP_KDM_Setting(setting);
                return;
            }
            RestoreToLocal_DCP_KDM_Setting(setting);
        }


        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
