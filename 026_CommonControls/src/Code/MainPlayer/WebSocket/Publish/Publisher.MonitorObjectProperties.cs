/*
 * Holds player and monitor state as WPF dependency properties on a DependencyObject that also
 * implements INotifyPropertyChanged, so each value can be bound or watched by property name. Every
 * CLR property reads its value straight from the dependency property store with GetValue. Its
 * setter returns early when the new value equals the stored one, otherwise it writes with SetValue
 * and then passes its own name to OnPropertyChanged. Each static callback follows the WPF
 * property-changed callback signature: it checks that the sender is a MonitorDependencyObject and
 * forwards a fixed property name to that instance's OnPropertyChanged. Because DependencyObject is
 * a DispatcherObject, reads and writes must run on the thread that created the instance.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IXVELIO.Object;
using System.Collections.ObjectModel;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using CommonControls.Code.MainPlayer.DolbyVision.Data;
using System.Windows;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
using System.Windows.Controls;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    public partial class Publisher
    {
        public partial class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            /// <summary>
            /// Follows the WPF PropertyChangedCallback shape: it is static, so it receives the
            /// owning object as d and must cast it before it can raise the notification on that
            /// instance.
            /// </summary>
            private static void OnAudioMeterManualPeakChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                // A null d, or a DependencyObject of another type, fails the pattern match and
                // returns without raising anything, so the cast below can never throw.
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                // The string must match the CLR property name exactly, because listeners that
                // subscribe by name (such as bindings) compare against it; renaming the property
                // without changing this literal leaves them unnotified.
                monitorDependencyObject.OnPropertyChanged("audioMeterManualPeak");
            }

            /// <summary>
            /// The getter unboxes the stored value to bool, so the dependency property must always
            /// hold a bool; a null or a boxed value of another type would throw during the cast.
            /// </summary>
            public bool audioMeterManualPeak
            {
                get => (bool)GetValue(audioMeterManualPeakProperty);

                set
                {
                    // Value comparison on bool means setting true while true is stored returns
                    // here, with no SetValue and no notification.
                    if (this.audioMeterManualPeak == value)
                    {
                        return;
                    }

                    // The value is stored before the notification, so any handler that reads
                    // audioMeterManualPeak while reacting to the name sees the new value rather
                    // than the old one.
                    SetValue(audioMeterManualPeakProperty, value);
                    OnPropertyChanged("audioMeterManualPeak");
                }
            }

            private static void OnAudioMeterOrientationChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("audioMeterOrientation");
            }

            /// <summary>
            /// Orientation is the WPF enum from System.Windows.Controls, so the setter below can
            /// compare it with == by value.
            /// </summary>
            public Orientation audioMeterOrientation
            {
                get => (Orientation)GetValue(audioMeterOrientationProperty);

                set
                {
                    if (this.audioMeterOrientation == value)
                    {
                        return;
                    }

                    SetValue(audioMeterOrientationProperty, value);
                    OnPropertyChanged("audioMeterOrientation");
                }
            }

            /// <summary>
            /// The callback name differs from the property, but the forwarded string is the
            /// property's name, audioPhaseMeterProfiles, which is what name-based listeners match.
            /// </summary>
            private static void OnAudioMeterPhaseMeterProfilesChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("audioPhaseMeterProfiles");
            }

            /// <summary>
            /// The getter is a reference cast, so a stored null comes back as null rather than
            /// throwing; only a stored object of another type would throw.
            /// </summary>
            public ObservableCollection<ApplicationSettings.AppSettings.AudioPhaseMeter.PhaseProfile> audioPhaseMeterProfiles
            {
                get => (ObservableCollection<ApplicationSettings.AppSettings.AudioPhaseMeter.PhaseProfile>)GetValue(audioPhaseMeterProfilesProperty);

                set
                {
                    // ObservableCollection does not override Equals, so this compares references:
                    // assigning the same instance after adding items returns early, and only a
                    // different collection instance is stored and reported. Changes inside the
                    // collection are reported through its own CollectionChanged event, not by this
                    // setter.
                    if (object.Equals(this.audioPhaseMeterProfiles, value))
                    {
                        return;
                    }

                    SetValue(audioPhaseMeterProfilesProperty, value);
                    OnPropertyChanged("audioPhaseMeterProfiles");
                }
            }

            private static void OnAudioTracksInfoChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("audioTracksInfo");
            }

            /// <summary>
            /// Replacing this collection with a new instance holding the same tracks still counts
            /// as a change, because equality here is by reference.
            /// </summary>
            public ObservableCollection<AudioTracksInfo.TrackInfo> audioTracksInfo
            {
                get => (ObservableCollection<AudioTracksInfo.TrackInfo>)GetValue(audioTracksInfoProperty);

                set
                {
                    // object.Equals returns true when both sides are null, so clearing an already
                    // null value does nothing, while null-to-collection or collection-to-null is
                    // stored and reported.
                    if (object.Equals(this.audioTracksInfo, value))
                    {
                        return;
                    }

                    SetValue(audioTracksInfoProperty, value);
                    OnPropertyChanged("audioTracksInfo");
                }
            }

            private static void OnTimecodeTracksInfoChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("timecodeTracksInfo");
            }

            /// <summary>
            /// Like the other collection properties, this setter only reacts to the collection
            /// instance changing; adding or removing items in the current instance does not pass
            /// through it.
            /// </summary>
            public ObservableCollection<TimecodeTracksInfo.TrackInfo> timecodeTracksInfo
            {
                get => (ObservableCollection<TimecodeTracksInfo.TrackInfo>)GetValue(timecodeTracksInfoProperty);

                set
                {
                    if (object.Equals(this.timecodeTracksInfo, value))
                    {
                        return;
                    }

                    SetValue(timecodeTracksInfoProperty, value);
                    OnPropertyChanged("timecodeTracksInfo");
                }
            }

            private static void OnAssetMetadataValidationDatasChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("assetMetadataValidationDatasChanged");
            }

            /// <summary>
            /// Typed as object, so any value can be stored. Whether a write counts as a change
            /// depends on the stored value's Equals: writing a boxed 3 over a boxed 3 returns
            /// early, while writing a fresh object reference over another is always stored and
            /// reported.
            /// </summary>
            public object assetMetadataValidationDatasChanged
            {
                get => GetValue(assetMetadataValidationDatasChangedProperty);

                set
                {
                    // For boxed value types object.Equals compares contents, not boxes, so two
                    // separately boxed equal numbers count as the same value and suppress the
                    // notification.
                    if (object.Equals(this.assetMetadataValidationDatasChanged, value))
                    {
                        return;
                    }

                    SetValue(assetMetadataValidationDatasChangedProperty, value);
                    OnPropertyChanged("assetMetadataValidationDatasChanged");
                }
            }

            private static void OnAudioMixerListenMixingOnlyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("audioMixerListenMixingOnly");
            }

            /// <summary>
            /// Unboxed to bool on read, so the stored value must be a bool for the getter and the
            /// equality check in the setter to work.
            /// </summary>
            public bool audioMixerListenMixingOnly
            {
                get => (bool)GetValue(audioMixerListenMixingOnlyProperty);

                set
                {
                    if (this.audioMixerListenMixingOnly == value)
                    {
                        return;
                    }

                    SetValue(audioMixerListenMixingOnlyProperty, value);
                    OnPropertyChanged("audioMixerListenMixingOnly");
                }
            }

            /// <summary>
            /// Forwards loudnessMonitorSettings whenever the dependency property changes, including
            /// through SetValue calls that bypass the CLR setter.
            /// </summary>
            private static void OnLoudnessMonitorSettingsChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("loudnessMonitorSettings");
            }

            /// <summary>
            /// The early return uses object.Equals, so if LoudnessMonitor overrides Equals, a new
            /// but equal settings object is ignored; otherwise only a different instance is stored.
            /// </summary>
            public ApplicationSettings.AppSettings.LoudnessMonitor loudnessMonitorSettings
            {
                get => (ApplicationSettings.AppSettings.LoudnessMonitor)GetValue(loudnessMonitorSettingsProperty);

                set
                {
                    if (object.Equals(this.loudnessMonitorSettings, value))
                    {
                        return;
                    }

                    SetValue(loudnessMonitorSettingsProperty, value);
                    OnPropertyChanged("loudnessMonitorSettings");
                }
            }

            private static void OnLiveLoudnessDataChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("liveLoudnessData");
            }

            /// <summary>
            /// Each assignment of a different LoudnessData instance is stored and reported, unless
            /// that type's Equals treats the two as equal.
            /// </summary>
            public LoudnessData liveLoudnessData
            {
                get => (LoudnessData)GetValue(liveLoudnessDataProperty);

                set
                {
                    if (object.Equals(this.liveLoudnessData, value))
                    {
                        return;
                    }

                    SetValue(liveLoudnessDataProperty, value);
                    OnPropertyChanged("liveLoudnessData");
                }
            }
            
            private static void OnAudioWaveformMeasurementPercentChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("audioWaveformMeasurementPercent");
            }

            /// <summary>
            /// Example: with 40 stored, setting 40 returns at the check below; setting 41 stores 41
            /// and then reports audioWaveformMeasurementPercent. The getter unboxes to int, so the
            /// stored value must be an int.
            /// </summary>
            public int audioWaveformMeasurementPercent
            {
                get => (int)GetValue(audioWaveformMeasurementPercentProperty);

                set
                {
                    if (this.audioWaveformMeasurementPercent == value)
                    {
                        return;
                    }

                    SetValue(audioWaveformMeasurementPercentProperty, value);
                    OnPropertyChanged("audioWaveformMeasurementPercent");
                }
            }

            private static void OnAudioPhaseMeterShowDBScaleChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("audioPhaseMeterShowDBScale");
            }

            /// <summary>
            /// Same guard, store, then notify order as the other bool properties: an unchanged
            /// value is never written and never reported.
            /// </summary>
            public bool audioPhaseMeterShowDBScale
            {
                get => (bool)GetValue(audioPhaseMeterShowDBScaleProperty);

                set
                {
                    if (this.audioPhaseMeterShowDBScale == value)
                    {
                        return;
                    }

                    SetValue(audioPhaseMeterShowDBScaleProperty, value);
                    OnPropertyChanged("audioPhaseMeterShowDBScale");
                }
            }

            private static void OnLoudnessProfileChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("loudnessProfile");
            }

            /// <summary>
            /// Reference-typed, so the getter returns null when nothing is stored instead of
            /// throwing.
            /// </summary>
            public LoudnessProfile loudnessProfile
            {
                get => (LoudnessProfile)GetValue(loudnessProfileProperty);

                set
                {
                    if (object.Equals(this.loudnessProfile, value))
                    {
                        return;
                    }

                    SetValue(loudnessProfileProperty, value);
                    OnPropertyChanged("loudnessProfile");
                }
            }

            private static void OnLoudnessSeriesConfigChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("loudnessSeriesConfig");
            }

            /// <summary>
            /// Equality is through object.Equals, so swapping in another collection instance is
            /// reported, while mutating the current one is left to the collection's own change
            /// events.
            /// </summary>
            public ExObservableCollection<ApplicationSettings.AppSettings.LoudnessMonitor.SeriesConfig> loudnessSeriesConfig
            {
                get => (ExObservableCollection<ApplicationSettings.AppSettings.LoudnessMonitor.SeriesConfig>)GetValue(loudnessSeriesConfigProperty);

                set
                {
                    if (object.Equals(this.loudnessSeriesConfig, value))
                    {
                        return;
                    }

                    SetValue(loudnessSeriesConfigProperty, value);
                    OnPropertyChanged("loudnessSeriesConfig");
                }
            }

            /// <summary>
            /// The callback only forwards the property name; it does not read the old or new value
            /// from e.
            /// </summary>
            private static void onaudioLoudnessMonitorAudioSourceChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("audioLoudnessMonitorAudioSource");
            }

            /// <summary>
            /// The getter casts the stored value straight to AudioSource, so the dependency
            /// property must hold that type.
            /// </summary>
            public AudioSource audioLoudnessMonitorAudioSource
            {
                get => (AudioSource)GetValue(audioLoudnessMonitorAudioSourceProperty);

                set
                {
                    // Compared with ==, which uses any operator defined on AudioSource; for a type
                    // without one this is identity for classes and value equality for enums.
                    if (this.audioLoudnessMonitorAudioSource == value)
                    {
                        return;
                    }

                    SetValue(audioLoudnessMonitorAudioSourceProperty, value);
                    OnPropertyChanged("audioLoudnessMonitorAudioSource");
                }
            }

            private static void OnAudioMixerMixingTracksChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("audioMixerMixingTracks");
            }

            /// <summary>
            /// A new collection instance replaces the mixing tracks wholesale and is reported once
            /// under audioMixerMixingTracks.
            /// </summary>
            public ObservableCollection<MixingTrack> audioMixerMixingTracks
            {
                get => (ObservableCollection<MixingTrack>) GetValue(audioMixerMixingTracksProperty);

                set
                {
                    if (object.Equals(this.audioMixerMixingTracks, value))
                    {
                        return;
                    }

                    SetValue(audioMixerMixingTracksProperty, value);
                    OnPropertyChanged("audioMixerMixingTracks");
                }
            }

            private static void OnHDRApplyModeChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("hdrApplyMode");
            }

            /// <summary>
            /// HDRMode is compared with ==, so setting the mode that is already stored returns
            /// without touching the dependency property.
            /// </summary>
            public HDRMode hdrApplyMode
            {
                get => (HDRMode)GetValue(hdrApplyModeProperty);

                set
                {
                    if (this.hdrApplyMode == value)
                    {
                        return;
                    }

                    SetValue(hdrApplyModeProperty, value);
                    OnPropertyChanged("hdrApplyMode");
                }
            }

            private static void OnDolbyVisionSelectedTargetDisplayChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("dolbyVisionSelectedTargetDisplay");
            }

            /// <summary>
            /// object.Equals decides whether a target display counts as new: two distinct instances
            /// are treated as different unless TargetDisplay defines Equals otherwise.
            /// </summary>
            public DolbyVisionEachData.TargetDisplay dolbyVisionSelectedTargetDisplay
            {
                get => (DolbyVisionEachData.TargetDisplay)GetValue(dolbyVisionSelectedTargetDisplayProperty);

                set
                {
                    if (object.Equals(this.dolbyVisionSelectedTargetDisplay, value))
                    {
                        return;
                    }

                    SetValue(dolbyVisionSelectedTargetDisplayProperty, value);
                    OnPropertyChanged("dolbyVisionSelectedTargetDisplay");
                }
            }

            private static void OnAssetMetadataAudioExtraMetadataChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("assetMetadataAudioExtraMetadata");
            }

            /// <summary>
            /// Stored as object with no cast on read, so the getter never throws; callers must cast
            /// the returned value themselves.
            /// </summary>
            public object assetMetadataAudioExtraMetadata
            {
                get => GetValue(assetMetadataAudioExtraMetadataProperty);

                set
                {
                    if (object.Equals(this.assetMetadataAudioExtraMetadata, value))
                    {
                        return;
                    }

                    SetValue(assetMetadataAudioExtraMetadataProperty, value);
                    OnPropertyChanged("assetMetadataAudioExtraMetadata");
                }
            }

            private static void OnPlayerDefaultBkgColorChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("playerDefaultBkgColorChanged");
            }

            /// <summary>
            /// A value is stored and reported only when it differs from the current one under
            /// object.Equals, so writing the same instance twice produces one notification.
            /// </summary>
            public object playerDefaultBkgColorChanged
            {
                get => GetValue(playerDefaultBkgColorChangedProperty);

                set
                {
                    if (object.Equals(this.playerDefaultBkgColorChanged, value))
                    {
                        return;
                    }

                    SetValue(playerDefaultBkgColorChangedProperty, value);
                    OnPropertyChanged("playerDefaultBkgColorChanged");
                }
            }

            private static void OnTimelineDataChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("timelineDataChanged");
            }

            /// <summary>
            /// Setting this to a value unequal to the stored one stores it and reports
            /// timelineDataChanged; repeating the same value does nothing.
            /// </summary>
            public object timelineDataChanged
            {
                get => GetValue(timelineDataChangedProperty);

                set
                {
                    if (object.Equals(this.timelineDataChanged, value))
                    {
                        return;
                    }

                    SetValue(timelineDataChangedProperty, value);
                    OnPropertyChanged("timelineDataChanged");
                }
            }

            private static void OnDolbyVisionMetadataAdjustedFrameOffsetChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("dolbyVisionMetadataAdjustedFrameOffsetChanged");
            }

            /// <summary>
            /// Unboxed to long, so the stored value must be a boxed long; a boxed int would fail
            /// the cast. Example: with 0 stored, setting 0 returns early, setting 12 stores 12 and
            /// reports the change.
            /// </summary>
            public long dolbyVisionMetadataAdjustedFrameOffsetChanged
            {
                get => (long)GetValue(dolbyVisionMetadataAdjustedFrameOffsetChangedProperty);

                set
                {
                    if (this.dolbyVisionMetadataAdjustedFrameOffsetChanged == value)
                    {
                        return;
                    }

                    SetValue(dolbyVisionMetadataAdjustedFrameOffsetChangedProperty, value);
                    OnPropertyChanged("dolbyVisionMetadataAdjustedFrameOffsetChanged");
                }
            }

            private static void OnAssetMetadataTemplatesChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("assetMetadataTemplatesChanged");
            }

            /// <summary>
            /// The setter compares with object.Equals, so assigning null while null is stored is
            /// skipped and assigning anything non-null over null is reported.
            /// </summary>
            public object assetMetadataTemplatesChanged
            {
                get => GetValue(assetMetadataTemplatesChangedProperty);

                set
                {
                    if (object.Equals(this.assetMetadataTemplatesChanged, value))
                    {
                        return;
                    }

                    SetValue(assetMetadataTemplatesChangedProperty, value);
                    OnPropertyChanged("assetMetadataTemplatesChanged");
                }
            }

            private static void OnAssetMetadataSelectedTemplateChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("assetMetadataSelectedTemplateChanged");
            }

            /// <summary>
            /// Stored as object; a listener that needs the value reads it through this getter after
            /// the notification, since the value is written first.
            /// </summary>
            public object assetMetadataSelectedTemplateChanged
            {
                get => GetValue(assetMetadataSelectedTemplateChangedProperty);

                set
                {
                    if (object.Equals(this.assetMetadataSelectedTemplateChanged, value))
                    {
                        return;
                    }

                    SetValue(assetMetadataSelectedTemplateChangedProperty, value);
                    OnPropertyChanged("assetMetadataSelectedTemplateChanged");
                }
            }

            private static void OnAnnotationIDAtCurrentPosChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("annotationIDAtCurrentPos");
            }

            /// <summary>
            /// The backing field name ends in ChangedProperty, but the name reported is the
            /// property name annotationIDAtCurrentPos, which is what listeners match.
            /// </summary>
            public long annotationIDAtCurrentPos
            {
                get => (long)GetValue(annotationIDAtCurrentPosChangedProperty);

                set
                {
                    // Numeric comparison: setting the same long ID again returns here, so the
                    // notification fires only when the ID actually differs.
                    if (this.annotationIDAtCurrentPos == value)
                    {
                        return;
                    }

                    SetValue(annotationIDAtCurrentPosChangedProperty, value);
                    OnPropertyChanged("annotationIDAtCurrentPos");
                }
            }

            private static void OnstandardAnnotationsAtSamePositionChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("standardAnnotationsAtSamePosition");
            }

            /// <summary>
            /// Unboxed to bool on read and compared by value on write, like the other flag
            /// properties.
            /// </summary>
            public bool standardAnnotationsAtSamePosition
            {
                get => (bool)GetValue(standardAnnotationsAtSamePositionChangedProperty);

                set
                {
                    if (this.standardAnnotationsAtSamePosition == value)
                    {
                        return;
                    }

                    SetValue(standardAnnotationsAtSamePositionChangedProperty, value);
                    OnPropertyChanged("standardAnnotationsAtSamePosition");
                }
            }

            private static void OnCurrentProjectChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("currentProject");
            }

            /// <summary>
            /// A reference cast, so a stored null returns null; a different PersonalProjectDetails
            /// instance is stored and reported unless that type's Equals treats it as equal.
            /// </summary>
            public PersonalProjectDetails currentProject
            {
                get => (PersonalProjectDetails)GetValue(currentProjectChangedProperty);

                set
                {
                    if (object.Equals(this.currentProject, value))
                    {
                        return;
                    }

                    SetValue(currentProjectChangedProperty, value);
                    OnPropertyChanged("currentProject");
                }
            }

            private static void OnSelectedAnnotationIDChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("selectedAnnotationID");
            }

            /// <summary>
            /// Example: with 7 stored, setting 7 returns early; setting 8 stores 8 and reports
            /// selectedAnnotationID.
            /// </summary>
            public long selectedAnnotationID
            {
                get => (long)GetValue(selectedAnnotationIDChangedProperty);

                set
                {
                    if (this.selectedAnnotationID == value)
                    {
                        return;
                    }

                    SetValue(selectedAnnotationIDChangedProperty, value);
                    OnPropertyChanged("selectedAnnotationID");
                }
            }

            private static void OnShowPriorityNumbersChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("showPriorityNumbers");
            }

            /// <summary>
            /// The notification name is showPriorityNumbers, matching the property, even though the
            /// backing field name ends in ChangedProperty.
            /// </summary>
            public bool showPriorityNumbers
            {
                get => (bool)GetValue(showPriorityNumbersChangedProperty);

                set
                {
                    if (this.showPriorityNumbers == value)
                    {
                        return;
                    }

                    SetValue(showPriorityNumbersChangedProperty, value);
                    OnPropertyChanged("showPriorityNumbers");
                }
            }

            private static void OnShowAnnotationMarkersChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("showAnnotationMarkers");
            }

            /// <summary>
            /// Same bool pattern: only a true/false flip reaches SetValue and OnPropertyChanged.
            /// </summary>
            public bool showAnnotationMarkers
            {
                get => (bool)GetValue(showAnnotationMarkersChangedProperty);

                set
                {
                    if (this.showAnnotationMarkers == value)
                    {
                        return;
                    }

                    SetValue(showAnnotationMarkersChangedProperty, value);
                    OnPropertyChanged("showAnnotationMarkers");
                }
            }

            /// <summary>
            /// Forwards the property name projectIDOfMissingThumbnail rather than the callback or
            /// field name.
            /// </summary>
            private static void OnProjectIDOfMissingThumbnailPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("projectIDOfMissingThumbnail");
            }

            /// <summary>
            /// The stored value must be a long for the getter's unboxing cast to succeed.
            /// </summary>
            public long projectIDOfMissingThumbnail
            {
                get => (long)GetValue(projectIDOfMissingThumbnailProperty);

                set
                {
                    if (this.projectIDOfMissingThumbnail == value)
                    {
                        return;
                    }

                    SetValue(projectIDOfMissingThumbnailProperty, value);
                    OnPropertyChanged("projectIDOfMissingThumbnail");
                }
            }

            private static void OnSelectedDataDetectionIDChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("selectedDataDetectionID");
            }

            /// <summary>
            /// Repeating the current ID is ignored, so a listener is not told twice about the same
            /// selection.
            /// </summary>
            public long selectedDataDetectionID
            {
                get => (long)GetValue(selectedDataDetectionIDChangedProperty);

                set
                {
                    if (this.selectedDataDetectionID == value)
                    {
                        return;
                    }

                    SetValue(selectedDataDetectionIDChangedProperty, value);
                    OnPropertyChanged("selectedDataDetectionID");
                }
            }

            private static void OnProjectGenerateQCReportEntriesChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("projectGenerateQCReportEntriesChanged");
            }

            /// <summary>
            /// Written as object; a listener is notified only when the new value is unequal to the
            /// stored one under object.Equals.
            /// </summary>
            public object projectGenerateQCReportEntriesChanged
            {
                get => GetValue(projectGenerateQCReportEntriesChangedProperty);

                set
                {
                    if (object.Equals(this.projectGenerateQCReportEntriesChanged, value))
                    {
                        return;
                    }

                    SetValue(projectGenerateQCReportEntriesChangedProperty, value);
                    OnPropertyChanged("projectGenerateQCReportEntriesChanged");
                }
            }

            private static void OnWorkspaceSettingsColorCodesDescriptionsChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("workspaceSettingsColorCodesDescriptionsChanged");
            }

            /// <summary>
            /// Because equality uses Equals, storing a fresh instance each time yields a
            /// notification on every write, while storing the same instance again yields none.
            /// </summary>
            public object workspaceSettingsColorCodesDescriptionsChanged
            {
                get => GetValue(workspaceSettingsColorCodesDescriptionsChangedProperty);

                set
                {
                    if (object.Equals(this.workspaceSettingsColorCodesDescriptionsChanged, value))
                    {
                        return;
                    }

                    SetValue(workspaceSettingsColorCodesDescriptionsChangedProperty, value);
                    OnPropertyChanged("workspaceSettingsColorCodesDescriptionsChanged");
                }
            }

            private static void OnDolbyVisionStreamSelectedOutputModeChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("dolbyVisionStreamSelectedOutputModeChanged");
            }

            /// <summary>
            /// Like the other object-typed properties, the getter returns the raw stored value
            /// without casting.
            /// </summary>
            public object dolbyVisionStreamSelectedOutputModeChanged
            {
                get => GetValue(dolbyVisionStreamSelectedOutputModeChangedProperty);

                set
                {
                    if (object.Equals(this.dolbyVisionStreamSelectedOutputModeChanged, value))
                    {
                        return;
                    }

                    SetValue(dolbyVisionStreamSelectedOutputModeChangedProperty, value);
                    OnPropertyChanged("dolbyVisionStreamSelectedOutputModeChanged");
                }
            }

            private static void OnDcpManagerCertificateChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("dcpManagerCertificateChanged");
            }

            /// <summary>
            /// The early return compares with object.Equals, so null over null and the same
            /// instance over itself are both skipped.
            /// </summary>
            public object dcpManagerCertificateChanged
            {
                get => GetValue(dcpManagerCertificateChangedProperty);

                set
                {
                    if (object.Equals(this.dcpManagerCertificateChanged, value))
                    {
                        return;
                    }

                    SetValue(dcpManagerCertificateChangedProperty, value);
                    OnPropertyChanged("dcpManagerCertificateChanged");
                }
            }

            private static void OnDcpManagerKdmsChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("dcpManagerKdmsChanged");
            }

            /// <summary>
            /// Each write of a value unequal to the stored one is stored and then reported as
            /// dcpManagerKdmsChanged.
            /// </summary>
            public object dcpManagerKdmsChanged
            {
                get => GetValue(dcpManagerKdmsChangedProperty);

                set
                {
                    if (object.Equals(this.dcpManagerKdmsChanged, value))
                    {
                        return;
                    }

                    SetValue(dcpManagerKdmsChangedProperty, value);
                    OnPropertyChanged("dcpManagerKdmsChanged");
                }
            }

            /// <summary>
            /// Forwards logMessage, the CLR property name, even though the callback is named for a
            /// received message.
            /// </summary>
            private static void OnLogMessageReceived(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("logMessage");
            }

            /// <summary>
            /// Consecutive distinct LogClass instances are each stored and reported, but assigning
            /// the instance that is already stored produces nothing, unless LogClass overrides
            /// Equals.
            /// </summary>
            public LogClass logMessage
            {
                get => (LogClass)GetValue(logMessageReceivedProperty);

                set
                {
                    if (object.Equals(this.logMessage, value))
                    {
                        return;
                    }

                    SetValue(logMessageReceivedProperty, value);
                    OnPropertyChanged("logMessage");
                }
            }

            private static void OnSubtitlesUseCTCTimecodeChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("subtitlesUseCTCTimecode");
            }

            /// <summary>
            /// Unboxed to bool; setting the value already stored does not write it or report it.
            /// </summary>
            public bool subtitlesUseCTCTimecode
            {
                get => (bool)GetValue(subtitlesUseCTCTimecodeChangedProperty);

                set
                {
                    if (this.subtitlesUseCTCTimecode == value)
                    {
                        return;
                    }

                    SetValue(subtitlesUseCTCTimecodeChangedProperty, value);
                    OnPropertyChanged("subtitlesUseCTCTimecode");
                }
            }

            /// <summary>
            /// Follows the same callback shape, forwarding the name overrideSCCFrameRate to
            /// OnPropertyChanged when d is a MonitorDependencyObject.
            /// </summary>
            private static void OnOverrideSCCFrameRateChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject monitorDependencyObject))
                {
                    return;
                }

                monitorDependencyObject.OnPropertyChanged("overrideSCCFrameRate");
            }
        }
    }
}
