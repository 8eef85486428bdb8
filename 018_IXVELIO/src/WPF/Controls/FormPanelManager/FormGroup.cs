/*
 * An empty HeaderedItemsControl subclass whose containers FormGroupHost searches when sizing form
 * panels.
 */
namespace IXVELIO.WPF.Controls.FormPanelManager
{
    using System.Windows;
    using System.Windows.Controls;

    public class FormGroup : HeaderedItemsControl
    {
    }
}
