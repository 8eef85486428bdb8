/*
 * Declares an attached double WatermarkTextBoxMinWidth. Nothing here applies it; it only stores
 * the value.
 */
using System.Windows;

namespace IXVELIO.WPF.AttachedProperty.XCTK
{
    public class AP_NumericUpDown
    {
        /// <summary>
        /// The default must be the double literal 20.0, because registration rejects a default
        /// whose type differs from double.
        /// </summary>
        public static readonly DependencyProperty WatermarkTextBoxMinWidthProperty =
           DependencyProperty.RegisterAttached("WatermarkTextBoxMinWidth", typeof(double), typeof(AP_NumericUpDown), new UIPropertyMetadata(20.0));

        public static double GetWatermarkTextBoxMinWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(WatermarkTextBoxMinWidthProperty);
        }

        public static void SetWatermarkTextBoxMinWidth(DependencyObject obj, double value)
        {
            obj.SetValue(WatermarkTextBoxMinWidthProperty, value);
        }
    }
}
