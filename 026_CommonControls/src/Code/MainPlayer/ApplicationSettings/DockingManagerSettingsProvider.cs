using Xceed.Wpf.AvalonDock;
using System.Windows;
namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    /// <summary>
    /// Overrides the ARP library and points the output file to the new custom location
    /// </summary>
    public class DockingManagerSettingsProvider : ARPSettingsProvider
    {
        /// <summary>
        /// The getter always reads the configured docking layout path, so a value assigned through
        /// the setter is stored on the base but never returned here.
        /// </summary>
        public override string FilePath 
        { 
            get
            {
                return Config.Paths.DockingLayoutSetting.CurrentSetting;
            }
            set
            {
                base.FilePath = value;
            }
        }
    }
}
