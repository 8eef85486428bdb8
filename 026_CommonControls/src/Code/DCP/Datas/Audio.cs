/*
 * Extends the package-reader audio asset with a KeyId string that raises a change notification
 * only when set to an ordinally different value.
 */
using System;
namespace CommonControls.Code.DCP.Datas
{
    public class Audio : CommonControls.Code.PackageReader.Datas.Audio
    {
        private string _KeyId;
        public string KeyId
        {
            get
            {
                return _KeyId;
            }
            set
            {
                if (string.Equals(_KeyId, value, StringComparison.Ordinal))
                    return;
                _KeyId = value;
                OnPropertyChanged("KeyId");
            }
        }
    }
}
