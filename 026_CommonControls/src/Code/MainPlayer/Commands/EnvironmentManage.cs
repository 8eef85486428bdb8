/*
 * Defines four routed commands for loading, saving, importing and exporting environment profiles,
 * and forwards each one to the profilesManager of the EnvironmentManager singleton. The
 * constructor stores the player controller and fills the instance command properties from the
 * static commands through CmdCopy. InitCommandBinding binds each property to an executed handler
 * and a can-execute handler. The can-execute handlers always allow the command. Three handlers
 * open a dialog owned by the controller's mainWindowAsOwner, while export runs without an owner
 * window. All four commands are offered as shortcut-editable, unlike the Dolby Vision and HDR
 * command sets.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace CommonControls.Code.MainPlayer.Commands
{
	[global::System.Serializable]
	public class EnvironmentManage : CommandBase, INotifyPropertyChanged
	{
		/// <summary>
		/// Used only to supply the owner window for the load, save and import dialogs.
		/// </summary>
		private AXPlayerController axPlayerController;

		/// <summary>
		/// Static template holding display text, command name and owner type. Handlers are bound to
		/// the LoadProfile property filled from it.
		/// </summary>
		public static readonly RoutedUICommand cmd_LoadProfile
									= new RoutedUICommand("Load Profile", "LoadProfile", typeof(EnvironmentManage));
		private RoutedUICommand _LoadProfile;
		/// <summary>
		/// The attribute names a resource key in resources.Strings for this command's full name.
		/// Each of the four profile commands carries its own key of the same pattern.
		/// </summary>
		[CommandFullName("CommandFullName_EnvironmentManager_LoadProfile", typeof(resources.Strings))]
		public RoutedUICommand LoadProfile { get { return this._LoadProfile; } set { if (object.Equals(this._LoadProfile, value)) { return; } this._LoadProfile = value; this.OnPropertyChanged("LoadProfile"); } }

		public static readonly RoutedUICommand cmd_SaveProfile
									= new RoutedUICommand("Save Profile", "SaveProfile", typeof(EnvironmentManage));
		private RoutedUICommand _SaveProfile;
		[CommandFullName("CommandFullName_EnvironmentManager_SaveProfile", typeof(resources.Strings))]
		public RoutedUICommand SaveProfile { get { return this._SaveProfile; } set { if (object.Equals(this._SaveProfile, value)) { return; } this._SaveProfile = value; this.OnPropertyChanged("SaveProfile"); } }


		public static readonly RoutedUICommand cmd_ImportProfile
									= new RoutedUICommand("Import Profile", "ImportProfile", typeof(EnvironmentManage));
		private RoutedUICommand _ImportProfile;
		[CommandFullName("CommandFullName_EnvironmentManager_ImportProfile", typeof(resources.Strings))]
		public RoutedUICommand ImportProfile { get { return this._ImportProfile; } set { if (object.Equals(this._ImportProfile, value)) { return; } this._ImportProfile = value; this.OnPropertyChanged("ImportProfile"); } }


		public static readonly RoutedUICommand cmd_ExportCurrentAsProfile
									= new RoutedUICommand("Export Current As Profile", "ExportCurrentAsProfile", typeof(EnvironmentManage));
		private RoutedUICommand _ExportCurrentAsProfile;
		[CommandFullName("CommandFullName_EnvironmentManager_ExportCurrentAsProfile", typeof(resources.Strings))]
		public RoutedUICommand ExportCurrentAsProfile { get { return this._ExportCurrentAsProfile; } set { if (object.Equals(this._ExportCurrentAsProfile, value)) { return; } this._ExportCurrentAsProfile = value; this.OnPropertyChanged("ExportCurrentAsProfile"); } }

		/// <summary>
		/// The backing field of the event is excluded from serialization, so subscribers are not
		/// written out with this Serializable class.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate first means a handler removed after the null check cannot cause
			// a null reference during the call.
			var handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}


                                   
		public EnvironmentManage(AXPlayerController inAXPlayerController)
		{
			axPlayerController = inAXPlayerController;

			// These must be assigned before InitCommandBinding runs, because the bindings and the
			// shortcut list both read these properties.
			LoadProfile = CmdCopy(cmd_LoadProfile);
			SaveProfile = CmdCopy(cmd_SaveProfile);
			ImportProfile = CmdCopy(cmd_ImportProfile);
			ExportCurrentAsProfile = CmdCopy(cmd_ExportCurrentAsProfile);
		}
                           
        public override IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands()
        {
            // Yields the four instance commands in the order load, save, import, export.
            yield return LoadProfile;
            yield return SaveProfile;
            yield return ImportProfile;
            yield return ExportCurrentAsProfile;
        }

                                                           
        public override void InitCommandBinding()
        {
			// Every binding pairs an executed handler with a can-execute handler. All the
			// can-execute handlers set CanExecute to true, so availability never depends on player
			// state.
			RegisterCommandBinding
				(
					new List<CommandBinding>
					{           
						new CommandBinding(LoadProfile,                 HandlerOf(LoadProfile_Executed,         LoadProfile_CanExecute)),
        				new CommandBinding(SaveProfile,					HandlerOf(SaveProfile_Executed,			SaveProfile_CanExecute)),
						new CommandBinding(ImportProfile,				HandlerOf(ImportProfile_Executed,		ImportProfile_CanExecute)),
						new CommandBinding(ExportCurrentAsProfile,		HandlerOf(ExportCurrentAsProfile_Executed,		ExportCurrentAsProfile_CanExecute)),
					}
				);
        }                                 


        internal void LoadProfile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
			// Opens the load dialog with the main window as owner. Handled is set after the call
			// returns.
			Singleton<global::CommonControls.Code.MainPlayer.EnvironmentManager.EnvironmentManager>.Instance.profilesManager.OpenLoadProfileDialog(axPlayerController.mainWindowAsOwner);
			e.Handled = true;
        }
        internal void LoadProfile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        internal void SaveProfile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
			// Opens a save-as dialog rather than saving in place, again owned by the main window.
			Singleton<global::CommonControls.Code.MainPlayer.EnvironmentManager.EnvironmentManager>.Instance.profilesManager.OpenSaveAsProfileDialog(axPlayerController.mainWindowAsOwner);
			e.Handled = true;
        }
        internal void SaveProfile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void ImportProfile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
			// Import goes through its own dialog method on the same profilesManager, with the same
			// owner window.
			Singleton<global::CommonControls.Code.MainPlayer.EnvironmentManager.EnvironmentManager>.Instance.profilesManager.OpenImportProfileDialog(axPlayerController.mainWindowAsOwner);
			e.Handled = true;
        }
        internal void ImportProfile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void ExportCurrentAsProfile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
			// This is the only handler that passes no owner window. It calls
			// ExportCurrentAsProfile directly instead of opening a dialog method.
			Singleton<global::CommonControls.Code.MainPlayer.EnvironmentManager.EnvironmentManager>.Instance.profilesManager.ExportCurrentAsProfile();
			e.Handled = true;
        }
        internal void ExportCurrentAsProfile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always true, so the command never shows as disabled.
            e.CanExecute = true;
        }
	}
}
