/*
 * Serves the app's feeds, objects, feed members, identities, accounts and blobs to other Android
 * packages as a read-only content provider over the app's SQLite database. A lazily built
 * UriMatcher turns each incoming URI into a Provided code. Query checks the calling package
 * against a whitelist, then hands off to RunQuery, which queries one table or view per code on a
 * database opened read-only on first use. OpenFile resolves blob URIs to a local file and fetches
 * missing blobs over the network unless the request is local-only. Failures never reach the caller
 * as exceptions: they are logged through SuckyXamarinException and null or -1 is returned. After
 * startup, OnCreate subscribes to model events and turns them into ContentResolver change
 * notifications on the matching URIs.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Database.Sqlite;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Telephony;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Lang;

using Core;
using Core.App;
using Core.Messaging;
using Core.Model;
using Core.Util;

using SQLite;

using Exception = System.Exception;

namespace App.Droid {
	/// <summary>
	/// Exported, with no permission on the attribute, so any package can resolve this authority;
	/// Query enforces access itself through Whitelisted.
	/// </summary>
	[ContentProvider(new[] { OSMContentProvider.Authority }, Exported = true)]
	class OSMContentProvider : ContentProvider {
		// Used as the authority in every URI built and matched below. GetCallingActivityId also
		// returns it for in-process callers, and Whitelisted accepts that value, so the app itself
		// always passes the check.
		public const string Authority = "zaldaria.osm";

        #region Intent Definitions

        // Action, category, extra and MIME type names shared with activities and other packages;
        // the provider's own methods read none of them.
        public static class Intent {
            public const string ActionSignup = "zaldaria.intent.action.SIGNUP";
            public const string ActionStartHotspot = "zaldaria.intent.action.START_HOTSPOT";
            public const string ActionBroadcastSettingMenu = "zaldaria.intent.action.BROADCAST_SETTING_MENU";
            public const string ActionChat = "zaldaria.intent.action.CHAT";
            public const string ActionCreateChat = "zaldaria.intent.action.CREATE_CHAT";
            public const string ActionAddFeedMembers = "zaldaria.intent.action.ADD_MEMBERS";
            
            public const string ActionDrawerApp = "zaldaria.intent.action.LAUNCH";
            public const string ActionDeleteGroup = "zaldaria.intent.action.DELETE_GROUP";
            public const string ActionStartGameHighScore = "zaldaria.intent.action.START_HIGH_SCORE";
            public const string ActionGameHighScore = "zaldaria.intent.action.HIGH_SCORE";
            public const string ActionStartChallenge = "zaldaria.intent.action.START_CHALLENGE";
            public const string ActionFinishChallenge = "zaldaria.intent.action.FINISH_CHALLENGE";
            public const string ActionCreateOmletId = "zaldaria.intent.action.CREATE_OMLET_ID";
            public const string ActionNewObject = "zaldaria.intent.action.NEW_OBJECT";
            public const string ActionOobSmsReceived = "zaldaria.intent.action.OOB_SMS_RECEIVED";
			public const string ActionPickMultipleContacts = "zaldaria.intent.action.PICK_MULTIPLE_CONTACTS";
            public const string ActionZaldariaEdit = "zaldaria.intent.action.EDIT";

            public const string CategoryInPlace = "zaldaria.intent.category.IN_PLACE";
            public const string CategoryDrawerApp = "zaldaria.intent.category.DRAWER";
            public const string CategoryHighScore = "zaldaria.intent.category.HIGH_SCORE";
            public const string CategoryChallenge = "zaldaria.intent.category.CHALLENGE";
            public const string ExtraFeedUri = "zaldaria.intent.extra.FEED_URI";
            public const string ExtraOmletId = "zaldaria.intent.extra.OMLET_ID";
            public const string ExtraRdl = "zaldaria.intent.extra.RDL";
            public const string ExtraFeedId = "zaldaria.intent.extra.FEED_ID";
            public const string ExtraObjectId = "zaldaria.intent.extra.OBJECT_ID";
            public const string ExtraObjectIdArray = "zaldaria.intent.extra.OBJECT_ID_ARRAY";
            public const string ExtraObjectType = "zaldaria.intent.extra.OBJECT_TYPE";
            public const string ExtraJson = "zaldaria.intent.extra.JSON";
            public const string ExtraIdentityUri = "zaldaria.intent.extra.IDENTITY_URI";
            public const string ExtraRecipients = "zaldaria.intent.extra.RECIPIENTS";
            public const string ExtraReuseExisting = "zaldaria.intent.extra.REUSE_EXISTING";
            public const string ExtraPromptReuseExisting = "zaldaria.intent.extra.PROMPT_REUSE_EXISTING";
            public const string ExtraSilent = "zaldaria.intent.extra.SILENT";
            public const string ExtraHidden = "zaldaria.intent.extra.HIDDEN";
            public const string ExtraEmote = "zaldaria.intent.extra.EMOTE";
            public const string ExtraFeature = "zaldaria.intent.extra.FEATURE";
            public const string ExtraGameId = "zaldaria.intent.extra.GAME_ID";
            public const string ExtraGameScore = "zaldaria.intent.extra.GAME_SCORE";
            public const string ExtraComments = "zaldaria.intent.extra.COMMENTS";
            public const string ExtraHighScoreToken = "zaldaria.intent.extra.HIGH_SCORE_TOKEN";
            public const string ExtraChallengeToken = "zaldaria.intent.extra.CHALLENGE_TOKEN";
            public const string ExtraChallengeData = "zaldaria.intent.extra.CHALLENGE_DATA";
            public const string ExtraPhoneNumber = "zaldaria.intent.extra.PHONE_NUMBER";
            public const string ExtraResult = "zaldaria.intent.extra.RESULT";

            /// <summary>
            /// Fixed MIME types; per-object-type types are built by MimeTypeForObjectType with the
            /// same prefix.
            /// </summary>
            public const string MimeTypeGroup = "vnd.zaldaria/group";
            public const string MimeTypeHotspot = "vnd.zaldaria/hotspot";
            public const string MimeTypePicture = "vnd.zaldaria/picture";
            public const string MimeTypePost = "vnd.zaldaria/post";
            public const string MimeTypeIdentity = "vnd.zaldaria/identity";
            public const string MimeTypeSticker = "vnd.zaldaria/sticker";

            public const string ActionDraw = "zaldaria.intent.action.DRAW";
        }

        #endregion

        // Each value doubles as its UriMatcher code, because ProviderUriMatcher registers the
        // casts and Query, RunQuery and GetType cast match results back. Renumbering a member
        // therefore changes routing. Unknown (0) stands for UriMatcher.NoMatch (-1) in
        // GetProvidedType.
        public enum Provided {
            Unknown,
            /// <summary>
            /// All objects for all feeds.
            /// </summary>
            Objects = 1,
            BlobWithId = 2,
            User = 3,
            /// <summary>
            /// A list of our identities.
            /// </summary>
            Identities = 4,
            IdentityWithId = 5,
            Feeds = 6,
            FeedWithId = 7,
            FeedMembers = 8,
            /// <summary>
            /// Interpreted relative to feeds
            /// </summary>
            FeedMembersForFeed = 9,
            FeedsHavingContact = 10,
            Accounts = 11,
        }

		public static Android.Net.Uri UriForDirectory(Provided type) {
			var segment = SegmentForProvidedType(type);
			return Android.Net.Uri.Parse(string.Format("content://{0}/{1}", Authority, segment));
		}
		
		// Adds the id as one more path segment: UriForItem(FeedWithId, 42) gives .../feeds/42,
		// which matches the "feeds/#" pattern.
		public static Android.Net.Uri UriForItem(Provided type, long identifier) {
			var uri = UriForDirectory(type);
			return uri.BuildUpon().AppendPath(identifier.ToString()).Build();
		}
		
		public static Android.Net.Uri UriForItem(Provided type, string identifier) {
			var uri = UriForDirectory(type);
			return uri.BuildUpon().AppendPath(identifier).Build();
		}
		
		// Builds the same URI as UriForItem(Provided.FeedWithId, feed.Id), spelled out with the
		// builder.
		public static Android.Net.Uri UriForFeed(Feed feed) {
			return new Android.Net.Uri.Builder().Scheme("content").Authority(Authority).AppendPath("feeds").AppendPath(feed.Id.ToString()).Build();
		}
		
		public static Android.Net.Uri UriForFeed(long feedId) {
			return new Android.Net.Uri.Builder().Scheme("content").Authority(Authority).AppendPath("feeds").AppendPath(feedId.ToString()).Build();
		}

        public static Android.Net.Uri UriForBlob(byte[] blobHash)
        {
            return new Android.Net.Uri.Builder().Scheme("content").Authority(Authority).AppendPath("blobs").AppendPath(CommonUtils.HashAsString(blobHash)).Build();
        }

		// A type of "picture" gives the fixed prefix followed by "object-picture".
		public static string MimeTypeForObjectType(string type)
		{
			return string.Format ("vnd.zaldaria/object-{0}", type);
		}

		// Each directory kind shares its segment with its item kind, so one base URI works for
		// both patterns.
		static string SegmentForProvidedType(Provided type) {
			switch (type) {
			case Provided.Feeds:
			case Provided.FeedWithId:
				return "feeds";
			case Provided.User:
				return "user";
			case Provided.Identities:
			case Provided.IdentityWithId:
				return "identities";
			case Provided.Objects:
				return "objects";
			case Provided.FeedMembers:
			case Provided.FeedMembersForFeed:
				return "members";
			case Provided.BlobWithId:
				return "blobs";
			case Provided.Accounts:
				return "accounts";
			}
			return "table";
		}

        // Decodes the last segment with no format check; any exception from HexToBytes passes to
        // the caller.
        public static byte[] BlobHashForUri(Android.Net.Uri uri) {
            return CommonUtils.HexToBytes(uri.LastPathSegment);
        }

		// Returns true at once so Android treats the provider as ready. Event wiring and the
		// network service start run later, in a continuation on the lazy startup task.
		public override bool OnCreate() {
            OmletApp.OnCreate(Context);

			AppSupport.LazyStartupApplicationTask.ContinueWith(async t =>
            {
                // Created before the handlers are attached because AnyObjChanged calls Execute on
                // it; before this line runs no handler is subscribed, so the field is never read
                // while null.
                _ObjectNotifier = new LimitedActionRunner(150, NotifyObjectChanged);

                AppPipelineProvider.Instance.EventCoordinator.AnyObjChanged += AnyObjChanged;
                AppPipelineProvider.Instance.EventCoordinator.FeedChanged += FeedChanged;
                AppPipelineProvider.Instance.EventCoordinator.FeedMemberChanged += FeedMemberChanged;
                AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += IdentityChanged;

                // Waits 10 seconds after subscribing before starting NetworkService through the
                // application context.
                await Task.Delay(10000);

                var outer = Android.App.Application.Context;
                outer.StartService(new Android.Content.Intent(outer, typeof(NetworkService)));
            }).DieOnException();
			return true;
		}

        // Memory and configuration callbacks are passed on to OmletApp after the base handling.
        public override void OnTrimMemory(TrimMemory level)
        {
            base.OnTrimMemory(level);
            OmletApp.OnTrimMemory(level);
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            OmletApp.OnLowMemory();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            OmletApp.OnConfigurationChanged(newConfig);
        }

        // Detaches the four handlers so the coordinator no longer keeps this provider reachable or
        // calls into it after disposal.
        protected override void Dispose(bool disposing) {
            if(disposing) {
                AppPipelineProvider.Instance.EventCoordinator.AnyObjChanged -= AnyObjChanged;
                AppPipelineProvider.Instance.EventCoordinator.FeedChanged -= FeedChanged;
                AppPipelineProvider.Instance.EventCoordinator.FeedMemberChanged -= FeedMemberChanged;
                AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -= IdentityChanged;
            }
            base.Dispose(disposing);
        }

		// Writes are not supported: the error is logged and -1 is returned with nothing changed.
		public override int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs)
		{
			SuckyXamarinException(new IllegalArgumentException());
			return -1;
		}

        // Match codes are Provided values, so a successful match is cast directly; NoMatch becomes
        // Unknown.
        private static Provided GetProvidedType(Android.Net.Uri uri)
        {
			var match = ProviderUriMatcher.Match(uri);
			if (match == UriMatcher.NoMatch) {
				return Provided.Unknown;
			}
			return (Provided)match;
        }

		// Returns dir types for collection URIs and item types for single-row URIs. For blobs it
		// looks up the stored MIME type, which may be null.
		public override string GetType (Android.Net.Uri uri)
		{
			var match = ProviderUriMatcher.Match (uri);
			if (match == UriMatcher.NoMatch) {
				return null;
			}
			switch ((Provided)match) {
			case Provided.Objects:
				return "vnd.android.cursor.dir/vnd.zaldaria.object";
			case Provided.Feeds:
				return "vnd.android.cursor.dir/vnd.zaldaria.feed";
			case Provided.FeedWithId:
				return "vnd.android.cursor.item/vnd.zaldaria.feed";
			case Provided.User:
				return "vnd.android.cursor.dir/vnd.zaldaria.user";
			case Provided.Identities:
				return "vnd.android.cursor.dir/vnd.zaldaria.identity";
			case Provided.IdentityWithId:
				return "vnd.android.cursor.item/vnd.zaldaria.identity";
			case Provided.FeedMembers:
			case Provided.FeedMembersForFeed:
				return "vnd.android.cursor.dir/vnd.zaldaria.member";
			case Provided.Accounts:
				return "vnd.android.cursor.dir/vnd.zaldaria.account";
			case Provided.BlobWithId:
                return MimeTypeForBlob(CommonUtils.HexToBytes(uri.LastPathSegment));
			}

			// Reached only by codes that match but have no case above, which here means
			// FeedsHavingContact.
			SuckyXamarinException (new IllegalArgumentException("Unmatched uri."));
			return null;
		}

        // Takes the first recorded source of the blob that carries a MIME type, read under the
        // storage context's lock; returns null when no source has one.
        private string MimeTypeForBlob(byte[] hash)
        {
			var source = _Storage.Locked((sc) => {
                return sc.Blob.GetBlobSources(hash).FirstOrDefault(x => x.MimeType != null);
            });
            if (source == null) {
                return null;
            }
            return source.MimeType;
        }

         
		// Inserts are rejected the same way as Delete and Update.
		public override Android.Net.Uri Insert (Android.Net.Uri uri, ContentValues values)
		{
			SuckyXamarinException(new IllegalArgumentException());
			return null;
		}

		// Request options for one blob, read from the URI's query string by ForUri.
		public class BlobRequestParameters
		{
			public byte[] BlobHash { get; private set; }
			public int? Timeout { get; private set; }

			/// <summary>
			/// Return the blob immediately, even if not yet retrieved. (synonomous with timeout=0)
			/// </summary>
			/// <value><c>true</c> if local only; otherwise, <c>false</c>.</value>
			public bool LocalOnly
			{
				get {
					return Timeout.HasValue && Timeout.Value == 0;
				}
			}
			public bool HighPriority { get; private set; }
			/// <summary>
			/// Traces: "?timeout=-5" gives 0, so LocalOnly; a missing or non-numeric timeout gives
			/// null, meaning no limit. localOnly=true under any of the three spellings forces 0 and
			/// overrides a given timeout.
			/// </summary>
			public static BlobRequestParameters ForUri(Android.Net.Uri uri) {
				var p = new BlobRequestParameters { BlobHash = BlobHashForUri(uri) };
                // Only the exact lowercase value "true" counts; "True" leaves local-only off.
                bool localOnly = uri.GetQueryParameter("localOnly") == "true";
                localOnly |= uri.GetQueryParameter("localonly") == "true";
                localOnly |= uri.GetQueryParameter("local_only") == "true";
				var timeout = uri.GetQueryParameter("timeout");
				int time;
				if (int.TryParse(timeout, out time)) {
					p.Timeout = (time < 0 ? 0 : time);
				} else {
                    p.Timeout = null;
				}
                if (localOnly) {
                    p.Timeout = 0;
                }
				// High priority unless the parameter is exactly "0", so a missing parameter means
				// high priority.
				p.HighPriority = "0" != uri.GetQueryParameter("priority");
				return p;
			}
		}

		// Blob URIs are answered before the whitelist check; every other URI requires a
		// whitelisted caller.
		public override Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs,
			string sortOrder) {

			var match = ProviderUriMatcher.Match (uri);
			if (match == (int)Provided.BlobWithId) {
				if (projection == null) {
					// Without a projection the cursor returns the two standard file columns.
					projection = new[] { "_data", "mime_type" };
				}

				var c = new Android.Database.MatrixCursor (projection);
				var row = new Java.Lang.Object[projection.Length];
				var p = BlobRequestParameters.ForUri(uri);
				for (var j = 0; j < projection.Length; j++) {
					if (projection[j] == "_data") {
						// The path comes from LocalPathForBlob whether or not the file exists yet.
						// Requested columns other than _data and mime_type stay null in the row.
						row[j] = GarteviaBlobProcessor.LocalPathForBlob(p.BlobHash);
					}
					if (projection[j] == "mime_type") {
						// Always reports image/jpeg here; GetType is where the stored blob type is
						// looked up.
						row[j] = "image/jpeg";
					}
				}
				c.AddRow(row);
				return c;
			}

			// Resolves the caller to a package or shared-uid name, or to Authority for the app
			// itself.
			var appId = GetCallingActivityId(Context);
			if (!Whitelisted (appId)) {
				SuckyXamarinException (new SecurityException ("Access denied for this app. " + appId));
				return null;
			}
            // For callers flagged as debugging, the query is timed and logged. The finally block
            // logs the elapsed milliseconds even when RunQuery throws.
            if (OsmService.IsDebugging(appId))
            {
                long start = CommonUtils.CurrentTimeMillis();
                try
                {
                    var cursor = RunQuery(match, uri, projection, selection, selectionArgs, sortOrder);
                    // cursor may contain a fatally flawed cursor window
                    if (cursor != null)
                    {
                        // Moving to the first row makes the cursor load its first window inside
                        // this timed block. MoveToPosition(-1) then restores the before-first
                        // position that callers expect from a fresh cursor.
                        cursor.MoveToFirst();
                        cursor.MoveToPosition(-1);
                    }
                    return cursor;
                }
                finally
                {
                    long end = CommonUtils.CurrentTimeMillis();
                    Console.WriteLine("__OsmContentProvider.Query__ {0}: {1} in {2}ms", uri.LastPathSegment, selection, end - start);
                }
            }
            return RunQuery(match, uri, projection, selection, selectionArgs, sortOrder);
        }

        // Every branch waits for the database to exist and then queries one table or view with the
        // caller's projection, selection and sort. Item URIs add an "X=?" clause and its id
        // argument. Any exception from SQLite is logged and turned into a null cursor.
        private Android.Database.ICursor RunQuery(int match, Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs,
			string sortOrder) {

            // Blocks the binder thread until the database has been created; the _Database getter
            // waits on the same task.
            Core.Model.DatabaseHelpers.DatabaseCreationTask.Wait();
            if (match == UriMatcher.NoMatch)
            {
                SuckyXamarinException(new IllegalArgumentException("Unmatched uri."));
                return null;
            }
            if (match == (int)Provided.Accounts)
            {
                var db = _Database;
                try
                {
                    // Caller selection and arguments are passed through unchanged; a malformed
                    // selection lands in the catch below.
                    var c = db.Query("API_MAccount", projection, selection, selectionArgs, null, null, sortOrder);
                    return c;
                }
                catch (Exception e)
                {
                    SuckyXamarinException(new IllegalArgumentException("Bad query", Throwable.FromException(e)));
                    return null;
                }
            }
            else if (match == (int)Provided.Objects)
            {
                var db = _Database;
                try
                {
                    var c = db.Query("API_Obj", projection, selection, selectionArgs, null, null, sortOrder);
                    return c;
                }
                catch (Exception e)
                {
                    SuckyXamarinException(new IllegalArgumentException("Bad query", Throwable.FromException(e)));
                    return null;
                }
            }
            else if (match == (int)Provided.Feeds)
            {
                var db = _Database;
                try
                {
                    var c = db.Query("MFeed", projection, selection, selectionArgs, null, null, sortOrder);
                    return c;
                }
                catch (Exception e)
                {
                    SuckyXamarinException(new IllegalArgumentException("Bad query", Throwable.FromException(e)));
                    return null;
                }
            }
            else if (match == (int)Provided.FeedWithId)
            {
                var db = _Database;
                // Returns rows of Obj for that feed, not the feed row. Example: selection "Type=?"
                // with args ["text"] on .../feeds/42 becomes "Type=? AND FeedId=?" with
                // ["text","42"].
                selection = AppendClause(selection, "FeedId=?");
                selectionArgs = AppendArguments(selectionArgs, uri.LastPathSegment);
                try
                {
                    var c = db.Query("Obj", projection, selection, selectionArgs, null, null, sortOrder);
                    return c;
                }
                catch (Exception e)
                {
                    SuckyXamarinException(new IllegalArgumentException("Bad query", Throwable.FromException(e)));
                    return null;
                }
            }
            else if (match == (int)Provided.FeedMembers)
            {
                var db = _Database;
                try
                {
                    var c = db.Query("API_FeedMember", projection, selection, selectionArgs, null, null, sortOrder);
                    return c;
                }
                catch (Exception e)
                {
                    SuckyXamarinException(new IllegalArgumentException("Bad query", Throwable.FromException(e)));
                    return null;
                }
            }
            else if (match == (int)Provided.FeedMembersForFeed)
            {
                // The segment may be a numeric id or a feed key. If it is neither, feedId stays -1
                // and the query returns no rows.
                var db = _Database;
                long feedId = -1;
                try
                {
                    // ContentUris.ParseId throws on a non-numeric last segment, which sends
                    // control to the key lookup.
                    feedId = ContentUris.ParseId(uri);
                }
                catch (Exception)
                {
                    // try to interpret as a username/group name
                    string key = uri.LastPathSegment;
                    var feed = _Storage.Locked((sc) => {
                        return sc.GetObjectByKey<Feed>(key);
                    });
                    if (feed != null)
                    {
                        feedId = feed.Id;
                    }
                }
                selection = AppendClause(selection, "FeedId=?");
                selectionArgs = AppendArguments(selectionArgs, feedId.ToString());
                try
                {
                    var c = db.Query("API_FeedMember", projection, selection, selectionArgs, null, null, sortOrder);
                    return c;
                }
                catch (Exception e)
                {
                    SuckyXamarinException(new IllegalArgumentException("Bad query", Throwable.FromException(e)));
                    return null;
                }
            }
            else if (match == (int)Provided.User)
            {
                // This isn't a real project so much as its used to pass account info to the extended activities.
                if (projection == null)
                {
                    projection = new[] { "id", "accountId" };
                }
                var c = new Android.Database.MatrixCursor(projection);
                var row = new Java.Lang.Object[projection.Length];
                var account = UserAccountId;
                if (!string.IsNullOrEmpty(account))
                {
                    for (var j = 0; j < projection.Length; j++)
                    {
                        if (string.Equals(projection[j], "id", StringComparison.OrdinalIgnoreCase))
                        {
                            // The id column is always 0 because there is only ever one user row.
                            row[j] = new Java.Lang.Integer(0);
                        }
                        else if (string.Equals(projection[j], "accountId", StringComparison.OrdinalIgnoreCase))
                        {
                            row[j] = new Java.Lang.String(account);
                        }
                        else
                        {
                            SuckyXamarinException(new IllegalArgumentException("Bad query"));
                            return null;
                        }
                    }
                    c.AddRow(row);
                }
                return c;
            }
            else if (match == (int)Provided.Identities)
            {
                var db = _Database;
                try
                {
                    var c = db.Query("API_Identity", projection, selection, selectionArgs, null, null, sortOrder);
                    return c;
                }
                catch (Exception e)
                {
                    SuckyXamarinException(new IllegalArgumentException("Bad query", Throwable.FromException(e)));
                    return null;
                }
            }
            else if (match == (int)Provided.IdentityWithId)
            {
                var db = _Database;
                // The identity id from the path is combined with any caller selection through AND,
                // as in the feed branch.
                selection = AppendClause(selection, "Id=?");
                selectionArgs = AppendArguments(selectionArgs, uri.LastPathSegment);
                try
                {
                    var c = db.Query("API_Identity", projection, selection, selectionArgs, null, null, sortOrder);
                    return c;
                }
                catch (Exception e)
                {
                    SuckyXamarinException(new IllegalArgumentException("Bad query", Throwable.FromException(e)));
                    return null;
                }
            }
            else if (match == (int)Provided.BlobWithId)
            {
                // Query answers blob URIs before calling RunQuery, so this branch only returns
                // null.
                return null;
            }
            else if (match == (int)Provided.FeedsHavingContact)
            {
                // Builds a literal IN list. Ids 3 and 7 give "(3,7," and the trailing comma
                // becomes ')', giving "(3,7)". No ids gives "(-1)", so the SQL stays valid.
                long contactId = ContentUris.ParseId(uri);
                System.Text.StringBuilder ids = new System.Text.StringBuilder("(");
                // Listing happens while holding the storage context's monitor.
                lock (_Storage)
                {
                    foreach (var id in _Storage.App.ListFeedIdsForContact(contactId)) {
                        ids.Append(id).Append(",");
                    }
                }
                if (ids.Length == 1) {
                    ids.Append("-1)");
                } else {
                    ids[ids.Length - 1] = ')';
                }

                var db = _Database;
                // The caller's selection and arguments are replaced, not combined, for this kind.
                selection = string.Format("{0} in {1}", "Id", ids);
                try
                {
                    var c = db.Query("MFeed", projection, selection, null, null, null, sortOrder);
                    return c;
                }
                catch (Exception e)
                {
                    SuckyXamarinException(new IllegalArgumentException("Bad query", Throwable.FromException(e)));
                    return null;
                }
            }
            else
            {
                // Reached for a matched code that has no branch here.
                SuckyXamarinException(new IllegalArgumentException("ContentProvider matched " + uri + " but failed to implemented it."));
                return null;
            }
        }

		// Updates are rejected like Insert and Delete.
		public override int Update (Android.Net.Uri uri, ContentValues values, string selection,
			string[] selectionArgs) {
			SuckyXamarinException(new IllegalArgumentException());
			return -1;
		}

		// Only blob URIs are accepted. A local copy is served read-only at once. Otherwise, unless
		// local-only, the network service is started and the blob is fetched, blocking this thread
		// until the download finishes or the timeout cancels it.
		public override ParcelFileDescriptor OpenFile (Android.Net.Uri uri, string mode)
		{
            Core.Model.DatabaseHelpers.DatabaseCreationTask.Wait();
			var match = ProviderUriMatcher.Match(uri);
			if (match != (int)Provided.BlobWithId) {
				SuckyXamarinException(new IllegalArgumentException("Bad format: " + uri));
				return null;
			}

			var p = BlobRequestParameters.ForUri(uri);
			var blobHash = p.BlobHash;
			var destination = GarteviaBlobProcessor.LocalPathForBlob(blobHash);
			if (File.Exists(destination)) {
                return ParcelFileDescriptor.Open(new Java.IO.File(destination), ParcelFileMode.ReadOnly);
            }
			// With timeout 0 or localOnly, a missing file fails here without any network work.
			if (p.LocalOnly) {
                SuckyXamarinException(new Java.IO.FileNotFoundException("File not found locally and not checking remote."));
                return null;
			}

			try {
				Context.StartService(new Android.Content.Intent(Context, typeof(NetworkService)));
				// Waits once per provider instance for application startup. The flag is set only
				// when a user is identified, so with no user every call waits and fails again.
				if (!_NetworkInitialized) {
					AppSupport.StartupApplicationTask.Wait();
				
					if (AppSupport.Shared.HasIdentifiedUser) {
						_NetworkInitialized = true;
					} else {
						SuckyXamarinException(new SecurityException("User not connected"));
						return null;
					}
				}

				// Timeout is in milliseconds: "?timeout=5000" cancels the fetch after 5 seconds,
				// and no timeout means the fetch is never cancelled.
				var timeoutToken = p.Timeout == null 
                    ? CancellationToken.None : new CancellationTokenSource(p.Timeout.Value).Token;
				// Result blocks, and a cancellation or fetch failure arrives as an exception
				// handled in the catch below.
				var filename = Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(null, blobHash, BlobFilter.None, true, timeoutToken).Result;
				// A path is accepted only if the file is really on disk after the fetch.
				if (filename == null || !File.Exists(filename))
				{
					SuckyXamarinException(new IllegalArgumentException("missing blob: " + uri));
					return null;
				}

				var file = new Java.IO.File(filename);
				return ParcelFileDescriptor.Open(file, ParcelFileMode.ReadOnly);
			} catch (Exception n) {
				SuckyXamarinException(new IllegalArgumentException(string.Format("File error: {0}\n{1}", uri, n)));
				return null;
			}
		}

		// Concatenates argument arrays in order, so the placeholders added by AppendClause line up
		// with their values. Null or empty inputs pass the other side through: (null, "42") gives
		// ["42"], and (["a"], "42") gives ["a","42"].
		private static string[] AppendArguments(string[] originalValues, params string[] newValues)
		{
			if (originalValues == null || originalValues.Length == 0) {
				return newValues ?? new string[0];
			}
			if (newValues == null || newValues.Length == 0) {
				return originalValues ?? new string[0];
			}
			var result = new string[originalValues.Length + newValues.Length];
			Array.Copy(originalValues, 0, result, 0, originalValues.Length);
			Array.Copy(newValues, 0, result, originalValues.Length, newValues.Length);
			return result;
		}

		// Joins with AND without adding parentheses. Because of that, a caller clause containing
		// OR binds before the added condition.
		private string AppendClause(string originalClause, string newClause)
		{
			if (string.IsNullOrWhiteSpace(originalClause)) {
				return newClause;
			}
			if (string.IsNullOrWhiteSpace(newClause)) {
				return originalClause;
			}
			return string.Format("{0} AND {1}", originalClause, newClause);
		}

        // Opens the database lazily, using double-checked locking on _SyncLock so only one thread
        // opens it. It tries up to 100 times, 100 ms apart (about 10 seconds), and throws after
        // the last failure. The handle is read-only and is kept for the provider's lifetime.
        private SQLiteDatabase _Database {
            get {
                if (__Database == null) {
                    lock (_SyncLock) {
                        if (__Database == null) {
							Core.Model.DatabaseHelpers.DatabaseCreationTask.Wait();
							for (int a = 0; a < 100; a++) {
								try {
									__Database = SQLiteDatabase.OpenDatabase(Core.Model.DatabaseHelpers.DatabasePath, null, DatabaseOpenFlags.OpenReadonly);
									break;
								} catch (System.Exception e) {
									if (a == 99) {
										throw new Exception("Out of time connecting content provider database: {0}", e);
									}
									System.Threading.Thread.Sleep(100);
								}
							}
                        }
                    }
                }
                return __Database;
            }
        }

        // Created on first use after the database exists; there is no lock here, unlike _Database.
        private Core.AppModel.AppStorageContext _Storage {
            get {
                if (__Storage == null) {
					Core.Model.DatabaseHelpers.DatabaseCreationTask.Wait();
                    __Storage = AppPipelineProvider.Instance.CreateStorageContext();
                }
                return __Storage;
            }
        }

        // Notifies observers of the objects directory URI, not of per-feed URIs. The false
        // argument keeps the change from triggering a network sync.
        private void NotifyObjectChanged()
        {
            var uri = UriForDirectory(Provided.Objects);
            Context.ContentResolver.NotifyChange(uri, null, false);
        }

        // Passes object changes through _ObjectNotifier rather than notifying directly.
        public void AnyObjChanged(object sender, EventArgs e)
        {
            _ObjectNotifier.Execute();
        }

        public void FeedChanged(object sender, EventCoordinator.FeedChangedEventArgs e)
        {
            // Observers of .../feeds/<id> hear about changes to that feed.
            var uri = UriForItem(Provided.FeedWithId, e.Feed.Id.ToString());
            Context.ContentResolver.NotifyChange(uri, null, false);
        }

        public void FeedMemberChanged(object sender, EventCoordinator.FeedMemberChangedEventArgs e)
        {
            // Uses the members/<feedId> form that FeedMembersForFeed queries match.
            var uri = UriForItem(Provided.FeedMembersForFeed, e.Member.FeedId.ToString());
            Context.ContentResolver.NotifyChange(uri, null, false);
        }

        public void IdentityChanged(object sender, EventCoordinator.IdentityChangedEventArgs e)
        {
            foreach (var i in e.Identities)
            {
                // An owned identity change clears the cached account id, so the next user query
                // reloads it from AppSupport.
                if (i.Owned)
                {
                    _UserAccountId = null;
                }
                var uri = UriForItem(Provided.IdentityWithId, i.Id.ToString());
                Context.ContentResolver.NotifyChange(uri, null, false);
            }
        }

		// Checks run in order: fixed package names, then prefix names, then the system shared-uid
		// form, then a cache of earlier system-app results. After that comes a live system-app
		// check and finally the stored preference "3pa", which defaults to false. A null id is
		// always refused.
		public static bool Whitelisted(string appId) {
			if (appId == null) {
				return false;
			}
            if (appId == "zaldaria.osm" ||
                appId == "zaldaria.omlet.tizen.hello" ||
                appId == "zaldaria.omlet.tizen.accessory" ||
				appId == "zaldaria.omlet.wear.hello" ||
				appId == "zaldaria.omlet.wear.app" ||
				appId == "com.braribex.feed.socialfeedprovider" ||
				appId == "com.braribex.opensense.social" ||
				appId == "com.braribex.launcher" ||
				appId == "com.braribex.album" ||
				appId == "com.braribex.gallery" ||
				appId == "com.braribex.prism.osm" ||
				appId == "com.braribex.android.mail" ||
				appId == "com.braribex.video" ||
				appId == "com.briveria.zaldaria.test" ||
				IsTrustedPrefix(appId, "com.briveria.ephoto") ||
				IsTrustedPrefix(appId, "com.briveria.gallery") ||
				IsTrustedPrefix(appId, "com.briveria.launcher") ||
				IsTrustedPrefix(appId, "com.android.launcher") ||
				IsTrustedPrefix(appId, "com.android.camera") ||
				appId.StartsWith("android.uid.system:", StringComparison.InvariantCultureIgnoreCase)) {
				return true;
			}
			bool hasAccess;
			// The cache only ever holds true, so non-system callers skip it and are checked
			// against the preference again on every query.
			if (_AppsWithAccess.TryGetValue(appId, out hasAccess)) {
				return hasAccess;
			}
			if (IsSystemApp(appId)) {
				// Caching means a package keeps access for the rest of the process lifetime.
				_AppsWithAccess.AddOrUpdate(appId, true, (key, oldValue) => true);
				return true;
			}

			// Reads the preference on every call for packages not listed above.
			var prefs = AppPreferences.Load();
			return prefs.Get("3pa", false);
		}

		public static bool IsSystemApp(string appId)
		{
			return PlatformUtils.IsSystemApp(appId);
		}

		// An exact, case-insensitive name match is trusted outright. A longer name with the
		// prefix, such as "com.android.camera2" for "com.android.camera", is trusted only if it is
		// also a system app.
		private static bool IsTrustedPrefix(string appId, string prefix)
		{
			return appId.Equals(prefix, StringComparison.InvariantCultureIgnoreCase) ||
				(appId.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase) && IsSystemApp(appId));
		}

        private static string _UserAccountId;
        // Static cache shared by all instances; it is filled from AppSupport.Shared.MyAccount
        // while null and reset by IdentityChanged.
        private static string UserAccountId {
            get {
                if (_UserAccountId == null) {
					_UserAccountId = AppSupport.Shared.MyAccount;
                }
                return _UserAccountId;
            }
        }

		// Outside a binder call, CallingUid equals the process uid, so in-process access also
		// returns Authority. Packages running under a shared uid come back from GetNameForUid as
		// "name:uid", which is why Whitelisted checks the "android.uid.system:" prefix.
		public static string GetCallingActivityId(Context context) {
			int myUid = Android.OS.Process.MyUid();
			int callingUid = Binder.CallingUid;
			if (callingUid == myUid) {
				return Authority;
			}

			return context.PackageManager.GetNameForUid(callingUid);
		}

		// Never throws; it only writes to the console, so every caller must return its own
		// fallback value right after calling it.
		public static void SuckyXamarinException(Throwable e) {
            // Java exceptions are apparently useless in Xamarin.
            Console.WriteLine("Fatal error accessing Omlet service: {0}", e);
		}
		
        // Static, so one access cache is shared by every provider instance in the process.
        private static readonly ConcurrentDictionary<string, bool> _AppsWithAccess = new ConcurrentDictionary<string, bool>();
		private object _SyncLock = new object();
		private LimitedActionRunner _ObjectNotifier;
		// Built once on first use; "#" matches one numeric segment and "*" matches any single
		// segment.
		private static UriMatcher _ProviderUriMatcher;
		// Same value as Authority.
		public const string SuperAppId = "zaldaria.osm";

        private static UriMatcher ProviderUriMatcher {
            get {
                if (_ProviderUriMatcher == null) {
                    _ProviderUriMatcher = new UriMatcher(UriMatcher.NoMatch);
                    _ProviderUriMatcher.AddURI(Authority, "objects", (int)Provided.Objects);
                    _ProviderUriMatcher.AddURI(Authority, "feeds", (int)Provided.Feeds);
                    _ProviderUriMatcher.AddURI(Authority, "feeds/#", (int)Provided.FeedWithId);
                    _ProviderUriMatcher.AddURI(Authority, "members", (int)Provided.FeedMembers);
                    _ProviderUriMatcher.AddURI(Authority, "members/*", (int)Provided.FeedMembersForFeed);
                    _ProviderUriMatcher.AddURI(Authority, "user", (int)Provided.User);
                    _ProviderUriMatcher.AddURI(Authority, "accounts", (int)Provided.Accounts);
					_ProviderUriMatcher.AddURI(Authority, "identities", (int)Provided.Identities);
					_ProviderUriMatcher.AddURI(Authority, "identities/#", (int)Provided.IdentityWithId);
					_ProviderUriMatcher.AddURI(Authority, "blobs/*", (int)Provided.BlobWithId);
					_ProviderUriMatcher.AddURI(Authority, "feeds_having_contact/#", (int)Provided.FeedsHavingContact);
                }
                return _ProviderUriMatcher;
            }
        }

        private SQLiteDatabase __Database;
        private Core.AppModel.AppStorageContext __Storage;
		// Set once the first OpenFile finds an identified user, so later network fetches skip the
		// startup wait.
		private bool _NetworkInitialized;

        // Resolves only feed item URIs, holding the storage context's monitor. If ParseId throws,
        // the last segment is tried as a feed key. Every other URI kind gives null.
        public static Feed FeedForUri(Core.AppModel.AppStorageContext storage, Android.Net.Uri uri) {
            var provided = GetProvidedType(uri);
            if (provided == Provided.FeedWithId) {
                lock (storage) {
                    try
                    {
                        long feedId = ContentUris.ParseId(uri);
                        return storage.GetObjectById<Feed>(feedId);
                    } catch (Exception) {
                        // try to interpret as a username/group name
                        string name = uri.LastPathSegment;
                        return storage.GetObjectByKey<Feed>(name);
                    }
                }
            }
            return null;
        }
		
		// Feed URIs resolve to the existing feed. Identity URIs create a direct feed with that
		// identity through ActionUtility. Any other kind gives null.
		public static async Task<Feed> FeedForGroupOrContact(Core.AppModel.AppStorageContext storage, Android.Net.Uri uri) {
			var provided = GetProvidedType(uri);
			if (provided == Provided.FeedWithId) {
                return FeedForUri(storage, uri);
			} else if (provided == Provided.IdentityWithId) {
                long identityId = ContentUris.ParseId(uri);
                return await ActionUtility.CreateDirectFeedAsync(storage.GetObjectById<Identity>(identityId));
			}
			return null;
		}
	}
}
