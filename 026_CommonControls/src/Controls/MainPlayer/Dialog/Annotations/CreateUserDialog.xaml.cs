/*
 * Wraps a user-creation control in a window that closes when the control raises its exit event,
 * remembering whether that exit was a cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IXVELIO.WPF.Windows.RWindow;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
	/// <summary>
	/// Interaction logic for CreateUserDialog.xaml
	/// </summary>
	public partial class CreateUserDialog : RWindow
	{
		private bool m_bCancelled;
		
		public CreateUserDialog()
		{
			this.InitializeComponent();
			this.createUser.ExitEvent += new EventHandler<CreateUser.CreateUserExitEventArgs>(projectUsersManagement_ExitEvent);
		}

		void projectUsersManagement_ExitEvent(object sender, CreateUser.CreateUserExitEventArgs e)
		{
			m_bCancelled = e.Cancelled;
			this.Close();
		}

		public string GetUserName()
		{
			// The flag starts false, so a window closed without the exit event still returns the
			// typed address.
			if (m_bCancelled == true)
			{
				return null;
			}
			else
			{
				return createUser.textBoxEmailAddress.Text;
			}
		}

		public void SetUser(string sUsername)
		{
			this.createUser.SetUser(sUsername);
		}
	}
}
