/*
 * Builds the list shown for one audio track in the asset metadata view from the track object and a
 * validity flag. Most properties become ObjectDisplay entries in their original order. Properties
 * marked excluded, or tied to a disabled feature, are dropped. Sampling, bitrate and dialnorm
 * entries are refreshed when the validation manager's audioValidated changes. The integrated
 * loudness entry becomes an AssetAudioTrackLoudnessObjectDisplay linked to its measurement work in
 * the loudness manager. MCA labels and extra Dolby metadata objects are left out of the first pass
 * and appended raw at the end, where other templates or converters display them. Each per-entry
 * monitor is kept in extData2 so its bindings stay alive with the entry.
 */
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using static CommonControls.Code.MainPlayer.Data.AssetMetadata;
using IXVELIO.Object;
using IXVELIO.WPF.Bindings.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using S = CommonControls.Code.MainPlayer.Data.AssetMetadata.Audio;
using StringHelpers = IXVELIO.DataTypeHandle.StringExtensions;
using static IXVELIO.DataTypeHandle.EnumerableExtensions;

namespace CommonControls.Controls.MainPlayer.AssetMetadata
{ 
    public class AudioTrackObjectDisplayConverter : IMultiValueConverter
    {
        /// <summary>
        /// Turns three bound inputs (validation state, the loudness manager's work list and an
        /// entry's value) into PropertyChanged events named validated,
        /// assetAudioTrackLoudnessMeasurementWorks and value. The Convert lambdas listen for
        /// exactly those names.
        /// </summary>
        public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
#pragma warning disable 0067
            public event PropertyChangedEventHandler PropertyChanged;
#pragma warning restore 0067
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Binding updates arrive through SetValue, so this callback, not the setter below, is
            /// what raises "validated" when audioValidated changes.
            /// </summary>
            public static readonly DependencyProperty validatedProperty =
            DependencyProperty.Register(
                nameof(validatedProperty),
                typeof(object),
                typeof(MonitorDependencyObject),
                new FrameworkPropertyMetadata(OnValidatedChanged)
            );

            private static void OnValidatedChanged(
                DependencyObject d,
                DependencyPropertyChangedEventArgs e
            )
            {
                if (!(d is MonitorDependencyObject monitor))
                {
                    return;
                }

                monitor.OnPropertyChanged(nameof(validated));
            }

            public object validated
            {
                get
                {
                    return GetValue(validatedProperty);
                }
                set
                {
                    if (Object.Equals(validated, value))
                    {
                        return;
                    }

                    SetValue(validatedProperty, value);
                    OnPropertyChanged(nameof(validated));
                }
            }

            /// <summary>
            /// Registered with the typed collection, so the getter's cast holds for anything a
            /// binding places here.
            /// </summary>
            public static readonly DependencyProperty assetAudioTrackLoudnessMeasurementWorksProperty =
            DependencyProperty.Register(
                nameof(assetAudioTrackLoudnessMeasurementWorks),
                typeof(ExObservableCollection<LoudnessMeasurementWork>),
                typeof(MonitorDependencyObject),
                new FrameworkPropertyMetadata(OnAssetAudioTrackLoudnessMeasurementWorksChanged)
            );

            private static void OnAssetAudioTrackLoudnessMeasurementWorksChanged(
                DependencyObject d,
                DependencyPropertyChangedEventArgs e
            )
            {
                if (!(d is MonitorDependencyObject monitor))
                {
                    return;
                }

                monitor.OnPropertyChanged(nameof(assetAudioTrackLoudnessMeasurementWorks));
            }

            public ExObservableCollection<LoudnessMeasurementWork> assetAudioTrackLoudnessMeasurementWorks
            {
                get
                {
                    return (ExObservableCollection<LoudnessMeasurementWork>)GetValue(assetAudioTrackLoudnessMeasurementWorksProperty);
                }
                set
                {
                    if (Object.Equals(assetAudioTrackLoudnessMeasurementWorks, value))
                    {
                        return;
                    }

                    SetValue(assetAudioTrackLoudnessMeasurementWorksProperty, value);
                    OnPropertyChanged(nameof(assetAudioTrackLoudnessMeasurementWorks));
                }
            }

            /// <summary>
            /// Bound to an ObjectDisplay's value so that edits to that entry can be noticed.
            /// </summary>
            public static readonly DependencyProperty valueProperty =
            DependencyProperty.Register(
                nameof(value),
                typeof(object),
                typeof(MonitorDependencyObject),
                new FrameworkPropertyMetadata(OnValueChanged)
            );

