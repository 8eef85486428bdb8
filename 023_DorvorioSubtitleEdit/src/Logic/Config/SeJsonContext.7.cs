using Dorvorio.SubtitleEdit.Core.VobSub;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Dorvorio.SubtitleEdit.Logic.Config;

[JsonSourceGenerationOptions(
  WriteIndented = true,
  AllowTrailingCommas = true,
  ReadCommentHandling = JsonCommentHandling.Skip,
  PropertyNameCaseInsensitive = true,
  UnmappedMemberHandling = JsonUnmappedMemberHandling.Skip
  )]
[JsonSerializable(typeof(Settings2))]
[JsonSerializable(typeof(SeBatchConvert))]
internal partial class SeJsonContext : JsonSerializerContext
{
    
}
