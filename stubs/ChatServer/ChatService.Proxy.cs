// Stands in for the TLS of the outside web services the client asks (the map, image, GIF and imoji
// services), which these machines can't reach: the web proxy's https side, on a port of its own
// (the client's HTTPS_PROXY setting). On a CONNECT host:port it answers 200 and speaks TLS as that
// host, with a certificate made for it by the stand-in's own certificate authority, whose
// certificate lies in the data folder (proxy-ca.pem, which the client trusts through SSL_CERT_FILE;
// its key beside it, so a restart keeps it). The decrypted requests go on to the map service's
// port, which answers them by their host as it answers the proxy's plain requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace ChatServer
{
    public partial class ChatService
    {
        readonly TcpListener _Proxy = new TcpListener(IPAddress.Loopback, 0);
        readonly Dictionary<string, X509Certificate2> _HostCertificates = new Dictionary<string, X509Certificate2>();
        X509Certificate2 _Authority;

        public int ProxyPort { get { return ((IPEndPoint)_Proxy.LocalEndpoint).Port; } }

        // The certificate authority's certificate, the file SSL_CERT_FILE names.
        public string AuthorityPath { get; private set; }

        // Takes the data folder's certificate authority, or makes one.
        void LoadAuthority(string dataFolder)
        {
            AuthorityPath = Path.GetFullPath(Path.Combine(dataFolder, "proxy-ca.pem"));
            var keyPath = Path.Combine(dataFolder, "proxy-ca.key");
            if (!File.Exists(AuthorityPath) || !File.Exists(keyPath))
            {
                var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
                var request = new CertificateRequest("CN=Chat service stand-in's proxy", key, HashAlgorithmName.SHA256);
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
                using (var authority = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10)))
                {
                    File.WriteAllText(keyPath, key.ExportECPrivateKeyPem());
                    File.WriteAllText(AuthorityPath, authority.ExportCertificatePem());
                }
            }
            _Authority = X509Certificate2.CreateFromPemFile(AuthorityPath, keyPath);
        }

        // The certificate the authority makes for a host, once a run.
        X509Certificate2 CertificateFor(string host)
        {
            lock (_HostCertificates)
            {
                X509Certificate2 certificate;
                if (!_HostCertificates.TryGetValue(host, out certificate))
                {
                    var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
                    var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256);
                    var names = new SubjectAlternativeNameBuilder();
                    names.AddDnsName(host);
                    request.CertificateExtensions.Add(names.Build());
                    var serial = RandomNumberGenerator.GetBytes(16);
                    serial[0] &= 0x7F;
                    using (var issued = request.Create(_Authority, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), serial))
                        _HostCertificates[host] = certificate = issued.CopyWithPrivateKey(key);
                }
                return certificate;
            }
        }

        async Task ServeProxy()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _Proxy.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Tunnel(client));
            }
        }

        // A CONNECT's tunnel: TLS as the host it names, its requests handed on to the map service's port.
        async Task Tunnel(TcpClient client)
        {
            var host = "";
            try
            {
                using (client)
                using (var service = new TcpClient())
                {
                    var stream = client.GetStream();
                    var head = new StringBuilder();
                    while (!head.ToString().EndsWith("\r\n\r\n"))
                    {
                        var next = stream.ReadByte();
                        if (next < 0)
                            return;
                        head.Append((char)next);
                    }
                    var words = head.ToString().Split(' ');
                    if (words[0] != "CONNECT")
                    {
                        await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 405 Method Not Allowed\r\nContent-Length: 0\r\n\r\n"));
                        return;
                    }
                    host = words[1].Split(':')[0];
                    await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
                    using (var tls = new SslStream(stream))
                    {
                        await tls.AuthenticateAsServerAsync(CertificateFor(host));
                        await service.ConnectAsync(IPAddress.Loopback, MapPort);
                        var plain = service.GetStream();
                        await Task.WhenAny(tls.CopyToAsync(plain), plain.CopyToAsync(tls));
                    }
                }
            }
            catch (Exception e)
            {
                Print("Proxy to " + host + ": " + e.Message);
            }
        }
    }
}
