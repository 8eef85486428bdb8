/*
 * Lets the logged-in user deactivate their license by typing a deactivation key into this control.
 * The click handler compares the typed text with a key generated from the user name. On a match it
 * builds a deactivation code from that key and the stored license, disables the button, and shows
 * a modal DeactivationCodeDialog owned by the host window. After that dialog closes, it waits for
 * any open project to close. The OK command only raises ExitEvent, so any closing is left to
 * whoever hosts the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

using CommonControls.Code.MainPlayer.Data;


using IrisLicenseGenerator;

using IXVELIO.WPF.Commands;
using System.Runtime;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
  /// <summary>
  /// Interaction logic for DeactivateLicense.xaml
  /// </summary>
  public partial class DeactivateLicense : UserControl , INotifyPropertyChanged
  {
    public DeactivateLicense()
    {
      InitializeComponent();

      #region CommandBindings
      // OK is always enabled, and running it does nothing but raise ExitEvent.
      this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
      #endregion
    }

    #region C# Routed Events


    public event EventHandler<System.EventArgs> ExitEvent;
    /// <summary>
    /// If nothing is subscribed, raising the event has no effect, so OK closes nothing.
    /// </summary>
    protected void OnExit(EventArgs args)
    {
      if (ExitEvent != null)
        ExitEvent(this, args);
    }
    #endregion

    #region UI events

    private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      OnExit(new EventArgs());
    }

    private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    #endregion

    private void buttonDeactivateLicense_Click(object sender, RoutedEventArgs e)
    {
      CommonControls.Code.MainPlayer.Data.AXPlayerController cdata = AXPlayerController.Instance();
      LicenseDetails licenseDetails = LicenseGenerator.ParseLicense(LicenseGenerator.DecryptTrialLicense(cdata.annotations.loggedInUser.license));

      // The expected key depends only on the user name, so the check below is exact,
      // case-sensitive equality with the text box; stray spaces typed by the user make it fail.
      string key = LicenseGenerator.GenerateDeactivationKey(cdata.annotations.loggedInUser.userName);

      if (key != this.tbDeactivationKey.Text)
      {
        // The invalid-key message appears only in GUI mode; otherwise a mismatch returns silently
        // and the button stays enabled.
        if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
          MessageBox.Show("The deactivation key is invalid - please try another", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
      }
      else
      {
        string deactivationCode = LicenseGenerator.GenerateDeactivationCode(key, cdata.annotations.loggedInUser.license);

        // Disabling the button before showing the dialog stops a second code from being generated
        // from this control.
        this.buttonDeactivateLicense.IsEnabled = false;
        DeactivationCodeDialog e2 = new DeactivationCodeDialog();
        e2.Owner = Window.GetWindow(this);
        // SetDeactivationCode replaces the user's in-memory license and fills the dialog text, so
        // it must run before ShowDialog, which blocks until the dialog closes.
        e2.SetDeactivationCode(deactivationCode);
        e2.ShowDialog();

        // This runs only after the code dialog has closed, and it is skipped when no project is
        // open.
        if (cdata.annotations.currentProject != null)
          cdata.WaitForProjectClosed();
      }
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    public virtual void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion
  }
}
