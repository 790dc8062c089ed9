// One device's WebSocket to the chat service stand-in, on its identity-provider or its cluster
// endpoint: Smile frames {"q":…} / {"r":…}, the keep-alive, the handshake that names the device
// (its Curve25519 public key) and the AES-CBC stream after it, requests handed to the service and
// pushes sent to the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Chaos.NaCl;
using Chaos.NaCl.Internal;
using Core;
using Core.Messaging;
using Gartevia;

namespace ChatServer
{
    interface IFrame
    {
        LDRequestContainerBase Request { get; }
    }

    [DataContract]
    class IdpFrame : IFrame
    {
        [DataMember(Name = "q")] public LDDeviceToIdpRequestContainer q;
        [DataMember(Name = "r")] public LDDeviceToIdpResponseContainer r;
        public LDRequestContainerBase Request { get { return q; } }
    }

    [DataContract]
    class ClusterFrame : IFrame
    {
        [DataMember(Name = "q")] public LDDeviceToClusterRequestContainer q;
        [DataMember(Name = "r")] public LDDeviceToClusterResponseContainer r;
        public LDRequestContainerBase Request { get { return q; } }
    }

    // What the stand-in sends: a push ("q") or an answer ("r"), written as its own type.
    [DataContract]
    class OutFrame
    {
        [DataMember(Name = "q")] public object q;
        [DataMember(Name = "r")] public object r;
    }

    public class Session
    {
        static readonly WsRpcEncoder<LDDeviceToIdpRequestContainer, LDDeviceToIdpResponseContainer> IdpPushes =
            new WsRpcEncoder<LDDeviceToIdpRequestContainer, LDDeviceToIdpResponseContainer>();
        static readonly WsRpcEncoder<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer> ClusterPushes =
            new WsRpcEncoder<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer>();

        readonly ChatService _Service;
        readonly WebSocket _Socket;
        readonly string _RemoteIp;
        readonly SemaphoreSlim _SendLock = new SemaphoreSlim(1, 1);
        public readonly bool Cluster;
        long _NextPush;
        byte[] _SessionKey, _Handshake;
        ICryptoTransform _Encryptor, _Decryptor, _ReadyEncryptor;

        // The device's public key, from its handshake.
        public byte[] DeviceKey { get; private set; }
        // Feeds whose realtime messages (typing) this session takes.
        public readonly HashSet<string> RealtimeFeeds = new HashSet<string>();

        public Session(ChatService service, WebSocket socket, bool cluster, string remoteIp)
        {
            _Service = service;
            _Socket = socket;
            Cluster = cluster;
            _RemoteIp = remoteIp;
        }

        // Once the device's first encrypted frame is in, the session takes pushes too.
        public bool Ready { get { return _Encryptor != null; } }

        public async Task Run()
        {
            try
            {
                var buffer = new byte[65536];
                while (_Socket.State == WebSocketState.Open)
                {
                    using (var message = new MemoryStream())
                    {
                        WebSocketReceiveResult received;
                        do
                        {
                            received = await _Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                            message.Write(buffer, 0, received.Count);
                        } while (!received.EndOfMessage);
                        if (received.MessageType == WebSocketMessageType.Close)
                            break;
                        var frameType = Cluster ? typeof(ClusterFrame) : typeof(IdpFrame);
                        IFrame frame;
                        if (received.MessageType == WebSocketMessageType.Text)
                        {
                            frame = (IFrame)JsonUtils.DeserializeObject(System.Text.Encoding.UTF8.GetString(message.ToArray()), frameType);
                        }
                        else
                        {
                            var bytes = message.ToArray();
                            if (_Decryptor != null)
                            {
                                bytes = Transform(_Decryptor, bytes);
                                if (_Encryptor == null)
                                {
                                    _Encryptor = _ReadyEncryptor;
                                    _Service.Connected(this);
                                }
                            }
                            frame = (IFrame)JsonUtils.DeserializeSmile(bytes, frameType);
                        }
                        // A response is the device's acknowledgement of a push: nothing to do.
                        if (frame.Request != null)
                            await Answer(frame.Request);
                    }
                }
            }
            catch (Exception e) when (e is WebSocketException || e is IOException || e is CryptographicException)
            {
            }
            finally
            {
                _Service.Disconnected(this);
                _Socket.Dispose();
            }
        }

