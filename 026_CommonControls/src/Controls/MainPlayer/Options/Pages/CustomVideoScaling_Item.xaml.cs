/*
 * Backs a dialog page for entering a custom video scaling option. CustomScaling holds the option
 * being entered and CustomScalingOptions holds the existing options; both raise PropertyChanged
 * when replaced. The constructor binds the OK routed command to OK_Executed. That handler trims
 * the description and rejects it when it is empty or already used, ignoring case, with a message
 * box shown only in GUI mode. Otherwise it closes the host window with a true dialog result.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO.WPF.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// CustomVideoScaling_Item.xaml 的互動邏輯
    /// </summary>
    public partial class CustomVideoScaling_Item : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private System.Collections.ObjectModel.ObservableCollection<AppSettings.Playback.CustomScalingOption> _customScalingOptions;
        /// <summary>
        /// Existing options, read only by the duplicate-description check in OK_Executed. The
        /// setter skips the notification when object.Equals reports the same value.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<AppSettings.Playback.CustomScalingOption> CustomScalingOptions
        {
            get{ return this._customScalingOptions;}
            set{
                if (object.Equals((object) this._customScalingOptions, (object) value))
                    return;
                this._customScalingOptions = value;
                this.OnPropertyChanged(nameof (CustomScalingOptions));
            }
        }

        private AppSettings.Playback.CustomScalingOption _customScaling;
        public AppSettings.Playback.CustomScalingOption CustomScaling
        {
            get{ return this._customScaling;}
            set{
                if (object.Equals((object) this._customScaling, (object) value))
                    return;
                this._customScaling = value;
                this.OnPropertyChanged(nameof (CustomScaling));
            }
        }

        public CustomVideoScaling_Item()
        {
            // Created before the command binding and InitializeComponent, so OK_Executed always
            // finds a non-null CustomScaling to read the description from.
            this.CustomScaling = new AppSettings.Playback.CustomScalingOption();
            // The binding sits on this control, so an OK command raised inside the control's
            // element tree is handled by OK_Executed.
            this.CommandBindings.Add(new CommandBinding((ICommand) GeneralRoutedUICommands.OK, new ExecutedRoutedEventHandler(this.OK_Executed)));
            this.InitializeComponent();
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // With no hosting window there is no owner for a message box and nothing to close, so
            // the command does nothing.
            Window window = Window.GetWindow(this);
            if (window == null)
                return;
            // The trim is written back into the option. A description of "  Wide  " is stored as
            // "Wide", and a whitespace-only description becomes empty and is rejected by the next
            // check.
            if (this.CustomScaling.description != null)
                this.CustomScaling.description = this.CustomScaling.description.Trim();
            if (IXVELIO.DataTypeHandle.StringExtensions.IsNullOrEmpty(this.CustomScaling.description))
            {
                // Outside GUI mode the rejection is silent: the window stays open and no message
                // is shown.
                if (AXPlayerController.Instance().isGUIMode())
                    MessageBox.Show(window, "Please enter the description", Strings.AddCustomVideoScaling_WindowTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (((IEnumerable<AppSettings.Playback.CustomScalingOption>) this.CustomScalingOptions).Any<AppSettings.Playback.CustomScalingOption>((Func<AppSettings.Playback.CustomScalingOption, bool>) (c => string.Equals(c.description, this.CustomScaling.description, StringComparison.OrdinalIgnoreCase))))
            {
                // Reached when any existing option has the same description ignoring case, for
                // example "wide" against "WIDE". Every entry in the list is compared.
                if (AXPlayerController.Instance().isGUIMode())
                    MessageBox.Show(window, "Scaling with same description exists", Strings.AddCustomVideoScaling_WindowTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                // A true DialogResult is what the window's opener sees as the result of showing
                // it; Close follows.
                window.DialogResult = new bool?(true);
                window.Close();
            }
        }

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged == null)
                return;
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
