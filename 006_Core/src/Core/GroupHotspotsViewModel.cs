/*
 * Backs the nearby-chat screen. GroupHotspotViewModelList gets a position from the geolocator and
 * keeps listening for moves. Each fix or NearbyChanged event rebuilds Items from LocationMonitor's
 * nearby items on a worker thread, then tells the native binding to redraw. GroupHotspotsViewModel
 * asks the user to confirm or enter a PIN, joins the feed, and opens it. It also formats each
 * chat's remaining lifetime from its expiration timestamp.
 */
using System;
using System.Collections.Generic;
using Xamarin.Geolocation;
using Gartevia;

using Core.Html;
using Core.App;
using Core.Nearby;
using Core.Model;
using System.Linq;
using System.Threading.Tasks;

namespace Core
{
	using Catalog = Vernacular.Catalog;
	public class GroupHotspotsViewModel : ViewModel
	{
		public GroupHotspotsViewModel ()
		{
		}

		/// <summary>
		/// Returns the local id of an already-joined feed that is unexpired and writable, so it can
		/// be opened without a join prompt. Otherwise it returns -1.
		/// </summary>
		public long FeedIdToStartDirectly(LDNearbyItemContainer nearbyFeed)
		{
			var joinedFeed = Shared.Storage.Locked (delegate(AppModel.AppStorageContext sc) { return sc.GetObjectByKey<Feed>(nearbyFeed.Feed.Encoded); });
			if (joinedFeed != null && !joinedFeed.Expired && joinedFeed.HasWriteAccess) {
				return joinedFeed.Id;
			}
			return -1;
		}


		/// <summary>
		/// Runs after a successful join. It copies the advertised name onto the stored feed and
		/// mutes official nearby feeds. It then asks the native screen, on the dispatch thread, to
		/// open the feed unless that screen is destroyed.
		/// </summary>
		private static void JoinHotspot(IContextProvider ctx, LDNearbyItemContainer feed, Feed feedToJoin)
		{
			// Update the name of hotspot if user has changed since joining the first time.
			var nearbyFeed = Shared.Storage.Locked (delegate(AppModel.AppStorageContext sc) { return sc.GetObjectById<Feed>(feedToJoin.Id); });
			if (nearbyFeed != null) {
				// An empty advertised name is stored as a single space rather than an empty
				// string.
				if (string.IsNullOrEmpty(feed.FeedMetadata.FeedName)) {
					nearbyFeed.Name = " ";
				} else {
					nearbyFeed.Name = feed.FeedMetadata.FeedName;
				}

				Shared.Storage.Locked(delegate(AppModel.AppStorageContext sc) { sc.UpdateObject(nearbyFeed); });
				bool officialFeed = ActionUtility.IsOfficialNearbyFeed(nearbyFeed.Identifier);
				if (officialFeed)
					ActionUtility.SetFeedMuted(nearbyFeed.Id, true);
			}

			new DispatchAdapter().Invoke(delegate {
				if (((IHotspotsNativeBinding)ctx).IsDestroyed)
					return;
				((IHotspotsNativeBinding)ctx).FeedSelected (feedToJoin.Id);
			});
		}

