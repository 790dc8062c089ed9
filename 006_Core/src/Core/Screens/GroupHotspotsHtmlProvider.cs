/*
 * Shows how many nearby group chats there are and keeps that current while the screen is visible.
 * WillShow subscribes NearbyChanged to the event coordinator and requests one position fix.
 * WillHide unsubscribes and tells the shared LocationMonitor it is no longer monitoring, so the
 * two calls must pair. Each refresh replaces _NearbyFeeds with the monitor's feeds that have
 * members and pushes that list to the native side, and the count and label properties read the
 * same list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.AppModel;
using Core.Html;
using Core.Protocol;
using Core.App;
using Core.Nearby;
using System.Linq;
using Xamarin.Geolocation;

namespace Core.Screens
{
	public class GroupHotspotsHtmlProvider : SimpleHtmlProvider<GroupHotspotsHtmlProvider.INativeBinding>
	{
		public interface INativeBinding : IContextProvider
		{
			void ShowHotspots();
			void UpdateNearbyFeeds(List<YJNearbyFeedDetails> nearbyFeeds);
			void StartGroupcast();
		}
		
		private List<YJNearbyFeedDetails> _NearbyFeeds;
		
		Geolocator locator;
		public const int DEFAULT_TIMEOUT = 6000;
		public const int DEFAULT_ACCURACY = 10;

		public GroupHotspotsHtmlProvider (INativeBinding binding)
			: base("GroupHotspots")
		{
			Binding = new PlatformBinding<INativeBinding> (binding); 
			_NearbyFeeds = new List<YJNearbyFeedDetails>();
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }
		
		private void NearbyChanged(object s, EventArgs e)
		{
			// Feeds with no members are dropped; for example, member counts 3, 0 and 5 leave two
			// entries. The list is replaced rather than edited before it is handed to the binding.
			_NearbyFeeds = Core.Nearby.LocationMonitor.SharedInstance.NearbyFeeds.Where(x => x.MemberCount > 0).ToList();
			Binding.Dispatch(binding=>binding.UpdateNearbyFeeds(_NearbyFeeds));
		}


		public override void WillShow ()
		{
			AppPipelineProvider.Instance.EventCoordinator.NearbyChanged += NearbyChanged;
			UpdateLocation();
		}
		
		public override void WillHide()
		{
			AppPipelineProvider.Instance.EventCoordinator.NearbyChanged -= NearbyChanged;
			Core.Nearby.LocationMonitor.SharedInstance.NoLongerMonitoring();
		}
		
		public void UpdateLocation()
		{
			// Does nothing when the native binding is no longer available.
			var binding = Binding.NativeBinding;
			if (binding == null)
				return;
			
			locator = binding.GetGeolocator();
			locator.DesiredAccuracy = DEFAULT_ACCURACY;
			
			// Exactly one of the two continuations below runs for this task, depending on whether
			// it ran to completion.
			var listenForLocationChanges = locator.GetPositionAsync(DEFAULT_TIMEOUT);
			
			listenForLocationChanges.ContinueWith(t => 
			{
				Location l = new Location() { Time = DateTime.Now, Lat = t.Result.Latitude, Lng = t.Result.Longitude };
				
				// When the monitor returns false for the new location, NearbyChanged is called
				// directly, so the page still refreshes from the monitor's current feeds.
				if(Core.Nearby.LocationMonitor.SharedInstance.DidUpdateLocation(l) == false)
				{
					NearbyChanged(this, null);
				}
			}, TaskContinuationOptions.OnlyOnRanToCompletion);
			

			// A faulted or cancelled position request is only logged.
			listenForLocationChanges.ContinueWith(t=>{ExceptionSupport.LogAndIgnore(t);}, TaskContinuationOptions.NotOnRanToCompletion);
		}
		
		public string GroupHotspotCount {
			get {
				// The count as text; for example, three feeds give "3".
				return this._NearbyFeeds.Count + string.Empty;
			}
		}
		
		public string GroupsDisplayText { 
			get { 
				// Singular only for exactly one feed; zero uses the plural label.
				if(_NearbyFeeds.Count == 1)
				{
					return Vernacular.Catalog.GetString("Nearby chat");
				}
				else 
				{
					return Vernacular.Catalog.GetString("Nearby chats"); 
				}
			} 
		}
		
		[DdxBridged]
		protected void StartGroupcast()
		{
			Binding.Dispatch(binding=>binding.StartGroupcast());
		}
		
		[DdxBridged]
		protected void ShowHotspots()
		{
			Binding.Dispatch(binding=>binding.ShowHotspots());
		}
		
		static readonly Lazy<TextTemplate> _GroupHotspotTemplate = new Lazy<TextTemplate>(()=>TextTemplate.FromResource("GroupHotspots/GroupHotspotsItem.html", false));
	}
	

}
