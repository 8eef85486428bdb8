using System.ServiceModel;


namespace WCFService
{
    public static class RemoteCtrlSettings
    {
        public static string URI = "net.tcp://localhost:{0}/ISrvContractRemoteCtrl";
        /// <summary>
        /// Static and writable, so changing it affects every endpoint built afterwards in this
        /// process.
        /// </summary>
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
        [OperationContract]
        bool IsConnected();
        /// <summary>
        /// One-way: the caller gets no result or fault back, so deck state arrives only through the
        /// callback contract.
        /// </summary>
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
        /// Results are pushed to OnUpdateStatus on the caller's callback channel rather than
        /// returned.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void UpdateStatus();
        [OperationContract(IsOneWay = true)]
        void UpdateTimecode();
    }
    
    public enum VTRStatus
    {
        /// <summary>
        /// Numeric values cross the wire, so keep existing numbers unchanged when adding states.
        /// </summary>
        VTR_UNKNOWN = 0,
        VTR_STANDBYOFF = 1,
        VTR_STOP =  2,
        VTR_JSTILL = 3,
        VTR_VSTILL = 4,
        VTR_SSTILL = 5,
        VTR_PLAY = 6,
        VTR_EJECT = 7,
        VTR_FWD = 8,
        VTR_JFWD = 9,
        VTR_VFWD = 10,
        VTR_SFWD = 11,
        VTR_REV = 12,
        VTR_JREV = 13,
        VTR_VREV = 14,
        VTR_SREV = 15,
        VTR_PREROLL = 16,
        VTR_CUE = 17,
        VTR_CUECOMPLETE = 18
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
        /// Request-reply, unlike GetLogMessage, so the caller blocks until it completes.
        /// </summary>
        [OperationContract]
        void RefreshConfig();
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
