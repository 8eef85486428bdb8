namespace Dorvorio.SubtitleEdit.Controls;

/// <summary>
/// A number field for a duration in seconds, with three decimals.
/// </summary>
public class SecondsUpDown : NumericUpDown
{
    protected override Type StyleKeyOverride => typeof(NumericUpDown);

    public SecondsUpDown()
    {
        FormatString = "0.000";
        Increment = 0.1m;
        Minimum = 0;
    }
}
