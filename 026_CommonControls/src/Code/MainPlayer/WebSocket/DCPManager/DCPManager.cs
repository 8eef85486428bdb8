/*
 * Exposes the state of the shared encryption DCP manager to the WebSocket layer as plain data
 * objects, and passes certificate and KDM commands on to it. Every method fetches the manager
 * through its static Instance() call each time it runs instead of holding it. GetCertificate and
 * GetKDMs copy fields from the certificate manager and the KDM list into the nested types of
 * DCPManagerData. GetData combines both of them with the machine-certificate flag. The command
 * methods return the manager's own result objects, or null when its data or the relevant
 * sub-manager is null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using CommonControls.Code.DCP.Encryption;
using CommonControls.Code.MainPlayer.WebSocket.DCPManager.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using DCPManagerData = CommonControls.Code.MainPlayer.WebSocket.DCPManager.Data.DCPManagerData;


namespace CommonControls.Code.MainPlayer.WebSocket.DCPManager
{
    public class DCPManager
    {
        #region Fields
        private WampHostManager wampHostManager;
        #endregion


        #region __________[  Constructors  ]__________
        public DCPManager(WampHostManager inWampHostManager)
        {
            wampHostManager = inWampHostManager;
        }
        #endregion


        #region __________[  Methods  ]__________
        /// <summary>
        /// Retrive certificate currently using
        /// </summary>
        /// <returns></returns>
        public DCPManagerData.Certificate GetCertificate()
        {
            // Each link in the chain is checked in turn, and the method returns null at the first
            // missing one rather than a half-filled Certificate.
            DCP.Encryption.DCPManagerData data = CommonControls.Code.DCP.Encryption.DCPManager.Instance()?.data;
            if (data == null) return null;

            CertificateManager certMgr = data.certMgr;
            if (certMgr == null) return null;

            CertificateManager.Certificate cert = certMgr.certificate;
            if (cert == null) return null;

            // Builds a new snapshot that holds only certType and status; nothing else from the
            // certificate is sent.
            return new DCPManagerData.Certificate 
            { 
                certType = cert.certType,
                status = cert.status
            };
        }

        public DCPManagerData.KDMs GetKDMs()
        {
            // The null-conditional chain gives null if the manager, its data or its KDM holder is
            // missing. The check after it then returns null in that case, and also when the list
            // is empty, instead of returning an empty KDMs object.
            ObservableCollection<KDMs.KDM> kdms = CommonControls.Code.DCP.Encryption.DCPManager.Instance()?.data?.kdms?.kdms;
            if (kdms.IsNullOrEmpty()) return null;

            List<DCPManagerData.KDMs.KDM> dataKdms = new List<DCPManagerData.KDMs.KDM>();
            foreach (KDMs.KDM kdm in kdms)
            {
                // Each KDM becomes a flat copy, and null cipher entries are filtered out. For
                // example, ciphers [A, null, B] produce two CipherData items, A and B.
                DCPManagerData.KDMs.KDM kdmData = new DCPManagerData.KDMs.KDM
                {
                    uuid = kdm.uuid,
                    status = kdm.status,
                    fileName = kdm.fileName,
                    filePath = kdm.filePath,
                    ciphers = kdm.ciphers.Where(c => c != null).Select(c =>
                        new DCPManagerData.KDMs.KDM.CipherData
                        {
                            cplID = c.cplID,
                            keyID = c.keyID,
                            keyType = c.keyType,
                            notValidAfter = c.notValidAfter,
                            notValidBefore = c.notValidBefore
                        }
                    ).ToList()
                };

                dataKdms.Add(kdmData);
            }

            return new DCPManagerData.KDMs
            {
                kdms = dataKdms
            };
        }

        /// <summary>
        /// Always returns a non-null object. Any exception while gathering data is swallowed, so
        /// the caller may receive defaults: a null certificate, null kdms and a false flag.
        /// </summary>
        public DCPManagerData GetData()
        {
            DCPManagerData data = new DCPManagerData();

            DCP.Encryption.DCPManager encryptionManager = CommonControls.Code.DCP.Encryption.DCPManager.Instance();
            try
            {
                DCP.Encryption.DCPManagerData encryptionData = encryptionManager?.data;
                if (encryptionData != null)
                {
                    CertificateManager certMgr = encryptionData.certMgr;
                    if (certMgr != null)
                    {
                        // GetCertificate looks up the singleton again itself; this branch only
                        // ensures that the certificate fields and the flag are filled together.
                        data.certificate = GetCertificate();
                        data.usingCurrentMachineCertificate = certMgr.usingCurrentMachineCertificate;
                    }

                    // KDMs are filled whenever data exists, even when there is no certificate
                    // manager.
                    data.kdms = GetKDMs();
                }
            }
            catch (Exception)
            {

            }

            return data;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the import synchronously on the UI thread and blocks the caller
        /// until it finishes. Exceptions are swallowed, so the caller gets no signal that the
        /// import failed.
        /// </summary>
        public void UseUniversalCertificate()
        {
            try
            {
                CommonControls.Code.DCP.Encryption.DCPManager dcpMgr = Code.DCP.Encryption.DCPManager.Instance();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dcpMgr?.data?.certMgr?.ImportUniversalCertificateForIA();
                });
            }
            catch (Exception)
            {

            }
        }

        public CertificateManager.ExportPublicCertificate_Result ExportPublicCertificate()
        {
            Code.DCP.Encryption.DCPManager dcpMgr = Code.DCP.Encryption.DCPManager.Instance();
            // Returns null when data or certMgr is null; otherwise the certificate manager's
            // result is returned unchanged.
            return dcpMgr.data?.certMgr?.ExportPublicCertifcateForIA();
        }

        public CertificateManager.ImportCertificate_Result ImportCertificate(CertificateManager.ImportCertificateData param)
        {
            Code.DCP.Encryption.DCPManager dcpMgr = Code.DCP.Encryption.DCPManager.Instance();
            // param is passed through untouched; any validation happens inside the certificate
            // manager.
            return dcpMgr.data?.certMgr?.ImportCertifcateForIA(param);
        }

        public KDMs.RemoveKDM_Result RemoveKDM(string kdm_uuid)
        {
            Code.DCP.Encryption.DCPManager dcpMgr = Code.DCP.Encryption.DCPManager.Instance();
            // The UUID is forwarded as given; the result is null when data or the KDM holder is
            // null.
            return dcpMgr.data?.kdms?.RemoveForIA(kdm_uuid);
        }

        /// <summary>
        /// overwrite defaults to false and is forwarded as is, together with the file argument.
        /// </summary>
        public KDMs.ImportKDM_Result ImportKDM(string kdmFile, bool overwrite = false)
        {
            Code.DCP.Encryption.DCPManager dcpMgr = Code.DCP.Encryption.DCPManager.Instance();
            return dcpMgr.data?.kdms?.ImportForIA(kdmFile, overwrite);
        }
        #endregion
    }
}
