/*
 * Holds the text-to-speech options as plain properties, grouped by speech service or local engine:
 * keys, URLs, models, languages, speeds and similar tuning values. Each property has a
 * JsonPropertyName attribute, so its stored JSON key is fixed apart from the C# member name. The
 * class has no behavior of its own, and values change only through the setters.
 */
using System.Text.Json.Serialization;

namespace Dorvorio.SubtitleEdit.Logic.Config;

public partial class SeVideoTextToSpeech
{
    /// <summary>
    /// A key missing from the JSON leaves this bool at whatever value the object was constructed
    /// with, rather than failing deserialization.
    /// </summary>
    [JsonPropertyName("PlayWithSpeechPauseVideoWhenLate")]
    public bool PlayWithSpeechPauseVideoWhenLate { get; set; }

    /// <summary>
    /// This URL and the nullable API-key strings below stay null when their key is absent, so code
    /// that reads them has to handle null.
    /// </summary>
    [JsonPropertyName("AllTalkUrl")]
    public string? AllTalkUrl { get; set; }

    [JsonPropertyName("AzureApiKey")]
    public string? AzureApiKey { get; set; }

    [JsonPropertyName("AzureRegion")]
    public string? AzureRegion { get; set; }

    [JsonPropertyName("ElevenLabsApiKey")]
    public string? ElevenLabsApiKey { get; set; }

    [JsonPropertyName("ElevenLabsModel")]
    public string? ElevenLabsModel { get; set; }

    [JsonPropertyName("ElevenLabsLanguage")]
    public string? ElevenLabsLanguage { get; set; }

    /// <summary>
    /// The ElevenLabs tuning values are stored as double, and nothing here sets a range or clamps
    /// them, so any limits have to be applied where they are used.
    /// </summary>
    [JsonPropertyName("ElevenLabsStability")]
    public double ElevenLabsStability { get; set; }

    [JsonPropertyName("ElevenLabsSimilarity")]
    public double ElevenLabsSimilarity { get; set; }

    [JsonPropertyName("ElevenLabsSpeakerBoost")]
    public double ElevenLabsSpeakerBoost { get; set; }

    [JsonPropertyName("ElevenLabsSpeed")]
    public double ElevenLabsSpeed { get; set; }

    /// <summary>
    /// Saved settings are matched against this exact key string, including its spelling. Changing
    /// the attribute text would stop existing settings files from loading this value.
    /// </summary>
    [JsonPropertyName("ElevenLabsStyleeExaggeration")]
    public double ElevenLabsStyleeExaggeration { get; set; }

    [JsonPropertyName("MurfApiKey")]
    public string? MurfApiKey { get; set; }

    [JsonPropertyName("MurfStyle")]
    public string? MurfStyle { get; set; }

    [JsonPropertyName("MistralApiKey")]
    public string? MistralApiKey { get; set; }

    [JsonPropertyName("MistralModel")]
    public string? MistralModel { get; set; }

    [JsonPropertyName("OpenAiCompatibleProvider")]
    public string? OpenAiCompatibleProvider { get; set; }

    [JsonPropertyName("OpenAiApiKey")]
    public string? OpenAiApiKey { get; set; }

    [JsonPropertyName("OpenAiModel")]
    public string? OpenAiModel { get; set; }

    [JsonPropertyName("OpenRouterTtsApiKey")]
    public string? OpenRouterTtsApiKey { get; set; }

    [JsonPropertyName("OpenRouterTtsModel")]
    public string? OpenRouterTtsModel { get; set; }

    /// <summary>
    /// The custom OpenAI-compatible entries keep their own URL, key and model apart from
    /// OpenAiApiKey and OpenAiModel, so setting one group leaves the other unchanged.
    /// </summary>
    [JsonPropertyName("OpenAiCompatibleCustomUrl")]
    public string? OpenAiCompatibleCustomUrl { get; set; }

    [JsonPropertyName("OpenAiCompatibleCustomApiKey")]
    public string? OpenAiCompatibleCustomApiKey { get; set; }

    [JsonPropertyName("OpenAiCompatibleCustomModel")]
    public string? OpenAiCompatibleCustomModel { get; set; }

    /// <summary>
    /// Models here, and voices below, are each held as a single string, and nothing in this class
    /// decides how it is split into entries.
    /// </summary>
    [JsonPropertyName("OpenAiCompatibleCustomModels")]
    public string? OpenAiCompatibleCustomModels { get; set; }

    [JsonPropertyName("OpenAiCompatibleCustomVoices")]
    public string? OpenAiCompatibleCustomVoices { get; set; }

    [JsonPropertyName("OpenAiCompatibleInstructions")]
    public string? OpenAiCompatibleInstructions { get; set; }

    [JsonPropertyName("OpenAiCompatibleSpeed")]
    public double OpenAiCompatibleSpeed { get; set; }

    [JsonPropertyName("OpenAiCompatibleResponseFormat")]
    public string? OpenAiCompatibleResponseFormat { get; set; }

    [JsonPropertyName("Qwen3TtsCppModel")]
    public string? Qwen3TtsCppModel { get; set; }

    [JsonPropertyName("Qwen3TtsCppVulkanPath")]
    public string? Qwen3TtsCppVulkanPath { get; set; }

    [JsonPropertyName("Qwen3TtsCppInstruction")]
    public string? Qwen3TtsCppInstruction { get; set; }

    [JsonPropertyName("Qwen3TtsCrispAsrModel")]
    public string? Qwen3TtsCrispAsrModel { get; set; }

    [JsonPropertyName("Qwen3TtsCrispAsrLanguage")]
    public string? Qwen3TtsCrispAsrLanguage { get; set; }

    [JsonPropertyName("VibeVoiceCrispAsrModel")]
    public string? VibeVoiceCrispAsrModel { get; set; }

    [JsonPropertyName("VibeVoiceCrispAsrSpeed")]
    public double VibeVoiceCrispAsrSpeed { get; set; }

    [JsonPropertyName("IndexTtsCrispAsrModel")]
    public string? IndexTtsCrispAsrModel { get; set; }

    [JsonPropertyName("IndexTtsCrispAsrSpeed")]
    public double IndexTtsCrispAsrSpeed { get; set; }

    [JsonPropertyName("PocketTtsCrispAsrModel")]
    public string? PocketTtsCrispAsrModel { get; set; }

    [JsonPropertyName("PocketTtsCrispAsrSpeed")]
    public double PocketTtsCrispAsrSpeed { get; set; }

    [JsonPropertyName("SupertonicCrispAsrLanguage")]
    public string? SupertonicCrispAsrLanguage { get; set; }

    [JsonPropertyName("SupertonicCrispAsrSpeed")]
    public double SupertonicCrispAsrSpeed { get; set; }

    [JsonPropertyName("DotsTtsCrispAsrModel")]
    public string? DotsTtsCrispAsrModel { get; set; }

    /// <summary>
    /// Unlike the speed values, this step count is an int, so a fractional number in the JSON makes
    /// deserialization fail instead of being rounded.
    /// </summary>
    [JsonPropertyName("DotsTtsCrispAsrOdeSteps")]
    public int DotsTtsCrispAsrOdeSteps { get; set; }

    /// <summary>
    /// Like the other model fields, this is stored only as a string, and nothing here checks that
    /// the name or path it holds exists.
    /// </summary>
    [JsonPropertyName("Confucius4TtsCrispAsrModel")]
    public string? Confucius4TtsCrispAsrModel { get; set; }
}
