/*
 * Controls how far back a feed's page history is fetched. SetOldestLimit and ExpandFetchLimit run
 * as storage actions on the message processor. They mark MPageState rows as ShouldFetch, hand
 * those rows to the message consumer, and call RefreshAsync when the feed's page list itself needs
 * syncing. ExpandFetchLimit returns a task that ends in one of three ways: with the timestamp of
 * the first page it queued once that page is processed, with null when there is nothing to do, or
 * through the consumer's failure registration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.AppModel;
using Core.Messaging;
using Core.Protocol;
using Core.QuadeliaModel;

namespace Core.App
{
	public partial class PageListRefresher
	{
		private static readonly Dictionary<string, TaskCompletionSource<string>> _PendingFeeds = new Dictionary<string, TaskCompletionSource<string>>();
		/// <summary>
		/// Lazy starts RefreshWorker on Task.Run at most once, on the first read of Worker.Value.
		/// </summary>
		private static readonly Lazy<Task> Worker = new Lazy<Task>(() => Task.Run(RefreshWorker));
		private static readonly AsyncProducerConsumerCollection<string> _Queue = new AsyncProducerConsumerCollection<string>();

		public static void SetOldestLimit(string feed, long oldest)
		{
			Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
			{
				// Negative limits are clamped to 0, the lowest timestamp used here.
				if (oldest < 0) oldest = 0;

				var state = storage.GetObjectByKey<MFeedState>(feed);
				// Only a lower limit changes anything. With OldestToFetch 500, a request for 600
				// returns with no change.
				if (state.OldestToFetch <= oldest) return;

				// Ensure that we don't fetch pages into already-marked areas...
				storage.FlushChanges();

				state.OldestToFetch = oldest;
				// If the oldest discovered page is newer than the new limit, pages in between are
				// not yet known, so the page list must be synced.
				if (state.OldestDiscovered > oldest)
					state.ShouldSync = true;

				storage.UpdateObject(state);

				// Pages already discovered at or after the new limit that are incomplete and not
				// yet flagged are flagged here and queued with the consumer.
				var discovered = storage.DatabaseConnection.Table<MPageState>().Where(x => x.ShouldFetch == false && x.FeedKey == feed && x.Timestamp >= oldest && x.Complete == false).ToList();
				foreach (var it in discovered)
				{
					it.ShouldFetch = true;
					storage.UpdateObject(it);
				}

				Pipeline.SharedInstance.Client.MessageConsumer.AddDiscoveredPages(discovered);

				if (state.ShouldSync)
					ExceptionSupport.IgnoreExceptions(PageListRefresher.RefreshAsync(feed, false, null), true);
			});
		}

		/// <summary>
		/// Turns the page-key task into the caller's timestamp task. Errors are copied over, and a
		/// null key gives null.
		/// </summary>
		static void RegisterForProcessedNotification(Task<string> t, TaskCompletionSource<long?> tcs)
		{
			if (tcs.TrySetErrorsFromTask(t)) return;

			if (t.Result == null)
			{
				tcs.TrySetResult(null);
				return;
			}

			Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction((storage, commit) =>
			{
				var state = storage.GetObjectByKey<MPageState>(t.Result);

				if (state == null)
				{
					Logger.WriteLine("PageState has been deleted during page sync!!");
					tcs.TrySetResult(null);
					return;
				}

				// A page counts as processed when Next is set and no hole bit is set. Otherwise
				// the result waits for the processor's trigger on that page.
				if (state.Next != 0 && (state.Holes == null || new BitArray(state.Holes).AllBitsClear()))
					tcs.TrySetResult(PageTimeKey.Parse(t.Result).Timestamp);
				else
					Pipeline.SharedInstance.Client.MessageProcessor.AddPageSawObjTrigger(t.Result, () => tcs.TrySetResult(PageTimeKey.Parse(t.Result).Timestamp));
			});
		}

		public static MPageState GetNextPendingPage(YeouijuStorageContext storage, string feedIdentifier)
		{
			// Pending means flagged for fetch while Next is still 0. The matching row is then
			// reloaded by Id through the storage context.
			var pending_state = storage.DatabaseConnection.Table<MPageState>()
				.Where(x => x.ShouldFetch && x.FeedKey == feedIdentifier && x.Next == 0)
				.OrderBy(x => x.Failures)
				.OrderByDescending(x => x.Timestamp)
				.FirstOrDefault();

			return pending_state == null ? null : storage.GetObjectById<MPageState>(pending_state.Id);
		}

		public static MPageState GetNextUnfetchedPage(YeouijuStorageContext storage, string feedIdentifier)
		{
			// Picks the newest page that is neither flagged for fetch nor complete.
			var unfetched_state = storage.DatabaseConnection.Table<MPageState>()
				.Where(x => x.ShouldFetch == false && x.FeedKey == feedIdentifier && x.Complete == false)
				.OrderByDescending(x => x.Timestamp)
				.FirstOrDefault();

			return unfetched_state == null ? null : storage.GetObjectById<MPageState>(unfetched_state.Id);
		}

		public static bool IsFullHistorySynced(string feedIdentifier)
		{
			var feed_state = Shared.Storage.Locked(sc => sc.GetObjectByKey<MFeedState>(feedIdentifier));
			return feed_state != null && feed_state.FullHistorySynced;
		}

		public static Task<long?> ExpandFetchLimit(string feedIdentifier)
		{
			var long_tcs = new TaskCompletionSource<long?>();
			var tcs = new TaskCompletionSource<string>();

			// The failure registration is removed as soon as long_tcs completes, whatever the
			// outcome.
			Pipeline.SharedInstance.Client.MessageConsumer.RegisterForFailureNotification(feedIdentifier, long_tcs);
			long_tcs.Task.ContinueWith(t => Pipeline.SharedInstance.Client.MessageConsumer.UnregisterForFailureNotification(feedIdentifier, long_tcs), TaskContinuationOptions.ExecuteSynchronously);
			// Once a page key (or null) is set on tcs, waiting switches to that page's processing.
			tcs.Task.ContinueWith(t => RegisterForProcessedNotification(t, long_tcs), TaskContinuationOptions.ExecuteSynchronously);

			Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction((storage, commit) =>
			{
				var feed = storage.GetObjectByKey<Feed>(feedIdentifier);
				if (feed == null)
				{
					long_tcs.TrySetResult(null);
					return;
				}

				if (feed.LazyCreate)
				{
					Logger.WriteLine("==== EXPAND FETCH LIMIT FOR LAZY FEED, SKIPPING ====");
					long_tcs.TrySetResult(null);
					return;
				}

				storage.FlushChanges();

				var state = storage.GetObjectByKey<MFeedState>(feedIdentifier);
				if (state == null)
				{
					Logger.WriteLine("==== MISSING FEED STATE ====");
					long_tcs.TrySetResult(null);
					return;
				}

				// OldestDiscovered at long.MaxValue means no page is known yet. The refresh runs
				// after this action commits and resolves tcs itself.
				if (state.OldestDiscovered == long.MaxValue)
				{
					state.ShouldSync = true;
					storage.UpdateObject(state);

					ExceptionSupport.IgnoreExceptions(commit.ContinueWith(t => PageListRefresher.RefreshAsync(feedIdentifier, true, tcs)), true);
					return;
				}

				var pending_state = GetNextPendingPage(storage, state.Key);
				// A pending page with no failures is queued again before any new pages are
				// flagged.
				if (pending_state != null && pending_state.Failures == 0)
				{
					tcs.TrySetResult(pending_state.Key);
					Pipeline.SharedInstance.Client.MessageConsumer.AddDiscoveredPages(new [] { pending_state }.ToList());
					return;
				}

				var unfetched_state = GetNextUnfetchedPage(storage, state.Key);
				// Nothing unfetched remains and discovery has reached timestamp 0. A failed
				// pending page is retried, or else the feed is marked fully synced and the result
				// is null.
				if (unfetched_state == null && state.OldestDiscovered == 0)
				{
					if (pending_state != null)
					{
						tcs.TrySetResult(pending_state.Key);
						Pipeline.SharedInstance.Client.MessageConsumer.AddDiscoveredPages(new[] { pending_state }.ToList());
						return;
					}

					state.FullHistorySynced = true;
					storage.UpdateObject(state);

					tcs.TrySetResult(null);
					return;
				}

				// Discovered pages are exhausted but older history may exist, so the page list is
				// synced after commit.
				if (unfetched_state == null)
				{
					state.ShouldSync = true;
					storage.UpdateObject(state);

					commit.ContinueWith(t => ExceptionSupport.IgnoreExceptions(PageListRefresher.RefreshAsync(feedIdentifier, true, tcs), true));
					return;
				}

				// Up to four of the newest unfetched pages are flagged. With timestamps 900, 800,
				// 700 and 600, OldestToFetch becomes 600 and tcs gets the key of the page at 900.
				var unfetched = storage.DatabaseConnection.Table<MPageState>().Where(x => x.ShouldFetch == false && x.FeedKey == state.Key && x.Complete == false).OrderByDescending(x => x.Timestamp).Take(4).ToList();
				foreach (var it in unfetched)
				{
					it.ShouldFetch = true;
					storage.UpdateObject(it);
				}

				state.OldestToFetch = unfetched[unfetched.Count - 1].Timestamp;
				storage.UpdateObject(state);

				tcs.TrySetResult(unfetched[0].Key);

				Pipeline.SharedInstance.Client.MessageConsumer.AddDiscoveredPages(unfetched);
			});

			return long_tcs.Task;
		}
	}
}
