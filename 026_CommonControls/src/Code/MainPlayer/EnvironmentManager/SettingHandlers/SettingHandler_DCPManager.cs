/*
 * Saves the DCP KDM setting held by the DCPManager singleton into environment data and restores
 * it, storing the certificate's private key passphrase in encrypted form. PrepareEnvironmentData
 * reads Get_DCP_KDM_Setting and encrypts the passphrase with the manager's certMgr.TextEncrypt.
 * ApplySetting decrypts it with certMgr.TextDecrypt and hands the setting to
 * Restore_DCP_KDM_Setting. Both directions depend on DCPManager's data, and AppSetChanged is never
 * set.
 */
using CommonControls.Code.DCP.Encryption;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using IXVELIO.DataTypeHandle;

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using static CommonControls.Code.MainPlayer.EnvironmentManager.Data.EnvironmentData;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers
{
    public class SettingHandler_DCPManager : ISettingHandler
    {
        public SettingHandle_ApplySettingResult ApplySetting(SettingHandler_Params param)
        {
            var result = new SettingHandle_ApplySettingResult();
            if (param == null)
                return result;

            var data = param.data;
            if (data == null)
                return result;

            var setting = data.DCPMgrSetting;
            if (setting == null)
                return result;

            // Decrypt cert's private password and key
            var dcpMgr = DCPManager.Instance();
            // Without manager data nothing is decrypted or restored, and the default result is
            // returned.
            if (dcpMgr.data != null)
            {
                var dcp_kdm_Setting = setting.DCP_KDM_Setting;
                if (dcp_kdm_Setting != null)
                {
                    var cert = dcp_kdm_Setting.Certificate;
                    if (cert != null)
                    {
                        // An empty or missing encrypted value leaves the certificate's plain
                        // passphrase as it is.
                        if (!cert.privateKeyPassphrase_Encrypted.IsNullOrEmpty(false))
                        {
                            // The decrypted text is written into the certificate object inside
                            // param.data, so the caller's environment data holds the plain
                            // passphrase afterwards.
                            cert.privateKeyPassphrase = dcpMgr.data.certMgr.TextDecrypt(cert.privateKeyPassphrase_Encrypted);
                        }
                    }
                }
                // Runs for whatever DCP_KDM_Setting value the profile holds, including null.
                dcpMgr.data.Restore_DCP_KDM_Setting(dcp_kdm_Setting);
            }

            return result;
        }

        public void PrepareEnvironmentData(SettingHandler_Params param)
        {
            if (param == null)
                return;

            var data = param.data;
            if (data == null)
                return;

            var dcpMgrSetting = new DCPManagerSetting();

            // Load from DCPManager
            var dcpMgr = DCPManager.Instance();
            // The certificate passphrase is encrypted and the plain value cleared before the
            // setting is stored below.
            var dcp_kdm_Setting = dcpMgr.data?.Get_DCP_KDM_Setting();

            // Encrypt cert's private password and key
            if (dcp_kdm_Setting != null)
            {
                var cert = dcp_kdm_Setting.Certificate;
                if (cert != null)
                {
                    // With an empty passphrase the certificate is stored exactly as the manager
                    // returned it.
                    if (!cert.privateKeyPassphrase.IsNullOrEmpty(false))
                    {
                        // The certificate is the live one, so a copy holds the encrypted
                        // passphrase and the live certificate keeps its plain one.
                        dcp_kdm_Setting.Certificate = new CertificateManager.CertificateBinaryData
                        {
                            privateKeyFile = cert.privateKeyFile,
                            publicCertFile = cert.publicCertFile,
                            privateKeyPassphrase_Encrypted = dcpMgr.data.certMgr.TextEncrypt(cert.privateKeyPassphrase),
                        };
                    }
                }
            }

            // Reuses the setting just modified.
            dcpMgrSetting.DCP_KDM_Setting = dcp_kdm_Setting;

            // Assigned even when manager data is missing; in that case the wrapper's
            // DCP_KDM_Setting is null.
            data.DCPMgrSetting = dcpMgrSetting;
        }
    }
}
