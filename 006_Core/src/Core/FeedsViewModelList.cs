/*
 * Builds the chat list for a screen, turning stored feed rows into display items whose text
 * properties produce HTML-escaped, localized summary strings. Items come from storage through two
 * cached lists: AllItems reads every feed, and InitialVisibleItems reads at most MaxFeeds. Both
 * skip feeds whose decoded kind is "c" or "s". The caches are dropped by InvalidateData, which
 * runs through a rate-limited runner created in OnAttach and disposed in OnDetach. Feed-list and
 * nearby events reach that runner only while the list is attached. A nearby shortcut item may be
 * placed at the top when the user qualifies and few chats exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Core.App;
using Core.Model;
using Core.Util;
using Core.Nearby;

#pragma warning disable 0612

namespace Core
{
    /// <summary>
    /// Filterable list of chat items that caches its storage reads and refreshes them on change
    /// events between OnAttach and OnDetach.
    /// </summary>
    public class FeedsViewModelList : FilterableViewModelList<FeedsViewModelList.FeedListItemParameters>
    {
        /// <summary>
        /// One row of the chat list, extending a stored feed with display-ready strings; a row can
        /// also be a suggested chat or the synthetic nearby shortcut, which take precedence in most
        /// getters.
        /// </summary>
        public class FeedListItemParameters : AppModel.AppStorageContext.FeedWithPictures
        {
            public bool IsSuggestedChat { get; }

            public bool IsNearbyShortcut { get; set; }

            /// <summary>
            /// Empty when there is no renderable timestamp, so rows without activity show no date.
            /// </summary>
            public string DisplayDate
            {
                get
                {
                    if (RenderableTime != null)
                    {
                        return CommonUtils.FormatTimestampPretty(RenderableTime ?? 0L);
                    }

                    return string.Empty;
                }
            }

            /// <summary>
            /// Picks the first available source: the stored identity name of LatestObjAdderAccount,
            /// then the suggested contact's name, then LatestSenderName. An adder account with no
            /// stored identity or no name yields empty rather than falling through.
            /// </summary>
            public string SenderName
            {
                get
                {
                    if (LatestObjAdderAccount != null)
                    {
                        Identity identity = Core.App.Shared.Storage.Locked(
                            sc =>
                            {
                                return sc.GetObjectByKey<Identity>(RawIdentity.Create(LatestObjAdderAccount,
                                    RawIdentity.IdentityType.Gartevia).ToString());
                            });
                        return (identity == null || identity.Name == null) ? string.Empty : identity.Name;
                    }

                    if (IsSuggestedChat)
                    {
                        return SuggestedChatMember.Name;
                    }

                    return LatestSenderName ?? string.Empty;
                }
            }

            /// <summary>
            /// The name is HTML-encoded before being wrapped in bold tags, so every message built
            /// from it is HTML markup, not plain text.
            /// </summary>
            public string StyledSenderName
            {
                get { return string.Format("<b>{0}</b>", WebUtility.HtmlEncode(SenderName)); }
            }

            /// <summary>
            /// Adds an English indefinite article by first letter only: "poll" becomes "a poll",
            /// "image" becomes "an image", and "an apple" is returned as is. Null or empty gives
            /// "nothing", and non-English UI locales get the noun unchanged.
            /// </summary>
            string Articlize(string noun)
            {
                if (string.IsNullOrEmpty(noun))
                {
                    return "nothing";
                }

                if (PlatformUtils.OmletUILocale.Language == "en")
                {
                    if (noun.StartsWith("a ", StringComparison.OrdinalIgnoreCase) ||
                        noun.StartsWith("an ", StringComparison.OrdinalIgnoreCase))
                    {
                        return noun;
                    }

                    if (noun.StartsWith("a", StringComparison.OrdinalIgnoreCase) ||
                        noun.StartsWith("e", StringComparison.OrdinalIgnoreCase) ||
                        noun.StartsWith("i", StringComparison.OrdinalIgnoreCase) ||
                        noun.StartsWith("o", StringComparison.OrdinalIgnoreCase) ||
                        noun.StartsWith("u", StringComparison.OrdinalIgnoreCase))
                    {
                        return string.Format("an {0}", noun);
                    }

                    return string.Format("a {0}", noun);
                }
                else
                {
                    return noun;
                }
            }

            /// <summary>
            /// Builds the HTML summary of the latest activity by checking flags first, then
            /// branching on LatestObjType. Sender text is already escaped, and any other user text
            /// is encoded here. A row with no LatestSenderName yields empty unless it is a shortcut
            /// or suggested chat.
            /// </summary>
            public string ObjMessage
            {
                get
                {
                    if (IsNearbyShortcut)
                    {
                        return Vernacular.Catalog.GetString("You can meet new people in nearby chats.");
                    }

                    if (IsSuggestedChat)
                    {
                        return Vernacular.Catalog.GetString(
                            "I'm on Omlet, send me a message!",
                            "https://translations.example/translation/2014_June_V1/AppStorageContext_294.jpg");
                    }

                    if (LatestSenderName == null)
                    {
                        return string.Empty;
                    }

                    string sender = StyledSenderName;

                    if (LatestObjType == "text" || LatestObjType == "comment")
                    {
                        string text = LatestObjText ?? string.Empty;

                        // A "/me " action drops the four-character prefix and the colon: "/me
                        // waves" from Ann gives "<b>Ann</b> waves".
                        if (text.StartsWith("/me ", StringComparison.OrdinalIgnoreCase))
                        {
                            return string.Format("{0} {1}", sender, WebUtility.HtmlEncode(text.Substring(4)));
                        }
                        else
                        {
                            return string.Format("{0}: {1}", sender, WebUtility.HtmlEncode(text));
                        }
                    }
                    else if ((LatestObjType == "app" || LatestObjType == "rdl") &&
                             (LatestObjAppNoun != null || LatestObjAppLocalizedNoun != null))
                    {
                        string noun;

                        // A localized noun is used as given; only the raw noun goes through
                        // Articlize.
                        if (!string.IsNullOrEmpty(LatestObjAppLocalizedNoun))
                        {
                            noun = LatestObjAppLocalizedNoun;
                        }
                        else
                        {
                            noun = Articlize(LatestObjAppNoun);
                        }

                        // Because Articlize prefixes an article in English, this equality matches
                        // only a noun that reaches here as exactly "story", such as a localized
                        // noun or an unlocalized one under a non-English locale.
                        if (noun == "story")
                        {
                            noun = Vernacular.Catalog.GetString("story");
                        }

                        return Vernacular.Catalog.Format(
                            Vernacular.Catalog.GetString(
                                "{0} shared {1}",
                                "{0} is a person's name, {1} is a thing made by an app, for example: T.J. shared a poll"),
                            sender,
                            WebUtility.HtmlEncode(noun));
                    }
                    else if (LatestObjType == "canvas")
                    {
                        return Vernacular.Catalog.Format(
                            Vernacular.Catalog.GetString(
                                "{0} made a picture",
                                "{0} is a person's name. ; https://translations.example/translation/2014_June_V1/FeedListHtmlProvider_517.jpg"),
                            sender);
                    }
                    else if (LatestObjType == "custom_pack")
                    {
                        return Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} sent a sticker pack"), sender);
                    }
                    else if (LatestObjType == "animated_gif")
                    {
                        return Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} sent an animated picture"), sender);
                    }
                    else if (LatestObjType == "ilbc" || LatestObjType == "audio")
                    {
                        return Vernacular.Catalog.Format(
                            Vernacular.Catalog.GetString(
                                "{0} sent a voice memo",
                                "{0} is a person's name. ; https://translations.example/translation/2014_June_V1/FeedListHtmlProvider_523.jpg"),
                            sender);
                    }
                    else if (LatestObjType == "!broadcastsettings")
                    {
                        return Vernacular.Catalog.Format(
                            Vernacular.Catalog.GetString(
                                "{0} started broadcasting this chat nearby.",
                                "{0} is a person. ; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_2117.jpg"),
                            sender);
                    }
                    else if (LatestObjType == "!feed_details")
                    {
                        return Vernacular.Catalog.Format(
                            Vernacular.Catalog.GetString(
                                "{0} changed the chat details",
                                "{0} is a person's name."),
                            sender);
                    }
                    else if (LatestObjType == "picture")
                    {
                        return Vernacular.Catalog.Format(
                            Vernacular.Catalog.GetString(
                                "{0} sent a picture",
                                "{0} is a person's name. ; https://translations.example/translation/2014_June_V1/FeedListHtmlProvider_535.jpg"),
                            sender);
                    }
                    else if (LatestObjType == "sticker")
                    {
                        return Vernacular.Catalog.Format(
                            Vernacular.Catalog.GetString(
                                "{0} sent a sticker",
                                "{0} is a person's name. ; https://translations.example/translation/2014_June_V1/FeedListHtmlProvider_538.jpg"),
                            sender);
                    }
                    else if (LatestObjType == "highScore")
                    {
                        return Vernacular.Catalog.Format(
                            Vernacular.Catalog.GetString(
                                "{0} sent a high score",
                                "{0} is a person's name. ; https://translations.example/translation/2014_June_V1/FeedListHtmlProvider_538.jpg"),
                            sender);
                    }
                    else if (LatestObjType == "video")
                    {
                        return Vernacular.Catalog.Format(
                            Vernacular.Catalog.GetString(
                                "{0} sent a video",
                                "{0} is a person's name."),
                            sender);
                    }
                    else if (LatestObjType == "location")
                    {
                        return Vernacular.Catalog.Format(
                            Vernacular.Catalog.GetString(
                                "{0} sent a location",
                                "{0} is a person's name. ; https://translations.example/translation/2014_June_V1/FeedListHtmlProvider_544.jpg"),
                            sender);
                    }
                    else if (LatestObjType == "file")
                    {
                        return Vernacular.Catalog.Format(
                            Vernacular.Catalog.GetString(
                                "{0} sent a file",
                                "{0} is a person's name."),
                            sender);
                    }
                    else if (LatestObjType == "!member" ||
                             LatestObjType == "member_added" || LatestObjType == "member_removed")
                    {
                        // With no adder account recorded, the current user's account stands in as
                        // the adder.
                        string adderAccount = LatestObjAdderAccount ?? AppSupport.Shared.MyAccount;
                        RawIdentity adderRawIdentity = RawIdentity.Create(
                            adderAccount,
                            RawIdentity.IdentityType.Gartevia);

                        // Membership changes whose adder has the Server type produce no summary
                        // text.
                        if (adderRawIdentity.Type == RawIdentity.IdentityType.Server)
                        {
                            return string.Empty;
                        }

                        string adderPrincipal = adderRawIdentity.ToString();

                        // The sender's identity is compared against the adder's principal to tell
                        // joining from adding someone else.
                        Identity senderIdentity = Core.App.Shared.Storage.Locked(
                            sc => sc.GetObjectById<Identity>(LatestSenderId));

                        // A deleted membership object is reported as the sender leaving,
                        // regardless of who the adder was.
                        if (LatestObjDeleted)
                        {
                            return Vernacular.Catalog.Format(
                                Vernacular.Catalog.GetString(
                                    "{0} left the chat.",
                                    "{0} is a person's name."),
                                sender);
                        }
                        else if (senderIdentity.Principal == adderPrincipal)
                        {
                            return Vernacular.Catalog.Format(
                                Vernacular.Catalog.GetString(
                                    "{0} joined the chat.",
                                    "{0} is a person's name."),
                                sender);
                        }
                        else
                        {
                            return Vernacular.Catalog.Format(
                                Vernacular.Catalog.GetString(
                                    "{0} added someone to the chat.",
                                    "{0} is a person's name. ; https://translations.example/translation/2014_June_V1/FeedListHtmlProvider_556.jpg"),
                                sender);
                        }
                    }
                    else if (LatestObjType == "!invitation")
                    {
                        // Unlike the membership branch, there is no fallback to the current
                        // account when the adder account is null.
                        RawIdentity senderRawIdentity = RawIdentity.Create(
                            LatestObjAdderAccount,
                            RawIdentity.IdentityType.Gartevia);

                        if (senderRawIdentity.Type == RawIdentity.IdentityType.Server)
                        {
                            return string.Empty;
                        }

                        return LatestObjDeleted
                            ? Vernacular.Catalog.Format(
                                Vernacular.Catalog.GetString(
                                    "{0} cancelled an invitation.",
                                    "{0} is a person's name."),
                                sender)
                            : Vernacular.Catalog.Format(
                                Vernacular.Catalog.GetString(
                                    "{0} invited someone to the chat.",
                                    "{0} is a person's name. ; https://translations.example/translation/2014_June_V1/FeedListHtmlProvider_556.jpg"),
                                sender);
                    }
                    else
                    {
                        // Unknown types are named by their raw type string with an article, for
                        // example "video_clip" becomes "a video_clip"; "rdl" is first shown as
                        // "app", giving "an app".
                        string type = LatestObjType;
                        if (type == "rdl")
                        {
                            type = "app";
                        }

                        // This path uses string.Format rather than the catalog's Format, with both
                        // arguments already HTML-safe.
                        return string.Format(
                            Vernacular.Catalog.GetString("{0} sent {1}.", "{0} is a person's name; {1} is a type of thing being sent"),
                            sender,
                            WebUtility.HtmlEncode(Articlize(type)));
                    }
                }
            }

            /// <summary>
            /// Never null for ordinary feeds: a missing FeedName becomes the localized "Untitled",
            /// so FilterItem's null check matters only for a suggested contact without a name.
            /// </summary>
            public string SafeFeedName
            {
                get
                {
                    if (IsNearbyShortcut)
                    {
                        return Vernacular.Catalog.GetString("See the world around you!");
                    }

                    if (IsSuggestedChat)
                    {
                        return SuggestedChatMember.ContactName;
                    }

                    return FeedName ?? Vernacular.Catalog.GetString("Untitled");
                }
            }

            /// <summary>
            /// Returns CSS display values: the mute marker is hidden when push is enabled for the
            /// feed's acceptance state.
            /// </summary>
            public string DisplayMute
            {
                get { return Feed.IsPushEnabledValue(Acceptance) ? "none" : "inline-block"; }
            }

            /// <summary>
            /// The nearby marker shows only while NearbyExpiration lies in the future; Broadcasting
            /// below makes the same test as a bool.
            /// </summary>
            public string DisplayNearby
            {
                get { return NearbyExpiration == null || NearbyExpiration <= CommonUtils.CurrentTimeMillis() ? "none" : "inline-block"; }
            }

            public bool Broadcasting
            {
                get { return NearbyExpiration != null && NearbyExpiration > CommonUtils.CurrentTimeMillis(); }
            }
            public Core.AppModel.AppStorageContext.ContactItemParameters SuggestedChatMember { get; }

            /// <summary>
            /// Zero or negative counts show nothing, one member reads "Just you", and larger counts
            /// read like "10 people".
            /// </summary>
            public string Membership
            {
                get
                {
                    if (MemberCount < 1)
                    {
                        return string.Empty;
                    }

                    if (MemberCount == 1)
                    {
                        return Vernacular.Catalog.GetString("Just you");
                    }

                    return Vernacular.Catalog.Format(
                        Vernacular.Catalog.GetString(
                            "{0} people",
                            "{0} is the number of people in the chat, e.g: '10 people'"),
                        MemberCount);
                }
            }

            public string Go
            {
                get { return Vernacular.Catalog.GetString("Go"); }
            }
        }

        /// <summary>
        /// Created in OnAttach and null while detached, which makes RequestRefresh a no-op outside
        /// the attached lifetime.
        /// </summary>
        LimitedActionRunner _LimitedInvalidator;
        int _SuggestedChatCount;
        /// <summary>
        /// Starts at -1 so the first ReloadFeedList sees a different version unless the coordinator
        /// reports -1; MaxFeeds resets it the same way.
        /// </summary>
        long _FeedListVersion = -1L;
        int _MaxFeeds = 50;
        /// <summary>
        /// Fixed at construction; decides whether nearby events are subscribed and whether the
        /// shortcut row can appear.
        /// </summary>
        bool _ShowNearbyShortcut;
        /// <summary>
        /// Cached visible rows, capped by MaxFeeds, plus any shortcut; null means they must be
        /// re-read.
        /// </summary>
        List<FeedListItemParameters> _VisibleFeeds;
        /// <summary>
        /// Cached unbounded rows; null means they must be re-read.
        /// </summary>
        List<FeedListItemParameters> _AllFeeds;

        /// <summary>
        /// The shortcut is enabled only when requested and the user passes IsLabRat.
        /// </summary>
        public FeedsViewModelList(bool showNearbyShortcut = false)
            : base(null)
        {
            SuggestedChatCount = 8;
            _ShowNearbyShortcut = showNearbyShortcut && IsLabRat;
        }

        public int SuggestedChatCount
        {
            set { _SuggestedChatCount = value; }
        }

        /// <summary>
        /// Forces a reload even when the feed-list version has not changed, since nearby state is
        /// not part of that version.
        /// </summary>
        async void NearbyChanged(object sender, EventArgs e)
        {
            ReloadFeedList(true);
        }
        public int MaxFeeds
        {
            get { return _MaxFeeds; }
            // A new limit clears the remembered version and requests a refresh, so the next
            // InitialVisibleItems read queries storage with the new cap.
            set
            {
                _MaxFeeds = value;
                _FeedListVersion = -1;
                RequestRefresh();
            }
        }

        void RequestRefresh()
        {
            if (_LimitedInvalidator != null)
            {
                _LimitedInvalidator.Execute();
            }
        }

        void FeedListChanged(object sender, EventArgs e)
        {
            RequestRefresh();
        }

        /// <summary>
        /// Refreshes only when forced or when the coordinator's version differs from the last one
        /// seen. The version is recorded before the refresh is requested.
        /// </summary>
        public void ReloadFeedList(bool force = false)
        {
            long version = App.AppPipelineProvider.Instance.EventCoordinator.FeedListVersion;

            if (force || _FeedListVersion != version)
            {
                _FeedListVersion = version;
                RequestRefresh();
            }
        }

        /// <summary>
        /// The runner must exist before ReloadFeedList runs, otherwise the initial refresh request
        /// would be dropped.
        /// </summary>
        protected override void OnAttach()
        {
            base.OnAttach();
            // Invalidation requests go through the runner limited by 35 rather than straight to
            // InvalidateData.
            _LimitedInvalidator = new LimitedActionRunner(35, () => this.InvalidateData());
            App.AppPipelineProvider.Instance.EventCoordinator.FeedListChanged += FeedListChanged;

            ReloadFeedList();
            if (_ShowNearbyShortcut)
            {
                App.AppPipelineProvider.Instance.EventCoordinator.NearbyChanged += NearbyChanged;
                // Asks the location monitor to check for the official nearby chat, which feeds
                // HasNearbyChat used when building visible rows.
                LocationMonitor.SharedInstance.CheckOfficialNearbyChat();
            }
        }

        /// <summary>
        /// Unsubscribes before disposing the runner, then nulls it so any late event finds nothing
        /// to run; the base detach comes last.
        /// </summary>
        protected override void OnDetach()
        {
            App.AppPipelineProvider.Instance.EventCoordinator.FeedListChanged -= FeedListChanged;
            if (_ShowNearbyShortcut)
            {
                App.AppPipelineProvider.Instance.EventCoordinator.NearbyChanged -= NearbyChanged;
            }

            if (_LimitedInvalidator != null)
            {
                _LimitedInvalidator.Dispose();
                _LimitedInvalidator = null;
            }

            base.OnDetach();
        }

        /// <summary>
        /// Dropping both caches makes the next AllItems or InitialVisibleItems read query storage
        /// again.
        /// </summary>
        protected override void InvalidateData()
        {
            _AllFeeds = null;
            _VisibleFeeds = null;

            base.InvalidateData();
        }

        /// <summary>
        /// One-character filters match the name's start in the invariant culture, so "a" matches
        /// "Alpha" but not "Banana". Longer filters match anywhere in the current culture, so "an"
        /// matches "Banana".
        /// </summary>
        protected override bool FilterItem(string filter, FeedListItemParameters item)
        {
            string nameSafe = item.SafeFeedName;

            if (nameSafe == null)
            {
                return false;
            }
            else if (filter.Length == 1)
            {
                return nameSafe.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase);
            }
            else
            {
                return nameSafe.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) != -1;
            }
        }

        /// <summary>
        /// Number of rows skipped by kind within the last MaxFeeds window read by
        /// InitialVisibleItems; AllItems does not update it.
        /// </summary>
        public int RemovedControlFeeds {
            get;
            set;
        }

        /// <summary>
        /// Reads every feed under the storage lock, skips kinds "c" and "s", and caches the rest
        /// until InvalidateData.
        /// </summary>
        public override IEnumerable<FeedListItemParameters> AllItems
        {
            get
            {
                if (_AllFeeds == null)
                {
                    List<FeedListItemParameters> allFeeds = new List<FeedListItemParameters>(100);

                    lock (Core.App.Shared.Storage)
                    {
                        IEnumerable<FeedListItemParameters> allFeedRows =
                        Core.App.Shared.Storage.App.ListFeedsWithPictures<FeedListItemParameters>(
                            Int32.MaxValue);
                        
                        foreach(FeedListItemParameters fl in allFeedRows)
                    	{
							var decoded = Gartevia.LDFeed.Decode(fl.Identifier);
                            if((decoded.Kind == "c") || (decoded.Kind == "s")) {
                            	continue;
                            }
                            allFeeds.Add(fl);

                    	}
                    }

                    _AllFeeds = allFeeds;
                }

                return _AllFeeds;
            }
        }


        /// <summary>
        /// Puts a user in one of five buckets by the hash of their account and selects bucket 3: a
        /// hash of 8 gives 8 % 5 = 3 and is selected. A negative hash gives a negative remainder,
        /// so -7 gives -2 and is never selected. Any exception counts as not selected.
        /// </summary>
        bool IsOneInFive
        {
            get
            {
                try
                {
                    string principal = AppSupport.Shared.MyAccount;
                    int hash = CommonUtils.SafeHashCode(principal);
                    const int segmentCount = 5;
                    const int segment = 3;
                    return (hash % segmentCount) == segment;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Users outside the US always qualify; users in the US qualify only through the
        /// IsOneInFive bucket.
        /// </summary>
        bool IsLabRat
        {
            get
            {
                if (!PlatformUtils.IsUS)
                {
                    return true;
                }

                if (IsOneInFive)
                {
                    return true;
                }

                return false;
            }
        }


        /// <summary>
        /// Reads up to MaxFeeds rows under the storage lock and drops kinds "c" and "s" while
        /// counting them. With MaxFeeds 50 and three such rows, 47 items remain and
        /// RemovedControlFeeds becomes 3. The result stays cached until InvalidateData.
        /// </summary>
        public override IEnumerable<FeedListItemParameters> InitialVisibleItems
        {
            get
            {
                if (_VisibleFeeds == null)
                {
                    List<FeedListItemParameters> visibleFeeds = new List<FeedListItemParameters>(100);

                    lock (Core.App.Shared.Storage)
                    {
                        int removedControlFeeds = 0;
                        IEnumerable<FeedListItemParameters> visibleFeedRows =
                        Core.App.Shared.Storage.App.ListFeedsWithPictures<FeedListItemParameters>(
                            MaxFeeds);

                        foreach(FeedListItemParameters fl in visibleFeedRows)
                    	{
							var decoded = Gartevia.LDFeed.Decode(fl.Identifier);
                            if((decoded.Kind == "c") || (decoded.Kind == "s")) {
                            	removedControlFeeds++;
                            	continue;
                            }
                            visibleFeeds.Add(fl);
                        }
                        RemovedControlFeeds = removedControlFeeds;
                    }

                    _VisibleFeeds = visibleFeeds;
                    // The count is taken before insertion, so five visible chats can become six
                    // rows with the shortcut.
                    if (_ShowNearbyShortcut && _VisibleFeeds.Count <= 5)
                    {
                        AppPreferences prefs = AppPreferences.Load();
                        bool hadOpenFirstChat = prefs.Get<bool>("hadOpenFirstChat", false);
                        // Either preference being true lets the shortcut appear;
                        // showNearbyShortcut defaults to true when unset.
                        bool grandfathered = prefs.Get<bool>("u", false);
                        bool showNearbyShortcut = prefs.Get<bool>("showNearbyShortcut", true);
                        if (hadOpenFirstChat || grandfathered)
                        {
                            if (showNearbyShortcut && Core.Nearby.LocationMonitor.SharedInstance.HasNearbyChat)
                            {
                                // This row carries no feed data; its text comes from the
                                // IsNearbyShortcut branches in ObjMessage and SafeFeedName.
                                var nearbyShortcutEntity = new FeedListItemParameters()
                                {
                                    IsNearbyShortcut = true
                                };
                                _VisibleFeeds.Insert(0, nearbyShortcutEntity);
                            }
                        }
                    }
                }

                return _VisibleFeeds;
            }
        }
    }
}
