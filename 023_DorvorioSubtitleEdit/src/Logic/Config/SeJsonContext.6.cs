using Dorvorio.SubtitleEdit.Logic.BatchConvert;
using Dorvorio.SubtitleEdit.Logic.Config;
using Dorvorio.SubtitleEdit.Logic.ObjectSerialization;
using Dorvorio.SubtitleEdit.Logic.SpellCheck;
using Dorvorio.SubtitleEdit.Logic.Themes;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Dorvorio.SubtitleEdit.Logic.Config;

[JsonSerializable(typeof(Settings2))]
[JsonSerializable(typeof(SeBatchConvert))]
[JsonSourceGenerationOptions(
    WriteIndented = true,
    PropertyNameCaseInsensitive = true,
    ReadCommentHandling = JsonCommentHandling.Skip,
    AllowTrailingCommas = true,
    UnmappedMemberHandling = JsonUnmappedMemberHandling.Skip
)]
internal partial class SeJsonContext : JsonSerializerContext
{
}
