using CommonControls.Code.MainPlayer.Data;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.TimelineManager
{
    /// <summary>
    /// Abstract Timeline Series Handler
    /// </summary>
    public abstract class AbstractTimelineSeriesHandler : ObjectWithApplyDefaultValue
    {
        // main player controller
        public AXPlayerController axPlayerController;

        // timelineManager object
        public TimelineManager timelineManager;

        /// <summary>
        /// Set main timeline series
        /// </summary>
        public abstract void SetSeries();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="inTimelineManager"></param>
        /// <param name="inAXPlayerController"></param>
        public AbstractTimelineSeriesHandler(TimelineManager inTimelineManager, AXPlayerController inAXPlayerController)
        {
            // Derived handlers subscribe to events on the player controller in their constructors,
            // so both references are assigned here before any derived constructor body runs.
            timelineManager = inTimelineManager;
            axPlayerController = inAXPlayerController;
        }

    }
}
