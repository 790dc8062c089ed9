/*
 * Builds the HTML list of nearby broadcast chats from a supplied list of feed details, sorted by
 * distance from the last known location, and handles the page's requests to open, join or dismiss
 * a chat. Load renders each feed through a shared item template and pushes the markup to the page
 * once the layout task completes. The page refers to a feed by its position in the supplied list,
 * so FeedSelected and JoinFeedAync index back into that same list; sorting only changes the order
 * of the rendered items. A feed that is stored locally and has a default identity opens straight
 * away through the native binding. Any other feed goes through a join flow: a PIN entry or
 * confirmation prompt, or a direct access request with a PIN taken from the page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text;
using System.Net;

using Core.AppModel;
using Core.Html;
using Core.Protocol;
using Core.Nearby;
using Core.MapService;
using Core.Messaging;
using Core.QuadeliaModel;

namespace Core.Screens
{
    public class HotspotClusterHtmlProvider : SimpleHtmlProvider<HotspotClusterHtmlProvider.INativeBinding>
    {
        /// <summary>
        /// The list is kept by reference, so the indices the page sends back match it only while
        /// its contents and order stay unchanged.
        /// </summary>
        public HotspotClusterHtmlProvider(HotspotClusterHtmlProvider.INativeBinding binding, List<YJNearbyFeedDetails> nearbyFeeds, bool ignoreJoined=false)
            : base("HotspotCluster")
        {
            Binding = new PlatformBinding<HotspotClusterHtmlProvider.INativeBinding>(binding);
            _NearbyFeeds = nearbyFeeds;
            _IgnoreJoined = ignoreJoined;
        }

        public override PlatformBinding<INativeBinding> Binding { get; set; }

        public override void WillShow()
        {
            // Load is started as a task rather than called inline; it waits for LayoutTask itself
            // before replacing the page content.
            ExceptionSupport.DieOnException(OSMTask.Factory.StartNew(Load));
        }

        public override void WillHide()
        {
        }

        /// <summary>
        /// Picks an owned identity and prompts the user. Protected feeds get a numeric PIN entry
        /// and public feeds get a yes/no dialog. The feed is then joined, and on success the native
        /// side is asked to open it. Most failures call this method again, so the prompt repeats
        /// until the user cancels or the join succeeds.
        /// </summary>
        public void PromptJoinHotspot(YJNearbyFeedDetails feed, int specifiedIndex=-1)
        {
            var owned_identities = App.Shared.Storage.Locked(sc => sc.Messaging.IdentityStates);

            // Falls back to the first owned identity when none parses to type OmletId. For
            // example, identities [email, OmletId, phone] give index 1.
            int defaultIndex = 0;
            for (int j = 0; j < owned_identities.Count; j++)
            {
                var singleIdentity = owned_identities [j];
                if (IdentityApp.Parse (singleIdentity.Identity).Identity.Type.ToString () == "OmletId") {
                    defaultIndex = j;
                    break;
                }
            }

            // The same "required" test drives the lock indicator that Load writes into
            // FeedProtected.
            if (feed.Pin == "required") {
                // PIN-protected
                var enterpin = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Enter the PIN to join '{0}'", "{0} is the name of a chat room"), feed.Name);

                ExceptionSupport.DieOnException(
                    Binding
                    .StringEntry(enterpin, defaultValue: null, strict: false, inputType: TextInputType.Numeric)
                    .ContinueWith(t => {
                        // A cancelled or faulted PIN entry ends the flow quietly, without
                        // attempting a join.
                        if (t.IsCanceled || t.IsFaulted)
                            return;

                        var pin = t.Result;
                        // The returned completion source is completed first in the join
                        // continuation, on success and failure alike.
                        var tcs = Binding.ProgressDialog(string.Empty,
                                                         Vernacular.Catalog.GetString("Trying to join hotspot...", null),
                                                         false);
                        ExceptionSupport.DieOnException(
                            ActionUtility.JoinFeedWithIdentityAsync(feed.Feed, owned_identities[defaultIndex].Identity, pin)
                            .ContinueWith(r =>
                                          {
                                              tcs.SetResult(true);
                                              // Membership blocks in either direction end the flow
                                              // with a toast. Any other failure, such as a wrong
                                              // PIN, re-prompts for the same feed.
                                              if (r.Exception != null) {
                                                  if (ActionUtility.IsBlockedByMemberException(r.Exception.InnerException)) {
                                                      PlatformTasks.Toast(Binding.NativeBinding, Vernacular.Catalog.GetString("You can not join this chat because you are blocked by one of the members.", null));
                                                  } else if (ActionUtility.IsBlockedByYouException(r.Exception.InnerException)) {
                                                      PlatformTasks.Toast(Binding.NativeBinding, Vernacular.Catalog.GetString("You can not join this chat because you are blocking one of the members.", null));
                                                  } else {
                                                      // Re-entering runs the whole method again, including
                                                      // re-reading the owned identities.
                                                      this.PromptJoinHotspot(feed);
                                                  }
                                              } else {
                                                  GA.TrackEvent(GA.Category.Sharing, GA.Action.JoinHotspot, "Private");
                                                  var feedToJoin = r.Result;
                                                  this.Binding.Dispatch(binding =>
                                                                        binding.FeedSelected(feedToJoin.Id));
                                              }
                            }));
                    }));
            } else {
                ExceptionSupport.DieOnException(
                    Binding
                    .ConfirmationDialog(feed.Name,
                                        Vernacular.Catalog.GetString ("Do you want to join this chat?", null),
                                        "CancelTitle",
                                        "OKTitle",
                                        systemCancellable:false)
                    .ContinueWith(t => {
                        // Cancelling or answering no ends the flow; nothing is joined.
                        if (t.IsCanceled || !t.Result)
                            return;
                        // Public feeds are joined with an empty PIN.
                        ExceptionSupport.DieOnException(
                            ActionUtility.JoinFeedWithIdentityAsync(feed.Feed, owned_identities[defaultIndex].Identity, string.Empty)
                            .ContinueWith(r => {
                                if (r.Exception != null) {
                                    // Unlike the PIN path, every failure here simply asks for
                                    // confirmation again, with no block-specific message.
                                    this.PromptJoinHotspot(feed);
                                } else {
                                    GA.TrackEvent(GA.Category.Sharing, GA.Action.JoinHotspot, "Public");
                                    var feedToJoin = r.Result;
                                    this.Binding.Dispatch(binding =>
                                                          binding.FeedSelected(feedToJoin.Id));
                                }
                        }));
                    }));
            }
        }

        private readonly bool _IgnoreJoined;
        private List<YJNearbyFeedDetails> _NearbyFeeds;
        /// <summary>
        /// Loaded once on first use and shared by every instance.
        /// </summary>
        private static readonly Lazy<TextTemplate> _NearbyFeedTemplate = new Lazy<TextTemplate>(()
            => TextTemplate.FromResource("HotspotCluster/HotspotClusterItem.html"));

        /// <summary>
        /// Values written into one rendered list item. All display fields are pre-formatted
        /// strings, while RawDistance is kept only for sorting. FeedId is the item's position in
        /// _NearbyFeeds, not a storage key.
        /// </summary>
        public class NearbyFeedItemParameters
        {
            public NearbyFeedItemParameters ()
            {
            }

            public string FeedId { get; set; }
            public string FeedName { get; set; }
            public string FeedMemberCount { get; set; }
            public string FeedThumbnailUrl { get; set; }
            /// <summary>
            /// Holds "block" for PIN-protected feeds and "none" otherwise.
            /// </summary>
            public string FeedProtected { get; set; }
            public string Distance { get; set; }
            public double RawDistance { get; set; }
            public string LocalizedJoin
            {
                get
                {
                    return Vernacular.Catalog.GetString("Join");
                }
            }
        }

        [DdxBridged]
        protected void FeedSelected(int i)
        {
            // i is a position in _NearbyFeeds as written into FeedId by Load.
            var nearbyFeed = _NearbyFeeds[i];

            var feed = App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Feed>(nearbyFeed.Feed));
            var feedState = App.Shared.Storage.Locked(sc => sc.GetObjectByKey<MFeedState>(nearbyFeed.Feed));

            // A feed counts as joined only when it exists, isn't expired and its state has a
            // default identity; any other case goes through the join prompt.
            if (feed != null && !feed.Expired && feedState != null && feedState.DefaultIdentity != null) {
                Binding.Dispatch(binding =>
                                 binding.FeedSelected(feed.Id));
            } else {
                PromptJoinHotspot(nearbyFeed);
            }
        }

        [DdxBridged]
        protected void Dismiss()
        {
            Binding.Dispatch(binding => binding.Dismiss());
        }

        [DdxBridged]
        protected async Task JoinFeedAync(string json)
        {
            // Expects string values for "feedId" (the list position) and "pin". A missing key or
            // non-numeric id throws before any request is made.
            var parsed = JsonUtils.DeserializeObject<Dictionary<string, string>>(json);
            int feedId = Convert.ToInt32(parsed["feedId"]);
            string pin = parsed["pin"];
            var nearbyFeed = _NearbyFeeds[feedId];

            var feed = App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Feed>(nearbyFeed.Feed));

            // A join is needed only when the feed is missing locally or expired.
            if (feed == null || feed.Expired) {
                var principal = App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity.Principal);

                // One batched access request adds the default identity's principal as
                // Administrator, Publisher and Subscriber, and carries the PIN entered on the
                // page.
                var request = new YJACLUpdateRequest();
                request.Feed = nearbyFeed.Feed;
                request.Requester = principal;

                var batchAdmin = new YJACLUpdateEntry();
                batchAdmin.Op = "Add";
                batchAdmin.Access = "Administrator";
                batchAdmin.Identity = principal;

                var batchPublish = new YJACLUpdateEntry();
                batchPublish.Op = "Add";
                batchPublish.Access = "Publisher";
                batchPublish.Identity = principal;

                var batchSubscribe = new YJACLUpdateEntry();
                batchSubscribe.Op = "Add";
                batchSubscribe.Access = "Subscriber";
                batchSubscribe.Identity = principal;

                request.Batch = new List<YJACLUpdateEntry>();
                request.Batch.Add(batchAdmin);
                request.Batch.Add(batchPublish);
                request.Batch.Add(batchSubscribe);

                request.Pin = pin;
                try {
                    // The request is posted before storage is touched. If the post throws, for
                    // example on a rejected PIN, the catch below runs and no local rows are
                    // created.
                    await Pipeline.SharedInstance.Client.PostAsync<HttpWebResponse>("/a/api/0/access", request);

                    await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) => {
                        feed = storage.GetObjectByKey<Feed>(nearbyFeed.Feed);
                        if (feed == null) {
                            Logger.WriteLine("hotspot: no feed, creating");

                            // A new feed is marked StateFetched = false, and its ShortHash comes
                            // from the identifier string's GetHashCode.
                            feed = new Feed() {
                                Identifier = nearbyFeed.Feed,
                                ShortHash = nearbyFeed.Feed.GetHashCode(),
                                StateFetched = false
                            };
                            storage.InsertObject(feed, null);

                            var feedState = storage.GetObjectByKey<MFeedState>(nearbyFeed.Feed);
                            // The state row is created only when missing. Its DefaultIdentity is
                            // the check FeedSelected uses later to skip the join prompt.
                            if (feedState == null) {
                                feedState = new MFeedState() {
                                    DefaultIdentity = principal,
                                    Key = nearbyFeed.Feed
                                };
                                feedState.SetupSync();
                                storage.InsertObject(feedState, null);
                            }
                        } else if (feed.Expired) {
                            Logger.WriteLine("hotspot: found feed, but expired");

                            // An expired feed is revived in place by clearing Expired and
                            // StateFetched.
                            feed.StateFetched = false;
                            feed.Expired = false;
                        } else {
                            Logger.WriteLine("hotspot: found feed, nice");
                            // nothing to do
                        }
                        // Changes are flushed before the native side is told to open feed.Id.
                        storage.FlushChanges();
                        Binding.Dispatch(binding => binding.FeedSelected(feed.Id));
                    });
                } catch (Exception e) {
                    // Any failure, from the post or from the storage action, shows InvalidPin on
                    // the page.
                    ToUi.Invoke(this, "InvalidPin");
                    Logger.WriteLine("error: {0}", e);
                }
            } else {
                // lucky, no join needed
                Binding.Dispatch(binding => binding.FeedSelected(feed.Id));
            }
        }

        [DdxBridged]
        protected void Load()
        {
            var sb = new StringBuilder ();

            // Distances are measured from the last location the monitor recorded.
            var currentLat = LocationMonitor.SharedInstance.PreviousLocation.Lat;
            var currentLng = LocationMonitor.SharedInstance.PreviousLocation.Lng;

            // The storage object stays locked for the whole render, including blob source
            // registration.
            lock (App.Shared.Storage) {

                Logger.WriteLine("nearby feeds: " + _NearbyFeeds.Count);
                var feedCtr = 0;
                var items = new List<NearbyFeedItemParameters>();
                foreach (var nf in this._NearbyFeeds) {
                    var f = new NearbyFeedItemParameters();
                    // FeedId records the position before sorting. For example, with feeds [A at
                    // 120 m, B at 40 m], B renders first with FeedId "1" and A second with FeedId
                    // "0".
                    f.FeedId = "" + feedCtr;
                    f.FeedName = nf.Name ?? "Untitled";
                    if (nf.Thumbnail != null) {
                        // The blob source is registered before its URL is built; the URL requests
                        // size 60.
                        App.Shared.Storage.Blob.EnsurePermanentBlobSource(nf.Thumbnail.Hash, nf.Thumbnail.Brl, "image/jpeg");
                        f.FeedThumbnailUrl = PlatformUtils.UrlForBlob(nf.Thumbnail.Hash, 60, true).AbsoluteUri;
                    } else {
                        f.FeedThumbnailUrl = PlatformUtils.GetAssetUrl(Constants.DefaultFeedImage(nf.Feed));
                    }
                    f.FeedMemberCount = "" + nf.MemberCount;

                    // Returns meters or feet according to the region. RawDistance keeps the
                    // fraction for sorting, while the display truncates it: 12.8 shows as "12 m".
                    var dist = GeolocationUtils.CalcLatLngDistanceInUnit(currentLat, currentLng, nf.Latitude, nf.Longitude,
                                                                         PlatformUtils.CurrentRegion.IsMetric);

                    f.RawDistance = dist;
                    dist = Math.Truncate(dist);

                    if (PlatformUtils.CurrentRegion.IsMetric) {
                        f.Distance = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} m", "{0} is the number and 'm' is unit of distance for metric meter.  Example: 3 m for 3 meters.  This is used to show how far someone is from you in meters."), dist);
                    } else {
                        f.Distance = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} ft", "{0} is the number and 'ft' is unit of distance for metric foot.  Example: 3 ft for 3 feet.  This is used to show how far someone is from you in feet."), dist);
                    }

                    f.FeedProtected = (nf.Pin == "required") ? "block" : "none";

                    Logger.WriteLine("nearby feeds: feed = " + nf.Name);
                    items.Add(f);
                    feedCtr++;
                }

                // Sorts ascending by raw distance, so the nearest chat renders first.
                items.Sort((a,b) => a.RawDistance.CompareTo(b.RawDistance));

                foreach (var nf in items) {
                    _NearbyFeedTemplate.Value.ApplyAndWriteTo(sb, nf);
                }
            }

            // The page content is replaced only after LayoutTask completes.
            ExceptionSupport.DieOnException(LayoutTask.ContinueWith(t => {
                ToUi.Invoke(this, "Replace", sb.ToString ());
            }));

        }

        public string LocalizedTitle
        {
            get
            {
                // Counts every supplied feed, e.g. "3 chats here".
                return _NearbyFeeds.Count + " " + Vernacular.Catalog.GetString("chats here", "refers to broadcasted chats. Here as in location.");
            }
        }

        public string LocalizedBadPIN
        {
            get
            {
                return Vernacular.Catalog.GetString("Bad PIN", "Wrong pin/password when trying to join a broadcasted chat");
            }
        }

        public string LocalizedOkay
        {
            get
            {
                return Vernacular.Catalog.GetString("Okay");
            }
        }

        public string LocalizedJoin
        {
            get
            {
                return Vernacular.Catalog.GetString("Join");
            }
        }

        public string LocalizedWantJoin
        {
            get
            {
                return Vernacular.Catalog.GetString("Do you want to join this chat?");
            }
        }

        public string LocalizedForgetPIN
        {
            get
            {
                return Vernacular.Catalog.GetString("Did you forget to enter a PIN?");
            }
        }

        /// <summary>
        /// Callbacks the native screen implements, invoked through Binding.Dispatch.
        /// </summary>
        public interface INativeBinding : IContextProvider
        {
            void FeedSelected(long feedId);
            void Dismiss();
        }
    }
}
