/*
 * Hosts a WCF sync service over net.tcp and forwards player controller changes to the connected
 * clients. The constructor picks the TCP port (saved setting, replaced by a command-line value
 * when one is given), hooks application exit, creates the toggle process and calls Start. Start
 * first calls Stop, then waits on hostClosed so the previous host has released the port, and then
 * opens a ServiceHost around a single SyncService instance and subscribes to the controller's
 * PropertyChanged. Stop unsubscribes, tells clients to shut down, closes the host on a background
 * worker and resets host, service and status; a faulted host goes through Stop and ends in ERROR.
 */
using IXVELIO.ProgramPattern.Tasks;
using IXVELIO.Object;
using System;
using System.ComponentModel;
using CommonControls.Code.MainPlayer.Applications.InstanceSync.Service;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Windows;
using System.Threading;
using System.Data.SqlTypes;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using IXVELIO.ProgramPattern;

namespace CommonControls.Code.MainPlayer.Applications.InstanceSync
{
	/// <summary>
	/// Sort of Server.
	/// </summary>
	public class InstanceSyncHost : INotifyPropertyChanged
	{

		private AXPlayerController _axPlayerController;
		private AXPlayerController axPlayerController
		{
			get
			{
				return this._axPlayerController;
			}
			set
			{
				if (object.Equals(this._axPlayerController, value)) return;
				this._axPlayerController = value;
				OnPropertyChanged(nameof(axPlayerController));
			}
		}


		private ServiceHost host;
		/// <summary>
		/// Starts signalled so the first Start does not block; Stop resets it before the background
		/// close, and the worker sets it again in a finally block even when Close throws.
		/// </summary>
		private readonly ManualResetEventSlim hostClosed = new ManualResetEventSlim(true);
		private SyncService _service;
		private string serviceInstanceUniqueID;
		private SyncServiceBuilder.Config _config;

		/// <summary>
		/// Set right after the service is created.
		/// Set to null when the host is stopped.
		/// </summary>
		public SyncService service
		{
			get
			{
				return this._service;
			}
			set
			{
				if (object.Equals(this._service, value)) return;
				this._service = value;
				OnPropertyChanged(nameof(service));
			}
		}


		public SyncServiceBuilder.Config config
		{
			get
			{
				return this._config;
			}
			set
			{
				if (object.Equals(this._config, value)) return;
				this._config = value;
				OnPropertyChanged(nameof(config));
			}
		}






		/// <summary>
		/// IDLE after Stop, RUNNING after a successful open, ERROR after a failed open or a host
		/// fault; ERROR is always assigned after Stop, which would otherwise leave IDLE.
		/// </summary>
		public enum Status
		{
			IDLE,
			RUNNING,
			ERROR
		}
		private Status _status;
		public Status status
		{
			get
			{
				return this._status;
			}
			set
			{
				if (this._status == value) return;
				this._status = value;
				OnPropertyChanged(nameof(status));
			}
		}

		public class ToggleStartTaskResult : TaskResult
		{
		}

		public class ToggleStartProcess : TaskProcessWithSingleRun<ToggleStartTaskResult>
		{
			public ToggleStartProcess(Func<CancellationToken, ToggleStartTaskResult> inAction, Action<ToggleStartTaskResult> inResultCallback) : base(inAction: inAction, inResultCallback: inResultCallback)
			{
			}
		}

		private ToggleStartProcess _toggleStartingProcess;
		public ToggleStartProcess toggleStartingProcess
		{
			get
			{
				return this._toggleStartingProcess;
			}
			set
			{
				if (object.Equals(this._toggleStartingProcess, value)) return;
				this._toggleStartingProcess = value;
				OnPropertyChanged(nameof(toggleStartingProcess));
			}
		}




