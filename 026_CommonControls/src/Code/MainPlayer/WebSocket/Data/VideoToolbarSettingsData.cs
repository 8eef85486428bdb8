/*
 * Packs the video toolbar's visibility from the state settings and the shared video tool settings
 * from the application settings into one payload.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{

	public class VideoToolbarSettingsData
	{
		/// <summary>
		/// The default of true applies only to instances not built by Create, which copies the
		/// stored visibility.
		/// </summary>
		public bool isVisible = true;
		public AppSettings.General.VideoTools_CommonSettings videoTools_CommonSettings;

		public static VideoToolbarSettingsData Create(AppSettings appSet, StateSettings stateSet)
		{
			VideoToolbarSettingsData d = new VideoToolbarSettingsData();
			d.isVisible = stateSet.videoToolbar.isVisible;
			d.videoTools_CommonSettings = appSet.general.videoTools_CommonSettings;
			return d;
		}
	}
}
