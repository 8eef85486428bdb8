/*
 * Runs two background polling jobs for the annotation project list, plus the helpers they use. The
 * thumbnail worker reads the workspace's thumbnail position and starts external thumbnail
 * processes, at most m_iMaxConcurrentThumbnailGeneration at a time. It polls them until they exit
 * or time out, writes each thumbnail and its metadata to the database, and keeps the annotations
 * busy flag in step. The change worker re-queries the workspace's projects and settings, diffs
 * them against its last snapshot with CheckForChangedProjects and CheckForChangedSettings, and
 * posts sync events to the UI thread. State is shared through m_runningProjectThumbnailProcesses
 * under m_projectThumbnailProcessesLock and through flags on axPlayerController.annotations.
 */
using CommonControls.Code.MainPlayer.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Database;
using System.IO;
using IXVELIO.Util;
using System.Net;
using System.Threading;
using System.Text;
using Npgsql;
using DateTime = System.DateTime;
using static CommonControls.Code.MainPlayer.Data.WorkspaceDetails;
using static CommonClass.Data.AssetPackage;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public partial class AnnotationControl : UserControl
    {
        // threadDBHelperGenerateProjectThumbnails, m_dblThumbnailGenerationprocessTimeOut and the
        // project thumbnail process list and lock are declared in AnnotationControl.xaml.cs.
        static int m_iSleepCountRepetition = 50;

        /// <summary>
        /// Both workers dereference this controller and its annotations object from their
        /// background threads without a null check, so it must be set before either worker runs.
        /// </summary>
        public AXPlayerController axPlayerController { get; set; }

        /// <summary>
        /// Expects e.Argument to be a List&lt;object&gt; of exactly two items: the projects to
        /// process and the workspace ID. Any other argument skips all work, and the method ends
        /// with Result true. Projects leave the list when their process exits, when a thumbnail is
        /// already set or when their video file is absent. The method returns once the list is
        /// empty or the worker is cancelled.
        /// </summary>
        private void backgroundWorkerGenerateThumbnails_DoWork(object sender, DoWorkEventArgs e)
        {
            if (e.Argument != null)
            {
                List<object> arguments = e.Argument as List<object>;
                if (arguments != null && arguments.Count == 2)
                {
                    List<ProjectThumbnails> projects = arguments[0] as List<ProjectThumbnails>;
                    // Convert.ToInt32 turns a null item into 0 and throws on a value it cannot
                    // convert; this line is outside any try, so such a throw leaves DoWork.
                    int iSelectedWorkspaceID = Convert.ToInt32(arguments[1]);
                    if (projects != null && projects.Count > 0)
                    {
                        // The busy flag is raised before the first pass; after each polling pass
                        // it is recomputed from the status table.
                        if (!this.axPlayerController.annotations.bIsBusyGeneratingThumbnails)
                        {
                            this.axPlayerController.annotations.bIsBusyGeneratingThumbnails = true;
                        }

                        // sender must be a BackgroundWorker, because worker is used below for
                        // CancellationPending without a null check.
                        BackgroundWorker worker = sender as BackgroundWorker;

                        // The helper lives in a field shared across runs, so
                        // SetThreadsDBConnections creates it once and later runs of this worker
                        // reuse it; this method never closes it.
                        if (threadDBHelperGenerateProjectThumbnails == null)
                        {
                            threadDBHelperGenerateProjectThumbnails = SetThreadsDBConnections();
                        }

                        AnnotationsDBHelper dbHelper = threadDBHelperGenerateProjectThumbnails;

                        List<int> userTypes = new List<int>() { 5, 1 };

                        if (dbHelper != null)
                        {
                            // Without a helper or a database the whole polling loop is skipped,
                            // and the method falls through to the end with Result true.
                            cPostGresDatabase db = dbHelper.GetDB();

                            if (db != null)
                            {
                                //                          { Get Thumbnail Generation Method  - START }
                                //*--------------------------------------------------------*
                                System.Data.DataRow workspace = db.Workspaces_GetWorkspaceByWorkspaceID(iSelectedWorkspaceID, userTypes);
                                // A missing workspace row is read as empty settings, so the
                                // default below is used.
                                string strWorkspaceSettings = (workspace != null) ? workspace["settings"].ToString() : "";
                                Settings settings = JsonConvert.DeserializeObject<Settings>(strWorkspaceSettings);

                                // The default of 50 percent is used when the workspace has no
                                // settings; the value is passed as the last argument of every
                                // IACreateThumbnailprocess call below.
                                int iThumbnailPositionInPercent = 50;
                                if (settings != null)
                                {
                                    // Settings that do deserialize must carry thumbnailOption,
                                    // which is read here without a null check and outside the
                                    // polling try.
                                    iThumbnailPositionInPercent = settings.thumbnailOption.positionInPercent;
                                }
                                //*-------------------------------------------------------*
                                //                          { Get Thumbnail Generation Method  - END }


                                List<ThumbnailProcess> processes = new List<ThumbnailProcess>();
                                // iCurrentProcesses must always equal processes.Count: it is
                                // compared with m_iMaxConcurrentThumbnailGeneration, and the poll
                                // loop indexes processes[j] for every j below it.
                                int iCurrentProcesses = 0;
                                // Status per project ID: NOT_STARTED until a process starts,
                                // IN_PROGRESS while it runs, COMPLETED after it exits and MISSING
                                // when the video file is absent. The status decides whether a
                                // process may be launched for a project and whether the busy flag
                                // stays on.
                                Dictionary<int, ThumbnailGenerationStatus> dictThumbnailGenerationStatuses = new Dictionary<int, ThumbnailGenerationStatus>();

                                foreach (ProjectThumbnails pt in projects)
                                {
                                    // Dictionary.Add throws on a duplicate key, so the incoming
                                    // list must not hold two projects with the same projectID; the
                                    // throw is outside the polling try and ends the worker.
                                    dictThumbnailGenerationStatuses.Add(pt.projectID, ThumbnailGenerationStatus.NOT_STARTED);
                                }

                                // Each pass launches what it can, drops finished or unusable
                                // projects, polls running processes and updates the busy flag. An
                                // exception inside a pass is swallowed by the catch below, and the
                                // next pass starts at once.
                                while (!worker.CancellationPending)
                                {
                                    try
                                    {
                                        // Cancellation is checked on every project, so a cancel
                                        // stops launching mid-pass; the list only shrinks after
                                        // this loop, so k walks a stable list.
                                        for (int k = 0; k < projects.Count && !worker.CancellationPending; k++)
                                        {
                                            ProjectThumbnails pt = projects[k];

                                            // ProcessThumbnails is true while a process runs for
                                            // this project, so later passes skip the project until
                                            // the poll loop clears the flag.
                                            if (pt != null && !pt.ProcessThumbnails)
                                            {
                                                bool bIsVideo = false;
                                                if (pt.assets != null)
                                                {
                                                    // Any non-empty video list counts as a video asset,
                                                    // but the file check below looks only at videos[0].
                                                    bIsVideo = (pt.assets.videos != null && pt.assets.videos.Count > 0);
                                                }

                                                bool bFileExists = false;
                                                if (bIsVideo)
                                                {
                                                    // The first video entry is cast to Asset and its
                                                    // path is checked on disk. A path that is not found
                                                    // sends the project down the MISSING branch, and
                                                    // RemoveAll drops it at the end of this pass.
                                                    bFileExists = File.Exists(((Asset)pt.assets.videos[0]).path);

                                                    if (!bFileExists)
                                                    {
                                                        pt.FileNotExists = true;
                                                        // The missing project ID is posted to the UI thread.
                                                        // The MISSING mark and pt.FileNotExists are set
                                                        // right away on this thread.
                                                        if (dictThumbnailGenerationStatuses[pt.projectID] != ThumbnailGenerationStatus.MISSING)
                                                        {
                                                            dictThumbnailGenerationStatuses[pt.projectID] = ThumbnailGenerationStatus.MISSING;
                                                        }
                                                        // BeginInvoke queues the assignment without waiting
                                                        // for the UI thread. When several projects are
                                                        // absent, each queued assignment overwrites the one
                                                        // before, so the UI ends up with the last one
                                                        // queued.
                                                        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                                        {
                                                            this.axPlayerController.annotations.projectIDOfMissingThumbnail = pt.projectID;
                                                        }));
                                                    }
                                                    else
                                                    {
                                                        pt.FileNotExists = false;
                                                    }
                                                }

                                                // Three kinds of asset can get a thumbnail: a video
                                                // whose first file exists, an image sequence or a
                                                // network stream. Any other project, including one
                                                // with null assets, is never launched and stays in
                                                // the list on every pass.
                                                if ((bIsVideo && bFileExists) || ((pt.assets != null && pt.assets.isImageSequence)
                                                    || (pt.assets != null && pt.assets.isNetworkStream)))
                                                {
                                                    // This is the concurrency cap. With a maximum of 3
                                                    // and three processes running, a fourth eligible
                                                    // project waits until the poll loop frees a slot,
                                                    // and it is launched on a later pass.
                                                    if (pt.Thumbnail == null && iCurrentProcesses < m_iMaxConcurrentThumbnailGeneration)
                                                    {
                                                        ThumbnailProcess process = new ThumbnailProcess();
                                                        AppSettings appSettings = AppSettingsManager.Instance.data;

                                                        bool bStartedProcess = true;

                                                        try
                                                        {
                                                            bool bCreateThumbnailProcess = true;

                                                            // A COMPLETED or IN_PROGRESS status blocks a second
                                                            // launch for the same project ID, even after its
                                                            // ProcessThumbnails flag has been cleared.
                                                            if (dictThumbnailGenerationStatuses[pt.projectID] == ThumbnailGenerationStatus.COMPLETED ||
                                                                dictThumbnailGenerationStatuses[pt.projectID] == ThumbnailGenerationStatus.IN_PROGRESS)
                                                            {
                                                                bCreateThumbnailProcess = false;
                                                                bStartedProcess = false;
                                                            }

                                                            if (bCreateThumbnailProcess)
                                                            {
                                                                // If creation throws, the catch below treats the
                                                                // process as not started. ProcessThumbnails stays
                                                                // false and the status is unchanged, so the project
                                                                // is tried again on the next pass.
                                                                process.IACreateThumbnailprocess(pt.projectID, pt.projectName, pt.assets, 640, iThumbnailPositionInPercent);
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                            bStartedProcess = false;
                                                        }

                                                        // A started process is tracked in three places: the
                                                        // local processes list polled below,
                                                        // m_runningProjectThumbnailProcesses under its lock
                                                        // (shared with the rest of the control) and
                                                        // thumbnailHolder, which links it back to its
                                                        // project.
                                                        if (bStartedProcess)
                                                        {
                                                            iCurrentProcesses++;
                                                            processes.Add(process);

                                                            lock (m_projectThumbnailProcessesLock)
                                                            {
                                                                m_runningProjectThumbnailProcesses.Add(process);
                                                            }

                                                            pt.ProcessThumbnails = true;
                                                            // thumbnailHolder is how the poll loop finds the
                                                            // project again once this process exits.
                                                            process.thumbnailHolder = pt;

                                                            if (dictThumbnailGenerationStatuses[pt.projectID] != ThumbnailGenerationStatus.IN_PROGRESS)
                                                            {
                                                                dictThumbnailGenerationStatuses[pt.projectID] = ThumbnailGenerationStatus.IN_PROGRESS;
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // Sleeps 1 ms per project, so with 200 projects a
                                            // single pass spends roughly 200 ms or more just here.
                                            System.Threading.Thread.Sleep(1);
                                        }

                                        // Projects that already have a thumbnail, and projects
                                        // whose file is missing on disk (marked MISSING above),
                                        // are dropped, so the list can empty.
                                        projects.RemoveAll(x => x.Thumbnail != null || x.FileNotExists);

                                        // ToList copies the pairs, so entries can be removed from
                                        // the dictionary during the loop; removing inside a direct
                                        // foreach over the dictionary would throw.
                                        foreach (KeyValuePair<int, ThumbnailGenerationStatus> kvp in dictThumbnailGenerationStatuses.ToList())
                                        {
                                            // Keeps the status table to projects still in the
                                            // list. For example, a project marked MISSING is
                                            // dropped by RemoveAll and its entry is removed here,
                                            // so it no longer counts for the busy flag.
                                            if (!projects.Exists(x => x.projectID == kvp.Key))
                                            {
                                                dictThumbnailGenerationStatuses.Remove(kvp.Key);
                                            }
                                        }

                                        // The bound is re-read on every iteration, because a
                                        // finished process lowers both iCurrentProcesses and j.
                                        for (int j = 0; j < iCurrentProcesses && !worker.CancellationPending; j++)
                                        {
                                            System.Threading.Thread.Sleep(1);

                                            ThumbnailProcess processComplete = processes[j];

                                            ProjectThumbnails ptComplete = processComplete.thumbnailHolder as ProjectThumbnails;
                                            // A process running longer than
                                            // m_dblThumbnailGenerationprocessTimeOut is killed.
                                            // Once HasExited reports it, it is handled below
                                            // exactly like a process that finished by itself.
                                            if (processComplete.RunningTime() > m_dblThumbnailGenerationprocessTimeOut)
                                            {
                                                processComplete.KillProcess();
                                            }

                                            // Only exited processes are handled; running ones are
                                            // left alone and polled again on the next pass.
                                            if (processComplete.HasExited())
                                            {
                                                bool bSuccessfull = false;
                                                try
                                                {
                                                    StringBuilder sb = new StringBuilder();
                                                    // The full metadata text starts with a "Name = ..."
                                                    // line and a blank line, followed by whatever
                                                    // GenerateAssetMetadata returns.
                                                    sb.AppendLine("Name = " + processComplete.projectName);
                                                    sb.AppendLine();

                                                    // This call comes before the metadata is built from
                                                    // FileProperties and assetPackage, and before
                                                    // ThumbnailFileName is checked.
                                                    processComplete.ReadDataFromTempFile();

                                                    string strAssetMetadata = sb.ToString() + this.axPlayerController.annotations.GenerateAssetMetadata(processComplete.FileProperties, processComplete.assetPackage);
                                                    string strAssetShortMetadata = CommonControls.Code.MainPlayer.Data.Annotations.GenerateShortAssetMetadata(processComplete.FileProperties);

                                                    // Success here only means the process produced a
                                                    // thumbnail file name. Without one, the project
                                                    // still counts as finished below.
                                                    if (processComplete.ThumbnailFileName != null)
                                                    {
                                                        // The thumbnail bytes are read before the temp
                                                        // directory is deleted below.
                                                        byte[] thumbnail = FileUtil.GetBytesFromFile(processComplete.ThumbnailFileName, true);
                                                        bSuccessfull = true;

                                                        if (db != null)
                                                        {
                                                            // A single call stores the thumbnail bytes, the full
                                                            // and short metadata and FileProperties for the
                                                            // logged-in user's membership of this project.
                                                            db.ProjectMembers_UpdateProjectMemberMetadataAndProjectDescription(processComplete.projectID, this.axPlayerController.annotations.loggedInUser.ID, thumbnail, strAssetMetadata, strAssetShortMetadata,
                                                                processComplete.FileProperties);
                                                        }

                                                        if (processComplete.tempDirectory != null)
                                                        {
                                                            try
                                                            {
                                                                // The directory is deleted recursively; a failed
                                                                // delete is ignored and does not change
                                                                // bSuccessfull.
                                                                Directory.Delete(processComplete.tempDirectory, true);
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                //DO NOTHING
                                                            }
                                                        }
                                                        Thread.Sleep(1);
                                                    }

                                                    Thread.Sleep(1);
                                                }
                                                catch (WebException wex)
                                                {
                                                    // A WebException keeps bSuccessfull as it was when
                                                    // thrown: false if it came before the thumbnail was
                                                    // read, true if it came after.
                                                    StreamReader sr = new StreamReader(wex.Response.GetResponseStream());
                                                    string strResult = sr.ReadToEnd();
                                                }
                                                catch (Exception ex)
                                                {
                                                    bSuccessfull = false;
                                                }

                                                if (ptComplete != null)
                                                {
                                                    if (bSuccessfull)
                                                    {
                                                        ptComplete.ProcessThumbnails = true;
                                                    }
                                                    else
                                                    {
                                                        if (db != null)
                                                        {
                                                            // A failed run writes a null thumbnail for this
                                                            // member of the project. The project is still
                                                            // removed below, so it is not retried within this
                                                            // run.
                                                            db.ProjectMembers_UpdateProjectMemberThumbnail(processComplete.projectID, this.axPlayerController.annotations.loggedInUser.ID, null);
                                                        }
                                                    }
                                                }

                                                // Removing an entry shifts the later processes down
                                                // one index, so j-- makes the loop look at the same
                                                // index again. For example, with processes [A, B, C]
                                                // and A finished at j = 0, B moves to index 0, j
                                                // goes to -1 and back to 0, and B is polled next.
                                                processes.Remove(processComplete);

                                                lock (m_projectThumbnailProcessesLock)
                                                {
                                                    m_runningProjectThumbnailProcesses.Remove(processComplete);
                                                }

                                                // Whatever the outcome, every finished project ends
                                                // with ProcessThumbnails false.
                                                ptComplete.ProcessThumbnails = false;
                                                iCurrentProcesses--;
                                                j--;

                                                // The finished project leaves the list and is marked
                                                // COMPLETED even when it failed, so it is not
                                                // relaunched in this run.
                                                projects.Remove(ptComplete);
                                                if (dictThumbnailGenerationStatuses[ptComplete.projectID] != ThumbnailGenerationStatus.COMPLETED)
                                                {
                                                    dictThumbnailGenerationStatuses[ptComplete.projectID] = ThumbnailGenerationStatus.COMPLETED;
                                                }
                                            }
                                        }

                                        // The busy flag stays true while any entry is NOT_STARTED
                                        // or IN_PROGRESS; MISSING and COMPLETED entries do not
                                        // hold it. For example, {1: COMPLETED, 2: IN_PROGRESS}
                                        // keeps it true, and once project 2 completes, the flag
                                        // drops to false.
                                        bool bIsAnyThumbnailsProgress = false;
                                        foreach (KeyValuePair<int, ThumbnailGenerationStatus> kvp in dictThumbnailGenerationStatuses)
                                        {
                                            if (kvp.Value == ThumbnailGenerationStatus.NOT_STARTED || kvp.Value == ThumbnailGenerationStatus.IN_PROGRESS)
                                            {
                                                bIsAnyThumbnailsProgress = true;
                                                if (!this.axPlayerController.annotations.bIsBusyGeneratingThumbnails)
                                                {
                                                    this.axPlayerController.annotations.bIsBusyGeneratingThumbnails = true;
                                                }
                                                break;
                                            }
                                        }

                                        if (!bIsAnyThumbnailsProgress)
                                        {
                                            if (this.axPlayerController.annotations.bIsBusyGeneratingThumbnails)
                                            {
                                                this.axPlayerController.annotations.bIsBusyGeneratingThumbnails = false;
                                            }
                                        }

                                        // This is the only normal way out of the loop: every
                                        // project has been removed, because it finished, already
                                        // had a thumbnail or has no file on disk.
                                        if (projects.Count == 0)
                                        {
                                            e.Result = true;
                                            return;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        //DO NOTHING
                                    }
                                }
                            }
                        }

                        // Reached when the loop ends by cancellation, or straight away when no
                        // helper or database is available; in the second case nothing is marked
                        // unless a cancel is already pending.
                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                            e.Result = false;
                        }
                    }
                }
            }

            // Every path that reaches this line, including invalid arguments and a cancelled run,
            // leaves Result true; only e.Cancel marks a cancelled run.
            e.Result = true;
        }

        /// <summary>
        /// Expects e.Argument to be a List&lt;object&gt; of exactly nine items, read by index
        /// below. The outer loop exits only through cancellation, after which e.Cancel is set. Each
        /// pass opens its own database helper and closes it in finally.
        /// </summary>
        private void backgroundWorkerCheckProjectChanges_DoWork(object sender, DoWorkEventArgs e)
        {
            if (e.Argument != null)
            {
                List<object> arguments = e.Argument as List<object>;
                if (arguments != null && arguments.Count == 9)
                {
                    IAProjects originalProjects = arguments[0] as IAProjects;
                    int iSelectedWorkspaceID = Convert.ToInt32(arguments[5]);
                    int iSelectedProjectID = Convert.ToInt32(arguments[2]);
                    int iTotalItems = Convert.ToInt32(arguments[3]);
                    // A null search item stays null; any other item is passed to the query as its
                    // ToString text.
                    string strSearchQuery = (arguments[4] == null) ? null : arguments[4].ToString();
                    int iNumResults = Convert.ToInt32(arguments[1]);
                    bool bOnlyFavourites = Convert.ToBoolean(arguments[6]);
                    Settings originalSettings = arguments[7] as Settings;
                    // These locals are the snapshot each pass compares against. When a difference
                    // is found, they are replaced with the fetched values, so the next pass diffs
                    // against what was last reported.
                    Dictionary<int, int> originalProjectIDToUnreadMessages = arguments[8] as Dictionary<int, int>;

                    // Only originalProjects is required here: CheckForChangedProjects accepts null
                    // unread-message dictionaries, and CheckForChangedSettings accepts null
                    // settings.
                    if (originalProjects != null)
                    {
                        BackgroundWorker worker = sender as BackgroundWorker;

                        AnnotationsDBHelper threadDBHelperCheckForProjectChanges = null;

                        while (!worker.CancellationPending)
                        {
                            try
                            {
                                IrisUser loggedInUser = null;
                                PersonalProjectDetails originalProject = this.axPlayerController.annotations.currentProject;
                                loggedInUser = this.axPlayerController.annotations.loggedInUser;

                                // A new helper is created for every pass and destroyed in the
                                // finally block, whereas the thumbnail worker keeps one helper in
                                // a field.
                                threadDBHelperCheckForProjectChanges = SetThreadsDBConnections();

                                System.Threading.Thread.Sleep(50);

                                // Without a logged-in user or a helper, a pass only sleeps 50 ms
                                // before the loop starts again.
                                if (loggedInUser != null && threadDBHelperCheckForProjectChanges != null)
                                {
                                    cPostGresDatabase db = threadDBHelperCheckForProjectChanges.GetDB();

                                    bool bProjectChangedMade = false;

                                    // Waits up to m_iSleepCountRepetition × 100 ms between
                                    // queries, which is 50 × 100 ms = 5 seconds at its initial
                                    // value. The wait stops early when
                                    // annotations.projectChangedMade is set, so a flagged change
                                    // triggers a query within about 100 ms.
                                    for (int i = 0; i < m_iSleepCountRepetition && !bProjectChangedMade; i++)
                                    {
                                        if (worker.CancellationPending)
                                        {
                                            e.Cancel = true;
                                            break;
                                        }

                                        System.Threading.Thread.Sleep(100);
                                        // The flag is read from this worker thread and cleared on
                                        // the UI thread below.
                                        bProjectChangedMade = this.axPlayerController.annotations.projectChangedMade;

                                        if (bProjectChangedMade)
                                        {
                                            // Invoke blocks until the UI thread has cleared the
                                            // flag. The flag is therefore reset before the query
                                            // runs, and a change made after this point sets it
                                            // again for the next pass.
                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                this.axPlayerController.annotations.projectChangedMade = false;
                                            }));
                                        }
                                    }

                                    // After a cancel during the wait, the query is skipped, the
                                    // finally block closes the helper and the outer loop ends.
                                    if (!worker.CancellationPending)
                                    {
                                        if (db != null)
                                        {
                                            // Each query reuses the workspace, result count,
                                            // selected project, favourites filter and search text
                                            // the worker started with; only the user is read fresh
                                            // on each pass.
                                            IAProjectsResultsWithUnreadMessages results = this.axPlayerController.annotations.GetIAProjectsForWorkspace(db, loggedInUser.ID, iSelectedWorkspaceID, iNumResults,
                                                iSelectedProjectID, bOnlyFavourites, false, strSearchQuery, null);

                                            // A failed query changes no snapshot, and the next
                                            // pass tries again after the wait.
                                            if (results.success)
                                            {
                                                List<IAProjectDetails> deletedProjects = new List<IAProjectDetails>();
                                                List<IAProjectDetails> addedProjects = new List<IAProjectDetails>();
                                                List<IAProjectDetails> changedProjects = new List<IAProjectDetails>();
                                                System.Threading.Thread.Sleep(100);
                                                // CheckForChangedProjects fills the three lists in
                                                // place.
                                                CheckForChangedProjects(originalProjects, results.projects, originalProjectIDToUnreadMessages, results.projectIDToUnreadMessages, deletedProjects, addedProjects, changedProjects);
                                                // A change in totalItems alone also triggers a sync,
                                                // even when every returned project matches the
                                                // snapshot.
                                                if ((deletedProjects != null && deletedProjects.Count > 0) || (addedProjects != null && addedProjects.Count > 0) || (changedProjects != null && changedProjects.Count > 0)
                                                    || iTotalItems != results.projects.totalItems)
                                                {
                                                    System.Threading.Thread.Sleep(100);
                                                    originalProjects = results.projects;
                                                    originalProjectIDToUnreadMessages = results.projectIDToUnreadMessages;

                                                    iTotalItems = results.projects.totalItems;

                                                    // BeginInvoke hands this pass's results to
                                                    // OnSyncedIAProjects on the UI thread without
                                                    // waiting for it.
                                                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                                    {
                                                        this.axPlayerController.annotations.OnSyncedIAProjects(new CommonControls.Code.MainPlayer.Data.Annotations.SyncedIAProjectsEventArgs()
                                                        {
                                                            syncedProjects = results
                                                        }
                                                            );
                                                    }));

                                                    if (addedProjects != null && addedProjects.Count > 0)
                                                    {
                                                        System.Threading.Thread.Sleep(100);
                                                        // Unlike the two sync events, this event is raised
                                                        // directly on this worker thread, not through the
                                                        // dispatcher, and it carries only the newly added
                                                        // projects.
                                                        this.axPlayerController.annotations.OnGenerateIAProjectThumbnails(new CommonControls.Code.MainPlayer.Data.Annotations.GenerateIAProjectThumbnailsEventArgs()
                                                        {
                                                            WorkspaceID = iSelectedWorkspaceID,
                                                            projects = addedProjects
                                                        });
                                                    }
                                                }

                                                // Settings are compared on every successful query,
                                                // whether or not the projects changed.
                                                if (CheckForChangedSettings(originalSettings, results.settings))
                                                {
                                                    originalSettings = results.settings;
                                                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                                    {
                                                        this.axPlayerController.annotations.OnSyncedWorkspaceSettings(new CommonControls.Code.MainPlayer.Data.Annotations.SyncedIAWorkspaceSettingsEventArgs()
                                                        {
                                                            syncedSettings = results.settings
                                                        }
                                                            );
                                                    }));
                                                }
                                            }
                                            else
                                            {
                                                //DO NOTHING
                                            }
                                        }
                                        else
                                        {
                                            //DO NOTHING
                                        }
                                    }
                                    else
                                    {
                                        //DO NOTHING
                                    }
                                }
                                else
                                {
                                    //DO NOTHING
                                }
                            }
                            catch (Exception ex)
                            {
                                //DO NOTHING
                            }
                            finally
                            {
                                // The finally block runs after every pass, including one that
                                // threw or was cancelled, so each helper is closed before the next
                                // one is made.
                                if (threadDBHelperCheckForProjectChanges != null)
                                {
                                    threadDBHelperCheckForProjectChanges.CloseConnectionAndDestroyInstance();
                                    threadDBHelperCheckForProjectChanges = null;
                                }
                            }
                        }
                        // The outer loop ends only through cancellation, so every exit from it
                        // marks the run as cancelled.
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at the first difference found among four members: color codes, predefined
        /// annotation messages, thumbnail option and predefined added messages; only these members
        /// are read. Two null settings count as unchanged, and one null against a non-null counts
        /// as changed.
        /// </summary>
        private bool CheckForChangedSettings(Settings oldSettings, Settings newSettings)
        {
            if ((oldSettings == null) != (newSettings == null))
            {
                return true;
            }
            else if (oldSettings == null)
            {
                return false;
            }
            //=======================================[Color Codes Comparison]=======================================
            if ((oldSettings.colorCodesDescriptions == null) != (newSettings.colorCodesDescriptions == null))
            {
                return true;
            }
            else if (oldSettings.colorCodesDescriptions != null)
            {
                // Lists are compared in order: counts first, then item by item with Zip. For
                // example, old codes [A, B] and new codes [B, A] have the same count, but the
                // first pair (A, B) differs, so the method returns true.
                if (oldSettings.colorCodesDescriptions.Count() != newSettings.colorCodesDescriptions.Count())
                {
                    return true;
                }
                else if (oldSettings.colorCodesDescriptions.Zip(newSettings.colorCodesDescriptions, (oldItem, newItem) => oldItem.value == newItem.value
                     && oldItem.description == newItem.description && oldItem.color == newItem.color).Any((areEqual) => !areEqual))
                {
                    return true;
                }
            }
            //===============================[PreDefinedAnnotation Messages Comparison]=============================
            if ((oldSettings.preDefinedAnnotationMessages == null) != (newSettings.preDefinedAnnotationMessages == null))
            {
                return true;
            }
            else if (oldSettings.preDefinedAnnotationMessages != null)
            {
                if (oldSettings.preDefinedAnnotationMessages.Count() != newSettings.preDefinedAnnotationMessages.Count())
                {
                    return true;
                }
                else if (oldSettings.preDefinedAnnotationMessages.Zip(newSettings.preDefinedAnnotationMessages, (oldItem, newItem) => oldItem.message == newItem.message
                    && oldItem.colorCodeValue == newItem.colorCodeValue && oldItem.value == newItem.value).Any((areEqual) => !areEqual))
                {
                    return true;
                }
            }
            //=======================================[ThumbnailOption Comparison]============================================
            if ((oldSettings.thumbnailOption == null) != (newSettings.thumbnailOption == null))
            {
                return true;
            }
            else if ((oldSettings.thumbnailOption != null) && (oldSettings.thumbnailOption.positionInPercent != newSettings.thumbnailOption.positionInPercent))
            {
                return true;
            }
            //===============================[PreDefinedAddedAnnotation Messages Comparison]=============================
            if ((oldSettings.preDefinedAddedAnnotationMessages == null) != (newSettings.preDefinedAddedAnnotationMessages == null))
            {
                return true;
            }
            else if (oldSettings.preDefinedAddedAnnotationMessages != null)
            {
                if (oldSettings.preDefinedAddedAnnotationMessages.Count() != newSettings.preDefinedAddedAnnotationMessages.Count())
                {
                    return true;
                }
                else if (oldSettings.preDefinedAddedAnnotationMessages.Zip(newSettings.preDefinedAddedAnnotationMessages, (oldItem, newItem) => oldItem.isEnabled == newItem.isEnabled
                    && oldItem.mode == newItem.mode && oldItem.positionMode == newItem.positionMode && oldItem.positionInPercent == newItem.positionInPercent && oldItem.frameNo == newItem.frameNo
                    && oldItem.timecode.hours == newItem.timecode.hours && oldItem.timecode.minutes == newItem.timecode.minutes && oldItem.timecode.seconds == newItem.timecode.seconds
                    && oldItem.timecode.frames == newItem.timecode.frames && oldItem.time.hours == newItem.time.hours && oldItem.time.minutes == newItem.time.minutes
                    && oldItem.time.seconds == newItem.time.seconds && oldItem.time.fractionalSeconds == newItem.time.fractionalSeconds
                    && oldItem.colorCodeValue == newItem.colorCodeValue && oldItem.message == newItem.message).Any((areEqual) => !areEqual))
                {
                    return true;
                }
            }
            //==============================================================================================
            return false;
        }

        /// <summary>
        /// Fills the three caller-supplied lists instead of returning a value. A null snapshot or
        /// list argument, or a null projects list on either side, leaves the lists untouched.
        /// Projects are matched by ProjectID; added and changed entries come from newProjects, and
        /// deleted ones from originalProjects.
        /// </summary>
        private void CheckForChangedProjects(IAProjects originalProjects, IAProjects newProjects, Dictionary<int, int> originalProjectIDToUnreadMessages, Dictionary<int, int> newProjectIDToUnreadMessages,
            List<IAProjectDetails> deletedProjects, List<IAProjectDetails> addedProjects, List<IAProjectDetails> changedProjects)
        {
            if (originalProjects != null && newProjects != null && deletedProjects != null && addedProjects != null && changedProjects != null)
            {
                if (newProjects.projects == null || originalProjects.projects == null)
                {
                    return;
                }
                for (int i = 0; i < newProjects.projects.Count; i++)
                {
                    IAProjectDetails project = newProjects.projects[i];
                    // SingleOrDefault throws if two projects share a ProjectID, so IDs must be
                    // unique within each list. Each lookup scans the whole list, so the time grows
                    // with the product of the two list lengths.
                    IAProjectDetails foundProject = originalProjects.projects.SingleOrDefault(x => x.ProjectID == project.ProjectID);
                    if (foundProject == null)
                    {
                        addedProjects.Add(project);
                    }
                    else
                    {
                        bool bIsProjectChanged = false;

                        if (foundProject.AssetSettings != project.AssetSettings)
                        {
                            bIsProjectChanged = true;
                        }

                        if (foundProject.Creator != project.Creator)
                        {
                            bIsProjectChanged = true;
                        }

                        if (foundProject.ProjectName != project.ProjectName)
                        {
                            bIsProjectChanged = true;
                        }

                        // qcResult and AssetMetadata are compared by their ToString text once both
                        // sides are non-null; a null on exactly one side counts as a change.
                        if (foundProject.qcResult == null && project.qcResult != null ||
                            foundProject.qcResult != null && project.qcResult == null)
                        {
                            bIsProjectChanged = true;

                        }
                        else if (foundProject.qcResult != null && project.qcResult != null &&
                        foundProject.qcResult.ToString() != project.qcResult.ToString())
                        {
                            bIsProjectChanged = true;
                        }

                        // Thumbnails are compared byte by byte with SequenceEqual, so two separate
                        // arrays holding the same bytes count as unchanged.
                        if (foundProject.Thumbnail == null && project.Thumbnail != null ||
                            (foundProject.Thumbnail != null && project.Thumbnail == null) ||
                            (foundProject.Thumbnail != null && project.Thumbnail != null &&
                             !foundProject.Thumbnail.SequenceEqual(project.Thumbnail)
                            ))
                        {
                            bIsProjectChanged = true;
                        }

                        if (foundProject.AssetMetadata == null && project.AssetMetadata != null ||
                        foundProject.AssetMetadata != null && project.AssetMetadata == null)
                        {
                            bIsProjectChanged = true;
                        }
                        else if (foundProject.AssetMetadata != null && project.AssetMetadata != null &&
                        foundProject.AssetMetadata.ToString() != project.AssetMetadata.ToString())
                        {
                            bIsProjectChanged = true;
                        }
                        // Both counts start at 0 and stay 0 when the dictionary is null or lacks
                        // the ID. For example, original {7: 2} and new {} give 2 against 0 for
                        // project 7, so its numUnreadMessages is set to 0 and it is marked
                        // changed.
                        int iUnreadMessages = 0;
                        int iFoundUnreadMessages = 0;

                        if(originalProjectIDToUnreadMessages != null)
                        {
                            originalProjectIDToUnreadMessages.TryGetValue(project.ProjectID, out iUnreadMessages);
                        }

                        if(newProjectIDToUnreadMessages != null)
                        {
                            newProjectIDToUnreadMessages.TryGetValue(project.ProjectID, out iFoundUnreadMessages);
                        }
                        
                        if (iUnreadMessages != iFoundUnreadMessages)
                        {
                            // This writes into the object from newProjects, which the change
                            // worker then keeps as its snapshot and passes to the UI.
                            project.numUnreadMessages = iFoundUnreadMessages;
                            bIsProjectChanged = true;
                        }

                        if (bIsProjectChanged)
                        {
                            changedProjects.Add(project);
                        }
                    }
                }

                //                { Deleted Project Checks - START }
                //***************************************************************
                for (int i = 0; i < originalProjects.projects.Count; i++)
                {
                    IAProjectDetails project = originalProjects.projects[i];
                    IAProjectDetails foundProject = newProjects.projects.SingleOrDefault(x => x.ProjectID == project.ProjectID);
                    if (foundProject == null)
                    {
                        deletedProjects.Add(project);
                    }
                }
                //***************************************************************
                //                { Deleted Project Checks - END }
            }
        }

        /// <summary>
        /// Returns the nodes in depth-first pre-order: each node comes before its children, and
        /// siblings keep their order. For example, roots A (with children A1 and A2) and B give [A,
        /// A1, A2, B].
        /// </summary>
        List<IANodeDetails> FlattenTreeNodes(ObservableCollection<IANodeDetails> nodes)
        {
            List<IANodeDetails> flattenedNodes = new List<IANodeDetails>();
            FlattenTreeNodesHelper(nodes, flattenedNodes);
            return flattenedNodes;
        }

        /// <summary>
        /// Recurses once per tree level, so nesting depth sets stack depth. nodes must be non-null,
        /// and a null children list marks a leaf.
        /// </summary>
        void FlattenTreeNodesHelper(ObservableCollection<IANodeDetails> nodes, List<IANodeDetails> flattenedNodes)
        {
            foreach (IANodeDetails node in nodes)
            {
                flattenedNodes.Add(node);
                if (node.children != null)
                {
                    FlattenTreeNodesHelper(node.children, flattenedNodes);
                }
            }
        }
    }
}
