/*
 * Carries optional file-open switches; each flag is a nullable bool, so null is kept apart from
 * false.
 */
namespace CommonControls.Code.MainPlayer.WebSocket.Data
{

	public class OpenFileSettings
	{
		public bool? enableEmbeddedAudio;
		public bool? enableSubtitlePreProcessing;
		public bool? enableSubtitlePreProcessingForVideoSourceFile;
		public bool? enableSubtitlesDeepScan;
		public bool? enableAutoLoadExternalSubtitleFiles;
	}
}
