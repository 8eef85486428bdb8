/*
 * Data types for the knob's tick marks and the keys its theme styles are looked up by. Tick pairs
 * an angle with a value and a description, TickCollection is the observable list a Knob's Ticks
 * property holds, and ResourceKeys names component resource keys for the button, container margin,
 * tick, label and needle styles.
 */
namespace IXVELIO.WPF.Controls.Knob
{
    using System.Collections.ObjectModel;

    public class Tick
    {
        public double Angle { get; set; }
        public string Description { get; set; }
        public double Value { get; set; }
    }

    public class TickCollection : ObservableCollection<Tick>
    {
    }

    public static class ResourceKeys
    {
        public static readonly System.Windows.ComponentResourceKey KnobButtonStyle = new System.Windows.ComponentResourceKey(typeof(ResourceKeys), "KnobButtonStyle");
        public static readonly System.Windows.ComponentResourceKey KnobContainerMargin = new System.Windows.ComponentResourceKey(typeof(ResourceKeys), "KnobContainerMargin");
        public static readonly System.Windows.ComponentResourceKey TickRectangleStyle = new System.Windows.ComponentResourceKey(typeof(ResourceKeys), "TickRectangleStyle");
        public static readonly System.Windows.ComponentResourceKey TickLabelStyle = new System.Windows.ComponentResourceKey(typeof(ResourceKeys), "TickLabelStyle");
        public static readonly System.Windows.ComponentResourceKey NeedleStyle = new System.Windows.ComponentResourceKey(typeof(ResourceKeys), "NeedleStyle");
    }
}
