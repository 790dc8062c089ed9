/*
 * Resolves a feed name and a category name to the OneDrive folder id of that category by walking a
 * lazily built in-memory tree: a root for the data folder, feeds beneath it and category folders
 * inside each feed. LookupCategory obtains the root through InitDataRoot, then asks the root and
 * the feed for the named child. Only when a child is missing does it call that node's Refresh,
 * which lists the folder remotely and swaps in new children under the node's lock. Each node
 * refreshes at most once per 30 seconds, so a name still absent after a recent refresh is reported
 * as missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace Core.CloudStorage.OneDrive
{
    public class OneDriveBlobMapCache
    {
        public OneDriveBlobMapCache()
        {
        }

        /// <summary>
        /// Returns the category folder id, refreshing the root or feed once on a cached miss before
        /// failing with MissingException. GetCategory throws ArgumentException for names other than
        /// blobs, msgs, files and thumbnails, so an unknown category fails there rather than with
        /// MissingException.
        /// </summary>
        public async Task<string> LookupCategory(CancellationToken cancellationToken, Gartevia.LDCloudConfig config, string feed_name, string category_name)
        {
            CacheDataRoot data_root = await InitDataRoot(cancellationToken, config);
            CacheFeed feed = data_root.GetFeed(feed_name);
            if (feed == null)
            {
                // A newly created root has an empty Feeds map, so the first lookup of a feed on a
                // new root comes here.
                feed = (await data_root.Refresh(cancellationToken, config)).GetFeed(feed_name);
            }
            if (feed == null)
                throw new MissingException(string.Format("Feed missing: {0}/{1}", feed_name, category_name));

            CacheBlobFolder category = feed.GetCategory(category_name);
            if(category == null)
            {
                // A feed's category fields stay null until its first Refresh, because the
                // constructor sets none of them.
                category = (await feed.Refresh(cancellationToken, config)).GetCategory(category_name);
            }
            if (category == null)
                throw new MissingException(string.Format("Category missing: {0}/{1}", feed_name, category_name));

            return category.Id;
        }

        protected CacheDataRoot OmletDataRoot
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the stored root if there is one; otherwise resolves the data folder by its fixed
        /// path, wraps its id and name in a new CacheDataRoot and stores it. The lock is released
        /// during the remote call, so two first callers can each fetch and assign a root.
        /// </summary>
        protected async Task<CacheDataRoot> InitDataRoot(CancellationToken cancellationToken, Gartevia.LDCloudConfig config)
        {
            lock (DataRootCreation_LockObj)
            {
                if (OmletDataRoot != null)
                    return OmletDataRoot;
            }

            OneDriveFolderItem root_omlet = await OneDriveHelper.GetFolderItem(cancellationToken, config, "/Omlet.Application/Omlet/data/");
            lock (DataRootCreation_LockObj)
            {
                CacheDataRoot root = new CacheDataRoot(root_omlet.Id, root_omlet.Name);
                return OmletDataRoot = root;
            }
        }

        /// <summary>
        /// Static, so this guard is shared by every instance of the cache even though each instance
        /// holds its own root.
        /// </summary>
        private static object DataRootCreation_LockObj = new object();

        /// <summary>
        /// Base for each node in the tree, holding the remote id and name plus the per-node lock
        /// and last refresh time used by the Refresh throttle.
        /// </summary>
        public abstract class CacheItem
        {
            public CacheItem(string id, string name)
            {
                Id = id;
                Name = name;
            }

            protected string Name
            {
                set { __Name = value; }
            }

            public string Id { get; protected set; }
            private string __Name;
            protected object Refresh_LockObj = new object();
            /// <summary>
            /// MinValue makes the first Refresh on a node always pass the 30-second check.
            /// </summary>
            protected DateTime RefreshTime = DateTime.MinValue;
        }

        public class CacheDataRoot : CacheItem
        {
            public CacheDataRoot(string id, string name)
                :base(id, name)
            {
                Feeds = new ConcurrentDictionary<string, CacheFeed>();
            }

            public ConcurrentDictionary<string, CacheFeed> Feeds
            {
                get;
                protected set;
            }

            public CacheFeed GetFeed(string feed_name)
            {
                CacheFeed feed = null;
                Feeds.TryGetValue(feed_name, out feed);
                return feed;
            }


            /// <summary>
            /// Rebuilds Feeds from a listing of this folder, keyed by child name, unless the last
            /// refresh finished under 30 seconds ago. For example, a call 12 seconds after the last
            /// one sees 12000 ms, below 30000, and returns the node unchanged.
            /// </summary>
            public async Task<CacheDataRoot> Refresh(CancellationToken cancellationToken, Gartevia.LDCloudConfig config)
            {
                lock (Refresh_LockObj)
                {
                    DateTime now = DateTime.Now;
                    TimeSpan time_since = now.Subtract(RefreshTime);
                    if (time_since.TotalMilliseconds < 30000)
                    {
                        // haven't been too long since the last refresh; let's not bother right now
                        return this;
                    }
                }

                // The new map is filled apart and swapped in whole under the lock, so Feeds refers
                // to either the old set or the complete new one.
                ConcurrentDictionary<string, CacheFeed> feeds = new ConcurrentDictionary<string, CacheFeed>();
                int num_feeds = 1;
                int x = 0;
                do
                {
                    OneDriveFolderItems items = await OneDriveHelperBase.ListFolder(cancellationToken, config, Id);
                    num_feeds = items.Data.Length;
                    foreach(OneDriveFolderItem item in items.Data)
                    {
                        // TryAdd keeps the first child when two children share a name.
                        feeds.TryAdd(item.Name, new CacheFeed(item.Id, item.Name));
                    }
                    x += 100;
                } while (x < num_feeds);

                lock (Refresh_LockObj)
                {
                    this.Feeds = feeds;
                    this.RefreshTime = DateTime.Now;
                }

                return this;
            }
        }

        public class CacheFeed : CacheItem
        {
            public CacheFeed(string id, string name)
                :base(id, name)
            {
            }
            public CacheBlobFolder Msgs;
            public CacheBlobFolder Blobs;
            public CacheBlobFolder Files;
            public CacheBlobFolder Thumbnails;
            
            public CacheBlob Metadata;

            /// <summary>
            /// Returns null for a known category that the last refresh did not find, which
            /// LookupCategory treats as a cue to refresh the feed.
            /// </summary>
            public CacheBlobFolder GetCategory(string category_name)
            {
                switch(category_name)
                {
                    case "blobs":
                        return Blobs;
                    case "msgs":
                        return Msgs;
                    case "files":
                        return Files;
                    case "thumbnails":
                        return Thumbnails;
                    default:
                        throw new ArgumentException(string.Format("Unsupported category {0}", category_name));
                }
            }

            /// <summary>
            /// Finds the four category folders and metadata.json by exact name in one listing and
            /// replaces all five fields together under the lock, so a child no longer listed
            /// becomes null. Uses the same 30-second throttle as the root.
            /// </summary>
            public async Task<CacheFeed> Refresh(CancellationToken cancellationToken, Gartevia.LDCloudConfig config)
            {
                lock (Refresh_LockObj)
                {
                    DateTime now = DateTime.Now;
                    TimeSpan time_since = now.Subtract(RefreshTime);
                    if (time_since.TotalMilliseconds < 30000)
                    {
                        // haven't been too long since the last refresh; let's not bother right now
                        return this;
                    }
                }

                OneDriveFolderItems items = await OneDriveHelperBase.ListFolder(cancellationToken, config, Id);
                CacheBlobFolder msgs = null;
                CacheBlobFolder blobs = null;
                CacheBlobFolder files = null;
                CacheBlobFolder thumbnails = null;
                CacheBlob metadata = null;
                OneDriveFolderItem child = null;
                child = items.Data.FirstOrDefault(item => item.Name == "msgs");
                if (child != null)
                {
                    msgs = new CacheBlobFolder(child.Id, child.Name);
                }

                child = items.Data.FirstOrDefault(item => item.Name == "blobs");
                if (child != null)
                {
                    blobs = new CacheBlobFolder(child.Id, child.Name);
                }

                child = items.Data.FirstOrDefault(item => item.Name == "files");
                if (child != null)
                {
                    files = new CacheBlobFolder(child.Id, child.Name);
                }

                child = items.Data.FirstOrDefault(item => item.Name == "thumbnails");
                if (child != null)
                {
                    thumbnails = new CacheBlobFolder(child.Id, child.Name);
                }

                child = items.Data.FirstOrDefault(item => item.Name == "metadata.json");
                if (child != null)
                {
                    metadata = new CacheBlob(child.Id, child.Name);
                }

                lock (Refresh_LockObj)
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

        public class CacheBlobFolder : CacheItem
        {
            public CacheBlobFolder(string id, string name)
                :base(id, name)
            {
                Items = new ConcurrentDictionary<string, CacheBlob>();
            }
            protected ConcurrentDictionary<string, CacheBlob> Items { set { __Items = value; } }
            private ConcurrentDictionary<string, CacheBlob> __Items;
        }

        public class CacheBlob : CacheItem
        {
            public CacheBlob(string id, string name)
                :base(id, name)
            {
            }
            
        }
    }
}
