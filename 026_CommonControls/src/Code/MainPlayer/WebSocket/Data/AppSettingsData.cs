/*
 * Copies a chosen subset of the application settings into a payload with three nested groups:
 * general, subtitle and playback. Create relies on the constructor having already allocated those
 * groups.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
namespace CommonControls.Code.MainPlayer.WebSocket.Data
{

	public class AppSettingsData
	{
		public General general;
		public Subtitle subtitle;
		public Playback playback;

		/// <summary>
		/// Each nested group must exist before Create runs, because its initializers write into
		/// these instances rather than creating new ones.
		/// </summary>
		public AppSettingsData()
		{
			this.general = new General();
			this.subtitle = new Subtitle();
			this.playback = new Playback();
		}

		public static AppSettingsData Create(AppSettings appSet)
		{
			// The nested initializers such as general = { ... } only set fields on the object that
			// is already there. If the constructor left a group null, that initializer would throw
			// a NullReferenceException.
			return new AppSettingsData() {
				general = { enableAudioTracksMultiSelection = appSet.general.enableAudioTracksMultiSelection, closeDialogAfterSearchTimecode = appSet.general.closeDialogAfterSearchTimecode },
				subtitle = { enableAutoLoadExternalSubtitleFiles = appSet.subtitle.enableAutoLoadExternalSubtitleFiles },
				playback = { controlTimeCodeStart = appSet.playback.controlTimeCodeStart, resumePlaybackAfterScrubbing = appSet.playback.resumePlaybackAfterScrubbing, resumePlaybackAfterSelectingAnnotation = appSet.playback.resumePlaybackAfterSelectingAnnotation }
			};
		}

		public class General
		{
			public bool enableAudioTracksMultiSelection;
			public bool closeDialogAfterSearchTimecode;
		}

		public class Subtitle
		{
			public bool enableAutoLoadExternalSubtitleFiles;
		}

		public class Playback
		{
			public AppSettings.Playback.ControlTimeCode controlTimeCodeStart;
			public bool resumePlaybackAfterScrubbing;
			public bool resumePlaybackAfterSelectingAnnotation;
		}
	}
}
