/*
 * Builds and posts Android notifications for incoming chat messages, blob references, contact-join
 * events and game challenges, and keeps the alert settings and per-feed timestamps that control
 * them. Items enter through SetObjNotificationForFeed, SetRefNotificationForFeed or the event
 * handlers wired in the constructor. The message helpers turn each item into text or drop it, and
 * LoadImageTask supplies the feed thumbnail. SetNotificationForFeed then posts a per-message
 * notification with wearable actions, plus a shared summary notification. One instance is created
 * lazily through InstanceTask, and its settings and feed-to-timestamp map are shared across
 * threads under a lock on the type and written back to preferences by a debounced timer that
 * MarkSettingsDirty starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics.Contracts;
using System.IO;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Core;
using Core.App;
using Core.Model;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Lucene.Net.Util.Cache;
using Gartevia;
using Core.Protocol;
using Vernacular;
using Wear;

namespace App.Droid {
    public partial class NotificationState
    {

        /// <summary>
        /// Feed ids that have had a notification posted; negative ids are never added.
        /// DoDismissNotifications cancels every notification when the dismissed feed is in this
        /// set, then empties the whole set.
        /// </summary>
        public static HashSet<long> _FeedIds = new HashSet<long>();

        /// <summary>
        /// Intent extra key under which the dismiss intent carries the id of a per-message
        /// notification; DeleteNotificationService reads it back.
        /// </summary>
        private static string EXTRA_NOTIFICATION_ID = "zaldaria.intent.extra.NOTIFICATION_ID";
        
        private NotificationManagerCompat _NotificationManager;
        private PowerManager _PowerManager;
        /// <summary>
        /// Feed id mapped to the timestamp of the newest message notified for it. A message with a
        /// lower timestamp is dropped, so a late arrival never replaces a newer notification.
        /// Persisted under "LastTimes".
        /// </summary>
        private readonly IDictionary<long, long> _LatestNotificationForFeed;
        /// <summary>
        /// Decoded feed thumbnails keyed by feed id, holding at most 20; they are read and written
        /// only while the _PendingBlobFetches lock is held.
        /// </summary>
        private readonly SimpleLruCache<long, Bitmap> _CachedBitmaps;
        /// <summary>
        /// Thumbnail fetches in flight, keyed by feed id, so that concurrent requests for one feed
        /// share one task; the entry is removed as soon as its path lookup finishes, whether it
        /// failed or succeeded.
        /// </summary>
        private readonly IDictionary<long, Task<Bitmap>> _PendingBlobFetches;
        /// <summary>
        /// The application icon, decoded once. It serves as the large icon when no feed picture
        /// applies and as the thumbnail result for feeds without a thumbnail hash.
        /// </summary>
        private readonly Bitmap _MissingBitmap;
        /// <summary>
        /// One-shot timer for the delayed save; it is non-null exactly while a save is scheduled or
        /// running.
        /// </summary>
        private Timer _SaveNotificationStateTimer;
        /// <summary>
        /// Set when a setting changes while a save is already scheduled; SaveNotificationState then
        /// schedules one more save instead of disposing the timer.
        /// </summary>
        private bool _SaveNotificationPending;
        /// <summary>
        /// Serialises building and posting. SetNotificationForFeed and SetSingleNotificationForFeed
        /// both take it, and because monitors are re-entrant the nested call from one into the
        /// other does not block.
        /// </summary>
        public readonly object NotifyLock = new object();	

        public const string ExtraNotificationViewInOmlet = "zaldaria.intent.extra.notification_view_in_omlet";
        private static Task<NotificationState> _Instance = null;

        /// <summary>
        /// Used as the BuzzFrequency when no stored preference exists.
        /// </summary>
        private int _DefaultAlertFrequency = 60; // 1 min
        private bool _Vibrate;
        private bool _Sound;
        private bool _FlashScreen;
        private int _AttentionDelay;
        /// <summary>
        /// Time of the last sound or vibration alert. Alerts are withheld until _BuzzFrequency
        /// seconds have passed since this time.
        /// </summary>
        private DateTime _LastBuzz;
        private int _BuzzFrequency;

        //The max number of wearable notifications
        private const int MAX_WEARABLE_NOTIFICATIONS = 10;

        //The notification id for wearable notification.
        private static Lazy<List<int>> WearableNotificationIds = new Lazy<List<int>>(() => new List<int>());

        //We are using original group like our previous solution because using text group can keep more information for reply and click.
        private const bool GROUP_WEAR_TEXT_NOTIFICATIONS = true;

        //For the OMLET_NOTIFICATIONS group.
        public const string OMLET_NOTIFICATIONS = "OMLET";

        //For the wearable replying string
        private string[] _QuickReplyChoices;

        private int _PictureNotificationId;

        /// <summary>
        /// Every caller gets the same task. The first call runs the constructor on the thread pool,
        /// so callers continue with ContinueWith or await rather than blocking. The lock on the
        /// type stops two first callers from building two instances, which would subscribe the
        /// event handlers twice.
        /// </summary>
        public static Task<NotificationState> InstanceTask
        {
            get
            {
                lock (typeof(NotificationState))
                {
                    if (_Instance == null)
                    {
                        _Instance = Task.Run(() => new NotificationState());
                    }
                    return _Instance;
                }
            }
        }

        /// <summary>
        /// Reads settings and the timestamp map from the "notifications" preferences, falling back
        /// to defaults when a value is absent, and subscribes to contact-join and challenge events.
        /// It runs once, on a pool thread, through InstanceTask.
        /// </summary>
        private NotificationState()
        {
            _NotificationManager = NotificationManagerCompat.From(Android.App.Application.Context);
            _PowerManager = (PowerManager)Android.App.Application.Context.GetSystemService(Context.PowerService);
            _MissingBitmap = BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, Android.App.Application.Context.ApplicationInfo.Icon);

            var prefs = AppPreferences.Load("notifications");
            _LatestNotificationForFeed = prefs.Get<IDictionary<long, long>>("LastTimes", null);
            _CachedBitmaps = new SimpleLruCache<long, Bitmap>(20);
            _PendingBlobFetches = new Dictionary<long, Task<Bitmap>>();
            // A missing "LastTimes" entry yields null. It is replaced by an empty map so that
            // later lookups need no null check.
            if (_LatestNotificationForFeed == null)
            {
                _LatestNotificationForFeed = new Dictionary<long, long>();
            }
            _Sound = prefs.Get<bool>("Sound", true);
            _Vibrate = prefs.Get<bool>("Vibrate", false);
            _FlashScreen = prefs.Get<bool>("FlashScreen", false);
            _AttentionDelay = prefs.Get<int>("AttentionDelay", 180); // 3 minutes
            _BuzzFrequency = prefs.Get<int>("BuzzFrequency", _DefaultAlertFrequency);
            // LastBuzz is stored as a Java-style millisecond timestamp and converted back. Its
            // default is a fixed date long past, so the first notification after install always
            // alerts.
            _LastBuzz = CommonUtils.JavaTimestampToDateTime(prefs.Get<long>("LastBuzz", CommonUtils.DateTimeToJavaTimestamp(new DateTime(1989, 11, 2))));

            AppPipelineProvider.Instance.EventCoordinator.ContactJoined += SendContactJoinedNotification;
            AppPipelineProvider.Instance.EventCoordinator.ChallengeUpdated += SendChallengeNotification;
        }

        /// <summary>
        /// Posts a notification with feed id 0 and no picture when a contact joins. The title is
        /// the application label, and it stays null if looking up that label throws.
        /// </summary>
        private void SendContactJoinedNotification(object sender, EventCoordinator.ContactJoinedEventArgs e)
        {
            String title = null;
            try {
                title = Android.App.Application.Context.ApplicationInfo.LoadLabel(Android.App.Application.Context.PackageManager);
            } catch (Exception) {}
            Core.Model.Identity Identity = e.ContactIdentity;
            String text;
            // Principals with the "fb:" prefix (matched case-insensitively) get the friend
            // wording. Any other contact is named by its address-book name when that is non-empty,
            // and otherwise by the identity name.
            if (Identity.Principal.StartsWith("fb:", StringComparison.OrdinalIgnoreCase)) {
                text = string.Format(Vernacular.Catalog.GetString("Your Facebook friend {0} joined Omlet.", "{0} is the name of your Facebook friend."), Identity.Name);
            } else {
                text = string.Format(Vernacular.Catalog.GetString("Your contact {0} joined Omlet.", "{0} is the name of a contact"), string.IsNullOrEmpty(Identity.AddressBookName) ? Identity.Name : Identity.AddressBookName);
            }
            // Feed id 0 skips the per-feed timestamp map here, and in SetNotificationForFeed it
            // also skips the Reply action that opens a feed.
            SetNotificationForFeed(0, null, title, text);
        }

        /// <summary>
        /// The challenge state and this user's role decide who is told. A completed challenge
        /// notifies only the sender and names the receiver. A pending challenge notifies only the
        /// receiver and names the sender and the game. Any other state notifies the sender that the
        /// receiver ran away. A missing profile or game item drops the notification.
        /// </summary>
        private async void SendChallengeNotification(object sender, EventCoordinator.ChallengeEventArgs e)
        {
            if (e == null)
                return;
            string title = null;
            string text = null;
            var challenge = e.Challenge;
            if (challenge == null)
                return;
            if (challenge.State == MatchState.Completed)
            {
                if (challenge.IsReceiver)
                    return;
                var receiver = await GamesUtil.GetAccountProfile(challenge.ReceiverId);
                if (receiver == null)
                    return;
                title = Vernacular.Catalog.GetString("Challenge Completed!");
                text = string.Format(Vernacular.Catalog.GetString("See if you beat {0}!"), receiver.Name);
            }
            else if (challenge.State == MatchState.Pending)
            {
                if (!challenge.IsReceiver)
                    return;
                var sender1 = await GamesUtil.GetAccountProfile(challenge.SenderId);
                var item = ElvoraDroidAppItemFactory.GetAppItem(challenge.EncodedGameId);
                if (sender1 == null || item == null)
                    return;
                title = Vernacular.Catalog.GetString("Challenge Received!");
                text = String.Format(Vernacular.Catalog.GetString("{0} has challenged you in {1}!"), sender1.Name, item.Name);
            }
            else
            {
                if (challenge.IsReceiver)
                    return;
                var receiver = await GamesUtil.GetAccountProfile(challenge.ReceiverId);
                if (receiver == null)
                    return;
                title = Vernacular.Catalog.GetString("Challenge Completed!");
                text = String.Format(Vernacular.Catalog.GetString("{0} ran away from your challenge!"), receiver.Name);
            }
            // The challenge is passed along so that SetNotificationForFeed opens the challenge
            // screen instead of a feed.
            SetNotificationForFeed(0, null, title, text, null, null, challenge);
        }

        /// <summary>
        /// Unlike the other settings, setting this does not schedule a save. The new value is
        /// written the next time some other change triggers a save.
        /// </summary>
        public DateTime LastBuzz
        {
            get { return _LastBuzz; }
            set { _LastBuzz = value; }
        }

        /// <summary>
        /// Each setter stores the value, then schedules a debounced save through MarkSettingsDirty.
        /// </summary>
        public bool Vibrate {
            get { return _Vibrate; }
            set { _Vibrate = value; MarkSettingsDirty(); }
        }

        public bool Sound {
            get { return _Sound; }

            set { _Sound = value; MarkSettingsDirty(); }
        }

        public bool FlashScreen {
            get { return _FlashScreen; }

            set { _FlashScreen = value; MarkSettingsDirty(); }
        }

        private int AttentionDelay {
            get { return _AttentionDelay; }

            set { _AttentionDelay = value; MarkSettingsDirty(); }
        }

        /// <summary>
        /// The minimum number of seconds between two alerting notifications; notifications that
        /// arrive in between are posted silently.
        /// </summary>
        public int BuzzFrequency {
            set {
                _BuzzFrequency = value;
                MarkSettingsDirty();
            }
            get {
                return _BuzzFrequency;
            }
        }

        /// <summary>
        /// Debounces saves. The first change starts a one-shot timer for
        /// SECONDS_TO_SAVE_NOTIFCATION_STATE seconds; a change made while that timer is pending
        /// only sets the flag, and SaveNotificationState re-arms the timer once more. Example:
        /// changes at 0 s and 5 s give one save at 15 s and another at 30 s.
        /// </summary>
        private void MarkSettingsDirty()
        {
            lock (typeof(NotificationState))
            {
                if (_SaveNotificationStateTimer != null)
                {
                    _SaveNotificationPending = true;
                    return;
                }
                _SaveNotificationStateTimer = new Timer(SaveNotificationState, null, SECONDS_TO_SAVE_NOTIFCATION_STATE*1000, Timeout.Infinite);
            }
        }
        
        /// <summary>
        /// Returns the notification text for a stored message, or null to suppress it. It
        /// suppresses own messages, senders without a name, feeds with push disabled, the feed
        /// currently on screen, control feeds, silent or hidden messages, and any type not handled
        /// below. The title and bitmap ref parameters are left unchanged, so callers keep their own
        /// initial values.
        /// </summary>
        private String MessageForObj(DbObj obj, Feed feed, Core.Model.Identity sender, ref string title, ref Bitmap bitmap)
        {
            if (sender.Owned)
            {
                return null;
            }
            if (sender.Name == null)
                return null;

            if (feed.IsPushEnabled == false || feed.Id == AppSupport.CurrentFeedId)
                return null;

            if (feed.IsControl || obj.Silent || obj.Hidden)
                return null;

            if (obj.Type == "text" || obj.Type == "comment")
            {
                // When the sender's name equals the feed name, a prefix would repeat the title, so
                // only the text is shown; otherwise the text reads "Name: text".
                if (sender.Name == feed.Name)
                {
                    return obj.Text;
                }
                return sender.Name + ": " + obj.Text;
            }
            if (obj.Type == "sticker")
            {
                return string.Format(Vernacular.Catalog.GetString("{0} sent a sticker", @"https://screenshots.example/translation/2014_June_V1/NotificationState_164.jpg"),
                                     sender.Name);
            }
            if (obj.Type == "location")
            {
                // Without a place name, the generic check-in wording is used instead of naming the
                // place.
                if (obj.PlaceName == null)
                {
                    return string.Format(Vernacular.Catalog.GetString("{0} checked in somewhere.", "{0} is a person’s name. “Checked in somewhere” means that they sent a location in a chat by using the check-in feature. Somewhere is a generic place."), sender.Name);
                }
                return string.Format(Vernacular.Catalog.GetString("{0} is at {1}.", "{0} is the name of a person; {1} is a location/address.; https://screenshots.example/translation/2014_June_V1/NotificationState_171.jpg"), sender.Name, obj.PlaceName);
            }
            if (obj.Type == "app" || obj.Type == "rdl")
            {
                // A missing noun defaults to "app".
                string noun = obj.Noun ?? "app";
                string properNoun = noun;
                // An article is added only for an English UI and only for the listed nouns, chosen
                // by the first letter: "app" becomes "an app", "event" becomes "an event" and
                // "poll" becomes "a poll". Other nouns and other languages pass the noun through
                // unchanged.
                if (PlatformUtils.OmletUILocale.Language == "en")
                {
                    if (noun.Equals("app", StringComparison.InvariantCultureIgnoreCase)
                        || noun.Equals("poll", StringComparison.InvariantCultureIgnoreCase)
                        || noun.Equals("movie", StringComparison.InvariantCultureIgnoreCase)
                        || noun.Equals("poll response", StringComparison.InvariantCultureIgnoreCase)
                        || noun.Equals("secret", StringComparison.InvariantCultureIgnoreCase)
                        || noun.Equals("video", StringComparison.InvariantCultureIgnoreCase)
                        || noun.Equals("snap", StringComparison.InvariantCultureIgnoreCase)
                        || noun.Equals("song", StringComparison.InvariantCultureIgnoreCase)
                        || noun.Equals("event", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (noun.StartsWith("a", StringComparison.InvariantCultureIgnoreCase)
                            || noun.StartsWith("e", StringComparison.InvariantCultureIgnoreCase)
                            || noun.StartsWith("i", StringComparison.InvariantCultureIgnoreCase)
                            || noun.StartsWith("o", StringComparison.InvariantCultureIgnoreCase)
                            || noun.StartsWith("u", StringComparison.InvariantCultureIgnoreCase))
                        {
                            properNoun = string.Format("an {0}", noun);
                        }
                        else
                        {
                            properNoun = string.Format("a {0}", noun);
                        }
                    }
                }

                return string.Format(Vernacular.Catalog.GetString("{0} sent {1}", @"https://screenshots.example/translation/2014_June_V1.1/NotificationState_210.jpg"),
                                   sender.Name, properNoun);
            }
            if (obj.Type == "picture")
            {
                return string.Format(Vernacular.Catalog.GetString("{0} sent a picture", @"https://screenshots.example/translation/2014_June_V1/NotificationState_192.jpg"),
                    sender.Name);
            }
            // Any other object type produces no notification.
            return null;
        }
        
        /// <summary>
        /// Maps a blob reference's push type to a localised "sender did X" text. Own messages,
        /// feeds with push disabled, control feeds, unnamed senders and unlisted push types all
        /// give null.
        /// </summary>
        private String MessageForRef(YJBlobReference reference, Feed feed, Core.Model.Identity sender)
        {
            if (sender.Owned || feed.IsPushEnabled == false || feed.IsControl)
            {
                return null;
            }
            if (sender.Name == null)
                return null;

            string msgFormat;
            if (reference.PushType == "canvas")
            {
                msgFormat = Vernacular.Catalog.GetString("{0} made a picture", "{0} is a person's name.");
            }
            else if (reference.PushType == "ilbc" || reference.PushType == "audio")
            {
                msgFormat = Vernacular.Catalog.GetString("{0} sent a voice memo", "{0} is a person's name.");
            }
            else if (reference.PushType == "video")
            {
                msgFormat = Vernacular.Catalog.GetString("{0} sent a video", "{0} is a person's name.");
            }
            else if (reference.PushType == "file") {
                msgFormat = Vernacular.Catalog.GetString("{0} sent a file", "{0} is a person's name.");
            }
            else if (reference.PushType == "highScore")
            {
                msgFormat = Vernacular.Catalog.GetString("{0} sent a high score", "{0} is a person's name.");
            }
            else if (reference.PushType == "animated_gif")
            {
                msgFormat = Vernacular.Catalog.GetString("{0} sent an animated picture", "{0} is a person's name. ; https://screenshots.example/translation/2014_June_V1/NotificationState_218.jpg");
            }
            else
            {
                return null;
            }
            return Vernacular.Catalog.Format(msgFormat, sender.Name);
        }

        /// <summary>
        /// Notifies for an incoming blob reference. The feed's newest-timestamp check runs twice.
        /// The first run, before the thumbnail load, avoids needless work; the second, under the
        /// lock afterwards, catches another notification that advanced the feed while the image
        /// loaded. Example: stored 100 and timestamp 90 shows nothing; timestamp 120 records 120,
        /// schedules a save and posts.
        /// </summary>
        public void SetRefNotificationForFeed(Core.AppModel.AppStorageContext storage, LDMessage obj, YJBlobReference reference,
                                              long timestamp)
        {
            // References with no push type, or with a "picture" push type, never notify from here.
            if (reference.PushType == null || reference.PushType == "picture")
                return;

            // Messages timestamped before AppSupport.InitialInstall never notify.
            if (timestamp < AppSupport.InitialInstall)
                return;

            Feed feed = storage.GetObjectByKey<Feed>(obj.Feed.Encoded);
            if (feed == null)
            {
                Logger.WriteLine("Feed not found for ref notification");
                return;
            }
            // The sender is looked up by the message owner, converted to a raw identity of the
            // Gartevia type and used as a string key.
            var sender = storage.GetObjectByKey<Core.Model.Identity>(RawIdentity.Create(obj.Owner, RawIdentity.IdentityType.Gartevia).ToString());
            string title = feed.Name;
            string text = MessageForRef(reference, feed, sender);
            if (text == null)
                return;

            lock (this.GetType()) {
                long last;
                if (_LatestNotificationForFeed.TryGetValue(feed.Id, out last) && timestamp < last)
                    return;
            }
            var task = LoadImageTask(feed, null);
            ExceptionSupport.DieOnException(task.ContinueWith(delegate {
                // If the thumbnail load is canceled or faulted, the notification is dropped
                // entirely and no timestamp is recorded.
                if (task.IsCanceled || task.Exception != null)
                    return;

                lock (this.GetType()) {
                    long last;
                    if (_LatestNotificationForFeed.TryGetValue(feed.Id, out last) && timestamp < last)
                        return;

                    _LatestNotificationForFeed[feed.Id] = timestamp;
                    MarkSettingsDirty();
                }
                SetNotificationForFeed(feed.Id, task.Result, title, text);
            }));
        }

        /// <summary>
        /// Resolves the feed thumbnail as a task. A supplied or cached bitmap completes at once,
        /// and a fetch already running for the feed is shared. If the feed has a thumbnail hash, a
        /// new fetch resolves the blob path and decodes the file; without a hash the app icon is
        /// returned. The whole decision runs under the _PendingBlobFetches lock, so two callers
        /// cannot start two fetches for one feed.
        /// </summary>
        public Task<Bitmap> LoadImageTask(Feed feed, Bitmap bitmap) {
            lock (_PendingBlobFetches) {
                if (bitmap == null) {
                    bitmap = _CachedBitmaps.Get(feed.Id);
                }

                if (bitmap != null) {
                    var completion = new TaskCompletionSource<Bitmap>();
                    completion.SetResult(bitmap);
                    return completion.Task;
                }

                Task<Bitmap> pendingTask;
                if (_PendingBlobFetches.TryGetValue(feed.Id, out pendingTask)) {
                    return pendingTask;
                } else if (feed.ThumbnailHash != null) {
                    var ctSource = new CancellationTokenSource();
                    pendingTask = Core.AppSupport.Shared.GetBlobPath(feed.Identifier, feed.ThumbnailHash, true).ContinueWith(t =>
                    {
                        // After a failed or canceled path lookup the entry is removed so that a
                        // later call can retry. The token is cancelled before its cancellation
                        // exception is thrown, which makes this task end Canceled rather than
                        // Faulted; callers check for that through IsCanceled.
                        if (t.IsCanceled || t.Exception != null) 
                        {
                            lock (_PendingBlobFetches)
                            {
                                _PendingBlobFetches.Remove(feed.Id);
                            }

                            ctSource.Cancel();
                            ctSource.Token.ThrowIfCancellationRequested();
                        }

                        lock (_PendingBlobFetches) 
                        {
                            _PendingBlobFetches.Remove(feed.Id);
                            // If a bitmap was cached for this feed while the path lookup ran, that
                            // bitmap is returned and the decode is skipped.
                            if (_CachedBitmaps.ContainsKey(feed.Id))
                            {
                                return _CachedBitmaps.Get(feed.Id);
                            }
                        }

                        var frameBitmap = BitmapFactory.DecodeFile(t.Result);
                        // A file that cannot be decoded also ends the task Canceled; its pending
                        // entry was already removed above.
                        if (frameBitmap == null)
                        {
                            ctSource.Cancel();
                            ctSource.Token.ThrowIfCancellationRequested();
                        }

                        lock (_PendingBlobFetches)
                        {
                            _CachedBitmaps.Put(feed.Id, frameBitmap);
                        }
                        return frameBitmap;
                    }, ctSource.Token);
                    // Registered before the lock is released, so a second caller for the same feed
                    // finds this task instead of starting another fetch.
                    _PendingBlobFetches.Add(feed.Id, pendingTask);
                    return pendingTask;
                } else {
                    var completion = new TaskCompletionSource<Bitmap>();
                    completion.SetResult(_MissingBitmap);
                    return completion.Task;
                }
            }
            
        }

        /// <summary>
        /// Messages carrying "smsInfo" are first offered to other receivers through an ordered
        /// broadcast, and OobBroadcastReceiver notifies only if the final result is still Ok. Every
        /// other message goes straight to InternalSetObjNotificationForFeed.
        /// </summary>
        public void SetObjNotificationForFeed(Core.AppModel.AppStorageContext storage, DbObj obj, long timestamp)
        {
            if (IsOobSmsObject(obj)) {
                var context = Android.App.Application.Context;
                var oobIntent = new Intent("zaldaria.intent.action.OOB_SMS_RECEIVED");
                var uri = OSMContentProvider.UriForItem(OSMContentProvider.Provided.Objects, obj.Id);
                var mime = OSMContentProvider.MimeTypeForObjectType(obj.Type);
                oobIntent.SetDataAndType(uri, mime);
                var receiver = new OobBroadcastReceiver(this, obj, timestamp);
                // Result.Ok is the starting result code. Any receiver along the chain can change
                // it, and that suppresses the notification here.
                context.SendOrderedBroadcast(oobIntent, null, receiver, null, Result.Ok, null, null);
            } else 
            {
                InternalSetObjNotificationForFeed(storage, obj, timestamp);
            }
        }

        private bool IsOobSmsObject(DbObj obj) {
            var json = obj.Json;
            return json != null && json.ContainsKey("smsInfo");
        }

        /// <summary>
        /// Every message that passes the install check is broadcast as a NEW_OBJECT intent with its
        /// content-provider URI and MIME type, whether or not it goes on to notify. After that the
        /// method builds the text, checks and updates the feed's newest timestamp, and posts.
        /// </summary>
        public void InternalSetObjNotificationForFeed(Core.AppModel.AppStorageContext storage, DbObj obj, long timestamp)
        {
            if (timestamp < AppSupport.InitialInstall)
                return;

            var feed = storage.GetObjectById<Feed>(obj.FeedId);
            var sender = storage.GetObjectById<Core.Model.Identity>(obj.SenderId);
            var incomingObjIntent = new Intent("zaldaria.intent.action.NEW_OBJECT");
            var uri = OSMContentProvider.UriForItem(OSMContentProvider.Provided.Objects, obj.Id);
            var mime = OSMContentProvider.MimeTypeForObjectType(obj.Type);
            incomingObjIntent.SetDataAndType(uri, mime);
            var context = Android.App.Application.Context;
            context.SendBroadcast(incomingObjIntent);

            string title = null;
            Bitmap bitmap = null;
            string text = MessageForObj(obj, feed, sender, ref title, ref bitmap);
            if (text == null)
                return;

            lock (this.GetType()) {
                long last;
                if (_LatestNotificationForFeed.TryGetValue(obj.FeedId, out last) && timestamp < last)
                    return;
            }
            var task = LoadImageTask(feed, bitmap);
            // MessageForObj leaves the title null, so it falls back to the feed name.
            if (title == null)
            {
                title = feed.Name;
            }
            ExceptionSupport.DieOnException(task.ContinueWith(delegate {
                if (task.IsCanceled || task.Exception != null)
                    return;

                // On Jelly Bean or later, pictures and stickers also fetch the message thumbnail
                // for the big-picture style. Only after that fetch succeeds is the timestamp
                // checked again and recorded. A failed fetch posts nothing, and an undecodable
                // stream gives a null bitmap, which is then shown as text.
                if ((obj.Type == "picture" || obj.Type == "sticker") && Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean) {
                    Core.AppSupport.Shared.GetBlob(feed.Identifier, obj.ThumbnailHash, true).ContinueWith(r=>{
                        if (r.IsCanceled || r.Exception != null)
                            return;

                        lock (this.GetType()) {
                            long last;
                            if (_LatestNotificationForFeed.TryGetValue(obj.FeedId, out last) && timestamp < last)
                                return;

                            _LatestNotificationForFeed[obj.FeedId] = timestamp;
                            MarkSettingsDirty();
                        }
                        Bitmap bm = BitmapFactory.DecodeStream(r.Result);
                        SetNotificationForFeed(feed.Id, task.Result, title, text, bm, obj);
                    });
                    return;
                }

                // On the path without a message picture, the same recheck-and-record runs under
                // the lock before posting.
                lock (this.GetType()) {
                    long last;
                    if (_LatestNotificationForFeed.TryGetValue(obj.FeedId, out last) && timestamp < last)
                        return;

                    _LatestNotificationForFeed[obj.FeedId] = timestamp;
                    MarkSettingsDirty();
                }

                SetNotificationForFeed(feed.Id, task.Result, title, text, null, obj);
            }));
        }

        /// <summary>
        /// Posts one per-message notification under its own id. Text uses the big-text style and
        /// pictures use the big-picture style, and a group key, dismiss and content intents and
        /// wearable actions are attached. Once more than MAX_WEARABLE_NOTIFICATIONS ids are
        /// tracked, the oldest is cancelled.
        /// </summary>
        private void SetSingleNotificationForFeed(long feedId, Bitmap feedPicture, String title, String text, Bitmap objPicture = null, DbObj obj = null, GameChallenge challenge = null){
            lock (NotifyLock)
            {
                var context = Android.App.Application.Context;
                
                var notification = new NotificationCompat.Builder(context)
                    .SetAutoCancel(true);

                if (objPicture == null)
                {
                    // Poll apps, matched by display title or by app name, get their question or
                    // response appended to the big text; all other messages show the text alone.
                    if ((obj != null) && (obj.Type == "app"))
                    // This is for Wear Poll App sent from another user with an Android phone
                    // or sent from the same user who owns this app :)
                    {
                        if ((obj.DisplayTitle == "WatchPoll") || (obj.AppName == QuikpollHelper.AppName))
                        {
                            if (obj.Noun == "poll")
                            {
                                // The poll's "question" JSON value is appended after a colon.
                                var json2 = obj.Json;
                                var question = json2["question"] as string;
                                notification.SetStyle(new NotificationCompat.BigTextStyle().BigText(text + ": " +
                                                                                                    question)
                                    .SetBigContentTitle(title));
                            }
                            else if (obj.Noun == "poll response")
                            {
                                var response = obj.DisplayText;
                                // The first two characters of the response's display text are
                                // dropped before it is appended.
                                response = response.Substring(2);
                                notification.SetStyle(new NotificationCompat.BigTextStyle().BigText(text + ", " +
                                                                                                    response)
                                    .SetBigContentTitle(title));
                            }
                            else
                            {
                                notification.SetStyle(new NotificationCompat.BigTextStyle().BigText(text)
                                    .SetBigContentTitle(title));                                
                            }
                        }
                        else
                        {
                            notification.SetStyle(new NotificationCompat.BigTextStyle().BigText(text)
                                .SetBigContentTitle(title));
                        }
                    }
                    else
                    {
                        notification.SetStyle(new NotificationCompat.BigTextStyle().BigText(text)
                            .SetBigContentTitle(title));
                    }

                    // group consecutive text notifications as in this wearable bug: http://code.google.com/p/android/issues/detail?id=63106
                    if (GROUP_WEAR_TEXT_NOTIFICATIONS)
                    {
                        // Consecutive text notifications from the same feed share a group key, and
                        // a different feed advances the counter to start a new group. Example:
                        // starting from 6, text from feeds 5, 5 and 8 gets groups "7", "7" and
                        // "8".
                        if (_lastFeedId == feedId)
                        {
                            notification.SetGroup(string.Empty + _WearGroupId);
                        }
                        else
                        {
                            notification.SetGroup(string.Empty + ++_WearGroupId);
                        }
                    }
                }
                else
                {
                    if ((obj != null) && (obj.Type == "location")) {
                        notification.SetStyle(new NotificationCompat.BigPictureStyle().BigPicture(objPicture));
                        notification.SetContentTitle(title);
                        notification.SetContentText(text);
                    } else {
                        notification.SetStyle(new NotificationCompat.BigPictureStyle().BigPicture(objPicture)
                        .SetBigContentTitle(text));
                    }

                    // Pictures advance the counter by two and always start a new group. A
                    // following text notification from the same feed reuses that number: a picture
                    // that moves the counter from 7 to 9 gets "9", and the next text from its feed
                    // also gets "9".
                    _WearGroupId++;
                    notification.SetGroup(string.Empty + ++_WearGroupId);
                }

                var dismissIntent = new Intent(context, typeof(DeleteNotificationService));
                // _NotificationId + 1 is the id this notification receives further down, where the
                // counter is incremented under NotifyLock, so the dismiss intent and the
                // notification refer to the same id.
                dismissIntent.PutExtra(EXTRA_NOTIFICATION_ID, _NotificationId + 1);

                // Using that id as the request code as well gives each notification its own delete
                // PendingIntent.
                notification.SetDeleteIntent(PendingIntent.GetService(context, _NotificationId + 1, dismissIntent, PendingIntentFlags.CancelCurrent));

                PendingIntent pendingIntent;
                // On phones, tapping opens the feed with the home activity beneath it in the back
                // stack. On tablets it opens the home activity with the feed id, and the feed id's
                // hash serves as the request code so that each feed keeps a distinct
                // PendingIntent.
                if (!OmletApp.IsTablet)
                {
                    var stackBuilder = global::Android.Support.V4.App.TaskStackBuilder.Create(context);
                    stackBuilder.AddNextIntent(new Intent(context, OmletApp.GetHomeActivityType(context)));
                    var feedIntent = new Intent(context, typeof(FeedActivity));
                    feedIntent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
                    stackBuilder.AddNextIntent(feedIntent);
                    pendingIntent = stackBuilder.GetPendingIntent(_NotificationId + 1, (int)PendingIntentFlags.UpdateCurrent);
                }
                else
                {
                    var feedIntent = new Intent(context, OmletApp.GetHomeActivityType(context));
                    feedIntent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
                    pendingIntent = PendingIntent.GetActivity(context, feedId.GetHashCode(), feedIntent, 0);
                }
                notification.SetContentIntent(pendingIntent);

                // Wearable actions are added only for messages, and only when no feed is currently
                // open; a failure there is logged and the notification is still posted. Text
                // notifications use the feed picture as the wearable background, while picture
                // notifications use none.
                if (obj != null && AppSupport.CurrentFeedId == -1)
                {
                    try
                    {
						if (objPicture == null)
						{
							AddWearExtensions(notification, feedId, obj, feedPicture);
						}
						else
						{
							AddWearExtensions(notification, feedId, obj, null);
						}
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Wear not available {0}", e);
                    }
                }

				// The counter starts at 2, so these ids begin at 3 and never reuse id 1, under
				// which SetNotificationForFeed posts the summary.
				var notificationId = 0;
                lock (WearableNotificationsLockObj)
                {
                    notificationId = ++_NotificationId;
                    WearableNotificationIds.Value.Add(notificationId);
                    // Keep the list of wearable notifications no bigger than MAX_WEARABLE_NOTIFICATIONS for performance of mobile.

                    if (WearableNotificationIds.Value.Count > MAX_WEARABLE_NOTIFICATIONS)
                    {
                        _NotificationManager.Cancel(WearableNotificationIds.Value.ElementAt(0));
                        WearableNotificationIds.Value.RemoveAt(0);
                    }
                }

                _lastFeedId = feedId;

                if (feedId >= 0)
                    _FeedIds.Add(feedId);

                _NotificationManager.Notify(notificationId, notification.Build());
            }
        }

        /// <summary>
        /// Returns a square cut from the centre of the bitmap, with a side equal to the shorter
        /// dimension, or null for null input. Example: a 400x300 bitmap starts at x = 200 - 150 =
        /// 50 and gives 300x300; a 300x400 bitmap starts at y = 50.
        /// </summary>
        private Bitmap CropCenterBitmap(Bitmap sourceBitmap)
        {
            if (sourceBitmap == null)
                return null;
            if (sourceBitmap.Width >= sourceBitmap.Height)
                return Bitmap.CreateBitmap(sourceBitmap, sourceBitmap.Width/2 - sourceBitmap.Height/2, 0, sourceBitmap.Height, sourceBitmap.Height);
            return Bitmap.CreateBitmap(sourceBitmap, 0, sourceBitmap.Height/2 - sourceBitmap.Width/2, sourceBitmap.Width, sourceBitmap.Width);
        }

		/// <summary>
		/// Group-key counter for per-message notifications; the first new group gets "7".
		/// </summary>
		private int _WearGroupId = 6;
        /// <summary>
        /// The last id given to a per-message notification.
        /// </summary>
        private int _NotificationId = 2;

        /// <summary>
        /// Guards the id counter and WearableNotificationIds.
        /// </summary>
        private object WearableNotificationsLockObj = new object();
        /// <summary>
        /// Feed of the previous per-message notification, compared to decide whether groups are
        /// shared; -1 means there has been none yet.
        /// </summary>
        private long _lastFeedId = -1;

        /// <summary>
        /// The central posting step, run under NotifyLock. Unless the platform flag checked first
        /// is set, it first hands off to SetSingleNotificationForFeed for the per-message
        /// notification. It then builds the phone-only summary posted under id 1, which each call
        /// replaces. Alerts apply only when BuzzFrequency seconds have passed, and the icon, style
        /// and actions follow NotificationStyleGenerator's accumulated state.
        /// </summary>
        void SetNotificationForFeed(long feedId, Bitmap feedPicture, String title, String text, Bitmap objPicture = null, DbObj obj = null, GameChallenge challenge = null)
        {
            lock (NotifyLock)
            {
                if (!PlatformUtils.IsKindleFire)
                {
                    // Location messages fetch their map thumbnail and crop it to a centred square.
                    // The uncropped bitmap is recycled straight away. Without a thumbnail, or if the
                    // fetch fails, the notification is still posted, with a null picture.
                    if ((obj != null) && (obj.Type == "location") && (obj.ThumbnailHash != null)) {
                        Core.AppSupport.Shared.GetBlob(null, obj.ThumbnailHash, true).ContinueWith(r => {
                            Bitmap croppedObjPicture = null;
                            if (!r.IsCanceled && r.Exception == null) {
                                Bitmap unCroppedObjPicture = BitmapFactory.DecodeStream(r.Result);
                                if (unCroppedObjPicture != null) {
                                    croppedObjPicture = CropCenterBitmap(unCroppedObjPicture);
                                    unCroppedObjPicture.Recycle();
                                    unCroppedObjPicture.Dispose();
                                }
                            }
                            SetSingleNotificationForFeed(feedId, feedPicture, title, text, croppedObjPicture, obj, challenge);
                        });
                    } else {
                        SetSingleNotificationForFeed(feedId, feedPicture, title, text, objPicture, obj, challenge);
                    }
                }
                // For location messages the per-message notification waits on an asynchronous
                // fetch, so this summary may be posted before it.
                var context = Android.App.Application.Context;
                var notification = new NotificationCompat.Builder(context)
                   .SetSmallIcon(Resource.Drawable.ic_notification)
                   .SetContentTitle(title)
                   .SetContentText(text)
                   .SetTicker(text)
                   .SetAutoCancel(true);

                // always set "local only" to make sure that if bluetooth is connected
                // the local notification will be shown on the phone instead of passed through to the wrist
                notification.SetLocalOnly(true);

                // Example: with BuzzFrequency 60 and the last alert 45 s ago, the notification is
                // posted silently and _LastBuzz is unchanged; at 70 s ago it alerts and _LastBuzz
                // becomes now.
                var timeSinceLastBuzz = DateTime.Now.Subtract(_LastBuzz);
                bool shouldAlert = timeSinceLastBuzz.TotalSeconds >= _BuzzFrequency;
                if (shouldAlert)
                {
                    if (_Vibrate)
                    {
                        // An Android vibration pattern: no initial delay, vibrate for 225 ms, then
                        // pause for 225 ms.
                        long[] longs = { 0, 225, 225 };
                        notification.SetVibrate(longs);
                    }

                    if (_Sound)
                    {
                        Android.Net.Uri uri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                        notification.SetSound(uri);
                    }

                    // Only when the screen is off, a full wake lock that turns the screen on and a
                    // partial CPU lock are taken. Each is acquired with a 2000 ms timeout, so each
                    // releases itself.
                    if (_FlashScreen && !_PowerManager.IsScreenOn)
                    {
                        var wakeLock = _PowerManager.NewWakeLock(WakeLockFlags.Full | WakeLockFlags.AcquireCausesWakeup | WakeLockFlags.OnAfterRelease, "OmLock");
                        wakeLock.Acquire(2000);

                        var cpuLock = _PowerManager.NewWakeLock(WakeLockFlags.Partial, "OmCPULock");
                        cpuLock.Acquire(2000);
                    }


                    _LastBuzz = DateTime.Now;
                }

                // The generator accumulates content across calls. Its resulting type picks the
                // icon, style and actions below, and CancelMultiFeedMultiMessagesNotification and
                // DoDismissNotifications clear it.
                NotificationStyleGenerator.AddNotificationContent(feedId, title, text);
                // refresh if picture changes
                if (objPicture != null)
                {
                    NotificationStyleGenerator.AddNotificationPicture(objPicture);
                }
                Resources resources = context.Resources;
                NotificationStyleGenerator.NotificationType notificationStyle = NotificationStyleGenerator.GetNotificationType();
                // When several feeds are involved, or no feed picture is given, the app icon is
                // used. Otherwise, on Honeycomb or later, the feed picture is scaled to the
                // system's large-icon dimensions.
                if (notificationStyle == NotificationStyleGenerator.NotificationType.MultiFeedMultiMessage)
                {
                    notification.SetLargeIcon(_MissingBitmap);
                }
                else if (feedPicture == null)
                {
                    notification.SetLargeIcon(_MissingBitmap);
                }
                else if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                {
                    var previewBitmap = Bitmap.CreateScaledBitmap(feedPicture, resources.GetDimensionPixelSize(Android.Resource.Dimension.NotificationLargeIconWidth), resources.GetDimensionPixelSize(Android.Resource.Dimension.NotificationLargeIconHeight), false);
                    notification.SetLargeIcon(previewBitmap);
                    previewBitmap.Dispose();
                }
                else
                {
                    notification.SetLargeIcon(feedPicture);
                }

                var style = NotificationStyleGenerator.GetStyle();
                if (style != null)
                {
                    notification.SetStyle(style);
                }

                var intent = new Intent(context, typeof(NotificationBroadcastReceiver));
                // Request code 0 with CancelCurrent means each summary's delete intent replaces
                // the previous one.
                var pendingIntent = PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.CancelCurrent);
                notification.SetDeleteIntent(pendingIntent);

                PendingIntent viewInOmletIntent;
                // On phones, a real feed id with a single-feed style gets a Reply action that
                // opens the feed over the home activity. Like is added only when the style is a
                // single message or a single picture.
                if (!OmletApp.IsTablet && feedId != 0 && notificationStyle != NotificationStyleGenerator.NotificationType.MultiFeedMultiMessage && notificationStyle != NotificationStyleGenerator.NotificationType.None)
                {
                    // launch the appropriate feed page on phones
                    var feedActivityIntent = new Intent(context, typeof(FeedActivity));
                    feedActivityIntent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
                    var stackBuilder = global::Android.Support.V4.App.TaskStackBuilder.Create(context);
                    stackBuilder.AddNextIntent(new Intent(context, OmletApp.GetHomeActivityType(context)));
                    stackBuilder.AddNextIntent(feedActivityIntent);
                    viewInOmletIntent = stackBuilder.GetPendingIntent(0, (int)PendingIntentFlags.UpdateCurrent);
                    notification.AddAction(Resource.Drawable.ReplyIcon, Catalog.GetString("Reply", "https://screenshots.example/translation/2014_June_V1/NotificationState_482.jpg"), viewInOmletIntent);
                    if (obj != null && (notificationStyle == NotificationStyleGenerator.NotificationType.SingleFeedSingleMessage || notificationStyle == NotificationStyleGenerator.NotificationType.SingleFeedSinglePicture))
                    {
                        // both like and reply: a "quick reply" is offered via the "reply"/"like" actions that come up in
                        // expanded notifications.
                        var likeIntent = new Intent(context, typeof(NotificationLikeReceiver));
                        likeIntent.PutExtra("zaldaria.intent.extra.OBJECT_ID", obj.Id);
                        likeIntent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
                        var likePendingIntent = PendingIntent.GetBroadcast(context, 0, likeIntent, PendingIntentFlags.CancelCurrent);
                        notification.AddAction(Resource.Drawable.HeartIcon, Catalog.GetString("Like", "as in to like something (to enjoy something), not \"like\" as in similar to something.; https://screenshots.example/translation/2014_June_V1/NotificationState_493.jpg"), likePendingIntent);
                    }
                }
                else if (!OmletApp.IsTablet && challenge != null)
                {
                    Intent challengeIntent;
                    if (challenge.State == MatchState.Pending)
                    {
                        challengeIntent = new Intent(context, typeof(ChallengeReceivedActivity));
                        challengeIntent.PutExtra("challengeid", challenge.EncodedChallengeId);
                    }
                    else
                    {
                        challengeIntent = new Intent(context, typeof(ChallengeCompletedActivity));
                        challengeIntent.PutExtra("encodedchallengeid", challenge.EncodedChallengeId);
                    }
                    var intent2 = new Intent(context, OmletApp.GetHomeActivityType(context));
                    intent2.PutExtra("ShowGames", true);
                    intent2.SetAction(Intent.ActionMain);
                    var stackBuilder = global::Android.Support.V4.App.TaskStackBuilder.Create(context);
                    stackBuilder.AddNextIntent(intent2);
                    stackBuilder.AddNextIntent(challengeIntent);
                    viewInOmletIntent = stackBuilder.GetPendingIntent(0, (int)PendingIntentFlags.UpdateCurrent);

                }
                else
                {
                    // The fallback covers tablets, mixed or empty styles, and feed id 0. It opens
                    // the home activity flagged with ExtraNotificationViewInOmlet, and on tablets
                    // with a single-feed style it also passes the feed id.
                    var shareIntent = new Intent(context, OmletApp.GetHomeActivityType(context));
                    if (OmletApp.IsTablet && notificationStyle != NotificationStyleGenerator.NotificationType.None && notificationStyle != NotificationStyleGenerator.NotificationType.MultiFeedMultiMessage)
                    {
                        shareIntent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
                    }
                    shareIntent.PutExtra(ExtraNotificationViewInOmlet, true);
                    viewInOmletIntent = PendingIntent.GetActivity(context, feedId.GetHashCode(), shareIntent, PendingIntentFlags.UpdateCurrent);
                    notification.SetAutoCancel(true);
                    notification.AddAction(Resource.Drawable.ReplyIcon, Catalog.GetString("View in Omlet", "https://screenshots.example/translation/2014_June_V1/NotificationState_500.jpg"), viewInOmletIntent);
                }
                notification.SetContentIntent(viewInOmletIntent);

                if (feedId >= 0)
                    _FeedIds.Add(feedId);

                // Any failure to build or post is logged and swallowed, so the caller carries on.
                try
                {
                    _NotificationManager.Notify(1, notification.Build());
                }
                catch (Exception e)
                {
                    Logger.WriteLine("wearable notification discarded for error {0}", e);
                }
            }
        }

        /// <summary>
        /// Clears the generator's accumulated content, then cancels every notification this app
        /// posted through the manager, both the summary and the per-message ones.
        /// </summary>
        public void CancelMultiFeedMultiMessagesNotification()
        {
            NotificationStyleGenerator.ClearCachedNotificationContent();
            _NotificationManager.CancelAll();
        }

        /// <summary>
        /// Localised canned replies offered with the wearable voice reply; they are built once, on
        /// first use.
        /// </summary>
        private string[] QuickReplyChoices {
            get {
                if (_QuickReplyChoices == null)
                {
                    _QuickReplyChoices = new string[]
                                             {
                                                 Catalog.GetString("Sorry, can't talk now!"),
                                                 Catalog.GetString("On my way!"),
                                                 Catalog.GetString("I miss you"),
                                                 Catalog.GetString("I'll call you later")
                                             };
                }
                return _QuickReplyChoices;
            }
        }

        
        /// <summary>
        /// Attaches wearable-only parts: an optional background, voting pages for poll apps, and
        /// Like, voice Reply and Check-In actions for other messages. Every PendingIntent here uses
        /// request code _NotificationId + 1, the id the notification is about to receive. The
        /// intents stay distinct because each carries its own action string; Android compares
        /// actions, not extras, when matching PendingIntents.
        /// </summary>
        private void AddWearExtensions(NotificationCompat.Builder notification, long feedId, DbObj obj, Bitmap backgroundPicture)
        {
            // The spoken or chosen reply comes back under this RemoteInput key, with the canned
            // choices offered alongside.
            var remoteInput = new Android.Support.V4.App.RemoteInput.Builder("zaldaria.omlet.wear.EXTRA_VOICE_REPLY")
                .SetLabel("Reply message").SetChoices(QuickReplyChoices).Build();

			
            Context context = Android.App.Application.Context;

            var wearableExtender = new NotificationCompat.WearableExtender();
            if (backgroundPicture != null)
            {
                wearableExtender.SetBackground(backgroundPicture);
            }

            if (obj != null)
            {
                if (obj.Type == "app" || obj.Type == "rdl")
                {
                    var app = obj.DisplayTitle ?? string.Empty;
                    // "responses" holds a JSON array string. Each option i becomes a vote action
                    // whose action name ends in i and carries the option text, plus a page titled
                    // "Option i+1" that is tied to action i through SetContentAction. Example:
                    // three responses give actions 0 to 2 and pages "Option 1" to "Option 3".
                    if (app.Equals("WatchPoll"))
                    {
                        var json = obj.Json;
                        var question = json["question"] as string;
                        if (obj.Noun.Equals("poll"))
                        {
                            var responsesJson = json["responses"] as string;

                            var optionString = Catalog.GetString("Option {0}",
                                                                 "When a user receives a poll (voting) request on their Android smart watch, each possibility has a title like Option 1, Option 2, Option 3.  The main text displayed on the screen with these is the things the user could vote for");

                            var responses = new Org.Json.JSONArray(responsesJson);
                            for (int i = 0; i < responses.Length(); i++)
                            {
                                var replyIntent = new Intent(context, typeof(NotificationReplyService));
                                replyIntent.SetAction(NotificationReplyService.ActionReplyWithWATCHPOLL + i);
                                replyIntent.PutExtra("zaldaria.intent.extra.OBJECT_ID", obj.Id);
                                replyIntent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
                                replyIntent.PutExtra(NotificationReplyService.ExtraNotificationId, _NotificationId + 1);

                                var note = responses.GetString(i);
                                replyIntent.PutExtra(NotificationReplyService.ExtraWatchPoll_Response, note);

                                var pendingIntent = PendingIntent.GetService(context, _NotificationId + 1, replyIntent, PendingIntentFlags.CancelCurrent);
                                wearableExtender.AddAction(new NotificationCompat.Action.Builder(Resource.Drawable.ic_watchpoll_vote, (string)null, pendingIntent).Build());

                                var page = new NotificationCompat.Builder(context)
               .SetStyle(new NotificationCompat.BigTextStyle().BigText(note).SetBigContentTitle(Catalog.Format(optionString, i + 1)))
               .Extend(new NotificationCompat.WearableExtender().SetContentAction(i))
               .Build();
                            
                                wearableExtender.AddPage(page);
                            }
                        }
                        else if (obj.Noun.Equals("poll response"))
                        {
                        }
                    }
					else if (obj.AppName == QuikpollHelper.AppName)
                    {
                        // This branch is matched by app name and has the same shape as the one
                        // above, except that the intent carries the option index rather than its
                        // text. Page titles are built by plain concatenation, so the number
                        // follows "Option" directly.
                        var json = obj.Json;
                        var question = json["question"] as string;
                        if (obj.Noun.Equals("poll"))
                        {
                            var responsesJson = json["responses"] as string;

                            var optionString = Catalog.GetString("Option");

                            var responses = new Org.Json.JSONArray(responsesJson);
                            for (int i = 0; i < responses.Length(); i++)
                            {
                                var replyIntent = new Intent(context, typeof(NotificationReplyService));
                                replyIntent.SetAction(NotificationReplyService.ActionReplyWithQUIKPOLL + i);
                                replyIntent.PutExtra("zaldaria.intent.extra.OBJECT_ID", obj.Id);
                                replyIntent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
                                replyIntent.PutExtra(NotificationReplyService.ExtraNotificationId, _NotificationId + 1);

                                var note = responses.GetString(i);
                                replyIntent.PutExtra(NotificationReplyService.ExtraQuikPoll_Response_Index, i);

                                var pendingIntent = PendingIntent.GetService(context, _NotificationId + 1, replyIntent, PendingIntentFlags.CancelCurrent);
                                wearableExtender.AddAction(new NotificationCompat.Action.Builder(Resource.Drawable.ic_watchpoll_vote, (string)null, pendingIntent).Build());

                                var page = new NotificationCompat.Builder(context)
               .SetStyle(new NotificationCompat.BigTextStyle().BigText(note).SetBigContentTitle(optionString + (i + 1)))
               .Extend(new NotificationCompat.WearableExtender().SetContentAction(i))
               .Build();

                                wearableExtender.AddPage(page);
                            }
                        }
                    }
                }  // end type app or rdl
            }

            if (obj != null && obj.Type != "app" && obj.Type != "rdl")
            {
                if (obj.DisplayTitle != "WatchPoll" || obj.AppName != QuikpollHelper.AppName)
                {
                    // Each action gets its own intent with a distinct action name, so the three
                    // PendingIntents sharing one request code do not overwrite each other.
                    var replyIntent = new Intent(context, typeof(NotificationReplyService));
                    replyIntent.SetAction(NotificationReplyService.ActionReplyWithLike);
                    replyIntent.PutExtra("zaldaria.intent.extra.OBJECT_ID", obj.Id);
                    replyIntent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
                    replyIntent.PutExtra(NotificationReplyService.ExtraNotificationId, _NotificationId + 1);

                    var replyLike = Catalog.GetString("Like", "https://screenshots.example/translation/2014_June_V1/NotificationState_493.jpg");
                    var pendingReplyLike = PendingIntent.GetService(context, _NotificationId + 1, replyIntent, PendingIntentFlags.CancelCurrent);
                    wearableExtender.AddAction(new NotificationCompat.Action.Builder(Resource.Drawable.action_like, replyLike, pendingReplyLike).Build());

                    var replyReplyIntent = new Intent(context, typeof(NotificationReplyService));
                    replyReplyIntent.SetAction(NotificationReplyService.ActionReplyWithText);
                    replyReplyIntent.PutExtra("zaldaria.intent.extra.OBJECT_ID", obj.Id);
                    replyReplyIntent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
                    replyReplyIntent.PutExtra(NotificationReplyService.ExtraNotificationId, _NotificationId + 1);

                    var pendingReplyReply = PendingIntent.GetService(context, _NotificationId + 1, replyReplyIntent, PendingIntentFlags.CancelCurrent);

                    // The check-in intent copies the reply intent's component and extras, then
                    // changes the action so that it matches a separate PendingIntent.
                    var replyCheckinIntent = new Intent(replyReplyIntent);
                    replyCheckinIntent.SetAction(NotificationReplyService.ActionReplyWithCheckIn);
                    replyCheckinIntent.PutExtra(NotificationReplyService.ExtraNotificationId, _NotificationId + 1);
                    var pendingQuickReplyReplyCheckIn = PendingIntent.GetService(context, _NotificationId + 1, replyCheckinIntent, PendingIntentFlags.CancelCurrent);

                    wearableExtender.AddAction(new NotificationCompat.Action.Builder(Resource.Drawable.action_voicereply, Catalog.GetString("Reply", "https://screenshots.example/translation/2014_June_V1/NotificationState_482.jpg"), pendingReplyReply).AddRemoteInput(remoteInput).Build());
                    wearableExtender.AddAction(new NotificationCompat.Action.Builder(Resource.Drawable.action_checkin, Catalog.GetString("Check-In", "Check-In is a feature in our app to send your location to your friends; https://screenshots.example/translation/2014_June_V1/AppDrawerHtmlProvider_511.jpg"), pendingQuickReplyReplyCheckIn).Build());
                    
                }
            }

            notification.Extend(wearableExtender);
        }
        
        /// <summary>
        /// The timer callback. It copies the settings and timestamp map into the editor under the
        /// type lock and saves outside that lock. It then either re-arms the timer once, if changes
        /// arrived meanwhile, or disposes it, so that the next MarkSettingsDirty starts a fresh
        /// timer.
        /// </summary>
        private void SaveNotificationState(object state)
        {
            var prefs = AppPreferences.Load("notifications");
            var editor = prefs.Edit();
            lock (typeof(NotificationState))
            {
                editor.Set("LastTimes", _LatestNotificationForFeed);
                editor.Set("Sound", _Sound);
                editor.Set("Vibrate", _Vibrate);
                editor.Set("FlashScreen", _FlashScreen);
                editor.Set("LastBuzz", CommonUtils.DateTimeToJavaTimestamp(_LastBuzz));
                editor.Set("BuzzFrequency", _BuzzFrequency);
            }
            editor.Save();
            lock (typeof(NotificationState))
            {
                if (_SaveNotificationPending)
                {
                    _SaveNotificationPending = false;
                    _SaveNotificationStateTimer.Change(SECONDS_TO_SAVE_NOTIFCATION_STATE*1000, Timeout.Infinite);
                    return;
                }
                _SaveNotificationStateTimer.Dispose();
                _SaveNotificationStateTimer = null;
            }
        }

        //The triggering of deleting a wearable notification
        [Android.App.Service(Enabled = true)]
        class DeleteNotificationService : IntentService
        {
            public DeleteNotificationService()
                : base("DeleteNotificationService")
            {
            }
            /// <summary>
            /// Runs when a per-message notification is swiped away and drops its id from the
            /// tracked list, so the cap does not later cancel an id the user already dismissed. An
            /// id of -1, given when the extra is missing, matches nothing.
            /// </summary>
            protected override void OnHandleIntent(Intent intent)
            {
                int id = intent.GetIntExtra(EXTRA_NOTIFICATION_ID, -1);
                WearableNotificationIds.Value.Remove(id);
            }
        }

        /// <summary>
        /// Always clears the generator's accumulated content. It cancels all notifications and
        /// forgets every feed id only when the given feed had a notification posted; otherwise the
        /// posted notifications stay.
        /// </summary>
        public void DoDismissNotifications(long feedid)
        {
            NotificationStyleGenerator.ClearCachedNotificationContent();
            if (_FeedIds.Contains(feedid))
            {
                _FeedIds.Clear();
                _NotificationManager.CancelAll();
            }
        }

        public class OobBroadcastReceiver : BroadcastReceiver 
        {
            private NotificationState _NotificationState;
            private readonly DbObj _Obj;
            private readonly long _Timestamp;

            public OobBroadcastReceiver(NotificationState nState, DbObj obj, long timestamp) {
                _NotificationState = nState;
                _Obj = obj;
                _Timestamp = timestamp;
            }

            /// <summary>
            /// Notifies only if the final result code of the ordered broadcast is still Ok. In that
            /// case it runs InternalSetObjNotificationForFeed inside the message processor, using
            /// the storage context that the processor supplies. The state reference is cleared
            /// first, so the receiver stops holding the singleton.
            /// </summary>
            public override void OnReceive(Context context, Intent intent) {
                if (ResultCode == Result.Ok) {
                    NotificationState ns = _NotificationState;
                    _NotificationState = null;
                    Core.Messaging.Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction((Core.Messaging.YeouijuStorageContext storage, global::System.Threading.Tasks.Task commit) => {
                        ns.InternalSetObjNotificationForFeed((Core.AppModel.AppStorageContext)storage, _Obj, _Timestamp);
                    });
                } else {
                    // Just an SMS; nothing to do.
                }
            }
        }

        /// <summary>
        /// Waits for the singleton to be constructed without blocking the caller, then dismisses on
        /// a pool thread.
        /// </summary>
        public static void DismissNotifications(long feedid)
        {
            InstanceTask.ContinueWith(t=>{
                t.Result.DoDismissNotifications(feedid);
            });
        }

        /// <summary>
        /// The delay in seconds between a settings change and its save, and also the interval used
        /// when the timer is re-armed.
        /// </summary>
        private const int SECONDS_TO_SAVE_NOTIFCATION_STATE = 15;
    }
}
