// Stand-in for a WampSharp hosted realm: holds the procedures registered from callee objects
// ([WampProcedure] methods) and the topics with their subscribed sessions, invokes procedures for
// CALL messages and delivers published values as EVENT messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WampSharp.V2.Rpc;

namespace WampSharp.V2.Realm
{
    internal sealed class WampRealm : IWampHostedRealm, IWampRealmServiceProvider
    {
        internal sealed class Procedure
        {
            public object Instance;
            public MethodInfo Method;
        }

        internal sealed class Topic
        {
            public long SubscriptionId;
            public readonly List<WampSession> Subscribers = new List<WampSession>();
            public readonly List<Action<JToken, JsonSerializer>> LocalObservers = new List<Action<JToken, JsonSerializer>>();
        }

        private static long lastId;
        private readonly Dictionary<string, Procedure> procedures = new Dictionary<string, Procedure>();
        private readonly Dictionary<string, Topic> topics = new Dictionary<string, Topic>();
        private JsonSerializer serializer = new JsonSerializer();

        public WampRealm(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Only RegisterCallee and the typed GetSubject are provided through this object.
        /// WampSharp's realm service provider also offers callee proxies and publisher and
        /// subscriber registration.
        /// </summary>
        public IWampRealmServiceProvider Services => this;

        public event EventHandler<WampSessionCreatedEventArgs> SessionCreated;

        public event EventHandler<WampSessionCloseEventArgs> SessionClosed;

        internal static long NewId() => System.Threading.Interlocked.Increment(ref lastId);

        /// <summary>The serializer of the binding the last session used; published values are written with it.</summary>
        internal void UseSerializer(JsonSerializer s) => serializer = s;

        internal void OnSessionCreated(WampSession session, JObject details)
        {
            SessionCreated?.Invoke(this, new WampSessionCreatedEventArgs(session.Id, details));
        }

        internal void OnSessionClosed(WampSession session, string reason)
        {
            lock (topics)
                foreach (var t in topics.Values)
                    t.Subscribers.Remove(session);
            SessionClosed?.Invoke(this, new WampSessionCloseEventArgs(session.Id, reason));
        }

        public Task<IDisposable> RegisterCallee(object instance)
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));
            var type = instance.GetType();
            var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Concat(type.GetInterfaces().SelectMany(i => i.GetMethods()));
            var registered = new List<string>();
            lock (procedures)
            {
                foreach (var m in methods)
                {
                    var attribute = m.GetCustomAttribute<WampProcedureAttribute>(true);
                    if (attribute == null)
                        continue;
                    if (procedures.ContainsKey(attribute.Procedure))
                    {
                        if (procedures[attribute.Procedure].Instance == instance)
                            continue;
                        throw new InvalidOperationException("Procedure " + attribute.Procedure + " is already registered");
                    }
                    procedures[attribute.Procedure] = new Procedure { Instance = instance, Method = m };
                    registered.Add(attribute.Procedure);
                }
            }
            IDisposable registration = Disposable.Create(() =>
            {
                lock (procedures)
                    foreach (var p in registered)
                        procedures.Remove(p);
            });
            return Task.FromResult(registration);
        }

        public ISubject<TEvent> GetSubject<TEvent>(string topicUri)
        {
            return new WampSubject<TEvent>(this, topicUri);
        }

        internal Topic GetTopic(string uri)
        {
            lock (topics)
            {
                Topic topic;
                if (!topics.TryGetValue(uri, out topic))
                    topics[uri] = topic = new Topic { SubscriptionId = NewId() };
                return topic;
            }
        }

        internal long Subscribe(WampSession session, string uri)
        {
            var topic = GetTopic(uri);
            lock (topics)
                if (!topic.Subscribers.Contains(session))
                    topic.Subscribers.Add(session);
            return topic.SubscriptionId;
        }

        internal bool Unsubscribe(WampSession session, long subscriptionId)
        {
            lock (topics)
            {
                var topic = topics.Values.FirstOrDefault(t => t.SubscriptionId == subscriptionId);
                return topic != null && topic.Subscribers.Remove(session);
            }
        }

        /// <summary>Sends an EVENT to every subscriber (except <paramref name="exclude"/>); what a client published also goes to the subject's local observers.</summary>
        internal long Publish(string uri, JArray arguments, JObject argumentsKeywords, WampSession exclude, bool fromClient)
        {
            var topic = GetTopic(uri);
            long publicationId = NewId();
            List<WampSession> subscribers;
            List<Action<JToken, JsonSerializer>> observers;
            lock (topics)
            {
                subscribers = topic.Subscribers.Where(s => s != exclude).ToList();
                observers = topic.LocalObservers.ToList();
            }
            var message = new JArray(WampSession.EVENT, topic.SubscriptionId, publicationId, new JObject());
            if (arguments != null || argumentsKeywords != null)
                message.Add(arguments ?? new JArray());
            if (argumentsKeywords != null)
                message.Add(argumentsKeywords);
            foreach (var s in subscribers)
                s.Send(message);
            if (fromClient && arguments != null && arguments.Count > 0)
                foreach (var o in observers)
                    o(arguments[0], serializer);
            return publicationId;
        }

        internal Procedure FindProcedure(string uri)
        {
            lock (procedures)
            {
                Procedure p;
                return procedures.TryGetValue(uri, out p) ? p : null;
            }
        }

        internal JsonSerializer Serializer => serializer;

        private sealed class WampSubject<TEvent> : ISubject<TEvent>
        {
            private readonly WampRealm realm;
            private readonly string topicUri;

            public WampSubject(WampRealm realm, string topicUri)
            {
                this.realm = realm;
                this.topicUri = topicUri;
            }

            public void OnNext(TEvent value)
            {
                var token = value == null ? JValue.CreateNull() : JToken.FromObject(value, realm.Serializer);
                realm.Publish(topicUri, new JArray(token), null, null, false);
            }

            public void OnError(Exception error) { }

            public void OnCompleted() { }

            public IDisposable Subscribe(IObserver<TEvent> observer)
            {
                var topic = realm.GetTopic(topicUri);
                Action<JToken, JsonSerializer> handler = (token, s) => observer.OnNext(token.ToObject<TEvent>(s));
                lock (realm.topics)
                    topic.LocalObservers.Add(handler);
                return Disposable.Create(() =>
                {
                    lock (realm.topics)
                        topic.LocalObservers.Remove(handler);
                });
            }
        }
    }
}
