using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Core;
using Lucene.Net.Util.Cache;

namespace App.Droid {
    /// <summary>
    /// Static class responsible for managing a thread pool that will provides cached and sampled versions of bitmaps
    /// efficiently
    /// </summary>
    public static partial class OmletBitmapLoader {
        // A task queue responsible for loading bitmaps in the background
        private static readonly TaskPool _LoaderPool = new TaskPool(1);

        /// <summary>
        /// Each cache keeps at most this many bitmaps, counted by entry rather than by bytes. The
        /// sticker button cache holds only 5.
        /// </summary>
        private static readonly ProfileBitmapCache            _CachedProfiles       = new ProfileBitmapCache(20);
        private static readonly AppBitmapCache                _CachedApps           = new AppBitmapCache(20);
        private static readonly AssetBitmapCache              _CachedAssets         = new AssetBitmapCache(20);
        private static readonly StickerBitmapCache            _CachedStickers       = new StickerBitmapCache(20);
        private static readonly StickerButtonBitmapCache      _CachedStickerButtons = new StickerButtonBitmapCache(5);

        /// <summary>
        /// Wraps a bitmap with a reference count shared by the cache and its callers. The cache
        /// holds one reference for as long as the entry stays in it, and each caller that receives
        /// the object holds one more. The bitmap is recycled only when the last of these is
        /// released.
        /// </summary>
        public class CachedBitmap {
            /// <summary>
            /// Feeds the id shown by ToString so entries can be told apart in logs.
            /// </summary>
            private static long _TotalCount;

            private readonly long _BitmapId;

            public int ReferenceCount { get; private set; }
            public Bitmap Bitmap { get; private set; }

            public CachedBitmap(Bitmap bm) {
                Bitmap = bm;

                // Ids count up in creation order across all caches.
                _BitmapId = _TotalCount++;
            }

            public void AddReference() {
                // The count is a plain field, so the callers in this file change it only while
                // holding the owning cache's lock.
                ReferenceCount++;
            }

            public void ReleaseReference() {
                // Each AddReference needs exactly one matching release. An extra release recycles
                // a bitmap that another holder may still be drawing.
                ReferenceCount--;

                // At zero the native pixel memory is freed and Bitmap becomes null, so a holder
                // that reads Bitmap after this sees null.
                if (ReferenceCount == 0 && Bitmap != null) {
                    Bitmap.Recycle();
                    Bitmap.Dispose();
                    Bitmap = null;
                }
            }

            public override string ToString() {
                return $"[CachedBitmap: Id={_BitmapId}, ReferenceCount={ReferenceCount}]";
            }
        }

        /// <summary>
        /// Called when the application has hit a memory threshold. The bitmap loader will release any unused
        /// bitmaps.
        /// </summary>
        /// <param name="level"></param>
        public static void OnTrimMemory(TrimMemory level) {
            // Only the profile cache is cleared, and the level argument is not used.
            _CachedProfiles.Clear();
        }

        /// <summary>
        /// Returns a profile bitmap indicated by the hash provided.  If no bitmap is provided, then
        /// a default person image will be provided
        /// </summary>
        /// <returns></returns>
        public static async Task<CachedBitmap> GetProfileBitmapAsync(Context context, byte[] thumbnailHash, int maxSize = 0, CancellationToken ct = new CancellationToken()) {
            // A maxSize of 0 loads at full resolution, because the sample size then stays at 1.
            return  await _CachedProfiles.GetBitmapAsync(context, thumbnailHash, maxSize, ct);
        }

        /// <summary>
        /// Returns an app icon image for the given hash
        /// </summary>
        /// <returns></returns>
        public static async Task<CachedBitmap> GetAppIconBitmapAsync(Context context, byte[] thumbnailHash, int maxSize, CancellationToken ct) {
            return await _CachedApps.GetBitmapAsync(context, thumbnailHash, maxSize, ct);
        }

        /// <summary>
        /// Returns an app icon image for the given asset path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="context"></param>
        /// <param name="maxSize"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public static async Task<CachedBitmap> GetAppIconAssetBitmapAsync(Context context, string path, int maxSize, CancellationToken ct) {
            // Strip the asset prefix from the path
            path = path.Substring(22);
            // Asset lookups key on the remaining path. Callers must pass a path longer than 22
            // characters, or Substring throws.
            return await _CachedAssets.GetAssetBitmapAsync(context, path, maxSize, ct);
        }