        async Task Answer(LDRequestContainerBase request)
        {
            var response = (LDResponseContainerBase)(Cluster ? new LDDeviceToClusterResponseContainer() : (object)new LDDeviceToIdpResponseContainer());
            response.SequenceNumber = request.SequenceNumber;
            try
            {
                if (request.Ping != null)
                    response.Ping = new LDPingResponse { UtcMillis = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ObservedIp = _RemoteIp };
                else if (request.HelloChallenge != null)
                    response.HelloChallenge = Hello(request.HelloChallenge);
                else if (request.CompleteChallenge != null)
                    response.CompleteChallenge = Complete(request.CompleteChallenge);
                else
                    _Service.Handle(this, request, response);
            }
            catch (Refusal refusal)
            {
                response.ErrorCode = refusal.Reason;
                response.ErrorDetail = refusal.Message;
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to answer {0}: {1}", JsonUtils.SerializeObject(request), e);
                response.ErrorCode = "UnknownError";
                response.ErrorDetail = e.Message;
            }
            await Send(new OutFrame { r = response });
            // The device encrypts from its next frame on; the stand-in answers encrypted once that
            // frame is in (the device reads encrypted frames only after taking this answer).
            if (response.CompleteChallenge != null)
            {
                var aes = Aes.Create();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.None;
                aes.Key = _SessionKey;
                aes.IV = MD5.HashData(_SessionKey);
                _Decryptor = aes.CreateDecryptor();
                _ReadyEncryptor = aes.CreateEncryptor();
            }
        }

        // The device's key and the methods it offers: the stand-in's key for this session, and
        // the session key and handshake message both sides derive from the shared secret.
        LDHelloChallengeResponse Hello(LDHelloChallengeRequest hello)
        {
            var serverPrivate = RandomNumberGenerator.GetBytes(32);
            var serverPublic = new byte[MontgomeryCurve25519.PublicKeySizeInBytes];
            Ed25519Ref10.MontgomeryOperations.scalarmult(serverPublic, 0, serverPrivate, 0, MontgomeryCurve25519.BasePoint, 0);
            var secret = new byte[MontgomeryCurve25519.SharedKeySizeInBytes];
            if (MontgomeryCurve25519.KeyExchange(secret, 0, hello.ClientPublicKey, 0, serverPrivate, 0) != secret.Length)
                throw new Refusal("SecurityFailure", "no key agreement with that key");
            var configuration = _Service.Configuration;
            _SessionKey = SHA256.HashData(SHA256.HashData(configuration.SessionTemplate.XorSecret(secret, hello.ClientPublicKey, serverPublic)));
            _Handshake = configuration.SessionTemplate.XorHandshake(configuration.Handshake, secret, hello.ClientPublicKey, serverPublic);
            Array.Copy(secret, _Handshake, 8);
            DeviceKey = hello.ClientPublicKey;
            return new LDHelloChallengeResponse { DestinationResponse = serverPublic };
        }

        // The device's handshake message, encrypted with the session key: taken when it is the
        // stand-in's own, and given back as it came.
        LDCompleteChallengeResponse Complete(LDCompleteChallengeRequest complete)
        {
            if (_SessionKey == null || complete.Method != MethodTypes.AesCbc128)
                throw new Refusal("AesSetupFailure", "no hello before, or another method");
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.None;
            aes.Key = _SessionKey;
            var message = aes.DecryptCbc(complete.Response, MD5.HashData(_SessionKey), PaddingMode.None);
            if (!CryptographicOperations.FixedTimeEquals(message, _Handshake))
                throw new Refusal("AesSetupFailure", "the handshake differs");
            return new LDCompleteChallengeResponse { Response = complete.Response };
        }

        public void Push(object push)
        {
            var container = Cluster ? (LDRequestContainerBase)ClusterPushes.EncodeCall(push) : IdpPushes.EncodeCall(push);
            container.SequenceNumber = Interlocked.Increment(ref _NextPush);
            Send(new OutFrame { q = container }).ContinueWith(t => { }, TaskContinuationOptions.OnlyOnFaulted);
        }

        async Task Send(OutFrame frame)
        {
            var bytes = JsonUtils.SerializeSmile(frame);
            await _SendLock.WaitAsync();
            try
            {
                if (_Encryptor != null)
                {
                    // Whole blocks, the last filled with 0xff, where the Smile reader stops.
                    var padded = new byte[(bytes.Length + 15) & ~15];
                    Array.Fill(padded, (byte)0xff);
                    bytes.CopyTo(padded, 0);
                    bytes = Transform(_Encryptor, padded);
                }
                await _Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Binary, true, CancellationToken.None);
            }
            finally
            {
                _SendLock.Release();
            }
        }

        // One stream per direction: each frame goes on from the last block of the one before.
        static byte[] Transform(ICryptoTransform transform, byte[] data)
        {
            if (data.Length % 16 != 0)
                throw new CryptographicException("a frame of " + data.Length + " bytes");
            var result = new byte[data.Length];
            transform.TransformBlock(data, 0, data.Length, result, 0);
            return result;
        }
    }

    // A request the service turns down: the reason goes to the device as the answer's "!".
    public class Refusal : Exception
    {
        public readonly string Reason;

        public Refusal(string reason, string detail = null) : base(detail ?? reason)
        {
            Reason = reason;
        }
    }
}
