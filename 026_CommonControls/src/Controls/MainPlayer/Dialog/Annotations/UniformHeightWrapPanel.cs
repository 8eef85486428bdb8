using System;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// A WrapPanel whose items all take the height of the tallest one, so the rows line up.
    /// </summary>
    public class UniformHeightWrapPanel : WrapPanel
    {
        protected override Size MeasureOverride(Size constraint)
        {
            double dblMaxHeight = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(double.IsNaN(ItemWidth) ? constraint.Width : ItemWidth, double.PositiveInfinity));
                dblMaxHeight = Math.Max(dblMaxHeight, child.DesiredSize.Height);
            }
            ItemHeight = dblMaxHeight > 0 ? dblMaxHeight : double.NaN;
            return base.MeasureOverride(constraint);
        }
    }
}
