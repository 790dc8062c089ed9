/*
 * Maps a feed name and a category name to the Box folder id of that category, using a three-level
 * in-memory cache: a data root folder, the feed folders under it keyed by name, and the category
 * folders inside each feed. LookupCategory first gets the root from InitDataRoot, which looks up a
 * fixed Box path and keeps the result on the instance. It then reads the feed and the category
 * from the cache, and on a miss calls that level's Refresh, which lists the Box folder and swaps
 * in new entries. A Refresh that ran less than 30 seconds earlier returns at once, so a miss right
 * after a refresh throws MissingException without another Box call. Each Refresh lists Box outside
 * its lock and takes the lock only to check the time and to publish results.
 */
namespace Core.CloudStorage.Box
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Core;
    using Gartevia;

    /// <summary>
    /// Cache for Box blobs
    /// </summary>
    public class BoxBlobMapCache
    {
        public BoxBlobMapCache()
        {
        }

        /// <exception cref="MissingException"/>
        public async Task<string> LookupCategory(CancellationToken cancellationToken, LDCloudConfig config, string feed_name, string category_name)
        {
            var dr = await this.InitDataRoot(cancellationToken, config);
            // The `??` runs Refresh only when the feed is absent, and then reads the feed from the
            // refreshed root.
            var feed = dr.GetFeed(feed_name) ?? (await dr.Refresh(cancellationToken, config)).GetFeed(feed_name);
            if (feed == null)
                throw new MissingException(string.Format("Feed missing: {0}/{1}", feed_name, category_name), null);
            // A new CacheFeed has all categories null, so its first lookup always refreshes; later
            // lookups refresh only on a miss.
            var folder = feed.GetCategory(category_name) ?? (await feed.Refresh(cancellationToken, config)).GetCategory(category_name);
            if (folder == null)
                throw new MissingException(string.Format("Category missing: {0}/{1}", feed_name, category_name), null);
            return folder.Id;

        }

        protected CacheDataRoot ElvoraDataRoot { get; set; }
        private static readonly object DataRootCreation_LockObj = new object();

        /// <summary>
        /// An await cannot sit inside a lock, so the null check and the store are two separate
        /// locked steps around the Box folder lookup.
        /// </summary>
        protected async Task<CacheDataRoot> InitDataRoot(CancellationToken cancellationToken, LDCloudConfig config)
        {
            lock (BoxBlobMapCache.DataRootCreation_LockObj)
            {
                if (this.ElvoraDataRoot != null)
                    return this.ElvoraDataRoot;
            }
            var f = await BoxHelper.GetFolderItem(cancellationToken, config, "/Elvora.Application/Elvora/data/");
            lock (BoxBlobMapCache.DataRootCreation_LockObj)
            {
                // Each stored root starts with an empty Feeds map and RefreshTime at MinValue, so
                // its first Refresh always lists Box.
                var drCache = new CacheDataRoot(f.Id, f.Name);
                this.ElvoraDataRoot = drCache;
                return drCache;
            }
        }

        #region Cache data structures
        public abstract class CacheItem
        {
            /// <summary>
            /// Each item has its own lock object, so refreshing one feed does not block refreshes
            /// of another feed or of the root.
            /// </summary>
            protected object Refresh_LockObj = new object();
            /// <summary>
            /// MinValue puts the first 30-second check far in the past, which makes the first
            /// Refresh always run.
            /// </summary>
            protected DateTime RefreshTime = DateTime.MinValue;

            public CacheItem(string id, string name)
            {
                this.Id = id;
                this.Name = name;
            }

            public string Id { get; protected set; }
            protected string Name { set; private get; }
        }

        //Cache of a DataRoot - room, with category-feeds and their ids
        public class CacheDataRoot : CacheItem
        {
            public CacheDataRoot(string id, string name)
                : base(id, name)
            {
                this.Feeds = new ConcurrentDictionary<string, CacheFeed>();
            }

            // CategoryFeeds:               key - feed name;    values = blob-category (e.g. /blobs)  + + 'friendList.key' container folder
            public ConcurrentDictionary<string, CacheFeed> Feeds { get; protected set; } // does not check if the feed has any objects

            public CacheFeed GetFeed(string feed_name)
            {
                CacheFeed f = null;
                this.Feeds.TryGetValue(feed_name, out f);
                return f;
            }

            /// <summary>
            /// Builds a new feed map page by page and then replaces Feeds as a whole. Readers see
            /// either the old map or the complete new one, never one that is only partly filled.
            /// </summary>
            public async Task<CacheDataRoot> Refresh(CancellationToken cancellationToken, LDCloudConfig config)
            {
                lock (this.Refresh_LockObj)
                {
                    var now = DateTime.Now;
                    // With RefreshTime 10 seconds ago, 10000 < 30000 and the current map is
                    // returned without a Box call.
                    if (now.Subtract(this.RefreshTime).TotalMilliseconds < 30000) //refreshed within the past 30,000ms = 30 seconds
                        return this; //decided to let it be stale
                }
                var ccf = new ConcurrentDictionary<string, CacheFeed>();

                {
                    // The starting value of 1 makes the loop run once, and the first page's
                    // TotalCount then sets the real bound. Example: TotalCount 250 gives calls at
                    // offsets 0, 100 and 200. TotalCount 0 gives one call and an empty map.
                    int totalFeeds = 1; //must be at least one for first test to pass
                    int offset = 0;
                    while (offset < totalFeeds)
                    {
                        var ids = await BoxHelperBase.ListFolder(cancellationToken, config, this.Id, offset, 100);
                        totalFeeds = ids.TotalCount; // update
                        var entries = ids.Entries;
                        for (var i = 0; i < entries.Length; i++)
                        {
                            var fi = entries[i];
                            // TryAdd keeps the first entry for a repeated name. Every feed is a
                            // fresh CacheFeed, so after a root refresh its categories are unset
                            // until its own Refresh runs.
                            ccf.TryAdd(fi.Name, new CacheFeed(fi.Id, fi.Name));
                        }
                        offset += 100;
                    }

                    lock (this.Refresh_LockObj)
                    {
                        // Old CacheFeed objects and their loaded categories are dropped along with
                        // the old map.
                        this.Feeds = ccf;
                        this.RefreshTime = DateTime.Now;
                    }
                    return this;
                }
            }
        }

        // Cache for feed folder item, containing direct lookup of /blobs folder
        public class CacheFeed : CacheItem
        {
            /// <summary>
            /// These fields are null until Refresh finds the matching child, and null again after a
            /// Refresh that does not find it.
            /// </summary>
            public CacheBlobFolder Msgs;
            public CacheBlobFolder Blobs;
            public CacheBlobFolder Files;
            public CacheBlobFolder Thumbnails;
            public CacheBlob Metadata;

            public CacheFeed(string id, string name)
                : base(id, name)
            {
            }

            /// <summary>
            /// Returns null for a supported name that is not loaded. Any other name throws, and
            /// Metadata cannot be reached through this method.
            /// </summary>
            public CacheBlobFolder GetCategory(string category_name)
            {
                if (category_name == "blobs")
                    return this.Blobs;
                if (category_name == "msgs")
                    return this.Msgs;
                if (category_name == "files")
                    return this.Files;
                if (category_name == "thumbnails")
                    return this.Thumbnails;
                throw new ArgumentException(string.Format("Unsupported category {0}", category_name));
            }

            public async Task<CacheFeed> Refresh(CancellationToken cancellationToken, LDCloudConfig config)
            {
                lock (this.Refresh_LockObj)
                {
                    var now = DateTime.Now;
                    if (now.Subtract(this.RefreshTime).TotalMilliseconds < 30000) //refreshed within the past 30,000ms = 30 seconds
                        return this; //decided to let it be stale
                }
                // Only one page of up to 100 children is read. A category beyond the first 100
                // entries stays null.
                var f = await BoxHelperBase.ListFolder(cancellationToken, config, this.Id, 0, 100);
                BoxFolderItem fi = null;
                CacheBlobFolder msgs = null;
                CacheBlobFolder blobs = null;
                CacheBlobFolder files = null;
                CacheBlobFolder thumbnails = null;
                CacheBlob metadata = null;
                var entries = f.Entries;
                fi = entries.FirstOrDefault(item => item.Name == "msgs");
                if (fi != null)
                    msgs = new CacheBlobFolder(fi.Id, fi.Name);
                entries = f.Entries;
                fi = entries.FirstOrDefault(item => item.Name == "blobs");
                if (fi != null)
                    blobs = new CacheBlobFolder(fi.Id, fi.Name);
                entries = f.Entries;
                fi = entries.FirstOrDefault(item => item.Name == "files");
                if (fi != null)
                    files = new CacheBlobFolder(fi.Id, fi.Name);
                entries = f.Entries;
                fi = entries.FirstOrDefault(item => item.Name == "thumbnails");
                if (fi != null)
                    thumbnails = new CacheBlobFolder(fi.Id, fi.Name);
                entries = f.Entries;
                fi = entries.FirstOrDefault(item => item.Name == "metadata.json");
                if (fi != null)
                    metadata = new CacheBlob(fi.Id, fi.Name);
                // All five fields and the time are set together under the lock, and a child that
                // was not found clears any earlier value.
                lock (this.Refresh_LockObj)
                {
                    this.Msgs = msgs;
                    this.Blobs = blobs;
                    this.Metadata = metadata;
                    this.Files = files;
                    this.Thumbnails = thumbnails;
                    this.RefreshTime = DateTime.Now;
                }
                return this;
            }
        }

        //cache of a category folder item (e.g. /blobs, /thumbnails, /tombstones, /files),
        //with blob item box ids
        public class CacheBlobFolder : CacheItem
        {
            /// <summary>
            /// Items has only a setter, and the constructor starts each folder with an empty
            /// dictionary.
            /// </summary>
            private ConcurrentDictionary<string, CacheBlob> items_;

            protected ConcurrentDictionary<string, CacheBlob> Items
            {
                set { this.items_ = value; }
            }

            public CacheBlobFolder(string id, string name)
                : base(id, name)
            {
                this.Items = new ConcurrentDictionary<string, CacheBlob>();
            }
        }

        // Blob file box id
        public class CacheBlob : CacheItem
        {
            public CacheBlob(string id, string name)
                : base(id, name)
            {
            }
        }

        #endregion
    }
}
