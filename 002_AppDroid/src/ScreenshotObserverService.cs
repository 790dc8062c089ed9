/*
 * Watches the screenshots folder for newly created files and, for each one, shows a popup offering
 * to share the picture with recent feeds, with more apps or with the system chooser. A created
 * file triggers a bind to the OSM service and a read of feeds from shared storage. The popup is
 * then built on the main thread. Picking a feed and sending posts the image, then any non-blank
 * text, through the bound service. If the binding is not ready yet, the image intent is parked in
 * the pending fields and sent from OnServiceConnected.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zaldaria.Osm;
using Core;
using System.Timers;

using Core.Model;
using Gartevia;
using Vernacular;

namespace App.Droid {
	/// <summary>
	/// Screenshot observer service is responsible for monitoring the screenshot directory for new screenshot file
	/// and present users a popup to share the screenshot with their feeds (instead of sharing via other application)
	/// </summary>
	[Service]
	public class ScreenshotObserverService : Service, IServiceConnection
	{
		/// <summary>
		/// Forwards only events that carry a non-empty path, and only while a handler is attached;
		/// the mask passed in decides which events arrive at all.
		/// </summary>
		private class ScreenshotFileObserver : FileObserver {
			public delegate void FileCreatedHandler(string path);
			public ScreenshotFileObserver(string path, FileObserverEvents mask) : base(path, mask) {
			}
			public override void OnEvent(FileObserverEvents e, string path)
			{
				if (FileCreated != null && path != null && path.Length > 0) {
					FileCreated(path);
				}
			}
			public event FileCreatedHandler FileCreated;
		}
		/// <summary>
		/// Set in OnServiceConnected and cleared on disconnect or after a completed share; null
		/// means a send must wait for the connection.
		/// </summary>
		private IOsmService _Binding = null;
		private ScreenshotFileObserver _Observer;
		private string ScreenshotsFolderPath;
		/// <summary>
		/// This field and the next hold an image share requested before the binding existed;
		/// OnServiceConnected sends them only when both are set.
		/// </summary>
		private Intent _PendingShareIntent = null;
		private Android.Net.Uri _PendingShareUri = null;
		/// <summary>
		/// The popup currently on screen; a new screenshot animates the previous one out before
		/// replacing it.
		/// </summary>
		private ScreenshotShareAlertLayout _Layout;

		public ScreenshotObserverService() : base()
		{
		}

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			ScreenshotsFolderPath = Android.OS.Environment.ExternalStorageDirectory
				+ Java.IO.File.Separator
				+ Android.OS.Environment.DirectoryPictures + Java.IO.File.Separator + "Screenshots";
			// Kept in a field so the observer stays referenced while it watches; only file
			// creation events are requested.
			_Observer = new ScreenshotFileObserver (ScreenshotsFolderPath, FileObserverEvents.Create);
			_Observer.FileCreated += OnScreenshotCreated;
			_Observer.StartWatching ();
			// Sticky asks the system to restart the service after it is killed.
			return StartCommandResult.Sticky;
		}

		public void OnScreenshotCreated(string path) {
			// Binding starts before the popup is built, so the connection may be ready by the time
			// a feed is chosen.
			BindOsmService();

			List<Core.AppModel.AppStorageContext.FeedWithPictures> feeds = new List<Core.AppModel.AppStorageContext.FeedWithPictures>();
			// Storage is read under the lock on the shared storage object, and the result is
			// copied into a local list for use on the main thread.
			lock (Core.App.Shared.Storage) {
				IEnumerable<Core.AppModel.AppStorageContext.FeedWithPictures> appFeeds = Core.App.Shared.Storage.App.ListFeedsWithPictures<Core.AppModel.AppStorageContext.FeedWithPictures>(4);
				foreach (var feed in appFeeds) {
					LDFeed ldFeed = LDFeed.Decode(feed.Identifier);
					// Feeds whose decoded kind is "c" or "s" are left out of the popup.
					if (ldFeed.Kind == "c" ||ldFeed.Kind == "s") {
						continue;
					}
					feeds.Add(feed);
				}
			}
			// FileObserver events arrive on a background thread, so all view work is posted to the
			// main looper.
			Android.OS.Handler handler = new Handler(Android.OS.Looper.MainLooper);
			handler.Post(()=> {
				if (_Layout != null) {
					_Layout.AnimateOut();
				}
				var layoutInflater = GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
				_Layout = new ScreenshotShareAlertLayout(this);
				string screenshotFilePath = ScreenshotsFolderPath + Java.IO.File.Separator + path;
				var screenshotUri = Android.Net.Uri.Parse("file://" + screenshotFilePath);
				_Layout.ScreenshotPath = screenshotFilePath;
				foreach (var feed in feeds) {
					ShareFeedItemLayout feedView = layoutInflater.Inflate(Resource.Layout.share_feed_item, _Layout.FeedsLayout, false) as ShareFeedItemLayout;
					feedView.Click += (object sender, EventArgs e) => {
						_Layout.FeedSelected(feedView);
						_Layout.SendMessage += async (string imageUri, string message) => {
							Android.Net.Uri feedUri = OSMContentProvider.UriForFeed(feed.FeedId);
							Intent shareImageIntent = new Intent("zaldaria.intent.action.DELIVER_CONTENT");
							shareImageIntent.SetType("image/jpeg");
							shareImageIntent.PutExtra(Intent.ExtraStream,	Android.Net.Uri.Parse(imageUri));
							// When bound, the image is sent first and the text second; each send
							// runs on a pool thread and is awaited in order.
							if (_Binding != null) {
								await Task.Run(()=> {
									_Binding.SendContentFromIntent(feedUri, shareImageIntent);
								});
								if (!string.IsNullOrWhiteSpace(message)) {
									Intent shareMessageIntent = new Intent("zaldaria.intent.action.DELIVER_CONTENT");
									shareMessageIntent.SetType("text/plain");
									shareMessageIntent.PutExtra(Intent.ExtraText, message);
									await Task.Run(()=> {
										_Binding.SendContentFromIntent(feedUri, shareMessageIntent);
									});
								}

								string sharingText = 
									Catalog.Format (Catalog.GetString("Shared with {0}", "{0} is the chat name"), feed.FeedName);
								
								new DispatchAdapter().Invoke(() => {
									Toast.MakeText(this, sharingText, ToastLength.Short).Show();
								});
								// After a completed share the binding is released, so the next
								// screenshot binds again.
								UnbindService(this);
								_Binding = null;
							}
							else {
								// Only the image intent is parked for OnServiceConnected to send.
								_PendingShareIntent = shareImageIntent;
								_PendingShareUri = feedUri;
								BindOsmService();
							}
						};
					};
					LoadThumbnail(feed.FeedThumbnail, feedView.FeedImageView);
					feedView.FeedName = feed.FeedName;
					_Layout.FeedsLayout.AddView(feedView);
				}

				ShareFeedItemLayout moreFeedView = layoutInflater.Inflate(Resource.Layout.share_feed_item, _Layout.FeedsLayout, false) as ShareFeedItemLayout;
				moreFeedView.Click += (object sender, EventArgs e) => {
					// Stopping the timer keeps the popup from timing out while the forward starts.
					_Layout.Timer.Enabled = false;
					Intent forwardIntent = new Intent(this, typeof(ApiProxyActivity));
					forwardIntent.SetAction(Intent.ActionSend);
					forwardIntent.SetData(screenshotUri);
					forwardIntent.SetType("image/png");
					forwardIntent.PutExtra(Intent.ExtraStream, screenshotUri);
					// NewTask is required because the activity is started from a Service context.
					forwardIntent.AddFlags(ActivityFlags.NewTask);
					StartActivity(forwardIntent);
					_Layout.AnimateOut();
				};
				moreFeedView.FeedImageView.SetImageResource(Resource.Drawable.share_more);
				moreFeedView.FeedName = Catalog.GetString("More");
				_Layout.FeedsLayout.AddView(moreFeedView);

				// The share area opens the system chooser for the screenshot as a PNG stream.
				_Layout.ShareLayout.Click += (object sender, EventArgs e) => {
					_Layout.Timer.Enabled = false;
					Intent intent = new Intent(Intent.ActionSend);
					intent.SetType("image/png");
					intent.PutExtra(Intent.ExtraStream, screenshotUri);
					Intent forwardIntent = Intent.CreateChooser(intent, Catalog.GetString("Share Picture"));
					forwardIntent.AddFlags(ActivityFlags.NewTask);
					StartActivity(forwardIntent);
					_Layout.AnimateOut();
				};

				_Layout.AttachToWindow();
			});
		}

		/// <summary>
		/// Returns null, so no client can bind to this service.
		/// </summary>
		public override IBinder OnBind(Intent intent) {
			return null;
		}

		public override void OnDestroy() {
			base.OnDestroy ();
			if (_Binding != null) {
				UnbindService(this);
			}
			_Observer.FileCreated -= OnScreenshotCreated;
		}

		#region IServiceConnection Members

		public void OnServiceConnected(ComponentName name, IBinder service)
		{
			Logger.WriteLine("Service connected!");
			_Binding = service as IOsmService;
			// Sends the share that was waiting for the connection, and the pending fields are
			// cleared afterwards.
			if (_PendingShareIntent != null && _PendingShareUri != null) {
				_Binding.SendContentFromIntent(_PendingShareUri, _PendingShareIntent);
				_PendingShareIntent = null;
				_PendingShareUri = null;
			}
		}

		public void OnServiceDisconnected(ComponentName name)
		{
			Logger.WriteLine("Service disconnected.");
			_Binding = null;
		}
		#endregion

		/// <summary>
		/// The package restriction keeps the bind inside this app; AutoCreate starts the target
		/// service if it is not running.
		/// </summary>
		private void BindOsmService() {
			Intent intent = new Intent("zaldaria.intent.action.BIND_SERVICE");
			intent.SetPackage(PackageName);
			BindService(intent, this, Bind.AutoCreate);
		}

		/// <summary>
		/// async void, so a failed thumbnail load is swallowed and the item keeps its default
		/// image.
		/// </summary>
		private async void LoadThumbnail(byte[] feedThumbnail, ImageView imageView) {
			try {
				var bmp = await OmletBitmapLoader.GetProfileBitmapAsync(this, feedThumbnail);
				imageView.SetImageBitmap(bmp.Bitmap);
			}
			catch (Exception) {
			}
		}
	}
}
