using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using ChatServer;
using Core;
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
                // Through the GIF tab's view model, which escapes the term before the search does.
                var cats = await Search("cat");
                var dance = await Search("cat dance");
                var none = await Search("zzzz");

                var folder = "http://127.0.0.1:" + _Service.Configuration.ClusterEndpoints[ChatService.ClusterName][0].Port + "/searches/Gifs/";
                Assert.Equal(new[] { folder + "cat%20dance.gif 200x150", folder + "cat%20jump.gif 120x160" },
                    cats.Images.Select(g => g.StaticURL + " " + g.ThumbWidth + "x" + g.ThumbHeight));
                Assert.Equal(cats.Images.Select(g => g.StaticURL), cats.Images.Select(g => g.URL));
                Assert.Equal(new[] { folder + "cat%20dance.gif" }, dance.Images.Select(g => g.URL));
                Assert.Empty(none.Images);
                Assert.Equal("No results found.\nTry searching for a different term.", none.Message);
            }
            finally
            {
                StallableHttp.OverrideHandler(previous);
            }
        }

        static Task<(List<PreparedGIF> Images, string Message)> Search(string term)
        {
            var binding = new ResultBinding();
            new GifSearchViewModel(binding, 0).Search(term);
            return binding.Result.Task.WaitAsync(Timeout);
        }

        sealed class ResultBinding : GifSearchViewModel.INativeBinding
        {
            public readonly TaskCompletionSource<(List<PreparedGIF>, string)> Result = new TaskCompletionSource<(List<PreparedGIF>, string)>();

            public void UpdateImages(List<PreparedGIF> images, string message) => Result.TrySetResult((images, message));
        }
    }
}