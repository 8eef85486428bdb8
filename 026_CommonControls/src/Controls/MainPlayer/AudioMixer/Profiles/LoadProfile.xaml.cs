/*
 * Lets the user pick a mixing profile from one of four sources (local, preset, online or online
 * group) and apply it to a mixing track. The constructor stores the track and switches the shared
 * profiles manager to the preset source when there are no local profiles. It then starts loading
 * online profiles and binds the OK, Cancel, Delete and Rename routed commands before
 * InitializeComponent runs. Each source has its own selection property. GetSelectedProfile returns
 * the one matching the manager's CurrentLoadProfileType, and both OK handlers rely on it. Delete
 * and Rename take their target profile from the command parameter instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Controls.TextBlockExtended;
using IXVELIO.WPF.Transversing;

using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.Data;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager;

namespace CommonControls.Controls.MainPlayer.AudioMixer.Profiles
{
	/// <summary>
	///
	/// Load a mixing profile and apply it to the mixing track
	///
	/// </summary>

	/////////////////////////////////////////////////////////////////////////////////////////
	#region class LoadProfile

public partial class LoadProfile : UserControl, INotifyPropertyChanged
{
	///////////////////////////////////////////////////////////////////////////
	#region Public  Property

    /// <summary>
    /// Input mixing track
    /// </summary>
    public MixingTrack Mixing
    {
        get { return _mixing; }
        set
        {
            // object.Equals copes with null on either side, and returning early on an equal value
            // means PropertyChanged is raised only for a real change; the other setters follow the
            // same rule.
            if (object.Equals(_mixing, value)) return;
            _mixing = value;
            this.OnPropertyChanged("Mixing");
        }
    }

    /// <summary>
    /// Selected profile
    /// </summary>
    public MixingProfilePreset SelectedProfilePreset
    {
        get { return _sProfilePreset; }
        set
        {
            if (object.Equals(_sProfilePreset, value)) return;
            _sProfilePreset = value;
            this.OnPropertyChanged("SelectedProfilePreset");
        }
    }

    /// <summary>
    /// Selected profile
    /// </summary>
    public MixingProfile SelectedProfile
    {
        get { return _sProfile; }
        set
        {
            if (object.Equals(_sProfile, value)) return;
            _sProfile = value;
            this.OnPropertyChanged("SelectedProfile");
        }
    }

    /// <summary>
    /// Selected profile
    /// </summary>
    public MixingProfileOnline SelectedProfileOnline
    {
        get { return _sProfileOnline; }
        set
        {
            if (object.Equals(_sProfileOnline, value)) return;
            _sProfileOnline = value;
            this.OnPropertyChanged("SelectedProfileOnline");
        }
    }

    /// <summary>
    /// Selected profile
    /// </summary>
    public MixingProfileOnlineGroup SelectedProfileOnlineGroup
    {
        get { return _sProfileOnlineGroup; }
        set
        {
            if (object.Equals(_sProfileOnlineGroup, value)) return;
            _sProfileOnlineGroup = value;
            this.OnPropertyChanged("SelectedProfileOnlineGroup");
        }
    }

    #endregion Public  Property
    ///////////////////////////////////////////////////////////////////////////

    ///////////////////////////////////////////////////////////////////////////
    #region Constructors

    /// <summary> Constructor
    /// </summary>
    public LoadProfile( MixingTrack inMixing )
    {
        // Assigned through the property, so a change notification is raised, though nothing
        // outside can have subscribed yet.
        this.Mixing = inMixing;

        var profilesMgr = Singleton<AudioMixerManager>.Instance.profilesManager;
        // The manager is a singleton, so this switch to PRESET changes the load type for every
        // later reader, not just this dialog. It happens only when the local list is null or
        // empty.
        if (profilesMgr.ProfilesLocal.IsNullOrEmpty())
            profilesMgr.CurrentLoadProfileType = ProfilesManager.ProfileType.PRESET;

        // Its result is not used here, and construction carries on straight away.
        profilesMgr.LoadOnlineProfilesAsync();

        // Set Command Binding
        this.CommandBindings.Add( new CommandBinding( GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute ) );
        this.CommandBindings.Add( new CommandBinding( GeneralRoutedUICommands.Cancel, Cancel_Executed, Cancel_CanExecute ) );

        // Delete and Rename are enabled unconditionally; their Executed handlers find the target
        // through e.Parameter and quietly do nothing when it is missing or of the wrong type.
        this.CommandBindings.Add( new CommandBinding( GeneralRoutedUICommands.Delete, Delete_Executed, Delete_CanExecute ) );
        this.CommandBindings.Add( new CommandBinding( GeneralRoutedUICommands.Rename, Rename_Executed, Rename_CanExecute ) );

        // Runs after Mixing and the command bindings are in place.
        InitializeComponent();
    }

    #endregion Constructors
    ///////////////////////////////////////////////////////////////////////////


    #region CancelCommand

    /// <summary> CanExecute - CancelCommand
    /// </summary>
    private void Cancel_CanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
        // Cancel is always available.
        e.CanExecute = true;
    }

    /// <summary> Executed - CancelCommand
    /// </summary>
    private void Cancel_Executed( object sender, ExecutedRoutedEventArgs e )
    {
        // Closes the hosting window without applying anything to Mixing.
        this.CloseWindow();
    }

    #endregion CancelCommand

    #region OkCommand

    /// <summary>
    /// Only the selection for the current load type counts; the other three are ignored. For
    /// example, with type ONLINE, a set SelectedProfile and a null SelectedProfileOnline, the
    /// result is null. A type outside the four checked values also gives null.
    /// </summary>
    MixingProfile GetSelectedProfile()
    {
        var profilesMgr = Singleton<AudioMixerManager>.Instance.profilesManager;
        MixingProfile profileToUse = null;
        if( profilesMgr.CurrentLoadProfileType == ProfilesManager.ProfileType.LOCAL )
            profileToUse = SelectedProfile;
        else if( profilesMgr.CurrentLoadProfileType == ProfilesManager.ProfileType.PRESET )
            profileToUse = SelectedProfilePreset;
        else if( profilesMgr.CurrentLoadProfileType == ProfilesManager.ProfileType.ONLINE )
            profileToUse = SelectedProfileOnline;
        else if( profilesMgr.CurrentLoadProfileType == ProfilesManager.ProfileType.ONLINE_GROUP )
            profileToUse = SelectedProfileOnlineGroup;

        return profileToUse;
    }

    /// <summary> CanExecute - OkCommand
    /// </summary>
    private void OK_CanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
        MixingProfile profileToUse = GetSelectedProfile();
        // This is what enables OK only while the current source has a selection. WPF queries it
        // again as commands are re-evaluated, so switching the source can disable OK.
        e.CanExecute = (profileToUse != null);
    }

    /// <summary> Executed - OkCommand
    /// </summary>
    private void OK_Executed( object sender, ExecutedRoutedEventArgs e )
    {
        Window editWindow = Window.GetWindow( this );

        var profilesMgr = Singleton<AudioMixerManager>.Instance.profilesManager;
        MixingProfile profileToUse = GetSelectedProfile();
        // Executed can also be reached without a fresh CanExecute check, so the null case is
        // handled again here.
        if( profileToUse == null)
            return;

        // The window closes only when ApplyProfile reports success. On false the dialog stays open
        // with its selections intact.
        if( profilesMgr.ApplyProfile( this.Mixing, profileToUse))
            this.CloseWindow();
    }

    #endregion OkCommand

    #region DeleteCommand

    /// <summary> CanExecute - DeleteCommand
    /// </summary>
    private void Delete_CanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
        // Always enabled; a wrong parameter is dealt with in Delete_Executed.
        e.CanExecute = true;
    }

    /// <summary> Executed - DeleteCommand
    /// </summary>
    private void Delete_Executed( object sender, ExecutedRoutedEventArgs e )
    {
        // The command parameter must be the MixingProfile itself. The manager shows the prompt and
        // removes the profile, with this control's window passed as the owner.
        var profileToRemove = e.Parameter as MixingProfile;
        if (profileToRemove == null)
            return;

        Singleton<AudioMixerManager>.Instance.profilesManager.RemoveProfileWithPrompt( profileToRemove, Window.GetWindow(this));
    }

    #endregion DeleteCommand

    #region RenameCommand

    /// <summary> CanExecute - RenameCommand
    /// </summary>
    private void Rename_CanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
        e.CanExecute = true;
    }

    /// <summary> Executed - RenameCommand
    /// </summary>
    private void Rename_Executed( object sender, ExecutedRoutedEventArgs e )
    {
        // Expects an object[] of at least two entries: the profile at index 0 and the ListBox
        // showing it at index 1. A missing or wrongly typed entry ends the command silently.
        var parameters = e.Parameter as object[];
        if (parameters.IsNullOrEmpty() || parameters.Length < 2)
            return;

        var sProfile = parameters[ 0 ] as MixingProfile;
        if (sProfile == null)
            return;

        var inContainer = parameters[ 1 ] as ListBox;
        if (inContainer == null)
            return;

        // ContainerFromItem returns null when the list has not generated a container for that
        // item, for example under virtualization, so there may be nothing to edit.
        var item = inContainer.ItemContainerGenerator.ContainerFromItem(sProfile);
        if (item == null)
            return;

        // Looks for a TextBlockExtended inside the item's visual tree and puts it into edit mode,
        // so the rename happens in place.
        var tl = item.FindVisualChild<TextBlockExtended>();
        if (tl == null)
            return;

        tl.StartEdit();
    }

    #endregion RenameCommand

    #region PRIVATE FUNCTIONS

    /// <summary>
    /// Wraps the single profile into a sequence so both paths share the prompt in RemoveProfiles.
    /// </summary>
    void RemoveProfile( MixingProfile profile )
    {
        RemoveProfiles( profile.ToEnumerable() );
    }

    void RemoveProfiles( IEnumerable<MixingProfile> profiles )
    {
        var profilesMgr = Singleton<AudioMixerManager>.Instance.profilesManager;
        Window editWindow = Window.GetWindow(this);

        string caption = "Remove Profile";
        string message = "Are you sure to remove this profile ?";

        // The confirmation box appears only when isGUIMode returns true; otherwise removal goes
        // ahead without asking. No is the default button, and any answer but Yes cancels.
        if( AXPlayerController.Instance().isGUIMode() )
            if( MessageBox.Show( editWindow, message, caption, MessageBoxButton.YesNo,
                MessageBoxImage.Warning, MessageBoxResult.No ) != MessageBoxResult.Yes )
                return;

        // The manager performs the actual removal of every profile in the sequence.
        profilesMgr.RemoveProfiles( profiles );
    }
    #endregion PRIVATE FUNCTIONS

    #region INotifyPropertyChanged

    /// <summary>
    /// The field: target puts NonSerialized on the compiler-generated delegate field, so
    /// subscribers are left out if the control is serialized.
    /// </summary>
    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Notifies clients that a property value has changed.
    /// </summary>
    /// <param name="propertyName">Name of the property used to notify listeners. </param>
    public virtual void OnPropertyChanged(string propertyName)
    {
        // Copying to a local means a handler unsubscribing between the check and the call cannot
        // make the invocation hit null.
        PropertyChangedEventHandler handler = this.PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    #endregion INotifyPropertyChanged

    #region Member Variables

    /// <summary>
    /// One selection field per profile source. Changing the source leaves the others as they were,
    /// and GetSelectedProfile simply ignores them.
    /// </summary>
    MixingTrack _mixing;
    MixingProfilePreset _sProfilePreset;
    MixingProfile _sProfile;
    MixingProfileOnline _sProfileOnline;
    MixingProfileOnlineGroup _sProfileOnlineGroup;
    #endregion Member Variables
}

#endregion class LoadProfile
/////////////////////////////////////////////////////////////////////////////////////////
}