        /// <summary>
        /// Returns a sticker image for the given URI
        /// </summary>
        /// <param name="context"></param>
        /// <param name="thumbnailHash"></param>
        /// <param name="maxSize"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public static async Task<CachedBitmap> GetStickerBitmapAsync(Context context, byte[] thumbnailHash, int maxSize, CancellationToken ct) {
            return await _CachedStickers.GetBitmapAsync(context, thumbnailHash, maxSize, ct);
        }

        /// <summary>
        /// Returns a sticker button image for the given URI
        /// </summary>
        /// <param name="context"></param>
        /// <param name="path"></param>
        /// <param name="maxSize"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public static async Task<CachedBitmap> GetStickerButtonBitmapAsync(Context context, string path, int maxSize, CancellationToken ct) {
            return await _CachedStickerButtons.GetAssetBitmapAsync(context, path, maxSize, ct);
        }

        /// <summary>
        /// Returns a feed icon image for the given feed URI
        /// </summary>
        /// <param name="context"></param>
        /// <param name="feedThumbnailHash"></param>
        /// <param name="maxSize"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public static async Task<Bitmap> GetFeedIconBitmapAsync(Context context, string feedIdentifier, byte[] feedThumbnailHash, int maxSize, CancellationToken ct) {
            // A positive maxSize asks the blob processor for a sized thumbnail. Zero asks for the
            // plain thumbnail.
            BlobFilter filter = maxSize > 0 ? BlobFilter.LongEdge : BlobFilter.None;

            // No feed present for user, return default image
            if (feedThumbnailHash == null) {
                // Feeds without a thumbnail fall back to a bundled image chosen from the feed
                // identifier. That image is not cached here.
                return await GetReducedBitmapFromAsset(context, FeedUtils.DefaultFeedImage(feedIdentifier), maxSize, ct);
            }

            // This may download the blob from the server. The checks before and after it stop the
            // decode once the caller cancels.
            string filePath = await Core.Messaging.Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(feedIdentifier, feedThumbnailHash, filter, true, ct, maxSize);
            ct.ThrowIfCancellationRequested();
            return await GetReducedBitmapFromFile(context, filePath, maxSize, ct);
        }

        /// <summary>
        /// Returns an image bitmap for the given blob URI
        /// </summary>
        /// <param name="context"></param>
        /// <param name="feedIdentifier"></param>
        /// <param name="thumbnailHash"></param>
        /// <param name="maxSize"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public static async Task<Bitmap> GetImageBitmapAsync(Context context, string feedIdentifier, byte[] thumbnailHash, int maxSize, CancellationToken ct) {
            ct.ThrowIfCancellationRequested();
            BlobFilter filter = maxSize > 0 ? BlobFilter.LongEdge : BlobFilter.None;
            string filePath = await Core.Messaging.Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(feedIdentifier, thumbnailHash, filter, true, ct, maxSize);
            ct.ThrowIfCancellationRequested();
            return await GetReducedBitmapFromFile(context, filePath, maxSize, ct);
        }

        // Loads an image at the given path and uses a sample size value to reduce its size.  Code adapted from Google
        // Training - Displaying Bitmaps Efficiently  http://developer.android.com/training/displaying-bitmaps/index.html
        public static Task<Bitmap> GetReducedBitmapFromFile(Context context, string path, int maxSize, CancellationToken ct) {
            // Decoding runs as work on the loader pool, not on the caller's thread. The result is
            // a bare Bitmap with no reference counting, so the caller owns it.
            return _LoaderPool.Run(() => {
                ct.ThrowIfCancellationRequested();
                // First decode with inJustDecodeBounds=true to check dimensions
                var options = new BitmapFactory.Options {
                    InJustDecodeBounds = true
                };
                // A missing file yields null rather than an exception. The cache callers treat
                // null as "try the server next".
                if (!File.Exists(path)) return null;
                // With InJustDecodeBounds set, this reads only the size and MIME type and
                // allocates no pixels.
                BitmapFactory.DecodeFile(path, options);

                int width = options.OutWidth;
                int height = options.OutHeight;

                // If the bitmap is a PNG or a GIF, we'll want to make sure it is loaded at a 32bit format
                Bitmap.Config format = Bitmap.Config.Argb8888;
                // Opaque formats such as JPEG decode as Rgb565, which uses half the memory of
                // Argb8888. PNG and GIF keep Argb8888 so transparency survives. An unknown MIME
                // type also keeps Argb8888.
                if (options.OutMimeType != null && !options.OutMimeType.Contains("png") && !options.OutMimeType.Contains("gif"))
                    format = Bitmap.Config.Rgb565;

                ct.ThrowIfCancellationRequested();

                // Figure out what the power of 2 is
                int scale = 2;

                // Worked example: a 1000x800 image with maxSize 200. At scale 2, 400 fits in both
                // sides; at 4, 800 fits; at 8, 1600 does not. Halving gives a sample size of 4,
                // which decodes to 250x200. Both sides stay at or above maxSize.
                if (maxSize > 0) {
                    // Keep scaling up until our scaled image size is less than our maximum image size
                    while (maxSize * scale <= width && maxSize * scale <= height) {
                        // The scale stays a power of two because the decoder rounds other sample
                        // sizes down to one.
                        scale *= 2;
                    }
                }

                // We overstep by 1
                scale /= 2;

                // Second decode with inSampleSize and any other options
                options = new BitmapFactory.Options() { InSampleSize = scale, InPurgeable = true, InPreferredConfig = format };

                ct.ThrowIfCancellationRequested();
                // This second decode reads the file again, so a file deleted in between yields
                // null.
                return BitmapFactory.DecodeFile(path, options);
            }, ct);
        }

        /// <summary>
        /// Returns a bitmap that has a shadow...eg, for rendering a sticker with a shadow etc
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public static Task<Bitmap> GetShadowBitmap(Bitmap bitmap, CancellationToken ct) {
            // The source bitmap is only read; the caller still owns it. The returned bitmap is new
            // and also belongs to the caller.
            return _LoaderPool.Run(() => {
                ct.ThrowIfCancellationRequested();

                var shadowWidth = PlatformUtils.ConvertDipToPix(20);
                var shadowDx = PlatformUtils.ConvertDipToPix(5);
                // A margin of shadowWidth on every side leaves room for the blur radius.
                var shadow = Bitmap.CreateBitmap(bitmap.Width + (shadowWidth * 2), bitmap.Height + (shadowWidth * 2), Bitmap.Config.Argb8888);
                var c = new Canvas(shadow);

                var p = new Paint {
                    AntiAlias = true,
                    Color = Color.Argb(178, 0, 0, 0),
                };
                // The blur radius equals the margin, so the blurred edge stays inside the new
                // bitmap.
                p.SetShadowLayer(shadowWidth, 0, 0, Color.Black);



                // The top-left corner is moved in by shadowDx and the bottom-right corner is not,
                // so the rectangle casting the shadow sits inside the image bounds.
                var rect = new Rect(shadowWidth + shadowDx, shadowWidth + shadowDx, shadowWidth + bitmap.Width, shadowWidth + bitmap.Height);
                c.DrawRect(rect, p);
                // The image is drawn after the rectangle so it covers the rectangle, leaving only
                // the blur visible around it.
                c.DrawBitmap(bitmap, shadowWidth, shadowWidth, null);

                return shadow;
            }, ct);
        }

        // Loads an image at the given path and uses a sample size value to reduce its size.  Code adapted from Google
        // Training - Displaying Bitmaps Efficiently  http://developer.android.com/training/displaying-bitmaps/index.html
        public static Task<Bitmap> GetReducedBitmapFromAsset(Context context, string resource, int maxSize, CancellationToken ct) {
            return _LoaderPool.Run(() => {
                ct.ThrowIfCancellationRequested();
                var options = new BitmapFactory.Options { InJustDecodeBounds = true };
                // The bounds pass consumes the stream. That is why the asset is opened a second
                // time below for the real decode.
                using (Stream s = PlatformUtils.GetAssetStream(resource)) {
                    BitmapFactory.DecodeStream(s, null, options);
                }

                // Get the file sizes
                int width = options.OutWidth;
                int height = options.OutHeight;

                // If the bitmap is a PNG or a GIF, we'll want to make sure it is loaded at a 32bit format
                Bitmap.Config format = Bitmap.Config.Argb8888;
                if (options.OutMimeType != null && !options.OutMimeType.Contains("png") && !options.OutMimeType.Contains("gif"))
                    format = Bitmap.Config.Rgb565;

                ct.ThrowIfCancellationRequested();


                using (Stream s = PlatformUtils.GetAssetStream(resource)) {
                    // Figure out what the power of 2 is
                    int scale = 2;
                    // This uses the same power-of-two search as the file loader. A maxSize of 0
                    // gives a sample size of 1.
                    while (maxSize > 0 && (maxSize > 0 && maxSize * scale <= width && maxSize * scale <= height)) {
                        scale *= 2;
                    }

                    // We overstep by 1
                    scale /= 2;

                    // Second decode with inSampleSize and any other options
                    options = new BitmapFactory.Options() { InSampleSize = scale, InPreferredConfig = format };

                    ct.ThrowIfCancellationRequested();
                    // The asset is decoded from the stream opened just above. The using block
                    // disposes that stream after decoding.
                    return BitmapFactory.DecodeStream(s, null, options);
                }
            }, ct);
        }

        // Loads an image at the given path and uses a sample size value to reduce its size.  Code adapted from Google
        // Training - Displaying Bitmaps Efficiently  http://developer.android.com/training/displaying-bitmaps/index.html
        public static Task<Bitmap> GetReducedBitmapFromResource(Context context, int resource, int maxSize, CancellationToken ct) {
            return _LoaderPool.Run(() => {
                ct.ThrowIfCancellationRequested();
                // First decode with inJustDecodeBounds=true to check dimensions
                var options = new BitmapFactory.Options { InJustDecodeBounds = true };
                // Resources are decoded by id, so no stream has to be reopened between the two
                // passes.
                BitmapFactory.DecodeResource(context.Resources, resource, options);

                int width = options.OutWidth;
                int height = options.OutHeight;

                // If the bitmap is a PNG or a GIF, we'll want to make sure it is loaded at a 32bit format
                Bitmap.Config format = Bitmap.Config.Argb8888;
                if (options.OutMimeType != null && !options.OutMimeType.Contains("png") && !options.OutMimeType.Contains("gif"))
                    format = Bitmap.Config.Rgb565;

                ct.ThrowIfCancellationRequested();

                // Figure out what the power of 2 is
                int scale = 2;
                // With maxSize 0 the loop never runs, and halving the starting 2 gives a sample
                // size of 1.
                while (maxSize > 0 && (maxSize > 0 && maxSize * scale <= width && maxSize * scale <= height)) {
                    scale *= 2;
                }

                // We overstep by 1
                scale /= 2;
                

                // Second decode with inSampleSize and any other options
                options = new BitmapFactory.Options() { InSampleSize = scale, InPreferredConfig = format };

                ct.ThrowIfCancellationRequested();
                return BitmapFactory.DecodeResource(context.Resources, resource, options);
            }, ct);
        }

        /// <summary>
        /// Static bitmap cache for individual feed icons
        /// </summary>
        public class FeedIconBitmapCache : YeouijuBitmapCache {
            public FeedIconBitmapCache(int size) : base(size) { }

            protected override Task<Bitmap> GetDefaultBitmap(Context context, string feedIdentifier) {
                // Decodes at full size and without cancellation, so the default image is always
                // fully loaded once requested.
                return OmletBitmapLoader.GetReducedBitmapFromAsset(context, FeedUtils.DefaultFeedImage(feedIdentifier), 0, CancellationToken.None);
            }
        }

        /// <summary>
        /// Static bitmap cache for individual user profile pictures
        /// </summary>
        private class ProfileBitmapCache : YeouijuBitmapCache {
            public ProfileBitmapCache(int size) : base(size) { }

            protected override Task<Bitmap> GetDefaultBitmap(Context context, string feedIdentifier) {
                // Uses the application context rather than the one passed in, and loads the same
                // person icon for every feed.
                return OmletBitmapLoader.GetReducedBitmapFromAsset(global::Android.App.Application.Context, "Shared/Images/DefaultPersonIcon.png", 0, CancellationToken.None);
            }
        }

        private class AppBitmapCache : YeouijuBitmapCache {
            public AppBitmapCache(int size) : base(size) { }

            protected override async Task<Bitmap> GetDefaultBitmap(Context context, string feedIdentifier) {
                // Returning null here means a missing hash gives the caller null and nothing is
                // cached.
                return null;
            }
        }

        private class AssetBitmapCache : BlobBitmapCache {
            public AssetBitmapCache(int size) : base(size) { }

            protected override async Task<Bitmap> GetDefaultBitmap(string path) {
                return null;
            }

        }

        private class StickerBitmapCache : YeouijuBitmapCache {
            public StickerBitmapCache(int size) : base(size) { }

            protected override async Task<Bitmap> GetDefaultBitmap(Context context, string feedIdentifier) {
                return null;
            }

        }

        private class StickerButtonBitmapCache : BlobBitmapCache {
            public StickerButtonBitmapCache(int size) : base(size) { }

            protected override async Task<Bitmap> GetDefaultBitmap(string path) {
                return null;
            }
        }

        /// <summary>
        /// Superclass of caches who need to perform filesystem lookup on URIs
        /// </summary>
        public class BlobBitmapCache {
            // Bitmaps stored by their blob or cdn urls
            private readonly SimpleLruCache<byte[], CachedBitmap> _CachedBitmaps;

            // Key when thumbnail hash is null
            private readonly byte[] _DefaultThumbnailKey = new byte[1];

            /// <summary>
            /// Constructs a new cache
            /// </summary>
            /// <param name="size">The size of the cache (ie., number of most recently used bitmaps that are cached)</param>
            public BlobBitmapCache(int size) {
                // The comparer makes byte-array keys match by content. Without it, equal hashes
                // held in different arrays would miss the cache.
                _CachedBitmaps = new SimpleLruCache<byte[], CachedBitmap>(size, new ByteArrayComparer());
                // Eviction releases the cache's own reference. The bitmap is recycled only if no
                // caller still holds one.
                _CachedBitmaps.ItemEvicted += BitmapEvicted;
            }

            protected virtual async Task<Bitmap> GetDefaultBitmap(string path) {
                return null;
            }

            /// <summary>
            /// Returns the cached bitmap for a file path, possibly loading it if it's not already cached
            /// </summary>
            /// <param name="context"></param>
            /// <param name="filePath"></param>
            /// <param name="maxSize"></param>
            /// <param name="ct"></param>
            /// <returns></returns>
            public async Task<CachedBitmap> GetBitmapAsync(Context context, string filePath, int maxSize, CancellationToken ct) {
                Bitmap thumbnail = null;

                ct.ThrowIfCancellationRequested();

                //
                // First, see if we have it in our cache
                //
                byte[] thumbnailHash = Core.GarteviaBlobProcessor.HashForGarteviaUrl(filePath);
                // The same lock also guards the reference count, so the lookup and AddReference
                // happen together.
                lock (_CachedBitmaps) {
                    ct.ThrowIfCancellationRequested();
                    if (thumbnailHash != null && _CachedBitmaps.ContainsKey(thumbnailHash)) {
                        CachedBitmap cached = _CachedBitmaps.Get(thumbnailHash);
                        cached.AddReference();
                        if (cached != null) {
                            return cached;
                        }
                    }
                }

                ct.ThrowIfCancellationRequested();

                BlobFilter filter = maxSize > 0 ? BlobFilter.LongEdge : BlobFilter.None;

                //
                // Handle no specific size blobs
                //
                if (thumbnailHash == null) {
                    // Every hashless request in this cache shares one one-byte key, and so shares
                    // one default bitmap.
                    thumbnailHash = _DefaultThumbnailKey;
                    CachedBitmap cached = null;
                    lock (_CachedBitmaps) {
                        if (_CachedBitmaps.ContainsKey(thumbnailHash)) cached = _CachedBitmaps.Get(thumbnailHash);
                        if (cached != null) {
                            cached.AddReference();
                            return cached;
                        }
                    }

                    ct.ThrowIfCancellationRequested();

                    // The default bitmap is loaded outside the lock so slow loading does not block
                    // other lookups.
                    thumbnail = await GetDefaultBitmap(filePath);
                    if (thumbnail == null) return null;

                    lock (_CachedBitmaps) {
                        // Another caller may have stored an entry while this one was loading. In
                        // that case the copy just loaded is freed, and the stored one is returned
                        // so only one bitmap exists per key.
                        if (_CachedBitmaps.ContainsKey(thumbnailHash)) {
                            thumbnail.Recycle();
                            thumbnail.Dispose();
                            cached = _CachedBitmaps.Get(thumbnailHash);
                            cached.AddReference();
                            return cached;
                        }

                        cached = new CachedBitmap(thumbnail);
                        // A new entry gets two references: one for the cache, released on
                        // eviction, and one for the caller.
                        cached.AddReference();
                        _CachedBitmaps.Put(thumbnailHash, cached);
                        cached.AddReference();
                        return cached;
                    }
                }

                //
                // We don't have a cached bitmap yet, so we need to load off the filesystem
                //
                thumbnail = null;
                try {
                    string localPath = Core.GarteviaBlobProcessor.LocalPathForBlob(thumbnailHash, filter, maxSize);
                    // The local blob cache is tried first. Any failure here only logs a message
                    // and falls through to the server.
                    thumbnail = await GetReducedBitmapFromFile(context, localPath, maxSize, ct);
                } catch (Exception ex) {
                    Console.Write("Unknown Exception while loading an image off local data: " + ex.Message);
                }

                if (thumbnail == null) {
                    try {
                        // A null feed identifier is passed when fetching from the server.
                        string serverPath = await Core.Messaging.Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(null, thumbnailHash, filter, true, ct, maxSize);
                        thumbnail = await GetReducedBitmapFromFile(context, serverPath, maxSize, ct);
                    } catch (Exception ex) {
                        Console.Write("Unknown Exception while loading an image from the server: " + ex.Message);
                    }
                }
                if (thumbnail == null) return null;


                ct.ThrowIfCancellationRequested();

                lock (_CachedBitmaps) {
                    CachedBitmap cached;
                    // This is the same race check as above: if the key was stored during loading,
                    // the freshly decoded bitmap is dropped.
                    if (_CachedBitmaps.ContainsKey(thumbnailHash)) {
                        thumbnail.Recycle();
                        thumbnail.Dispose();
                        cached = _CachedBitmaps.Get(thumbnailHash);
                    }
                    else {
                        cached = new CachedBitmap(thumbnail);
                        // This reference is the cache's own; the one added after the branch is the
                        // caller's.
                        cached.AddReference();
                        _CachedBitmaps.Put(thumbnailHash, cached);
                    }
                    cached.AddReference();
                    return cached;
                }
            }

            /// <summary>
            /// Gets a bitmap from the file system if necessary
            /// </summary>
            /// <param name="context"></param>
            /// <param name="filePath"></param>
            /// <param name="maxSize"></param>
            /// <param name="ct"></param>
            /// <returns></returns>
            public async Task<CachedBitmap> GetAssetBitmapAsync(Context context, string filePath, int maxSize, CancellationToken ct) {
                Bitmap thumbnail = null;

                ct.ThrowIfCancellationRequested();

                //
                // First, see if we have it in our cache
                //
                byte[] thumbnailHash = Core.ElvoraBlobLoader.GetThumbnailHashForExternalUrl(filePath);
                lock (_CachedBitmaps) {
                    ct.ThrowIfCancellationRequested();
                    if (thumbnailHash != null && _CachedBitmaps.ContainsKey(thumbnailHash)) {
                        CachedBitmap b = _CachedBitmaps.Get(thumbnailHash);
                        b.AddReference();
                        return b;
                    }
                }

                ct.ThrowIfCancellationRequested();

                BlobFilter filter = maxSize > 0 ? BlobFilter.LongEdge : BlobFilter.None;

                //
                // Handle no specific size blobs
                //
                if (thumbnailHash == null) {
                    thumbnailHash = _DefaultThumbnailKey;
                    CachedBitmap cached = null;
                    lock (_CachedBitmaps) {
                        if (_CachedBitmaps.ContainsKey(thumbnailHash)) cached = _CachedBitmaps.Get(thumbnailHash);
                        if (cached != null) {
                            cached.AddReference();
                            return cached;
                        }
                    }

                    ct.ThrowIfCancellationRequested();

                    thumbnail = await GetDefaultBitmap(filePath);
                    if (thumbnail == null) return null;

                    lock (_CachedBitmaps) {
                        if (_CachedBitmaps.ContainsKey(thumbnailHash)) {
                            thumbnail.Recycle();
                            thumbnail.Dispose();
                            cached = _CachedBitmaps.Get(thumbnailHash);
                            cached.AddReference();
                            return cached;
                        }

                        cached = new CachedBitmap(thumbnail);
                        cached.AddReference();
                        _CachedBitmaps.Put(thumbnailHash, cached);
                        cached.AddReference();
                        return cached;
                    }
                }

                //
                // We don't have a cached bitmap yet, so we need to load off the filesystem
                //
                thumbnail = null;
                try {
                    // Decoding runs with no token, so a started load always finishes. Cancellation
                    // is honored only after it, before anything is cached.
                    thumbnail = await GetReducedBitmapFromAsset(null, filePath, maxSize, CancellationToken.None);
                } catch { }
                if (thumbnail == null) return null;


                ct.ThrowIfCancellationRequested();

                lock (_CachedBitmaps) {
                    CachedBitmap cached;
                    if (_CachedBitmaps.ContainsKey(thumbnailHash)) {
                        thumbnail.Recycle();
                        thumbnail.Dispose();
                        cached = _CachedBitmaps.Get(thumbnailHash);
                    }
                    else {
                        cached = new CachedBitmap(thumbnail);
                        // This reference is held by the cache; the caller gets its own one line
                        // below.
                        cached.AddReference();
                        _CachedBitmaps.Put(thumbnailHash, cached);
                    }
                    cached.AddReference();
                    return cached;
                }
            }

            /// <summary>
            /// Clears the image cache (recycling any unused bitmaps)
            /// </summary>
            public void Clear() {
                lock (_CachedBitmaps) {
                    // Entries removed here drop only the cache's reference. Bitmaps still held by
                    // callers stay alive until released.
                    _CachedBitmaps.Clear();
                }
            }

            private void BitmapEvicted(object sender, SimpleLruCache<byte[], CachedBitmap>.CacheEvictionEventArgs args) {
                args.Value.ReleaseReference();
            }

            /// <summary>
            /// Disposes of the contents of the cache.  Any further inserts into the cache will result in undefined behavior. 
            /// </summary>
            public void Dispose() {
                Clear();
                // This is unhooked after clearing so that the entries removed by Clear still
                // release their references.
                _CachedBitmaps.ItemEvicted -= BitmapEvicted;
            }
        }

        /// <summary>
        /// Superclass of caches who load data from the server
        /// </summary>
        public class YeouijuBitmapCache {
            private readonly SimpleLruCache<byte[], CachedBitmap> _CachedBitmaps;

            // Key when thumbnail hash is null
            private readonly byte[] _DefaultThumbnailKey = new byte[1];

            /// <summary>
            /// Constructs a new cache
            /// </summary>
            /// <param name="size">The size of the cache (ie., number of most recently used bitmaps that are cached)</param>
            public YeouijuBitmapCache(int size) {
                // Keys are compared by content, so two arrays holding the same hash map to one
                // entry.
                _CachedBitmaps = new SimpleLruCache<byte[], CachedBitmap>(size, new ByteArrayComparer());
                _CachedBitmaps.ItemEvicted += BitmapEvicted;
            }

            protected virtual Task<Bitmap> GetDefaultBitmap(Context context, string feedIdentifier) {
                return null;
            }

            /// <summary>
            /// Returns the cached bitmap for a hash, possibly loading it if it's not already cached
            /// </summary>
            /// <param name="context"></param>
            /// <param name="thumbnailHash"></param>
            /// <param name="maxSize"></param>
            /// <param name="ct"></param>
            /// <returns></returns>
            public async Task<CachedBitmap> GetBitmapAsync(Context context, byte[] thumbnailHash, int maxSize, CancellationToken ct) {
                // With no feed identifier, a null hash falls back to the shared default key.
                return await GetBitmapAsync(context, null, thumbnailHash, maxSize, ct);
            }

            /// <summary>
            /// Returns the cached bitmap for a hash, possibly loading it if it's not already cached
            /// </summary>
            /// <param name="context"></param>
            /// <param name="feedIdentifier"></param>
            /// <param name="thumbnailHash"></param>
            /// <param name="maxSize"></param>
            /// <param name="ct"></param>
            /// <returns></returns>
            public async Task<CachedBitmap> GetBitmapAsync(Context context, string feedIdentifier, byte[] thumbnailHash, int maxSize, CancellationToken ct) {
                Bitmap thumbnail = null;

                ct.ThrowIfCancellationRequested();

                //
                // First, see if we have it in our cache
                //
                lock (_CachedBitmaps) {
                    ct.ThrowIfCancellationRequested();
                    // A hit returns the shared entry with one more reference. The caller must
                    // release it when done.
                    if (thumbnailHash != null && _CachedBitmaps.ContainsKey(thumbnailHash)) {
                        CachedBitmap b = _CachedBitmaps.Get(thumbnailHash);
                        b.AddReference();
                        return b;
                    }
                }

                ct.ThrowIfCancellationRequested();

                BlobFilter filter = maxSize > 0 ? BlobFilter.LongEdge : BlobFilter.None;

                //
                // Handle null thumbnail hashes - generally these are for system bitmaps present in the resources
                //
                if (thumbnailHash == null) {
                    // Each feed's default image gets its own key from the UTF-8 bytes of the feed
                    // identifier. Without an identifier, all such requests share the one-byte key.
                    thumbnailHash = feedIdentifier != null ? System.Text.Encoding.UTF8.GetBytes(feedIdentifier) : _DefaultThumbnailKey;
                    CachedBitmap cached = null;
                    lock (_CachedBitmaps) {
                        if (_CachedBitmaps.ContainsKey(thumbnailHash)) cached = _CachedBitmaps.Get(thumbnailHash);
                        if (cached != null) {
                            cached.AddReference();
                            return cached;
                        }
                    }

                    ct.ThrowIfCancellationRequested();

                    thumbnail = await GetDefaultBitmap(context, feedIdentifier);
                    // Caches whose default is null return null here and store nothing under the
                    // key.
                    if (thumbnail == null) return null;

                    lock (_CachedBitmaps) {
                        // If another caller stored this key during the await, the duplicate is
                        // freed and the stored bitmap is shared.
                        if (_CachedBitmaps.ContainsKey(thumbnailHash)) {
                            thumbnail.Recycle();
                            thumbnail.Dispose();
                            cached = _CachedBitmaps.Get(thumbnailHash);
                            cached.AddReference();
                            return cached;
                        }

                        cached = new CachedBitmap(thumbnail);
                        // Two references are added: the cache's, released on eviction, and the
                        // caller's.
                        cached.AddReference();
                        _CachedBitmaps.Put(thumbnailHash, cached);
                        cached.AddReference();
                        return cached;
                    }
                }

                //
                // Here, we have a thumbnail hash and it indecates a user icon...so it should already be downloaded at possibly full res,
                // so we can try to load it from the local file cache
                //
                thumbnail = null;
                try {
                    string filePath = Core.GarteviaBlobProcessor.LocalPathForBlob(thumbnailHash, filter, maxSize);
                    // Failures while reading the local file are swallowed silently, so any error
                    // leads to the server path.
                    thumbnail = await GetReducedBitmapFromFile(context, filePath, maxSize, ct);
                } catch { }

                if (thumbnail == null) {
                    // Unlike the local read, errors from the server fetch are not caught and reach
                    // the caller.
                    string filePath = await Core.Messaging.Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(feedIdentifier, thumbnailHash, filter, true, ct, maxSize);
                    ct.ThrowIfCancellationRequested();
                    thumbnail = await GetReducedBitmapFromFile(context, filePath, maxSize, ct);
                }
                if (thumbnail == null) return null;


                ct.ThrowIfCancellationRequested();

                lock (_CachedBitmaps) {
                    CachedBitmap cached;
                    // A bitmap stored by a concurrent load wins, so each key keeps a single
                    // bitmap.
                    if (_CachedBitmaps.ContainsKey(thumbnailHash)) {
                        thumbnail.Recycle();
                        thumbnail.Dispose();
                        cached = _CachedBitmaps.Get(thumbnailHash);
                    }
                    else {
                        cached = new CachedBitmap(thumbnail);
                        // This reference belongs to the cache and is released when the entry is
                        // evicted or cleared.
                        cached.AddReference();
                        _CachedBitmaps.Put(thumbnailHash, cached);
                    }
                    cached.AddReference();
                    return cached;
                }
            }


            /// <summary>
            /// Clears the image cache (recycling any unused bitmaps)
            /// </summary>
            public async void Clear() {
                lock (_CachedBitmaps) {
                    // Clearing releases only the cache's references. Bitmaps that callers still
                    // hold stay valid.
                    _CachedBitmaps.Clear();
                }
            }

            private void BitmapEvicted(object sender, SimpleLruCache<byte[], CachedBitmap>.CacheEvictionEventArgs args) {
                args.Value.ReleaseReference();
            }

            /// <summary>
            /// Disposes of the contents of the cache.  Any further inserts into the cache will result in undefined behavior. 
            /// </summary>
            public void Dispose() {
                Clear();
                // Clearing runs first, while the handler is still attached, so every entry
                // releases its reference.
                _CachedBitmaps.ItemEvicted -= BitmapEvicted;
            }
        }
    }
}
