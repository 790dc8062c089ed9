/*
 * Builds the nearby-chats list screen and handles taps on its entries. WillShow reads the nearby
 * feeds from LocationMonitor, subscribes to NearbyChanged and schedules Load; on Kindle Fire it
 * first starts its own geolocator. Each change event re-reads the feeds and calls Load again. Load
 * renders one HTML item per feed, sorted by distance, and after LayoutTask sends the markup and a
 * title to the page. A tapped item's index comes back through FeedSelected, which opens the feed
 * or starts the join flow in PromptJoinHotspot. WillHide removes the subscription and stops
 * location updates.
 */
using System;
using Core.Html;
using System.Collections.Generic;
using Core.Nearby;
using Core.AppModel;
using System.Text;
using System.Linq;
using Core.Protocol;
using Core.QuadeliaModel;
using Xamarin.Geolocation;
using Core.MapService;

namespace Core.Screens
{
	public class GroupHotspotsListHtmlProvider : SimpleHtmlProvider<GroupHotspotsListHtmlProvider.INativeBinding>
	{
		public interface INativeBinding : IContextProvider
		{
			/// <summary>
			/// Native-side callback that receives a stored feed's id, unlike the bridged
			/// FeedSelected below, which receives a list index.
			/// </summary>
			void FeedSelected (long feedId);
		}

		readonly bool _IgnoreJoined;
		/// <summary>
		/// Replaced wholesale on each change event; the indexes sent to the page are positions in
		/// this list.
		/// </summary>
		List<YJNearbyFeedDetails> _NearbyFeeds;
		Geolocator _Geolocator;
		bool _IsKindle;

		public GroupHotspotsListHtmlProvider (INativeBinding binding, bool ignoreJoined = false) : base("GroupHotspotsList")
		{
			Binding = new PlatformBinding<INativeBinding> (binding);
			_IgnoreJoined = ignoreJoined;
			// Only on Android Kindle Fire devices does WillShow drive location updates itself.
			if ((PlatformUtils.Platform == PlatformUtils.PlatformType.Android) && PlatformUtils.IsKindleFire)
			{
				_IsKindle = true;
			}
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }

		void NearbyChanged (object s, EventArgs e)
		{
			_NearbyFeeds = GetCurrentNearbyFeeds ();

			Load ();
		}

		List<YJNearbyFeedDetails> GetCurrentNearbyFeeds ()
		{
			// Feeds with a null or zero member count are dropped. With _IgnoreJoined set, a feed
			// is also dropped when storage already holds a Feed under its key.
			var feeds = LocationMonitor.SharedInstance.NearbyFeeds.Where (x => (x.MemberCount ?? 0) > 0).ToList ();

			if (!_IgnoreJoined)
				return feeds;

			var filtered = new List<YJNearbyFeedDetails> ();

			lock (App.Shared.Storage) {
				foreach (var feed in feeds) {
					var mfeed = App.Shared.Storage.GetObjectByKey<Feed> (feed.Feed);
					if (mfeed == null) {
						filtered.Add (feed);
					}
				}
			}
			return filtered;
		}

