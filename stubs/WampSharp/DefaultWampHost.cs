// Stand-in for WampSharp's DefaultWampHost (WampSharp.Default): hosts the realms on a WebSocket
// endpoint such as "ws://127.0.0.1:8080" and routes WAMP v2 messages (HELLO/WELCOME, GOODBYE,
// CALL/RESULT/ERROR, SUBSCRIBE/UNSUBSCRIBE, PUBLISH/EVENT) in JSON between clients and the
// callees and subjects registered on the realms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using WampSharp.Binding;
using WampSharp.V2.Binding;
using WampSharp.V2.Realm;
using WampSharp.V2.Transport;

namespace WampSharp.V2
{
    public class DefaultWampHost : IWampHost
    {
        private readonly Uri location;
        private readonly List<IWampBinding> bindings;
        private readonly X509Certificate2 certificate;
        private readonly WampRealmContainer realms = new WampRealmContainer();
        private readonly List<WampSession> sessions = new List<WampSession>();
        private WebSocketListener listener;

        public DefaultWampHost(string location, IEnumerable<IWampBinding> bindings) : this(location, bindings, null) { }

        public DefaultWampHost(string location, IEnumerable<IWampBinding> bindings, X509Certificate2 certificate)
        {
            this.location = new Uri(location);
            this.bindings = (bindings ?? new IWampBinding[] { new JTokenJsonBinding() }).ToList();
            // Unlike WampSharp's default host, which can also serve the MessagePack binding, this
            // stub rejects a binding list that has no JTokenJsonBinding.
            if (!this.bindings.OfType<JTokenJsonBinding>().Any())
                throw new ArgumentException("Only the JSON binding (JTokenJsonBinding) is supported", nameof(bindings));
            this.certificate = certificate;
        }

        public IWampHostedRealmContainer RealmContainer => realms;

        public void Open()
        {
            if (listener != null)
                throw new InvalidOperationException("The host is already open");
            if (certificate == null && location.Scheme != "ws")
                throw new ArgumentException("A wss:// location needs a certificate");
            listener = new WebSocketListener(ResolveAddress(location.Host), location.Port, certificate,
                bindings.Select(b => b.Name).ToList(), OnConnection);
            listener.Start();
        }

        private static IPAddress ResolveAddress(string host)
        {
            if (host == "0.0.0.0" || host == "*" || host == "+")
                return IPAddress.Any;
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
                return IPAddress.Loopback;
            IPAddress address;
            if (IPAddress.TryParse(host.Trim('[', ']'), out address))
                return address;
            return Dns.GetHostAddresses(host).First(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
        }

        private void OnConnection(WebSocketConnection connection)
        {
            // The subprotocol the client negotiated is ignored here: every session is served with
            // the JSON binding's serializer, even if the client chose another offered binding.
            var binding = bindings.OfType<JTokenJsonBinding>().First();
            var session = new WampSession(connection, binding.Serializer, realms);
            lock (sessions)
                sessions.Add(session);
            connection.Closed += () =>
            {
                lock (sessions)
                    sessions.Remove(session);
            };
        }

        public void Dispose()
        {
            listener?.Stop();
            listener = null;
            List<WampSession> open;
            lock (sessions)
                open = sessions.ToList();
            foreach (var s in open)
                s.Close("wamp.close.system_shutdown");
        }
    }

    internal sealed class WampRealmContainer : IWampHostedRealmContainer
    {
        private readonly Dictionary<string, WampRealm> realms = new Dictionary<string, WampRealm>();

        public IWampHostedRealm GetRealmByName(string name) => GetRealm(name);

        internal WampRealm GetRealm(string name)
        {
            lock (realms)
            {
                WampRealm realm;
                if (!realms.TryGetValue(name, out realm))
                    realms[name] = realm = new WampRealm(name);
                return realm;
            }
        }
    }
}
