/*
 * A toggle button that uses the stock ToggleButton styling but ignores the Space key and never
 * flips its own checked state.
 */
namespace Dorvorio.SubtitleEdit.Controls;

public class NonSpaceToggleButton : ToggleButton
{
    protected override Type StyleKeyOverride => typeof(ToggleButton);

    /// <summary>
    /// Left empty, so clicks leave IsChecked unchanged and the state must be set from outside.
    /// </summary>
    protected override void Toggle()
    {
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Space is marked handled without calling the base, so it cannot press the button.
        if (e.Key == Key.Space)
        {
            e.Handled = true;
        }
        else
        {
            base.OnKeyDown(e);
        }
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        if (e.Key == Key.Space)
        {
            e.Handled = true;
        }
        else
        {
            base.OnKeyUp(e);
        }
    }
}
