using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using ChatServer;
using Core.CoreShared.ImageSearch;
using Xunit;

namespace Tests.ChatServer
{
    // The client's GIF search, sent through the chat service stand-in's https proxy as a runner
    // started with its printed settings sends it. StallableHttp's handler is process-wide, so this
    // runs one at a time with the tests that set it.
    [Collection("AppHome")]
    public class GifSearchTests : IDisposable
    {
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
        readonly string _Folder = Path.Combine(Path.GetTempPath(), "chat-service-" + Guid.NewGuid().ToString("N"));
        readonly ChatService _Service;

        public GifSearchTests()
        {
            _Service = new ChatService(_Folder);
            _Service.Print = line => { };
            _Service.Start();
        }

        public void Dispose()
        {
            _Service.Dispose();
            Directory.Delete(_Folder, true);
        }

        [Fact]
        public async Task TheGifSearchFindsTheGifsWhoseNamesHoldTheTermAtTheirRealSizes()
        {
            // The stand-in's proxy (HTTPS_PROXY, local addresses direct as NO_PROXY keeps them)
            // and its authority, the one certificate SSL_CERT_FILE names (revocation unchecked, as
            // by default).
            var handler = new SocketsHttpHandler
            {
                Proxy = new WebProxy("http://127.0.0.1:" + _Service.ProxyPort, true),
                SslOptions = new SslClientAuthenticationOptions
                {
                    CertificateChainPolicy = new X509ChainPolicy
                    {
                        TrustMode = X509ChainTrustMode.CustomRootTrust,
                        RevocationMode = X509RevocationMode.NoCheck,
                        CustomTrustStore = { X509Certificate2.CreateFromPem(File.ReadAllText(_Service.AuthorityPath)) },
                    },
                },
            };
            var previous = StallableHttp.Handler;
            StallableHttp.OverrideHandler(handler);
            try
            {
                var cats = await ImageSearch.SearchGif()("cat").WaitAsync(Timeout);
                var none = await ImageSearch.SearchGif()("zzzz").WaitAsync(Timeout);

                var folder = "http://127.0.0.1:" + _Service.Configuration.ClusterEndpoints[ChatService.ClusterName][0].Port + "/searches/Gifs/";
                Assert.Equal(new[] { folder + "cat%20dance.gif 200x150", folder + "cat%20jump.gif 120x160" },
                    cats.Select(g => g.StaticURL + " " + g.ThumbWidth + "x" + g.ThumbHeight));
                Assert.Equal(cats.Select(g => g.StaticURL), cats.Select(g => g.URL));
                Assert.Empty(none);
            }
            finally
            {
                StallableHttp.OverrideHandler(previous);
            }
        }
    }
}
