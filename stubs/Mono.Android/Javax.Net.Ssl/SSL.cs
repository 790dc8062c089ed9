// Stand-in for Javax.Net.Ssl's SSLContext, SSLSocketFactory and SSLSocket (javax.net.ssl): TLS
// over .NET's SslStream. The protocols and cipher suites on offer are those .NET names; a socket
// does its handshake (with the protocols enabled on it) when its streams are first asked for.
using System;
using System.IO;
using System.Linq;
using System.Net.Security;
using TcpClient = System.Net.Sockets.TcpClient;
using System.Security.Authentication;
using Android.Runtime;
using Java.Net;
using Java.Security;

namespace Javax.Net.Ssl
{
    public interface IKeyManager : IJavaObject { }

    public interface ITrustManager : IJavaObject { }

    public class SSLContext : Java.Lang.Object
    {
        SSLContext(string protocol) { Protocol = protocol; }

        public string Protocol { get; }

        public static SSLContext GetInstance(string protocol) => new SSLContext(protocol);

        /// <summary>
        /// Key managers, trust managers and the random source are all ignored, and the factory is
        /// always the shared default. On Android, Init installs them, and the context's sockets
        /// then use them.
        /// </summary>
        public void Init(IKeyManager[] km, ITrustManager[] tm, SecureRandom random) { }

        public SSLSocketFactory SocketFactory => SSLSocketFactory.Default;
    }

    public abstract class SSLSocketFactory : Javax.Net.SocketFactory
    {
        internal static readonly string[] Protocols = { "TLSv1.2", "TLSv1.3" };
        internal static readonly string[] CipherSuites = Enum.GetNames(typeof(TlsCipherSuite)).Where(n => n.StartsWith("TLS_")).ToArray();

        protected SSLSocketFactory() { }

        protected SSLSocketFactory(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public static SSLSocketFactory Default { get; } = new DotNetFactory();

        public abstract string[] GetDefaultCipherSuites();

        public abstract string[] GetSupportedCipherSuites();

        // Layers TLS over an already connected socket.
        public abstract Socket CreateSocket(Socket s, string host, int port, bool autoClose);

        sealed class DotNetFactory : SSLSocketFactory
        {
            public override string[] GetDefaultCipherSuites() => (string[])CipherSuites.Clone();
            public override string[] GetSupportedCipherSuites() => (string[])CipherSuites.Clone();
            public override Socket CreateSocket() => new SSLSocket(null, null);
            public override Socket CreateSocket(Socket s, string host, int port, bool autoClose) => new SSLSocket(s?.Client, host);
            public override Socket CreateSocket(string host, int port) => new SSLSocket(new TcpClient(host, port), host);
            public override Socket CreateSocket(string host, int port, InetAddress localHost, int localPort) => CreateSocket(host, port);
            public override Socket CreateSocket(InetAddress host, int port) => CreateSocket(host.HostName, port);
            public override Socket CreateSocket(InetAddress address, int port, InetAddress localAddress, int localPort) => CreateSocket(address.HostName, port);
        }
    }

    public class SSLSocket : Socket
    {
        readonly string _Host;
        string[] _Protocols = (string[])SSLSocketFactory.Protocols.Clone();
        string[] _CipherSuites = (string[])SSLSocketFactory.CipherSuites.Clone();
        SslStream _Stream;

        internal SSLSocket(TcpClient client, string host) : base(client) { _Host = host; }

        protected SSLSocket(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string[] GetSupportedProtocols() => (string[])SSLSocketFactory.Protocols.Clone();

        public string[] GetEnabledProtocols() => (string[])_Protocols.Clone();

        /// <summary>
        /// A null list becomes an empty one, and unknown names are kept. Android's SSLSocket throws
        /// IllegalArgumentException for a null list or an unsupported name.
        /// </summary>
        public void SetEnabledProtocols(string[] protocols) => _Protocols = protocols ?? new string[0];

        public string[] GetSupportedCipherSuites() => (string[])SSLSocketFactory.CipherSuites.Clone();

        public string[] GetEnabledCipherSuites() => (string[])_CipherSuites.Clone();

        public void SetEnabledCipherSuites(string[] suites) => _CipherSuites = suites ?? new string[0];

        public void StartHandshake()
        {
            if (_Stream != null || Client == null)
                return;
            var protocols = SslProtocols.None;
            if (_Protocols.Contains("TLSv1.2"))
                protocols |= SslProtocols.Tls12;
            if (_Protocols.Contains("TLSv1.3"))
                protocols |= SslProtocols.Tls13;
            _Stream = new SslStream(Client.GetStream());
            // Only the enabled protocols reach the handshake. The enabled cipher suites are stored
            // but not passed on, whereas on Android the handshake offers only the enabled suites.
            _Stream.AuthenticateAsClient(new SslClientAuthenticationOptions { TargetHost = _Host, EnabledSslProtocols = protocols });
        }

        public override Stream InputStream
        {
            get
            {
                StartHandshake();
                return _Stream;
            }
        }

        public override Stream OutputStream => InputStream;

        public override void Close()
        {
            _Stream?.Dispose();
            base.Close();
        }
    }
}