        public InstanceSyncHost(string inServiceInstanceUniqueID, AXPlayerController inAXPlayerController)
        {
			this.serviceInstanceUniqueID = inServiceInstanceUniqueID;

			axPlayerController = inAXPlayerController;

			// Without a controller the constructor returns before config, toggle process and
			// Start, so service stays null, HasClientConnected returns false and DoAction does
			// nothing.
			if (this.axPlayerController == null) return;

			// The Exit subscription runs on the UI dispatcher thread; on exit Stop shuts the host
			// down.
			Application.Current.Dispatcher.Invoke(() => { Application.Current.Exit += Current_Exit; });

			config = new SyncServiceBuilder.Config();

			var appSettings = AppSettingsManager.Instance.data;
			config.PortNo_TCP = appSettings.instanceSync.hostPortNo;

			// Example: a saved port of 7998 and a command-line value of 8100 give 8100; without
			// the command-line value 7998 is used.
			var im = Singleton<InstanceManager>.Instance;
			if (im.args.instanceSyncHostPortNo.HasValue)
            {
				config.PortNo_TCP = im.args.instanceSyncHostPortNo.Value;
			}

			config.ServiceInstanceUniqueID = this.serviceInstanceUniqueID;

			// The handler is attached only after the port has been chosen, so the command-line
			// override is not written back to the settings.
			config.PropertyChanged -= Config_PropertyChanged;
			config.PropertyChanged += Config_PropertyChanged;

			this.toggleStartingProcess = new ToggleStartProcess(ToggleStartTask, ToggleStartResultHandle);

			Start();
        }

		/// <summary>
		/// Only a change of PortNo_TCP is saved to the app settings; it does not restart the host,
		/// so the new port takes effect on the next Start.
		/// </summary>
		private void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
			if (e.PropertyName != nameof(config.PortNo_TCP)) return;

			var appSettings = AppSettingsManager.Instance.data;
			appSettings.instanceSync.hostPortNo = config.PortNo_TCP;
			appSettings.Save();
		}

		private void Current_Exit(object sender, ExitEventArgs e)
		{
			Stop();
		}


        public bool HasClientConnected()
        {
			if (service == null) return false;

			return service.HasClients();
		}

		/// <summary>
		/// Runs the action synchronously on the caller's thread; it is a no-op while the host is
		/// stopped.
		/// </summary>
		public void DoAction(Action<SyncService> action)
        {
			if (service == null) return;

			action(service);
        }


        private void Start()
        {
			// Shuts down any running host and drops the controller subscription before a new host
			// is built.
			Stop();

			// Wait until a previous host has released the port before opening a new one.
			hostClosed.Wait();

			var baseAddresses = SyncServiceBuilder.ServiceBaseAddresses(config: config);

			service = new SyncService(inServiceInstanceID: config.ServiceInstanceUniqueID);
			// Passing an object instance to ServiceHost requires the service to use
			// InstanceContextMode.Single, which SyncService declares.
			host = new ServiceHost(service, baseAddresses);

			var behaviors = host.Description.Behaviors;
			// Throttling is added only when no behaviour of that type is already present, limiting
			// it to 100 concurrent calls and sessions.
			var existingBehavior = behaviors.Find<ServiceThrottlingBehavior>();
			if (existingBehavior == null)
			{
				existingBehavior = new ServiceThrottlingBehavior();
				existingBehavior.MaxConcurrentCalls = 100;
				existingBehavior.MaxConcurrentSessions = 100;
				host.Description.Behaviors.Add(existingBehavior);
			}

			ServiceMetadataBehavior smb = new ServiceMetadataBehavior();
			host.Description.Behaviors.Add(smb);

			var tcpBinding = SyncServiceBuilder.GetTCPBinding();
			host.AddServiceEndpoint(typeof(ISyncService), tcpBinding, "tcp");

			try
            {
				host.Open();

				host.Faulted -= Host_Faulted;
				host.Faulted += Host_Faulted;


				// Any state other than Opened is routed to the catch block as a failure.
				if (host.State != CommunicationState.Opened)
					throw new Exception();

				status = Status.RUNNING;
			}
            catch(Exception)
            {
				Stop();

				status = Status.ERROR;

			}
			finally
            {
				
				// This also runs after a failed open, which re-subscribes the controller; the
				// handler then returns early because service is null.
				if (axPlayerController != null)
                {
					this.axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
					this.axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
                }

				

			}
		}

        private BackgroundWorker _posChangeBw;
        private BackgroundWorker posChangeBw
        {
            get
            {
				return this._posChangeBw;
            }
            set
            {
                if (object.Equals(this._posChangeBw, value)) return;
                this._posChangeBw = value;
				OnPropertyChanged(nameof(posChangeBw));
            }
        }

		/// <summary>
		/// Position changes are forwarded only while the player is loaded and paused; other
		/// position changes are ignored. While the track bar is held down, each change cancels the
		/// previous worker and starts a new one that sends the position after 20 ms, so a value is
		/// sent only if no newer one arrives in that time. Playlist mode changes are forwarded in
		/// any state.
		/// </summary>
		private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (axPlayerController == null) return;

