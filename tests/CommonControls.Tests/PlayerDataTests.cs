using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using Xunit;
using FileSequenceProperties = CommonControls.Code.MainPlayer.Data.AssetPackage.FileSequencesProperties.FileSequenceProperties;

namespace CommonControls.Tests
{
    using Annotations = CommonControls.Code.MainPlayer.Data.Annotations;

    [Collection("PlayerDatabase")]
    public class PlayerDataTests : IDisposable
    {
        readonly PlayerDatabase fixture;
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cc_pd_" + Guid.NewGuid().ToString("N"))).FullName;

        public PlayerDataTests(PlayerDatabase fixture)
        {
            this.fixture = fixture;
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        static AssetPackage.UserDefinedMetadata Language(string value)
        {
            return new AssetPackage.UserDefinedMetadata
            {
                fields = new List<AssetPackage.UserDefinedMetadata.UserDefinedMetadataField>
                {
                    new AssetPackage.UserDefinedMetadata.UserDefinedMetadataField { id = "languageCode", description = "Language Code", value = value }
                }
            };
        }

        [Fact]
        public void AssetPackageWithFileSequencePropertiesIsSavedAsJsonAndReadBack()
        {
            var package = new AssetPackage { openFilePath = "/media/show.mov", enableEmbeddedAudio = true };
            package.videos.Add(new CommonClass.Data.AssetPackage.VideoAsset { path = "/media/show.mov" });
            var channel = new AssetPackage.AudioChannel();
            channel.audios.Add(new CommonClass.Data.AssetPackage.Asset { path = "/media/show_fr.wav" });
            package.audioChannels.Add(channel);
            package.subtitles.Add(new AssetPackage.SubtitleAsset { path = "/media/show_fr.srt" });

            package.getVideoTrackFileSequenceProperties(createEntryIfNotExists: true).startActiveLineNumber = 42;
            package.fileSequencesProperties.fileSequences.Add(new FileSequenceProperties
            {
                fileSequenceIdentifier = package.getFileSequenceIdentifier(channel.audios[0], AssetPackage.FileSequenceType.Audio),
                audioTracks = new List<AssetPackage.AudioTrack> { new AssetPackage.AudioTrack { trackIdx = 1, userDefinedMetadata = Language("fr-FR") } }
            });
            string subtitleSequence = package.getFileSequenceIdentifier(package.subtitles[0], AssetPackage.FileSequenceType.Subtitle);
            var cc2 = new FileSequenceProperties.GetSubtitleTrackParam { trackID = 0, trackSubType = FileSequenceProperties.GetSubtitleTrackParam.TrackSubType.CC_608_CC2 };
            package.setSubtitleStartOffsetFromFileSequencesProperties(subtitleSequence, cc2, new AssetPackage.SubtitleStartOffset { offsetInMilliseconds = 1500 });

            string file = Path.Combine(dir, "show.json");
            File.WriteAllText(file, package.Serialize());
            var read = AssetPackage.Deserialize(File.ReadAllText(file));

            Assert.Equal("/media/show.mov", read.videos.Single().path);
            Assert.Equal("/media/show_fr.wav", read.audioChannels.Single().audios.Single().path);
            Assert.Equal("/media/show_fr.srt", read.subtitles.Single().path);
            Assert.Equal(42, read.getVideoTrackFileSequenceProperties().startActiveLineNumber);
            // With embedded audio the video is file 0 of the audio files: the audio file is file 1.
            var audioTrack = read.getAudioTrackFileSequencePropertiesByAudioTrackIdxData(new AXPlayerWrapper.TrackIdxData { fileIndex = 1, relativeTrackIndex = 1 });
            Assert.Equal("fr-FR", audioTrack.getUserDefinedMetadataDisplay());
            Assert.Null(read.getAudioTrackFileSequencePropertiesByAudioTrackIdxData(new AXPlayerWrapper.TrackIdxData { fileIndex = 0, relativeTrackIndex = 1 }));
            Assert.Equal(1500, read.getSubtitleStartOffsetFromFileSequencesProperties(subtitleSequence, cc2).offsetInMilliseconds);
            // CC1 of the same track has no offset of its own.
            var cc1 = new FileSequenceProperties.GetSubtitleTrackParam { trackID = 0, trackSubType = FileSequenceProperties.GetSubtitleTrackParam.TrackSubType.CC_608_CC1 };
            Assert.Null(read.getSubtitleStartOffsetFromFileSequencesProperties(subtitleSequence, cc1));
        }

        [Fact]
        public void AssetMetadataIsReadFromThePlayersFilePropertiesAndKeptAsJson()
        {
            string xml =
                "<fileproperty>" +
                "<General><video_track_count>1</video_track_count><audio_track_count>2</audio_track_count></General>" +
                "<Video><Track_0><filename>/media/show.mxf</filename><stored_width>1920</stored_width><frame_rate>25</frame_rate>" +
                "<total_frames>250</total_frames><scan_mode>progressiveMode</scan_mode><chroma_sampling>4:2:2</chroma_sampling></Track_0></Video>" +
                "<Audio><Track_0><channels>2</channels><detected_language> </detected_language></Track_0>" +
                "<Track_1><channels>6</channels><detected_language>fr</detected_language></Track_1></Audio>" +
                "</fileproperty>";

            var metadata = AssetMetadataManager.ParseAssetMetadata(xml);

            Assert.Equal(2, metadata.general.audio_track_count);
            var video = metadata.videos.Single();
            Assert.Equal("/media/show.mxf", video.filename);
            Assert.Equal(1920, video.stored_width);
            Assert.Equal(25, video.frame_rate);
            Assert.Equal(250, video.total_frames);
            Assert.Equal(AssetMetadata.Video.ScanMode.Progressive, video.scan_mode);
            Assert.Equal(AssetMetadata.Video.ChromaSampling.S__4_2_2, video.chroma_sampling);
            Assert.Equal(new[] { 2, 6 }, metadata.audios.Select(a => a.channels));
            // A blank detected language is none.
            Assert.Equal(new[] { null, "fr" }, metadata.audios.Select(a => a.detected_language));

            var read = AssetMetadata.Deserialize(metadata.Serialize());
            Assert.Equal(AssetMetadata.Video.ChromaSampling.S__4_2_2, read.videos.Single().chroma_sampling);
            Assert.Equal("fr", read.audios[1].detected_language);

            // What is not the player's file properties gives an empty metadata.
            Assert.Empty(AssetMetadataManager.ParseAssetMetadata("not xml").videos);
        }

        [Fact]
        public void AssetMetadataNumbersAreReadAlikeInEveryCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var video = AssetMetadataManager.ParseAssetMetadata(
                    "<fileproperty><General /><Video><Track_0><display_aspect>1.78</display_aspect><frame_rate>29.97</frame_rate></Track_0></Video></fileproperty>").videos.Single();
                Assert.Equal(1.78, video.display_aspect);
                Assert.Equal(29.97, video.frame_rate);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AS11TitleWithAnAmpersandIsReadFromTheMXFDump()
        {
            string dump = "Header Metadata:\n  DMSchemes\n    DMScheme = AS-11 core metadata scheme\n" +
                "  DMFramework -> Strong Reference to DM_AS_11_Core_Framework\n  DM_AS_11_Core_Framework\n" +
                "    InstanceUID = {1}\n    ProgrammeTitle = Tom & Jerry <Part 1>\n";
            var xml = new CommonControls.Code.MainPlayer.MXFDumpManager.MXFDumpManager.AS11Extracter().Extract(dump);
            Assert.Equal("Tom & Jerry <Part 1>", AssetMetadataManager.DeserializeAS11Metadata(xml).Core_Framework.programmetitle);
        }

        [Fact]
        public void LiveCaptionTextKeepsItsCommas()
        {
            var handler = new LiveSubtitlesHandler();
            handler.HandleReceivedLiveSubtitles("Time=10:00:01,F=1" + Environment.NewLine + "Text=Hello, world");
            Assert.Equal("Hello, world", handler.dictReceivedSubtitleEventData[Subtitles.E_CCTYPES.CC2].SubtitleText);
        }

        [Fact]
        public void FolderSearchForAnyOfSeveralNamesFindsOnlyTheFoldersNamedSo()
        {
            var tree = (WorkspaceTree)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(WorkspaceTree));
            tree.rootFolderNode = new RootNode
            {
                nodes = new System.Collections.ObjectModel.ObservableCollection<BaseNode>
                {
                    new FolderNode { ID = 1, Name = "Dailies" },
                    new FolderNode { ID = 2, Name = "Trailers" },
                    new FolderNode { ID = 3, Name = "Archive" },
                }
            };
            var results = new List<BaseNode>();
            tree.FindFolderNodesByName(new List<string> { "dail", "trail" }, (int)SearchOperator.SO_OR, results, new List<List<FolderNode>>());
            Assert.Equal(new[] { "Dailies", "Trailers" }, results.Select(n => n.Name));
        }

