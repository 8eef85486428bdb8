using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CommonControls.Code.IMF;
using Xunit;

namespace CommonControls.Tests
{
    public class PackageReaderTests : IDisposable
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cc_imf_" + Guid.NewGuid().ToString("N"))).FullName;
        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        const string Cpl = "urn:uuid:00000000-0000-0000-0000-0000000000c1", Pkl = "urn:uuid:00000000-0000-0000-0000-0000000000a1",
            Vid = "urn:uuid:00000000-0000-0000-0000-0000000000f1", Aud = "urn:uuid:00000000-0000-0000-0000-0000000000f2";

        static string Resource(string id, string rate, long duration) =>
            $"<Resource><EditRate>{rate}</EditRate><EntryPoint>0</EntryPoint><SourceDuration>{duration}</SourceDuration><TrackFileId>{id}</TrackFileId></Resource>";

        static string Segment(int n, long frames) =>
            $"<Segment><Id>urn:uuid:seg{n}</Id><SequenceList>" +
            $"<MainImageSequence><ResourceList>{Resource(Vid, "24 1", frames)}</ResourceList></MainImageSequence>" +
            $"<MainAudioSequence><ResourceList>{Resource(Aud, "48000 1", frames * 2000)}</ResourceList></MainAudioSequence>" +
            "</SequenceList></Segment>";

        static string Hash(byte[] data) { using (var sha = SHA1.Create()) return Convert.ToBase64String(sha.ComputeHash(data)); }

        static string ImfCpl(string segmentList) =>
            "<CompositionPlaylist xmlns=\"http://www.smpte-ra.org/schemas/2067-3/2016\"><Id>" + Cpl + "</Id><ContentTitle>Feature</ContentTitle>" +
            "<EditRate>24 1</EditRate>" + segmentList + "</CompositionPlaylist>";

        static string DcpCpl(string reelList) =>
            "<CompositionPlaylist xmlns=\"http://www.smpte-ra.org/schemas/429-7/2006/CPL\"><Id>" + Cpl + "</Id><ContentTitleText>Trailer</ContentTitleText>" +
            "<EditRate>24 1</EditRate>" + reelList + "</CompositionPlaylist>";

        const string DcpReel =
            "<ReelList><Reel><Id>urn:uuid:reel1</Id><AssetList>" +
            "<MainPicture><Id>" + Vid + "</Id><EditRate>24 1</EditRate><IntrinsicDuration>96</IntrinsicDuration><EntryPoint>24</EntryPoint><Duration>48</Duration><KeyId>urn:uuid:key-v</KeyId></MainPicture>" +
            "<MainSound><Id>" + Aud + "</Id><EditRate>24 1</EditRate><IntrinsicDuration>72</IntrinsicDuration><EntryPoint>24</EntryPoint></MainSound>" +
            "</AssetList></Reel></ReelList>";

        // A package: asset map, packing list, the CPL given, a picture and a sound file.
        string WritePackage(string cpl)
        {
            byte[] video = new byte[100], audio = new byte[50];
            File.WriteAllBytes(Path.Combine(dir, "video.mxf"), video);
            File.WriteAllBytes(Path.Combine(dir, "audio.mxf"), audio);
            File.WriteAllText(Path.Combine(dir, "CPL.xml"), cpl);
            string Asset(string id, string path, string type, byte[] data) => $"<Asset><Id>{id}</Id><Hash>{Hash(data)}</Hash><Size>{data.Length}</Size><Type>{type}</Type></Asset>";
            File.WriteAllText(Path.Combine(dir, "PKL.xml"), "<PackingList xmlns=\"http://www.smpte-ra.org/schemas/2067-2/2016/PKL\"><Id>" + Pkl + "</Id><AssetList>" +
                Asset(Cpl, "CPL.xml", "text/xml", File.ReadAllBytes(Path.Combine(dir, "CPL.xml"))) + Asset(Vid, "video.mxf", "application/mxf", video) +
                "<Asset><Id>" + Aud + "</Id><Hash>" + Hash(new byte[1]) + "</Hash><Size>50</Size><Type>application/mxf</Type></Asset></AssetList></PackingList>");
            string MapAsset(string id, string path, bool pkl = false) =>
                $"<Asset><Id>{id}</Id>{(pkl ? "<PackingList>true</PackingList>" : "")}<ChunkList><Chunk><Path>{path}</Path></Chunk></ChunkList></Asset>";
            var map = Path.Combine(dir, "ASSETMAP.xml");
            File.WriteAllText(map, "<AssetMap xmlns=\"http://www.smpte-ra.org/schemas/429-9/2007/AM\"><Id>urn:uuid:map</Id><AssetList>" +
                MapAsset(Pkl, "PKL.xml", true) + MapAsset(Cpl, "CPL.xml") + MapAsset(Vid, "video.mxf") + MapAsset(Aud, "audio.mxf") + "</AssetList></AssetMap>");
            return map;
        }

