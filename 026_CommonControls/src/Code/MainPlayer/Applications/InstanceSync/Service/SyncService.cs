/*
 * Implements the sync contract as one shared WCF service instance that keeps a list of client
 * callback channels and broadcasts player commands to them. Clients join with Connect and leave
 * with Disconnect, each identified by the callback channel of the calling operation. Each
 * broadcast method goes through DoAction, which copies the list under syncObj and calls every
 * client's callback on its own background worker; a client whose callback throws is removed.
 */
using CommonControls.Code.MainPlayer.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;

namespace CommonControls.Code.MainPlayer.Applications.InstanceSync.Service
{
    /// <summary>
    /// Clients are matched by the reference of this callback channel.
    /// </summary>
    public class ClientData
    {
        private ISyncCallback _callback;
        public ISyncCallback Callback
        {
            get
            {
                return _callback;
            }
            set
            {
                _callback = value;
            }
        }
    }


    /// <summary>
    /// Multiple concurrency lets calls run in parallel, so list changes take the syncObj lock; with
    /// no synchronization context, calls are not marshalled to the UI thread.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class SyncService : ISyncService, INotifyPropertyChanged
    {
        private readonly string serviceInstanceID;

        private readonly List<ClientData> clients = new List<ClientData>();
        private readonly object syncObj = new object();


        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }



        /// <summary>
        /// Reads Count without the lock, so the value may be stale during concurrent changes.
        /// </summary>
        public int noOfClients => clients.Count;

        /// <summary>
        /// Valid only inside a service operation, where OperationContext.Current is set.
        /// </summary>
        private ISyncCallback CurrentClientCallback
        {
            get
            {
                return OperationContext.Current.GetCallbackChannel<ISyncCallback>();
            }
        }

        public SyncService(string inServiceInstanceID)
        {
            this.serviceInstanceID = inServiceInstanceID;
        }




        public void Connect()
        {
            ISyncCallback clientCallback = CurrentClientCallback;
            lock (syncObj)
            {
                // The check and the add run under the same lock.
                var isServiceAlreadyExist = clients.Any(c => c.Callback == clientCallback);

                // A repeated Connect from the same channel adds nothing and raises no
                // notification.
                if (isServiceAlreadyExist == false)
                {
                    clients.Add
                    (
                        new ClientData {
                            Callback = clientCallback
                        }
                    );

                    OnPropertyChanged(nameof(noOfClients));
                }
            }
        }

        public void Disconnect()
        {
            ISyncCallback clientCallback = CurrentClientCallback;
            lock (syncObj)
            {
                // Removes every entry with this channel and notifies even when none matched.
                clients.RemoveAll(c => c.Callback == clientCallback);
                OnPropertyChanged(nameof(noOfClients));
            }
        }


        /// <summary>
        /// Null, empty or whitespace IDs give false; otherwise both sides are trimmed and compared
        /// without regard to case, so " ABC " matches "abc".
        /// </summary>
        public bool IsServiceOwner(string inServiceInstanceID)
        {
            if (inServiceInstanceID == null) return false;

            inServiceInstanceID = inServiceInstanceID.Trim();
            if (inServiceInstanceID.Length <= 0) return false;

            return string.Equals(this.serviceInstanceID.Trim(), inServiceInstanceID, StringComparison.OrdinalIgnoreCase);
        }




        private void DoAction(Action<ClientData> action)
        {
            // A copy of the list is taken under the lock; workers may remove entries from the list meanwhile.
            List<ClientData> snapshot;
            lock (syncObj)
            {
                snapshot = clients.ToList();
            }
            // Each client call runs on its own worker, so DoAction returns before the callbacks
            // complete and the order of successive commands per client is not fixed.
            snapshot
                .AsParallel()
                .ForAll(
                    (c) =>
                    {
                        var dWorker = new BackgroundWorker();
                        dWorker.DoWork += (sender, e) =>
                        {
                            try
                            {
                                action(c);
                            }
                            catch (Exception)
                            {
                                // This removal raises no noOfClients notification.
                                lock (syncObj)
                                {
                                    clients.Remove(c);
                                }
                            }
                        };

                        dWorker.RunWorkerAsync();
                    }
                );
        }

        public void Pause(double positionInSec)
        {
            DoAction((c) => c.Callback.Pause(positionInSec));
        }

        public void Play(double positionInSec, int inSpeed = 1, int inSlowMode = 1)
        {
            DoAction((c) => c.Callback.Play(positionInSec, inSpeed, inSlowMode));
        }

        public void Stop()
        {
            DoAction((c) => c.Callback.Stop());
        }

        public void Rewind(int? inSpeed)
        {
            DoAction((c) => c.Callback.Rewind(inSpeed));
        }

        public void Forward(int? inSpeed)
        {
            DoAction((c) => c.Callback.Forward(inSpeed));
        }

        public void GoToPosition(double positionInSec)
        {
            DoAction((c) => c.Callback.GoToPosition(positionInSec));
        }

        public void JogFrames(int frames)
        {
            DoAction((c) => c.Callback.JogFrames(frames));
        }

        public void SyncSpeed(int inSpeed)
        {
            DoAction((c) => c.Callback.SyncSpeed(inSpeed));
        }

        public void SyncSlowMode(int inSlowMode)
        {
            DoAction((c) => c.Callback.SyncSlowMode(inSlowMode));
        }

        public void SyncPlaylistMode(AXPlayerWrapper.PlaylistMode mode)
        {
            // The enum is sent as its integer value across the contract.
            DoAction((c) => c.Callback.SyncPlaylistMode((int)mode));
        }

        public void Shutdown()
        {
            DoAction((c) => c.Callback.Shutdown());
        }

        public void SendMessageForCheckingCircularReference(string msg)
        {
            DoAction((c) => c.Callback.SendMessageForCheckingCircularReference(msg));
        }

        public bool HasClients()
        {
            return clients.Count > 0;
        }

        /// <summary>
        /// The Shutdown calls use a copy taken before Clear, so they still reach the clients after
        /// the list is emptied.
        /// </summary>
        public void DisconnectAllClients()
        {
            DoAction((c) => c.Callback.Shutdown());
            lock(syncObj)
            {
                clients.Clear();
                OnPropertyChanged(nameof(noOfClients));
            }
        }
    }
}