			var positionInfo = axPlayerController.positionInfo;
			if (positionInfo == null) return;


			if (service == null) return;

			if (e.PropertyName == nameof(axPlayerController.positionForTrackInSec))
			{
				if (axPlayerController.isLoadedAndPause)
				{
					if(axPlayerController.trackBarMouseIsDown)
                    {
						if(this.posChangeBw != null)
							this.posChangeBw.CancelAsync();

						this.posChangeBw = new BackgroundWorker() { WorkerSupportsCancellation = true };
						this.posChangeBw.DoWork += (bw_sender, bw_e) =>
						{
							var bw = bw_sender as BackgroundWorker;
							if (bw == null) return;  // extra safely check

							var dtStart = DateTime.Now;

							// A busy wait of 20 ms that checks for cancellation on each pass.
							while(DateTime.Now.Subtract(dtStart).TotalMilliseconds < 20)
                            {
								if (bw.CancellationPending)
								{
									bw_e.Cancel = true;
									return;
								}

							}

							// The position arrives boxed as the worker argument, captured when the
							// worker was started.
							var position = (double)bw_e.Argument;

							service.GoToPosition(position);

						};

						this.posChangeBw.RunWorkerAsync(axPlayerController.positionForTrackInSec);
					}
                    else
                    {
						service.GoToPosition(axPlayerController.positionForTrackInSec);
					}

					return;
				}
			}
			else if (e.PropertyName == nameof(axPlayerController.playlistMode))
			{
				service.SyncPlaylistMode(axPlayerController.playlistMode);
			}
		}

		private void Host_Faulted(object sender, EventArgs e)
		{
			Stop();

			status = Status.ERROR;
		}

		/// <summary>
		/// Safe to call repeatedly: after the first call host is null and only the fields are
		/// reset.
		/// </summary>
		private void Stop()
        {
			if (axPlayerController != null)
				this.axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;

			if (host == null)
            {
				service = null;
				status = Status.IDLE;
				return;
			}

			try
			{
				// Clients receive Shutdown only while the host is open; the broadcast is
				// asynchronous and is not awaited before the close.
				if (host.State == CommunicationState.Opened)
				{
					service.Shutdown();
				}

				// Closing happens on a worker so the caller does not block; Start waits on
				// hostClosed instead.
				var worker = new BackgroundWorker();
				worker.DoWork += (sender, e) =>
				{
					try
					{
						var serviceHost = e.Argument as ServiceHost;
						if (serviceHost != null && serviceHost.State == CommunicationState.Opened)
						{
							serviceHost.Close();
						}
					}
					finally
					{
						hostClosed.Set();
					}
				};

				// Reset comes before RunWorkerAsync so the worker's Set cannot happen first and be
				// lost.
				hostClosed.Reset();
				worker.RunWorkerAsync(host);

				host.Faulted -= Host_Faulted;
			}
            catch(Exception)
            {

            }

			// The field is cleared at once while the worker may still be closing the host through
			// its own argument reference.
			host = null;
			service = null;
			status = Status.IDLE;
		}



		/// <summary>
		/// Stops when RUNNING and starts from either IDLE or ERROR. Cancellation is checked only
		/// after the toggle has finished, so it cannot interrupt it.
		/// </summary>
		private ToggleStartTaskResult ToggleStartTask(CancellationToken cancelToken)
		{
			return TaskHelper.WrapperForTaskResult<ToggleStartTaskResult>(
				action: (rs) =>
				{
					if (status == Status.RUNNING)
					{
						Stop();
					}
                    else
                    {
						Start();
					}

					cancelToken.ThrowIfCancellationRequested();

					rs.status = TaskResult.Status.Success;
				}
			);
		}

		/// <summary>
		/// Neither outcome triggers further action; the host status already reflects the result.
		/// </summary>
		private void ToggleStartResultHandle(ToggleStartTaskResult rs)
        {
			switch (rs.status)
			{
				case TaskResult.Status.Success:
					{
						break;
					}
				case TaskResult.Status.Error:
                    {
						break;
                    }
			}
		}


		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate first keeps a concurrent unsubscribe from making it null
			// between the check and the call.
			var eventLocal = PropertyChanged;
			if (eventLocal != null)
				eventLocal(this, new PropertyChangedEventArgs(propertyName));
		}


		#endregion
	}
}
