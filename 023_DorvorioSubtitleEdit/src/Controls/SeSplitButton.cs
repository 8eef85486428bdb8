/*
 * A split button with stock SplitButton styling that runs its primary action on Enter key down.
 */
namespace Dorvorio.SubtitleEdit.Controls;

public class SeSplitButton : SplitButton
{
    protected override Type StyleKeyOverride => typeof(SplitButton);

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Already handled presses are passed to the base, and a disabled button swallows Enter
        // without acting.
        if (e.Key == Key.Enter && !e.Handled)
        {
            e.Handled = true;
            if (IsEffectivelyEnabled)
            {
                OnClickPrimary(null);
            }
        }
        else
        {
            base.OnKeyDown(e);
        }
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        // Swallowing Enter on key up as well keeps the base from acting on the release.
        if (e.Key == Key.Enter)
        {
            e.Handled = true;
        }
        else
        {
            base.OnKeyUp(e);
        }
    }
}
