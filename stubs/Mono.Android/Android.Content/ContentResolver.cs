// Stand-in for Android.Content.ContentResolver: the way to data by content URI. A "content:" URI
// goes to the provider of its authority: one the host put in AndroidHost.Providers, else the
// app's own class marked [ContentProvider] with that authority (made and attached when the app's
// Application is made, or on first use).
// No other app's provider exists here: a query of another authority gives no cursor and a change
// touches no row. "file:" URIs open local files. Sync settings are kept in the data folder (the
// device's, across restarts); a sync request goes to the host's queue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Accounts;
using Android.App;
using Android.Database;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        public const string SchemeContent = "content";
        public const string SchemeFile = "file";
        public const string SchemeAndroidResource = "android.resource";
        public const string SyncExtrasManual = "force";
        public const string SyncExtrasExpedited = "expedited";

        // The device's sync settings, read from the data folder on first use and written there on
        // each change.
        sealed class SyncSettings
        {
            public Dictionary<string, int> Syncable { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, bool> AutoSync { get; set; } = new Dictionary<string, bool>();
        }

        const string SyncFile = "sync.json";
        static readonly object SyncGate = new object();
        static SyncSettings _Sync;

        static SyncSettings Sync => _Sync ?? (_Sync = AndroidHost.ReadSystemFile<SyncSettings>(SyncFile) ?? new SyncSettings());
        static readonly List<KeyValuePair<Android.Net.Uri, KeyValuePair<bool, ContentObserver>>> Observers =
            new List<KeyValuePair<Android.Net.Uri, KeyValuePair<bool, ContentObserver>>>();

        protected ContentResolver() { }

        // The classes marked [ContentProvider] in the loaded assemblies.
        static IEnumerable<Type> ProviderTypes() => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic)
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
            .Where(t => typeof(ContentProvider).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<ContentProviderAttribute>() != null);

        static ContentProvider Provider(string authority)
        {
            if (authority == null)
                return null;
            ContentProvider p;
            lock (AndroidHost.Providers)
                if (AndroidHost.Providers.TryGetValue(authority, out p))
                    return p;
            var type = ProviderTypes().FirstOrDefault(t => t.GetCustomAttribute<ContentProviderAttribute>().Authorities.Contains(authority));
            return type == null ? null : Install(type, Application.Context);
        }

        static ContentProvider Install(Type type, Context context)
        {
            var p = (ContentProvider)Activator.CreateInstance(type, true);
            lock (AndroidHost.Providers)
            {
                foreach (var authority in type.GetCustomAttribute<ContentProviderAttribute>().Authorities)
                {
                    if (AndroidHost.Providers.TryGetValue(authority, out var other))
                        return other;
                    AndroidHost.Providers[authority] = p;
                }
            }
            p.Attach(context);
            return p;
        }

        // The app's start makes each of its providers, before its Application's OnCreate, as Android does.
        internal static void InstallProviders(Context context)
        {
            foreach (var type in ProviderTypes().ToList())
                lock (AndroidHost.Providers)
                    if (!type.GetCustomAttribute<ContentProviderAttribute>().Authorities.Any(AndroidHost.Providers.ContainsKey))
                        Install(type, context);
        }

        static ContentProvider ProviderFor(Android.Net.Uri uri) => uri?.Scheme == SchemeContent ? Provider(uri.Authority) : null;

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) =>
            ProviderFor(uri)?.Query(uri, projection, selection, selectionArgs, sortOrder);

        /// <summary>
        /// An authority with no provider gives null here, and 0 in Update and Delete; Android
        /// throws IllegalArgumentException for an unknown URL in all three.
        /// </summary>
        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values) => ProviderFor(url)?.Insert(url, values);

        public int Update(Android.Net.Uri uri, ContentValues values, string where, string[] selectionArgs) =>
            ProviderFor(uri)?.Update(uri, values, where, selectionArgs) ?? 0;

        public int Delete(Android.Net.Uri url, string where, string[] selectionArgs) => ProviderFor(url)?.Delete(url, where, selectionArgs) ?? 0;

        public string GetType(Android.Net.Uri url) => ProviderFor(url)?.GetType(url);

        public ContentProviderResult[] ApplyBatch(string authority, IList<ContentProviderOperation> operations)
        {
            // An unknown authority gives a result with count 0 for each operation here; Android
            // throws IllegalArgumentException.
            var provider = Provider(authority);
            var results = new ContentProviderResult[operations?.Count ?? 0];
            for (var i = 0; i < results.Length; i++)
                results[i] = provider == null ? new ContentProviderResult(0) : operations[i].Apply(provider, results, i);
            return results;
        }

        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            if (uri?.Scheme == SchemeFile)
                return new FileStream(uri.Path, FileMode.Open, FileAccess.Read);
            // A URI of the android.resource scheme finds no provider here and throws; Android
            // opens the named resource.
            var fd = ProviderFor(uri)?.OpenFile(uri, "r");
            if (fd == null)
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            return new FileStream(fd.Path, FileMode.Open, FileAccess.Read);
        }

        public Stream OpenOutputStream(Android.Net.Uri uri)
        {
            if (uri?.Scheme == SchemeFile)
                return new FileStream(uri.Path, FileMode.Create, FileAccess.Write);
            var fd = ProviderFor(uri)?.OpenFile(uri, "w");
            if (fd == null)
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            return new FileStream(fd.Path, FileMode.Create, FileAccess.Write);
        }

        public void RegisterContentObserver(Android.Net.Uri uri, bool notifyForDescendents, ContentObserver observer)
        {
            if (uri == null || observer == null)
                return;
            lock (Observers)
                Observers.Add(new KeyValuePair<Android.Net.Uri, KeyValuePair<bool, ContentObserver>>(uri, new KeyValuePair<bool, ContentObserver>(notifyForDescendents, observer)));
        }

        public void UnregisterContentObserver(ContentObserver observer)
        {
            lock (Observers)
                Observers.RemoveAll(kv => kv.Value.Value == observer);
        }

        public void NotifyChange(Android.Net.Uri uri, ContentObserver observer) => NotifyChange(uri, observer, true);

        // Tells the observers of the URI (and of its ancestors that asked for descendants).
        public void NotifyChange(Android.Net.Uri uri, ContentObserver observer, bool syncToNetwork)
        {
            if (uri == null)
                return;
            var changed = uri.ToString();
            List<ContentObserver> told;
            lock (Observers)
                told = Observers.Where(kv =>
                {
                    var watched = kv.Key.ToString();
                    return watched == changed || (kv.Value.Key && changed.StartsWith(watched.TrimEnd('/') + "/", StringComparison.Ordinal));
                }).Select(kv => kv.Value.Value).Distinct().ToList();
            foreach (var o in told)
                if (o != observer || o.DeliverSelfNotifications())
                    o.DispatchChange(o == observer, uri);
        }

        static string SyncKey(Account account, string authority) => account?.Type + "/" + account?.Name + "/" + authority;

        public static void SetIsSyncable(Account account, string authority, int syncable)
        {
            lock (SyncGate)
            {
                Sync.Syncable[SyncKey(account, authority)] = syncable;
                AndroidHost.WriteSystemFile(SyncFile, Sync);
            }
        }

        public static int GetIsSyncable(Account account, string authority)
        {
            lock (SyncGate)
                return Sync.Syncable.TryGetValue(SyncKey(account, authority), out var v) ? v : -1;
        }

        public static void SetSyncAutomatically(Account account, string authority, bool sync)
        {
            lock (SyncGate)
            {
                Sync.AutoSync[SyncKey(account, authority)] = sync;
                AndroidHost.WriteSystemFile(SyncFile, Sync);
            }
        }

        public static bool GetSyncAutomatically(Account account, string authority)
        {
            lock (SyncGate)
                return Sync.AutoSync.TryGetValue(SyncKey(account, authority), out var v) && v;
        }

        // The authorities the account syncs automatically (what the system's periodic sync runs).
        internal static List<string> AuthoritiesSyncedAutomatically(Account account)
        {
            var prefix = SyncKey(account, "");
            lock (SyncGate)
                return Sync.AutoSync.Where(kv => kv.Value && kv.Key.StartsWith(prefix, StringComparison.Ordinal)).Select(kv => kv.Key.Substring(prefix.Length)).ToList();
        }

        public static void RequestSync(Account account, string authority, Bundle extras) =>
            AndroidHost.Send(new HostRequest { Kind = HostRequestKind.RequestSync, Account = account, Authority = authority, Options = extras });

        /// <summary>
        /// Does nothing in this stub; Android cancels the account's pending or running syncs of the
        /// authority.
        /// </summary>
        public static void CancelSync(Account account, string authority) { }
    }
}
