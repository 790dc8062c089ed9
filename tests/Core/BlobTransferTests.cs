using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Core;
using Core.Messaging;
using Core.Model;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// A picture's blob put to the service through an upload ticket and got back through a
    /// download ticket, by a client of the pipeline's kind whose cluster is a local one.
    /// </summary>
    [Collection("AppHome")]
    public class BlobTransferTests
    {
        [Fact]
        public async Task APictureIsPutThroughAnUploadTicketAndGotBackThroughADownloadTicket()
        {
            // The device's blobs and database lie in the app's folder, the one the app's other
            // tests use.
            Assert.NotNull(ViewModelTests.Home);
            await AppSupport.StartupApplicationTask;
            using (var cluster = new ProtocolTests.LocalCluster())
            {
                var client = new GarteviaClient();
                typeof(GarteviaClient).GetField("_Configuration", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, cluster.Configuration);
                client.PrivateKey = new byte[32];
                client.AccountCluster = new GarteviaClient.ClientIdentity { Account = "blob-tester", Cluster = "TEST" };
                (await client.MsgClient).IncrementInterest();

                client.BlobProcessor.Start();
                // Pictures one after another, each fetched by a device without it: every download
                // makes room for the next.
                for (var n = 1; n <= 5; n++)
                {
                    var picture = Enumerable.Range(0, 1000 * n).Select(i => (byte)(i * 7)).ToArray();
                    var hash = await client.BlobProcessor.SaveAndHashBlobAsync(new MemoryStream(picture));
                    var record = await client.BlobProcessor.PerformUploadTask(new PendingFeedBlobUploadRequest { BlobHash = hash, MimeType = "image/jpeg" }).WaitAsync(TimeSpan.FromSeconds(30));
                    Assert.Equal(picture, cluster.Blobs["/blob/" + CommonUtils.HashAsString(hash)]);
                    Assert.Equal(n, cluster.Verified);
                    Assert.Equal(hash, GarteviaBlobProcessor.HashForGarteviaUrl(record.BlobLinkString));

                    // The link, recorded as another member's message records it, is where a device
                    // without the blob fetches it from; it is kept where the device keeps its blobs.
                    await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((sc, commit) =>
                        sc.Blob.EnsureBlobSource(JavaMilliTime.Now, null, hash, record.BlobLinkString, "image/jpeg", null));
                    File.Delete(GarteviaBlobProcessor.LocalPathForBlob(hash));
                    var path = await client.BlobProcessor.PathForHashAsync(null, hash, BlobFilter.None, true, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(30));
                    Assert.Equal(GarteviaBlobProcessor.LocalPathForBlob(hash), path);
                    Assert.Equal(picture, File.ReadAllBytes(path));
                }
                client.BlobProcessor.Stop();
                (await client.MsgClient).Abort();
            }
        }
    }
}
