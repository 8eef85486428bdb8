/*
 * A templated user control that shows a package's composition playlists in a list whose template
 * part is named LB_CPL. It exposes the package, a default playlist id and the selected item as
 * bindable dependency properties. When the list loads, the default playlist is selected and its
 * row expanded. Routed commands expand or collapse every row or close the host window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF;
using IXVELIO.WPF.Transversing;
using CommonControls.Code.PackageReader.Datas;

namespace CommonControls.Controls.MainPlayer.PackageReader.PackageReaderGrid
{
    public partial class PackageReaderGrid : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Names of template parts looked up in OnApplyTemplate and in the visual tree; they must
        /// match the x:Name values used in the template.
        /// </summary>
        public class ControlsName
        {
            public const string LB_CPL = "LB_CPL";
            public const string Btn_expand = "Btn_expand";
        }

        /// <summary>
        /// Routed commands with localized text; the handlers are attached in the constructor, so
        /// they work for any command source inside this control.
        /// </summary>
        public class Commands
        {
            public static RoutedUICommand ExpandAll = new RoutedUICommand(CommonControls.resources.Strings.PackageReaderGrid_ExpandAll, "ExpandAll", typeof(Commands));
            public static RoutedUICommand CollapseAll = new RoutedUICommand(CommonControls.resources.Strings.PackageReaderGrid_CollapseAll, "CollapseAll", typeof(Commands));
        }

        public static class ResourceKeys
        {
            /// <summary>
            /// Lets theme dictionaries define the segment item template under a key tied to this
            /// control's type.
            /// </summary>
            public static readonly ComponentResourceKey SegmentItemTemplate = new ComponentResourceKey(typeof(ResourceKeys), "SegmentItemTemplate");
        }

        static PackageReaderGrid()
        {
            // Only PackageData has a change callback; the other two properties use default
            // metadata.
            PackageDataProperty = DependencyProperty.Register("PackageData", typeof(AData), typeof(PackageReaderGrid), new PropertyMetadata(null, PackageDataPropertyChanged));
            DefaultCPLIDProperty = DependencyProperty.Register("DefaultCPLID", typeof(string), typeof(PackageReaderGrid));
            SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(PackageReaderGrid));

            // Makes WPF apply the style keyed by this control's type from the theme resources.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PackageReaderGrid), new FrameworkPropertyMetadata(typeof(PackageReaderGrid)));
        }

        #region PackageDataProperty

        public static readonly DependencyProperty PackageDataProperty;

        [Bindable(true)]
        public AData PackageData
        {
            get { return (AData)GetValue(PackageDataProperty); }
            set
            {
                // WPF bindings call SetValue directly and skip this setter, so PropertyChanged is
                // raised only when code assigns the CLR property.
                if (Equals(PackageData, value))
                {
                    return;
                }

                SetValue(PackageDataProperty, value);

                OnPropertyChanged(nameof(PackageData));
            }
        }

        /// <summary>
        /// The new value is read but not used; changes need no further work here.
        /// </summary>
        private static void PackageDataPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var value = e.NewValue;
        }

        #endregion

        #region DefaultCPLIDProperty

        public static readonly DependencyProperty DefaultCPLIDProperty;

        [Bindable(true)]
        public string DefaultCPLID
        {
            get { return (string)GetValue(DefaultCPLIDProperty); }
            set
            {
                // Ordinal comparison means ids that differ only in case count as different and
                // trigger a change.
                if (string.Equals(DefaultCPLID, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(DefaultCPLIDProperty, value);

                OnPropertyChanged(nameof(DefaultCPLID));
            }
        }

        #endregion

        #region SelectedItemProperty

        public static readonly DependencyProperty SelectedItemProperty;

        [Bindable(true)]
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set
            {
                if (Equals(SelectedItem, value))
                {
                    return;
                }

                SetValue(SelectedItemProperty, value);

                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        #endregion

        #region LB_CPL

        /// <summary>
        /// Set in OnApplyTemplate; stays null if the template has no part named LB_CPL, in which
        /// case expand and collapse do nothing.
        /// </summary>
        private ListBox LB_CPL;

        #endregion

        public PackageReaderGrid()
        {
            // Command bindings are added before InitializeComponent, so they are in place before
            // any XAML-defined content can raise these commands.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, Close_Executed));

            this.CommandBindings.Add(new CommandBinding(Commands.ExpandAll, ExpandAll_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.CollapseAll, CollapseAll_Executed));

            InitializeComponent();
        }

        private void PackageReaderGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // With an empty default id the current selection is kept; otherwise the playlist with
            // that id is looked up in PackageData.
            if (StringExtensions.IsNullOrEmpty(DefaultCPLID, false)) return;
            SelectedItem = PackageData.GetCPLById(DefaultCPLID);
        }

        public override void OnApplyTemplate()
        {
            // Template parts exist only after the template is applied, which is why the list is
            // fetched here rather than in the constructor.
            LB_CPL = GetTemplateChild(ControlsName.LB_CPL) as ListBox;
            if (LB_CPL != null)
            {
                // Selects the first playlist first; the Loaded handler below may then replace the
                // selection with the default playlist.
                LB_CPL.SelectedIndex = 0;
                LB_CPL.Loaded += (sender, e) =>
                {
                    if (!StringExtensions.IsNullOrEmpty(DefaultCPLID, false))
                        SelectedItem = PackageData.GetCPLById(DefaultCPLID);

                    // ContainerFromItem returns null when no container has been generated for the
                    // item, for example with an empty list, so nothing is expanded then.
                    if (LB_CPL.ItemContainerGenerator.ContainerFromItem(LB_CPL.SelectedItem) is FrameworkElement item)
                    {
                        // Only the toggle named Btn_expand inside the selected row is marked
                        // expanded, so just that one playlist opens on load.
                        var toggle = item.FindVisualChild<ToggleButton>(element => element.Name == ControlsName.Btn_expand);
                        if (toggle != null)
                            toggle.SetValue(IXVELIO.WPF.AttachedProperty.AP_FrameworkElement.IsExpandedProperty, true);
                    }
                };
            }

            base.OnApplyTemplate();
        }

        private void ExpandOrCollapseAll(bool isExpand = true)
        {
            if (LB_CPL == null)
            {
                return;
            }

            // Only toggles present in the visual tree at call time are changed, so rows without
            // generated containers keep their state.
            foreach (var chechBox in LB_CPL.FindVisualChildren<ToggleButton>(false, element => element.Name == ControlsName.Btn_expand))
            {
                chechBox.SetValue(IXVELIO.WPF.AttachedProperty.AP_FrameworkElement.IsExpandedProperty, isExpand);
            }
        }

        private void ExpandAll()
        {
            ExpandOrCollapseAll(true);
        }

        private void CollapseAll()
        {
            ExpandOrCollapseAll(false);
        }

        internal void ExpandAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ExpandAll();
        }

        internal void CollapseAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CollapseAll();
        }

        internal void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // GetWindow returns null when the control is not hosted in a Window, and the
            // null-conditional call then does nothing.
            var window = Window.GetWindow(this);
            window?.Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps a handler removed on another thread between the
            // null check and the call from causing a null invocation.
            PropertyChangedEventHandler temp = PropertyChanged;
            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
