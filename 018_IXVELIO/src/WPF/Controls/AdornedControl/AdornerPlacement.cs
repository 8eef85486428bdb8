/*
 * Whether an adorner is placed inside or outside its adorned control.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace IXVELIO.WPF.Controls.AdornedControl
{
    public enum AdornerPlacement { Inside, Outside }
}
