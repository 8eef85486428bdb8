namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Track types of SubtitleTrackDetails.TrackType that callers name: a web subtitle track is
    /// the pre-processed tx3g track, type 20 as Subtitles.E_TRACKTYPES.TX3G and as Subtitles sets
    /// it.
    /// </summary>
    public static class SubtitleTrackType
    {
        public const int SubtitleWebTrack = (int)Subtitles.E_TRACKTYPES.TX3G;
    }
}
