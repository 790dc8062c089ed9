/*
 * Resolves slash-separated OneDrive paths to folder items and remembers path-to-id mappings in a
 * static concurrent map. GetFolderItem starts from the longest cached prefix of the path, then
 * lists each remaining parent through GetFolder and caches every folder it passes. Each store
 * stamps its entry with the local time, and past 200 entries the map is replaced by one holding
 * the 50 most recently stored.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Gartevia;
using Core;
using Core.Protocol;
using System.Linq;

namespace Core.CloudStorage.OneDrive
{
    public static class OneDriveHelper
    {
        static readonly object OneDriveFolderIdCachedMap_LockObject = new object();
        static ConcurrentDictionary<string, OneDriveFolderIdCachedCachedItem> OneDriveFolderIdCachedMap = new ConcurrentDictionary<string, OneDriveFolderIdCachedCachedItem>();

        class OneDriveFolderIdCachedCachedItem
        {
            string _Id;

            public OneDriveFolderIdCachedCachedItem(string id)
            {
                this.Id = id;
            }

            // Denote the timestamp in local timezone
            public long Timestamp;

            public string Id {
                get {
                    return _Id;
                }
                set {
                    _Id = value;
                    Touch();
                }
            }

            public void Touch()
            {
                Timestamp = DateTime.Now.Ticks;
            }

            public OneDriveFolderIdCachedCachedItem SetNewId(string id)
            {
                Id = id;
                return this;
            }
        }

        /// <summary>
        /// Returns the child of folder_id named file, or null. Each pass lists the whole folder
        /// again; total becomes the item count and start grows by 100, so a 250-item folder without
        /// the name is listed three times (start 0, 100, 200) and an empty folder once.
        /// </summary>
        public static async Task<OneDriveFolderItem> GetFolder(CancellationToken cancellationToken, LDCloudConfig config, string folder_id, string file)
        {
            int start = 0;
            int total = 1;
            while (start < total) {
                var ffl = await OneDriveHelperBase.ListFolder(cancellationToken, config, folder_id);
                total = ffl.Data.Length;
                var f = ffl.FindItemByName(file);
                if (f != null) {
                    return f;
                }
                start += 100;
            }
            return null;
        }

        public static string FindCachedFolderItem(string path)
        {
            OneDriveFolderIdCachedCachedItem cachedId = null;
            if (OneDriveFolderIdCachedMap.TryGetValue(path, out cachedId)) {
                return cachedId.Id;
            }
            return null;
        }

        public static void AddCachedFolderItem(string path, string folder_id)
        {
            // A new path gets a fresh entry; an existing path keeps its entry, with the new id and
            // a refreshed timestamp.
            OneDriveFolderIdCachedMap.AddOrUpdate(path, new OneDriveFolderIdCachedCachedItem(folder_id), (p, pair) => pair.SetNewId(folder_id));

            lock (OneDriveFolderIdCachedMap_LockObject)
            {
                // Weed out the least recently stored entries
                if (OneDriveFolderIdCachedMap.Count > 200) {
                    // Shrink to 50 entries
                    var d = OneDriveFolderIdCachedMap;
                    // Once a store pushes the count to 201, the map is swapped for a new one
                    // holding the 50 entries with the largest Timestamp, that is, the most
                    // recently stored.
                    OneDriveFolderIdCachedMap = new ConcurrentDictionary<string, OneDriveFolderIdCachedCachedItem>(d.OrderByDescending(item => item.Value.Timestamp).Take(50));
                }
            }
        }

        public static bool TryGetCachedFolderItem(string[] pathlist, int start_index, int count, out string folder_id)
        {
            var path = string.Join("/", pathlist, start_index, count);
            folder_id = FindCachedFolderItem(path);
            return folder_id != null;
        }

        public static void AddCachedFolderItem(string[] pathlist, int start_index, int count, string folder_id)
        {
            var path = string.Join("/", pathlist, start_index, count);
            AddCachedFolderItem(path, folder_id);
        }

        public static async Task<OneDriveFolderItem> GetFolderItem(CancellationToken cancellationToken, LDCloudConfig config, string path)
        {
            var pathlist = path.Split(new [] { '/' });
            var i = string.IsNullOrEmpty(pathlist[0]) ? 1 : 0;
            var starti = string.IsNullOrEmpty(pathlist[0]) ? 1 : 0;
            // Find the containing folder
            var folder_id = "me/skydrive";

            OneDriveFolderItem ret = null;

            var j = pathlist.Length;
            // Looks for the longest cached prefix, shortening from all segments down to zero; for
            // "/a/b" it tries "a/b", then "a", then "". On a miss the out parameter sets folder_id
            // to null, and j ends at starti - 1.
            while (j >= starti) {
                if (OneDriveHelper.TryGetCachedFolderItem(pathlist, starti, j - starti, out folder_id)) {
                    break;
                }
                --j;
            }

            // On a hit, walking resumes at segment j, the first one past the cached prefix, and
            // ret starts as an item carrying only the cached id, which is what a fully cached path
            // returns.
            if (folder_id != null) {
                System.Console.Error.WriteLine("Cache hit! {0}", folder_id);
                i = j;
                ret = new OneDriveFolderItem() { Id = folder_id };
            }

            if (folder_id == null) {
                folder_id = "me/skydrive";
            }

            for (; i < pathlist.Length; ++i) {
                if (!string.IsNullOrEmpty(pathlist[i])) {
                    var fol = await OneDriveHelper.GetFolder(cancellationToken, config, folder_id, pathlist[i]);
                    if (fol == null) {
                        throw new MissingException("folder missing");
                    }
                    // Only the final segment may name a file; any earlier non-folder aborts the
                    // walk.
                    if (i != pathlist.Length - 1 && !fol.IsFolder) {
                        throw new PermanentException("bad path hierarchy");
                    }
                    if (fol.IsFolder) {
                        // Caches the prefix through this segment; for example, i 2 with starti 1
                        // stores "a/b", so later lookups under it can skip those listings.
                        OneDriveHelper.AddCachedFolderItem(pathlist, starti, i - starti + 1, fol.Id);
                    }

                    ret = fol;
                    folder_id = ret.Id;
                }
            }

            return ret;
        }
    }
}