            private static void OnValueChanged(
                DependencyObject d,
                DependencyPropertyChangedEventArgs e
            )
            {
                if (!(d is MonitorDependencyObject monitor))
                {
                    return;
                }

                monitor.OnPropertyChanged(nameof(value));
            }

            public object value
            {
                get
                {
                    return GetValue(valueProperty);
                }
                set
                {
                    if (Object.Equals(this.value, value))
                    {
                        return;
                    }

                    SetValue(valueProperty, value);
                    OnPropertyChanged(nameof(value));
                }

            }
        }

        public object Convert(
            object[] values,
            Type targetType,
            object parameter,
            CultureInfo culture
        )
        {
            // Both a missing array and one shorter than two (track plus validity flag) produce
            // null instead of a list.
            if (values.IsNullOrEmpty())
            {
                return null;
            }

            if (values.Length < 2)
            {
                return null;
            }

            // audio is not null-checked here; a non-audio values[0] still goes through the
            // conversion, and only the trailing section below guards against null.
            S audio = values[0] as S;

            // values[1] must be a boxed bool; anything else, such as an unset binding value, makes
            // the converter return null.
            bool? bAudioValid = values[1] as bool?;
            if (bAudioValid == null)
            {
                return null;
            }

            List<ObjectDisplay> ods = ObjectDisplayCollection_FromObjectConverter.ConvertObjectToObjectDisplayCollection(audio);
            List<object> objectCollection = new List<object>();

            ValidationManager validationManager = ValidationManager.Instance;
            AudioLoudnessManager audioLoudnessManager = AudioLoudnessManager.Instance;
            CommonClass.Applications.FeaturesMgr featuresMgr = CommonClass.Applications.FeaturesMgr.Instance;

            // Indexed loop because od is reassigned for the loudness entry before being added.
            for (int i = 0; i < ods.Count; i++)
            {
                ObjectDisplay od = ods[i];
                // These entries are skipped here because the same objects are appended raw after
                // the loop, so they appear once and at the end.
                if ((od.value is S.ExtraMetadata)
                    ||
                    od.path == "mca_group_label"
                    ||
                    od.path == "mca_channel_labels")
                {
                    continue;
                }

                // userDefinedMetadata is added as its raw value rather than as a display entry,
                // keeping its position among the other entries; a null value adds nothing.
                if (od.path == "userDefinedMetadata")
                {
                    if (od.value != null)
                    {
                        objectCollection.Add(od.value);
                    }

                    continue;
                }

                // Looks up the property named by od.path on its owner; when none matches, pi is
                // null and the attribute checks are skipped, so the entry is kept.
                PropertyInfo pi = od.ownerObject?.GetType()?.GetProperty(od.path);
                if (pi != null)
                {
                    if (pi.CustomAttributes != null)
                    {
                        bool bNeedExcluded = false;
                        bool bValueChangedDynamically = false;

                        // Exclusion wins: the loop stops at the exclusion attribute, and an entry
                        // with both attributes is dropped before any validation runs.
                        foreach (CustomAttributeData ad in pi.CustomAttributes)
                        {
                            if (ad.AttributeType == typeof(ExcludedInAssetMetadataWindowAttribute))
                            {
                                bNeedExcluded = true;
                                break;
                            }
                            else if (ad.AttributeType == typeof(ValueChangedDynamicallyAttribute))
                            {
                                bValueChangedDynamically = true;
                            }
                        }

                        if (bNeedExcluded)
                        {
                            continue;
                        }

                        if (bValueChangedDynamically)
                        {
                            // Entries marked as changing dynamically get validation hooked up with
                            // the track's current validity flag.
                            AssetMetadataValueChangedHelper.ValidateWhenValueChanged(validationManager, od, bAudioValid.Value);
                        }
                    }
                }

                // These three entries are re-signalled each time the validation manager's
                // audioValidated changes, so their display can pick up the new validation state.
                if ((od.path == nameof(S.sampling)) ||
                    (od.path == nameof(S.bitrate)) ||
                    (od.path == nameof(S.dialnorm))
                    )
                {
                    MonitorDependencyObject monitorDependencyObject = new MonitorDependencyObject();
                    Binding binding = new Binding("audioValidated");
                    binding.Source = validationManager;
                    BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.validatedProperty, binding);

                    monitorDependencyObject.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == "validated")
                        {
                            // A fresh object is always different from the previous extData, so
                            // each validation change produces a new value for listeners to react
                            // to.
                            od.extData = new object();
                        }
                    };

