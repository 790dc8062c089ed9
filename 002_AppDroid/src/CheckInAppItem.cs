/*
 * Runs a location check-in from the app drawer. A tap locks the screen orientation, gets a
 * location fix behind a progress dialog, fetches a static map image for it, and saves that image
 * to the gallery and the blob cache. It then passes the blob hash and position to CheckIn on the
 * UI thread. CheckIn shows an editable tile in the feed drawer, fills in the map and street
 * address as they load, and afterwards sends a location object with the map attached. Cancelling
 * the dialog or a failure calls CheckIn with success false, which only dismisses the drawer.
 */
using System;
using System.IO;
using System.Linq;
using System.Dynamic;
using System.Threading.Tasks;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Media;
using Xamarin.Geolocation;

using Core;
using Core.Model;
using Core.Html;

using Gartevia;

using scg = global::System.Collections.Generic;
using Android.Content.PM;
using Core.MapService;

namespace App.Droid
{
	public class CheckInAppItem : OmletDroidAppItem
	{
		const String GOOGLE_MAP_API_KEY = "YOUR_GOOGLE_MAPS_API_KEY";

		/// <summary>
		/// OnClick sets _Activity and CheckIn reuses it. _PreviousOrientation holds the orientation
		/// to put back when the flow ends.
		/// </summary>
		BaseSherlockActivity _Activity = null;
		ScreenOrientation _PreviousOrientation;

		public CheckInAppItem (AppItem item) 
			: base(item)
		{
			AppItem.ItemId = LDUtils.CreateKey(new LDItemId{ 
					ItemType = LDItemId.ITEM_TYPE_APP,
					Creator = "omlet",
					GivenId = "omlet.checkin",
			});
			AppItem.Json = JsonUtils.SerializeObject(new LDAppInfo{ UserMutableContainer = new LDItemInfoUserMutableContainer(){ AppInfoUserMutable = new LDAppInfoUserMutable() } });
			
			AppItem.AndroidDrawer = true;
			AppItem.Pinned = true;

			Name = Vernacular.Catalog.GetString("Check-In", "Check-In is a feature in our app to send your location to your friends.; https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_511.jpg");
			AndroidPackageName = "omlet.checkin";
			IconBlobLinkString = PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/checkin.png");
		}
			
