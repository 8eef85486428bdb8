using System.IO;
using System.Text;
using AxIrisVideoPlayerLib;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Playlist;
using Xunit;

namespace CommonControls.Tests
{
    /// <summary>
    /// The package copy Load resolves and plays, and Stop (AXPlayerController and AXPlayerWrapper,
    /// whose constructors reflect WPF types, do not construct under Mono). WinForms needs a
    /// display: run under xvfb-run.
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

        [Fact]
        public void StopStopsThePlayerWhetherPausedOrPlaying()
        {
            // A one-frame YUV4MPEG2 file, which the player stand-in loads.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".y4m");
            File.WriteAllBytes(file, Encoding.ASCII.GetBytes("YUV4MPEG2 W4 H2 F25:1 Ip A1:1 C420jpeg\nFRAME\n" + new string('\0', 12)));
            var player = new AxVideoPlayer();
            player.SetFileName(file, "", "", "");
            // The wrapper's constructor needs WPF; Stop reads and drives only the player.
            var wrapper = (AXPlayerWrapper)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(AXPlayerWrapper));
            wrapper._AXPlayer = player;

            player.Play();
            wrapper.Stop();
            Assert.Equal(AXPlayerWrapper.PlayState.Stop, wrapper.playState);
            player.Pause();
            wrapper.Stop();
            Assert.Equal(AXPlayerWrapper.PlayState.Stop, wrapper.playState);
            File.Delete(file);
        }
    }
}
