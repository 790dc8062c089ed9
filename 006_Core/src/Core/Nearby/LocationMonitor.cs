/*
 * Tracks which feeds are being shared near the device's last known location. Callers report
 * positions through DidUpdateLocation. The first reported position starts a background Subscriber
 * loop. The loop subscribes for nearby feeds at the current position, fetches the current list,
 * and then waits until the position moves or the subscription session ends. Pushes in between add
 * or remove single items through HandleNearbyItem. Every change to the item set raises
 * NotifyNearbyChanged. The loop and the callers share the location, a completion source and a
 * cancellation source, and these are read and swapped under _SubscriptionLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Geolocation;
using Core.Html;
using Core.Model;
using Core.Util;
using Core.Messaging;
using Gartevia;

namespace Core.Nearby
{
    public class LocationMonitor
    {
        static LocationMonitor _Instance;
        /// <summary>
        /// Holds one entry per feed, keyed by the feed's encoded form. Every read and write locks
        /// the dictionary itself.
        /// </summary>
        readonly Dictionary<string, LDNearbyItemContainer> _NearbyItems;
        Location _PreviousLocation;
        object _SubscriptionLock = new object();
        /// <summary>
        /// Completing this wakes the Subscriber loop. The loop replaces it with a fresh one after
        /// each pass, so it signals only one change.
        /// </summary>
        TaskCompletionSource<object> _LocationChanged = new TaskCompletionSource<object>();
        /// <summary>
        /// Cancelled on a location change so that a subscription call still in flight for the old
        /// position is abandoned. It is replaced together with _LocationChanged.
        /// </summary>
        CancellationTokenSource _LocationChangedCancel = new CancellationTokenSource();
        bool _PrefetchedNearby;

        LocationMonitor()
        {
            _NearbyItems = new Dictionary<string, LDNearbyItemContainer>();
        }

        public Location PreviousLocation { get { return _PreviousLocation; } }

        public static LocationMonitor SharedInstance
        {
            get { return _Instance ?? (_Instance = new LocationMonitor()); }
        }

        /// <summary>
        /// A push with Broadcasted true adds or replaces the feed's entry. False or null removes
        /// it, and removing a feed that is not present does nothing.
        /// </summary>
        public void HandleNearbyItem(LDItemBroadcastStateChangedPush msg)
        {
            lock (_NearbyItems)
            {
                bool broadcasted = msg.Item.Broadcasted == true;
                if (broadcasted)
                {
                    _NearbyItems[msg.Item.Feed.Encoded] = msg.Item;
                }
                else
                {
                    _NearbyItems.Remove(msg.Item.Feed.Encoded);
                }
            }
            App.AppPipelineProvider.Instance.EventCoordinator.NotifyNearbyChanged();
        }

        /// <summary>
        /// The loop wakes, finds no location, and then waits on the next completion source until
        /// DidUpdateLocation supplies a position.
        /// </summary>
        public void NoLongerMonitoring()
        {
            lock (_SubscriptionLock)
            {
                _PreviousLocation = null;
                _LocationChanged.TrySetResult(null);
            }
        }

        public bool HasNearbyChat
        {
            get { lock (_NearbyItems) return _NearbyItems.Count > 0; }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while pushes change the
        /// dictionary.
        /// </summary>
        public List<LDNearbyItemContainer> NearbyItems
        {
            get
            {
                lock (_NearbyItems)
                    return _NearbyItems.Values.ToList();
            }
        }

        public void CheckOfficialNearbyChat()
        {
            if (_PrefetchedNearby)
            {
                return;
            }
        }

        Task _SubscriptionTask;

        /// <summary>
        /// Runs for the life of the instance. Each pass ends by installing new signal sources, and
        /// an exception is logged rather than stopping the loop.
        /// </summary>
        async Task Subscriber()
        {
            var backoff = Pipeline.CreateNetworkBackoff();

            var msg = await Pipeline.SharedInstance.Client.MsgClient;

            while (true)
            {
                try
                {
                    Task locationChanged;
                    Location theLocation;
                    CancellationToken cancel;
                    // Takes the signal, location and token as one consistent set. A later position
                    // change then completes the task this pass is already waiting on.
                    lock (_SubscriptionLock)
                    {
                        locationChanged = _LocationChanged.Task;
                        theLocation = _PreviousLocation;
                        cancel = _LocationChangedCancel.Token;
                    }
                    if (_PreviousLocation != null)
                    {
                        // The subscription session task stays pending while the subscription is
                        // live. The fetch runs inside it, so pushes and the initial list belong to
                        // the same session.
                        Task<object> session = await msg.CallForSubscription(
                            new LDSubscribeForNearbyItemsRequest { ItemType = "Feed", Latitude = theLocation.Lat, Longitude = theLocation.Lng }, cancel);

                        var fetch = await msg.CallInSession<LDFetchNearbyItemsResponse>(
                            new LDFetchNearbyItemsRequest { ItemType = "Feed", Latitude = theLocation.Lat, Longitude = theLocation.Lng }, session);

                        // The fetched list replaces all entries, dropping items from a previous
                        // position.
                        lock (_NearbyItems)
                        {
                            _NearbyItems.Clear();
                            foreach (var item in fetch.Items)
                                _NearbyItems[item.Feed.Encoded] = item;
                        }
                        App.AppPipelineProvider.Instance.EventCoordinator.NotifyNearbyChanged();

                        // Whichever finishes first decides the path: a moved position ends the
                        // session on purpose, while a session that ends on its own waits out the
                        // network backoff before resubscribing.
                        var waitRc = await Task.WhenAny(locationChanged, session);
                        if (waitRc == locationChanged)
                        {
                            Logger.WriteLine("location changed");
                            // Just unsubscribe
                            await msg.CallInSession(new LDUnsubscribeForNearbyItemsRequest(), session);
                        }
                        else
                        {
                            // Socket was disconnected
                            Logger.WriteLine("session disconnected");
                            await backoff.DelayAsync(default(CancellationToken));
                        }
                    }
                    else
                    {
                        Logger.WriteLine("no location yet");
                        await _LocationChanged.Task;
                    }
                    Logger.WriteLine("Nearby loop restarting");
                }
                catch (Exception ex)
                {
                    Logger.WriteLine("Nearby loop restarting {0}", ex.Message);
                }
                lock (_SubscriptionLock)
                {
                    _LocationChanged = new TaskCompletionSource<object>();
                    _LocationChangedCancel = new CancellationTokenSource();
                }
            }
        }

        public bool DidUpdateLocation(Location location)
        {
            // Moves shorter than 0.1 km are ignored and return false. For example, two points on
            // the equator 0.001° of longitude apart are about 6371 × 0.001 × π / 180 ≈ 0.111 km
            // apart, so that move is accepted.
            if (_PreviousLocation != null && location.DistInKm(_PreviousLocation) < 0.1)
                return false;
            lock (_SubscriptionLock)
            {
                // The loop is started lazily on the first accepted position and is never started a
                // second time.
                if (_SubscriptionTask == null)
                    _SubscriptionTask = Task.Run(() => Subscriber());

                _PreviousLocation = location;
                _LocationChanged.TrySetResult(null);
                _LocationChangedCancel.Cancel();
            }

            return true;
        }
    }


    public class Location
    {
        public double Lat, Lng;
        public DateTime Time;

        /// <summary>
        /// Converts both points to Cartesian coordinates on a sphere of radius 6371 km and returns
        /// the straight-line chord between them. For short distances this is close to the distance
        /// along the surface.
        /// </summary>
        public double DistInKm(Location l)
        {
            double R = 6371;
            double x1 = R * Math.Cos(Math.PI * this.Lat / 180) * Math.Cos(Math.PI * this.Lng / 180);
            double y1 = R * Math.Cos(Math.PI * this.Lat / 180) * Math.Sin(Math.PI * this.Lng / 180);
            double z1 = R * Math.Sin(Math.PI * this.Lat / 180);
            double x2 = R * Math.Cos(Math.PI * l.Lat / 180) * Math.Cos(Math.PI * l.Lng / 180);
            double y2 = R * Math.Cos(Math.PI * l.Lat / 180) * Math.Sin(Math.PI * l.Lng / 180);
            double z2 = R * Math.Sin(Math.PI * l.Lat / 180);

            x1 = x1 - x2;
            y1 = y1 - y2;
            z1 = z1 - z2;

            return Math.Sqrt(x1 * x1 + y1 * y1 + z1 * z1);
        }
    }
}
