/*
 * Keeps the cloud-storage reminder settings in app preferences and decides when to insert a cloud
 * notification. Each property reads or writes a single preference key and loads the preferences
 * again on every access. The red-dot properties report false once a cloud provider is set, while
 * the data-usage warning works the other way round and only applies when a provider is set.
 * TrySendNotification and UpdateNotificationTimestamp share the last-timestamp key. The first call
 * with no stored value only records the time, and a notification is queued once at least
 * NotificationPeriodDays whole days have passed since that time.
 */
using System;
using System.Threading.Tasks;
using Core.Model;
using Core.Messaging;

namespace Core
{
public static class CloudNotificationViewModel
{
    private const string CloudNotificationPrefKey = "cloud_enable";
    private const string CloudRedDotNotificationPrefKey = "cloud_enable_redDot";
    private const string CloudRedDotAutoScrollPrefKey = "cloud_enable_redDot_autoScroll";
    private const string CloudStorageSpacePrefKey = "CloudStorageSpace";
    private const string CloudStorageWarningPrefKey = "CloudStorageWarning";
    /// <summary>
    /// Holds a millisecond timestamp from CommonUtils.CurrentTimeMillis; TrySendNotification reads
    /// it to space out reminders and writes it again after each insert.
    /// </summary>
    private const string CloudNotificationLastTimestampPrefKey = "cloud_last_timestamp";
    private const bool DefaultEnableNotification = true;
    private const bool DefaultEnableRedDotLatestMessage = true;
    private const bool DefaultEnableRedDotAutoScroll = true;
    /// <summary>
    /// Minimum gap between two reminders in whole days (TimeSpan.Days), so a gap of 4 days 23 hours
    /// still counts as 4 and is skipped.
    /// </summary>
    private const int NotificationPeriodDays = 5;

    public static string LocalizedDialogTitle => Vernacular.Catalog.GetString ("Connect Your Own Cloud");
    public static string LocalizedDialogText => Vernacular.Catalog.GetString ("Do you want to leave without connecting to any cloud?");
    public static string LocalizedDialogDisableNotiText => Vernacular.Catalog.GetString ("Don't show notifications.");
    public static string LocalizedDialogYes => Vernacular.Catalog.GetString ("YES");
    public static string LocalizedDialogNo => Vernacular.Catalog.GetString ("NO");
    public static string LocalizedNotificationText => Vernacular.Catalog.GetString("Connect to cloud storage to save your chat history.");

    public static bool IsEnableNotification {
        get {
            var prefs = AppPreferences.Load ();
            return prefs.Get<bool> (CloudNotificationPrefKey, DefaultEnableNotification);
        }
        set {
            var prefs = AppPreferences.Load ();
            prefs.Edit ().Set (CloudNotificationPrefKey, value).Save ();
        }
    }

    /// <summary>
    /// Reads false while a cloud provider is set, whatever is stored; the setter still saves, so
    /// the stored choice returns if the provider is cleared.
    /// </summary>
    public static bool IsEnableRedDot {
        get {
            if (CloudProvider.Configuration.Provider != null)
                return false;
            var prefs = AppPreferences.Load ();
            return prefs.Get<bool> (CloudRedDotNotificationPrefKey, DefaultEnableRedDotLatestMessage);
        }
        set {
            var prefs = AppPreferences.Load ();
            prefs.Edit ().Set (CloudRedDotNotificationPrefKey, value).Save ();
        }
    }

    public static bool IsEnableRedDotAutoScroll {
        get {
            if (CloudProvider.Configuration.Provider != null)
                return false;
            var prefs = AppPreferences.Load ();
            return prefs.Get<bool> (CloudRedDotAutoScrollPrefKey, DefaultEnableRedDotAutoScroll);
        }
        set {
            var prefs = AppPreferences.Load ();
            prefs.Edit ().Set (CloudRedDotAutoScrollPrefKey, value).Save ();
        }
    }

    /// <summary>
    /// True when no provider is set. With a provider, it is true only if the warning preference is
    /// on and the stored space is nonzero and below the limit, so the default space of 0 gives
    /// false.
    /// </summary>
    public static bool IsEnableRedDotDataUsageWarning {
        get {
            if (CloudProvider.Configuration.Provider != null) {
                var prefs = AppPreferences.Load ();
                var storageSpace = prefs.Get<long> (CloudStorageSpacePrefKey, 0);
                var storageWarningOn = prefs.Get<bool> (CloudStorageWarningPrefKey, false);

                if (storageWarningOn && storageSpace != 0 && storageSpace < 200000000)
                    return true;
                
            } else {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Resets the reminder clock to now, so TrySendNotification waits another full period from this
    /// moment.
    /// </summary>
    public static void UpdateNotificationTimestamp ()
    {
        var prefs = AppPreferences.Load ();
        var currentTimestamp = CommonUtils.CurrentTimeMillis ();
        prefs.Edit ().Set (CloudNotificationLastTimestampPrefKey, currentTimestamp).Save ();
    }

    public static void TrySendNotification ()
    {
        const bool forceNoti = false;

        if (CloudProvider.Configuration.Provider != null)
            return;

        if (!forceNoti && !IsEnableNotification)
            return;

        var prefs = AppPreferences.Load ();
        var currentTimestamp = CommonUtils.CurrentTimeMillis ();
        // Defaulting to the current time makes a missing key look equal to now, and the next check
        // uses that to spot a first run.
        var lastTimestamp = prefs.Get<long> (CloudNotificationLastTimestampPrefKey, currentTimestamp);

        // On a first run, or when the stored value equals this exact millisecond, now is stored as
        // the baseline and nothing is sent, so the first reminder comes a full period later.
        if (lastTimestamp == currentTimestamp) {
            prefs.Edit ().Set (CloudNotificationLastTimestampPrefKey, currentTimestamp).Save ();
            if (!forceNoti)
                return;
        }

        var currentDateTime = CommonUtils.JavaTimestampToDateTime (currentTimestamp);
        var lastDateTime = CommonUtils.JavaTimestampToDateTime (lastTimestamp);

        // Example: last at day 0 12:00 and now at day 5 11:00 gives Days 4, so no reminder is
        // sent; at day 5 12:00 Days is 5 and it goes ahead.
        var delta = currentDateTime - lastDateTime;
        if (!forceNoti && delta.Days < NotificationPeriodDays)
            return;

        // The insert runs inside the message processor with its storage context, and the timestamp
        // is saved only after the insert in the same action, so an exception from InsertObject
        // leaves the old baseline in place.
        Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync ((YeouijuStorageContext storage, Task commit) => {
            // The key joins the type with the timestamp, so each reminder gets its own key.
            var key = $"{NotificationType.Cloud}-{currentTimestamp}";
            var displayText = LocalizedNotificationText;
            // The bold rich text is used for display, and the plain copy goes to DisplayPureText.
            var displayRichText = $"<b>{displayText}</b>";
            Notification noti = new Notification {
                Key = key,
                ReferenceId = -1,
                UpdatedTime = currentTimestamp,
                Type = NotificationType.Cloud,
                DisplayText = displayRichText,
                DisplayPureText = displayText,
                IconHash = null,
                TotalCount = 1,
                UnreadCount = 1,
                Unseen = true
            };
            storage.InsertObject (noti, null);
            prefs.Edit ().Set (CloudNotificationLastTimestampPrefKey, currentTimestamp).Save ();
        });
    }
}
}
