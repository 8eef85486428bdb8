/*
 * Connects this player instance as a client to a WCF duplex sync service hosted by another
 * instance, so that playback commands from that service drive the local AXPlayerController.
 * ToggleConnectTask runs ToggleConnect on a single-run task process. ToggleConnect either stops
 * the current client or, when the local host has no clients of its own, builds a TCP client
 * through CreateServiceClient and stores it in serviceClient with status CONNECTED. Each created
 * client gets its own ClientCallback, kept in clientCallbacks so that DestroyServiceClient can
 * release it before the channel is closed on a background worker. Channel events, Stop and the
 * service's Shutdown callback all clear serviceClient and return status to IDLE.
 */
using CommonControls.Code.MainPlayer.Applications.InstanceSync.Service;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.SyncServiceReference;
using IXVELIO.ProgramPattern.Tasks;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using System;
using System.Threading.Tasks;
using System.ServiceModel;
using System.Windows;

using System.ComponentModel;
using System.Threading;
using System.ServiceModel.Channels;

namespace CommonControls.Code.MainPlayer.Applications.InstanceSync
{
    /// <summary>
    /// Raises PropertyChanged with the property name whenever axPlayerController, status or
    /// connectingProcess changes to a different value.
    /// </summary>
    public class InstanceSyncClient : INotifyPropertyChanged
    {

        #region Properties

