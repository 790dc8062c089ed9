/*
 * Keeps the tasks waiting on each feed so that a refused fetch can fault all of them at once.
 * Register and Unregister edit the shared map under its lock. NotifyFetchFailure copies a feed's
 * list under the lock and faults each waiter outside it. A faulted waiter stays registered until
 * Unregister removes it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Messaging
{
    public partial class GarteviaMessageConsumer
    {
        readonly Dictionary<string, List<TaskCompletionSource<long?>>> _FailureNotifications =
            new Dictionary<string, List<TaskCompletionSource<long?>>>();

        /// <summary>
        /// The task fails when the service refuses a fetch of the feed, so whoever waits on the
        /// feed's history (PageListRefresher.ExpandFetchLimit) learns it will not come.
        /// </summary>
        public void RegisterForFailureNotification(string feed, TaskCompletionSource<long?> waiting)
        {
            lock (_FailureNotifications)
            {
                List<TaskCompletionSource<long?>> list;
                if (!_FailureNotifications.TryGetValue(feed, out list))
                    _FailureNotifications[feed] = list = new List<TaskCompletionSource<long?>>();
                list.Add(waiting);
            }
        }

        public void UnregisterForFailureNotification(string feed, TaskCompletionSource<long?> waiting)
        {
            lock (_FailureNotifications)
            {
                List<TaskCompletionSource<long?>> list;
                // Unknown feeds and waiters that are not in the list are ignored; a list left
                // empty is removed, so the map never keeps a feed with no waiters.
                if (_FailureNotifications.TryGetValue(feed, out list) && list.Remove(waiting) && list.Count == 0)
                    _FailureNotifications.Remove(feed);
            }
        }

        void NotifyFetchFailure(string feed, Exception failure)
        {
            List<TaskCompletionSource<long?>> list;
            lock (_FailureNotifications)
            {
                if (!_FailureNotifications.TryGetValue(feed, out list))
                    return;
                // The copy lets the faults below run without holding the lock while other threads
                // register or unregister; TrySetException leaves any waiter that has already
                // completed unchanged.
                list = new List<TaskCompletionSource<long?>>(list);
            }
            foreach (var waiting in list)
                waiting.TrySetException(failure);
        }
    }
}
