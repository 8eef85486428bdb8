using System;
using IXVELIO.Object;
namespace CommonControls.Code.API.Data
{
	public class ServerInfo : ObjectWithApplyDefaultValue
	{
        public static Version version_9_0_1_154 = new Version(9, 0, 1, 154);

        private Version _version;
		public Version version
		{
			get
			{
				return _version;
			}
			set
			{
				if (object.Equals(_version, value))
					return;
				_version = value;
                // The derived flag has no setter of its own, so it is notified here; otherwise
                // bindings to it would keep a stale value.
                OnPropertyChanged("isVersionGreaterThanOrEqualto_9_0_1_154");
                OnPropertyChanged("version");
			}
		}

        public bool isVersionGreaterThanOrEqualto_9_0_1_154
        {
            get
            {
                if (version == null)
                    return false;
                // Check against the specific version
                if (version >= version_9_0_1_154)
                    return true;
                
                return false;
            }
        }
    }
}
