/*
 * Runs the Box client against a RecordingHandler put in place through StallableHttp, which records
 * each request and answers it with a function the test sets. WithHandler installs the handler
 * around a test body and puts the previous one back, even when an assertion throws. Json, Listing
 * and Entry build bodies shaped like Box folder listings: total_count plus entries of type, id and
 * name. The tests walk a path across listing pages and read it back from the cache, refuse paths
 * through a file or a missing folder, and map refusal statuses and connection failures to the
 * cloud exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Core.CloudStorage;
using Core.CloudStorage.Box;
using Gartevia;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// The Box client's requests, answered by a handler in the test that records them.
    /// StallableHttp's handler is process-wide, and the app's own requests go through it too, so
    /// these run one at a time with the app's tests.
    /// </summary>
    [Collection("AppHome")]
    public partial class ScreensTests
    {
        class RecordingHandler : HttpMessageHandler
        {
            public readonly List<HttpRequestMessage> Requests = new List<HttpRequestMessage>();
            public Func<HttpRequestMessage, HttpResponseMessage> Answer;

            /// <summary>
            /// Answer is called synchronously, so it must be set before the first request. An
            /// exception it throws leaves SendAsync directly, which is how the last test stands in
            /// for a refused connection.
            /// </summary>
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requests.Add(request);
                return Task.FromResult(Answer(request));
            }
        }

        static HttpResponseMessage Json(HttpStatusCode status, string json)
        {
            return new HttpResponseMessage(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
        }

        static string Listing(int total, params string[] entries)
        {
            return "{\"total_count\":" + total + ",\"entries\":[" + string.Join(",", entries) + "]}";
        }

        static string Entry(string type, string id, string name)
        {
            return "{\"type\":\"" + type + "\",\"id\":\"" + id + "\",\"name\":\"" + name + "\"}";
        }

        static async Task WithHandler(RecordingHandler handler, Func<Task> run)
        {
            // The handler in place is saved and restored in finally, so a failing test does not
            // leave its recording handler to later tests in the collection.
            var previous = StallableHttp.Handler;
            StallableHttp.OverrideHandler(handler);
            try {
                await run();
            } finally {
                StallableHttp.OverrideHandler(previous);
            }
        }

        /// <summary>
        /// The token "tok" is expected on every request as the header "Bearer tok".
        /// </summary>
        static readonly LDCloudConfig Config = new LDCloudConfig { AccessToken = "tok" };

        [Fact]
        public async Task BoxPathIsWalkedPageByPageWithTheTokenAndThenServedFromTheCache()
        {
            var handler = new RecordingHandler {
                Answer = r => {
                    var q = r.RequestUri.PathAndQuery;
                    // The root's first page reports 150 items but holds only other.txt, so
                    // Walk.Application is found only on the page at offset 100.
                    if (q == "/2.0/folders/0/items?offset=0&limit=100")
                        return Json(HttpStatusCode.OK, Listing(150, Entry("file", "9", "other.txt")));
                    if (q == "/2.0/folders/0/items?offset=100&limit=100")
                        return Json(HttpStatusCode.OK, Listing(150, Entry("folder", "5", "Walk.Application")));
                    if (q == "/2.0/folders/5/items?offset=0&limit=100")
                        return Json(HttpStatusCode.OK, Listing(1, Entry("folder", "6", "data")));
                    // Any other request gets 404 with an empty JSON object.
                    return Json(HttpStatusCode.NotFound, "{}");
                }
            };
            await WithHandler(handler, async () => {
                var folder = await BoxHelper.GetFolderItem(CancellationToken.None, Config, "/Walk.Application/data/");
                Assert.Equal("6", folder.Id);
                Assert.True(folder.IsFolder);
                // Three requests in all: two pages of the root and one page of folder 5, where
                // data is found with a total of 1.
                Assert.Equal(3, handler.Requests.Count);
                Assert.All(handler.Requests, r => Assert.Equal("Bearer tok", r.Headers.Authorization.ToString()));

                // The whole path is cached now: no request, and the cached folder answers.
                var again = await BoxHelper.GetFolderItem(CancellationToken.None, Config, "/Walk.Application/data/");
                // The count stays at 3, so the second lookup made no request.
                Assert.Equal(3, handler.Requests.Count);
                Assert.Equal("6", again.Id);
                // The cache is keyed by the path without its leading and trailing slashes.
                Assert.Equal("6", BoxHelper.FindCachedFolderItem("Walk.Application/data"));
            });
        }

        [Fact]
        public async Task BoxPathThroughAFileOrAMissingFolderIsRefused()
        {
            // Every listing, whichever folder is asked for, holds only the file notes.txt.
            var handler = new RecordingHandler {
                Answer = r => Json(HttpStatusCode.OK, Listing(1, Entry("file", "7", "notes.txt")))
            };
            await WithHandler(handler, async () => {
                // notes.txt is found, but it is a file, so a path that goes on through it is
                // refused as permanent; /Nowhere matches no entry and is reported as missing.
                await Assert.ThrowsAsync<PermanentException>(() => BoxHelper.GetFolderItem(CancellationToken.None, Config, "/notes.txt/inner"));
                await Assert.ThrowsAsync<MissingException>(() => BoxHelper.GetFolderItem(CancellationToken.None, Config, "/Nowhere"));
            });
        }

        [Fact]
        public async Task BoxRefusalsBecomeTheCloudExceptionsCallersRetryOrDropOn()
        {
            // The lambda captures status, so each assignment below changes the next answer without
            // a new handler.
            var status = HttpStatusCode.Unauthorized;
            var handler = new RecordingHandler { Answer = r => Json(status, "{\"code\":\"x\"}") };
            await WithHandler(handler, async () => {
                // 401 maps to TokenExpiredException, 429 to NetworkException, 507 to
                // OutOfSpaceException and 403 to PermanentAccountException.
                await Assert.ThrowsAsync<TokenExpiredException>(() => BoxHelperBase.ListFolder(CancellationToken.None, Config, "1", 0, 10));
                status = HttpStatusCode.TooManyRequests;
                await Assert.ThrowsAsync<NetworkException>(() => BoxHelperBase.ListFolder(CancellationToken.None, Config, "1", 0, 10));
                status = HttpStatusCode.InsufficientStorage;
                await Assert.ThrowsAsync<OutOfSpaceException>(() => BoxHelperBase.ListFolder(CancellationToken.None, Config, "1", 0, 10));
                status = HttpStatusCode.Forbidden;
                await Assert.ThrowsAsync<PermanentAccountException>(() => BoxHelperBase.ListFolder(CancellationToken.None, Config, "1", 0, 10));
                // No connection at all is retried as a network failure too.
                handler.Answer = r => throw new HttpRequestException("connection refused");
                await Assert.ThrowsAsync<NetworkException>(() => BoxHelperBase.ListFolder(CancellationToken.None, Config, "1", 0, 10));
            });
        }
    }
}
