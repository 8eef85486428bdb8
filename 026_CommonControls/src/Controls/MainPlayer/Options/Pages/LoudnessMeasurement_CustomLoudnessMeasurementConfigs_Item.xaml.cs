/*
 * Backs a dialog page for adding or editing a custom loudness measurement config against a list of
 * existing configs. Whenever CustomLoudnessMeasurementConfig is replaced, the control's own
 * PropertyChanged handler recomputes the channel layout mappings, subscribes to the config's
 * changes, and creates a MonitorDependencyObject once. That helper is bound to two nested paths in
 * the config. When the reference measurement type changes, the matching loudness profile's
 * parameters are copied into the custom parameters. When the Dolby dialogue intelligence mode
 * changes, the defaults for that mode are copied in. OK_Executed validates the description before
 * closing the window with a true result.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using CommonControls.resources;
using IXVELIO.WPF.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.xaml 的互動邏輯
    /// </summary>
    public partial class LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Existing configs, read only by the duplicate-description check in OK_Executed.
        /// </summary>
        private IXVELIO.Object.ExObservableCollection<LoudnessMeasurementConfig> _customLoudnessMeasurementConfigs;
        public IXVELIO.Object.ExObservableCollection<LoudnessMeasurementConfig> CustomLoudnessMeasurementConfigs
        {
            get{ return this._customLoudnessMeasurementConfigs;}
            set{
                if (object.Equals((object) this._customLoudnessMeasurementConfigs, (object) value))
                    return;
                this._customLoudnessMeasurementConfigs = value;
                this.OnPropertyChanged(nameof (CustomLoudnessMeasurementConfigs));
            }
        }

        /// <summary>
        /// Starts as a fresh instance. In Add mode the constructor assigns another one.
        /// </summary>
        private LoudnessMeasurementConfig _customLoudnessMeasurementConfig = new LoudnessMeasurementConfig();
        public LoudnessMeasurementConfig CustomLoudnessMeasurementConfig
        {
            get{ return this._customLoudnessMeasurementConfig;}
            set{
                if (object.Equals((object) this._customLoudnessMeasurementConfig, (object) value))
                    return;
                this._customLoudnessMeasurementConfig = value;
                this.OnPropertyChanged(nameof (CustomLoudnessMeasurementConfig));
            }
        }

        /// <summary>
        /// The list entry being edited. OK_Executed skips it, compared with !=, so saving an edit
        /// without renaming is not rejected as a duplicate of itself.
        /// </summary>
        private LoudnessMeasurementConfig _customLoudnessMeasurementConfigOriginSource;
        public LoudnessMeasurementConfig CustomLoudnessMeasurementConfig_OriginSource
        {
            get{ return this._customLoudnessMeasurementConfigOriginSource;}
            set{
                if (object.Equals((object) this._customLoudnessMeasurementConfigOriginSource, (object) value))
                    return;
                this._customLoudnessMeasurementConfigOriginSource = value;
                this.OnPropertyChanged(nameof (CustomLoudnessMeasurementConfig_OriginSource));
            }
        }

        /// <summary>
        /// Only Add makes the constructor create a config and the monitor binding. In Edit mode
        /// that work happens when a config is assigned later through
        /// CustomLoudnessMeasurementConfig.
        /// </summary>
        public enum DataMode
        {
            Add = 0,
            Edit = 1,
        }

        private LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.DataMode _mode;
        public LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.DataMode Mode
        {
            get{ return this._mode;}
            set{
                if (this._mode == value)
                    return;
                this._mode = value;
                this.OnPropertyChanged(nameof (Mode));
            }
        }

        /// <summary>
        /// Helper whose two dependency properties are targets of bindings into the config. WPF then
        /// watches the nested property chain, and any value the binding pushes is turned into a
        /// PropertyChanged event that the outer control handles.
        /// </summary>
        public class MonitorDependencyObject : DependencyObject, System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// The change callback runs whenever the bound value changes, including values pushed
            /// by the binding rather than by the CLR setter.
            /// </summary>
            public static readonly DependencyProperty referenceMeasurementTypeProperty = 
                DependencyProperty.Register(nameof (referenceMeasurementType), typeof (string), typeof (LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.MonitorDependencyObject), (PropertyMetadata) new FrameworkPropertyMetadata(new PropertyChangedCallback(OnReferenceMeasurementTypeChanged)));
            public static readonly DependencyProperty dolbyDialogueIntelligenceLoudnessModeProperty = 
                DependencyProperty.Register(nameof (dolbyDialogueIntelligenceLoudnessMode), typeof (DolbyDialogueIntelligenceLoudnessMode), typeof (LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.MonitorDependencyObject), (PropertyMetadata) new FrameworkPropertyMetadata(new PropertyChangedCallback(OnDolbyDialogueIntelligenceLoudnessModeChanged)));

            private static void OnReferenceMeasurementTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                MonitorDependencyObject monitorDependencyObject = d as MonitorDependencyObject;
                if (monitorDependencyObject == null)
                    return;
                monitorDependencyObject.OnPropertyChanged(nameof (referenceMeasurementType));
            }

            public string referenceMeasurementType
            {
                get
                {
                    return (string)this.GetValue(LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.MonitorDependencyObject.referenceMeasurementTypeProperty);
                }
                set
                {
                    // SetValue with a different value also runs OnReferenceMeasurementTypeChanged,
                    // which raises PropertyChanged as well as the line after it.
                    if (string.Equals(this.referenceMeasurementType, value, StringComparison.Ordinal))
                        return;
                    this.SetValue(LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.MonitorDependencyObject.referenceMeasurementTypeProperty, (object) value);
                    this.OnPropertyChanged(nameof (referenceMeasurementType));
                }
            }

            private static void OnDolbyDialogueIntelligenceLoudnessModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                MonitorDependencyObject monitorDependencyObject = d as MonitorDependencyObject;
                if (monitorDependencyObject == null)
                    return;
                monitorDependencyObject.OnPropertyChanged(nameof (dolbyDialogueIntelligenceLoudnessMode));
            }

            public DolbyDialogueIntelligenceLoudnessMode dolbyDialogueIntelligenceLoudnessMode
            {
                get
                {
                    return (DolbyDialogueIntelligenceLoudnessMode)this.GetValue(LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.MonitorDependencyObject.dolbyDialogueIntelligenceLoudnessModeProperty);
                }
                set
                {
                    // Same pattern as referenceMeasurementType: the callback and this setter both
                    // raise PropertyChanged on a change made through the setter.
                    if (this.dolbyDialogueIntelligenceLoudnessMode == value)
                        return;
                    this.SetValue(LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.MonitorDependencyObject.dolbyDialogueIntelligenceLoudnessModeProperty, (object) value);
                    this.OnPropertyChanged(nameof (dolbyDialogueIntelligenceLoudnessMode));
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged == null)
                    return;
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Created at most once, by AddBindingForMonitorDependencyObject.
        /// </summary>
        private LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.MonitorDependencyObject _monitorDependencyObject;
        private LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.MonitorDependencyObject monitorDependencyObject
        {
            get{ return this._monitorDependencyObject;}
            set{
                if (object.Equals((object) this._monitorDependencyObject, (object) value))
                    return;
                this._monitorDependencyObject = value;
                this.OnPropertyChanged(nameof (monitorDependencyObject));
            }
        }

        public LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item(
            LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.DataMode inMode)
        {
            // Removing before adding keeps the handler attached exactly once.
            this.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.LoudnessMeasurement_CustomLoudnessMeasurements_Item_PropertyChanged);
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.LoudnessMeasurement_CustomLoudnessMeasurements_Item_PropertyChanged);
            // Mode is set before any config is assigned, so the Add branch sees the requested
            // mode.
            this.Mode = inMode;
            if (this.Mode == LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.DataMode.Add)
            {
                // When the setter sees a value different from the field-initialized instance, it
                // raises PropertyChanged. The handler subscribed above then corrects the mappings
                // and creates the monitor binding, so the next call returns at once; otherwise the
                // next call creates the binding.
                this.CustomLoudnessMeasurementConfig = new LoudnessMeasurementConfig();
                this.AddBindingForMonitorDependencyObject();
            }
            // Applies only to the config held at this moment. A config assigned after construction
            // is not passed through this correction.
            this.CorrectInvalidCustomLoudnessMeasurementConfig(this.CustomLoudnessMeasurementConfig);
            this.CommandBindings.Add(new CommandBinding((ICommand) GeneralRoutedUICommands.OK, new ExecutedRoutedEventHandler(this.OK_Executed)));
            this.InitializeComponent();
        }

        /// <summary>
        /// Bound values arrive here as property names of the monitor object, so a binding update on
        /// either nested path overwrites the related settings in the current config.
        /// </summary>
        private void MonitorDependencyObject_PropertyChanged(
            object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "referenceMeasurementType")
            {
                if (this.CustomLoudnessMeasurementConfig == null)
                    return;
                LoudnessMeasurementAlgorithm algorithm = this.CustomLoudnessMeasurementConfig.Algorithm;
                if (algorithm == null)
                    return;
                LoudnessProfile.Parameters loudnessProfileParams = algorithm.customLoudnessProfileParams;
                if (loudnessProfileParams == null)
                    return;
                // Takes the first profile whose type equals the new reference type by ordinal
                // comparison and copies its parameters into the custom ones. When no profile
                // matches, the custom parameters are left as they are.
                LoudnessProfile loudnessProfile = ((IEnumerable<LoudnessProfile>) AXPlayerController.Instance().loudnessProfiles).FirstOrDefault<LoudnessProfile>((Func<LoudnessProfile, bool>) (lp => string.Equals(lp.type, this.CustomLoudnessMeasurementConfig.Algorithm?.customLoudnessProfileParams?.referenceLoudnessMeasurementType)));
                if (loudnessProfile != null)
                    this.CustomLoudnessMeasurementConfig.Algorithm.customLoudnessProfileParams.CopyValues(loudnessProfile.parameters);
            }
            else
            {
                // Any property name other than the two handled ones ends here.
                if (!(e.PropertyName == "dolbyDialogueIntelligenceLoudnessMode") || this.CustomLoudnessMeasurementConfig == null)
                    return;
                LoudnessMeasurementAlgorithm algorithm = this.CustomLoudnessMeasurementConfig.Algorithm;
                if (algorithm == null)
                    return;
                AppSettings.LoudnessMonitor.DolbyDialogueIntelligenceSetting dialogueIntelligenceSetting = algorithm.dolbyDialogueIntelligenceSetting;
                if (dialogueIntelligenceSetting == null)
                    return;
                // The mode is read from the config itself rather than from the monitor object, and
                // the defaults for that mode are fetched from the controller.
                DolbyDialogueIntelligenceLoudnessMode mode = dialogueIntelligenceSetting.mode;
                AppSettings.LoudnessMonitor.DolbyDialogueIntelligenceSetting defaultIntelligenceSetting = AXPlayerController.Instance().GetDefaultDolbyDialogueIntelligenceSetting(mode);
                if (defaultIntelligenceSetting == null)
                    return;
                // The defaults are copied into the existing setting object, so the algorithm keeps
                // referencing the same instance.
                dialogueIntelligenceSetting.CopyValues(defaultIntelligenceSetting);
            }
        }

        /// <summary>
        /// Fills in missing parts so the nested paths used by the monitor bindings and by the
        /// reference-type lookup resolve to objects. A null config is left untouched.
        /// </summary>
        private void CorrectInvalidCustomLoudnessMeasurementConfig(LoudnessMeasurementConfig config)
        {
            if (config == null)
                return;
            if (config.Algorithm == null)
                config.Algorithm = new LoudnessMeasurementAlgorithm();
            // When useCustomLoudnessProfile is false, loudnessProfileID is set to -1 whatever it
            // held before.
            if (!config.Algorithm.useCustomLoudnessProfile)
                config.Algorithm.loudnessProfileID = -1;
            if (config.Algorithm.customLoudnessProfileParams == null)
                config.Algorithm.customLoudnessProfileParams = new LoudnessProfile.Parameters();
            // A reference type not found in TypesForStandard, null included unless the list holds
            // null, is replaced by the list's first entry, or by null if the list is empty.
            if (!LoudnessMeasurementTypes.TypesForStandard.Contains(config.Algorithm.customLoudnessProfileParams.referenceLoudnessMeasurementType))
                config.Algorithm.customLoudnessProfileParams.referenceLoudnessMeasurementType = ((IEnumerable<string>) LoudnessMeasurementTypes.TypesForStandard).FirstOrDefault<string>();
            // This early return only skips creating the dialogue intelligence setting, the last
            // step.
            if (config.Algorithm.dolbyDialogueIntelligenceSetting != null)
                return;
            config.Algorithm.dolbyDialogueIntelligenceSetting = new AppSettings.LoudnessMonitor.DolbyDialogueIntelligenceSetting();
        }

        /// <summary>
        /// Idempotent: once the monitor object exists, later calls return here. Its bindings use
        /// this control as source with paths that start at CustomLoudnessMeasurementConfig, so
        /// replacing the config re-evaluates them without new bindings.
        /// </summary>
        private void AddBindingForMonitorDependencyObject()
        {
            if (this.monitorDependencyObject != null)
                return;
            // Invoke runs synchronously on the application's dispatcher thread. The dependency
            // object and its bindings are therefore created there, and the object exists before
            // the subscription below runs.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.monitorDependencyObject = new MonitorDependencyObject();
                Binding binding1 = new Binding();
                binding1.Source = this;
                // Binding goes from the config to the monitor object only, since the dependency
                // property is registered without two-way binding by default and the binding sets
                // no Mode.
                binding1.Path = new PropertyPath("CustomLoudnessMeasurementConfig.Algorithm.customLoudnessProfileParams.referenceLoudnessMeasurementType", Array.Empty<object>());
                BindingOperations.SetBinding((DependencyObject) this.monitorDependencyObject, LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.MonitorDependencyObject.referenceMeasurementTypeProperty, (BindingBase) binding1);
                Binding binding2 = new Binding();
                binding2.Source = this;
                binding2.Path = new PropertyPath("CustomLoudnessMeasurementConfig.Algorithm.dolbyDialogueIntelligenceSetting.mode", Array.Empty<object>());
                BindingOperations.SetBinding((DependencyObject) this.monitorDependencyObject, LoudnessMeasurement_CustomLoudnessMeasurementConfigs_Item.MonitorDependencyObject.dolbyDialogueIntelligenceLoudnessModeProperty, (BindingBase) binding2);
            }));
            // Removing before adding keeps MonitorDependencyObject_PropertyChanged attached once,
            // even if this code runs again.
            this.monitorDependencyObject.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.MonitorDependencyObject_PropertyChanged);
            this.monitorDependencyObject.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.MonitorDependencyObject_PropertyChanged);
        }

        /// <summary>
        /// Handles this control's own notifications, and only reacts when the whole config is
        /// replaced.
        /// </summary>
        private void LoudnessMeasurement_CustomLoudnessMeasurements_Item_PropertyChanged(
            object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!(e.PropertyName == "CustomLoudnessMeasurementConfig"))
                return;
            // Mappings are recomputed from the new config. The config is then subscribed to
            // through its ObjectWithNotifyChanges event, with the same remove-then-add guard
            // against double subscription.
            this.CustomLoudnessMeasurementConfig.LoudnessChannelLayoutMappings = this.CustomLoudnessMeasurementConfig.GetCorrectedLoudnessChannelLayoutMappings();
            ((IXVELIO.Object.ObjectWithNotifyChanges) this.CustomLoudnessMeasurementConfig).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.CustomLoudnessMeasurementConfig_PropertyChanged);
            ((IXVELIO.Object.ObjectWithNotifyChanges) this.CustomLoudnessMeasurementConfig).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.CustomLoudnessMeasurementConfig_PropertyChanged);
            this.AddBindingForMonitorDependencyObject();
        }

        private void CustomLoudnessMeasurementConfig_PropertyChanged(
            object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (this.CustomLoudnessMeasurementConfig == null)
                return;
            // Only a ChannelLayout change recomputes the mappings; other config properties are
            // ignored here.
            if (e.PropertyName == "ChannelLayout")
                this.CustomLoudnessMeasurementConfig.LoudnessChannelLayoutMappings = this.CustomLoudnessMeasurementConfig.GetCorrectedLoudnessChannelLayoutMappings();
        }

        /// <summary>
        /// Same validation as adding, except that the entry being edited is excluded from the
        /// duplicate check.
        /// </summary>
        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window == null)
                return;
            if (this.CustomLoudnessMeasurementConfig.Description != null)
                this.CustomLoudnessMeasurementConfig.Description = this.CustomLoudnessMeasurementConfig.Description.Trim();
            if (IXVELIO.DataTypeHandle.StringExtensions.IsNullOrEmpty(this.CustomLoudnessMeasurementConfig.Description))
            {
                if (AXPlayerController.Instance().isGUIMode())
                    MessageBox.Show(window, Strings.AudioLoudnessMeter_CustomLoudnessMeasurementStandard_PleaseEnterDescription, Strings.AudioLoudnessMeter_CustomLoudnessMeasurementStandard_WindowTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (((IEnumerable<LoudnessMeasurementConfig>) this.CustomLoudnessMeasurementConfigs).Any<LoudnessMeasurementConfig>((Func<LoudnessMeasurementConfig, bool>) (c => c != this.CustomLoudnessMeasurementConfig_OriginSource && string.Equals(c.Description, this.CustomLoudnessMeasurementConfig.Description, StringComparison.OrdinalIgnoreCase))))
            {
                // Reached when another entry has the same description ignoring case. For example,
                // renaming an entry to "night" fails if a different entry is named "Night", but
                // keeping the entry's own name passes because the origin entry is skipped.
                if (AXPlayerController.Instance().isGUIMode())
                    MessageBox.Show(window, Strings.AudioLoudnessMeter_CustomLoudnessMeasurementStandard_SameDescriptionExists, Strings.AudioLoudnessMeter_CustomLoudnessMeasurementStandard_WindowTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                // Only an accepted description closes the window with a true dialog result.
                window.DialogResult = new bool?(true);
                window.Close();
            }
        }

        /// <summary>
        /// Does nothing when no handler is subscribed. The constructor subscribes this control's
        /// own handler, so this also drives the config-replacement handling.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged == null)
                return;
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
