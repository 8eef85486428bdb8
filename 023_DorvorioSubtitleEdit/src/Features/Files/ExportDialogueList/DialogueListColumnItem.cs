using CommunityToolkit.Mvvm.ComponentModel;

namespace Dorvorio.SubtitleEdit.Features.Files.ExportDialogueList;

/// <summary>
/// One row in the column list: a checkbox, the column's display name, and per-column availability.
/// </summary>
public partial class DialogueListColumnItem : ObservableObject
{
    /// <summary>
    /// Generated IsChecked property raises change notifications so the checkbox binding stays in
    /// sync.
    /// </summary>
    [ObservableProperty]
    private bool _isChecked;

    /// <summary>
    /// The column this row toggles.
    /// </summary>
    public DialogueListColumn Column { get; }

    /// <summary>
    /// Display name shown next to the checkbox.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Whether the active export format can apply this column. Unchecked when false.
    /// </summary>
    public bool IsAvailable { get; }

    /// <summary>
    /// Whether the loaded subtitle has any non-empty values for this column.
    /// </summary>
    public bool HasData { get; }

    public DialogueListColumnItem(DialogueListColumn column, string name, bool isAvailable, bool hasData, bool isChecked)
    {
        Column = column;
        Name = name;
        IsAvailable = isAvailable;
        HasData = hasData;
        // A column the format cannot apply never starts checked, even if the saved choice was
        // true; later changes through IsChecked are not limited this way.
        _isChecked = isChecked && isAvailable;
    }
}
