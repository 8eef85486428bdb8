/*
 * This DataGrid subclass drops Return key presses before base handling, so the grid's own Enter
 * behaviour never runs. Every other key passes on to the DataGrid.
 */
using IXVELIO.WPF.Controls;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Timeline.TimelineMarkerSeriesEditor
{
    public class DataGridDisableEnterKey : System.Windows.Controls.DataGrid
    {
        public DataGridDisableEnterKey() : base()
        {
            // Binds Style as a dynamic resource keyed by the helper's default style key for this
            // control.
            this.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, IXVELIO.WPF.Controls.ControlHelper.GetDefaultStyleKey(this));
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Return)
            {
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
