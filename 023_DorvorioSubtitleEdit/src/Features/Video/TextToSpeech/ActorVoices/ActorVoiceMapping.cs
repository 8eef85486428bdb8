namespace Dorvorio.SubtitleEdit.Features.Video.TextToSpeech.ActorVoices;

/// <summary>
/// Which voice speaks an actor's lines (part of a TTS import/export file).
/// </summary>
public class ActorVoiceMapping
{
}
