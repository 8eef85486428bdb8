using System.Text.Json;
using System.Text.Json.Serialization;

namespace Dorvorio.SubtitleEdit.Logic.Config.Language;

/// <summary>
/// JSON serializer context containing serialization metadata required for trimming.
/// </summary>
[JsonSourceGenerationOptions(
    PropertyNameCaseInsensitive = true,
    ReadCommentHandling = JsonCommentHandling.Skip,
    AllowTrailingCommas = true,
    UnmappedMemberHandling = JsonUnmappedMemberHandling.Skip)]
[JsonSerializable(typeof(SeLanguage))]
internal partial class SeLanguageJsonContext : JsonSerializerContext;
