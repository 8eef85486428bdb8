/*
 * Builds the addresses and the net.tcp binding for the sync service and holds its connection
 * settings. Each address joins Config's IpAddress, a port and the fixed service name; the host
 * uses ServiceBaseAddresses and GetTCPBinding, and ServiceEndpointAddress gives the full address
 * of the endpoint the host adds under the relative name tcp. Config raises a change notification
 * from every setter whose value changes, which the host uses to save the TCP port.
 */
using IXVELIO.Object;
using IXVELIO.DataTypeHandle;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ServiceModel;


namespace CommonControls.Code.MainPlayer.Applications.InstanceSync.Service
{

    public class SyncServiceBuilder
    {

        private const string SERVICE_NAME = "IrisInstanceSync";


        private static string ServiceEndPointPath(Config config)
        {
            return SERVICE_NAME;
        }

        public static Uri[] ServiceBaseAddresses(Config config)
        {
            string serviceEndPoint = ServiceEndPointPath(config: config);

            var baseAddress = new Uri("net.tcp://" + config.IpAddress + ":" + config.PortNo_TCP.ToString() + "/" + serviceEndPoint);
            Uri[] baseAddresses = new[] { baseAddress };

            return baseAddresses;
        }





        public static string ServiceEndpointAddressMex(Config config)
        {
            string serviceEndPoint = ServiceEndPointPath(config: config);

            string address = "net.tcp://" + config.IpAddress + ":" + config.PortNo_Mex.ToString() + "/" + serviceEndPoint + "/mex";

            return address;
        }

        public static string ServiceEndpointAddress(Config config)
        {
            string serviceEndPoint = ServiceEndPointPath(config: config);

            string address = "net.tcp://" + config.IpAddress + ":" + config.PortNo_TCP.ToString() + "/" + serviceEndPoint + "/tcp";

            return address;
        }



        public static NetTcpBinding GetTCPBinding()
        {
            // Transport security with Windows credentials; the second argument turns on reliable
            // sessions, so both ends must use a matching binding.
            NetTcpBinding netTcpBinding = new NetTcpBinding(SecurityMode.Transport, true);
            netTcpBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;

            // 67108864 bytes is 64 MiB; it is kept as both long and int because MaxBufferPoolSize
            // and MaxReceivedMessageSize take long while MaxBufferSize and the reader quotas take
            // int.
            Int64 maxSizeBytes = 67108864;
            int maxSizeBytes_int = 67108864;

            netTcpBinding.MaxBufferPoolSize = maxSizeBytes;
            // In buffered mode WCF requires MaxBufferSize to equal MaxReceivedMessageSize, which
            // the shared value ensures.
            netTcpBinding.MaxBufferSize = maxSizeBytes_int;
            netTcpBinding.MaxReceivedMessageSize = maxSizeBytes;
            netTcpBinding.TransferMode = TransferMode.Buffered;
            netTcpBinding.ReaderQuotas.MaxArrayLength = maxSizeBytes_int;
            netTcpBinding.ReaderQuotas.MaxBytesPerRead = maxSizeBytes_int;
            netTcpBinding.ReaderQuotas.MaxStringContentLength = maxSizeBytes_int;
            // Matches the 100 concurrent sessions set by the host's throttling behaviour.
            netTcpBinding.MaxConnections = 100;
            // Idle sessions are kept for 20 hours; the reliable-session inactivity timeout is 10
            // seconds longer.
            netTcpBinding.ReceiveTimeout = new TimeSpan(20, 0, 0);

            netTcpBinding.ReliableSession.Enabled = true;
            netTcpBinding.ReliableSession.InactivityTimeout = new TimeSpan(20, 0, 10);

            return netTcpBinding;
        }


        private class DefaultConstants
        {
            public const string SERVICE_NAME = SyncServiceBuilder.SERVICE_NAME;
        }



        /// <summary>
        /// The setters do not check the Range attributes; each raises PropertyChanged with its own
        /// name only when the value differs.
        /// </summary>
        public class Config : ObjectWithApplyDefaultValue
        {
            private string _ipAddress;
            private int _portNo_TCP;
            private int _portNo_HTTP;
            private int _portNo_Mex;
            private string _serviceInstanceUniqueID;

            [DefaultValue("localhost")]
            public string IpAddress
            {
                get
                {
                    return this._ipAddress;
                }
                set
                {
                    if (object.Equals(this._ipAddress, value)) return;
                    this._ipAddress = value;
                    OnPropertyChanged();
                }
            }

            [Range(1, 65535)]
            [DefaultValue(7998)]
            public int PortNo_TCP
            {
                get
                {
                    return this._portNo_TCP;
                }
                set
                {
                    if (object.Equals(this._portNo_TCP, value)) return;
                    this._portNo_TCP = value;
                    OnPropertyChanged();
                }
            }

            [Range(1, 65535)]
            [DefaultValue(7999)]
            public int PortNo_HTTP
            {
                get
                {
                    return this._portNo_HTTP;
                }
                set
                {
                    if (object.Equals(this._portNo_HTTP, value)) return;
                    this._portNo_HTTP = value;
                    OnPropertyChanged();
                }
            }
            

            [Range(1, 65535)]
            [DefaultValue(7997)]
            public int PortNo_Mex
            {
                get
                {
                    return this._portNo_Mex;
                }
                set
                {
                    if (object.Equals(this._portNo_Mex, value)) return;
                    this._portNo_Mex = value;
                    OnPropertyChanged();
                }
            }


            /// <summary>
            /// The host overwrites this default with the manager's generated GUID.
            /// </summary>
            [DefaultValue("Instance1")]
            public string ServiceInstanceUniqueID
            {
                get
                {
                    return this._serviceInstanceUniqueID;
                }
                set
                {
                    if (object.Equals(this._serviceInstanceUniqueID, value)) return;
                    this._serviceInstanceUniqueID = value;
                    OnPropertyChanged();
                }
            }

            


            public Config Clone()
            {
                return this.CloneByJsonSerialization();
            }
        }


    }
}
