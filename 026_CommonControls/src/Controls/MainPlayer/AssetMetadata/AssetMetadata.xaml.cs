/*
 * Hosts the asset metadata view as a user control that wires six routed commands to handlers. It
 * exposes filter, error-only, compare-source and controller properties for its XAML bindings and
 * raises change notifications for them. Commands are bound in the constructor before
 * InitializeComponent. Their CanExecute handlers read the shared player controller and, for the
 * online template, the annotation project login state. Alongside it, a row type pairs a display
 * name with an Asset, and a converter turns an AS_11 object into a list of those rows. A helper
 * attaches a monitor that reruns validation whenever a displayed value changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml;
using System.Runtime;

using System.ServiceModel;
using System.ServiceModel.Description;


using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Transversing;
using IXVELIO.WPF.Bindings.Converters;
using IXVELIO.Validations;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF;

using CommonControls.Controls.MainPlayer.Util.UI;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AssetMetadata;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;

using System.Web;
using System.Windows.Interop;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.CompareFileDifference;
using CommonControls.Code.MainPlayer.DolbyVision.Data;


namespace CommonControls.Controls.MainPlayer.AssetMetadata
{
    /// <summary>
    /// Interaction logic for AssetMetadata.xaml
    /// </summary>
    public partial class AssetMetadata : UserControl, INotifyPropertyChanged
    {


        /// <summary>
        /// Routed commands raised from the XAML. Each is bound to its Executed and CanExecute
        /// handlers in the constructor, so a new command needs both a field here and a
        /// CommandBinding there.
        /// </summary>
        public class Commands
        {
            public static readonly RoutedUICommand SaveCurrentMetadataAsTemplate = new RoutedUICommand("Save Current Metadata As Template", "SaveCurrentMetadataAsTemplate", typeof(Commands));
            public static readonly RoutedUICommand SaveCurrentMetadataAsOnlineTemplate = new RoutedUICommand("Save Current Metadata As Online Template", "SaveCurrentMetadataAsOnlineTemplate", typeof(AssetMetadata));

            public static readonly RoutedUICommand ClearFilteredText = new RoutedUICommand("Clear Filtered Text", "ClearFilteredText", typeof(Commands));

            public static readonly RoutedUICommand ExpandXmlNode = new RoutedUICommand("Expand Xml Node", "ExpandXmlNode", typeof(Commands));
            public static readonly RoutedUICommand CollapseXmlNode = new RoutedUICommand("Collapse Xml Node", "CollapseXmlNode", typeof(Commands));

            public static readonly RoutedUICommand ExportDolbyVisionMetadataXML = new RoutedUICommand("Export Dolby Vision metadata XML", "ExportDolbyVisionMetadataXML", typeof(Commands));
        }

        /// <summary>
        /// Opens the template dialog owned by the floating layout window or the hosting window,
        /// passing false. The online variant below uses the same owner lookup but passes true.
        /// </summary>
        internal void SaveCurrentMetadataAsTemplate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Singleton<ValidationManager>.Instance.OpenSaveCurrentMetadataAsTemplateDialog(WindowHelper.GetLayoutFloatingWindowOrWindow(this), false);
            e.Handled = true;
        }

        internal void SaveCurrentMetadataAsOnlineTemplate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Singleton<ValidationManager>.Instance.OpenSaveCurrentMetadataAsTemplateDialog(WindowHelper.GetLayoutFloatingWindowOrWindow(this), true);
            e.Handled = true;
        }

        /// <summary>
        /// Setting null goes through the filteredText setter, so a change is raised only if the
        /// text was not already null. An empty string counts as different: going from "" to null
        /// still notifies.
        /// </summary>
        internal void ClearFilteredText_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            filteredText = null;
            e.Handled = true;
        }

        /// <summary>
        /// The command parameter may be the TreeViewItem itself or any element inside one. In the
        /// latter case the nearest TreeViewItem ancestor is used. If none is found, the command
        /// does nothing and stays unhandled.
        /// </summary>
        internal void ExpandXmlNode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var parameter = e.Parameter;

            TreeViewItem tvi = parameter as TreeViewItem;
            if (tvi == null)
            {
                FrameworkElement element = parameter as FrameworkElement;
                if (element == null) return;
                tvi = element.FindParent<TreeViewItem>();
            }

            if (tvi == null) return;

            // The attached flag is set on the item before ExpandAll runs, so it is already in
            // place for the expansion that follows.
            tvi.SetValue(IXVELIO.WPF.AttachedProperty.AP_TreeViewItem.ExpandAllWhenPopulatingChildrenProperty, true);
            tvi.ExpandAll();

            e.Handled = true;
        }

        /// <summary>
        /// Finds its TreeViewItem the same way as ExpandXmlNode_Executed but only collapses, and
        /// leaves the expand-all flag that expansion set untouched.
        /// </summary>
        internal void CollapseXmlNode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var parameter = e.Parameter;

            TreeViewItem tvi = parameter as TreeViewItem;
            if (tvi == null)
            {
                FrameworkElement element = parameter as FrameworkElement;
                if (element == null) return;
                tvi = element.FindParent<TreeViewItem>();
            }

            if (tvi == null) return;

            tvi.CollapseAll();

            e.Handled = true;
        }

        /// <summary>
        /// Always enabled. A parameter that is not DolbyVisionEachData is filtered out in the
        /// Executed handler instead.
        /// </summary>
        internal void ExportDolbyVisionMetadataXML_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void ExportDolbyVisionMetadataXML_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Any other parameter type, including null, returns early without marking the event
            // handled.
            DolbyVisionEachData dolbyVisionEachData = e.Parameter as DolbyVisionEachData;

            if (dolbyVisionEachData == null)
            {
                return;
            }

            // The export runs through the shared controller's Dolby Vision manager, which is given
            // the window containing this control.
            AXPlayerController.Instance().dolbyVisionMgr.ExportDolbyVisionMetadataXML(dolbyVisionEachData, Window.GetWindow(this));

            e.Handled = true;
        }


        /// <summary>
        /// Saving a template and clearing the filter are enabled only while the shared controller
        /// holds asset metadata.
        /// </summary>
        internal void SaveCurrentMetadataAsTemplate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AXPlayerController.Instance().assetMetadata != null;
        }

        internal void SaveCurrentMetadataAsOnlineTemplate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both conditions must hold: asset metadata is loaded and the annotation project
            // manager reports a login.
            e.CanExecute = AXPlayerController.Instance().assetMetadata != null && Singleton<CommonControls.Code.MainPlayer.AnnotationProject.AnnotationProjectManager>.Instance.IsLogin;
        }

        internal void ClearFilteredText_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AXPlayerController.Instance().assetMetadata != null;
        }

        internal void ExpandXmlNode_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void CollapseXmlNode_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Keys for the tree view styles. XAML must define and look up these resources with
        /// ComponentResourceKey using this type and the same string, so renaming an id breaks the
        /// lookup.
        /// </summary>
        public static class ResourceKeys
        {
            public static readonly ComponentResourceKey BaseTreeViewItemStyle = new ComponentResourceKey(typeof(ResourceKeys), "BaseTreeViewItemStyle");
            public static readonly ComponentResourceKey RootLevelTreeViewItemStyle = new ComponentResourceKey(typeof(ResourceKeys), "RootLevelTreeViewItemStyle");
            public static readonly ComponentResourceKey SecondLevelTreeViewItemStyle = new ComponentResourceKey(typeof(ResourceKeys), "SecondLevelTreeViewItemStyle");
            public static readonly ComponentResourceKey DefaultTreeViewItemStyle = new ComponentResourceKey(typeof(ResourceKeys), "DefaultTreeViewItemStyle");
            public static readonly ComponentResourceKey TreeViewStyle = new ComponentResourceKey(typeof(ResourceKeys), "TreeViewStyle");

        }

        static AssetMetadata()
        {
            // Makes the control resolve its default style by its own type rather than by
            // UserControl's key, so a theme style keyed by AssetMetadata applies.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AssetMetadata), new FrameworkPropertyMetadata(typeof(AssetMetadata)));
        }

        /// <summary>
        /// Filter text bound from XAML. The ordinal comparison means a case change such as "a" to
        /// "A" raises a change, while assigning an equal string does not.
        /// </summary>
        public string filteredText
        {
            get => filteredText_ ;
            set
            {
                if (string.Equals(filteredText_, value, StringComparison.Ordinal)) return;
                filteredText_ = value;
                OnPropertyChanged(nameof(filteredText));
            }
        }
        private string filteredText_ ;

        /// <summary>
        /// Each property below notifies only when its value actually changes, so repeated
        /// assignments of the same value do not refresh bindings.
        /// </summary>
        public bool showFieldsWithErrorOnly
        {
            get => showFieldsWithErrorOnly_;
            set
            {
                if (showFieldsWithErrorOnly_ == value) return;
                showFieldsWithErrorOnly_ = value;
                OnPropertyChanged(nameof(showFieldsWithErrorOnly));
            }
        }
        private bool showFieldsWithErrorOnly_;

        public bool forCompareSource
        {
            get => forCompareSource_;
            set
            {
                if (forCompareSource_ == value) return;
                forCompareSource_ = value;
                OnPropertyChanged(nameof(forCompareSource));
            }
        }
        private bool forCompareSource_;

        /// <summary>
        /// Holds the shared controller and its comparison manager, exposed as properties so XAML
        /// can bind through them.
        /// </summary>
        public AXPlayerController axPlayerController
        {
            get => axPlayerController_;
            set
            {
                if (Equals(axPlayerController_, value)) return;
                axPlayerController_ = value;
                OnPropertyChanged(nameof(axPlayerController));
            }
        }
        private AXPlayerController axPlayerController_;

        public CompareFileDifferenceManager compareFileDifferenceManager
        {
            get => compareFileDifferenceManager_;
            set
            {
                if (Equals(compareFileDifferenceManager_, value)) return;
                compareFileDifferenceManager_ = value;
                OnPropertyChanged(nameof(compareFileDifferenceManager));
            }
        }
        private CompareFileDifferenceManager compareFileDifferenceManager_;


        public AssetMetadata()
        {
            // Both references are set before InitializeComponent, so bindings created while the
            // XAML loads already see them. The comparison manager is copied once here from the
            // controller.
            axPlayerController = AXPlayerController.Instance();
            compareFileDifferenceManager = axPlayerController.compareFileDifferenceManager;

            // Bindings are added before the XAML loads so that commands raised from its elements
            // reach these handlers through this control.
            this.CommandBindings.Add(
               new CommandBinding(Commands.SaveCurrentMetadataAsTemplate, SaveCurrentMetadataAsTemplate_Executed, SaveCurrentMetadataAsTemplate_CanExecute));
            this.CommandBindings.Add(
               new CommandBinding(Commands.SaveCurrentMetadataAsOnlineTemplate, SaveCurrentMetadataAsOnlineTemplate_Executed, SaveCurrentMetadataAsOnlineTemplate_CanExecute));

            this.CommandBindings.Add(
               new CommandBinding(Commands.ClearFilteredText, ClearFilteredText_Executed, ClearFilteredText_CanExecute));

            this.CommandBindings.Add(
               new CommandBinding(Commands.ExpandXmlNode, ExpandXmlNode_Executed, ExpandXmlNode_CanExecute));
            this.CommandBindings.Add(
               new CommandBinding(Commands.CollapseXmlNode, CollapseXmlNode_Executed, CollapseXmlNode_CanExecute));

            this.CommandBindings.Add(
               new CommandBinding(Commands.ExportDolbyVisionMetadataXML, ExportDolbyVisionMetadataXML_Executed, ExportDolbyVisionMetadataXML_CanExecute));



            InitializeComponent();
        }


        #region --- --- --- INotifyPropertyChanged Implementation. --- --- ---

#pragma warning disable 67

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

#pragma warning restore

        /// <summary>
        ///     Perform the OnPropertyChanged() operation.
        /// </summary>
        /// <param name="propertyName">Parameter 'propertyName'.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the call does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion //INotifyPropertyChanged Implementation.
    }


    /// <summary>
    /// One row of the AS_11 asset list: a label and the Asset it labels, both notifying on change.
    /// </summary>
    public class PropAssetDisplay : INotifyPropertyChanged
    {
        public string displayName
        {
            get => displayName_;
            set
            {
                if (string.Equals(displayName_, value, StringComparison.Ordinal)) return;
                displayName_ = value;
                OnPropertyChanged(nameof(displayName));
            }
        }
        private string displayName_;

        public Asset asset
        {
            get => asset_;
            set
            {
                if (Equals(asset_, value)) return;
                asset_ = value;
                OnPropertyChanged(nameof(asset));
            }
        }
        private Asset asset_;


        #region --- --- --- INotifyPropertyChanged Implementation. --- --- ---

#pragma warning disable 67

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

#pragma warning restore

        /// <summary>
        ///     Perform the OnPropertyChanged() operation.
        /// </summary>
        /// <param name="propertyName">Parameter 'propertyName'.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion //INotifyPropertyChanged Implementation.
    }


    public class AssetMetadataValueChangedHelper
    {
        public enum PropertyValueChangedType
        {
            Value,
        }


        /// <summary>
        /// Attaches a monitor to one displayed field and binds the monitor's Value property to
        /// l.value. Each time that value changes, the validator for l's owner object and path,
        /// chosen with forCompareSource, checks the new value.
        /// </summary>
        public static void ValidateWhenValueChanged(ValidationManager vm, ObjectDisplay l, bool forCompareSource)
        {
            var propertyValueChangedMonitor = new IXVELIO.WPF.PropertyValueChangedMonitor.PropertyValueChangedMonitor<PropertyValueChangedType>();

            propertyValueChangedMonitor.RegisterProperty(PropertyValueChangedType.Value, typeof(object), (dp, obj) =>
            {
                // This binding on the monitor's property is what detects edits to l.value; the
                // monitor supplies the target object and property.
                BindingOperations.SetBinding(obj, dp, new Binding(nameof(l.value)) { Source = l });
            });

            propertyValueChangedMonitor.PropertyValueChanged +=
               (sender, e) =>
               {
                   if (e.PropertyName == PropertyValueChangedType.Value)
                   {
                       // Having no validator for this owner and path is allowed: validation is
                       // skipped, but extData is still replaced.
                       var validator = vm.GetValidator(l.ownerObject, l.path, forCompareSource);
                       if (validator != null)
                           validator.Validate(l.value);

                       // A new object gives extData a different reference on every value change,
                       // even when no validator ran.
                       l.extData = new object();
                   }
               };

            // Stored on l so the monitor stays reachable as long as l does; otherwise only this
            // method's local would hold it.
            l.extData2 = propertyValueChangedMonitor;
        }
    }

    /// <summary>
    /// One-way converter from an AS_11 object to a list of PropAssetDisplay rows. ConvertBack
    /// throws, so it must not be used in a two-way binding.
    /// </summary>
    public class Assets_FromAS11Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other value, including null, yields null rather than an empty list.
            if (!(value is AS_11)) return null;

            var list = new List<PropAssetDisplay>();

            // Uses TypeDescriptor, so rows follow the properties and order it reports for the
            // object.
            foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(value))
            {
                var propUserInterface = new PropAssetDisplay();
                // The first DescriptionAttribute supplies the label. Without one the property name
                // is shown, so a property Foo with no description is labelled Foo.
                var attribute = propertyDescriptor.Attributes.OfType<DescriptionAttribute>().FirstOrDefault();
                if (attribute != null)
                {
                    propUserInterface.displayName = attribute.Description;
                }
                else
                {
                    propUserInterface.displayName = propertyDescriptor.Name;
                }

                var propValue = propertyDescriptor.GetValue(value);
                // Properties that are not Asset still get a row, with a null asset.
                propUserInterface.asset = propValue as Asset;

                list.Add(propUserInterface);
            }

            return list;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
