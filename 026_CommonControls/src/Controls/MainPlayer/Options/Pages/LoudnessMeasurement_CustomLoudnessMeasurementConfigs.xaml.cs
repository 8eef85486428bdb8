/*
 * The control edits the list of custom loudness measurement configs held in its DataContext as an
 * ExObservableCollection. The constructor binds routed list commands (add, remove, move up/down,
 * edit) to handlers that act on that collection and on the rows selected in DG_Measurements. Add
 * and edit open the item editor in a modal wrapper window. The collection changes only when that
 * dialog returns true. Edits are made on a JSON clone, and the clone replaces the original only on
 * confirm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.resources;
using Newtonsoft.Json;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Windows.RWindow;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// Interaction logic for LoudnessMeasurement_CustomLoudnessMeasurementConfigs.xaml
    /// </summary>
    public partial class LoudnessMeasurement_CustomLoudnessMeasurementConfigs : UserControl, INotifyPropertyChanged
    {
        public LoudnessMeasurement_CustomLoudnessMeasurementConfigs()
        {
            // Add has no CanExecute handler. WPF's CommandBinding reports a command with an
            // Executed handler and no CanExecute handler as executable, so Add is always enabled.
            base.CommandBindings.Add(new System.Windows.Input.CommandBinding(IXVELIO.WPF.Commands.ListRoutedUICommands.Add, new System.Windows.Input.ExecutedRoutedEventHandler(Add_Executed)));
            base.CommandBindings.Add(new System.Windows.Input.CommandBinding(IXVELIO.WPF.Commands.ListRoutedUICommands.MoveUp, new System.Windows.Input.ExecutedRoutedEventHandler(MoveUp_Executed), new System.Windows.Input.CanExecuteRoutedEventHandler(MoveUp_CanExecute)));
            base.CommandBindings.Add(new System.Windows.Input.CommandBinding(IXVELIO.WPF.Commands.ListRoutedUICommands.MoveDown, new System.Windows.Input.ExecutedRoutedEventHandler(MoveDown_Executed), new System.Windows.Input.CanExecuteRoutedEventHandler(MoveDown_CanExecute)));
            base.CommandBindings.Add(new System.Windows.Input.CommandBinding(IXVELIO.WPF.Commands.ListRoutedUICommands.Remove, new System.Windows.Input.ExecutedRoutedEventHandler(Remove_Executed), new System.Windows.Input.CanExecuteRoutedEventHandler(Remove_CanExecute)));
            base.CommandBindings.Add(new System.Windows.Input.CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Edit, new System.Windows.Input.ExecutedRoutedEventHandler(Edit_Executed), new System.Windows.Input.CanExecuteRoutedEventHandler(Edit_CanExecute)));
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null dereference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Add_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Add();
        }

        internal void Remove_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Remove();
        }

        internal void MoveUp_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Move takes isMoveDown, so false shifts the selection up and true shifts it down.
            Move(false);
        }

        internal void MoveDown_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Move(true);
        }

        internal void Remove_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Remove, MoveUp and MoveDown share one rule: they are enabled whenever the grid's
            // GetSelectedItems returns a non-null value.
            e.CanExecute = DataGrid_HasSelectedItems();
        }

        internal void MoveUp_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DataGrid_HasSelectedItems();
        }

        internal void MoveDown_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DataGrid_HasSelectedItems();
        }

        private RWindow PrepareWindowForCustomLoudnessMeasurementConfig(object control)
        {
            // The dialog is owned by the window hosting this control. Switching SizeToContent to
            // Manual turns off content-based sizing, so the fixed 680 by 700 size takes effect.
            RWindow rWindow = RWindow.WindowWrapperForDialog(control, Window.GetWindow(this));
            rWindow.SizeToContent = SizeToContent.Manual;
            ((FrameworkElement)rWindow).Width = 680.0;
            ((FrameworkElement)rWindow).Height = 700.0;
            return rWindow;
        }

        internal void Edit_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Edit is always enabled. Edit_Executed itself ignores a parameter that is not a
            // LoudnessMeasurementConfig.
            e.CanExecute = true;
        }

        internal void Edit_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The command parameter carries the config to edit. A null or any other type makes the
            // command do nothing.
            LoudnessMeasurementConfig config = e.Parameter as LoudnessMeasurementConfig;
            if (config == null)
            {
                return;
            }
            ExObservableCollection<LoudnessMeasurementConfig> data = GetData();
            // The editor receives the whole collection, the original config and a separate clone
            // to modify.
            var item = new LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item(LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.DataMode.Edit)
            {
                CustomLoudnessMeasurementConfigs = data,
                CustomLoudnessMeasurementConfig_OriginSource = config,
                CustomLoudnessMeasurementConfig = config.CloneByJsonSerialization(false, (Action<JsonSerializerSettings>)delegate (JsonSerializerSettings jsonSerializerSettings)
                {
                    // With Replace, Json.NET replaces members the constructor already created,
                    // such as default lists, instead of adding to them. Without it, the clone
                    // could hold duplicated entries.
                    jsonSerializerSettings.ObjectCreationHandling = ObjectCreationHandling.Replace;
                })
            };
            Window window = PrepareWindowForCustomLoudnessMeasurementConfig(item);
            window.Title = Strings.AudioLoudnessMeter_EditCustomLoudnessMeasurementStandard_WindowTitle;
            // ShowDialog returns a nullable bool. Both null and false count as cancel, leaving the
            // collection unchanged.
            if (window.ShowDialog().GetValueOrDefault())
            {
                // The clone takes the original's position, so the row keeps its place in the list.
                // This relies on config still being found in data.
                int index = data.IndexOf(config);
                data[index] = item.CustomLoudnessMeasurementConfig;
            }
        }

        private ExObservableCollection<LoudnessMeasurementConfig> GetData()
        {
            // Returns null when DataContext holds anything other than this collection type.
            return base.DataContext as ExObservableCollection<LoudnessMeasurementConfig>;
        }

        private bool DataGrid_HasSelectedItems()
        {
            return DG_Measurements.GetSelectedItems() != null;
        }

        private IEnumerable<LoudnessMeasurementConfig> DataGrid_GetSelectedItems()
        {
            // OfType drops null entries and any selected entry that is not a
            // LoudnessMeasurementConfig, so only real configs reach Remove and Move.
            return Enumerable.OfType<LoudnessMeasurementConfig>((IEnumerable)DG_Measurements.GetSelectedItems());
        }

        private void Add()
        {
            ExObservableCollection<LoudnessMeasurementConfig> data = GetData();
            // In Add mode the editor receives only the collection. The config it builds is read
            // after the dialog returns true and appended at the end.
            LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item item = new LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item(LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.DataMode.Add)
            {
                CustomLoudnessMeasurementConfigs = data
            };
            Window window = PrepareWindowForCustomLoudnessMeasurementConfig(item);
            window.Title = Strings.AudioLoudnessMeter_AddCustomLoudnessMeasurementStandard_WindowTitle;
            if (window.ShowDialog().GetValueOrDefault())
            {
                data.Add(item.CustomLoudnessMeasurementConfig);
            }
        }

        private void Remove()
        {
            if (DataGrid_HasSelectedItems())
            {
                IEnumerable<LoudnessMeasurementConfig> enumerable = DataGrid_GetSelectedItems();
                // All selected configs are removed in one RemoveRange call rather than one at a
                // time.
                GetData().RemoveRange(enumerable);
            }
        }

        private void Move(bool isMoveDown = false)
        {
            ExObservableCollection<LoudnessMeasurementConfig> data = GetData();
            IEnumerable<LoudnessMeasurementConfig> enumerable = DataGrid_GetSelectedItems();
            // The selected configs and the direction are passed to Shift, which reorders them
            // inside the collection.
            data.Shift(enumerable, isMoveDown);
        }
    }
}
