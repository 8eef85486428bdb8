/*
 * Exposes a single shared WCF service object that lets a remote client fetch the service's queued
 * log messages through its duplex callback. The service behavior keeps one instance and handles
 * one call at a time. SetParent must be called before GetLogMessage, which reads the parent's log
 * list under the parent's msgLogLock.
 */
using System;
using System.Linq;
using System.ServiceModel;
using WCFService;

namespace VDCPService.CommService
{
    #region WCF SERVER CLASS FOR SERVICECOMMAPP
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Single, InstanceContextMode = InstanceContextMode.Single)]
    class CommServer : ISrvContractRemoteCtrl
    {
        private static CommServer instance = null;
        private VDCPService vdcpParent;

        private static readonly object padlock = new object();

        public static CommServer Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new CommServer();
                    }
                    return instance;
                }
            }
        }

        public void SetParent(VDCPService parent)
        {
            vdcpParent = parent;
        }

        public void RefreshConfig()
        {
        }

        public void GetLogMessage()
        {
            // With no current operation context, meaning the call did not come through WCF,
            // nothing is sent. Otherwise every queued message is pushed to the caller in order and
            // the list is then emptied, all under the lock.
            if (OperationContext.Current != null)
            {
                ISrvContractRemoteCtrlCallback callback = OperationContext.Current.GetCallbackChannel<ISrvContractRemoteCtrlCallback>();

                if (callback != null)
                {
                    lock (vdcpParent.msgLogLock)
                    {
                        for (int i = 0; i < vdcpParent.msgLog.Count(); i++)
                        {
                            callback.OnLogMessageCallback(vdcpParent.msgLog[i]);
                        }
                        vdcpParent.msgLog.Clear();
                    }
                }
            }
        }
    }
    #endregion
}
