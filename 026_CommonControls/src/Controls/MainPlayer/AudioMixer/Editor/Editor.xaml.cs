/*
 * Code-behind for a user control that edits the one mixing track bound through Data. The
 * constructor binds six routed commands whose handlers take the target channel or track from the
 * command parameter or from Data and pass the request to the player controller singleton. Two
 * combo box handlers write a new output layout or routing back to the bound track only after a
 * user gesture. Routing also warns when other tracks already use the same output channels. An
 * already added track is changed through the controller's playback-disruption call, with a revert
 * action that restores the combo box from the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.MixingHandlers;
using CommonControls.Code.MainPlayer.AudioMixerManager;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using IXVELIO.ProgramPattern;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.AudioMixerManager.MixingHandlers.MixingHandler_MIX_2_0;

namespace CommonControls.Controls.MainPlayer.AudioMixer.Editor
{
    /// <summary>
    /// Interaction logic for Editor.xaml
    /// </summary>
    public partial class Editor : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Command definitions for the XAML to use. Each command uses its own name as both its text
        /// and its name, with Commands as the owner type.
        /// </summary>
        public class Commands
        {
            public static readonly RoutedUICommand ResetInputChannelLevel = new RoutedUICommand("ResetInputChannelLevel", "ResetInputChannelLevel", typeof(Commands));
            public static readonly RoutedUICommand ResetMasterLevel = new RoutedUICommand("ResetMasterLevel", "ResetMasterLevel", typeof(Commands));
            public static readonly RoutedUICommand ResetPanning = new RoutedUICommand("ResetPanning", "ResetPanning", typeof(Commands));
            public static readonly RoutedUICommand ToggleSoloInputChannel = new RoutedUICommand("ToggleSoloInputChannel", "ToggleSoloInputChannel", typeof(Commands));
            public static readonly RoutedUICommand ResetAllInputChannels = new RoutedUICommand("ResetAllInputChannels", "ResetAllInputChannels", typeof(Commands));
            public static readonly RoutedUICommand ToggleAllInputChannelsMute = new RoutedUICommand("ToggleAllInputChannelsMute", "ToggleAllInputChannelsMute", typeof(Commands));
        }

        /// <summary>
        /// Route lists for the output routing combo boxes. The static constructor fills them once,
        /// and the public getters return these same list instances.
        /// </summary>
        private static List<OutputChannelRoute> _MIX_2_0_OutputChannelRoutes { get; set; } 
        public static List<OutputChannelRoute> MIX_2_0_OutputChannelRoutes { get { return _MIX_2_0_OutputChannelRoutes; } }
        private static List<OutputChannelRoute> _MIX_1_OutputChannelRoutes { get; set; } 
        public static List<OutputChannelRoute> MIX_1_OutputChannelRoutes { get { return _MIX_1_OutputChannelRoutes; } }
        /// <summary>
        /// Each list starts with an empty route that stands for no selection, followed by the
        /// routes the matching mixing handler exposes, so the none entry is always at index 0.
        /// </summary>
        static Editor()
        {
            _MIX_1_OutputChannelRoutes = new List<OutputChannelRoute>
            {
                new OutputChannelRoute() // None selection
            };
            _MIX_1_OutputChannelRoutes.AddRange(MixingHandler_MIX_1.OutputChannelRoutes);

            _MIX_2_0_OutputChannelRoutes = new List<OutputChannelRoute>
            {
                new OutputChannelRoute() // None selection
            };
            _MIX_2_0_OutputChannelRoutes.AddRange(MixingHandler_MIX_2_0.OutputChannelRoutes);
        }

        /// <summary>
        /// Dependency property behind Data. Its change callback is empty, so nothing extra runs
        /// when a binding or style sets the value.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(MixingTrack), typeof(Editor), new PropertyMetadata(null, DataPropertyChanged));
        private static void DataPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
        }

        [Bindable(true)]
        public MixingTrack Data
        {
            get
            {
                return (MixingTrack)GetValue(DataProperty);
            }
            set
            {
                // An equal value returns early, so a repeated assignment raises no
                // PropertyChanged. Bindings set the dependency property through SetValue directly
                // and bypass this setter, so they do not raise PropertyChanged either.
                if (Object.Equals(Data, value)) { return; }
                
                SetValue(DataProperty, value);
                OnPropertyChanged("Data");
            }
        }

        public Editor()
        {
            // Routed commands raised by elements inside the control bubble up to these bindings on
            // the control itself.
            CommandBindings.Add(new CommandBinding(Commands.ResetInputChannelLevel, ResetInputChannelLevel_Executed, ResetInputChannelLevel_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.ResetMasterLevel, ResetMasterLevel_Executed, ResetMasterLevel_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.ResetPanning, ResetPanning_Executed, ResetPanning_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.ToggleSoloInputChannel, ToggleSoloInputChannel_Executed, ToggleSoloInputChannel_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.ResetAllInputChannels, ResetAllInputChannels_Executed, ResetAllInputChannels_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.ToggleAllInputChannelsMute, ToggleAllInputChannelsMute_Executed, ToggleAllInputChannelsMute_CanExecute));

            InitializeComponent();
        }

        /// <summary>
        /// Turning solo off affects only the given channel. Turning it on first clears solo on
        /// every channel of Data unless multipleSolo is set. Example: with A soloed, toggling B
        /// alone leaves only B soloed, and with multipleSolo both stay soloed. Data must be set
        /// when solo is turned on.
        /// </summary>
        private void ToggleSoloInputChannel(MixingInputChannel inputChannel, bool multipleSolo = false)
        {
            if (inputChannel == null) { return; }

            if (inputChannel.IsSolo)
            {
                inputChannel.IsSolo = false;
                return;
            }

            if (!multipleSolo) { Data.InputChannels.ForEach(ic => { ic.IsSolo = false; }); }

            inputChannel.IsSolo = true;
        }

        #region RoutedUICommand ResetInputChannelLevel
        /// <summary>
        /// Always enabled. A parameter that is not an input channel casts to null and is still
        /// passed to the controller.
        /// </summary>
        private void ResetInputChannelLevel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ResetInputChannelLevel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MixingInputChannel mic = e.Parameter as MixingInputChannel;
            AXPlayerController.Instance().ResetAudioMixerInputChannelLevel(mic);
        }
        #endregion


        #region RoutedUICommand ResetMasterLevel
        private void ResetMasterLevel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// The parameter is expected to be the MixingTrack to reset. Any other type reaches the
        /// controller as null.
        /// </summary>
        private void ResetMasterLevel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MixingTrack mt = e.Parameter as MixingTrack;
            AXPlayerController.Instance().ResetAudioMixerMasterLevel(mt);
        }
        #endregion


        #region RoutedUICommand ResetPanning
        private void ResetPanning_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Unlike the level reset, a parameter that is not an input channel stops here without
        /// calling the controller.
        /// </summary>
        private void ResetPanning_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MixingInputChannel mic = e.Parameter as MixingInputChannel;
            if (mic == null) { return; }

            AXPlayerController.Instance().ResetAudioMixerPanning(mic);
        }
        #endregion

        #region RoutedUICommand ToggleSoloInputChannel
        private void ToggleSoloInputChannel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ToggleSoloInputChannel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MixingInputChannel mic = e.Parameter as MixingInputChannel;
            if (mic == null) { return; }

            // Holding Ctrl when the command runs keeps other soloed channels soloed. The flag is
            // read from the live keyboard state, and the whole track in Data is passed along.
            bool multipleSolo = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            AXPlayerController.Instance().ToggleAudioMixerSoloInputChannel(Data, mic, multipleSolo);
        }
        #endregion

        #region RoutedUICommand ResetAllInputChannels
        private void ResetAllInputChannels_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ResetAllInputChannels_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Acts on the whole track in Data and ignores the command parameter.
            AXPlayerController.Instance().ResetAudioMixerAllInputChannels(Data);
        }
        #endregion

        #region RoutedUICommand ToggleAllInputChannelsMute
        private void ToggleAllInputChannelsMute_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ToggleAllInputChannelsMute_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Like the reset above, this uses Data rather than the command parameter.
            AXPlayerController.Instance().ToggleAudioMixerAllInputChannelsMute(Data);
        }
        #endregion

        #region ComboBox event
        private void OutputLayoutComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Data == null) { return; }

            ComboBox cb = (ComboBox)sender;
            // Selection changes made by bindings or code while the box has neither focus nor an
            // open drop-down are ignored, so only user choices are written back.
            if (!(cb.IsFocused || cb.IsDropDownOpen)) { return; }

            AXPlayerController axPlayerController = AXPlayerController.Instance();

            // Writing the selected value to the source is wrapped in an action so that it can be
            // deferred to the controller's playback-disruption call.
            var be = cb.GetBindingExpression(ComboBox.SelectedValueProperty);
            Action action = new Action(() => 
            {
                be.UpdateSource();
            });

            // A track already added goes through DoActionMayDisruptPlayback together with a revert
            // action. Otherwise the value is written at once.
            if (Data.TrackIsAdded)
            {
                Action revertAction = new Action(() => 
                {
                    // The handler is detached while UpdateTarget restores the source value, so the
                    // resulting selection change does not re-enter this method.
                    cb.SelectionChanged -= OutputLayoutComboBox_SelectionChanged;
                    be.UpdateTarget();
                    cb.SelectionChanged += OutputLayoutComboBox_SelectionChanged;
                });
                axPlayerController.DoActionMayDisruptPlayback(action, revertAction, null, null);
            }
            else { action(); }
        }

        private void OutputRoutingComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Data == null) { return; }

            ComboBox cb = (ComboBox)sender;
            if (!(cb.IsFocused || cb.IsDropDownOpen)) { return; }

            AXPlayerController axPlayerController = AXPlayerController.Instance();

            var be = cb.GetBindingExpression(ComboBox.SelectedValueProperty);
            Action action = new Action(() =>
            {
                be.UpdateSource();
            });

            Action revertAction = new Action(() =>
            {
                cb.SelectionChanged -= OutputRoutingComboBox_SelectionChanged;
                be.UpdateTarget();
                cb.SelectionChanged += OutputRoutingComboBox_SelectionChanged;
            });

            // Collects every channel number of the newly selected routes. Routes whose channel
            // list is null or empty add nothing.
            List<int> selectedChannelNos = new List<int>();
            foreach (var item in e.AddedItems.OfType<OutputChannelRoute>())
            {
                if (!item.OutputChannelNos.IsNullOrEmpty())
                {
                    foreach (int channelNo in item.OutputChannelNos)
                    {
                        selectedChannelNos.Add(channelNo);
                    }
                }
            }

            AudioMixerManager audioMixerManager = Singleton<AudioMixerManager>.Instance;
            List<MixingTrack> repeatedTracks = new List<MixingTrack>();
            if (!selectedChannelNos.IsNullOrEmpty())
            {
                // A track counts as repeated when any of its routed output channels equals any
                // selected channel. Example: if the selection is channels 1 and 2 and a track
                // routes to 2 and 3, that track is listed. Every track in the manager is scanned,
                // including Data if it is among them.
                foreach (MixingTrack t in audioMixerManager.MixingTracks)
                {
                    if (!t.RouteOutputChannelNos.IsNullOrEmpty() && selectedChannelNos.Any(x => t.RouteOutputChannelNos.Any(y => y == x)))
                    { repeatedTracks.Add(t); }
                }
            }

            if (!repeatedTracks.IsNullOrEmpty())
            {
                // The message switches between singular and plural wording based on the number of
                // tracks that overlap.
                bool plural = repeatedTracks.Count > 1;
                string repeatedSelectionMsg = "The " + (plural ? "profiles" : "profile") + " " + repeatedTracks.Select(m => m.Name).sJoin(", ", "\"") + " " + (plural ? "have" : "has") + " output routing with same channels. " + Environment.NewLine + "Do you want to continue ?";
                var window = Window.GetWindow(this);
                // The confirmation appears only in GUI mode. Outside it the overlap is not
                // reported and the change goes ahead. Any answer other than OK restores the
                // previous selection and stops.
                if (AXPlayerController.Instance().isGUIMode())
                {
                    if (MessageBox.Show(window, repeatedSelectionMsg, "Output Routing", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) != MessageBoxResult.OK)
                    { revertAction(); return; }
                }
            }

            // Same deferral as the layout handler: an added track goes through the disruption
            // check with the revert, and any other track is updated directly.
            if (Data.TrackIsAdded)
            { axPlayerController.DoActionMayDisruptPlayback(action, revertAction, null, null); }
            else { action(); }
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property. The null-conditional call makes this a
        /// no-op when no handler is attached.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
