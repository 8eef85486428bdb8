/*
 * A WPF dialog that gathers a subtitle offset as one of four kinds (absolute timecode, relative
 * timecode, frames or time), plus an apply-to-all-subsequent flag. Each value is a property that
 * raises PropertyChanged, so the XAML can bind to it. The four Checked handlers route through
 * SelectOffsetType, which records the chosen kind, enables only its input control and unchecks the
 * other buttons. OK and Cancel are routed commands that set DialogResult and close. A caller that
 * opened the dialog modally can read offsetType and the matching value once DialogResult is true.
 */
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.ComponentModel;
using System.Windows;

namespace CommonControls.Controls.MainPlayer.Dialog.Subtitles
{
  /// <summary>
  /// Interaction logic for SubtitleOffset.xaml
  /// </summary>
  public partial class SubtitleOffsetDialog : RWindow, System.ComponentModel.INotifyPropertyChanged
  {
    /// <summary>
    /// Names which single input is in effect; SelectOffsetType maps each member to one enabled
    /// control and one checked button.
    /// </summary>
    public enum OffSetType
    {
      ABSOLUTE_TC,
      RELATIVE_TC,
      FRAMES,
      TIME
    }

    private OffSetType _offsetType;
    /// <summary>
    /// The setter raises PropertyChanged only on an actual change, so re-selecting the same kind
    /// notifies nothing; the other properties follow the same pattern.
    /// </summary>
    public OffSetType offsetType
    {
      get
      {
        return _offsetType;
      }
      set
      {
        if (_offsetType == value)
          return;
        _offsetType = value;
        OnPropertyChanged("offsetType");
      }
    }

    private CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetTimeCode _absoluteTimecode;
    public CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetTimeCode absoluteTimecode
    {
      get
      {
        return _absoluteTimecode;
      }
      set
      {
        // Object.Equals tolerates null on either side and otherwise defers to the type's own
        // Equals, so assigning an equal timecode raises no notification.
        if (Object.Equals(_absoluteTimecode, value))
          return;
        _absoluteTimecode = value;
        OnPropertyChanged("absoluteTimecode");
      }
    }

    private CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetTimeCode _relativeTimecode;
    public CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetTimeCode relativeTimecode
    {
      get
      {
        return _relativeTimecode;
      }
      set
      {
        if (Object.Equals(_relativeTimecode, value))
          return;
        _relativeTimecode = value;
        OnPropertyChanged("relativeTimecode");
      }
    }

    private int _frames;
    public int frames
    {
      get
      {
        return _frames;
      }
      set
      {
        if (_frames == value)
          return;
        _frames = value;
        OnPropertyChanged("frames");
      }
    }

    private int _time;
    public int time
    {
      get
      {
        return _time;
      }
      set
      {
        if (_time == value)
          return;
        _time = value;
        OnPropertyChanged("time");
      }
    }

    private bool _ApplyToAllSubsequentTimeCodes;
    public bool ApplyToAllSubsequentTimeCodes
    {
      get
      {
        return _ApplyToAllSubsequentTimeCodes;
      }
      set
      {
        if (_ApplyToAllSubsequentTimeCodes == value)
          return;
        _ApplyToAllSubsequentTimeCodes = value;
        OnPropertyChanged("ApplyToAllSubsequentTimeCodes");
      }
    }

