/*
 * Limits how often an action runs. The first call in a quiet period arms a one-shot timer for the
 * minimum interval, later calls only replace the pending action, and when the timer fires the most
 * recent action runs once on a timer thread. One lock guards the pending action and both flags.
 * Stop runs any pending action at once, and until Start is called every later call then runs its
 * action directly; Dispose does the same and then releases the timer.
 */
using System;
using System.Threading;

namespace IXVELIO.ProgramPattern.Throttler
{
    public class Throttler : IDisposable
    {
        private readonly TimeSpan _minInterval;
        private readonly Timer _timer;

        private readonly object _lockObject = new object();
        private Action _latestAction;
        private bool _hasPendingData;
        private bool _isStopped;

        public Throttler(TimeSpan minInterval)
        {
            _minInterval = minInterval;
            // The timer is created disarmed, and since its period is infinite it never repeats;
            // only OnEventFired arms it.
            _timer = new Timer(Flush, null, Timeout.Infinite, Timeout.Infinite);
        }

        public void OnEventFired(Action action)
        {
            if (action == null)
            {
                return;
            }

            lock (_lockObject)
            {
                // While stopped, the action runs on the caller's thread with the lock still held.
                if (_isStopped)
                {
                    // Don't throttle
                    action();
                    return;
                }

                // Example with a 100 ms interval: calls at 0, 30 and 60 ms arm the timer once, at
                // 0; at 100 ms only the action from 60 ms runs, and a call at 120 ms opens a new
                // window.
                _latestAction = action;

                // You can do without the _hasPendingData flag because Change() simply won't update the timer
                // if the timer is already running.    
                // But this flag saves us from (very cheap) calls on the timer object
                if (_hasPendingData == false)
                {
                    _hasPendingData = true;
                    _timer.Change(_minInterval, Timeout.InfiniteTimeSpan);
                }
            }
        }

        public void Stop()
        {
            FlushSync(); // Flush the last action

            lock (_lockObject)
            {
                _isStopped = true;
            }
        }

        public void Start()
        {
            lock (_lockObject)
            {
                _isStopped = false;
            }
        }

        private void Flush(object state)
        {
            ExecuteFlush(false);
        }

        public void FlushSync()
        {
            ExecuteFlush(true);
        }

        private void ExecuteFlush(bool stopTimer)
        {
            Action actionToExecute = null;

            bool hasPendingDataLocal = false;

            lock (_lockObject)
            {
                if (stopTimer)
                {
                    // Disarming first keeps FlushSync from leaving a timer set to fire later; a
                    // timer callback already waiting on the lock finds _hasPendingData false and
                    // runs nothing.
                    _timer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                if (_hasPendingData)
                {
                    actionToExecute = _latestAction;
                    _latestAction = null;
                    _hasPendingData = false;
                    hasPendingDataLocal = true;
                }
            }

            // The action runs outside the lock, so other threads can keep queueing actions while
            // it executes.
            if ((hasPendingDataLocal) && (actionToExecute != null))
            {
                actionToExecute();
            }
        }

        public void Dispose()
        {
            // Stop runs any pending action and disarms the timer before the timer is released.
            Stop();

            if (_timer != null)
            {
                _timer.Dispose();
            }
        }
    }
}
