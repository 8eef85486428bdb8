/*
 * Holds nested settings objects of the partial AppSettings class: a list of phase-meter channel
 * pairs, safe-area percentages for the overlay, and a large group of loudness-monitor options.
 * Every property follows one pattern: the setter compares the new value with its backing field and
 * calls OnPropertyChanged only on a real change, so assigning the same value again stays silent.
 * The DefaultValue and Range attributes only declare values, and no setter here clamps or rejects
 * input. Stored data is repaired by the two SelfDataCorrection methods, which change only the
 * cases they test and return true when they changed anything. The static helpers at the end take a
 * channel layout and custom measurement configs and return the measurement types and config uuids
 * that the layout permits.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using IXVELIO.Object;
using System.Windows.Media;
using System.ComponentModel;
using CommonControls.Code.MainPlayer.WebSocket.Options;
using System.Configuration;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.Data;
using System.ComponentModel.DataAnnotations;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    using valuetype = Object;

    public partial class AppSettings : ApplicationSettingsBase
    {
        public partial class AudioPhaseMeter : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Auto has the value 0, so a Size that was never assigned reads as Auto. Each
            /// Description string gives its member a display text.
            /// </summary>
            public enum Size
            {
                [Description("Auto")]
                Auto = 0,
                [Description("Small")]
                Small = 1,
                [Description("Medium")]
                Medium = 2,
                [Description("Large")]
                Large = 3,
            };

            /// <summary>
            /// Builds the default list only when profiles is null or empty, so a non-empty list is
            /// kept as it is. A second call to Init does nothing.
            /// </summary>
            public void Init()
            {
                if(!profiles.IsNullOrEmpty())
                    return;

                // Each pair is an odd channel and the next even one, and together they cover
                // channels 1 to 16: index 0 gets 1 and 2, index 7 gets 15 and 16. The initializers
                // assign through the setters. Each value differs from the field's starting 0, so
                // each assignment raises a notification.
                profiles = new ObservableCollection<PhaseProfile>()
                {
                    new PhaseProfile() { channelNo_1 = 1, channelNo_2 = 2},
                    new PhaseProfile() { channelNo_1 = 3, channelNo_2 = 4},
                    new PhaseProfile() { channelNo_1 = 5, channelNo_2 = 6},
                    new PhaseProfile() { channelNo_1 = 7, channelNo_2 = 8},
                    new PhaseProfile() { channelNo_1 = 9, channelNo_2 = 10},
                    new PhaseProfile() { channelNo_1 = 11, channelNo_2 = 12},
                    new PhaseProfile() { channelNo_1 = 13, channelNo_2 = 14},
                    new PhaseProfile() { channelNo_1 = 15, channelNo_2 = 16},
                };

                // Colors are assigned by position. AUDIOPHASE_PREDEFINED_COLORS must supply an
                // entry for each index from 0 to 7, or the lookup fails. For example, the profile
                // at index 3 (channels 7 and 8) takes the color at index 3.
                profiles.ForEachWithIndex((p, p_idx) =>
                {
                    p.color = AUDIOPHASE_PREDEFINED_COLORS[p_idx];
                    return true;
                });
            }

            /// <summary>
            /// One channel pair shown by the phase meter, with an on/off flag and a color. Both
            /// channel numbers are declared as 1 to 1024, but the setters accept any int. Only
            /// SelfDataCorrection pulls a value back, and only when it is too high.
            /// </summary>
            public class PhaseProfile : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// A new instance starts with the field at 0. DefaultValue(1) does not set the
                /// field itself, so channelNo_1 holds 0 unless the declared default is applied.
                /// </summary>
                [DefaultValue(1)]
                [Range(1, 1024, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int channelNo_1
                {
                    get => _channelNo_1;
                    set
                    {
                        if(_channelNo_1 != value)
                        {
                            _channelNo_1 = value;
                            OnPropertyChanged();
                        }
                    }
                }
                private int _channelNo_1;

                [DefaultValue(2)]
                [Range(1, 1024, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int channelNo_2
                {
                    get => _channelNo_2;
                    set
                    {
                        if (_channelNo_2 != value)
                        {
                            _channelNo_2 = value;
                            OnPropertyChanged();
                        }
                    }
                }
                private int _channelNo_2;

                [DefaultValue(true)]
                public bool enabled
                {
                    get => _enabled;
                    set
                    {
                        if (_enabled != value)
                        {
                            _enabled = value;
                            OnPropertyChanged();
                        }
                    }
                }
                private bool _enabled;

                /// <summary>
                /// Color has no declared default, so a new profile holds the all-zero Color until
                /// Init or a caller sets one. Color.Equals compares the channel values, so
                /// assigning an identical color raises nothing.
                /// </summary>
                public Color color
                {
                    get => _color;
                    set
                    {
                        if (!_color.Equals(value))
                        {
                            _color = value;
                            OnPropertyChanged();
                        }
                    }
                }
                private Color _color;

                /// <summary>
                /// Lowers each channel number to maxChannelNo and returns true if either one was
                /// lowered. With maxChannelNo 8, a pair of 9 and 10 becomes 8 and 8 and the call
                /// returns true. A pair of 3 and 4 is left alone and the call returns false. Values
                /// below 1 are not checked. Changes go through the setters, so listeners are told
                /// about them.
                /// </summary>
                public bool SelfDataCorrection(int maxChannelNo)
                {
                    bool isCorrected = false;

                    if (channelNo_1 > maxChannelNo)
                    {
                        channelNo_1 = maxChannelNo;
                        isCorrected = true;
                    }

                    if (channelNo_2 > maxChannelNo)
                    {
                        channelNo_2 = maxChannelNo;
                        isCorrected = true;
                    }

                    return isCorrected;
                }
            }
        }


        /// <summary>
        /// Safe-area marker sizes for the overlay, one horizontal and one vertical. Each is
        /// declared as 50 to 100 with 90 as the default, and neither setter enforces that range.
        /// </summary>
        [OptionInIrisAnywhereParentClass]
        public class PC_OverlaySettings : ObjectWithApplyDefaultValue
        {
            [DefaultValue(90)]
            [Range(50, 100, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [OptionInIrisAnywhere]
            public int safeAreaMarkerPercentage
            {
                get => _safeAreaMarkerPercentage;
                set
                {
                    if (_safeAreaMarkerPercentage != value)
                    {
                        _safeAreaMarkerPercentage = value;
                        OnPropertyChanged();
                    }
                }
            }
            private int _safeAreaMarkerPercentage;

            [Range(50, 100, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [DefaultValue(90)]
            [OptionInIrisAnywhere]
            public int safeAreaMarkerPercentageVertical
            {
                get => _safeAreaMarkerPercentageVertical;
                set
                {
                    if (_safeAreaMarkerPercentageVertical != value)
                    {
                        _safeAreaMarkerPercentageVertical = value;
                        OnPropertyChanged();
                    }
                }
            }
            private int _safeAreaMarkerPercentageVertical;
        }


        [OptionInIrisAnywhereParentClass]
        public partial class LoudnessMonitor : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// The setter uses the static object.Equals, which returns true for the same reference.
            /// Assigning the current collection again is therefore silent, and items added or
            /// removed inside it never reach this setter.
            /// </summary>
            public ExObservableCollection<SeriesConfig> seriesConfigs
            {
                get => _seriesConfigs;
                set
                {
                    if (!Equals(_seriesConfigs, value))
                    {
                        _seriesConfigs = value;
                        OnPropertyChanged();
                    }
                }
            }
            private ExObservableCollection<SeriesConfig> _seriesConfigs;
            
            /// <summary>
            /// The comparison uses double inequality. NaN never equals itself, so assigning NaN
            /// raises a notification every time, even when the field already holds NaN.
            /// </summary>
            [OptionInIrisAnywhere]
            [DefaultValue(30)]
            [Range(1, 60, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public double totalDisplayPeriod
            {
                get => _totalDisplayPeriod;
                set
                {
                    if (_totalDisplayPeriod != value)
                    {
                        _totalDisplayPeriod = value;
                        OnPropertyChanged();
                    }
                }
            }
            private double _totalDisplayPeriod;

            /// <summary>
            /// The declared ranges do not overlap: the minimum lies in -120 to -1 and the maximum
            /// in 0 to 120. Within them the minimum is always below the maximum. The defaults of
            /// -70 and 20 give a span of 90.
            /// </summary>
            [Range(-120, -1, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [DefaultValue(-70)]
            [OptionInIrisAnywhere]
            public double loudnessMinimum
            {
                get => _loudnessMinimum;
                set
                {
                    if (_loudnessMinimum != value)
                    {
                        _loudnessMinimum = value;
                        OnPropertyChanged();
                    }
                }
            }
            private double _loudnessMinimum;

            [DefaultValue(20)]
            [Range(0, 120, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [OptionInIrisAnywhere]
            public double loudnessMaximum
            {
                get => _loudnessMaximum;
                set
                {
                    if (_loudnessMaximum != value)
                    {
                        _loudnessMaximum = value;
                        OnPropertyChanged();
                    }
                }
            }
            private double _loudnessMaximum;
            
            /// <summary>
            /// An id of -1 selects the custom profile, as useCustomLoudnessProfile reports. That
            /// computed property has no setter, so it would never notify on its own, and this
            /// setter raises it before its own name. For example, changing the id from 3 to -1
            /// flips useCustomLoudnessProfile from false to true.
            /// </summary>
            [OptionInIrisAnywhere]
            public int loudnessProfileID
            {
                get => _loudnessProfileID;
                set
                {
                    if (_loudnessProfileID != value)
                    {
                        _loudnessProfileID = value;
                        OnPropertyChanged(nameof(useCustomLoudnessProfile));
                        OnPropertyChanged();
                    }
                }
            }
            private int _loudnessProfileID;

            public bool useCustomLoudnessProfile => loudnessProfileID == -1;

            [OptionInIrisAnywhere]
            public AXPlayerWrapper.LoudnessProfile.Parameters customLoudnessProfileParams
            {
                get => _customLoudnessProfileParams;
                set
                {
                    if (!Equals(_customLoudnessProfileParams, value))
                    {
                        _customLoudnessProfileParams = value;
                        OnPropertyChanged();
                    }
                }
            }
            private AXPlayerWrapper.LoudnessProfile.Parameters _customLoudnessProfileParams;

            /// <summary>
            /// SelfDataCorrection checks the channel layout one way for Standard and another way
            /// for the dialogue-intelligence value. For any other decoder type it skips the layout
            /// check.
            /// </summary>
            [DefaultValue(AXPlayerWrapper.LoudnessDecoderType.Standard)]
            [OptionInIrisAnywhere]
            public AXPlayerWrapper.LoudnessDecoderType loudnessDecoderType
            {
                get => _loudnessDecoderType; 
                set
                {
                    if (_loudnessDecoderType != value)
                    {
                        _loudnessDecoderType = value;
                        OnPropertyChanged();
                    }
                }
            }
            private AXPlayerWrapper.LoudnessDecoderType _loudnessDecoderType;

            /// <summary>
            /// SelfDataCorrection reads only the mode of this setting. When the setting is null,
            /// the mode check is skipped.
            /// </summary>
            [OptionInIrisAnywhere]
            public DolbyDialogueIntelligenceSetting dolbyDialogueIntelligenceSetting
            {
                get => _dolbyDialogueIntelligenceSetting;
                set
                {
                    if (!Equals(_dolbyDialogueIntelligenceSetting, value))
                    {
                        _dolbyDialogueIntelligenceSetting = value;
                        OnPropertyChanged();
                    }
                }
            }
            private DolbyDialogueIntelligenceSetting _dolbyDialogueIntelligenceSetting;

            /// <summary>
            /// Repairs a channel layout that does not fit the chosen decoder and removes null
            /// channel mappings, returning true if it repaired anything. Only the layout is reset.
            /// The stored profile id and the mode stay as they were, even after a reset.
            /// </summary>
            public bool SelfDataCorrection()
            {
                bool isCorrected = false;


                // Standard decoder: the layout's enum member must carry the standard-profile
                // attribute, and any id other than -1 must be among the attribute's types. For
                // example, if the attribute lists types with int values 1 and 2 and
                // loudnessProfileID is 5, the layout becomes ChannelLayout_5_1. With an id of -1,
                // only the presence of the attribute is checked.
                if(loudnessDecoderType == AXPlayerWrapper.LoudnessDecoderType.Standard)
                {
                    bool is_modified = false;

                    var attributes = LoudnessChannelLayout.GetAttribute<LoudnessChannelLayoutLoudnessStandardProfileAttributes>();
                    if(attributes != null)
                    {
                        if (loudnessProfileID != -1)
                        {
                            // Types are compared by their int value, because the profile id is
                            // stored as an int.
                            if (!attributes.types.Any(t => (int)t == loudnessProfileID))
                            {
                                is_modified = true;
                            }
                        }
                    }
                    else
                    {
                        is_modified = true;
                    }

                    if(is_modified)
                    {
                        LoudnessChannelLayout = LoudnessChannelLayouts.ChannelLayout_5_1;
                        isCorrected = true;
                    }
                }
                else if (loudnessDecoderType == AXPlayerWrapper.LoudnessDecoderType.DolbyDialogueIntelligence)
                {
                    // Dialogue-intelligence decoder: the layout must carry the mode attribute.
                    // When a setting exists, its mode must be among the listed modes, or the
                    // layout falls back to ChannelLayout_7_1. A null setting together with a
                    // present attribute leaves the layout unchanged.
                    bool is_modified = false; 

                    var attributes = LoudnessChannelLayout.GetAttribute<LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes>();
                    if(attributes != null)
                    {
                        if (dolbyDialogueIntelligenceSetting != null)
                        {
                            if (!attributes.modes.Contains(dolbyDialogueIntelligenceSetting.mode))
                            {
                                is_modified = true;
                            }
                        }
                    }
                    else
                    {
                        is_modified = true;
                    }

                    if(is_modified)
                    {
                        LoudnessChannelLayout = LoudnessChannelLayouts.ChannelLayout_7_1;
                        isCorrected = true;
                    }
                }


                // Null entries are removed in place. RemoveAll returns how many it removed, so any
                // removal marks the data as corrected. The list instance stays the same, so the
                // property setter is not called and raises no notification.
                if(LoudnessChannelMappingsInput != null)
                {
                    if(LoudnessChannelMappingsInput.RemoveAll(m=>m == null) > 0)
                    {
                        isCorrected = true;
                    }
                }

                if (LoudnessChannelMappingsOutput != null)
                {
                    if (LoudnessChannelMappingsOutput.RemoveAll(m => m == null) > 0)
                    {
                        isCorrected = true;
                    }
                }


                return isCorrected;
            }

            /// <summary>
            /// The number of decimals used when showing loudness values, declared as 0 to 10 with 1
            /// as the default.
            /// </summary>
            [OptionInIrisAnywhere]
            [Range(0, 10, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [DefaultValue(1)]
            public int displayValueDecimalPlaceCount
            {
                get => _displayValueDecimalPlaceCount;
                set
                {
                    if (_displayValueDecimalPlaceCount != value)
                    {
                        _displayValueDecimalPlaceCount = value;
                        OnPropertyChanged();
                    }
                }
            }
            private int _displayValueDecimalPlaceCount;

            

            [DefaultValue(AXPlayerController.AudioSource.Default)]
            [OptionInIrisAnywhere]
            public AXPlayerController.AudioSource audioSource
            {
                get => _audioSource;
                set
                {
                    if(_audioSource != value)
                    {
                        _audioSource = value;
                        OnPropertyChanged();
                    }
                }
            }
            private AXPlayerController.AudioSource _audioSource;



            /// <summary>
            /// This setter passes the property name explicitly instead of using the parameterless
            /// call found in the others. SelfDataCorrection writes the layout through this setter,
            /// so its resets notify listeners.
            /// </summary>
            [DefaultValue(LoudnessChannelLayouts.ChannelLayout_5_1)]
            [OptionInIrisAnywhere]
            public LoudnessChannelLayouts LoudnessChannelLayout
            {
                get => _LoudnessChannelLayout;
                set
                {
                    if (_LoudnessChannelLayout != value)
                    {
                        _LoudnessChannelLayout = value;
                        OnPropertyChanged(nameof(LoudnessChannelLayout));
                    }
                }
            }
            private LoudnessChannelLayouts _LoudnessChannelLayout;


            /// <summary>
            /// The input and output mappings are plain List&lt;T&gt;, which does not override
            /// Equals. Only assigning a different list instance raises a notification.
            /// SelfDataCorrection removes null entries from both lists.
            /// </summary>
            [OptionInIrisAnywhere]
            public List<LoudnessChannelMapping> LoudnessChannelMappingsInput
            {
                get => _LoudnessChannelMappingsInput;
                set
                {
                    if(!Equals(_LoudnessChannelMappingsInput, value))
                    {
                        _LoudnessChannelMappingsInput = value;
                        OnPropertyChanged();
                    }
                }
            }
            private List<LoudnessChannelMapping> _LoudnessChannelMappingsInput;


            [OptionInIrisAnywhere]
            public List<LoudnessChannelMapping> LoudnessChannelMappingsOutput
            {
                get => _LoudnessChannelMappingsOutput;
                set
                {
                    if (!Equals(_LoudnessChannelMappingsOutput, value))
                    {
                        _LoudnessChannelMappingsOutput = value;
                        OnPropertyChanged();
                    }
                }
            }
            private List<LoudnessChannelMapping> _LoudnessChannelMappingsOutput;


            /// <summary>
            /// GetAllowedLoudnessMeasurementTypesForTargetChannelLayout takes a collection of this
            /// type. It returns the uuid of each entry whose algorithm yields a measurement type
            /// that the layout allows.
            /// </summary>
            [OptionInIrisAnywhere]
            public ExObservableCollection<LoudnessMeasurementConfig> CustomLoudnessMeasurementConfigs
            {
                get => _CustomLoudnessMeasurementConfigs;
                set
                {
                    if(!Equals(_CustomLoudnessMeasurementConfigs, value))
                    {
                        _CustomLoudnessMeasurementConfigs = value;
                        OnPropertyChanged();
                    }
                }
            }
            private ExObservableCollection<LoudnessMeasurementConfig> _CustomLoudnessMeasurementConfigs;


            [OptionInIrisAnywhere]
            public List<LoudnessMeasurementConfigTypeForTargetChannelLayout> LoudnessMeasurementConfigTypeForTargetChannelLayouts
            {
                get => _LoudnessMeasurementConfigTypeForTargetChannelLayouts;
                set
                {
                    if (!Equals(_LoudnessMeasurementConfigTypeForTargetChannelLayouts, value))
                    {
                        _LoudnessMeasurementConfigTypeForTargetChannelLayouts = value;
                        OnPropertyChanged();
                    }
                }
            }
            private List<LoudnessMeasurementConfigTypeForTargetChannelLayout> _LoudnessMeasurementConfigTypeForTargetChannelLayouts;


            /// <summary>
            /// The cast to string picks one constructor of DefaultValueAttribute. A bare null would
            /// match several overloads and would not compile. The declared default is null.
            /// </summary>
            [DefaultValue((string)null)]
            [OptionInIrisAnywhere]
            public ExObservableCollection<OutputLoudnessMeasurementConfig> OutputLoudnessMeasurementConfigs
            {
                get => _OutputLoudnessMeasurementConfigs;
                set
                {
                    if (!Equals(_OutputLoudnessMeasurementConfigs, value))
                    {
                        _OutputLoudnessMeasurementConfigs = value;
                        OnPropertyChanged();
                    }
                }
            }
            private ExObservableCollection<OutputLoudnessMeasurementConfig> _OutputLoudnessMeasurementConfigs;


            /// <summary>
            /// Declared as 0 to 16 with 0 as the default. Unlike the other ranges here, this one
            /// has no custom error message.
            /// </summary>
            [DefaultValue(0)]
            [Range(0, 16)]
            [OptionInIrisAnywhere]
            public int OutputLoudnessMeasurementConfigs_ChannelNoOffset
            {
                get =>  _OutputLoudnessMeasurementConfigs_ChannelNoOffset;
                set
                {
                    if(_OutputLoudnessMeasurementConfigs_ChannelNoOffset != value)
                    {
                        _OutputLoudnessMeasurementConfigs_ChannelNoOffset = value;
                        OnPropertyChanged();
                    }
                }
            }
            private int _OutputLoudnessMeasurementConfigs_ChannelNoOffset;


            [DefaultValue(true)]
            [OptionInIrisAnywhere]
            public bool EnableOutputLoudnessMeasurement_FromCustomConfigs
            {
                get => _EnableOutputLoudnessMeasurement_FromCustomConfigs;
                set
                {
                    if (_EnableOutputLoudnessMeasurement_FromCustomConfigs != value)
                    {
                        _EnableOutputLoudnessMeasurement_FromCustomConfigs = value;
                        OnPropertyChanged();
                    }
                }
            }
            private bool _EnableOutputLoudnessMeasurement_FromCustomConfigs;



            /// <summary>
            /// The input configs use the same element type, OutputLoudnessMeasurementConfig, as the
            /// output list.
            /// </summary>
            [DefaultValue((string)null)]
            [OptionInIrisAnywhere]
            public ExObservableCollection<OutputLoudnessMeasurementConfig> InputLoudnessMeasurementConfigs
            {
                get => _InputLoudnessMeasurementConfigs;
                set
                {
                    if(!Equals(_InputLoudnessMeasurementConfigs, value))
                    {
                        _InputLoudnessMeasurementConfigs = value;
                        OnPropertyChanged();
                    }
                }
            }
            private ExObservableCollection<OutputLoudnessMeasurementConfig> _InputLoudnessMeasurementConfigs;


            [DefaultValue(true)]
            [OptionInIrisAnywhere]
            public bool EnableInputLoudnessMeasurement_FromCustomConfigs
            {
                get => _EnableInputLoudnessMeasurement_FromCustomConfigs;
                set
                {
                    if (_EnableInputLoudnessMeasurement_FromCustomConfigs != value)
                    {
                        _EnableInputLoudnessMeasurement_FromCustomConfigs = value;
                        OnPropertyChanged();
                    }
                }
            }
            private bool _EnableInputLoudnessMeasurement_FromCustomConfigs;



            /// <summary>
            /// Input measurement has two separate switches, one for custom configs and one for
            /// input tracks, and both default to true.
            /// </summary>
            [OptionInIrisAnywhere]
            [DefaultValue(true)]
            public bool EnableInputLoudnessMeasurement_FromInputTracks
            {
                get => _EnableInputLoudnessMeasurement_FromInputTracks;
                set
                {
                    if (_EnableInputLoudnessMeasurement_FromInputTracks != value)
                    {
                        _EnableInputLoudnessMeasurement_FromInputTracks = value;
                        OnPropertyChanged();
                    }
                }
            }
            private bool _EnableInputLoudnessMeasurement_FromInputTracks;


            [OptionInIrisAnywhere]
            [DefaultValue(false)]
            public bool enableAssetAudioTrackLoudnessMeasurement
            {
                get => _enableAssetAudioTrackLoudnessMeasurement;
                set
                {
                    if (_enableAssetAudioTrackLoudnessMeasurement != value)
                    {
                        _enableAssetAudioTrackLoudnessMeasurement = value;
                        OnPropertyChanged();
                    }
                }
            }
            private bool _enableAssetAudioTrackLoudnessMeasurement;




            /// <summary>
            /// Maps the three listed dialogue-intelligence modes to fixed measurement-type strings.
            /// For example, LEQA gives "DDI_WITH_LEQA". Any other mode returns null, and the caller
            /// below then counts the config as not matched.
            /// </summary>
            public static string GetLoudnessMeasurementType_FromDolbyDialogueIntelligenceMode(AXPlayerWrapper.DolbyDialogueIntelligenceLoudnessMode mode)
            {
                string measurementType = null;

                if (mode == AXPlayerWrapper.DolbyDialogueIntelligenceLoudnessMode.BS1770_1)
                {
                    measurementType = "DDI_WITH_BS1770_1";
                }
                else if (mode == AXPlayerWrapper.DolbyDialogueIntelligenceLoudnessMode.BS1770_2)
                {
                    measurementType = "DDI_WITH_BS1770_2";
                }
                else if (mode == AXPlayerWrapper.DolbyDialogueIntelligenceLoudnessMode.LEQA)
                {
                    measurementType = "DDI_WITH_LEQA";
                }

                return measurementType;
            }


            /// <summary>
            /// Finds the measurement types that a channel layout permits, then collects the uuids
            /// of custom configs whose algorithm produces one of those types.
            /// </summary>
            public static AllowedLoudnessMeasurementTypes GetAllowedLoudnessMeasurementTypesForTargetChannelLayout(List<string> possibleLoudnessMeasurementTypes,
                                                                                                                    LoudnessChannelLayouts channelLayout,
                                                                                                                    ExObservableCollection<LoudnessMeasurementConfig> customConfigs)
            {
                // If the layout has no support-types attribute, AllowedTypes in the result is the
                // caller's own list instance, not a copy, so a change to either list shows in
                // both. If the attribute is present, its types replace the possible list entirely
                // and are not intersected with it.
                var allowedLoudnessMeasurementTypes = possibleLoudnessMeasurementTypes;
                var attribute = channelLayout.GetAttribute<LoudnessChannelLayoutSupportTypesAttributes>();
                if(attribute != null)
                {
                    allowedLoudnessMeasurementTypes = attribute.types.ToList();
                }

                var allowedCustomTypes = new List<string>() { };
                // Configs with a null Algorithm are skipped. For example, if the allowed list
                // holds "DDI_WITH_LEQA", a non-Standard config whose mode is LEQA matches and its
                // uuid is added. A Standard config matches only if its reference measurement type
                // is in the list.
                if (!customConfigs.IsNullOrEmpty())
                {
                    foreach(var config in customConfigs)
                    {
                        if(config.Algorithm != null)
                        {
                            bool isMatched = false;
                            if(config.Algorithm.loudnessDecoderType == AXPlayerWrapper.LoudnessDecoderType.Standard)
                            {
                                // If customLoudnessProfileParams is null, the value looked up is
                                // null. The config then matches only if the allowed list itself
                                // contains a null entry.
                                if (allowedLoudnessMeasurementTypes.Contains(config.Algorithm.customLoudnessProfileParams?.referenceLoudnessMeasurementType))
                                    isMatched = true;
                            }
                            else
                            {
                                // The mode is passed as a non-nullable enum below, so this test is
                                // true whenever the setting object exists. Its only effect is to
                                // guard against a null setting.
                                if (config.Algorithm.dolbyDialogueIntelligenceSetting?.mode != null)
                                {
                                    var measurementType = GetLoudnessMeasurementType_FromDolbyDialogueIntelligenceMode(config.Algorithm.dolbyDialogueIntelligenceSetting.mode);
                                    if (measurementType != null)
                                    {
                                        if (allowedLoudnessMeasurementTypes.Contains(measurementType))
                                            isMatched = true;
                                    }
                                }
                            }

                            if(isMatched)
                            {
                                allowedCustomTypes.Add(config.uuid);
                            }
                        }
                    }
                }

                // AllowedCustomTypes holds config uuids, not measurement-type strings. When
                // nothing matched, it is an empty list rather than null.
                return new AllowedLoudnessMeasurementTypes() {AllowedTypes = allowedLoudnessMeasurementTypes, AllowedCustomTypes = allowedCustomTypes };
            }
        }
    }
}
