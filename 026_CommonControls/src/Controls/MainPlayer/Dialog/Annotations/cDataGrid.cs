/*
 * DataGrid whose style comes through a dynamic resource reference and which swallows presses of
 * the Return key.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations {
    public class cDataGrid : DataGrid {
        public cDataGrid() {
            this.SetResourceReference(StyleProperty, IXVELIO.WPF.Controls.ControlHelper.GetDefaultStyleKey(this));
        }

        /// <summary>
        /// Returning before the base call keeps Enter from reaching DataGrid's own key handling.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) {
            if (e.Key == Key.Return)
                return;
            base.OnKeyDown(e);
        }
    }
}
