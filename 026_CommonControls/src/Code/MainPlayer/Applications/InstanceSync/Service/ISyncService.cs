/*
 * Sessionful WCF contract. Connect must be the first call and opens the session, Disconnect closes
 * it one-way, and the service reaches players through ISyncCallback.
 */
using System.ServiceModel;

namespace CommonControls.Code.MainPlayer.Applications.InstanceSync.Service
{
    /// <summary>
    /// This is service interface for issuing command between players in sync play mode
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ISyncCallback))]
    public interface ISyncService
    {
        /// <summary>
        /// Connects to service interface
        /// </summary>
        [OperationContract(IsInitiating = true)]
        void Connect();

        /// <summary>
        /// Disconnects from service interface
        /// </summary>
        [OperationContract(IsOneWay = true, IsTerminating = true)]
        void Disconnect();

        /// <summary>
        /// This is a request-reply call that returns whether the given instance ID owns the
        /// service.
        /// </summary>
        [OperationContract]
        bool IsServiceOwner(string inServiceInstanceID);
    }
}
