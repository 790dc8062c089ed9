/*
 * A persisted feed row records how far its messages are synced from the service, which fetches are
 * still pending as bit flags in FetchMask, its acceptance state, and its display and unread data.
 * Acceptance is stored as a long and converted from service strings by AcceptanceFromString, and
 * the enable and disable push properties give back strings from the same set. Identifier is
 * decoded to an LDFeed on demand and cached until it changes. A new row starts with an empty
 * service range just below a split five days back, with every fetch flag set except FETCH_OLDER.
 */
using System;
using System.Runtime.Serialization;
using Gartevia;
using SQLite;


namespace Core.Model
{
    [Table(TABLE)]
    public partial class Feed
    {
        public const string TABLE = "MFeed";

        /// <summary>
        /// Bit flags combined with | in FetchMask; test one with (FetchMask &amp;
        /// FETCH_NEED_MEMBERS) != 0 and clear it with FetchMask &amp; ~FETCH_NEED_MEMBERS.
        /// </summary>
        public const long FETCH_NEED_NEWER = 1;     // True if we need to fetch newer messages than exist
                                                    // locally (i.e. newest_local < newest_from_primary).
        public const long FETCH_NEED_STATE = 2;     // True if we are pushing before and after states and
                                                    // need to reach a base state from which to calculate the 
                                                    // new after states.
        public const long FETCH_NEED_DETAILS = 4;   // True if we need to update the whole model for the
                                                    // feed, including the description.
        public const long FETCH_NEED_LAST_READ = 8; // True if we need to fetch the latest readers for the
                                                    // feed.
        public const long FETCH_NEED_MEMBERS = 16;  // True if we need to fetch the list of members
                                                    // for the feed.
        public const long FETCH_OLDER = 32;         // True if we need to fetch older messages for this feed

        /// <summary>
        /// Acceptance states stored in the Acceptance column; PROVISIONAL is 0, so a new Feed whose
        /// Acceptance is never set reads as provisional.
        /// </summary>
        public const long PROVISIONAL = 0;
        public const long ACCEPTED = 1;
        public const long PUSH_ENABLED = 2;
        public const long REMOVED = 3;
        public const long RESTRICTED = 4;
        public const long RESTRICTED_PUSH = 5;
        public const long BLOCKED = 6;

        /// <summary>
        /// Service strings for the states above, mapped one to one by AcceptanceFromString.
        /// </summary>
        public const string PROVISIONAL_STRING = "No";
        public const string ACCEPTED_STRING = "Yes";
        public const string PUSH_ENABLED_STRING = "Push";
        public const string REMOVED_STRING = "Removed";
        public const string RESTRICTED_STRING = "Restricted";
        public const string RESTRICTED_PUSH_STRING = "RestrictedPush";
        public const string BLOCKED_STRING = "Blocked";

        // Technical details -- how we synchronize with the cloud

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }               

        public string Kind { get; set; }

        [SecondaryKey]
        public string Identifier { get; set; }

        [SecondaryKeyQuickIndex]
        public long ShortHash { get; set; }


        /// <summary>
        /// Starts one below OldestFromService, so a new feed's range has newest &lt; oldest and
        /// covers no messages yet; with split S, oldest is S and newest is S - 1.
        /// </summary>
        private long _NewestFromService = _InsertFetchSplit - 1;
        public long NewestFromService
        {
            get
            {
                return _NewestFromService;
            }
            set
            {
                _NewestFromService = value;
            }
        }

        private long _OldestFromService = _InsertFetchSplit;
        public long OldestFromService
        {
            get
            {
                return _OldestFromService;
            }
            set
            {
                _OldestFromService = value;
            }
        }

        public long ApproximateDirtyTime { get; set; }

        /// <summary>
        /// 1|2|4|8|16 = 31, so a new feed needs everything fetched, while FETCH_OLDER (32) stays
        /// clear until it is set.
        /// </summary>
        private long _FetchMask = FETCH_NEED_NEWER | FETCH_NEED_STATE | FETCH_NEED_DETAILS | FETCH_NEED_LAST_READ | FETCH_NEED_MEMBERS;

        [Indexed]
        public long FetchMask
        {
            get
            {
                return _FetchMask;
            }
            set
            {
                _FetchMask = value;
            }
        }


        public static long AcceptanceFromString(string acceptance)
        {
            // Null and any unrecognised string both fall back to PUSH_ENABLED; matching is exact
            // and case-sensitive, so "yes" gives PUSH_ENABLED, not ACCEPTED.
            if (acceptance == null) return PUSH_ENABLED;
            else if (acceptance == PROVISIONAL_STRING) return PROVISIONAL;
            else if (acceptance == ACCEPTED_STRING) return ACCEPTED;
            else if (acceptance == PUSH_ENABLED_STRING) return PUSH_ENABLED; 
            else if (acceptance == REMOVED_STRING) return REMOVED; 
            else if (acceptance == RESTRICTED_STRING) return RESTRICTED; 
            else if (acceptance == RESTRICTED_PUSH_STRING) return RESTRICTED_PUSH; 
            else if (acceptance == BLOCKED_STRING) return BLOCKED;
            else return PUSH_ENABLED;
        }

