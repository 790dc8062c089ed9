/*
 * Runs an Android service whose lifetime holds one unit of interest in the shared message client's
 * network connection. OnCreate probes the current network, tells the Pipeline, registers a
 * connectivity-change receiver, waits for app startup and then adds interest. OnDestroy removes
 * interest on a background task. If that leaves the client idle, BecameIdle dispatches analytics
 * hits, unregisters the receiver, resets the connection flag, empties the SQLite pool and updates
 * the unread badge. Each start request schedules its own stop 30 seconds later. The static
 * constructor registers ResourceService with LocalHttpService so bridged resource calls can reach
 * it. PushCount persists a counter of blank pushes in app preferences.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core;
using Core.Http;
using Core.Html;
using Core.Messaging;
using Core.Model;
using static Core.Model.DatabaseHelpers;
using Gartevia;
using Java.Lang;
using Android.Net;
using Android.Gms.Analytics;

namespace App.Droid
{
    [Service (Icon="@drawable/ic_launcher", Label="@string/network_service_name", Enabled=true)]
    public class NetworkService : Service, IContextProvider
    {
        static NetworkService ()
        {
            LocalHttpService.RegisterProvider("Resource", ResourceService.Instance);
        }

        /// <summary>
        /// Set true by OnCreate or the receiver when a network is connected, false by the receiver
        /// on loss and by BecameIdle.
        /// </summary>
        internal static bool KnownConnectionAvailable = false;
        
        static ConnectivityChangedReceiver _ConnectivityChanged;
        /// <summary>
        /// Created on first read, so OnCreate and BecameIdle read the field instead: a null field
        /// means no receiver is currently registered.
        /// </summary>
        static ConnectivityChangedReceiver ConnectivityChanged
        {
            get
            {
                return (_ConnectivityChanged ?? (_ConnectivityChanged = new ConnectivityChangedReceiver()));
            }
        }
        
        static IntentFilter _ConnectivityChangedFilter;
        /// <summary>
        /// Built once and reused for every registration; it matches the system connectivity-change
        /// broadcast.
        /// </summary>
        static IntentFilter ConnectivityChangedFilter
        {
            get 
            {
                if (_ConnectivityChangedFilter == null)
                {
                    _ConnectivityChangedFilter = new IntentFilter();
                    _ConnectivityChangedFilter.AddAction("android.net.conn.CONNECTIVITY_CHANGE");
                }
                return _ConnectivityChangedFilter;
            }
        }

        /// <summary>
        /// Fire-and-forget, so OnDestroy returns without waiting; idle cleanup runs only when
        /// DecrementInterest reports true.
        /// </summary>
        static void StopConsuming()
        {
            Task.Run(async () =>
            {
                // Release our interest in the network connection
                var wsClient = await Pipeline.SharedInstance.Client.MsgClient;
                if (await wsClient.DecrementInterest())
                {
                    BecameIdle();
                }
            });
        }

        /// <summary>
        /// Pairs with StopConsuming: each OnCreate adds one unit of interest and each OnDestroy
        /// removes one.
        /// </summary>
        static void StartConsuming()
        {
            Task.Run(async () =>
            {
                // Indicate our interest in the network connection
                var wsClient = await Pipeline.SharedInstance.Client.MsgClient;
                wsClient.IncrementInterest();
            });
        }

        /// <summary>
        /// Undoes what OnCreate set up, so the next OnCreate probes connectivity again and
        /// registers a fresh receiver.
        /// </summary>
        static void BecameIdle()
        {
			GoogleAnalytics.GetInstance(Application.Context).DispatchLocalHits();
            
            KnownConnectionAvailable = false;

            // The field is cleared before unregistering so OnCreate's null check will register a
            // new receiver next time.
            var cc = _ConnectivityChanged;
            _ConnectivityChanged = null;
            if (cc != null)
            {
                Application.Context.UnregisterReceiver(cc);
            }

            PooledSQLiteConnection.EvacuatePool();

            OmletApp.UpdateUnreadBadgeCount(Application.Context);

            GC.Collect();

            AppRate.IncrementUses();
        }

        /// <summary>
        /// Loaded from preferences on first read and cached; the setter saves on every change.
        /// Example: stored 4, the first read caches 4, and an increment caches and saves 5.
        /// </summary>
        public static int PushCount
        {
            get {
                if (_PushCount == null)
                {
                    _PushCount = AppPreferences.Load().Get<int>("PushCounter", 0);
                }
                return _PushCount.Value;
            }
            set
            {
                _PushCount = value;
                AppPreferences
                    .Load()
                    .Edit()
                    .Set<int?>("PushCounter", _PushCount)
                    .Save();
            }
        }
        static int? _PushCount = null;
        
        public static async void ReceivedBlankPush()
        {
            PushCount ++;
        }

        public static async void ReceiveObjectFromPush(Context context, LDMessage obj)
        {
            GA.TrackEvent("Pushes", "Got", obj.Id.Type, 0);

            bool wasKnownConnectionAvailable = KnownConnectionAvailable;
            if (!wasKnownConnectionAvailable)
            {
                await GarteviaMessageProcessor.ReceivedFromExternalChannel(obj);
            }
            else
            {
                await GarteviaMessageProcessor.ReceivedFromExternalChannel(obj);
            }
        }
        
        /// <summary>
        /// Each start schedules StopSelf(startId), which stops the service only if that id is the
        /// latest start, so repeated starts keep it running until 30 seconds after the last one.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Task.Run(async () =>
            {
                await Task.Delay(30000); // 30 seconds

                StopSelf(startId);
            });

            // NotSticky: the system does not recreate the service on its own if it is killed after
            // this returns.
            return StartCommandResult.NotSticky;
        }
        
        public override async void OnCreate()
        {
            base.OnCreate();

            // The probe is skipped when a connection is already known, for example one reported by
            // the receiver.
            if (!KnownConnectionAvailable)
            {
                var connectivityManager = GetSystemService("connectivity") as ConnectivityManager;
                if (connectivityManager != null)
                {
                    var activeConnection = connectivityManager.ActiveNetworkInfo;
                    if (activeConnection != null && activeConnection.IsConnected)
                    {
                        //Start Pipeline
                        Pipeline.NotifyConnectivityChanged(true);
                        KnownConnectionAvailable = true;
                    }
                }
            }

            if (_ConnectivityChanged == null)
            {
                Application.Context.RegisterReceiver(ConnectivityChanged, ConnectivityChangedFilter);
            }
            // OnCreate is async void, so Android regains control here; interest is added only once
            // the startup task completes.
            await AppSupport.StartupApplicationTask;

            StartConsuming();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            StopConsuming();
        }

        #region implementation

        /// <summary>
        /// Keeps a reference to the service; OnBind hands out a new instance for each bind.
        /// </summary>
        class NetworkServiceBinder: Binder
        {
            NetworkService _Service;

            public NetworkServiceBinder(NetworkService service)
            {
                this._Service = service;
            }
        }

        #endregion

        public override IBinder OnBind(Intent intent)
        {
            return new NetworkServiceBinder(this);
        }
    }

    class ConnectivityChangedReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Rereads the active network on every broadcast rather than using intent extras, then
        /// updates both the Pipeline and the shared flag.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {   
            var connectivityManager = (ConnectivityManager)context.GetSystemService("connectivity");
            var activeConnection = connectivityManager.ActiveNetworkInfo;
            var connected = activeConnection != null && activeConnection.IsConnected;

            Pipeline.NotifyConnectivityChanged(connected);
            NetworkService.KnownConnectionAvailable = connected;
        }
    }
}
