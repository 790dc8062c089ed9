/*
 * Shares a feed with nearby devices and withdraws it again. The class starts one geolocation
 * request and keeps it, so the position fetched before a broadcast can be reused.
 * BroadcastNearbyFeed waits for that position, picks a PIN, and sends the feed with its
 * coordinates and time-to-live through the pipeline's message client. DisableFeedNearbyAsync sends
 * the matching unbroadcast request as a control message.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Vernacular;
using Xamarin.Geolocation;
using Core.Html;
using Core.Messaging;
using Core.Model;
using Gartevia;

namespace Core.Nearby
{
    public class GpsBroadcaster
    {
        private readonly IContextProvider _ContextProvider;
        /// <summary>
        /// The single position request made by StartLocationFetch; BroadcastNearbyFeed reads its
        /// Result only after awaiting it, so those reads do not block.
        /// </summary>
        private Task<Position> _GetLocationTask;
        private bool _CreateOfficialNearby;

        public GpsBroadcaster(IContextProvider contextProvider, bool createOfficialNearby = false)
        {
            _ContextProvider = contextProvider;
            _CreateOfficialNearby = createOfficialNearby;
        }

        /// <summary>
        /// Once the task exists it is returned on every later call, so a fetch that has failed is
        /// not retried by this instance.
        /// </summary>
        public Task<Position> StartLocationFetch()
        {
            if (_GetLocationTask == null)
            {
                var geo = _ContextProvider.GetGeolocator();
                // The geolocator is asked for an accuracy of 10 and a timeout of 6000, which is
                // six seconds.
                geo.DesiredAccuracy = 10;
                _GetLocationTask = geo.GetPositionAsync(
                    timeout: 6 * 1000);
            }
            return _GetLocationTask;
        }

        public static string DefaultHotspotName
        {
            get
            {
                // The default identity is read inside the storage lock, and the localized "{0}'s
                // Chat" template is filled with its name.
                var identity = App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity);
                return Catalog.Format(Catalog.GetString("{0}'s Chat"), identity.Name);
            }
        }

        public async Task<LDBroadcastItemResponse> BroadcastNearbyFeed(Model.Feed feedOriginal, string desiredPin, int ttl)
        {
            var feed = feedOriginal;

            // Pre-fire the request for our location, to make it more responsive
            ExceptionSupport.IgnoreExceptions(StartLocationFetch());

            feed = App.Shared.Storage.Locked(sc => sc.GetObjectById<Model.Feed>(feedOriginal.Id));
            try
            {
                // If there is no position, no broadcast is sent: the failure is logged and passed
                // on to the caller.
                await _GetLocationTask;
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Location fetch failed {0}", ex);
                throw ex;
            }

            string pin = null;
            // An empty desiredPin asks for a random four-digit PIN and null means no PIN; any
            // other value is used as given. For example, random bytes giving 123456789 produce
            // 123456789 % 10000 = 6789, or "6789", and 42 is padded to "0042".
            if (desiredPin != null && desiredPin == string.Empty)
            {
                var bytes = new byte[4];
                using (var rng = RandomNumberGenerator.Create())
                    rng.GetBytes(bytes);
                pin = (BitConverter.ToUInt32(bytes, 0) % 10000).ToString("0000");
            }
            else if (desiredPin != null)
            {
                pin = desiredPin;
            }
            var req = new LDBroadcastItemRequest()
            {
                Item = new LDNearbyItemContainer { ItemType = "Feed", Feed = LDFeed.Decode(feedOriginal.Identifier) },
                Pin = pin,
                Latitude = _GetLocationTask.Result.Latitude,
                Longitude = _GetLocationTask.Result.Longitude,
                Ttl = ttl * 1000,
            };
            var msg = await Pipeline.SharedInstance.Client.MsgClient;
            LDBroadcastItemResponse resp;
            try
            {
                resp = await msg.Call<LDBroadcastItemResponse>(req);
                // The face-to-face badge is set only after the broadcast call returns without
                // throwing.
                BadgeManager.Instance.TrySetBadgeAccomplished(BadgeManager.BadgeType.FaceToFace);
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Share nearby failed {0}", ex);
                throw ex;
            }
            return resp;
        }

        public async Task DisableFeedNearbyAsync(Core.Model.Feed feed)
        {
            // The unbroadcast request goes as a control message addressed to the feed itself, and
            // its item is identified by the feed's decoded form.
            await Pipeline.SharedInstance.Client.MessageSender.SendControlMessage(new LDUnbroadcastItemRequest { 
				Item = new LDNearbyItemContainer { Feed = feed.DecodedFeed, ItemType = "Feed" }
			}, feed.DecodedFeed);
        }
    }
}
