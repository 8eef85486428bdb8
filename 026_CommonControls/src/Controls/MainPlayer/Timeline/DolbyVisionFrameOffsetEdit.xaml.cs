/*
 * Edit panel for the adjusted Dolby Vision frame offset held in the shared AXPlayerController's
 * asset metadata. The constructor reads the current adjusted offset into FrameOffset, which the
 * view edits. Apply writes the value back, and OK applies and then closes the hosting window. The
 * UseMetadataFrameOffset command reloads the value from the metadata's first-shot offset without
 * applying it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    /// <summary>
    /// DolbyVisionFrameOffsetEdit.xaml 的互動邏輯
    /// </summary>
    /// 
    using System.Windows.Input;
    using System.ComponentModel;
    using IXVELIO.WPF.Transversing;
    using IXVELIO.WPF.Commands;
    using CommonControls.Code.MainPlayer.Data;
    /// 

    public partial class DolbyVisionFrameOffsetEdit : UserControl, INotifyPropertyChanged
    {
        public class Commands
        {
            /// <summary>
            /// Routed command that fills FrameOffset from the metadata; it is bound without a
            /// CanExecute handler.
            /// </summary>
            public static readonly RoutedUICommand UseMetadataFrameOffset = new RoutedUICommand("UseMetadataFrameOffset", "UseMetadataFrameOffset", typeof(Commands));
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate before the null check, so a handler removed between the check and
        /// the call cannot cause a call on null.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private long _FrameOffset;
        public long FrameOffset
        {
            get { return _FrameOffset; }
            set
            {
                if (_FrameOffset == value)
                {
                    return;
                }
                _FrameOffset = value;
                OnPropertyChanged("FrameOffset");
            }
        }

        private AXPlayerController _axPlayerController;
        private AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                if (object.Equals(_axPlayerController, value))
                {
                    return;
                }

                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }


        /// <summary>
        /// The offset and the command bindings are set before InitializeComponent builds the
        /// markup. This relies on Instance() and the metadata chain down to dolbyVision being
        /// non-null.
        /// </summary>
        public DolbyVisionFrameOffsetEdit()
        {
            axPlayerController = AXPlayerController.Instance();

            FrameOffset = axPlayerController.assetMetadata.dolby.dolbyVision.AdjustedFrameOffset;

            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Apply, Apply_Executed, Apply_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.UseMetadataFrameOffset, UseMetadataFrameOffset_Executed));

            InitializeComponent();
        }


        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Writes the offset first, then closes the parent window if one is found; with no window
        /// the value is still applied.
        /// </summary>
        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Apply();
            var window = this.FindParentWindow();
            if (window != null)
            {
                window.Close();
            }
        }

        private void Apply_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Apply_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Apply();
        }

        /// <summary>
        /// Until this runs, edits to FrameOffset stay in the control.
        /// </summary>
        private void Apply()
        {
            axPlayerController.assetMetadata.dolby.dolbyVision.AdjustedFrameOffset = FrameOffset;
        }

        /// <summary>
        /// A null FirstShotFrameOffset leaves FrameOffset unchanged; otherwise the value is stored
        /// only in the control and still needs Apply or OK.
        /// </summary>
        private void UseMetadataFrameOffset_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var frameOffset = axPlayerController.assetMetadata.dolby.dolbyVision.FirstShotFrameOffset;
            if (frameOffset != null)
            {
                this.FrameOffset = frameOffset.Value;
            }
        }
    }
}
