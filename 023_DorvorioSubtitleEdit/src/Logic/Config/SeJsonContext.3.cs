using System.Text.Json;
using System.Text.Json.Serialization;

namespace Dorvorio.SubtitleEdit.Logic.Config;

[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true, UnmappedMemberHandling = JsonUnmappedMemberHandling.Skip, WriteIndented = true)]
[JsonSerializable(typeof(Settings2))]
[JsonSerializable(typeof(SeBatchConvert))]
internal partial class SeJsonContext : JsonSerializerContext
{
}
