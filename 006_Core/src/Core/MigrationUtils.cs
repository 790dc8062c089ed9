/*
 * Copies a user's data from the older YJ SQLite database, yeouiju.db3 in private app data, into
 * current storage, converting feed identifiers and message bodies between the YJ and LD formats.
 * BlockForMigration gates startup on a persisted MigrationStatus, waiting on the shared
 * MigrationTask behind a progress dialog and sometimes for a confirmed account. The table copiers
 * page through old rows 350 at a time by ascending ID inside one storage action each, forcing old
 * row ids so references between migrated rows still match. YJFeedParts and LDFeedParts convert
 * feeds both ways, and ReencodeLikes caches liker lookups in the static _LikerLookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Core;
using Core.App;
using Core.CloudStorage;
using Core.Html;
using Core.Messaging;
using Core.Model;
using Core.Protocol;

using Gartevia;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SQLite;

namespace Core
{
  /// <summary>
  /// v1.1 migration from Yeouiju to Gartevia.
  /// The models here are basically copies of the old v1.1 models.
  /// They do not contain static lookup methods because these would all fail on the modified model objects.
  /// </summary>
  public static partial class MigrationUtils
  {
    #region Yeouiju v1.1 Models

    /// <summary>
    /// Extends DbObj with the two extra columns that MigrateYeouijuObjects reads; FeedIdentifier is
    /// filled by the "feed.Identifier as FeedIdentifier" alias in that join, so the object's feed
    /// can be converted without a second query.
    /// </summary>
    public class YJDbObj : DbObj
    {
      /// <summary>
      /// In YJ, messages only have a single ID, defined by the app.
      /// </summary>
      /// <value>The universal identifier.</value>
      public byte[] UniversalId { get; set; }

      /// <summary>
      /// Cached because YJ only stored the Internal Id
      /// </summary>
      /// <value>The feed identifier.</value>
      public string FeedIdentifier { get; set; }
    }

    #endregion

    #region Yeouiju v1.1 Gartevia v1.1 New Models

    /// <summary>
    /// Backing field for the lazily built database path; computed on first read and reused
    /// afterwards.
    /// </summary>
    private static string _YeouijuDatabasePath;
    private static string YeouijuDatabasePath {
      get {
        if (_YeouijuDatabasePath == null)
          _YeouijuDatabasePath = Path.Combine(PlatformUtils.AppDataDirectoryPrivate, "yeouiju.db3");
        return _YeouijuDatabasePath;
      }
    }

    /// <summary>
    /// Null until first read; afterwards it mirrors the "migration" preference so later reads don't
    /// reload preferences.
    /// </summary>
    private static int? _MigrationStatus;
    private static int MigrationStatus {
      get {
        if (_MigrationStatus == null) {
          // A missing preference reads as 0. BlockForMigration treats int.MaxValue as finished and
          // 100 as the state that still waits for a confirmed account.
          _MigrationStatus = AppPreferences.Load().Get("migration", 0);
        }
        return _MigrationStatus.Value;
      }
      set {
        // The cached value is set first, and every assignment writes through to preferences at
        // once, so the status survives a restart.
        _MigrationStatus = value;
        AppPreferences.Load().Edit().Set("migration", value).Save();
      }
    }


    /// <summary>
    /// Returns at once when the stored status is int.MaxValue. Otherwise it runs the migration
    /// behind a progress dialog if the old database file exists, then decides whether the status
    /// may become int.MaxValue. Cancelling the caller's token closes the dialog and ends any wait
    /// for an account but leaves the status unchanged, so the next call repeats the check.
    /// </summary>
    public static async Task BlockForMigration(IContextProvider ctx, CancellationToken cancellationToken = default(CancellationToken))
    {
      if (MigrationStatus == int.MaxValue)
        return;

      if (HasMigrationData) {
        var progress = PlatformTasks.ProgressDialog(ctx, string.Empty, Vernacular.Catalog.GetString("Just a moment..."));
        // Tying the dialog to the token lets a caller's cancel close it; the same TrySetCanceled
        // call after the await closes it on a normal finish.
        cancellationToken.Register(() => progress.TrySetCanceled());
        GA.TrackEvent(GA.Category.App, GA.Action.MigratedYeouiju);

        Logger.WriteLine("Migrating user data...");
        var sw = new Stopwatch();
        sw.Start();
        // MigrationTask starts the work if it hasn't run and returns the shared completion task,
        // so repeated callers all wait on one result.
        await MigrationUtils.MigrationTask;
        Logger.WriteLine("Migration complete in {0}ms.", sw.ElapsedMilliseconds);
        progress.TrySetCanceled();
      }

      // Only check this once
      var isLoggedIn = AppSupport.Shared.HasIdentifiedUserUncached;
      // Only a user who is not yet identified while the status equals 100 enters the wait; every
      // other case falls to the else branch and marks migration finished.
      if (!isLoggedIn && MigrationStatus == 100) {
        // The continuation cancels gotAccount once IdentityConfirmedAsync finishes in any way,
        // since ContinueWith with no options runs after success, fault or cancellation alike; that
        // cancellation is the signal that ends the alert loop.
        var gotAccount = new CancellationTokenSource();
        // Grab our accounts.
        ExceptionSupport.IgnoreExceptions(Task.Run(() => AppSupport.Shared.IdentityConfirmedAsync(cancellationToken))
            .ContinueWith(t => gotAccount.Cancel()), true);

        // Linking the two tokens stops the loop when either the account attempt ends or the caller
        // cancels.
        var ct = CancellationTokenSource.CreateLinkedTokenSource(gotAccount.Token, cancellationToken).Token;
        try {
          var emsg = Vernacular.Catalog.GetString("Please check your internet connection and try again.");
          // Example: if the account is confirmed after 14 seconds and each alert is dismissed
          // right away, alerts appear near 6s and 12s and the third delay is cancelled at 14s. A
          // cancelled Task.Delay throws, which the empty catch below absorbs.
          while (!ct.IsCancellationRequested) {
            // Show the connection dialog every 6s until the account is confirmed
            await Task.Delay(6000, ct);
            // Checked again after the delay so no alert is shown when cancellation arrived just as
            // the delay ended.
            if (ct.IsCancellationRequested)
              break;
            await PlatformTasks.AlertDialog(ctx, string.Empty, emsg);
          }
        } catch { }
        // Only the account signal marks migration finished; ending through the caller's token
        // alone leaves status 100 in place.
        if (gotAccount.IsCancellationRequested) {
          MigrationStatus = int.MaxValue;
        }
      } else {
        MigrationStatus = int.MaxValue;
      }
    }

    #region IdentityAppObject

    /// <summary>
    /// Reads an identity stored by YJ as a JSON array of strings, where Parts[0] is the identity
    /// and Parts[1] the app, as IdentityAppJson shows.
    /// </summary>
    [DataContract]
    class IdentityAppObject
    {
      [DataMember]
      string[] Parts { get; set; }

      /// <summary>
      /// Only Identity and App carry DataMember names in IdentityAppJson, so a serializer honoring
      /// DataContract writes {"identity":...,"app":...} and leaves Parts out. YJFeedParts embeds
      /// this text as the "scope" value of a feed key.
      /// </summary>
      public string FeedIdentityEncoding {
        get {
          var mine = new IdentityAppJson {
            Parts = Parts
          };
          return JsonUtils.SerializeObject(mine);
        }
      }

      public IdentityAppJson ObjectEncoding {
        get {
          var mine = new IdentityAppJson {
            Parts = Parts
          };
          return mine;
        }
      }

      /// <summary>
      /// The raw array is wrapped as the value of Parts so it deserializes into this type. Example:
      /// ["id1","app1"] becomes {Parts:["id1","app1"]}, giving Identity "id1" and App "app1". The
      /// input is spliced in unescaped, so it must already be a JSON array.
      /// </summary>
      public static IdentityAppObject Decode(string yjIdentity)
      {
        var json = "{" + "Parts:" + (yjIdentity) + "}";
        var obj = JsonUtils.DeserializeObject<IdentityAppObject>(json);
        return obj;
      }

      [DataContract]
      public class IdentityAppJson
      {
        /// <summary>
        /// Not a DataMember, so it is not serialized; it only backs the two getters below, which
        /// throw if the array has fewer than two entries.
        /// </summary>
        public string[] Parts { get; set; }

        [DataMember(Name = "identity")]
        public string Identity {
          get {
            return Parts[0];
          }
        }

        [DataMember(Name = "app")]
        public string App {
          get {
            return Parts[1];
          }
        }
      }
    }

    #endregion

    #region YJFeedParts

    /// <summary>
    /// Adds the LinkingToken column that the identity queries pull in through their join with
    /// IdentityLink.
    /// </summary>
    public class YJDbIdentity : Identity
    {
      public string LinkingToken { get; set; }
    }

    /// <summary>
    /// Reads a YJ feed string: a JSON array whose item 0 is an identity array encoded as a string,
    /// item 1 an ordering value, and item 2 the feed key in URL-safe base64.
    /// </summary>
    [DataContract]
    class YJFeedParts
    {
      [DataMember]
      object[] Parts { get; set; }

      public IdentityAppObject IdentityApp {
        get {
          var app = (string)Parts[0];
          return IdentityAppObject.Decode(app);
        }
      }

      /// <summary>
      /// Item 1 of the array is never read; every converted key is written as unordered.
      /// </summary>
      public string Ordered {
        get {
          return "false";
        }
      }

      public string Key {
        get {
          return (string)Parts[2];
        }
      }

      /// <summary>
      /// This is the feed identified field.
      /// </summary>
      /// <value>The feed key encoding.</value>
      public byte[] FeedKeyEncoding {
        // Example: identity "id1", app "app1" and key "ab-_" give
        // {"scope":{"identity":"id1","app":"app1"},"ordered":false,"key":"ab+/"}. Replacing '-'
        // and '_' turns the URL-safe key into standard base64, and the key needs no escaping
        // because base64 text has no quotes.
        get {
          string encoded = string.Format("{{\"scope\":{0},\"ordered\":{1},\"key\":\"{2}\"}}", IdentityApp.FeedIdentityEncoding, Ordered, Key.Replace('-', '+').Replace('_', '/'));
          return Encoding.UTF8.GetBytes(encoded);
        }
      }

      /// <summary>
      /// Same wrapping as IdentityAppObject.Decode; Parts is typed object[] because item 1 need not
      /// be a string.
      /// </summary>
      public static YJFeedParts Decode(string yjFeed)
      {
        var json = "{" + "Parts:" + (yjFeed) + "}";
        var obj = JsonUtils.DeserializeObject<YJFeedParts>(json);
        return obj;
      }
    }

    /// <summary>
    /// Reads an LD feed key in the JSON shape that YJFeedParts.FeedKeyEncoding writes, so the two
    /// types convert a feed in either direction.
    /// </summary>
    [DataContract]
    class LDFeedParts
    {
      [DataMember(Name = "scope")]
      public IdentityAppJson Scope { get; set; }

      [DataMember(Name = "ordered")]
      public bool Ordered { get; set; }

      [DataMember(Name = "key")]
      public string Key { get; set; }

      /// <summary>
      /// Reverses FeedKeyEncoding: standard base64 goes back to URL-safe and the scope is
      /// re-embedded as an escaped string. Example: identity "id1", app "app1", key "ab+/" give
      /// ["[\"id1\",\"app1\"]",0,"ab-_"], which YJFeedParts.Decode reads back to the same identity,
      /// app and key. The ordering item is always written as 0.
      /// </summary>
      public string AsYeouijuServerFeed()
      {
        var key = Key.Replace ('/', '_').Replace ('+', '-');
        return string.Format("[\"[\\\"{0}\\\",\\\"{1}\\\"]\",0,\"{2}\"]", Scope.Identity, Scope.App, key);
      }

      [DataContract]
      public class IdentityAppJson
      {
        [DataMember(Name = "identity")]
        public string Identity { get; set; }

        [DataMember(Name = "app")]
        public string App { get; set; }
      }
    }

    #endregion

    #endregion

    /// <summary>
    /// Deletes feed rows whose identifier is NULL from the old database itself, before any copy,
    /// and logs the count only when rows were removed.
    /// </summary>
    private static void CleanupYeouijuDatabase (SQLiteConnection yj)
    {
      var removed = yj.Execute ("DELETE FROM feed WHERE identifier IS NULL");
      if (removed != 0)
        Logger.WriteLine ("Removed {0} bad feeds from yeouiju.", removed);
    }

    #region Authentication Migration

    /// <summary>
    /// Carries over the owned account's linking token and the stored device token; either may be
    /// null when its read failed, and the pair is passed on as is.
    /// </summary>
    private static void MigrateYeouijuAuthentication (SQLiteConnection yj)
    {
      // We only want to migrate the current identity's device authentication
      using (var connector = DatabaseHelpers.Connect ()) {
        using (var storage = YeouijuStorageContext.Create (connector, false)) {
          storage.Messaging.SetDeviceAuthentication (GetYeouijuAccount(yj), GetYeouijuDeviceToken(yj));
        }
      }
    }

    private static byte[] GetYeouijuDeviceToken (SQLiteConnection yj)
    {
      try {
        // ExecuteScalar reads the first row's value; a missing table or other query error is
        // logged by the outer catch and yields null.
        var token = yj.ExecuteScalar<string> ("SELECT DeviceToken FROM MDeviceToken");
        // the token may be missing it's base64 padding
        for (var i = 0; i < 3; i++) {
          try {
            return CommonUtils.FromBase64String (token);
          } catch (Exception) {
            token += '=';
          }
        }
      } catch (Exception ex) {
        Logger.WriteLine ("Couldnt get existing token {0}", ex);
      }
      return null;
    }

    private static string GetYeouijuAccount (SQLiteConnection yj)
    {
      try {
        // Joins the owned identity to its IdentityLink row; LIMIT 1 without ORDER BY means that,
        // with several owned identities, which token comes back is not fixed.
        return yj.ExecuteScalar<string> ("SELECT l.LinkingToken FROM identity i, IdentityLink l WHERE i.linkingTokenId = l.id AND i.owned=1 LIMIT 1");
      } catch (Exception ex) {
        Logger.WriteLine ("Couldnt get existing account {0}", ex);
      }
      return null;
    }

    private static bool GetYeouijuOwned (SQLiteConnection yj)
    {
      try {
        // True when at least one identity row has owned=1; a query error is logged and gives
        // false.
        return yj.ExecuteScalar<long> ("SELECT COUNT(*) FROM identity i WHERE i.owned=1") > 0;
      } catch (Exception ex) {
        Logger.WriteLine ("Couldnt get existing account {0}", ex);
      }
      return false;
    }

    #endregion

    #region Identity Migration

    /// <summary>
    /// Copies identities in two passes inside one storage action. The first recreates every old
    /// identity under its old row id; the second runs only after all of them exist and registers
    /// each linked account token.
    /// </summary>
    private async static Task MigrateYeouijuIdentities(SQLiteConnection yj)
    {
      // PERF: All messages need user details, so by migrating users first we save lookup time later
      //  Additionally importing is highly associative with aggregates, so it will be very pleasant to go in order
      await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) => {
        long lastId = 0;
        while (true) {
          // Keyset paging: each batch takes up to 350 rows with ID above the last one seen, so the
          // final short batch is followed by one empty query that ends the loop.
          var identities = yj.Query<YJDbIdentity>("SELECT i.*,l.LinkingToken FROM identity i LEFT OUTER JOIN IdentityLink l ON i.linkingTokenId = l.id WHERE i.ID > ? ORDER BY i.ID ASC LIMIT 350", lastId);
          if (identities.Count == 0) { break; }
          foreach (var identity in identities) {
            // lastId advances before the try, so a row that throws is logged and skipped rather
            // than fetched again forever.
            lastId = identity.Id;
            try {
              // We need to grab the actual identity from the principle. This will fix our TokenFields
              var identityString = IdentityAppObject.Decode(identity.Principal).ObjectEncoding.Identity;
              var principal = RawIdentity.Parse(identityString);
              // The linking token is carried only for identities that have an app date; others are
              // added without one.
              var linkingToken = identity.HasAppDate.HasValue ? identity.LinkingToken : null;

              // Add the new identity and assign some of the old stored or approximated fields
              // We take the Id so that references in the v1.1 system will work when we migrate the rest of the stuff
              storage.ForceRowId(typeof(Identity), identity.Id);

              // Name, thumbnail hash, app date and display value go in on creation; the remaining
              // old columns are copied onto the returned object and saved with UpdateObject.
              var newIdentity = ContactProcessor.AddOrUpdateIdentity((AppModel.AppStorageContext)storage, commit, principal, identity.Name, identity.ThumbnailHash, null, linkingToken, true, identity.HasAppDate, identity.Display);
              newIdentity.DateAdded = identity.DateAdded;
              newIdentity.AddressBookIdentifier = identity.AddressBookIdentifier;
              newIdentity.AddressBookName = identity.AddressBookName;
              newIdentity.InAddressBook = identity.InAddressBook;
              newIdentity.MessageCount = identity.MessageCount;
              storage.UpdateObject(newIdentity);
            } catch (Exception ex) {
              Logger.WriteLine ("Failed to migrate identity {0}, {1}", identity.Name, ex);
            }
          }
        }

        // The second pass runs after every identity exists. It registers each linked app account
        // by its token as a Gartevia identity and marks its MAccount real.
        lastId = 0;
        // we couldnt mark stuff owned with "our" id since the fingerprint would be wrong. reissue attempt here
        while (true) {
          // This query uses an inner join and HasApp=1, so only identities with both a link row
          // and an app are visited.
          var accounts = yj.Query<YJDbIdentity>("SELECT i.*,l.LinkingToken FROM identity i, IdentityLink l WHERE i.linkingTokenId = l.id AND i.HasApp=1 AND i.id > ? ORDER BY i.ID ASC LIMIT 350", lastId);
          if (accounts.Count == 0) { break; }
          foreach(var account in accounts) {
            try {
              lastId = account.Id;
              var token = account.LinkingToken;
              // Empty tokens and those prefixed "gen_" or "addr_" (case-insensitive) are not
              // treated as Gartevia account tokens.
              if (string.IsNullOrEmpty(token) || token.StartsWith("gen_", StringComparison.OrdinalIgnoreCase) || token.StartsWith("addr_", StringComparison.OrdinalIgnoreCase))
                continue;

              // The token itself becomes the principal of an identity of the Gartevia type,
              // separate from the identity migrated in the first pass.
              var principal = RawIdentity.Create (token, RawIdentity.IdentityType.Gartevia);
              var identity = ContactProcessor.AddOrUpdateIdentity ((AppModel.AppStorageContext)storage, commit, principal, account.Name, account.ThumbnailHash, null, null, false, account.HasAppDate);

              // we want this account to always be considered real, even if never messaged
              var myAccount = storage.GetObjectById<MAccount>(identity.AccountId);
              myAccount.Real = true;
              storage.UpdateObject(myAccount);
            } catch (Exception ex) {
              Logger.WriteLine ("Failed to migrate account {0}, {1}", account.Name, ex);
            }
          }
        }
      });
    }

    #endregion

    #region Favorites/Contacts Migration

    /// <summary>
    /// Compared byte for byte against the decoded YJ key in IsYeouijuControlFeedKey.
    /// </summary>
    private static readonly byte[] FeedKeyContacts = Encoding.UTF8.GetBytes ("contacts");
    private static readonly byte[] FeedKeyFavoriteThings = Encoding.UTF8.GetBytes ("favoritethings");

    /// <summary>
    /// A key is a control key when it is empty, exactly "contacts" or "favoritethings", or starts
    /// with "control_". Examples: "control_x" and "control_" match; "contro" fails the length
    /// check; "controls" fails at index 7. A null key throws on the Length read.
    /// </summary>
    public static bool IsYeouijuControlFeedKey (byte[] key)
    {
      if (key.Length == 0) {
        return true;
      }
      if (CommonUtils.ByteArraysEqual (key, FeedKeyContacts) ||
          CommonUtils.ByteArraysEqual (key, FeedKeyFavoriteThings)) {
        return true;
      }
      var controlPrefix = Encoding.UTF8.GetBytes ("control_");
      if (key.Length < controlPrefix.Length) {
        return false;
      }
      for (var i = 0; i < controlPrefix.Length; i++) {
        if (controlPrefix[i] != key[i]) {
          return false;
        }
      }
      return true;
    }

    #endregion

    #region Feed Migration

    /// <summary>
    /// In yeouiju, feeds were identified by a array of three strings
    /// 1: Identity json
    /// 2: integer value or "true" for ordered
    /// 3: base64 encoded feed identifier
    /// </summary>
    /// <param name="ldFeed"></param>
    public static string GarteviaToYeouijuFeed (LDFeed ldFeed)
    {
      // Reads ldFeed.Key as the scope, ordered and key JSON that FeedKeyEncoding produces and
      // rebuilds the YJ array string from it.
      var feed = JsonUtils.DeserializeObject<LDFeedParts>(ldFeed.Key);
      return feed.AsYeouijuServerFeed ();
    }

    /// <summary>
    /// Any failure, whether a bad array, bad base64 or a short Parts array, surfaces as a
    /// PermanentException carrying the input string, so callers that catch per row log it and move
    /// on.
    /// </summary>
    public static LDFeed YeouijuToGarteviaFeed (string yjFeed)
    {
      try {
        // The YJ feed has the Feed Key ob64'd, but LD wants the json object version. Fix this here
        var feed = YJFeedParts.Decode (yjFeed);
        var key = feed.Key;
        // The decoded bytes serve only the control-key test and the special case below; the key
        // stored on the new feed is the JSON from FeedKeyEncoding.
        var binKey = CommonUtils.FromBase64String(key);
        // For this one fixed identity value the decoded key bytes are themselves an encoded
        // LDFeed, so they are decoded directly instead of converted.
        if (feed.IdentityApp.ObjectEncoding.Identity == "sub:2a5a06cc191337cc57ee419cc305e3c37b2faece765a45a482d1fac5523cd56") {
          // these are in the form of raw LDFeeds instead of compatible YJ feeds... (the patch came too late)
          return LDFeed.Decode (Encoding.UTF8.GetString (binKey));
        }

        var isControl = IsYeouijuControlFeedKey (binKey);
        // Every legacy feed gets LEGACY_ACCOUNT; control feeds are marked with Kind "c" and all
        // others have no kind.
        var ldFeed = new LDFeed() {
          Account = LDFeed.LEGACY_ACCOUNT,
          Kind = isControl ? "c" : null,
          Key = feed.FeedKeyEncoding,
        };
        return ldFeed;
      } catch (Exception ex) {
        throw new PermanentException (string.Format("Failed to convert YJ feed to LD feed: {0}", yjFeed), ex);
      }
    }

    /// <summary>
    /// Copies feed rows with the same 350-row keyset paging, converting each identifier and keeping
    /// the old row id; feeds that convert to control feeds are skipped.
    /// </summary>
    private async static Task MigrateYeouijuFeeds(SQLiteConnection yj)
    {
      await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) => {
        long lastId = 0;
        while (true) {
          var feeds = yj.Query<Feed>("SELECT * FROM FEED WHERE ID > ? ORDER BY ID ASC LIMIT 350", lastId);
          if (feeds.Count == 0) { break; }
          foreach (var feed in feeds) {
            lastId = feed.Id;
            try {
              // A failed conversion throws PermanentException, caught below, so that feed is
              // logged and left out.
              var ldFeed = YeouijuToGarteviaFeed(feed.Identifier);
              if (ldFeed.IsControlFeed)
                continue;
              // same reasoning as identity
              storage.ForceRowId(typeof(Feed), feed.Id);
              // Identifier and Kind come from the converted feed, display fields and read state
              // are copied, and every migrated feed gets write access and an Acceptance of 2.
              var newFeed = new Feed {
                Identifier = ldFeed.Encoded,
                Kind = ldFeed.Kind,
                Name = feed.Name,
                SpecifiedName = feed.SpecifiedName,
                ThumbnailHash = feed.ThumbnailHash,
                SpecifiedThumbnail = feed.SpecifiedThumbnail,
                RenderableObjId = feed.RenderableObjId,
                RenderableTime = feed.RenderableTime,
                LastReadTime = feed.LastReadTime,
                Expired = feed.Expired,
                HasWriteAccess = true,
                Acceptance = 2,
              };
              storage.InsertObject(newFeed);
            } catch (Exception ex) {
              Logger.WriteLine("Error migrating feed {0}", ex);
            }
          }
        }
      });
    }

    #endregion

    #region Message Migration

    /// <summary>
    /// Converts the specified YeouijuObject into a LDMessage and, as a byproduct, creates an identity.
    /// This exists as a shunt so as to not pollute the model classes with a database read before we're finished writing 1.1
    /// In the meantime, we will rely on the old model objects to "serialize" this data into our new formats
    /// This is the hardest part of migration because references are common in the HTML, so we have to account for anything missing
    /// </summary>
    public static ConversionRecord YJPersistedObjectDataToLDMessage(AppModel.AppStorageContext storage, Task commit, YJPersistedObjectData o)
    {
      // Throws on bad feed or sender strings, on a body that isn't JSON, and on a like or comment
      // whose target isn't found, so callers must handle failure per object.
      var feed = YeouijuToGarteviaFeed(o.Feed);
      var identity = IdentityAppObject.Decode (o.Sender).ObjectEncoding.Identity;
      var sender = RawIdentity.Parse(identity);

      var body = o.Message;

      string senderName = null;
      byte[] identityThumbnailHash = null;

      JToken foundToken;
      // The body is parsed as UTF-8 JSON once; the same JObject supplies sender details and is
      // edited into the new body for likes and comments.
      var jo = JObject.Parse(Encoding.UTF8.GetString(o.Message));
      if (jo.TryGetValue ("senderName", out foundToken)) {
        senderName = foundToken.Value<string> ();
      }
      // A thumbnail value that isn't valid base64 is ignored and left null.
      if (jo.TryGetValue ("senderThumbnailHash", out foundToken)) {
        try {
          identityThumbnailHash = CommonUtils.FromBase64String (foundToken.Value<string> ());
        } catch {}
      }

      // The sender is created or updated without a name; the name from the body is applied only
      // when the stored identity has none, so an existing name is never overwritten.
      var senderIdentity = ContactProcessor.AddOrUpdateIdentity(storage, commit, sender, null, null, null, null, false);
      if (senderIdentity.Name == null) {
        senderIdentity.Name = senderName;
        storage.UpdateObject (senderIdentity);
      }
      var senderAccount = storage.GetObjectById<MAccount>(senderIdentity.AccountId);

      byte[] key = null;

      // A like's key is built by LDUtils.CreateKey from the liker's account and the liked
      // message's typed id, rather than from any universalId in the body.
      if (o.Type == "like") {
        if (!jo.TryGetValue ("referenceId", out foundToken)) {
          throw new ArgumentException ("No referenceId found");
        }
        var str = foundToken.Value<string> ();
        var binReferenceId = CommonUtils.FromBase64String (str);

        // Find the object this should reference. First locate the feed
        var referencedObject = FindMessageWithId(storage, feed, binReferenceId);
        if (referencedObject == null) {
          throw new ArgumentException ("No parent object found");
        }

        // The DbObj stored under the referenced message's Id supplies the existing like counts
        // that GenerateLikeBody adds to.
        var me = storage.GetObjectByKey<DbObj> (referencedObject.Id);
        var msg = new LDMessage {
          Owner = senderAccount.Account,
          Id = referencedObject.TypedId,
        };
        key = LDUtils.CreateKey (msg);
        body = GenerateLikeBody (senderIdentity, jo, me);
      }
      // A comment keeps whatever key the steps below choose; only its referenceId is rewritten to
      // the parent's LD typed id.
      if (o.Type == "comment") {
        if (!jo.TryGetValue ("referenceId", out foundToken)) {
          throw new ArgumentException ("No referenceId found");
        }
        var str = foundToken.Value<string> ();
        var binReferenceId = CommonUtils.FromBase64String (str);

        var referencedObject = FindMessageWithId(storage, feed, binReferenceId);
        if (referencedObject == null) {
          throw new ArgumentException ("No parent object found");
        }
        // make some adjustments ot the json comment
        body = GenerateCommentBody (jo, referencedObject);
      }
      // Messages that are not likes use their own universalId as the key when it decodes; a bad
      // value falls through to a random 12-byte key.
      if (key == null && jo.TryGetValue ("universalId", out foundToken)) {
        // these common feed messages have explicit keys that we shold use in the second half of LD keys
        try {
          var universalId = CommonUtils.FromBase64String (foundToken.Value<string> ());
          key = universalId;
        } catch {}
      }
      if (key == null) {
        // looks like we wont be referencing this object, so make one up
        key = CommonUtils.RandomBytes (12);
      }
      // Timestamps are multiplied by 1000, so 1500 becomes 1500000, matching the
      // seconds-to-milliseconds switch in MigrateYeouijuObjects; Version starts at 0.
      var message = new ConversionRecord {
        OriginalSender = senderIdentity,
        Message = new LDMessage {
          Feed = feed,
          Id = new LDTypedId {
            Type = o.Type,
            Id = key,
          },
          Timestamp = o.Timestamp * 1000,
          Body = body,
          Version = 0,
          Owner = senderAccount.Account,
        },
      };
      return message;
    }

    /// <summary>
    /// Replaces the old referenceId with the parent's encoded LD typed id; the JObject is edited in
    /// place, so the caller's object changes too.
    /// </summary>
    private static byte[] GenerateCommentBody (JObject commentObj, MMessage parent)
    {
      commentObj.Remove ("referenceId");
      commentObj.Add ("referenceId", JToken.FromObject (parent.TypedId.Encoded));
      var mod = commentObj.ToString ();
      return Encoding.UTF8.GetBytes (mod);
    }

    /// <summary>
    /// Merges the incoming like with the counts the target already holds for this sender. Tally
    /// defaults to 1 and Aggregate to 0; a value that isn't a long keeps the default but is still
    /// removed. Example: Tally 1 with a stored like of 2 gives 3; Tally -5 with none stored gives 0
    /// after the clamp. Keys match case-sensitively, so "tally" is not read.
    /// </summary>
    private static byte[] GenerateLikeBody (Identity sender, JObject likeObj, DbObj targetObj)
    {
      JToken existingToken = null;
      var tally = 1L;
      if (likeObj.TryGetValue ("Tally", out existingToken)) {
        try {
          tally = existingToken.Value<long> ();
        } catch {}
        likeObj.Remove ("Tally");
      }
      var aggregate = 0L;
      if (likeObj.TryGetValue ("Aggregate", out existingToken)) {
        try {
          aggregate = existingToken.Value<long> ();
        } catch {}
        likeObj.Remove ("Aggregate");
      }
      var tallyLike = targetObj.Likes;
      // Both maps are keyed by the sender's identity Id; a missing entry adds nothing.
      if (tallyLike.ContainsKey(sender.Id)) {
        tally += tallyLike[sender.Id];
      }
      var aggregateLike = targetObj.AggregateLikes;
      if (aggregateLike.ContainsKey (sender.Id)) {
        aggregate += aggregateLike[sender.Id];
      }
      tally = Math.Max (0, tally);
      aggregate = Math.Max (0, aggregate);
      likeObj.Add ("Tally", JToken.FromObject(tally));
      likeObj.Add ("Aggregate", JToken.FromObject (aggregate));
      var mod = likeObj.ToString ();
      return Encoding.UTF8.GetBytes (mod);
    }

    /// <summary>
    /// Tries each listed type in order and returns the first message found under this feed and id;
    /// null when the feed is not in storage or no type matches. The single LDTypedId is reused with
    /// its Type changed each round.
    /// </summary>
    private static MMessage FindMessageWithId (AppModel.AppStorageContext storage, LDFeed ldFeed, byte[] universalId)
    {
      var typesToLookIn = new string[] { "text", "picture", "location", "app", "animated_gif", "rdl", "ilbc", "canvas", "sticker", "custom_pack" };
      var feed = storage.GetObjectByKey<Feed>(ldFeed.Encoded);
      if (feed == null) {
        return null;
      }

      var msgTypedId = new LDTypedId { Id = universalId };

      foreach (var type in typesToLookIn) {
        msgTypedId.Type = type;
        var key = LDMessage.EncodeFeedIdTypedId(feed.DecodedFeed, msgTypedId);
        var message = storage.GetObjectByKey<MMessage> (key);
        if (message != null) {
          return message;
        }
      }
      return null;
    }

    #endregion

    #region Blob Migration

    /// <summary>
    /// Copies MBlob rows and then MBlobSource rows with the same keyset paging, each under its old
    /// row id; a row that fails is logged and skipped.
    /// </summary>
    private async static Task MigrateYeouijuBlobs(SQLiteConnection yj)
    {
      // identity and feeds, or else they'll dangle
      await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) => {
        long lastId = 0;
        while (true) {
          var feeds = yj.Query<MBlob>("SELECT * FROM MBlob WHERE ID > ? ORDER BY ID ASC LIMIT 350", lastId);
          if (feeds.Count == 0) { break; }
          foreach(var feed in feeds) {
            lastId = feed.Id;
            try {
              storage.ForceRowId(typeof(MBlob), feed.Id);
              // The object's Id is cleared before the insert; the old value has already been
              // handed to ForceRowId.
              feed.Id = 0;
              storage.InsertObject(feed);
            } catch (Exception ex) {
              Logger.WriteLine ("Error migrating blob {0}", ex);
            }
          }
        }
        lastId = 0;
        while (true) {
          var feeds = yj.Query<MBlobSource>("SELECT * FROM MBlobSource WHERE ID > ? ORDER BY ID ASC LIMIT 350", lastId);
          if (feeds.Count == 0) { break; }
          foreach (var feed in feeds) {
            lastId = feed.Id;
            try {
              storage.ForceRowId(typeof(MBlobSource), feed.Id);
              feed.Id = 0;
              storage.InsertObject(feed);
            } catch (Exception ex) {
              Logger.WriteLine("Error migrating blob source {0}", ex);
            }
          }
        }
      });
    }

    #endregion

    #region Object Migration

    /// <summary>
    /// Its Task is what MigrationTask returns and BlockForMigration awaits; being static, one
    /// completion covers the whole process.
    /// </summary>
    static readonly TaskCompletionSource<bool> _MigrationCompletionSource = new TaskCompletionSource<bool>();

    // We cache the liker to identity references so as to save another lookup
    static Dictionary<long, long> _LikerLookup = new Dictionary<long, long>();

    /// <summary>
    /// Copies message objects joined with their feed, keeping only types ShouldMigrateObject
    /// accepts. Each becomes an MMessage keyed by feed and typed id, plus a DbObj under the old row
    /// id that points at it.
    /// </summary>
    private async static Task MigrateYeouijuObjects(SQLiteConnection yj)
    {
      await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) => {
        long lastId = 0;
        while (true) {
          // The inner join drops objects whose feed row is absent, including those removed by
          // CleanupYeouijuDatabase.
          var items = yj.Query<YJDbObj>("SELECT obj.*,feed.Identifier as FeedIdentifier FROM OBJ,FEED WHERE obj.feedId = feed.id AND obj.ID > ? ORDER BY ID ASC LIMIT 350", lastId);
          if (items.Count == 0) { break; }
          foreach(var o in items) {
            lastId = o.Id;
            try {
              // the particulars of the yeouiju implementation means that there are fake objects
              if (!ShouldMigrateObject(o))
                continue;
              var feed = YeouijuToGarteviaFeed(o.FeedIdentifier);
              var msgTypedId = new LDTypedId { Type = o.Type, Id = o.UniversalId };
              var key = LDMessage.EncodeFeedIdTypedId(feed, msgTypedId);
              // The storage code is weird.. just assume it works
              var message = new MMessage {
                FeedIdTypedId = key,
                Timestamp = (long)o.ServerTimestamp * 1000, // switch to ms
              };
              // The MMessage is inserted first because its Id becomes MessageId on the DbObj
              // below.
              storage.InsertObject(message);

              // The first lookup method basically works, we just fix the feed and sender, keeping everything else consistent...
              // This is fraught with pitfalls, but its the fastest route to something that displays.
              storage.ForceRowId(typeof(DbObj), o.Id);
              // FeedId and SenderId are copied as old row ids, which line up with migrated rows
              // when feeds and identities were inserted first under their forced ids.
              var newObj = new DbObj {
                MessageId = message.Id,
                FeedId = o.FeedId,
                SenderId = o.SenderId,
                Timestamp = o.Timestamp,
                ServerTimestamp = o.ServerTimestamp,
                Type = o.Type,
                EncodedLikes = ReencodeLikes(storage, o.Likes),
                EncodedAggregateLikes = ReencodeLikes(storage, o.AggregateLikes),
                LikeCount = o.LikeCount,
                AggregateLikeCount = o.AggregateLikeCount,

              // 1.1 Model
                Text = o.Text,
                ThumbnailHash = o.ThumbnailHash,
                FullSizeHash = o.FullSizeHash,
                EncodedJson = o.EncodedJson,
                RawRequiredBlobHash = o.RawRequiredBlobHash,
                NullableFullSizeHeight = o.NullableFullSizeHeight,
                NullableFullSizeWidth = o.NullableFullSizeWidth,
                NullableAllowsCopy = o.NullableAllowsCopy,
                NullableDuration = o.NullableDuration,
                NullableLatitude = o.NullableLatitude,
                NullableLongitude = o.NullableLongitude,
                NullableHidden = o.NullableHidden,
                NullableEmote = o.NullableEmote,
                NullableSilent = o.NullableSilent,
                NullableWidth = o.NullableWidth,
                NullableHeight = o.NullableHeight,
                NullableDeleted = o.NullableDeleted,
                AudioHash = o.AudioHash,
                GifHash = o.GifHash,
                Filename = o.Filename,
                FileHash = o.FileHash,
                MimeType = o.MimeType,
                Caption = o.Caption,
                AppName = o.AppName,
                AppIdentifier = o.AppIdentifier,
                Uuid = o.Uuid,
                Url = o.Url,
                Name = o.Name,
                PlaceName = o.PlaceName,
                Platform = o.Platform,
                ParentId = o.ParentId,
                IosBundleID = o.IosBundleID,
                CommentCount = o.CommentCount,
                ClickTag = o.ClickTag,
                ViewTag = o.ViewTag,
                Expiration = o.Expiration,
                HdHash = o.HdHash,
                LocalizedNoun = o.LocalizedNoun,
                Noun = o.Noun,
                DisplayText = o.DisplayText,
                DisplayCaption = o.DisplayCaption,
                DisplayHtmlSmall = o.DisplayHtmlSmall,
                DisplayThumbnailHash = o.DisplayThumbnailHash,
                DisplayTitle = o.DisplayTitle,
                Payload = o.Payload,
                Callback = o.Callback,
                WebCallback = o.WebCallback,
              };
              storage.InsertObject(newObj); // this is actually an update
            } catch (Exception ex) {
              Logger.WriteLine ("Error migrating object {0}", ex);
            }
          }
        }
      });
    }

    /// <summary>
    /// Turns a map from old liker identity ids to counts into one keyed by each liker's Gartevia
    /// identity id, then encodes it. Example: {5:1, 9:2} where both 5 and 9 resolve to 40 gives
    /// {40:3}; a liker that doesn't resolve is dropped.
    /// </summary>
    private static byte[] ReencodeLikes (YeouijuStorageContext storage, Dictionary<long, long> likes)
    {
      var result = new Dictionary<long, long>(likes.Count);
      foreach (var kvp in likes) {
        // -1 marks a liker with no Gartevia identity. Such likes are left out of the result.
        var conversation = -1L;
        // Hits come from the static cache; only successful lookups are cached, so a liker that
        // fails to resolve is looked up again on every call.
        try {
          if (!_LikerLookup.TryGetValue (kvp.Key, out conversation)) {
            conversation = -1L;
            // go get it from the db
            var liker = storage.GetObjectById<Identity> (kvp.Key);
            var acct = storage.GetObjectById<MAccount> (liker.AccountId);
            // The first linked identity of the Gartevia type wins; an account with none leaves
            // conversation at -1.
            foreach (var link in acct.LinkedIdentities) {
              var identity = RawIdentity.Parse (link);
              if (identity.Type == RawIdentity.IdentityType.Gartevia) {
                conversation = storage.GetObjectByKey<Identity> (link).Id;
                _LikerLookup.Add (kvp.Key, conversation);
                break;
              }
            }
          }
        } catch (Exception ex) {
          // Any lookup error is logged, and the liker is dropped unless conversation was already
          // set.
          Logger.WriteLine("Error grabbing liker {0}", ex);
        }
        // simplify the dictionary by aggregating
        if (conversation != -1) {
          // Several old likers can map to one identity, so their counts are summed.
          if (result.ContainsKey(conversation)) {
            var current = result[conversation];
            result.Remove(conversation);
            result[conversation] = current + kvp.Value;
          } else {
            result[conversation] = kvp.Value;
          }
        }
      }
      return LikeEncoder.Encode(result);
    }

    // Keep in sync with proper list of DbObj types
    // Does not include: "like", "profile", "comment", "relationship", "recommendation", "command"
    // Invisible Objects (for now): "delete", "undelete", "profile"
    private static bool ShouldMigrateObject (DbObj o)
    {
      // Returns true for the thirteen listed types; any other type, including a null one, is
      // skipped.
      switch (o.Type) {
        case "text":
        case "picture":
        case "canvas":
        case "sticker":
        case "animated_gif":
        case "app":
        case "rdl":
        case "location":
        case "comment":
        case "ilbc":
        case "file":
        case "video":
        case "custom_pack":
          return true;
        default: return false;
      }
    }
    #endregion

    #region Stickers Migration

    /// <summary>
    /// Deletes the named file under data/custom in private app data if it exists; a missing file is
    /// not an error.
    /// </summary>
    private static void DeleteYeouijuStickerFile (string migrationFile)
    {
      var baseDir = Path.Combine(PlatformUtils.AppDataDirectoryPrivate, "data/custom");
      var path = Path.Combine(baseDir, migrationFile);
      if (!String.IsNullOrEmpty (path) && File.Exists (path)) {
        File.Delete (path);
      }
    }

    /// <summary>
    /// Reads the named JSON file under data/custom into a YJLibraryImageList; returns null when the
    /// file is missing or can't be read or parsed, logging the error in the latter case.
    /// </summary>
    private static YJLibraryImageList GetStickersToMigrate (string migrationFile)
    {
      var baseDir = Path.Combine(PlatformUtils.AppDataDirectoryPrivate, "data/custom");
      var path = Path.Combine(baseDir, migrationFile);
      if (!String.IsNullOrEmpty (path) && File.Exists (path)) {
        try {
        using (var reader = new StreamReader(path)) {
          return JsonUtils.DeserializeObject<YJLibraryImageList>(reader.ReadToEnd());
        }  
        } catch(Exception ex) {
          Logger.WriteLine("Failed to load {1}! {0}", ex, migrationFile);
        }
      }
      return null;
    }
    #endregion

    /// <summary>
    /// Pairs a converted message with the sender identity created for it, as
    /// YJPersistedObjectDataToLDMessage returns.
    /// </summary>
    public class ConversionRecord
    {
      public Identity OriginalSender;
      public LDMessage Message;
    }
    /// <summary>
    /// Starts RunMigration on the thread pool while _RanMigration is false and always returns the
    /// shared completion task, whichever call started the work.
    /// </summary>
    public static Task MigrationTask {
      get {
        if (!_RanMigration) {
          Task.Run(RunMigration);
        }
        return _MigrationCompletionSource.Task;
      }
    }

    private static bool _RanMigration = false;

    /// <summary>
    /// True while the old database file exists at YeouijuDatabasePath; it selects the
    /// progress-dialog branch of BlockForMigration.
    /// </summary>
    public static bool HasMigrationData
    {
      get {
        return File.Exists (YeouijuDatabasePath);
      }
    }
  }
}
