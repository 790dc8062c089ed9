/*
 * Runs request/response calls and server pushes over one websocket connection to a randomly chosen
 * endpoint of a cluster or the identity provider. A background Handler loop connects only while
 * some caller holds interest, starts KeepAlive and Authenticate, then reads messages: responses
 * complete the pending call with the same sequence number, and pushes go to the Push event and are
 * acknowledged. Calls first await the current authentication task and then send under the _Pending
 * lock. That lock also guards the socket, session and authentication tasks, sequence counter and
 * ciphers. SafeClose replaces all of these with fresh ones, so each connection forms a new
 * session.
 */
using ModernWebSocket;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Security.Cryptography;
using Chaos.NaCl;
using Chaos.NaCl.Internal;
using System.Runtime.CompilerServices;
namespace Core.Messaging
{
    public partial class WsRpcClient<RequestContainer, ResponseContainer>
        where RequestContainer : Gartevia.LDRequestContainerBase, new()
		where ResponseContainer : Gartevia.LDResponseContainerBase, new()
    {
        /// <summary>
        /// Endpoint picked once in the constructor; every reconnect goes to this same address.
        /// </summary>
        private readonly Uri Uri;

        INativeWebSocket _Socket;
        /// <summary>
        /// Number of callers that currently want the connection up; the Handler only connects while
        /// this is above zero.
        /// </summary>
        volatile int _Interested;
        /// <summary>
        /// Wakes the Handler when interest rises; always set under the _Pending lock, so the
        /// Handler's reset-and-recheck cannot miss a wake-up.
        /// </summary>
        AsyncManualResetEvent _HandlerEvent = new AsyncManualResetEvent();
        readonly Task _HandlerTask;
        volatile bool _Abort = false;

        /// <summary>
        /// Calls awaiting a reply, keyed by the SequenceNumber they were sent with; guarded by its
        /// own lock, which also guards the connection state.
        /// </summary>
        Dictionary<long, TaskCompletionSource<ResponseContainer>> _Pending = new Dictionary<long, TaskCompletionSource<ResponseContainer>>();
        long _NextPushRequestId = -1, _NextRequestId = 1;
        byte[] _ServerPublicKey;
        byte[] _ClientPrivateKey, _ClientPublicKey;

        Random _Random = new Random();

        Gartevia.ClusterIdentities _ClusterConfiguration;

        /// <summary>
        /// Completes once the current connection's handshake is done; replaced by a new one on
        /// every SafeClose.
        /// </summary>
        TaskCompletionSource<object> _Authenticated;
        string _Target;
        bool _Used;

        /// <summary>
        /// Completes (with null) when the current connection closes; callers keep this task as the
        /// identity of the session they joined.
        /// </summary>
        TaskCompletionSource<object> _SessionCompletion;

        /// <summary>
        /// Cipher parameters for the current session; the encryptor and decryptor stay null until
        /// the handshake succeeds, and until then messages are sent and read unencrypted.
        /// </summary>
        Aes _Cipher;
        ICryptoTransform _Encryptor, _Decryptor;

        WsRpcEncoder<RequestContainer, ResponseContainer> _Encoder;
        readonly Core.Util.ExponentialBackoff _Backoff;
        readonly string _Cluster;

        public delegate void PushDelegate(object push);
        public event PushDelegate Push = delegate { };
        public delegate void UnknownPushDelegate();
        UnknownPushDelegate UnknownPush = delegate { };
        public delegate void DisconnectedDelegate();
        public event DisconnectedDelegate Disconnected = delegate { };

        public long? LastRtt { get; private set; }
        public long ServerTimeDelta { get; private set; }
        public long? LastServerTimestamp { get; private set; }

        /// <summary>
        /// Flips the process-wide transport preference and saves it, so the next connect attempt of
        /// every instance uses the other scheme.
        /// </summary>
        static void ToggleSsl() {
            _UseSsl = !_UseSsl;
            AppPreferences.Load().Edit().Set<bool>("UseSsl", _UseSsl).Save();
        }

        /// <summary>
        /// Wire envelope: a message carries either a request under "q" (a call or a push) or a
        /// response under "r".
        /// </summary>
        [DataContract]
        class RpcWrapper<T2, T3> where T2 : Gartevia.LDRequestContainerBase, new()
        {
            [DataMember(Name = "q")] public T2 Request;
            [DataMember(Name = "r")] public T3 Response;
        }
        /// <summary>
        /// Derives the client public key from the private key, picks a random endpoint and the
        /// matching server key, then starts the Handler, which stays idle until interest is taken.
        /// </summary>
        public WsRpcClient(string cluster, string target, Gartevia.ClusterIdentities clusterConfiguration, byte[] clientPrivateKey, WsRpcEncoder<RequestContainer, ResponseContainer> encoder)
        {
			_Backoff = Pipeline.CreateNetworkBackoff();
            // Reads the saved preference into the static flag, overwriting whatever another
            // instance toggled in memory.
            _UseSsl = AppPreferences.Load().Get<bool>("UseSsl", false);
            _Cipher = Aes.Create();
            _Cipher.KeySize = 128;
            _Cipher.Mode = CipherMode.CBC;
            _Cipher.Padding = PaddingMode.None;
            _Encoder = encoder;

            _ClusterConfiguration = clusterConfiguration;
            _ClientPrivateKey = clientPrivateKey;
            _ClientPublicKey = new byte[MontgomeryCurve25519.PublicKeySizeInBytes];
            // Curve25519 public key is the scalar multiplication of the private key by the base
            // point.
            Ed25519Ref10.MontgomeryOperations.scalarmult(_ClientPublicKey, 0, clientPrivateKey, 0, MontgomeryCurve25519.BasePoint, 0);
            if (cluster == "idp")
            {
                // The "idp" cluster uses the identity-provider endpoints and key; any other name
                // must be present in ClusterEndpoints and ClusterPublicKeys or the lookup throws.
                Uri = clusterConfiguration.IdpEndpoints[_Random.Next(clusterConfiguration.IdpEndpoints.Count)];
                _ServerPublicKey = clusterConfiguration.IdpPublicKey;
            }
            else
            {
                Uri = clusterConfiguration.ClusterEndpoints[cluster][_Random.Next(clusterConfiguration.ClusterEndpoints[cluster].Count)];
                _ServerPublicKey = clusterConfiguration.ClusterPublicKeys[cluster];
            }
            _Target = target;
            _Cluster = cluster;


            _Socket = new NativeWebSocket();
            _SessionCompletion = new TaskCompletionSource<object>();
            // Session and authentication tasks may fault with nobody awaiting them, so their
            // exceptions are marked observed.
            _SessionCompletion.Task.IgnoreExceptions();
            SessionCounter = 1;
            _Authenticated = new TaskCompletionSource<object>();
            _Authenticated.Task.IgnoreExceptions();

            _HandlerTask = Task.Run(() => Handler(Uri));
        }

        /// <summary>
        /// Starts at 1 and rises by one each time SafeClose retires a connection.
        /// </summary>
        public int SessionCounter {
            get;
            private set;
        }

        /// <summary>
        /// Sets the abort flag before closing so SafeClose faults the fresh authentication task
        /// with AbortedException; the added interest wakes the Handler so it sees the flag and
        /// leaves its loop.
        /// </summary>
        public void Abort() {
            _Abort = true;
            SafeClose(_Socket, 1000, "goodnight");
            IncrementInterest();
        }

        /// <summary>
        /// Makes sure the socket is up for the requests that follow (sign-up's): an interest taken
        /// and let go again, which keeps the connection for DecrementInterest's grace period.
        /// </summary>
        public void CreateSession() {
            IncrementInterest();
            DecrementInterest();
        }

        /// <summary>
        /// Setting the event inside the lock pairs with the Handler's check-then-reset, which is
        /// made under the same lock.
        /// </summary>
        public void IncrementInterest() {
            lock (_Pending)
            {
                ++_Interested;
                _HandlerEvent.Set();
            }
        }

        /// <summary>
        /// Releases interest only after 15 seconds, so a quickly following call reuses the open
        /// connection. When the count reaches zero the socket that was current at that moment is
        /// closed and the result is true; a socket created later is not touched.
        /// </summary>
        public Task<bool> DecrementInterest() {
            return Task.Run(async() => {
                await Task.Delay(TimeSpan.FromSeconds(15));
                var wasDisconnected = false;
                INativeWebSocket retSocket;
                lock (_Pending)
                {
                    retSocket = _Socket;
                    if (--_Interested == 0) wasDisconnected = true;
                }
                if (wasDisconnected)
                {
                    SafeClose(retSocket, 1000, "goodbye");
                }
                return wasDisconnected;
            });
        }

        /// <summary>
        /// Resolves the reply in a fixed order: a Simple value first, then for each response
        /// protocol the first non-null container and, within it, the first non-null field. That
        /// value is cast to TResult, so a type mismatch throws InvalidCastException; when nothing
        /// matches, the whole response is serialized into an UnparseableException.
        /// </summary>
        public async Task<TResult> Call<TResult>(object arg) {
            var req = _Encoder.EncodeCall(arg);
            var resp = await CallEncoded(req);
            if (resp.Simple != null) return (TResult)resp.Simple.Value;
            foreach (var mapping in _Encoder.ResponseProtocolMappings)
            {
                var container = mapping.Value.GetValue(resp);
                if (container == null) continue;
                foreach (var subMapping in _Encoder.ResponseMappings[container.GetType()]) {
                    var innerValue = subMapping.Value.GetValue(container);
                    if (innerValue == null) continue;
                    return (TResult)innerValue;
                }
            }
            throw new UnparseableException(String.Format("Failed to find valid response: {0}", JsonUtils.SerializeObject(resp)));
        }

        public async Task<object> Call(object arg) {
            var req = _Encoder.EncodeCall(arg);
            var resp = await CallEncoded(req);

            // Only a Simple value is read here; replies carried in protocol containers need the
            // generic overload.
            return resp.Simple.Value;
        }

        /// <summary>
        /// The token only cancels the wait for authentication; once the request is sent, the
        /// returned session task completes when the connection closes, and the caller uses that to
        /// know the subscription is gone.
        /// </summary>
        public async Task<Task<object>> CallForSubscription(object arg, CancellationToken cancellationToken) {
            var req = _Encoder.EncodeCall(arg);
            Task<object> authenticated;
            Task<object> session;
            lock (_Pending)
            {
                authenticated = _Authenticated.Task;
                session = _SessionCompletion.Task;
            }

            var tcs = new TaskCompletionSource<object>();
            // Cancellation completes a private task, so WhenAny below returns it instead of the
            // authentication task.
            cancellationToken.Register(tcs.SetCanceled);
            if (await Task.WhenAny(authenticated, tcs.Task) != authenticated) throw new OperationCanceledException(cancellationToken);
            await authenticated;
            var resp = await CallImmediate(req, session);
            return session;
        }

        /// <summary>
        /// Hands the pushes of the current session to the handlers of services, chosen by the
        /// push type's JsonTypeName, after sending arg (if any) in that session. Returns the
        /// session, which completes when its connection ends; the handlers go with it.
        /// </summary>
        public async Task<Task<object>> CallForServices(object arg, Dictionary<string, Action<object>> services) {
            Task<object> authenticated;
            Task<object> session;
            lock (_Pending)
            {
                authenticated = _Authenticated.Task;
                session = _SessionCompletion.Task;
            }
            // Pushes are routed by the static JsonTypeName field of their runtime type; a push
            // type without that field, or with a name missing from services, is ignored by this
            // route.
            PushDelegate route = push => {
                var name = push.GetType().GetField("JsonTypeName");
                Action<object> handler;
                if (name != null && services.TryGetValue((string)name.GetValue(null), out handler)) handler(push);
            };
            Push += route;
            try {
                await authenticated;
                if (arg != null) await CallImmediate(_Encoder.EncodeCall(arg), session);
            } catch {
                Push -= route;
                throw;
            }
            // Unhooks the route when the session ends, so handlers never receive pushes from a
            // later connection.
            session.ContinueWith(t => Push -= route);
            return session;
        }

        public async Task CallInSession(object arg, Task<object> sessionTask) {
            // Rejects the call at once if the session has already been replaced; CallImmediate
            // checks again under the lock in case it is replaced in between.
            if (sessionTask != _SessionCompletion.Task) throw new OperationCanceledException();
            var req = _Encoder.EncodeCall(arg);
            var resp = await CallImmediate(req, sessionTask);
        }

        public async Task<TResult> CallInSession<TResult>(object arg, Task<object> sessionTask) {
            if (sessionTask != _SessionCompletion.Task) throw new OperationCanceledException();
            var req = _Encoder.EncodeCall(arg);
            var resp = await CallImmediate(req, sessionTask);
            if (resp.Simple != null) return (TResult)resp.Simple.Value;
            foreach (var mapping in _Encoder.ResponseProtocolMappings)
            {
                var container = mapping.Value.GetValue(resp);
                if (container == null) continue;
                foreach (var subMapping in _Encoder.ResponseMappings[container.GetType()]) {
                    var innerValue = subMapping.Value.GetValue(container);
                    if (innerValue == null) continue;
                    return (TResult)innerValue;
                }
            }
            throw new UnparseableException(String.Format("Failed to find valid response: {0}", JsonUtils.SerializeObject(resp)));
        }

        /// <summary>
        /// Pings on the given connection until it fails. Each ping reports the previous round trip
        /// and asks the server to expect the next one after 28 seconds; a reply later than 20
        /// seconds closes the socket.
        /// </summary>
        async void KeepAlive(INativeWebSocket socket, Task<object> sessionComplete) {
            var pingDelaMs = 28000;
            try {
                for (var i = 0; true; ++i)
                {
                    var req = new RequestContainer();
                    req.Ping = new Gartevia.LDPingRequest();
                    req.Ping.NextPingDelayMs = pingDelaMs;
                    req.Ping.LastRtt = LastRtt;
                    var sent = JavaMilliTime.Now;
                    var call = CallImmediate(req, sessionComplete);
                    var timeoutTask = Task.Delay(TimeSpan.FromMilliseconds(20000));
                    if (timeoutTask == await Task.WhenAny(call, timeoutTask))
                    {
                        Logger.WriteLine("Terminating connection because of failed keep alive");
                        // A timeout on the very first ping flips the transport preference, the
                        // same reaction as to a connect that fails while the network is up.
                        if (i == 0) ToggleSsl();
                        // The abandoned call stays pending until SafeClose faults it, so its
                        // exception is marked observed.
                        call.IgnoreExceptions();
                        SafeClose(socket, 1002, "PingTimeoutRanout");
                        break;
                    }
                    var resp = await call;
                    var recv = JavaMilliTime.Now;
                    LastRtt = recv - sent;
                    LastServerTimestamp = resp.Ping.UtcMillis;
                    // Example: sent 1000, received 1200, so RTT 200; server clock 5000 gives a
                    // delta of 5000 − 1200 + 200 = 4000. A null server time makes the whole
                    // expression null, giving 0.
                    ServerTimeDelta = (resp.Ping.UtcMillis - recv + LastRtt) ?? 0;
                    Logger.WriteLine("keep alive rtt {0} server time delta {1}", LastRtt, ServerTimeDelta);
                    await Task.Delay(TimeSpan.FromMilliseconds(pingDelaMs));
                }
            } catch (Exception ex) {
                SafeClose(socket, 1002, "PingTimeoutFailure");
                Logger.WriteLine("keep alive ended last rtt {0}: {1}", LastRtt, ex.Message);
            }
        }

        /// <summary>
        /// Captures the authentication and session tasks together under the lock, so the request
        /// can only go out on the session it waited for.
        /// </summary>
        public async Task<ResponseContainer> CallEncoded(RequestContainer req) {
            Task<object> authenticated;
            Task<object> session;
            lock (_Pending)
            {
                authenticated = _Authenticated.Task;
                session = _SessionCompletion.Task;
            }
            await authenticated;
            return await CallImmediate(req, session);
        }

        async Task<ResponseContainer> CallImmediate(RequestContainer req, Task<object> onlyIfIsThisSession){

            var tcs = new TaskCompletionSource<ResponseContainer>();
            // Refuses to run on a thread that holds the _Pending lock, since a continuation
            // resumed inside a locked region would otherwise send and register from there.
            if (Monitor.IsEntered(_Pending)) throw new Exception("Synchronous completion triggered lock violation");
            try
            {
                Task send;
                // Encode with request SequenceNumber
                lock (_Pending)
                {
                    // A null session skips the check; otherwise the request fails if the
                    // connection it was meant for has already been replaced.
                    if (onlyIfIsThisSession != null && onlyIfIsThisSession != _SessionCompletion.Task) throw new OperationCanceledException();
                    (req as Gartevia.LDRequestContainerBase).SequenceNumber = _NextRequestId++;
                    // Mark pending
                    _Pending.Add(req.SequenceNumber, tcs);
                    // Numbering, registering, encrypting and sending all happen in one locked
                    // section, so messages reach the socket in the order they were numbered and
                    // encrypted.
                    var rpcEncoded = new RpcWrapper<RequestContainer, ResponseContainer> { Request = req };
                    if (_Encryptor != null)
                    {
                        send = _Socket.Send(Encrypt(JsonUtils.SerializeSmile(rpcEncoded)));
                    }
                    else
                    {
                        send = _Socket.Send(JsonUtils.SerializeSmile(rpcEncoded));
                    }
                }
                await send;
            }
            catch (Exception ex)
            {
                // The request stays in _Pending after a failed send; SafeClose will fault it
                // later, and that exception is marked observed here.
                tcs.Task.IgnoreExceptions();
                throw new GarteviaNetworkException(ex);
            }

            var resp = await tcs.Task;

            // An ErrorCode becomes an ApiException; a reply with only ErrorDetail becomes
            // UnkownServerException.
            if (resp.ErrorCode != null) throw new ApiException(resp.ErrorCode, resp.ErrorDetail);
            if (resp.ErrorDetail != null) throw new UnkownServerException(resp.ErrorDetail);
            return resp;
        }

        /// <summary>
        /// Encrypts 16-byte blocks with no cipher padding and fills the final partial block with
        /// 0xff bytes. Example: 37 bytes gives simpleSize 32, an output of 48 bytes, and a last
        /// block of 5 data bytes followed by 11 bytes of 0xff.
        /// </summary>
        byte[] Encrypt(byte[] d) {
            var simpleSize = d.Length & ~15;
            var encrypted = new byte[(d.Length + 15) & ~15];
            for (var i = 0; i < simpleSize; i += 16)
            {
                _Encryptor.TransformBlock(d, i, 16, encrypted, i);
            }
            if (d.Length != simpleSize) {
                var lastBlock = new byte[16];
                for (var i = 0; i < (d.Length - simpleSize); ++i) lastBlock[i] = d[simpleSize + i];
                for (var i = d.Length - simpleSize; i < 16; ++i) lastBlock[i] = 0xff;
                _Encryptor.TransformBlock(lastBlock, 0, 16, encrypted, simpleSize);
            }
            return encrypted;
        }

        /// <summary>
        /// Replies must be whole 16-byte blocks, e.g. 48 bytes is decrypted and 50 throws
        /// CorruptResponse. Any 0xff fill in the last block is passed on to the deserializer
        /// unchanged.
        /// </summary>
        byte[] Decrypt(byte[] d) {
            if ((d.Length & 15) != 0) throw new ApiException("CorruptResponse", String.Format("reply size {0}", d.Length));
            var decrypted = new byte[d.Length];
            for (var i = 0; i < d.Length; i += 16)
            {
                _Decryptor.TransformBlock(d, i, 16, decrypted, i);
            }
            return decrypted;
        }

        /// <summary>
        /// Runs once per connection alongside the receive loop and completes that connection's
        /// authentication task. Only when the configuration requires it does it perform a key
        /// exchange and an encrypted echo check; otherwise the session is marked authenticated at
        /// once and traffic stays unencrypted.
        /// </summary>
        async void Authenticate(INativeWebSocket socket, TaskCompletionSource<object> authenticated, Task<object> onlyIfIsThisSession) {
            try
            {
                if (_ClusterConfiguration.IdpAuthnRequirement == Gartevia.GarteviaStrength.Required)
                {
                    var req = new RequestContainer();
                    req.HelloChallenge = new Gartevia.LDHelloChallengeRequest();
                    req.HelloChallenge.ClientPublicKey = _ClientPublicKey;
                    req.HelloChallenge.RequestedMethods = new string[]{
                            Gartevia.MethodTypes.AesCbc128,
                    };
                    var resp = await CallImmediate(req, onlyIfIsThisSession);
                    var secret = new byte[32];
                    // X25519 key exchange of the client private key with the server's
                    // DestinationResponse; a result shorter than 32 bytes aborts the handshake.
                    if (secret.Length != MontgomeryCurve25519.KeyExchange(secret, 0, resp.HelloChallenge.DestinationResponse, 0, _ClientPrivateKey, 0))
                    {
                        throw new ApiException("SecurityFailure", "Could not compute session key");
                    }
                    var sha = SHA256.Create();
                    // Key is SHA-256 applied twice to the value SessionTemplate.XorSecret derives
                    // from the secret and both public keys; the IV is the MD5 of that key.
                    _Cipher.Key = sha.ComputeHash(sha.ComputeHash(_ClusterConfiguration.SessionTemplate.XorSecret(secret, _ClientPublicKey, resp.HelloChallenge.DestinationResponse)));
					var md5 = MD5.Create();
					_Cipher.IV = md5.ComputeHash(_Cipher.Key);
                    {
                        var encrypt = _Cipher.CreateEncryptor();
                        var decrypt = _Cipher.CreateDecryptor();
                        var message = _ClusterConfiguration.SessionTemplate.XorHandshake(_ClusterConfiguration.Handshake, secret, _ClientPublicKey, resp.HelloChallenge.DestinationResponse);
                        // The first 8 bytes of the shared secret overwrite the start of the
                        // handshake message.
                        Array.Copy(secret, message, 8);
                        Logger.WriteLine("Completing {0}.\nHello {1}, response {2}",
                                         _Cluster,
                                         Convert.ToBase64String(_ClientPublicKey),
                                         Convert.ToBase64String(resp.HelloChallenge.DestinationResponse));
                        // With PaddingMode.None this needs a message whose length is a multiple of
                        // 16.
                        var encryptedMessage = encrypt.TransformFinalBlock(message, 0, message.Length);
                        var req2 = new RequestContainer();
                        req2.CompleteChallenge = new Gartevia.LDCompleteChallengeRequest();
                        req2.CompleteChallenge.Method = Gartevia.MethodTypes.AesCbc128;
                        req2.CompleteChallenge.Response = encryptedMessage;
                        var resp2 = await CallImmediate(req2, onlyIfIsThisSession);
                        // The server must return exactly the ciphertext that was sent; a mismatch
                        // fails with AesSetupFailure and carries the UnderCoercion reason when the
                        // server flagged it.
                        if (new SoapHexBinary(resp2.CompleteChallenge.Response).ToString() != new SoapHexBinary(encryptedMessage).ToString())
                        {
                            throw new ApiException(new Gartevia.Error { Code = "AesSetupFailure", Detail = "Failed to set up aes", Any = (resp2.CompleteChallenge.UnderCoercion == 1 ? Gartevia.Error.Reason.UnderCoercion : 0) });
                        }
                        // The ciphers are installed only after the echo matches, so both challenge
                        // messages travel unencrypted.
                        _Encryptor = encrypt;
                        _Decryptor = decrypt;
                    }
                }
                authenticated.SetResult(null);
            }
            catch (Exception ex)
            {
                // A failed handshake faults this connection's authentication task, which fails
                // every call waiting on it, and closes the socket.
                authenticated.TrySetException(ex);
                SafeClose(socket, 1002, "Failed authentcation");
            }
        }

        /// <summary>
        /// Retires a connection. Shared state is reset only if the socket is still the current one,
        /// so closing a stale socket never disturbs a newer session. The tasks it replaced are
        /// completed after the lock is released, so their continuations do not run while the lock
        /// is held.
        /// </summary>
        void SafeClose(INativeWebSocket socket, int protocolError, string message) {
            TaskCompletionSource<object> sessionComplete = null;
            TaskCompletionSource<object> authenticated = null;
            var errorTargets = new Dictionary<long, TaskCompletionSource<ResponseContainer>>();
            lock (_Pending)
            {
                if (socket == _Socket)
                {
                    if (socket.TamperingDetected) ToggleSsl();
                    _Encryptor = null;
                    _Decryptor = null;
                    _Used = false;

                    // Sequence numbers restart at 1 on every new connection.
                    _NextRequestId = 1;
                    _Socket = new NativeWebSocket();
                    sessionComplete = _SessionCompletion;
                    _SessionCompletion = new TaskCompletionSource<object>();
                    ++SessionCounter;
                    authenticated = _Authenticated;
                    _Authenticated = new TaskCompletionSource<object>();
                    _Authenticated.Task.IgnoreExceptions();

                    foreach (var p in _Pending) errorTargets[p.Key] = p.Value;
                    _Pending.Clear();
                    // While aborting, the fresh authentication task is faulted at once, so later
                    // calls fail instead of waiting for a connection that will never come.
                    if (_Abort) _Authenticated.TrySetException(new AbortedException());
                }
            }

            try {
                // Close errors are ignored; the socket is discarded either way.
                socket.Close(protocolError, message);
            } catch (Exception ex) {
            }
            // The old session ends successfully, while the old authentication task and every
            // pending call are faulted with a network exception.
            if (sessionComplete != null) sessionComplete.TrySetResult(null);
            if (authenticated != null) authenticated.TrySetException(new GarteviaNetworkException(message, new Exception("closed")));
            foreach (var kvp in errorTargets)
                kvp.Value.TrySetException(new GarteviaNetworkException(message, new Exception("connection terminated")));
            // Raised on every call, including for stale sockets and when nothing was reset.
            Disconnected();
        }

        /// <summary>
        /// Loops until Abort: waits for interest, connects the socket prepared by SafeClose, and
        /// runs the receive loop until an error, which closes the connection. Each attempt,
        /// successful or not, is followed by the network backoff delay.
        /// </summary>
        async Task Handler(Uri uri) {
            while (!_Abort) {
                INativeWebSocket useSocket;
                TaskCompletionSource<object> useAuthenticated, useSessionComplete;
				bool networkAvailable;
				bool connected = false;
                for (;;)
                {
                    lock (_Pending)
                    {
                        // Reset happens under the lock only after seeing zero interest, so a Set
                        // that follows it always wakes the wait.
                        if (_Interested != 0) break;
                        _HandlerEvent.Reset();
                    }
                    await _HandlerEvent.WaitAsync();
                }
                lock (_Pending)
                {
                    // Interest may have dropped again before this lock was taken; the loop then
                    // returns to waiting.
                    if (_Interested == 0) continue;
                    if (_Abort) break;
                    useSocket = _Socket;
                    useAuthenticated = _Authenticated;
                    useSessionComplete = _SessionCompletion;
                    _Used = true;
                }
				networkAvailable = PlatformUtils.IsNetworkAvailable;
				try
				{
					// Maps http to ws and https to wss; for hosts matched by the next check, the
					// saved preference instead chooses wss, or plain ws on port 81.
					var use = new Uri(uri.OriginalString.Replace("https://", "wss://").Replace("http://", "ws://"));
                    if (uri.OriginalString.Contains(".chatrelay.example")) {
                        if (_UseSsl) {
                            use = new Uri(uri.OriginalString.Replace("https://", "wss://").Replace("http://", "wss://"));
                        } else {
                            use = new Uri(uri.OriginalString.Replace("https://", "ws://").Replace("http://", "ws://").Replace(".chatrelay.example", ".chatrelay.example:81"));
                        }
                    }
                    // _Target is resolved relative to the endpoint, so a relative target is
                    // appended to its path.
                    use = new Uri(use, _Target);
                    Logger.WriteLine("Connecting");
					var task = useSocket.ConnectAsync(use);
					var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30));
                    // A connect that takes over 30 seconds is abandoned and its late exception
                    // marked observed.
                    if (timeoutTask == await Task.WhenAny(task, timeoutTask)) {
                        task.IgnoreExceptions(); 
                        throw new GarteviaNetworkException("Timeout connecting", new Exception("Timeout connecting"));
                    }
					await task;
                    connected = true;
                    // Both run without being awaited; the receive loop must already be reading so
                    // their replies can be matched.
                    KeepAlive(useSocket, useSessionComplete.Task);
					Authenticate(useSocket, useAuthenticated, useSessionComplete.Task);
					while (true)
					{
						object raw = await useSocket.ReceiveAsync();
						RpcWrapper<RequestContainer, ResponseContainer> rpc;
                        if (raw is byte[])
						{
							var bin = raw as byte[];
							// Once the handshake has installed a decryptor, binary frames are
							// decrypted before being decoded as Smile; text frames are always read
							// as JSON.
							if (_Decryptor != null) {
								bin = Decrypt(bin);
							}
							try {
								rpc = (RpcWrapper<RequestContainer, ResponseContainer>)JsonUtils.DeserializeSmile(bin, typeof(RpcWrapper<RequestContainer, ResponseContainer>));
							} catch (Exception ex) {
								Logger.WriteLine("Data corruption: {0}", new SoapHexBinary(bin));
								throw;
							}
						}
						else
						{
							var txt = raw as string;
							rpc = (RpcWrapper<RequestContainer, ResponseContainer>)JsonUtils.DeserializeObject(txt, typeof(RpcWrapper<RequestContainer, ResponseContainer>));
						}
						if (rpc.Response != null)
						{
                            ResponseReceived(useSessionComplete, rpc.Response);
						}
						else
						{
							// Each push is acknowledged before the next message is read.
							await PushReceived(useSocket, rpc.Request);
						}
                    }
                } catch (Exception ex) {
					var netNow = PlatformUtils.IsNetworkAvailable;
					// A connect that fails while the network was available before and after the
					// attempt flips the transport preference for the next try.
					if (!connected && networkAvailable && netNow) {
						// Presumptive tampering
						ToggleSsl();
                    }
					Logger.WriteLine("Connection terminated: {0}", ex);
                    SafeClose(useSocket, 1002, ex.Message);
                }
				await _Backoff.DelayAsync();
            }
        }

        /// <summary>
        /// Finds the push payload with the same walk over protocol mappings that Call uses on
        /// responses, falling back to challenge messages; null means the push type is not known.
        /// </summary>
        object ExtractRequest(RequestContainer req) {
            foreach (var mapping in _Encoder.RequestProtocolMappings)
            {
                var container = mapping.Value.GetValue(req);
                if (container == null) continue;
                foreach (var subMapping in _Encoder.RequestMappings[container.GetType()]) {
                    var innerValue = subMapping.Value.GetValue(container);
                    if (innerValue == null) continue;
                    return innerValue;
                }
            }
            if (req.HelloChallenge != null) return req.HelloChallenge;
            if (req.CompleteChallenge != null) return req.CompleteChallenge;
            return null;
        }

        /// <summary>
        /// Every push is answered with a response carrying the push's SequenceNumber: an
        /// UnknownPushType error for payloads that cannot be extracted, otherwise an empty reply.
        /// Handler exceptions are logged and never stop the reply.
        /// </summary>
        async Task PushReceived(INativeWebSocket socket, RequestContainer req) {
            var push = ExtractRequest(req);
            Task send;
            if (push == null) {
                try {
                    UnknownPush();
                } catch (Exception e) {
                    Logger.WriteLine("failed locally reporting unknown push type: {0}", e);
                }
                var pushResp = new RpcWrapper<RequestContainer, ResponseContainer> {
                    Response = new ResponseContainer {
                        SequenceNumber = req.SequenceNumber,
                        ErrorCode = "UnknownPushType",
                    },
                };
                // Replies go through the same lock as calls, so encryption and send order stay
                // consistent with outgoing requests.
                lock (_Pending)
                {
                    if (_Encryptor != null)
                    {
                        send = socket.Send(Encrypt(JsonUtils.SerializeSmile(pushResp)));
                    }
                    else
                    {
                        send = socket.Send(JsonUtils.SerializeSmile(pushResp));
                    }
                }
            } else {
                try {
                    Push(push);
                } catch (Exception e) {
                    Logger.WriteLine("Failed deliverying push locally: {0}", e);
                }
                var pushResp = new RpcWrapper<RequestContainer, ResponseContainer> {
                    Response = new ResponseContainer {
                        SequenceNumber = req.SequenceNumber,
                    },
                };
                lock (_Pending)
                {
                    if (_Encryptor != null)
                    {
                        send = socket.Send(Encrypt(JsonUtils.SerializeSmile(pushResp)));
                    }
                    else
                    {
                        send = socket.Send(JsonUtils.SerializeSmile(pushResp));
                    }
                }
            }
            await send;
        }

        /// <summary>
        /// Completes the waiting call and stamps the reply with the connection's session task. A
        /// sequence number with no pending call throws, which ends the receive loop and closes the
        /// connection.
        /// </summary>
        void ResponseReceived(TaskCompletionSource<object> sessionCompletion, ResponseContainer resp) {
            TaskCompletionSource<ResponseContainer> completion;
            try
            {
                lock (_Pending)
                {
                    completion = _Pending[resp.SequenceNumber];
                    _Pending.Remove(resp.SequenceNumber);
                    resp.SessionCompleted = sessionCompletion;
                }
            }
            catch (KeyNotFoundException)
            {
                throw new UnkownServerException("unknown request was responded to by the server");
            }
            // Completed outside the lock, so the awaiting call resumes without holding it.
            completion.TrySetResult(resp);
        }
        /// <summary>
        /// Shared by all instances and flipped by ToggleSsl; false means plain ws for the hosts
        /// that the Handler treats specially.
        /// </summary>
        static bool _UseSsl = false;
    }
}
