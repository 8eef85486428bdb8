/*
 * Gives three states for harvesting: IN_PROGRESS, COMPLETE or FAILED.
 */
namespace CommonControls.Controls.MainPlayer.Dialog.Annotations {
    public enum HarvestingState {
        IN_PROGRESS,
        COMPLETE,
        FAILED
    }
}
