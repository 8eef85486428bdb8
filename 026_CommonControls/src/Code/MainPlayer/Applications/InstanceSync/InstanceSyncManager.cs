/*
 * Creates one sync host and one sync client for a player controller and exposes them as
 * change-notifying properties. Both receive the same freshly generated ID; the host passes it to
 * its SyncService, whose IsServiceOwner compares incoming IDs against it.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.Object;
using System;
using System.ComponentModel;
using System.ServiceModel.Description;
using System.Windows;

namespace CommonControls.Code.MainPlayer.Applications.InstanceSync
{
	/// <summary>
	/// Manager for create and kill host and client.
	/// </summary>
	public class InstanceSyncManager : INotifyPropertyChanged
	{
        #region Define Properties

        private InstanceSyncHost _host;
        public InstanceSyncHost host
        {
            get
            {
				return this._host;
            }
            set
            {
                if (object.Equals(this._host, value)) return;
                this._host = value;
				OnPropertyChanged(nameof(host));
            }
        }

        private InstanceSyncClient _client;
        public InstanceSyncClient client
        {
            get
            {
				return this._client;
            }
            set
            {
                if (object.Equals(this._client, value)) return;
                this._client = value;
				OnPropertyChanged(nameof(client));
            }
        }
        #endregion



        public InstanceSyncManager(AXPlayerController axPlayerController)
        {
			// A new GUID per manager, so separate managers never share a service instance ID.
			string serviceInstanceUniqueID = Guid.NewGuid().ToString();
			// The host is created first because the client takes it as an argument; with a
			// non-null controller its constructor has already tried to open the service.
			host = new InstanceSyncHost(inServiceInstanceUniqueID: serviceInstanceUniqueID, inAXPlayerController: axPlayerController);

			client = new InstanceSyncClient(inServiceInstanceUniqueID: serviceInstanceUniqueID, inHost: host, inAXPlayerController: axPlayerController);
		}

		

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;
		public virtual void OnPropertyChanged(string propertyName)
		{
			var eventLocal = PropertyChanged;
			if (eventLocal != null)
				eventLocal(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion INotifyPropertyChanged
	}
}
