/*
 * Part of the player controller that opens the application's dialogs, checks drag-and-drop file
 * lists, routes command-line arguments to actions, and copies stored settings into the player.
 * Several dialog openers set isBusy before ShowDialog and clear it from the dialog's Loaded
 * handler, so the busy state lasts only until the window appears. HandleCommandLineArgs picks at
 * most one main action per call in a fixed priority order and queues most of the work on the WPF
 * dispatcher. Login and QC-report import go through HandleCommandLineLogin and
 * HandleQuameRoCommandLine, which read and change the logged-in user and project state held in
 * annotations. The settings region writes stored application and state settings into player
 * properties, and Attach_ApplyAppSettings_InRealTime re-applies them whenever selected settings
 * objects raise PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using static CommonClass.Data.AssetPackage;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.Playlist;
using CommonControls.Code.MainPlayer.Projects;
using CommonControls.Code.PackageReader;
using CommonControls.Controls.MainPlayer.Dialog.AccountManagement;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using CommonControls.Controls.MainPlayer.Dialog.Curio;
using CommonControls.Controls.MainPlayer.Dialog.ImportExport;
using CommonControls.Controls.MainPlayer.Dialog.LoadingAsset;
using CommonControls.Controls.MainPlayer.InstanceSyncManage;
using Microsoft.Win32;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using CommonControls.resources;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerController : AXPlayerWrapper
    {

        #region [Curio] 

        /// <summary>
        /// Shows the curio search dialog modally. isBusy is raised before the window is built so
        /// that construction time counts as busy, and the Loaded handler below is the only place
        /// here that lowers it again.
        /// </summary>
        public void OpenCurioDialog()
        {
            isBusy = true;
            CurioSearcherDialog dlg = new CurioSearcherDialog();
            dlg.Owner = this.mainWindowAsOwner;
            // ShowDialog blocks until the window closes, so clearing the flag on Loaded ends the
            // busy state as soon as the dialog is on screen rather than when it is dismissed.
            dlg.Loaded += (sender, e) =>
            {
                this.isBusy = false;
            };
            dlg.ShowDialog();
        }

        #endregion

        #region [QC]

        /// <summary>
        /// Lets the user pick a QC report file using the supported filter list and imports it into
        /// the annotations. GetValueOrDefault turns a null dialog result into false, so closing the
        /// picker without a choice does nothing.
        /// </summary>
        public void RunQCQuameRoer()
        {
            OpenFileDialog diag = new OpenFileDialog();
			diag.SetFilters(ApplicationSettings.Config.FileDialogFilters.SUPPORTED_QUAMEROER);
			if (diag.ShowDialogWithoutException().GetValueOrDefault())
            {

                // Exceptions thrown while the modal loading dialog is set up are caught and
                // ignored here. The import itself is only queued inside the work delegate, so
                // exceptions it throws later happen outside this try block.
                try
                {
                    LoadingAsset.DoWorkWithModal(mainWindow, axHostElement, null, (loadingDialog) =>
                    {

                        // BeginInvoke on the application dispatcher queues the import to run on
                        // the UI thread. The work delegate returns without waiting for it, and the
                        // chosen file name is captured from the picker by the closure.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            annotations.ImportQuameroer(diag.FileName);
                        }));
                    }, Strings.ImportQuameroer);
                }catch(Exception)
                {

                }
            }
        }
        #endregion  
        #region [Users]

        /// <summary>
        /// Follows the same busy pattern as OpenCurioDialog: busy from construction until the
        /// window has loaded, then blocked in ShowDialog until the user closes it.
        /// </summary>
        public void ManageUsersDialog()
        {
            isBusy = true;
            CommonControls.Controls.MainPlayer.Dialog.Annotations.ManageUsersDialog dlg = new CommonControls.Controls.MainPlayer.Dialog.Annotations.ManageUsersDialog();
            dlg.Owner = this.mainWindowAsOwner;
            dlg.Loaded += (sender, e) =>
            {
                this.isBusy = false;
            };
            dlg.ShowDialog();
        }

        public void ManageProjectsDialog()
        {
            isBusy = true;
            CommonControls.Controls.MainPlayer.Dialog.Annotations.ManageProjectsDialog dlg = new CommonControls.Controls.MainPlayer.Dialog.Annotations.ManageProjectsDialog();
            dlg.Owner = this.mainWindowAsOwner;
            dlg.Loaded += (sender, e) =>
            {
                this.isBusy = false;
            };
            dlg.ShowDialog();
        }
        #endregion
        #region [LoginDialog]
        /// <summary>
        /// Backing field for LoginDialogOpened. HandleQuameRoCommandLine reads the property so that
        /// it does not open a second login dialog.
        /// </summary>
        private bool _LoginDialogOpened;
        public bool LoginDialogOpened
        {
            get { return _LoginDialogOpened; }
            set
            {
                // Equal values return early, so PropertyChanged is raised only on a real change
                // and bound listeners are not notified for repeated sets.
                if (_LoginDialogOpened == value)
                    return;

                _LoginDialogOpened = value;
                OnPropertyChanged("LoginDialogOpened");
            }
        }
        /// <summary>
        /// Shows the login dialog unless a user is already logged in and the current connection is
        /// open; both conditions must hold for the early return. A null or empty user name leaves
        /// the dialog's user field as the dialog sets it, and the two flags are passed straight to
        /// the dialog constructor.
        /// </summary>
        public void LoginUserDialog(string sUsername, bool bFirstLoad = false, bool bAutoLoginBlocking = false)
        {
            if ((annotations.loggedInUser != null) 
                && (annotations.CurrentConnectionOpen == true))
            {
                return;
            }

            LoginDialog dlg = new LoginDialog(bFirstLoad: bFirstLoad, bAutoLoginBlocking: bAutoLoginBlocking);
            dlg.Owner = this.mainWindowAsOwner;
            if (sUsername != null && sUsername != "")
            {
                dlg.SetUser(sUsername);
            }
            dlg.ShowDialog();
        }

        /// <summary>
        /// Shows the create-user dialog modally and returns the closed dialog so the caller can
        /// read what was entered. Unlike LoginUserDialog, SetUser is always called, with an empty
        /// string when no name is given.
        /// </summary>
        public CreateUserDialog CreateUserDialog(string sUsername = "")
        {
            CreateUserDialog dlg = new CreateUserDialog();
            dlg.Owner = this.mainWindowAsOwner;
            dlg.SetUser(sUsername);

            dlg.ShowDialog();

            return (dlg);
        }

        /// <summary>
        /// Same busy pattern as the other user dialogs: isBusy is cleared on Loaded, not after the
        /// dialog closes.
        /// </summary>
        public void DeleteUserDialog()
        {
            isBusy = true;
            DeleteUserDialog dlg = new DeleteUserDialog();
            dlg.Owner = this.mainWindowAsOwner;
            dlg.Loaded += (sender, e) =>
            {
                this.isBusy = false;
            };
            dlg.ShowDialog();
        }

        public void ModifyUserDialog()
        {
            isBusy = true;
            ModifyUserDialog dlg = new ModifyUserDialog();
            dlg.Owner = this.mainWindowAsOwner;
            dlg.Loaded += (sender, e) =>
            {
                this.isBusy = false;
            };
            dlg.ShowDialog();
        }

        public void ModifyMyDetailsDialog()
        {
            isBusy = true;
            ModifyMyDetailsDialog dlg = new ModifyMyDetailsDialog();
            dlg.Owner = this.mainWindowAsOwner;
            dlg.Loaded += (sender, e) =>
            {
                this.isBusy = false;
            };
            dlg.ShowDialog();
        }

        /// <summary>
        /// Opens the change-details dialog modally without touching isBusy.
        /// </summary>
        public void ChangeDetailsDialog()
        {
            Window dlg = new CommonControls.Controls.MainPlayer.Dialog.Annotations.ChangeDetailsDialog()
            {
                Owner = this.mainWindowAsOwner
            };
            dlg.ShowDialog();
        }

        #endregion
        #region [Projects]
        /// <summary>
        /// Offers Save As only for a workspace whose status is TEMPORARY. A null workspace counts
        /// as not temporary. Outside GUI mode no question is asked and bSaveAs stays false, so
        /// nothing is saved. Only a Yes answer opens SaveProjectAs.
        /// </summary>
        public void SaveCurrentTempProject()
        {
            bool bTemp = annotations.currentWorkspace != null ? annotations.currentWorkspace.Status == PersonalProjectDetails.PROJECT_STATUS.TEMPORARY : false;
            bool bSaveAs = (bTemp && isGUIMode()) ? (MessageBox.Show(Strings.AskSaveCurrentProject, "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) : false;

            if (bTemp && bSaveAs)
            {
                this.SaveProjectAs();
            }
        }

        /// <summary>
        /// Opens the save-as dialog modally; any saving happens inside that dialog.
        /// </summary>
        public void SaveProjectAs()
        {
            
            Window dlg = new CommonControls.Controls.MainPlayer.Dialog.Annotations.SaveProjectAsDialog()
            {
                 Owner = this.mainWindowAsOwner
            };
            dlg.ShowDialog();
        }

        /// <summary>
        /// [Import project as]
        /// </summary>
        public void NewProjectDialog()
        {
            Window dlg = new CommonControls.Controls.MainPlayer.Dialog.Annotations.ImportProjectDialog()
            {
                Owner = this.mainWindowAsOwner
            };
            dlg.ShowDialog();
        }

        /// <summary>
        /// [Import project Wprk space]
        /// </summary>
        public void ImportProject()
        {
            Window dlg = new CommonControls.Controls.MainPlayer.Dialog.ImportExport.ImportWorkspaceDialog()
            {
                Owner = this.mainWindowAsOwner
            };
            dlg.ShowDialog();
        }

        /// <summary>
        /// [Export project]
        /// </summary>
        public void ExportProject()
        {
            Window dlg = new ExportWorkspaceDialog()
            {
                Owner = this.mainWindowAsOwner
            };
            dlg.ShowDialog();
        }

        /// <summary>
        /// Pauses playback while the export dialog for one workspace is open. The play state is
        /// read before Pause so that it can be restored afterwards.
        /// </summary>
        public void ExportWorkspace(int iWorkspaceID)
        {
            PlayState oldPlayStatus = this.playState;
            Pause();
            Window dlg = new ExportSingleWorkspaceDialog()
            {
                Owner = this.mainWindowAsOwner
            };
            ((ExportSingleWorkspaceDialog)dlg).SetWorkspace(iWorkspaceID);
            dlg.ShowDialog();

            // Any state whose enum value is greater than PlayState.Stop counts as active and
            // resumes with Play. Stop, or any lower value, leaves the player paused after the
            // dialog closes.
            if (oldPlayStatus > PlayState.Stop)
            {
                //restore playing state
                Play();

            }
        }


        /// <summary>
        /// [Create new Wprk space]
        /// </summary>
        public void NewWorkspaceDialog()
        {
            Window dlg = new CommonControls.Controls.MainPlayer.Dialog.Annotations.NewWorkspaceDialog()
            {
                Owner = this.mainWindowAsOwner
            };
            dlg.ShowDialog();
        }


        public void CreateNewProjectDialog()
        {
            Window dlg = new CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateNewProjectDialog()
            {

                Owner = this.mainWindowAsOwner
            };
            dlg.ShowDialog();
        }
        /// <summary>
        /// Shows the project files summary with both the original asset package, deserialized from
        /// projDetails.OriginalAssets, and the project's current assets so the dialog can show them
        /// side by side. bCanEditProject decides whether editing is allowed.
        /// </summary>
        public PersonalProjectDetails OpenProjectFilesSummary(PersonalProjectDetails projDetails, bool bCanEditProject)
        {
            ProjectFilesSummaryDialog dlg = new ProjectFilesSummaryDialog()
            {
                Owner = this.mainWindowAsOwner
            };
            var originalAssets = AssetPackage.Deserialize(projDetails.OriginalAssets);
            dlg.projectFilesSummary.ProjDetails = projDetails;
            dlg.projectFilesSummary.SetAssets(originalAssets, projDetails.assets);
            dlg.projectFilesSummary.SetEditProject(bCanEditProject);
            dlg.ShowDialog();
            // A cancelled dialog returns null. Otherwise the caller gets whatever ProjDetails the
            // dialog's control holds when it closes, which may differ from the object passed in.
            if (dlg.projectFilesSummary.Cancelled == true)
            {
                return (null);
            }
            else
            {
                return (dlg.projectFilesSummary.ProjDetails);
            }
        }

        public void OpenFileProperties()
        {
            Window dlg = new CommonControls.Controls.MainPlayer.Dialog.FileProperties.FileProperties()
            {
                Owner = this.mainWindowAsOwner
            ,
            };
            // Show, not ShowDialog, so the properties window is modeless and this method returns
            // at once.
            dlg.Show();
        }

        /// <summary>
        /// Wraps the layout management control in an RWindow dialog. SizeToContent is set to Manual
        /// so that the 600×320 start size and the 500×220 minimum apply instead of sizing to the
        /// control.
        /// </summary>
        public void OpenDockingLayoutManageDialog()
        {
            IXVELIO.WPF.Windows.RWindow.RWindow dlg = IXVELIO.WPF.Windows.RWindow.RWindow.WindowWrapperForDialog(c: new CommonControls.Controls.MainPlayer.DockingLayoutManage.DockingLayoutManage(), owner: mainWindowAsOwner);
            dlg.Width = 600;
            dlg.MinWidth = 500;
            dlg.Height = 320;
            dlg.MinHeight = 220;
            dlg.SizeToContent = SizeToContent.Manual;
            dlg.Title = Strings.DockingLayoutManageDialogTitle;
            dlg.ShowDialog();
        }


        public void OpenInstanceSyncManageDialog()
        {
            // Same wrapper and sizing as the docking layout dialog. The title is a fixed string
            // here rather than a resource string.
            IXVELIO.WPF.Windows.RWindow.RWindow dlg = IXVELIO.WPF.Windows.RWindow.RWindow.WindowWrapperForDialog(c: new CommonControls.Controls.MainPlayer.InstanceSyncManage.InstanceSyncManage(), owner: mainWindowAsOwner);
            dlg.Width = 600;
            dlg.MinWidth = 500;
            dlg.Height = 320;
            dlg.MinHeight = 220;
            dlg.SizeToContent = SizeToContent.Manual;
            dlg.Title = "Instance Sync Manage";
            dlg.ShowDialog();
        }
        #endregion
        #region [About]
        public void Help()
        {
            // Open the help file with the default external program associated with it...
            string filename = "\"" + ApplicationSettings.Config.Paths.HelpFile + "\"";
            // The path is wrapped in quotes so that Process.Start receives it as one item even
            // when it contains spaces. Any failure to start the associated program is caught and
            // ignored, so Help gives no feedback when nothing opens.
            try
            {
                System.Diagnostics.Process.Start(filename);
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Shows the About window modally, owned by the main window.
        /// </summary>
        public void About()
        {
            new CommonControls.Controls.MainPlayer.Dialog.About.About()
            {
                Owner = this.mainWindowAsOwner,
            }.ShowDialog();
        }
        #endregion
        #region [Exit]
        /// <summary>
        /// Closes the main window. Any shutdown work runs from that window's closing handling, not
        /// here.
        /// </summary>
        public void Exit()
        {
			mainWindow.Close();
        }
        #endregion

        #region [Load]
        /// <summary>
        /// Case-insensitive check of the extension only: "map.XML" gives true, while a name with no
        /// extension gives an empty string and false. The file contents are not read.
        /// </summary>
        public bool IsPossiblePackageFileExtension(string path)
        {
            return (Path.GetExtension(path).ToLower() == ".xml");
        }

        /// <summary>
        /// Accepts exactly one dropped item. Zero or several items fail before the shared checks
        /// run.
        /// </summary>
        public bool IsValidDragDropVideoFileToOpen(List<string> files)
        {
            if (files.Count != 1)
                return (false);
            return (IsValidDragDropVideoFilesToOpen(files));
        }

        /// <summary>
        /// Rules for a drop, in order: an empty list fails; several items fail if any one is a
        /// folder; a single folder passes. A single path that AReader sees as an asset map name
        /// passes. After that every path must be an openable type, and in a multi-item drop none
        /// may end in .xml. For example, ["a.mov","b.xml"] fails on the last rule even when both
        /// types are supported.
        /// </summary>
        public bool IsValidDragDropVideoFilesToOpen(List<string> files)
        {
            if (files.Count <= 0)
                return (false);

            bool bFoundAtLeastOneFolder = files.Any(f => Directory.Exists(f));

            if (files.Count > 1)
            {
                //only single folder is allowed if put folder to drop
                if (bFoundAtLeastOneFolder == true)
                {
                    return (false);
                }
            }
            else if (bFoundAtLeastOneFolder == true)
            {
                return (true);
            }
            if (files.Count == 1)
            {
                //Allow if try to load xml asset manifest (AssetMap or AssetList).
                string path = files.FirstOrDefault();
                if (path != null)
                {
                    if (AReader.IsPossibleAssetMapFilename(path) == true)
                    {
                        return (true);
                    }
                }
            }
            if (files.Any(f => !ApplicationSettings.Config.FileDialogFilters.IS_SUPPORTED_OPENABLE_FILES(f)))
                return (false);
            // An .xml package file can only be opened on its own. This test is reached only for
            // lists longer than one.
            if (files.Count > 1 && files.Any(f => IsPossiblePackageFileExtension(f)))
                return (false);
            return (true);
        }
        #endregion

        /// <summary>
        /// Attempts automatic login only when it is enabled. Active Directory settings are loaded
        /// from the database first so that the login call can use them. Returns false without any
        /// attempt when auto-login is off.
        /// </summary>
        public bool AutoLogin()
        {
            bool result = false;

            if (annotations.AutoLoginEnabled())
            {
                annotations.GetActiveDirectorySettings(cPostGresDatabase.Instance());
                result = annotations.AutoLogin();
            }

            return result;
        }

        /// <summary>
        /// A null args value means the first call at application start: the arguments are then read
        /// from the InstanceManager singleton and fromStart is set. A non-null value is a later
        /// request whose state settings are applied first. notForMainInstance stops all handling.
        /// </summary>
        public void HandleCommandLineArgs(CommandLineArgs args = null)
        {
            if (notForMainInstance)
                return;

            bool fromStart = false;
            if (args == null)
            {
                //first load from Application Start
                args = IXVELIO.ProgramPattern.Singleton<InstanceManager>.Instance.args;
                fromStart = true;

                //Only AutoLogin if we don´t get another login over terminal command line
                if (Instance().annotations.ActiveDirectoryDetected == false || appSet.annotations.AutoLoginActiveDirectory == false)
                {
                    // Automatic login at start happens only when the command line carries neither
                    // a login email nor a project ID, because those paths log in through
                    // HandleCommandLineLogin. Invoke runs it synchronously on the UI thread, and
                    // it is skipped if a user is already logged in by then.
                    if (args.userLoginEmail == null)
                    {
                        if (!args.projectID.HasValue)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                if (annotations.loggedInUser == null)
                                {
                                    AutoLogin();
                                }
                            });
                        }
                    }
                }
            }
            else
            {
                CommandLineArgumentsHelper.ApplyStateSettingsWhenNeeded(args);
            }

            // The arguments are checked for QC-report import before any action is chosen, so that
            // import can take priority over normal opening.
            QuameRoer.eArgsResult eRes = QuameRoer.ValidateCommandLineArgs(args);

            // This flag is cleared on every call. Only HandleQuameRoCommandLine sets it again, so
            // an earlier QC-report request does not carry over into a later one.
            annotations.ImportQuameRoerOnStart = false;

			// Audio routing and playlist mode are applied whichever main action is chosen below,
			// including when none is.
			if (args.audioRoutingMappings != null)
			{
				ApplyAudioRoutingMappings(args.audioRoutingMappings);
			}

            if (args.playlistMode.HasValue)
            {
                playlistMode = args.playlistMode.Value;
            }

            // Only the first matching branch runs: missing video for a QC import, QC import, add
            // to playlist, open video, open image sequence, QC job, login by email, then login by
            // project ID. Without GUI mode the missing-video case is silent.
            if (eRes == QuameRoer.eArgsResult.NO_VIDEO)
            {
                if (isGUIMode())
                {
                    MessageBox.Show("Video file needs to be specified if importing a QC report.", ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else if (eRes == QuameRoer.eArgsResult.QUAMEROER_REQUESTED)
            {
                HandleQuameRoCommandLine(args.assetPackage);
            }
            else if (args.addToPlaylist == true)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The package is cloned before it is added as a playlist item; the add is
                    // queued on the dispatcher.
                    IXVELIO.ProgramPattern.Singleton<PlaylistManager>.Instance.AddPlaylistItem(args.assetPackage.CloneByJsonSerialization());
                }));
            }
            else if (args.NeedToOpenVideo())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // For later requests the other windows are closed before the current project
                    // is closed and the new asset opened. The same steps without that close run at
                    // start.
                    if (!fromStart)
                    {
                        CloseAllWindowsExceptMainAndToolWindows();
                    }

                    annotations.CloseProject();
                    BrowseAsset(args.assetPackage);
                }));
            }
            else if (args.NeedToOpenImageSequence())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!fromStart)
                    {
                        CloseAllWindowsExceptMainAndToolWindows();
                    }

                    annotations.CloseProject();
                    // Image sequences go through Load, while videos above go through BrowseAsset.
                    Load(args.assetPackage);
                }));
            }
            else if (args.irisQCJob != null)
            {
                qcJobManager.OpenJob(args.irisQCJob);
            }
            else if (args.userLoginEmail != null && args.userLoginEmail != "")
            {

                // A non-empty email starts a queued command-line login; fromStart is passed so the
                // login can decide whether to close other windows.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    HandleCommandLineLogin(args, fromStart);
                }));
            }
            else if (args.projectID.HasValue)
            {
                // A project ID with no email uses the same login path, with userLoginEmail passed
                // as it stands.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    HandleCommandLineLogin(args, fromStart);
                }));
            }

            // CloseFile is called directly, while the actions chosen above may only have been
            // queued on the dispatcher, so this call does not wait for them.
            if (args.closeFile == true)
            {
                CloseFile();
            }
        }
        private void HandleCommandLineLogin(CommandLineArgs args, bool fromStart)
        {
            bool bAllowLogin = true;
            if (annotations.loggedInUser != null
                 && args.userLoginEmail != null
                 && annotations.loggedInUser.userName.Trim().ToLower() != args.userLoginEmail.Trim().ToLower())
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    //ask another user to log in
                    MessageBoxResult result = MessageBoxResult.No;

                    // Outside GUI mode the result stays No, so a login for another user is refused
                    // without asking.
                    if (isGUIMode())
                    {
                        result = MessageBox.Show(Application.Current.MainWindow, string.Format(Strings.AnotherUserWantsToLogIn, args.userLoginEmail),
                            ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    }

                    if (result == MessageBoxResult.No)
                    {
                        bAllowLogin = false;
                    }
                    else
                    {
                        // Accepting the switch closes the open project before the new login is
                        // attempted.
                        annotations.CloseProject();
                    }
                });
            }

            // Both Invoke calls run synchronously on the UI thread, so any switch prompt and the
            // window closing have finished before the login call starts.
            if (bAllowLogin == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (!fromStart)
                    {
                        CloseAllWindowsExceptMainAndToolWindows();
                    }
                });

                string enc = null;
                // The plain password is encrypted with StringCrypt before it is passed on. If
                // encryption throws, enc stays null and the login is still attempted with a null
                // value.
                IXVELIO.Security.Cryptography.StringCrypt strEnc = new IXVELIO.Security.Cryptography.StringCrypt();
                try
                {
                    enc = strEnc.Encrypt(args.userLoginPassword);
                }
                catch (System.Exception)
                {
                }

                // No workspace or frame is requested. The project and group come from the
                // arguments, and the Active Directory group lookup is passed as a delegate.
                Annotations.ELOGINRESULT eLoginResult = annotations.projectController.OpenProjectWithLogin(
                    cPostGresDatabase.Instance(),
                    args.userLoginEmail, enc,
                    iWorkspaceID: null,
                    iProjectID: args.projectID,
                    iGroupID: args.groupID,
                    sGroupName: args.groupName,
                    iFrameNumber: null,
                    GetActiveDirectory: this.annotations.GetActiveDirectoryGroup);
                switch (eLoginResult)
                {
                    // These three results need no further handling here: success, a license issue,
                    // or no group chosen.
                    case Annotations.ELOGINRESULT.SUCCESS:
                    case Annotations.ELOGINRESULT.LICENSE_ISSUE:
                    case Annotations.ELOGINRESULT.NO_GROUP_SELECTED:
                        {
                            // Nothing else needed...
                            break;
                        }
                    default:
                        {
                            // For any other result the project is flagged to open on start, the
                            // errors are shown, and then automatic login and a login dialog with
                            // the email filled in are queued. LoginUserDialog returns at once if
                            // that automatic login leaves a user logged in with an open
                            // connection.
                            annotations.OpenProjectOnStart = true;
                            annotations.projectController.DisplayLoginErrors(new LoginResultInfo()
                            { loginResult = eLoginResult },
                            Application.Current.MainWindow);

                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                //we need to open another login dialog because we was not able to login with command line...

                                AutoLogin();

                                LoginUserDialog(args.userLoginEmail, false, false);
                            }));
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Prepares a QC-report import from the command line. Each video asset is marked with
        /// FileDoesNotExist from File.Exists, and ImportQuameRoerOnStart is set. A null package
        /// skips the marking but still sets the flag.
        /// </summary>
        private void HandleQuameRoCommandLine(AssetPackage assetPackage)
        {
            if (assetPackage != null)
            {
                foreach (Asset asset in assetPackage.videos)
                {
                    asset.FileDoesNotExist = (!File.Exists(asset.path));
                }
            }
            annotations.ImportQuameRoerOnStart = true;
            if (annotations.loggedInUser != null)
            {
                // With a user logged in, the initialisation is queued on the dispatcher.
                // m_bInitialisingQuamero makes a second request that arrives before the first has
                // finished skip the work.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (m_bInitialisingQuamero == false)
                    {
                        m_bInitialisingQuamero = true;
                        var app = Instance();
                        app.isBusy = true;
                        // isBusy is always cleared in finally, even when work-online setup or the
                        // import throws; such exceptions are caught and ignored.
                        try
                        {
                            annotations.ClosingProject = false;
                            WaitForProjectClosed();
                            if (annotations.loggedInUser != null)
                            {

                                // The import runs only when working online was set up successfully
                                // for the logged-in user, with file access via ip set to false.
                                WorkOnlineResult confirm = annotations.InitialiseWorkOnline(annotations.loggedInUser, AllowFileViaipAccess: false);
                                if (confirm.success)
                                {
                                    annotations.ImportQuameRo();
                                }
                            }
                        }
                        catch (System.Exception )
                        {
                        }
                        finally
                        {
                            app.isBusy = false;
                        }
                        m_bInitialisingQuamero = false;
                    }
                }));
            }
            else
            {
                // Without a user, a login dialog is queued only if none is open and no automatic
                // login user exists. Because the dialog is modal, the check after it sees the
                // result of the login and imports only if a user is present.
                if (LoginDialogOpened == false
                    && annotations.loggedInUser == null
                    && annotations.AutoLoggedInUser == null)
                {
                    //Log in to continue please...
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        LoginUserDialog("", false, false);
                        if (annotations.AutoLoggedInUser != null || annotations.loggedInUser != null)
                        {
                            annotations.ImportQuameRo();
                        }
                    }));
                }
            }

        }
        #region Sync AppSettings in real time

        /// <summary>
        /// Attaches the same handler to the top-level dcp object, its two RGB sub-objects, audio
        /// delay, genlock and both overlay settings. Any change re-applies the whole settings set.
        /// The handlers are anonymous and never detached, so calling this twice on the same
        /// settings applies each change twice.
        /// </summary>
        public void Attach_ApplyAppSettings_InRealTime(AppSettings appSet)
        {
            appSet.dcp.PropertyChanged += (sender, e) =>
            {
                ApplyAppSettings_InRealTime(appSet);
            };

            appSet.dcp.RGB_blackOffset.PropertyChanged += (sender, e) =>
            {
                ApplyAppSettings_InRealTime(appSet);
            };

            appSet.dcp.RGB_gain.PropertyChanged += (sender, e) =>
            {
                ApplyAppSettings_InRealTime(appSet);
            };

            appSet.playback.audioDelay.PropertyChanged += (sender, e) =>
            {
                ApplyAppSettings_InRealTime(appSet);
            };

            appSet.sdi_output.genlock.PropertyChanged += (sender, e) =>
            {
                ApplyAppSettings_InRealTime(appSet);
            };

            appSet.pc_OverlaySettings.PropertyChanged += (sender, e) =>
            {
                ApplyAppSettings_InRealTime(appSet);
            };
            appSet.overlays.PropertyChanged += (sender, e) =>
            {
                ApplyAppSettings_InRealTime(appSet);
            };

        }

        #endregion
        #region Apply AppSettings

        /// <summary>
        /// A null argument falls back to the global settings instance. A null image or text overlay
        /// is skipped, so the current overlay of that kind stays as it is.
        /// </summary>
        public void ApplyAppSettings_Overlays(AppSettings appSet = null)
        {
            if (appSet == null)
            {
                appSet = ApplicationSettings.SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            }

            AppSettings.Overlays o = appSet.overlays;

            CustomImageOverlay imageOverlay = o.imageOverlay;
            if (imageOverlay != null)
            {
                SetImageOverlay(overlay: imageOverlay);
            }

            CustomTextOverlay textOverlay = o.textOverlay;
            if (textOverlay != null)
            {
                SetTextOverlay(overlay: textOverlay);
            }
        }

        /// <summary>
        /// Sends the phase meter source, scale and one channel pair plus colour per profile to the
        /// player, using the profile's position in the list as the pair index.
        /// </summary>
        public void ApplyAppSettings_AudioPhaseMeter()
        {
            AppSettings.AudioPhaseMeter phaseMeter = ApplicationSettings.SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.audioPhaseMeter;

            SetAudioPhaseMeterAudioSource(phaseMeter.audioSource);
            audioPhaseMeterShowLogScale = phaseMeter.showInLogScale;

            phaseMeter.profiles.ForEachWithIndex((p, p_idx) =>
            {
                int channelIndex_1 = -1, channelIndex_2 = -1;

                // Disabled profiles keep -1 for both channels. Enabled ones convert from 1-based
                // to 0-based, so channels 3 and 4 become 2 and 3.
                if (p.enabled)
                {
                    //AppSettings uses 1 based indices which is better for UI exposure...
                    //The player library uses 0 based indices...
                    channelIndex_1 = p.channelNo_1-1;
                    channelIndex_2 = p.channelNo_2-1;
                }

                SetAudioPhasePair(p_idx, channelIndex_1, channelIndex_2);
                SetAudioPhaseColor(p_idx, p.color);

                return true;
            });
        }

        /// <summary>
        /// Copies the audio waveform settings one by one from the global settings into the player
        /// properties.
        /// </summary>
        public void ApplyAppSettings_AudioWaveforms()
        {
            AppSettings.AudioWaveforms audioWaveforms = ApplicationSettings.SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.audioWaveforms;
            SetAudioWaveformsAudioSource(audioWaveforms.audioSource);
            audioWaveformShowLogScale = audioWaveforms.showInLogScale;
            audioWaveformLevelRangeMin = audioWaveforms.levelRangeMin;
            audioWaveformLevelRangeMax = audioWaveforms.levelRangeMax;
            audioWaveformColor1 = audioWaveforms.waveformColor1;
            audioWaveformColor2 = audioWaveforms.waveformColor2;
            audioWaveformShowLoudnessOverlay = audioWaveforms.showLoudnessOverlay;
            autoStartAudioWaveformMeasurement = audioWaveforms.autoStartLoudenssMeasurement;
        }

        /// <summary>
        /// The mode and graticule flags are copied only when they have a stored value; null leaves
        /// the player's current flags unchanged. The other values are always copied.
        /// </summary>
        public void ApplyAppSettings_Spectrascope()
        {
            AppSettings.Spectrascope spectrascope = ApplicationSettings.SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.spectrascope;
            spectrascopeSize = spectrascope.size;
            spectrascopeRgbMatrixIndex = spectrascope.RgbMatrixIndex;

            if (spectrascope.modeFlags.HasValue)
            {
                spectrascopeModeFlags = spectrascope.modeFlags.Value;
            }

            if (spectrascope.graticuleFlags.HasValue)
            {
                spectrascopeGraticuleFlags = spectrascope.graticuleFlags.Value;
            }

            spectrascopeShowErrors = spectrascope.showErrors;
            spectrascopeErrorThresholdPercent = spectrascope.errorThresholdPerecent;
            spectrascopeLineRangeMode = spectrascope.lineRangeMode;
            spectrascopeLineRangeStart = spectrascope.lineRangeStart;
            spectrascopeLineRangeEnd = spectrascope.lineRangeEnd;
        }

        /// <summary>
        /// Orientation, channel window and level range come from the app settings, while peak
        /// display and manual peak hold come from the separate state settings.
        /// </summary>
        public void ApplyAppSettings_AudioMeter()
        {
            AppSettings.AudioMeter audioMeter = ApplicationSettings.SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.audioMeter;

            StateSettings stateSettings =
                ApplicationSettings.SettingsManagerBase<
                    StateSettingsManager,
                    StateSettings>.Instance.data;

            audioMeterOrientation = audioMeter.orientation;
            audioMeterShowPeaks = stateSettings.audioMeter.ShowPeak;
            audioMeterEnableManualPeakHold = stateSettings.audioMeter.EnableManualPeakHold;
            // Sets which channels are visible: the starting channel number and how many to show.
            SetAudioMeterDisplayCount(audioMeter.visibleChannelStartNo, audioMeter.noOfVisibleChannels);

            audioMeterRangeMin = audioMeter.rangeMin;
            audioMeterRangeMax = audioMeter.rangeMax;
            audioMeterRangeStep = audioMeter.rangeStep;
        }

        /// <summary>
        /// Line range markers are copied only when the common video tool settings exist; otherwise
        /// the current marker values stay as they are.
        /// </summary>
        public void ApplyAppSettings_VideoTools()
        {
            AppSettings.General general = ApplicationSettings.SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.general;
            if (general.videoTools_CommonSettings != null)
            {
                showLineRangeMarkers = general.videoTools_CommonSettings.showLineRangeMarkers;
                lineRangeMarkerMode = general.videoTools_CommonSettings.lineRangeMode;
                lineRangeStartMarker = general.videoTools_CommonSettings.lineRangeStart;
                lineRangeEndMarker = general.videoTools_CommonSettings.lineRangeEnd;
            }
        }

        #endregion
    }
}
