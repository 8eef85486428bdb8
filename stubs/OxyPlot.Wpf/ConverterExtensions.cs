// Stand-in for OxyPlot.Wpf's ConverterExtensions: converts a WPF colour to an OxyColor with the
// same alpha, red, green and blue.
using System.Windows.Media;

namespace OxyPlot.Wpf
{
    public static class ConverterExtensions
    {
        public static OxyColor ToOxyColor(this Color color)
        {
            return OxyColor.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
