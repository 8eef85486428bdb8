/*
 * A dialog that offers Save, Save As or Ignore for an unsaved timeline marker series. Each choice
 * arrives as a routed command bound in the constructor. The save handlers pass Series to the
 * shared player controller's timeline manager. Every handler then sets DialogResult to true and
 * closes the window, so Series must be set before a save command fires.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Windows.RWindow;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Timeline.Data;

namespace CommonControls.Controls.MainPlayer.Timeline.UnsavedTimelinePrompt
{
    public partial class UnsavedTimelinePrompt : RWindow, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        TimelineMarkerSeries _series;
        public TimelineMarkerSeries Series
        {
            set
            {
                // Assigning the same series again raises no notification.
                if (Equals(_series, value))
                    return;
                _series = value;
                OnPropertyChanged(nameof(Series));
            }
            get
            {
                return _series;
            }
        }

        public UnsavedTimelinePrompt()
        {
            InitializeComponent();
            // These bindings route any element inside this window that raises one of the three
            // commands to the matching handler.
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Save, Save_Executed));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.SaveAs, SaveAs_Executed));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Ignore, Ignore_Executed));
        }

        private void SetHandledAndCloseWindow()
        {
            // All three choices set true, so a caller reading DialogResult learns only that the
            // prompt was answered, not which option was taken.
            DialogResult = true;
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.Close();
            }
        }

        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AXPlayerController.Instance().timelineManager.TimelineSave(Series);
            SetHandledAndCloseWindow();
        }

        private void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AXPlayerController.Instance().timelineManager.TimelineSaveAs(Series);
            SetHandledAndCloseWindow();
        }

        private void Ignore_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetHandledAndCloseWindow();
        }
    }
}
