// Stand-in for Java.Net.Socket and InetAddress (java.net): a TCP connection over a .NET TcpClient,
// and a host's address over System.Net.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.Runtime;

namespace Java.Net
{
    public class InetAddress : Java.Lang.Object
    {
        internal InetAddress(IPAddress address, string hostName)
        {
            Address = address;
            HostName = hostName ?? address?.ToString();
        }

        protected InetAddress(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal IPAddress Address { get; }

        public string HostName { get; }

        public string HostAddress => Address?.ToString();

        public static InetAddress GetByName(string host)
        {
            if (IPAddress.TryParse(host ?? "", out var ip))
                return new InetAddress(ip, host);
            try
            {
                return new InetAddress(Dns.GetHostAddresses(host ?? "localhost").First(), host);
            }
            catch (SocketException e)
            {
                throw new UnknownHostException(e.Message);
            }
        }

        public override string ToString() => HostName + "/" + HostAddress;
    }

    public class URISyntaxException : Java.Lang.Exception
    {
        public URISyntaxException(string input, string reason) : base(reason + ": " + input) { }
    }

    public class UnknownHostException : Java.IO.IOException
    {
        public UnknownHostException(string message) : base(message) { }
    }

    public class Socket : Java.Lang.Object
    {
        TcpClient _Client;

        public Socket() { }

        public Socket(string host, int port)
        {
            _Client = new TcpClient();
            // A failed connect throws .NET's SocketException here, not a Java.IO.IOException as
            // Java's Socket does.
            _Client.Connect(host, port);
        }

        public Socket(InetAddress address, int port)
        {
            _Client = new TcpClient();
            _Client.Connect(address.Address, port);
        }

        protected Socket(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal Socket(TcpClient client) { _Client = client; }

        internal TcpClient Client => _Client;

        public bool IsConnected => _Client?.Connected == true;

        public bool IsClosed { get; private set; }

        public virtual Stream InputStream => _Client?.GetStream();

        public virtual Stream OutputStream => _Client?.GetStream();

        public virtual void Close()
        {
            IsClosed = true;
            _Client?.Dispose();
        }
    }
}
