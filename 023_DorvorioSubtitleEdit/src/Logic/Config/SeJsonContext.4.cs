using System.Text.Json;
using System.Text.Json.Serialization;

namespace Dorvorio.SubtitleEdit.Logic.Config
{
    [JsonSourceGenerationOptions(
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true,
        PropertyNameCaseInsensitive = true,
        UnmappedMemberHandling = JsonUnmappedMemberHandling.Skip,
        WriteIndented = true)]
    [JsonSerializable(typeof(Settings2))]
    [JsonSerializable(typeof(SeBatchConvert))]
    internal partial class SeJsonContext : JsonSerializerContext;
}