        [Fact]
        public void LoginWithTheRightPasswordSucceedsAndWithAWrongOneIsRefused()
        {
            var db = fixture.Db;
            string login = "reviewer-" + Guid.NewGuid().ToString("N") + "@example.com";
            int created = db.Users_InsertUser(1, fixture.GroupID, login, login, "s3cret!", IrisDB.cPostGresDatabase.AllPrivileges);

            Annotations.ELOGINRESULT Login(string password, ref int userID, out string license)
            {
                DataRow row = null;
                string domainCode = null, ftpSettings = null;
                bool blackListed = false, whiteListed = false, maxUsers = false, curio = false, excludedFromMFA = false, groupLicense = false;
                long ftpMaxFileSize = 0;
                license = null;
                return Authentication.IrisServerAuthenticate(db, "server-1", login, password, "IRIS", null, new Version(1, 0), false,
                    ref userID, ref row, ref license, ref domainCode, ref blackListed, ref whiteListed, ref maxUsers, ref ftpSettings,
                    ref ftpMaxFileSize, ref curio, ref excludedFromMFA, ref groupLicense, Annotations.ACCOUNTTYPE.IRIS);
            }

            int userID = -1;
            string serverLicense;
            Assert.Equal(Annotations.ELOGINRESULT.SUCCESS, Login("s3cret!", ref userID, out serverLicense));
            Assert.Equal(created, userID);
            // The user holds no licence, so none is issued with the login.
            Assert.True(string.IsNullOrEmpty(serverLicense));

            userID = -1;
            Assert.Equal(Annotations.ELOGINRESULT.USER_DOES_NOT_EXIST, Login("S3CRET!", ref userID, out serverLicense));
            Assert.Equal(-1, userID);
        }