    /// <summary>
    /// The button that fired the call is left checked, and the other three are cleared. Clearing
    /// them raises Unchecked rather than Checked, so this method is not re-entered. Example:
    /// checking FramesButton enables only FramesControl and unchecks the absolute, relative and
    /// time buttons.
    /// </summary>
    private void SelectOffsetType(OffSetType type)
    {
      offsetType = type;
      switch (type)
      {
        case OffSetType.ABSOLUTE_TC:
          AbsoluteTimeCodeControl.IsEnabled = true;
          RelativeTimeCodeControl.IsEnabled = false;
          FramesControl.IsEnabled = false;
          TimeControl.IsEnabled = false;

          RelativeTimeCodeButton.IsChecked = false;
          FramesButton.IsChecked = false;
          TimeButton.IsChecked = false;
          break;

        case OffSetType.RELATIVE_TC:
          AbsoluteTimeCodeControl.IsEnabled = false;
          RelativeTimeCodeControl.IsEnabled = true;
          FramesControl.IsEnabled = false;
          TimeControl.IsEnabled = false;

          AbsoluteTimeCodeButton.IsChecked = false;
          FramesButton.IsChecked = false;
          TimeButton.IsChecked = false;
          break;

        case OffSetType.FRAMES:
          AbsoluteTimeCodeControl.IsEnabled = false;
          RelativeTimeCodeControl.IsEnabled = false;
          FramesControl.IsEnabled = true;
          TimeControl.IsEnabled = false;

          AbsoluteTimeCodeButton.IsChecked = false;
          RelativeTimeCodeButton.IsChecked = false;
          TimeButton.IsChecked = false;
          break;

        case OffSetType.TIME:
          AbsoluteTimeCodeControl.IsEnabled = false;
          RelativeTimeCodeControl.IsEnabled = false;
          FramesControl.IsEnabled = false;
          TimeControl.IsEnabled = true;

          AbsoluteTimeCodeButton.IsChecked = false;
          RelativeTimeCodeButton.IsChecked = false;
          FramesButton.IsChecked = false;
          break;

        // A value outside the four members is still stored in offsetType but leaves every control
        // and button as it was.
        default:
          break;
      }
    }

    public SubtitleOffsetDialog()
    {
      // InitializeComponent must run first, because the named controls used below and in
      // SelectOffsetType do not exist until it does.
      this.InitializeComponent();

      // OK_CanExecute always returns true, so the OK command is never disabled by validation.
      this.CommandBindings.Add(new System.Windows.Input.CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
      this.CommandBindings.Add(new System.Windows.Input.CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Cancel, Cancel_Executed));

      // Only relativeTimecode gets a fresh instance here; absoluteTimecode stays null until
      // something assigns it.
      relativeTimecode = new CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetTimeCode();
      // Checking this button sets up the initial enabled control through
      // AbsoluteTimeCodeButton_Checked, provided that handler is attached to its Checked event.
      AbsoluteTimeCodeButton.IsChecked = true;
    }

    private void OK_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    private void OK_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
      // In WPF, setting DialogResult is valid only for a window shown with ShowDialog, and it
      // already ends the dialog. ShowDialog then returns this value to the caller.
      DialogResult = true;
      Close();
    }

    private void Cancel_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
      DialogResult = false;
      Close();
    }

    private void AbsoluteTimeCodeButton_Checked(object sender, RoutedEventArgs e)
    {
      SelectOffsetType(OffSetType.ABSOLUTE_TC);
    }

    private void RelativeTimeCodeButton_Checked(object sender, RoutedEventArgs e)
    {
      SelectOffsetType(OffSetType.RELATIVE_TC);
    }

    private void FramesButton_Checked(object sender, RoutedEventArgs e)
    {
      SelectOffsetType(OffSetType.FRAMES);
    }

    private void TimeButton_Checked(object sender, RoutedEventArgs e)
    {
      SelectOffsetType(OffSetType.TIME);
    }

    /// <summary>
    /// The checkbox handlers are the only code shown that writes ApplyToAllSubsequentTimeCodes,
    /// keeping it in step with the checkbox.
    /// </summary>
    private void cbApplyToAllSubsequentTimeCodes_Checked(object sender, RoutedEventArgs e)
    {
      ApplyToAllSubsequentTimeCodes = true;
    }

    private void cbApplyToAllSubsequentTimeCodes_Unchecked(object sender, RoutedEventArgs e)
    {
      ApplyToAllSubsequentTimeCodes = false;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public virtual void OnPropertyChanged(string propertyName)
    {
      // Copying the delegate to a local first means a handler removed between the null check and
      // the invoke cannot cause a null call.
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