		public override void WillShow ()
		{
			if (_IsKindle)
			{
				// we are the location provider on kindle
				if (!PlatformUtils.LocationAvailable (Binding.NativeBinding))
				{
					// Without location the screen only prompts and sets an error title, returning
					// before NearbyChanged is subscribed or Load is scheduled.
					PlatformTasks.PromptNoLocation (Binding.NativeBinding);
					LayoutTask.ContinueWith (t => {
						ToUi.Invoke(this, "SetTitle", Vernacular.Catalog.GetString ("Could not find your location.", "https://screens.example/translation/2014_June_V1/GroupHotspotsListHtmlProvider_202.jpg"));
					}).DieOnException();
					return;
				}
				else
				{
					var spinner = Binding.ProgressDialog (Vernacular.Catalog.GetString ("Please wait"), Vernacular.Catalog.GetString ("Fetching location...", "https://screens.example/translation/2014_June_V1/AppDrawerHtmlProvider_540.jpg"), true);
					Binding.Dispatch (b => {
						_Geolocator = b.GetGeolocator ();
						_Geolocator.PositionChanged += (object sender, PositionEventArgs args) => 
						{
							// TrySetResult lets every later position fix pass through without
							// failing on the already-completed spinner.
							spinner.TrySetResult (true);
							var nlocation = new Location ();
							nlocation.Lat = args.Position.Latitude;
							nlocation.Lng = args.Position.Longitude;
							nlocation.Time = args.Position.Timestamp.DateTime;
							LocationMonitor.SharedInstance.DidUpdateLocation (nlocation);
						};
						_Geolocator.StartListening (0, 10);
					});
				}
			}

			_NearbyFeeds = GetCurrentNearbyFeeds ();

			App.AppPipelineProvider.Instance.EventCoordinator.NearbyChanged += NearbyChanged;

			// A last known location under 30 seconds old refreshes the list at once; the
			// background Load below still runs afterwards.
			if(LocationMonitor.SharedInstance.PreviousLocation != null)
			{
				if(DateTime.UtcNow.Subtract(LocationMonitor.SharedInstance.PreviousLocation.Time).TotalSeconds < 30)
				{
					NearbyChanged(null, null);
				}
			}

			OSMTask.Factory.StartNew (() => {

				Load ();
			}).DieOnException ();
		}

		public override void WillHide ()
		{
			// Removing the handler stops a hidden screen from re-rendering. The geolocator exists
			// only if the Kindle path created it.
			App.AppPipelineProvider.Instance.EventCoordinator.NearbyChanged -= NearbyChanged;

			if (_Geolocator != null)
			{
				_Geolocator.StopListening ();
			}

			LocationMonitor.SharedInstance.NoLongerMonitoring ();
		}

		public void PromptJoinHotspot(YJNearbyFeedDetails feed, int specifiedIndex = -1)
		{
			// Identities are read once, and both the PIN path and the confirmation path join with
			// the same defaultIndex.
			var owned_identities = App.Shared.Storage.Locked(sc => sc.Messaging.IdentityStates);
			var defaultIndex = 0;
			// The first identity whose parsed type is "ElvoraId" is preferred; if none matches,
			// index 0 is used, so at least one identity must be owned.
			for(int i = 0; i < owned_identities.Count; i++)
			{
				var id = owned_identities [i];
				var parsedName = IdentityApp.Parse(id.Identity).Identity.Type.ToString();
				if(parsedName == "ElvoraId")
				{
					defaultIndex = i;
					break;
				}
			}
			// A cancelled or faulted PIN entry ends the flow without any message.
			if(feed.Pin == "required")
			{
				var pintext = Vernacular.Catalog.Format(Vernacular.Catalog.GetString ("Enter the PIN to join '{0}'", "{0} is the name of a chat room"), feed.Name);
				Binding.StringEntry (pintext, null, false, TextInputType.Numeric).ContinueWith (t => {
					if(!t.IsCanceled && !t.IsFaulted)
					{
						var pin = t.Result;
						var spinner = Binding.ProgressDialog(string.Empty, Vernacular.Catalog.GetString("Trying to join hotspot..."), false);
						ActionUtility.JoinFeedWithIdentityAsync(feed.Feed, owned_identities[defaultIndex].Identity, pin).ContinueWith(r => {
							spinner.SetResult(true);
							// Blocking errors end with a toast. Any other failure calls
							// PromptJoinHotspot again, so the PIN is asked for until a join
							// succeeds or the entry is cancelled.
							if (r.Exception != null)
							{
								if (ActionUtility.IsBlockedByMemberException (r.Exception.InnerException))
								{
									PlatformTasks.Toast (Binding.NativeBinding, Vernacular.Catalog.GetString ("You can not join this chat because you are blocked by one of the members."));
								}
								else if (ActionUtility.IsBlockedByYouException (r.Exception.InnerException))
								{
									PlatformTasks.Toast (Binding.NativeBinding, Vernacular.Catalog.GetString ("You can not join this chat because you are blocking one of the members."));
								}
								else
								{
									PromptJoinHotspot (feed, specifiedIndex);
								}
							}
							else
							{
								GA.TrackEvent (GA.Category.Sharing, GA.Action.JoinHotspot, "Public");
								var feedToJoin = r.Result;
								// The joined feed's id, not the list index, goes to the native
								// binding.
								Binding.Dispatch(b => b.FeedSelected(feedToJoin.Id));
							}
                        }).DieOnException();
					}
				}).DieOnException();
			}
			else
			{
				// Without a PIN the join is sent with an empty PIN after confirmation, and any
				// failure re-opens the confirmation.
				Binding.ConfirmationDialog(feed.Name, Vernacular.Catalog.GetString("Do you want to join this chat?"), "CancelTitle", "OKTitle").ContinueWith (t => {
					if(!t.IsCanceled && t.Result)
					{
						ActionUtility.JoinFeedWithIdentityAsync(feed.Feed, owned_identities[defaultIndex].Identity, "").ContinueWith(r => {
							if (r.Exception != null)
							{
								PromptJoinHotspot (feed, specifiedIndex);
							}
							else
							{
								GA.TrackEvent (GA.Category.Sharing, GA.Action.JoinHotspot, "Private");
								var feedToJoin = r.Result;
								Binding.Dispatch(b => b.FeedSelected(feedToJoin.Id));
							}
                        }).DieOnException();
					}
                }).DieOnException();
			}
		}

