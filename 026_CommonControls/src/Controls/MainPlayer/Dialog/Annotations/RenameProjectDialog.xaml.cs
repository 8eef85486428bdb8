/*
 * Lets the user edit a project's name: SetProjectDetails fills in the ID and the current name, OK
 * rejects a blank name and otherwise closes with DialogResult true, and Cancel closes with false;
 * callers then read ProjectId and ProjectName.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXVELIO.WPF.Windows.RWindow;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.WPF.Commands;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
	/// <summary>
	/// Interaction logic for RenameProjectDialog.xaml
	/// </summary>
	public partial class RenameProjectDialog : RWindow
	{
		/// <summary>
		/// Stays -1 until SetProjectDetails is called.
		/// </summary>
		private int m_iProjectID = -1;
		

		public RenameProjectDialog()
		{
			InitializeComponent();
			this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, this.OK_Executed, this.OK_CanExecute));
			this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, this.Cancel_Executed));
		}

		public void SetProjectDetails(int iProjectID, string sProjectName)
		{
			tbProjectName.Text = sProjectName;
			m_iProjectID = iProjectID;
		}

		public int ProjectId
		{
			get { return m_iProjectID; }
		}

		public string ProjectName
		{
			// Returns the text exactly as typed, untrimmed.
			get { return tbProjectName.Text; }
		}


		private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// A name made only of whitespace counts as empty, and the window stays open after the
			// message.
			if (
					( tbProjectName.Text.Trim().Length == 0)
				)
			{
				MessageBox.Show("Please enter project name.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			DialogResult = true;
			
			this.Close();
		}

		private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			DialogResult = false;
			this.Close();
		}
	}
}
