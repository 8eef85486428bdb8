/*
 * Exposes VirtualizingStackPanel's protected BringIndexIntoView, so callers can scroll a
 * virtualized list to an index.
 */
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations {
    public class MyVirtualizingStackPanel : VirtualizingStackPanel {
        public void BringIntoView(int index) {
            BringIndexIntoView(index);
        }
    }
}
