namespace Core.AppModel {
    using SQLite;

    [Table(Feed.TABLE)]
    public class Feed {
        public const string TABLE = "Feed";

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// Identifier is the row's secondary key, used by the row cache for lookup alongside Id.
        /// </summary>
        [SecondaryKey, Unique]
        public string Identifier { get; set; }

        /// <summary>
        /// Paired with the secondary key, giving a numeric column for quicker key lookups.
        /// </summary>
        [SecondaryKeyQuickIndex]
        public long ShortHash { get; set; }

        [Indexed]
        public string AppFeedIdentifier { get; set; }

        [Indexed]
        public string AppPackageIdentifier { get; set; }


        public string SpecifiedName { get; set; }

        public byte[] SpecifiedThumbnail { get; set; }

        // last time we've fetched feed details, 0L if never
        public long? DetailsTime { get; set; }

        public bool Favorite { get; set; }

        public bool Expired { get; set; }

        // last time an entry within the feed was read
        public long? LastReadTime { get; set; }

        // created via lazy create
        public bool LazyCreate { get; set; }

        // last time the local identity was a member
        public long? MembershipTime { get; set; }

        public bool Muted { get; set; }

        public string Name { get; set; }

        // thumbnail sha1
        public byte[] ThumbnailHash { get; set; }


        // have we fetched the Feed State (unread counts)?
        [Indexed]
        public bool StateFetched { get; set; }


        // most recent state fetch's number of unread items
        public int NumUnread { get; set; }
        /// <summary>
        /// These counts are set by the same state fetch as NumUnread and are only meaningful once
        /// StateFetched is true.
        /// </summary>
        public int NumUnreadPictures { get; set; }
        public int NumUnreadGifs { get; set; }
        public int NumUnreadVideos { get; set; }


        // most recent state fetch's info about membership
        public int MemberCount { get; set; }

        // last time any reaction relevant to this person was received or viewed by the client
        public long? RenderableTime { get; set; }

        public long RenderableObjId { get; set; }

        public long? Picture1Id { get; set; }
        public long? Picture2Id { get; set; }

        public long? Picture1Time { get; set; }
        public long? Picture2Time { get; set; }

        /// <summary>
        /// Computed from Identifier on each read, so it is not stored as a column.
        /// </summary>
        [Ignore]
        public bool IsControl {
            get {
                return WellKnownFeeds.IsControlFeed(this.Identifier);
            }
        }

        // Nearby feed matching

        // When the nearby feed will expire. The next time a nearby feed matching search happens after expiration 
        // and after NearbyUpdateInterval, we will fetch a new nearby feed for this location and set its
        // expiration to NearbyLastUpdate + NearbyExpirationInterval
        public long? NearbyExpiration { get; set; }

        // the time (local time) when the nearby feed was last fetched
        public long NearbyLastUpdate { get; set; }
    }
}
