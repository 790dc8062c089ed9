/*
 * Applies incoming app objects and server feed details to local storage. ContactJoinedProcessor
 * turns a contact's join message into a one-time friend notification. DeleteProcessor hides or
 * removes a referenced object and then repairs its feed's comment count, cached preview pictures,
 * like notification and unread counters. FeedRefresher keeps one TaskCompletionSource per feed key
 * in _PendingFeeds and a queue read by a single background loop started on first use. That loop
 * fetches feed details from the server and hands them to Refresh on the message processor, which
 * rewrites members, default identity, thumbnail, name and favorite state; _PendingFeeds and
 * _WaitUntil are both guarded by a lock on _PendingFeeds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Core.Protocol;
using Core.AppModel;
using Core.Messaging;
using Newtonsoft.Json;
using C5;
using Newtonsoft.Json.Linq;
using System.Web;
using Core.QuadeliaModel;
using System.Threading.Tasks;

namespace Core.App
{
    /// <summary>
    /// Handles a contact-joined object, writing a notification only when neither the identity nor
    /// any identity linked to it has been notified before.
    /// </summary>
    internal class ContactJoinedProcessor : ObjectProcessor
	{
        #region Constructors
        public ContactJoinedProcessor(IMessageProcessor<AppStorageContext> root)
            : base(root)
		{
		}
        #endregion

        public override void ProcessObject(AppStorageContext storage, InFlightObj obj)
        {
            var cj = obj as IContactJoinedObj;

            // An identity string that IdentityApp.Parse rejects is logged and the object dropped,
            // so nothing below runs for malformed principals.
            try
            {
                IdentityApp.Parse(cj.Identity);
            }
            catch (Exception)
            {
                Logger.WriteLine("Bad contact principal {0}", cj.Identity);
                return;
            }
             
            // Stores or refreshes the identity with the join's server timestamp as its app date
            // and marks it alive; the returned record is what the checks below read.
            Identity ident = ContactProcessor.AddOrUpdateIdentity(storage, _Commit, cj.Identity, cj.Name, force_update_time : true, app_date : cj.ServerTimestamp, evidently_alive : true);

            // Cutoff in the same Java-style millisecond form as HasAppDate; a join older than five
            // days by local time produces no notification.
            long fiveDaysAgo = CommonUtils.DateTimeToJavaTimestamp(DateTime.Now.AddDays(-5));    

            // Notifications are only about other people, so owned identities are skipped.
            if(!ident.Owned)
            {
                // Only contacts known before they got the app qualify: DateAdded must be earlier
                // than HasAppDate, so someone added at or after joining, or with no app date, is
                // not announced.
                if(ident.HasAppDate != null && ident.DateAdded < ident.HasAppDate)
                {
                    if(ident.HasAppDate != null && ident.HasAppDate.Value > fiveDaysAgo)
                    {
                        // NotifiedJoined makes this step idempotent; a repeated join object for
                        // the same identity returns here.
                        if(ident.NotifiedJoined)
                           return;
                        
                        // Identities sharing this linking token count as one person, so a flag on
                        // any of them suppresses the notification.
                        var link = storage.GetObjectById<IdentityLink>(ident.LinkingTokenId);

                        foreach(var linkedIdentity in link.LinkedIdentities)
                        {
                            var i = storage.GetObjectByKey<Identity>(linkedIdentity);

                            // if the other caused a notification, don't notify again
                            if(i.NotifiedJoined)
                                return;
                        }

                        // Key has the form "<Friend type>-<identity id>", tying one such
                        // notification to an identity by key.
                        var key = "{0}-{1}".F(NotificationType.Friend, ident.Id);

                        var dispText = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} just joined Omlet. Send them a message!", "{0} is the name of a friend. This shows up in the notifications tab."), cj.Name);

                        // The bold markup wraps the whole formatted sentence, name included.
                        dispText = "<b>{0}</b>".F(dispText);

                        // Starts as a single unread, unseen item stamped with the join's server
                        // time and the contact's thumbnail.
                        var notif = new Notification() 
                            {
                                Key = key,
                                ReferenceId = ident.Id,
                                UpdatedTime = cj.ServerTimestamp,
                                Type = NotificationType.Friend,
                                DisplayText = dispText,
                                IconHash = ident.ThumbnailHash,
                                TotalCount = 1,
                                UnreadCount = 1,
                                Unseen = true
                            };

                        storage.InsertObject(notif);

                        // This flag, saved after the notification is inserted, is what the checks
                        // above test on later joins for this identity or its linked ones.
                        ident.NotifiedJoined = true;

                        storage.UpdateObject(ident);
                    }
                }
            }
        }	

	}

    /// <summary>
    /// Applies a delete object to the object it references: when someone other than a local
    /// identity deletes an object authored by a local identity, the object is only flagged Deleted;
    /// otherwise it is removed and its feed's bookkeeping is repaired.
    /// </summary>
    internal class DeleteProcessor : ObjectProcessor
    {
        #region Constructors
        public DeleteProcessor(IMessageProcessor<AppStorageContext> root)
            : base(root)
        {
        }
        #endregion

        public override void ProcessObject(AppStorageContext storage, InFlightObj obj)
        {
            var delObj = obj as IDeleteObj;

            // A delete without a target is ignored.
            if(delObj.ReferenceId == null)
                return ;

            // if the obj is too old from the time of deletion, don't apply

            long now = JavaMilliTime.Now;
            // 48*60*60*1000 = 172,800,000 ms, so deletes whose server time is more than two days
            // before now are dropped; a ServerTimestamp of zero or less skips this age check.
            long maxDeletionAge = now - 48*60*60*1000;

            if(delObj.ServerTimestamp > 0 && delObj.ServerTimestamp < maxDeletionAge)
                 return;

            // The base processing runs before the target lookup, so it also runs for deletes that
            // are postponed below.
            base.ProcessObject(storage, obj);

            var picObj = storage.GetObjectByKey<DbObj>(delObj.ReferenceId);

            if (null == picObj)
            {
                // The target has not arrived yet, so the delete is handed to
                // DelayProcessingForDependency with the target's key instead of being applied now.
                DelayProcessingForDependency(delObj.ReferenceId);
                return;
            }

            var deleteeIdentity = storage.GetObjectById<Identity>(delObj.SenderId);

            var objAuthorIdentity = storage.GetObjectById<Identity>(picObj.SenderId);

            // Deleter not owned and author owned: the local copy is kept with Deleted set, and
            // none of the feed bookkeeping below runs. Every other combination falls through to a
            // real delete.
            if(!storage.Messaging.OwnedIdentities.Contains(deleteeIdentity.Principal))
            {
                if(storage.Messaging.OwnedIdentities.Contains(objAuthorIdentity.Principal))
                {
                    picObj.Deleted = true;

                    storage.UpdateObject(picObj, typeof(DbObj));

                    return;
                }
            }

            // Removing a comment lowers its parent's CommentCount by one, never below zero; a null
            // ParentId is looked up as -1.
            if (picObj.Type == "comment" )
            {
               var parent = storage.GetObjectById<DbObj>(picObj.ParentId ?? -1);

                if(null != parent)
                {
                   if(parent.CommentCount > 0)
                   {
                        parent.CommentCount -= 1;
                        storage.UpdateObject(parent);
                   }
                   else
                   {
                       Logger.WriteLine("The comment count was too low!!");
                   }
                }
                else
                {
                    Console.WriteLine("The comment's parent is missing! Was it deleted?");
                }
            }

            // The delete happens before UpdateFeedRenderables, which flushes and then re-queries
            // the feed's latest objects.
            storage.DeleteObject(picObj, typeof(DbObj));

            var feed = storage.GetObjectById<Feed>(picObj.FeedId);

            // The feed caches its latest renderable and its two latest pictures; they are
            // recomputed only when the deleted object is one of them.
            if(feed.RenderableObjId == picObj.Id || (feed.Picture1Id == picObj.Id && feed.Picture1Id != null) || (feed.Picture2Id == picObj.Id && feed.Picture2Id != null))
            {
                UpdateFeedRenderables(storage, feed);
            }


            // if we have no likes, no notifications because this item couldn't possibly have any
            if(null != picObj.Likes && picObj.Likes.Count > 0)
            {
                DeleteNotificationsForDeletedObj(storage, picObj);
            }

            // Runs for every real delete, after the like notification cleanup.
            DecrementFeedUnreadTimes(storage, feed, picObj);
        }

        /// <summary>
        /// Removes the like notification keyed "&lt;Like type&gt;-&lt;object id&gt;" for the
        /// deleted object; pending changes are flushed first and the lookup runs under the storage
        /// lock.
        /// </summary>
        private void DeleteNotificationsForDeletedObj(AppStorageContext storage, DbObj inFlightObj)
        {
            storage.FlushChanges();

            string key = "{0}-{1}".F(NotificationType.Like, inFlightObj.Id);
           
            var existing = storage.Locked(sc=>sc.GetObjectByKey<Notification>(key));

            if (null != existing)
                storage.DeleteObject(existing);

            // counts are reset so we don't need to decrement like counts on notifs
        }


        /// <summary>
        /// Adjusts the feed's unread counter for the object's type, but only when the object is at
        /// or after LastReadTime. Example: with LastReadTime 1000, a picture at 1500 leads to
        /// ResetUnreadPictureCount(feed.Id, 1), while one at 900 leads to no call. "picture",
        /// "animated_gif" and "video" have their own counters; any other type uses the general one.
        /// </summary>
        public static void DecrementFeedUnreadTimes(AppStorageContext storage, Feed feed, DbObj obj)
        {
            // if we don't have a lrt we never read this feed anyway
            if(feed.LastReadTime != null && feed.LastReadTime <= obj.ServerTimestamp)
            {
                if (obj.Type == "picture")
                {
                    storage.App.ResetUnreadPictureCount(feed.Id, 1);
                } else
                if (obj.Type == "animated_gif")
                {
                    storage.App.ResetUnreadGifCount(feed.Id, 1);
                } else

                if (obj.Type == "video")
                {
                    storage.App.ResetUnreadVideoCount(feed.Id, 1);
                } else
                {
                    storage.App.ResetUnreadCount(feed.Id, feed.LastReadTime ?? CommonUtils.CurrentTimeMillis(), 1);
                }
            }
        }


        /// <summary>
        /// Recomputes the feed's cached renderable and up to two latest pictures from storage, then
        /// saves the feed.
        /// </summary>
        public static void UpdateFeedRenderables(AppStorageContext storage, Feed feed)
        {
            // Flushing first lets the queries below see pending changes, such as a delete just
            // made by the caller.
            storage.FlushChanges();

            // All cached fields are cleared up front, so when fewer objects remain than before,
            // none of the old ids survive.
            feed.RenderableTime = null;
            feed.RenderableObjId = 0;
              
            feed.Picture1Id = null;
            feed.Picture1Time = null;
            feed.Picture2Id = null;
            feed.Picture2Time = null;

            var newRenderable = storage.App.GetLatestRenderable(feed);

            if (null == newRenderable)
            {
                feed.RenderableTime = null;
                feed.RenderableObjId = 0;
            }
            else
            {
                feed.RenderableTime = newRenderable.ServerTimestamp;
                feed.RenderableObjId = newRenderable.Id;
            }

            // With a single picture only Picture1 is set and Picture2 stays cleared.
            var pics = storage.App.GetTwoLatestPictures(feed);

            if (pics.Count > 0)
            {
                feed.Picture1Id = pics[0].Id;
                feed.Picture1Time = pics[0].ServerTimestamp;

                if (pics.Count > 1)
                {
                    feed.Picture2Id = pics[1].Id;
                    feed.Picture2Time = pics[1].ServerTimestamp;
                }
            }

            storage.UpdateObject(feed);
        }
    }

    /// <summary>
    /// Runs feed-details fetches one at a time through a background loop and collapses concurrent
    /// requests for the same feed into one shared task.
    /// </summary>
    public class FeedRefresher
    {
        #region Members

        // we might have more than one request for the same feed at the same time; make sure that this is not the case

        private readonly static Dictionary<string, TaskCompletionSource<bool>> _PendingFeeds = new Dictionary<string, TaskCompletionSource<bool>>();

        #endregion

        #region Class Methods


        /// <summary>
        /// The loop starts the first time RefreshAsync reads Value and then runs without end.
        /// </summary>
        static readonly Lazy<Task> Worker = new Lazy<Task>(() => Task.Run(()=>RefreshWorker()));

        /// <summary>
        /// Feed keys waiting for a fetch; a key can be queued more than once, since RefreshAsync
        /// enqueues on every call.
        /// </summary>
        static readonly AsyncProducerConsumerCollection<string> _Queue = new AsyncProducerConsumerCollection<string>();

        private async static void RefreshWorker()
        {
            Logger.WriteLine("Feed refresher starting");
  
            // Each pass takes one key and fetches it only if _PendingFeeds still holds a task for
            // it. Example: two RefreshAsync calls for "f" before the loop reaches it queue "f"
            // twice but share one task; the first pass fetches and removes it, and the second
            // finds no entry and skips.
            while (true)
            {
                var next = await _Queue.Take();

                if (null == next)
                {
                    Logger.WriteLine("Null feed key requested in feed refresher!");
                    continue;
                }

                Task[] waitFor = null;
                TaskCompletionSource<bool> task;

                lock (_PendingFeeds)
                {
                    // Snapshot of the tasks registered through BlockUntilAndClear, taken under the
                    // same lock that guards the list.
                    if (_WaitUntil.Count > 0)
                        waitFor = _WaitUntil.ToArray();

                    if (!_PendingFeeds.TryGetValue(next, out task))
                    {
                        continue;
                    }
                }

                // While any registered task is unfinished, the refresh is cancelled rather than
                // delayed: its entry is removed and callers see a cancelled task. Once all
                // snapshot tasks are done they are removed, and if more were registered in the
                // meantime this refresh is cancelled as well.
                if (null != waitFor)
                {
                    bool stillRunning = false;

                    foreach (var pending in waitFor)
                    {
                        if (!pending.IsCompleted)
                            stillRunning = true;
                    }

                    lock (_PendingFeeds)
                    {
                        if (stillRunning)
                        {
                            _PendingFeeds.Remove(next);
                            task.SetCanceled();
                            continue;
                        }

                        foreach (var finished in waitFor)
                        {
                            _WaitUntil.Remove(finished);
                        }

                        if (_WaitUntil.Count > 0)
                        {
                            _PendingFeeds.Remove(next);
                            task.SetCanceled();
                            continue;
                        }
                    }
                }

                try
                {
                    // The server call runs outside the lock, so new requests can be registered
                    // while it is in flight.
                    var details = await Pipeline.SharedInstance.Client.PostAsync<YJFeedDetails>("/a/api/0/details", new YJFeedReference() { Feed = next });

                    // Storage changes happen on the message processor through Refresh, and
                    // favorites listeners are notified once the commit task finishes.
                    // ProcessActionAsync is not awaited, so the caller's task below completes with
                    // true as soon as the action is handed over.
                    Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
                    {
                        FeedRefresher.Refresh((AppStorageContext)storage, commit, details);
                        commit.ContinueWith(t =>
                            {
                                AppPipelineProvider.Instance.EventCoordinator.NotifyFavoritesChanged();
                            });
                    });

                    lock (_PendingFeeds)
                    {
                        // The entry is removed under the lock before the task completes, so a
                        // RefreshAsync call after this point creates a new task.
                        _PendingFeeds.Remove(next);
                        task.SetResult(true);
                    }
                }
                catch (YeouijuException e)
                {
                    var client = Pipeline.SharedInstance.Client;

                    // A 4xx status ends the refresh with false and records the feed locally; other
                    // statuses and all other exceptions fault the caller's task instead.
                    if (e.Status >= 400 && e.Status < 500)
                    {
                        Logger.WriteLine("Feed list refresher permanently failed ({1}) for {0}", next, e.Status);

                        client.MessageProcessor.ProcessActionAsync((storage, commit) =>
                            {
                                var feed = storage.GetObjectByKey<Feed>(next);
                                // Lazily created feeds are left untouched here.
                                if(feed.LazyCreate)
                                {
                                    Logger.WriteLine("=== FEED REFRESH CALLED FOR LAZY CREATED FEED, SKIPPING ===");
                                    return;
                                }
                                // Marks the feed as fetched even though no details came back, and
                                // clears ShouldSync on its state if one exists.
                                feed.StateFetched = true;

                                storage.UpdateObject(feed);

                                var state = storage.GetObjectByKey<MFeedState>(next);

                                if (null != state)
                                {
                                    state.ShouldSync = false;
                                    storage.UpdateObject(state);
                                }

                                // we definitely don't have access to _state_ on a 403 response

                                if (e.Status == 403)
                                {
                                    // A 403 additionally clears the state's default identity and
                                    // removes every current member row of the feed.
                                    if (null != state)
                                    {
                                        state.DefaultIdentity = null;
                                        storage.UpdateObject(state);
                                    }

                                    foreach (var mem in ((AppStorageContext)storage).App.MembersForFeed(feed))
                                    {
                                        storage.DeleteObject(mem);
                                    }
                                }
                            });

                        lock (_PendingFeeds)
                        {
                            _PendingFeeds.Remove(next);
                            task.SetResult(false);
                        }
                    }
                    else
                    {
                        lock (_PendingFeeds)
                        {
                            _PendingFeeds.Remove(next);
                            task.SetException(e);
                        }
                    }
                }
                catch (Exception re)
                {
                    lock (_PendingFeeds)
                    {
                        _PendingFeeds.Remove(next);
                        task.SetException(re);
                    }
                }
            }
        }

        /// <summary>
        /// Tasks registered by BlockUntilAndClear; the worker removes them once every task in a
        /// snapshot has completed, and all access is under the _PendingFeeds lock.
        /// </summary>
        private static readonly List<Task> _WaitUntil = new List<Task>();


        /// <summary>
        /// Returns the feed's pending task, creating one if none exists, so concurrent callers
        /// share one result: true after a fetch, false after a 4xx, otherwise cancelled or faulted.
        /// The finally block queues the key and touches the worker on every path except the catch,
        /// where the returned task already carries the exception.
        /// </summary>
        internal static Task RefreshAsync(string feedIdentifier)
        {
            bool written = false;

            try
            {
                lock (_PendingFeeds)
                {
                    // don't ask if we're awaiting this
                    TaskCompletionSource<bool> source;

                    if (_PendingFeeds.TryGetValue(feedIdentifier, out source))
                    {
                        return source.Task;
                    }

                    _PendingFeeds[feedIdentifier] = (source = new TaskCompletionSource<bool>());

                    return source.Task;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine("Failed to add feed {0} for refreshing! {1}", feedIdentifier, e);

                written = true;

                var taskSource = new TaskCompletionSource<bool>();

                taskSource.SetException(e);

                return taskSource.Task;
            }
            finally
            {
                // Runs after the return value is chosen, including when an existing task was
                // returned, so duplicate keys are queued and later skipped by the worker.
                if(!written)
                    _Queue.Add(feedIdentifier);

                // Reading Value starts the worker loop on the first call.
                var enforceUnused = Worker.Value;
            }
        }


        /// <summary>
        /// Registers a task that must finish before refreshes run again; keys dequeued while it is
        /// unfinished have their refresh cancelled.
        /// </summary>
        public static void BlockUntilAndClear(Task finished)
        {
            lock (_PendingFeeds)
            {
                _WaitUntil.Add(finished);
            }
        }

        /// <summary>
        /// Applies fetched feed details on the message processor thread, which CheckProcessorThread
        /// checks, after making sure the feed and its state exist.
        /// </summary>
        internal static void Refresh(AppStorageContext storage, Task commit, YJFeedDetails details)
        {
            GarteviaMessageProcessor.CheckProcessorThread(storage);          

            YeouijuMessageConsumer.EnsureFeedAndState(storage, details.Feed);

            var feed = storage.GetObjectByKey<Feed>(details.Feed);

            if(null == feed)
            {
                Logger.WriteLine("SEVERE: feed to be refreshed is not yet available!!!!");
                return;
            }

            // replace the stored members with the ones in the list

            if (null != details.Members)
            {
                // A member list in the details replaces the stored one wholesale, expired members
                // included; a null list leaves members alone.
                foreach (var mem in storage.App.MembersForFeedIncludingExpired(feed))
                {
                    storage.DeleteObject(mem);
                }

                feed.MemberCount = 0;

                storage.UpdateObject(feed);

                foreach (var imem in details.Members)
                {
                    // Each member identity is created or updated with the details' timestamp as
                    // app date, then linked to the feed; a missing timestamp links at 0.
                    Identity idn = ContactProcessor.AddOrUpdateIdentity(storage, commit, imem.Identity, 
        
                                                        app_date : details.Timestamp);

                    storage.App.AddIdentityToFeed(idn, feed, details.Timestamp ?? 0L);
                }

                // ensure default identity vaguely sane

                var feed_state = storage.GetObjectByKey<MFeedState>(feed.Identifier);  

                // The default identity is kept only if it is owned and still among the new
                // members; otherwise the first owned identity for the feed takes its place, or it
                // stays null when there is none.
                if (null != feed_state && null != feed_state.DefaultIdentity)
                {
                    var idn = storage.GetObjectByKey<Identity>(feed_state.DefaultIdentity);

                    if(!idn.Owned)
                        feed_state.DefaultIdentity = null;
                }

                if (details.Members.All(x => x.Identity != feed_state.DefaultIdentity))
                {
                    feed_state.DefaultIdentity = null;                    
                }

                if (null == feed_state.DefaultIdentity)
                {
                    var possibleDefaults = storage.App.OwnedIdentitiesForFeed(feed.Id);

                    if (possibleDefaults.Count > 0)
                        feed_state.DefaultIdentity = possibleDefaults[0].Principal;

                    storage.UpdateObject(feed_state);
                }
            }

            // A server thumbnail needs a hash and a source, and its blob source is then registered
            // as JPEG; otherwise the thumbnail hash is generated from the feed.
            if (details.Thumbnail != null && details.Thumbnail.Hash != null && null != details.Thumbnail.Brl)
            {
                var h = details.Thumbnail.Hash;
                feed.SpecifiedThumbnail = h;
                
                feed.ThumbnailHash = h;

                storage.Blob.EnsurePermanentBlobSource(details.Thumbnail.Hash, details.Thumbnail.Brl, "image/jpeg");
            }
            else
            {
                feed.SpecifiedThumbnail = null;
                feed.ThumbnailHash = ActionUtility.GenerateThumbnailHashForFeed(storage, feed, false);
            }

            // An empty or missing name falls back to a generated one, and SpecifiedName stays null
            // in that case.
            if (string.IsNullOrEmpty(details.Name))
            {
                feed.SpecifiedName = null;
                feed.Name = ActionUtility.GenerateNameForFeed(storage, feed, false);
            }
            else
            {
                var n = details.Name;
                feed.SpecifiedName = n;
                feed.Name = n;
            }
				
            feed.Expired = false;
            feed.MembershipTime = feed.DetailsTime = details.Timestamp;
            feed.StateFetched = true;
            // Without a member list the count is set to -1337 rather than left unchanged.
            feed.MemberCount = details.Members != null ? details.Members.Count : -1337;
            feed.Favorite = details.IsFavorite;

			// A null Mute leaves the current Muted value.
			if(details.Mute != null)
            	feed.Muted = details.Mute.Value;

            storage.UpdateObject(feed);

            // The favorite record keyed "feed-<identifier>" is replaced rather than updated, with
            // the server's flag and timestamp, or the current time when the details carry none.
            string key = "{0}-{1}".F("feed", feed.Identifier); 

            var favThing = storage.GetObjectByKey<FavoriteThing>(key);

            if(null != favThing)
                storage.DeleteObject(favThing);

            {
                var favoriteThingId = new FavoriteThing()
                    {
                        Key = key,
                        IsFavorite = details.IsFavorite,
                        Timestamp = details.Timestamp ?? JavaMilliTime.Now

                    };

                storage.InsertObject(favoriteThingId);
            }

            // FavoriteFeed rows mirror IsFavorite: one is inserted if missing for a favorite, and
            // an existing one is removed otherwise.
            if (details.IsFavorite)
            {
                if (null == storage.GetObjectByKey<FavoriteFeed>(feed.Id))
                    storage.InsertObject(new FavoriteFeed() { FeedId = feed.Id });
            }
            else
            {
                var ff = storage.GetObjectByKey<FavoriteFeed>(feed.Id);

                if (null != ff)
                    storage.DeleteObject(ff);
            }
        }
        #endregion

    }
}
