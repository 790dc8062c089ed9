// Replaces the ModernWebSocket library's NativeWebSocket (not served by any registry),
// handing on to .NET's ClientWebSocket.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace ModernWebSocket
{
    public class NativeWebSocket : INativeWebSocket
    {
        readonly ClientWebSocket _Socket = new ClientWebSocket();
        readonly SemaphoreSlim _SendLock = new SemaphoreSlim(1, 1);

        public bool TamperingDetected { get; private set; }

        public async Task ConnectAsync(Uri uri)
        {
            try
            {
                await _Socket.ConnectAsync(uri, CancellationToken.None);
            }
            catch (WebSocketException e)
            {
                if (e.WebSocketErrorCode == WebSocketError.NotAWebSocket || e.WebSocketErrorCode == WebSocketError.HeaderError)
                    TamperingDetected = true;
                throw;
            }
        }

        // Sends are queued: the socket takes one message at a time.
        public async Task Send(byte[] message)
        {
            await _SendLock.WaitAsync();
            try
            {
                await _Socket.SendAsync(new ArraySegment<byte>(message), WebSocketMessageType.Binary, true, CancellationToken.None);
            }
            finally
            {
                _SendLock.Release();
            }
        }

        public async Task<object> ReceiveAsync()
        {
            var buffer = new byte[8192];
            using (var message = new MemoryStream())
            {
                while (true)
                {
                    var result = await _Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                        throw new WebSocketException(WebSocketError.ConnectionClosedPrematurely, "Closed by the server: " + result.CloseStatusDescription);
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        if (result.MessageType == WebSocketMessageType.Text)
                            return System.Text.Encoding.UTF8.GetString(message.ToArray());
                        return message.ToArray();
                    }
                }
            }
        }

        // Starts the closing handshake where the socket is open; otherwise just lets it go.
        public void Close(int code, string reason)
        {
            if (_Socket.State == WebSocketState.Open || _Socket.State == WebSocketState.CloseReceived)
            {
                _Socket.CloseOutputAsync((WebSocketCloseStatus)code, reason, CancellationToken.None).ContinueWith(t => _Socket.Dispose());
            }
            else
            {
                _Socket.Abort();
                _Socket.Dispose();
            }
        }
    }
}
