// Replaces the ModernWebSocket library's INativeWebSocket (not served by any registry): a
// message-level web socket client. Only the members the project calls are here.
using System;
using System.Threading.Tasks;

namespace ModernWebSocket
{
    public interface INativeWebSocket
    {
        // Set when the server's answer to the connection request was not a web socket
        // handshake, as when something between the client and the server answers in its place.
        bool TamperingDetected { get; }

        Task ConnectAsync(Uri uri);

        Task Send(byte[] message);

        // The next whole message: a byte[] for a binary message, a string for a text one.
        Task<object> ReceiveAsync();

        void Close(int code, string reason);
    }
}
