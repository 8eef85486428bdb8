using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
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

        // Keeps the trim list the player is given and answers with the trims it works out.
        class DolbyVisionPlayer : AxVideoPlayer
        {
            public string sentTrims;
            public override int AddDolbyVisionParamsString(long frameIndex, long duration, double imageChar0, double imageChar1, double imageChar2, string trimStrings, ref string pRetTrimString, int retTrimStringSize)
            {
                sentTrims = trimStrings;
                pRetTrimString = "0.25,1.5";
                return 0;
            }
        }

        [Fact]
        public void DolbyVisionTrimsReachThePlayerAndComeBackWithPointDecimalsInADecimalCommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var player = new DolbyVisionPlayer();
                var wrapper = (AXPlayerWrapper)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(AXPlayerWrapper));
                wrapper._AXPlayer = player;
                var display = new AXPlayerWrapper.DolbyVision_TargetDisplay_Frame_Trim { MinimumBrightness = 0.005, PeakBrightness = 100, RedX = 0.68, RedY = 0.32, trim0 = 0.5 };

                var trims = wrapper.AddDolbyVisionParams(0, 24, 0, 0, 0, new[] { display });

                // 19 numbers separated by commas, one display.
                Assert.Equal("0.005,100,0.68,0.32,0,0,0,0,0,0,0.5,0,0,0,0,0,0,0,0", player.sentTrims);
                Assert.Equal(new[] { 0.25, 1.5 }, trims);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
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
