namespace Dorvorio.SubtitleEdit.Features.Video.TextToSpeech;

/// <summary>
/// One spoken line of a TTS import/export file.
/// </summary>
public class TtsImportExportItem
{
}
