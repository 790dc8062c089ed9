/*
 * Builds the data and actions behind the profile screen of one Identity, which the base class
 * renders from the "Profile" template. Properties read by that template turn the identity's fields
 * into display text and CSS display values ("block" or "none"). WillShow subscribes to identity
 * changes and starts Load on a background task, and WillHide removes the handler, so the two calls
 * must pair. Load, holding the Shared.Storage lock, renders the contact's feeds and linked
 * accounts through two lazily loaded templates and, after LayoutTask, hands the HTML to the page.
 * The DdxBridged methods serve page actions: block and unblock post to the server and then update
 * every linked identity in storage, pin and unpin send a control message, and chat, call, email
 * and profile requests go to the native binding.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Core.App;
using Core.AppModel;
using Core.Html;
using Core.Messaging;
using Core.Protocol;

namespace Core.Screens
{
    /// <summary>
    /// Represents the profile screen of a given <see cref="Identity"/>
    /// </summary>
    public class ProfileHtmlProvider : SimpleHtmlProvider<ProfileHtmlProvider.INativeBinding>
    {
        /// <summary>
        /// Native operations reached only through Binding.Dispatch; each receives either a value
        /// the page supplied or, for StartChat, a feed id resolved here.
        /// </summary>
        public interface INativeBinding : IContextProvider
        {
            void StartChat(long id);
            void CallPhone(string number);
            void SendEmail(string email);
            void ViewFacebook(string facebookId);
        }

        /// <summary>
        /// Read from the resource on first access to Value and then shared by all instances; Load
        /// writes one copy per non-control feed into the feed HTML.
        /// </summary>
        private static readonly Lazy<TextTemplate> _ProfileFeedItemTemplate
            = new Lazy<TextTemplate>(() => TextTemplate.FromResource("Profile/ProfileFeedItem.html"));

        /// <summary>
        /// Loaded the same lazy way; Load writes one copy per linked identity, except OmletId-type
        /// accounts, which go to the page separately.
        /// </summary>
        private static readonly Lazy<TextTemplate> _ProfileAccountItemTemplate
            = new Lazy<TextTemplate>(() => TextTemplate.FromResource("Profile/ProfileAccountItem.html"));

        /// <summary>
        /// The identity being shown, set once in the constructor and read by the display properties
        /// and actions; Block and Unblock also flip its Blocked flag in place.
        /// </summary>
        private Identity _Identity;

        public ProfileHtmlProvider(INativeBinding binding, Identity identity)
            : base("Profile")
        {
            // Wrapping the native binding gives the actions Dispatch, Toast and the dialog calls
            // used below.
            Binding = new PlatformBinding<INativeBinding>(binding);
            this._Identity = identity;
        }

        #region Profile Bindings

        public override PlatformBinding<INativeBinding> Binding { get; set; }

        /// <summary>
        /// Chooses the display name in order: the stored Name, then the parsed Principal (a
        /// localized placeholder for Facebook-type identities, otherwise the raw identity value),
        /// and finally "No name" when there is no principal either.
        /// </summary>
        public string ProfileName
        {
            get
            {
                if (this._Identity.Name != null)
                {
                    return this._Identity.Name;
                }
                if (this._Identity.Principal != null)
                {
                    var parsedApp = IdentityApp.Parse(this._Identity.Principal);
                    if (parsedApp.Identity.Type == RawIdentity.IdentityType.Facebook)
                    {
                        return Vernacular.Catalog.GetString("Facebook User");
                    }
                    else
                    {
                        return parsedApp.Identity.Value;
                    }
                }
                return Vernacular.Catalog.GetString("No name");
            }
        }

        /// <summary>
        /// Follows LinkingTokenId to the IdentityLink and then to its master identity, showing the
        /// master's address book name when it is in the address book; both reads happen under the
        /// same Shared.Storage lock that Load takes.
        /// </summary>
        public string ProfileRealName
        {
            get
            {
                lock (Shared.Storage)
                {
                    var linkModel = Shared.Storage.GetObjectById<IdentityLink>(this._Identity.LinkingTokenId);
                    var masterIdentity = Shared.Storage.GetObjectById<Identity>(linkModel.MasterIdentity);
                    if (masterIdentity.InAddressBook)
                    {
                        return masterIdentity.AddressBookName;
                    }
                    else
                    {
                        return Vernacular.Catalog.GetString("Not in address book",
                            "https://translations.example/translation/2014_June_V1/ProfileHtmlProvider_83.jpg");
                    }
                }
            }
        }

        /// <summary>
        /// Subtitle under the name: "This is you" for an owned identity; for an address book
        /// contact, the principal's value, the Facebook label, or "???" when there is no principal;
        /// every other identity gets the "Phone Number" label.
        /// </summary>
        public string ProfilePrincipal
        {
            get
            {
                if (this._Identity.Owned)
                {
                    return Vernacular.Catalog.GetString("This is you");
                }
                if (this._Identity.InAddressBook)
                {
                    if (_Identity.Principal != null)
                    {
                        var parsedApp = IdentityApp.Parse(this._Identity.Principal);
                        if (parsedApp.Identity.Type == RawIdentity.IdentityType.Facebook)
                        {
                            return Vernacular.Catalog.GetString("Facebook");
                        }
                        else
                        {
                            return parsedApp.Identity.Value;
                        }
                    }
                    return "???";
                }
                return Vernacular.Catalog.GetString("Phone Number");
            }
        }

        /// <summary>
        /// CSS display value that is "none" on the user's own profile, so elements bound to it are
        /// hidden there.
        /// </summary>
        public string ProfileOwned
        {
            get { return _Identity.Owned ? "none" : "block"; }
        }

        /// <summary>
        /// Pairs with ProfileOwned: 114px on the user's own profile and 0px for anyone else.
        /// </summary>
        public string AccountsMarginTop
        {
            get { return _Identity.Owned ? "114px" : "0px"; }
        }

        /// <summary>
        /// Uses the default person icon asset when there is no thumbnail hash, otherwise the blob
        /// URL; IdentitiesChanged makes the same choice for live updates but passes extra arguments
        /// to UrlForBlob.
        /// </summary>
        public string ProfileThumbnailUrl
        {
            get
            {
                if (this._Identity.ThumbnailHash == null)
                {
                    return PlatformUtils.GetAssetUrl("Shared/Images/DefaultPersonIcon.png");
                }
                else
                {
                    return PlatformUtils.UrlForBlob(this._Identity.ThumbnailHash).AbsoluteUri;
                }
            }
        }

        /// <summary>
        /// Complement of DisplayUnblock: exactly one of the two is "block", so the page shows
        /// either the block control or the unblock control, never both.
        /// </summary>
        public string DisplayBlock
        {
            get
            {
                if (this._Identity.Blocked)
                {
                    return "none";
                }
                else
                {
                    return "block";
                }
            }
        }

        /// <summary>
        /// "block" only while the identity is blocked, the reverse of DisplayBlock.
        /// </summary>
        public string DisplayUnblock
        {
            get
            {
                if (this._Identity.Blocked)
                {
                    return "block";
                }
                else
                {
                    return "none";
                }
            }
        }

        /// <summary>
        /// "none" when the identity is blocked or already shown (ImplicitShow or ExplicitShow); for
        /// example, an unblocked identity with Display ExplicitHide gets "block" here and "none"
        /// from DisplayPinned.
        /// </summary>
        public string DisplayUnpinned
        {
            get
            {
                if (this._Identity.Blocked
                    || this._Identity.Display == DisplayIdentityType.ImplicitShow
                    || this._Identity.Display == DisplayIdentityType.ExplicitShow
                )
                {
                    return "none";
                }
                else
                {
                    return "block";
                }
            }
        }

        /// <summary>
        /// Mirror of DisplayUnpinned: "none" when blocked or hidden (ImplicitHide or ExplicitHide),
        /// so a blocked identity has both pin controls hidden.
        /// </summary>
        public string DisplayPinned
        {
            get
            {
                if (this._Identity.Blocked
                    || this._Identity.Display == DisplayIdentityType.ImplicitHide
                    || this._Identity.Display == DisplayIdentityType.ExplicitHide
                )
                {
                    return "none";
                }
                else
                {
                    return "block";
                }
            }
        }

        #endregion

        #region Method overrides

        /// <summary>
        /// Subscribing before the refresh starts lets identity changes produced by that refresh
        /// reach IdentitiesChanged; refresh failures are ignored, while a failure in Load goes to
        /// DieOnException.
        /// </summary>
        public override void WillShow()
        {
            ToUi.Invoke(this, "SetProfileName", this._Identity.Name);
            AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += IdentitiesChanged;
            ExceptionSupport.IgnoreExceptions(ContactProcessor.RefreshIdentityAsync(this._Identity.Principal));
            ExceptionSupport.DieOnException(
                OSMTask.Factory.StartNew(Load)
            );
        }

        /// <summary>
        /// Removing the handler here stops updates to a screen that is no longer shown and releases
        /// the coordinator's reference to this provider.
        /// </summary>
        public override void WillHide()
        {
            AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -= IdentitiesChanged;
        }

        #endregion

        /// <summary>
        /// Reacts only to changed identities whose Id matches this profile, pushing the new name
        /// and photo to the page; values come from the event's identity, so _Identity's own fields
        /// are left as they were.
        /// </summary>
        private void IdentitiesChanged(object sender, EventCoordinator.IdentityChangedEventArgs e)
        {
            foreach (var identity in e.Identities)
            {
                if (identity.Id == this._Identity.Id)
                {
                    ToUi.Invoke(this, "SetProfileName", identity.Name);
                    if (identity.ThumbnailHash == null)
                    {
                        ToUi.Invoke(this, "SetProfilePhotoURL", PlatformUtils.GetAssetUrl("Shared/Images/DefaultPersonIcon.png"));
                    }
                    else
                    {
                        // The photo URL for updates is requested from UrlForBlob with 60 and true,
                        // unlike the plain call in ProfileThumbnailUrl.
                        var photoUrl = PlatformUtils.UrlForBlob(identity.ThumbnailHash, 60, true).AbsoluteUri;
                        ToUi.Invoke(this, "SetProfilePhotoURL", photoUrl);
                    }
                }
            }
        }

        #region DDX interface

        /// <summary>
        /// Started from WillShow on an OSMTask; without an identity it returns before touching
        /// storage or the page.
        /// </summary>
        [DdxBridged]
        protected void Load()
        {
            if (this._Identity == null)
            {
                return;
            }

            var feedBuilder = new System.Text.StringBuilder();
            var accountBuilder = new System.Text.StringBuilder();

            // Both HTML builders are filled while holding the storage lock, so feeds, the link and
            // linked identities are read together; sending to the page happens after the lock is
            // released.
            lock (Shared.Storage)
            {
                var feeds = Shared.Storage.App.ListFeedsForContact(this._Identity.Id);

                // ListFeedsForContact can return null, which leaves the feed section empty.
                if (feeds != null)
                {
                    // Sorts with b compared to a, so favorites come first (true sorts above
                    // false), then feeds with more members, then names in descending order; for
                    // example, favorites "Zed" and "Abe" with three members each precede a
                    // non-favorite with ten, and "Zed" comes before "Abe".
                    feeds.Sort((Feed a, Feed b) =>
                    {
                        int result = b.Favorite.CompareTo(a.Favorite);
                        if (result == 0)
                        {
                            result = b.MemberCount.CompareTo(a.MemberCount);
                            if (result == 0)
                            {
                                // Name can be null (SafeFeedName falls back to "Untitled");
                                // string.Compare orders a null name before any other name.
                                result = string.Compare(b.Name, a.Name);
                            }
                        }
                        return result;
                    });
                    foreach (var feed in feeds)
                    {
                        // Control feeds are never listed on the profile.
                        if (feed.IsControl)
                            continue;
                        var item = new ProfiledFeedItemParameters(feed);
                        _ProfileFeedItemTemplate.Value.ApplyAndWriteTo(feedBuilder, item);
                    }
                }

                // Linked accounts come from the identity's IdentityLink; when there is no link,
                // the account section stays empty.
                var idLink = Shared.Storage.GetObjectById<IdentityLink>(this._Identity.LinkingTokenId);
                if (idLink != null)
                {
                    foreach (var linkedId in idLink.LinkedIdentities)
                    {
                        var identity = Shared.Storage.GetObjectByKey<Identity>(linkedId);
                        var item = new AccountItemParameters(identity);
                        
                        // An OmletId-type account is not rendered as a list row; its raw principal
                        // is sent to the page through ReplaceOmletId, once for each such account.
                        if (item.AccountType == "omlet")
                        {
                            ToUi.Invoke(this, "ReplaceOmletId", $"{item.RawPrincipal}");
                        }
                        else
                        {
                            
                            _ProfileAccountItemTemplate.Value.ApplyAndWriteTo(accountBuilder, item);
                        }
                    }
                }
            }

            // A DataContract object, so both HTML strings reach the page as named serialized
            // fields.
            var profileInfo = new ProfileInformation();
            profileInfo.Accounts = accountBuilder.ToString();
            profileInfo.Feeds = feedBuilder.ToString();

            // ContinueWith runs Replace once LayoutTask completes, whatever its outcome, so the
            // rendered HTML is not sent before the page layout task finishes.
            ExceptionSupport.DieOnException(
                this.LayoutTask.ContinueWith(t => ToUi.Invoke(this, "Replace", profileInfo))
                );
        }

        /// <summary>
        /// Payload for the page's Replace call; Accounts and Feeds each hold the concatenated
        /// rendered template rows.
        /// </summary>
        [DataContract]
        public class ProfileInformation
        {
            [DataMember]
            public string Accounts;

            [DataMember]
            public string Feeds;
        }

        /// <summary>
        /// Template parameters for one linked identity; its public properties supply the account
        /// row template's fields, and Load also reads AccountType and RawPrincipal directly.
        /// </summary>
        public class AccountItemParameters
        {
            [IgnoreDataMember]
            private Identity _Identity;

            public AccountItemParameters(Identity ident)
            {
                this._Identity = ident;
            }

            #region TextTemplate fields

            /// <summary>
            /// Maps the principal's identity type to a short tag ("phone", "email", "facebook" or
            /// "omlet"); other types, or a missing principal, give "???".
            /// </summary>
            public string AccountType
            {
                get
                {
                    if (this._Identity.Principal != null)
                    {
                        var parsedApp = IdentityApp.Parse(this._Identity.Principal);
                        if (parsedApp.Identity.Type == RawIdentity.IdentityType.PhoneNumber)
                        {
                            return "phone";
                        }
                        if (parsedApp.Identity.Type == RawIdentity.IdentityType.Email)
                        {
                            return "email";
                        }
                        if (parsedApp.Identity.Type == RawIdentity.IdentityType.Facebook)
                        {
                            return "facebook";
                        }
                        if (parsedApp.Identity.Type == RawIdentity.IdentityType.OmletId)
                        {
                            return "omlet";
                        }
                        return "???";
                    }
                    return "???";
                }
            }

            /// <summary>
            /// Row label: the fixed "Facebook" text for that identity type, otherwise the same
            /// value as RawPrincipal.
            /// </summary>
            public string FilteredPrincipal
            {
                get
                {
                    var parsedApp = IdentityApp.Parse(this._Identity.Principal);
                    if (parsedApp.Identity.Type == RawIdentity.IdentityType.Facebook)
                    {
                        return "Facebook";
                    }
                    
                    return this.RawPrincipal;
                }
            }

            /// <summary>
            /// Treats Principal as a JSON array of strings, takes the first element, splits it on
            /// ':' and returns the second piece; for example, ["type:value"] gives "value", and
            /// "a:b:c" gives only "b".
            /// </summary>
            public string RawPrincipal
            {
                get
                {
                    if (_Identity.Principal != null)
                    {
                        var identityDec = JsonUtils.DeserializeObject<string[]>(this._Identity.Principal);
                        var splitString = identityDec[0].Split(new char[] { ':' });
                        return splitString[1];
                    }
                    return "???";
                }
            }

            #endregion
        }

        /// <summary>
        /// Template parameters for one feed row, created in Load for each non-control feed; Id is
        /// the value the page later passes back to FeedSelected.
        /// </summary>
        public class ProfiledFeedItemParameters
        {
            [IgnoreDataMember]
            private Feed _Feed;

            private const string DEFAULT_FEED_IMAGE = "";

            public ProfiledFeedItemParameters(Feed feed)
            {
                this._Feed = feed;
            }

            #region TextTemplate fields

            public long Id
            {
                get { return _Feed.Id; }
            }

            /// <summary>
            /// Never null: a feed without a name renders as "Untitled", and both encoded variants
            /// below start from this value.
            /// </summary>
            public string SafeFeedName
            {
                get { return _Feed.Name ?? "Untitled"; }
            }

            /// <summary>
            /// HTML-encoded for element text; SafeHtmlAttributeFeedName is the form to use inside
            /// attribute values.
            /// </summary>
            public string SafeHtmlFeedName
            {
                get
                {
                    return System.Web.HttpUtility.HtmlEncode(this.SafeFeedName);
                }
            }

            public string SafeHtmlAttributeFeedName
            {
                get
                {
                    return System.Web.HttpUtility.HtmlAttributeEncode(this.SafeFeedName);
                }
            }

            /// <summary>
            /// Empty for a member count below 1, "Just you" for exactly 1, otherwise the localized
            /// count; a count of 10 gives "10 people".
            /// </summary>
            public string Membership
            {
                get
                {
                    if (this._Feed.MemberCount < 1)
                        return string.Empty;
                    if (this._Feed.MemberCount == 1)
                        return Vernacular.Catalog.GetString("Just you");
                    return Vernacular.Catalog.Format(
                        Vernacular.Catalog.GetString("{0} people",
                                                     "{0} is the number of people in the chat, e.g: '10 people'"),
                        this._Feed.MemberCount);
                }
            }

            /// <summary>
            /// Without a thumbnail hash, the default image is picked by the feed's Identifier
            /// through Constants.DefaultFeedImage.
            /// </summary>
            public string FeedThumbnailUrl
            {
                get
                {
                    if (this._Feed.ThumbnailHash == null)
                    {
                        return PlatformUtils.GetAssetUrl(Constants.DefaultFeedImage(this._Feed.Identifier));
                    }
                    else
                    {
                        return PlatformUtils.UrlForBlob(this._Feed.ThumbnailHash).AbsoluteUri;
                    }
                }
            }

            /// <summary>
            /// CSS display value that shows favorite-only elements of the row.
            /// </summary>
            public string FavoriteDisplay
            {
                get
                {
                    return this._Feed.Favorite ? "block" : "none";
                }
            }

            /// <summary>
            /// Asset URL of the filled star for favorite feeds and the empty star for the rest.
            /// </summary>
            public string FeedFavorite
            {
                get
                {
                    if (this._Feed.Favorite)
                    {
                        return PlatformUtils.GetAssetUrl("Shared/Images/star.png");
                    }
                    else
                    {
                        return PlatformUtils.GetAssetUrl("Shared/Images/empty_star.png");
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Posts the unblock for this identity's principal and, only after the post succeeds,
        /// clears the Blocked flag locally; an exception from the post or the storage action
        /// dismisses the loader and shows a retry alert.
        /// </summary>
        [DdxBridged]
        protected async System.Threading.Tasks.Task Unblock()
        {
            this.ShowLoader();
            try
            {
                var identity = new YJIdentity();
                identity.Identity = this._Identity.Principal;
                await Pipeline.SharedInstance.Client.PostAsync("/a/api/0/unblock", (object)identity);
                await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
                {
                    // Changes the in-memory flag so the Display properties read the new state; the
                    // stored copies are updated through the linked identities below.
                    this._Identity.Blocked = false;

                    var link = storage.GetObjectById<IdentityLink>(this._Identity.LinkingTokenId);
                    foreach (var iden in link.LinkedIdentities)
                    {
                        var dIden = storage.GetObjectByKey<Identity>(iden);
                        dIden.Blocked = false;
                        storage.UpdateObject(dIden);
                    }
                    // The blocked-list refresh runs in the background, and its failures are
                    // ignored.
                    ExceptionSupport.IgnoreExceptions(AppSupport.RefreshBlockedAsync());

                    // Loader dismissal and the ShowBlock page call happen inside the action, after
                    // the storage updates.
                    this.DismissLoader();
                    this.ToUi.Invoke(this, "ShowBlock", string.Empty);
                });
            }
            catch (Exception)
            {
                DismissLoader();
                ExceptionSupport.IgnoreExceptions(this.Binding.AlertDialog(
                    Vernacular.Catalog.GetString("Please try again",
                        "https://translations.example/translation/2014_June_V1/ProfileHtmlProvider_348.jpg"),
                    Vernacular.Catalog.GetString("Please check your internet connection and try again.",
                        "https://translations.example/translation/2014_June_V1/ProfileHtmlProvider_349.jpg")));
            }
        }

        /// <summary>
        /// Blocks every identity linked to this profile in one multiblock request; keepData comes
        /// from PromptBlock's option and is sent as KeepOnDevices.
        /// </summary>
        [DdxBridged]
        protected async System.Threading.Tasks.Task Block(bool keepData)
        {
            this.ShowLoader();
            try
            {
                // Reads the link through Shared.Storage.Locked so the read takes the storage lock;
                // the same link object is used again inside the action below.
                var link = Shared.Storage.Locked((sc) => sc.GetObjectById<IdentityLink>(this._Identity.LinkingTokenId));

                var identity = new YJBlockRequest();
                identity.Identities = link.LinkedIdentities;
                identity.KeepOnDevices = keepData;

                await Pipeline.SharedInstance.Client.PostAsync("/a/api/0/multiblock", (object)identity);
                // The action is queued with ProcessAction and not awaited, so the try block ends
                // once it is queued; the loader is dismissed and ShowUnblock sent from inside it.
                Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction((storage, commit) =>
                {
                    this._Identity.Blocked = true;
                    
                    foreach (var iden in link.LinkedIdentities)
                    {
                        var dIden = storage.GetObjectByKey<Identity>(iden);
                        dIden.Blocked = true;
                        storage.UpdateObject(dIden);
                    }

                    this.DismissLoader();
                    this.ToUi.Invoke(this, "ShowUnblock", string.Empty);
                });
            }
            catch (Exception)
            {
                DismissLoader();
                ExceptionSupport.IgnoreExceptions(this.Binding.AlertDialog(Vernacular.Catalog.GetString("Please try again"),
                                                             Vernacular.Catalog.GetString(
                                                                 "Please check your internet connection and try again.")));
            }
        }

        /// <summary>
        /// Marks every linked identity ExplicitShow in storage and sends the same entries to the
        /// contacts endpoint from inside the processor action; the page update and toast follow
        /// after the action completes.
        /// </summary>
        [DdxBridged]
        protected async void Pin()
        {
            await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                var link = storage.GetObjectById<IdentityLink>(this._Identity.LinkingTokenId);
                var contactInfo = new YJContactInfo();
                // The request names the first owned identity as its requester.
                contactInfo.Requester = storage.Messaging.OwnedIdentities[0];
                contactInfo.Contacts = new List<YJContact>(link.LinkedIdentities.Count);
                foreach (var iden in link.LinkedIdentities)
                {
                    var dIden = storage.GetObjectByKey<Identity>(iden);
                    dIden.Display = DisplayIdentityType.ExplicitShow;
                    storage.UpdateObject(dIden);
                    var contact = new YJContact();
                    contact.Identity = iden;
                    // Display is sent as the enum member's name, the same value stored on each
                    // identity just above.
                    contact.Display = DisplayIdentityType.ExplicitShow.ToString();
                    contactInfo.Contacts.Add(contact);
                }
                Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor(
                    storage, commit, "/a/api/0/contacts/add", "POST", contactInfo, null);
            });
            ToUi.Invoke(this, "ShowPinned", string.Empty);
            Binding.Toast(
                Vernacular.Catalog.Format(Vernacular.Catalog.GetString(
                    "{0} will now show in your contacts list.",
                    "{0} is the name of the contact who is being shown from the contacts list"),
                    this.ProfileName
                    ));
        }

        /// <summary>
        /// Mirror of Pin using ExplicitHide on the same contacts/add endpoint; the Display value in
        /// each entry is what carries the choice to hide.
        /// </summary>
        [DdxBridged]
        protected async void UnPin()
        {
            await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                var link = storage.GetObjectById<IdentityLink>(this._Identity.LinkingTokenId);
                var contactInfo = new YJContactInfo();
                contactInfo.Requester = storage.Messaging.OwnedIdentities[0];
                contactInfo.Contacts = new List<YJContact>(link.LinkedIdentities.Count);
                foreach (var iden in link.LinkedIdentities)
                {
                    var dIden = storage.GetObjectByKey<Identity>(iden);
                    dIden.Display = DisplayIdentityType.ExplicitHide;
                    storage.UpdateObject(dIden);
                    var contact = new YJContact();
                    contact.Identity = iden;
                    contact.Display = DisplayIdentityType.ExplicitHide.ToString();
                    contactInfo.Contacts.Add(contact);
                }
                Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessor(
                    storage, commit, "/a/api/0/contacts/add", "POST", contactInfo, null);
            });
            ToUi.Invoke(this, "ShowUnpinned", string.Empty);
            Binding.Toast(
                Vernacular.Catalog.Format(Vernacular.Catalog.GetString(
                    "{0} is now hidden from your contacts list.",
                    "{0} is the name of the contact who is being hidden from the contacts list"),
                    this.ProfileName
                    ));
        }

        /// <summary>
        /// Looks up an existing direct feed with this identity; if one exists the native side opens
        /// it, otherwise the user is asked whether to create one. Nothing happens when there is no
        /// native binding.
        /// </summary>
        [DdxBridged]
        protected void StartChat()
        {
            var nativeBinding = Binding.NativeBinding;
            if (nativeBinding == null)
            {
                return;
            }
            GA.TrackEvent(GA.Category.UI, GA.Action.ContactProfile, "StartFeed");
            var feedTask = ActionUtility.GetDirectFeedAsync(this._Identity.Id);

            ExceptionSupport.DieOnException(feedTask.ContinueWith(delegate (Task<Feed> task)
            {
                // If the lookup failed, task.Result throws inside the continuation, so the failure
                // reaches DieOnException.
                Feed resultFeed = task.Result;
                if (resultFeed != null)
                {
                    this.Binding.Dispatch((binding) => binding.StartChat(resultFeed.Id));
                }
                else
                {
                    ExceptionSupport.DieOnException(this.Binding.ConfirmationDialog(
                        this.LocalizedCouldnotChat,
                        this.LocalizedWantStartChat,
                        Vernacular.Catalog.GetString("Cancel"),
                        this.LocalizedStartChat
                        ).ContinueWith(delegate (Task<bool> deleteTask)
                        {
                            // A canceled dialog or a false result (Cancel) leaves things as they
                            // are; only a confirmed result creates the feed.
                            if (!deleteTask.IsCanceled)
                            {
                                if (deleteTask.Result)
                                {
                                    this.StartDirectFeed();
                                }
                            }
                        }));
                }
            }));
        }

        /// <summary>
        /// Creates a direct feed with this identity behind the loader and opens it natively; a null
        /// result only dismisses the loader.
        /// </summary>
        [DdxBridged]
        protected void StartDirectFeed()
        {
            var nativeBinding = Binding.NativeBinding;
            if (nativeBinding == null)
            {
                return;
            }
            this.ShowLoader();

            var feedTask = ActionUtility.CreateDirectFeedAsync(this._Identity.Id);
            ExceptionSupport.DieOnException(feedTask.ContinueWith(delegate(Task<Feed> task)
            {
                Feed result = task.Result;
                this.DismissLoader();
                if (result != null)
                {
                    this.Binding.Dispatch((binding) => binding.StartChat(result.Id));
                }
            }));
        }

        /// <summary>
        /// feedId comes from the page row, which gets it from ProfiledFeedItemParameters.Id.
        /// </summary>
        [DdxBridged]
        protected void FeedSelected(long feedId)
        {
            GA.TrackEvent(GA.Category.UI, GA.Action.ContactProfile, "FeedSelected");
            this.Binding.Dispatch((binding) => binding.StartChat(feedId));
        }

        /// <summary>
        /// The option defaults to selected (true), so keeping chat room data is preselected; a
        /// confirmed dialog passes the option to Block, whose task is not awaited because Block
        /// shows its own alert on failure.
        /// </summary>
        [DdxBridged]
        protected void PromptBlock()
        {
            ExceptionSupport.DieOnException(this.Binding.ConfirmWithOption(
                 Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Block {0}",
                    "{0} is a person. The title of a pop-up asking for confirmation that you want to block {0}. For example: Block Ben "), this.ProfileName),
                this.LocalizedRemoveAllChatsPrevent,
                Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Keep chat room data"), this.ProfileName),
                true,
                Vernacular.Catalog.GetString("Cancel"),
                this.LocalizedBlock
                 ).ContinueWith(delegate(Task<DialogResult> deleteTask)
                 {
                     // A canceled or faulted dialog task is skipped before Result is read, so
                     // neither case blocks anyone.
                     if (!deleteTask.IsCanceled && !deleteTask.IsFaulted)
                     {
                         var dr = deleteTask.Result;
                         if (dr.IsConfirmed)
                         {
                             bool keepData = dr.OptionSelected;
                             this.Block(keepData);
                             GA.TrackEvent(GA.Category.UI, GA.Action.ContactProfile, "BlockUser");
                         }
                     }
                 }));
        }

        /// <summary>
        /// Unblock runs only on a confirmed dialog; as with Block, its task is not awaited and it
        /// reports its own failures.
        /// </summary>
        [DdxBridged]
        protected void PromptUnblock()
        {
            ExceptionSupport.DieOnException(this.Binding.ConfirmationDialog(
                 Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Unblock {0}",
                    "{0} is a person. The title of a pop-up asking for confirmation that you want to unblock {0}. For example: Unblock Ben"), this.ProfileName),
                 Vernacular.Catalog.Format(LocalizedWantUnBlock, this.ProfileName),
                 Vernacular.Catalog.GetString("Cancel"),
                 this.LocalizedUnBlock
                 ).ContinueWith(delegate(Task<bool> deleteTask)
                  {
                      if (!deleteTask.IsCanceled)
                      {
                          if (deleteTask.Result)
                          {
                              this.Unblock();
                              GA.TrackEvent(GA.Category.UI, GA.Action.ContactProfile, "UnblockUser");
                          }
                      }
                  }));
        }

        /// <summary>
        /// phone comes from the page and is passed to the native binding unchanged; the tracking
        /// event is recorded after the dispatch is requested.
        /// </summary>
        [DdxBridged]
        protected void CallPhone(string phone)
        {
            this.Binding.Dispatch((binding) => binding.CallPhone(phone));
            GA.TrackEvent(GA.Category.UI, GA.Action.ContactProfile, "CallPhone");
        }

        /// <summary>
        /// The email value from the page is handed to the native binding as is.
        /// </summary>
        [DdxBridged]
        protected void SendEmail(string email)
        {
            this.Binding.Dispatch((binding) => binding.SendEmail(email));
            GA.TrackEvent(GA.Category.UI, GA.Action.ContactProfile, "SendEmail");
            
        }

        /// <summary>
        /// The value from the page is handed to the native binding unchanged.
        /// </summary>
        [DdxBridged]
        protected void ViewFacebook(string facebookId)
        {
            this.Binding.Dispatch((binding) => binding.ViewFacebook(facebookId));
            GA.TrackEvent(GA.Category.UI, GA.Action.ContactProfile, "ViewFacebook");
        }

        #endregion

        #region Localization
        /// <summary>
        /// The title of the button that blocks a user so that they cannot contact you any more
        /// </summary>
        public string LocalizedBlock
        {
            get
            {
                return Vernacular.Catalog.GetString("Block",
                    "You can block a user so they cannot contact you anymore.  https://translations.example/translation/2014_June_V1/ProfileHtmlProvider_430.jpg");
            }
        }

        /// <summary>
        /// The second person confirmation that allows them to unblock that user
        /// </summary>
        public string LocalizedUnBlock
        {
            get
            {
                return Vernacular.Catalog.GetString("Unblock",
                    "You can block user so they cannot contact you anymore. this allows them to unblock that user ; https://translations.example/translation/2014_June_V1/ProfileHtmlProvider_435.jpg");
            }
        }

        /// <summary>
        /// The title of the button that open an existing chat with a contact
        /// </summary>
        public string LocalizedStartChat
        {
            get
            {
                return Vernacular.Catalog.GetString("Start chat",
                    "https://translations.example/translation/2014_June_V1/ProfileHtmlProvider_440.jpg");
            }
        }

        /// <summary>
        /// Title, "Couldn't find a chat"
        /// </summary>
        public string LocalizedCouldnotChat
        {
            get
            {
                return Vernacular.Catalog.GetString("Couldn't find a chat",
                    "https://translations.example/translation/2014_June_V1/ProfileHtmlProvider_445.jpg");
            }
        }

        /// <summary>
        /// Body of the dialog StartChat shows when no direct feed exists.
        /// </summary>
        public string LocalizedWantStartChat
        {
            get { return Vernacular.Catalog.GetString("Do you want to start a new chat?",
                "https://translations.example/translation/2014_June_V1/ProfileHtmlProvider_450.jpg"); }
        }

        /// <summary>
        /// Formatted with ProfileName each time it is read, so the block dialog names the contact
        /// by the same fallback rules as the profile header.
        /// </summary>
        public string LocalizedRemoveAllChatsPrevent
        {
            get
            {
                return Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Are you sure you want to remove all chats with {0}, prevent future attempts to contact you, and flag them for being inappropriate?",
                    "https://translations.example/translation/2014_June_V1/ProfileHtmlProvider_460.jpg"),
                    this.ProfileName);
            }
        }

        /// <summary>
        /// Already formatted with ProfileName each time it is read; PromptUnblock uses it as the
        /// body of the unblock confirmation.
        /// </summary>
        public string LocalizedWantUnBlock
        {
            get { return Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Are you sure you want to unblock {0}?", "{0} is the name of a blocked contact; https://translations.example/translation/2014_June_V1/ProfileHtmlProvider_476.jpg"), this.ProfileName); }
        }

        public string LocalizedUnableCall
        {
            get
            {
                return Vernacular.Catalog.GetString("Unable to call", "We cannot start a call with that person");
            }
        }
        #endregion
    }
}
