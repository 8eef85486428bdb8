/*
 * Code-behind for a resource dictionary: its button click handler asks the main docking manager,
 * if an instance exists, to show the audio waveforms panel.
 */
using System.Windows;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using Xceed.Wpf.AvalonDock.Controls;

namespace CommonControls.Controls.MainPlayer.AudioLoudnessMeter
{
    public partial class LoudnessTreeItemResource : ResourceDictionary
    {
        private void B_showAudioWaveforms_Click(object sender, RoutedEventArgs e)
        {
            MainDockingManager.Instance()?.ShowPanel(MainDockingManager.AppDockPanel.PanelID.AudioWaveforms);
        }
    }
}
