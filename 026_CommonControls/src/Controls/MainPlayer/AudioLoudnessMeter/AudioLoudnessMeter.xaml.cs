/*
 * A user control that hosts the loudness plot PV_loudness inside a LoudnessPlotModel and sends the
 * toolbar commands, keyboard gestures, scroll bar, mouse wheel and double-click to that model. The
 * zoom, pan, scroll and reset paths first check that the model is non-null and that its canReset
 * is true. If either check fails, the input is ignored. The constructor adds the standard command
 * bindings before InitializeComponent and creates the model only after it, because PV_loudness
 * exists only at that point. Two converters come with the control: one maps a zoom scale to 1.0 or
 * 0.3, and the other multiplies two integer widths.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using IXVELIO.WPF.Commands;

namespace CommonControls.Controls.MainPlayer.AudioLoudnessMeter
{
    public partial class AudioLoudnessMeter : UserControl, INotifyPropertyChanged
    {
        private LoudnessPlotModel _loudnessPlotModel;
        /// <summary>
        /// Bindable reference to the plot model; the setter raises PropertyChanged so that bindings
        /// in XAML which go through this property pick up a replaced model.
        /// </summary>
        public LoudnessPlotModel LoudnessPlotModel
        {
            get
            {
                return _loudnessPlotModel;
            }
            set
            {
                // Setting the same instance again returns early, so no redundant change
                // notification is raised.
                if (object.Equals(_loudnessPlotModel, value))
                {
                    return;
                }
                _loudnessPlotModel = value;
                OnPropertyChanged(nameof(LoudnessPlotModel));
            }
        }

        public AudioLoudnessMeter() : base()
        {
            // These bindings exist before the model does; their CanExecute handlers check for
            // null, so a query made before the model is created returns false.
            this.CommandBindings.Add((new CommandBinding(GeneralRoutedUICommands.ZoomIn, this.ZoomIn_Executed, this.ZoomIn_CanExecute)));
            this.CommandBindings.Add((new CommandBinding(GeneralRoutedUICommands.ZoomOut, this.ZoomOut_Executed, this.ZoomOut_CanExecute)));
            this.CommandBindings.Add((new CommandBinding(GeneralRoutedUICommands.Reset, this.Reset_Executed, this.Reset_CanExecute)));
            // Settings has no CanExecute handler, so WPF treats it as always executable.
            this.CommandBindings.Add((new CommandBinding(GeneralRoutedUICommands.Settings, this.Settings_Executed)));

            InitializeComponent();

            // Must follow InitializeComponent, because PV_loudness is created from XAML there; if
            // this line moved above it, the model would get a null plot.
            this.LoudnessPlotModel = new LoudnessPlotModel(this.PV_loudness);

            //Implementing key bindings to the loudness graph
            var panLeftCommand = new RoutedCommand();
            // Each key gets its own RoutedCommand with one gesture, bound on this control, so the
            // keys work only when the key event is routed through this control.
            panLeftCommand.InputGestures.Add(new KeyGesture(Key.Left, ModifierKeys.None));
            this.CommandBindings.Add(new CommandBinding(panLeftCommand, handlePanLeftEvent));

            var panRightCommand = new RoutedCommand();
            panRightCommand.InputGestures.Add(new KeyGesture(Key.Right, ModifierKeys.None));
            this.CommandBindings.Add(new CommandBinding(panRightCommand, handlePanRightEvent));

            var zoomInCommand = new RoutedCommand();
            // The numeric keypad plus and the main-keyboard plus key both map to
            // handleZoomInEvent.
            zoomInCommand.InputGestures.Add(new KeyGesture(Key.Add, ModifierKeys.None));
            this.CommandBindings.Add(new CommandBinding(zoomInCommand, handleZoomInEvent));

            var zoomInCommand2 = new RoutedCommand();
            zoomInCommand2.InputGestures.Add(new KeyGesture(Key.OemPlus, ModifierKeys.None));
            this.CommandBindings.Add(new CommandBinding(zoomInCommand2, handleZoomInEvent));

            var zoomOutCommand = new RoutedCommand();
            // Likewise, the keypad minus and the main-keyboard minus key both map to
            // handleZoomOutEvent.
            zoomOutCommand.InputGestures.Add(new KeyGesture(Key.Subtract, ModifierKeys.None));
            this.CommandBindings.Add(new CommandBinding(zoomOutCommand, handleZoomOutEvent));

            var zoomOutCommand2 = new RoutedCommand();
            zoomOutCommand2.InputGestures.Add(new KeyGesture(Key.OemMinus, ModifierKeys.None));
            this.CommandBindings.Add(new CommandBinding(zoomOutCommand2, handleZoomOutEvent));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the delegate to a local first means a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The key handlers have no CanExecute, so they check the model themselves and do nothing
        /// when it is missing or canReset is false.
        /// </summary>
        private void handleZoomInEvent(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.LoudnessPlotModel != null && this.LoudnessPlotModel.canReset)
            {
                this.LoudnessPlotModel.ZoomIn();
            }
        }

        private void handleZoomOutEvent(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.LoudnessPlotModel != null && this.LoudnessPlotModel.canReset)
            {
                this.LoudnessPlotModel.ZoomOut();
            }
        }

        private void handlePanLeftEvent(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.LoudnessPlotModel != null && this.LoudnessPlotModel.canReset)
            {
                this.LoudnessPlotModel.Pan(LoudnessPlotModel.PanDirection.Left);
            }
        }

        private void handlePanRightEvent(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.LoudnessPlotModel != null && this.LoudnessPlotModel.canReset)
            {
                this.LoudnessPlotModel.Pan(LoudnessPlotModel.PanDirection.Right);
            }
        }

        private void Reset_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.LoudnessPlotModel != null && this.LoudnessPlotModel.canReset;
        }

        /// <summary>
        /// Checks again, because Executed can be reached without a prior CanExecute query. The plot
        /// model is reset first, then the player controller's loudness state.
        /// </summary>
        private void Reset_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.LoudnessPlotModel == null || !this.LoudnessPlotModel.canReset)
            {
                return;
            }

            this.LoudnessPlotModel.Reset();
            
            CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().ResetAudioLoudness();
        }

        private void ZoomIn_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.LoudnessPlotModel != null && this.LoudnessPlotModel.canReset;
        }

        private void ZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.LoudnessPlotModel == null || !this.LoudnessPlotModel.canReset)
            {
                return;
            }

            this.LoudnessPlotModel.ZoomIn();
        }

        private void ZoomOut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.LoudnessPlotModel != null && this.LoudnessPlotModel.canReset;
        }

        private void ZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.LoudnessPlotModel == null || !this.LoudnessPlotModel.canReset)
            {
                return;
            }

            this.LoudnessPlotModel.ZoomOut();
        }

        private void Settings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the options dialog on its loudness measurement page; it does not depend on the
            // plot model.
            CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().OpenOptionsDialog(Options.Options.Page.LoudnessMeasurement);
        }

        /// <summary>
        /// Passes the scroll bar's new value straight to the model as the position to scroll to.
        /// </summary>
        private void panScroller_Scroll(object sender, ScrollEventArgs e)
        {
            if (this.LoudnessPlotModel != null && this.LoudnessPlotModel.canReset)
            {
                this.LoudnessPlotModel.ScrollTo(e.NewValue);
            }
        }

        private void PV_loudness_MouseWheelZoom(object sender, MouseWheelEventArgs e)
        {

            // Only Ctrl plus wheel zooms. A positive Delta zooms in, a negative one zooms out, and
            // a zero Delta does nothing.
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control) && this.LoudnessPlotModel != null && this.LoudnessPlotModel.canReset)
            {
                if (e.Delta > 0)
                {
                    this.LoudnessPlotModel.ZoomIn();
                }
                else if (e.Delta < 0)
                {
                    this.LoudnessPlotModel.ZoomOut();
                }
            }
        }

        private void PV_loudness_MouseDoubleClickReset(object sender, MouseButtonEventArgs e)
        {
            // Unlike the other handlers, this one does not check canReset or null before resetting
            // pan and zoom.
            this.LoudnessPlotModel.ResetPanAndZoom();
        }
    }

    /// <summary>
    /// Example: a boxed int 2 gives 1.0, while 1, null or a non-int such as a double 2.0 gives 0.3,
    /// because "as int?" turns the non-int into null and null &gt; 1 is false.
    /// </summary>
    public class IsZoomedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var zoomScale = value as int?;
                if (zoomScale > 1)
                {
                    return 1.0;
                }
            }

            return 0.3;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Needs exactly two values, both boxed ints; for example, 3 and 400 give 1200. A missing
    /// value, a wrong count or a non-int input such as a double gives 0.
    /// </summary>
    public class ViewportSizeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance();
            if (values == null || values.Count() != 2)
            {
                return 0;
            }

            if (values[0] != null && values[1] != null)
            {
                var avalonDockWidth = values[1] as int?;
                var seekBarWidth = values[0] as int?;
                if (avalonDockWidth != null && seekBarWidth != null)
                {
                    return (seekBarWidth * avalonDockWidth);
                }
                else
                {
                    return 0;
                }
            }
            return 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