                    // Stored on the entry so the monitor, and its binding, stay reachable while
                    // the entry is displayed.
                    od.extData2 = monitorDependencyObject;
                }
                else if (od.path == nameof(S.detected_language))
                {
                    // The detected language entry is shown only while its feature flag is enabled;
                    // otherwise it is omitted entirely.
                    if (!featuresMgr.IsEnable(CommonClass.Applications.FeaturesMgr.Feature.audio_detected_language_32458))
                    {
                        continue;
                    }
                }
                else if (od.path == nameof(S.integrated_loudness))
                {
                    if (!featuresMgr.IsEnable(CommonClass.Applications.FeaturesMgr.Feature.loudness_measurement_31987))
                    {
                        continue;
                    }

                    // Integrated loudness is gated by its feature flag and then replaced by a
                    // loudness-specific copy of the entry.
                    AssetAudioTrackLoudnessObjectDisplay assetAudioTrackLoudnessOD =
                        AssetAudioTrackLoudnessObjectDisplay.CastFromObjectDisplay(od);

                    // The work is looked up once now, and again whenever the manager's work list
                    // is replaced.
                    assetAudioTrackLoudnessOD.loudnessMeasurementWork =
                        AudioTrackLoudnessHelper.GetAudioTrackLoudnessMeasurementWork(assetAudioTrackLoudnessOD);
                    var monitorDependencyObject = new MonitorDependencyObject();
                    // One monitor watches three sources: the loudness manager's work list,
                    // audioValidated, and the original entry's value.
                    Binding binding = new Binding(nameof(audioLoudnessManager.assetAudioTrackLoudnessMeasurementWorks)) { Source = audioLoudnessManager };
                    BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.assetAudioTrackLoudnessMeasurementWorksProperty, binding);

                    binding = new Binding("audioValidated");
                    binding.Source = validationManager;
                    BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.validatedProperty, binding);

                    // Binds to the original od object, not the copy, so edits to the source
                    // entry's value still reach this monitor.
                    binding = new Binding("value");
                    binding.Source = od;
                    BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.valueProperty, binding);

                    // The lambda captures the loop variable od, which is reassigned to the copy
                    // below before any event can fire, so the cast to
                    // AssetAudioTrackLoudnessObjectDisplay works on the copy.
                    monitorDependencyObject.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == nameof(audioLoudnessManager.assetAudioTrackLoudnessMeasurementWorks))
                        {
                            assetAudioTrackLoudnessOD.loudnessMeasurementWork =
                            AudioTrackLoudnessHelper.GetAudioTrackLoudnessMeasurementWork((AssetAudioTrackLoudnessObjectDisplay)od);
                        }
                        else if (e.PropertyName == "validated")
                        {
                            // A validation change or a value change both replace extData with a
                            // new object, re-signalling the loudness entry without touching its
                            // work.
                            assetAudioTrackLoudnessOD.extData = new object();
                        }
                        else if (e.PropertyName == "value")
                        {
                            assetAudioTrackLoudnessOD.extData = new object();
                        }
                    };

                    assetAudioTrackLoudnessOD.extData2 = monitorDependencyObject;

                    // The loudness copy replaces the original in the output list, so the view
                    // binds to the copy's properties.
                    od = assetAudioTrackLoudnessOD;
                }
                objectCollection.Add(od);
            }

            // Appended in a fixed order after the regular entries: MCA group label, each MCA
            // channel label, then Dolby Digital Plus evolution status, Dolby Digital Plus, Dolby
            // Atmos, Dolby Atmos master and Dolby E metadata, each only when present.
            if (audio != null)
            {
                if (audio.mca_group_label != null)
                {
                    objectCollection.Add(audio.mca_group_label);
                }

                if (!audio.mca_channel_labels.IsNullOrEmpty())
                {
                    objectCollection.AddRange(audio.mca_channel_labels);
                }

                if (audio.extraMetadata != null)
                {
                    var extraMetadata = audio.extraMetadata;
                    if (extraMetadata.dolbyDigitalPlusEvolutionStatus != null)
                    {
                        objectCollection.Add(extraMetadata.dolbyDigitalPlusEvolutionStatus);
                    }

                    if (extraMetadata.dolbyDigitalPlusMetadata != null)
                    {
                        objectCollection.Add(extraMetadata.dolbyDigitalPlusMetadata);
                    }

                    if (extraMetadata.dolbyAtmosMetadata != null)
                    {
                        objectCollection.Add(extraMetadata.dolbyAtmosMetadata);
                    }

                    if (extraMetadata.dolbyAtmosMasterMetadata != null)
                    {
                        objectCollection.Add(extraMetadata.dolbyAtmosMasterMetadata);
                    }

                    if (extraMetadata.dolbyEMetadata != null)
                    {
                        objectCollection.Add(extraMetadata.dolbyEMetadata);
                    }
                }
            }

            return objectCollection;
        }

        public object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture
        )
        {
            throw new NotSupportedException();
        }
    }
}
