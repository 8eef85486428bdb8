/*
 * Lets a FormPanel report that its control or label size changed.
 */
namespace IXVELIO.WPF.Controls.FormPanelManager
{
    public interface IFormPanelCoordinator
    {
        void ControlOrLabelSizeChanged(FormPanel sender);
    }
}