        AXPlayerController _axPlayerController;
        /// <summary>
        /// When this is null, the constructor returns early: no exit hook is attached and no
        /// automatic connection is made.
        /// </summary>
        AXPlayerController axPlayerController
        {
            get => _axPlayerController;
            set
            {
                if (Equals(_axPlayerController, value)) return;
                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }

        /// <summary>
        /// Written into every config in CreateServiceClient and passed to IsServiceOwner, so a
        /// client that reaches this instance's own service is rejected.
        /// </summary>
        string serviceInstanceUniqueID;
        /// <summary>
        /// The single active client, or null while idle; channel event handlers compare incoming
        /// clients against it by reference.
        /// </summary>
        SyncServiceClient serviceClient;
        // The callback of each client, so that destroying a client can release it.
        readonly System.Runtime.CompilerServices.ConditionalWeakTable<SyncServiceClient, ClientCallback> clientCallbacks = new System.Runtime.CompilerServices.ConditionalWeakTable<SyncServiceClient, ClientCallback>();
        /// <summary>
        /// Checked before each connection attempt; connecting is refused while this host has
        /// clients attached.
        /// </summary>
        InstanceSyncHost host;
        /// <summary>
        /// Clone of the config used for the last successful connection; Stop does not clear it.
        /// </summary>
        public SyncServiceBuilder.Config serviceClientConfig;

        Status _status;
        /// <summary>
        /// Only IDLE and CONNECTED are assigned within this class.
        /// </summary>
        public Status status
        {
            get => _status;
            set
            {
                if (_status == value) return;
                _status = value;
                OnPropertyChanged("status");
            }
        }

        ConnectingProcess _connectingProcess;
        /// <summary>
        /// Replaced on every ToggleConnectTask call, so it always refers to the most recent toggle.
        /// </summary>
        public ConnectingProcess connectingProcess
        {
            get => _connectingProcess;
            set
            {
                if (Equals(_connectingProcess, value)) return;
                _connectingProcess = value;
                OnPropertyChanged("connectingProcess");
            }
        }

        /// <summary>
        /// Applied as the binding's OpenTimeout, so client.Open gives up after 10 seconds and the
        /// attempt ends in the catch of CreateServiceClient.
        /// </summary>
        TimeSpan OPEN_TIMEOUT = TimeSpan.FromSeconds(10);
        #endregion

        #region Methods
        public InstanceSyncClient(string inServiceInstanceUniqueID, InstanceSyncHost inHost, AXPlayerController inAXPlayerController)
        {
            host = inHost;
            serviceInstanceUniqueID = inServiceInstanceUniqueID;
            axPlayerController = inAXPlayerController;

            if(axPlayerController == null) return;

            // Invoke runs the subscription synchronously on the UI thread, so it works even when
            // the constructor is called from a worker thread.
            Application.Current.Dispatcher.Invoke(()=>{
                Application.Current.Exit += Current_Exit;
            });

            var manager = InstanceManager.Instance;
            // When the startup arguments carry a connect port, a connection is started at once
            // with a config that sets only the TCP port; the returned task is not awaited.
            if(manager.args.instanceSyncConnectPortNo != null)
            {
                var config = new SyncServiceBuilder.Config();
                config.PortNo_TCP = manager.args.instanceSyncConnectPortNo.Value;
                ToggleConnectTask(config);
            }
        }

        /// <summary>
        /// Stop runs on a background worker so the exit handler returns immediately; Stop itself
        /// starts another worker for the network calls.
        /// </summary>
        void Current_Exit(object sender, ExitEventArgs e)
        {
            var bw = new BackgroundWorker();
            bw.DoWork += (bw_sender, bw_e)=>{
                Stop();
            };
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// The action maps ToggleConnect's outcome onto a ConnectingTaskResult: any result other
        /// than SUCCESS sets ERROR, and connectResult carries the specific reason.
        /// </summary>
        public Task<ConnectingTaskResult> ToggleConnectTask(SyncServiceBuilder.Config config)
        {
            Func<CancellationToken, ConnectingTaskResult> action = (CancellationToken cancelToken) => {
                
                var rs = TaskHelper.WrapperForTaskResult<ConnectingTaskResult>(
                rs =>
                {
                    var result = ToggleConnect(config);
                    rs.connectResult = result;
                    if(result != ConnectResult.SUCCESS)
                    {
                        rs.status = TaskResult.Status.ERROR;
                        return;
                    }
                    // Cancellation is checked only after a successful toggle, so by then the
                    // connection has already been opened or closed.
                    cancelToken.ThrowIfCancellationRequested();
                    rs.status = TaskResult.Status.SUCCESS;
                });
                return rs;
            };
            connectingProcess = new ConnectingProcess(action, ConnectingResultHandle);
            return connectingProcess.RunActionTaskAsync();
        }

        /// <summary>
        /// A disconnect also reports SUCCESS, so callers cannot tell the two directions apart from
        /// the result alone.
        /// </summary>
        ConnectResult ToggleConnect(SyncServiceBuilder.Config config)
        {
            if(status == Status.CONNECTED)
            {
                Stop();
                return ConnectResult.SUCCESS;
            }
            else
            {
                return Connect(config);
            }
        }

        ConnectResult Connect(SyncServiceBuilder.Config config)
        {
            // Returns FAIL_HAS_CONNECTED_CLIENTS without creating any client.
            if(host.HasClientConnected())
            {
                return ConnectResult.FAIL_HAS_CONNECTED_CLIENTS;
            }
            
            // The new client is built first. A failed attempt leaves the previous serviceClient
            // and status untouched; on success, Stop tears down any previous client before the new
            // one is stored.
            var resultObj = CreateServiceClient(config);

            if(resultObj.result == ConnectResult.SUCCESS)
            {
                Stop();
                serviceClient = resultObj.client;
                serviceClientConfig = config.Clone();
                status = Status.CONNECTED;
            }
            return resultObj.result;
        }

        /// <summary>
        /// Pairs the outcome with the client; the client is returned even on failure, after it has
        /// already been handed to DestroyServiceClient.
        /// </summary>
        public struct CreateServiceClientResult
        {
            public ConnectResult result {get;set;}
            public SyncServiceClient client {get;set;}
        }

        CreateServiceClientResult CreateServiceClient(SyncServiceBuilder.Config config)
        {
            var result = ConnectResult.FAIL;
            // A null config is replaced by defaults only in this local variable; the caller's
            // reference stays null.
            if(config == null)
            {
                config = new SyncServiceBuilder.Config();
            }
            // This modifies the caller's config object, so the clone stored in Connect includes
            // the instance ID.
            config.ServiceInstanceUniqueID = serviceInstanceUniqueID;
            
            var serviceEndpointAddress = SyncServiceBuilder.ServiceEndpointAddress(config);

            // The InstanceContext wraps the callback, so calls the duplex service makes back to
            // this client land on ClientCallback's methods.
            var callback = new ClientCallback(this, axPlayerController);
            var instanceForClient = new InstanceContext(callback);
            var channel = SyncServiceBuilder.GetTCPBinding();
            channel.OpenTimeout = OPEN_TIMEOUT;
            var serviceAddress = new EndpointAddress(serviceEndpointAddress);

            var client = new SyncServiceClient(instanceForClient, channel, serviceAddress);
            // ConditionalWeakTable keeps the entry only while the client object is reachable; each
            // key here is a fresh client, so Add cannot meet a duplicate.
            clientCallbacks.Add(client, callback);
            client.Endpoint.Address = new EndpointAddress(serviceEndpointAddress);

            try
            {
                client.Open();

                // If the service belongs to this instance, the throw jumps to the catch, so the
                // client is destroyed while the result stays FAIL_SELF_CONNECT.
                if(client.IsServiceOwner(serviceInstanceUniqueID)) 
                {
                    result = ConnectResult.FAIL_SELF_CONNECT;
                    throw new Exception();
                }


                // Removing each handler before adding it keeps at most one subscription per
                // handler on the channel.
                client.InnerDuplexChannel.Faulted -= InnerDuplexChannel_Faulted;
                client.InnerDuplexChannel.Faulted += InnerDuplexChannel_Faulted;

                client.InnerDuplexChannel.Opened -= InnerDuplexChannel_Opened;
                client.InnerDuplexChannel.Opened += InnerDuplexChannel_Opened;

                client.InnerDuplexChannel.Closed -= InnerDuplexChannel_Closed;
                client.InnerDuplexChannel.Closed += InnerDuplexChannel_Closed;

                // The handlers are attached before this Connect call, so channel events during and
                // after it are routed to ServiceClientStateHandle.
                client.Connect();

                // Any state other than Opened after Connect counts as failure and takes the catch
                // path.
                if(client.State != CommunicationState.Opened) throw new Exception();

                result = ConnectResult.SUCCESS;
            }
            catch(Exception e)
            {
                // Every failure path, including timeouts and unreachable endpoints, ends here; the
                // result stays FAIL unless FAIL_SELF_CONNECT was set.
                DestroyServiceClient(client);
            }

            return new CreateServiceClientResult(){result = result, client = client};
        }
        

        /// <summary>
        /// The callback is released synchronously, while Disconnect and Close run on a background
        /// worker so the calling thread is not blocked by network I/O.
        /// </summary>
        void DestroyServiceClient(SyncServiceClient client, bool serviceHasShutdown = false)
        {
            if(client == null) return;
            ReleaseCallback(client);
            var bw = new BackgroundWorker();
            bw.DoWork += (sender, e) => {
                var c = e.Argument as SyncServiceClient;
                if(c == null)  return;
                try
                {
                    // Disconnect is sent only when the service is still up and the channel is
                    // open; after a shutdown or fault, only Close is attempted.
                    if(serviceHasShutdown == false && c.State == CommunicationState.Opened)
                    {
                        c.Disconnect();
                    }

                    // The Closed event raised by Close still reaches InnerDuplexChannel_Closed
                    // before the handlers are removed; that handler clears serviceClient only if
                    // this client is still current.
                    c.Close();
                    
                    c.InnerDuplexChannel.Faulted -= InnerDuplexChannel_Faulted;
                    c.InnerDuplexChannel.Opened -= InnerDuplexChannel_Opened;
                    c.InnerDuplexChannel.Closed -= InnerDuplexChannel_Closed;
                }
                catch(Exception exc)
                {
                    
                }

            };
            // The client is passed as the worker argument, and the lambda reads it back from
            // e.Argument.
            bw.RunWorkerAsync(client);
        }

        /// <summary>
        /// The callback of a destroyed client stops following the offset setting.
        /// </summary>
        void ReleaseCallback(SyncServiceClient client)
        {
            ClientCallback callback;
            // A client with no entry in the table has nothing to release.
            if(clientCallbacks.TryGetValue(client, out callback))
            {
                callback.Release();
            }
        }

        /// <summary>
        /// Channel events carry the inner duplex channel as sender, so that channel is matched
        /// against the current client by reference. Otherwise the sender is cast directly, which
        /// yields null for a non-client sender and makes ServiceClientStateHandle return.
        /// </summary>
        SyncServiceClient ClientFromSender(object sender)
        {
            var current = serviceClient;
            if(current != null && ReferenceEquals(current.InnerDuplexChannel, sender)) return current;
            return sender as SyncServiceClient;
        }

        void InnerDuplexChannel_Closed(object sender, EventArgs e)
        {
            ServiceClientStateHandle(ClientFromSender(sender));
        }

        void InnerDuplexChannel_Opened(object sender, EventArgs e)
        {
            ServiceClientStateHandle(ClientFromSender(sender));
        }

        void InnerDuplexChannel_Faulted(object sender, EventArgs e)
        {
            ServiceClientStateHandle(ClientFromSender(sender));
        }

        /// <summary>
        /// A faulted client is destroyed with serviceHasShutdown true, so no Disconnect is sent
        /// over the broken channel. Any event from the current client, whatever its state, clears
        /// serviceClient and sets status to IDLE.
        /// </summary>
        void ServiceClientStateHandle(SyncServiceClient client)
        {
            
            if(client == null) return;
            if(client.State == CommunicationState.Faulted)
            {
                DestroyServiceClient(client, true);
            }
            if(ReferenceEquals(serviceClient, client))
            {
                serviceClient = null;
                status = Status.IDLE;
            }
        }

        /// <summary>
        /// Passing true skips the Disconnect call, because the service is already gone.
        /// </summary>
        public void StopWhenServiceHasShutdown()
        {
            Stop(true);
        }

        /// <summary>
        /// Safe to call with no client; serviceClient is cleared right away while the teardown
        /// started by DestroyServiceClient may still be running.
        /// </summary>
        public void Stop(bool serviceHasShutdown = false)
        {
            if(serviceClient == null)
            {
                this.status = Status.IDLE;
                return;
            }
            DestroyServiceClient(serviceClient, serviceHasShutdown);
            serviceClient = null;
            status = Status.IDLE;
        }

        /// <summary>
        /// Reached from ClientCallback.Shutdown when the service announces that it is going down.
        /// </summary>
        public void ServiceShutdown()
        {
            
            StopWhenServiceHasShutdown();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public enum ConnectResult
        {
            /// <summary>
            /// FAIL is the default value and covers every failure except the two specific ones.
            /// </summary>
            FAIL, FAIL_SELF_CONNECT, FAIL_HAS_CONNECTED_CLIENTS, SUCCESS
        }

        public enum Status
        {
            IDLE, CONNECTED, ERROR
        }

        /// <summary>
        /// Carries the specific ConnectResult alongside the base task status.
        /// </summary>
        public class ConnectingTaskResult : TaskResult
        {
            ConnectResult _connectResult;
            public ConnectResult connectResult
            {
                get => _connectResult;
                set
                {
                    if (_connectResult == value) return;
                    _connectResult = value;
                    OnPropertyChanged("connectResult");
                }
            }
        }

        /// <summary>
        /// Fixes the result type to ConnectingTaskResult and passes the action and result callback
        /// to the base class.
        /// </summary>
        public class ConnectingProcess : TaskProcessWithSingleRun<ConnectingTaskResult>
        {
            public ConnectingProcess(Func<CancellationToken, ConnectingTaskResult> inAction, Action<ConnectingTaskResult> inResultCallback) : base(inAction, inResultCallback)
            {

            }
        }

        void ConnectingResultHandle(ConnectingTaskResult rs)
        {
        }
        #endregion

        /// <summary>
        /// With UseSynchronizationContext false, WCF invokes these callback methods on its own
        /// threads rather than marshalling them to the UI thread.
        /// </summary>
        [CallbackBehavior(UseSynchronizationContext = false)]
        public class ClientCallback : ISyncServiceCallback
        {
            
            AXPlayerController axPlayerController;
            InstanceSyncClient client;

            /// <summary>
            /// Frame number from the last SyncPosition, without the offset, so a later offset
            /// change can be reapplied to the same base frame.
            /// </summary>
            long previousSyncPos = 0;

            /// <summary>
            /// Bound to the positionFrameOffset setting; it turns each change of that setting into
            /// a PropertyChanged event for this callback.
            /// </summary>
            MonitorDependencyObject monitorDependencyObject { get; set; }
            public ClientCallback(InstanceSyncClient inClient ,AXPlayerController inAxPlayerController)
            {
                client = inClient;
                axPlayerController = inAxPlayerController;

                // The dependency object and its binding are created on the UI thread through
                // Invoke, because a DependencyObject belongs to the thread that creates it.
                Application.Current.Dispatcher.Invoke(()=>{
                    monitorDependencyObject = new MonitorDependencyObject();
                    var appSettingsMgr = AppSettingsManager.Instance;
                    var binding = new System.Windows.Data.Binding();
                    binding.Source = appSettingsMgr;
                    binding.Path = new System.Windows.PropertyPath("data.instanceSync.syncFrom.positionFrameOffset");
                    System.Windows.Data.BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.positionFrameOffsetProperty, binding);
                });

                monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
                monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;
            }

            /// <summary>
            /// Unsubscribes immediately so no further seeks happen. ClearBinding is queued to the
            /// UI thread, which owns the object, and is skipped when Application.Current is null.
            /// </summary>
            internal void Release()
            {
                var obj = monitorDependencyObject;
                if(obj == null) return;
                obj.PropertyChanged -= monitorDependencyObject_PropertyChanged;
                Application.Current?.Dispatcher.BeginInvoke(new Action(()=>{
                    System.Windows.Data.BindingOperations.ClearBinding(obj, MonitorDependencyObject.positionFrameOffsetProperty);
                }));
            }

            /// <summary>
            /// Reseeks only while the video is loaded and paused. For example, with previousSyncPos
            /// 120 and the offset changed to 5, the player goes to frame 125.
            /// </summary>
            void monitorDependencyObject_PropertyChanged(object sender , System.ComponentModel.PropertyChangedEventArgs e)
            {
                if(e.PropertyName == "positionFrameOffset" && axPlayerController.isLoadedAndPause)
                {
                    var appSettings = AppSettingsManager.Instance.data;
                    var actualSyncedPos = previousSyncPos + appSettings.instanceSync.syncFrom.positionFrameOffset;
                    axPlayerController.GoToPosition(actualSyncedPos);
                }
            }

            /// <summary>
            /// Converts the time to a frame with the player's frame rate and stores it as
            /// previousSyncPos. For example, frame 60 with an offset of -3 stores 60 and seeks to
            /// 57.
            /// </summary>
            void SyncPosition(double positionInSec)
            {
                // Does nothing for a stopped player, even when a video is loaded.
                if(axPlayerController.isLoadedAndNotStopped == false) return;
                
                var frameNo = VideoMaths.GetFrameNoFromTimeInSeconds(positionInSec, axPlayerController.FrameRate);
                // The player is paused before the seek; the offset handler only reseeks while
                // isLoadedAndPause holds.
                axPlayerController.Pause();

                previousSyncPos = frameNo;

                var appSettings = AppSettingsManager.Instance.data;
                var actualSyncedPos = frameNo + appSettings.instanceSync.syncFrom.positionFrameOffset;
                axPlayerController.GoToPosition(actualSyncedPos);
            }

            /// <summary>
            /// positionInSec is not used; the player only pauses wherever it is.
            /// </summary>
            public void Pause(double positionInSec)
            {
                if(axPlayerController.isLoaded == false) return;
                axPlayerController.Pause();
            }

            public void GoToPosition(double positionInSec)
            {
                if(axPlayerController.isLoaded == false) return;
                SyncPosition(positionInSec);
            }

            /// <summary>
            /// positionInSec is not used; speed and slow mode are passed straight to Play.
            /// </summary>
            public void Play(double positionInSec, int inSpeed, int inSlowMode)
            {
                if(axPlayerController.isLoaded == false) return;
                axPlayerController.Play(inSpeed, inSlowMode, stopFireInstanceSync: false);
            }

            public void Stop()
            {
                if(axPlayerController.isLoaded == false) return;
                axPlayerController.Stop();
            }
            
            public void Rewind(int? inSpeed)
            {
                if(axPlayerController.isLoaded == false) return;
                axPlayerController.Rewind(inSpeed);
            }

            public void Forward(int? inSpeed)
            {
                if(axPlayerController.isLoaded == false) return;
                axPlayerController.Forward(inSpeed);
            }

            public void JogFrames(int frames)
            {
                if(axPlayerController.isLoaded == false) return;
            }

            /// <summary>
            /// Sets the player's speed directly rather than through a Play call.
            /// </summary>
            public void SyncSpeed(int inSpeed)
            {
                if(axPlayerController.isLoaded == false) return;
                axPlayerController.speed = inSpeed;
            }

            public void SyncSlowMode(int inSlowMode)
            {
                if(axPlayerController.isLoaded == false) return;
                axPlayerController.slowMode = inSlowMode;
            }

            /// <summary>
            /// Unlike the other commands, this one has no isLoaded check. C# allows casting any int
            /// to PlaylistMode, so the try only guards the playlistMode setter.
            /// </summary>
            public void SyncPlaylistMode(int mode)
            {
                try
                {
                    axPlayerController.playlistMode = (AXPlayerWrapper.PlaylistMode)mode;
                }
                catch(Exception e)
                {

                }
            }

            /// <summary>
            /// Routes the service's shutdown notice to the owning client, which stops without
            /// sending Disconnect.
            /// </summary>
            public void Shutdown()
            {
                client.ServiceShutdown();
            }

            public void SendMessageForCheckingCircularReference(string msg)
            {
                
            }

            /// <summary>
            /// Bridges a dependency property to INotifyPropertyChanged. Binding updates go through
            /// SetValue rather than the CLR setter, so OnPositionFrameOffsetChanged is what raises
            /// the event when the setting changes.
            /// </summary>
            public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
            {
                public event PropertyChangedEventHandler PropertyChanged;
                public virtual void OnPropertyChanged(string propertyName)
                {
                    PropertyChanged?.Invoke(this ,new PropertyChangedEventArgs(propertyName));
                }

                public static readonly DependencyProperty positionFrameOffsetProperty = DependencyProperty.Register("positionFrameOffset", typeof(long), typeof(MonitorDependencyObject), 
                      new FrameworkPropertyMetadata(OnPositionFrameOffsetChanged));
                private static void OnPositionFrameOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    var obj = d as MonitorDependencyObject;
                    if(obj == null)  return;
                    obj.OnPropertyChanged("positionFrameOffset");
                }
                public long positionFrameOffset
                {
                    get
                    {
                        return (long)GetValue(positionFrameOffsetProperty);
                    }
                    set
                    {
                        // Equal values are ignored, so assigning the current offset raises no
                        // event.
                        if(positionFrameOffset == value) return;
                        SetValue(positionFrameOffsetProperty, value);
                        OnPropertyChanged("positionFrameOffset");
                    }
                }
            }
        }
    }
}