		#region Bound actions

		[DdxBridged]
		protected void FeedSelected (int i)
		{
			// i is the FeedId written by Load, the feed's position in _NearbyFeeds before sorting.
			var nearbyFeed = _NearbyFeeds [i];
			var feed = App.Shared.Storage.Locked (sc => sc.GetObjectByKey<Feed> (nearbyFeed.Feed));
			var identityState = App.Shared.Storage.Locked (sc => sc.GetObjectByKey<MFeedState> (nearbyFeed.Feed));
			// A feed opens directly only when it is stored, not expired and has a default
			// identity; anything else is treated as not joined.
			if ( feed != null && !feed.Expired && identityState != null && identityState.DefaultIdentity != null)
			{
				Binding.Dispatch (b => b.FeedSelected (feed.Id));
			}
			else
			{
				/// Someone clicked on a feed they are not part of.
				PromptJoinHotspot(nearbyFeed);
			}
		}

		[DdxBridged]
		protected void Load ()
		{
			var sb = new StringBuilder ();

			// With no location the rendered list is left as it was and only the title changes.
			if(LocationMonitor.SharedInstance.PreviousLocation == null)
			{
				LayoutTask.ContinueWith (t => {
					ToUi.Invoke(this, "SetTitle", Vernacular.Catalog.GetString ("Could not find your location.", "https://screens.example/translation/2014_June_V1/GroupHotspotsListHtmlProvider_202.jpg"));
				}).DieOnException();
				return;
			}

			var lat = LocationMonitor.SharedInstance.PreviousLocation.Lat;
			var lng = LocationMonitor.SharedInstance.PreviousLocation.Lng;
			// Storage stays locked while a thumbnail blob source is registered for each feed.
			lock (App.Shared.Storage)
			{
				Logger.WriteLine ("nearby feeds: " + _NearbyFeeds.Count);
				int i = 0;
				var items = new List<NearbyFeedItemParameters>();
				foreach (var feedDetail in _NearbyFeeds) {
					var itemsss = new NearbyFeedItemParameters ();
					// Because FeedId is the unsorted index, the sort below changes the display
					// order without breaking FeedSelected's lookup.
					itemsss.FeedId = string.Empty + i;
					itemsss.FeedName = feedDetail.Name ?? "Untitled";
					
					if (feedDetail.Thumbnail != null) {
						var url = feedDetail.Thumbnail;
						App.Shared.Storage.Blob.EnsurePermanentBlobSource(url.Hash, url.Brl, "image/jpeg");
						itemsss.FeedThumbnailUrl = PlatformUtils.UrlForBlob (url.Hash, 60, true).AbsoluteUri;
					}
					else
					{
						itemsss.FeedThumbnailUrl = PlatformUtils.GetAssetUrl(Constants.DefaultFeedImage(feedDetail.Feed));
					}
					itemsss.FeedMemberCount = string.Empty + feedDetail.MemberCount;

					// Distance is in meters or feet depending on the region. RawDistance keeps the
					// exact value for sorting, while the label is truncated, so 152.9 becomes "152
					// m".
					var d = GeolocationUtils.CalcLatLngDistanceInUnit (lat, lng, feedDetail.Latitude, feedDetail.Longitude, PlatformUtils.CurrentRegion.IsMetric);
					itemsss.RawDistance = d;
					d = Math.Truncate (d);
					if (PlatformUtils.CurrentRegion.IsMetric)
					{
						itemsss.Distance = d +  " " + Vernacular.Catalog.GetString("m", "unit of distance for metric meter");
					}
					else
					{
						itemsss.Distance = d +  " " + Vernacular.Catalog.GetString("ft", "unit of distance for foot ; https://screens.example/translation/2014_June_V1/GroupHotspotsListHtmlProvider_232.jpg"); //foot
					}
					itemsss.FeedProtected = feedDetail.Pin == "required" ? "block" : "none";

					Logger.WriteLine ("nearby feeds: feed = " + feedDetail.Name);
					items.Add (itemsss);
					i++;
				}

				items.Sort ((x, y) => x.RawDistance.CompareTo (y.RawDistance));

				foreach (var item in items)
				{
					_NearbyFeedTemplate.Value.ApplyAndWriteTo(sb, item);
				}
			}
			// Both UI updates wait for LayoutTask before invoking the page.
			LayoutTask.ContinueWith (t => {
				ToUi.Invoke(this, "Replace", sb.ToString());
			}).DieOnException();

			// The plural form follows the feed count: 1 gives "1 chat here" and 3 gives "3 chats
			// here".
			var title = Vernacular.Catalog.Format(Vernacular.Catalog.GetPluralString("{0} chat here", "{0} chats here", _NearbyFeeds.Count, "{0} is the number of chats found \"here\". \"Here\" being a nearby location. The different boxes are for the different singular and plural forms.; https://screens.example/translation/2014_June_V1/GroupHotspotsListHtmlProvider_249_2.jpg"), _NearbyFeeds.Count);
			LayoutTask.ContinueWith (t => {
				ToUi.Invoke(this, "SetTitle", title);
			}).DieOnException();
		}

