/*
 * Exposes two routed commands for media comparison and forwards them to the comparison manager
 * held by the player controller. Each instance gets its own copies of the static commands and
 * binds them in InitCommandBinding. The compare command can run only while both the main player
 * and the comparison source are loaded.
 */
using CommonControls.Code.MainPlayer.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Input;

namespace CommonControls.Code.MainPlayer.Commands
{
	public class MediaMatch : CommandBase, INotifyPropertyChanged
	{
		private AXPlayerController axPlayerController;
		private RoutedUICommand _StartCompareFileDifference;
		private RoutedUICommand _MakeAllPlayerWindowSameWidth;

		public RoutedUICommand StartCompareFileDifference { get => _StartCompareFileDifference; set { if (object.Equals(_StartCompareFileDifference, value)) return; _StartCompareFileDifference = value; OnPropertyChanged("StartCompareFileDifference"); } }
		public RoutedUICommand MakeAllPlayerWindowSameWidth { get => _MakeAllPlayerWindowSameWidth; set { if (object.Equals(_MakeAllPlayerWindowSameWidth, value)) return; _MakeAllPlayerWindowSameWidth = value; OnPropertyChanged("MakeAllPlayerWindowSameWidth"); } }
		/// <summary>
		/// The controller is stored first because both handlers and the CanExecute check read it.
		/// Each property then receives a CmdCopy of its static command, raising PropertyChanged
		/// once.
		/// </summary>
		public MediaMatch(AXPlayerController inAXPlayerController)
		{
			axPlayerController = inAXPlayerController;
			StartCompareFileDifference = CmdCopy(cmd_StartCompareFileDifference);
			MakeAllPlayerWindowSameWidth = CmdCopy(cmd_MakeAllPlayerWindowSameWidth);
		}

		
		#region Shortcut Keys Editable Commands
		/// <summary>
		/// Returns an empty sequence, so neither command is exposed through this override.
		/// </summary>
		public override IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands()
		{
			return Enumerable.Empty<RoutedUICommand>();
		}
		#endregion

		#region Command Execution
		#region Bind Commands


		public static readonly RoutedUICommand cmd_StartCompareFileDifference = new RoutedUICommand("Start Comparing File Difference", "StartCompareFileDifference", typeof(MediaMatch));
		public static readonly RoutedUICommand cmd_MakeAllPlayerWindowSameWidth = new RoutedUICommand("Make All Player Windows Equal Width", "MakeAllPlayerWindowSameWidth", typeof(MediaMatch));

		public override void InitCommandBinding()
		{
			// Binds the property values as they are at this call. MakeAllPlayerWindowSameWidth has
			// no CanExecute handler, so WPF treats it as always executable.
			RegisterCommandBinding(new List<CommandBinding>
			{
				new CommandBinding(StartCompareFileDifference, StartCompareFileDifference_Executed, StartCompareFileDifference_CanExecute),
				new CommandBinding(MakeAllPlayerWindowSameWidth, MakeAllPlayerWindowSameWidth_Executed),
			}, null);
		}
		
		private void StartCompareFileDifference_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Both the controller and the comparison source must report isLoaded. A null
			// comparison source or a null Value makes the comparison false and disables the
			// command.
			if (axPlayerController.isLoaded && axPlayerController.Comparison_CompareSource_OCX?.Value?.isLoaded == true)
			{
				e.CanExecute = true;
			}
			else
			{
				e.CanExecute = false;
			}
		}

		internal void StartCompareFileDifference_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			
			// If the manager is null nothing runs, yet the event is still marked handled so
			// routing stops here.
			axPlayerController.compareFileDifferenceManager?.StartCompareFileDifference();
			e.Handled = true;
		}

		internal void MakeAllPlayerWindowSameWidth_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			axPlayerController.compareFileDifferenceManager?.MakeAllPlayerWindowSameWidth();
			e.Handled = true;
		}
		#endregion
		#endregion

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
