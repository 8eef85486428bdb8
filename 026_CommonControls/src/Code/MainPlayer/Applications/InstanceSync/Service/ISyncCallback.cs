/*
 * WCF callback contract through which the sync-play service sends transport commands to each
 * connected player. Every operation is one-way, so the sender does not wait for the player to
 * finish and gets no fault back from it.
 */
using System.ServiceModel;

namespace CommonControls.Code.MainPlayer.Applications.InstanceSync.Service
{
    /// <summary>
    /// Callback interface for receiving commands between players in sync play mode
    /// </summary>
    public interface ISyncCallback
    {
        [OperationContract(IsOneWay = true)]
        void Pause(double positionInSec);

        /// <summary>
        /// Speed and slow mode default to 1 when a caller omits them.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Play(double positionInSec, int inSpeed = 1, int inSlowMode = 1);

        [OperationContract(IsOneWay = true)]
        void Stop();

        /// <summary>
        /// Rewind and Forward take a nullable speed, so null is an accepted argument.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Rewind(int? inSpeed);

        [OperationContract(IsOneWay = true)]
        void Forward(int? inSpeed);

        [OperationContract(IsOneWay = true)]
        void GoToPosition(double positionInSec);

        [OperationContract(IsOneWay = true)]
        void JogFrames(int frames);

        [OperationContract(IsOneWay = true)]
        void SyncSpeed(int inSpeed);

        [OperationContract(IsOneWay = true)]
        void SyncSlowMode(int inSlowMode);

        [OperationContract(IsOneWay = true)]
        void SyncPlaylistMode(int mode);

        [OperationContract(IsOneWay = true)]
        void Shutdown();

        /// <summary>
        /// Carries a text message between players, as its name states, used to detect circular
        /// references.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendMessageForCheckingCircularReference(string msg);
    }
}
