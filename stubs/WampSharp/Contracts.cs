// Stand-in for WampSharp's public contracts that the code names: WampProcedureAttribute
// (WampSharp.V2.Rpc), IWampBinding (WampSharp.V2.Binding), JTokenJsonBinding (WampSharp.Binding,
// from WampSharp.NewtonsoftJson), the realm interfaces and session event arguments
// (WampSharp.V2.Realm) and IWampHost (WampSharp.V2).
using System;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WampSharp.V2.Rpc
{
    /// <summary>Marks a callee method (on the class or on an interface it implements) with the procedure URI it answers.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class WampProcedureAttribute : Attribute
    {
        public WampProcedureAttribute(string procedure)
        {
            Procedure = procedure;
        }

        public string Procedure { get; private set; }
    }
}

namespace WampSharp.V2.Binding
{
    /// <summary>A WAMP serialization; its Name is the WebSocket subprotocol (e.g. "wamp.2.json").</summary>
    public interface IWampBinding
    {
        string Name { get; }
    }
}

namespace WampSharp.Binding
{
    /// <summary>The JSON binding ("wamp.2.json"): messages are JSON arrays read and written with Serializer.</summary>
    public class JTokenJsonBinding : WampSharp.V2.Binding.IWampBinding
    {
        public JTokenJsonBinding() : this(new JsonSerializer()) { }

        public JTokenJsonBinding(JsonSerializer serializer)
        {
            Serializer = serializer ?? new JsonSerializer();
        }

        public string Name => "wamp.2.json";

        public JsonSerializer Serializer { get; private set; }
    }
}

namespace WampSharp.V2.Realm
{
    public interface IWampRealmServiceProvider
    {
        /// <summary>Registers every [WampProcedure] method of the instance (and of its interfaces); disposing the result unregisters them.</summary>
        Task<IDisposable> RegisterCallee(object instance);

        /// <summary>A subject for a topic: OnNext publishes to the topic's subscribers, Subscribe receives what clients publish to it.</summary>
        ISubject<TEvent> GetSubject<TEvent>(string topicUri);
    }

    public interface IWampHostedRealm
    {
        string Name { get; }
        IWampRealmServiceProvider Services { get; }
        event EventHandler<WampSessionCreatedEventArgs> SessionCreated;
        event EventHandler<WampSessionCloseEventArgs> SessionClosed;
    }

    public interface IWampHostedRealmContainer
    {
        /// <summary>The realm of that name, created on first use (also when a client says HELLO to it).</summary>
        IWampHostedRealm GetRealmByName(string name);
    }

    public class WampSessionCreatedEventArgs : EventArgs
    {
        public WampSessionCreatedEventArgs(long sessionId, JObject helloDetails)
        {
            SessionId = sessionId;
            HelloDetails = helloDetails;
        }

        public long SessionId { get; private set; }
        public JObject HelloDetails { get; private set; }
    }

    public class WampSessionCloseEventArgs : EventArgs
    {
        public WampSessionCloseEventArgs(long sessionId, string reason)
        {
            SessionId = sessionId;
            Reason = reason;
        }

        public long SessionId { get; private set; }
        /// <summary>The GOODBYE/ABORT reason URI, or null when the connection was lost.</summary>
        public string Reason { get; private set; }
    }
}

namespace WampSharp.V2
{
    public interface IWampHost : IDisposable
    {
        WampSharp.V2.Realm.IWampHostedRealmContainer RealmContainer { get; }
        void Open();
    }
}
