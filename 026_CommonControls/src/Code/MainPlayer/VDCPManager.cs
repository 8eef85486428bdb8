using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using WCFService;

namespace CommonControls.Code.MainPlayer
{
    /// <summary>
    /// The player's side of Sony 9-pin / VDCP control: hosts ISrvContractPlayer on the player's
    /// transport at PlayerSettings.URIPort + COM port and starts VDCPService.exe for that port,
    /// which reads the serial line and calls back here. One COM port serves one player at a time;
    /// the ports in use are kept in vdcp.state.
    /// </summary>
    public class VDCPManager : Singleton<VDCPManager>
    {
        public enum VDCPStatus
        {
            STOPPED,
            OKAY,
            SAME_COM_PORT_VDCP_EXIST,
            FAILED,
        }

        public int COMPort { get; private set; }
        public bool COMPortFromCommandLine { get; private set; }
        public VDCPStatus vdcpStatus { get; private set; } = VDCPStatus.STOPPED;

        private ServiceHost playerHost;
        private Process serviceProcess;

        public VDCPManager()
        {
            // A port given with /p= on the command line starts the control at once; otherwise the
            // port saved in the options does, when serial control is enabled there.
            var args = InstanceManager.Instance.args;
            var vdcpSettings = AppSettingsManager.Instance.data?.performance?.vdcpSettings;
            if (args != null && args.COMPort > 0)
            {
                COMPortFromCommandLine = true;
                Start(args.COMPort.Value, false);
            }
            else if (vdcpSettings != null && vdcpSettings.enabled)
            {
                Start(vdcpSettings.COMPort, true);
            }
        }

        public VDCPStatus Start(int comPort, bool checkSameComPort)
        {
            if (vdcpStatus == VDCPStatus.OKAY && comPort == COMPort)
                return vdcpStatus;
            Stop();

            var state = VDCPStateSettingsManager.Instance.data;
            var pool = state.vdcpServicePool;
            // Entries of players that have exited no longer hold their port.
            pool.pool.RemoveAll(p => !IsRunning(p.applicationProcessID));
            if (checkSameComPort && pool.pool.Any(p => p.COMPort == comPort))
                return vdcpStatus = VDCPStatus.SAME_COM_PORT_VDCP_EXIST;

            try
            {
                playerHost = new ServiceHost(new PlayerService());
                playerHost.AddServiceEndpoint(typeof(ISrvContractPlayer), new NetTcpBinding(), string.Format(PlayerSettings.URI, PlayerSettings.URIPort + comPort));
                playerHost.Open();

                serviceProcess = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VDCPService.exe"), comPort.ToString())
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                });
            }
            catch (Exception ex)
            {
                Singleton<Diagnostics.Log>.Instance.AddErrorAndWriteToFile("VDCP: " + ex.Message);
                Stop();
                return vdcpStatus = VDCPStatus.FAILED;
            }

            COMPort = comPort;
            pool.pool.Add(new VDCPStateSettings.VDCPServicePool.VDCPServicePoolData
            {
                applicationProcessID = Process.GetCurrentProcess().Id,
                vdcpServiceProcessID = serviceProcess.Id,
                COMPort = comPort,
            });
            state.Save();
            return vdcpStatus = VDCPStatus.OKAY;
        }

        public void Stop()
        {
            if (serviceProcess != null)
            {
                // VDCPService ends when its stop event is signalled.
                try
                {
                    using (var stopEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "VDCPServiceStopEvent" + COMPort))
                        stopEvent.Set();
                    if (!serviceProcess.WaitForExit(5000))
                        serviceProcess.Kill();
                }
                catch (Exception)
                {
                }
                serviceProcess = null;
            }

            if (playerHost != null)
            {
                try { playerHost.Close(); } catch (Exception) { playerHost.Abort(); }
                playerHost = null;
            }

            if (vdcpStatus == VDCPStatus.OKAY)
            {
                var state = VDCPStateSettingsManager.Instance.data;
                int pid = Process.GetCurrentProcess().Id;
                state.vdcpServicePool.pool.RemoveAll(p => p.applicationProcessID == pid && p.COMPort == COMPort);
                state.Save();
            }
            vdcpStatus = VDCPStatus.STOPPED;
        }

        private static bool IsRunning(int processID)
        {
            try
            {
                return !Process.GetProcessById(processID).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// The deck commands VDCPService passes on, carried out on the player; status and
        /// timecode go back through the caller's callback channel.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
        private class PlayerService : ISrvContractPlayer
        {
            private static AXPlayerController Player => AXPlayerController.Instance();

            public bool IsConnected() => Player != null;
            public void Stop() => Player.Stop();
            public void FastForward() => Player.Forward();
            public void FastRewind() => Player.Rewind();
            public void Play() => Player.Play();
            public void Pause() => Player.Pause();
            // Sony 9-pin timecode bytes: frames, seconds, minutes, hours, each in BCD.
            public void Cue(byte[] timeCode) => Player.Cue(FromBCD(timeCode[3]), FromBCD(timeCode[2]), FromBCD(timeCode[1]), FromBCD(timeCode[0]));
            public void Jog(bool bForward, double dSpeed) => Player.JogRemote(dSpeed, bForward);
            public void Var(bool bForward, double dSpeed) => Player.Var(bForward ? dSpeed : -dSpeed);
            public void Shuttle(bool bForward, double dSpeed) => Player.Shuttle(bForward ? dSpeed : -dSpeed);

            public void UpdateStatus()
            {
                OperationContext.Current.GetCallbackChannel<ISrvContractPlayerCallback>().OnUpdateStatus(Player.vtrStatus);
            }

            public void UpdateTimecode()
            {
                var tc = VideoMaths.ConvertFrameToTimecode(Player.currentPosition, Player.FrameRate, Player.isDropFrame).Split(':', ';', '.');
                var bytes = new[] { ToBCD(tc[3]), ToBCD(tc[2]), ToBCD(tc[1]), ToBCD(tc[0]) };
                OperationContext.Current.GetCallbackChannel<ISrvContractPlayerCallback>().OnUpdateTimecode(bytes);
            }

            private static short FromBCD(byte b) => (short)((b >> 4) * 10 + (b & 0x0F));
            private static byte ToBCD(string two) => (byte)(((two[0] - '0') << 4) | (two[1] - '0'));
        }
    }
}
