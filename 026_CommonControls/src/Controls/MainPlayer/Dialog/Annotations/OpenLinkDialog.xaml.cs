/*
 * Window that hosts the OpenLink control and closes itself when the control raises ExitEvent,
 * after either OK or Cancel.
 */
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for OpenLinkDialog.xaml
    /// </summary>
    public partial class OpenLinkDialog : RWindow
    {
        public OpenLinkDialog()
        {
            this.InitializeComponent();
            openLinkcontrol.ExitEvent += openLink_ExitEvent;
        }

        void openLink_ExitEvent(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
