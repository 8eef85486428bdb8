using System;
using System.ComponentModel;

namespace IXVELIO.ComponentModel
{
    /// <summary>
    /// Runs work on BackgroundWorkers made by a factory, a fresh one for every run, so a run
    /// can be started again while an older one is still winding down after a cancel.
    /// </summary>
    public class BackgroundWorkerEx
    {
        private readonly object lockObj = new object();
        private readonly Func<BackgroundWorker> createWorker;
        private BackgroundWorker current;
        private bool hasPending;
        private object pendingArgument;

        public BackgroundWorkerEx(Func<BackgroundWorker> createWorker)
        {
            this.createWorker = createWorker;
        }

        public bool IsBusy
        {
            get { lock (lockObj) { return current != null && current.IsBusy; } }
        }

        /// <summary>Cancels the running work, if any, and starts a new run with the argument.</summary>
        public void StartAndRun(object argument)
        {
            lock (lockObj)
            {
                hasPending = false;
                if (current != null && current.IsBusy && current.WorkerSupportsCancellation)
                    current.CancelAsync();
                Run(argument);
            }
        }

        /// <summary>
        /// Starts a run with the argument once the running one has finished (at once when none
        /// runs). Only the latest waiting run is kept.
        /// </summary>
        public void StartAndRun_WaitPreviousWorkFinish(object argument)
        {
            lock (lockObj)
            {
                if (current != null && current.IsBusy)
                {
                    hasPending = true;
                    pendingArgument = argument;
                    return;
                }
                Run(argument);
            }
        }

        /// <summary>Cancels the running work and drops a waiting run.</summary>
        public void Quit()
        {
            lock (lockObj)
            {
                hasPending = false;
                pendingArgument = null;
                if (current != null && current.IsBusy && current.WorkerSupportsCancellation)
                    current.CancelAsync();
            }
        }

        private void Run(object argument)
        {
            var worker = createWorker();
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            current = worker;
            worker.RunWorkerAsync(argument);
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lock (lockObj)
            {
                if (sender != current || !hasPending)
                    return;
                hasPending = false;
                object argument = pendingArgument;
                pendingArgument = null;
                Run(argument);
            }
        }
    }
}
