/*
 * WPF converters that turn audio metadata objects into lists the asset metadata view can display.
 * The Dolby E and Dolby Atmos master converters expand their object into ObjectDisplay entries.
 * Each replaces one collection-valued entry with an ObjectDisplayForCollectionData, which keeps
 * its value in step with the owner's property through a binding on a private
 * MonitorDependencyObject. The other two converters build header text: one for a
 * channel-information row and one numbering an MCA channel label by its position under its parent
 * tree item. Each ConvertBack throws NotSupportedException, so these converters only work one way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows;
using S = CommonControls.Code.MainPlayer.Data.AssetMetadata.Audio;
using AX = CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using StringHelpers = IXVELIO.DataTypeHandle.StringExtensions;
using static IXVELIO.DataTypeHandle.EnumerableExtensions;
using IXVELIO.WPF.Bindings.Converters;
using IXVELIO.WPF.Transversing;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using IXVELIO.Object;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using static CommonControls.Controls.MainPlayer.AssetMetadata.AssetAudioTrackLoudnessObjectDisplay;

namespace CommonControls.Controls.MainPlayer.AssetMetadata
{
    /// <summary>
    /// Display item for a collection-valued property. AttachValueBinding must be called after
    /// ownerObject and path are set so that value tracks ownerObject's property named by path.
    /// </summary>
    public class ObjectDisplayForCollectionData : ObjectWithApplyDefaultValue
    {
        private string _displayName;
        public string displayName
        {
            get
            {
                return _displayName;
            }

            set
            {
                // Ordinal comparison, so a change in letter case alone still counts as a new value
                // and notifies.
                if (String.Equals(_displayName, value, StringComparison.Ordinal))
                {
                    return;
                }


                _displayName = value;
                OnPropertyChanged(nameof(displayName));
            }
        }

        private string _path;
        public string path
        {
            get
            {
                return _path;
            }

            set
            {
                if (String.Equals(_path, value, StringComparison.Ordinal))
                {
                    return;
                }


                _path = value;
                OnPropertyChanged(nameof(path));
            }
        }

        private object _ownerObject;
        public object ownerObject
        {
            get
            {
                return _ownerObject;
            }

            set
            {
                if (Object.Equals(_ownerObject, value))
                {
                    return;
                }


                _ownerObject = value;
                OnPropertyChanged(nameof(ownerObject));
            }
        }

        private object _value;
        public object value
        {
            get
            {
                return _value;
            }

            set
            {
                // Object.Equals is used because value can be any type, including boxed numbers,
                // which compare by content rather than by reference.
                if (Object.Equals(_value, value))
                {
                    return;
                }


                _value = value;
                OnPropertyChanged(nameof(this.value));
            }
        }

        /// <summary>
        /// Bridges a WPF binding to INotifyPropertyChanged: a binding pushes into
        /// valueChangedProperty, and the change callback turns that into a PropertyChanged event
        /// that plain code can subscribe to.
        /// </summary>
        public class MonitorDependencyObject: DependencyObject, INotifyPropertyChanged
        {
#pragma warning disable 0067
            public event PropertyChangedEventHandler PropertyChanged;
#pragma warning restore 0067

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// A binding writes through SetValue directly and skips the CLR wrapper below, so the
            /// metadata callback is what reports binding-driven changes.
            /// </summary>
            public static readonly DependencyProperty valueChangedProperty =
            DependencyProperty.Register(
                nameof(valueChangedProperty),
                typeof(object),
                typeof(MonitorDependencyObject),
                new FrameworkPropertyMetadata(OnValueChanged)
            );

            private static void OnValueChanged(
                DependencyObject d,
                DependencyPropertyChangedEventArgs e
            )
            {
                // The callback is static and shared by every instance, so the sender is cast back
                // to find which monitor changed.
                if (!(d is MonitorDependencyObject monitor))
                {
                    return;
                }

                monitor.OnPropertyChanged(nameof(valueChanged));
            }

            public object valueChanged
            {
                get
                {
                    return GetValue(valueChangedProperty);
                }
                set
                {
                    // Skips SetValue when the new value equals the current one, so assigning the
                    // same object through the wrapper raises nothing.
                    if (Object.Equals(valueChanged, value))
                    {
                        return;
                    }

                    SetValue(valueChangedProperty, value);
                    OnPropertyChanged(nameof(valueChanged));
                }

            }
        }

        /// <summary>
        /// Holds the monitor created by AttachValueBinding; referenced from here, the monitor and
        /// its binding stay reachable as long as this item is.
        /// </summary>
        public MonitorDependencyObject monitorDependencyObject;

        public void AttachValueBinding()
        {
            var monitorDependencyObject = new MonitorDependencyObject();
            // The path is built once from path's current text; for path "Programs" the binding
            // reads this.ownerObject.Programs. Changing path later does not retarget it.
            Binding binding = new Binding($"ownerObject.{path}") { Source = this };
            BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.valueChangedProperty, binding);
            monitorDependencyObject.PropertyChanged += (sender, e) =>
            {
                // Only valueChanged notifications are copied back, so value follows whatever the
                // owner's property currently holds.
                if (e.PropertyName == "valueChanged")
                {
                    this.value = monitorDependencyObject.valueChanged;
                }
            };

            this.monitorDependencyObject = monitorDependencyObject;
        }
    }

    /// <summary>
    /// Expands Dolby E metadata into display entries, returning null for null or any other input
    /// type.
    /// </summary>
    public class DolbyEObjectDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AX.DolbyEMetadata dolbyEMetadata = value as AX.DolbyEMetadata;
            if (dolbyEMetadata == null)
            {
                return null;
            }

            List<ObjectDisplay> ods = 
                ObjectDisplayCollection_FromObjectConverter.ConvertObjectToObjectDisplayCollection(dolbyEMetadata);

            List<object> objectCollection = new List<object>();
            foreach (var od in ods)
            {
                // Only the Programs entry is replaced, by a collection item labelled "Programs"
                // that carries the same owner, path and starting value; every other entry passes
                // through unchanged and in its original order.
                if (od.path == nameof(dolbyEMetadata.Programs))
                {
                    ObjectDisplayForCollectionData od2 = new ObjectDisplayForCollectionData
                    {
                        displayName = "Programs",
                        ownerObject = od.ownerObject,
                        path = od.path,
                        value = od.value
                    };

                    // Without this call the item's value would stay frozen at the snapshot taken
                    // when the list was built.
                    od2.AttachValueBinding();
                    objectCollection.Add(od2);
                }
                else
                {
                    objectCollection.Add(od);
                }
            }

            return objectCollection;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class DolbyAtmosMasterMetadataDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AX.DolbyAtmosMasterMetadata dolbyAtmosMasterMetadata = value as AX.DolbyAtmosMasterMetadata;
            if (dolbyAtmosMasterMetadata == null)
            {
                return null;
            }

            List<ObjectDisplay> ods = ObjectDisplayCollection_FromObjectConverter.ConvertObjectToObjectDisplayCollection(dolbyAtmosMasterMetadata);
            List<object> objectCollection = new List<object>();
            foreach (var od in ods)
            {
                // Same pattern as the Dolby E converter, applied to the Channel_Information entry
                // under the label "Channel Information".
                if (od.path == nameof(dolbyAtmosMasterMetadata.Channel_Information))
                {
                    ObjectDisplayForCollectionData od2 = new ObjectDisplayForCollectionData
                    {
                        displayName = "Channel Information",
                        ownerObject = od.ownerObject,
                        path = od.path,
                        value = od.value
                    };

                    od2.AttachValueBinding();
                    objectCollection.Add(od2);
                }
                else
                {
                    objectCollection.Add(od);
                }
            }

            return objectCollection;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class DolbyAtmosMasterMetadataChannelDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var channelInformation = value as 
                AX.DolbyAtmosMasterMetadata.ChannelInformation;
            if (channelInformation == null)
            {
                return null;
            }

            // Builds "Channel N" and appends the trimmed Name and Group_Name when IsNullOrEmpty
            // with true reports them as not empty; for index 3, Name " L " and an empty Group_Name
            // the result is "Channel 3, L".
            string returnS = $"Channel {channelInformation.Source_Channel_Index}";
            if (!StringHelpers.IsNullOrEmpty(channelInformation.Name, true))
            {
                returnS = $"{returnS}, {channelInformation.Name.Trim()}";
            }

            if (!StringHelpers.IsNullOrEmpty(channelInformation.Group_Name, true))
            {
                returnS = $"{returnS}, {channelInformation.Group_Name.Trim()}";
            }

            return returnS;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class MCAChannelLabelTitleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string defaultS = "MCA Channel Label";
            // Expects the tree item in values[0] and the label in values[1]; fewer than two
            // values, or any failed lookup below, yields the plain title with no number.
            if (values.IsNullOrEmpty() || values.Count() < 2)
            {
                return defaultS;
            }

            System.Windows.Controls.TreeViewItem target = values[0] as System.Windows.Controls.TreeViewItem;
            if (target == null)
            {
                return defaultS;
            }

            // The number comes from the parent tree item's ItemsSource, so a label shown outside a
            // nested TreeViewItem gets no number.
            System.Windows.Controls.TreeViewItem parentItem = target.FindParent<System.Windows.Controls.TreeViewItem>();
            if (parentItem == null)
            {
                return defaultS;
            }

            var mcacl = values[1] as S.MCAChannelLabel;
            if (mcacl == null)
            {
                return defaultS;
            }

            if (parentItem.ItemsSource == null)
            {
                return defaultS;
            }

            // OfType drops items of other types before counting, so the number is the label's
            // position among the labels only.
            List<S.MCAChannelLabel> items = parentItem.ItemsSource.OfType<S.MCAChannelLabel>().ToList();
            if (items.IsNullOrEmpty())
            {
                return defaultS;
            }

            // Stops at the first element for which == matches the label; -1 means it was not
            // found.
            int index = -1;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] == mcacl)
                {
                    index = i;
                    break;
                }
            }

            // Zero-based: the first label in the list becomes "MCA Channel Label #0".
            if (index >= 0)
            {
                return defaultS + $" #{index}";
            }

            return defaultS;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
