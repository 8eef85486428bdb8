using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Starting and stopping of AnnotationControl's polling threads, and the database helpers
    /// they use. Each thread gets its own helper, so a thread never shares a connection with the
    /// user interface or another thread.
    /// </summary>
    public partial class AnnotationControl
    {
        #region Database helpers of the threads

        /// <summary>
        /// A new database helper with its own connection, built from the current connection
        /// settings.
        /// </summary>
        private AnnotationsDBHelper SetThreadsDBConnections()
        {
            string sIPAddress = "";
            string sPort = "";
            string sUsername = "";
            string sPassword = "";
            cPostGresDatabase.GetDBConnection(ref sIPAddress, ref sPort, ref sUsername, ref sPassword);

            return new AnnotationsDBHelper(true, sIPAddress, sPort, sUsername, sPassword);
        }

        /// <summary>
        /// The annotation sync thread's helper: like the other threads, a connection of its own.
        /// </summary>
        private AnnotationsDBHelper SetAnnotationSyncDBConnections()
        {
            return SetThreadsDBConnections();
        }

        /// <summary>
        /// Gives a thread's helper a new connection from the current settings (they may have
        /// changed since it was built). False when no connection could be made.
        /// </summary>
        private bool ChangeThreadsDBConnections(AnnotationsDBHelper threadDBHelper)
        {
            if (threadDBHelper == null)
            {
                return false;
            }

            string sIPAddress = "";
            string sPort = "";
            string sUsername = "";
            string sPassword = "";
            cPostGresDatabase.GetDBConnection(ref sIPAddress, ref sPort, ref sUsername, ref sPassword);

            try
            {
                threadDBHelper.ResetDB(sIPAddress, sPort, sUsername, sPassword);
            }
            catch (Exception)
            {
                return false;
            }
            return threadDBHelper.GetDB() != null;
        }

        #endregion

        #region Starting and stopping

        /// <summary>
        /// A cancellable worker running doWork with argument.
        /// </summary>
        private static BackgroundWorker StartWorker(DoWorkEventHandler doWork, object argument = null)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += doWork;
            worker.RunWorkerAsync(argument);
            return worker;
        }

        /// <summary>
        /// Asks the worker to stop. With bWait the user interface thread waits for it, at most
        /// m_iMaxTimeToCloseThreads milliseconds, still pumping the dispatcher so work the worker
        /// hands back to it can finish. Null is returned for the caller's field.
        /// </summary>
        private static BackgroundWorker StopWorker(BackgroundWorker worker, bool bWait)
        {
            if (worker != null)
            {
                worker.CancelAsync();

                if (bWait)
                {
                    Stopwatch stopwatch = Stopwatch.StartNew();
                    while (worker.IsBusy && stopwatch.ElapsedMilliseconds < m_iMaxTimeToCloseThreads)
                    {
                        Thread.Sleep(0);
                        Application.Current.DoEvents();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Starts the threads that follow the open project: its messages and its annotations.
        /// </summary>
        private void InitialiseThreads()
        {
            InitialiseCheckMessagesThread();
            InitialiseCheckAnnotationsThread();
        }

        /// <summary>
        /// Stops the threads that follow the open project (messages, annotations, annotation
        /// thumbnails) and the project and workspace list threads.
        /// </summary>
        public void CloseThreads(bool bWait)
        {
            CloseCheckMessagesThread(bWait);
            CloseCheckAnnotationsThread(bWait);
            CloseCheckProjectChangesThread(bWait);
            CloseCheckWorkspaceChangesThread(bWait);
            CloseGenerateProjectThumbnailsThread(bWait);
            CloseGenerateAnnotationsThumbnailsThread();
        }

        private void InitialiseHouseKeepingThread()
        {
            if (backgroundWorkerHouseKeeping == null)
            {
                backgroundWorkerHouseKeeping = StartWorker(backgroundWorkerHouseKeeping_DoWork);
            }
        }

        public void CloseHouseKeepingThread(bool bWait)
        {
            backgroundWorkerHouseKeeping = StopWorker(backgroundWorkerHouseKeeping, bWait);
        }

        private void InitialiseCheckMessagesThread()
        {
            if (backgroundWorkerCheckMessages == null)
            {
                backgroundWorkerCheckMessages = StartWorker(backgroundWorkerCheckMessages_DoWork);
            }
        }

        private void CloseCheckMessagesThread(bool bWait)
        {
            backgroundWorkerCheckMessages = StopWorker(backgroundWorkerCheckMessages, bWait);
        }

        private void InitialiseCheckAnnotationsThread()
        {
            if (backgroundWorkerCheckAnnotations == null)
            {
                backgroundWorkerCheckAnnotations = StartWorker(backgroundWorkerCheckAnnotationChanges_DoWork);
            }
        }

        private void CloseCheckAnnotationsThread(bool bWait)
        {
            backgroundWorkerCheckAnnotations = StopWorker(backgroundWorkerCheckAnnotations, bWait);
        }

        /// <summary>
        /// Generates the thumbnails of the workspace's projects: the argument list is (projects,
        /// workspace ID), as backgroundWorkerGenerateThumbnails_DoWork reads it.
        /// </summary>
        private void InitialiseGenerateProjectThumbnailsThread(List<ProjectThumbnails> projectThumbnails, int iWorkspaceID)
        {
            CloseGenerateProjectThumbnailsThread(false);
            backgroundWorkerGenerateThumbnails = StartWorker(backgroundWorkerGenerateThumbnails_DoWork,
                new List<object> { projectThumbnails, iWorkspaceID });
        }

        private void CloseGenerateProjectThumbnailsThread(bool bWait)
        {
            backgroundWorkerGenerateThumbnails = StopWorker(backgroundWorkerGenerateThumbnails, bWait);
        }

        /// <summary>
        /// Follows the shown page of the workspace's projects. The argument list is in the order
        /// backgroundWorkerCheckProjectChanges_DoWork reads it: projects, page number, items per
        /// page, total items, search text, workspace ID, sort by creation date, settings, unread
        /// messages per project.
        /// </summary>
        private void InitialiseCheckProjectChangesThread(int iWorkspaceID, IAProjects projects, int iPageNumber, int iNumItemsPerPage, int iTotalItems, bool bSortCreationdate, string sSearchProjectName, WorkspaceDetails.Settings settings, Dictionary<int, int> projectIDToUnreadMessages)
        {
            CloseCheckProjectChangesThread(false);
            backgroundWorkerCheckProjects = StartWorker(backgroundWorkerCheckProjectChanges_DoWork,
                new List<object> { projects, iPageNumber, iNumItemsPerPage, iTotalItems, sSearchProjectName, iWorkspaceID, bSortCreationdate, settings, projectIDToUnreadMessages });
        }

        public void CloseCheckProjectChangesThread(bool bWait)
        {
            backgroundWorkerCheckProjects = StopWorker(backgroundWorkerCheckProjects, bWait);
        }

        public void CloseCheckWorkspaceChangesThread(bool bWait)
        {
            backgroundWorkerCheckWorkspaces = StopWorker(backgroundWorkerCheckWorkspaces, bWait);
        }

        public void CloseAutoLoginHouseKeepingThread(bool bWait)
        {
            backgroundAutoLoginWorkerHouseKeeping = StopWorker(backgroundAutoLoginWorkerHouseKeeping, bWait);
        }

        #endregion
    }
}
