using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Core;
using Core.Messaging;
using Gartevia;
using Xunit;

namespace Tests.Core
{
    public class ProtocolTests
    {
        // The frame on the cluster socket: "q" carries a request, "r" a response.
        [DataContract]
        class Frame
        {
            [DataMember(Name = "q")] public LDDeviceToClusterRequestContainer Request;
            [DataMember(Name = "r")] public LDDeviceToClusterResponseContainer Response;
        }

        // A cluster on a local socket: answers keep-alive pings, and a dirty-feeds request with a
        // 30 window, or refuses it when it asks from before time.
        class LocalCluster : IDisposable
        {
            readonly HttpListener _Listener = new HttpListener();
            public readonly int Port;
            public long? Since;

            public LocalCluster()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                _Listener.Prefixes.Add(String.Format("http://localhost:{0}/", Port));
                _Listener.Start();
                Task.Run(Serve);
            }

            public ClusterIdentities Configuration
            {
                get
                {
                    var json = "{\"ClusterEndpoints\":{\"TEST\":[\"http://localhost:" + Port + "\"]},\"ClusterKeys\":{\"TEST\":\"AAAA\"},\"IdpEndpoints\":[]}";
                    return new ClusterIdentities(new MemoryStream(Encoding.UTF8.GetBytes(json)));
                }
            }

            async Task Serve()
            {
                var context = await _Listener.GetContextAsync();
                var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
                var buffer = new byte[65536];
                while (socket.State == WebSocketState.Open)
                {
                    var received = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (received.MessageType == WebSocketMessageType.Close)
                        return;
                    var bytes = new byte[received.Count];
                    Array.Copy(buffer, bytes, received.Count);
                    var request = ((Frame)JsonUtils.DeserializeSmile(bytes, typeof(Frame))).Request;
                    var response = new LDDeviceToClusterResponseContainer { SequenceNumber = request.SequenceNumber };
                    if (request.Ping != null)
                    {
                        response.Ping = new LDPingResponse { UtcMillis = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
                    }
                    else if (request.Inbox.GetDirtyFeeds.Since < 0)
                    {
                        response.ErrorCode = "RequisitePermissionMissing";
                    }
                    else
                    {
                        Since = request.Inbox.GetDirtyFeeds.Since;
                        response.Inbox = new LDDeviceToClusterInboxResponseProtocol { DirtyFeeds = new LDDirtyFeedsResponse { Window = 30 } };
                    }
                    await socket.SendAsync(new ArraySegment<byte>(JsonUtils.SerializeSmile(new Frame { Response = response })),
                        WebSocketMessageType.Binary, true, CancellationToken.None);
                }
            }

            public void Dispose()
            {
                _Listener.Close();
            }
        }

        static WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer> Connect(LocalCluster cluster)
        {
            var client = new WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer>(
                "TEST", "/device", cluster.Configuration, new byte[32],
                new WsRpcEncoder<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer>());
            client.IncrementInterest();
            return client;
        }

        [Fact]
        public async Task ARequestAndItsResponseCrossTheClusterSocket()
        {
            using (var cluster = new LocalCluster())
            {
                var client = Connect(cluster);
                var reply = await client.Call<LDDirtyFeedsResponse>(new LDGetDirtyFeedsRequest { Since = 1234 }).WaitAsync(TimeSpan.FromSeconds(30));
                client.Abort();

                Assert.Equal(1234, cluster.Since);
                Assert.Equal(30, reply.Window);
            }
        }

        [Fact]
        public async Task AnErrorCodeInTheResponseIsThrownAsAnApiException()
        {
            using (var cluster = new LocalCluster())
            {
                var client = Connect(cluster);
                var refused = await Assert.ThrowsAsync<ApiException>(() =>
                    client.Call<LDDirtyFeedsResponse>(new LDGetDirtyFeedsRequest { Since = -1 }).WaitAsync(TimeSpan.FromSeconds(30)));
                client.Abort();

                Assert.Equal("RequisitePermissionMissing", refused.Reason);
            }
        }
    }
}
