/*
 * Holds a snapshot of the player's environment as one tree of setting groups that can be turned
 * into JSON text and back. Each top-level property holds a group object, and most groups in turn
 * hold application-settings or state-settings objects from the ApplicationSettings code. Every
 * setter in the classes derived from ObjectWithApplyDefaultValue skips an equal value and
 * otherwise stores it and raises a change notification under the property's name. Serialize and
 * Deserialize share one static serializer-settings instance, and Clone chains them to produce a
 * copy rebuilt from text. The IrisAnywhereSettingData branch at the end uses plain auto-properties
 * and raises no notifications.
 */
using System;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.Data
{
    public class EnvironmentData : IXVELIO.Object.ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// Built once, when the class is first used, and shared by Serialize and Deserialize, so
        /// text written by one is read back by the other under the same settings; changing it
        /// changes the round trip for every instance and every stored snapshot.
        /// </summary>
        private static Newtonsoft.Json.JsonSerializerSettings SerializeSetting = IXVELIO.Serialization.JsonNet.JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored(null);

        /// <summary>
        /// Each backing field below stays null until a caller or the deserializer assigns it, so
        /// code reading any group must expect null.
        /// </summary>
        private AudioMixerSetting audioMixer;
        /// <summary>
        /// Setter pattern used by every notifying property in this file: object.Equals returns true
        /// for two nulls or the same reference and otherwise defers to the value's own Equals, so
        /// reassigning the same instance raises nothing. The string passed to OnPropertyChanged is
        /// typed by hand and must match the property name; a rename that misses it would report the
        /// old name.
        /// </summary>
        public AudioMixerSetting AudioMixer { get { return this.audioMixer; } set { if (object.Equals(this.audioMixer, value) == true) return; this.audioMixer = value; this.OnPropertyChanged("AudioMixer"); } }
        private LoudnessMonitorSetting loudnessMonitor;
        public LoudnessMonitorSetting LoudnessMonitor { get { return this.loudnessMonitor; } set { if (object.Equals(this.loudnessMonitor, value) == true) return; this.loudnessMonitor = value; this.OnPropertyChanged("LoudnessMonitor"); } }
        private AudioMeterSetting audioMeter;
        public AudioMeterSetting AudioMeter { get { return this.audioMeter; } set { if (object.Equals(this.audioMeter, value) == true) return; this.audioMeter = value; this.OnPropertyChanged("AudioMeter"); } }
        private AudioRoutingSetting audioRouting;
        public AudioRoutingSetting AudioRouting { get { return this.audioRouting; } set { if (object.Equals(this.audioRouting, value) == true) return; this.audioRouting = value; this.OnPropertyChanged("AudioRouting"); } }
        private DockingLayoutSetting dockingLayout;
        public DockingLayoutSetting DockingLayout { get { return this.dockingLayout; } set { if (object.Equals(this.dockingLayout, value) == true) return; this.dockingLayout = value; this.OnPropertyChanged("DockingLayout"); } }
        private AudioPhaseMeterSetting audioPhaseMeter;
        public AudioPhaseMeterSetting AudioPhaseMeter { get { return this.audioPhaseMeter; } set { if (object.Equals(this.audioPhaseMeter, value) == true) return; this.audioPhaseMeter = value; this.OnPropertyChanged("AudioPhaseMeter"); } }
        private AudioWaveformsSetting audioWaveforms;
        public AudioWaveformsSetting AudioWaveforms { get { return this.audioWaveforms; } set { if (object.Equals(this.audioWaveforms, value) == true) return; this.audioWaveforms = value; this.OnPropertyChanged("AudioWaveforms"); } }
        private VectorscopeSetting vectorscope;
        public VectorscopeSetting Vectorscope { get { return this.vectorscope; } set { if (object.Equals(this.vectorscope, value) == true) return; this.vectorscope = value; this.OnPropertyChanged("Vectorscope"); } }
        private SpectrascopeSetting spectrascope;
        public SpectrascopeSetting Spectrascope { get { return this.spectrascope; } set { if (object.Equals(this.spectrascope, value) == true) return; this.spectrascope = value; this.OnPropertyChanged("Spectrascope"); } }
        private WaveformsSetting waveforms;
        public WaveformsSetting Waveforms { get { return this.waveforms; } set { if (object.Equals(this.waveforms, value) == true) return; this.waveforms = value; this.OnPropertyChanged("Waveforms"); } }
        private OverallSetting overall;
        public OverallSetting Overall { get { return this.overall; } set { if (object.Equals(this.overall, value) == true) return; this.overall = value; this.OnPropertyChanged("Overall"); } }
        private ShortcutKeyMappingSetting shortcutKeyMapping;
        public ShortcutKeyMappingSetting ShortcutKeyMapping { get { return this.shortcutKeyMapping; } set { if (object.Equals(this.shortcutKeyMapping, value) == true) return; this.shortcutKeyMapping = value; this.OnPropertyChanged("ShortcutKeyMapping"); } }
        private DCPManagerSetting dcpMgrSetting;
        /// <summary>
        /// Property and backing field are spelled differently; the notification and, under default
        /// naming, the JSON key both follow the property name, so renaming the property could leave
        /// previously saved text for this group unread.
        /// </summary>
        public DCPManagerSetting DCPMgrSetting { get { return this.dcpMgrSetting; } set { if (object.Equals(this.dcpMgrSetting, value) == true) return; this.dcpMgrSetting = value; this.OnPropertyChanged("DCPMgrSetting"); } }
        private PublicAppSettings publicAppSetting;
        public PublicAppSettings PublicAppSetting { get { return this.publicAppSetting; } set { if (object.Equals(this.publicAppSetting, value) == true) return; this.publicAppSetting = value; this.OnPropertyChanged("PublicAppSetting"); } }
        private IrisAnywhereSettingData irisAnywhereSetting;
        /// <summary>
        /// IrisAnywhereSettingData derives only from object and defines no Equals, so this check is
        /// by reference: assigning a new instance with identical content still raises a
        /// notification.
        /// </summary>
        public IrisAnywhereSettingData IrisAnywhereSetting { get { return this.irisAnywhereSetting; } set { if (object.Equals(this.irisAnywhereSetting, value) == true) return; this.irisAnywhereSetting = value; this.OnPropertyChanged("IrisAnywhereSetting"); } }

        /// <summary>
        /// Returns a new tree parsed from json, or null. Any exception during parsing is swallowed,
        /// so a caller gets the same null for malformed text as for the JSON literal null, and is
        /// given no reason for a failure.
        /// </summary>
        public static EnvironmentData Deserialize(string json)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<EnvironmentData>(json, SerializeSetting);
            }
            catch (Exception)
            { }

            // Reached only after an exception; callers must null-check the result before touching
            // any group.
            return null;
        }
        /// <summary>
        /// Writes the whole tree, nested group objects included, with the shared settings; unlike
        /// Deserialize, an exception raised here propagates to the caller.
        /// </summary>
        public string Serialize()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, SerializeSetting);
        }
        /// <summary>
        /// Deep copy by round trip: when a.Overall is set, a.Clone().Overall is a new object read
        /// back from text, so editing it leaves a.Overall untouched. Only what survives
        /// serialization is copied, and if parsing the text fails the result is null rather than an
        /// exception.
        /// </summary>
        public EnvironmentData Clone()
        {
            // Serialize runs first and is not guarded, so a failure while writing throws; only the
            // parsing half turns failure into null.
            return Deserialize(this.Serialize());
        }

        /// <summary>
        /// Pairs an AppSettings.AudioMixer object with a StateSettings.AudioMixer object; the two
        /// are independent, either may be null, and each notifies under its own lowercase property
        /// name.
        /// </summary>
        public class AudioMixerSetting : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Backing fields in the nested groups carry a Value suffix so they don't clash with
            /// the lowercase public property names.
            /// </summary>
            private Code.MainPlayer.ApplicationSettings.AppSettings.AudioMixer appSettingsValue;
            public Code.MainPlayer.ApplicationSettings.AppSettings.AudioMixer appSettings { get { return this.appSettingsValue; } set { if (object.Equals(this.appSettingsValue, value) == true) return; this.appSettingsValue = value; this.OnPropertyChanged("appSettings"); } }
            private Code.MainPlayer.ApplicationSettings.StateSettings.AudioMixer stateSettingsValue;
            public Code.MainPlayer.ApplicationSettings.StateSettings.AudioMixer stateSettings { get { return this.stateSettingsValue; } set { if (object.Equals(this.stateSettingsValue, value) == true) return; this.stateSettingsValue = value; this.OnPropertyChanged("stateSettings"); } }
        }

        /// <summary>
        /// Holds only the AppSettings object; unlike AudioMixerSetting it has no stateSettings
        /// member, so no StateSettings data is carried for this group.
        /// </summary>
        public class LoudnessMonitorSetting : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor appSettingsValue;
            public Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor appSettings { get { return this.appSettingsValue; } set { if (object.Equals(this.appSettingsValue, value) == true) return; this.appSettingsValue = value; this.OnPropertyChanged("appSettings"); } }
        }

        /// <summary>
        /// Same two-part shape as AudioMixerSetting, using the meter's AppSettings and
        /// StateSettings types.
        /// </summary>
        public class AudioMeterSetting : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private Code.MainPlayer.ApplicationSettings.AppSettings.AudioMeter appSettingsValue;
            public Code.MainPlayer.ApplicationSettings.AppSettings.AudioMeter appSettings { get { return this.appSettingsValue; } set { if (object.Equals(this.appSettingsValue, value) == true) return; this.appSettingsValue = value; this.OnPropertyChanged("appSettings"); } }
            private Code.MainPlayer.ApplicationSettings.StateSettings.AudioMeter stateSettingsValue;
            public Code.MainPlayer.ApplicationSettings.StateSettings.AudioMeter stateSettings { get { return this.stateSettingsValue; } set { if (object.Equals(this.stateSettingsValue, value) == true) return; this.stateSettingsValue = value; this.OnPropertyChanged("stateSettings"); } }
        }

        /// <summary>
        /// Unlike the other two-part groups, the state half here is
        /// AudioRoutingManager.AudioRoutingCurrentState rather than a StateSettings type, and it is
        /// declared before appSettings.
        /// </summary>
        public class AudioRoutingSetting : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private Code.MainPlayer.AudioRoutingManager.AudioRoutingManager.AudioRoutingCurrentState stateValue;
            public Code.MainPlayer.AudioRoutingManager.AudioRoutingManager.AudioRoutingCurrentState state { get { return this.stateValue; } set { if (object.Equals(this.stateValue, value) == true) return; this.stateValue = value; this.OnPropertyChanged("state"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.AudioRouting appSettingsValue;
            public Code.MainPlayer.ApplicationSettings.AppSettings.AudioRouting appSettings { get { return this.appSettingsValue; } set { if (object.Equals(this.appSettingsValue, value) == true) return; this.appSettingsValue = value; this.OnPropertyChanged("appSettings"); } }
        }

        /// <summary>
        /// This group and the next four each hold one AppSettings object and nothing else.
        /// </summary>
        public class AudioPhaseMeterSetting : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private Code.MainPlayer.ApplicationSettings.AppSettings.AudioPhaseMeter appSettingsValue;
            public Code.MainPlayer.ApplicationSettings.AppSettings.AudioPhaseMeter appSettings { get { return this.appSettingsValue; } set { if (object.Equals(this.appSettingsValue, value) == true) return; this.appSettingsValue = value; this.OnPropertyChanged("appSettings"); } }
        }

        public class AudioWaveformsSetting : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private Code.MainPlayer.ApplicationSettings.AppSettings.AudioWaveforms appSettingsValue;
            public Code.MainPlayer.ApplicationSettings.AppSettings.AudioWaveforms appSettings { get { return this.appSettingsValue; } set { if (object.Equals(this.appSettingsValue, value) == true) return; this.appSettingsValue = value; this.OnPropertyChanged("appSettings"); } }
        }

        public class VectorscopeSetting : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private Code.MainPlayer.ApplicationSettings.AppSettings.Vectorscope appSettingsValue;
            public Code.MainPlayer.ApplicationSettings.AppSettings.Vectorscope appSettings { get { return this.appSettingsValue; } set { if (object.Equals(this.appSettingsValue, value) == true) return; this.appSettingsValue = value; this.OnPropertyChanged("appSettings"); } }
        }

        public class SpectrascopeSetting : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private Code.MainPlayer.ApplicationSettings.AppSettings.Spectrascope appSettingsValue;
            public Code.MainPlayer.ApplicationSettings.AppSettings.Spectrascope appSettings { get { return this.appSettingsValue; } set { if (object.Equals(this.appSettingsValue, value) == true) return; this.appSettingsValue = value; this.OnPropertyChanged("appSettings"); } }
        }

        /// <summary>
        /// Distinct from AudioWaveformsSetting above: it holds AppSettings.Waveforms, a different
        /// type, under its own top-level property.
        /// </summary>
        public class WaveformsSetting : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private Code.MainPlayer.ApplicationSettings.AppSettings.Waveforms appSettingsValue;
            public Code.MainPlayer.ApplicationSettings.AppSettings.Waveforms appSettings { get { return this.appSettingsValue; } set { if (object.Equals(this.appSettingsValue, value) == true) return; this.appSettingsValue = value; this.OnPropertyChanged("appSettings"); } }
        }

        /// <summary>
        /// Holds one DCP_KDM_Setting from the DCP encryption code; this is the only group here
        /// whose content comes from outside the MainPlayer namespaces.
        /// </summary>
        public class DCPManagerSetting : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// The backing field name differs from the property name; the notification reports the
            /// property name, not the field.
            /// </summary>
            private Code.DCP.Encryption.DCPManagerData.DCP_KDM_Setting dcpKdmSetting;
            public Code.DCP.Encryption.DCPManagerData.DCP_KDM_Setting DCP_KDM_Setting { get { return this.dcpKdmSetting; } set { if (object.Equals(this.dcpKdmSetting, value) == true) return; this.dcpKdmSetting = value; this.OnPropertyChanged("DCP_KDM_Setting"); } }
        }

        /// <summary>
        /// Gathers many AppSettings sections in one group. Eleven of its twenty-one properties
        /// carry SettingAvailableInIrisAnywhere and the rest don't; a new section gets the mark
        /// only if it is added by hand.
        /// </summary>
        public class OverallSetting : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Property names here use an appSettings_ prefix plus the section name, and each
            /// notification passes that full prefixed name.
            /// </summary>
            private Code.MainPlayer.ApplicationSettings.AppSettings.General general;
            [SettingAvailableInIrisAnywhere]
            public Code.MainPlayer.ApplicationSettings.AppSettings.General appSettings_General { get { return this.general; } set { if (object.Equals(this.general, value) == true) return; this.general = value; this.OnPropertyChanged("appSettings_General"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.Playback playback;
            [SettingAvailableInIrisAnywhere]
            public Code.MainPlayer.ApplicationSettings.AppSettings.Playback appSettings_Playback { get { return this.playback; } set { if (object.Equals(this.playback, value) == true) return; this.playback = value; this.OnPropertyChanged("appSettings_Playback"); } }
            /// <summary>
            /// This property and the next two carry no SettingAvailableInIrisAnywhere mark, even
            /// though they sit between marked ones.
            /// </summary>
            private Code.MainPlayer.ApplicationSettings.AppSettings.PC_OverlaySettings pcOverlay;
            public Code.MainPlayer.ApplicationSettings.AppSettings.PC_OverlaySettings appSettings_PC_Overlay { get { return this.pcOverlay; } set { if (object.Equals(this.pcOverlay, value) == true) return; this.pcOverlay = value; this.OnPropertyChanged("appSettings_PC_Overlay"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.Overlays overlays;
            public Code.MainPlayer.ApplicationSettings.AppSettings.Overlays appSettings_Overlays { get { return this.overlays; } set { if (object.Equals(this.overlays, value) == true) return; this.overlays = value; this.OnPropertyChanged("appSettings_Overlays"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.Playlist playlist;
            public Code.MainPlayer.ApplicationSettings.AppSettings.Playlist appSettings_Playlist { get { return this.playlist; } set { if (object.Equals(this.playlist, value) == true) return; this.playlist = value; this.OnPropertyChanged("appSettings_Playlist"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.MXFSettings mxf;
            [SettingAvailableInIrisAnywhere]
            public Code.MainPlayer.ApplicationSettings.AppSettings.MXFSettings appSettings_MXF { get { return this.mxf; } set { if (object.Equals(this.mxf, value) == true) return; this.mxf = value; this.OnPropertyChanged("appSettings_MXF"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.HDR hdr;
            [SettingAvailableInIrisAnywhere]
            public Code.MainPlayer.ApplicationSettings.AppSettings.HDR appSettings_HDR { get { return this.hdr; } set { if (object.Equals(this.hdr, value) == true) return; this.hdr = value; this.OnPropertyChanged("appSettings_HDR"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.Dolby dolby;
            [SettingAvailableInIrisAnywhere]
            public Code.MainPlayer.ApplicationSettings.AppSettings.Dolby appSettings_Dolby { get { return this.dolby; } set { if (object.Equals(this.dolby, value) == true) return; this.dolby = value; this.OnPropertyChanged("appSettings_Dolby"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.DCP dcp;
            [SettingAvailableInIrisAnywhere]
            public Code.MainPlayer.ApplicationSettings.AppSettings.DCP appSettings_DCP { get { return this.dcp; } set { if (object.Equals(this.dcp, value) == true) return; this.dcp = value; this.OnPropertyChanged("appSettings_DCP"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.Performance performance;
            public Code.MainPlayer.ApplicationSettings.AppSettings.Performance appSettings_Performance { get { return this.performance; } set { if (object.Equals(this.performance, value) == true) return; this.performance = value; this.OnPropertyChanged("appSettings_Performance"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.SDI_output sdiOutput;
            public Code.MainPlayer.ApplicationSettings.AppSettings.SDI_output appSettings_SDI_Output { get { return this.sdiOutput; } set { if (object.Equals(this.sdiOutput, value) == true) return; this.sdiOutput = value; this.OnPropertyChanged("appSettings_SDI_Output"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.DVI_HDMI_fullscreen dviHdmiFullscreen;
            public Code.MainPlayer.ApplicationSettings.AppSettings.DVI_HDMI_fullscreen appSettings_DVI_HDMI_fullscreen { get { return this.dviHdmiFullscreen; } set { if (object.Equals(this.dviHdmiFullscreen, value) == true) return; this.dviHdmiFullscreen = value; this.OnPropertyChanged("appSettings_DVI_HDMI_fullscreen"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle subtitle;
            [SettingAvailableInIrisAnywhere]
            public Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle appSettings_Subtitle { get { return this.subtitle; } set { if (object.Equals(this.subtitle, value) == true) return; this.subtitle = value; this.OnPropertyChanged("appSettings_Subtitle"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.PackagesReader packagesReader;
            public Code.MainPlayer.ApplicationSettings.AppSettings.PackagesReader appSettings_PackagesReader { get { return this.packagesReader; } set { if (object.Equals(this.packagesReader, value) == true) return; this.packagesReader = value; this.OnPropertyChanged("appSettings_PackagesReader"); } }
            /// <summary>
            /// Typed as AppSettings.Annotations although the field and property say server; the
            /// value stored and written under appSettings_Server is an Annotations object.
            /// </summary>
            private Code.MainPlayer.ApplicationSettings.AppSettings.Annotations server;
            public Code.MainPlayer.ApplicationSettings.AppSettings.Annotations appSettings_Server { get { return this.server; } set { if (object.Equals(this.server, value) == true) return; this.server = value; this.OnPropertyChanged("appSettings_Server"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.TachyonWormhole tachyonWormhole;
            public Code.MainPlayer.ApplicationSettings.AppSettings.TachyonWormhole appSettings_TachyonWormhole { get { return this.tachyonWormhole; } set { if (object.Equals(this.tachyonWormhole, value) == true) return; this.tachyonWormhole = value; this.OnPropertyChanged("appSettings_TachyonWormhole"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.DocumentViewer documentViewer;
            public Code.MainPlayer.ApplicationSettings.AppSettings.DocumentViewer appSettings_DocumentViewer { get { return this.documentViewer; } set { if (object.Equals(this.documentViewer, value) == true) return; this.documentViewer = value; this.OnPropertyChanged("appSettings_DocumentViewer"); } }
            /// <summary>
            /// The last four properties in this group all carry SettingAvailableInIrisAnywhere.
            /// </summary>
            private Code.MainPlayer.ApplicationSettings.AppSettings.TimelineSettings timeline;
            [SettingAvailableInIrisAnywhere]
            public Code.MainPlayer.ApplicationSettings.AppSettings.TimelineSettings appSettings_Timeline { get { return this.timeline; } set { if (object.Equals(this.timeline, value) == true) return; this.timeline = value; this.OnPropertyChanged("appSettings_Timeline"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.LanguageDetection languageDetection;
            [SettingAvailableInIrisAnywhere]
            public Code.MainPlayer.ApplicationSettings.AppSettings.LanguageDetection appSettings_LanguageDetection { get { return this.languageDetection; } set { if (object.Equals(this.languageDetection, value) == true) return; this.languageDetection = value; this.OnPropertyChanged("appSettings_LanguageDetection"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.TextLanguageDetection textLanguageDetection;
            [SettingAvailableInIrisAnywhere]
            public Code.MainPlayer.ApplicationSettings.AppSettings.TextLanguageDetection appSettings_TextLanguageDetection { get { return this.textLanguageDetection; } set { if (object.Equals(this.textLanguageDetection, value) == true) return; this.textLanguageDetection = value; this.OnPropertyChanged("appSettings_TextLanguageDetection"); } }
            private Code.MainPlayer.ApplicationSettings.AppSettings.StreamsPlayback streamsPlayback;
            [SettingAvailableInIrisAnywhere]
            public Code.MainPlayer.ApplicationSettings.AppSettings.StreamsPlayback appSettings_StreamsPlayback { get { return this.streamsPlayback; } set { if (object.Equals(this.streamsPlayback, value) == true) return; this.streamsPlayback = value; this.OnPropertyChanged("appSettings_StreamsPlayback"); } }
        }

        /// <summary>
        /// Holds the docking layout as one XML string rather than an object graph, so it travels
        /// through JSON as plain text inside the snapshot.
        /// </summary>
        public class DockingLayoutSetting : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private string layoutXmlValue;
            /// <summary>
            /// Compares ordinally instead of with object.Equals: any character difference, even in
            /// letter case or whitespace, counts as a change and raises a notification, while two
            /// nulls count as equal.
            /// </summary>
            public string layoutXML { get { return this.layoutXmlValue; } set { if (string.Equals(this.layoutXmlValue, value, StringComparison.Ordinal)) return; this.layoutXmlValue = value; this.OnPropertyChanged("layoutXML"); } }
        }

        /// <summary>
        /// Holds the shortcut mapping data; the same data type also appears directly, without this
        /// wrapper, as IrisClientSetting.ShortcutKeysMappings.
        /// </summary>
        public class ShortcutKeyMappingSetting : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private Code.MainPlayer.ApplicationSettings.ShortcutKeyMappingSettingsData dataValue;
            public Code.MainPlayer.ApplicationSettings.ShortcutKeyMappingSettingsData data { get { return this.dataValue; } set { if (object.Equals(this.dataValue, value) == true) return; this.dataValue = value; this.OnPropertyChanged("data"); } }
        }

        /// <summary>
        /// Shares its name with PublicAppSettings under ApplicationSettings, whose
        /// SaveSettingsConfig type it holds; inside EnvironmentData the short name means this
        /// nested class, which is why the top-level PublicAppSetting property resolves here.
        /// </summary>
        public class PublicAppSettings : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private Code.MainPlayer.ApplicationSettings.PublicAppSettings.SaveSettingsConfig saveSettingsConfigValue;
            public Code.MainPlayer.ApplicationSettings.PublicAppSettings.SaveSettingsConfig saveSettingsConfig { get { return this.saveSettingsConfigValue; } set { if (object.Equals(this.saveSettingsConfigValue, value) == true) return; this.saveSettingsConfigValue = value; this.OnPropertyChanged("saveSettingsConfig"); } }
        }

        /// <summary>
        /// Unlike every other group in this file, neither this class nor its nested class derives
        /// from ObjectWithApplyDefaultValue; the auto-properties store values with no equality
        /// check and raise no notifications, so code listening for change events sees nothing when
        /// these members change.
        /// </summary>
        public class IrisAnywhereSettingData
        {
            public class IrisClientSetting
            {
                /// <summary>
                /// Reuses the notifying group classes from above, so the same AudioMixerSetting
                /// shape appears both here and at EnvironmentData.AudioMixer; the two properties
                /// are separate and this class does not keep them in sync.
                /// </summary>
                public CommonControls.Code.MainPlayer.EnvironmentManager.Data.EnvironmentData.AudioMixerSetting AudioMixer { get; set; }

                public CommonControls.Code.MainPlayer.EnvironmentManager.Data.EnvironmentData.AudioRoutingSetting AudioRouting { get; set; }

                /// <summary>
                /// Comes from the WebSocket package-reader data, not from
                /// AppSettings.PackagesReader used in OverallSetting.
                /// </summary>
                public Code.MainPlayer.WebSocket.PackageReader.Data.Settings PackageReader { get; set; }

                public Code.MainPlayer.ApplicationSettings.ShortcutKeyMappingSettingsData ShortcutKeysMappings { get; set; }
            }

            /// <summary>
            /// May be null, in which case none of the client settings exist; nothing here creates a
            /// default instance.
            /// </summary>
            public IrisClientSetting IrisClient { get; set; }

            /// <summary>
            /// Typed as object, so the declared type gives the serializer no shape to bind to; what
            /// it holds after Deserialize depends on the JSON and the shared settings, and callers
            /// must check its runtime type.
            /// </summary>
            public object WebClient { get; set; }
        }
    }
}
