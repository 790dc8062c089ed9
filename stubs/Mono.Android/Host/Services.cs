// Stands in for the Android host: the app's services, as the system runs them. StartService makes
// the service the intent names (or whose intent filter takes it), attaches it and runs OnCreate
// once, then OnStartCommand each time; BindService makes it if need be, runs OnBind once and hands
// the binder to the connection's OnServiceConnected on the main loop. A service ends (OnDestroy)
// when it is neither started (StopService, StopSelf) nor bound (UnbindService; an activity's
// bindings end with it). RequestSync binds the service whose sync-adapter filter and meta-data
// (@xml resource: contentAuthority, accountType) take the account and authority, and runs its
// adapter's OnPerformSync on a thread of its own, then unbinds. The periodic sync (the input's
// sync) requests one so for each account and authority set to sync automatically.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Host
{
    public sealed partial class Runner
    {
        const string SyncAdapterAction = "android.content.SyncAdapter";

        sealed class Running
        {
            public Android.App.Service Service;
            public ComponentName Name;
            public bool Started;
            public int StartId;
            public IBinder Binder;
            public Intent BindIntent;
            public bool Rebind;
            public readonly List<HostRequest> Bindings = new List<HostRequest>();
        }

        readonly Dictionary<Type, Running> _Services = new Dictionary<Type, Running>();

        Running ServiceFor(HostRequest r, bool create)
        {
            var c = _Manifest.Resolve(_Manifest.Services, r.Intent).FirstOrDefault();
            if (c == null)
            {
                _Output.WriteLine("-> " + r + ": no service takes it");
                return null;
            }
            if (_Services.TryGetValue(c.Type, out var s) || !create)
                return s;
            s = new Running { Service = (Android.App.Service)Activator.CreateInstance(c.Type), Name = c.ComponentName };
            _Services[c.Type] = s;
            _Output.WriteLine("-- service " + c.Type.Name + " created");
            AndroidHost.Attach(s.Service, App);
            s.Service.OnCreate();
            return s;
        }

        void StartService(HostRequest r)
        {
            var s = ServiceFor(r, true);
            if (s == null)
                return;
            s.Started = true;
            s.Service.OnStartCommand(r.Intent, StartCommandFlags.None, ++s.StartId);
        }

        void StopService(HostRequest r)
        {
            var s = ServiceFor(r, false);
            if (s == null)
                return;
            s.Started = false;
            EndIfUnused(s);
        }

        void BindService(HostRequest r)
        {
            var s = ServiceFor(r, true);
            if (s == null)
                return;
            if (s.BindIntent == null)
                s.Binder = s.Service.OnBind(s.BindIntent = r.Intent);
            else if (s.Rebind && s.Bindings.Count == 0)
                s.Service.OnRebind(r.Intent);
            s.Bindings.Add(r);
            if (s.Binder != null)
                new Handler(Looper.MainLooper).Post(() =>
                {
                    if (s.Bindings.Contains(r))
                        r.Connection.OnServiceConnected(s.Name, s.Binder);
                });
        }

        void Unbind(Func<HostRequest, bool> which)
        {
            foreach (var s in _Services.Values.ToList())
                if (s.Bindings.RemoveAll(b => which(b)) > 0 && s.Bindings.Count == 0)
                {
                    s.Rebind = s.Service.OnUnbind(s.BindIntent);
                    EndIfUnused(s);
                }
        }

        void EndIfUnused(Running s)
        {
            if (s.Started || s.Bindings.Count > 0)
                return;
            _Services.Remove(s.Service.GetType());
            _Output.WriteLine("-- service " + s.Service.GetType().Name + " destroyed");
            s.Service.OnDestroy();
        }

        void Sync(HostRequest r)
        {
            var android = XNamespace.Get("http://schemas.android.com/apk/res/android");
            var c = _Manifest.Services.FirstOrDefault(x => x.IsEnabled && x.Filters.Any(f => f.Actions.Contains(SyncAdapterAction))
                && x.Type.GetCustomAttributes(typeof(MetaDataAttribute), false).Cast<MetaDataAttribute>().Any(m =>
                {
                    var adapter = m.Name == SyncAdapterAction && m.Resource?.StartsWith("@xml/") == true ? Android.Views.AppResourceFiles.Load("xml", m.Resource.Substring(5))?.Root : null;
                    return adapter != null && (string)adapter.Attribute(android + "contentAuthority") == r.Authority
                        && (string)adapter.Attribute(android + "accountType") == r.Account?.Type;
                }));
            if (c == null)
            {
                _Output.WriteLine("-> RequestSync " + r.Authority + " " + r.Account?.Type + ": no sync adapter takes it");
                return;
            }
            _Output.WriteLine("-> RequestSync " + r.Authority + " " + r.Account?.Type);
            BindService(new HostRequest
            {
                Kind = HostRequestKind.BindService,
                Intent = new Intent(SyncAdapterAction).SetComponent(c.ComponentName),
                Sender = App,
                Connection = new SyncConnection { Request = r },
            });
        }

        void SyncAutomatic()
        {
            var synced = Android.Accounts.AccountManager.Get(App).GetAccounts().SelectMany(a => ContentResolver.AuthoritiesSyncedAutomatically(a).Select(authority => (a, authority))).ToList();
            if (synced.Count == 0)
                _Output.WriteLine("-- no account syncs automatically");
            foreach (var (account, authority) in synced)
                Sync(new HostRequest { Kind = HostRequestKind.RequestSync, Account = account, Authority = authority, Options = new Bundle() });
        }

        // The sync manager's connection to a sync adapter's service: runs one sync, then unbinds.
        sealed class SyncConnection : Java.Lang.Object, IServiceConnection
        {
            public HostRequest Request;

            public void OnServiceConnected(ComponentName name, IBinder service)
            {
                var adapter = (service as AbstractThreadedSyncAdapter.SyncBinder)?.Adapter;
                new Thread(() =>
                {
                    adapter?.OnPerformSync(Request.Account, Request.Options ?? new Bundle(), Request.Authority, new ContentProviderClient(Request.Authority), new SyncResult());
                    AndroidHost.Application.UnbindService(this);
                }) { IsBackground = true, Name = "SyncAdapterThread" }.Start();
            }

            public void OnServiceDisconnected(ComponentName name)
            {
            }
        }
    }
}
