using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Widget;
using SQLite;

using Core;
using Core.App;
using Core.Html;
using Core.Messaging;
using Core.Model;
using Core.Nearby;


using Zaldaria.Osm;

using Vernacular;

using Uri = Android.Net.Uri;
using AppStorageContext = Core.AppModel.AppStorageContext;

namespace App.Droid
{
	/// <summary>
	/// Passes calls to OsmService.Binder into ActivityProxy, which makes them available in the implementation layer
	/// </summary>
	[Service(Label="@string/data_service_name", Enabled = true, Icon="@drawable/ic_launcher", Exported = true), 
	 IntentFilter(new[]{ OsmService.ActionBindService                 }, Categories=new[]{ Intent.CategoryDefault}),					
	 IntentFilter(new[]{ OsmService.ActionDeliverContent,
	                     OsmService.ActionDeliverMultiple             }, Categories=new[]{ Intent.CategoryDefault}, DataMimeType="*/*"),
	 IntentFilter(new[]{ OsmService.ActionDeliverContent,
	                     OsmService.ActionDeliverMultiple }, Categories=new[]{ Intent.CategoryDefault}),
	 IntentFilter(new[]{ OsmService.ActionDelistHotspot }, Categories=new[]{ Intent.CategoryDefault}, DataScheme="content"),
	 IntentFilter(new[]{ OsmService.ActionDeleteObject,
	 					 OsmService.ActionDeleteObjects,	
	                     OsmService.ActionLikeObject,
	                     OsmService.ActionComment,
	                     OsmService.ActionMarkRead,
						 OsmService.ActionSeppuku,
						 OsmService.ActionDebug  }, Categories=new[]{ Intent.CategoryDefault}),
	 IntentFilter(new[]{ OsmService.ActionMarkReadPicture }, Categories = new[]{Intent.CategoryDefault})]
	public class OsmService : Service, IContextProvider
	{
		public const string ActionBindService = "zaldaria.intent.action.BIND_SERVICE";
		public const string ActionDeliverContent = "zaldaria.intent.action.DELIVER_CONTENT";
		public const string ActionDeliverMultiple = "zaldaria.intent.action.DELIVER_MULTIPLE";
		public const string ActionDelistHotspot = "zaldaria.intent.action.DELIST_HOTSPOT";
		public const string ActionDeleteObject = "zaldaria.intent.action.DELETE_OBJECT";
		public const string ActionDeleteObjects = "zaldaria.intent.action.DELETE_OBJECTS";
		public const string ActionLikeObject = "zaldaria.intent.action.LIKE_OBJECT";
		public const string ActionComment = "zaldaria.intent.action.COMMENT";
		public const string ActionMarkRead = "zaldaria.intent.action.MARK_READ";
		public const string ActionSeppuku = "zaldaria.intent.action.RESET";
		public const string ActionDebug = "zaldaria.intent.action.DEBUG";
		[Obsolete]
		public const string ActionMarkReadPicture = "zaldaria.intent.action.MARK_READ_PICTURE";

		public const string ExtraObjectReceiver = "zaldaria.intent.extra.OBJECT_RECEIVER";
		public const string ExtraObjectType = "zaldaria.intent.extra.OBJECT_TYPE";
		public const string ExtraFirstInBatch = "zaldaria.intent.extra.FIRST_IN_BATCH";
		public const string ExtraLastInBatch = "zaldaria.intent.extra.LAST_IN_BATCH";
		public const string ExtraNumberRead = "zaldaria.intent.extra.NUMBER_READ";
		public const string ExtraNumberReadPicture = "zaldaria.intent.extra.NUMBER_READ_PICTURE";
		public const string ExtraNumberReadGif = "zaldaria.intent.extra.NUMBER_READ_GIF";
		public const string ExtraNumberReadVideo = "zaldaria.intent.extra.NUMBER_READ_VIDEO";
		public const string ExtraLikeCount = "zaldaria.intent.extra.LIKE_COUNT";
		public const string ExtraDebugEnabled = "zaldaria.intent.extra.DEBUG_ENABLED";
		
