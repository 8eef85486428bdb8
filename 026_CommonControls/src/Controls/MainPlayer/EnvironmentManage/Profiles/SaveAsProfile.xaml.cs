/*
 * A WPF user control for saving the current environment as a profile, either as a new profile
 * (SaveAs) or over an existing selected one (SaveTo), for the local, online or online-group type
 * that the profiles manager's CurrentSaveProfileType selects. The constructor starts loading
 * online profiles, prepares one blank profile per type, fills in a default name and the group
 * list, and binds the routed commands. OK_Executed picks the target for the mode and type, awaits
 * the manager's save, and then either closes the window or reports the error. A same-name conflict
 * in SaveAs can be retried as an overwrite. When the host window closes, an attached IsClosed flag
 * is set and online loading is cancelled, so pending save handlers return without touching the
 * window.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.IrisUser;
using CommonControls.Code.MainPlayer.EnvironmentManager;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.ProfileHandlers;
using CommonControls.Controls.MainPlayer.AnnotationProject;
using CommonControls.resources;
using IXVELIO;
using IXVELIO.ProgramPattern.Tasks;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF;
using IXVELIO.WPF.AttachedProperty;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Controls.TextBlockExtended;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Transversing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static CommonControls.Controls.MainPlayer.AnnotationProject.SelectFromLoginGroupsHelper;

namespace CommonControls.Controls.MainPlayer.EnvironmentManage.Profiles
{
  /// <summary>
  /// Interaction logic for SaveAsProfile.xaml
  /// </summary>
  public partial class SaveAsProfile : UserControl, INotifyPropertyChanged
  {

    #region Class Members
    /// <summary>
    /// Source parameter of this dialog
    /// </summary>
    public SaveMode SaveMode
    {
      get { return saveMode; }
      set
      {
        // Like the other setters here, an unchanged value raises no PropertyChanged.
        if (saveMode == value) { return; }
        saveMode = value;
        OnPropertyChanged("SaveMode");
      }
    }
    private SaveMode saveMode;

    /// <summary>
    /// Profile that want to save to.
    /// </summary>
    public EnvironmentProfile SaveProfile
    {
      get { return saveProfile; }
      set
      {
        if (Object.Equals(saveProfile, value)) { return; }
        saveProfile = value;
        OnPropertyChanged("SaveProfile");
      }
    }
    /// <summary>
    /// New-profile target used by OK_Executed in SaveAs mode when the save type is LOCAL.
    /// </summary>
    private EnvironmentProfile saveProfile;

    /// <summary>
    /// Profile that want to save to.
    /// </summary>
    public EnvironmentProfileOnline SaveProfileOnline
    {
      get { return saveProfileOnline; }
      set
      {
        if (Object.Equals(saveProfileOnline, value)) { return; }
        saveProfileOnline = value;
        OnPropertyChanged("SaveProfileOnline");
      }
    }
    /// <summary>
    /// New-profile target for SaveAs when the save type is ONLINE.
    /// </summary>
    private EnvironmentProfileOnline saveProfileOnline;

    /// <summary>
    /// Profile that want to save to.
    /// </summary>
    public EnvironmentProfileOnlineGroup SaveProfileOnlineGroup
    {
      get { return saveProfileOnlineGroup; }
      set
      {
        if (Object.Equals(saveProfileOnlineGroup, value)) { return; }
        saveProfileOnlineGroup = value;
        OnPropertyChanged("SaveProfileOnlineGroup");
      }
    }
    /// <summary>
    /// New-profile target for SaveAs when the save type is ONLINE_GROUP; its Groups are replaced by
    /// the ticked groups before saving.
    /// </summary>
    private EnvironmentProfileOnlineGroup saveProfileOnlineGroup;

    /// <summary>
    /// Profile that want to save to.
    /// </summary>
    public EnvironmentProfile SelectedProfile
    {
      get { return selectedProfile; }
      set
      {
        if (Object.Equals(selectedProfile, value)) { return; }
        selectedProfile = value;
        OnPropertyChanged("SelectedProfile");
      }
    }
    /// <summary>
    /// Existing profile overwritten in SaveTo mode when the save type is LOCAL.
    /// </summary>
    private EnvironmentProfile selectedProfile;

    /// <summary>
    /// Profile that want to save to.
    /// </summary>
    public EnvironmentProfileOnline SelectedProfileOnline
    {
      get { return selectedProfileOnline; }
      set
      {
        if (Object.Equals(selectedProfileOnline, value)) { return; }
        selectedProfileOnline = value;
        OnPropertyChanged("SelectedProfileOnline");
      }
    }
    /// <summary>
    /// SaveTo target for ONLINE, ignored while online profiles are still loading.
    /// </summary>
    private EnvironmentProfileOnline selectedProfileOnline;

    /// <summary>
    /// Profile that want to save to.
    /// </summary>
    public EnvironmentProfileOnlineGroup SelectedProfileOnlineGroup
    {
      get { return selectedProfileOnlineGroup; }
      set
      {
        if (Object.Equals(selectedProfileOnlineGroup, value)) { return; }
        selectedProfileOnlineGroup = value;
        OnPropertyChanged("SelectedProfileOnlineGroup");
      }
    }
    /// <summary>
    /// SaveTo target for ONLINE_GROUP, ignored while online profiles are still loading.
    /// </summary>
    private EnvironmentProfileOnlineGroup selectedProfileOnlineGroup;

    public EnvironmentData EnvironmentData
    {
      get { return environmentData; }
      set
      {
        if (Object.Equals(environmentData, value)) { return; }
        environmentData = value;
        // ForImport is derived from EnvironmentData, so bindings on it are told to refresh too.
        OnPropertyChanged("ForImport");
        OnPropertyChanged("EnvironmentData");
      }
    }
    private EnvironmentData environmentData;

    public bool ForImport
    {
      get
      {
        // Non-null EnvironmentData marks an import, which changes the message box title and is
        // passed through to the save calls.
        return EnvironmentData != null;
      }
    }

    public List<GroupSelection> groups
    {
      get { return groupList; }
      set
      {
        if (Object.Equals(groupList, value)) { return; }
        groupList = value;
        // selectedGroups is computed from groups, so its change is raised as well.
        OnPropertyChanged("selectedGroups");
        OnPropertyChanged("groups");
      }
    }
    private List<GroupSelection> groupList;

    public List<GroupSelection> selectedGroups
    {
      get
      {
        // Returns null, not an empty list, when there are no groups; the ONLINE_GROUP branch of
        // OK_Executed uses an empty list in that case.
        if (groups.IsNullOrEmpty()) { return null; }
        // Builds a new list on each read, so changing it does not alter groups.
        return groups.Where(g => g.isSelected).ToList();
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public virtual void OnPropertyChanged(string propertyName)
    {
      // Copying the delegate first keeps the null check and the call on the same handler list.
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #endregion


    #region Constructors and Destructors
    /// <summary>
    /// A non-null inEnvironmentData switches the dialog to import mode, and DefaultProfileName is
    /// copied into all three new profiles.
    /// </summary>
    public SaveAsProfile(EnvironmentData inEnvironmentData = null, string DefaultProfileName = null)
    {
      // Not awaited, so GetCurrentSelectedSaveToProfile treats the online selections as
      // unavailable while loadTaskProcess is running.
      Singleton<EnvironmentManager>.Instance.profilesManager.LoadOnlineProfilesAsync();
      this.SaveProfile = new EnvironmentProfile();
      this.SaveProfileOnline = new EnvironmentProfileOnline();
      EnvironmentProfileOnlineGroup profileOnlineGroup = new EnvironmentProfileOnlineGroup();
      var amgr = Singleton<AnnotationProjectManager>.Instance;
      // A null loggedInUser makes the condition null, which ?? turns into false, so Groups is
      // filled only for a user whose GroupIDs are not empty.
      if (!amgr.loggedInUser?.GroupIDs.IsNullOrEmpty() ?? false)
      {
        profileOnlineGroup.Groups = amgr.loggedInUser?.getGroupData();
      }
      this.SaveProfileOnlineGroup = profileOnlineGroup;

      #region Command binding
      this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, this.OK_Executed, this.OK_CanExecute));
      this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, this.Cancel_Executed, this.Cancel_CanExecute));
      this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Delete, this.Delete_Executed, this.Delete_CanExecute));
      this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Rename, this.Rename_Executed, this.Rename_CanExecute));
      this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Export, this.Export_Executed, this.Export_CanExecute));
      this.Loaded += SaveAsProfile_Loaded;
      #endregion

      this.Loaded += new RoutedEventHandler(SaveAsProfile_Loaded);
      this.EnvironmentData = inEnvironmentData;
      if (!DefaultProfileName.IsNullOrEmpty(true))
      {
        this.SaveProfile.Name = DefaultProfileName;
        this.SaveProfileOnline.Name = DefaultProfileName;
        this.SaveProfileOnlineGroup.Name = DefaultProfileName;
      }
      // Builds the tickable group entries that selectedGroups filters for ONLINE_GROUP saves.
      this.groups = SelectFromLoginGroupsHelper.PrepareGroupsSelectionList(amgr.loggedInUser);

      InitializeComponent();
    }


    void SaveAsProfile_Loaded(object sender, RoutedEventArgs e)
    {
      // GetWindow returns null when the control is not hosted in a window, and then close handling
      // is not set up.
      Window win = Window.GetWindow(this);
      if (win == null) { return; }
      // Removing before adding keeps a single Closed subscription even though Loaded has this
      // handler attached twice and can fire more than once.
      win.Closed -= Win_Closed;
      win.Closed += Win_Closed;
    }

    void Win_Closed(object sender, EventArgs e)
    {
      if (sender is Window win)
      {
        // OK_Executed reads this flag after each await and stops once the window is closed.
        win.SetValue(AP_Window.IsClosedProperty, true);
      }
      // Stops the online profile load started by the constructor.
      Singleton<EnvironmentManager>.Instance.profilesManager.ProfileHandler_Online.loadTaskProcess.Cancel();
    }

    #endregion


    #region Commands

    void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }


    /// <summary>
    /// Object send as Parameter is the profile thant want to delete
    /// </summary>
    void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      // Only an EnvironmentProfile parameter is acted on; the manager handles the prompt and the
      // removal.
      EnvironmentProfile profile = e.Parameter as EnvironmentProfile;
      if (profile == null) { return; }
      Singleton<EnvironmentManager>.Instance.profilesManager.RemoveProfileWithPrompt(profile, Window.GetWindow(this));
    }






    void Rename_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }


    void Rename_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      // Expects the parameter as an array of the profile followed by the ListBox that shows it;
      // any other shape does nothing.
      object[] objs = e.Parameter as object[];
      if (objs.IsNullOrEmpty() || objs.Length < 2) { return; }
      var profile = objs[0] as EnvironmentProfile;
      if (profile == null) { return; }
      ListBox lb = objs[1] as ListBox;
      if (lb == null) { return; }
      // Returns null when no container has been generated for the item, for example when it is not
      // realized.
      DependencyObject d = lb.ItemContainerGenerator.ContainerFromItem(profile);
      if (d == null) { return; }

      TextBlockExtended t = d.FindVisualChild<TextBlockExtended>();
      if (t == null) { return; }
      // Starts in-place editing on the TextBlockExtended found inside the item's container.
      t.StartEdit();
    }




    void Export_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    void Export_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      EnvironmentProfile profile = e.Parameter as EnvironmentProfile;
      if (profile == null) { return; }
      Singleton<EnvironmentManager>.Instance.profilesManager.ExportProfile(profile);
    }



    void Cancel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }


    void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      var profilesManager = Singleton<EnvironmentManager>.Instance.profilesManager;
      // Both online save processes are cancelled before the window closes.
      profilesManager.ProfileHandler_Online.saveToProfileTaskProcess.Cancel();
      profilesManager.ProfileHandler_Online.saveNewProfileTaskProcess.Cancel();
      this.CloseWindow();
    }


    /// <summary>
    /// Selection depends on the save type: LOCAL always uses SelectedProfile, the online types give
    /// null while loadTaskProcess runs, and any other type gives null.
    /// </summary>
    EnvironmentProfile GetCurrentSelectedSaveToProfile()
    {
      var profilesManager = Singleton<EnvironmentManager>.Instance.profilesManager;
      EnvironmentProfile profile = null;
      if (profilesManager.CurrentSaveProfileType == ProfilesManager.ProfileType.LOCAL)
      {
        profile = this.SelectedProfile;
      }
      else if (((profilesManager.CurrentSaveProfileType == ProfilesManager.ProfileType.ONLINE) && (!profilesManager.ProfileHandler_Online.loadTaskProcess.isRunning)))
      {
        profile = this.SelectedProfileOnline;
      }
      else if (((profilesManager.CurrentSaveProfileType == ProfilesManager.ProfileType.ONLINE_GROUP) && (!profilesManager.ProfileHandler_Online.loadTaskProcess.isRunning)))
      {
        profile = this.SelectedProfileOnlineGroup;
      }
      return profile;
    }



    void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      bool CanExecute = true;
      // Only SaveTo mode can disable OK. SaveAs stays enabled, and an empty name comes back as an
      // EmptyName error result.
      if (this.SaveMode == SaveMode.SaveTo)
      {
        var profile = this.GetCurrentSelectedSaveToProfile();
        if (profile == null) { CanExecute = false;  }
      }
      e.CanExecute = CanExecute;
    }




    void HandleSaveProfileErrorResult(Window win, string title, ProfilesManager.SaveProfileResult rs)
    {
      // Error types not matched below, such as SameNameExists in SaveTo mode, keep this generic
      // text.
      string message = "Error";
      if (rs.Error == ProfilesManager.SaveProfileResult.ErrorType.EmptyName)
      {
        message = "Please enter the profile name.";
      }
      else if (rs.Error == ProfilesManager.SaveProfileResult.ErrorType.NotLogin)
      {
        message = Strings.IrisDatabaseAction_NotLogin;
      }
      else if (rs.Error == ProfilesManager.SaveProfileResult.ErrorType.NetworkError)
      {
        message = Strings.IrisDatabaseAction_NetworkError;
      }
      else if (rs.Error == ProfilesManager.SaveProfileResult.ErrorType.NoLoginGroup)
      {
        message = Strings.IrisDatabaseAction_NotLoginGroup;
      }
      else if (rs.Error == ProfilesManager.SaveProfileResult.ErrorType.NoSelectedGroup)
      {
        message = Strings.Environment_Profiles_NoSelectedGroup;
      }
      else if (rs.Error == ProfilesManager.SaveProfileResult.ErrorType.ProfileNotExist)
      {
        message = Strings.AudioMixer_Profiles_NotExist;
      }

      // Outside GUI mode no message is shown and the error is not reported here.
      if (AXPlayerController.Instance().isGUIMode())
      {
        MessageBox.Show(win, message, title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
      }
    }



    /// <summary>
    /// Runs as an async command handler, so the window may close while a save is awaited; the
    /// IsClosed checks guard that.
    /// </summary>
    async void OK_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      var mgr = Singleton<EnvironmentManager>.Instance;
      var pm = mgr.profilesManager;
      Window win = Window.GetWindow(this);
      string title = ForImport ? "Import Profile" : "Save Profile";

      if (this.SaveMode == SaveMode.SaveAs)
      {
        EnvironmentProfile profile;
        if (pm.CurrentSaveProfileType == ProfilesManager.ProfileType.LOCAL)
        {
          profile = this.SaveProfile;
        }
        else if (pm.CurrentSaveProfileType == ProfilesManager.ProfileType.ONLINE)
        {
          profile = this.SaveProfileOnline;
        }
        else if (pm.CurrentSaveProfileType == ProfilesManager.ProfileType.ONLINE_GROUP)
        {
          // Replaces the login groups assigned in the constructor with the group of each ticked
          // entry.
          this.SaveProfileOnlineGroup.Groups = (selectedGroups ?? new List<GroupSelection>()).Select(g => g.group).ToList();

          profile = this.SaveProfileOnlineGroup;
        }
        else
        {
          // An unrecognized save type saves nothing.
          return;
        }

        if (profile == null) { return; }
        // Trims the bound profile's own Name, so the trimmed name is what gets saved and
        // displayed.
        if (profile.Name != null)
        {
          profile.Name = profile.Name.Trim();
        }

        // The first attempt does not overwrite. If SameNameExists comes back and the overwrite is
        // confirmed, the loop saves again with alsoUpdateProperties set to true, and the second
        // result then closes the window or reports an error.
        bool alsoUpdateProperties = false;
        while (true)
        {
          var rs = await pm.SaveNewProfileAsync(profile, alsoUpdateProperties, this.EnvironmentData);
          // The window may have closed during the await, so nothing more is done to it.
          if (win != null && (bool)win.GetValue(AP_Window.IsClosedProperty)) { return; }

          if (rs.Success)
          {
            this.CloseWindow();
            break;
          }

          if (rs.Error == ProfilesManager.SaveProfileResult.ErrorType.SameNameExists)
          {
            // Starting from Yes means that outside GUI mode an existing profile is overwritten
            // without asking.
            MessageBoxResult r = MessageBoxResult.Yes;
            if (AXPlayerController.Instance().isGUIMode())
            {
              r = MessageBox.Show(win, "Profile with same name exist, Do you want to overwrite it?", title,
                                  MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
            }
            // Answering No leaves the dialog open without saving.
            if (r != MessageBoxResult.Yes) { break; }

            alsoUpdateProperties = true;
            continue;
          }

          // Every other failure shows its message and leaves the dialog open for correction.
          this.HandleSaveProfileErrorResult(win, title, rs);
          break;
        }
      }

      else if (this.SaveMode == SaveMode.SaveTo)
      {
        // This can still be null if online loading started after OK was enabled.
        var profile = GetCurrentSelectedSaveToProfile();
        if (profile == null) { return; }

        // EnvironmentData is null unless importing.
        var rs = await pm.SaveToProfileAsync(profile, this.EnvironmentData);
        if (win != null && (bool)win.GetValue(AP_Window.IsClosedProperty)) { return; }


        if (!rs.Success)
        {
          this.HandleSaveProfileErrorResult(win, title, rs);
        }
        else
        {
          this.CloseWindow();
        }
      }

    }





    #endregion



  }
}
