using System;
using System.Threading;
using System.Threading.Tasks;
using IXVELIO.Object;

namespace IXVELIO.ProgramPattern.Tasks
{
    /// <summary>
    /// Runs one asynchronous job at a time under its own cancellation token. Each run gets a
    /// new token; Cancel cancels the current one. A run checks IsCallingCancelToken before it
    /// publishes, so only the latest, uncancelled run stores lastResult. isRunning is true while
    /// the latest run is in progress.
    /// </summary>
    public class TaskProcess<T_TaskResult> : ObjectWithNotifyChanges where T_TaskResult : TaskResult
    {
        private readonly object lockObj = new object();
        private CancellationTokenSource cancelTokenSource;

        bool _isRunning;
        public bool isRunning
        {
            get { return _isRunning; }
            private set
            {
                if (_isRunning == value) return;
                _isRunning = value;
                OnPropertyChanged("isRunning");
            }
        }

        T_TaskResult _lastResult;
        public T_TaskResult lastResult
        {
            get { return _lastResult; }
            set
            {
                if (object.Equals(_lastResult, value)) return;
                _lastResult = value;
                OnPropertyChanged("lastResult");
            }
        }

        /// <summary>
        /// True when the token is the current run's and it has not been cancelled.
        /// </summary>
        public bool IsCallingCancelToken(CancellationToken cancelToken)
        {
            lock (lockObj)
            {
                return cancelTokenSource != null && cancelTokenSource.Token == cancelToken && !cancelToken.IsCancellationRequested;
            }
        }

        public void Cancel()
        {
            lock (lockObj)
            {
                cancelTokenSource?.Cancel();
            }
        }

        /// <summary>
        /// Starts a run with a new token: the function gets this process and the token, and
        /// its result is returned. isRunning falls back to false when the latest run ends.
        /// </summary>
        public async Task<T_TaskResult> WrapperForAsyncTask(Func<TaskProcess<T_TaskResult>, CancellationToken, Task<T_TaskResult>> func)
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            lock (lockObj)
            {
                cancelTokenSource = cts;
            }
            isRunning = true;

            try
            {
                return await func(this, cts.Token).ConfigureAwait(false);
            }
            finally
            {
                bool bLatest;
                lock (lockObj)
                {
                    bLatest = cancelTokenSource == cts;
                }
                if (bLatest)
                    isRunning = false;
            }
        }
    }
}
