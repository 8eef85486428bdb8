/*
 * Forwards monitor and settings changes to the matching ...Changed methods of Publisher. Five
 * handlers (vectorscope, spectrascope, audio meter, audio waveforms, timeline) each compare a
 * PropertyChanged name against string literals. On a match, the handler passes the value it reads
 * at that moment from the shared application settings singleton, and the sender is never
 * consulted. The nested MonitorDependencyObject keeps player and monitor state in dependency
 * properties. Each CLR setter calls SetValue only when the value differs and then raises
 * PropertyChanged, and each static change callback raises the same notice for writes that go
 * around the setter. All names are plain literals, so the raised names, the matched names and the
 * settings members read must be kept in step by hand.
 */
using CommonClass;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using static CommonControls.Code.MainPlayer.Data.Subtitles;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using CommonControls.Code.MainPlayer.WebSocket.Data.Timeline;
using CurioAPI;
using IrisDB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using WampSharp.V2.Core.Contracts;

// ReSharper disable once CheckNamespace

namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    public partial class Publisher
    {
        #region VectorScope
        /// <summary>
        /// Routes a change notice from the vectorscope settings object to the matching publish
        /// call. The new value is always read back from the saved application settings rather than
        /// taken from the event, so the published value is whatever the settings hold when the
        /// notice is handled. Property names are compared as exact strings; a renamed settings
        /// property silently stops being published until the string here is updated too.
        /// </summary>
        private void Vectorscope_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An unrecognised property name falls through every branch and publishes nothing.
            if (e.PropertyName == "showErrors")
            {
                // The handler reads only the vectorscope section of the settings data, so a notice
                // carrying this name publishes that section's flag whichever object raised it.
                var audioVectorscopeSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                // The flag is passed as it stands in settings at handling time, so two quick
                // changes can publish the second value twice if both notices are handled after the
                // second write.
                Vectorscope_ShowErrorsChanged(audioVectorscopeSettings.vectorscope.showErrors);
            }
            else if (e.PropertyName == "errorThresholdPerecent")
            {
                // This branch and all the others take the settings singleton through the same
                // generic base, so they depend on Instance.data being set before the first notice
                // arrives.
                var audioVectorscopeSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                // The property name keeps the spelling "Perecent" on both sides; the string and
                // the settings member must match the settings class exactly.
                Vectorscope_ErrorThresholdPerecentChanged(audioVectorscopeSettings.vectorscope.errorThresholdPerecent);
            }
            else if (e.PropertyName == "lineRangeSyncFromVideoToolsCommonSettings")
            {
                // This notice concerns whether the vectorscope line range follows the common
                // video-tool settings. Only the flag itself is sent, not the range values it would
                // imply.
                var audioVectorscopeSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                // Each branch re-reads the settings instance instead of sharing one read, so every
                // publish sees the latest stored data at the moment of that branch.
                Vectorscope_LineRangeSyncFromVideoToolsCommonSettingsChanged(audioVectorscopeSettings.vectorscope.lineRangeSyncFromVideoToolsCommonSettings);
            }
            else if (e.PropertyName == "lineRangeMode")
            {
                // The mode is forwarded before or after the start and end values, depending on the
                // order in which the settings object raises its notices. The receiver gets
                // whichever arrives first on its own.
                var audioVectorscopeSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                Vectorscope_LineRangeModeChanged(audioVectorscopeSettings.vectorscope.lineRangeMode);
            }
            else if (e.PropertyName == "lineRangeStart")
            {
                // Start and end go out as separate notices, so a listener can briefly hold a new
                // start paired with the old end until the end notice is handled.
                var audioVectorscopeSettings =  SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                Vectorscope_LineRangeStartChanged(audioVectorscopeSettings.vectorscope.lineRangeStart);
            }
            else if (e.PropertyName == "lineRangeEnd")
            {
                // This is the last vectorscope branch. A name matching none of the six literals
                // leaves the handler with no effect.
                var audioVectorscopeSettings =  SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                Vectorscope_LineRangeEndChanged(audioVectorscopeSettings.vectorscope.lineRangeEnd);
            }
        }

        public partial class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            /// <summary>
            /// The event is raised from two paths: the CLR setters and the static
            /// dependency-property callbacks. Subscribers should tolerate repeated notices for one
            /// change.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            
            /// <summary>
            /// Raises PropertyChanged with the given name. With no subscribers the null-conditional
            /// call does nothing.
            /// </summary>
            public virtual void OnPropertyChanged(string propertyName)
            {
                // The sender is always this instance, so handlers that cast the sender get the
                // MonitorDependencyObject that changed.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            
            /// <summary>
            /// Change callback for the dependency property. It covers changes made through SetValue
            /// by bindings, styles or animation that bypass the CLR setter, so those also reach
            /// PropertyChanged listeners.
            /// </summary>
            private static void OnPositionHighlightTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                // Any other owner type is ignored, so the callback is harmless if the property
                // metadata is shared.
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                // The notice name is the CLR property name, not the dependency property field
                // name, so bindings and handlers keyed on "positionHighlightType" are refreshed.
                myClass.OnPropertyChanged("positionHighlightType");
            }
            
           
            /// <summary>
            /// The highlight type is a nested enum of PositionInfo, stored boxed in the dependency
            /// property and unboxed on each read.
            /// </summary>
            public AXPlayerController.PositionInfo.HighlightType positionHighlightType
            {
                // GetValue returns object, so this cast unboxes it. A stored value of any other
                // type would make the getter throw InvalidCastException.
                get => (AXPlayerController.PositionInfo.HighlightType) GetValue(positionHighlightTypeProperty);
                // The setter compares before writing so an unchanged value raises no notice. When
                // the value does change, the dependency property callback and the explicit call
                // below can both raise PropertyChanged for the same change, so listeners may see
                // it twice.
                set
                {
                    // The current value is read through the getter, so the comparison is against
                    // the effective dependency-property value, including any value set through
                    // SetValue elsewhere.
                    if (positionHighlightType != value)
                    {
                        // SetValue runs before the explicit notice, so a listener reading
                        // positionHighlightType inside either notice already sees the new value.
                        // GetValue and SetValue both check thread access, so this property must be
                        // used on the object's owning thread.
                        SetValue(positionHighlightTypeProperty, value);
                        OnPropertyChanged("positionHighlightType");
                    }
                }
            }
            
            /// <summary>
            /// The callback and the dependency property field are named after live captions, but
            /// the notice it raises uses the CLR name liveCaptionsData.
            /// </summary>
            private static void OnLiveCaptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                // The notice carries only the name; listeners must read liveCaptionsData to get
                // the new dictionary.
                myClass.OnPropertyChanged("liveCaptionsData");
            }

            /// <summary>
            /// Holds live caption data per caption type. Equality is by reference, through
            /// object.Equals on the dictionary, so changing entries inside the same dictionary
            /// raises no notice; assign a new dictionary to publish a change.
            /// </summary>
            public Dictionary<E_CCTYPES, ReceivedSubtitleEventData> liveCaptionsData
            {
                // The cast accepts null, so the getter can return null when no dictionary has been
                // assigned or when null was set.
                get => (Dictionary<E_CCTYPES, ReceivedSubtitleEventData>) GetValue(liveCaptionsChangedProperty);
                set
                {
                    // object.Equals handles null on either side, so setting null when the value is
                    // already null does nothing, and setting null over a dictionary does notify.
                    if (!object.Equals(liveCaptionsData, value))
                    {
                        // The backing property is named liveCaptionsChangedProperty, while the
                        // notice uses the CLR name "liveCaptionsData"; listeners must match the
                        // latter.
                        SetValue(liveCaptionsChangedProperty, value);
                        OnPropertyChanged("liveCaptionsData");
                    }
                }
            }
            
            /// <summary>
            /// This callback raises "subtitleNumber" for changes written straight to
            /// subtitleNumberProperty.
            /// </summary>
            private static void OnSubtitleNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("subtitleNumber");
            }
            
            /// <summary>
            /// The subtitle number is a plain int with no range check, so zero and negative values
            /// are stored and announced like any other value.
            /// </summary>
            public int subtitleNumber
            {
                get => (int) GetValue(subtitleNumberProperty);
                set
                {
                    // Assigning the same number again, for example 3 over 3, writes nothing and
                    // raises nothing.
                    if (subtitleNumber != value)
                    {
                        SetValue(subtitleNumberProperty, value);
                        OnPropertyChanged("subtitleNumber");
                    }
                }
            }
            
            /// <summary>
            /// This callback raises the notice for track-type writes made through SetValue rather
            /// than the setter.
            /// </summary>
            private static void OnLiveSubtitleTrackTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("liveSubtitleTrackType");
            }

            /// <summary>
            /// The track type is kept as an int rather than an enum, so any integer is accepted and
            /// only an exact integer match counts as no change.
            /// </summary>
            public int liveSubtitleTrackType
            {
                get => (int) GetValue(liveSubtitleTrackTypeProperty);
                set
                {
                    if (liveSubtitleTrackType != value)
                    {
                        SetValue(liveSubtitleTrackTypeProperty, value);
                        OnPropertyChanged("liveSubtitleTrackType");
                    }
                }
            }
            
            /// <summary>
            /// This callback raises "liveSubtitlesFormat" when the dependency property changes
            /// outside the setter.
            /// </summary>
            private static void OnLiveSubtitlesFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("liveSubtitlesFormat");
            }
            
            /// <summary>
            /// The format is also an int, with no mapping or validation in this class. Meaning is
            /// left to whoever reads it.
            /// </summary>
            public int liveSubtitlesFormat
            {
                get => (int) GetValue(liveSubtitlesFormatProperty);
                set
                {
                    if (liveSubtitlesFormat != value)
                    {
                        SetValue(liveSubtitlesFormatProperty, value);
                        OnPropertyChanged("liveSubtitlesFormat");
                    }
                }
            }
            
            /// <summary>
            /// The callback name begins in lower case, unlike the others, but it is wired the same
            /// way and raises "showGraticule".
            /// </summary>
            private static void onWaveformShowGraticuleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("showGraticule");
            }

            /// <summary>
            /// Stored as an int rather than a bool, so any nonzero value is distinct from 1 for the
            /// change check.
            /// </summary>
            public int showGraticule
            {
                // The getter unboxes an int, so the dependency property must hold an int value
                // even when it is used as an on/off switch.
                get => (int) GetValue(showGraticuleProperty);
                set
                {
                    // A change from 1 to 2 counts as a change and is announced, even though a
                    // reader treating nonzero as on sees no difference.
                    if (showGraticule != value)
                    {
                        SetValue(showGraticuleProperty, value);
                        OnPropertyChanged("showGraticule");
                    }
                }
            }
            
            /// <summary>
            /// Writes to waveEotfModeGraphCombinedProperty that bypass the setter reach listeners
            /// only through this callback.
            /// </summary>
            private static void onEotfModeGraphCombinedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                // Notice name is "waveEotfModeGraphCombined", matching the property below and not
                // the callback name.
                myClass.OnPropertyChanged("waveEotfModeGraphCombined");
            }

            /// <summary>
            /// The combined-graph setting is an int like showGraticule. Equality is numeric, so any
            /// different integer raises a notice.
            /// </summary>
            public int waveEotfModeGraphCombined
            {
                get => (int) GetValue(waveEotfModeGraphCombinedProperty);
                set
                {
                    if (waveEotfModeGraphCombined != value)
                    {
                        SetValue(waveEotfModeGraphCombinedProperty, value);
                        OnPropertyChanged("waveEotfModeGraphCombined");
                    }
                }
            }
            
            /// <summary>
            /// This callback raises the enabled-state notice for the EOTF graph type when the value
            /// is set through SetValue.
            /// </summary>
            private static void onWaveformEotfModeGraphTypeIsEnabledChanged(DependencyObject d,
                DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("waveformEotfModeGraphTypeIsEnabled");
            }

            /// <summary>
            /// Stored as an int, like showGraticule, so the change check compares integer values.
            /// </summary>
            public int waveformEotfModeGraphTypeIsEnabled
            {
                // The enabled state is read as an int, so a bool stored in this dependency
                // property would fail the cast.
                get => (int) GetValue(waveformEotfModeGraphTypeIsEnabledProperty);
                set
                {
                    if (waveformEotfModeGraphTypeIsEnabled != value)
                    {
                        SetValue(waveformEotfModeGraphTypeIsEnabledProperty, value);
                        OnPropertyChanged("waveformEotfModeGraphTypeIsEnabled");
                    }
                }
            }
            
            /// <summary>
            /// The callback name is spelled with a lower-case "waveform", but the notice uses the
            /// property's exact CLR name.
            /// </summary>
            private static void onwaveformEotfModeGraphTypeChanged(DependencyObject d,
                DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("waveformEotfModeGraphType");
            }

            /// <summary>
            /// The graph type is an AXPlayerWrapper enum, kept separately from its enabled flag.
            /// Changing one never changes or announces the other.
            /// </summary>
            public AXPlayerWrapper.WaveformEOTFModeGraphType waveformEotfModeGraphType
            {
                get => (AXPlayerWrapper.WaveformEOTFModeGraphType) GetValue(waveformEotfModeGraphTypeProperty);
                set
                {
                    // Enum values are compared by their underlying value, so only a different
                    // member, or a different undefined integer, passes the check.
                    if (waveformEotfModeGraphType != value)
                    {
                        SetValue(waveformEotfModeGraphTypeProperty, value);
                        OnPropertyChanged("waveformEotfModeGraphType");
                    }
                }
            }
            #endregion

            #region AudioPhaseMeter
            /// <summary>
            /// This callback raises the phase meter source notice for writes that skip the setter.
            /// </summary>
            private static void onaudioPhaseMeterAudioSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("audioPhaseMeterAudioSource");
            }

            /// <summary>
            /// The phase meter source uses the same AudioSource enum as the audio meter, but it is
            /// a separate property. Setting one leaves the other untouched.
            /// </summary>
            public AXPlayerController.AudioSource audioPhaseMeterAudioSource
            {
                get => (AXPlayerController.AudioSource) GetValue(audioPhaseMeterAudioSourceProperty);
                set
                {
                    // Reassigning the current source is ignored, so listeners see no notice for a
                    // repeated selection.
                    if (audioPhaseMeterAudioSource != value)
                    {
                        SetValue(audioPhaseMeterAudioSourceProperty, value);
                        OnPropertyChanged("audioPhaseMeterAudioSource");
                    }
                }
            }
            #endregion
            
            #region AudioMeter
            /// <summary>
            /// This callback covers SetValue writes to the visible channel count.
            /// </summary>
            private static void OnAudioMeterNumberVisibleChannelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("audioMeterNumberVisibleChannels");
            }
            
            /// <summary>
            /// Paired with audioMeterVisibleChannelStartNumber to select the shown block of
            /// channels. Neither setter checks the pair against audioMeterMaxAudioChannels, so a
            /// caller that changes one may briefly leave a combination past the channel count.
            /// </summary>
            public int audioMeterNumberVisibleChannels
            {
                // The count is an unchecked int, so zero or negative counts are stored and
                // announced as given.
                get => (int) GetValue(audioMeterNumberVisibleChannelsProperty);
                set
                {
                    if (audioMeterNumberVisibleChannels != value)
                    {
                        SetValue(audioMeterNumberVisibleChannelsProperty, value);
                        OnPropertyChanged("audioMeterNumberVisibleChannels");
                    }
                }
            }
            
            /// <summary>
            /// This callback raises "audioMeterVisibleChannelStartNumber" for direct
            /// dependency-property writes.
            /// </summary>
            private static void OnAudioMeterVisibleChannelStartNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("audioMeterVisibleChannelStartNumber");
            }
            
            /// <summary>
            /// The start number has no bound in this class. Keeping it within the channel count is
            /// left to the callers.
            /// </summary>
            public int audioMeterVisibleChannelStartNumber
            {
                get => (int) GetValue(audioMeterVisibleChannelStartNumberProperty);
                set
                {
                    if (audioMeterVisibleChannelStartNumber != value)
                    {
                        SetValue(audioMeterVisibleChannelStartNumberProperty, value);
                        OnPropertyChanged("audioMeterVisibleChannelStartNumber");
                    }
                }
            }
            
            /// <summary>
            /// This callback raises the audio meter source notice when the dependency property
            /// changes by another route.
            /// </summary>
            private static void OnAudioMeterAudioSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("audioMeterAudioSource");
            }
            
            /// <summary>
            /// The audio meter source is an AudioSource enum, independent of
            /// audioPhaseMeterAudioSource.
            /// </summary>
            public AXPlayerController.AudioSource audioMeterAudioSource
            {
                get => (AXPlayerController.AudioSource) GetValue(audioMeterAudioSourceProperty);
                set
                {
                    if (audioMeterAudioSource != value)
                    {
                        SetValue(audioMeterAudioSourceProperty, value);
                        OnPropertyChanged("audioMeterAudioSource");
                    }
                }
            }
            
            /// <summary>
            /// The callback name drops the leading "use", but the notice it raises is
            /// "useAudioSourceFromInput".
            /// </summary>
            private static void OnAudioSourceFromInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("useAudioSourceFromInput");
            }
            
            /// <summary>
            /// The flag is stored alongside audioMeterAudioSource. Setting it does not change or
            /// announce the source value.
            /// </summary>
            public bool useAudioSourceFromInput
            {
                get => (bool) GetValue(useAudioSourceFromInputProperty);
                set
                {
                    // Booleans compare by value, so setting true over true raises no notice.
                    if (useAudioSourceFromInput != value)
                    {
                        SetValue(useAudioSourceFromInputProperty, value);
                        OnPropertyChanged("useAudioSourceFromInput");
                    }
                }
            }
            
            
            /// <summary>
            /// This callback raises the maximum channel count notice for writes that go around the
            /// setter.
            /// </summary>
            private static void OnAudioMeterMaxAudioChannelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("audioMeterMaxAudioChannels");
            }
            
            /// <summary>
            /// The maximum channel count is not checked against the visible count or the start
            /// number when it changes, so lowering it leaves those two as they were.
            /// </summary>
            public int audioMeterMaxAudioChannels
            {
                get => (int) GetValue(audioMeterMaxAudioChannelsProperty);
                set
                {
                    if (audioMeterMaxAudioChannels != value)
                    {
                        SetValue(audioMeterMaxAudioChannelsProperty, value);
                        OnPropertyChanged("audioMeterMaxAudioChannels");
                    }
                }
            }
            
            /// <summary>
            /// This callback raises "audioMeterThresholdRed" for SetValue writes.
            /// </summary>
            private static void OnAudioMeterThresholdRedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("audioMeterThresholdRed");
            }
            
            /// <summary>
            /// The red and yellow thresholds are set independently. No order between them is
            /// enforced here.
            /// </summary>
            public int audioMeterThresholdRed
            {
                get => (int) GetValue(audioMeterThresholdRedProperty);
                set
                {
                    if (audioMeterThresholdRed != value)
                    {
                        SetValue(audioMeterThresholdRedProperty, value);
                        OnPropertyChanged("audioMeterThresholdRed");
                    }
                }
            }
            
            /// <summary>
            /// This callback raises "audioMeterThresholdYellow" for direct dependency-property
            /// writes.
            /// </summary>
            private static void OnAudioMeterThresholdYellowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("audioMeterThresholdYellow");
            }
            
            /// <summary>
            /// The yellow threshold is an int in the same units as the red one. Each is announced
            /// on its own, so a listener may see them out of order for a moment.
            /// </summary>
            public int audioMeterThresholdYellow
            {
                get => (int) GetValue(audioMeterThresholdYellowProperty);
                set
                {
                    if (audioMeterThresholdYellow != value)
                    {
                        SetValue(audioMeterThresholdYellowProperty, value);
                        OnPropertyChanged("audioMeterThresholdYellow");
                    }
                }
            }
            
            /// <summary>
            /// This callback raises the calculation mode notice when the value changes outside the
            /// setter.
            /// </summary>
            private static void OnAudioMeterCalculationModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("audioMeterCalculationMode");
            }
            
            /// <summary>
            /// The meter's dB value mode is an AXPlayerWrapper enum, stored boxed and unboxed on
            /// every read.
            /// </summary>
            public AXPlayerWrapper.AudioMeterDBValueMode audioMeterCalculationMode
            {
                get => (AXPlayerWrapper.AudioMeterDBValueMode) GetValue(audioMeterCalculationModeProperty);
                set
                {
                    if (audioMeterCalculationMode != value)
                    {
                        SetValue(audioMeterCalculationModeProperty, value);
                        OnPropertyChanged("audioMeterCalculationMode");
                    }
                }
            }
            
            /// <summary>
            /// This callback keeps the notice name identical to the CLR property name, including
            /// its "appSettings" prefix.
            /// </summary>
            private static void OnAppSettingsSubtitleEnableAutoLoadExternalSubtitleFilesChanged(DependencyObject d,
                DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("appSettingsSubtitleEnableAutoLoadExternalSubtitleFiles");
            }
            
            /// <summary>
            /// Application setting mirrored onto the player state so that bindings can observe it.
            /// It is written only through this setter or SetValue.
            /// </summary>
            public bool appSettingsSubtitleEnableAutoLoadExternalSubtitleFiles
            {
                // The getter unboxes a bool, so the dependency property must hold a bool value.
                get => (bool) GetValue(appSettingsSubtitleEnableAutoLoadExternalSubtitleFilesProperty );
                set
                {
                    if (appSettingsSubtitleEnableAutoLoadExternalSubtitleFiles != value)
                    {
                        SetValue(appSettingsSubtitleEnableAutoLoadExternalSubtitleFilesProperty, value);
                        OnPropertyChanged("appSettingsSubtitleEnableAutoLoadExternalSubtitleFiles");
                    }
                }
            }
            
            /// <summary>
            /// This callback raises the audio track multi-selection notice for SetValue writes.
            /// </summary>
            private static void OnAppSettingsGeneralEnableAudioTracksMultiSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("appSettingsGeneralEnableAudioTracksMultiSelection");
            }
            
            /// <summary>
            /// The multi-selection switch is a bool. Only a flip between true and false is
            /// announced.
            /// </summary>
            public bool appSettingsGeneralEnableAudioTracksMultiSelection
            {
                get => (bool) GetValue(appSettingsGeneralEnableAudioTracksMultiSelectionProperty);
                set
                {
                    if (appSettingsGeneralEnableAudioTracksMultiSelection != value)
                    {
                        SetValue(appSettingsGeneralEnableAudioTracksMultiSelectionProperty, value);
                        OnPropertyChanged("appSettingsGeneralEnableAudioTracksMultiSelection");
                    }
                }
            }
            
            /// <summary>
            /// This callback raises the notice for the close-after-timecode-search setting when it
            /// is written directly.
            /// </summary>
            private static void OnAppSettingsGeneralCloseDialogAfterSearchTimecodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("appSettingsGeneralCloseDialogAfterSearchTimecode");
            }
            
            /// <summary>
            /// This switch is a bool that is mirrored here like the other appSettings-prefixed
            /// members. Only a real change is announced.
            /// </summary>
            public bool appSettingsGeneralCloseDialogAfterSearchTimecode
            {
                get => (bool) GetValue(appSettingsGeneralCloseDialogAfterSearchTimecodeProperty);
                set
                {
                    if (appSettingsGeneralCloseDialogAfterSearchTimecode != value)
                    {
                        SetValue(appSettingsGeneralCloseDialogAfterSearchTimecodeProperty, value);
                        OnPropertyChanged("appSettingsGeneralCloseDialogAfterSearchTimecode");
                    }
                }
            }
            
            /// <summary>
            /// This callback raises "audioMeterShowPeak" for changes that bypass the setter.
            /// </summary>
            private static void OnAudioMeterShowPeakChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject myClass)) 
                    return;
                
                myClass.OnPropertyChanged("audioMeterShowPeak");
            }
            
            /// <summary>
            /// The peak display flag is the last audio meter member. It follows the same compare,
            /// SetValue and notify order as the others.
            /// </summary>
            public bool audioMeterShowPeak
            {
                get => (bool) GetValue(audioMeterShowPeakProperty);
                set
                {
                    if (audioMeterShowPeak != value)
                    {
                        SetValue(audioMeterShowPeakProperty, value);
                        OnPropertyChanged("audioMeterShowPeak");
                    }
                }
            }
            #endregion
        }

        #region SpectraScope
        /// <summary>
        /// Same routing as the vectorscope handler, for the spectrascope line range only. The local
        /// variable name refers to the vectorscope but holds the whole application settings object.
        /// </summary>
        private void Spectrascope_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only line-range names are routed for the spectrascope, and the values are read from
            // the spectrascope section of the settings. A "showErrors" or threshold notice
            // reaching this handler publishes nothing.
            if (e.PropertyName == "lineRangeSyncFromVideoToolsCommonSettings")
            {
                // The sync flag is read from data.spectrascope, so vectorscope and spectrascope
                // sync states are published independently even though the notice names are the
                // same.
                var audioVectorscopeSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                Spectrascope_LineRangeSyncFromVideoToolsCommonSettingsChanged(audioVectorscopeSettings.spectrascope.lineRangeSyncFromVideoToolsCommonSettings);
            }
            else if (e.PropertyName == "lineRangeMode")
            {
                // The names here are the same literals as in the vectorscope handler. Which
                // handler runs decides which settings section is read.
                var audioVectorscopeSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                Spectrascope_LineRangeModeChanged(audioVectorscopeSettings.spectrascope.lineRangeMode);
            }
            else if (e.PropertyName == "lineRangeStart")
            {
                // As with the vectorscope, start and end are published in separate calls, so the
                // pair is briefly inconsistent at the receiver.
                var audioVectorscopeSettings =  SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                Spectrascope_LineRangeStartChanged(audioVectorscopeSettings.spectrascope.lineRangeStart);
            }
            else if (e.PropertyName == "lineRangeEnd")
            {
                // The end value is the last spectrascope branch. Any other name falls through and
                // publishes nothing.
                var audioVectorscopeSettings =  SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                Spectrascope_LineRangeEndChanged(audioVectorscopeSettings.spectrascope.lineRangeEnd);
            }
        }
        #endregion

        #region AudioMeter
        /// <summary>
        /// Publishes audio meter range changes. Each value is read fresh from the stored settings.
        /// The min, max and step are sent one at a time, so a remote session can receive min
        /// greater than max between two notices.
        /// </summary>
        private void AudioMeter_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each range value is read from the audioMeter section at the moment its own notice is
            // handled.
            if (e.PropertyName == "rangeMax")
            {
                // If the settings singleton's data were replaced between notices, later branches
                // would read the new object. Nothing here caches it.
                var audioMeterSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                AudioMeter_RangeMaxChanged(audioMeterSettings.audioMeter.rangeMax);
            }
            else if (e.PropertyName == "rangeMin")
            {
                // For example, raising the range from 10 to 20 for max and from 0 to 15 for min
                // publishes max 20 first if that notice comes first. A reader holding min 0 sees
                // no overlap, but the opposite order briefly shows min 15 with max 10.
                var audioMeterSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                AudioMeter_RangeMinChanged(audioMeterSettings.audioMeter.rangeMin);
            }
            else if (e.PropertyName == "rangeStep")
            {
                // The step is sent alone and is never checked against the span between min and
                // max.
                var audioMeterSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                AudioMeter_RangeStepChanged(audioMeterSettings.audioMeter.rangeStep);
            }
        }
        #endregion
        
        #region AudioWaveforms
        /// <summary>
        /// The waveform settings raise "rangeMax" and "rangeMin" but the stored members are
        /// levelRangeMax and levelRangeMin; the event strings, not the member names, must match
        /// what the settings object raises.
        /// </summary>
        private void AudioWaveforms_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The notice string "rangeMax" maps to the stored member levelRangeMax. Renaming
            // either side breaks the link without any compile error.
            if (e.PropertyName == "rangeMax")
            {
                // The same "rangeMax" string is also handled by the audio meter handler. The
                // section read, audioWaveforms here, depends only on which handler the notice
                // reaches.
                var audioWaveformsSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                AudioWaveforms_RangeMaxChanged(audioWaveformsSettings.audioWaveforms.levelRangeMax);
            }
            else if (e.PropertyName == "rangeMin")
            {
                // "rangeMin" maps to levelRangeMin, as the max does. The two limits are published
                // separately.
                var audioWaveformsSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                AudioWaveforms_RangeMinChanged(audioWaveformsSettings.audioWaveforms.levelRangeMin);
            }
            else if (e.PropertyName == "audioSource")
            {
                // The waveform audio source comes from the waveform settings section, not from the
                // MonitorDependencyObject source properties.
                var audioWaveformsSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                AudioWaveforms_AudioSourceChanged(audioWaveformsSettings.audioWaveforms.audioSource);
            }
            else if (e.PropertyName == "showInLogScale")
            {
                // Log-scale display is forwarded as stored. No conversion of the range values
                // accompanies it.
                var audioWaveformsSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                AudioWaveforms_ShowInLogScaleChanged(audioWaveformsSettings.audioWaveforms.showInLogScale);
            }
            else if (e.PropertyName == "showLoudnessOverlay")
            {
                // The overlay and panel loudness flags are separate notices and separate publish
                // calls, even though they concern the same measurement.
                var audioWaveformsSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                AudioWaveforms_ShowLoudnessOverlayChanged(audioWaveformsSettings.audioWaveforms.showLoudnessOverlay);
            }
            else if (e.PropertyName == "showLoudnessPanel")
            {
                // The panel flag is read fresh from settings, so the value published is the stored
                // one when this branch runs.
                var audioWaveformsSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                AudioWaveforms_ShowLoudnessPanelChanged(audioWaveformsSettings.audioWaveforms.showLoudnessPanel);
            }
            else if (e.PropertyName == "waveformColor1")
            {
                // The two waveform colours are published one at a time, in whatever order their
                // notices arrive.
                var audioWaveformsSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                AudioWaveforms_WaveformColor1Changed(audioWaveformsSettings.audioWaveforms.waveformColor1);
            }
            else if (e.PropertyName == "waveformColor2")
            {
                // The second colour has its own notice and call. Changing both colours produces
                // two publishes.
                var audioWaveformsSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                AudioWaveforms_WaveformColor2Changed(audioWaveformsSettings.audioWaveforms.waveformColor2);
            }
            else if (e.PropertyName == "autoStartLoudnessMeasurement")
            {
                // The notice string is spelled "autoStartLoudnessMeasurement", but the settings
                // member it reads is spelled autoStartLoudenssMeasurement. Both spellings must
                // stay as they are for this branch to work.
                var audioWaveformsSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                AudioWaveforms_AutoStartLoudnessMeasurementChanged(audioWaveformsSettings.audioWaveforms.autoStartLoudenssMeasurement);
            }
        }
        #endregion
        
        #region Timeline
        /// <summary>
        /// Publishes whether each monitor's errors are logged to the timeline. Only the waveform
        /// and vectorscope flags are routed; other timeline properties are ignored.
        /// </summary>
        private void Timeline_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The timeline section holds per-monitor logging flags. Each branch publishes one
            // flag, read from data.timeline.
            if (e.PropertyName == "assetsErrorsLogToTimeline_Waveforms")
            {
                // This flag controls logging of waveform errors to the timeline, and it is read
                // fresh from settings when the notice is handled.
                var timelineSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                Timeline_AssetsErrorsLogToTimeline_WaveformsChanged(timelineSettings.timeline.assetsErrorsLogToTimeline_Waveforms);
            }
            else if (e.PropertyName == "assetsErrorsLogToTimeline_Vectorscope")
            {
                // The vectorscope logging flag is the only other timeline property routed. Notices
                // for other timeline names publish nothing.
                var timelineSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                Timeline_AssetsErrorsLogToTimeline_VectorscopeChanged(timelineSettings.timeline.assetsErrorsLogToTimeline_Vectorscope);
            }
        }
        #endregion
    }
}
