/*
 * Window that hosts the DeactivateLicense control and closes itself when the control raises
 * ExitEvent, that is, when OK runs.
 */
using System;
using System.Windows;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
  public partial class DeactivateLicenseDialog : IXVELIO.WPF.Windows.RWindow.RWindow
  {
    public DeactivateLicenseDialog()
    {
      InitializeComponent();
      deactivateLicenseControl.ExitEvent += new EventHandler<EventArgs>(deactivateLicense_ExitEvent);
    }

    void deactivateLicense_ExitEvent(object sender, EventArgs e)
    {
      this.Close();
    }
  }
}
