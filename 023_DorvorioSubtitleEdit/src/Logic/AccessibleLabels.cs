using Avalonia.Automation;

namespace Dorvorio.SubtitleEdit.Logic;

/// <summary>
/// Ties a control to the text that labels it, for screen readers.
/// </summary>
public static class AccessibleLabels
{
    public static void LinkToLabel(Control control, TextBlock label)
    {
        AutomationProperties.SetLabeledBy(control, label);
        if (string.IsNullOrEmpty(AutomationProperties.GetName(control)))
        {
            AutomationProperties.SetName(control, label.Text);
        }
    }
}
