// The chat service stand-in's listeners and dispatch: the identity provider's and the cluster's
// WebSocket endpoint ("/device" on a port each), the e-mails' confirmation links (/confirm/<token>)
// on the identity provider's port, the cluster's REST calls (/a/api/0/…), the blobs
// (/blob/<hash>), the published apps' pages (/apps/<app>/…) and the search services' pictures
// (/searches/<kind>/<file>) on the cluster's port, the configuration file that points the client
// at them, and each request handed to the handler of its type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Core;
using Gartevia;
using Newtonsoft.Json;

namespace ChatServer
{
    public partial class ChatService : IDisposable
    {
        // The one cluster of this stand-in, the name accounts and the configuration carry.
        public const string ClusterName = "ONE";

        readonly HttpListener _Listener = new HttpListener();
        readonly Dictionary<Type, Func<Session, object, object>> _Handlers = new Dictionary<Type, Func<Session, object, object>>();
        readonly List<Session> _Sessions = new List<Session>();
        readonly Store _Store;
        readonly int _IdpPort, _ClusterPort;
        // The map web service's stand-in (ChatService.Maps.cs), reached as the client's web proxy.
        public readonly int MapPort = FreePort();
        bool _Changed;

        // Where the console lines go (the PINs among them).
        public Action<string> Print = Console.WriteLine;
        public readonly string ConfigurationPath;
        public readonly ClusterIdentities Configuration;

        State State { get { return _Store.State; } }

        // Takes the configuration the data folder holds, or writes one with two free ports on
        // this machine and a new session template and handshake: the client reads it at start
        // (APP_SERVICE_CONFIG), so a restart keeps it.
        public ChatService(string dataFolder)
        {
            Directory.CreateDirectory(dataFolder);
            _Store = new Store(dataFolder);
            ConfigurationPath = Path.GetFullPath(Path.Combine(dataFolder, "service-config.json"));
            if (!File.Exists(ConfigurationPath))
            {
                var keys = new LDPublicKeys
                {
                    ClusterEndpoints = new Dictionary<string, List<Uri>> { { ClusterName, new List<Uri> { new Uri("http://127.0.0.1:" + FreePort()) } } },
                    ClusterKeys = new Dictionary<string, byte[]> { { ClusterName, new byte[32] } },
                    DefaultCluster = ClusterName,
                    IdpEndpoints = new List<Uri> { new Uri("http://127.0.0.1:" + FreePort()) },
                    IdpAuthnRequirement = GarteviaStrength.Required,
                    SessionTemplate = System.Security.Cryptography.RandomNumberGenerator.GetBytes(32),
                    Handshake = System.Security.Cryptography.RandomNumberGenerator.GetBytes(32),
                };
                File.WriteAllText(ConfigurationPath, JsonConvert.SerializeObject(keys, Formatting.Indented));
            }
            Configuration = new ClusterIdentities(File.OpenRead(ConfigurationPath));
            _IdpPort = Configuration.IdpEndpoints[0].Port;
            _ClusterPort = Configuration.ClusterEndpoints[ClusterName][0].Port;
            _Listener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", _IdpPort));
            _Listener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", _ClusterPort));
            // A proxied request names the host it is for, so only a prefix for any host takes it.
            _Listener.Prefixes.Add(String.Format("http://*:{0}/", MapPort));
            LoadAuthority(dataFolder);
            RegisterAccountHandlers();
            RegisterFeedHandlers();
            RegisterPeripheralHandlers();
            RegisterChallengeHandlers();
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start()
        {
            lock (_Store)
            {
                // The account feedback goes to, made once.
                if (State.FeedbackAccount == null)
                {
                    var feedback = NewAccount();
                    feedback.Name = "Feedback";
                    State.FeedbackAccount = feedback.Id;
                }
                LoadStickerPacks();
                LoadApps();
                _Store.Save();
            }
            _Listener.Start();
            Task.Run(Serve);
            _Proxy.Start();
            Task.Run(ServeProxy);
        }

        public void Dispose()
        {
            _Listener.Close();
            _Proxy.Stop();
        }

        async Task Serve()
        {
            while (_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _Listener.GetContextAsync();
                }
                catch (Exception) when (!_Listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Accept(context));
            }
        }

        async Task Accept(HttpListenerContext context)
        {
            try
            {
                var cluster = context.Request.LocalEndPoint.Port == _ClusterPort;
                if (context.Request.IsWebSocketRequest && context.Request.Url.AbsolutePath == "/device")
                {
                    var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
                    await new Session(this, socket, cluster, context.Request.RemoteEndPoint.Address.ToString()).Run();
                    return;
                }
                var path = context.Request.Url.AbsolutePath;
                var body = new MemoryStream();
                await context.Request.InputStream.CopyToAsync(body);
                int status;
                byte[] answer;
                string type;
                lock (_Store)
                {
                    _Changed = false;
                    if (cluster && path.StartsWith("/blob/"))
                        status = Blob(context.Request.HttpMethod, path.Substring(6), body.ToArray(), context.Request.ContentType, out answer, out type);
                    else if (cluster && path.StartsWith("/apps/"))
                        status = FolderFile(AppsFolder, path.Substring(6), out answer, out type);
                    else if (cluster && path.StartsWith("/searches/"))
                        status = FolderFile(SearchesFolder, path.Substring(10), out answer, out type);
                    else if (cluster && path.StartsWith("/a/api/0/"))
                        status = Rest(context.Request.HttpMethod, path.Substring(9), body.ToArray(), out answer, out type);
                    else if (context.Request.LocalEndPoint.Port == _IdpPort && path.StartsWith("/confirm/"))
                        status = ConfirmEmail(path.Substring(9), out answer, out type);
                    else if (context.Request.LocalEndPoint.Port == MapPort)
                        status = OutsideService(context.Request, body.ToArray(), out answer, out type);
                    else
                        status = NotFound(out answer, out type);
                    if (_Changed)
                        _Store.Save();
                }
                context.Response.StatusCode = status;
                context.Response.ContentType = type;
                await context.Response.OutputStream.WriteAsync(answer);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Print("Failed on " + context.Request.Url + ": " + e);
                context.Response.Abort();
            }
        }

