using CommonClass.Applications;
using CommonControls.Code.MainPlayer.Data;
using WampSharp.V2.Realm;

namespace CommonControls.Code.MainPlayer.MediaMatch.MediaMatchWeb.Wamp
{
    /// <summary>
    /// The MediaMatch web host's publisher on realm "realm1_mediamatch". The host creates it once the
    /// realm is up; it holds the realm and the objects it publishes about. Nothing in the host or its
    /// service names a topic, so it publishes no topic of its own.
    /// </summary>
    public class Publisher
    {
        IWampHostedRealm realm;
        AXPlayerController axPlayerController;
        FeaturesMgr featuresMgr;
        MediaMatchWampHostManager wampHostManager;

        public Publisher(IWampHostedRealm inRealm, AXPlayerController inAXPlayerController, FeaturesMgr inFeaturesMgr, MediaMatchWampHostManager inWampHostManager)
        {
            realm = inRealm;
            axPlayerController = inAXPlayerController;
            featuresMgr = inFeaturesMgr;
            wampHostManager = inWampHostManager;
        }
    }
}