		/// <summary>
		/// Asks to join a nearby chat (for its PIN when it needs one) and joins it under the owned
		/// identity at defaultIndex, or the first ElvoraId one; a failed join asks again.
		/// </summary>
		public static void PromptJoinHotspot(IContextProvider ctx, LDNearbyItemContainer feed, int specifiedIndex, int defaultIndex)
		{
			// The first identity whose parsed type is "ElvoraId" replaces the passed defaultIndex.
			// With no match, the caller's value is kept.
			var owned_identities = Shared.Storage.Locked(sc => sc.Messaging.IdentityStates);
			for (int i = 0; i < owned_identities.Count; i++) {
				if (IdentityApp.Parse(owned_identities[i].Identity).Identity.Type.ToString() == "ElvoraId") {
					defaultIndex = i;
					break;
				}
			}
			var name = feed.FeedMetadata == null ? null : feed.FeedMetadata.FeedName;
			Task<string> pin;
			if (feed.FeedMetadata != null && feed.FeedMetadata.RequiresPin) {
				pin = PlatformTasks.StringEntry(ctx, Catalog.Format(Catalog.GetString("Enter the PIN to join '{0}'", "{0} is the name of a chat room"), name), null, false, TextInputType.Numeric);
			} else {
				// Maps a yes to "" and a no to null, so both dialogs feed one continuation. A null
				// result means the user declined; "" means no PIN.
				pin = PlatformTasks.ConfirmationDialog(ctx, name, Catalog.GetString("Do you want to join this chat?")).ContinueWith(t => t.Result ? "" : null);
			}
			pin.ContinueWith(t => {
				// Cancelled, failed or declined prompts end quietly without joining.
				if (t.IsCanceled || t.IsFaulted || t.Result == null)
					return;
				var spinner = PlatformTasks.ProgressDialog(ctx, string.Empty, Catalog.GetString("Trying to join hotspot..."), false);
				ActionUtility.JoinFeedWithIdentityAsync(feed.Feed.Encoded, owned_identities[defaultIndex].Identity, t.Result).ContinueWith(r => {
					// The spinner is closed before any outcome is handled, on success and on
					// failure alike.
					spinner.SetResult(true);
					if (r.Exception != null) {
						if (ActionUtility.IsBlockedByMemberException(r.Exception.InnerException)) {
							PlatformTasks.Toast(ctx, Catalog.GetString("You can not join this chat because you are blocked by one of the members."));
						} else if (ActionUtility.IsBlockedByYouException(r.Exception.InnerException)) {
							PlatformTasks.Toast(ctx, Catalog.GetString("You can not join this chat because you are blocking one of the members."));
						} else {
							// Any other join failure, such as a wrong PIN, asks again by calling
							// this method recursively. This repeats until the user declines.
							PromptJoinHotspot(ctx, feed, specifiedIndex, defaultIndex);
						}
						return;
					}
					// An empty PIN is tracked as "Private" and a non-empty one as "Public".
					GA.TrackEvent(GA.Category.Sharing, GA.Action.JoinHotspot, t.Result == "" ? "Private" : "Public");
					JoinHotspot(ctx, feed, Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(r.Result.Id)));
				}).DieOnException();
			}).DieOnException();
		}


		public string LocalizedCreateBroadcast {
			get {
				return Catalog.GetString ("Create Nearby Chat","Button displayed on the nearby chat screen.  This allows a user to create a chatroom which people nearby can join by visiting the nearby chat screen on their mobile devices"); 
			}
		}

		public string LocalizedNoHotspot  {
			get {
				return Catalog.GetString ("There are no nearby chats.","The first line of a message shown on the nearby chat list screen when there are no chat rooms that you can join nearby. Line two is: Let's create one!")  + "\n" +Catalog.GetString("Let's create one!","The second line of a message shown on the nearby chat list screen when there are no chat rooms that you can join nearby. Line one is: There are no nearby chats."); 
			}
		}

		public string LocalizedSectionRegular {
			get { return Catalog.GetString ("Near me"); }
		}

		public string LocalizedTimeLeft(LDNearbyItemContainer nearbyFeed)
		{
			if (!nearbyFeed.Expiration.HasValue)
				return String.Empty;
			
			// Expiration is read as milliseconds since the Unix epoch and compared with UTC now.
			DateTime validTo= new DateTime (1970, 1, 1, 0, 0, 0, 0).AddMilliseconds ((double)nearbyFeed.Expiration);
			TimeSpan validFor = (validTo - DateTime.UtcNow);

			string timeLeft;
			// Shows at most two units. For example, 1 day 3 hours 20 minutes gives "1 day 3
			// hours". Under a day, 2 h 5 m gives "2 hours 5 minutes". Under an hour, 45 m gives
			// "45 minutes". A zero second unit is dropped.
			if (validFor.Days >= 1) {
				string pluralDays = Catalog.GetPluralString("{0} day", "{0} days",validFor.Days, "The remaining days of nearby chat");
				if (validFor.Hours >= 1) {
					string pluralHours = Catalog.GetPluralString("{0} hour", "{0} hours", validFor.Hours, "The remaining hours of nearby chat");
					timeLeft = Catalog.Format(pluralDays, validFor.Days) + " " + Catalog.Format(pluralHours, validFor.Hours); // weirdly Catalog.Format wont deal with 0 at end of string. But will for middle of string, so do it here
				} else {
					timeLeft =  Catalog.Format(pluralDays, validFor.Days);
				}
			} else if (validFor.Hours >= 1) {
				string pluralHours = Catalog.GetPluralString("{0} hour", "{0} hours", validFor.Hours, "The remaining hours of nearby chat");
				if (validFor.Minutes >= 1) {
					string pluralMinutes = Catalog.GetPluralString("{0} minute", "{0} minutes",validFor.Minutes, "The remaining minutes of nearby chat");
					timeLeft = Catalog.Format(pluralHours, validFor.Hours) + " " + Catalog.Format(pluralMinutes, validFor.Minutes); // weirdly Catalog.Format wont deal with 0 at end of string. But will for middle of string, so do it here
				} else {
					timeLeft = Catalog.Format(pluralHours, validFor.Hours);
				}
			} else {
				string pluralMinutes = Catalog.GetPluralString("{0} minute", "{0} minutes", validFor.Minutes, "The remaining minutes of nearby chat");
				timeLeft = Catalog.Format(pluralMinutes, validFor.Minutes);
			}

			return Catalog.Format (Catalog.GetString ("Time left: {0}", "An indicator shown on each geolocation based chat room telling the user how much longer the chat room can be joined by people near that location.  {0} will be a string like '10 minutes' or '3 days'"), timeLeft);
		}

