using Dorvorio.SubtitleEdit.Logic.Config.Language.Export;
using Dorvorio.SubtitleEdit.Logic.Config.Language.Lists;
using Dorvorio.SubtitleEdit.Logic.Config.Language.MenuRibbon;
using Dorvorio.SubtitleEdit.Logic.Config.Language.Mux;
using Dorvorio.SubtitleEdit.Logic.Config.Language.Options;
using Dorvorio.SubtitleEdit.Logic.Config.Language.ShowEarlierLater;
using Dorvorio.SubtitleEdit.Logic.Config.Language.TextToSpeech.TtsNative;
using Dorvorio.SubtitleEdit.Logic.Config.Language.Tools;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Dorvorio.SubtitleEdit.Logic.Config.Language;

[JsonSerializable(typeof(SeLanguage))]
[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true, UnmappedMemberHandling = JsonUnmappedMemberHandling.Skip)]
internal partial class SeLanguageJsonContext : JsonSerializerContext
{
}
