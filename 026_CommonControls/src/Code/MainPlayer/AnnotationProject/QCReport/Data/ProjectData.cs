/*
 * The base set of report sections describing a media asset: the raw AssetMetadata plus separate
 * general, video, audio, captions, subtitles, timecode, Dolby and metadata-template sections. The
 * constructor creates every section except AssetMetadata, so a new instance has eight non-null
 * sections and a null AssetMetadata. Each setter compares the old and new values with static
 * Equals and calls OnPropertyChanged only when they differ. IrisQcReport derives from this class,
 * so it gets every section as well.
 */
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.AnnotationProject.QCReport.QCReportManager;
using IXVELIO.Object;
using System.Xml.Serialization;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data
{
    public class ProjectData : ObjectWithApplyDefaultValue
    {
        private AssetMetadata assetMetadata;
        /// <summary>
        /// XmlIgnore keeps the raw metadata out of XmlSerializer output, and the property is also
        /// tagged JsonIgnoreInQcReport. It is the only section the constructor leaves null.
        /// </summary>
        [JsonIgnoreInQcReport]
        [XmlIgnore]
        public AssetMetadata AssetMetadata
        {
            get => assetMetadata;
            set
            {
                if (Equals(assetMetadata, value))
                    return;

                assetMetadata = value;
                OnPropertyChanged(nameof(AssetMetadata));
            }
        }

        private GeneralInfo generalInfo;
        public GeneralInfo GeneralInfo
        {
            get => generalInfo;
            set
            {
                if (Equals(generalInfo, value))
                    return;

                generalInfo = value;
                OnPropertyChanged(nameof(GeneralInfo));
            }
        }

        private VideoInfo videoInfo;
        public VideoInfo VideoInfo
        {
            get => videoInfo;
            set
            {
                if (Equals(videoInfo, value))
                    return;

                videoInfo = value;
                OnPropertyChanged(nameof(VideoInfo));
            }
        }

        private AudioInfo audioInfo;
        public AudioInfo AudioInfo
        {
            get => audioInfo;
            set
            {
                if (Equals(audioInfo, value))
                    return;

                audioInfo = value;
                OnPropertyChanged(nameof(AudioInfo));
            }
        }

        /// <summary>
        /// CaptionsInfo and SubtitlesInfo are separate sections. AssetMetadataTemplate builds its
        /// validation paths with these same two names, CaptionsInfo for template subtitles and
        /// SubtitlesInfo for external subtitles.
        /// </summary>
        private CaptionsInfo captionsInfo;
        public CaptionsInfo CaptionsInfo
        {
            get => captionsInfo;
            set
            {
                if (Equals(captionsInfo, value))
                    return;

                captionsInfo = value;
                OnPropertyChanged(nameof(CaptionsInfo));
            }
        }

        private SubtitlesInfo subtitlesInfo;
        public SubtitlesInfo SubtitlesInfo
        {
            get => subtitlesInfo;
            set
            {
                if (Equals(subtitlesInfo, value))
                    return;

                subtitlesInfo = value;
                OnPropertyChanged(nameof(SubtitlesInfo));
            }
        }

        private TimecodeInfo timecodeInfo;
        public TimecodeInfo TimecodeInfo
        {
            get => timecodeInfo;
            set
            {
                if (Equals(timecodeInfo, value))
                    return;

                timecodeInfo = value;
                OnPropertyChanged(nameof(TimecodeInfo));
            }
        }


        private DolbyInfo dolbyInfo;
        public DolbyInfo DolbyInfo
        {
            get => dolbyInfo;
            set
            {
                if (Equals(dolbyInfo, value))
                    return;

                dolbyInfo = value;
                OnPropertyChanged(nameof(DolbyInfo));
            }
        }

        /// <summary>
        /// Starts as an AssetMetadataTemplate whose Template stays null until a TemplateData is
        /// assigned to it.
        /// </summary>
        private AssetMetadataTemplate assetMetadataTemplate; 
        public AssetMetadataTemplate AssetMetadataTemplate
        {
            get => assetMetadataTemplate;
            set
            {
                if (Equals(assetMetadataTemplate, value))
                    return;

                assetMetadataTemplate = value;
                OnPropertyChanged(nameof(AssetMetadataTemplate));
            }
        }

        /// <summary>
        /// Runs before IrisQcReport's constructor body, so derived code sees these sections already
        /// created. Each field starts null and each new object is non-null, so static Equals
        /// returns false and every assignment calls OnPropertyChanged.
        /// </summary>
        public ProjectData()
        {
            GeneralInfo = new GeneralInfo();
            VideoInfo = new VideoInfo();
            AudioInfo = new AudioInfo();
            CaptionsInfo = new CaptionsInfo();
            SubtitlesInfo = new SubtitlesInfo();
            TimecodeInfo = new TimecodeInfo();
            DolbyInfo = new DolbyInfo();
            AssetMetadataTemplate = new AssetMetadataTemplate();
        }
    }
}
