/*
 * Groups all interface captions into one settable section per area, and every section starts as a
 * new instance with English defaults. The custom error rules view model reaches its captions
 * through paths such as Options.WordLists.
 */
using Dorvorio.SubtitleEdit.Logic.Config.Language.Edit;
using Dorvorio.SubtitleEdit.Logic.Config.Language.File;
using Dorvorio.SubtitleEdit.Logic.Config.Language.Options;
using Dorvorio.SubtitleEdit.Logic.Config.Language.Tools;

namespace Dorvorio.SubtitleEdit.Logic.Config.Language;

/// <summary>
/// All user interface texts, one section per area; the defaults are English.
/// </summary>
public class SeLanguage
{
    /// <summary>
    /// Each section is created here, so it is never null unless code assigns null to it.
    /// </summary>
    public LanguageGeneral General { get; set; } = new();
    public LanguageOptions Options { get; set; } = new();
    public LanguageEdit Edit { get; set; } = new();
    public LanguageFile File { get; set; } = new();
    public LanguageAssa Assa { get; set; } = new();
    public LanguageOcr Ocr { get; set; } = new();
    public LanguageSourceView SourceView { get; set; } = new();
    public LanguageSync Sync { get; set; } = new();
    public LanguageVideo Video { get; set; } = new();
}
