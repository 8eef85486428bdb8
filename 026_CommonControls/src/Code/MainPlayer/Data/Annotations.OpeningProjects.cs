/*
 * Opens annotation projects and workspaces for the player, adds configured ("predefined")
 * annotations to a project, and loads video plus QC reports given on the command line. OpenProject
 * by ID opens a project directly, or opens the first project of a workspace once CanOpenWorkspace
 * allows it. CanOpenWorkspace and CanOpenProject both run CheckLicense first, then read membership
 * rows from the PostgreSQL layer and pass their start and end dates through CheckProjectDates.
 * Every method here works on the AXPlayerController singleton and its annotations' loggedInUser.
 * Methods with catch blocks log the failure through the UI dispatcher and set
 * CurrentConnectionOpen to false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Database;
using Npgsql;
using CommonClass;
using CommonControls;
using CommonControls.Code.MainPlayer;
using CommonControls.resources;
using CommonClass.Data;
using Ionic.Zip;
using Microsoft.Win32;
using Dorvorio.SubtitleEdit.Logic;
using IrisLicenseGenerator;
using System.Data.SqlTypes;
using IXVELIO.Util;
using System.Collections;
using static CommonClass.Data.AssetPackage;
using System.Security.Policy;
using System.Security.Cryptography;
using DatabaseCOM;
using CommonControls.Code.MainPlayer.AnnotationProject;
using IXVELIO;
using CommonControls.Controls.MainPlayer;
using IrisQCManagerWebAPI;
using System.Windows.Controls;

using CommonControls.Controls.MainPlayer.Dialog.AccountManagement;
using Xceed.Wpf.AvalonDock.Controls;
using Config = CommonControls.Code.MainPlayer.ApplicationSettings.Config;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Annotations: IXVELIO.Object.ObjectWithNotifyChanges
    {
        /// <summary>
        /// Turns the workspace's enabled predefined messages into annotations placed on frames of
        /// the loaded video, then inserts them all in one call tagged MessageSource.PRE_DEFINED. If
        /// no user is logged in, it returns without adding anything. Each message's position
        /// setting is converted to a frame number. A message whose frame cannot be worked out, or
        /// falls outside the video, is skipped, and the other messages are still added.
        /// </summary>
        public void AddPreDefinedAnnotation(int iWorkspaceID, int iProjectID)
        {
            AXPlayerController player = AXPlayerController.Instance();
            if (player.annotations.loggedInUser == null)
            {
                return;
            }
            try
            {
                WorkspaceDetails workspace = WorkspaceTree.GetWorkspaceDetails(iWorkspaceID, true);
                List<AnnotationMessagesHelper> annotationsMessages = new List<AnnotationMessagesHelper>();
                if (workspace != null && workspace.WorkspaceSettings != null && workspace.WorkspaceSettings.preDefinedAddedAnnotationMessages != null)
                {
                    // Disabled entries are filtered out here, so they never produce a frame or an
                    // annotation.
                    IEnumerable<WorkspaceDetails.Settings.PreDefinedAddedAnnotationMessages> enabledMessages = workspace.WorkspaceSettings.preDefinedAddedAnnotationMessages.Where(p => p.isEnabled);
                    string startTimecode = null;
                    player.GetTimeCodeString(player.timeCodeTrack, 0, ref startTimecode, false);
                    VideoMaths.ConvertTimeCodeToFrame(startTimecode, player.FrameRate, player.isDropFrame);
                    foreach (WorkspaceDetails.Settings.PreDefinedAddedAnnotationMessages preDefinedMessage in enabledMessages)
                    {
                        long? frameNumber = null;
                        if (preDefinedMessage.mode == WorkspaceDetails.Settings.PreDefinedAddedAnnotationMessages.Mode.POSITION_IN_PERCENT)
                        {
                            // Percent mode scales across the last frame index, and the cast
                            // truncates. With totalFrames 1001, 50% gives 0.5 * 1000 = 500, and
                            // 10% gives 100. END_FROM then mirrors from the last frame, so 10%
                            // becomes 1001 - 100 - 1 = 900.
                            frameNumber = (long)(preDefinedMessage.positionInPercent / 100d * (player.totalFrames - 1));
                            if (preDefinedMessage.positionMode == WorkspaceDetails.Settings.PreDefinedAddedAnnotationMessages.PositionMode.END_FROM)
                            {
                                frameNumber = player.totalFrames - frameNumber - 1;
                            }
                            // A negative percentage would give a negative frame. That frame is
                            // pulled to frame 0 here, so the message is kept on the first frame
                            // instead of being dropped by the range check below.
                            if (frameNumber < 0)
                            {
                                frameNumber = 0;
                            }
                        }
                        else if (preDefinedMessage.mode == WorkspaceDetails.Settings.PreDefinedAddedAnnotationMessages.Mode.FRAME_NO)
                        {
                            // Frame-number mode only accepts a frameNo below totalFrames. Anything
                            // larger leaves frameNumber null, so the message is skipped. END_FROM
                            // counts back from the last frame: with 1000 frames, frameNo 10
                            // becomes 1000 - 1 - 10 = 989.
                            if (preDefinedMessage.frameNo < player.totalFrames)
                            {
                                frameNumber = preDefinedMessage.frameNo;
                                if (preDefinedMessage.positionMode == WorkspaceDetails.Settings.PreDefinedAddedAnnotationMessages.PositionMode.END_FROM)
                                {
                                    frameNumber = player.totalFrames - 1 - frameNumber;
                                }
                            }
                        }
                        else if (preDefinedMessage.mode == WorkspaceDetails.Settings.PreDefinedAddedAnnotationMessages.Mode.TIMECODE)
                        {
                            // Timecode mode splits on both ';' and ':' so that drop-frame and
                            // non-drop strings both split into hours, minutes, seconds and frames.
                            // A string that does not give exactly four parts leaves the frame
                            // null. This mode does not look at positionMode.
                            string[] timecodeParts = preDefinedMessage.timecode.getDisplayString.Split(new char[] { ';', ':' });
                            if (timecodeParts.Count() == 4)
                            {
                                // The message timecode is made relative to the video's own start
                                // timecode at frame 0. At 25 fps, a start of 01:00:00:00 and a
                                // message at 01:00:04:00 give frame 100.
                                long startFrame = SMPTE12M.ConvertTimeStringToFrame(player.GetCurrentTimecodeString(0, false).Split(new char[] { ';', ':' }), player.FrameRate, player.isDropFrame);
                                frameNumber = SMPTE12M.ConvertTimeStringToFrame(timecodeParts, player.FrameRate, player.isDropFrame) - startFrame;
                            }
                        }
                        else if (preDefinedMessage.mode == WorkspaceDetails.Settings.PreDefinedAddedAnnotationMessages.Mode.TIME)
                        {
                            IXVELIO.Video.TimeData time = preDefinedMessage.time;
                            // Time mode converts an elapsed time to frames at the player's frame
                            // rate, and the cast truncates any fraction. END_FROM mirrors the
                            // result from the last frame, as in percent mode.
                            frameNumber = (long)VideoMaths.ConvertTimeToFrames(time.getDisplayString, player.FrameRate);
                            if (preDefinedMessage.positionMode == WorkspaceDetails.Settings.PreDefinedAddedAnnotationMessages.PositionMode.END_FROM)
                            {
                                frameNumber = player.totalFrames - frameNumber - 1;
                            }
                        }

                        // The final range check accepts 0 up to totalFrames inclusive. If
                        // frameNumber is still null, both lifted comparisons are false, so it
                        // simply stays null.
                        if (frameNumber > player.totalFrames || frameNumber < 0)
                        {
                            frameNumber = null;
                        }

                        if (frameNumber.HasValue)
                        {
                            long frame = frameNumber.Value;
                            // The annotation carries three views of the same frame: timecode,
                            // control timecode, and elapsed time in milliseconds (frame /
                            // FrameRate * 1000). For example, frame 100 at 25 fps gives 4000 ms.
                            string timecode = player.GetCurrentTimecodeString(frame, false);
                            string controlTimecode = player.GetCurrentControlTimecodeString(frame, false);
                            string time = new Dorvorio.SubtitleEdit.Logic.TimeCode(frame / player.FrameRate * 1000d).ToString();
                            // The annotation is created with ID -1, an empty user, colour "0,0,0"
                            // and no drawings. Its priority is taken from the message's colour
                            // code value.
                            Annotation annotation = new Annotation()
                            {
                                AnnotationID = -1,
                                frameNumber = frame,
                                timeStamp = DateTime.Now.ToString("dd.MM.yyyy:HH:mm:ss.ff"),
                                user = "",
                                colour = "0,0,0",
                                annotationDrawings = new ObservableCollection<AnnotationDrawingShape>(),
                                Priority = preDefinedMessage.colorCodeValue,
                                time = time,
                                timecode = timecode,
                                controlTimecode = controlTimecode
                            };
                            // Annotations are only queued here together with their message text.
                            // Nothing is written until every enabled message has been processed.
                            AnnotationToAdd(annotationsMessages, annotation, preDefinedMessage.message, true);
                        }
                    }
                    // This single call writes the whole collected list. It is also reached when no
                    // message produced a frame, and then it is passed an empty list.
                    InsertAnnotationMessagesAndUpdatePredefinedAnnotationFlag(annotationsMessages, iProjectID, MessageSource.PRE_DEFINED, false);
                }
            }
            catch (NpgsqlException ex)
            {
                // The four handlers all do the same thing: log on the UI thread through
                // Dispatcher.Invoke, then set CurrentConnectionOpen to false. An exception thrown
                // before the insert call means none of the collected annotations are inserted, and
                // no exception escapes to the caller.
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            catch (IOException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
        }
        
        /// <summary>
        /// Merges annotations that share a frame number. In each group with more than one entry,
        /// every entry except the last gets addToDB = false. Their messages are put in front of the
        /// last entry's message in their original order, joined by "\r\n". For messages A, B and C
        /// on frame 50, j = 1 makes C "B\r\nC", and then j = 0 makes it "A\r\nB\r\nC". Returns true
        /// if at least one frame was shared.
        /// </summary>
        private bool CheckRepeatedFrames(List<AnnotationMessagesHelper> annotationsMessages)
        {            
            // The grouping is a lazy query, so it runs again on each Count and ElementAt call. The
            // groups stay the same between runs because the loop never changes frameNumber, and
            // GroupBy keeps the list order inside each group.
            IEnumerable <IGrouping<long?,AnnotationMessagesHelper>> duplicateGroups = annotationsMessages.GroupBy(x=>x.annotation.frameNumber).Where(group => group.Count() > 1);
            if (duplicateGroups.Count() > 0)
            {
                for(int i=0 ; i < duplicateGroups.Count(); i++)
                {
                    IGrouping<long?, AnnotationMessagesHelper> group = duplicateGroups.ElementAt(i);
                    if (group.Count() > 1)
                    {                        
                        int groupCount = group.Count();
                        AnnotationMessagesHelper lastAnnotationMessageHleper = group.ElementAt(groupCount - 1);

                        for (int j = groupCount - 2; j >= 0; j--)
                        {                           
                            AnnotationMessagesHelper DuplicateAnnotationMessagesHelper = group.ElementAt(j);
                            DuplicateAnnotationMessagesHelper.addToDB = false;
                            lastAnnotationMessageHleper.message = DuplicateAnnotationMessagesHelper.message + "\r\n" + lastAnnotationMessageHleper.message;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A project ID takes priority over a workspace ID, and when it is given no workspace
        /// permission check is made here. With only a workspace ID, the workspace's first project
        /// is opened, but only if CanOpenWorkspace allows it and the workspace lists at least one
        /// project.
        /// </summary>
        public void OpenProject(int? iWordspaceID, int? iProjectID, int? iFrameNumber, bool bPlayVideo, bool bShowModifyProjectDialog = true)
        { 
            AXPlayerController player = AXPlayerController.Instance();
            if (iProjectID != null)
            {
                this.OpenProjectByID(iProjectID, iFrameNumber, false, false, false, false);
            }
            else if (iWordspaceID != null)
            {
                IrisUser user = (AutoLoggedInUser != null ? AutoLoggedInUser : loggedInUser);
                WorkspaceDetails workspace = WorkspaceTree.GetWorkspaceDetails((int)iWordspaceID, true);
                if(workspace != null)
                {
                    if(CanOpenWorkspace(workspace))
                    {
                        if (workspace.ProjectIDs != null && workspace.ProjectIDs.Count > 0)
                        {
                            this.OpenProjectByID(workspace.ProjectIDs[0], iFrameNumber, false, false, false, false);
                        }
                    }
                }
            }
            // OpenProjectOnStart is cleared on every path, even when nothing was opened, so the
            // flag does not stay set after this attempt.
            player.annotations.OpenProjectOnStart = false;
        }

        

        /// <summary>
        /// Runs only with command-line videos and QC report files and the QuameRo import licence flag.
        /// Every report is parsed before anything is loaded, so a single failed report stops the
        /// whole load.
        /// </summary>
        public void ImportQuameRo()
        {
            AXPlayerController player= AXPlayerController.Instance();
            CommandLineArgs args = InstanceManager.Instance.currentReceivedArgs;
            if (args!=null && args.assetPackage != null && args.assetPackage.videos != null && args.QCReportFiles != null)
            {
                if (LicenseMgr.instance.HasFlag(CommonClass.Applications.LicenseFlag.ANNOTATION_IMPORT_QUAMERO))
                {
                    // One missing video file is enough to block the load. The loop still visits
                    // every video, but only the flag is kept.
                    bool bContainsNotExistVideoFiles = false;
                    if (args.assetPackage.videos.Count > 0)
                    {
                        foreach (VideoAsset video in args.assetPackage.videos)
                        {
                            if (video.FileDoesNotExist)
                            {
                                bContainsNotExistVideoFiles = true;
                            }
                        }
                    }
                    List<Import3rdPartyReportHelper.ImportDatas> importDatas = new List<Import3rdPartyReportHelper.ImportDatas>();
                    bool canImportAllReports = true;
                    // Import returns null for a report it could not read. That null is still added
                    // to the list. The list is only used when every report succeeded, so
                    // ImportQCReportData never receives a null.
                    foreach (QuameRoerFile quameRoerFile in args.QCReportFiles)
                    {
                        Import3rdPartyReportHelper.ImportDatas datas = Import3rdPartyReportHelper.Import(new Import3rdPartyReportHelper.ImportReportParam() { path = quameRoerFile.File, deleteAfterImport = quameRoerFile.DeleteAfterImport }, true);
                        if (datas == null)
                        {
                            canImportAllReports = false;
                        }
                        importDatas.Add(datas);
                    }

                    // Only one error is shown, in this order of precedence: missing videos
                    // together with failed reports, then missing videos alone, then failed reports
                    // alone. Outside GUI mode nothing is shown, and nothing is loaded in any of
                    // these cases.
                    if (bContainsNotExistVideoFiles && !canImportAllReports)
                    {
                        if (AXPlayerController.Instance().isGUIMode())
                        {                            
                            MessageBox.Show(Application.Current.MainWindow, Strings.VideoAndQuameroerFileNotExist, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else if (bContainsNotExistVideoFiles)
                    {
                        if (AXPlayerController.Instance().isGUIMode())
                        {                            
                            MessageBox.Show(Application.Current.MainWindow, Strings.VideoFileNotExist, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else if (!canImportAllReports)
                    {
                        if (AXPlayerController.Instance().isGUIMode())
                        {                            
                            MessageBox.Show(Application.Current.MainWindow, Strings.QuameroerFileNotExist, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error); 
                        }                        
                    }
                    else
                    {
                        // The order matters. The asset package is loaded, then a temporary project
                        // is created for the auto-logged-in user (or else the logged-in user), and
                        // the player's current assets are saved into currentProject. Only after
                        // that is each report's data imported, in the same order as the report
                        // files.
                        player.Load(args.assetPackage, "");
                        CreateTempProject((AutoLoggedInUser != null ? AutoLoggedInUser : loggedInUser), args.assetPackage);
                        if (player.currentAssetPackage != null)
                        {
                            SaveAssetsPackageToProject(player.currentAssetPackage, currentProject, true, true);
                        }
                        foreach (Import3rdPartyReportHelper.ImportDatas datas in importDatas)
                        {
                            player.annotations.ImportQCReportData(datas);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In GUI mode the user picks a group in a modal dialog on the UI thread. Dispatcher.Invoke
        /// waits for it to finish, so matchedGroup is set before the return. Cancelling returns
        /// null. Without a GUI, the first group is returned, or null if the list is null or empty.
        /// </summary>
        public Group GetActiveDirectoryGroup(List<Group> ADGroups)
        {
            if (AXPlayerController.Instance().isGUIMode())
            {
                Group matchedGroup = null;
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    ChooseGroupDialog chooseGroupDialog = new ChooseGroupDialog();
                    chooseGroupDialog.Owner = AXPlayerController.Instance().mainWindowAsOwner;
                    chooseGroupDialog.Topmost = true;
                    chooseGroupDialog.SetGroups(ADGroups);
                    chooseGroupDialog.ShowDialog();
                    if (!chooseGroupDialog.Cancelled)
                    {
                        matchedGroup = chooseGroupDialog.GetSelectedGroup();
                    }
                }));
                return matchedGroup;
            }
            else
            {
                if(ADGroups != null && ADGroups.Count > 0)
                {
                    return ADGroups[0];
                }
                return null;
            }
            
        }
        
        /// <summary>
        /// Decrypts the logged-in user's stored licence and parses it against the user name, the
        /// app version and the app type. A null parse result fails. It shows the concurrent-user
        /// warning if that limit is flagged on the user, and otherwise the not-licensed warning. A
        /// parsed licence fails if it has expired, which is checked first, or has not started yet.
        /// Warnings appear only in GUI mode, and the return value is the same with or without a
        /// GUI.
        /// </summary>
        private bool CheckLicense()
        {
            AXPlayerController player = AXPlayerController.Instance();
            //Check license
            LicenseDetails licenseDetails = LicenseGenerator.ParseLicense(LicenseGenerator.DecryptTrialLicense(player.annotations.loggedInUser.license), player.annotations.loggedInUser.userName, Config.LicenseConfig.AppVersion, Config.ProductInfo.LicAppTypeInString);
            if (licenseDetails == null)
            {
                if (player.annotations.loggedInUser.MaxConcurrentUsersReached)
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(Application.Current.MainWindow, Strings.MaxConcurrentUsersReached2, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(Application.Current.MainWindow, "You are not licensed to use this feature", Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                return false;
            }
            else
            {
                if (LicenseGenerator.LicenseExpired(licenseDetails))
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(Application.Current.MainWindow, "You cannot open this project because your license has expired", Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    return false;
                }
                if (LicenseGenerator.LicenseStarted(licenseDetails) == false)
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(Application.Current.MainWindow, "You cannot open this project yet because your license has not started yet", Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// DateTime.MinValue means no bound on that side. Both limits are converted to local time
        /// and compared strictly with the current time. Expiry is checked before the start date, so
        /// a start of tomorrow with an end of yesterday returns EXPIRED.
        /// </summary>
        private Annotation.PROJECT_OPEN_STATUS CheckProjectDates(DateTime startDate, DateTime endDate)
        {            
            bool startDateConfirm = true;
            bool endDateConfirm = true;

            if (startDate != System.DateTime.MinValue)
            {
                startDateConfirm = startDate.ToLocalTime() < DateTime.Now;
            }
            if (endDate != System.DateTime.MinValue)
            {
                endDateConfirm = endDate.ToLocalTime() > DateTime.Now;                
            }
            if(!endDateConfirm)
            {
                return Annotation.PROJECT_OPEN_STATUS.EXPIRED;
            }
            if (!startDateConfirm)
            {
                return Annotation.PROJECT_OPEN_STATUS.CANNOT_START;
            }
            return Annotation.PROJECT_OPEN_STATUS.ALLOWED;
        }
        /// <summary>
        /// The licence is checked before any database access. If the user has no membership row for
        /// the workspace, the result is true without any date check. With a row, the result is true
        /// only when its dates give ALLOWED. Any exception makes the result false.
        /// </summary>
        public bool CanOpenWorkspace(WorkspaceDetails workspace)
        {
            AXPlayerController player = AXPlayerController.Instance();
            
            if (!CheckLicense())
            {
                return false;
            }
            try
            {
                DataRow memberDetails = cPostGresDatabase.Instance().Workspace_GetMemberByWorkspaceID(workspace.WorkspaceID, player.annotations.loggedInUser.ID);
                if (memberDetails != null)
                {
                    DateTime startDate = IrisDB.cPostGresDatabase.GetStartDate(memberDetails["start_date"]);
                    DateTime endDate = IrisDB.cPostGresDatabase.GetStartDate(memberDetails["end_date"]);

                    Annotation.PROJECT_OPEN_STATUS flag = CheckProjectDates(startDate, endDate);

                    // The two status checks are separate, but CheckProjectDates returns only one
                    // status, so at most one warning is shown.
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        if (flag == Annotation.PROJECT_OPEN_STATUS.EXPIRED)
                        {
                            MessageBox.Show(Application.Current.MainWindow, Strings.ProjectExpired, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        if (flag == Annotation.PROJECT_OPEN_STATUS.CANNOT_START)
                        {                           
                            MessageBox.Show(Application.Current.MainWindow, Strings.ProjectNotStarted, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    return flag == Annotation.PROJECT_OPEN_STATUS.ALLOWED;
                }
                return true;
            }
            catch (NpgsqlException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                player.annotations.CurrentConnectionOpen = false;
            }
            catch (IOException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                player.annotations.CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                player.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                player.annotations.CurrentConnectionOpen = false;
            }
            return false;
        }

        /// <summary>
        /// Every membership row must be ALLOWED, so a single expired or not-yet-started row blocks
        /// the project. Each warning is shown at most once however many rows trigger it. For
        /// example, one allowed row and one expired row return false with only the expiry warning.
        /// An empty table returns true and shows nothing.
        /// </summary>
        private bool CheckDatesToSeeIfProjectCanBeOpened(DataTable dt)
        {
            bool bCanOpenProject = true;
            bool bExpired = false;
            bool bNotStarted = false;
            foreach (DataRow row in dt.Rows)
            {
                if (row != null)
                {
                    DateTime startDate = IrisDB.cPostGresDatabase.GetStartDate(row["start_date"]);
                    DateTime endDate = IrisDB.cPostGresDatabase.GetStartDate(row["end_date"]);

                    Annotation.PROJECT_OPEN_STATUS flag = CheckProjectDates(startDate, endDate);
                    if (flag == Annotation.PROJECT_OPEN_STATUS.CANNOT_START)
                    {
                        bNotStarted = true;
                    }
                    if (flag == Annotation.PROJECT_OPEN_STATUS.EXPIRED)
                    {
                        bExpired = true;
                    }
                    bCanOpenProject = bCanOpenProject && (flag == Annotation.PROJECT_OPEN_STATUS.ALLOWED);
                }
            }

            if (AXPlayerController.Instance().isGUIMode())
            {
                if (bExpired)
                {
                    MessageBox.Show(Application.Current.MainWindow, Strings.ProjectExpired, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            if (AXPlayerController.Instance().isGUIMode())
            {
                if (bNotStarted)
                {
                    MessageBox.Show(Application.Current.MainWindow, Strings.ProjectNotStarted, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            return bCanOpenProject;
        }
        /// <summary>
        /// Looks up the membership rows matching the project, the user and the user's group IDs. A
        /// null table refuses the project. An empty table is allowed, because the date check over
        /// zero rows returns true. Setting bIgnoreStartEndDates skips the date check entirely, and
        /// any exception makes the result false.
        /// </summary>
        public bool CanOpenProject(PersonalProjectDetails projDetails, bool bIgnoreStartEndDates=false)
        {
            AXPlayerController player = AXPlayerController.Instance();
            
            if (!CheckLicense())
            {
                return false;
            }
            try
            {
                DataTable memberDetails = cPostGresDatabase.Instance().Workspace_GetMemberByProjectID(projDetails.ProjectID, player.annotations.loggedInUser.ID, player.annotations.loggedInUser.GroupIDs);

                if (memberDetails != null)
                {
                    if (!bIgnoreStartEndDates)
                    {
                        return CheckDatesToSeeIfProjectCanBeOpened(memberDetails);
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }            
            catch (NpgsqlException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                player.annotations.CurrentConnectionOpen = false;
                
            }
            catch (IOException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                player.annotations.CurrentConnectionOpen = false;
                
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                player.annotations.CurrentConnectionOpen = false;
                
            }
            catch (Exception ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                player.annotations.CurrentConnectionOpen = false;
                
            }
            return false;
        }

        /// <summary>
        /// Prepares the player to switch to another project and reports the outcome in an
        /// OpenProjectResult instead of throwing. When rights rows exist, the dates of every row
        /// must pass. If they fail, the method returns ProjectNotAvailable before the current
        /// workspace is closed. When no rights rows are returned, the date checks are skipped and
        /// the switch goes ahead.
        /// </summary>
        public OpenProjectResult OpenProject(PersonalProjectDetails projDetails)
        {
            OpenProjectResult result = new OpenProjectResult();
            
            AXPlayerController player = AXPlayerController.Instance();
            try
            {
                // WaitForProjectClosed is called only when ClosingProject is false.
                if (!ClosingProject)
                {
                    player.WaitForProjectClosed();                    
                }


                DataTable memberDetails = cPostGresDatabase.Instance().Workspace_GetWorkspaceGroupRights(projDetails.ProjectID, player.annotations.loggedInUser.ID, player.annotations.loggedInUser.GroupIDs);
                if (memberDetails != null && memberDetails.Rows != null && memberDetails.Rows.Count > 0)
                {
                    DataRow row = memberDetails.Rows[0];

                    DateTime startDate = IrisDB.cPostGresDatabase.GetStartDate(row["start_date"]);
                    DateTime endDate = IrisDB.cPostGresDatabase.GetStartDate(row["end_date"]);
                    if (!CheckDatesToSeeIfProjectCanBeOpened(memberDetails))
                    {                        
                        result.errorMessage = Strings.ProjectNotAvailable;
                        return result;
                    }


                    // isBusy is set only after the date check passes. The finally block clears it
                    // on every exit, including the early return above.
                    player.isBusy = true;
                    // MinValue is left unconverted so that it still reads as "no bound" on the
                    // user's current project dates.
                    if (startDate != System.DateTime.MinValue)
                    {
                        startDate = startDate.ToLocalTime();
                    }
                    if (endDate != System.DateTime.MinValue)
                    {
                        endDate = endDate.ToLocalTime();
                    }
                    player.annotations.loggedInUser.currentProjectStartDate = startDate;
                    player.annotations.loggedInUser.currentProjectEndDate = endDate;
                }

                // The current workspace is closed before currentWorkspace is replaced. The
                // node-selection string is set before the new workspace is assigned.
                player.annotations.OnCloseWorkspace(new WorkspaceDetailsArgs { wsDetails = player.annotations.currentWorkspace });
                if (projDetails != null)
                {
                    sSelectNodesOnWorkspaceChange = projDetails.ProjectID.ToString();
                    player.annotations.currentWorkspace = WorkspaceTree.GetWorkspaceDetails(projDetails.WorkspaceID, true);
                }
                result.success = true;
            }
            catch (NpgsqlException npgsqlEx)
            {
                // Each handler puts the exception text into errorMessage and logs it on the UI
                // thread. None of them sets success, so it is not set to true on these paths.
                result.errorMessage = string.Format(Strings.OpenProjectFailedWithException, npgsqlEx.Message);
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(npgsqlEx);
                }));
                player.annotations.CurrentConnectionOpen = false;
            }
            catch (IOException IOEx)
            {
                result.errorMessage = string.Format(Strings.OpenProjectFailedWithException, IOEx.Message);
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(IOEx);
                }));
                player.annotations.CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException unrecognisedPGSQLEx)
            {
                result.errorMessage = string.Format(Strings.OpenProjectFailedWithException, unrecognisedPGSQLEx.Message);
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(unrecognisedPGSQLEx);
                }));
                player.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                result.errorMessage = string.Format(Strings.OpenProjectFailedWithException, ex.Message);
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
                player.annotations.CurrentConnectionOpen = false;
            }
            finally
            {
                player.isBusy = false;
            }
            return result;
        }

        /// <summary>
        /// Only the first video of the project's stored assets is checked on disk. If it exists,
        /// the deserialised package is returned unchanged. If there is no video, or the file is
        /// missing, GUI mode asks whether to choose another file. A "Yes" opens the asset chooser,
        /// and its package is returned if one was picked. In every other case, including non-GUI
        /// mode, the result is null.
        /// </summary>
        public static AssetPackage ChooseAlternativeFileIfNotExist(PersonalProjectDetails projDetails)
        {
            AssetPackage outputAssets = AssetPackage.Deserialize(projDetails.OriginalAssets);
            bool cantOpenVideoFile = false;
            if (outputAssets == null || outputAssets.videos.Count == 0)
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    if (MessageBox.Show(Application.Current.MainWindow, Strings.VideoFileNotSpecified, "", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        cantOpenVideoFile = true;
                    }
                }
            }
            else
            {
                VideoAsset firstVideo = outputAssets.videos[0];
                if (!File.Exists(firstVideo.path))
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        if (MessageBox.Show(Application.Current.MainWindow, Strings.VideoFileNotExistForPlayback, "", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            cantOpenVideoFile = true;
                        }
                    }
                    
                }
                else
                {
                    return outputAssets;
                }
            }


            if (cantOpenVideoFile)
            {
                AssetPackage newAssetPackage = AXPlayerController.Instance().GetAssetPackageByOpenAssetControlForProject(false, null, true);
                if (newAssetPackage != null)
                {
                    return newAssetPackage;
                }
            }
            return null;
        }
        /// <summary>
        /// Delegates to the controller's OpenProjectFilesSummary, passing the edit flag through,
        /// and returns whatever project details it produces.
        /// </summary>
        public static PersonalProjectDetails ModifyProject(PersonalProjectDetails projDetails, bool bCanEditProject)
        {
            AXPlayerController controller = AXPlayerController.Instance();

            return controller.OpenProjectFilesSummary(projDetails, bCanEditProject);
        }
    }
}
