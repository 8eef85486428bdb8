/*
 * Holds a playlist as a sequence of play entries, assigned as a whole.
 */
using CommonControls.Code.Playback.PlayEntry.Datas;
using System.Collections.Generic;

namespace CommonControls.Code.Playback.Playlist.Datas {
    public class Playlist {
        public IEnumerable<PlayEntry.Datas.PlayEntry> playEntries { get; set; }
    }
}
