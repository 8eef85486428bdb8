/*
 * Edits a list of loudness measurement configs that the page reads from its DataContext as an
 * ExObservableCollection. Routed list commands are bound in the constructor. Add and Edit host the
 * _Item control in a modal dialog and write its resulting config back into the collection only
 * when the dialog returns true. Remove and the two Move commands act on whatever the
 * DG_Measurements grid has selected. ForAudioInput picks input or output wording for the dialog
 * titles and is copied onto each dialog control. A checkbox edit inside a row replaces that row's
 * config with a JSON copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Windows.RWindow;
using IXVELIO.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using IXVELIO.Object;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer;
using Newtonsoft.Json;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// Interaction logic for LoudnessMeasurement_OutputLoudnessMeasurementSpeakerConfigs.xaml
    /// </summary>
    public partial class LoudnessMeasurement_OutputLoudnessMeasurementSpeakerConfigs : UserControl, INotifyPropertyChanged
    {
        #region Variable

        /// <summary>
        /// Backing field for ForAudioInput; false means output wording is used.
        /// </summary>
        bool forAudioInput = default;
        public bool ForAudioInput
        {
            get { return forAudioInput; }
            set
            {
                if (forAudioInput == value) return;

                forAudioInput = value;
                OnPropertyChanged();
            }
        }

        #endregion

        public LoudnessMeasurement_OutputLoudnessMeasurementSpeakerConfigs()
        {
            // Add has no CanExecute handler, so WPF treats it as always executable. Edit's handler
            // also always returns true, while Remove and the Move commands depend on the grid
            // selection.
            this.CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.ListRoutedUICommands.Add, Add_Executed));
            this.CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.ListRoutedUICommands.MoveUp, MoveUp_Executed, MoveUp_CanExecute));
            this.CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.ListRoutedUICommands.MoveDown, MoveDown_Executed, MoveDown_CanExecute));
            this.CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.ListRoutedUICommands.Remove, Remove_Executed, Remove_CanExecute));
            this.CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Edit, Edit_Executed, Edit_CanExecute));

            InitializeComponent();
        }

        #region Function
        #region Command

        void Add_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Add();
        }

        internal void Remove_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Remove();
        }

        internal void MoveUp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Move's flag means "move down", so MoveUp passes false.
            Move(false);
        }

        internal void MoveDown_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Move(true);
        }

        internal void Remove_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled whenever the grid's GetSelectedItems result is not null.
            e.CanExecute = DataGrid_HasSelectedItems();
        }

        internal void MoveUp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DataGrid_HasSelectedItems();
        }

        internal void MoveDown_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DataGrid_HasSelectedItems();
        }

        /// <summary>
        /// The dialog is owned by the window hosting this page and uses a fixed 500 by 200 size
        /// instead of sizing to its content.
        /// </summary>
        private RWindow PrepareWindowForAddOrEditOutputLoudnessMeasurementConfig(object control)
        {
            var window = RWindow.WindowWrapperForDialog(control, Window.GetWindow(this));
            window.SizeToContent = SizeToContent.Manual;
            window.Width = 500;
            window.Height = 200;
            return window;
        }

        internal void Edit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void Edit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Edit only acts when the command parameter is a config; any other parameter is
            // ignored.
            if (!(e.Parameter is AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig config)) return;

            //Dialog Handle
            var configs = GetData();
            var control = new LoudnessMeasurement_OutputLoudnessMeasurementSpeakerConfigs_Item(LoudnessMeasurement_OutputLoudnessMeasurementSpeakerConfigs_Item.DataMode.Edit)
            {
                ForAudioInput = ForAudioInput,
                OutputLoudnessMeasurementConfigs = configs,
                OutputLoudnessMeasurementConfig_OriginSource = config,
                OutputLoudnessMeasurementConfig = config.CloneByJsonSerialization(overrideJsonSerializerSettingsCallback: jsonSerializerSettings => jsonSerializerSettings.ObjectCreationHandling = ObjectCreationHandling.Replace),
            };

            var window = PrepareWindowForAddOrEditOutputLoudnessMeasurementConfig(control);
            window.Title = ForAudioInput ? CommonControls.resources.Strings.InputLoudnessMeasurementConfig_Edit_WindowTitle : CommonControls.resources.Strings.OutputLoudnessMeasurementConfig_Edit_WindowTitle;

            if (window.ShowDialog() == true)
            {
                // The edited clone replaces the original in the same slot, e.g. an original at
                // index 2 ends up as the clone at index 2.
                var index = configs.IndexOf(config);
                configs[index] = control.OutputLoudnessMeasurementConfig;
            }
        }

        /// <summary>
        /// Returns null when the DataContext is not this collection type.
        /// </summary>
        private ExObservableCollection<AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig> GetData()
        {
            return this.DataContext as ExObservableCollection<AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig>;
        }

        #endregion
        #region Private

        #region DataGrid

        private bool DataGrid_HasSelectedItems() => DG_Measurements.GetSelectedItems() != null;
        /// <summary>
        /// OfType skips any selected entries that are not configs.
        /// </summary>
        private IEnumerable<AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig> DataGrid_GetSelectedItems() => DG_Measurements.GetSelectedItems().OfType<AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig>();

        #endregion
        /// <summary>
        /// The Add-mode dialog starts from a fresh config, which is appended to the end of the list
        /// only when the dialog returns true.
        /// </summary>
        private void Add()
        {
            ExObservableCollection<AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig> configs = GetData();
            var control = new LoudnessMeasurement_OutputLoudnessMeasurementSpeakerConfigs_Item(LoudnessMeasurement_OutputLoudnessMeasurementSpeakerConfigs_Item.DataMode.Add)
            {
                ForAudioInput = ForAudioInput,
                OutputLoudnessMeasurementConfigs = configs,
            };
            var window = PrepareWindowForAddOrEditOutputLoudnessMeasurementConfig(control);
            window.Title = ForAudioInput ? CommonControls.resources.Strings.InputLoudnessMeasurementConfig_Add_WindowTitle : CommonControls.resources.Strings.OutputLoudnessMeasurementConfig_Add_WindowTitle;

            if (window.ShowDialog() == true)
            {
                configs.Add(control.OutputLoudnessMeasurementConfig);
            }
        }

        private void Remove()
        {
            if (!DataGrid_HasSelectedItems()) return;

            var selectedItems = DataGrid_GetSelectedItems();
            // All selected configs are removed in one RemoveRange call on the bound collection.
            GetData().RemoveRange(selectedItems);
        }

        private void Move(bool isMoveDown = false)
        {
            var dataSource = GetData();
            var selectedItems = DataGrid_GetSelectedItems();
            // The whole selection and the direction are handed to the collection's Shift.
            dataSource.Shift(selectedItems, isMoveDown);
        }

        #endregion
        #region UI Handle

        /// <summary>
        /// After a checkbox pushes its value into a row's config, that config is swapped for a JSON
        /// copy of itself. Assigning through the indexer puts a new object in that slot, so
        /// anything tracking the list sees a different item there. A config no longer in the list
        /// gives index -1 and is left alone.
        /// </summary>
        private void CheckBox_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (!(sender is CheckBox cb)) return;     
            
            if (!(cb.DataContext is AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig config)) return;

            var configs = GetData();
            var index = configs.IndexOf(config);
            if (index >= 0)
            {
                configs[index] = config.CloneByJsonSerialization();                    
            }
        }

        #endregion
        #region Data Handle

        #endregion
        #region Interface Implementation

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName lets the ForAudioInput setter raise the event with its own name.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #endregion

        #endregion
        #endregion
    }
}