        static int NotFound(out byte[] answer, out string type)
        {
            answer = Encoding.UTF8.GetBytes("NotSupported");
            type = "text/plain";
            return 404;
        }

        void On<T>(Func<Session, T, object> handler)
        {
            _Handlers[typeof(T)] = (session, request) => handler(session, (T)request);
        }

        // Answers a request on the request's own session: an empty "=" where the handler gives
        // nothing, its value where it gives an LDSimpleResponse, else the response slot of the
        // type it gives.
        public void Handle(Session session, LDRequestContainerBase request, LDResponseContainerBase response)
        {
            var call = Slots.Find(request);
            Func<Session, object, object> handler;
            if (call == null || !_Handlers.TryGetValue(call.GetType(), out handler))
                throw new Refusal("NotSupported", call == null ? "no request" : call.GetType().Name);
            object result;
            lock (_Store)
            {
                _Changed = false;
                try
                {
                    result = handler(session, call);
                }
                finally
                {
                    if (_Changed)
                        _Store.Save();
                }
            }
            if (result == null)
                response.Simple = new LDSimpleResponse();
            else if (result is LDSimpleResponse)
                response.Simple = (LDSimpleResponse)result;
            else
                Slots.Put(response, result);
        }

        static LDSimpleResponse Value(object value)
        {
            return new LDSimpleResponse { Value = value };
        }

        void Changed()
        {
            _Changed = true;
        }

        public void Connected(Session session)
        {
            lock (_Sessions)
                _Sessions.Add(session);
        }

        public void Disconnected(Session session)
        {
            lock (_Sessions)
                _Sessions.Remove(session);
        }

        // The account the session's device is bound to, or null.
        public string AccountOf(Session session)
        {
            string account;
            if (session.DeviceKey == null || !State.Devices.TryGetValue(Convert.ToBase64String(session.DeviceKey), out account))
                return null;
            return account;
        }

        // The account of a cluster session, which every cluster request needs.
        Account Me(Session session)
        {
            var account = AccountOf(session);
            if (account == null)
                throw new Refusal("Unauthorized", "this device has no account");
            return State.Accounts[account];
        }

        // The sessions that take pushes, on the cluster or the identity provider, of an account's
        // devices.
        IEnumerable<Session> SessionsOf(string account, bool cluster = true)
        {
            lock (_Sessions)
                return _Sessions.Where(s => s.Cluster == cluster && AccountOf(s) == account).ToList();
        }

        IEnumerable<Session> SessionsOfDevice(byte[] deviceKey)
        {
            lock (_Sessions)
                return _Sessions.Where(s => !s.Cluster && s.DeviceKey != null && s.DeviceKey.SequenceEqual(deviceKey)).ToList();
        }

        // The request slots of the containers, by reflection as the client's encoder finds them:
        // a protocol is a field whose type's name ends in "Protocol", and its slots are its fields.
        static class Slots
        {
            static readonly Dictionary<Type, List<KeyValuePair<FieldInfo, FieldInfo[]>>> _Protocols = new Dictionary<Type, List<KeyValuePair<FieldInfo, FieldInfo[]>>>();

            static List<KeyValuePair<FieldInfo, FieldInfo[]>> Of(Type container)
            {
                lock (_Protocols)
                {
                    List<KeyValuePair<FieldInfo, FieldInfo[]>> protocols;
                    if (!_Protocols.TryGetValue(container, out protocols))
                    {
                        _Protocols[container] = protocols = container.GetFields(BindingFlags.Public | BindingFlags.Instance)
                            .Where(f => f.FieldType.Name.EndsWith("Protocol"))
                            .Select(f => new KeyValuePair<FieldInfo, FieldInfo[]>(f, f.FieldType.GetFields(BindingFlags.Public | BindingFlags.Instance)))
                            .ToList();
                    }
                    return protocols;
                }
            }

            public static object Find(object container)
            {
                foreach (var protocol in Of(container.GetType()))
                {
                    var slots = protocol.Key.GetValue(container);
                    if (slots == null)
                        continue;
                    foreach (var slot in protocol.Value)
                    {
                        var value = slot.GetValue(slots);
                        if (value != null)
                            return value;
                    }
                }
                return null;
            }

            public static void Put(object container, object value)
            {
                foreach (var protocol in Of(container.GetType()))
                {
                    var slot = protocol.Value.FirstOrDefault(f => f.FieldType == value.GetType());
                    if (slot == null)
                        continue;
                    var slots = Activator.CreateInstance(protocol.Key.FieldType);
                    slot.SetValue(slots, value);
                    protocol.Key.SetValue(container, slots);
                    return;
                }
                throw new InvalidOperationException("no slot for " + value.GetType());
            }
        }
    }
}