		public const int MessengerObjectAdded = 1;
		public const int MessengerBlobAvailable = 2;
		public const int MessengerBlobNotAvailable = 3;

		private Android.App.ProgressDialog seppukuProgressDialog;
		private Zaldaria.Osm.OsmServiceStub _Binder = new OsmServiceImpl();
		private readonly LinkedList<Messenger> _ObjectReceivers = new LinkedList<Messenger>();
		private readonly object _SyncLock = new object();

		private static readonly ConcurrentDictionary<string, bool> _DebugApps = new ConcurrentDictionary<string, bool>();
		
		public static bool IsDebugging(string app)
		{
			if (app == null)
				return false;
			bool b = false;
			OsmService._DebugApps.TryGetValue(app, out b);
			return b;
		}

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			if(intent == null)
			{
				Logger.WriteLine("Can't start service with null intent!");
				return StartCommandResult.NotSticky;
			}

			if(intent.Action == OsmService.ActionBindService)
			{
				Logger.WriteLine("Can only start service by issuing a start command!");
				StopSelf(startId);
				return StartCommandResult.NotSticky;
			}

			if(intent.Action == ActionSeppuku)
			{
				Logger.WriteLine("---- Omletto Seppuku ----");
			}
			
			ExceptionSupport.DieOnException(Task.Run(() => {
				// block on app and database creation, for now.
				ExceptionSupport.DieOnException(AppSupport.StartupApplicationTask);
				DatabaseHelpers.DatabaseCreationTask.Wait();
				OnHandleIntent(intent, startId);
				
				if(intent.Action != ActionSeppuku)
					StopSelf(startId);
			}));

			return StartCommandResult.NotSticky;
		}

		public void OnHandleIntent(Intent intent, int startId = -1)
		{
			var action = intent.Action;
			if(action == ActionDeliverContent || action == ActionDeliverMultiple) {
				try {
					var feedUri = intent.GetParcelableExtra("zaldaria.intent.extra.FEED_URI") as Uri;
					Feed feed = null;
					if(feedUri != null) {
						using(AppStorageContext sc = AppPipelineProvider.Instance.CreateStorageContext(null))
							feed = OSMContentProvider.FeedForUri(sc, feedUri);
					}
					SendContentActivity.SendContentFromIntent(this, intent, feed != null ? feed.Id : -1, null).Wait();
				} 
				catch (Exception ex) {
					Logger.WriteLine("Content delivery failed: {0}", ex);
					new DispatchAdapter().Invoke(() => {
						Toast.MakeText(this, Catalog.GetString("Failed to deliver your message to the group."), ToastLength.Short).Show();
					});
				}
			}
			else if(action == ActionDelistHotspot) {
				DelistHotspot(intent.Data);
			}
			else if(action == ActionDeleteObject) {
				DeleteObject(intent);
			}
			else if(action == ActionDeleteObjects) {
				DeleteObjects(intent);
			}
			else if(action == ActionLikeObject) {
				LikeObject(intent);
			}
			else if(action == ActionComment) {
				CommentOnObject(intent);
			}
			else if(action == ActionMarkRead) {
				MarkRead(intent);
			}
			else if(action == ActionMarkReadPicture) {
				MarkReadPicture(intent);
			}
			else if(action == ActionSeppuku) {
				ResetApp(intent, startId);
			}
			else if(action == ActionDebug) {
				DebugApp(intent);
			}
		}

		private void DebugApp(Intent intent)
		{
			var debug = intent.GetBooleanExtra(ExtraDebugEnabled, true);
			var caller = OSMContentProvider.GetCallingActivityId(this);
			OsmService._DebugApps.TryAdd(caller, debug);
		}

