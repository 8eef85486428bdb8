/*
 * Keeps a duplex net.tcp connection to a player service alive and turns VDCP transport states into
 * calls on it. A connect worker starts in the constructor and runs for the object's life. Every
 * five seconds it rebuilds the proxy whenever bProxyConnected is false. Channel events set and
 * clear that flag, and each command method checks it before calling the proxy. Callers fill the
 * sendXxx fields and then call SendCmdReady. A second worker reads those fields and dispatches one
 * proxy call per pass. Player replies come back through SrvContractPlayerCallback, which writes
 * status and timecode into the parent service.
 */
using System;
using System.ComponentModel;
using Microsoft.Win32;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using WCFService;

namespace VDCPService.CommService
{
    public class PlayerClient
    {
        #region INITIALIZATION OF DEFAULT VALUES

        private VDCPService vdcpParent;
        private ProxyPlayer client;
        /// <summary>
        /// Set by the channel factory's Opened event and cleared by its Closed event and by the
        /// proxy's Faulted event. It is the only guard the command methods use before touching
        /// proxy.
        /// </summary>
        private bool bProxyConnected;
        private ISrvContractPlayer proxy;
        private BackgroundWorker backgroundWorkerConnect;
        private BackgroundWorker backgroundWorkerSendCmd;
        private readonly object sendLock = new object();

        /// <summary>
        /// These are the parameters of the next command. The worker reads them only when it runs,
        /// so values written twice before a pass replace the first set, and only the latest command
        /// is sent.
        /// </summary>
        public VTRStatus sendVTRStatus;
        public bool bSendPending;
        public bool bSendForward;
        public double dSendSpeed;
        public byte[] sendTimecode;

        #endregion

        #region WPFMCPlayer CLIENT METHODS

        public PlayerClient(VDCPService parent)
        {
            vdcpParent = parent;

            bProxyConnected = false;

            backgroundWorkerConnect = new BackgroundWorker();
            backgroundWorkerConnect.DoWork += new DoWorkEventHandler(backgroundWorkerConnect_DoWork);
            backgroundWorkerConnect.WorkerSupportsCancellation = true;
            // Reconnection starts at once. The send worker is not started here; it starts only
            // when SendCmdReady is called.
            backgroundWorkerConnect.RunWorkerAsync();

            backgroundWorkerSendCmd = new BackgroundWorker();
            backgroundWorkerSendCmd.DoWork += new DoWorkEventHandler(backgroundWorkerSendCmd_DoWork);
            backgroundWorkerSendCmd.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerSendCmd_RunWorkerCompleted);
            backgroundWorkerSendCmd.WorkerSupportsCancellation = true;
        }

        public void Stop()
        {
            if (bProxyConnected)
            {
                // Any proxy exception is swallowed, so a dropped channel loses this one command
                // without throwing into the caller. Recovery relies on Faulted or Closed clearing
                // the flag so the connect loop rebuilds the proxy.
                try
                {
                    proxy.Stop();
                }
                catch (Exception)
                {
                }
            }
        }
        public void FastForward()
        {
            if (bProxyConnected)
            {
                try
                {
                    proxy.FastForward();
                }
                catch (Exception)
                {
                }
            }
        }
        public void FastRewind()
        {
            if (bProxyConnected)
            {
                try
                {
                    proxy.FastRewind();
                }
                catch (Exception)
                {
                }
            }
        }
        public void Play()
        {
            if (bProxyConnected)
            {
                try
                {
                    proxy.Play();
                }
                catch (Exception)
                {
                }
            }
        }
        public void Pause()
        {
            if (bProxyConnected)
            {
                try
                {
                    proxy.Pause();
                }
                catch (Exception)
                {
                }
            }
        }
        public void Cue(byte[] timeCode)
        {
            if (bProxyConnected)
            {
                try
                {
                    proxy.Cue(timeCode);
                }
                catch (Exception)
                {
                }
            }
        }
        public void Jog(bool bForward, double dSpeed)
        {
            if (bProxyConnected)
            {
                try
                {
                    proxy.Jog(bForward, dSpeed);
                }
                catch (Exception)
                {
                }
            }
        }
        public void Var(bool bForward, double dSpeed)
        {
            if (bProxyConnected)
            {
                try
                {
                    proxy.Var(bForward, dSpeed);
                }
                catch (Exception)
                {
                }
            }
        }
        public void Shuttle(bool bForward, double dSpeed)
        {
            if (bProxyConnected)
            {
                try
                {
                    proxy.Shuttle(bForward, dSpeed);
                }
                catch (Exception)
                {
                }
            }
        }
        public void UpdateStatus()
        {
            if (bProxyConnected)
            {
                try
                {
                    proxy.UpdateStatus();
                }
                catch (Exception)
                {
                }
            }
        }

