/*
 * Supplies the app's pipeline parts through one lazily created instance: storage contexts, a
 * persistent processor that routes messages by type string, a realtime processor and an event
 * coordinator. Each part is built on first read and then reused. OnTrimMemory frees caches by
 * memory level, and Start queues identity refreshes for accounts that are not up to date.
 */
using System.Linq;
using Core.Messaging;
using Core.Model;

namespace Core.App
{
	public class AppPipelineProvider : IPipelineProvider<AppModel.AppStorageContext>
	{
		private static AppPipelineProvider _Instance;

		private IMessageProcessor<AppModel.AppStorageContext> _PersistentProcessor;
		private IRealtimeMessageProcessor _RealtimeProcessor;
		private EventCoordinator _EventCoordinator;
		public static long? LastNotificationDate;

		private AppPipelineProvider() { }

		public static AppPipelineProvider Instance
		{
			// Created on first read; the private constructor makes this the only way to get an
			// instance.
			get { return _Instance ?? (_Instance = new AppPipelineProvider()); }
		}

		public AppModel.AppStorageContext CreateStorageContext(SQLite.SQLiteConnection conn = null)
		{
			// Opens a new connection only when none is given; the flag passed to Create is true
			// exactly in that case.
			return AppModel.AppStorageContext.Create(conn ?? DatabaseHelpers.Connect(), conn == null);
		}

		public void OnTrimMemory(int level)
		{
			// The checks are cumulative: level 40 passes both tests, so it clears everything in
			// this block and the preferences cache too, while level 20 leaves the preferences
			// alone.
			if (level >= 20) // TrimMemory.UiHidden
			{
				AppSupport.Shared.ClearRecentlyLoadedBlobs(true);
				// Goes through Locked so the cache clear is serialized with other users of the
				// shared context.
				Shared.Storage.Locked(sc => sc.ClearCache());
				
				Pipeline.SharedInstance.Client.MessageConsumer.OnTrimMemory(level);
				Pipeline.SharedInstance.Client.MessageProcessor.OnTrimMemory(level);
				Pipeline.SharedInstance.Client.BlobProcessor.OnTrimMemory(level);
			}

			if (level >= 40) // TrimMemory.Background
				AppPreferences.ClearCache();
		}

		#region IPipelineProvider members

		public IMessageProcessor<AppModel.AppStorageContext> PersistentProcessor
		{
			get
			{
				// Built once on first read; every later read returns the same routing table.
				if (_PersistentProcessor == null)
				{
					var typedProc = new TypedMessageProcessor<AppModel.AppStorageContext>();
					var nearbyProc = new NearbyProcessor();

					typedProc.DefaultProcessor = new ObjectProcessor();

					// Each message type string maps to its handler; the two favorite types each
					// get their own FavoriteThingsProcessor instance.
					typedProc["!contact"] = new ContactProcessor();
					typedProc["text"] = new TextProcessor();
					typedProc["!broadcastsettings"] = nearbyProc;
					typedProc["like"] = new LikeProcessor();
					typedProc["picture"] = new PictureProcessor();
					typedProc["video"] = new VideoProcessor();
					typedProc["animated_gif"] = new AnimatedGifProcessor();
					typedProc["sticker"] = new StickerProcessor();
					typedProc["delete"] = new RequestDeleteProcessor();
					typedProc["!feed_details"] = new FeedDetailsProcessor();
					typedProc[":removal"] = new FeedRemovalProcessor();
					typedProc["!member"] = new FeedMembershipProcessor();
					typedProc["removal_notice"] = new FeedMemberRemovalProcessor();
					typedProc["!invitation"] = new FeedInvitationProcessor();
					typedProc["!fperson"] = new FavoriteThingsProcessor();
					typedProc["!ffeed"] = new FavoriteThingsProcessor();
					typedProc["comment"] = new CommentProcessor();
					typedProc["lastRead"] = new LastReadProcessor();
					typedProc["ack"] = new AckProcessor();
					typedProc["notificationRead"] = new NotificationReadProcessor();
					typedProc["!profile"] = new ProfileProcessor();
					typedProc["!joinLink"] = new JoinFeedLinkProcessor();
					typedProc["!itemId"] = new StoreItemProcessor();
					typedProc["challenge"] = new ChallengeProcessor();
					typedProc["!cloud"] = new CloudConfigProcessor();
					typedProc["history"] = new HistorySliceProcessor();
					typedProc["-acceptance"] = new AcceptanceChangeProcessor();
					typedProc["jdoc"] = new DocumentProcessor();
					typedProc["!oobsms"] = new SmsParticipationProcessor();
					typedProc["!challengeSettings"] = new GameChallengeSettingsProcessor();
					typedProc["preference"] = new SynchronizedPreferenceProcessor();

					_PersistentProcessor = typedProc;
				}
				return _PersistentProcessor;
			}
		}

		public IRealtimeMessageProcessor RealtimeProcessor
		{
			get
			{
				if (_RealtimeProcessor == null)
				{
					var typedProc = new RealtimeTypedMessageProcessor();
					

					// Only the feedActivity type is registered here.
					typedProc["feedActivity"] = new FeedActivityProcessor();

					_RealtimeProcessor = typedProc;
				}
				return _RealtimeProcessor;
			}
		}

		public EventCoordinator EventCoordinator
		{
			get { return _EventCoordinator ?? (_EventCoordinator = new EventCoordinator()); }
		}

		public void Start()
		{
			/*
			 * Refresh the identities of all accounts that are not up to date.
			 */
			var metadata = Shared.Storage.Locked(sc => sc.DatabaseConnection.Table<MAccount>().Where(x => x.UptoDate == false).ToList());
			// The query runs and is copied to a list inside the lock, so the refreshes below start
			// after the lock is released; each refresh task is handed to IgnoreExceptions without
			// being awaited.
			foreach (var data in metadata)
				ExceptionSupport.IgnoreExceptions(ContactProcessor.RefreshIdentityAsync(data.Account), true);
		}

		#endregion

	}
}
