/*
 * Builds and filters the contact list shown to the user, as a list of ContactItem rows that mixes
 * section headers with people. AllItems and InitialVisibleItems each read favorites and contacts
 * from storage, drop unsuitable entries and, optionally, entries already in a feed, and cache the
 * result until InvalidateData clears it. Identity and favorite change events, subscribed between
 * OnAttach and OnDetach, trigger a rebuild through a runner created in OnAttach. During filtering,
 * FilterItem picks the matches and may set display overrides, which IdentityComparer then sorts
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using Core.App;
using Core.Model;
using Core.Util;
using Core;
using Vernacular;

namespace Core
{
    public class ContactsViewModel : FilterableViewModelList<ContactsViewModel.ContactItem>
    {
        /// <summary>
        /// A row in the list: either a person loaded from storage or a header built in this class
        /// with IsSection set and a DisplayName label.
        /// </summary>
        public class ContactItem : AppModel.AppStorageContext.ContactItemParameters
        {
            public bool IsSection;
            public bool IsFavorite;
            /// <summary>
            /// Overrides set by FilterItem when a match came from the address book name or a linked
            /// identity; while null, the getters fall back to the stored ContactName or
            /// ContactPrincipal.
            /// </summary>
            private string _DisplayPrincipal;
            private string _DisplayName;

            public ContactItem()
                : base()
            {
            }

            public string DisplayName {
                get { return _DisplayName ?? ContactName; }
                set { _DisplayName = value; }
            }

            public string DisplayPrincipal {
                get { return _DisplayPrincipal ?? ContactPrincipal; }
                set { _DisplayPrincipal = value; }
            }

            /// <summary>
            /// Only the two Show values count; InitialVisibleItems uses this to decide which
            /// favorites get a row.
            /// </summary>
            public bool IsShownInContactList {
                get {
                    return this.Display == DisplayIdentityType.ExplicitShow || this.Display == DisplayIdentityType.ImplicitShow;
                }
            }
        }

        /// <summary>
        /// Orders filtered results through a chain of tie-breakers, each consulted only when the
        /// earlier ones leave the pair equal: a name prefix match, a large message-count gap, a
        /// HasAppDate value, the earliest filter position in the name, and then the earliest
        /// position in the principal.
        /// </summary>
        private class IdentityComparer : Comparer<ContactItem>
        {
            private readonly string _Filter;

            public IdentityComparer(string filter)
            {
                this._Filter = filter;
            }

            public override int Compare(ContactItem x, ContactItem y)
            {
                // Start with the name
                if (x.DisplayName.StartsWith(this._Filter, StringComparison.OrdinalIgnoreCase))
                {
                    // A name that starts with the filter beats one that doesn't; when both or
                    // neither do, the next rule decides.
                    if (!y.DisplayName.StartsWith(this._Filter, StringComparison.OrdinalIgnoreCase))
                    {
                        return -1;
                    }
                }
                else if (y.DisplayName.StartsWith(this._Filter, StringComparison.OrdinalIgnoreCase))
                {
                    return 1;
                }

                // Then by far runner-up; # of messages
                if (x.MessageCount * 0.4f > y.MessageCount)
                {
                    return -1;
                }
                else if (y.MessageCount * 0.4f > x.MessageCount)
                {
                    return 1;
                }

                // Then by presence of a last message date
                if (x.HasAppDate.HasValue && !y.HasAppDate.HasValue)
                {
                    return -1;
                }
                else if (y.HasAppDate.HasValue && !x.HasAppDate.HasValue)
                {
                    return 1;
                }

                // Cool, they are about equal, so take the name or principal that is have filter earlier.
                var lhsName = x.DisplayName;
                var rhsName = y.DisplayName;
                // IndexOf returns -1 when the filter does not occur. For the filter "an", "Joanna"
                // gives 2 and "Dan" gives 1, so Dan sorts first.
                var lhsNameIndex = lhsName.IndexOf(this._Filter, StringComparison.OrdinalIgnoreCase);
                var rhsNameIndex = rhsName.IndexOf(this._Filter, StringComparison.OrdinalIgnoreCase);

                // Let's have the name or principal containing the filter come *before* the non-matching one
                if (lhsNameIndex != -1)
                {
                    if (rhsNameIndex == -1)
                    {
                        // x matches, but y doesn't - let x come first
                        return -1;
                    }
                    else if (lhsNameIndex < rhsNameIndex)
                    {
                        // found x's name earlier than y's name - let x come first
                        return -1;
                    }
                    else if (lhsNameIndex > rhsNameIndex)
                    {
                        // found y's name earlier than x's name - let y come first
                        return 1;
                    }
                    else
                    {
                        // At the same position, the names are ordered ordinally ignoring case, and
                        // the principals are compared only when the names are equal.
                        var compare = String.Compare(lhsName, rhsName, StringComparison.OrdinalIgnoreCase);
                        if (compare != 0)
                        {
                            return compare;
                        }
                    }
                }
                else if (rhsNameIndex != -1)
                {
                    // y matches, but x doesn't - let y come first
                    return 1;
                }

                // Repeat the above logic for display principals
                var lhsPrincipal = x.DisplayPrincipal;
                // The principals go through the same steps; a final 0 means the pair is equal, and
                // List.Sort may leave such items in any order.
                var rhsPrincipal = y.DisplayPrincipal;
                lhsNameIndex = lhsPrincipal.IndexOf(this._Filter, StringComparison.OrdinalIgnoreCase);
                rhsNameIndex = rhsPrincipal.IndexOf(this._Filter, StringComparison.OrdinalIgnoreCase);
                if (lhsNameIndex != -1)
                {
                    if (rhsNameIndex == -1)
                    {
                        return -1;
                    }
                    else if (lhsNameIndex < rhsNameIndex)
                    {
                        return -1;
                    }
                    else if (lhsNameIndex > rhsNameIndex)
                    {
                        return 1;
                    }
                    else
                    {
                        var compare = String.Compare(lhsPrincipal, rhsPrincipal, StringComparison.OrdinalIgnoreCase);
                        if (compare != 0)
                        {
                            return compare;
                        }
                    }
                }
                else if (rhsNameIndex != -1)
                {
                    return 1;
                }
                
                return 0;
            }
        }

        /// <summary>
        /// Created in OnAttach and disposed in OnDetach; every refresh request goes through it
        /// rather than calling InvalidateData directly.
        /// </summary>
        Core.Util.LimitedActionRunner _LimitedInvalidator;
        /// <summary>
        /// Caches built lazily by AllItems and InitialVisibleItems; null means the list is rebuilt
        /// on the next read.
        /// </summary>
        List<ContactItem> _AllContacts;
        List<ContactItem> _VisibleContacts;

        int _MaxContacts = 50;
        long _FeedId = -1;
        long _ContactListVersion = -1;
        bool _FilterOutFeedMembers;

        /// <summary>
        /// Serializes the lazy builds so that concurrent filter runs build each cache only once.
        /// </summary>
        readonly object _SyncLock = new object();

        private void RequestRefresh()
        {
            // The null check is needed because the constructor sets MaxContacts before OnAttach
            // creates the runner.
            if (_LimitedInvalidator != null)
            {
                _LimitedInvalidator.Execute();
            }
        }

        public ContactsViewModel(List<ContactItem> items = null, bool filterOutFeedMembers = false, long feedId = -1)
            : base(items)
        {
            this._FilterOutFeedMembers = filterOutFeedMembers;
            this._FeedId = feedId;

            // Goes through the setter, so it also resets _ContactListVersion; RequestRefresh does
            // nothing here because no runner exists yet.
            this.MaxContacts = 40;
        }

        public int MaxContacts {
            set {
                this._MaxContacts = value;
                this._ContactListVersion = -1;
                RequestRefresh();
            }
        }

        protected override void OnAttach()
        {
            base.OnAttach();

            // The runner is created before the event subscriptions so the handlers never see it as
            // null, and Execute is then called once for the initial load.
            this._LimitedInvalidator = new LimitedActionRunner(InvalidateImmediate);
            Core.App.AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += OnIdentityChanged;
            Core.App.AppPipelineProvider.Instance.EventCoordinator.FavoritesChanged += OnFavoriteChanged;

            this._LimitedInvalidator.Execute();
        }

        protected override void OnDetach()
        {
            Core.App.AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -= OnIdentityChanged;
            Core.App.AppPipelineProvider.Instance.EventCoordinator.FavoritesChanged -= OnFavoriteChanged;
            _AllContacts = null;
            _VisibleContacts = null;
            // Disposed last, after the handlers that call it have been unsubscribed.
            this._LimitedInvalidator.Dispose();
        }

        private void OnIdentityChanged(object sender, EventCoordinator.IdentityChangedEventArgs args)
        {
            _LimitedInvalidator.Execute();
        }

        private void OnFavoriteChanged(object s, EventArgs e)
        {
            _LimitedInvalidator.Execute();
        }

        /// <summary>
        /// The action the runner performs: it clears both caches and reapplies the current filter.
        /// </summary>
        private void InvalidateImmediate()
        {
            this.InvalidateData();
        }

        public bool HasContacts {
            get {
                // Right after InvalidateData both lists are null, so this stays false until a
                // filter run rebuilds them.
                return (_VisibleContacts != null && _VisibleContacts.Count != 0) || (_AllContacts != null && _AllContacts.Count != 0);
            }
        }

        public string LocalizedNoFriendsYet {
            get {
                return Vernacular.Catalog.GetString("You don't have friends in your contacts list yet.");
            }
        }

        public string LocalizedNoMatches {
            get {
                return Vernacular.Catalog.GetString("No matches found.");
            }
        }

        public string LocalizedAskAddOthers {
            get {
                return Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Invite friends via 'Add others'.", "{0} is the label of a button the user should click."));
            }
        }

        public string LocalizedAllFriendsAreInChat {
            get {
                return Vernacular.Catalog.GetString("All of your Elvora friends are in the chat.");
            }
        }

        protected override void InvalidateData()
        {
            // The caches are cleared before base.InvalidateData so that the ApplyFilter run it
            // starts reads fresh lists from storage.
            this._AllContacts = null;
            this._VisibleContacts = null;
            base.InvalidateData();
        }

        protected override bool FilterItem(string filter, ContactItem c)
        {
            // Header rows never match, so filtered results contain only people.
            if (c.IsSection)
            {
                return false;
            }

            var principal = c.ParsedPrincipal;

            // For single letter filters, only match name/principal/linked principals
            // with the initial letter of the filter.
            if (filter.Length == 1)
            {
                // A principal counts only when it is user friendly, so a single "j" matches the
                // name "Jane" but not a principal that isn't user friendly.
                return
                    c.ContactName.StartsWith(filter, StringComparison.OrdinalIgnoreCase)
                    || (principal.IsPrincipalUserFriendly && c.ContactPrincipal.StartsWith(filter, StringComparison.OrdinalIgnoreCase));
            }

            // Otherwise, look for any substring match among names and principals
            if (c.ContactName.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            if (principal.IsPrincipalUserFriendly && c.ContactPrincipal.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            // An address-book match sets DisplayName, so the row shows the name that matched and
            // the comparer ranks on it. The override stays on the cached item for later filters
            // until the caches are rebuilt.
            if (c.AddressBookName != null && c.AddressBookName.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                c.DisplayName = c.AddressBookName;
                return true;
            }

            // Any exception while reading linked identities is swallowed, and the contact simply
            // doesn't match.
            try
            {
                foreach (var linked in c.ParsedLinkedIdentities)
                {
                    if (linked.IsPrincipalUserFriendly && linked.Value.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // The first matching linked identity becomes the principal shown for this
                        // contact.
                        c.DisplayPrincipal = linked.Value;
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing
            }

            return false;
        }

        protected override Comparer<ContactItem> GetComparer(string filter)
        {
            // A new comparer is made for each run so it holds that run's filter text.
            return new IdentityComparer(filter);
        }

        public override IEnumerable<ContactItem> AllItems { get {
                // Double-checked locking: the outer null test skips the lock once the list is
                // built, and the inner test stops a thread that waited on the lock from building
                // it again.
                if (_AllContacts == null)
                {
                    lock (_SyncLock)
                    {
                        if (_AllContacts == null)
                        {
                            var list = new List<ContactItem>();

                            // Favorites and unblocked contacts are read in separate storage calls,
                            // and both pass through FilterAppropriateContacts.
                            var favorites = FilterAppropriateContacts(App.Shared.Storage.Locked(sc => 
                                    sc.App.ListFavoritePeople<ContactItem>()
                            ));

                            var contacts = FilterAppropriateContacts(App.Shared.Storage.Locked(sc =>
                                    sc.App.GetUnblockedContacts<ContactItem>()
                            ));

                            // In the "add to feed" dialog, remove contacts that are already in the feed
                            if (this._FilterOutFeedMembers)
                            {
                                favorites = FilterNotInFeedContacts(favorites);
                                contacts = FilterNotInFeedContacts(contacts);
                            }

                            // Example: 2 favorites and 5 contacts that include them give a
                            // "Favorites (2)" header, the 2 favorites, a "Friends (3)" header and
                            // 3 friends, 7 rows in all.
                            if (favorites.Count > 0)
                            {
                                foreach (var item in favorites)
                                {
                                    item.IsFavorite = true;
                                }

                                list.Add(new ContactItem() { IsSection = true, IsFavorite = true, DisplayName = String.Format(Vernacular.Catalog.GetString("Favorites ({0})"), favorites.Count) });
                                list.AddRange(favorites);
                            }

                            // Favorites also occur among the contacts, so they are removed by Id
                            // to list each person once; when a favorite is absent, Find returns
                            // null and Remove changes nothing.
                            foreach (var contact in favorites)
                            {
                                contacts.Remove(contacts.Find(x => x.Id.Equals(contact.Id)));
                            }

                            if (contacts.Count > 0)
                            {
                                // With no favorites, the friends are listed without a header.
                                if (favorites.Count > 0)
                                {
                                    list.Add(new ContactItem() { IsSection = true, DisplayName = String.Format(Vernacular.Catalog.GetString("Friends ({0})"), contacts.Count) });
                                }
                                list.AddRange(contacts);
                            }

                            this._AllContacts = list;
                        }
                    }
                }
                return _AllContacts;
        } }

        public override IEnumerable<ContactItem> InitialVisibleItems { get {
                // Built the same way as AllItems, but from GetVisibleContacts and with a different
                // header rule.
                if (this._VisibleContacts == null)
                {
                    lock (_SyncLock)
                    {
                        if (this._VisibleContacts == null)
                        {
                            var list = new List<ContactItem>();
                            var favorites = FilterAppropriateContacts(App.Shared.Storage.Locked(sc =>
                            {
                                return sc.App.ListFavoritePeople<ContactItem>();
                            }));

                            var favorites2 = new List<ContactItem>();

                            var contacts = FilterAppropriateContacts(App.Shared.Storage.Locked(sc =>
                                sc.App.GetVisibleContacts<ContactItem>())
                            );

                            // In the "add to feed" dialog, remove contacts that are already in the feed
                            if (this._FilterOutFeedMembers)
                            {
                                favorites = FilterNotInFeedContacts(favorites);
                                contacts = FilterNotInFeedContacts(contacts);
                            }

                            if (favorites.Count > 0)
                            {
                                foreach (var item in favorites)
                                {
                                    item.IsFavorite = true;
                                    // Every favorite is flagged, but only those shown in the
                                    // contact list get a row and count toward the header. The
                                    // hidden ones are still removed from contacts below, so they
                                    // don't appear at all.
                                    if (item.IsShownInContactList)
                                    {
                                        favorites2.Add(item);
                                    }
                                }
                                
                                if (favorites2.Count > 0)
                                {
                                    list.Add(new ContactItem() { IsSection = true, IsFavorite = true, DisplayName = String.Format(Vernacular.Catalog.GetString("Favorites ({0})"), favorites2.Count) });
                                    list.AddRange(favorites2);
                                }
                            }

                            foreach (var contact in favorites)
                            {
                                contacts.Remove(contacts.Find(x => x.Id.Equals(contact.Id)));
                            }

                            if (contacts.Count > 0)
                            {
                                // Unlike AllItems, the Friends header is added even when no
                                // favorites come before it.
                                list.Add(new ContactItem() { IsSection = true, DisplayName = String.Format(Vernacular.Catalog.GetString("Friends ({0})"), contacts.Count) });
                                list.AddRange(contacts);
                            }

                            this._VisibleContacts = list;
                        }
                    }
                }

                return _VisibleContacts;
        } }

        /// <summary>
        /// Keeps the non-header contacts whose parsed principal IsAppropriateForContactList, in
        /// input order, and returns a new list that callers can change.
        /// </summary>
        List<ContactItem> FilterAppropriateContacts(IEnumerable<ContactItem> contacts)
        {
            var newContacts = new List<ContactItem>();
            foreach (var contact in contacts)
            {
                if (contact.IsSection)
                {
                    continue;
                }

                if (contact.ParsedPrincipal.IsAppropriateForContactList)
                {
                    newContacts.Add(contact);
                }
            }
            return newContacts;
        }

        /// <summary>
        /// Drops contacts linked to a current member of the feed given by _FeedId.
        /// </summary>
        List<ContactItem> FilterNotInFeedContacts(IEnumerable<ContactItem> contacts)
        {
            var newContacts = new List<ContactItem>();
            List<Identity> members;
            // The feed lookup and member listing run under a lock on the storage object. With no
            // feed or no write access, the member list is empty and every contact is kept.
            lock (App.Shared.Storage)
            {
                var feed = App.Shared.Storage.GetObjectById<Feed>(this._FeedId);
                if (feed != null && feed.HasWriteAccess)
                {
                    members = App.Shared.Storage.App.IdentitiesForFeed(feed);
                }
                else
                {
                    members = new List<Identity>();
                }
            }
            var memberPrincipals = members.Select(x => x.Principal).ToArray();

            foreach (var contact in contacts)
            {
                // A contact is kept only when none of its LinkedIdentities equals a member's
                // Principal.
                if (contact.LinkedIdentities.Find(x => memberPrincipals.Contains(x)) == null)
                {
                    newContacts.Add(contact);
                }
            }

            return newContacts;
        }
    }
}
