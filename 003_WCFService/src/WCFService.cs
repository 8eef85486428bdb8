/*
 * Defines the WCF contracts and endpoint settings for two duplex net.tcp services on localhost: a
 * player service that takes transport commands and a remote-control service for configuration and
 * logs. Each service contract names a callback contract. A client therefore connects with a
 * callback object and receives status, timecode or log text through it rather than through return
 * values.
 */
using System.ServiceModel;


namespace WCFService
{
    public static class RemoteCtrlSettings
    {
        public static string URI = "net.tcp://localhost:{0}/ISrvContractRemoteCtrl";
        public static int URIPort = 11580;
    }

    public static class PlayerSettings
    {
        public static string URI = "net.tcp://localhost:{0}/ISrvContractPlayer";
        public static int URIPort = 11500;
    }

    [ServiceContract(CallbackContract = typeof(ISrvContractPlayerCallback))]
    public interface ISrvContractPlayer
    {
        /// <summary>
        /// This is the one request-reply operation in this contract: the caller waits for the
        /// service's answer, while every other operation here returns at once without confirmation.
        /// </summary>
        [OperationContract]
        bool IsConnected();
        [OperationContract(IsOneWay = true)]
        void Stop();
        [OperationContract(IsOneWay = true)]
        void FastForward();
        [OperationContract(IsOneWay = true)]
        void FastRewind();
        [OperationContract(IsOneWay = true)]
        void Play();
        [OperationContract(IsOneWay = true)]
        void Pause();
        [OperationContract(IsOneWay = true)]
        void Cue(byte[] timeCode);
        [OperationContract(IsOneWay = true)]
        void Jog(bool bForward, double dSpeed);
        [OperationContract(IsOneWay = true)]
        void Var(bool bForward, double dSpeed);
        [OperationContract(IsOneWay = true)]
        void Shuttle(bool bForward, double dSpeed);
        /// <summary>
        /// Being one-way, these return nothing; in these contracts the only way back to the client
        /// is the callback's OnUpdateStatus and OnUpdateTimecode.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void UpdateStatus();
        [OperationContract(IsOneWay = true)]
        void UpdateTimecode();
    }
    
    public enum VTRStatus
    {
        // Each state keeps its number; the names the service (vtr...), its player client and the
        // player use for the same state are equal to it.
        /// <summary>
        /// Numeric values cross the wire, so keep existing numbers unchanged when adding states.
        /// </summary>
        VTR_UNKNOWN = 0,
        /// <summary>
        /// An unassigned VTRStatus field holds 0, so it reads as this unknown state. Where names
        /// share a number, Enum.ToString may print any of them, and a switch cannot list two
        /// aliases of one state as separate cases.
        /// </summary>
        VTR_STATUS_UNKNOWN = VTR_UNKNOWN,
        // Sony 9-pin 20 04 (standby off), which the service names emergency stop.
        VTR_STANDBYOFF = 1,
        vtrEMGSTOP = VTR_STANDBYOFF,
        VTR_STOP =  2,
        vtrSTOP = VTR_STOP, Stop = VTR_STOP, STOP = VTR_STOP,
        // A speed-mode command selects its mode at speed 0, which is that mode's still.
        VTR_JSTILL = 3,
        vtrJOG_STILL = VTR_JSTILL, JogStill = VTR_JSTILL, SetJogSpeedMode = VTR_JSTILL,
        VTR_VSTILL = 4,
        vtrVAR_STILL = VTR_VSTILL, VarStill = VTR_VSTILL, SetVarSpeedMode = VTR_VSTILL,
        VTR_SSTILL = 5,
        vtrSHUTTLE_STILL = VTR_SSTILL, ShuttleStill = VTR_SSTILL, SetShuttleSpeedMode = VTR_SSTILL,
        VTR_PLAY = 6,
        vtrPLAY = VTR_PLAY, Play = VTR_PLAY, Playing = VTR_PLAY,
        VTR_EJECT = 7,
        vtrEJECT = VTR_EJECT,
        VTR_FWD = 8,
        vtrFAST_FWD = VTR_FWD, FastForward = VTR_FWD,
        VTR_JFWD = 9,
        vtrJOG_FWD = VTR_JFWD, JogForward = VTR_JFWD, Jog = VTR_JFWD,
        VTR_VFWD = 10,
        vtrVAR_FWD = VTR_VFWD, VarForward = VTR_VFWD, Var = VTR_VFWD,
        VTR_SFWD = 11,
        vtrSHUTTLE_FWD = VTR_SFWD, ShuttleForward = VTR_SFWD, Shuttle = VTR_SFWD,
        VTR_REV = 12,
        vtrREWIND = VTR_REV, FastRewind = VTR_REV,
        VTR_JREV = 13,
        vtrJOG_REV = VTR_JREV, JogReverse = VTR_JREV, RVJog = VTR_JREV,
        VTR_VREV = 14,
        vtrVAR_REV = VTR_VREV, VarReverse = VTR_VREV, RVVar = VTR_VREV,
        VTR_SREV = 15,
        vtrSHUTTLE_REV = VTR_SREV, ShuttleReverse = VTR_SREV, RVShuttle = VTR_SREV,
        VTR_PREROLL = 16,
        VTR_CUE = 17,
        vtrCUE = VTR_CUE, Cue = VTR_CUE, Searching = VTR_CUE, TIMECODESEARCH = VTR_CUE,
        VTR_CUECOMPLETE = 18,
        CuedToFrame = VTR_CUECOMPLETE, SearchFinished = VTR_CUECOMPLETE,
        /// <summary>
        /// vtrERROR, vtrSERVO and NOOP have no aliases, so they print by these names only.
        /// </summary>
        vtrERROR = 19,
        vtrSERVO = 20,
        Pause = 21,
        Paused = Pause,
        NOOP = 22
    }

    [ServiceContract]
    public interface ISrvContractPlayerCallback
    {
        [OperationContract(IsOneWay = true)]
        void OnUpdateStatus(VTRStatus nStatus);
        [OperationContract(IsOneWay = true)]
        void OnUpdateTimecode(byte[] timeCode);
    }

    [ServiceContract(CallbackContract = typeof(ISrvContractRemoteCtrlCallback))]
    public interface ISrvContractRemoteCtrl
    {
        /// <summary>
        /// Request-reply though it returns void, so the caller waits until the service has finished
        /// and receives any fault it raises.
        /// </summary>
        [OperationContract]
        void RefreshConfig();
        /// <summary>
        /// One-way, so log text can reach the caller only through OnLogMessageCallback.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void GetLogMessage();
    }

    [ServiceContract]
    public interface ISrvContractRemoteCtrlCallback
    {
        [OperationContract(IsOneWay = true)]
        void OnLogMessageCallback(string msgLog);
    }
}
