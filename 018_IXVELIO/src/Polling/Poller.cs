using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVELIO.Polling
{
    /// <summary>
    /// Calls an asynchronous action again and again, waiting the interval between the end of
    /// one call and the start of the next, from Start until Stop (which the action may call on
    /// its own poller). An exception from the action does not stop the polling.
    /// </summary>
    public class Poller
    {
        private readonly Func<Poller, Task> action;
        private readonly object lockObj = new object();
        private CancellationTokenSource cts;

        public TimeSpan interval { get; set; }

        public bool isRunning
        {
            get { lock (lockObj) { return cts != null; } }
        }

        public Poller(Func<Poller, Task> action, TimeSpan interval)
        {
            this.action = action;
            this.interval = interval;
        }

        public void Start()
        {
            CancellationToken token;
            lock (lockObj)
            {
                if (cts != null)
                    return;
                cts = new CancellationTokenSource();
                token = cts.Token;
            }
            Task.Run(() => Loop(token));
        }

        public void Stop()
        {
            lock (lockObj)
            {
                cts?.Cancel();
                cts = null;
            }
        }

        private async Task Loop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    await action(this).ConfigureAwait(false);
                }
                catch (Exception)
                {
                }

                try
                {
                    await Task.Delay(interval, token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }
    }
}
