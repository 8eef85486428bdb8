using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.Object;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;

namespace CommonControls.Code.MainPlayer.DolbyVisionStream
{
    /// <summary>
    /// Keeps the output mode chosen for a Dolby Vision stream and hands it to the player together
    /// with the stream options of the settings (Dolby, dolbyVisionStream).
    /// </summary>
    public class DolbyVisionStreamManager : ObjectWithNotifyChanges
    {
        private readonly AXPlayerController axPlayerController;

        public DolbyVisionStreamManager(AXPlayerController axPlayerController)
        {
            this.axPlayerController = axPlayerController;
        }

        // 0 is no member of the enum; the first mode, pass-through to the TV, is where a player starts.
        private DolbyVisionStreamOutputMode _selectedOutputMode = DolbyVisionStreamOutputMode.HDMI_passthrough_to_TV;
        public DolbyVisionStreamOutputMode SelectedOutputMode
        {
            get { return _selectedOutputMode; }
            private set { SetValue(ref _selectedOutputMode, value); }
        }

        public void SetOutputMode(DolbyVisionStreamOutputMode outputMode)
        {
            var options = AppSettingsManager.Instance.data.dolby.dolbyVisionStream;
            axPlayerController.SetDolbyVisionStreamParams(outputMode, options.enableHDMIpassThrough, options.isFullRange, options.displayManagementVersion);
            SelectedOutputMode = outputMode;
        }
    }
}
