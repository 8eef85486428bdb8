namespace CommonControls.SyncServiceReference {
    
    
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SyncServiceReference.ISyncService", CallbackContract=typeof(ISyncServiceCallback), SessionMode=System.ServiceModel.SessionMode.Required)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ISyncService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/Connect", ReplyAction="http://tempuri.org/ISyncService/ConnectResponse")]
        void Connect();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/Connect", ReplyAction="http://tempuri.org/ISyncService/ConnectResponse")]
        System.Threading.Tasks.Task ConnectAsync();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISyncService/Disconnect", IsTerminating=true)]
        void Disconnect();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISyncService/Disconnect", IsTerminating=true)]
        System.Threading.Tasks.Task DisconnectAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/IsServiceOwner", ReplyAction="http://tempuri.org/ISyncService/IsServiceOwnerResponse")]
        bool IsServiceOwner(string inServiceInstanceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISyncService/IsServiceOwner", ReplyAction="http://tempuri.org/ISyncService/IsServiceOwnerResponse")]
        System.Threading.Tasks.Task<bool> IsServiceOwnerAsync(string inServiceInstanceID);
    }
}

namespace CommonControls.SyncServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ISyncServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISyncService/Pause")]
        void Pause(double positionInSec);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISyncService/Play")]
        void Play(double positionInSec, int inSpeed, int inSlowMode);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISyncService/Stop")]
        void Stop();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISyncService/Rewind")]
        void Rewind(System.Nullable<int> inSpeed);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISyncService/Forward")]
        void Forward(System.Nullable<int> inSpeed);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISyncService/GoToPosition")]
        void GoToPosition(double positionInSec);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISyncService/JogFrames")]
        void JogFrames(int frames);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISyncService/SyncSpeed")]
        void SyncSpeed(int inSpeed);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISyncService/SyncSlowMode")]
        void SyncSlowMode(int inSlowMode);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISyncService/SyncPlaylistMode")]
        void SyncPlaylistMode(int mode);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISyncService/Shutdown")]
        void Shutdown();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISyncService/SendMessageForCheckingCircularReference")]
        void SendMessageForCheckingCircularReference(string msg);
    }
}
