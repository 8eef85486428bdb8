// Stand-in for a WampSharp router session: one client connection, reading WAMP v2 JSON messages
// and answering them on behalf of the realm it joined.
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WampSharp.V2.Realm;
using WampSharp.V2.Transport;

namespace WampSharp.V2
{
    internal sealed class WampSession
    {
        internal const int HELLO = 1, WELCOME = 2, ABORT = 3, GOODBYE = 6, ERROR = 8, PUBLISH = 16, PUBLISHED = 17,
            SUBSCRIBE = 32, SUBSCRIBED = 33, UNSUBSCRIBE = 34, UNSUBSCRIBED = 35, EVENT = 36, CALL = 48, RESULT = 50;

        private static readonly Random random = new Random();
        private readonly WebSocketConnection connection;
        private readonly JsonSerializer serializer;
        private readonly WampRealmContainer realms;
        private WampRealm realm;
        private string closeReason;

        public WampSession(WebSocketConnection connection, JsonSerializer serializer, WampRealmContainer realms)
        {
            this.connection = connection;
            this.serializer = serializer;
            this.realms = realms;
            lock (random)
                Id = (long)(random.NextDouble() * (1L << 53)) + 1;
            connection.MessageReceived += OnMessage;
            connection.Closed += OnClosed;
        }

        public long Id { get; private set; }

        public void Send(JArray message)
        {
            try { connection.Send(message.ToString(Formatting.None)); }
            catch (Exception) { connection.Close(); }
        }

        public void Close(string reason)
        {
            if (realm != null)
                Send(new JArray(GOODBYE, new JObject(), reason));
            closeReason = reason;
            connection.Close();
        }

        private void OnClosed()
        {
            var r = realm;
            realm = null;
            r?.OnSessionClosed(this, closeReason);
        }

        private void OnMessage(string text)
        {
            JArray message;
            try { message = JArray.Parse(text); }
            catch (JsonException) { Abort("wamp.error.protocol_violation"); return; }
            int type = message.Count > 0 && message[0].Type == JTokenType.Integer ? (int)message[0] : -1;

            if (realm == null)
            {
                if (type == HELLO && message.Count >= 3 && message[1].Type == JTokenType.String)
                    OnHello((string)message[1], message[2] as JObject ?? new JObject());
                else
                    Abort("wamp.error.protocol_violation");
                return;
            }

            switch (type)
            {
                case GOODBYE:
                    closeReason = message.Count > 2 ? (string)message[2] : null;
                    Send(new JArray(GOODBYE, new JObject(), "wamp.close.goodbye_and_out"));
                    connection.Close();
                    break;
                case SUBSCRIBE:
                    Send(new JArray(SUBSCRIBED, message[1], realm.Subscribe(this, (string)message[3])));
                    break;
                case UNSUBSCRIBE:
                    if (realm.Unsubscribe(this, (long)message[2]))
                        Send(new JArray(UNSUBSCRIBED, message[1]));
                    else
                        Send(new JArray(ERROR, UNSUBSCRIBE, message[1], new JObject(), "wamp.error.no_such_subscription"));
                    break;
                case PUBLISH:
                    OnPublish(message);
                    break;
                case CALL:
                    Task.Run(() => OnCall(message));
                    break;
                case ABORT:
                    connection.Close();
                    break;
                // Client REGISTER, UNREGISTER, YIELD and INTERRUPT messages land here and abort
                // the session with protocol_violation. A WampSharp router instead lets clients
                // register their own procedures as callees.
                default:
                    Abort("wamp.error.protocol_violation");
                    break;
            }
        }

        private void Abort(string reason)
        {
            closeReason = reason;
            Send(new JArray(ABORT, new JObject(), reason));
            connection.Close();
        }

        private void OnHello(string realmName, JObject details)
        {
            realm = realms.GetRealm(realmName);
            realm.UseSerializer(serializer);
            var roles = new JObject(new JProperty("broker", new JObject()), new JProperty("dealer", new JObject()));
            Send(new JArray(WELCOME, Id, new JObject(new JProperty("roles", roles))));
            realm.OnSessionCreated(this, details);
        }

        private void OnPublish(JArray message)
        {
            var options = message[2] as JObject ?? new JObject();
            var publicationId = realm.Publish((string)message[3],
                message.Count > 4 ? message[4] as JArray : null,
                message.Count > 5 ? message[5] as JObject : null,
                (bool?)options["exclude_me"] == false ? null : this, true);
            if ((bool?)options["acknowledge"] == true)
                Send(new JArray(PUBLISHED, message[1], publicationId));
        }

        private async Task OnCall(JArray message)
        {
            var requestId = message[1];
            var uri = (string)message[3];
            var arguments = message.Count > 4 ? message[4] as JArray ?? new JArray() : new JArray();
            var keywords = message.Count > 5 ? message[5] as JObject : null;
            var procedure = realm?.FindProcedure(uri);
            if (procedure == null)
            {
                Send(new JArray(ERROR, CALL, requestId, new JObject(), "wamp.error.no_such_procedure"));
                return;
            }

            var method = procedure.Method;
            var parameters = method.GetParameters();
            var values = new object[parameters.Length];
            try
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    var p = parameters[i];
                    JToken token = i < arguments.Count ? arguments[i] : keywords?[p.Name];
                    if (token != null)
                        values[i] = token.ToObject(p.ParameterType, serializer);
                    else if (p.HasDefaultValue)
                        values[i] = p.DefaultValue;
                    else
                        throw new ArgumentException("Missing argument " + p.Name);
                }
            }
            catch (Exception ex)
            {
                Send(new JArray(ERROR, CALL, requestId, new JObject(), "wamp.error.invalid_argument", new JArray(ex.Message)));
                return;
            }

            try
            {
                object result = method.Invoke(procedure.Instance, values);
                var returnType = method.ReturnType;
                bool hasResult = returnType != typeof(void) && returnType != typeof(Task);
                if (result is Task task)
                {
                    await task.ConfigureAwait(false);
                    result = hasResult ? returnType.GetProperty("Result").GetValue(task) : null;
                }
                var reply = new JArray(RESULT, requestId, new JObject());
                if (hasResult)
                    reply.Add(new JArray(result == null ? JValue.CreateNull() : JToken.FromObject(result, serializer)));
                Send(reply);
            }
            catch (Exception ex)
            {
                while ((ex is TargetInvocationException || ex is AggregateException) && ex.InnerException != null)
                    ex = ex.InnerException;
                // Every callee exception becomes wamp.error.runtime_error, with its message as the
                // only argument. WampSharp instead sends the error URI, details and arguments
                // carried by a WampException that the callee throws.
                Send(new JArray(ERROR, CALL, requestId, new JObject(), "wamp.error.runtime_error", new JArray(ex.Message)));
            }
        }
    }
}
