/*
 * Stores a pool of records that each link an application process ID, a service process ID and a
 * COM port. VDCPStateSettingsProvider keeps them in a vdcp.state file under the application
 * settings base directory, and VDCPStateSettingsManager exposes these settings through
 * SettingsManagerBase.
 */
using IXVELIO.Configuration.SettingsProviders;
using IXVELIO.Object;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    [System.Configuration.SettingsProvider(typeof(VDCPStateSettingsProvider))]
    public class VDCPStateSettings : System.Configuration.ApplicationSettingsBase
    {
        #region VDCPServicePool - This property store settings value as a type VDCPServicePool.

        [System.Configuration.UserScopedSetting()]
        public VDCPServicePool vdcpServicePool
        {
            get
            {
                // The first read stores a new empty pool, so later reads and edits all act on the
                // same stored object.
                VDCPServicePool result = (VDCPServicePool)this["vdcpServicePool"];
                if (result == null)
                {
                    result = new VDCPServicePool();
                    this["vdcpServicePool"] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(vdcpServicePool, value))
                    return;

                this["vdcpServicePool"] = value;
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("vdcpServicePool"));
            }
        }
        #endregion

        public class VDCPServicePool : ObjectWithApplyDefaultValue
        {
            private List<VDCPServicePoolData> _pool;
            public List<VDCPServicePoolData> pool
            {
                get => _pool;
                set
                {
                    // List uses reference equality, so Add or Remove on the existing list raises
                    // no change; only assigning a new list does.
                    if (Equals(_pool, value))
                        return;

                    _pool = value;
                    OnPropertyChanged();
                }
            }
            public VDCPServicePool()
            {
                this.pool = new List<VDCPServicePoolData>();
            }

            /// <summary>
            /// A plain class without change notification, so editing an entry in place raises no
            /// event.
            /// </summary>
            public class VDCPServicePoolData
            {
                public int applicationProcessID { get; set; }

                public int vdcpServiceProcessID { get; set; }

                public int COMPort { get; set; }
            }
        }
    }

    public class VDCPStateSettingsProvider : LocalFileWithSpecificLocationSettingsProvider
    {
        public override string FilePath
        {
            // Always built from ApplicationSettingsBaseDirectory with a backslash separator, so
            // any value assigned through the setter is not reflected by this getter.
            get => Config.Paths.ApplicationSettingsBaseDirectory + $"\\vdcp.state";
            set => base.FilePath = value;
        }

        public override string ApplicationName
        {
            // GetExecutingAssembly returns the assembly that contains this code, not necessarily
            // the one that started the process. Assignments to ApplicationName are ignored.
            get => Assembly.GetExecutingAssembly().GetName().Name;
            set { }
        }
    }

    public class VDCPStateSettingsManager : SettingsManagerBase<VDCPStateSettingsManager, VDCPStateSettings>
    {

    }
}
