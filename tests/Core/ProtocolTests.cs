/*
 * Runs the device's cluster socket client against LocalCluster, a small HttpListener server on a
 * free loopback port that speaks the same frames over a WebSocket. The tests check that a request
 * and its response round-trip, and that an error code comes back as an ApiException. LocalCluster
 * also stores and serves blobs over plain HTTP, hands out upload and download tickets that point
 * at itself, and counts upload verifications. Connect builds a client from the configuration
 * LocalCluster generates.
 */
using System;
using System.Collections.Generic;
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
            /// <summary>
            /// A frame carries one side only: the client sends q and the server answers with r. The
            /// DataMember names are the names used on the wire.
            /// </summary>
            [DataMember(Name = "q")] public LDDeviceToClusterRequestContainer Request;
            [DataMember(Name = "r")] public LDDeviceToClusterResponseContainer Response;
        }

        // A cluster on a local socket: answers keep-alive pings, a dirty-feeds request with a
        // 30 window (or refuses it when it asks from before time), and blob tickets: a blob is
        // put to and got from the cluster's own address, where it keeps the blobs put to it.
        internal class LocalCluster : IDisposable
        {
            readonly HttpListener _Listener = new HttpListener();
            /// <summary>
            /// Chosen by letting the OS assign a free loopback port to a throwaway TcpListener,
            /// which is stopped before HttpListener takes the port.
            /// </summary>
            public readonly int Port;
            /// <summary>
            /// Since of the last accepted dirty-feeds request; null until one arrives.
            /// </summary>
            public long? Since;
            /// <summary>
            /// Blob bodies keyed by URL path, that is /blob/ followed by the hash string. The
            /// dictionary is concurrent because the serve loop writes it while other threads may
            /// read it.
            /// </summary>
            public readonly System.Collections.Concurrent.ConcurrentDictionary<string, byte[]> Blobs = new System.Collections.Concurrent.ConcurrentDictionary<string, byte[]>();
            /// <summary>
            /// Counts verify-upload-completed requests.
            /// </summary>
            public int Verified;

            public LocalCluster()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                // Listens on localhost at the chosen port, the same host and port used by the
                // configuration and the blob URLs.
                _Listener.Prefixes.Add(String.Format("http://localhost:{0}/", Port));
                _Listener.Start();
                // The accept loop runs in the background until Dispose closes the listener.
                Task.Run(Serve);
            }

            public ClusterIdentities Configuration
            {
                get
                {
                    // One cluster, named TEST, whose only endpoint is this server, and no identity
                    // endpoints.
                    var json = "{\"ClusterEndpoints\":{\"TEST\":[\"http://localhost:" + Port + "\"]},\"ClusterKeys\":{\"TEST\":\"AAAA\"},\"IdpEndpoints\":[]}";
                    return new ClusterIdentities(new MemoryStream(Encoding.UTF8.GetBytes(json)));
                }
            }

            /// <summary>
            /// This server's blob address for a hash. A PUT stores a blob at this path, and a GET
            /// reads it back.
            /// </summary>
            string BlobUrl(byte[] hash)
            {
                return String.Format("http://localhost:{0}/blob/{1}", Port, CommonUtils.HashAsString(hash));
            }

            async Task Serve()
            {
                // Requests that are not WebSocket requests are blob traffic. A PUT stores the body
                // under its URL path, a GET for a known path returns the stored bytes, and
                // anything else gets 404.
                while (_Listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContextAsync throws once Dispose closes the listener, and that ends the
                    // loop.
                    try { context = await _Listener.GetContextAsync(); } catch (Exception) { return; }
                    if (context.Request.IsWebSocketRequest)
                    {
                        // Each socket runs on its own task, so the loop keeps accepting blob
                        // requests while a client is connected.
                        var ignored = Task.Run(() => Socket(context));
                        continue;
                    }
                    var path = context.Request.Url.AbsolutePath;
                    if (context.Request.HttpMethod == "PUT")
                    {
                        var body = new MemoryStream();
                        await context.Request.InputStream.CopyToAsync(body);
                        // A second PUT to the same path replaces the stored bytes.
                        Blobs[path] = body.ToArray();
                    }
                    else if (Blobs.ContainsKey(path))
                        await context.Response.OutputStream.WriteAsync(Blobs[path], 0, Blobs[path].Length);
                    else
                        context.Response.StatusCode = 404;
                    // Close sends the status and any body to the client.
                    context.Response.Close();
                }
            }

            async Task Socket(HttpListenerContext context)
            {
                var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
                // Assumes each request frame arrives in a single receive of at most 65536 bytes.
                var buffer = new byte[65536];
                while (socket.State == WebSocketState.Open)
                {
                    var received = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (received.MessageType == WebSocketMessageType.Close)
                        return;
                    var bytes = new byte[received.Count];
                    Array.Copy(buffer, bytes, received.Count);
                    // Frames are Smile-encoded JSON, and the reply is encoded the same way.
                    var request = ((Frame)JsonUtils.DeserializeSmile(bytes, typeof(Frame))).Request;
                    // The reply repeats the request's sequence number so the client can match it
                    // to its pending call.
                    var response = new LDDeviceToClusterResponseContainer { SequenceNumber = request.SequenceNumber };
                    var blob = request.Blob;
                    // Checked in order: ping, upload ticket, upload verification, download ticket,
                    // then dirty feeds. Any other request reaches the dirty-feeds branch and needs
                    // request.Inbox to be set.
                    if (request.Ping != null)
                    {
                        response.Ping = new LDPingResponse { UtcMillis = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
                    }
                    else if (blob != null && blob.GetUploadTicket != null)
                    {
                        var hash = blob.GetUploadTicket.Metadata.Hash;
                        // The upload ticket tells the client to PUT the blob at this server's blob
                        // path, with its MIME type as Content-Type. It names the blob with a link
                        // that holds the web-safe base64 of the hash.
                        response.Blob = new LDClusterOrDeviceToClusterBlobResponseProtocol { GetUploadTicketResponse = new LDGetUploadTicketResponse { BlobUploadTicket = new LDBlobUploadTicket {
                            UploadUrl = BlobUrl(hash), UploadHeaders = new Dictionary<string, string> { { "Content-Type", blob.GetUploadTicket.Metadata.MimeType } },
                            BlobLinkString = "gartevia://TEST/blob/" + CommonUtils.ToWebSafeBase64(hash) } } };
                    }
                    else if (blob != null && blob.VerifyUploadCompleted != null)
                    {
                        Verified++;
                        response.Simple = new LDSimpleResponse();
                    }
                    else if (blob != null && blob.GetDownloadTicket != null)
                    {
                        // The download ticket recovers the hash from the blob link and points at
                        // the same path the upload used, so a blob round-trips through Blobs.
                        var hash = GarteviaBlobProcessor.HashForGarteviaUrl(blob.GetDownloadTicket.BlobLinkString);
                        response.Blob = new LDClusterOrDeviceToClusterBlobResponseProtocol { GetDownloadTicketResponse = new LDGetDownloadTicketResponse { BlobDownloadTicket = new LDBlobDownloadTicket { Url = BlobUrl(hash) } } };
                    }
                    else if (request.Inbox.GetDirtyFeeds.Since < 0)
                    {
                        response.ErrorCode = "RequisitePermissionMissing";
                    }
                    else
                    {
                        Since = request.Inbox.GetDirtyFeeds.Since;
                        // The window of 30 is the value the first test reads back.
                        response.Inbox = new LDDeviceToClusterInboxResponseProtocol { DirtyFeeds = new LDDirtyFeedsResponse { Window = 30 } };
                    }
                    await socket.SendAsync(new ArraySegment<byte>(JsonUtils.SerializeSmile(new Frame { Response = response })),
                        WebSocketMessageType.Binary, true, CancellationToken.None);
                }
            }

            public void Dispose()
            {
                // Closing the listener ends Serve through the exception GetContextAsync then
                // throws.
                _Listener.Close();
            }
        }

        static WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer> Connect(LocalCluster cluster)
        {
            // The client is built for the TEST cluster named in the generated configuration, and
            // its interest is raised before it is returned, so tests can call it at once.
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
                // Since 1234 must reach the server unchanged, and the window of 30 must come back
                // in the typed response.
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

                // The reason is the exact error code string the server put in the response.
                Assert.Equal("RequisitePermissionMissing", refused.Reason);
            }
        }
    }
}
