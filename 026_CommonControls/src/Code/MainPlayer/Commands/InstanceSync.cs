using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;

namespace CommonControls.Code.MainPlayer.Commands
{
  /// <summary>
  /// Instance Sync
  /// </summary>
  public class InstanceSync : CommandBase, INotifyPropertyChanged
  {
    #region Properties
    private AXPlayerController axPlayerController;

    /// <summary>
    /// The owner type is DockingLayout rather than InstanceSync, and this command has no default
    /// key gesture, so a shortcut exists only if the user assigns one.
    /// </summary>
    public static readonly RoutedUICommand cmd_ManageInstanceSync = new RoutedUICommand("Instance Sync", "ManageInstanceSync", typeof(DockingLayout));

    private RoutedUICommand _ManageInstanceSync;
    public RoutedUICommand ManageInstanceSync
    {
      get { return _ManageInstanceSync; }
      set
      {
        // Equals skips the notification when the same command is assigned again, so bound views
        // refresh only on a real change.
        if (Equals(_ManageInstanceSync, value))
        {
          return;
        }
        _ManageInstanceSync = value;
        OnPropertyChanged(nameof(ManageInstanceSync));
      }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="inAXPlayerController">AXPlayerController</param>
    public InstanceSync(AXPlayerController inAXPlayerController)
    {
      axPlayerController = inAXPlayerController;
      // Each instance works on its own copy from CmdCopy, which keeps shortcut edits from reaching
      // the shared static template.
      ManageInstanceSync = CmdCopy(cmd_ManageInstanceSync);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Returns all commands which allow the user to create or change there shortcut keys
    /// </summary>
    /// <returns>IEnumerable of RoutedUICommands</returns>
    public override IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands()
    {
      // Only commands yielded here appear in the shortcut-key editor.
      yield return ManageInstanceSync;
    }

    /// <summary>
    /// Registers all runtime used commands
    /// You need to register every command which is used by the user (e.g. shortcut keys or contextmenu or anything else)
    /// </summary>
    public override void InitCommandBinding()
    {
      // Passing null as the type list registers this binding without the extra view types that
      // DockingLayout adds for its reset command.
      RegisterCommandBinding(
          new List<CommandBinding>
          {
          new CommandBinding(ManageInstanceSync, ManageInstanceSync_Executed, ManageInstanceSync_CanExecute),
          },
          null
      );
    }
    #endregion

    #region Command Delegates
    internal void ManageInstanceSync_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      axPlayerController.OpenInstanceSyncManageDialog();
      // Marking the event handled stops it from routing further once the dialog has been opened.
      e.Handled = true;
    }

    internal void ManageInstanceSync_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }
    #endregion

    #region INotifyPropertyChanged
    /// <summary>
    /// Attaching the attribute to the event's backing field keeps subscribers out of serialization.
    /// </summary>
    [field: System.NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    public virtual void OnPropertyChanged(string propertyName)
    {
      // The local copy avoids a race where the last subscriber detaches between the null check and
      // the call.
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion
  }
}