		private void ResetApp(Intent intent, int startId)
		{
			var caller = OSMContentProvider.GetCallingActivityId(this);
			if(caller != "zaldaria.osm") {
				Console.WriteLine("Nice try, {0}", caller);
				return;
			}

			ExceptionSupport.IgnoreExceptions(Task.Run(() => {
				try {
					ActionUtility.IntitiateLogout(false).Wait();
				}
				catch {
				}
				PlatformUtils.Exit();
				StopSelf(startId);
			}), true);
		}
		
		private async void DelistHotspot(Uri feedUri)
		{
			using(AppStorageContext sc = AppPipelineProvider.Instance.CreateStorageContext(null))
			{
				Feed feed = OSMContentProvider.FeedForUri(sc, feedUri);

				GpsBroadcaster broadcaster = new GpsBroadcaster(this);
				try {
					await broadcaster.DisableFeedNearbyAsync(feed);

					new DispatchAdapter().Invoke(() => {
						Toast.MakeText(this, Catalog.GetString("This chat is no longer being broadcasted nearby"), ToastLength.Short).Show();
					});
				}
				catch {
					new DispatchAdapter().Invoke(() => {
						Toast.MakeText(this, Catalog.GetString("Couldn't unshare this group."), ToastLength.Short).Show();
					});
				}
			}
		}
		
		private void DeleteObject(Intent intent)
		{
			Uri feedUri = intent.GetParcelableExtra("zaldaria.intent.extra.FEED_URI") as Uri;
			if(feedUri == null) {
				Logger.WriteLine("Missing feed for object delete");
				return;
			}
			long objId = intent.GetLongExtra("zaldaria.intent.extra.OBJECT_ID", -1);
			if(objId == -1) {
				Logger.WriteLine("Missing objId for object deletion");
				return;
			}

			using(AppStorageContext sc = AppPipelineProvider.Instance.CreateStorageContext(null))
			{
				DbObj obj = sc.GetObjectById<DbObj>(objId);
				if (obj == null) {
					Logger.WriteLine("Couldnt find object to delete");
					return;
				}
				
				Feed feed = OSMContentProvider.FeedForUri(sc, feedUri);
				if(feed == null || feed.Id != obj.FeedId) {
					OSMContentProvider.SuckyXamarinException(new Java.Lang.IllegalArgumentException("feed does not match object"));
					return;
				}

				Sendable.SendDeleteToFeed (obj).Wait();
			}
		}

		private void DeleteObjects(Intent intent)
		{
			long[] objIds = intent.GetLongArrayExtra("zaldaria.intent.extra.OBJECT_ID_ARRAY");
			Sendable.SendDeletesForObjects(objIds).Wait();
		}

