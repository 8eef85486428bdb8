/*
 * Hosts the ChangeDetails control in an RWindow and closes the window whenever the control raises
 * ExitEvent.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

using CommonControls.resources;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Projects;
using static CommonControls.Code.MainPlayer.Projects.AccountManager;

using IXVELIO.WPF.Windows.RWindow;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for ChangeDetailsDialog.xaml
    /// </summary>
    /// 

    public partial class ChangeDetailsDialog : RWindow
    {
        public ChangeDetailsDialog()
        {
            InitializeComponent();
            // The handler is attached after InitializeComponent has created the named
            // changeDetails control, so exits from both OK and Cancel reach this window.
            changeDetails.ExitEvent += new EventHandler<ChangeDetails.ChangeDetailsExitEventArgs>(changeDetails_ExitEvent);
        }

        /// <summary>
        /// Closes on both cancelled and completed exits; the Cancelled flag is not read here.
        /// </summary>
        private void changeDetails_ExitEvent(object sender, ChangeDetails.ChangeDetailsExitEventArgs e)
        {
            Close();
        }
    }
}
