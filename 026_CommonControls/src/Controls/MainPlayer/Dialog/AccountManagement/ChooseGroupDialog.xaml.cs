/*
 * Wraps the ChooseGroup control in a window that closes itself when the control raises ExitEvent,
 * copying the control's Cancelled flag into its own property. Callers set the groups before
 * showing it and afterwards read Cancelled and GetSelectedGroup, both forwarded to the inner
 * control.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.WPF.Windows.RWindow;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.AccountManagement
{
    /// <summary>
    /// Interaction logic for ChooseGroupDialog.xaml
    /// </summary>
    public partial class ChooseGroupDialog : RWindow
    {
        /// <summary>
        /// Stays at its default false if the window closes without the control raising ExitEvent.
        /// </summary>
        public bool Cancelled { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ChooseGroupDialog()
        {
            InitializeComponent();

            chooseGroup.ExitEvent += new System.EventHandler<ChooseGroup.ChooseGroupExitEventArgs>(chooseGroup_ExitEvent);
        }

        public Group GetSelectedGroup()
        {
            return chooseGroup.GetSelectedGroup();
        }

        void chooseGroup_ExitEvent(object sender, ChooseGroup.ChooseGroupExitEventArgs e)
        {
            Cancelled = e.Cancelled;
            this.Close();
        }

        public void SetGroups(List<Group> ADGroups)
        {
            chooseGroup.SetGroups(ADGroups);
        }
    }
}