		private void LikeObject(Intent intent)
		{
			Uri feedUri = null;
			if(intent.HasExtra("zaldaria.intent.extra.FEED_URI")) {
				feedUri = intent.GetParcelableExtra("zaldaria.intent.extra.FEED_URI") as Uri;
			}
			
			if(feedUri == null) {
				Logger.WriteLine("Missing feed for object likeage");
				return;
			}
			long objId = intent.GetLongExtra("zaldaria.intent.extra.OBJECT_ID", -1);
			if(objId == -1) {
				Logger.WriteLine("Missing objId for object likeage");
				return;
			}

			using(AppStorageContext sc = AppPipelineProvider.Instance.CreateStorageContext(null))
			{
			
				DbObj obj = sc.GetObjectById<DbObj>(objId);
				if (obj == null) {
					Logger.WriteLine("Couldnt find object to like");
					return;
				}

				Feed feed = OSMContentProvider.FeedForUri(sc, feedUri);
				if(feed == null || feed.Id != obj.FeedId) {
					OSMContentProvider.SuckyXamarinException(new Java.Lang.IllegalArgumentException("feed does not match object"));
				}

				int delta = intent.GetIntExtra(ExtraLikeCount, 1);
				if (delta < 0 && Math.Abs(delta) > obj.LikeCount) {
					Logger.WriteLine("Warning: can't unlike an object more than it has been liked");
					delta = -(int)obj.LikeCount;
				}

				if(!obj.MessageId.HasValue) {
					Logger.WriteLine("message doesnt have a unique id");
					return;
				}
				try {
					Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new LikeSender(feed, obj, false, delta), false).Wait();
				} catch (Exception ex) {
					Logger.WriteLine("Like from OSM Service failed to send: {0}", ex);
				}
			}
		}

		private void CommentOnObject(Intent intent)
		{
			Uri feedUri = intent.GetParcelableExtra("zaldaria.intent.extra.FEED_URI") as Uri;
			if(feedUri == null) {
				Logger.WriteLine("Missing feed for object comment");
				return;
			}

			long objId = intent.GetLongExtra("zaldaria.intent.extra.OBJECT_ID", -1);
			if(objId == -1) {
				Logger.WriteLine("Missing objId for object comment");
				return;
			}

			string text = intent.GetStringExtra(Intent.ExtraText);
			if(string.IsNullOrEmpty(text)) {
				Logger.WriteLine("Missing text for object comment");
				return;
			}

			using(AppStorageContext sc = AppPipelineProvider.Instance.CreateStorageContext(null))
			{
				DbObj obj = sc.GetObjectById<DbObj>(objId);
				if (obj == null) {
					Logger.WriteLine("Couldnt find object for comment");
					return;
				}
				
				Feed feed = OSMContentProvider.FeedForUri(sc, feedUri);
				if(feed == null || feed.Id != obj.FeedId) {
					OSMContentProvider.SuckyXamarinException(new Java.Lang.IllegalArgumentException("feed does not match object"));
				}

				if(!obj.MessageId.HasValue) {
					Logger.WriteLine("Could find message for comment");
					return;
				}
				byte[] msgId = Shared.Storage.Locked((AppStorageContext sc2) => sc2.GetObjectById<MMessage>(obj.MessageId.Value).TypedId.Encoded);
				Sendable<ICommentObj> cm = Sendable<ICommentObj>.Create();
				cm.Obj.ReferenceId = msgId;
				cm.Obj.Text = text;
				
				try {
					cm.SendToFeedAsync(obj.FeedId).Wait();
				} catch (Exception ex) {
					Logger.WriteLine("Like from OSM Service failed to send: {0}", ex);
				}
			}
		}
		
		private void MarkRead(Intent intent)
		{
			Uri feedUri = intent.GetParcelableExtra("zaldaria.intent.extra.FEED_URI") as Uri;
			if(feedUri == null) {
				Logger.WriteLine("Missing feed to mark read");
				return;
			}
			
			int readMsgs = intent.GetIntExtra(ExtraNumberRead, -1);
			int readGifs = intent.GetIntExtra(ExtraNumberReadGif, -1);
			int readPics = intent.GetIntExtra(ExtraNumberReadPicture, -1);
			int readVids = intent.GetIntExtra(ExtraNumberReadVideo, -1);

			if (readPics == -1 && readGifs == -1 && readVids == -1 && readMsgs == -1) {
				readMsgs = 0;
			}

			Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync(delegate(YeouijuStorageContext storage, Task commit) {
				AppStorageContext sc = (AppStorageContext)storage;
				Feed feed = OSMContentProvider.FeedForUri(sc, feedUri);
				if(feed == null) {
					Logger.WriteLine("Couldnt find feed to mark unread");
					return;
				}

				if (readPics != -1) {
					sc.App.ResetUnreadPictureCount (feed.Id, readPics);
				}
				if (readGifs != -1) {
					sc.App.ResetUnreadGifCount (feed.Id, readGifs);
				}
				if (readVids != -1) {
					sc.App.ResetUnreadVideoCount (feed.Id, readVids);
				}
				if(readMsgs != -1) {
					sc.App.ResetUnreadCount(feed.Id, feed.LastReadTime ?? AppSupport.InitialInstall, readMsgs);
				}
			}).Wait();
		}

		[Obsolete]
		private void MarkReadPicture(Intent intent)
		{
			Uri feedUri = intent.GetParcelableExtra("zaldaria.intent.extra.FEED_URI") as Uri;
			if(feedUri == null) {
				Logger.WriteLine("Missing feed to mark pictures read");
				return;
			}
			
			int read = intent.GetIntExtra(ExtraNumberRead, 0);

			Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync(delegate(YeouijuStorageContext storage, Task commit) {
				AppStorageContext sc = (AppStorageContext)storage;
				Feed feed = OSMContentProvider.FeedForUri(sc, feedUri);
				if(feed == null) {
					Logger.WriteLine("Couldnt find feed to mark pictures unread");
					return;
				}

				sc.App.ResetUnreadPictureCount(feed.Id, read);
			}).Wait();
		}

		public override IBinder OnBind(Intent intent)
		{
			if(intent.Action != null && intent.Action != ActionBindService) {
				Logger.WriteLine("Can only bind service by issuing BIND_SERVICE!");
				return null;
			}

			string caller = OSMContentProvider.GetCallingActivityId(this);
			if(!OSMContentProvider.Whitelisted(caller)) {
				OSMContentProvider.SuckyXamarinException(new Java.Lang.IllegalAccessError("Not allowed: " + caller));
				return null;
			}

			var debug = intent.GetBooleanExtra(ExtraDebugEnabled, false);
			if(debug)
				OsmService._DebugApps.TryAdd(caller, debug);

			ExceptionSupport.IgnoreExceptions(DatabaseHelpers.DatabaseCreationTask, true);
			
			var obj = intent.GetParcelableExtra(ExtraObjectReceiver);
			if(obj is Messenger) {
				var receiver = obj as Messenger;
				lock(_ObjectReceivers) {
					_ObjectReceivers.AddLast(receiver);
					if(_ObjectReceivers.Count == 1)
						AppPipelineProvider.Instance.EventCoordinator.ObjectAdded += ObjectAdded;
				}
			}
			
			StartService(new Intent(this, typeof(NetworkService)));
			return _Binder;
		}

		private void ObjectAdded(object sender, EventCoordinator.ObjectAddedEventArgs e)
		{
			lock(_ObjectReceivers)
			{
				var n = _ObjectReceivers.First;
				while(n != null)
				{
					bool remove = false;
				
					try {
						var msg = Android.OS.Message.Obtain();
						msg.What = OsmService.MessengerObjectAdded;
						var data = msg.Data;
						data.PutBoolean(OsmService.ExtraFirstInBatch, e.FirstInBatch);
						data.PutBoolean(OsmService.ExtraLastInBatch, e.LastInBatch);
						data.PutString(OsmService.ExtraObjectType, e.ObjectType);
						data.PutLong("zaldaria.intent.extra.OBJECT_ID", e.ObjectId);
						data.PutLong("zaldaria.intent.extra.FEED_ID", e.FeedId);
						n.Value.Send(msg);
					}
					catch(Exception ex) {
						Logger.WriteLine("Messenger not available\n{0}", ex);
						remove = true;
					}
					
					var current = n;
					n = n.Next;
					if(remove) {
						_ObjectReceivers.Remove(current);
						if(_ObjectReceivers.Count == 0)
							AppPipelineProvider.Instance.EventCoordinator.ObjectAdded -= ObjectAdded;
					}
				}
			}
		}

		class NetworkServiceConnection : Java.Lang.Object, IServiceConnection
		{
			public NetworkServiceConnection() : base()
			{
			}
			
			public void OnServiceConnected(ComponentName name, IBinder service)
			{	
			}
			
			public void OnServiceDisconnected(ComponentName name)
			{
			}
		}
	}
}
