using System;
using System.ServiceModel;
using WCFService;

namespace VDCPService.Tests
{
    /// <summary>
    /// The player end of ISrvContractPlayer, hosted on 127.0.0.1 at PlayerSettings.URIPort + the
    /// COM number: keeps the state the commands set and answers the status and timecode polls.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class PlayerHost : ISrvContractPlayer, IDisposable
    {
        public volatile VTRStatus State = VTRStatus.Stop;
        public volatile byte[] TimeCode = new byte[4];
        public volatile byte[] CuedTimeCode;
        /// <summary>
        /// Counts UpdateStatus and UpdateTimecode calls, so a test can see that the service is
        /// polling.
        /// </summary>
        public int Polls;
        readonly ServiceHost host;

        public PlayerHost(int comPort)
        {
            host = new ServiceHost(this, new Uri(string.Format(PlayerSettings.URI.Replace("localhost", "127.0.0.1"), PlayerSettings.URIPort + comPort)));
            // An empty relative address puts the endpoint at the base URI itself.
            host.AddServiceEndpoint(typeof(ISrvContractPlayer), new NetTcpBinding(), "");
            host.Open();
        }

        public bool IsConnected() { return true; }
        public void Stop() { State = VTRStatus.Stop; }
        public void FastForward() { State = VTRStatus.FastForward; }
        public void FastRewind() { State = VTRStatus.FastRewind; }
        public void Play() { State = VTRStatus.Playing; }
        public void Pause() { State = VTRStatus.Paused; }
        /// <summary>
        /// Keeps the cued timecode and reports Searching until a test changes State.
        /// </summary>
        public void Cue(byte[] timeCode) { CuedTimeCode = timeCode; State = VTRStatus.Searching; }
        /// <summary>
        /// The speed is ignored; only the direction picks the state.
        /// </summary>
        public void Jog(bool bForward, double dSpeed) { State = bForward ? VTRStatus.JogForward : VTRStatus.JogReverse; }
        public void Var(bool bForward, double dSpeed) { State = bForward ? VTRStatus.VarForward : VTRStatus.VarReverse; }
        public void Shuttle(bool bForward, double dSpeed) { State = bForward ? VTRStatus.ShuttleForward : VTRStatus.ShuttleReverse; }

        public void UpdateStatus()
        {
            System.Threading.Interlocked.Increment(ref Polls);
            // The reply goes to the calling client through its callback channel, not as a return
            // value.
            OperationContext.Current.GetCallbackChannel<ISrvContractPlayerCallback>().OnUpdateStatus(State);
        }

        public void UpdateTimecode()
        {
            System.Threading.Interlocked.Increment(ref Polls);
            OperationContext.Current.GetCallbackChannel<ISrvContractPlayerCallback>().OnUpdateTimecode(TimeCode);
        }

        public void Dispose()
        {
            // Abort tears the host down at once instead of waiting for open sessions as Close
            // would.
            host.Abort();
        }
    }
}
