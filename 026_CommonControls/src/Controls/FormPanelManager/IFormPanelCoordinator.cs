/*
 * Lets a FormPanel pass itself to its coordinator when its control or label size changes.
 */
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Layout;

namespace CommonControls.Controls.FormPanelManager {
    public interface IFormPanelCoordinator {
        void ControlOrLabelSizeChanged(FormPanel sender);
    }
}
