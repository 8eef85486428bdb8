/*
 * Restores a Grid's saved column layout when the behavior attaches, and writes the layout back
 * into the shared timeline state settings when the owning window closes. Both paths use the
 * singleton StateSettingsManager data, so the layout restored on attach is the one the last close
 * saved. If the grid has no window yet at attach time, no Closing handler is added and nothing is
 * saved.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace CommonControls.Controls.MainPlayer.Behaviors
{
    public sealed class GridStatePersistBehavior : Behavior<Grid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            var win = Window.GetWindow(this.AssociatedObject);
            if (win != null)
            {
                // Unsubscribing first keeps a repeated attach from registering the handler twice.
                win.Closing -= Win_Closing;
                win.Closing += Win_Closing;
            }


            var sSet = StateSettingsManager.Instance.data;

            var state = sSet.timeline.GridState;
            var hasRightPane = sSet.timeline.CD_TimelineSeriesEditor_ColumnState != null;
            if (state != null)
            {
                state.Restore(this.AssociatedObject);
                // The right-pane column state is collapsed only after a saved grid layout has
                // actually been restored.
                if (hasRightPane)
                {
                    sSet.timeline.CD_TimelineSeriesEditor_ColumnState.Collapsed = true;
                }
            }

        }



        private void Win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // If another Closing handler already cancelled the close, the window stays open and
            // the layout is not saved.
            if (e.Cancel)
                return;

            var cdefs = this.AssociatedObject.ColumnDefinitions;

            var sSet = StateSettingsManager.Instance.data;

            // The first save creates the GridState object that a later attach restores from.
            if (sSet.timeline.GridState == null)
                sSet.timeline.GridState = new IXVELIO.WPF.UI.UIHelper.GridState();

            sSet.timeline.GridState.UpdateFromGrid(this.AssociatedObject);


            sSet.Save();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            var win = Window.GetWindow(this.AssociatedObject);
            if (win != null)
            {
                win.Closing -= Win_Closing;
            }
        }
    }
}
