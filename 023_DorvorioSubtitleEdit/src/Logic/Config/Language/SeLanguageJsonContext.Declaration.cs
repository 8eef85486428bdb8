using Dorvorio.SubtitleEdit.Logic.Config.Language.Tools;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Dorvorio.SubtitleEdit.Logic.Config.Language;

[JsonSerializable(typeof(SeLanguage))]
[JsonSourceGenerationOptions(ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true, PropertyNameCaseInsensitive = true, UnmappedMemberHandling = JsonUnmappedMemberHandling.Skip)]
internal partial class SeLanguageJsonContext : JsonSerializerContext
{
}
