/*
 * Tests what the app keeps on the device after startup. The blob processor saves a picture's bytes
 * under their MD5 hash and serves them back from disk. StickerUtils keeps the recent stickers
 * pack. Both tests first wait for the startup task, since they use the shared pipeline and
 * storage.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Core;
using Core.App;
using Core.Messaging;
using Core.Model;
using Gartevia;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// What the app keeps on the device by itself: pictures' blobs and the recently used stickers.
    /// </summary>
    public partial class ViewModelTests
    {
        [Fact]
        public async Task APictureIsKeptUnderItsHashAndServedFromTheDeviceAndOneOverTheLimitIsRefused()
        {
            await AppSupport.StartupApplicationTask;
            var blobs = Pipeline.SharedInstance.Client.BlobProcessor;
            // The 5000 bytes count from 0 to 255 and wrap around, well under the size limit tested
            // below.
            var picture = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();

            var hash = await blobs.SaveAndHashBlobAsync(new MemoryStream(picture));
            // The returned hash is the MD5 of the content, so identical pictures map to one blob.
            Assert.Equal(MD5.HashData(picture), hash);
            // Kept on the device, it is served from there, with nothing fetched.
            var path = await blobs.PathForHashAsync(null, hash, BlobFilter.None, false, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal(picture, File.ReadAllBytes(path));

            // One byte over 4 MiB is enough to be refused, and the refused blob must leave no file
            // under its hash.
            var tooLarge = new byte[4 * 1024 * 1024 + 1];
            await Assert.ThrowsAsync<GarteviaBlobProcessor.FileTooLargeException>(() => blobs.SaveAndHashBlobAsync(new MemoryStream(tooLarge)));
            Assert.False(File.Exists(GarteviaBlobProcessor.LocalPathForBlob(MD5.HashData(tooLarge))));
        }

        [Fact]
        public async Task UsedStickersAreKeptNewestFirstInTheRecentPackUpToTwenty()
        {
            await AppSupport.StartupApplicationTask;
            for (var i = 0; i < 21; i++)
            {
                // Each sticker's link is built from its index, so all 21 entries differ.
                var link = "hosted://sticker#" + Convert.ToBase64String(new[] { (byte)i });
                Assert.True(StickerUtils.AddRecentlyUsedSticker(new LDSticker { Id = "s" + i, ThumbnailBlobLinkString = link, FullsizeBlobLinkString = link + "full" }));
            }

            // The cache is cleared first so the pack is read from storage rather than from objects
            // held in memory.
            var pack = Shared.Storage.Locked(sc => { sc.ClearCache(); return sc.GetObjectByKey<StickerItem>(StickerUtils.ItemKeyRecentStickers); });
            var stickers = pack.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;
            // Of the 21 added, 20 are kept: the oldest, s0, is dropped and the newest, s20, comes
            // first.
            Assert.Equal(Enumerable.Range(1, 20).Reverse().Select(i => "s" + i), stickers.Select(s => s.Id));
            // The pack's thumbnail hash is the newest sticker's link payload, the single byte 20.
            Assert.Equal(new byte[] { 20 }, pack.ThumbnailHash);
        }
    }
}
