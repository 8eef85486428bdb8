/*
 * Wraps the application's waveform settings section in a payload; Create reads only appSet, not
 * stateSet.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{

	public class WaveformsSettingsData
	{
		public AppSettings.Waveforms appSettings;
		public static WaveformsSettingsData Create(AppSettings appSet, StateSettings stateSet)
		{
			WaveformsSettingsData d = new WaveformsSettingsData();
			d.appSettings = appSet.waveforms;
			return d;
		}
	}
}
