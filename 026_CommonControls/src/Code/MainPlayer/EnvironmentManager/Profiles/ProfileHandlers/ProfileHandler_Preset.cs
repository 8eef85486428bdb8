/*
 * Load builds and returns a new, empty collection on every call and reads nothing, so callers
 * always receive zero presets.
 */
using System.Collections.ObjectModel;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.ProfileHandlers
{
    public class ProfileHandler_Preset
    {
        public ObservableCollection<EnvironmentProfilePreset> Load()
        {
            var list = new ObservableCollection<EnvironmentProfilePreset>();
            return list;
        }
    }
}
