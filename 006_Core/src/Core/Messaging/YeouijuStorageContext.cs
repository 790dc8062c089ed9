/*
 * Keeps a device's messaging and blob state in SQLite through two sub-contexts that the outer
 * context creates on first use. Both sub-contexts hold the outer context and work through its
 * connection and its helpers (GetObjectByKey, InsertObject, InsertDirect, UpdateObject,
 * DeleteObject). The messaging side caches the device row and the owned identity list under one
 * lock. A static identity-change event, raised by BroadcastIdentityChange, clears these caches in
 * every live messaging context. Objects are keyed by a SHA-256 over their feed, optional sender,
 * type and message, and that hash links their state, process-queue, send-queue and processed-hash
 * rows. Disposing the outer context disposes whichever sub-contexts were created, then the base.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.AppModel;
using Core.Protocol;
using Core.QuadeliaModel;
using Lucene.Net.Util.Cache;
using SQLite;
using SHA256 = System.Security.Cryptography.SHA256;
using System.IO;
using System.Security.Cryptography;

namespace Core.Messaging
{
    /// <summary>
    /// Instances come only from Create, because the constructor is protected.
    /// </summary>
    public class YeouijuStorageContext : Model.BaseStorageContext
    {
        /// <summary>
        /// Stays null until Messaging is first read, so Dispose only disposes sub-contexts that
        /// were actually built.
        /// </summary>
        private MessagingContext _Messaging;

        private BlobContext _Blob;

        protected YeouijuStorageContext(SQLiteConnection conn, bool ownsConnection)
            : base(conn, ownsConnection)
        {
        }

        public MessagingContext Messaging
        {
            // The sub-context is built on the first read and the same instance is returned after
            // that.
            get { return _Messaging ?? (_Messaging = new MessagingContext(this)); }
        }

        public BlobContext Blob
        {
            get { return _Blob ?? (_Blob = new BlobContext(this)); }
        }

        /// <summary>
        /// ownsConnection goes to the base context unchanged.
        /// </summary>
        public static YeouijuStorageContext Create(SQLiteConnection conn, bool ownsConnection)
        {
            return new YeouijuStorageContext(conn, ownsConnection);
        }

        /// <summary>
        /// Sub-contexts are disposed before the base, so their prepared commands are released while
        /// the base context is still live.
        /// </summary>
        public override void Dispose()
        {
            if (_Messaging != null)
                _Messaging.Dispose();
            if (_Blob != null)
                _Blob.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Messaging state for this device. Prepared commands and the SHA-256 instance are created
        /// on first use and released in Dispose.
        /// </summary>
        public class MessagingContext : IDisposable
        {
            private readonly YeouijuStorageContext _Context;

            /// <summary>
            /// The lists carry the identities that were added and removed in one change.
            /// </summary>
            public delegate void IdentitiesUpdatedHandler(List<string> added, List<string> removed);
            
            /// <summary>
            /// Starts as a no-op delegate that no code removes, so BroadcastIdentityChange can
            /// invoke the field without a null check.
            /// </summary>
            static IdentitiesUpdatedHandler _OwnedIdentitiesUpdated = (added, removed) => {};

            /// <summary>
            /// Custom accessors replace the field with a compare-and-swap loop, so concurrent
            /// subscribes and unsubscribes from different contexts cannot overwrite one another.
            /// </summary>
            public static event IdentitiesUpdatedHandler OwnedIdentitiesUpdated
            {
                add
                {
                    IdentitiesUpdatedHandler oldHandler;
                    // Take a snapshot, combine it with the new handler, and install the result
                    // only if the field still holds that snapshot.
                    IdentitiesUpdatedHandler currentHandler = _OwnedIdentitiesUpdated;
                    do
                    {
                        oldHandler = currentHandler;
                        IdentitiesUpdatedHandler newHandler = (IdentitiesUpdatedHandler)Delegate.Combine(oldHandler, value);
                        // CompareExchange returns the value it found. If another thread changed
                        // the field first, that value differs from oldHandler and the loop retries
                        // from it.
                        currentHandler = System.Threading.Interlocked.CompareExchange(
                            ref _OwnedIdentitiesUpdated, newHandler, oldHandler);
                    }
                    while (currentHandler != oldHandler);
                }

                remove
                {
                    IdentitiesUpdatedHandler oldHandler;
                    IdentitiesUpdatedHandler currentHandler = _OwnedIdentitiesUpdated;
                    do
                    {
                        oldHandler = currentHandler;
                        // Same retry scheme as add. Delegate.Remove drops the last matching
                        // occurrence of the handler from the invocation list.
                        IdentitiesUpdatedHandler newHandler = (IdentitiesUpdatedHandler)Delegate.Remove(oldHandler, value);
                        currentHandler = System.Threading.Interlocked.CompareExchange(
                            ref _OwnedIdentitiesUpdated, newHandler, oldHandler);
                    }
                    while (currentHandler != oldHandler);
                }
            }

            /// <summary>
            /// Holds up to 50 feed keys mapped to owners. Only owners taken from a stored
            /// MFeedState.DefaultIdentity are put here.
            /// </summary>
            private readonly SimpleLruCache<string, string> _FeedOwnerCache = new SimpleLruCache<string, string>(50);

            /// <summary>
            /// Guards _OwnedIdentities and _Device, which the identity-change handler may clear
            /// from another thread.
            /// </summary>
            private readonly object _SyncLock = new object();

            private static readonly string _SqlGetDeviceToken = " SELECT * FROM MDeviceToken";

            private static readonly string _SqlGetIdentityStates = " SELECT * FROM MIdentityState";

            /// <summary>
            /// Bound with the short hash (an integer derived from the full hash, see DidProcessObj)
            /// and the full hash. A row matches only when both are equal.
            /// </summary>
            private static readonly string _SqlDidProcessObj = " SELECT " + AppModel.ColumnName<MObjHash>.Of(x => x.Id) + " FROM MObjHash WHERE " + AppModel.ColumnName<MObjHash>.Of(x => x.ShortHash) + "=? AND " + AppModel.ColumnName<MObjHash>.Of(x => x.ObjHash) + "=?";

            private static readonly string _SqlDeleteObjHash = " DELETE FROM MObjHash WHERE " + AppModel.ColumnName<MObjHash>.Of(x => x.ShortHash) + "=? AND " + AppModel.ColumnName<MObjHash>.Of(x => x.ObjHash) + "=?";

            /// <summary>
            /// Returns the Ids of a feed's pages that are not complete and whose Timestamp falls in
            /// the inclusive range [from, to].
            /// </summary>
            private static readonly string _SqlGetIncompletePagesForFeed = " SELECT " + AppModel.ColumnName<MPageState>.Of(x => x.Id) + " FROM MPageState WHERE " + AppModel.ColumnName<MPageState>.Of(x => x.FeedId) + "=? AND " + AppModel.ColumnName<MPageState>.Of(x => x.Timestamp) + ">= ? AND " +
                AppModel.ColumnName<MPageState>.Of(x => x.Timestamp) + "<= ? AND " + AppModel.ColumnName<MPageState>.Of(x => x.Complete) + "=0";

            /// <summary>
            /// Each prepared command is built by its property below on first use and disposed in
            /// Dispose.
            /// </summary>
            private PreparedSQLiteCommand _PreparedGetDeviceToken;

            private PreparedSQLiteCommand _PreparedDidProcessObj;

            private PreparedSQLiteCommand _PreparedDeleteObjHash;

            private PreparedSQLiteCommand _PreparedGetIdentityStates;

            private PreparedSQLiteCommand _PreparedGetIncompletePagesForFeed;

            private SHA256 _Sha256;

            /// <summary>
            /// Cached after the first successful read of the device token row.
            /// </summary>
            private long? _DeviceTokenId;

            private List<string> _OwnedIdentities;

            private Model.MDevice _Device;

            /// <summary>
            /// Subscribing to the static event lets an identity change reach every live context.
            /// Dispose unsubscribes, because the static event would otherwise keep this instance
            /// reachable.
            /// </summary>
            internal MessagingContext(YeouijuStorageContext storage)
            {
                _Context = storage;
                OwnedIdentitiesUpdated += OnOwnedIdentitiesUpdated;
            }

            public void Dispose()
            {
                if (_PreparedDidProcessObj != null)
                    _PreparedDidProcessObj.Dispose();
                if (_PreparedDeleteObjHash != null)
                    _PreparedDeleteObjHash.Dispose();
                if (_PreparedGetDeviceToken != null)
                    _PreparedGetDeviceToken.Dispose();
                if (_PreparedGetIdentityStates != null)
                    _PreparedGetIdentityStates.Dispose();
                if (_PreparedGetIncompletePagesForFeed != null)
                    _PreparedGetIncompletePagesForFeed.Dispose();
                OwnedIdentitiesUpdated -= OnOwnedIdentitiesUpdated;
            }

            /// <summary>
            /// Clears both caches, so the next reads of OwnedIdentities and Device query the
            /// database again.
            /// </summary>
            void OnOwnedIdentitiesUpdated(List<string> added, List<string> removed)
            {
                InvalidateOwnedIdentities();
                lock (_SyncLock)
                    _Device = null;
            }

            public void InvalidateOwnedIdentities()
            {
                lock (_SyncLock)
                {
                    _OwnedIdentities = null;
                }
            }

            public string DeviceToken {
                get
                { 
                    // SingleOrDefault gives null when there is no row and throws when there is
                    // more than one. The setter keeps the table at one row at most.
                    var token = PreparedGetDeviceToken.ExecuteQuery<MDeviceToken>().SingleOrDefault();
                    return token != null ? token.DeviceToken : null;
                }
                // Assigning the current value does nothing. Any other value deletes every row and
                // inserts one new row inside a single transaction.
                set
                {
                    // The comparison runs the getter, which costs one query.
                    if (value == DeviceToken)
                        return;

                    _Context.DatabaseConnection.BeginTransaction();
                    _Context.DatabaseConnection.DeleteAll<MDeviceToken>();

                    MDeviceToken dbVersion = new MDeviceToken { DeviceToken = value };
                    _Context.InsertDirect(dbVersion);

                    _Context.DatabaseConnection.Commit();
                }
            }

            public long DeviceTokenId
            {
                get
                {
                    // After the first success no query runs again. With no token row, every read
                    // throws until a token is stored.
                    if (_DeviceTokenId != null)
                        return _DeviceTokenId.Value;
                    var token = PreparedGetDeviceToken.ExecuteQuery<MDeviceToken>().SingleOrDefault();
                    if (token == null)
                        throw new Exception("No device token available");
                    _DeviceTokenId = token.Id;
                    return _DeviceTokenId.Value;
                }
            }

            /// <summary>
            /// Runs the query on each read and returns a new list every time.
            /// </summary>
            public List<MIdentityState> IdentityStates => PreparedGetIdentityStates.ExecuteQuery<MIdentityState>();

            /// <summary>
            /// This device's state (its private key, account, cluster and feed-sync marks), read
            /// once and again after the device's identities change (BroadcastIdentityChange).
            /// </summary>
            public Model.MDevice Device
            {
                get
                {
                    lock (_SyncLock)
                    {
                        // The lock is held during the load, so concurrent first readers load or
                        // create the row only once.
                        return _Device ?? (_Device = DirectDevice);
                    }
                }
            }

            /// <summary>
            /// The device state as stored now. The row is made, with a new private key and no
            /// account, the first time it is read.
            /// </summary>
            public Model.MDevice DirectDevice
            {
                get
                {
                    // Uses the first row of the table. A missing row is created with 32 random
                    // bytes as its key and an empty identity list.
                    var device = _Context.DatabaseConnection.Table<Model.MDevice>().FirstOrDefault();
                    if (device == null)
                    {
                        device = new Model.MDevice { DeviceKey = new byte[32], OwnedIdentities = new List<string>() };
                        RandomNumberGenerator.Fill(device.DeviceKey);
                        _Context.InsertDirect(device);
                    }
                    return device;
                }
            }

            /// <summary>
            /// Takes over an account and the key that authenticates this device for it; a null
            /// value leaves the stored one.
            /// </summary>
            public void SetDeviceAuthentication(string account, byte[] deviceKey)
            {
                // Changes the cached Device instance in place, so later reads of Device show the
                // new values without a reload.
                var device = Device;
                if (account != null)
                    device.Account = account;
                if (deviceKey != null)
                    device.DeviceKey = deviceKey;
                _Context.UpdateObject(device);
            }

            /// <summary>
            /// Feeds with a fetch from the service still to do (a FETCH_ bit set).
            /// </summary>
            public List<Model.Feed> FeedsNeedingWorkFromService
            {
                // Any nonzero FetchMask counts, whatever bits are set.
                get { return _Context.DatabaseConnection.Table<Model.Feed>().Where(f => f.FetchMask != 0).ToList(); }
            }

            /// <summary>
            /// A feed first seen in a message: stored as expired with every fetch still to do.
            /// </summary>
            public Model.Feed AddFeed(string encodedFeed)
            {
                var feed = new Model.Feed { Identifier = encodedFeed, Expired = true };
                // DecodedFeed is read after the initializer has set Identifier, so Kind comes from
                // the encoded feed string passed in.
                feed.Kind = feed.DecodedFeed.Kind;
                _Context.InsertObject(feed);
                return feed;
            }

            /// <summary>
            /// The stored record of the message in its feed, made if new. A received message that
            /// is not newer than its record was processed already and gives null; a message being
            /// sent (hashForSend) always goes on, and its record keeps that hash until the server
            /// confirms the send.
            /// </summary>
            public Model.MMessage ShouldProcessMessage(Gartevia.LDMessage raw, Model.Feed feed, long? hashForSend)
            {
                // The key combines the message's feed and typed id, so each message has one
                // record.
                var key = raw.GetEncodeFeedIdTypedId(feed);
                var reference = _Context.GetObjectByKey<Model.MMessage>(key);
                if (reference == null)
                {
                    reference = new Model.MMessage { FeedIdTypedId = key, Timestamp = raw.Timestamp, LastHashForSend = hashForSend };
                    _Context.InsertObject(reference);
                    return reference;
                }
                // Example: the record holds Timestamp 100. A received copy stamped 100 or 90 gives
                // null. One stamped 120 moves the record to 120 and returns it. A send keeps the
                // stored timestamp and only records the hash.
                if (hashForSend.HasValue)
                    reference.LastHashForSend = hashForSend;
                else if (raw.Timestamp <= reference.Timestamp)
                    return null;
                else
                    reference.Timestamp = raw.Timestamp;
                _Context.UpdateObject(reference);
                return reference;
            }

            public List<string> OwnedIdentities
            {
                get
                {
                    // A non-null field is returned without locking. On a miss, the field is
                    // checked again under the lock, so only one thread loads the list after an
                    // invalidation.
                    var result = _OwnedIdentities;
                    if (result != null) 
                        return result;
                    lock (_SyncLock)
                    {
                        if (_OwnedIdentities == null)
                            _OwnedIdentities = UncachedOwnedIdentities;
                        result = _OwnedIdentities;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Descending order on IsDefault puts the default identity (true) ahead of the others
            /// (false).
            /// </summary>
            public List<string> UncachedOwnedIdentities => IdentityStates.OrderByDescending(x => x.IsDefault).Select(p => p.Identity).ToList();

            private SHA256 Sha256
            {
                // Created on the first hash and reused for later hashes.
                get { return _Sha256 ?? (_Sha256 = new SHA256Managed()); }
            }

            public List<MPageState> PagesNeedingWork
            {
                // Only pages whose ShouldFetch flag is 1, regardless of feed.
                get { return _Context.DatabaseConnection.Query<MPageState>("SELECT * FROM MPageState WHERE ShouldFetch = 1"); }
            }

            public List<MPageState> PagesForFeed(string feedKey)
            {
                // The feed key is bound as a parameter, not spliced into the SQL text.
                var query = "SELECT * FROM MPageState WHERE " + AppModel.ColumnName<MPageState>.Of(x => x.FeedKey) + "=?";
                return _Context.DatabaseConnection.Query<MPageState>(query, feedKey);
            }

            private PreparedSQLiteCommand PreparedDidProcessObj
            {
                get
                {
                    // The command is built once on this connection and then reused; later callers
                    // rebind its arguments.
                    if (_PreparedDidProcessObj == null)
                        _PreparedDidProcessObj = _Context.DatabaseConnection.CreatePreparedCommand(_SqlDidProcessObj);
                    return _PreparedDidProcessObj;
                }
            }

            private PreparedSQLiteCommand DeleteObjHash
            {
                get
                {
                    if (_PreparedDeleteObjHash == null)
                        _PreparedDeleteObjHash = _Context.DatabaseConnection.CreatePreparedCommand(_SqlDeleteObjHash);
                    return _PreparedDeleteObjHash;
                }
            }

            private PreparedSQLiteCommand PreparedGetDeviceToken
            {
                get
                {
                    if (_PreparedGetDeviceToken == null)
                        _PreparedGetDeviceToken = _Context.DatabaseConnection.CreatePreparedCommand(_SqlGetDeviceToken);
                    return _PreparedGetDeviceToken;
                }
            }

            private PreparedSQLiteCommand PreparedGetIdentityStates
            {
                get
                {
                    if (_PreparedGetIdentityStates == null)
                        _PreparedGetIdentityStates = _Context.DatabaseConnection.CreatePreparedCommand(_SqlGetIdentityStates);
                    return _PreparedGetIdentityStates;
                }
            }

            private PreparedSQLiteCommand PreparedGetIncompletePagesForFeed
            {
                get
                {
                    if (_PreparedGetIncompletePagesForFeed == null)
                        _PreparedGetIncompletePagesForFeed = _Context.DatabaseConnection.CreatePreparedCommand(_SqlGetIncompletePagesForFeed);
                    return _PreparedGetIncompletePagesForFeed;
                }
            }

            /// <summary>
            /// Makes sure the feed state exists, then adds the page only if it is new. It returns
            /// the new page state, or null when the page was already stored, in which case the page
            /// is left unchanged.
            /// </summary>
            public MPageState AddPage(string page, string feed, string identity, long priority)
            {
                var feedState = _Context.GetObjectByKey<MFeedState>(feed);
                if (feedState == null)
                {
                    // A new feed state takes the given identity as its owner, and SetupSync runs
                    // before the insert.
                    feedState = new MFeedState { DefaultIdentity = identity, Key = feed };
                    feedState.SetupSync();
                    _Context.InsertObject(feedState);
                }
                else if (feedState.DefaultIdentity == null && identity != null)
                {
                    // An existing owner is never replaced here; only a missing one is filled in.
                    feedState.DefaultIdentity = identity;
                    _Context.UpdateObject(feedState);
                }
                MPageState pageState = _Context.GetObjectByKey<MPageState>(page);
                if (pageState == null)
                {
                    // ShouldFetch is true only when the page's time is at or after the feed's
                    // OldestToFetch mark. Example: with OldestToFetch 500, a page at 480 is stored
                    // without a fetch.
                    pageState = new MPageState
                    {
                        Key = page,
                        FeedKey = feedState.Key,
                        FeedId = feedState.Id,
                        Timestamp = FeedPage.TimestampForPageKey(page),
                        Priority = priority,
                        Closed = false,
                        Complete = false,
                        Failures = 0,
                        ShouldFetch = PageTimeKey.Parse(page).Timestamp >= feedState.OldestToFetch
                    };
                    _Context.InsertObject(pageState);
                    return pageState;
                }
                return null;
            }

            public void DeletePage(string page)
            {
                // Removes only the page row; the feed state and other pages stay.
                _Context.DatabaseConnection.Execute("DELETE FROM MPageState WHERE Key=?", page);
            }

            public void DeleteFeedAndPages(string feedKey)
            {
                // The pages are removed even when no feed state row exists for the key.
                MFeedState feed = _Context.GetObjectByKey<MFeedState>(feedKey);
                if (feed != null)
                    _Context.DeleteObject(feed);

                List<MPageState> pages = PagesForFeed(feedKey);
                foreach (var page in pages)
                {
                    _Context.DeleteObject(page);
                }
            }

            /// <summary>
            /// The owner comes from the cache, then from the stored feed's DefaultIdentity, then
            /// from the creator of an identity feed. Anything else gives null. Only the second
            /// source fills the cache.
            /// </summary>
            public string GetOwnerForFeed(string feedKey)
            {
                if (_FeedOwnerCache.ContainsKey(feedKey))
                    return _FeedOwnerCache.Get(feedKey);
                var feed = _Context.GetObjectByKey<MFeedState>(feedKey);
                if (feed != null && feed.DefaultIdentity != null)
                {
                    _FeedOwnerCache.Put(feedKey, feed.DefaultIdentity);
                    return feed.DefaultIdentity;
                }
                TypedFeedKey typedKey = TypedFeedKey.Parse(feedKey);
                if (typedKey.IsIdentityFeed)
                    return typedKey.Creator.ToString();
                return null;
            }

            public MObjState GetObjState(YJClientObjectData obj)
            {
                var objHash = ComputeHashForObj(obj);
                return _Context.GetObjectByKey<MObjState>(objHash);
            }

            public bool DidProcessObj(YJPersistedObjectData obj)
            {
                var objHash = ComputeHashForObj(obj);
                // Both values come from the same object hash, so the query compares the derived
                // integer and the full bytes together.
                var kashKash = ByteArrayComparer.GetByteArrayHashCode(objHash);
                PreparedDidProcessObj.BindArguments(kashKash, objHash);
                return PreparedDidProcessObj.ExecuteQuery<MObjHash>().Count() > 0;
            }

            public long GetSendIdForObjState(MObjState state)
            {
                // Expects a send row whose key is the object state's Id.
                return _Context.GetObjectByKey<MObjToSend>(state.Id).Id;                
            }

            /// <summary>
            /// Next is one past the highest slot seen, and Holes is a bitset of slots below Next
            /// that are still missing. Example: Next 5 with bit 2 set gives false for slot 2, true
            /// for slots 3 and 4, and false for slot 5.
            /// </summary>
            public bool PageSlotFilled(string page, int slot)
            {
                var pageState = _Context.GetObjectByKey<MPageState>(page);
                if (pageState == null)
                    return false;

                if (pageState.Next <= slot)
                    return false;

                if (pageState.Holes == null)
                    return true;

                var bitset = new BitArray(pageState.Holes);
                // Slots past the end of the bitset but below Next have no hole bit, so they count
                // as filled.
                return bitset.Length <= slot || !bitset[slot];
            }

            public void AddIdentityFeedState(string principal)
            {
                // An identity feed's key is built from the principal with an empty name and the
                // flag set.
                var feedKey = TypedFeedKey.Explicit(principal, String.Empty, true).ToString();
                var state = _Context.GetObjectByKey<MFeedState>(feedKey);
                if (state != null)
                {
                    // An existing state is made to name this principal as owner, even when it
                    // already named someone else.
                    if (state.DefaultIdentity != principal)
                    {
                        state.DefaultIdentity = principal;
                        _Context.UpdateObject(state);
                    }
                    return;
                }

                state = new MFeedState { DefaultIdentity = principal, Key = feedKey };
                state.SetupSync();
                _Context.InsertObject(state);
            }

            /// <summary>
            /// Records that an object landed in a slot of a page. The page state is created if new,
            /// and the method tracks missing slots, the end marker and completion. It returns the
            /// page state only when it was newly inserted, and otherwise null.
            /// </summary>
            public MPageState AddObjToPage(string feed, string page, int slot, string defaultFeedIdentity, long priority, bool isEndMarker)
            {
                // Notifies the processor about every object seen on the page, new page or not.
                GarteviaMessageProcessor.SawObjOnPage(page);
                var feedState = _Context.GetObjectByKey<MFeedState>(feed);
                if (feedState == null)
                {
                    feedState = new MFeedState
                    {
                        DefaultIdentity = defaultFeedIdentity,
                        Key = feed,
                    };
                    feedState.SetupSync();
                    _Context.InsertObject(feedState);
                }

                // dirty collects every change to an existing page, so at most one update is
                // written at the end.
                var dirty = false;
                var isNew = false;
                var pageState = _Context.GetObjectByKey<MPageState>(page);
                if (pageState == null)
                {
                    isNew = true;
                    pageState = new MPageState
                    {
                        Key = page,
                        FeedKey = feedState.Key,
                        FeedId = feedState.Id,
                        Priority = priority,
                        Closed = isEndMarker,
                        Complete = false,
                        Failures = 0,
                        Timestamp = FeedPage.TimestampForPageKey(page),
                        ShouldFetch = PageTimeKey.Parse(page).Timestamp >= feedState.OldestToFetch
                    };
                }
                else if (isEndMarker)
                {
                    pageState.Closed = true;
                    dirty = true;
                }
                // A slot past Next leaves a gap. The slots from Next up to the arriving slot are
                // marked missing. Example: Next 3 and slot 6 mark 3, 4 and 5, and Next then
                // becomes 7.
                if (slot > pageState.Next)
                {
                    var holes = pageState.Holes == null ? new BitArray(slot) : new BitArray(pageState.Holes);
                    holes.SetBitRange(pageState.Next, slot);
                    pageState.Holes = holes.AsByteArray();
                    dirty = true;
                }
                else if (slot < pageState.Next)
                {
                    // A slot below Next fills a gap. Clearing its bit, and dropping Holes once no
                    // bits remain, is what lets the page complete.
                    if (pageState.Holes == null)
                        Logger.WriteLine("Severe: filling a hole, but holes not properly tracked!");
                    else
                    {
                        var holes = new BitArray(pageState.Holes);
                        holes.ClearBitAtIndex(slot);
                        pageState.Holes = holes.AllBitsClear() ? null : holes.AsByteArray();
                        dirty = true;
                    }
                }
                // A page is complete once its end marker has arrived and no gap is left. It then
                // stops being fetched. Example: a new page whose first object is the end marker at
                // slot 0 completes at once.
                if (!pageState.Complete && pageState.Closed && pageState.Holes == null)
                {
                    pageState.Complete = true;
                    pageState.ShouldFetch = false;
                    dirty = true;
                }
                // A slot equal to Next takes neither gap branch and only advances Next.
                if (slot + 1 > pageState.Next)
                {
                    pageState.Next = slot + 1;
                    dirty = true;
                }

                // A new page is inserted with all the changes above. An existing page is written
                // only when something changed.
                if (isNew)
                {
                    _Context.InsertObject(pageState);
                    return pageState;
                }
                if (dirty)
                    _Context.UpdateObject(pageState);
                return null;
            }

            public bool EnsureOwnedIdentities(IList<string> identities)
            {
                var didAdd = false;
                // Loads the stored identities once and compares in memory. The result is true if
                // at least one identity was inserted.
                var dbIdentities = PreparedGetIdentityStates.ExecuteQuery<MIdentityState>();
                foreach (var identity in identities)
                {
                    var value = dbIdentities.FirstOrDefault(v => v.Identity == identity);
                    if (value == null)
                    {
                        didAdd = true;
                        var state = new MIdentityState { Identity = identity };
                        _Context.InsertDirect(state);
                    }
                }
                return didAdd;
            }

            public bool RemoveOwnedIdentities(IList<string> identities)
            {
                var result = false;
                // Only identities that are stored are deleted. The result is true if at least one
                // row was removed.
                var dbIdentities = PreparedGetIdentityStates.ExecuteQuery<MIdentityState>();
                foreach (var identity in identities)
                {
                    var value = dbIdentities.FirstOrDefault(v => v.Identity == identity);
                    if (value == null)
                        continue;
                    _Context.DatabaseConnection.Delete(value);
                    result = true;
                }
                return result;
            }

            public List<MObjState> GetObjectsNeedingProcessing()
            {
                // The MObjToProcess rows act as the process queue and point at object states by
                // ObjId.
                return _Context.DatabaseConnection.Query<MObjState>("SELECT * FROM MObjState WHERE Id IN (SELECT ObjId FROM MObjToProcess)");
            }

            /// <summary>
            /// Every row of the send queue, in no stated order.
            /// </summary>
            public List<MObjToSend> GetObjectsNeedingSending()
            {
                return _Context.DatabaseConnection.Query<MObjToSend>("SELECT * from MObjToSend");
            }

            public List<long> IncompletePagesForFeed(long feedId, long timeFrom, long timeTo)
            {
                // Shares the one prepared command, so binding the arguments and executing form a
                // single step.
                var pageQuery = PreparedGetIncompletePagesForFeed;
                pageQuery.BindArguments(feedId, timeFrom, timeTo);
                return pageQuery.ExecuteQuery<long>();
            }

            public void MarkLocalAsProcessed(List<YJPersistedObjectData> data)
            {
                foreach (var obj in data)
                {
                    // Each object is found by its hash. Its process-queue row is removed and a
                    // processed-hash row is added, which DidProcessObj then finds.
                    var objHash = ComputeHashForObj(obj);
                    var objState = _Context.GetObjectByKey<MObjState>(objHash);
                    _Context.DatabaseConnection.Delete(new MObjToProcess {ObjId = objState.Id});
                    _Context.InsertDirect(new MObjHash {ObjHash = objHash});
                }
            }

            public void MarkOutboundAsProcessed(List<YJPersistedObjectData> data)
            {
                foreach (var obj in data)
                {
                    var objHash = ComputeHashForObj(obj);
                    var objState = _Context.GetObjectByKey<MObjState>(objHash);

                    // Moves the object from the process queue to the send queue and records its
                    // hash as processed, as MarkLocalAsProcessed does.
                    _Context.DatabaseConnection.Delete(new MObjToProcess { ObjId = objState.Id });
                    _Context.InsertDirect(new MObjToSend { ObjId = objState.Id });
                    _Context.InsertDirect(new MObjHash { ObjHash = objHash });
                }
            }

            public void MarkObjectDelivered(long sendId, MObjState obj)
            {
                // The send row goes in all cases. With a state given, its row and the matching
                // processed-hash row are deleted too.
                _Context.DatabaseConnection.Delete(new MObjToSend { Id = sendId });
                if (obj != null)
                {
                    _Context.DatabaseConnection.Delete(obj);
                    DeleteObjHash.BindArguments(obj.ShortHash, obj.ObjHash);
                    DeleteObjHash.ExecuteNonQuery();
                }
            }

            /// <summary>
            /// Feed, sender when present, type and message are written in that fixed order.
            /// Changing the fields or their order changes every hash and stops existing state and
            /// hash rows from being found.
            /// </summary>
            public byte[] ComputeHashForObj(YJClientObjectData obj)
            {
                using (var binaryWriterStream = new MemoryStream())
                {
                    using (var binaryWriter = new BinaryWriter(binaryWriterStream))
                    {
                        if (obj.Sender != null)
                        {
                            binaryWriter.Write(obj.Feed);
                            binaryWriter.Write(obj.Sender);
                            binaryWriter.Write(obj.Type);
                            binaryWriter.Write(obj.Message);
                        }
                        else
                        {
                            binaryWriter.Write(obj.Feed);
                            binaryWriter.Write(obj.Type);
                            binaryWriter.Write(obj.Message);
                        }
                        // Flush pushes the writer's buffered bytes into the stream. The position
                        // is reset because ComputeHash reads from the current position to the end.
                        binaryWriter.Flush();
                        binaryWriterStream.Position = 0;
                        return (Sha256.ComputeHash(binaryWriterStream));
                    }
                }
            }

            /// <summary>
            /// The device's record changed (its owned identities, BroadcastIdentityChange).
            /// </summary>
            public static event Action DeviceUpdated = delegate { };

            /// <summary>
            /// Identity listeners run first and clear every live context's device and identity
            /// caches. DeviceUpdated listeners that then read Device get the row loaded fresh.
            /// </summary>
            public static void BroadcastIdentityChange(List<string> added, List<string> removed)
            {
                _OwnedIdentitiesUpdated(added, removed);
                DeviceUpdated();
            }
        }

        /// <summary>
        /// Records blobs by hash and, for each blob, the sources it can be fetched from. It holds
        /// no resources, so Dispose has nothing to release.
        /// </summary>
        public class BlobContext : IDisposable
        {
            private readonly YeouijuStorageContext _Context;

            internal BlobContext(YeouijuStorageContext storage)
            {
                this._Context = storage;
            }

            public void Dispose()
            {
            }

            public IEnumerable<MBlobSource> GetBlobSources(byte[] blobHash)
            {
                // Gives an empty list for an unknown hash. Otherwise it returns a query that runs
                // when it is enumerated.
                var blob = _Context.GetObjectByKey<MBlob>(blobHash);
                if (blob == null)
                    return new List<MBlobSource>(0);
                return _Context.DatabaseConnection.Table<MBlobSource>().Where(t => t.BlobId == blob.Id);
            }

            public void EnsurePermanentBlobSource(byte[] hash, string source, string mimeType, long? length = null)
            {
                // Int64.MaxValue as the timestamp means no later call can pass the newer-timestamp
                // check and replace this source's feed, category or MIME type.
                EnsureBlobSource(Int64.MaxValue, null, hash, source, mimeType, null, length);
            }

            /// <summary>
            /// Records a permanent source given by its blob link, under the blob's decrypted hash
            /// where there is one, else the hash the link names; returns that hash.
            /// </summary>
            public byte[] EnsurePermanentBlobSource(string link, byte[] decryptedHash = null, string mimeType = null, long? length = null)
            {
                var hash = decryptedHash ?? GarteviaBlobProcessor.HashForGarteviaUrl(link);
                EnsurePermanentBlobSource(hash, link, mimeType, length);
                return hash;
            }

            /// <summary>
            /// As below, for a message's blob reference; whether the blob is encrypted is not kept,
            /// as a blob source has no column for it.
            /// </summary>
            public void EnsureBlobSource(long timestamp, string feed, byte[] hash, string source, string mimeType, string category, long? length, bool? encrypted)
            {
                EnsureBlobSource(timestamp, feed, hash, source, mimeType, category, length);
            }

            /// <summary>
            /// Sets the size of the source's blob to that of the file it was downloaded to.
            /// </summary>
            public void UpdateBlobSourceLength(string source, string path)
            {
                // Does nothing when the source is unknown. FileInfo.Length is the file's size in
                // bytes.
                var blobSource = _Context.GetObjectByKey<MBlobSource>(source);
                if (blobSource == null)
                    return;
                var blob = _Context.GetObjectById<MBlob>(blobSource.BlobId);
                blob.Size = new FileInfo(path).Length;
                _Context.UpdateObject(blob);
            }

            /// <summary>
            /// Ensures a blob row for the hash and a source row for the location. Length is used
            /// only when the blob row is new. An existing source is overwritten only by a call with
            /// a newer timestamp.
            /// </summary>
            public void EnsureBlobSource(long timestamp, string feed, byte[] hash, string source, string mimeType, string category, long? length = null)
            {
                MBlobSource blobSource = null;
                // FeedStateId becomes 0 when no feed is given or the feed key has no stored state.
                MFeedState feedState = feed != null ? _Context.GetObjectByKey<MFeedState>(feed) : null;
                
                var blob = _Context.GetObjectByKey<MBlob>(hash);
                if (blob == null)
                {
                    blob = new MBlob { BlobHash = hash, Size = length };
                    _Context.InsertObject(blob);
                }
                else
                {
                    // A source is looked up only for a blob that already existed, since a new blob
                    // cannot have sources yet.
                    blobSource = _Context.GetObjectByKey<MBlobSource>(source);
                }
                if (blobSource == null)
                {
                    blobSource = new MBlobSource
                    {
                        Source = source,
                        BlobId = blob.Id,
                        Timestamp = timestamp,
                        Category = category,
                        MimeType = mimeType,
                        FeedStateId = feedState == null ? 0 : feedState.Id,
                    };
                    _Context.InsertObject(blobSource);
                    return;
                }

                // Example: a stored timestamp of 100 ignores a call at 90 and takes one at 150,
                // including its feed, category and MIME type.
                if (timestamp > blobSource.Timestamp)
                {
                    blobSource.FeedStateId = feedState == null ? 0 : feedState.Id;
                    blobSource.Timestamp = timestamp;
                    blobSource.Category = category;
                    blobSource.MimeType = mimeType;
                    _Context.UpdateObject(blobSource);
                }
            }

            public IEnumerable<MPendingBlobRequest> GetPendingBlobRequests()
            {
                // The always-true filter returns every pending request as a query that runs when
                // enumerated.
                return _Context.DatabaseConnection.Table<MPendingBlobRequest>().Where(t => true);
            }
        }
    }
}
