// Stand-in for Javax.Net.SocketFactory (javax.net): what makes sockets (plain TCP by default).
using System;
using Android.Runtime;
using Java.Net;

namespace Javax.Net
{
    public abstract class SocketFactory : Java.Lang.Object
    {
        protected SocketFactory() { }

        protected SocketFactory(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Gives an unconnected plain Socket, where the Java base class throws SocketException.
        /// </summary>
        public virtual Socket CreateSocket() => new Socket();

        public abstract Socket CreateSocket(string host, int port);

        public abstract Socket CreateSocket(string host, int port, InetAddress localHost, int localPort);

        public abstract Socket CreateSocket(InetAddress host, int port);

        public abstract Socket CreateSocket(InetAddress address, int port, InetAddress localAddress, int localPort);
    }
}
