using System;
using System.Threading;
using SystemPlus = IXVELIO;

namespace IXVELIO.ProgramPattern.Threads {
    /// <summary>
    /// Runs processFunc on a new dedicated thread with a fresh token. Exceptions from processFunc
    /// are swallowed.
    /// </summary>
    public class ThreadProcess {
        public CancellationTokenSource cancellationTokenSource { get; set; }
        public Action<CancellationToken> processFunc;
        private bool IsRunning {
            get {
                return cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested == false;
            }
        }


        public ThreadProcess(Action<CancellationToken> inProcessFunc) {
            this.processFunc = inProcessFunc;
        }

        public void StartOrResume() {
            // The process counts as running until it is cancelled, even after processFunc has
            // returned, so StartOrResume does nothing until Cancel is called.
            if (IsRunning) {
                return; //skip, because there is already a running task.
            }

            Cancel();

            this.cancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = this.cancellationTokenSource.Token;
            new Thread(new ThreadStart(() => {

                try {
                    // The token is taken before the thread starts, so a later Cancel or restart
                    // does not change which token this call receives.
                    this.processFunc(token);

                }
                catch (Exception) { }
            })).Start();
        }

        public void Cancel() {
            if (IsRunning) {
                cancellationTokenSource.Cancel();
            }
            // Cleared even when not running, so the next start always gets a new source.
            cancellationTokenSource = null;
        }

        public void Stop() {
            Cancel();
        }
    }
}
