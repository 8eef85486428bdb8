/*
 * Hosts the spectrascope display and routes its commands to the shared AXPlayerController. Five
 * routed commands are bound in the constructor. Each handler ignores a parameter of the wrong enum
 * type and otherwise forwards the value to the controller. When the native host supplies a window,
 * its handle is passed to the controller, saved settings are applied and change notifications are
 * raised so bindings reread the current values. The second host callback forwards the host's width
 * and height as the spectrascope window size.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.OCXHandleHost;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Spectrascope
{
    public partial class Spectrascope : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Routed commands this control handles; each expects its command parameter to be the
        /// matching AXPlayerWrapper enum value.
        /// </summary>
        public class Commands
        {
            public static readonly RoutedUICommand SetSize = new RoutedUICommand("Set Size", "SetSize", typeof(Commands));
            public static readonly RoutedUICommand SetGraticule = new RoutedUICommand("Set Graticule", "SetGraticule", typeof(Commands));
            public static readonly RoutedUICommand SetMode = new RoutedUICommand("Set Mode", "SetMode", typeof(Commands));
            public static readonly RoutedUICommand SetRGBMatrix = new RoutedUICommand("Set RGB Matrix", "SetRGBMatrix", typeof(Commands));
            public static readonly RoutedUICommand SetColorRange = new RoutedUICommand("Set Color Range", "SetColorRange", typeof(Commands));
        }

        /// <summary>
        /// Expression-bodied, so every access rereads AppSettingsManager.Instance.data instead of
        /// holding a copy.
        /// </summary>
        AppSettings appSet => AppSettingsManager.Instance.data;
        /// <summary>
        /// Fetched once when the control is constructed and reused by every handler and host
        /// callback.
        /// </summary>
        AXPlayerController axPlayerController = AXPlayerController.Instance();

        public Spectrascope()
        {
            // Bindings are added before InitializeComponent, so the commands are handled by this
            // control as soon as its content exists.
            CommandBindings.Add(new CommandBinding(Commands.SetSize, this.SetSize_Executed));
            CommandBindings.Add(new CommandBinding(Commands.SetGraticule, this.SetGraticule_Executed));
            CommandBindings.Add(new CommandBinding(Commands.SetMode, this.SetMode_Executed));
            CommandBindings.Add(new CommandBinding(Commands.SetRGBMatrix, this.SetRGBMatrix_Executed));
            CommandBindings.Add(new CommandBinding(Commands.SetColorRange, this.SetColorRange_Executed));

            InitializeComponent();

            handleHost.AttachContextMenu(this, c =>
            {
                // The handle is registered first, then saved spectrascope settings are applied,
                // and then the five properties are announced so bound UI picks up the applied
                // values.
                axPlayerController.SetSpectrascopeHandle(c.Handle);
                axPlayerController.ApplyAppSettings_Spectrascope();
                axPlayerController.OnPropertyChanged(nameof(axPlayerController.spectrascopeRgbMatrixIndex));
                axPlayerController.OnPropertyChanged(nameof(axPlayerController.spectrascopeColorRange));
                axPlayerController.OnPropertyChanged(nameof(axPlayerController.spectrascopeMode));
                axPlayerController.OnPropertyChanged(nameof(axPlayerController.spectrascopeGraticule));
                axPlayerController.OnPropertyChanged(nameof(axPlayerController.spectrascopeSize));
            },
            c =>
            {
                axPlayerController.SetSpectrascopeWindowSize(c.Width, c.Height);
            });
        }

        #region Set Size
        void SetSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A null or differently typed parameter makes the command do nothing.
            if (!(e.Parameter is AXPlayerWrapper.SpectrascopeSize value)) return;
            axPlayerController.spectrascopeSize = value;
            // Unlike the other handlers, this one also writes the size into app settings and saves
            // them, besides setting it on the controller.
            appSet.spectrascope.size = value;
            appSet.Save();
        }

        #endregion

        #region Set Graticule
        void SetGraticule_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(e.Parameter is AXPlayerWrapper.SpectrascopeGraticule value)) return;
            axPlayerController.SetSpectrascopeGraticule(value);
        }

        #endregion

        #region Set RGBMatrix
        void SetRGBMatrix_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(e.Parameter is AXPlayerWrapper.SpectrascopeRGBMatrix value)) return;
            axPlayerController.SetSpectrascopeRGBMatrix(value);
        }

        #endregion

        #region Set Mode
        void SetMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(e.Parameter is AXPlayerWrapper.SpectrascopeMode value)) return;
            axPlayerController.SetSpectrascopeMode(value);
        }

        #endregion

        #region SetColorRange
        void SetColorRange_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(e.Parameter is AXPlayerWrapper.SpectrascopeColorRange value)) return;
            axPlayerController.SetSpectrascopeColorRange(value);
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
