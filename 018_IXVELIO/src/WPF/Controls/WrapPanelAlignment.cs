/*
 * Horizontal alignment options for a wrap panel: left, right or center.
 */
using System.Windows;
using System.Windows.Controls;
namespace IXVELIO.WPF.Controls
{
    public enum WrapPanelAlignment
    {
        Left,
        Right,
        Center
    }
}
