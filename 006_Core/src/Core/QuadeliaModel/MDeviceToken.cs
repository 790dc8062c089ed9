/*
 * SQLite row holding a device token with its feed age limit and full-sync markers for feeds and
 * contacts.
 */
using SQLite;

namespace Core.QuadeliaModel
{
    [SQLite.Table(TABLE)]
    public class MDeviceToken
    {
        public const string TABLE = "MDeviceToken";

        [AutoIncrement, PrimaryKey]
        public long Id { get; set; }
        public string DeviceToken { get; set; }
        public long FullySyncedAt { get; set; }
        public long FeedAgeLimit { get; set; }
        public long ContactFullySyncedAt { get; set; }
    }

}
