/*
 * Modal window that shows a deactivation code and swaps the logged-in user's license for a newly
 * generated one. The caller must call SetDeactivationCode before ShowDialog. That method parses
 * the current license and generates a new license from the user name, the old start date (or now),
 * and the current UTC time. It stores the new license on the logged-in user, then fills the code
 * box and the message. The copy button puts the shown code on the clipboard. Cancel sets
 * DialogResult to false and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Runtime.CompilerServices;


using System.Windows.Interop;

using Npgsql;
using DatabaseCOM;
using CommonControls.Code.MainPlayer.Database;
using IXVELIO.WPF.Commands;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
  public partial class DeactivationCodeDialog : IXVELIO.WPF.Windows.RWindow.RWindow
  {
    public DeactivationCodeDialog()
    {
      InitializeComponent();

      // add control event handlers
      buttonCopyToClipboard.Click += new RoutedEventHandler(buttonCopyToClipboard_Click);

      // add command event handlers
      base.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
    }

    void buttonCopyToClipboard_Click(object sender, RoutedEventArgs e)
    {
      // This copies whatever the text box holds, which stays empty if SetDeactivationCode was
      // never called or could not parse the license.
      Clipboard.SetDataObject(this.tbDeactivationCode.Text);
    }

    public void SetDeactivationCode(string sDeactivationCode)
    {
      CommonControls.Code.MainPlayer.Data.AXPlayerController cdata = CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance();

      IrisLicenseGenerator.LicenseDetails licenseDetails = IrisLicenseGenerator.LicenseGenerator.ParseLicense(IrisLicenseGenerator.LicenseGenerator.DecryptTrialLicense(cdata.annotations.loggedInUser.license));

      // If the stored license does not parse, nothing changes: the license is left as is and the
      // dialog shows no code.
      if (licenseDetails != null)
      {
        DateTime requestTime = DateTime.UtcNow;
        // Keeping the old start date makes the new license begin where the old one did; the
        // request time is used only when no start date is present.
        DateTime startDate = licenseDetails.dtUTCStartDate != null ? licenseDetails.dtUTCStartDate : requestTime;
        string freeTrialLicense = IrisLicenseGenerator.LicenseGenerator.GenerateLicense(
          cdata.annotations.loggedInUser.userName,
          startDate,
          requestTime,
          "389210");

        try
        {
          cPostGresDatabase db = CommonControls.Code.MainPlayer.Database.cPostGresDatabase.Instance();
          // The license is replaced before the UI text is set, so if this assignment throws, the
          // code box stays empty.
          cdata.annotations.loggedInUser.license = freeTrialLicense;
          tbDeactivationCode.Text = sDeactivationCode;
          textBlockMessage.Text = "The license for user " + cdata.annotations.loggedInUser.userName + " has now been deactivated. This is your deactivation code. Please enter this deactivation code in the Britedex support site to allow activation of another user";
        }
        catch (Npgsql.NpgsqlException ex)
        {
          // Every catch below behaves the same way: the window stays open only when
          // ReconnectOnDBException returns true, and otherwise it closes.
          if (!cPostGresDatabase.ReconnectOnDBException(ex, true))
            this.Close();
        }
        catch (IOException ex)
        {
          if (!cPostGresDatabase.ReconnectOnDBException(ex, true))
            this.Close();
        }
        catch (UnrecognisedPglException ex)
        {
          if (!cPostGresDatabase.ReconnectOnDBException(ex, true))
            this.Close();
        }
        catch (Exception ex)
        {
          if (!cPostGresDatabase.ReconnectOnDBException(ex, true))
            this.Close();
        }
      }
    }

    void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      // Setting DialogResult to false makes the caller's ShowDialog return false.
      this.DialogResult = false;
      this.Close();
    }
  }
}