        [IgnoreColumn]
        public bool IsPushEnabled
        {
            get { return IsPushEnabledValue(Acceptance); }
        }

        /// <summary>
        /// True for the two push states only; ACCEPTED, RESTRICTED and the rest return false.
        /// </summary>
        public static bool IsPushEnabledValue(long acceptance)
        {
            return (acceptance == PUSH_ENABLED || 
                acceptance == RESTRICTED_PUSH);
        }

        /// <summary>
        /// Keeps any restriction when push is turned on: RESTRICTED or RESTRICTED_PUSH yield
        /// "RestrictedPush" and every other state yields "Push", which AcceptanceFromString maps
        /// back to RESTRICTED_PUSH or PUSH_ENABLED.
        /// </summary>
        [IgnoreColumn]
        public string AcceptanceToEnablePush
        {
            get
            {
                if (Acceptance == RESTRICTED || Acceptance == RESTRICTED_PUSH)
                {
                    return RESTRICTED_PUSH_STRING;
                }
                else
                {
                    return PUSH_ENABLED_STRING;
                }
            }
        }

        /// <summary>
        /// Mirror of AcceptanceToEnablePush: restricted states yield "Restricted", and all others,
        /// BLOCKED and PROVISIONAL included, yield "Yes" (ACCEPTED).
        /// </summary>
        [IgnoreColumn]
        public string AcceptanceToDisablePush
        {
            get
            {
                if (Acceptance == RESTRICTED || Acceptance == RESTRICTED_PUSH)
                {
                    return RESTRICTED_STRING;
                }
                else
                {
                    return ACCEPTED_STRING;
                }
            }
        }

        // Presentation

        public long Acceptance { get; set; }

        public bool FullHistorySynced { get; set; }

        public bool HasWriteAccess { get; set; }

        private LDFeed _DecodedFeed;
        private String _CachedFeed;
        [IgnoreColumn]
        public LDFeed DecodedFeed
        {
            get
            {
                // Cache keyed by string value: decoding runs again only when Identifier differs
                // from the value decoded last time.
                if (_CachedFeed != Identifier)
                {
                    _DecodedFeed = LDFeed.Decode(Identifier);
                    _CachedFeed = Identifier;
                }
                return _DecodedFeed;
            }
        }

        [IgnoreColumn]
        public bool IsControl
        {
            get
            {
                return DecodedFeed.IsControlFeed;
            }
        }

        public string SpecifiedName { get; set; }

        public byte[] SpecifiedThumbnail { get; set; }

        public bool Favorite { get; set; }

        public bool Expired { get; set; }

        // Local status

        // Last time we read -- i.e. were the newest message. Set to a non-existent message if not.
        public Nullable<long> LastReadTime { get; set; }

        public Nullable<long> MembershipTime { get; set; }

        /// <summary>
        /// SQLite comparisons and sorts on Name ignore ASCII case.
        /// </summary>
        [Collation("NOCASE")]
        public string Name { get; set; }

        public byte[] ThumbnailHash 
        { 
            get
            {
                // A null stored hash falls back to FeedUtils.DefaultFeedImageHash for this
                // Identifier.
                return _ThumbnailHash ?? FeedUtils.DefaultFeedImageHash(Identifier);
            }
            set
            {
                _ThumbnailHash = value;
            }
        }

        /// <summary>
        /// Backing store kept out of the table; only the public ThumbnailHash property is a column.
        /// </summary>
        [IgnoreColumn]
        byte[] _ThumbnailHash { get; set; }
        
        public int NumUnread { get; set; }

        public int NumUnreadPictures { get; set; }

        public int NumUnreadGifs { get; set; }

        public int NumUnreadVideos { get; set; }

        public int MemberCount { get; set; }

        public Nullable<long> RenderableTime { get; set; }

        public long RenderableObjId { get; set; }

        public Nullable<long> Picture1Id { get; set; }

        public Nullable<long> Picture1Time { get; set; }

        public Nullable<long> NearbyExpiration { get; set; }

        public string JoinFeedUrl { get; set; }

        /// <summary>
        /// IgnoreDataMember keeps this out of data-contract serialization while it stays a table
        /// column.
        /// </summary>
        [ModificationTimestamp, IgnoreDataMember, Indexed]
        public long ModifiedTimestamp { get; set; }

        /// <summary>
        /// Computed once at type initialization as now minus 432,000,000 ms (five days), then
        /// multiplied by 1000, so every Feed built in the process shares the same split. Though
        /// declared last, static initialization runs before any instance is built, so the field
        /// initializers above see this value.
        /// </summary>
        private static long _InsertFetchSplit =
            (JavaMilliTime.Now - (5 * 24 * 60 * 60 * 1000)) * 1000; // The limit before which we don't sync in your history.

    }
}
