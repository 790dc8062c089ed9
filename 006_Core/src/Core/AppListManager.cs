/*
 * Keeps app lists for each AppType (Drawer and Editor) and the user's pin choices for drawer apps.
 * A lazily created singleton loads cached lists from preferences, and SyncAppsAsync refreshes them
 * from the server, drawer first and then editor, saving the result as JSON under the "apps"
 * preference key. LikeApp and UnlikeApp post a bundle ID and developer pair, then refetch that
 * app's info so cached like counts follow. Pin state lives in two XML files of app keys.
 * InitializePinAndUnpinnedLists must run before PinApp, UnpinApp or PinnedApps, since those read
 * the lists it creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Core;
using Core.Protocol;
using Core.Messaging;

namespace Core
{
    public class AppListManager
    {
        /// <summary>
        /// Like counts for apps whose developer identity equals this value are kept in
        /// IntegratedAppLikes and read through GetLikesFor; other apps' records are updated in the
        /// Apps2 drawer list.
        /// </summary>
        public static string INTEGRATED_DEV_ID = "[\"email:dev@company.example\",\"\"]";

        /// <summary>
        /// The lowercased enum names, "drawer" and "editor", are the keys of Apps and Apps2 and
        /// part of the version 0 list URL.
        /// </summary>
        public enum AppType { Drawer, Editor }

        /// <summary>
        /// Created on the first read of Instance, under _SyncLock.
        /// </summary>
        private static AppListManager _Instance;
        private static readonly object _SyncLock = new object();

        /// <summary>
        /// Lists for API version 0, keyed by lowercased type name. They are loaded from the "apps"
        /// preference in the constructor and saved again after each version 0 sync.
        /// </summary>
        readonly Dictionary<string, List<AppEntry>> Apps = new Dictionary<string, List<AppEntry>>();
        /// <summary>
        /// Lists for any non-zero API version, keyed the same way. They start empty on each run and
        /// are filled by SyncAppLists before the developer-app merge reads them.
        /// </summary>
        readonly Dictionary<string, List<AppEntry2>> Apps2 = new Dictionary<string, List<AppEntry2>>();
        /// <summary>
        /// Maps a bundle ID to its like count for integrated-developer apps. A missing key reads as
        /// 0 in GetLikesFor.
        /// </summary>
        readonly Dictionary<string, int> IntegratedAppLikes = new Dictionary<string, int>();

        /// <summary>
        /// These lists hold app keys and stay null until InitializePinAndUnpinnedLists runs. PinApp
        /// and UnpinApp move a key from one list to the other.
        /// </summary>
        List<string> _PinnedApps;
        List<string> _UnpinnedApps;

        /// <summary>
        /// When true, initialization ignores the files and builds both lists from factory defaults
        /// alone, without writing them to disk.
        /// </summary>
        bool DEV_CLEAR_PINSTATES = false;

        EventHandler UpdateListener;

        /// <summary>
        /// Chooses the path in SyncAppsAsync(AppType): 0 uses the per-type list endpoint and Apps,
        /// and any other value uses the published and developer endpoints and Apps2.
        /// </summary>
        int _ApiVersion;

        /// <summary>
        /// Private, so instances come only through Instance. If no JSON is stored, Apps keeps the
        /// empty dictionary from its initializer; otherwise it is replaced by the deserialized one.
        /// </summary>
        AppListManager()
        {
            var prefs = AppPreferences.Load("apps");

            var json = prefs.Get<string>("apps", null);

            if (json != null)
            {
                Apps = JsonUtils.DeserializeObject<Dictionary<string, List<AppEntry>>>(json);
            }

            _ApiVersion = 0;

        }

        /// <summary>
        /// Locking on every read means concurrent first reads still create only one instance.
        /// </summary>
        public static AppListManager Instance
        {
            get
            {
                lock (_SyncLock)
                {
                    return _Instance ?? (_Instance = new AppListManager());
                }
            }
        }

        /// <summary>
        /// Runs the two per-type syncs one after the other rather than together, so they never
        /// write Apps or the shared preference at the same moment.
        /// </summary>
        public Task SyncAppsAsync()
        {
            System.Console.WriteLine("$$$ $yncing Apps $$$");
            var t1 = this.SyncAppsAsync(AppType.Drawer);
            // The editor sync is chained after the drawer sync and still runs if the drawer sync
            // fails, because both are wrapped to log and ignore exceptions. ContinueWith returns a
            // task of a task, which is unwrapped so the returned task finishes when the editor
            // sync ends: the last continuation runs both after a success (which cancels the fault
            // handler) and after a logged failure.
            return ExceptionSupport.HandleExceptions(t1, ExceptionSupport.LogAndIgnore).ContinueWith(t => {
                var t2 = this.SyncAppsAsync(AppType.Editor);
                return ExceptionSupport.HandleExceptions(t2, ExceptionSupport.LogAndIgnore).ContinueWith(t3 => { });
            }).Unwrap();
        }

        /// <summary>
        /// Response body of the version 0 list endpoint.
        /// </summary>
        [DataContract]
        public class AppList
        {
            [DataMember(Name = "apps")]
            public List<AppEntry> Apps;
        }

        /// <summary>
        /// One app in a version 0 list. The constructor deserializes these from preferences, and
        /// GetApps copies them out.
        /// </summary>
        [DataContract]
        public class AppEntry
        {
            [DataMember(Name = "app")]
            public string Name { get; set; }

            [DataMember(Name = "icon")]
            public string Icon  { get; set; }

            [DataMember(Name = "bundleId")]
            public string BundleId  { get; set; }

            [DataMember(Name = "packageName")]
            public string PackageName  { get; set; }

            [DataMember(Name = "callback")]
            public string Callback  { get; set; }

            [DataMember(Name = "itunes")]
            public string ITunes  { get; set; }
        }

        /// <summary>
        /// Response body of both the published-apps endpoint and the developer-apps endpoint.
        /// </summary>
        [DataContract]
        public class AppList2
        {
            [DataMember(Name = "apps")]
            public List<AppEntry2> Apps;
        }

        /// <summary>
        /// Full app record from the newer endpoints and from the app-info post. BundleID matches
        /// entries during merges and like refreshes, and Likes feeds IntegratedAppLikes.
        /// </summary>
        [DataContract]
        public class AppEntry2
        {
            [DataMember(Name = "callback")]
            public string Callback { get; set; }

            [DataMember(Name = "developerIdentity")]
            public string DeveloperIdentity { get; set; }

            [DataMember(Name = "developerName")]
            public string DeveloperName { get; set; }

            [DataMember(Name = "appName")]
            public string AppName { get; set; }

            [DataMember(Name = "appDescription")]
            public string AppDescription { get; set; }

            [DataMember(Name = "bundleId")]
            public string BundleID { get; set; }

            [DataMember(Name = "packageName")]
            public string PackageName { get; set; }

            [DataMember(Name = "itunes")]
            public string Itunes { get; set; }

            [DataMember(Name = "likes")]
            public int Likes { get; set; }

            [DataMember(Name = "appIcon")]
            public string AppIcon { get; set; }

            [DataMember(Name = "publishedStatus")]
            public string PublishedStatus { get; set; }

            [DataMember(Name = "primaryCategory")]
            public string PrimaryCategory { get; set; }

            [DataMember(Name = "secondaryCategories")]
            public string SecondaryCategories { get; set; }

            [DataMember(Name = "localization")]
            public string Localization { get; set; }

            [DataMember(Name = "platform")]
            public string Platform { get; set; }

            [DataMember(Name = "localized_es_appName")]
            public string Localized_es_appName { get; set; }

            [DataMember(Name = "localized_es_appDescription")]
            public string Localized_es_appDescription { get; set; }
        }

        [DataContract]
        public class HasLikedResponse
        {
            [DataMember(Name = "bundleID")]
            public string BundleID { get; set; }

            [DataMember(Name = "hasLiked")]
            public bool HasLiked { get; set; }
        }

        /// <summary>
        /// Version 0 replaces this type's list in Apps. Other versions replace it in Apps2 through
        /// SyncAppLists, then overlay developer apps by BundleID.
        /// </summary>
        private Task SyncAppsAsync(AppType type)
        {
            if (_ApiVersion == 0)
            {
                // For example, AppType.Editor gives "editor", so the URL ends in "android-editor".
                string typeString = Enum.GetName(typeof(AppType), type).ToLower();

                return Task.Run(async () =>
                               {
                                   var url = string.Format("/a/api/0/apps/list/android-{0}", typeString);
                                   var apps = await Pipeline.SharedInstance.Client.GetAsync<AppList>(url);


                                   if (Apps.ContainsKey(typeString))
                                   {
                                       Apps.Remove(typeString);
                                   }

                                   // Only this type's list is replaced; the other type's list
                                   // stays and is saved along with it.
                                   Apps[typeString] = apps.Apps;

                                   // The whole dictionary, holding both types, is saved under the
                                   // "apps" key that the constructor reads on the next start.
                                   var json = JsonUtils.SerializeObject(Apps, indented: false);

                                   var prefs = AppPreferences.Load("apps");

                                   prefs.Edit().Set<string>("apps", json).Save();
                               });
            }
            else
            {
                return Task.Run(async () =>
                {
                    var url = string.Format("https://api.example/a/api/0/v2/published/apps");
                    var publishedApps = await Pipeline.SharedInstance.Client.GetAsync<AppList2>(url);

                    // SyncAppLists must run before the loop below, because it creates
                    // Apps2[typeString] when that key is missing and the loop indexes it.
                    var hasChanges = SyncAppLists(publishedApps.Apps, type);

                    var developerUrl = string.Format("https://api.example/a/api/0/v2/developer/apps");
                    var developerApps = await Pipeline.SharedInstance.Client.GetAsync<AppList2>(developerUrl);

                    // Both types fetch the same published and developer URLs; the type only picks
                    // the dictionary key.
                    var typeString = Enum.GetName(typeof(AppType), type).ToLower();
                    var newApps = new List<AppEntry2>();

                    // Each developer app overwrites the stored entry with the same BundleID in
                    // place. Unmatched apps are collected and appended after the loop, so the list
                    // doesn't grow while it is scanned. Example: stored [A, B] and developer [B',
                    // C] give [A, B', C].
                    foreach (var app in developerApps.Apps)
                    {
                        bool found = false;
                        for (int i = 0; i < Apps2[typeString].Count; i++)
                        {
                            if (Apps2[typeString][i].BundleID == app.BundleID)
                            {
                                Apps2[typeString][i] = app;
                                found = true;
                            }
                            // Stops at the first match, so only one entry per BundleID is replaced
                            // even when the stored list has duplicates.
                            if (found)
                            {
                                break;
                            }
                        }
                        if (!found)
                        {
                            newApps.Add(app);
                        }
                    }

                    Apps2[typeString].AddRange(newApps);

                    // Saved under the same "apps" key that the version 0 path and the constructor
                    // use.
                    var json = JsonUtils.SerializeObject(Apps2, indented: false);

                    var prefs = AppPreferences.Load("apps");

                    prefs.Edit().Set<string>("apps", json).Save();

                    // hasChanges comes only from SyncAppLists, so a change made only by the
                    // developer-app merge does not raise the listener.
                    if (UpdateListener != null && hasChanges)
                    {
                        UpdateListener.Invoke(null, new EventArgs());
                    }
                });
            }
        }

        /// <summary>
        /// Posts the bundle and developer pair to the info endpoint and stores the returned record.
        /// The non-integrated branch indexes the drawer list of Apps2, so that key must already
        /// exist there, and only a non-zero-version sync creates it.
        /// </summary>
        private Task SyncAppAsync(string developerIdentity, string bundleID)
        {
            return Task.Run(async () =>
            {
                var url = string.Format("https://api.example/a/api/0/v2/app/info");
                var protocolSendableInfo = new YJAppDeveloperId
                {
                    BundleId = bundleID,
                    Developer = developerIdentity
                };

                var appInfo = await Pipeline.SharedInstance.Client.PostAsync<AppEntry2>(url, true, protocolSendableInfo);

                Console.WriteLine("AppListManager::SyncAppAsync:: Just received app information for: {0}+{1}", developerIdentity, bundleID);

                if(developerIdentity == AppListManager.INTEGRATED_DEV_ID){
                    IntegratedAppLikes[bundleID] = appInfo.Likes;
                } else {
                    var appsTypeKey = Enum.GetName(typeof(AppType), AppType.Drawer).ToLower();
                    var firstParty = Apps2[appsTypeKey];
                    // No break, so every entry with that BundleID is replaced.
                    for(var i = 0; i < firstParty.Count; i++){
                        if(firstParty[i].BundleID.Equals(bundleID)){
                            firstParty[i] = appInfo;
                        }
                    }           
                }
            });
        }

        /// <summary>
        /// Returns null instead of a task for a null bundle ID, and throws at once, before any task
        /// starts, when AppSupport.Shared reports no user ID. Errors from the post are logged and
        /// swallowed, so the refresh runs whether or not the like succeeded, and only a refresh
        /// failure faults the returned task.
        /// </summary>
        public Task LikeApp(string developerIdentity, string bundleID)
        {
            if(bundleID == null){
                return null;
            }
            else if (!AppSupport.Shared.HasOmletId) {
                throw new ClientAuthenticationException("AppListManager::LikeApp:: Please check for whether or not the current user has an Elvora ID");
            }

            return Task.Run(async () =>
            {
                try
                {
                    var url = string.Format("https://api.example/a/api/0/v2/app/like");
                    var appInfo = new YJAppDeveloperId
                    {
                        BundleId = bundleID,
                        Developer = developerIdentity
                    };

                    await Pipeline.SharedInstance.Client.PostAsync(url, true, appInfo);
                }
                catch (Exception e)
                {
                    Console.WriteLine("AppListManager::LikeApp:: {0}", e.Message);
                }
            }).ContinueWith(result => {
                // The refresh is chained, so the returned task finishes after the like count is
                // updated.
                return this.SyncAppAsync(developerIdentity, bundleID);
            }).Unwrap();
        }

        /// <summary>
        /// Works like LikeApp but posts to the unlike endpoint, with the same null return, the same
        /// immediate throw and the same swallow-then-refresh order.
        /// </summary>
        public Task UnlikeApp(string developerIdentity, string bundleID)
        {
            if(bundleID == null){
                return null;
            }
            else if (!AppSupport.Shared.HasOmletId) {
                throw new ClientAuthenticationException("AppListManager::UnlikeApp:: Please check for whether or not the current user has an Elvora ID");
            }

            return Task.Run(async () =>
            {
                try
                {
                    var url = string.Format("https://api.example/a/api/0/v2/app/unlike");
                    var appInfo = new YJAppDeveloperId
                    {
                        BundleId = bundleID,
                        Developer = developerIdentity
                    };

                    await Pipeline.SharedInstance.Client.PostAsync(url, true, appInfo);

                }
                catch (Exception e)
                {
                    Console.WriteLine("AppListManager::UnlikeApp:: {0}", e.Message);
                }
            }).ContinueWith(result => {
                // As in LikeApp, the refresh is chained.
                return this.SyncAppAsync(developerIdentity, bundleID);
            }).Unwrap();
        }

        /// <summary>
        /// Returns null instead of a task for a null bundle ID or a user without an ID, so callers
        /// must check for null before awaiting.
        /// </summary>
        public Task<bool>HasLikedApp(string developerIdentity, string bundleID)
        {

            if(bundleID == null){
                return null;
            } else if (!AppSupport.Shared.HasOmletId) {
                Console.WriteLine("AppListManager::HasLikedApp: User must have Elvora ID");
                return null;
            }

            // The task completes with the result on success. If the request throws, the exception
            // is logged and the task is faulted with it.
            var tcs = new TaskCompletionSource<bool>();
            Task.Run(async () =>
            {
                try
                {
                    var url = string.Format("https://api.example/a/api/0/v2/app/hasliked");
                    var appInfo = new YJAppDeveloperId
                    {
                        BundleId = bundleID,
                        Developer = developerIdentity
                    };

                    var hasLiked = await Pipeline.SharedInstance.Client.PostAsync<YJHasLikedResponse>(url, true, appInfo);
                    Console.WriteLine("AppListManager::app: {0} like by user: {1}", hasLiked.BundleId, hasLiked.Liked);
                    tcs.SetResult(hasLiked.Liked);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    tcs.TrySetException(e);
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Reads the count cached by SyncAppLists or SyncAppAsync. An unknown bundle ID makes the
        /// indexer throw, and a null bundle ID does too; both are caught and give 0.
        /// </summary>
        public int GetLikesFor(string bundleID)
        {
            int likesCount = 0;
            try {
                likesCount = IntegratedAppLikes[bundleID];
            } catch(Exception){
                likesCount = 0;
            }
            return likesCount;
        }

        /// <summary>
        /// Reports whether the stored list for this type was replaced. Like counts of
        /// integrated-developer entries are recorded on every call, before any comparison.
        /// </summary>
        bool SyncAppLists(List<AppEntry2> serverList, AppType type){
            var typeString = Enum.GetName(typeof(AppType), type).ToLower();

            foreach(var entry in serverList){
                if(entry.DeveloperIdentity == AppListManager.INTEGRATED_DEV_ID){
                    IntegratedAppLikes[entry.BundleID] = entry.Likes;
                }
            }

            // no stored list, add the whole thing and return
            if (!Apps2.ContainsKey(typeString)){
                // The server's list object itself is stored, not a copy, and the developer merge
                // then edits it.
                Apps2[typeString] = serverList;
                return true;
            }

            // Apps must contain this key here, or the indexer throws. Equal counts keep the stored
            // Apps2 list and return false even if the entries differ. Example: a stored count of 5
            // and a server count of 5 give false; 5 and 6 replace the list and give true.
            var clientList = Apps[typeString];

            if (serverList.Count == clientList.Count){
                return false;
            }

            Apps2.Remove(typeString);
            Apps2[typeString] = serverList;

            return true;
        }

        /// <summary>
        /// Returns a new list, so adding or removing items doesn't change the cache, though the
        /// AppEntry objects are shared. A missing type gives an empty list.
        /// </summary>
        public List<AppEntry> GetApps(AppType type)
        {
            var typeString = Enum.GetName(typeof(AppType), type).ToLower();

            return Apps != null && Apps.ContainsKey(typeString) ? new List<AppEntry>(Apps[typeString]) : new List<AppEntry>(0);
        }

        /// <summary>
        /// Returns the live list, not a copy; it is null before initialization.
        /// </summary>
        public List<string> PinnedApps
        {
            get
            {
                return _PinnedApps;
            }
        }

        /// <summary>
        /// The lists loaded from disk already match the factory list. The loop then places any
        /// still-unknown key by its PinnedByDefault flag; keys added here are not written to disk
        /// by this method.
        /// </summary>
        public void InitializePinAndUnpinnedLists(List<BaseAppFactory.DrawerApp> apps)
        {
            if (DEV_CLEAR_PINSTATES)
            {
                _PinnedApps = new List<string>();
                _UnpinnedApps = new List<string>();
            }
            else
            {
                var pinStates = DeserializeAppsFromDisk(apps);
                _PinnedApps = pinStates.Item1;
                _UnpinnedApps = pinStates.Item2;
            }

            foreach (var app in apps)
            {
                if (!IsPinStateManaged(app.Key))
                {
                    // app isn't known to manager, so use the factory defined default pin state
                    if (app.PinnedByDefault)
                    {
                        _PinnedApps.Add(app.Key);
                    }
                    else
                    {
                        _UnpinnedApps.Add(app.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Reads both XML files, or builds defaults when a file is missing. It then adds factory
        /// apps found in neither list and removes keys no longer in the factory list, writing both
        /// files back only if any of this changed. Exceptions other than FileNotFoundException
        /// propagate to the caller.
        /// </summary>
        Tuple<List<string>, List<string>> DeserializeAppsFromDisk(List<BaseAppFactory.DrawerApp> allApps)
        {
            bool hasChanges = false;

            List<string> pinnedApps;
            List<string> unpinnedApps;

            XmlSerializer serializer = new XmlSerializer(typeof(List<string>));
            try
            {
                // Both files must exist. If only the unpinned file is missing, the catch still
                // rebuilds both lists from defaults.
                using (FileStream pinFile = new FileStream(PinnedAppsFile, FileMode.Open, FileAccess.Read))
                using (FileStream unpinFile = new FileStream(UnpinnedAppsFile, FileMode.Open, FileAccess.Read))
                {
                    pinnedApps = (List<string>)serializer.Deserialize(pinFile);
                    unpinnedApps = (List<string>)serializer.Deserialize(unpinFile);
                }
            }
            catch (FileNotFoundException)
            {
                Console.WriteLine("Creating new serialized app drawer config");
                hasChanges = true;
                pinnedApps = new List<string>();
                unpinnedApps = new List<string>();

                foreach (var app in allApps)
                {
                    if (app.PinnedByDefault)
                    {
                        pinnedApps.Add(app.Key);
                    }
                    else
                    {
                        unpinnedApps.Add(app.Key);
                    }
                }
            }

            // find factory apps that aren't in these lists and put them where they belong
            foreach (var app in allApps)
            {
                // An app already listed in either list keeps its saved state, and its
                // PinnedByDefault flag is not consulted.
                if ((!pinnedApps.Contains(app.Key)) && (!unpinnedApps.Contains(app.Key)))
                {
                    hasChanges = true;
                    if (app.PinnedByDefault)
                    {
                        pinnedApps.Add(app.Key);
                    }
                    else
                    {
                        unpinnedApps.Add(app.Key);
                    }
                }
            }

            //  Find keynames in lists that are no longer in factory and excise them
            for (int i = 0; i < pinnedApps.Count; i++)
            {
                var appKey = pinnedApps[i];
                if (allApps.Find(x => x.Key == appKey) == null)
                {
                    hasChanges = true;
                    // The i-- after RemoveAt keeps the index on the element that shifted into the
                    // freed slot. Example: in [a, x, b] with x gone, i=1 removes x, i becomes 0,
                    // and the next pass checks b at index 1.
                    pinnedApps.RemoveAt(i--);
                }
            }

            //  Find keynames in lists that are no longer in factory and excise them
            for (int i = 0; i < unpinnedApps.Count; i++)
            {
                var appKey = unpinnedApps[i];
                if (allApps.Find(x => x.Key == appKey) == null)
                {
                    hasChanges = true;
                    // Same index step as in the pinned loop above.
                    unpinnedApps.RemoveAt(i--);
                }
            }

            if (hasChanges)
            {
                SerializeAppsToDisk(pinnedApps, unpinnedApps);
            }

            return new Tuple<List<string>, List<string>>(pinnedApps, unpinnedApps);
        }

        /// <summary>
        /// Moves a key only if it is currently unpinned, appending it to the end of the pinned
        /// order and saving both files. Unknown or already pinned keys return false and nothing is
        /// written.
        /// </summary>
        public bool PinApp(string appKey)
        {
            if (_UnpinnedApps.Contains(appKey))
            {
                _UnpinnedApps.Remove(appKey);
                _PinnedApps.Add(appKey);

                SerializeAppsToDisk(_PinnedApps, _UnpinnedApps);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The reverse of PinApp: only a pinned key moves, it goes to the end of the unpinned list,
        /// and both files are rewritten.
        /// </summary>
        public bool UnpinApp(string appKey)
        {
            if (_PinnedApps.Contains(appKey))
            {
                _PinnedApps.Remove(appKey);
                _UnpinnedApps.Add(appKey);
                SerializeAppsToDisk(_PinnedApps, _UnpinnedApps);
                return true;
            }

            return false;
        }

        bool IsPinStateManaged(string appKey)
        {
            if (_PinnedApps.Contains(appKey) || _UnpinnedApps.Contains(appKey))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// File path under the platform's private app-data directory, joined with "/".
        /// </summary>
        string PinnedAppsFile
        {
            get
            {
                return string.Format("{0}/{1}.{2}", PlatformUtils.AppDataDirectoryPrivate, "pinned_apps", "xml");
            }
        }

        string UnpinnedAppsFile
        {
            get
            {
                return string.Format("{0}/{1}.{2}", PlatformUtils.AppDataDirectoryPrivate, "unpinned_apps", "xml");
            }
        }

        /// <summary>
        /// FileMode.Create creates or truncates each file, so afterwards each file holds exactly
        /// the list passed in. Both files are rewritten on every call.
        /// </summary>
        void SerializeAppsToDisk(List<string> pinnedApps, List<string> unpinnedApps)
        {
            Console.WriteLine("Writing updated app drawer config to disk");
            XmlSerializer serializer = new XmlSerializer(typeof(List<string>));
            using (FileStream pinFile = new FileStream(PinnedAppsFile, FileMode.Create, FileAccess.Write))
            using (FileStream unpinFile = new FileStream(UnpinnedAppsFile, FileMode.Create, FileAccess.Write))
            {
                serializer.Serialize(pinFile, pinnedApps);
                serializer.Serialize(unpinFile, unpinnedApps);
            }
        }
    }
}
