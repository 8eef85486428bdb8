/*
 * Normalizes the loudness monitor settings after loading and links change notifications, so edits
 * inside nested collections and entries show up as property changes on the settings object itself.
 * PrepareValuesWhenLoad is the entry point. It makes sure the custom config collection exists and
 * clears each custom config's profile ID. It then builds exactly one type entry for each channel
 * layout enum value, sorted, and snaps each entry's measurement type to an allowed value. Finally
 * it subscribes the handlers and prepares the output and input collections. Collection handlers
 * re-raise the collection's property name and move item subscriptions onto newly added items. The
 * nested classes are plain notifying data holders and attributes used to annotate channel layouts.
 */
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using CommonControls.Code.MainPlayer.WebSocket.Options;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public partial class AppSettings
    {
        public partial class LoudnessMonitor : ObjectWithApplyDefaultValue
        {
            #region Prepare

            /// <summary>
            /// Must run after the settings are loaded, because it replaces null collections,
            /// rewrites stored values and attaches event handlers that plain deserialization does
            /// not attach.
            /// </summary>
            public void PrepareValuesWhenLoad()
            {
                ExObservableCollection<LoudnessMeasurementConfig> l_customLoudnessMeasurementConfigs = CustomLoudnessMeasurementConfigs;
                // A missing collection becomes an empty one, so later code and the handlers never
                // see null.
                if (l_customLoudnessMeasurementConfigs == null)
                    l_customLoudnessMeasurementConfigs = new ExObservableCollection<LoudnessMeasurementConfig>();
                else
                    foreach (var c in l_customLoudnessMeasurementConfigs)
                    {
                        // Every custom config that has an Algorithm gets loudnessProfileID set to
                        // -1; configs whose Algorithm is null are skipped.
                        if (c.Algorithm != null)
                            c.Algorithm.loudnessProfileID = -1;
                    }
                // Removing before adding keeps exactly one subscription, even when this method
                // runs again on the same collection instance.
                l_customLoudnessMeasurementConfigs.CollectionChanged -= CustomLoudnessMeasurementConfigs_CollectionChanged;
                l_customLoudnessMeasurementConfigs.CollectionChanged += CustomLoudnessMeasurementConfigs_CollectionChanged;
                // Assigned back so a newly created empty collection replaces the null property
                // value.
                CustomLoudnessMeasurementConfigs = l_customLoudnessMeasurementConfigs;

                // This list ends up holding exactly one entry per LoudnessChannelLayouts value, in
                // enum order, once the next steps have run.
                var l_lmTCLs = LoudnessMeasurementConfigTypeForTargetChannelLayouts;
                if (l_lmTCLs == null)
                    l_lmTCLs = new List<LoudnessMeasurementConfigTypeForTargetChannelLayout>();
                // Drops null entries and entries whose stored layout is not a defined enum member,
                // for example an integer read from the file that matches no enum value.
                l_lmTCLs.RemoveAll(l_tcl => l_tcl == null || !Enum.IsDefined(typeof(LoudnessChannelLayouts), l_tcl.TargetChannelLayout));

                foreach (LoudnessChannelLayouts lcl in Enum.GetValues(typeof(LoudnessChannelLayouts)))
                {
                    // Only missing layouts get a fresh entry; an entry already present for a
                    // layout is kept together with its stored type.
                    if (!l_lmTCLs.Any(l_tcl => l_tcl.TargetChannelLayout == lcl))
                        l_lmTCLs.Add(new LoudnessMeasurementConfigTypeForTargetChannelLayout() { TargetChannelLayout = lcl });
                }
                // Enum CompareTo compares the underlying values, so the entries follow the numeric
                // order of LoudnessChannelLayouts.
                l_lmTCLs.Sort((a, b) => a.TargetChannelLayout.CompareTo(b.TargetChannelLayout));

                List<string> allPredefinedType = LoudnessMeasurementTypes.GetAllTypes();
                foreach (var lmTCL in l_lmTCLs)
                {
                    string lmType = lmTCL.LoudnessMeasurementType;
                    if (lmType != null)
                    {
                        // Trimmed before matching, so stored whitespace such as "  abc " cannot
                        // prevent a match against "abc".
                        lmType = lmType.Trim();
                        lmTCL.LoudnessMeasurementType = lmType;
                    }
                    // The allowed set depends on the entry's layout and on the current custom
                    // configs, so this must run after CustomLoudnessMeasurementConfigs has been
                    // assigned above.
                    AllowedLoudnessMeasurementTypes allowedTypes = GetAllowedLoudnessMeasurementTypesForTargetChannelLayout(allPredefinedType, lmTCL.TargetChannelLayout, CustomLoudnessMeasurementConfigs);
                    // Predefined allowed types come first and custom types after them, and this
                    // order decides the fallback choice below.
                    var finalAllowedTypes = allowedTypes.AllowedTypes.Concat(allowedTypes.AllowedCustomTypes).ToList();

                    // The match ignores case, and the stored value is replaced by the list's own
                    // spelling: "abc" becomes "ABC" if the list holds "ABC". If nothing matches,
                    // the first allowed type is used, or null when the list is empty. A null
                    // stored type matches only a null list element.
                    string allowedType = finalAllowedTypes.FirstOrDefault(t => string.Equals(lmType, t, StringComparison.OrdinalIgnoreCase));
                    if (allowedType != null)
                        lmTCL.LoudnessMeasurementType = allowedType;
                    else
                        lmTCL.LoudnessMeasurementType = finalAllowedTypes.FirstOrDefault();
                }

                // Each notifying property value of every entry (as returned by
                // getAllPropertiesValue) is linked so that its changes are raised as a change of
                // LoudnessMeasurementConfigTypeForTargetChannelLayouts.
                foreach (var lmTCL in l_lmTCLs)
                    getAllPropertiesValue<ObjectWithNotifyChanges>(lmTCL).ForEach(p =>
                    {
                        p.PropertyChanged -= LoudnessMeasurementConfigTypeForTargetChannelLayout_PropertyChanged;
                        p.PropertyChanged += LoudnessMeasurementConfigTypeForTargetChannelLayout_PropertyChanged;
                    }
                    );

                // Written back only after filling, sorting and type correction, so the property
                // receives the finished list.
                LoudnessMeasurementConfigTypeForTargetChannelLayouts = l_lmTCLs;
                PrepareOutputLoudnessMeasurementConfigsValueChanged();
                PrepareInputLoudnessMeasurementConfigsValueChanged();
            }

            /// <summary>
            /// Ensures the output collection is non-null and has a single CollectionChanged
            /// subscription. It is also called from that same handler, where the remove-then-add
            /// pattern keeps the subscription count at one.
            /// </summary>
            public void PrepareOutputLoudnessMeasurementConfigsValueChanged()
            {
                ExObservableCollection<OutputLoudnessMeasurementConfig> l_configs = OutputLoudnessMeasurementConfigs;
                if (l_configs == null)
                    l_configs = new ExObservableCollection<OutputLoudnessMeasurementConfig>();
                l_configs.CollectionChanged -= OutputLoudnessMeasurementConfigs_CollectionChanged;
                l_configs.CollectionChanged += OutputLoudnessMeasurementConfigs_CollectionChanged;
                OutputLoudnessMeasurementConfigs = l_configs;
            }

            /// <summary>
            /// Same pattern as the output preparation, applied to the input collection, which holds
            /// the same OutputLoudnessMeasurementConfig type.
            /// </summary>
            public void PrepareInputLoudnessMeasurementConfigsValueChanged()
            {
                ExObservableCollection<OutputLoudnessMeasurementConfig> l_configs = InputLoudnessMeasurementConfigs;
                if (l_configs == null)
                    l_configs = new ExObservableCollection<OutputLoudnessMeasurementConfig>();
                l_configs.CollectionChanged -= InputLoudnessMeasurementConfigs_CollectionChanged;
                l_configs.CollectionChanged += InputLoudnessMeasurementConfigs_CollectionChanged;
                InputLoudnessMeasurementConfigs = l_configs;
            }

            /// <summary>
            /// Any add or remove in the custom collection is reported as a change of the whole
            /// CustomLoudnessMeasurementConfigs property.
            /// </summary>
            private void CustomLoudnessMeasurementConfigs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                OnPropertyChanged(nameof(CustomLoudnessMeasurementConfigs));

                // Removed items are unhooked so that later edits to them no longer raise
                // notifications on this object.
                if (e.OldItems != null)
                    foreach (LoudnessMeasurementConfig item in e.OldItems)
                        getAllPropertiesValue<ObjectWithNotifyChanges>(item).ForEach(p => p.PropertyChanged -= CustomLoudnessMeasurementConfig_PropertyChanged);
                if (e.NewItems != null)
                    foreach (LoudnessMeasurementConfig item in e.NewItems)
                        getAllPropertiesValue<ObjectWithNotifyChanges>(item).ForEach(p =>
                        {
                            // Removing before adding prevents a double subscription when an item
                            // is added again or was already hooked.
                            p.PropertyChanged -= CustomLoudnessMeasurementConfig_PropertyChanged;
                            p.PropertyChanged += CustomLoudnessMeasurementConfig_PropertyChanged;
                        }
                        );
            }

            /// <summary>
            /// A property change inside any hooked custom config is raised as a change of the
            /// collection property, because listeners watch only that one name.
            /// </summary>
            private void CustomLoudnessMeasurementConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                OnPropertyChanged(nameof(CustomLoudnessMeasurementConfigs));
            }

            private void OutputLoudnessMeasurementConfigs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                OnPropertyChanged(nameof(OutputLoudnessMeasurementConfigs));
                // Re-runs the preparation on the current collection; the property keeps its
                // handler and stays non-null.
                PrepareOutputLoudnessMeasurementConfigsValueChanged();
                // Subscriptions move the same way as for the custom collection: removed items are
                // detached and added items are attached exactly once.
                if (e.OldItems != null)
                    foreach (OutputLoudnessMeasurementConfig item in e.OldItems)
                        getAllPropertiesValue<ObjectWithNotifyChanges>(item).ForEach(p => p.PropertyChanged -= OutputLoudnessMeasurementConfig_PropertyChanged);
                if (e.NewItems != null)
                    foreach (OutputLoudnessMeasurementConfig item in e.NewItems)
                        getAllPropertiesValue<ObjectWithNotifyChanges>(item).ForEach(p =>
                        {
                            p.PropertyChanged -= OutputLoudnessMeasurementConfig_PropertyChanged;
                            p.PropertyChanged += OutputLoudnessMeasurementConfig_PropertyChanged;
                        }
                        );
            }

            /// <summary>
            /// Edits inside one output config are raised as a change of the
            /// OutputLoudnessMeasurementConfigs property.
            /// </summary>
            private void OutputLoudnessMeasurementConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                OnPropertyChanged(nameof(OutputLoudnessMeasurementConfigs));
            }

            /// <summary>
            /// Mirrors the output handler, but raises and re-prepares
            /// InputLoudnessMeasurementConfigs.
            /// </summary>
            private void InputLoudnessMeasurementConfigs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                OnPropertyChanged(nameof(InputLoudnessMeasurementConfigs));
                PrepareInputLoudnessMeasurementConfigsValueChanged();
                if (e.OldItems != null)
                    foreach (OutputLoudnessMeasurementConfig item in e.OldItems)
                        getAllPropertiesValue<ObjectWithNotifyChanges>(item).ForEach(p => p.PropertyChanged -= InputLoudnessMeasurementConfig_PropertyChanged);
                if (e.NewItems != null)
                    foreach (OutputLoudnessMeasurementConfig item in e.NewItems)
                        getAllPropertiesValue<ObjectWithNotifyChanges>(item).ForEach(p =>
                        {
                            p.PropertyChanged -= InputLoudnessMeasurementConfig_PropertyChanged;
                            p.PropertyChanged += InputLoudnessMeasurementConfig_PropertyChanged;
                        }
                        );
            }

            /// <summary>
            /// Edits inside one input config are raised under the input collection's property name.
            /// </summary>
            private void InputLoudnessMeasurementConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                OnPropertyChanged(nameof(InputLoudnessMeasurementConfigs));
            }

            /// <summary>
            /// Raised for edits inside any layout type entry hooked in PrepareValuesWhenLoad.
            /// </summary>
            private void LoudnessMeasurementConfigTypeForTargetChannelLayout_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                OnPropertyChanged(nameof(LoudnessMeasurementConfigTypeForTargetChannelLayouts));
            }

            /// <summary>
            /// Makes no changes to the settings.
            /// </summary>
            public void PrepareValuesWhenSave()
            {
            }

            #endregion Prepare

            #region Constructor

            /// <summary>
            /// Creates the nested profile parameters and dialogue intelligence objects up front, so
            /// they are non-null even before any load or preparation runs.
            /// </summary>
            public LoudnessMonitor()
            {
                customLoudnessProfileParams = new LoudnessProfile.Parameters();
                dolbyDialogueIntelligenceSetting = new DolbyDialogueIntelligenceSetting();
            }

            #endregion Constructor

            #region Class Define

            /// <summary>
            /// Holds a field name and a selection flag. Both setters return early when the value is
            /// unchanged (strings are compared ordinally and case-sensitively), so notifications
            /// fire only on real changes.
            /// </summary>
            public class SeriesConfig : ObjectWithApplyDefaultValue
            {
                #region Variable

                string _fieldName;
                bool _isSelected;

                #endregion Variable

                #region Property

                public string FieldName
                {
                    get
                    {
                        return _fieldName;
                    }
                    set
                    {
                        if (string.Equals(_fieldName, value, StringComparison.Ordinal))
                            return;
                        _fieldName = value;
                        OnPropertyChanged(nameof(FieldName));
                    }
                }

                /// <summary>
                /// The attribute declares true, but the backing field starts as false, so true
                /// applies only where defaults are taken from the attribute.
                /// </summary>
                [DefaultValue(true)]
                public bool IsSelected
                {
                    get
                    {
                        return _isSelected;
                    }
                    set
                    {
                        if (_isSelected == value)
                            return;
                        _isSelected = value;
                        OnPropertyChanged(nameof(IsSelected));
                    }
                }

                #endregion Property
            }

            /// <summary>
            /// Settings for dialogue intelligence loudness: the mode, a speech detection threshold
            /// and two true-peak flags. Each setter raises a change only when the value differs.
            /// </summary>
            public class DolbyDialogueIntelligenceSetting : ObjectWithApplyDefaultValue
            {
                #region Variable

                DolbyDialogueIntelligenceLoudnessMode _mode;
                int _speechDetectionThreshold;
                bool _useTruePeakDCBlock;
                bool _useTruePeakEmphasis;

                #endregion Variable

                #region Property

                [DefaultValue(DolbyDialogueIntelligenceLoudnessMode.BS1770_1)]
                public DolbyDialogueIntelligenceLoudnessMode mode
                {
                    get
                    {
                        return _mode;
                    }
                    set
                    {
                        if (_mode == value)
                            return;
                        _mode = value;
                        OnPropertyChanged(nameof(mode));
                    }
                }

                /// <summary>
                /// The 0–100 range is only an annotation; the setter stores any int, so
                /// out-of-range values are caught only by validation that reads this attribute.
                /// </summary>
                [Range(0, 100, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(20)]
                public int speechDetectionThreshold
                {
                    get
                    {
                        return _speechDetectionThreshold;
                    }
                    set
                    {
                        if (_speechDetectionThreshold == value)
                            return;
                        _speechDetectionThreshold = value;
                        OnPropertyChanged(nameof(speechDetectionThreshold));
                    }
                }

                [DefaultValue(false)]
                public bool useTruePeakDCBlock
                {
                    get
                    {
                        return _useTruePeakDCBlock;
                    }
                    set
                    {
                        if (_useTruePeakDCBlock == value)
                            return;
                        _useTruePeakDCBlock = value;
                        OnPropertyChanged(nameof(useTruePeakDCBlock));
                    }
                }

                [DefaultValue(false)]
                public bool useTruePeakEmphasis
                {
                    get
                    {
                        return _useTruePeakEmphasis;
                    }
                    set
                    {
                        if (_useTruePeakEmphasis == value)
                            return;
                        _useTruePeakEmphasis = value;
                        OnPropertyChanged(nameof(useTruePeakEmphasis));
                    }
                }

                #endregion Property

                #region Method

                /// <summary>
                /// Copies the threshold and both true-peak flags but leaves mode unchanged; a null
                /// source changes nothing. Each copy goes through a setter, so only values that
                /// actually differ raise notifications.
                /// </summary>
                public void CopyValues(DolbyDialogueIntelligenceSetting setting)
                {
                    if (setting == null)
                        return;
                    this.speechDetectionThreshold = setting.speechDetectionThreshold;
                    this.useTruePeakDCBlock = setting.useTruePeakDCBlock;
                    this.useTruePeakEmphasis = setting.useTruePeakEmphasis;
                }

                #endregion Method
            }

            /// <summary>
            /// Attribute that carries a list of channel names given as params arguments; the array
            /// is stored as passed.
            /// </summary>
            public class LoudnessChannelLayoutAttributes : Attribute
            {
                public LoudnessChannelName[] channelLayout;

                public LoudnessChannelLayoutAttributes(params LoudnessChannelName[] channelLayout)
                {
                    this.channelLayout = channelLayout;
                }
            }

            /// <summary>
            /// Attribute that carries the decoder types listed for a channel layout.
            /// </summary>
            public class LoudnessChannelLayoutMeasurementTypeAttributes : Attribute
            {
                public LoudnessDecoderType[] types;

                public LoudnessChannelLayoutMeasurementTypeAttributes(params LoudnessDecoderType[] types)
                {
                    this.types = types;
                }
            }

            /// <summary>
            /// Attribute that carries predefined profile IDs from AudioLoudnessManager for a
            /// channel layout.
            /// </summary>
            public class LoudnessChannelLayoutLoudnessStandardProfileAttributes : Attribute
            {
                public AudioLoudnessManager.AudioLoudnessManager.PredefinedProfileID[] types;

                public LoudnessChannelLayoutLoudnessStandardProfileAttributes(params AudioLoudnessManager.AudioLoudnessManager.PredefinedProfileID[] types)
                {
                    this.types = types;
                }
            }

            /// <summary>
            /// Attribute that carries the dialogue intelligence modes listed for a channel layout.
            /// </summary>
            public class LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes : Attribute
            {
                public DolbyDialogueIntelligenceLoudnessMode[] modes;

                public LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes(params DolbyDialogueIntelligenceLoudnessMode[] modes)
                {
                    this.modes = modes;
                }
            }

            /// <summary>
            /// Attribute that carries measurement type names as strings for a channel layout.
            /// </summary>
            public class LoudnessChannelLayoutSupportTypesAttributes : Attribute
            {
                public string[] types;

                public LoudnessChannelLayoutSupportTypesAttributes(params string[] types)
                {
                    this.types = types;
                }
            }

            /// <summary>
            /// Adds a notifying enabled flag, with a declared default of true, to the inherited
            /// mapping data.
            /// </summary>
            public class LoudnessChannelMapping : LoudnessChannelMappingDataOnly
            {
                #region Variable

                bool _enabled;

                #endregion Variable

                #region Property

                [DefaultValue(true)]
                public bool enabled
                {
                    get
                    {
                        return _enabled;
                    }
                    set
                    {
                        if (_enabled == value)
                            return;
                        _enabled = value;
                        OnPropertyChanged(nameof(enabled));
                    }
                }

                #endregion Property
            }

            /// <summary>
            /// One output or input measurement config: an enabled flag, a name compared ordinally,
            /// a channel layout and a start channel index. Every setter raises a change only when
            /// the value differs, and these changes reach the owner through the collection handlers
            /// above.
            /// </summary>
            public class OutputLoudnessMeasurementConfig : ObjectWithApplyDefaultValue
            {
                #region Variable

                private bool _IsEnabled;
                private string _Name;
                private LoudnessChannelLayouts _SpeakerConfig;
                private int _StartChannelIndex;

                #endregion Variable

                #region Property

                [DefaultValue(true)]
                public bool IsEnabled
                {
                    get
                    {
                        return _IsEnabled;
                    }
                    set
                    {
                        if (_IsEnabled == value)
                            return;
                        _IsEnabled = value;
                        OnPropertyChanged(nameof(IsEnabled));
                    }
                }

                public string Name
                {
                    get
                    {
                        return _Name;
                    }
                    set
                    {
                        if (string.Equals(_Name, value, StringComparison.Ordinal))
                            return;
                        _Name = value;
                        OnPropertyChanged(nameof(Name));
                    }
                }

                public LoudnessChannelLayouts SpeakerConfig
                {
                    get
                    {
                        return _SpeakerConfig;
                    }
                    set
                    {
                        if (_SpeakerConfig == value)
                            return;
                        _SpeakerConfig = value;
                        OnPropertyChanged(nameof(SpeakerConfig));
                    }
                }

                /// <summary>
                /// The 0–127 range is declared but not enforced in the setter, so any int can be
                /// stored.
                /// </summary>
                [DefaultValue(0)]
                [Range(0, 127)]
                public int StartChannelIndex
                {
                    get
                    {
                        return _StartChannelIndex;
                    }
                    set
                    {
                        if (_StartChannelIndex == value)
                            return;
                        _StartChannelIndex = value;
                        OnPropertyChanged(nameof(StartChannelIndex));
                    }
                }

                #endregion Property
            }

            /// <summary>
            /// Pairs the predefined and custom type names allowed for one layout;
            /// PrepareValuesWhenLoad concatenates them in that order.
            /// </summary>
            public class AllowedLoudnessMeasurementTypes : ObjectWithApplyDefaultValue
            {
                #region Variable

                List<string> _AllowedTypes;
                List<string> _AllowedCustomTypes;

                #endregion Variable

                #region Property

                public List<string> AllowedTypes
                {
                    get
                    {
                        return _AllowedTypes;
                    }
                    set
                    {
                        // object.Equals compares list references here, so assigning a different
                        // list with the same contents still raises a change, and changing a list
                        // in place raises nothing.
                        if (object.Equals(_AllowedTypes, value))
                            return;
                        _AllowedTypes = value;
                        OnPropertyChanged(nameof(AllowedTypes));
                    }
                }

                public List<string> AllowedCustomTypes
                {
                    get
                    {
                        return _AllowedCustomTypes;
                    }
                    set
                    {
                        if (object.Equals(_AllowedCustomTypes, value))
                            return;
                        _AllowedCustomTypes = value;
                        OnPropertyChanged(nameof(AllowedCustomTypes));
                    }
                }

                #endregion Property

                #region Constructor

                /// <summary>
                /// Both lists stay null until they are assigned.
                /// </summary>
                public AllowedLoudnessMeasurementTypes()
                {
                }

                #endregion Constructor
            }

            #endregion Class Define
        }
    }
}
