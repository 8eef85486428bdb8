/*
 * Settings page for editing an ordered list of custom video scaling options that lives on the
 * Playback settings object set as this control's DataContext. The constructor wires the shared
 * list commands to local handlers, and the CanExecute handlers enable Remove, MoveUp and MoveDown
 * only while the grid reports a selection. Add collects a new option through a modal editor, while
 * Remove and Move work on the grid's selected options. All three edit the collection taken from
 * the DataContext in place rather than replacing it.
 */
using System.Linq;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Controls.MainPlayer.Options.Pages;


public partial class CustomVideoScaling: System.Windows.Controls.UserControl,
    System.Windows.Markup.IComponentConnector,
    System.ComponentModel.INotifyPropertyChanged
{
    /// <summary>
    /// Add is bound without a CanExecute handler, so it stays enabled with or without a selection.
    /// </summary>
    public CustomVideoScaling()
    {
        // Commands
        this.CommandBindings.Add(
            new System.Windows.Input.CommandBinding(
                IXVELIO.WPF.Commands.ListRoutedUICommands.Add, Add_Executed)
        );

        this.CommandBindings.Add(
            new System.Windows.Input.CommandBinding(
                IXVELIO.WPF.Commands.ListRoutedUICommands.MoveUp, MoveUp_Executed, MoveUp_CanExecute)
        );

        this.CommandBindings.Add(
            new System.Windows.Input.CommandBinding(
                IXVELIO.WPF.Commands.ListRoutedUICommands.MoveDown, MoveDown_Executed, MoveDown_CanExecute)
        );

        this.CommandBindings.Add(
            new System.Windows.Input.CommandBinding(
                IXVELIO.WPF.Commands.ListRoutedUICommands.Remove, Remove_Executed, Remove_CanExecute)
        );

        this.InitializeComponent();
    }

    private void Add_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        Add();
    }

    internal void Remove_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        Remove();
    }

    internal void MoveUp_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        Move(false);
    }

    internal void MoveDown_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        Move(true);
    }

    internal void Remove_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = this.DataGrid_HasSelectedItems();
    }

    internal void MoveUp_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = this.DataGrid_HasSelectedItems();
    }

    internal void MoveDown_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = this.DataGrid_HasSelectedItems();
    }

#region DataGrid 
    private System.Collections.ObjectModel.ObservableCollection<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Playback.CustomScalingOption> GetCustomScalingOptions()
    {
        // The DataContext must be a Playback instance; if it is null or another type, the as-cast
        // gives null and reading the field throws.
        return (this.DataContext as CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Playback).customScalingOptions;
    }

    private bool DataGrid_HasSelectedItems()
    {
        // A selection counts as present whenever GetSelectedItems returns a non-null result, so an
        // empty non-null result would still enable Remove and the moves.
        return this.DG_CustomVideoScaling.GetSelectedItems() != null;
    }

    private System.Collections.Generic.IEnumerable<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Playback.CustomScalingOption> DataGrid_GetSelectedItems()
    {
        // OfType drops any selected entry that is not a CustomScalingOption and is evaluated
        // lazily, only when the caller enumerates it.
        return this.DG_CustomVideoScaling.GetSelectedItems().OfType<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Playback.CustomScalingOption>();
    }
#endregion

#region Add/Remove/Move
    private void Add()
    {
        System.Collections.ObjectModel.ObservableCollection<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Playback.CustomScalingOption> items
            = this.GetCustomScalingOptions();

        // The editor is given the current collection, but the option it builds is added to that
        // collection only after the dialog is confirmed.
        CustomVideoScaling_Item newItem = new CustomVideoScaling_Item
        {
            CustomScalingOptions = items
        };

        // The dialog is owned by the window that hosts this control, and the fixed 360 by 180 size
        // below replaces sizing to content.
        IXVELIO.WPF.Windows.RWindow.RWindow dialog = IXVELIO.WPF.Windows.RWindow.RWindow.WindowWrapperForDialog(newItem, System.Windows.Window.GetWindow(this));

        dialog.Title = CommonControls.resources.Strings.AddCustomVideoScaling_WindowTitle;
        dialog.SizeToContent = System.Windows.SizeToContent.Manual;
        dialog.Width = 360;
        dialog.Height = 180;

        // ShowDialog returns a nullable bool, so null and false both count as cancel and leave the
        // list unchanged.
        if (dialog.ShowDialog().GetValueOrDefault())
        {
            // The new option is appended to the end of the list.
            items.Add(newItem.CustomScaling);
        }
    }

    private void Remove()
    {
        // Remove repeats the selection check itself and returns without changes when the grid has
        // no selection.
        if (!this.DataGrid_HasSelectedItems())
        {
            return;
        }

        System.Collections.Generic.IEnumerable<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Playback.CustomScalingOption> removeCustomScalingOptions = this.DataGrid_GetSelectedItems();
        this.GetCustomScalingOptions().RemoveRange(removeCustomScalingOptions);
    }

    private void Move(bool isMoveDown = false)
    {
        System.Collections.ObjectModel.ObservableCollection<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Playback.CustomScalingOption> items
            = this.GetCustomScalingOptions();
        System.Collections.Generic.IEnumerable<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Playback.CustomScalingOption> moveCustomScalingOptions = this.DataGrid_GetSelectedItems();
        // Move has no check of its own and relies on the MoveUp and MoveDown CanExecute checks for
        // a selection; false shifts toward the top and true toward the bottom.
        items.Shift(moveCustomScalingOptions, isMoveDown);
    }
#endregion

    /// <summary>
    /// The attribute targets the event's backing field, so serializers skip its subscribers.
    /// </summary>
    [field: System.NonSerialized]
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    public virtual void OnPropertyChanged(string propertyName)
    {
        // Copying the delegate to a local keeps an unsubscribe on another thread from nulling it
        // between the check and the call.
        System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
        if (handler != null)
        {
            handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

}
