using CommonControls.Code.MainPlayer.Playlist;
using Xunit;

namespace CommonControls.Tests
{
    /// <summary>
    /// The package copy Load resolves and plays (AXPlayerController and AXPlayerWrapper, which
    /// reflect WPF types, do not construct under Mono).
    /// </summary>
    public class PlaybackTests
    {
        [Fact]
        public void LoadsCopyKeepsThePlaylistItemAndTheImfData()
        {
            // As PlaylistManager.Play hands an item to Load: the item names itself.
            var item = new Playlist.PlaylistItem();
            item.videos.Add(new CommonClass.Data.AssetPackage.VideoAsset { path = "/media/reel1.mxf" });
            item.playlistItem = item;
            var imf = new CommonControls.Code.IMF.Datas.Data();
            item.extData = imf;

            var copy = item.DeepCopy();

            Assert.NotSame(item, copy);
            Assert.Equal("/media/reel1.mxf", copy.videos[0].path);
            Assert.Same(item, copy.playlistItem);
            Assert.Same(imf, copy.extData);
        }
    }
}
