namespace Dorvorio.SubtitleEdit.Features.Edit.MultipleReplace;

/// <summary>
/// How a multiple replace rule finds its text.
/// </summary>
public enum MultipleReplaceType
{
    CaseInsensitive,
    CaseSensitive,
    RegularExpression,
}

/// <summary>
/// One find-and-replace rule of a multiple replace category.
/// </summary>
public class MultipleReplaceRule
{
    public bool Active { get; set; } = true;
    public string Find { get; set; } = string.Empty;
    public string ReplaceWith { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public MultipleReplaceType Type { get; set; }
    public bool WholeWord { get; set; }

    public override string ToString() => $"{Find} → {ReplaceWith}";
}