        public void UpdateTimecode()
        {
            if (bProxyConnected)
            {
                try
                {
                    proxy.UpdateTimecode();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The flag is set under the same lock that the completion handler uses. If a request
        /// arrives just as the worker leaves its loop, either the running pass sees it or the
        /// completion handler starts a new run, so the request is not dropped.
        /// </summary>
        public void SendCmdReady()
        {
            lock (sendLock)
            {
                bSendPending = true;
                if (!backgroundWorkerSendCmd.IsBusy)
                {
                    backgroundWorkerSendCmd.RunWorkerAsync();
                }
            }
        }

        private void backgroundWorkerSendCmd_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A command queued while the worker was finishing is sent by a new run.
            lock (sendLock)
            {
                if (bSendPending && !backgroundWorkerSendCmd.IsBusy)
                {
                    backgroundWorkerSendCmd.RunWorkerAsync();
                }
            }
        }

        #endregion

        public void client_Opened(object sender, EventArgs e)
        {
            bProxyConnected = true;
        }

        public void client_Closed(object sender, EventArgs e)
        {
            bProxyConnected = false;
        }

        #region BACKGROUND WORKERS

        /// <summary>
        /// The loop runs until cancellation. Each attempt creates a fresh callback, binding and
        /// proxy, because a closed or faulted channel cannot be reopened.
        /// </summary>
        private void backgroundWorkerConnect_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            while (true)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                if (!bProxyConnected)
                {
                    SrvContractPlayerCallback callback = new SrvContractPlayerCallback(vdcpParent);
                    NetTcpBinding tcpBinding = new NetTcpBinding();

                    string sUri = WCFService.PlayerSettings.URI;
                    // The port is the configured base port plus the service's ioPortNum, formatted
                    // into the URI template as its first argument. For example, a base of 9000
                    // with ioPortNum 2 gives 9002.
                    sUri = string.Format(sUri, WCFService.PlayerSettings.URIPort + vdcpParent.ioPortNum);

                    client = new ProxyPlayer(callback, tcpBinding, new EndpointAddress(sUri));

                    // The flag is reset before the handlers are attached, so only the new
                    // factory's Opened event can set it true again.
                    bProxyConnected = false;
                    client.ChannelFactory.Opened += client_Opened;
                    client.ChannelFactory.Closed += client_Closed;
                    try
                    {
                        proxy = client.ChannelFactory.CreateChannel();
                        ((ICommunicationObject)proxy).Faulted += client_Closed;
                    }
                    catch (Exception)
                    {
                        // Mono connects in CreateChannel (after the factory's Opened), so a player
                        // not listening yet throws here; the next pass tries again.
                        bProxyConnected = false;
                    }
                }

                // The same five-second wait applies between failed attempts and while connected,
                // so a lost link is noticed and retried within about five seconds.
                Thread.Sleep(5000);
            }
        }

        private void backgroundWorkerSendCmd_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            // The flag is cleared before dispatch. A SendCmdReady that arrives during a proxy call
            // sets it again, and the loop makes another pass using the newest fields.
            while (bSendPending)
            {
                bSendPending = false;
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                }
                else if (bProxyConnected)
                {
                    // Reverse variants call the same methods as the forward ones; the direction
                    // travels in bSendForward. The speed-mode cases pass a speed of 0. A status
                    // with no case sends nothing.
                    switch (sendVTRStatus)
                    {
                        // The contract has no eject or standby call: both stop the player.
                        case VTRStatus.vtrEMGSTOP:
                        case VTRStatus.vtrEJECT:
                        case VTRStatus.Stop:
                            Stop();
                            break;
                        case VTRStatus.Pause:
                            Pause();
                            break;
                        case VTRStatus.Play:
                            Play();
                            break;
                        case VTRStatus.FastForward:
                            FastForward();
                            break;
                        case VTRStatus.Jog:
                            Jog(bSendForward, dSendSpeed);
                            break;
                        case VTRStatus.Var:
                            Var(bSendForward, dSendSpeed);
                            break;
                        case VTRStatus.Shuttle:
                            Shuttle(bSendForward, dSendSpeed);
                            break;
                        case VTRStatus.FastRewind:
                            FastRewind();
                            break;
                        case VTRStatus.RVJog:
                            Jog(bSendForward, dSendSpeed);
                            break;
                        case VTRStatus.RVVar:
                            Var(bSendForward, dSendSpeed);
                            break;
                        case VTRStatus.RVShuttle:
                            Shuttle(bSendForward, dSendSpeed);
                            break;
                        case VTRStatus.SetJogSpeedMode:
                            Jog(bSendForward, 0);
                            break;
                        case VTRStatus.SetVarSpeedMode:
                            Var(bSendForward, 0);
                            break;
                        case VTRStatus.SetShuttleSpeedMode:
                            Shuttle(bSendForward, 0);
                            break;
                        case VTRStatus.Cue:
                            Cue(sendTimecode);
                            break;
                    }
                }
            }
        }

        #endregion
    }

    #region WPFMCPlayer CLIENT CALLBACK AND PROXY CLASSES

    /// <summary>
    /// SrvContractPlayer's callback implementation.
    /// </summary>
    class SrvContractPlayerCallback : ISrvContractPlayerCallback
    {
        VDCPService vdcpParent;

        public SrvContractPlayerCallback(VDCPService Parent)
        {
            vdcpParent = Parent;
        }

        /// <summary>
        /// This runs on the WCF callback path and overwrites the parent's status field directly,
        /// with no lock taken here.
        /// </summary>
        public void OnUpdateStatus(VTRStatus nStatus)
        {
            vdcpParent.nVTRStatus = nStatus;
        }

        public void OnUpdateTimecode(byte[] timeCode)
        {
            vdcpParent.nTimeCode = timeCode;
        }
    }

    /// <summary>
    /// This is a thin duplex client whose constructor passes the callback object, binding and
    /// address to DuplexClientBase, so replies reach the given callback.
    /// </summary>
    class ProxyPlayer : DuplexClientBase<ISrvContractPlayer>
    {
        internal ProxyPlayer(object callbackInstance, Binding binding, EndpointAddress remoteAddress) : base(callbackInstance, binding, remoteAddress)
        {
        }
    }

    #endregion
}
