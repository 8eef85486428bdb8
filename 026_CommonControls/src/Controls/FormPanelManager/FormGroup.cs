/*
 * Defines a headered items control that groups form entries under one header.
 */
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.FormPanelManager
{
    public class FormGroup : HeaderedItemsControl
    {
        public FormGroup()
        {
        }
    }
}
