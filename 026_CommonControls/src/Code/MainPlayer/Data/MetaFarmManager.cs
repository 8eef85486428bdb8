using System.ComponentModel;
using IrisDB.DorsaDex;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Holds the MetaFarm (DorsaDex) settings for the DorsaDex Farm panel, which takes its start page
    /// from settings.WebGUI_startPagePath and reloads when "settings" changes. settings is null until
    /// set, and the panel then has no base URL.
    /// </summary>
    public class MetaFarmManager : IXVELIO.ProgramPattern.Singleton<MetaFarmManager>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private MetaFarmSettings _settings;
        public MetaFarmSettings settings
        {
            get { return _settings; }
            set
            {
                if (object.Equals(_settings, value))
                {
                    return;
                }
                _settings = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(settings)));
            }
        }
    }
}
