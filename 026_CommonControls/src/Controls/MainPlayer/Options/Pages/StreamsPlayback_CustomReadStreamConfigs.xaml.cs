/*
 * Manages the list of custom read stream configurations shown in the DG_CustomReadStreamConfigs
 * grid, whose DataContext is the collection itself. Add, Remove and Edit reach the control as
 * routed commands. Add and Edit open a StreamsPlayback_CustomReadStreamConfigs_Item in a sized
 * modal dialog and change the collection only when the dialog returns true. Edit works on a JSON
 * clone and writes it back in place. When the edited item was the active custom config and its
 * name changed, Edit also renames the active config held in the StreamsPlayback dependency
 * property.
 */
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXVELIO;
using IXVELIO.Object;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF;
using IXVELIO.WPF.Commands;
using CommonControls.resources;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    public partial class StreamsPlayback_CustomReadStreamConfigs : UserControl
    {
        //=================================
        // 'INotifyPropertyChanged' related
        //=================================
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; both the dependency property callbacks and
        /// the CLR setters route through it.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// ReadOnly defaults to false. The change callback raises PropertyChanged even when the
        /// value arrives through SetValue or a binding, because those bypass the CLR setter below.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register(nameof(ReadOnly), typeof(bool), typeof(StreamsPlayback_CustomReadStreamConfigs), new PropertyMetadata(false, ReadOnlyPropertyChanged));
        private static void ReadOnlyPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            (element as StreamsPlayback_CustomReadStreamConfigs)?.OnPropertyChanged(nameof(ReadOnly));
        }
        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set
            {
                if (ReadOnly == value) return;

                SetValue(ReadOnlyProperty, value);
                OnPropertyChanged(nameof(ReadOnly));
            }
        }

        /// <summary>
        /// Holds the settings whose activeReadStreamConfig Edit_Executed may rename. It is null by
        /// default, and then edits never touch the active config.
        /// </summary>
        public static readonly DependencyProperty StreamsPlaybackProperty = DependencyProperty.Register(nameof(StreamsPlayback), typeof(AppSettings.StreamsPlayback), typeof(StreamsPlayback_CustomReadStreamConfigs), new PropertyMetadata(null, StreamsPlaybackPropertyChanged));
        private static void StreamsPlaybackPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            (element as StreamsPlayback_CustomReadStreamConfigs)?.OnPropertyChanged(nameof(StreamsPlayback));
        }
        public AppSettings.StreamsPlayback StreamsPlayback
        {
            get { return (AppSettings.StreamsPlayback)GetValue(StreamsPlaybackProperty); }
            set
            {
                if (Equals(value, StreamsPlayback)) return;

                SetValue(StreamsPlaybackProperty, value);
                OnPropertyChanged(nameof(StreamsPlayback));
            }
        }
        //=================================

        public StreamsPlayback_CustomReadStreamConfigs()
        {
            // Bindings are registered before InitializeComponent. Add has no CanExecute handler,
            // so it is always enabled; Remove is enabled only when the grid has a selection, and
            // Edit always is.
            CommandBindings.Add(new CommandBinding(ListRoutedUICommands.Add, Add_Executed));
            CommandBindings.Add(new CommandBinding(ListRoutedUICommands.Remove, Remove_Executed, Remove_CanExecute));

            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Edit, Edit_Executed, Edit_CanExecute));

            InitializeComponent();
        }

        private void Add_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Add();
        }

        internal void Remove_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Remove();
        }

        internal void Remove_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DataGrid_HasSelectedItems();
        }

        /// <summary>
        /// Wraps the given editor control in a dialog owned by this control's window and turns off
        /// size-to-content. The dialog opens at 640 by 500, with a floor of 600 by 400.
        /// </summary>
        private IXVELIO.WPF.Windows.RWindow.RWindow PrepareWindowForAddOrEditConfig(object control)
        {
            var window = IXVELIO.WPF.Windows.RWindow.RWindow.WindowWrapperForDialog(control, Window.GetWindow(this));
            window.SizeToContent = SizeToContent.Manual;
            window.Width  = 640;
            window.MinWidth = 600;
            window.Height = 500;
            window.MinHeight = 400;

            return window;
        }

        internal void Edit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Edits the config passed as the command parameter; a parameter of any other type, or
        /// none, is ignored.
        /// </summary>
        internal void Edit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //=============================
            // Get parameter
            //=============================
            var item = e.Parameter as AppSettings.StreamsPlayback.ReadStreamConfig;
            if (item == null) return;
            //=============================
            //-----------------------------

            var readStreamConfigs = GetData();

            //======================================================
            // Create 'ReadStreamConfig_Item', adn show up as dialog
            //======================================================
            var readStreamConfig_Item = new StreamsPlayback_CustomReadStreamConfigs_Item(StreamsPlayback_CustomReadStreamConfigs_Item.DataMode.Edit)
            {
                ReadStreamConfigs = readStreamConfigs,

                ReadStreamConfig_OriginSource = item,

                ReadStreamConfig = item.CloneByJsonSerialization(false, jsonSerializerSettings =>
                {
                    // The dialog edits a JSON clone, so a cancelled dialog leaves the stored item
                    // as it was.
                    jsonSerializerSettings.ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace; // New list will not append to old list!
                })
            };

            // Passing the original item as ReadStreamConfig_OriginSource lets the dialog's
            // duplicate-name check skip it, so saving without renaming is accepted.
            var window = PrepareWindowForAddOrEditConfig(readStreamConfig_Item);
            window.Title = Strings.StreamsPlayback_ReadStreamConfig_Edit_WindowTitle;

            // Only a true DialogResult, which the editor's OK handler sets after validation,
            // applies the edit; false and null are both treated as cancel.
            if (window.ShowDialog().GetValueOrDefault())
            {
                // The index is looked up from the original reference, so the clone goes back at
                // the same position.
                var index = readStreamConfigs.IndexOf(item);

                //===========================================================
                // Detect whether the original item is current active config
                //===========================================================
                bool currentReadStreamConfig_IsChanged = false; // Initial as not changed

                if (StreamsPlayback != null)
                {
                    var activeReadStreamConfig = StreamsPlayback.activeReadStreamConfig;

                    // Example: the active config is custom and named "Night". If the user renames
                    // item "Night" to "Late", the flag is set and the active ConfigName becomes
                    // "Late" below. Keeping the name "Night", or editing another item, leaves the
                    // flag false.
                    if ((activeReadStreamConfig != null) &&
                        (activeReadStreamConfig.IsFromCustom == true) &&
                        (activeReadStreamConfig.ConfigName == item.Name) &&
                        (activeReadStreamConfig.ConfigName != readStreamConfig_Item.ReadStreamConfig.Name))
                    {
                        currentReadStreamConfig_IsChanged = true;
                    }
                }
                //===========================================================
                //-----------------------------------------------------------

                readStreamConfigs[index] = readStreamConfig_Item.ReadStreamConfig;   // Replace old item with new item

                // The flag is set only when StreamsPlayback is non-null, so dereferencing it here
                // is covered. The rename runs after the list replacement, so the list and the
                // active config both carry the new name.
                if (currentReadStreamConfig_IsChanged && (StreamsPlayback.activeReadStreamConfig != null))
                {
                    StreamsPlayback.activeReadStreamConfig.ConfigName = readStreamConfig_Item.ReadStreamConfig.Name; // Apply updated name to active read stream config
                }
            }
            //======================================================
            //------------------------------------------------------
        }

        /// <summary>
        /// The control's DataContext is expected to be the config collection; any other DataContext
        /// yields null.
        /// </summary>
        private ExObservableCollection<AppSettings.StreamsPlayback.ReadStreamConfig> GetData()
        {
            return DataContext as ExObservableCollection<AppSettings.StreamsPlayback.ReadStreamConfig>;
        }

        /// <summary>
        /// Treats any non-null result from GetSelectedItems as a selection; both Remove_CanExecute
        /// and Remove rely on this.
        /// </summary>
        private bool DataGrid_HasSelectedItems()
        {
            return (DG_CustomReadStreamConfigs.GetSelectedItems() != null);
        }

        private IEnumerable<AppSettings.StreamsPlayback.ReadStreamConfig> DataGrid_GetSelectedItems()
        {
            // OfType drops selected entries that are not ReadStreamConfig instances. The result is
            // evaluated lazily, when the caller enumerates it.
            return DG_CustomReadStreamConfigs.GetSelectedItems().OfType<AppSettings.StreamsPlayback.ReadStreamConfig>();
        }

        private void Add()
        {
            //======================================================
            // Create 'ReadStreamConfig_Item', adn show up as dialog
            //======================================================
            var readStreamConfigs = GetData();

            // In Add mode the editor starts from a new config and has no origin source, so the
            // duplicate-name check compares against every existing entry.
            var readStreamConfig_Item = new StreamsPlayback_CustomReadStreamConfigs_Item(StreamsPlayback_CustomReadStreamConfigs_Item.DataMode.Add)
            {
                ReadStreamConfigs = readStreamConfigs
            };

            var window = PrepareWindowForAddOrEditConfig(readStreamConfig_Item);
            window.Title = Strings.StreamsPlayback_ReadStreamConfig_Add_WindowTitle;

            if (window.ShowDialog().GetValueOrDefault())
            {
                // The new config is appended at the end of the list only after the editor accepted
                // it.
                readStreamConfigs.Add(readStreamConfig_Item.ReadStreamConfig);
            }
            //======================================================
            //------------------------------------------------------
        }

        private void Remove()
        {
            if (DataGrid_HasSelectedItems() == false) return;

            var selectedItems = DataGrid_GetSelectedItems();
            var readStreamConfigs = GetData();

            readStreamConfigs.RemoveRange(selectedItems);
        }
        /// <summary>
        /// Moves the selected configs within the collection through Shift, upwards by default and
        /// downwards when isMoveDown is true.
        /// </summary>
        private void Move(bool isMoveDown = false)
        {
            var readStreamConfigs = GetData();
            var selectedItems = DataGrid_GetSelectedItems();

            readStreamConfigs.Shift(selectedItems, isMoveDown);
        }
    }
}
