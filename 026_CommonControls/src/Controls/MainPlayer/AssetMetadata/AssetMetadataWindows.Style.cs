/*
 * Supports the tree view of an asset's metadata: a fixed item style, a rule for which nodes start
 * expanded, and converters that turn a track object into the rows shown beneath it. The track
 * converters all build rows through ObjectDisplayCollection_FromObjectConverter and drop
 * properties marked ExcludedInAssetMetadataWindowAttribute. The video and timecode converters also
 * revalidate properties marked ValueChangedDynamicallyAttribute each time they run. The video and
 * subtitle converters attach a MonitorDependencyObject bound to a ValidationManager property, and
 * whenever that property changes, the monitor replaces the row's extData.
 * AssetAudioTrackLoudnessObjectDisplay copies an ObjectDisplay and adds a loudness work item; the
 * expansion rule keeps such rows collapsed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using CommonControls.Code.MainPlayer.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Bindings.Converters;
using IXVELIO.WPF.AttachedProperty;
using IXVELIO.WPF.Transversing;

using CommonControls.Code.MainPlayer;

using IrisWebServerLibrary;

using WampSharp.V2.Client;

using Asset = CommonControls.Code.MainPlayer.Data.AssetMetadata;

namespace CommonControls.Controls.MainPlayer.AssetMetadata
{
    /// <summary>
    /// Ignores the item and returns the same default style for every tree item.
    /// </summary>
    public class AssetTreeViewItemStyleSelector : System.Windows.Controls.StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            
                // The lookup starts at the container, and FindResource throws when the key is not
                // found in scope.
                return (container as FrameworkElement).FindResource(AssetMetadata.ResourceKeys.DefaultTreeViewItemStyle) as Style;
        }
    }

    public class BOOL_ShouldExpandConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] is the item, values[1] the owning asset and values[2] the TreeViewItem
            // used for XML nodes. Without an asset, nothing expands.
            var asset = values[1] as Asset;
            if (asset == null) return false;

            //the item to check "isExpanded".
            var item = values[0];
            // Only the first two tracks of each kind expand: index 0 and 1 pass, while index 2 and
            // higher return false. An item missing from its list has index -1 and so expands.
            int showCount = 2;
            if (item is Asset.Video)
            {
                if(asset.videos.IndexOf(item as Asset.Video) >= showCount)
                {
                    return false;
                }
            }else if (item is Asset.Audio)
            {
                if (asset.audios.IndexOf(item as Asset.Audio) >= showCount)
                {
                    return false;
                }
            }else if (item is Asset.Subtitle)
            {
                if (asset.subtitles.IndexOf(item as Asset.Subtitle) >= showCount)
                {
                    return false;
                }
            }else if (item is Asset.Timecode)
            {
                if (asset.timecodes.IndexOf(item as Asset.Timecode) >= showCount)
                {
                    return false;
                }
            }
            else if (item is System.Xml.Linq.XElement)
            {
                // An XML node expands only when FindParent, starting from the TreeViewItem in
                // values[2], finds a TreeViewItem whose ExpandAllWhenPopulatingChildren attached
                // value is true.
                var parentItem = values[2] as TreeViewItem;
  
                if (parentItem != null)
                {
                    var t = parentItem.FindParent<TreeViewItem>((tvi) => {
                        // An unset or non-bool attached value counts as false through
                        // GetValueOrDefault.
                        if ((tvi.GetValue(AP_TreeViewItem.ExpandAllWhenPopulatingChildrenProperty) as bool?).GetValueOrDefault())
                        {
                            return true;
                        }
                        return false;
                    });
                    if(t != null) return true;
                }

                return false;
            }
            else if (item is Code.MainPlayer.Data.AXPlayerWrapper.DolbyDigitalPlusEvolutionStatus)
            {
                // The Dolby, MCA label, channel information and loudness row types below all start
                // collapsed.
                return false;
            }
            else if (item is Code.MainPlayer.Data.AXPlayerWrapper.DolbyDigitalPlusMetadata)
            {
                return false;
            }
            else if (item is Code.MainPlayer.Data.AXPlayerWrapper.DolbyAtmosMetadata)
            {
                return false;
            }
            else if (item is Code.MainPlayer.Data.AXPlayerWrapper.DolbyAtmosMasterMetadata)
            {
                return false;
            }
            else if (item is Code.MainPlayer.Data.AXPlayerWrapper.DolbyEMetadata)
            {
                return false;
            }
            else if (item is Code.MainPlayer.Data.AssetMetadata.Audio.MCAGroupLabel)
            {
                return false;
            }
            else if(item is Code.MainPlayer.Data.AssetMetadata.Audio.MCAChannelLabel)
            {
                return false;
            }
            else if (item is Code.MainPlayer.Data.AXPlayerWrapper.DolbyAtmosMasterMetadata.ChannelInformation)
            {
                return false;
            }
            else if(item is AssetAudioTrackLoudnessObjectDisplay)
            {
                return false;
            }

            // Anything not matched above, such as the asset node itself, starts expanded.
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();

        }
    }



    public class VideoTrackObjectDisplayConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Turns a binding update into a CLR event. The binding writes through SetValue, which
        /// bypasses the CLR setter, so the PropertyChangedCallback is what raises
        /// PropertyChanged("validated").
        /// </summary>
        public class MonitorDependencyObject : DependencyObject, System.ComponentModel.INotifyPropertyChanged
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// The callback runs only when the effective value changes, so rebinding to an
            /// unchanged ValidationManager value raises nothing.
            /// </summary>
            public static readonly DependencyProperty validatedProperty = DependencyProperty.Register("validatedProperty", typeof(object), typeof(MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnValidatedChanged)));

            private static void OnValidatedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (d is MonitorDependencyObject o)
                {
                    o.OnPropertyChanged("validated");
                }
            }

            public object validated
            {
                get
                {
                    return GetValue(validatedProperty);
                }
                set
                {
                    // Setting an equal value is ignored and raises no event.
                    if (object.Equals(validated, value)) return;
                    SetValue(validatedProperty, value);
                    OnPropertyChanged("validated");
                }
            }
        }

        /// <summary>
        /// values[0] must be an Asset.Video and values[1] a boxed validate flag, or the result is
        /// null.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.IsNullOrEmpty()) return null;
            if (values.Length < 2) return null;
            var video = values[0] as Asset.Video;
            if (video == null) return null;
            var validate = values[1] as bool?;
            if (!validate.HasValue) return null;

            var ods = ObjectDisplayCollection_FromObjectConverter.ConvertObjectToObjectDisplayCollection(video);

            List<object> retOds = new List<object>();

            var validationManager = Singleton<Code.MainPlayer.AssetMetadataValidations.ValidationManager>.Instance;
            foreach (var od in ods)
            {

                // od.path is used as a property name on the owner's runtime type. When it resolves
                // to nothing, the row is kept without any attribute checks.
                var prop = od.ownerObject
                    ?.GetType()
                    ?.GetProperty(od.path);
                if (prop != null)
                {
                    bool isExcludedInWindow = false;
                    bool hasValueChangedDynamically = false;
                    // The exclusion test breaks the loop, and an excluded row is skipped before
                    // any revalidation can happen.
                    foreach (var cusAttriData in prop.CustomAttributes)
                    {
                        if (cusAttriData.AttributeType == typeof(Asset.ExcludedInAssetMetadataWindowAttribute))
                        {
                            isExcludedInWindow = true;
                            break;
                        }

                        if (cusAttriData.AttributeType == typeof(Asset.ValueChangedDynamicallyAttribute))
                        {
                            hasValueChangedDynamically = true;
                        }
                    }
                    if (isExcludedInWindow)
                    {
                        continue;
                    }

                    
                    if (hasValueChangedDynamically)
                    {
                        // Dynamically changing properties are revalidated on every conversion,
                        // using the same validate flag the window passes in.
                        AssetMetadataValueChangedHelper.ValidateWhenValueChanged(validationManager, od, validate.Value);
                    }
                }

                if(od.path == nameof(Asset.Video.start_active_line_number) || od.path == nameof(Asset.Video.end_active_line_number))
                {
                    // For the two active-line-number rows, a change in
                    // videoActiveLineNumbersValidated assigns extData a fresh object. That new
                    // object never equals the previous one, so anything watching extData sees a
                    // change.
                    var monitorDepObj = new MonitorDependencyObject();
                    var validateBinding = new Binding(nameof(Code.MainPlayer.AssetMetadataValidations.ValidationManager.videoActiveLineNumbersValidated));
                    validateBinding.Source = validationManager;
                    BindingOperations.SetBinding(monitorDepObj, MonitorDependencyObject.validatedProperty, validateBinding);
                    monitorDepObj.PropertyChanged += (sender, e) => {
                        if (e.PropertyName == nameof(MonitorDependencyObject.validated))
                        {
                            od.extData = new object();
                        }
                    };
                    // Storing the monitor in extData2 keeps it referenced by the row; otherwise
                    // only this loop's local variable held it.
                    od.extData2 = monitorDepObj;
                }

                retOds.Add(od);
            }
            return retOds;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Single-value variant with no validation and no monitors; it only drops excluded properties
    /// and keeps rows whose property cannot be resolved.
    /// </summary>
    public class AssetMetadata_ObjectDisplayCollection_FromObjectConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return null;
            var ods = ObjectDisplayCollection_FromObjectConverter.ConvertObjectToObjectDisplayCollection(value);

            List<object> retOds = new List<object>();
            
            foreach (var od in ods)
            {
                var prop = od.ownerObject
                    ?.GetType()
                    ?.GetProperty(od.path);
                if (prop == null || prop.GetCustomAttributes(typeof(Asset.ExcludedInAssetMetadataWindowAttribute), true).IsNullOrEmpty())
                {
                    retOds.Add(od);
                }
            }

            return retOds;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class SubtitleTrackObjectDisplayConverter : System.Windows.Data.IMultiValueConverter
    {
        public class MonitorDependencyObject : DependencyObject, System.ComponentModel.INotifyPropertyChanged
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            public static readonly DependencyProperty validatedProperty = DependencyProperty.Register("validatedProperty", typeof(object), typeof(MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnValidatedChanged)));

            private static void OnValidatedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (d is MonitorDependencyObject o)
                {
                    o.OnPropertyChanged("validated");
                }
            }

            public object validated
            {
                get
                {
                    return GetValue(validatedProperty);
                }
                set
                {
                    if (object.Equals(validated, value)) return;
                    SetValue(validatedProperty, value);
                    OnPropertyChanged("validated");
                }
            }
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Accepts any non-null object in values[0] and reads no validate flag.
            if (values.IsNullOrEmpty()) return null;
            var subtitle = values[0];
            if (subtitle == null) return null;

            var ods = ObjectDisplayCollection_FromObjectConverter.ConvertObjectToObjectDisplayCollection(subtitle);

            List<object> retOds = new List<object>();
            var validationManager = Singleton<Code.MainPlayer.AssetMetadataValidations.ValidationManager>.Instance;

            var featureMgr = Singleton<CommonClass.Applications.FeaturesMgr>.Instance;
            foreach (var od in ods)
            {
                var prop = od.ownerObject
                    ?.GetType()
                    ?.GetProperty(od.path);
                if (prop == null || prop.GetCustomAttributes(typeof(Asset.ExcludedInAssetMetadataWindowAttribute), true).IsNullOrEmpty()) {
                    // The detected-language row is dropped entirely while the feature is disabled.
                    // When it is enabled, the row gets a monitor on externalSubtitlesValidated
                    // that refreshes extData exactly as the video converter does.
                    if (od.path == nameof(Asset.ExternalSubtitle.detectedLanguage))
                    {
                        if (!featureMgr.IsEnable(CommonClass.Applications.FeaturesMgr.Feature.share_maint_5551_subtitle_language_detection))
                        {
                            continue;
                        }
                        var monitorDepObj = new MonitorDependencyObject();
                        var validateBinding = new Binding(nameof(Code.MainPlayer.AssetMetadataValidations.ValidationManager.externalSubtitlesValidated));
                        validateBinding.Source = validationManager;
                        BindingOperations.SetBinding(monitorDepObj, MonitorDependencyObject.validatedProperty, validateBinding);
                        monitorDepObj.PropertyChanged += (sender, e) =>
                        {
                            if (e.PropertyName == nameof(MonitorDependencyObject.validated))
                            {
                                od.extData = new object();
                            }
                        };
                        od.extData2 = monitorDepObj;
                    }
                    // The user-defined metadata row is replaced by its raw value rather than an
                    // ObjectDisplay, and is omitted when that value is null. This is why the
                    // result list holds objects of mixed types.
                    if (od.path == nameof(Asset.Subtitle.userDefinedMetadata))
                    {
                        if (od.value != null)
                        {
                            retOds.Add(od.value);
                        }
                    }
                    else
                    {
                        retOds.Add(od);
                    }
                }
            }
            return retOds;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class TimecodeTrackObjectDisplayConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.IsNullOrEmpty()) return null;
            if (values.Length < 2) return null;
            // values[0] must be an Asset.Timecode and values[1] a boxed validate flag, or the
            // result is null.
            var timecode = values[0] as Asset.Timecode;
            if (timecode == null) return null;
            var validate = values[1] as bool?;
            if (!validate.HasValue) return null;

            var ods = ObjectDisplayCollection_FromObjectConverter.ConvertObjectToObjectDisplayCollection(timecode);

            List<object> retOds = new List<object>();

            var validationManager = Singleton<Code.MainPlayer.AssetMetadataValidations.ValidationManager>.Instance;
            foreach (var od in ods)
            {

                var prop = od.ownerObject
                    ?.GetType()
                    ?.GetProperty(od.path);
                if (prop != null)
                {
                    bool isExcludedInWindow = false;
                    bool hasValueChangedDynamically = false;
                    foreach (var cusAttriData in prop.CustomAttributes)
                    {
                        if (cusAttriData.AttributeType == typeof(Asset.ExcludedInAssetMetadataWindowAttribute))
                        {
                            isExcludedInWindow = true;
                            break;
                        }

                        if (cusAttriData.AttributeType == typeof(Asset.ValueChangedDynamicallyAttribute))
                        {
                            hasValueChangedDynamically = true;
                        }
                    }
                    if (isExcludedInWindow)
                    {
                        continue;
                    }

                    if (hasValueChangedDynamically)
                    {
                        AssetMetadataValueChangedHelper.ValidateWhenValueChanged(validationManager, od, validate.Value);
                    }
                }

                // relative_index is never shown. The check comes after revalidation, so the
                // property is still revalidated if it is marked dynamic.
                if (od.path == nameof(Asset.Timecode.relative_index))
                {
                    continue;
                }

                retOds.Add(od);
            }
            return retOds;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// An ObjectDisplay row that also carries a loudness measurement work item.
    /// BOOL_ShouldExpandConverter keeps it collapsed, and the filter converter hides work items
    /// while a filter is active.
    /// </summary>
    public class AssetAudioTrackLoudnessObjectDisplay : IXVELIO.WPF.Bindings.Converters.ObjectDisplay
    {
        Code.MainPlayer.AudioLoudnessManager.LoudnessMeasurementWork _loudnessMeasurementWork;

        public Code.MainPlayer.AudioLoudnessManager.LoudnessMeasurementWork loudnessMeasurementWork
        {
            get
            {
                return _loudnessMeasurementWork;
            }
            set
            {
                // Reassigning the same work item raises no notification.
                if (object.Equals(_loudnessMeasurementWork, value)) return;
                _loudnessMeasurementWork = value;
                OnPropertyChanged(nameof(loudnessMeasurementWork));
            }
        }

        /// <summary>
        /// Copies every ObjectDisplay field shown into a new instance. loudnessMeasurementWork is
        /// left null for the caller to set afterwards.
        /// </summary>
        public static AssetAudioTrackLoudnessObjectDisplay CastFromObjectDisplay(IXVELIO.WPF.Bindings.Converters.ObjectDisplay od)
        {
            var ret = new AssetAudioTrackLoudnessObjectDisplay()
            {
                displayName = od.displayName,
                path = od.path,
                value = od.value,
                valueDisplay = od.valueDisplay,
                ownerObject = od.ownerObject,
                attrs = od.attrs,
                extData = od.extData,
                extData2 = od.extData2,
                monitorDependencyObject = od.monitorDependencyObject
            };

            // The hook is attached only after all fields are copied, so it runs against the copied
            // monitorDependencyObject on the new instance.
            ObjectDisplayCollection_FromObjectConverter.AttachMonitorDependencyObjectPropertyChanged(ret);

            return ret;
        }
    }
}