		override public void OnClick(IElvoraAppItemLaunch binding)
		{
			_Activity = (BaseSherlockActivity)((AppDrawerFragment)binding).Activity;
			_PreviousOrientation = _Activity.RequestedOrientation;
			// Pins the orientation to the current one while the check-in runs. The cancel, failure
			// and success paths below restore the saved value.
			_Activity.RequestedOrientation = PlatformUtils.GetScreenOrientation(_Activity);

			byte[] hash = null;
			Position pos = null;

			// With location unavailable, the lock is undone and the user is prompted before any
			// dialog or geolocator is created.
			if(!PlatformUtils.LocationAvailable(_Activity))
			{
				_Activity.RequestedOrientation = _PreviousOrientation;
				PlatformTasks.PromptNoLocation(_Activity);
				return;
			}

			PrepareCheckIn();
	
			var geolocator = binding.Context.GetGeolocator();
			geolocator.DesiredAccuracy = 10;

			var spinner = PlatformTasks.ProgressDialog(
				binding.Context, 
				Vernacular.Catalog.GetString("Please wait"), 
				Vernacular.Catalog.GetString("Fetching location...", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_540.jpg"), 
				true);

			// Cancelling the progress dialog ends the check-in as a failure on the UI thread. The
			// continuations below check IsCanceled, so a position that arrives after cancellation
			// is dropped.
			spinner.Task.ContinueWith(task => {
				if(task.IsCanceled)
				{
					new DispatchAdapter().Invoke( () => {
						CheckIn(false, null, null, binding);	
						_Activity.RequestedOrientation = _PreviousOrientation;
					});
				}
			});

			// Waits up to 6000 ms for a fix. A timeout or an error makes the task end without
			// completing, which routes it to the failed handler.
			var geolocation_task = geolocator.GetPositionAsync (6000);
			
			// Ends the check-in when the position lookup, or the map fetch after it, fails.
			Action<Task> failed = t => {
				ExceptionSupport.LogAndIgnore(t);
				
				// After a user cancel, the cancel handler has already ended the check-in, so no
				// second CheckIn call or alert happens here.
				if(spinner.Task.IsCanceled)
					return;
				
				spinner.TrySetResult(true);
				
				new DispatchAdapter().Invoke( () => {
					CheckIn(false, null, null, binding);
					
					_Activity.RequestedOrientation = _PreviousOrientation;
					_PreviousOrientation = ScreenOrientation.Landscape;
					
					PlatformTasks.AlertDialog(
						binding.Context, 
						Vernacular.Catalog.GetString("Uh oh!"), 
						Vernacular.Catalog.GetString("Your location couldn't be identified"));
				});
			};
			geolocation_task.ContinueWith (failed, TaskContinuationOptions.NotOnRanToCompletion);

			ExceptionSupport.DieOnException(geolocation_task.ContinueWith (t => {
				if(spinner.Task.IsCanceled)
					return;

				// This continuation runs only after a successful lookup, so Result holds the fix
				// rather than throwing.
				pos = t.Result;

				Task.Run(async () => {
					string mapurl = null;

					// Last fetch is fast, so just retry a bunch of times
					for(int i = 0; i < 8; ++i)
					{
						mapurl = OmletApiUtils.GetMapUrl(_Activity, pos.Latitude, pos.Longitude);

						// When the API gives no URL, falls back to a MapBox static-map link built
						// with the fixed arguments 12, 448 and 304. Only if both are null does the
						// loop sleep 2 s and retry, so eight misses cost about 16 s before the
						// exception below.
						if(mapurl == null)
							mapurl = StaticMapServiceHelper.GenerateLink(MapServiceProvider.MapBox, pos.Latitude, pos.Longitude, 12, 448, 304);

						if(mapurl == null)
						{
							Core.Logger.DebugInfo("Error Contacting OmletAPI Direct to fetch Map Url, retrying...");
							System.Threading.Thread.Sleep(2000);
							continue;
						}
						break;
					}

					if(mapurl == null)
					{
						throw new Exception("Omlet API does not know how to serve a map");
					}

					// The map is buffered in memory so the same bytes can go to the gallery and
					// then be read again for the blob cache. Each use rewinds to the start first.
					using (var stream = await BlobCacheManager.Shared.OpenStream(mapurl))
					using (MemoryStream ms = new MemoryStream())
					{
						await stream.CopyToAsync(ms);
						ms.Seek(0, SeekOrigin.Begin);

						ImageService.ToGallery(binding.Context.Handle, ms, ImageType.CheckIn);
						
						ms.Seek(0, SeekOrigin.Begin);

						// The data URL carries the png type and the byte length. PutData returns
						// the hash that CheckIn later uses to reload and attach the map.
						var dataUrl = string.Format(OmletApiUtils.DATA_SCHEMA, "png", ms.Length);
						hash = BlobCacheManager.Shared.PutData(dataUrl, ms.ToArray(), DirectBlobLiason.PREFIX_BLOB_HASH_OK_IF_ERROR);

						if (hash == null)
							throw new Exception("Hash is null can't check in to server");
					}
																			
					spinner.TrySetResult(true);
					new DispatchAdapter().Invoke( () => {
						CheckIn (true, hash, pos, binding);
						_Activity.RequestedOrientation = _PreviousOrientation;
						_PreviousOrientation = ScreenOrientation.Landscape;
					});
				}).ContinueWith(failed, TaskContinuationOptions.OnlyOnFaulted);
			}, TaskContinuationOptions.OnlyOnRanToCompletion));
		}

		public void PrepareCheckIn()
		{
			MapServiceProvider msp = default(MapServiceProvider);

			if(MapServiceUtils.TryLoadFromPref(out msp) && msp == MapServiceProvider.MapBox)
			{
			}
		}

		async public void CheckIn(bool success, byte[] mapBlobHash, Position pos, IElvoraAppItemLaunch binding, FeedFragment feedFragment = null, String customName = "")
		{
			// If OnClick has not set _Activity, the activity comes from the binding and the
			// feedFragment argument is used as given. Otherwise the activity must implement
			// IFeedFragmentOwner, and its fragment replaces the argument.
			if(_Activity == null)
			{ 
				_Activity = (BaseSherlockActivity)((AppDrawerFragment)binding).Activity;

				if(_Activity == null)
					return; //Activity has been destroyed
			}
			else
			{
				if(!(_Activity is IFeedFragmentOwner))
					throw new ArgumentException(string.Format("DroidAppFactory::DroidCheckInDrawerApp::CheckIn:: Activity [{0}] doesn't implement IFeedFragmentOwner, checkin will crash and fail.  " +
																"Pass in an binding with an activity that implements it.Alternatively, you can use the constructor that passes in an activity that is a feed fragment owner", _Activity.LocalClassName));

				feedFragment = ((IFeedFragmentOwner)_Activity).FeedFragment;
			}
			
			if (success)
			{
				feedFragment.SetDrawerState(FeedFragment.DrawerState.App, Vernacular.Catalog.GetString("Check-In", "Check-In is a feature in our app to send your location to your friends."),	true);

				var mainView = _Activity.LayoutInflater.Inflate (Resource.Layout.CheckinTile, null);
				ImageView image = mainView.FindViewById<ImageView>(Resource.Id.location_static_map);
				TextView addressText = mainView.FindViewById<TextView>(Resource.Id.location_text);
				EditText addressName = mainView.FindViewById<EditText>(Resource.Id.location_custom_name);
				Button sendButton = mainView.FindViewById<Button>(Resource.Id.button_checkin_send);
				addressName.Text = customName;
				// Send stays inert until the map and the address have both been applied, which the
				// last UI update below marks.
				bool finishedLoading = false;

				sendButton.Click += delegate {
					if(finishedLoading == true)
					{	
						var obj = Sendable<ILocationObj>.Create();
						obj.Obj.CustomName = addressName.Text;
						obj.Obj.PlaceName = addressText.Text;
						obj.Obj.Latitude = pos.Latitude;
						obj.Obj.Longitude = pos.Longitude;

						feedFragment.DismissAppDrawer();
						PlatformUtils.HideKeyboard(binding.Context);
						
						// Fetches the map blob again by hash and attaches it as a png thumbnail
						// before sending. Send errors are only logged.
						ExceptionSupport.DieOnException(AppSupport.Shared.GetBlob(binding.Feed.Identifier, mapBlobHash, true).ContinueWith( task => {
							obj.AttachBlob(task.Result, v => v.ThumbnailHash, "image/png", "location", GarteviaBlobProcessor.THUMBNAIL_CATEGORY);

							try
							{
								obj.SendToFeedAsync(binding.Feed.Id).Wait();
							}
							catch(Exception e)
							{
								Core.Logger.WriteLine("Checkin failed to send: {0}", e);
							}
						}, TaskContinuationOptions.OnlyOnRanToCompletion));
					}
				};

				// The tile appears before the map and the address load. Each is filled in on the
				// UI thread as its await finishes.
				feedFragment.PresentCheckInViewInDrawer(mainView, 1, success, mapBlobHash, pos);

				var stream = await AppSupport.Shared.GetBlob(binding.Feed.Identifier, mapBlobHash, true);
				Bitmap staticMapImage = BitmapFactory.DecodeStream(stream);

				new DispatchAdapter().Invoke (() => {
					image.SetImageBitmap(staticMapImage);
				});

				string address_line = await GeocodingUtils.GetAddress (_Activity, pos.Latitude, pos.Longitude);

				new DispatchAdapter().Invoke (() => {
					// A null address leaves the text empty but still enables Send.
					addressText.Text = address_line ?? "";
					finishedLoading = true;
				});
			}
			else
			{
				feedFragment.DismissAppDrawer();
			}
		}
			
		public override bool IsBundled { get { return true; } }
	}
}
