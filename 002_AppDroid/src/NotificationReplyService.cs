/*
 * Runs as a started, unbound service that carries out actions chosen from a notification: a watch
 * poll vote, a quick poll vote, a like, a text or voice reply, or a location check-in.
 * OnStartCommand moves the work to a background task that waits for database creation, dispatches
 * on the intent action in OnHandleIntent, and then stops the service for that start id. Each
 * branch reads the object and feed ids from extras and loads what it needs while holding the
 * shared storage lock. It then cancels the originating notification and hands the result to the
 * messaging layer. Check-ins carry on asynchronously through location lookup, a map image stored
 * as a blob, and reverse geocoding before sending.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;

namespace App.Droid
{
	[Service(
                Enabled = true,
                Icon = "@drawable/ic_launcher",
                Label = "Omlet notification service",
                Exported = false
                )]
                public class NotificationReplyService : Service
                {
	        /// <summary>
	        /// Key of the RemoteInput result read by the text reply branch; the action and extra
	        /// names here must match the strings used by whoever builds these intents.
	        /// </summary>
	        public const string ExtraVoiceReply = "zaldaria.omlet.wear.EXTRA_VOICE_REPLY";
	
	
	        public static string ActionReplyWithLike = "zaldaria.omlet.notify.REPLY_LIKE";
	        public static string ActionReplyWithText = "zaldaria.omlet.notify.REPLY_TEXT";
	        public static string ActionReplyWithCheckIn = "zaldaria.omlet.notify.REPLY_CHECKIN";
        
        
	        /// <summary>
	        /// Poll actions are matched by prefix in OnHandleIntent, while the like, text and
	        /// check-in actions must equal these strings exactly.
	        /// </summary>
	        public static string ActionReplyWithWATCHPOLL = "zaldaria.omlet.notify.REPLY_WATCHPOLL";
	        public static string ExtraWatchPoll_Response = "zaldaria.omlet.wear.EXTRA_WATCHPOLL_RESPONSE";

	        public static string ActionReplyWithQUIKPOLL = "zaldaria.omlet.notify.REPLY_QUIKPOLL";
	        public static string ExtraQuikPoll_Response_Index = "zaldaria.omlet.wear.EXTRA_QUIKPOLL_RESPONSE_INDEX";
        
	        public static string ExtraNotificationId = "zaldaria.omlet.wear.EXTRA_NOTIFICATION_ID";
	
	        /// <summary>
	        /// Assigned at the start of every OnHandleIntent call; SendCheckinToFeed is only
	        /// started after that assignment, so it always sees a manager.
	        /// </summary>
	        private NotificationManagerCompat _NotificationManager;

	        public NotificationReplyService()
	        {
	        }

	        /// <summary>
	        /// Raises the start command event.
	        /// </summary>
	        /// <param name="intent">Intent.</param>
	        /// <param name="flags">Flags.</param>
	        /// <param name="startId">Start identifier.</param>
	        public override StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId)
	        {
		        // Handling runs on a thread-pool task and only after DatabaseCreationTask has
		        // finished, since every branch reads from storage. StopSelf(startId) then stops
		        // the service only if no later start request has arrived.
		        Core.ExceptionSupport.DieOnException(Task.Run(() => {
			        Core.ExceptionSupport.DieOnException(Core.AppSupport.StartupApplicationTask);
			        Core.Model.DatabaseHelpers.DatabaseCreationTask.Wait();
			
			        OnHandleIntent(intent);

			        // This terminates when service is not bound, as required.
			        StopSelf(startId);
		        }));

		        // NotSticky: if the process is killed, Android does not restart the service until
		        // a new start intent is delivered.
		        return StartCommandResult.NotSticky;
	        }

	        /// <summary>
	        /// Raises the destroy event.
	        /// </summary>
	        public override void OnDestroy()
	        {
		        base.OnDestroy();
	        }

	        /// <summary>
            /// Handles the intent.
            /// </summary>
            /// <param name="intent">Intent.</param>
	        public void OnHandleIntent (Intent intent)
	        {
		        var startService = new Intent(this, typeof(NetworkService));
		        StartService(startService);
		
		        _NotificationManager = NotificationManagerCompat.From (Android.App.Application.Context);

		        // Missing extras give -1; a missing notification id makes the Cancel calls below
		        // target id -1.
		        long objId = intent.GetLongExtra("zaldaria.intent.extra.OBJECT_ID", -1);
		        long feedId = intent.GetLongExtra("zaldaria.intent.extra.FEED_ID", -1);

		        int notificationId = intent.GetIntExtra(ExtraNotificationId, -1);

		        var action = intent.Action;
		        // A prefix match lets an action carrying extra characters after the poll action
		        // string still select this branch. A return inside a poll branch ends
		        // OnHandleIntent and skips the later checks.
		        if (intent.Action.StartsWith(ActionReplyWithWATCHPOLL))
		        {
			        var watchSelectedPollResponse = intent.GetStringExtra (ExtraWatchPoll_Response);
			        if (watchSelectedPollResponse != null)
			        {
				        // The vote is sent as a new object that copies Json and Callback from the
				        // original poll and puts the chosen answer in its display text. If the
				        // poll object is gone, nothing is sent and the notification stays.
				        Core.Sendable<Core.Model.IAppObj> sendable = Core.Sendable<Core.Model.IAppObj>.Create();
				        sendable.Obj.Noun = "poll response";
				
				        lock(Core.App.Shared.Storage) {
					        var origPollObj = Core.App.Shared.Storage.GetObjectById<Core.Model.DbObj>(objId);
					        if (origPollObj == null)
						        return;

					        sendable.Obj.DisplayTitle = "WatchPoll";
					        sendable.Obj.DisplayText = "I voted for: " + watchSelectedPollResponse;
					        sendable.Obj.Json = origPollObj.Json;
					        sendable.Obj.Callback = origPollObj.Callback;
					        _NotificationManager.Cancel (notificationId);
				        }

				        // Sending starts only after the storage lock has been released.
				        Core.ExceptionSupport.IgnoreExceptions(sendable.SendToFeedAsync(feedId), true);
			        }
		        }

		        if (intent.Action.StartsWith(ActionReplyWithQUIKPOLL))
		        {
			        // -1 means no answer index was supplied, in which case nothing happens, not
			        // even cancelling the notification.
			        var quikpollResponseIndex = intent.GetIntExtra (ExtraQuikPoll_Response_Index, -1);
			        if (quikpollResponseIndex != -1)
			        {
				        Core.Model.DbObj obj = null;

				        lock(Core.App.Shared.Storage) {
					        obj = Core.App.Shared.Storage.GetObjectById<Core.Model.DbObj>(objId);
					        _NotificationManager.Cancel (notificationId);
				        }
				
				        if(obj != null) {
					        // The vote runs on its own task, so OnHandleIntent returns without
					        // waiting for it.
					        Task.Run (() =>
					        {
                            	Wear.QuikpollHelper.Vote(obj, quikpollResponseIndex);
					        });
				        }
			        }
		        }


		        // Same checks as NotificationLikeReceiver: with no object or no MessageId, nothing
		        // is sent and the notification is left in place.
		        if (intent.Action == ActionReplyWithLike) {

			        Core.Model.DbObj obj;
			        Core.Model.Feed feed;

			        lock(Core.App.Shared.Storage) {
				        obj = Core.App.Shared.Storage.GetObjectById<Core.Model.DbObj>(objId);
				        feed = Core.App.Shared.Storage.GetObjectById<Core.Model.Feed>(feedId);
				
				        if (obj == null)
					        return;

				        if (obj.MessageId == null) {
					        Core.Logger.WriteLine("message doesnt have a unique id");
					        return;
				        }

               			_NotificationManager.Cancel(notificationId);
			        }

			        Core.Messaging.Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new Core.App.LikeSender(feed, obj, false));
		        }

		        if (intent.Action == ActionReplyWithText)
		        {
			        // GetResultsFromIntent yields null when the intent carries no remote input
			        // results. The resulting exception is caught below together with any send
			        // failure, and the notification is cancelled only after the send call returns.
			        var remoteInput = Android.Support.V4.App.RemoteInput.GetResultsFromIntent(intent);
			        try
                    {
				        var reply = remoteInput.GetCharSequence(ExtraVoiceReply);

				        Core.Sendable.SendTextToFeed(reply, feedId);

				        _NotificationManager.Cancel(notificationId);
                    } 
			        catch (Exception e)
			        {
				        System.Console.WriteLine("Remote input failed: {0}", e);
			        }
		        }


                // The check-in runs on a separate task because it awaits location, network and
                // geocoding.
                if (intent.Action == ActionReplyWithCheckIn)
                {
                    Task.Run(() => SendCheckinToFeed(feedId, notificationId));
                }
	        }

		    /// <summary>
		    /// The notification is cancelled first, so it disappears even when the check-in later
		    /// fails at any step.
		    /// </summary>
		    async void SendCheckinToFeed(long feedId, int notificationId)
            {
                _NotificationManager.Cancel(notificationId);

                var locator = new Xamarin.Geolocation.Geolocator(this) { DesiredAccuracy = 10 };
                Xamarin.Geolocation.Position p;
                try
                {
                    // Waits up to 6000 ms for a fix; a timeout or any other failure is logged and
                    // ends the check-in.
                    p = await locator.GetPositionAsync(6000);
                }
                catch(Exception e)
                {
                    Console.WriteLine("Failed to get location for check-in! {0}", e);
                    return;
                }

                // The static map image for the position is downloaded and stored through
                // SaveAndHashBlob. Its hash is used to fetch the blob back below, and any failure
                // here is logged and ends the check-in.
                string url = Core.MapService.MapWebServiceUtils.GetCheckinStaticImageUrl(p.Latitude, p.Longitude);
                byte[] thumbnailHash;
                try
                {
                    var mapImageStream = await System.Net.Http.StallableHttp.Client.GetStreamAsync(url);
                    using (mapImageStream)
                    {
                        thumbnailHash = Core.AppSupport.Shared.SaveAndHashBlob(mapImageStream);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Failed to get map for check-in! {0}", e);
                    return;
                }

                // The place name from GetAddress becomes PlaceName, alongside the raw coordinates.
                var loc = await GeocodingUtils.GetAddress(this, p.Latitude, p.Longitude);
                var obj = Core.Sendable<Core.Model.ILocationObj>.Create();
                obj.Obj.CustomName = Vernacular.Catalog.GetString("Sent from my Wear", "Indicates the message was sent from an Android Wear smartwatch device. Wear is the name of the device.");
                obj.Obj.PlaceName = loc;
                obj.Obj.Latitude = p.Latitude;
                obj.Obj.Longitude = p.Longitude;

                // Once the blob is fetched, it is attached as a PNG thumbnail in the location
                // category and the object is sent. Waiting on SendToFeedAsync inside the
                // continuation lets send failures be logged here.
                Core.ExceptionSupport.IgnoreExceptions(Core.AppSupport.Shared.GetBlob(null,
                                                        thumbnailHash, true).ContinueWith(task =>
                { 
                    obj.AttachBlob(task.Result, t => t.ThumbnailHash, "image/png", "location",
                                   Core.GarteviaBlobProcessor.THUMBNAIL_CATEGORY);

                    try
                    {
                        obj.SendToFeedAsync(feedId).Wait();
                    } 
                    catch (Exception e)
                    {
                        Core.Logger.WriteLine("Checkin failed to send: {0}", e);
                    }
                }), true);
		    }

        /// <summary>
        /// Returning null means clients cannot bind; the service is used only through StartService.
        /// </summary>
        public override Android.OS.IBinder OnBind(Intent intent)
        {
            return null;
        }

	}
}
