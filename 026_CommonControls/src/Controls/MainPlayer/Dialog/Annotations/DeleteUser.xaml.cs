/*
 * Lists the users that Users_GetCreators returns for the logged-in user and deletes the selected
 * ones from the PostgreSQL database, reloading the list after each delete. The loaded list is
 * published through the users property, which raises PropertyChanged. The OK command and any
 * failed load raise ExitEvent so the hosting window can close. Database errors are logged through
 * the application dispatcher and mark the annotation connection as not open. During a delete, the
 * outcome of AskRetryOnDBException decides whether the control exits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.WPF.Commands;
using Npgsql;
using System.Data;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Database;
using System.ComponentModel;
using System.IO;
using DatabaseCOM;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
	/// <summary>
	/// Interaction logic for DeleteUser.xaml
	/// </summary>
	public partial class DeleteUser : UserControl, INotifyPropertyChanged
	{
		#region events
		/// <summary>
		/// Raised by the OK command, by a failed user load, and by a delete failure when no retry
		/// is requested.
		/// </summary>
		public event EventHandler<EventArgs> ExitEvent;
		protected void OnExit(EventArgs args)
		{
			if (ExitEvent != null)
			{
				ExitEvent(this, args);
			}
		}

		#region Property Changed
		public event PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		#endregion
		#region properties
		private List<IrisUser> m_users;
		/// <summary>
		/// The setter skips the notification when the new value equals the current one (the same
		/// list, or both null); GetUsers assigns a freshly built list each time, so every
		/// successful load notifies.
		/// </summary>
		public List<IrisUser> users
		{
			get
			{
				return this.m_users;
			}
			set
			{
				if ((System.Object.Equals(this.users, value) == true))
				{
					return;
				}
				this.m_users = value;
				this.OnPropertyChanged("users");
			}
		}
		#endregion properties

		#region methods
		public DeleteUser()
		{
			this.InitializeComponent();
			this.PropertyChanged += new PropertyChangedEventHandler(this.DeleteUser_PropertyChanged);
			this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, this.OK_Executed, this.OK_CanExecute));
			// Loads the list during construction; on a database failure ExitEvent is raised once
			// the control is loaded, when the hosting dialog has subscribed.
			GetUsers();
		}

		private void DeleteUser_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// OK can always execute and simply raises ExitEvent; nothing is validated or saved here.
		/// </summary>
		private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.OnExit(new EventArgs());
		}

		private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Rebuilds the list from the rows for the logged-in user's ID, reading user_id, login and
		/// user_rights from each row; the property is replaced only after every row has converted.
		/// </summary>
		private void GetUsers()
		{
			AXPlayerController controller = AXPlayerController.Instance();
			try
			{
				cPostGresDatabase database = cPostGresDatabase.Instance();

				List<IrisUser> users = new List<IrisUser>();
				foreach (DataRow dr in database.Users_GetCreators(controller.annotations.loggedInUser.ID).Rows)
				{
					users.Add(new IrisUser {ID = Convert.ToInt32(dr["user_id"]), userName = dr["login"].ToString(), rights = Convert.ToInt32(dr["user_rights"]) });
				}

				this.users = users;
			}
			catch (NpgsqlException exception)
			{
                // On failure the existing list is left unchanged, and logging runs through the
                // application dispatcher; when the control isn't loaded yet, as during
                // construction, the exit is deferred to its Loaded event.
                Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(exception); }));
                if (this.IsLoaded) this.OnExit(new EventArgs()); else this.Loaded += (s, a) => this.OnExit(new EventArgs());
				controller.annotations.CurrentConnectionOpen = false;
			}
			catch (System.IO.IOException exception)
			{
                Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(exception); }));
                if (this.IsLoaded) this.OnExit(new EventArgs()); else this.Loaded += (s, a) => this.OnExit(new EventArgs());
				controller.annotations.CurrentConnectionOpen = false;
			}
			catch (DatabaseCOM.UnrecognisedPglException exception)
			{
                Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(exception); }));
                if (this.IsLoaded) this.OnExit(new EventArgs()); else this.Loaded += (s, a) => this.OnExit(new EventArgs());
				controller.annotations.CurrentConnectionOpen = false;
			}
			catch (Exception exception)
			{
                Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(exception); }));
                if (this.IsLoaded) this.OnExit(new EventArgs()); else this.Loaded += (s, a) => this.OnExit(new EventArgs());
				controller.annotations.CurrentConnectionOpen = false;
			}
		}

		private void buttonDelete_Click(object sender, RoutedEventArgs e)
		{
			if (this.listBoxUsers.SelectedItems.Count > 0)
			{
				// Defaults to Yes, so outside GUI mode the delete goes ahead with no confirmation
				// box; in GUI mode, No is the default button.
				MessageBoxResult result = MessageBoxResult.Yes;
                
                if (AXPlayerController.Instance().isGUIMode())
                {
                    result = MessageBox.Show("Do you really want to delete?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                }

				if (result == MessageBoxResult.Yes)
				{
					List<int> userIds = new List<int>();

					StringBuilder names = new StringBuilder();

					// Only items whose runtime type is exactly IrisUser contribute IDs; other
					// selected items are skipped.
					for (int i = 0; i < this.listBoxUsers.SelectedItems.Count; i++)
					{
						if (this.listBoxUsers.SelectedItems[i].GetType() == typeof(IrisUser))
						{
							IrisUser user = (IrisUser)this.listBoxUsers.SelectedItems[i];
							userIds.Add(user.ID);

							if (i == 0)
							{
								names.Append(user.userName);
							}
							else
							{
								names.Append(", " + user.userName);
							}
						}
					}

					AXPlayerController controller = AXPlayerController.Instance();
					// isBusy stays set for the whole database call and is cleared in finally,
					// whether the delete succeeds or throws.
					controller.isBusy = true;
					try
					{
						cPostGresDatabase database = cPostGresDatabase.Instance();
						database.Users_DeleteUser(userIds);
						// GetUsers catches its own errors, so a failed reload never reaches the
						// catch blocks below.
						this.GetUsers();

                        if (AXPlayerController.Instance().isGUIMode())
                        {
                            MessageBox.Show("User(s) succesfully deleted", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
					}
					catch (NpgsqlException exception)
					{
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(exception); }));
                        controller.annotations.CurrentConnectionOpen = false;
						// When AskRetryOnDBException returns true, nothing more happens here and
						// the control stays open for another attempt; false raises ExitEvent.
						if (!cPostGresDatabase.AskRetryOnDBException())
						{
							this.OnExit(new EventArgs());
						}
					}
					catch (System.IO.IOException exception)
					{
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(exception); }));
                        controller.annotations.CurrentConnectionOpen = false;
						if (!cPostGresDatabase.AskRetryOnDBException())
						{
							this.OnExit(new EventArgs());
						}
					}
                    catch (UnrecognisedPglException exception)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(exception); }));
                        controller.annotations.CurrentConnectionOpen = false;
                        if (!cPostGresDatabase.AskRetryOnDBException())
                        {
                            this.OnExit(new EventArgs());
                        }
                    }
                    catch (Exception exception)
					{
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(exception); }));
                        controller.annotations.CurrentConnectionOpen = false;
						if (!cPostGresDatabase.AskRetryOnDBException())
						{
							this.OnExit(new EventArgs());
						}
					}
					finally
					{
                        controller.isBusy = false;
                    }
				}
			}
			else
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show("Please select at least one user to delete", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
		}

		private void listBoxUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The delete button is enabled only while at least one item is selected, since
			// SelectedIndex is -1 when none is.
			buttonDelete.IsEnabled = ((ListBox)sender).SelectedIndex > -1;
		}
		#endregion methods
	}
}