		#endregion

		/// <summary>
		/// Loaded once on first use and shared by every instance.
		/// </summary>
		static readonly Lazy<TextTemplate> _NearbyFeedTemplate = new Lazy<TextTemplate> (() => TextTemplate.FromResource ("GroupHotspotsList/GroupHotspotsListItem.html", false));
		/// <summary>
		/// Each of these strings is looked up in the catalog on every read.
		/// </summary>
		public string LocalizedBadPIN                  { get { return Vernacular.Catalog.GetString("Bad PIN", "Wrong pin/password when trying to join a broadcasted chat"); } }
		public string LocalizedBadPINMSG               { get { return Vernacular.Catalog.GetString("You were unable to join the chat.."); } }
		public string LocalizedOkay                    { get { return Vernacular.Catalog.GetString("Okay"); } }
		public string LocalizedJoin                    { get { return Vernacular.Catalog.GetString("Join"); } }
		public string LocalizedWantJoin                { get { return Vernacular.Catalog.GetString("Do you want to join this chat?"); } }
		public string LocalizedForgetPIN               { get { return Vernacular.Catalog.GetString("Did you forget to enter a PIN?");  } }

		/// <summary>
		/// Template values are all strings except RawDistance, which Load sorts on.
		/// </summary>
		public class NearbyFeedItemParameters
		{
			public NearbyFeedItemParameters () {}
			public string FeedId { get; set; }
			public string FeedName { get; set; }
			public string FeedMemberCount { get; set; }
			public string FeedThumbnailUrl { get; set; }
			public string FeedProtected { get; set; }
			public string Distance { get; set; }
			public double RawDistance { get; set; }
			public string LocalizedJoin 			{ get { return Vernacular.Catalog.GetString("Join");} }
		}
	}
}
