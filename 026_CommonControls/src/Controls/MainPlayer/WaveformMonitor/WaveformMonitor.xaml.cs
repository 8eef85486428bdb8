/*
 * Shows the player controller's waveform monitor inside a Windows Forms handle, handles its
 * context-menu commands, and supplies a converter that decides whether the combined EOTF graph
 * option is enabled. The constructor adds four command bindings and loads the XAML. It then gives
 * the host this control with two callbacks. Handle creation passes the handle to the controller
 * and applies the stored waveform settings, and each resize passes the new size. The mode, graph
 * type and colour range handlers forward only parameters of the expected enum type, while the
 * toggle takes none. The converter and CheckEOTFModeCombinedEnabled apply the same rule, so XAML
 * bindings and code agree on which graph types allow the combined view.
 */
#pragma warning disable CS1591

using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using IXVELIO.WPF.ContextMenus;

using Control = System.Windows.Forms.Control;
using UserControl = System.Windows.Controls.UserControl;

using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.WaveformMonitor
{
    /// <summary>
    /// For example, SDR_Percent converts to false; null or any value that is not a
    /// WaveformEOTFModeGraphType also gives false.
    /// </summary>
    public class Bool_EOTFModeCombinedEnabled_Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is not AXPlayerWrapper.WaveformEOTFModeGraphType type)
                return false;

            return WaveformMonitor.CheckEOTFModeCombinedEnabled(type);
        }
        /// <summary>
        /// Throws, so the converter works only in one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotImplementedException();

    }

    public partial class WaveformMonitor : UserControl, INotifyPropertyChanged
    {
        private AppSettings appSet => AppSettingsManager.Instance.data;

        /// <summary>
        /// Initialized before the constructor body runs, so the callbacks and handlers can use it.
        /// </summary>
        private AXPlayerController axPlayerController = AXPlayerController.Instance();

        public class Commands
        {
            public Commands()
            {
            }

            public static readonly RoutedUICommand SetMode = new("Set Mode", "SetMode", typeof(WaveformMonitor));
            public static readonly RoutedUICommand SetEOTFModeGraphType = new("SetEOTFModeGraphType", "SetEOTFModeGraphType", typeof(WaveformMonitor));
            public static readonly RoutedUICommand ToggleEOTFModeGraphCombined = new("ToggleEOTFModeGraphCombined", "ToggleEOTFModeGraphCombined", typeof(WaveformMonitor));
            public static readonly RoutedUICommand SetColorRange = new("Set Range", "SetColorRange", typeof(AXPlayerWrapper.WaveformColorRange));
        }

        public WaveformMonitor()
        {
            // The bindings sit on this control, which AttachContextMenu makes the command target
            // of every menu item.
            this.CommandBindings.Add(new CommandBinding(Commands.SetMode, SetMode_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.SetEOTFModeGraphType, SetEOTFModeGraphType_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.ToggleEOTFModeGraphCombined, ToggleEOTFModeGraphCombined_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.SetColorRange, SetColorRange_Executed));

            InitializeComponent();

            // handleHost is created by InitializeComponent, so this must come after it.
            handleHost.AttachContextMenu(this,
                (Control c) =>
                {
                    // The handle goes to the controller before the settings are applied; a
                    // recreated handle repeats both steps.
                    axPlayerController.SetWaveformHandle(c.Handle);
                    axPlayerController.ApplyAppSettings_Waveforms();
                },
                (Control c) =>
                {
                    // Width and height are those of the docked Forms control, in pixels.
                    axPlayerController.SetWaveformWindowSize(c.Width, c.Height);
                });
        }

        internal void SetMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A null parameter or one of any other type returns without calling the controller.
            if (e.Parameter is not AXPlayerWrapper.WaveformMode type)
                return;

            axPlayerController.SetWaveformMode(type);
        }

        internal void SetEOTFModeGraphType_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is not AXPlayerWrapper.WaveformEOTFModeGraphType type)
                return;

            axPlayerController.SetWaveformEOTFModeGraphType(type);
        }

        /// <summary>
        /// The parameter is ignored; the controller flips its own combined state on each call.
        /// </summary>
        internal void ToggleEOTFModeGraphCombined_Executed(object sender, ExecutedRoutedEventArgs e) => axPlayerController.ToggleWaveformEOTFModeGraphCombined();

        internal void SetColorRange_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is not AXPlayerWrapper.WaveformColorRange range)
                return;

            axPlayerController.SetWaveformColorRange(range);
        }

        /// <summary>
        /// The combined view is disabled for the SDR scales (the graph types hold no PQ input
        /// volts scale); every other graph type, including any added later, allows it.
        /// </summary>
        public static bool CheckEOTFModeCombinedEnabled(AXPlayerWrapper.WaveformEOTFModeGraphType type)
        {
            switch (type)
            {
                case AXPlayerWrapper.WaveformEOTFModeGraphType.SDR_Percent:
                case AXPlayerWrapper.WaveformEOTFModeGraphType.SDR_MilliVolts:
                case AXPlayerWrapper.WaveformEOTFModeGraphType.SDR_IRE:
                    return false;
            }

            // An integer cast to the enum that matches no named member also reaches here and
            // yields true.
            return true;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Called when a property has changed.
        /// </summary>
        /// <param name="propertyName"></param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when a subscriber exists.
            if (PropertyChanged is not null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
#pragma warning restore CS1591