        [Fact]
        public void IMFPackageReadsSegmentsTracksEditRatesDurationsAndChecksHashes()
        {
            var reader = new Reader { disableAllValidation = true };
            var data = reader.Load(WritePackage(ImfCpl("<SegmentList>" + Segment(1, 48) + Segment(2, 24) + "</SegmentList>")));

            Assert.NotNull(data);
            var cpl = data.cplList.Single();
            Assert.Equal("Feature", cpl.ContentTitle);
            Assert.Equal(2, cpl.SegmentList.Count);
            var second = cpl.SegmentList[1];
            Assert.Equal(24, second.videos.Single().EditRate);
            Assert.Equal(24, second.videos.Single().Duration);
            Assert.Equal(48000, second.audios.Single().EditRate);
            Assert.Equal(48000, second.audios.Single().Duration);
            // The second segment starts where the first's 48 frames end: at 2 s, frame 48.
            Assert.Equal(TimeSpan.FromSeconds(2), second.TimeInfo.StartTime);
            Assert.Equal(48, second.TimeInfo.StartFrame);
            Assert.Equal(71, cpl.TimeInfo.EndFrame);
            Assert.Equal(TimeSpan.FromSeconds(3), cpl.TotalTimeInfo.Video);
            Assert.Equal(Path.Combine(dir, "video.mxf"), data.GetAssetFilePath(Vid).Replace('\\', '/'));
            // Listening to the asset map returns; a handler added twice and removed once hears once.
            var map = data.assetMapList.Single();
            int heard = 0;
            System.ComponentModel.PropertyChangedEventHandler h = (s, e) => heard++;
            Assert.True(System.Threading.Tasks.Task.Run(() => { map.PropertyChanged += delegate { }; map.PropertyChanged += h; map.PropertyChanged += h; map.PropertyChanged -= h; }).Wait(5000));
            map.Id = "urn:uuid:other";
            Assert.Equal(1, heard);

            // Files are checked against the packing list: the picture's hash matches, the sound's
            // stated hash does not.
            reader.disableAllValidation = false;
            reader.ValidateAssetsHashValue(data);
            Assert.True(second.videos.Single().fileInformation.IsHashValueMatched);
            Assert.True(second.audios.Single().fileInformation.IsFileSizeMatched);
            Assert.False(second.audios.Single().fileInformation.IsHashValueMatched);
        }

        [Fact]
        public void DCPPackageReadsReelTracksEditRatesDurationsAndKeys()
        {
            var data = new CommonControls.Code.DCP.Reader { disableAllValidation = true }.Load(WritePackage(DcpCpl(DcpReel)));

            Assert.NotNull(data);
            var cpl = data.cplList.Single();
            Assert.Equal("Trailer", cpl.ContentTitle);
            var reel = cpl.SegmentList.Single();
            var video = reel.videos.Single();
            var audio = reel.audios.Single();
            Assert.Equal(24, video.EditRate);
            Assert.Equal(48, video.Duration);
            Assert.Equal("urn:uuid:key-v", video.KeyId);
            // No Duration given: what is left of the sound after its entry point.
            Assert.Equal(48, audio.Duration);
            Assert.Equal(TimeSpan.FromSeconds(2), cpl.TotalTimeInfo.Video);
            Assert.Equal(Path.Combine(dir, "audio.mxf"), data.GetAssetFilePath(audio.Id).Replace('\\', '/'));
        }

        [Fact]
        public void BrokenCPLGivesNoPackage()
        {
            Assert.Null(new Reader { disableAllValidation = true }.Load(WritePackage(ImfCpl("<SegmentList/>"))));
            Assert.Null(new CommonControls.Code.DCP.Reader { disableAllValidation = true }.Load(WritePackage(DcpCpl("<ReelList/>"))));
        }
    }
}
