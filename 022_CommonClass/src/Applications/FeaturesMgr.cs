/*
 * Describes product editions and tracks which player features are switched on. Products holds a
 * static catalogue of ProductInfo entries, each pairing a licence app type and a list of
 * LicenseFlag values with an optional list of Feature values to turn off. Some entries are built
 * from other entries' lists, so their declaration order matters. FeaturesMgr keeps one mutable
 * list of enabled Feature values, fills it by enabling every enum value and then removing a
 * disable list, and raises PropertyChanged when it changes. SaveProductFeatures snapshots that
 * list, and SetGroupFeatures and RollbackToProductFeatures rebuild from the snapshot, so the
 * snapshot must be taken first.
 */
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CommonClass.Applications
{
    /// <summary>
    /// Static catalogue of editions. Field initializers run top to bottom when the class is first
    /// touched, while the two lazy properties build their entries on first read.
    /// </summary>
    public class Products
    {
        /// <summary>
        /// One edition's description. LicenseFlags and DisableFeatures are plain mutable lists, and
        /// DisableFeatures stays null for entries that do not set it, which is nine of the thirteen
        /// entries below.
        /// </summary>
        public class ProductInfo {

            /// <summary>
            /// Implicitly numbered from ATLAS = 0 to MWAnalytics = 19, so inserting a member shifts
            /// the number of every member after it.
            /// </summary>
            public enum LicenseAppType
            {
                ATLAS,
                IRIS,
                IRISV,
                IRISVP,
                VAMP,
                IRIS_IMF,
                IRIS_4K,
                IRIS_ANYWHERE,
                IRIS_ANYWHERE_PLAY,
                IRIS_ANYWHERE_PLAY_PLUS,
                IRIS_PLAY_PRO,
                IRIS_PLAY,
                MEDIA_MATCH,
                IRIS_DCP_PRO,
                IrisQCPro,
                GoldReview,
                Development,
                QCManager,
                MediaWorkbench,
                MWAnalytics,
            }

            public string Code { get; set; }
            public string SupportSite_ProductFolder { get; set; }
            public LicenseAppType LicAppType { get; set; }
            /// <summary>
            /// Recomputed on each read from the enum name; for example,
            /// LicenseAppType.IRIS_ANYWHERE gives "IRIS_ANYWHERE". It has no setter, so change
            /// LicAppType instead.
            /// </summary>
            public string LicAppTypeInString { get => LicAppType.ToString(); }
            public List<LicenseFlag> LicenseFlags { get; set; }
            /// <summary>
            /// Features an edition switches off, with the same element type
            /// SetProductFeaturesByDisableFeatures takes; that method treats a null or empty list
            /// as leaving every feature enabled.
            /// </summary>
            public List<FeaturesMgr.Feature> DisableFeatures { get; set; }
        }

        /// <summary>
        /// Must stay declared before IRIS_QC_PRO_ANYHERE, whose initializer reads
        /// IRIS_QC_PRO.LicenseFlags. Static initializers run top to bottom, so moving this field
        /// below would leave it null at that point and the type initializer would throw. It sets no
        /// DisableFeatures.
        /// </summary>
        public static ProductInfo IRIS_QC_PRO = new ProductInfo()
        {
            Code = "IRIS1",
            SupportSite_ProductFolder = "IRIS",
            LicAppType = ProductInfo.LicenseAppType.IRIS,
            LicenseFlags = new List<LicenseFlag>()
            {
                LicenseFlag.PLAY,
                LicenseFlag.SAVEUNCOMPRESSED,
                LicenseFlag.ENCRYPTEDPATTERNS,
                LicenseFlag.UHD4K,
                LicenseFlag.DCP,
                LicenseFlag.ENCRYPTEDDCP,
                LicenseFlag.SDI,
                LicenseFlag.FRAMESEQUENCES,
                LicenseFlag.RS422,
                LicenseFlag.WAVEFORM,
                LicenseFlag.VECTORSCOPE,
                LicenseFlag.SCALING,
                LicenseFlag.AUDIOWAVEFORM,
                LicenseFlag.AUDIOPHASE,
                LicenseFlag.CAPTIONVIEWER,
                LicenseFlag.AUDIOMETER,
                LicenseFlag.AUDIOROUTER,
                LicenseFlag.LOUDNESSMETER,
                LicenseFlag.WRITEAS02,
                LicenseFlag.WRITEAS07,
                LicenseFlag.WRITEAS11UKDPP,
                LicenseFlag.IMF,
                LicenseFlag.PLAYLIST,
                LicenseFlag.ASSETMETADATA,
                LicenseFlag.ANNOTATIONS,
                LicenseFlag.QUAMERO,
                LicenseFlag.WOHLERTACHYONWORMHOLE,
                LicenseFlag.SPECTRASCOPE,
                LicenseFlag.HDR,
                LicenseFlag.OBRERO,
                LicenseFlag.BATON,
                LicenseFlag.AURORA,
                LicenseFlag.QSCAN,
                LicenseFlag.TELESTREAM_CLOUD,
                LicenseFlag.LANGUAGE_DETECTION
            }
        };

        /// <summary>
        /// Its flags are the IRIS_QC_PRO list plus IRIS_CLOUD. ToList makes a new list, so editing
        /// one edition's flags does not change the other's. DisableFeatures is not copied and stays
        /// null.
        /// </summary>
        public static ProductInfo IRIS_QC_PRO_ANYHERE = new ProductInfo()
        {
            Code = "IRIS_ANYWHERE",
            SupportSite_ProductFolder = "IRIS_ANYWHERE",
            LicAppType = ProductInfo.LicenseAppType.IRIS_ANYWHERE,
            LicenseFlags = IRIS_QC_PRO.LicenseFlags.Concat(new List<LicenseFlag> { LicenseFlag.IRIS_CLOUD }).ToList()
        };

        // 以下 IRIS_PLAY 和其他 PLAY 版本皆為 LicenseFlags 含有 PLAY 
        public static ProductInfo IRIS_PLAY = new ProductInfo()
        {
            Code = "IRIS_PLAY",
            SupportSite_ProductFolder = "IRIS_PLAY",
            LicAppType = ProductInfo.LicenseAppType.IRIS_PLAY,
            LicenseFlags = new List<LicenseFlag>()
            {
                LicenseFlag.PLAY,
                LicenseFlag.ENCRYPTEDPATTERNS,
                LicenseFlag.UHD4K,
                LicenseFlag.SDI,
                LicenseFlag.RS422,
                LicenseFlag.SCALING,
                LicenseFlag.CAPTIONVIEWER,
                LicenseFlag.AUDIOMETER,
                LicenseFlag.AUDIOROUTER,
                LicenseFlag.IMF,
                LicenseFlag.PLAYLIST,
                LicenseFlag.ASSETMETADATA,
                LicenseFlag.ANNOTATIONS,
                LicenseFlag.QUAMERO,
                LicenseFlag.HDR,
                LicenseFlag.OBRERO,
                LicenseFlag.BATON,
                LicenseFlag.AURORA,
                LicenseFlag.QSCAN,
                LicenseFlag.TELESTREAM_CLOUD,
                LicenseFlag.DOLBY_E,
                LicenseFlag.HDR_SDI_SIGNALING,
                LicenseFlag.HDR_SIMULATION,
            },
            DisableFeatures = new List<FeaturesMgr.Feature>()
            {
                FeaturesMgr.Feature.DOLBY_ATMOS,
                FeaturesMgr.Feature.DOLBY_VISION,
                FeaturesMgr.Feature.HDR_HISTOGRAM,
                FeaturesMgr.Feature.HDR_WAVEFORMS,
                FeaturesMgr.Feature.HDR_10_PLUS,
                FeaturesMgr.Feature.LANGUAGE_DETECTION,
            }
        };

        /// <summary>
        /// Backing field for the lazy property below; it is null until that property is first read.
        /// </summary>
        private static ProductInfo _IRIS_QC_PRO_ANYHERE_PLAY = null;

        /// <summary>
        /// Built on first read rather than by a field initializer. Reading any static member first
        /// runs the field initializers, so IRIS_PLAY already holds the lists this entry copies.
        /// </summary>
        public static ProductInfo IRIS_QC_PRO_ANYHERE_PLAY
        {
            get
            {
                // Only the first read builds the entry; later reads go straight to the return.
                if (_IRIS_QC_PRO_ANYHERE_PLAY == null)
                {
                    // Flags are IRIS_PLAY's plus IRIS_CLOUD. DisableFeatures is a separate copy of
                    // IRIS_PLAY's six entries made by ToList, so the two editions can be edited
                    // independently.
                    _IRIS_QC_PRO_ANYHERE_PLAY = new ProductInfo()
                    {
                        Code = "IRIS_ANYWHERE_PLAY",
                        SupportSite_ProductFolder = "IRIS_ANYWHERE_PLAY",
                        LicAppType = ProductInfo.LicenseAppType.IRIS_ANYWHERE_PLAY,
                        LicenseFlags = IRIS_PLAY.LicenseFlags.Concat(new List<LicenseFlag> { LicenseFlag.IRIS_CLOUD }).ToList(),
                        DisableFeatures = IRIS_PLAY.DisableFeatures.ToList()
                    };
                }
                // Every read after the first returns this same object, so changes callers make to
                // it persist.
                return _IRIS_QC_PRO_ANYHERE_PLAY;
            }
        }

        private static ProductInfo _IRIS_QC_PRO_ANYHERE_PLAY_PLUS = null;

        /// <summary>
        /// Also built on first read. Reading it also forces IRIS_QC_PRO_ANYHERE_PLAY to be built,
        /// because its flags come from that property.
        /// </summary>
        public static ProductInfo IRIS_QC_PRO_ANYHERE_PLAY_PLUS
        {
            get
            {
                if (_IRIS_QC_PRO_ANYHERE_PLAY_PLUS == null)
                {
                    // LicenseFlags is assigned the very list object of IRIS_QC_PRO_ANYHERE_PLAY,
                    // not a copy, so adding or removing a flag on either edition shows in both.
                    // DisableFeatures is left null, unlike on the edition whose flags it borrows.
                    _IRIS_QC_PRO_ANYHERE_PLAY_PLUS = new ProductInfo()
                    {
                        Code = "IRIS_ANYWHERE_PLAY_PLUS",
                        SupportSite_ProductFolder = "IRIS_ANYWHERE_PLAY_PLUS",
                        LicAppType = ProductInfo.LicenseAppType.IRIS_ANYWHERE_PLAY_PLUS,
                        LicenseFlags = IRIS_QC_PRO_ANYHERE_PLAY.LicenseFlags,
                    };
                }
                return _IRIS_QC_PRO_ANYHERE_PLAY_PLUS;
            }
        }

        /// <summary>
        /// Holds IRIS_PLAY's flags minus CAPTIONVIEWER, DOLBY_E, HDR_SDI_SIGNALING and
        /// HDR_SIMULATION, plus DCP, ENCRYPTEDDCP and FRAMESEQUENCES. It is written out as its own
        /// list rather than derived, and it sets no DisableFeatures.
        /// </summary>
        public static ProductInfo IRIS_PLAY_PRO = new ProductInfo()
        {
            Code = "IRIS_PLAY_PRO",
            SupportSite_ProductFolder = "IRIS_PLAY_PRO",
            LicAppType = ProductInfo.LicenseAppType.IRIS_PLAY_PRO,
            LicenseFlags = new List<LicenseFlag>()
            {
                LicenseFlag.PLAY,
                LicenseFlag.ENCRYPTEDPATTERNS,
                LicenseFlag.UHD4K,
                LicenseFlag.DCP,
                LicenseFlag.ENCRYPTEDDCP,
                LicenseFlag.SDI,
                LicenseFlag.FRAMESEQUENCES,
                LicenseFlag.RS422,
                LicenseFlag.SCALING,
                LicenseFlag.AUDIOMETER,
                LicenseFlag.AUDIOROUTER,
                LicenseFlag.IMF,
                LicenseFlag.PLAYLIST,
                LicenseFlag.ASSETMETADATA,
                LicenseFlag.ANNOTATIONS,
                LicenseFlag.QUAMERO,
                LicenseFlag.HDR,
                LicenseFlag.OBRERO,
                LicenseFlag.BATON,
                LicenseFlag.AURORA,
                LicenseFlag.QSCAN,
                LicenseFlag.TELESTREAM_CLOUD,
            }
        };

        /// <summary>
        /// All thirteen flags have values of 24 (ANNOTATIONS) or below, and RS422 is not among
        /// them; DisableFeatures stays null.
        /// </summary>
        public static ProductInfo IRIS_IMF = new ProductInfo()
        {
            Code = "IRIS_IMF",
            SupportSite_ProductFolder = "IRIS_IMF",
            LicAppType = ProductInfo.LicenseAppType.IRIS_IMF,
            LicenseFlags = new List<LicenseFlag>()
            {
                LicenseFlag.PLAY,
                LicenseFlag.ENCRYPTEDPATTERNS,
                LicenseFlag.UHD4K,
                LicenseFlag.SDI,
                LicenseFlag.FRAMESEQUENCES,
                LicenseFlag.SCALING,
                LicenseFlag.CAPTIONVIEWER,
                LicenseFlag.AUDIOMETER,
                LicenseFlag.AUDIOROUTER,
                LicenseFlag.IMF,
                LicenseFlag.PLAYLIST,
                LicenseFlag.ASSETMETADATA,
                LicenseFlag.ANNOTATIONS
            }
        };

        /// <summary>
        /// Its nine flags are a subset of IRIS_IMF's.
        /// </summary>
        public static ProductInfo IRIS_4K = new ProductInfo()
        {
            Code = "IRIS_4K",
            SupportSite_ProductFolder = "IRIS_4K",
            LicAppType = ProductInfo.LicenseAppType.IRIS_4K,
            LicenseFlags = new List<LicenseFlag>
            {
                LicenseFlag.PLAY,
                LicenseFlag.ENCRYPTEDPATTERNS,
                LicenseFlag.UHD4K,
                LicenseFlag.SCALING,
                LicenseFlag.AUDIOMETER,
                LicenseFlag.AUDIOROUTER,
                LicenseFlag.PLAYLIST,
                LicenseFlag.ASSETMETADATA,
                LicenseFlag.ANNOTATIONS,
            }
        };

        /// <summary>
        /// Its six flags are all also held by OBRERO_STD, which has thirteen.
        /// </summary>
        public static ProductInfo OBRERO_LITE = new ProductInfo()
        {
            Code = "IRIS-V",
            SupportSite_ProductFolder = "IRIS-V",
            LicAppType = ProductInfo.LicenseAppType.IRISV,
            LicenseFlags = new List<LicenseFlag>()
            {
                LicenseFlag.PLAY,
                LicenseFlag.ENCRYPTEDPATTERNS,
                LicenseFlag.UHD4K,
                LicenseFlag.FRAMESEQUENCES,              
                LicenseFlag.CAPTIONVIEWER,
                LicenseFlag.AUDIOROUTER,
            }
        };

        public static ProductInfo OBRERO_STD = new ProductInfo()
        {
            Code = "IRIS-V+",
            SupportSite_ProductFolder = "IRIS-V+",
            LicAppType = ProductInfo.LicenseAppType.IRISVP,
            LicenseFlags = new List<LicenseFlag>()
            {
                LicenseFlag.PLAY,
                LicenseFlag.ENCRYPTEDPATTERNS,
                LicenseFlag.UHD4K,
                LicenseFlag.DCP,
                LicenseFlag.ENCRYPTEDDCP,
                LicenseFlag.SDI,
                LicenseFlag.FRAMESEQUENCES,             
                LicenseFlag.SCALING,
                LicenseFlag.CAPTIONVIEWER,
                LicenseFlag.AUDIOROUTER,
                LicenseFlag.IMF,
                LicenseFlag.ANNOTATIONS,
                LicenseFlag.OBRERO,
             }
        };

        /// <summary>
        /// Nine flags and no DisableFeatures. FeaturesMgr.Product.VAMP and its disable list in
        /// SetProductFeatures are separate values that this entry does not feed.
        /// </summary>
        public static ProductInfo VAMP = new ProductInfo()
        {
            Code = "VAMP",
            SupportSite_ProductFolder = "VAMP",
            LicAppType = ProductInfo.LicenseAppType.VAMP,
            LicenseFlags = new List<LicenseFlag>()
            {
                LicenseFlag.PLAY,
                LicenseFlag.UHD4K,
                LicenseFlag.SDI,
                LicenseFlag.SCALING,
                LicenseFlag.AUDIOWAVEFORM,
                LicenseFlag.AUDIOMETER,
                LicenseFlag.AUDIOROUTER,
                LicenseFlag.ANNOTATIONS,
                LicenseFlag.QUAMERO,
            }
        };

        /// <summary>
        /// DisableFeatures is inverted: it holds every Feature value except the nineteen listed.
        /// Except compares values, so an alias such as FilecomparableMode, equal to MEDIA_MATCH, is
        /// not disabled either, and each value appears once even where several names share it.
        /// Everything unlisted is disabled, including NONE, PLAYLIST, Curio (103) and DOLBYVISION
        /// (105), which differ in value from CURIO and DOLBY_VISION.
        /// </summary>
        public static ProductInfo IRIS_MEDIA_MATCH = new ProductInfo()
        {
            Code = "MEDIA_MATCH",
            SupportSite_ProductFolder = "MEDIA_MATCH",
            LicAppType = ProductInfo.LicenseAppType.MEDIA_MATCH,
            LicenseFlags = new List<LicenseFlag>()
            {
                LicenseFlag.PLAY,
                LicenseFlag.SAVEUNCOMPRESSED,
                LicenseFlag.ENCRYPTEDPATTERNS,
                LicenseFlag.UHD4K,
                LicenseFlag.DCP,
                LicenseFlag.ENCRYPTEDDCP,
                LicenseFlag.SDI,
                LicenseFlag.FRAMESEQUENCES,
                LicenseFlag.RS422,
                LicenseFlag.SCALING,
                LicenseFlag.WRITEAS02,
                LicenseFlag.WRITEAS07,
                LicenseFlag.WRITEAS11UKDPP,
                LicenseFlag.IMF,
                LicenseFlag.ASSETMETADATA,
                LicenseFlag.HDR,
                LicenseFlag.MEDIA_MATCH
            },
            DisableFeatures = Enum.GetValues(typeof(FeaturesMgr.Feature)).OfType<FeaturesMgr.Feature>().Except(new List<FeaturesMgr.Feature>
                {
                    FeaturesMgr.Feature.ASSETMETADATA_DISPLAY,
                    FeaturesMgr.Feature.LIVE_CAPTIONS,
                    FeaturesMgr.Feature.PREPROCESSED_CAPTIONS,
                    FeaturesMgr.Feature.FRAME_SEQUENCE,
                    FeaturesMgr.Feature.IMF,
                    FeaturesMgr.Feature.DCP,
                    FeaturesMgr.Feature.ENCRYPTED_DCP,
                    FeaturesMgr.Feature.HDMI_FULLSCREEN,
                    FeaturesMgr.Feature.RS422,
                    FeaturesMgr.Feature.HDR,
                    FeaturesMgr.Feature.PRO_CAPTIONS,
                    FeaturesMgr.Feature.EXTERNAL_CAPTIONS,
                    FeaturesMgr.Feature.DOLBY_E,
                    FeaturesMgr.Feature.DOLBY_ATMOS,
                    FeaturesMgr.Feature.DOLBY_VISION,
                    FeaturesMgr.Feature.HDR_10_PLUS,
                    FeaturesMgr.Feature.HDR_SIMULATION,
                    FeaturesMgr.Feature.AUDIO_PASSTHROUGH,
                    FeaturesMgr.Feature.MEDIA_MATCH
                }).ToList()
        };

        /// <summary>
        /// Its flags include DOLBY_ATMOS, DOLBY_VISION, HDR_HISTOGRAM, HDR_WAVEFORMS and
        /// HDR_10_PLUS, which IRIS_PLAY turns off as features. Its only disabled feature is
        /// ANNOTATIONS.
        /// </summary>
        public static ProductInfo IRIS_DCP_PRO = new ProductInfo
        {
            Code = "IRIS_DCP_PRO",
            SupportSite_ProductFolder = "IRIS_DCP_PRO",
            LicAppType = ProductInfo.LicenseAppType.IRIS_DCP_PRO,
            LicenseFlags = new List<LicenseFlag>()
            {
                LicenseFlag.PLAY,
                LicenseFlag.UHD4K,
                LicenseFlag.DCP,
                LicenseFlag.ENCRYPTEDDCP,
                LicenseFlag.SDI,
                LicenseFlag.WAVEFORM,
                LicenseFlag.VECTORSCOPE,
                LicenseFlag.SCALING,
                LicenseFlag.AUDIOWAVEFORM,
                LicenseFlag.AUDIOPHASE,
                LicenseFlag.CAPTIONVIEWER,
                LicenseFlag.AUDIOMETER,
                LicenseFlag.AUDIOROUTER,
                LicenseFlag.LOUDNESSMETER,
                LicenseFlag.IMF,
                LicenseFlag.PLAYLIST,
                LicenseFlag.ASSETMETADATA,
                LicenseFlag.SPECTRASCOPE,
                LicenseFlag.HDR,
                LicenseFlag.DOLBY_E,
                LicenseFlag.DOLBY_ATMOS,
                LicenseFlag.DOLBY_VISION,
                LicenseFlag.HDR_HISTOGRAM,
                LicenseFlag.HDR_WAVEFORMS,
                LicenseFlag.HDR_SDI_SIGNALING,
                LicenseFlag.HDR_10_PLUS,
                LicenseFlag.HDR_SIMULATION,
            },
            DisableFeatures = new List<FeaturesMgr.Feature>
            {
                FeaturesMgr.Feature.ANNOTATIONS
            }
        };
    }

    /// <summary>
    /// Holds the live set of enabled features in featureFlags and a saved product baseline in
    /// featureFlagsForCurrentProduct. Every change to featureFlags, whether in place or by
    /// assignment, raises PropertyChanged.
    /// </summary>
    public class FeaturesMgr : Singleton<FeaturesMgr>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name. The null-conditional call does nothing when
        /// no handler is attached, as is the case during construction.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Names up to DOCUMENT_VIEWER count up from NONE = 0, so IMF is 18, LANGUAGE_DETECTION is
        /// 55 and DOCUMENT_VIEWER is 58. Lists and IsEnable compare these numbers, so inserting a
        /// member above shifts every later unnumbered value.
        /// </summary>
        public enum Feature
        {
            /// <summary>
            /// NONE is 0, the default of the type. SetProductFeaturesByDisableFeatures enables it
            /// along with all the others, because that method walks every value.
            /// </summary>
            NONE,
            AUDIO_METER,
            AUDIO_PHASE_METER,
            AUDIO_WAVEFORM,
            AUDIO_ROUTING,
            VECTORSCOPE,
            VIDEO_WAVEFORM,
            SPECTRASCOPE,
            CAPTIONS_VIEWER,
            ASSETMETADATA_DISPLAY,
            ASSETMETADATA_TEMPLATE_VALIDATION,
            PLAYLIST,
            STATUS_PANEL,
            LIVE_CAPTIONS,
            PREPROCESSED_CAPTIONS,
            FRAME_SEQUENCE,
            TEST_PATTERN,
            ENCRYPTED_TEST_PATTERN,
            IMF,
            DCP,
            ENCRYPTED_DCP,
            VIDEO_SCALING,
            HDMI_FULLSCREEN,
            COMMAND_LINE_INTERFACE,
            METAFARM_SEARCH,
            TACHYON_WORMHOLE,
            RS422,
            SDI,
            HDR,
            CHECK_FOR_UPDATE,
            PROJECT_ANNOTATIONS,    // HEAT等version使用
            ANNOTATIONS,            // VENERA以後使用
            CAPTION_GRID,           // 目前只在  VAMP之  LOUDNESS 功能作用
            AREA_MARKERS,           // 目前只在  VAMP之  LOUDNESS 功能作用
            PRO_CAPTIONS,           // 取代 HDR功能
            PURCHASE_LICENSE,
            EXTERNAL_CAPTIONS,
            LOUDNESS_MONITOR,
            INSTANCE_SYNC,
            AUDIO_MIXER,
            NAME_DROPPER,
            SDI_OVERLAY,
            CUSTOM_IMAGE,
            CUSTOM_TEXT,
            DOLBY_E,
            DOLBY_ATMOS,
            DOLBY_VISION,
            HDR_HISTOGRAM,                          // HDR 之 histogram
            HDR_WAVEFORMS,                          // HDR 之 waveform
            HDR_SDI_SIGNALING,                      // HDR 之 SDI signaling
            HDR_10_PLUS,                            // HDR 之 HDR10+
            HDR_SIMULATION,                         // HDR 之 simulation
            AUDIO_PASSTHROUGH,
            TIMELINE,
            /// <summary>
            /// CURIO is 54, and IsEnable returns false for this value whatever featureFlags holds.
            /// </summary>
            CURIO,
            LANGUAGE_DETECTION,
            MEDIA_MATCH,                            // MEDIA MATCH 功能
            OPEN_QC_REPORT,
            DOCUMENT_VIEWER,
            // Features named by the player's panels, settings and annotation kinds. A name for a
            // feature above is that member's alias (products and groups name the features above,
            // groups by number), and the name after an alias keeps its number by hand.
            AIPowered_Detect_Original_Language_of_Subtitles_Caption = LANGUAGE_DETECTION,
            /// <summary>
            /// 60 is set by hand, so 59 has no name and the following members count on from here:
            /// ANNOTATION_AGENT_PREMIER_COMMENTS is 61 and AUDIO is 88.
            /// </summary>
            ANNOTATION_AFD = 60,
            ANNOTATION_AGENT_PREMIER_COMMENTS,
            ANNOTATION_AUDIO_DESCRIPTION,
            ANNOTATION_CAPTION,
            ANNOTATION_CAPTION_DIFFERENCE,
            ANNOTATION_CAPTION_LINK,
            ANNOTATION_CHAPTER_MGR,
            ANNOTATION_CURIO_QQ,
            ANNOTATION_HAMMER,
            ANNOTATION_IN_OUT_POINT,
            ANNOTATION_LEXIA,
            ANNOTATION_LINE_UP_MARKERS,
            ANNOTATION_PHOTOSENSITIVITY,
            ANNOTATION_SPLIT_CAPTION_CHUNK,
            ANNOTATION_SULLY,
            ANNOTATION_TELETEXT,
            ANNOTATION_TRANSCRIBING,
            ANNOTATION_TRANSLATING_TO,
            ANNOTATION_UK_HD_FORMAT_AFD,
            ASSET_METADATA_VALIDATION_CC_EIA,
            ASSET_METADATA_VALIDATION_CLASSIFICATION,
            ASSET_METADATA_VALIDATION_FILENAME,
            ASSET_METADATA_VALIDATION_ID3,
            ASSET_METADATA_VALIDATION_RATING,
            ASSET_METADATA_VALIDATION_REGION,
            ASSET_METADATA_VALIDATION_SDP,
            ASSET_METADATA_VALIDATION_TELETEXT,
            ASSET_METADATA_VALIDATION_TERRITORY,
            AUDIO,
            Additional_HightlightMonitoring = HDR_SIMULATION,
            AssetMetadata = ASSETMETADATA_DISPLAY,
            AssetMetadataValidations = ASSETMETADATA_TEMPLATE_VALIDATION,
            AudioMeter = AUDIO_METER,
            AudioMixer = AUDIO_MIXER,
            AudioPhaseMeter = AUDIO_PHASE_METER,
            AudioRouting = AUDIO_ROUTING,
            AudioWaveforms = AUDIO_WAVEFORM,
            /// <summary>
            /// Without 97, this member would take AudioWaveforms' value plus one, which is 4, and
            /// would become the same value as AUDIO_ROUTING.
            /// </summary>
            Audio_Loudness_Measurement = 97,
            Audio_Mixer = AUDIO_MIXER,
            Audio_Track_LoudnessMeasurement = 99,
            AutomaticValidationOfVideoMetadata,
            COMMENTS_AND_ANNOTATIONS,
            COMPOS,
            /// <summary>
            /// Curio is 103 and eCurio below is 154. Neither equals CURIO (54), so IsEnable's
            /// special case does not cover them.
            /// </summary>
            Curio,
            CurioSearch,
            /// <summary>
            /// DOLBYVISION is not an alias: it follows CurioSearch (104) and is 105.
            /// DOLBY_VISION_METADATA_FILE and DolbyVision below do equal DOLBY_VISION (46).
            /// </summary>
            DOLBYVISION,
            DOLBY_VISION_METADATA_FILE = DOLBY_VISION,
            DolbyVision = DOLBY_VISION,
            DorsaDexFarm = 108,
            EnableMarkers,
            F1601_SubtitlePreProcessing = PREPROCESSED_CAPTIONS,
            FilecomparableMode = MEDIA_MATCH,
            HDR_DolbyVisionCoreControl = DOLBY_VISION,
            HDR_HDRControlAndSimulation = HDR_SIMULATION,
            IAPlus_26to03to08_NameDropperV2 = 114,
            InstantMessaging,
            LanguageDetection = LANGUAGE_DETECTION,
            Language_Detection = LANGUAGE_DETECTION,
            LiveSubtitleViewer = LIVE_CAPTIONS,
            LoudnessMonitor = LOUDNESS_MONITOR,
            MXF_DUMP = 120,
            Metadata_Timeline = TIMELINE,
            MultiViewerLicense = 122,
            Multi_View_Panel,
            NameDropper = NAME_DROPPER,
            OFFLINE_POSTING = 125,
            PRH_EIA_708_TO_CEA_608_COMPLIANCE_AUDITOR,
            Playlist = PLAYLIST,
            SCC = 128,
            SCRIPT_PYTHON,
            SHARING_YOUTUBE,
            Spectrascope = SPECTRASCOPE,
            StatusPanel = STATUS_PANEL,
            Subtitle = CAPTIONS_VIEWER,
            SubtitleEditors = CAPTIONS_VIEWER,
            SubtitleViewers = CAPTIONS_VIEWER,
            TRANSCODE_VIDEO_EXPORT = 136,
            TachyonWormhole = TACHYON_WORMHOLE,
            TextLanguageDetection = LANGUAGE_DETECTION,
            Timeline = TIMELINE,
            VIDEO_OUTPUT_WEBPLAYER = 140,
            VIDEO_SOURCE_CAPTURING_IPSTREAM,
            Vectorscope = VECTORSCOPE,
            Waveform = VIDEO_WAVEFORM,
            _42to01to38_BITSDisableLoudnessCalculation = 144,
            annotations = ANNOTATIONS,
            audioRouting_AudioMixer_Tools_And_Dashboard = AUDIO_ROUTING,
            audio_detected_language_32458 = LANGUAGE_DETECTION,
            barcodeAndAssetMetadata = ASSETMETADATA_DISPLAY,
            comparison_Main_Player = MEDIA_MATCH,
            eAnnotations = ANNOTATIONS,
            eAudioMixer = AUDIO_MIXER,
            eAudioRouting = AUDIO_ROUTING,
            eAudioWaveform = AUDIO_WAVEFORM,
            eCurio = 154,
            eLevelMetersViewer = AUDIO_METER,
            eLoudnessMonitor = LOUDNESS_MONITOR,
            eMetadataView = ASSETMETADATA_DISPLAY,
            eNameDropper = NAME_DROPPER,
            ePhaseMeter = AUDIO_PHASE_METER,
            ePlaylist = PLAYLIST,
            ePluginComparison = MEDIA_MATCH,
            eSpectrascope = SPECTRASCOPE,
            eStatusPanel = STATUS_PANEL,
            eTerminalSubtitleViewer = CAPTIONS_VIEWER,
            eTimelineAnalysis = TIMELINE,
            eVectorscope = VECTORSCOPE,
            eWaveform = VIDEO_WAVEFORM,
            loudnessMonitor = LOUDNESS_MONITOR,
            loudness_measurement_31987 = 169,
            nameDropperMain_And_Secondary_Player = NAME_DROPPER,
            phaseMeter = AUDIO_PHASE_METER,
            playlist_ExplorerPlayer_PlayerPro = PLAYLIST,
            share_maint_5551_subtitle_language_detection = LANGUAGE_DETECTION,
            spectra = SPECTRASCOPE,
            v_fields_mixed_video = 175,
            vectorscope = VECTORSCOPE,
            vuMeter_PPM_And_MonoPpm = AUDIO_METER,
            waveformMonitor = VIDEO_WAVEFORM,
        }

        /// <summary>
        /// Only VAMP gets a disable list in SetProductFeatures. IRIS, the value the constructor
        /// uses, leaves every feature on.
        /// </summary>
        public enum Product
        {
            IRIS,
            VAMP
        }

        public const string LicenseFeatureFlag_ActiveDriectory = "AD";

        List<Feature> _featureFlags;
        /// <summary>
        /// This is the live set IsEnable reads. The setter compares with object.Equals, which for
        /// List&lt;Feature&gt; is reference equality: assigning the same list object does nothing,
        /// while any other list, even one with equal contents, replaces it and raises
        /// PropertyChanged. Changes made in place through SetFeaturesEnable bypass this setter.
        /// </summary>
        public List<Feature> featureFlags
        {
            get
            {
                return _featureFlags;
            }
            set
            {
                if (object.Equals(_featureFlags, value))
                {
                    return;
                }
                _featureFlags = value;
                OnPropertyChanged("featureFlags");
            }
        }

        List<Feature> _featureFlagsForCurrentProduct;
        /// <summary>
        /// Baseline saved by SaveProductFeatures and copied back by RollbackToProductFeatures and
        /// SetGroupFeatures. It is null until SaveProductFeatures first runs, and until then those
        /// two methods throw ArgumentNullException from the List copy constructor.
        /// </summary>
        public List<Feature> featureFlagsForCurrentProduct
        {
            get
            {
                return _featureFlagsForCurrentProduct;
            }
            set
            {
                if (object.Equals(_featureFlagsForCurrentProduct, value))
                {
                    return;
                }
                _featureFlagsForCurrentProduct = value;
                OnPropertyChanged("featureFlagsForCurrentProduct");
            }
        }

        /// <summary>
        /// The eleven features a group can switch off. SetGroupFeatures removes any of these that a
        /// group omits and never touches features outside this list. It is a public mutable field,
        /// so callers can change which features groups control.
        /// </summary>
        public List<Feature> featureFlagsUsedInGroup = new List<Feature>
        {
            FeaturesMgr.Feature.AUDIO_METER,
            FeaturesMgr.Feature.AUDIO_PHASE_METER,
            FeaturesMgr.Feature.AUDIO_WAVEFORM,
            FeaturesMgr.Feature.AUDIO_ROUTING,
            FeaturesMgr.Feature.VECTORSCOPE,
            FeaturesMgr.Feature.VIDEO_WAVEFORM,
            FeaturesMgr.Feature.SPECTRASCOPE,
            FeaturesMgr.Feature.CAPTIONS_VIEWER,
            FeaturesMgr.Feature.ASSETMETADATA_DISPLAY,
            FeaturesMgr.Feature.LOUDNESS_MONITOR,
            FeaturesMgr.Feature.AUDIO_MIXER
        };
        /// <summary>
        /// featureFlags must be a list before SetProductFeatures runs, because SetFeaturesEnable
        /// calls Contains and RemoveAll on it. After the call every Feature value is enabled, since
        /// Product.IRIS brings no disable list, but the saved baseline is still null.
        /// </summary>
        public FeaturesMgr()
        {
            // 新版 QC Start 後只屬於選擇的產品功能
            featureFlags = new List<Feature>();
            SetProductFeatures(Product.IRIS);
        }

        /// <summary>
        /// Each disable overload forwards to SetFeaturesEnable with disable set to true, so
        /// enabling and disabling share one loop and one PropertyChanged.
        /// </summary>
        public void SetFeaturesDisable(Feature feature)
        {
            SetFeaturesDisable(new Feature[] { feature });
        }
        public void SetFeaturesDisable(IEnumerable<Feature> features)
        {
            SetFeaturesEnable(features, true);
        }

        public void SetFeaturesEnable(Feature feature, bool disable = false)
        {
            SetFeaturesEnable(new Feature[] { feature }, disable);
        }
        /// <summary>
        /// Edits featureFlags in place. Enabling appends only values not already present, and
        /// disabling removes every copy of a value. Aliases act on their shared number, so
        /// disabling AudioMeter removes AUDIO_METER.
        /// </summary>
        public void SetFeaturesEnable(IEnumerable<Feature> features, bool disable = false)
        {
            // A null sequence returns early without raising PropertyChanged, while an empty one
            // still raises it.
            if(features == null)
            {
                return;
            }
            foreach(var feature in features)
            {
                if(disable)
                {
                    featureFlags.RemoveAll(ff => ff == feature); // 有可能有一堆相同 feature
                }
                else
                {
                    // Through this path, the Contains check keeps each value at most once;
                    // duplicates can only arrive through a list assigned to featureFlags.
                    if (!featureFlags.Contains(feature))
                    {
                        featureFlags.Add(feature);
                    }
                }
            }

            // Raised by hand because the list was changed in place and the property setter never
            // ran. It fires once per call, whether or not anything changed.
            OnPropertyChanged("featureFlags");
        }

        public void SaveProductFeatures()
        {
            // A copy, so later enable, disable or group changes to featureFlags leave the baseline
            // as it was.
            featureFlagsForCurrentProduct = new List<Feature>(featureFlags);
        }

        public void RollbackToProductFeatures()
        {
            // Assigns a new copy, so edits to the restored list do not reach the baseline, and the
            // setter raises PropertyChanged.
            featureFlags = new List<Feature>(featureFlagsForCurrentProduct);
        }

        /// <summary>
        /// Maps the Product to a disable list and applies it. Every value is re-enabled first, so
        /// features turned off earlier come back unless this list disables them again.
        /// </summary>
        public void SetProductFeatures(Product product)
        {
            List<Feature> features = null;
            // VAMP turns off 22 features, among them IMF, DCP, SDI and HDR, while AUDIO_METER,
            // AUDIO_WAVEFORM and AUDIO_ROUTING stay on.
            if (product == Product.VAMP)
            {
                features = new List<Feature>
                {
                    Feature.AUDIO_PHASE_METER,
                    Feature.VECTORSCOPE,
                    Feature.VIDEO_WAVEFORM,
                    Feature.SPECTRASCOPE,
                    Feature.CAPTIONS_VIEWER,
                    Feature.ASSETMETADATA_DISPLAY,
                    Feature.ASSETMETADATA_TEMPLATE_VALIDATION,
                    Feature.PLAYLIST,
                    Feature.PREPROCESSED_CAPTIONS,
                    Feature.FRAME_SEQUENCE,
                    Feature.TEST_PATTERN,
                    Feature.ENCRYPTED_TEST_PATTERN,
                    Feature.IMF,
                    Feature.DCP,
                    Feature.ENCRYPTED_DCP,
                    Feature.METAFARM_SEARCH,
                    Feature.TACHYON_WORMHOLE,
                    Feature.RS422,
                    Feature.SDI,
                    Feature.HDR,
                    Feature.CHECK_FOR_UPDATE,
                    Feature.PROJECT_ANNOTATIONS,
                };
            }

            // For IRIS, features is still null here, which the next method treats as nothing to
            // disable.
            SetProductFeaturesByDisableFeatures(features);
        }

        /// <summary>
        /// Turns on every Feature value, then removes the given ones. For example, passing {IMF,
        /// DCP} leaves every value except 18 and 19 in featureFlags.
        /// </summary>
        public void SetProductFeaturesByDisableFeatures(IEnumerable<Feature> disableFeatures)
        {
            // Each value is enabled through its own call, so PropertyChanged fires once for every
            // entry GetValues returns. The Contains check keeps a number shared by several names
            // from being added twice.
            foreach (var feature in Enum.GetValues(typeof(FeaturesMgr.Feature)))
            {
                SetFeaturesEnable((Feature)feature);
            }

            // A null or empty list skips the disable pass and its extra PropertyChanged. The
            // sequence is enumerated twice, once by Count and once while disabling.
            if (disableFeatures != null && disableFeatures.Count()>0)
            {
                SetFeaturesDisable(disableFeatures);
            }
        }

        /// <summary>
        /// Starts from the saved product baseline rather than the live list, so group settings
        /// never re-enable a feature the product turned off, and one group's choices do not stack
        /// on another's. For example, with features {AUDIO_METER, VECTORSCOPE}, the other nine
        /// group-controlled features are removed from the copy and everything else in the baseline
        /// stays.
        /// </summary>
        public void SetGroupFeatures(List<Feature> features)
        {
            // Requires SaveProductFeatures to have run; with a null baseline, this copy throws.
            List<Feature> newFeatureFlags = new List<Feature>(featureFlagsForCurrentProduct);
            // Except yields the group-controlled features the caller did not list. Features passed
            // that are outside featureFlagsUsedInGroup have no effect, and a null features
            // argument makes Except throw ArgumentNullException.
            var removeFeatures = featureFlagsUsedInGroup.Except(features);
            foreach (var feature in removeFeatures)
            {
                // List.Remove drops only the first occurrence of a value.
                newFeatureFlags.Remove(feature);
            }

            // This is a new list object, so the setter stores it and raises PropertyChanged.
            featureFlags = newFeatureFlags;
        }

        /// <summary>
        /// A linear Contains on the live list.
        /// </summary>
        public bool IsEnable(Feature feature)
        {
            // The check is by value, so only 54 is caught; the later Curio and eCurio members are
            // looked up normally.
            if (feature == FeaturesMgr.Feature.CURIO)     //   Curio is for admin use, ignore here.
            {
                return false;
            }
            return featureFlags.Contains(feature);
        }
    }

    // 要注意列舉後面數字影響到 ProductManager 和 AIS 中的licensCode
    public enum LicenseFlag
    {
        /// <summary>
        /// Members count up from PLAY = 0 to IRIS_CLOUD = 40, so UHD4K is 3 and HDR is 28.
        /// Inserting one above shifts every later unnumbered flag.
        /// </summary>
        PLAY,
        SAVEUNCOMPRESSED,
        ENCRYPTEDPATTERNS,
        UHD4K,
        DCP,
        ENCRYPTEDDCP,
        SDI,
        FRAMESEQUENCES,
        RS422,
        WAVEFORM,
        VECTORSCOPE,
        SCALING,
        AUDIOWAVEFORM,
        AUDIOPHASE,
        CAPTIONVIEWER,
        AUDIOMETER,
        AUDIOROUTER,
        LOUDNESSMETER,
        WRITEAS02,
        WRITEAS07,
        WRITEAS11UKDPP,
        IMF,
        PLAYLIST,
        ASSETMETADATA,
        ANNOTATIONS,
        QUAMERO,
        WOHLERTACHYONWORMHOLE,
        SPECTRASCOPE,
        HDR,
        OBRERO,
        BATON,
        /// <summary>
        /// FeatureInfo links a license flag to a Feature and to a short string. Only the flags from
        /// NAMEDROPPER to HDR_SIMULATION carry it, and the aliases DolbyE and DOLBYVISION repeat
        /// it, since an alias's value may print as either name.
        /// </summary>
        [FeatureInfo(FeaturesMgr.Feature.NAME_DROPPER, "NDP")]
        NAMEDROPPER,
        [FeatureInfo(FeaturesMgr.Feature.DOLBY_E, "DOLBY_E")]
        DOLBY_E,
        [FeatureInfo(FeaturesMgr.Feature.DOLBY_ATMOS, "DOLBY_ATMOS")]
        DOLBY_ATMOS,
        [FeatureInfo(FeaturesMgr.Feature.DOLBY_VISION, "DOLBY_VISION")]
        DOLBY_VISION,
        [FeatureInfo(FeaturesMgr.Feature.HDR_HISTOGRAM, "HDR_HIS")]
        HDR_HISTOGRAM,
        [FeatureInfo(FeaturesMgr.Feature.HDR_WAVEFORMS, "HDR_WFS")]
        HDR_WAVEFORMS,
        [FeatureInfo(FeaturesMgr.Feature.HDR_SDI_SIGNALING, "HDR_SDI")]
        HDR_SDI_SIGNALING,
        [FeatureInfo(FeaturesMgr.Feature.HDR_10_PLUS, "HDR_10_PLUS")]
        HDR_10_PLUS,
        [FeatureInfo(FeaturesMgr.Feature.HDR_SIMULATION, "HDR_SIM")]
        HDR_SIMULATION,
        /// <summary>
        /// IRIS_CLOUD is 40. The Anywhere editions in Products are the only entries whose flags
        /// include it.
        /// </summary>
        IRIS_CLOUD,
        /// <summary>
        /// Pinned to 42, which leaves 41 without a name; MEDIA_MATCH then follows at 43.
        /// </summary>
        LANGUAGE_DETECTION = 42,
        MEDIA_MATCH,
        /// <summary>
        /// AURORA, QSCAN and TELESTREAM_CLOUD are numbered by hand and listed out of numeric order.
        /// Each needs its explicit number, because an unnumbered member takes the previous member's
        /// value plus one.
        /// </summary>
        AURORA = 61,       /*IRIS 4K +WRITE(AURORA) */
        QSCAN = 62,        /*IRIS PLAY+TELESTREAM CLOUD*/
        /// <summary>
        /// Without = 60, this would be QSCAN plus one, which is 63, the value AFD takes below.
        /// </summary>
        TELESTREAM_CLOUD = 60,
        // Numbered on from 63 so that none reuses 60, 61 or 62. A name for a feature above is
        // that member's alias (as BasicFunction is PLAY's), and the name after an alias keeps its
        // number by hand. Those above 63 have no bit in the player's 64-bit options.
        AFD = 63,
        /// <summary>
        /// AGENT_PREMIER_COMMENTS is 64. The six aliases after it share earlier numbers, and AUDIO
        /// jumps to 71, so 65 to 70 have no name.
        /// </summary>
        AGENT_PREMIER_COMMENTS,
        ANNOTATION_IMPORT_AURORA = AURORA,
        ANNOTATION_IMPORT_BATON = BATON,
        ANNOTATION_IMPORT_OBRERO_PULSAR = OBRERO,
        ANNOTATION_IMPORT_QSCAN = QSCAN,
        ANNOTATION_IMPORT_QUAMERO = QUAMERO,
        ANNOTATION_IMPORT_TELECLOUD = TELESTREAM_CLOUD,
        AUDIO = 71,
        AUDIO_DESCRIPTION,
        AUDIO_LOUDNESS = LOUDNESSMETER,
        AllowToExport = 74,
        AudioAnalysis,
        Audio_And_Analaysis_Tools,
        Audio_Metering_Tools = AUDIOMETER,
        Audio_Streaming = 78,
        // The bit the player reports for a valid licence is PLAY's (every product holds PLAY).
        BasicFunction = PLAY,
        /// <summary>
        /// Numbered 80 because BasicFunction before it is PLAY's 0; unnumbered, it would be 1, the
        /// same as SAVEUNCOMPRESSED.
        /// </summary>
        BlueFish = 80,
        CAPTIONS,
        CAPTION_DIFFERENCE,
        CHAPTER_POINT,
        COMMENTANNO_CHK_LOCAL_ACCESS,
        COMMENTANNO_CHK_SERVER_ACCESS,
        CPL_KDM_CHK = ENCRYPTEDDCP,
        CURIO_QQ = 87,
        Conformance_Tools,
        DCP_OPEN_ASSETS = DCP,
        [FeatureInfo(FeaturesMgr.Feature.DOLBY_VISION, "DOLBY_VISION")]
        DOLBYVISION = DOLBY_VISION,
        DolbyAtmos_Master = 91,
        [FeatureInfo(FeaturesMgr.Feature.DOLBY_E, "DOLBY_E")]
        DolbyE = DOLBY_E,
        File_Analysis = 93,
        File_Comparison_Tool,
        HAMMER,
        IMF_OPEN_PACKAGE = IMF,
        IN_OUT_POINTS = 97,
        KonaDecode,
        LEXIA,
        LINE_UP_MARKERS,
        Loudness_Monitor = LOUDNESSMETER,
        /// <summary>
        /// Starts at 102 after the Loudness_Monitor alias (17); LINE_UP_MARKERS is 100, so 101 has
        /// no name.
        /// </summary>
        MDI___Integrated_Circulation_All__NO_TOOLS_____Use_MDI_Equpt_ = 102,
        MDI___Integrated_Circulation_Player__Annotations_,
        MDI___Status_View_Report_ONLY,
        MNStandard,
        MXF_DUMP,
        Main_10_profile,
        NOT_VERIFY_CC_EIA,
        NOT_VERIFY_CLASSIFICATION,
        NOT_VERIFY_FILENAME,
        NOT_VERIFY_ID3,
        NOT_VERIFY_RATING,
        NOT_VERIFY_REGION,
        NOT_VERIFY_SDP,
        NOT_VERIFY_TELETEXT,
        NOT_VERIFY_TERRITORY,
        OpenImageSequence,
        PHOTOSENSITIVITY,
        PYTHON,
        RealtimePlayback,
        SPLIT_CAPTION_CHUNK,
        SULLY,
        SafeGuard,
        Standard_Audio_Waveform = AUDIOWAVEFORM,
        TELESTREAM = TELESTREAM_CLOUD,
        /// <summary>
        /// Set to 126 because the member before it aliases TELESTREAM_CLOUD; unnumbered, it would
        /// be 61, the same as AURORA.
        /// </summary>
        TELETEXT = 126,
        THIRD_PARTY_LICENSE_ENCODER,
        THIRD_PARTY_LICENSE_TRANSCRIBE,
        THIRD_PARTY_LICENSE_TRANSLATE,
        UK_HIGH_DEF_AFD,
        VENERAPULSAR = OBRERO,
        VIEW_AUDIO_PARADE_METER = AUDIOMETER,
        VIEW_AUDIO_PHASE_METER = AUDIOPHASE,
        VIEW_AUDIO_SPECTROSCOPE = SPECTRASCOPE,
        VIEW_AUDIO_WAVEFORM = AUDIOWAVEFORM,
        VIEW_VIDEO_VECTORSCOPE = VECTORSCOPE,
        VIEW_VIDEO_WAVEFORM = WAVEFORM,
        Video_And_Ancillary_Data_Tools = 138,
        Video_And_File_Information___Aspect_Ratio___MediaInfo___MetadataToolkit___Object_Storage___Segment_Within_File_and_Bulk_Reconwrap,
        WohlerTwr_SDI_12G8K,
        eAnnotations_Creation = ANNOTATIONS,
        eAudioRouting = AUDIOROUTER,
        eAudioWaveform = AUDIOWAVEFORM,
        eLevelMetersViewer = AUDIOMETER,
        eLoudnessMonitor = LOUDNESSMETER,
        eMetadataView = ASSETMETADATA,
        ePhaseMeter = AUDIOPHASE,
        ePlaylist = PLAYLIST,
        /// <summary>
        /// 149 is a value of its own, not LicenseFlag.MEDIA_MATCH (43), whereas
        /// Feature.ePluginComparison aliases Feature.MEDIA_MATCH.
        /// </summary>
        ePluginComparison = 149,
        eSpectrascope = SPECTRASCOPE,
        eTerminalSubtitleViewer = CAPTIONVIEWER,
        eVectorscope = VECTORSCOPE,
        eWaveform = WAVEFORM,
    }
}
