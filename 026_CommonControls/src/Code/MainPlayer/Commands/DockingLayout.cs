/*
 * Exposes two routed UI commands for the docking layout: one opens a management dialog through the
 * player controller and the other resets the layout through MainDockingManager. The constructor
 * copies each static template into an instance property with CmdCopy. Those copies, not the static
 * fields, are what GetShortcutKeysEditableCommands returns and what InitCommandBinding binds. Both
 * commands are always enabled, and both mark their routed event handled.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.Commands
{
  using resources = CommonControls.resources.Strings;

  /// <summary>
  /// Docking Layout
  /// </summary>
  public class DockingLayout : CommandBase, INotifyPropertyChanged
  {
    #region Properties
    /// <summary>
    /// Set by the constructor and used only by ManageDockingLayout_Executed, so a null controller
    /// fails only when that command runs.
    /// </summary>
    private AXPlayerController axPlayerController;

    //<ApplicationName>.cmd_<CommandName>
    public static readonly RoutedUICommand cmd_ManageDockingLayout = new RoutedUICommand(resources.ContextMenuItem_ManageDockingLayout, "ManageDockingLayout", typeof(DockingLayout),
        new InputGestureCollection(new List<InputGesture> { new KeyGesture(Key.D, ModifierKeys.Control | ModifierKeys.Shift) }));

    /// <summary>
    /// Unlike the manage template, this one has no default key gesture, and its text is a fixed
    /// string rather than a resource.
    /// </summary>
    public static readonly RoutedUICommand cmd_ResetDockingLayout = new RoutedUICommand("Reset Docking Layout", "ResetDockingLayout", typeof(DockingLayout));

    private RoutedUICommand _ManageDockingLayout;
    [CommandFullName("CommandFullName_ManageDockingLayout", typeof(resources))]
    public RoutedUICommand ManageDockingLayout
    {
      get { return _ManageDockingLayout; }
      set
      {
        // The equality guard means PropertyChanged fires only when a different command is actually
        // assigned.
        if (Equals(_ManageDockingLayout, value))
        {
          return;
        }
        _ManageDockingLayout = value;
        OnPropertyChanged(nameof(ManageDockingLayout));
      }
    }

    private RoutedUICommand _ResetDockingLayout;
    [CommandFullName("CommandFullName_ResetDockingLayout", typeof(resources))]
    public RoutedUICommand ResetDockingLayout
    {
      get { return _ResetDockingLayout; }
      set
      {
        if (Equals(_ResetDockingLayout, value))
        {
          return;
        }
        _ResetDockingLayout = value;
        OnPropertyChanged(nameof(ResetDockingLayout));
      }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="inAXPlayerController">AXPlayerController</param>
    public DockingLayout(AXPlayerController inAXPlayerController)
    {
      axPlayerController = inAXPlayerController;
      // Each instance works on its own copy of the template, and the shortcut list and bindings
      // below refer to that copy.
      ManageDockingLayout = CmdCopy(cmd_ManageDockingLayout);
      ResetDockingLayout = CmdCopy(cmd_ResetDockingLayout);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Returns all commands which allow the user to create or change there shortcut keys
    /// </summary>
    /// <returns>IEnumerable of RoutedUICommands</returns>
    public override IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands()
    {
      // Yields the manage command first and then the reset command.
      yield return ManageDockingLayout;
      yield return ResetDockingLayout;
    }

    /// <summary>
    /// Registers all runtime used commands
    /// You need to register every command which is used by the user (e.g. shortcut keys or contextmenu or anything else)
    /// </summary>
    public override void InitCommandBinding()
    {
      // Passes null where the reset binding below passes a type list, so the two commands are
      // registered with different type sets.
      RegisterCommandBinding(
          new List<CommandBinding>
          {
          new CommandBinding(ManageDockingLayout, ManageDockingLayout_Executed, ManageDockingLayout_CanExecute),
          },
          null
      );

      // standard types and DialogView needs to be accessable
      List<System.Type> standardTypes = new List<System.Type>(DefaultTypes);
      // DefaultTypes was copied into a new list first, so adding the dialog type here leaves
      // DefaultTypes itself unchanged.
      standardTypes.Add(typeof(Controls.MainPlayer.DockingLayoutManage.DockingLayoutManage));
      RegisterCommandBinding(
          new List<CommandBinding>
          {
          new CommandBinding(ResetDockingLayout, ResetDockingLayout_Executed, ResetDockingLayout_CanExecute)
          },
          standardTypes
      );
    }
    #endregion

    #region Command Delegates
    internal void ManageDockingLayout_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      axPlayerController.OpenDockingLayoutManageDialog();
      // Marking the event handled stops it from routing on to other bindings of the same command.
      e.Handled = true;
    }

    internal void ManageDockingLayout_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // There is no check on controller or layout state; the command is always enabled.
      e.CanExecute = true;
    }

    internal void ResetDockingLayout_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      // Reaches the layout through the MainDockingManager accessor rather than the controller
      // field.
      MainDockingManager.Instance(null).ResetDockingLayout();
      e.Handled = true;
    }

    internal void ResetDockingLayout_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }
    #endregion

    #region INotifyPropertyChanged
    /// <summary>
    /// Keeps subscribers out of serialization of this object.
    /// </summary>
    [field: System.NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    public virtual void OnPropertyChanged(string propertyName)
    {
      // The local copy keeps the handler from becoming null between the check and the call if it
      // is removed concurrently.
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion
  }
}