		/// <summary>
		/// True when there is no expiration or the expiration has already passed. LocalizedTimeLeft
		/// does not check this itself.
		/// </summary>
		public bool HideTimeLeft(LDNearbyItemContainer nearbyFeed)
		{
			if (!nearbyFeed.Expiration.HasValue)
				return true;

			DateTime validTo= new DateTime (1970, 1, 1, 0, 0, 0, 0).AddMilliseconds ((double)nearbyFeed.Expiration);
			TimeSpan validFor = (validTo - DateTime.UtcNow);
			return (validFor.TotalSeconds < 0);
		}
	}

	/// <summary>
	/// Holds the nearby feeds shown in the list. When _IgnoreJoined is true, feeds already stored
	/// locally are filtered out.
	/// </summary>
	public class GroupHotspotViewModelList : ViewModelList<LDNearbyItemContainer>
	{

		private readonly bool _IgnoreJoined;
		private IHotspotsNativeBinding _NativeContext;
		private Geolocator _Geolocator;
		private EventHandler<PositionEventArgs> _PositionHandler;

		public GroupHotspotViewModelList (IHotspotsNativeBinding context) : base(null)
		{
			_NativeContext = context;
			_Geolocator = _NativeContext.GetGeolocator ();
			// Geolocator accuracy is given in meters.
			_Geolocator.DesiredAccuracy = 10; // 10 meters.
			ShowProgressSpinner = false;

		}

		public bool ShowProgressSpinner { get; set; }

		/// <summary>
		/// Subscribes while attached so that NearbyChanged events rebuild the list. OnDetach
		/// removes the same handler.
		/// </summary>
		protected override void OnAttach ()
		{
			AppPipelineProvider.Instance.EventCoordinator.NearbyChanged += new EventCoordinator.NearbyChangedHandler (NearbyChanged);
		}

		protected override void OnDetach ()
		{
			AppPipelineProvider.Instance.EventCoordinator.NearbyChanged -= new EventCoordinator.NearbyChangedHandler (NearbyChanged);
		}

		/// <summary>
		/// Stops both the monitor and the geolocator, and drops the position handler so a later
		/// UpdateLocation starts fresh.
		/// </summary>
		public void StopMonitoring()
		{
			LocationMonitor.SharedInstance.NoLongerMonitoring ();
			if (_Geolocator != null) {
				_Geolocator.StopListening ();
				if (_PositionHandler != null) {
					_Geolocator.PositionChanged -= _PositionHandler;
					_PositionHandler = null;
				}
			}
		}


		/// <summary>
		/// Requests one fix with a 6-second timeout and also subscribes for continuous updates.
		/// Without location access, it prompts the user and still rebuilds the list from what the
		/// monitor already holds.
		/// </summary>
		public void UpdateLocation(IContextProvider ctx)
		{
			if (ctx == null)
				return;

			if (!PlatformUtils.LocationAvailable (ctx)) {
				PlatformTasks.PromptNoLocation (ctx);
				NearbyChanged(null,null);
				return;
			}

			TaskCompletionSource<bool> spinner = null;
			if (ShowProgressSpinner){
				spinner = PlatformTasks.ProgressDialog (ctx, Catalog.GetString ("Please wait"),
					Catalog.GetString ("Fetching location...","https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_540.jpg"), true);
			}

			Task<Position> asyncLoc = _Geolocator.GetPositionAsync (6 * 1000);

			// Success path only. It closes the spinner and hands the fix to the monitor. The list
			// is rebuilt here only when DidUpdateLocation returns false.
			asyncLoc.ContinueWith (delegate(Task<Position> t) {
				if (ShowProgressSpinner && spinner != null )
					spinner.TrySetResult(true);
				double latitude = t.Result.Latitude;
				double longitude = t.Result.Longitude;
				Location newLocation = new Location {
					Time = DateTime.Now,
					Lat = t.Result.Latitude,
					Lng = t.Result.Longitude,
				};
				if (!LocationMonitor.SharedInstance.DidUpdateLocation (newLocation)) {
					NearbyChanged (this, null);
				}
			}, TaskContinuationOptions.OnlyOnRanToCompletion);

			// Runs on timeout, fault or cancellation. It closes the spinner, logs the error, and
			// tells the user the location could not be found.
			asyncLoc.ContinueWith (delegate(Task<Position> t) {
				if  (ShowProgressSpinner && spinner != null )
					spinner.TrySetResult(true);
				ExceptionSupport.LogAndIgnore (t);
				if (ctx != null)
					PlatformTasks.AlertDialog (ctx, Catalog.GetString ("Uh Oh"), Catalog.GetString ("Couldn't identify your location.","https://translations.example/translation/2014_June_V1/GroupHotspotsHtmlProvider_97.jpg"));
			}, TaskContinuationOptions.NotOnRanToCompletion);

			// Any handler from an earlier call is removed first, so only one is attached at a time.
			if (_PositionHandler != null)
				_Geolocator.PositionChanged -= _PositionHandler;
			_PositionHandler = new EventHandler<PositionEventArgs>( 
				(sender, args) => {
					Location myLocation = new Location();
					myLocation.Lat = args.Position.Latitude;
					myLocation.Lng = args.Position.Longitude;
					myLocation.Time = DateTime.Now;
					LocationMonitor.SharedInstance.DidUpdateLocation( myLocation);
					// The list is refreshed only when the previous fix is under 10 seconds old.
					// With no previous location, nothing is refreshed.
					if((LocationMonitor.SharedInstance.PreviousLocation != null)) {
						TimeSpan intervalSinceLastLocation = DateTime.Now.Subtract(LocationMonitor.SharedInstance.PreviousLocation.Time);
						if(intervalSinceLastLocation.TotalSeconds < 10) {
							NearbyChanged(null, null);
						}
					}
			});
			_Geolocator.PositionChanged += _PositionHandler;

			if (! _Geolocator.IsListening) {
				// Fires after every 10 meters of movement, with no minimum time between updates.
				_Geolocator.StartListening(0, 10); // Set as zero to get as many updates as possible (not sure if that's useful). 10m distance change before ran event handler.
			}
		}

		private void NearbyChanged(object s, EventArgs e)
		{
			GetCurrentNearbyFeeds();
		}

		/// <summary>
		/// Runs on a worker thread, keeping only items that carry a feed. Thumbnails are registered
		/// under the storage lock, and Items is replaced in one assignment before the native view
		/// is told to refresh.
		/// </summary>
		public async void GetCurrentNearbyFeeds()
		{
			await Task.Run(delegate {
				var tmp = LocationMonitor.SharedInstance.NearbyItems.Where(x => x.Feed != null).ToList();
				lock (Shared.Storage)
				{
					foreach(var item in tmp)
					{
						// Thumbnails are registered with a decrypted hash and a JPEG type before
						// the list is shown. Items without a thumbnail link are skipped.
						if(item.FeedMetadata.ThumbnailLink != null)
							Shared.Storage.Blob.EnsurePermanentBlobSource(item.FeedMetadata.ThumbnailLink, item.FeedMetadata.ThumbnailDecryptedHash, "image/jpeg", null);
					}
				}

				if (!_IgnoreJoined) {
					Items = tmp;
				} else {
					List<LDNearbyItemContainer> nearby = new List<LDNearbyItemContainer>();
					lock(Shared.Storage)
					{
						foreach (var nearbyFeed in tmp)
						{
							// Only show feeds that are not yet joined.
							var joinedFeed = Shared.Storage.GetObjectByKey<Feed>(nearbyFeed.Feed.Encoded);
							if (joinedFeed == null)
							{
								nearby.Add(nearbyFeed);
							}
						}
					}
					Items = nearby;
				}


				if (_NativeContext != null)
					_NativeContext.UpdateNearbyFeeds();
			});
		}
	}
}
