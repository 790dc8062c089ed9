/*
 * Shows the user's notifications. The list reads the latest notifications from shared storage on a
 * background task, both when it is attached and when the event coordinator reports a change. It
 * exposes them as NotificationParams, which wrap each notification with display strings that are
 * never null. Each reload also records a cutoff date in AppPipelineProvider.LastNotificationDate
 * and, past 20 entries, schedules older ones for pruning. Tapping a notification marks it read
 * through the message processor and, once the commit completes, hands it to the platform handler.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text;
using Core.App;
using Core.Model;
using Gartevia;
using Core.Messaging;
using Vernacular;

namespace Core
{
    public class NotificationsViewModel : ViewModel
    {
        public NotificationsViewModelList Notifications;

        public NotificationsViewModel()
        {
            Notifications = new NotificationsViewModelList();
            RegisterViewModel(Notifications);
        }

        /// <summary>
        /// Resets the unread count and seen flag in storage. The handler is called only after the
        /// commit task finishes, so it sees the updated state; an unknown id does nothing and the
        /// handler is not called.
        /// </summary>
        public void NotificationTapped(INotificationsHandler ctx, long id)
        {
            Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction(
                (storage, commit) =>
                {

                    Notification notif = storage.GetObjectById<Notification>(id);
                    if (notif == null)
                        return;

                    notif.UnreadCount = 0;
                    notif.Unseen = false;

                    storage.UpdateObject(notif);

                    ExceptionSupport.DieOnException(commit.ContinueWith(t =>
                         {
                            if (notif.Type == NotificationType.Friend)
                            {
                                GA.TrackEvent(GA.Category.Onboarding, GA.Action.FriendJoinedNotification);
                            }
                            
                             new DispatchAdapter().Invoke(() => ctx.NotificationSelected(notif));
                         }));
                });
        }

        /// <summary>
        /// Resets the stored cutoff date to null before clearing, so the next reload starts without
        /// one.
        /// </summary>
        public static void ClearNotifications()
        {
            AppPipelineProvider.LastNotificationDate = default(long?);
            Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction(
                (store, commit) => ((AppModel.AppStorageContext)store).App.ClearNotifications()
            );
        }

        // Localization
        public string LocalizedNotifications { get { return Catalog.GetString("Notifications", "https://translations.example/2014_June_V1/NotificationsHtmlProvider_145.jpg"); } }
        public string LocalizedEmptyNotifications { get { return Catalog.GetString("Oops! there are no notifications!", "https://translations.example/2014_June_V1/NotificationsHtmlProvider_151.jpg"); } }

        public interface INotificationsHandler : Html.IContextProvider
        {
            void NotificationSelected(Notification notification);
        }
    }

    public class NotificationParams : Notification
    {
        public NotificationParams () : base()
        {
        }

        public long NotificationId
        {
            get { 
                return Id;
            }
        }

        public string NotificationText
        {
            get {
                // Replaces every occurrence of the text "div" in DisplayText; for example, "<div>"
                // becomes "<img src="heart.png">".
                return DisplayText == null ? string.Empty : DisplayText.Replace("div","img src=\"heart.png\"");
            }
        }

        public string NotificationPureName
        {
            get {
                return DisplayPureName == null ? string.Empty : DisplayPureName;
            }
        }

        public string NotificationPureText
        {
            get {
                return DisplayPureText == null ? string.Empty : DisplayPureText;
            }
        }

        /// <summary>
        /// Formats UpdatedTime for display on every read, so the text is relative to when it is
        /// read.
        /// </summary>
        public string NotificationTime
        {
            get {
                return CommonUtils.FormatTimestampPretty(UpdatedTime);
            }
        }
    }

    public class NotificationsViewModelList : ViewModelList<NotificationParams>
    {
        public NotificationsViewModelList() : base(null)
        {
        }

        /// <summary>
        /// Subscribes before the first load, so changes that happen while it loads trigger another
        /// reload.
        /// </summary>
        protected override void OnAttach()
        {
            AppPipelineProvider.Instance.EventCoordinator.NotificationsChanged += NotificationsChanged;
            ReloadNotifications();
        }

        protected override void OnDetach()
        {
            // Unsubscribing here stops a detached list from reloading.
            AppPipelineProvider.Instance.EventCoordinator.NotificationsChanged -= NotificationsChanged;
        }

        private void NotificationsChanged(Object s, EventArgs e)
        {
            ReloadNotifications();
        }

        private async void ReloadNotifications()
        {
            Items = await Task.Run<List<NotificationParams>>(() => {
                List<NotificationParams> result;
                // Only the storage read holds the lock; the cutoff logic below runs without it.
                lock (Shared.Storage) {
                    result = Shared.Storage.App.ListLatestNotifications<NotificationParams>().ToList();
                }
                // Needs at least two entries, since both of the last two UpdatedTime values are
                // read.
                if (result != null && result.Count > 1)
                {
                    long lastValidDate = result[result.Count - 2].UpdatedTime;
                    long lastDate = result[result.Count - 1].UpdatedTime;
                    // Example with 25 entries: the cutoff becomes the UpdatedTime of entry 23
                    // (zero-based), and five seconds later entries are pruned by the UpdatedTime
                    // of entry 24, the last one.
                    if (result.Count > 20)
                    {
                        AppPipelineProvider.LastNotificationDate = lastValidDate;
                        Task.Delay(5000).ContinueWith(t =>
                            Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction(
                                (store, commit) => ((AppModel.AppStorageContext)store).App.PruneNotifications(lastDate)
                            )
                        );
                    }
                    else if (result.Count == 20)
                    {
                        AppPipelineProvider.LastNotificationDate = lastDate;
                    }
                }
                return result;
            });
        }
    }
}
