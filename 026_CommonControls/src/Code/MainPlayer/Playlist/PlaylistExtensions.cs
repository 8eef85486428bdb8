/*
 * Tells whether a playlist is the default one by comparing its path to the default playlist file
 * path with ordinal, case-sensitive string equality.
 */
namespace CommonControls.Code.MainPlayer.Playlist
{
    public static class PlaylistExtensions
    {
        public static bool IsDefaultPlaylist(this Playlist self)
        {
            return self.path == PlaylistManager.Paths.DEFAULT_PLAYLIST_FILE;
        }
    }
}
