/*
 * Runs the bridge. StartService picks a serial transport, hooks logging onto its frame events,
 * opens a network control endpoint on a port derived from the COM number, and starts a monitor
 * loop that polls the player client. The public fields are state shared with the serial handler,
 * which reads timecode, status and video standard from them and writes timer mode and error status
 * back. Received and sent frames go into a bounded text log guarded by msgLogLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ComponentModel;
using System.Data;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.ServiceProcess;
using VDCPService.CommService;
using VDCPService.SignalInterface;
using Microsoft.Win32;
using WCFService;


namespace VDCPService
{
    public partial class VDCPService : ServiceBase
    {
        public int nVideoStandard;
        public byte[] nTimeCode;
        public object msgLogLock;
        /// <summary>
        /// Holds at most logListSize entries, oldest removed first. It is locked because frames are
        /// logged from the serial thread.
        /// </summary>
        public List<string> msgLog;
        public VTRStatus nVTRStatus;
        public double nSpeedData;
        public byte[] nInTimeCode;
        public byte[] nCueTimeCode;
        public int nTimerMode;
        public int ioPortNum;
        public PlayerClient playerClient;
        private NetTcpBinding netBinding;
        private ServiceHost srvHost;
        const int logListSize = 100;

        public VDCPService()
        {
            InitializeComponent();
            ioPortNum = -1;
            nVideoStandard = 0;
            nTimeCode = new byte[4];
            // Capacity is one over the limit because each entry is added before the oldest is
            // removed.
            msgLog = new List<string>(logListSize + 1);
            msgLogLock = new object();
            playerClient = new PlayerClient(this);
            nVTRStatus = VTRStatus.vtrSTOP;
            nSpeedData = 0;
            nTimerMode = 0;
            nInTimeCode = new byte[4];
            nCueTimeCode = new byte[4];
        }

        protected override void OnStart(string[] args)
        {
            // -1 means no port override, so Sony9PinPort takes its port from the registry or COM1.
            StartService(-1);
        }

        public void StartService(int ComPort)
        {
            RegistryKey settingsKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\VDCPService\Settings", RegistryKeyPermissionCheck.ReadSubTree);
            // The Interface value must be the DWORD 1 to select RS422Port. A missing key, a
            // missing value or any other value selects Sony9PinPort.
            if (settingsKey != null && settingsKey.GetValue("Interface", 0).Equals(1))
            {
                ioPort = new RS422Port();
            }
            else
            {
                ioPort = new Sony9PinPort(this, ComPort);
            }
            if (settingsKey != null) settingsKey.Close();

            string com = ioPort.GetPortName();
            // COM3 gives 3; a name with other text in it makes Convert throw FormatException.
            ioPortNum = Convert.ToInt32(com.Replace("COM",""));
            // Handlers run in subscription order, and the loggers are added before AttachEvents,
            // so each frame is logged before it is handled or written.
            ioPort.serialDataReply += new EventHandler<SerialDataEventArgs>(logSerialDataReply);
            ioPort.serialDataRecieved += new EventHandler<SerialDataEventArgs>(logSerialDataReceived);
            ioPort.AttachEvents();
            // The endpoint port is URIPort plus the COM number, so COM3 listens on URIPort + 3 and
            // one instance per COM port can run side by side.
            Uri baseAddress = new Uri(string.Format(RemoteCtrlSettings.URI, RemoteCtrlSettings.URIPort + ioPortNum));
            netBinding = new NetTcpBinding();
            // CommServer is one shared instance; SetParent points it at this service before the
            // host starts taking calls.
            CommServer.Instance.SetParent(this);
            srvHost = new ServiceHost(CommServer.Instance, baseAddress);
            srvHost.AddServiceEndpoint(typeof(ISrvContractRemoteCtrl), netBinding, "");
            srvHost.Open();
            monitorWorker.WorkerSupportsCancellation = true;
            // RunWorkerAsync throws if the worker is already running, so StartService can run only
            // once per object.
            monitorWorker.RunWorkerAsync();
        }

        protected override void OnStop()
        {
            StopService();
        }

        /// <summary>
        /// Only cancels the monitor loop, which stops at its next check, within about 30 ms.
        /// </summary>
        public void StopService()
        {
            if(monitorWorker.WorkerSupportsCancellation)
            {
                monitorWorker.CancelAsync();
            }
        }


        private void monitorWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool syncFlag = false;
            BackgroundWorker worker = sender as BackgroundWorker;
            while(true)
            {
                if(worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                else
                {
                    // Status is polled on every other pass, about every 60 ms, and timecode on
                    // every pass, about every 30 ms, not counting time spent in the calls.
                    if (!syncFlag)
                    {
                        playerClient.UpdateStatus();
                    }
                    playerClient.UpdateTimecode();
                    Thread.Sleep(30);
                    syncFlag = !syncFlag;
                }
            }
        }

        /// <summary>
        /// Writes two hex digits and a space per byte, so {0x10, 0x01} gives "10 01 " with a
        /// trailing space.
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:X2} ", b);
            return hex.ToString();
        }
        
        private void logSerialDataReceived(object sender, SerialDataEventArgs e)
        {
            lock (msgLogLock)
            {
                msgLog.Add($"{DateTime.Now}  IN  < {ByteArrayToString(e.Data)}");
                if (msgLog.Count() > logListSize)
                    msgLog.RemoveAt(0);
            }
        }

        private void logSerialDataReply(object sender, SerialDataEventArgs e)
        {
            lock (msgLogLock)
            {
                msgLog.Add($"{DateTime.Now}  OUT > {ByteArrayToString(e.Data)}");
                if (msgLog.Count() > logListSize)
                    msgLog.RemoveAt(0);
            }
        }
    }
}
