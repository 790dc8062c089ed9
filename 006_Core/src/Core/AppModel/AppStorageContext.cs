/*
 * Builds the raw SQLite query and update strings that AppContext runs against the Identity,
 * IdentityLink, FeedMember, Feed, Obj, DelayedObj, Notification, FavoriteIdentity, FavoriteFeed
 * and MFeedState tables. The strings are static fields, so they are concatenated once, when the
 * type's static fields are initialized, and not once per query. Column names come from property
 * lambdas passed to ColumnName and ColumnNameAs, while table names and aliases are written inline.
 * Every "?" is a positional SQLite parameter, so callers must bind arguments in the order the
 * placeholders appear. Most contact lists share one shape: Identity inner-joined to IdentityLink
 * on the master identity, filtered by flag columns.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using SQLite;
using System.Linq.Expressions;
using Core.Messaging;
using Core.QuadeliaModel;
using Newtonsoft.Json;
using Core.Http;
using Android.Util;

namespace Core.AppModel
{
	public partial class AppStorageContext : YeouijuStorageContext {
        public partial class AppContext : IDisposable
        {
            #region "sql qualified column names for raw queries"
            /// <summary>
            /// The comma join acts as an inner join, so an identity is returned only if it has a
            /// FeedMember row for the bound feed id and that membership has Expired=0. Owned=1 then
            /// keeps only the identities marked as owned, and only Identity columns are returned.
            /// </summary>
            static string _SqlGetOwnedIdentitiesForFeed = " SELECT i.* FROM Identity i,FeedMember m WHERE i." + ColumnName<Identity>.Of(x => x.Owned) + "=1 AND i." + ColumnName<Identity>.Of(x => x.Id) + " = m." + ColumnName<FeedMember>.Of(x => x.IdentityId) + " AND " + ColumnName<FeedMember>.Of(x => x.FeedId) + "=? AND " + ColumnName<FeedMember>.Of(x => x.Expired) + "=0";
            /// <summary>
            /// This is the same join as the owned variant, without the Owned filter, so every
            /// identity with an unexpired membership in the bound feed comes back. The feed id is
            /// the only parameter.
            /// </summary>
            static string _SqlGetIdentitiesForFeed = " SELECT i.* FROM Identity i,FeedMember m WHERE i." + ColumnName<Identity>.Of(x => x.Id) + " = m." + ColumnName<FeedMember>.Of(x => x.IdentityId) + " AND "+ ColumnName<FeedMember>.Of(x => x.FeedId) +"=? AND "+ ColumnName<FeedMember>.Of(x => x.Expired) +"=0";
            /// <summary>
            /// Returns only feed ids, not whole rows, for the bound identity. Three conditions must
            /// all hold: the membership is unexpired, the feed has LazyCreate=0, and the feed
            /// itself has Expired=0. For example, a lazily created feed stays out of the result
            /// even when its membership is live.
            /// </summary>
            static string _SqlGetFeedsWithIdentity = " SELECT fm." + ColumnName<FeedMember>.Of(x => x.FeedId) + " FROM FeedMember fm, Feed f WHERE f." + ColumnName<Feed>.Of(x => x.Id) + " = fm." + ColumnName<FeedMember>.Of(x => x.FeedId) + " AND fm." + ColumnName<FeedMember>.Of(x => x.IdentityId) + "=? AND fm." + ColumnName<FeedMember>.Of(x => x.Expired) + "=0 AND f." + ColumnName<Feed>.Of(x => x.LazyCreate) + "=0 AND f." + ColumnName<Feed>.Of(x => x.Expired) + "=0";
            /// <summary>
            /// Both dependency columns must match, bound short value first and full value second. A
            /// row whose ShortDependency matches but whose Dependency differs is left in place.
            /// </summary>
            static string _SqlDeleteDelayedByDependency = " DELETE FROM DelayedObj WHERE " + ColumnName<DelayedObj>.Of(x => x.ShortDependency) + "=? AND " + ColumnName<DelayedObj>.Of(x => x.Dependency) + "=?";
            /// <summary>
            /// This uses the same two-part key and parameter order as the delete above. Running it
            /// before that delete reads exactly the rows the delete would remove.
            /// </summary>
            static string _SqlGetObjectDependencies = " SELECT * FROM DelayedObj WHERE " + ColumnName<DelayedObj>.Of(x => x.ShortDependency) + "=? AND " + ColumnName<DelayedObj>.Of(x => x.Dependency) + "=?";
            /// <summary>
            /// There is no DISTINCT, so a short dependency shared by several DelayedObj rows
            /// appears once per row.
            /// </summary>
            static string _SqlGetAllDependencyIds = " SELECT " + ColumnName<DelayedObj>.Of(x => x.ShortDependency) + " FROM DelayedObj";
            /// <summary>
            /// This clears every membership row for the bound feed, expired ones included. The
            /// member queries below, by contrast, mostly filter on Expired=0.
            /// </summary>
            static string _SqlDeleteAllFeedIdentities = " DELETE FROM FeedMember WHERE "+ColumnName<FeedMember>.Of(x => x.FeedId) +"=?";
            /// <summary>
            /// Reads just five columns from Obj. The Type filter takes both 'picture' and 'canvas'
            /// rows of the bound feed, with no ordering, so rows come back in whatever order SQLite
            /// yields.
            /// </summary>
            static string _SqlGetPicturesForFeed = " SELECT " + ColumnName<DbObj>.Of(x => x.Id) + ", " + ColumnName<DbObj>.Of(x => x.ThumbnailHash) + ", " + ColumnName<DbObj>.Of(x => x.FullSizeHash)
                                                        + "," + ColumnName<DbObj>.Of(x => x.SenderId) + "," + ColumnName<DbObj>.Of(x => x.ServerTimestamp) + " FROM Obj WHERE " + ColumnName<DbObj>.Of(x => x.Type) + " IN ('picture','canvas') AND " + ColumnName<DbObj>.Of(x => x.FeedId) + "=?";
            /// <summary>
            /// Parameters are the feed id, then the object type. Sorting by ServerTimestamp
            /// descending with LIMIT 1 yields the newest object of that type, or no row if the feed
            /// has none.
            /// </summary>
            static string _SqlGetLatestObjInFeed =  " SELECT * FROM Obj WHERE " + ColumnName<DbObj>.Of(x => x.FeedId) + "=? AND " + ColumnName<DbObj>.Of(x => x.Type) + "=? ORDER BY " + ColumnName<DbObj>.Of(x => x.ServerTimestamp) + " DESC LIMIT 1";
            /// <summary>
            /// Returns the live memberships of the bound feed, that is, the rows with Expired=0.
            /// </summary>
            static string _SqlGetMembersForFeed = " SELECT *  FROM FeedMember WHERE " + ColumnName<FeedMember>.Of(x => x.FeedId) + "=? AND " + ColumnName<FeedMember>.Of(x => x.Expired) + "=0";
            /// <summary>
            /// This is the same query without the Expired filter, so memberships marked expired
            /// come back too.
            /// </summary>
            static string _SqlGetMembersForFeedIncludingExpired = " SELECT *  FROM FeedMember WHERE " + ColumnName<FeedMember>.Of(x => x.FeedId) + "=?";
            /// <summary>
            /// There is no LIMIT, so every identity carrying the bound linking token id is
            /// returned, not just one.
            /// </summary>
            static string _SqlGetFirstIdentityWithLink = " SELECT *  FROM Identity WHERE " + ColumnName<Identity>.Of(x => x.LinkingTokenId) + "=?";
            /// <summary>
            /// Both tests are needed because SQL's "= ''" is not true for NULL. A feed whose
            /// SpecifiedName is NULL and one whose SpecifiedName is empty both count as unnamed.
            /// Neither membership nor feed expiry is checked here.
            /// </summary>
            static string _SqlGetUnnamedFeedsWithIdentity = " SELECT f. " + ColumnName<Feed>.Of(x => x.Id) + " FROM Feed f, FeedMember fm WHERE f." + ColumnName<Feed>.Of(x => x.Id) + " = fm." + ColumnName<FeedMember>.Of(x => x.FeedId) + " AND fm." + ColumnName<FeedMember>.Of(x => x.IdentityId) + "=? AND (f." + ColumnName<Feed>.Of(x => x.SpecifiedName) + " is null OR f." + ColumnName<Feed>.Of(x => x.SpecifiedName) + " = '')";
            /// <summary>
            /// Parameters are the app package identifier, then the app feed identifier. LIMIT 1
            /// caps the result at one row even if several feeds share the pair.
            /// </summary>
            static string _SqlGetAppFeedWithIdentifier = "SELECT *  FROM Feed WHERE " + ColumnName<Feed>.Of(x => x.AppPackageIdentifier) + "=? AND " + ColumnName<Feed>.Of(x => x.AppFeedIdentifier) + "=? LIMIT 1";

            /// <summary>
            /// This is the base contact-list shape. The inner join on IdentityLink drops any
            /// identity without a row whose MasterIdentity equals its Id, and it adds the
            /// LinkedIdentities column to each row. Identity's Id is written with QualifiedOf,
            /// while the other columns use plain Of.
            /// </summary>
            static string _SqlListAllIdentities = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE";
            /// <summary>
            /// Narrows the full list to identities with Owned=0. COLLATE NOCASE sorts names
            /// ignoring ASCII letter case, so "alice" sorts before "Bob".
            /// </summary>
            static string _SqlListAllContacts = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE";
            /// <summary>
            /// Rows are ordered by Favorite descending, then MessageCount descending, then name.
            /// For example, a favorite with 2 messages precedes a non-favorite with 50, and two
            /// non-favorites with 50 messages each fall back to name order.
            /// </summary>
            static string _SqlListRecommendedContacts = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.Favorite) + " DESC, " +
                                            ColumnName<Identity>.Of(x => x.MessageCount) + " DESC, " +
                                            ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE";
            /// <summary>
            /// Adds Blocked=0 to the non-owned filter, so blocked contacts are left out.
            /// </summary>
            static string _SqlListUnblockedContacts = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.Blocked) + "=0 " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE";
            /// <summary>
            /// Stacks a third flag on the unblocked filter: only contacts with HasApp=1 remain.
            /// </summary>
            static string _SqlListHasAppContacts = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.Blocked) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.HasApp) + "=1 " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE";
            /// <summary>
            /// Requires all four flags together: not owned, not blocked, HasApp=1 and
            /// InAddressBook=1.
            /// </summary>
            static string _SqlListHasAppAddressBookContacts = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.Blocked) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.HasApp) + "=1 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.InAddressBook) + "=1 " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE";
            /// <summary>
            /// The parentheses are needed because AND binds tighter than OR in SQL. Without them,
            /// "Blocked=0 AND HasApp=1 OR HasPendingInvite=1" would admit a blocked or owned
            /// identity that has a pending invite. Display must be 3 or 4 here.
            /// </summary>
            static string _SqlListVisibleContacts = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.Blocked) + "=0 " +
                                            " AND (" + ColumnName<Identity>.Of(x => x.HasApp) + "=1 " +
                                            " OR " + ColumnName<Identity>.Of(x => x.HasPendingInvite) + "=1 ) " +
                                            " AND (" + ColumnName<Identity>.Of(x => x.Display) + "=3 " +
                                            " OR " + ColumnName<Identity>.Of(x => x.Display) + "=4 ) " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE";
            /// <summary>
            /// HasApp is bound as a parameter rather than fixed, so the caller picks 1 or 0.
            /// Display must be 0 or 1, and the contact must be non-owned, unblocked and in the
            /// address book.
            /// </summary>
            static string _SqlListHiddenContactsWithApp = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.Blocked) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.InAddressBook) + "=1 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.HasApp) + "=? " +
                                            " AND (" + ColumnName<Identity>.Of(x => x.Display) + "=1 " +
                                            " OR " + ColumnName<Identity>.Of(x => x.Display) + "=0 ) " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE";
            /// <summary>
            /// This matches the previous query without the HasApp parameter, so it returns contacts
            /// with or without the app. There are no parameters to bind.
            /// </summary>
            static string _SqlListHiddenContacts = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.Blocked) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.InAddressBook) + "=1 " +
                                            " AND (" + ColumnName<Identity>.Of(x => x.Display) + "=1 " +
                                            " OR " + ColumnName<Identity>.Of(x => x.Display) + "=0 ) " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE";
            /// <summary>
            /// Display != 2 also drops rows whose Display is NULL, because a comparison with NULL
            /// is not true in SQL. Rows are sorted by AddressBookName rather than Name.
            /// </summary>
            static string _SqlListAllAddressBookContacts = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.Blocked) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.InAddressBook) + "=1 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.Display) + "!=2 " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.AddressBookName) + " COLLATE NOCASE";
            /// <summary>
            /// Only non-owned, unblocked contacts with Display=1 that have the app or a pending
            /// invite qualify. They are ranked by MessageCount descending and cut to the top 20,
            /// and contacts tied on message count come in unspecified order.
            /// </summary>
            static string _SqlListUnfriendedContacts = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.Blocked) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.Display) + "=1 " +
                                            " AND (" + ColumnName<Identity>.Of(x => x.HasApp) + "=1 " +
                                            " OR " + ColumnName<Identity>.Of(x => x.HasPendingInvite) + "=1 ) " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.MessageCount) + " DESC LIMIT 20";

            /// <summary>
            /// No IdentityLink join is made here, so identities without a link row are included and
            /// the LinkedIdentities column is absent. The query keeps non-owned, unblocked
            /// identities with HasApp=0.
            /// </summary>
            static string _SqlListNoAppNoJoinContacts = " SELECT Identity.*" +
                                            " FROM Identity" +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.Blocked) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.HasApp) + "=0 " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE";
            /// <summary>
            /// The LEFT JOIN yields one row per FeedMember row, and IS NOT NULL keeps identities
            /// with at least one of them, expired memberships included. DISTINCT then collapses the
            /// duplicates, so someone in three feeds appears once.
            /// </summary>
            static string _SqlListContactedContacts = " SELECT DISTINCT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " LEFT JOIN FeedMember ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<FeedMember>.Of(x => x.IdentityId) +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.Blocked) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.HasApp) + "=1 " +
                                            " AND " + ColumnName<FeedMember>.Of(x => x.IdentityId) + " IS NOT NULL " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE";
            /// <summary>
            /// IS NULL keeps only identities for which the LEFT JOIN found no FeedMember row at
            /// all. An unmatched LEFT JOIN produces a single row, so no DISTINCT is needed.
            /// </summary>
            static string _SqlListUncontactedContacts = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " LEFT JOIN FeedMember ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<FeedMember>.Of(x => x.IdentityId) +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.Blocked) + "=0 " +
                                            " AND " + ColumnName<Identity>.Of(x => x.HasApp) + "=1 " +
                                            " AND " + ColumnName<FeedMember>.Of(x => x.IdentityId) + " IS NULL " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE";
            /// <summary>
            /// Blocked=1 is the only flag besides Owned=0; HasApp and Display are not checked.
            /// </summary>
            static string _SqlListBlockedContacts = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 AND " +
                                            ColumnName<Identity>.Of(x => x.Blocked) + "=1 " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE";
            /// <summary>
            /// Selects non-owned identities with Display=2. Blocked is not tested, so blocked
            /// identities with that Display value are listed as well.
            /// </summary>
            static string _SqlListPinContacts = " SELECT Identity.*, IdentityLink.LinkedIdentities " +
                                            " FROM Identity" +
                                            " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                            " WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 AND " +
                                            ColumnName<Identity>.Of(x => x.Display) + "=2 " +
                                            " ORDER BY " + ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE";
            /// <summary>
            /// Reads Identity alone, with no IdentityLink join. It keeps non-owned identities that
            /// have a pending invite but HasApp=0, in case-insensitive ascending name order.
            /// </summary>
            static string _SqlListPendingInvites = " SELECT *  FROM Identity WHERE " + ColumnName<Identity>.Of(x => x.Owned) + "=0 AND " +
                                            ColumnName<Identity>.Of(x => x.HasPendingInvite) + "=1 AND " +
                                            ColumnName<Identity>.Of(x => x.HasApp) + "=0 ORDER BY " +
                                            ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE ASC";


            /// <summary>
            /// Returns every identity with Owned=1 and applies no ordering.
            /// </summary>
            static string _SqlListOwnedIdentities = " SELECT *  FROM Identity WHERE "+ColumnName<Identity>.Of(x => x.Owned)+"=1";
            /// <summary>
            /// Membership in FavoriteIdentity is tested with an IN subquery. The IdentityLink join
            /// adds no columns here but still excludes favorites that lack a link row, and
            /// identities with a NULL Name are dropped.
            /// </summary>
            static string _SqlFavoritePeople = " SELECT Identity.*" + 
                                                    " FROM Identity" + 
                                                    " JOIN IdentityLink ON " + ColumnName<Identity>.QualifiedOf(x => x.Id) + "=" + ColumnName<IdentityLink>.Of(x => x.MasterIdentity) +
                                                    " WHERE " + ColumnName<Identity>.QualifiedOf(x => x.Id) + " IN (SELECT " + ColumnName<FavoriteIdentity>.Of(x => x.IdentityId) + " FROM FavoriteIdentity)" +
                                                    " AND " + ColumnName<Identity>.Of(x => x.Name) + " IS NOT NULL " +
                                                    " ORDER BY " + ColumnName<Identity>.Of(x => x.Name) + " COLLATE NOCASE ";
            /// <summary>
            /// Takes feed ids from FavoriteFeed, then drops feeds with a NULL Name or Expired set,
            /// before sorting by name without regard to ASCII case.
            /// </summary>
            static string _SqlFavoriteFeeds = " SELECT *  FROM Feed" +
                                                " WHERE " + ColumnName<Feed>.Of (x => x.Id) + " IN  (SELECT " +
                                                ColumnName<FavoriteFeed>.Of (x => x.FeedId) +
                                                " FROM FavoriteFeed)" +
                                                " AND " + ColumnName<Feed>.Of (x => x.Name) +
                                                " IS NOT NULL " +
                                                " AND " + ColumnName<Feed>.Of (x => x.Expired) + "=0 " +
                                                " ORDER BY " + ColumnName<Feed>.Of(x => x.Name) +
                                                " COLLATE NOCASE ";
            /// <summary>
            /// LastModifiedDate must be strictly greater than the bound value, so a contact
            /// modified exactly at that instant is not returned. AddressBookIdentifier IS NOT NULL
            /// limits the result to contacts tied to an address-book entry.
            /// </summary>
            static string _SqlListContactsToSync = " SELECT *  FROM Identity WHERE "+ColumnName<Identity>.Of(x => x.Owned)+"=0 "+
                                                      " AND "+ColumnName<Identity>.Of(x => x.LastModifiedDate)+">? "+
                                                      " AND "+ColumnName<Identity>.Of(x => x.HasApp)+"=1"+
                                                      " AND "+ColumnName<Identity>.Of(x => x.AddressBookIdentifier)+" IS NOT NULL ";
            /// <summary>
            /// This has the same time and HasApp filters as the previous query, but no
            /// AddressBookIdentifier test, so contacts without one are included.
            /// </summary>
            static string _SqlListAddressBookContactsToSync = " SELECT *  FROM Identity WHERE "+ColumnName<Identity>.Of(x => x.Owned)+"=0 "+
                                                      " AND "+ColumnName<Identity>.Of(x => x.LastModifiedDate)+">? "+
                                                      " AND "+ColumnName<Identity>.Of(x => x.HasApp)+"=1";
            /// <summary>
            /// Returns every unexpired feed, newest RenderableTime first, with no row cap.
            /// </summary>
            static string _SqlListAllFeeds = " SELECT *  FROM Feed WHERE "+ColumnName<Feed>.Of(x => x.Expired)+"=0 "+
                                                " ORDER BY "+ColumnName<Feed>.Of(x => x.RenderableTime)+ " DESC";
            /// <summary>
            /// The row cap is the only parameter. Favorite feeds and feeds with MemberCount 0 are
            /// skipped, so with a bound 10 this gives the ten most recent non-favorite feeds that
            /// have members.
            /// </summary>
            static string _SqlListLatestFeedsNoFavorites = " SELECT *  FROM Feed WHERE "+ColumnName<Feed>.Of(x => x.Expired)+"=0 "+
                                                              " AND "+ColumnName<Feed>.Of(x => x.Favorite)+"=0 "+
                                                              " AND "+ColumnName<Feed>.Of(x => x.MemberCount)+">0 "+
                                                              " ORDER BY "+ColumnName<Feed>.Of(x => x.RenderableTime)+ " DESC LIMIT ?";
            /// <summary>
            /// This is the same as the previous query but keeps favorites. MemberCount&gt;0 still
            /// applies.
            /// </summary>
            static string _SqlListLatestFeeds = " SELECT *  FROM Feed WHERE "+ColumnName<Feed>.Of(x => x.Expired)+"=0 "+
                                                   " AND "+ColumnName<Feed>.Of(x => x.MemberCount)+">0 "+
                                                   " ORDER BY "+ColumnName<Feed>.Of(x => x.RenderableTime)+ " DESC LIMIT ?";
            /// <summary>
            /// Removes every Obj row of the bound feed, whatever its type or renderable state.
            /// </summary>
            static string _SqlDeleteObjectsInFeed = " DELETE FROM Obj WHERE "+ColumnName<DbObj>.Of(x => x.FeedId)+"=?";
            /// <summary>
            /// Hides a feed by setting Expired=1 instead of deleting the row. The queries here that
            /// filter on Expired=0 or Expired != 1 then skip it, while its memberships and objects
            /// stay in their tables.
            /// </summary>
            static string _SqlHideFeed = " UPDATE Feed SET "+ColumnName<Feed>.Of(x => x.Expired)+"=1 WHERE "+ColumnName<Feed>.Of(x => x.Id)+"=?";
            /// <summary>
            /// Builds one summary row per unexpired feed for a list view. Each select item pairs a
            /// source column, under a table alias, with a FeedWithPictures property, so the result
            /// shape follows FeedWithPictures rather than any single table. Obj is joined twice, as
            /// obj and pic1, so the aliases keep the latest object and the first picture apart.
            /// </summary>
            static string _SqlListFeedsWithPicture = " SELECT " 
                                                + ColumnNameAs<Feed,FeedWithPictures>.For("feed",f => f.Id,x=>x.FeedId)
                                                + ","
                                                + ColumnNameAs<Feed,FeedWithPictures>.For("feed",f => f.ThumbnailHash,x=>x.FeedThumbnail)
                                                + ","
                                                + ColumnNameAs<Feed,FeedWithPictures>.For("feed",f => f.Name,x=>x.FeedName)
                                                + ","
                                                + ColumnNameAs<Feed,FeedWithPictures>.For("feed",f => f.NumUnread,x=>x.UnreadCount)
                                                + ","
                                                + ColumnNameAs<Feed,FeedWithPictures>.For("feed",f => f.MemberCount,x=>x.MemberCount)
                                                + ","
                                                + ColumnNameAs<Feed,FeedWithPictures>.For("feed",f => f.Favorite,x=>x.Favorite)
                                                + ","
                                                + ColumnNameAs<Feed,FeedWithPictures>.For("feed",f => f.RenderableTime,x=>x.RenderableTime)
                                                + ","
                                                + ColumnNameAs<Feed,FeedWithPictures>.For("feed",f => f.Identifier,x=>x.Identifier)
                                                + ","
                                                + ColumnNameAs<Feed,FeedWithPictures>.For("feed",f => f.Muted,x=>x.Muted)
                                                + ","
                                                + ColumnNameAs<Feed,FeedWithPictures>.For("feed",f => f.NearbyExpiration,x=>x.NearbyExpiration)
                                                + ","
                                                + ColumnNameAs<Identity,FeedWithPictures>.For("sender",f => f.Id,x=>x.LatestSenderId)
                                                + ","
                                                + ColumnNameAs<Identity,FeedWithPictures>.For("sender",f => f.ThumbnailHash,x=>x.LatestSenderThumbnail)
                                                + ","
                                                + ColumnNameAs<Identity,FeedWithPictures>.For("sender",f => f.Name,x=>x.LatestSenderName)
                                                + ","
                                                + ColumnNameAs<Identity,FeedWithPictures>.For("sender",f => f.Principal,x=>x.LatestSenderPrincipal)
                                                + ","
                                                + ColumnNameAs<DbObj,FeedWithPictures>.For("obj",f => f.Id,x=>x.LatestObjId)
                                                + ","
                                                + ColumnNameAs<DbObj,FeedWithPictures>.For("obj",f => f.Type,x=>x.LatestObjType)
                                                + ","
                                                + ColumnNameAs<DbObj,FeedWithPictures>.For("obj",f => f.ServerTimestamp,x=>x.LatestObjTime)
                                                + ","
                                                + ColumnNameAs<DbObj,FeedWithPictures>.For("obj",f => f.Text,x=>x.LatestObjText)
                                                + ","
                                                + ColumnNameAs<DbObj,FeedWithPictures>.For("obj",f => f.Noun,x=>x.LatestObjAppNoun)
                                                + ","
                                                + ColumnNameAs<DbObj,FeedWithPictures>.For("obj",f => f.Principal,x=>x.LatestObjPrincipal)
                                                + ","
                                                + ColumnNameAs<DbObj,FeedWithPictures>.For("obj",f => f.EncodedAddedPermissions,x=>x.LatestObjEncodedAddedPermissions)
                                                + ","
                                                + ColumnNameAs<DbObj,FeedWithPictures>.For("pic1",f => f.Id,x=>x.Picture1Id)
                                                + ","
                                                + ColumnNameAs<DbObj,FeedWithPictures>.For("pic1",f => f.ThumbnailHash,x=>x.Picture1Thumbnail)
                                                + "  FROM Feed AS feed"
                                                + " LEFT JOIN Obj AS obj ON "
                                                + ColumnName<Feed>.QualifiedOf("feed",f=>f.RenderableObjId)
                                                + "="
                                                + ColumnName<DbObj>.QualifiedOf("obj",f=>f.Id)
                                                + " LEFT JOIN Identity AS sender ON "
                                                + ColumnName<DbObj>.QualifiedOf("obj",f=>f.SenderId)
                                                + "="
                                                + ColumnName<Identity>.QualifiedOf("sender",f=>f.Id)
                                                + " LEFT JOIN Obj AS pic1 ON "
                                                + ColumnName<Feed>.QualifiedOf("feed",f=>f.Picture1Id)
                                                + "="
                                                + ColumnName<DbObj>.QualifiedOf("pic1",f=>f.Id)
                                                + " WHERE "
                                                + ColumnName<Feed>.QualifiedOf("feed",f=>f.Expired)
                                                + "=0 ORDER BY "
                                                + ColumnName<Feed>.QualifiedOf("feed",f=>f.RenderableTime)
                                                + " DESC LIMIT ?";
            /// <summary>
            /// Returns the thumbnail hashes of the bound feed's renderable objects that have one,
            /// newest first.
            /// </summary>
            static string _SqlListThumbnailHashInFeed = " SELECT " + ColumnName<DbObj>.Of(x => x.ThumbnailHash)+
                                                        " FROM Obj WHERE " + ColumnName<DbObj>.Of(x => x.FeedId) +"=? " +
                                                        " AND "+ColumnName<DbObj>.Of(x => x.Renderable)+"=1 " +
                                                        " AND "+ColumnName<DbObj>.Of(x => x.ThumbnailHash)+" IS NOT NULL " +
                                                        " ORDER BY "+ColumnName<DbObj>.Of(x => x.ServerTimestamp) +" DESC";
            /// <summary>
            /// Parameters are the feed id, then an inclusive lower timestamp and an exclusive upper
            /// one, and results come back oldest first. With a lower bound taken from the next
            /// query and the same upper bound, this returns the rows it counted. If several objects
            /// share the lower timestamp, all of them are included, so the count can exceed N.
            /// </summary>
            static string _SqlListRenderableInFeedBeforeUntilIncluding =" SELECT *  FROM Obj WHERE "+ColumnName<DbObj>.Of(x => x.FeedId)+"=? "
                                                          +" AND "+ColumnName<DbObj>.Of(x => x.ServerTimestamp)+">=? "
                                                          +" AND "+ColumnName<DbObj>.Of(x => x.ServerTimestamp)+"<? "
                                                          +" AND "+ColumnName<DbObj>.Of(x => x.Renderable)+"=1 "
                                                          +" ORDER BY "+ColumnName<DbObj>.Of(x => x.ServerTimestamp)+" ASC";
            /// <summary>
            /// The inner query takes the newest N renderable timestamps in the bound feed that are
            /// strictly before the bound time. The outer MIN then picks the oldest of those. For
            /// example, with timestamps 10, 20, 30, 40, a bound time of 35 and N=2, the inner query
            /// yields 30 and 20, and MIN returns 20. With fewer than N rows it returns the oldest
            /// one available, and with none it returns NULL.
            /// </summary>
            static string _SqlTimeOfNthRenderableInFeedSince =" SELECT MIN("+ColumnName<DbObj>.Of(x => x.ServerTimestamp)+") FROM"
                                                +" (SELECT "+ColumnName<DbObj>.Of(x => x.ServerTimestamp)
                                                +" FROM Obj"
                                                +" WHERE "+ColumnName<DbObj>.Of(x => x.FeedId)+"=? "
                                                +" AND "+ColumnName<DbObj>.Of(x => x.ServerTimestamp)+"< ? "
                                                +" AND "+ColumnName<DbObj>.Of(x => x.Renderable)+"=1 "
                                                +" ORDER BY "+ColumnName<DbObj>.Of(x => x.ServerTimestamp)+" DESC LIMIT ?)";
            /// <summary>
            /// The row cap is a fixed literal concatenated into the text, not a bound parameter.
            /// </summary>
            static string _SqlLatestNotifications = " SELECT *  FROM Notification ORDER BY " + ColumnName<Notification>.Of(x => x.UpdatedTime)
                                                    + " DESC LIMIT " + 21;
            /// <summary>
            /// Counts the notifications with Unseen = 1 and takes no parameters.
            /// </summary>
            static string _SqlLatestNotificationsCount = " SELECT COUNT(*)  FROM Notification WHERE " + ColumnName<Notification>.Of(x => x.Unseen) + " = 1";
            /// <summary>
            /// The comparison is inclusive, so a notification whose UpdatedTime equals the bound
            /// value is deleted too.
            /// </summary>
            static string _SqlPruneNotifications = "DELETE FROM Notification WHERE " + ColumnName<Notification>.Of(x => x.UpdatedTime) + " <= ?";
            /// <summary>
            /// The WHERE clause limits the update to rows that are still unseen, so rows already at
            /// 0 are not rewritten.
            /// </summary>
            static string _SqlMarkAllNotificationsSeen = "UPDATE Notification SET " + ColumnName<Notification>.Of(x => x.Unseen) + " = 0 WHERE "
                                                    + ColumnName<Notification>.Of(x => x.Unseen) + " = 1";
            /// <summary>
            /// This is also inclusive: a notification updated exactly at the bound time is marked
            /// seen.
            /// </summary>
            static string _SqlMarkNotificationsSeenBefore = "UPDATE Notification SET " + ColumnName<Notification>.Of(x => x.Unseen) + " = 0 WHERE "
                                                    + ColumnName<Notification>.Of(x => x.UpdatedTime) + " <= ?";
            /// <summary>
            /// Counts the notifications with Unseen = 1, the same count as the earlier
            /// notification-count query.
            /// </summary>
            static string _SqlTotalUnseenNotification = " SELECT COUNT(*)  FROM Notification WHERE " + ColumnName<Notification>.Of(x => x.Unseen) + " = 1";
            /// <summary>
            /// SQLite's SUM returns NULL, not 0, when no row matches, so a database with no
            /// unexpired feeds yields NULL. Because "!= 1" is not true for NULL, feeds whose
            /// Expired is NULL are excluded as well.
            /// </summary>
            static string _SqlTotalUnread = " SELECT SUM(" + ColumnName<Feed>.Of(x => x.NumUnread) + ")  FROM Feed WHERE "
                                                    + ColumnName<Feed>.Of(x => x.Expired) + " != 1";
            /// <summary>
            /// Parameters are the feed id, then a timestamp. The count covers renderable objects
            /// strictly newer than that timestamp, so an object stamped exactly at it is not
            /// counted.
            /// </summary>
            static string _SqlTotalUnreadForFeed = " SELECT COUNT(*) FROM Obj WHERE " + ColumnName<DbObj>.Of(x => x.FeedId) + "=? AND "
                                                    + ColumnName<DbObj>.Of(x => x.Renderable) + "=1 AND "
                                                    + ColumnName<DbObj>.Of(x => x.ServerTimestamp) + ">?";
            /// <summary>
            /// Returns only the Id and ServerTimestamp of the newest renderable object in the bound
            /// feed, or no row if there is none.
            /// </summary>
            static string _SqlLatestRenderable = " SELECT "+ ColumnName<DbObj>.Of(x => x.Id) +"," 
                                                    + ColumnName<DbObj>.Of(x => x.ServerTimestamp)
                                                    +" FROM Obj WHERE "+ ColumnName<DbObj>.Of(x => x.FeedId) +"=?"
                                                    +" AND "+ ColumnName<DbObj>.Of(x => x.Renderable) + "=1 ORDER BY "+ColumnName<DbObj>.Of(x => x.ServerTimestamp)
                                                    +" DESC LIMIT 1 ";

            /// <summary>
            /// Unlike the pictures-for-feed query, this matches 'picture' only, not 'canvas', and
            /// returns at most the two newest picture rows.
            /// </summary>
            static string _SqlLatestPictures=" SELECT "+ ColumnName<DbObj>.Of(x => x.Id) +"," 
                                                    + ColumnName<DbObj>.Of(x => x.ServerTimestamp)
                                                    +" FROM Obj WHERE "+ ColumnName<DbObj>.Of(x => x.FeedId) +"=? AND "+ColumnName<DbObj>.Of(x => x.Type)+" = 'picture' ORDER BY "+ColumnName<DbObj>.Of(x => x.ServerTimestamp)
                                                    +" DESC LIMIT 2 ";
            /// <summary>
            /// The "!= 1" test also leaves out feeds whose StateFetched is NULL.
            /// </summary>
            static string _SqlFeedsNeedingFetch = " SELECT *  FROM Feed WHERE "+ColumnName<Feed>.Of(x => x.StateFetched)+" != 1 ";
            /// <summary>
            /// SQLite accepts "==" as an equality operator, so this selects the MFeedState rows
            /// with ShouldSync set to 1.
            /// </summary>
            static string _SqlFeedsNeedingPageSync = " SELECT *  FROM MFeedState WHERE "+ColumnName<MFeedState>.Of(x => x.ShouldSync)+" == 1 ";


            /// <summary>
            /// Parameters are the short blob hash, then the full hash. Both must match for an
            /// object to be returned.
            /// </summary>
            static string _SqlGetObjWithBadBlob = " SELECT * FROM Obj WHERE " + ColumnName<DbObj>.Of(x => x.RequiredBlobShortHash) + "=? AND " + ColumnName<DbObj>.Of(x => x.RequiredBlobHash) + "=?";
            #endregion
        }
    }
}
