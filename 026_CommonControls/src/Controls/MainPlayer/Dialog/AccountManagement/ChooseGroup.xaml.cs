/*
 * Lets the user pick one group from a list and report whether the choice was confirmed or
 * cancelled. Callers hand in the groups through SetGroups, which raises a property-change
 * notification for ADGroups, and read the choice back from the cmdGroup element with
 * GetSelectedGroup. The OK and Cancel commands bound in the constructor both end in ExitEvent and
 * differ only in the Cancelled flag. A host window listens for that event to close itself and then
 * decides whether to use the selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXVELIO.WPF.Commands;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.Dialog.AccountManagement;

/// <summary>
/// Interaction logic for ChooseGroup.xaml
/// </summary>
public partial class ChooseGroup : UserControl, INotifyPropertyChanged
{
    private List<Group> adGroups;
    public List<Group> ADGroups {
        get {
            return adGroups;
        }
        set {
            // List does not override Equals, so this is a reference check: assigning the same list
            // instance again raises no notification, and changes made inside an already assigned
            // list are never reported.
            if (object.Equals(adGroups, value)) {
                return;
            }
            adGroups = value;
            OnPropertyChanged("ADGroups");
        }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public ChooseGroup()
    {
        InitializeComponent();

        // Set up command bindings
        this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
        this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
    }

    /// <summary>
    /// Sets the groups to display in the group combobox.
    /// </summary>
    public void SetGroups(List<Group> ADGroups)
    {
        this.ADGroups = ADGroups;
    }

    /// <summary>
    /// Returns the selected group.
    /// </summary>
    public Group GetSelectedGroup()
    {
        if(cmdGroup.SelectedItem == null)
        {
            return null;
        }

        // The cast assumes every item in cmdGroup is a Group; any other item type would throw
        // InvalidCastException.
        return (Group)cmdGroup.SelectedItem;
    }


    //--------------------------------------------------------------------------------
    // 
    //  Events
    //
    //--------------------------------------------------------------------------------
    #region Events

    /// <summary>
    /// Event args for <c>ExitEvent</c>.
    /// </summary>
    public class ChooseGroupExitEventArgs : EventArgs
    {
        public bool Cancelled { get; set; }
    }

    /// <summary>
    /// Occurs when the control wishes to exit its hosting window.
    /// </summary>
    public event EventHandler<ChooseGroupExitEventArgs> ExitEvent;

    /// <summary>
    /// Raises the <c>ExitEvent</c> event.
    /// </summary>
    /// <param name="args"></param>
    protected void OnExit(ChooseGroupExitEventArgs args)
    {
        // With no subscriber the exit request is dropped and nothing closes.
        if (ExitEvent != null)
            ExitEvent(this, args);
    }

    /// <summary>
    /// Reports a confirmed choice without reading the selection, so the host must call
    /// GetSelectedGroup afterwards.
    /// </summary>
    private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        ChooseGroupExitEventArgs args = new ChooseGroupExitEventArgs();
        args.Cancelled = false;
        OnExit(args);
    }

    private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // OK is enabled whether or not a group is selected, so confirming with nothing chosen
        // leaves GetSelectedGroup returning null.
        e.CanExecute = true;
    }

    private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        ChooseGroupExitEventArgs args = new ChooseGroupExitEventArgs();
        args.Cancelled = true;
        OnExit(args);
    }

    #endregion
    #region From IPropertyChanged

    /// <summary>
    /// Applies NonSerialized to the event's backing delegate field, keeping subscribed handlers out
    /// of serialization.
    /// </summary>
    [field: NonSerialized()]
    public event PropertyChangedEventHandler PropertyChanged;
    public virtual void OnPropertyChanged(string propertyName)
    {
        // Copying the delegate to a local before the null check stops a handler removed on another
        // thread from causing a null call between check and invoke.
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

}
