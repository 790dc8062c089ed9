/*
 * Acts as a bound Android service that gives callers the shared out-of-band messaging binder, but
 * only for the bind action and only to whitelisted calling packages. On the first accepted bind it
 * also binds to NetworkService with auto-create, keeping that service running while this one holds
 * the connection. OnDestroy releases the connection. The lock keeps concurrent binds from creating
 * more than one connection.
 */
using System;
using Android.Runtime;
using Android.Telephony;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.App;
using Android.OS;
using Core;
using Core.Model;
using Core.Html;
using Core.Messaging;

namespace App.Droid
{
    [Service(Icon = "@drawable/ic_launcher", Label = "@string/data_service_name", Exported = true, Enabled = true)]
    [IntentFilter(new[] { ActionBindService }, Categories = new[] { Android.Content.Intent.CategoryDefault })]
    public class OobService : Service, IContextProvider
    {
        public const string ActionBindService = "zaldaria.intent.action.OOB_BIND_SERVICE";

        private readonly object _SyncLock = new object();
        private NetworkServiceConnection _NetworkServiceConnection;

        // One binder instance serves every client that binds, so its state is shared across them.
        private readonly Zaldaria.Osm.OobServiceStub _Binder = new OobServiceImpl();

        public OobService()
        {
        }

        public override Android.OS.IBinder OnBind(Android.Content.Intent intent)
        {
            // A null action is accepted; only an explicit, different action is refused, and
            // returning null gives the client no binder.
            if (intent.Action != null && intent.Action != ActionBindService)
            {
                Logger.WriteLine("Can only bind service by issuing OOB_BIND_SERVICE!");
                return null;
            }
            var pkg = OSMContentProvider.GetCallingActivityId(this);
            if (!OSMContentProvider.Whitelisted(pkg))
            {
                // A package not on the whitelist is reported as an IllegalAccessError through
                // OSMContentProvider, and the bind gets no binder.
                OSMContentProvider.SuckyXamarinException(new Java.Lang.IllegalAccessError("Not allowed: " + pkg));
                return null;
            }
            DatabaseHelpers.DatabaseCreationTask.IgnoreExceptions(true);
            lock (_SyncLock)
            {
                if (_NetworkServiceConnection == null)
                {
                    _NetworkServiceConnection = new NetworkServiceConnection();
                    var networkServiceIntent = new Intent(this, typeof(NetworkService));
                    BindService(networkServiceIntent, _NetworkServiceConnection, Android.Content.Bind.AutoCreate);
                }
            }
            return _Binder;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            lock (_SyncLock)
            {
                if (_NetworkServiceConnection != null)
                {
                    UnbindService(_NetworkServiceConnection);
                    _NetworkServiceConnection = null;
                }
            }
        }

        // Both callbacks are empty; the object exists only so the binding can be passed to
        // UnbindService later.
        private class NetworkServiceConnection : Java.Lang.Object, IServiceConnection
        {
            public NetworkServiceConnection() { }

            public void OnServiceConnected(ComponentName name, IBinder service)
            {
            }

            public void OnServiceDisconnected(ComponentName name)
            {
            }
        }
    }

    public abstract class ElvoraDroidAppItem : ElvoraAppItem
    {
        public ElvoraDroidAppItem(AppItem item) : base(item) { }
    }
}
