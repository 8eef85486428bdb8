namespace BelmeVik
{
    /// <summary>
    /// Values are numbered in declaration order from 0. If they are stored or sent as integers, new
    /// states must go at the end.
    /// </summary>
    public enum eHarvestingState
    {
        /// <summary>
        /// Unsearchable state, files in this state are considered to be unharvested legacy files generated before harvest states were created
        /// </summary>
        LEGACY_UNHARVESTED = 0,

        /// <summary>
        /// // The file has been flagged as ready for harvest and is required for harvest.
        /// </summary>
        REQUIRE_HARVEST,

        /// <summary>
        /// The file has been flagged as harvested however harvested fields were false.  Legacy IRIS harvester would required harvest deletion and reharvesting.
        /// </summary>
        REQUIRE_DELETE_AND_REHARVEST,

        /// <summary>
        /// Do not harvest.
        /// </summary>
        IGNORE_HARVEST,

        /// <summary>
        /// The file has been harvested and metadata should be searchable.
        /// </summary>
        HARVESTED,

        /// <summary>
        /// File will be harvested in the next harvest cycle
        /// </summary>
        PENDING_HARVEST,

        /// <summary>
        /// Initial state for new files.
        /// </summary>
        NOT_READY_FOR_HARVEST,

        /// <summary>
        /// File is ready but will not be harvested until priority harvest
        /// </summary>
        READY_FOR_HARVEST,

        /// <summary>
        /// The file has been harvested and metadata should be searchable.
        /// </summary>
        HARVESTED_WITH_SUBTITLES
    }

    /// <summary>
    /// Numbered from 0 in declaration order, so IGNORE_HARVEST is the default value. Reordering
    /// would change stored values.
    /// </summary>
    public enum eHarvestingSubtitleState
    {
        IGNORE_HARVEST,

        LOW_PRIORITY_HARVEST,

        HIGH_PRIORITY_HARVEST,

        HARVESTED,

        IN_PROGRESS,
    }
}
