/*
 * Runs the periodic and event-driven upkeep of an annotation session. A timer tick enforces the
 * inactivity sign-out and then does one of three things: carry out a pending logout, clear a
 * pending connection-close request, or apply the pending annotation snapshots held in
 * m_updatedAnnotations and m_updatedDataDetections. A PropertyChanged handler on the shared
 * annotations object reacts to changes in the selected ID, connection, project, user and
 * auto-login. It does this by restarting threads, reconnecting to the database or setting
 * LoggingOut, which the next tick then acts on. Replacing the annotation or data-detection lists
 * starts a BackgroundWorker sync, and its completion handler raises synced events on the UI thread
 * only when it found changes. m_bBlockRedrawFromThread is shared between these paths: code sets it
 * to skip one pending redraw, and the tick clears it once that skip has happened.
 */
using System;
using System.Linq;
using System.Data;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Diagnostics;
using System.ComponentModel;
using System.IO;
using IXVELIO;
using System.Runtime.InteropServices;
using System.Windows;
using IXVELIO.WPF.Visuals;
using CommonControls.resources;
using System.Windows.Controls;
using System.Web;
using System.Net.Http;
using System.Xml.Serialization;
using IrisDB;
using static CommonControls.Code.MainPlayer.Data.AnnotationsXML;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.Applications;
using System.Windows.Automation.Peers;
using System.Net.WebSockets;
using System.Runtime.InteropServices.ComTypes;
using Npgsql;
using System.Xml.Schema;
using System.Net.Http.Headers;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    using Annotations = CommonControls.Code.MainPlayer.Data.Annotations;
    using cPostGresDatabase = CommonControls.Code.MainPlayer.Database.cPostGresDatabase;

    public partial class AnnotationControl : UserControl
    {
        /// <summary>
        /// Each tick first checks for inactivity, then takes at most one branch of the if/else-if
        /// chain below. Every exception is swallowed, so a failing step leaves no trace and the
        /// next tick simply runs again.
        /// </summary>
        private void updateTimer_Tick(object sender, EventArgs e)
        {

            try
            {
                if (axPlayerController.annotations.loggedInUser != null)
                {
                    // Playback counts as activity: while the player is playing, the timestamp is
                    // reset on every tick, so the inactivity limit is never reached.
                    if (axPlayerController.isPlaying)
                    {
                        Annotations.ResetLastActivityTimeStamp();
                    }

                    DateTime dLastActivityTimeStamp = Annotations.LastActivityTimeStamp;
                    // The property getter is run and its value discarded; only
                    // LastActivityTimeStamp takes part in the timeout.
                    _ = IrisDB.cPostGresDatabase.LastDBRequestTimeStamp;
                    DateTime now = DateTime.Now;

                    // Integer division rounds down to whole minutes: 90 seconds gives 1 and 600
                    // gives 10, while anything under 60 seconds gives 0, which switches the check
                    // off in the next condition.
                    int ActiveMins = axPlayerController.annotations.InactiveSecsToSignOut / 60;
                    // The check is skipped when timeouts are ignored, when the limit is zero, or
                    // while a logout is already under way, so it cannot fire again during that
                    // logout.
                    if (axPlayerController.annotations.IgnoreUserTimeOut.Equals(false) && ActiveMins != 0 && axPlayerController.annotations.LoggingOut.Equals(false))
                    {
                        // Example: a limit of 600 seconds gives 10 minutes, and a last activity 10
                        // minutes 5 seconds ago gives about 10.08, which is at least 10, so
                        // sign-out begins.
                        if (now.Subtract(dLastActivityTimeStamp).TotalMinutes >= ActiveMins)
                        {
                            // The message carries the user name and is written to both the
                            // database log, at ERROR level, and the access file.
                            string strMessage = string.Format(CommonControls.resources.Strings.LogUserLoggedOutDueToInactivity,
                                                axPlayerController.annotations.loggedInUser.userName);
                            axPlayerController.api.Log.Log(IrisDB.cPostGresDatabase.LogLevel.ERROR, strMessage);

                            Log.Instance.AddAccessToFile(strMessage);

                            if (AXPlayerController.Instance().isGUIMode())
                            {
                                // The box is given a timeout argument of 30, and its outcome is
                                // read from the static bCancelled flag below.
                                AutoClosingMessageBox.Show(axPlayerController.mainWindowAsOwner, CommonControls.resources.Strings.InactivityMessage, CommonControls.resources.Strings.SigningOutMessage, 30);

                                // When bCancelled is true, nothing more happens on this tick and
                                // the user stays signed in.
                                if (AutoClosingMessageBox.bCancelled == false)
                                {
                                    // message box cancelled not because of user activity therefore log user out 

                                    Dispatcher.BeginInvoke((Action)(() =>
                                    {
                                        // WaitForLogout is queued at Background priority instead
                                        // of being called here. SignedOutDueToInactivity is set
                                        // right after it is queued, and the logout branch later
                                        // uses that flag to pick the inactivity message.
                                        axPlayerController.WaitForLogout();
                                    }), System.Windows.Threading.DispatcherPriority.Background);

                                    axPlayerController.annotations.SignedOutDueToInactivity = true;
                                }
                            }
                            else
                            {
                                // not running in GUI mode 

                                Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    axPlayerController.WaitForLogout();
                                }), System.Windows.Threading.DispatcherPriority.Background);

                                axPlayerController.annotations.SignedOutDueToInactivity = true;
                            }
                        }
                    }
                }

                // The logout branch runs only while a user is still signed in. It is reached, for
                // example, after HandleLostDBConnection sets LoggingOut. isBusy stays true for the
                // whole sequence, and the finally block always clears the flags and calls
                // LoggedOut, even if a step throws.
                if (axPlayerController.annotations.LoggingOut == true && axPlayerController.annotations.loggedInUser != null)
                {
                    axPlayerController.isBusy = true;
                    try
                    {
                        // The redraw block is set before the threads are closed, so that a redraw
                        // already pending is skipped.
                        m_bBlockRedrawFromThread = true;
                        CloseThreads(false);

                        // The ID is read before Logout runs. Any error from Logout is swallowed so
                        // that the cleanup below still runs.
                        int nUserId = axPlayerController.annotations.loggedInUser.ID;

                        try
                        {
                            axPlayerController.annotations.Logout(nUserId);
                        }
                        catch (Exception) { }

                        // Pending refresh state is dropped, so a snapshot from the signed-out
                        // session is never applied by a later tick.
                        m_bUpdateAnnotations = false;
                        m_updatedAnnotations = null;
                        m_updatedDataDetections = null;

                        LicenseMgr.Instance().SetLicensedOptionsForIrisServer();

                        CloseThreadDBConnections();

                        // These two flags are also reset in the finally block. Resetting them here
                        // means they are already false while the messages and AutoLogin below run.
                        axPlayerController.annotations.LoggingOut = false;

                        axPlayerController.annotations.SignOutInitiated = false;

                        // When OpenProjectOnStart is true, the database instance is not closed and
                        // no message, window closing, auto-login or licence prompt follows.
                        if (axPlayerController.annotations.OpenProjectOnStart == false)
                        {
                            cPostGresDatabase.CloseInstance();

                            // Order of precedence: signed out elsewhere wins over inactivity,
                            // which wins over a plain sign-out. When SignedOutFromClosingIris is
                            // true, none of the three applies. Only the first two close the other
                            // windows, and only the plain case calls AutoLogin.
                            if (axPlayerController.annotations.SignedOutFromAnotherPlace == true)
                            {
                                if (AXPlayerController.Instance().isGUIMode())
                                {
                                    MessageBox.Show(axPlayerController.mainWindowAsOwner, CommonControls.resources.Strings.SignedOutFromElsewhere, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                                }

                                axPlayerController.CloseAllWindowsExceptMainAndToolWindows();
                            }
                            else if (axPlayerController.annotations.SignedOutDueToInactivity == true)
                            {
                                if (AXPlayerController.Instance().isGUIMode())
                                {
                                    MessageBox.Show(axPlayerController.mainWindowAsOwner, CommonControls.resources.Strings.SignedOutFromInactivity, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                                axPlayerController.CloseAllWindowsExceptMainAndToolWindows();
                            }
                            else if (axPlayerController.annotations.SignedOutFromClosingIris != true)
                            {
                                if (AXPlayerController.Instance().isGUIMode())
                                {
                                    MessageBox.Show(axPlayerController.mainWindowAsOwner, CommonControls.resources.Strings.SuccessfulSignOut, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                                axPlayerController.AutoLogin();
                            }

                            // Invoke is synchronous, so the licence prompt finishes before the
                            // finally block clears isBusy.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                LicenseMgr.Instance().PromptImportLicenseDialogIfNoLicense();
                            }));
                        }

                        // Only SignedOutFromAnotherPlace is reset here; SignedOutDueToInactivity
                        // keeps its value.
                        axPlayerController.annotations.SignedOutFromAnotherPlace = false;
                    }
                    finally
                    {
                        axPlayerController.annotations.LoggingOut = false;
                        axPlayerController.annotations.SignOutInitiated = false;
                        axPlayerController.isBusy = false;
                        axPlayerController.annotations.LoggedOut();
                    }
                }
                else if (m_bCloseDBConnection == true)
                {
                    // A close request is served only on a tick with no logout pending. Setting
                    // CurrentConnectionOpen to false is the same change that
                    // annotations_PropertyChanged handles under that name.
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                    m_bCloseDBConnection = false;
                }
                else if (axPlayerController.annotations.currentProject != null)
                {
                    if (axPlayerController.annotations.AnnotationChatHistory != null)
                    {
                        axPlayerController.annotations.CanLoadAnnotationChatHistory = true;
                    }

                    // While the user is moving a shape, dragging a handle, holding mouse capture
                    // or typing in a text box, or while the connection is closed, pending
                    // snapshots are thrown away so a refresh cannot overwrite the edit in
                    // progress. The block flag is also cleared, so the first refresh after the
                    // edit is not skipped.
                    if ((axPlayerController.annotations.MoveShape == true) || (m_bDragHandle == true) || (m_bMouseCapture == true) || (m_bTextboxFocus == true) || (axPlayerController.annotations.CurrentConnectionOpen == false))
                    {
                        m_bUpdateAnnotations = false;
                        m_updatedAnnotations = null;
                        m_updatedDataDetections = null;

                        if (m_bBlockRedrawFromThread == true)
                        {
                            m_bBlockRedrawFromThread = false;
                        }
                    }
                    else
                    {
                        // A requested redraw is used up on this tick whether or not it draws. If a
                        // shape is selected or the block flag is set, the redraw is skipped and
                        // the flag is cleared, so one block skips exactly one redraw.
                        if (axPlayerController.AnnotationMode == true && m_bUpdateAnnotations == true)
                        {
                            if ((axPlayerController.annotations.SelectedShapeIDs.Count == 0) && (m_bBlockRedrawFromThread == false))
                            {
                                UpdateAnnotationsFromList();
                            }
                            else
                            {
                                m_bBlockRedrawFromThread = false;
                            }

                            m_bUpdateAnnotations = false;
                        }

                        if (m_updatedAnnotations != null || m_updatedDataDetections != null)
                        {
                            // A snapshot is applied only when nothing is selected and the
                            // project's asset package compares equal to the player's current one.
                            // Otherwise the clearing at the end of this block is not reached, and
                            // the snapshot stays pending for later ticks.
                            if (axPlayerController.annotations.SelectedShapeIDs.Count == 0 &&
                                axPlayerController.annotations.currentProject.assets != null &&
                                axPlayerController.currentAssetPackage != null &&
                                axPlayerController.annotations.currentProject.assets == axPlayerController.currentAssetPackage)
                            {
                                if (m_bBlockRedrawFromThread == false)
                                {
                                    if (m_updatedAnnotations != null)
                                    {
                                        // When an annotation snapshot exists,
                                        // m_updatedDataDetections is not applied on its own; the
                                        // data detections are rebuilt from the snapshot instead,
                                        // or discarded together with it when the snapshot is
                                        // stale.
                                        if (IsStaleSnapshotMissingRecentLocalAnnotation(m_updatedAnnotations))
                                        {
                                            // Snapshot predates a just-saved local edit; keep local list and
                                            // retry on the next refresh cycle.
                                            m_updatedAnnotations = null;
                                        }
                                        else
                                        {
                                            // The list is replaced before the redraw. The data
                                            // detections are then derived from the DATA_DETECTION
                                            // entries of the same snapshot, so the two stay in
                                            // step.
                                            axPlayerController.annotations.annotations = m_updatedAnnotations;
                                            UpdateAnnotationsFromList();

                                            // get data detections
                                            axPlayerController.annotations.dataDetections =
                                                    Annotations.ConvertAnnotationsToDataDetections(
                                                    m_updatedAnnotations.Where(x => x.type == Annotation.ANNOTATION_TYPE.DATA_DETECTION));
                                        }
                                    }
                                    else if (m_updatedDataDetections != null)
                                    {
                                        // If the annotations setter and this dataDetections setter
                                        // raise their property changes,
                                        // annotations_PropertyChanged will start an
                                        // AnnotationSync.
                                        axPlayerController.annotations.dataDetections = m_updatedDataDetections;
                                    }
                                }
                                else
                                {
                                    m_bBlockRedrawFromThread = false;
                                }

                                // Both snapshots are dropped after a single attempt, whether they
                                // were applied, judged stale or skipped because of the block flag.
                                m_updatedAnnotations = null;
                                m_updatedDataDetections = null;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Only sets LoggingOut. The timer's logout branch does the actual sign-out on a later
        /// tick, provided a user is still signed in.
        /// </summary>
        private void HandleLostDBConnection()
        {
            // show have lost connection for now sign user out gracefully
            axPlayerController.annotations.LoggingOut = true;
        }

        /// <summary>
        /// Reads the stored connection settings, restarts the message, annotation and housekeeping
        /// threads, and resets dbHelper. It then stores the settings and raises the reconnect
        /// event. Any exception ends the attempt without a report, but the finally block still
        /// marks the connection as open and clears EndDBConnection and m_bCloseDBConnection.
        /// </summary>
        private void AttemptDBReconnection()
        {
            string dbName = "", host = "", userName = "", passWord = "";

            // This call sits outside the try, so an exception from it skips the finally block and
            // reaches the caller.
            cPostGresDatabase.GetDBConnection(ref dbName, ref host, ref userName, ref passWord);

            try
            {
                // Each thread is closed before it is initialised again.
                CloseCheckMessagesThread(false);
                InitialiseCheckMessagesThread();

                CloseCheckAnnotationsThread(false);
                InitialiseCheckAnnotationsThread();

                if (axPlayerController.annotations.dbHelper != null)
                {
                    axPlayerController.annotations.dbHelper.CloseConnection();
                    axPlayerController.annotations.dbHelper.ResetDB(dbName, host, userName, passWord);
                }

                CloseHouseKeepingThread(false);
                InitialiseHouseKeepingThread();

                axPlayerController.annotations.UpdateDBSettings(dbName, host, userName, passWord);

                axPlayerController.annotations.OnReconnectDB(new EventArgs());
            }
            catch (NpgsqlException) { return; }
            catch (System.IO.IOException) { return; }
            catch (DatabaseCOM.UnrecognisedPglException) { return; }
            catch (Exception) { return; }
            finally
            {
                cPostGresDatabase.EndDBConnection = false;

                axPlayerController.annotations.CurrentConnectionOpen = true;

                m_bCloseDBConnection = false;
            }
        }
 
        /// <summary>
        /// Dispatches on the property name. These strings must match the names that the annotations
        /// object raises.
        /// </summary>
        private void annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The control redraws only when the previous ID still resolves to an annotation and
            // the new current annotation is on the same frame. Example: moving between two
            // annotations on frame 120 redraws, while moving to one on frame 300 does not redraw
            // here. The first change, when _previousAnnotationID has no value yet, only records
            // the ID.
            if (e.PropertyName == "annotationID")
            {
                // if the annotation id has changed reload annotations 

                long? previousAnnotationID = _previousAnnotationID;

                long currentAnnotationID = axPlayerController.annotations.annotationID;

                if (previousAnnotationID.HasValue)
                {
                    Annotation previousAnnotation = axPlayerController.annotations.FindAnnotationObjectByID(previousAnnotationID.Value);

                    if (previousAnnotation != null)
                    {
                        Annotation currentAnnotation = axPlayerController.annotations.GetCurrentAnnotation();

                        if (currentAnnotation != null && currentAnnotation.frameNumber == previousAnnotation.frameNumber)
                        {
                            UpdateAnnotationsFromList();
                        }
                    }
                }

                // The ID is recorded in every case, so the next change is compared against it.
                _previousAnnotationID = currentAnnotationID;
            }
            else if (e.PropertyName == "CurrentConnectionOpen")
            {
                // With a user signed in and EndDBConnection false, ReconnectOnDBException decides
                // between AttemptDBReconnection and a flagged logout. With no user signed in,
                // annotation mode is switched off and the annotations are initialised again.
                if (axPlayerController.annotations.CurrentConnectionOpen == false)
                {
                    if (axPlayerController.annotations.loggedInUser != null)
                    {
                        // now check whether the user signed out ...
                        if (cPostGresDatabase.EndDBConnection == false) // ... if the user didn't sign out it could either mean exception or host lost
                        {
                            if (cPostGresDatabase.ReconnectOnDBException(null, false).Equals(true))
                            {
                                // this is to cater for if the database connection has been broken so all the user to reconnect.
                                // Or the server has rebooted and we need to try and reconnect

                                AttemptDBReconnection();
                            }
                            else
                            {
                                HandleLostDBConnection();
                            }
                        }
                    }
                    else
                    {
                        axPlayerController.AnnotationMode = false;

                        if (m_annotationTool != null)
                        {
                            m_annotationTool.ResetButtons();
                        }

                        InitialiseAnnotations(true);
                    }
                }
            }
            else if (e.PropertyName == "AnnotationListChanged")
            {
                if (axPlayerController.annotations.AnnotationListChanged == true)
                {
                    // The flag is reset first. If that reset raises this handler again, the true
                    // check above turns the second call into a no-op.
                    axPlayerController.annotations.AnnotationListChanged = false;

                    // An ID of -1, or an ID that no longer resolves, clears the drawing. Otherwise
                    // the block flag makes the next tick skip one redraw.
                    if (axPlayerController.annotations.annotationID == -1 ||
                    (axPlayerController.annotations.FindAnnotationObjectByID(axPlayerController.annotations.annotationID) == null))
                    {
                        ClearCurrentAnnotationDrawing();
                    }
                    else
                    {
                        m_bBlockRedrawFromThread = true;
                    }
                }
            }
            else if (e.PropertyName == "currentProject")
            {
                // On a project change, thumbnail work is stopped and its ID sets are cleared, and
                // pending snapshots are dropped. Threads are restarted only when a project is
                // open.
                KillAllThumbnailProcesses();

                CloseGenerateAnnotationsThumbnailsThread();

                // IRIS-9315
                if (axPlayerController.annotations.currentProject != null && axPlayerController.annotations.loggedInUser != null)
                {
                    // The messages request is built before InitialiseThreads, and only when both a
                    // project and a user are present.
                    axPlayerController.annotations.generalMessagesToLoad = new GeneralMessagesToLoad()
                    {
                        UserID = axPlayerController.annotations.loggedInUser.ID,
                        ProjectID = axPlayerController.annotations.currentProject.ProjectID
                    };
                }

                m_updatedAnnotations = null;
                m_updatedDataDetections = null;

                m_thumbnailDispatchedIds.Clear();
                m_cachedAnnotationIdsRequiringThumbnails.Clear();

                if (axPlayerController.annotations.currentProject != null)
                {
                    axPlayerController.annotations.usersInChat = axPlayerController.annotations.GetUsersInChat();

                    CloseThreads(false);

                    // IRIS-5632
                    axPlayerController.annotations.GeneralMessagesLoaded = false;

                    InitialiseThreads();
                }
                else
                {
                    CloseThreads(false);
                }
            }
            else if (e.PropertyName == "loggedInUser")
            {
                // The housekeeping thread is started synchronously on sign-in but closed
                // asynchronously through the dispatcher on sign-out.
                if (axPlayerController.annotations.loggedInUser != null)
                {
                    InitialiseHouseKeepingThread();
                }
                else
                {

                    // this is the case where the user has signed out and will be signed in automatically
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        CloseHouseKeepingThread(false);
                    }));
                }
            }
            else if (e.PropertyName == "AutoLoggedInEnabled")
            {
                if (axPlayerController.annotations.AutoLoggedInEnabled == false)
                {
                    CloseAutoLoginHouseKeepingThread(false);
                }
            }
            else if (e.PropertyName == "AutoLoggedInUser")
            {
                // This follows the same pattern as loggedInUser, and the licence options are also
                // reset when the auto-login user is cleared.
                if (axPlayerController.annotations.AutoLoggedInUser != null)
                {
                    InitialiseAutoLoginHouseKeepingThread();
                }
                else
                {
                    // this is the case where the user has signed out of the application 
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        CloseAutoLoginHouseKeepingThread(false);
                    }));

                    LicenseMgr.Instance().SetLicensedOptionsForIrisServer();
                }
            }
            else if (e.PropertyName == "annotations" || e.PropertyName == "dataDetections")
            {
                // Replacing either list starts a fresh background sync.
                AnnotationSync();
            }
            else if (e.PropertyName == "ClosingProject" && axPlayerController.annotations.ClosingProject == true)
            {
                // The close-workspace event is raised while the workspace details are still set.
                // ClosingProject is then reset, and the && condition makes the change notification
                // from that reset do nothing.
                axPlayerController.annotations.OnCloseWorkspace(new Annotations.WorkspaceDetailsArgs()
                {
                    wsDetails=axPlayerController.annotations.currentWorkspace
                });
                axPlayerController.annotations.ClosingProject = false;

                // block redraw of annotations from thread
                m_bBlockRedrawFromThread = true;
                // Order: the threads are closed before CloseProject, and the thread DB connections
                // are closed after it. The IDs are then reset to -1 and the annotations are
                // initialised with false.
                CloseThreads(false);
                axPlayerController.annotations.CloseProject();
                m_bUpdateAnnotations = false;
                m_updatedAnnotations = null;
                m_updatedDataDetections = null;

                CloseThreadDBConnections();

                axPlayerController.AnnotationMode = false;

                axPlayerController.annotations.annotationID = -1;

                axPlayerController.annotations.dataDetectionID = -1;

                axPlayerController.annotations.AnnotationIndexAtCurrentPos = null;

                InitialiseAnnotations(false);
            }
        }
 
        /// <summary>
        /// CancelAsync only requests cancellation of a running worker. A new worker is always
        /// created and started, so an earlier one may still complete after this.
        /// </summary>
        private void AnnotationSync()
        {
            if (backgroundWorkerAnnotationSync != null && backgroundWorkerAnnotationSync.IsBusy)
            {
                backgroundWorkerAnnotationSync.CancelAsync();
            }

            // ResyncAnnotations is set and the synced lists are cleared only when no sync is
            // already marked as in progress.
            if (!axPlayerController.annotations.ResyncAnnotations)
            {
                // Stop all other synchronisation requests as this one is in progress
                axPlayerController.annotations.ResyncAnnotations = true;
                axPlayerController.annotations.syncedAnnotations = null;
                axPlayerController.annotations.syncedDataDetections = null;
            }

            // Start worker thread to call the heavy query and run UI changes on the main thread
            backgroundWorkerAnnotationSync = new BackgroundWorker();
            backgroundWorkerAnnotationSync.WorkerSupportsCancellation = true;
            backgroundWorkerAnnotationSync.DoWork += BackgroundWorkerAnnotationSync_DoWork;
            backgroundWorkerAnnotationSync.RunWorkerCompleted += BackgroundWorkerAnnotationSync_RunWorkerCompleted;
            backgroundWorkerAnnotationSync.RunWorkerAsync();
        }

        // This runs in the UI thread
        private void BackgroundWorkerAnnotationSync_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The field is cleared as soon as any worker completes.
            backgroundWorkerAnnotationSync = null;

            try
            {
                // A cancelled run or a null result is ignored, and so is a result of another type,
                // which the as cast turns into null.
                if (e != null && !e.Cancelled && e.Result != null)
                {
                    Annotations.AnnotationAndDataDetectionChanges synced = e.Result as Annotations.AnnotationAndDataDetectionChanges;
                    if (synced != null)
                    {
                        // If there are some annotation changes found
                        Annotations.AnnotationChanges annotationChanges = synced.annotationChanges;
                        if (annotationChanges != null)
                        {
                            // The event is raised only when at least one of the updated, deleted
                            // or added lists is non-empty. Before that, dataDetectionsList is
                            // refreshed from groupedDataDetectionsTypes, or set to null when there
                            // are none.
                            if ((annotationChanges.updatedAnnotations != null && annotationChanges.updatedAnnotations.Count > 0) ||
                                (annotationChanges.deletedAnnotations != null && annotationChanges.deletedAnnotations.Count > 0) ||
                                (annotationChanges.addedAnnotations != null && annotationChanges.addedAnnotations.Count > 0))
                            {
                                // Update the navigator with any new data detection types
                                if (axPlayerController.annotations.groupedDataDetectionsTypes != null)
                                {
                                    annotationChanges.dataDetectionsList = axPlayerController.annotations.groupedDataDetectionsTypes
                                        .Cast<Annotations.DataDetectionTypeAndGroup>().ToList();
                                }
                                else
                                {
                                    annotationChanges.dataDetectionsList = null;
                                }

                                // Notify the synced finish changes
                                axPlayerController.annotations.OnSyncedAnnotation(new Annotations.SyncedAnnotationEventArgs() { syncedAnnotations = annotationChanges });
                            }
                        }

                        // If there are some data detection changes found
                        Annotations.DataDetectionChanges dataDetectionChanges = synced.dataDetectionChanges;
                        // Data-detection changes are handled independently, so one result can
                        // raise both synced events.
                        if (dataDetectionChanges != null)
                        {
                            if ((dataDetectionChanges.updatedDataDetections != null && dataDetectionChanges.updatedDataDetections.Count > 0) ||
                                (dataDetectionChanges.deletedDataDetections != null && dataDetectionChanges.deletedDataDetections.Count > 0) ||
                                (dataDetectionChanges.addedDataDetections != null && dataDetectionChanges.addedDataDetections.Count > 0))
                            {
                                // Update the navigator with any new data detection types
                                dataDetectionChanges.dataDetectionTypes = axPlayerController.annotations.dataDetectionTypes;

                                // Notify the synced finish changes
                                axPlayerController.annotations.OnSyncedDataDetection(new Annotations.SyncedDataDetectionEventArgs() { syncedDataDetections = dataDetectionChanges });
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
