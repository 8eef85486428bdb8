using System;
using System.Windows;
using System.Windows.Controls;
using IXVELIO.WPF.Windows.RWindow;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
	/// <summary>
	/// Interaction logic for DeleteUserDialog.xaml
	/// </summary>
	public partial class DeleteUserDialog : RWindow
	{
		/// <summary>
		/// Hosts the DeleteUser control and closes when it raises ExitEvent.
		/// </summary>
		public DeleteUserDialog()
		{
			InitializeComponent();
			// The handler is attached only after the child's constructor has run; an ExitEvent
			// from its initial load is raised once the child is loaded, so it still closes this window.
			this.deleteUser.ExitEvent += new EventHandler<EventArgs>(projectUsersManagement_ExitEvent);
		}

		void projectUsersManagement_ExitEvent(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
