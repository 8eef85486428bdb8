/*
 * Round-trips an AssetPackage through Json.NET and checks what survives. This covers the video
 * paths, composition timing converted to seconds or frames, and the move of the old list of Dolby
 * Vision metadata files into a single path.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommonClass.Data;
using Newtonsoft.Json;
using Xunit;
using static CommonClass.Data.AssetPackage.Asset;

namespace CommonClass.Tests
{
    public class AssetPackageTests
    {
        [Fact]
        public void PackageReadsBackFromJsonWithItsSegmentsAndOldDolbyVisionList()
        {
            var package = new AssetPackage
            {
                openFilePath = "/media/show.json",
                videos = new ObservableCollection<AssetPackage.VideoAsset>
                {
                    new AssetPackage.VideoAsset { path = "/media/reel1.mxf", compositionData = new CompositionData { SegmentIndex = 0, entryPoint = 48, duration = 240, editRate = 24, valueType = CompositionData.ValueType.FRAME } },
                    new AssetPackage.VideoAsset { path = "/media/reel2.mxf", compositionData = new CompositionData { SegmentIndex = 1, entryPoint = 96000, duration = 480000, editRate = 48000, valueType = CompositionData.ValueType.NO_OF_SAMPLES } },
                },
                dolbyVisionMetadataFiles = new List<AssetPackage.DolbyVisionMetadataFile> { new AssetPackage.DolbyVisionMetadataFile { path = "/media/a.xml" }, new AssetPackage.DolbyVisionMetadataFile { path = "/media/b.xml" } },
            };

            var read = JsonConvert.DeserializeObject<AssetPackage>(JsonConvert.SerializeObject(package));

            Assert.Equal("/media/reel2.mxf", read.videos[1].path);
            // These are frame values at edit rate 24: entry 48 is 48 / 24 = 2 s and duration 240
            // is 240 / 24 = 10 s.
            var seconds = read.videos[0].compositionData.GetValueInTimeSeconds();
            Assert.Equal(2.0, seconds.startTime, 6);
            Assert.Equal(10.0, seconds.duration, 6);
            // Audio samples at 48 kHz seen at 25 fps: 2 s in, 10 s long.
            var frames = read.videos[1].compositionData.GetValueInFrames(25);
            // 96000 / 48000 = 2 s, times 25 is 50 frames; 480000 / 48000 = 10 s, which gives 250.
            Assert.Equal(50.0, frames.start, 6);
            Assert.Equal(250.0, frames.duration, 6);
            // Sample-based data converts to null frames when no frame rate is given.
            Assert.Null(read.videos[1].compositionData.GetValueInFrames());
            // The older list form gives way to its last path on first read.
            Assert.Equal("/media/b.xml", read.dolbyVisionMetadataFilePath);
            Assert.Null(read.dolbyVisionMetadataFiles);
        }
    }
}