        [Fact]
        public void SigningInOnlineSetsTheSystemUserTheQcReportWritersNeed()
        {
            // Annotations' constructor registers WPF class handlers, which Mono lacks; the sign-in
            // method itself needs none of them.
            var annotations = (Annotations)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Annotations));
            // The player's start makes the licence manager with the player (the stand-in has no licence).
            LicenseMgrTests.Manager();
            var previous = cPostGresDatabase.instance;
            cPostGresDatabase.instance = fixture.Db;
            try
            {
                annotations.InitialiseWorkOnline(new IrisUser { ID = fixture.UserID, userName = "reviewer@example.com" }, false);
            }
            finally
            {
                cPostGresDatabase.instance = previous;
            }

            Assert.Equal(Convert.ToInt32(fixture.Db.Users_GetUserByEmail("System")["user_id"]), annotations.SystemUserID);
        }

        [Fact]
        public void AWorkspaceMadeAfterTheTwelfthIsOfferedForExportInADayFirstCulture()
        {
            var annotations = (Annotations)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Annotations));
            annotations.loggedInUser = new IrisUser { ID = fixture.UserID, userName = "reviewer@example.com" };
            int workspaceID = Convert.ToInt32(fixture.Db.Workspace_CreateWorkspace("Export " + Guid.NewGuid().ToString("N"), IrisDB.cPostGresDatabase.AllPrivileges, -1, fixture.UserID, null, 1)["ws_id"]);
            var created = new DateTime(2026, 3, 25, 10, 30, 0);
            var connection = new Npgsql.NpgsqlConnectionStringBuilder
            {
                Host = Environment.GetEnvironmentVariable("PGHOST"), Port = int.Parse(Environment.GetEnvironmentVariable("PGPORT")),
                Username = Environment.GetEnvironmentVariable("PGUSER"), Password = Environment.GetEnvironmentVariable("PGPASSWORD"),
                Database = "Britedex QC Player", SslMode = Npgsql.SslMode.VerifyFull, Pooling = false
            };
            // Outside of any ambient transaction a pool thread may hold (see PlayerDatabase).
            using (new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            using (var connector = new DatabaseCOM.cNpgsqlConnector(connection.ConnectionString))
                connector.ExecuteNonQuery("update workspaces set creation_date = @created where workspace_id = @id",
                    new Dictionary<string, object> { { "@created", created }, { "@id", workspaceID } });

            var britishEnglish = new System.Globalization.CultureInfo("en-GB");
            var previousCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            var previous = cPostGresDatabase.instance;
            cPostGresDatabase.instance = fixture.Db;
            System.Threading.Thread.CurrentThread.CurrentCulture = britishEnglish;
            IrisDB.WorkspacesExporter.WorkspaceExportDetails workspace;
            try
            {
                workspace = annotations.GetWorkspacesToBeExported(workspaceID);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = previousCulture;
                cPostGresDatabase.instance = previous;
            }

            Assert.Equal(DateTime.SpecifyKind(created, DateTimeKind.Utc).ToLocalTime().ToString(britishEnglish), workspace.CreationDate);
        }
    }
}
