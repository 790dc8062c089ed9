/*
 * Responds to any broadcast it receives by wiping both notification caches: the feed id collection
 * in NotificationState, and the per-feed message and picture cache in NotificationStyleGenerator.
 * The next notification is then built only from content added afterwards.
 */
using Android.Content;

namespace App.Droid
{
    /// <summary>
    /// Notification delete intent. Its primary use is to listen to action 
    /// when user removes one or a group of notification, removing those
    /// from our service local maintained cache.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = true)]
    class NotificationBroadcastReceiver : BroadcastReceiver
    {
        
        /// <summary>
        /// This function is called when we detected a Notification remove intent,
        /// meaning the notification is no longer there, so the cached content should be cleared as well.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="intent">Intent.</param>
        public override void OnReceive(Context context, Intent intent)
        {
            // The intent and its action are never inspected, so every broadcast that reaches this
            // receiver clears the caches.
            NotificationState._FeedIds.Clear();
            NotificationStyleGenerator.ClearCachedNotificationContent();
        }
    }
}
