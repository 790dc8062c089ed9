/*
 * Backs a feed's share-settings screen by loading the feed lazily from storage, fetching a sharing
 * link once and caching it in SharingUrl, and handing copy and share actions to a platform
 * binding. ShareGroup awaits GetShareUrl, so callers get the cached link or an empty string.
 * CopyUrl copies whatever SharingUrl holds, which stays null until a fetch succeeds. ShareOptions
 * finalizes a lazily created feed before opening the sharing screen.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Core.Protocol;
using Core.AppModel;
using Core.Html;

namespace Core
{
    public enum DrawerAppEnum
    {
        Editor,
        Sticker
    }

    public delegate void DrawerEventHandler(object sender, DrawerEventArgs e);

    /// <summary>
    /// Platform-side actions the view model cannot do itself; the same instance is also cast to
    /// IContextProvider for alerts and toasts.
    /// </summary>
    public interface IFeedSettingsShareNativeBinding
    {
        void CopyTextToClipboard(string copyText);
        void LaunchSharingScreen(long _FeedId);
    }

    public enum WellKnownFeedType
    {
        None,
        Identity,
        Contacts,
        FavoriteThings,
        JustMe,
        GenericControlFeed
    }

    public class FeedSettingsShareViewModel : ViewModel
    {
        //
        // Member variables
        //
        private long _FeedId;
        /// <summary>
        /// Null until GetShareUrl succeeds; once set, later calls skip the fetch and reuse it.
        /// </summary>
        public string SharingUrl;

        private IFeedSettingsShareNativeBinding _NativeContext;

        /// <summary>
        /// Constructor.
        /// </summary>
        public FeedSettingsShareViewModel(long feedId, IFeedSettingsShareNativeBinding context)
        {
            _FeedId = feedId;
            _NativeContext = context;
        }

        private Feed _Feed;
        public Feed Feed
        {
            get
            {
                // Loaded under the storage lock on first access and cached; if the lookup returns
                // null, it runs again on the next access.
                return _Feed ?? (_Feed = App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(_FeedId)));
            }
        }

        /// <summary>
        /// Passed to Locked, so it runs with storage held; it returns the principal of the identity
        /// the app picks as owner for this feed.
        /// </summary>
        private string _GetPreferredIdentity(AppModel.AppStorageContext sc)
        {
            return sc.App.DefaultOwnedIdentityForFeed(Feed).Principal;
        }

        public async Task<string> ShareGroup()
        {
            await GetShareUrl();
            // A failed or cancelled fetch leaves SharingUrl null, which gives an empty string and
            // no tracking event.
            if (SharingUrl != null)
            {
                GA.TrackEvent(GA.Category.UI, GA.Action.FeedSettingsOptions, "ShareFeed", null);
                return SharingUrl;
            }
            else
                return string.Empty;
        }

        public async Task GetShareUrl()
        {
            if (SharingUrl == null)
            {
                var sc = App.Shared.Storage;
                // The identity is resolved under the lock before the await, and the link is
                // requested for that identity.
                var preferredIdentity = sc.Locked(_GetPreferredIdentity);

                try
                {
                    // Cancellation is swallowed without an alert and leaves SharingUrl null, so a
                    // later call tries again.
                    SharingUrl = await ActionUtility.GetFeedSharingLinkAsync(Feed, preferredIdentity, ActionUtility.FeedSharingLinkType.Feed);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception)
                {
                    // Any other failure shows an error alert and also leaves SharingUrl null for a
                    // retry.
                    PlatformTasks.AlertDialog((IContextProvider)_NativeContext, Vernacular.Catalog.GetString("Error"), Vernacular.Catalog.GetString("There was a problem getting the sharing URL. Please try again."));
                }
            }
        }

        public void CopyUrl()
        {
            GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "CopyTextToClipboard", null);
            if (_NativeContext != null)
            {
                _NativeContext.CopyTextToClipboard(SharingUrl);
                PlatformTasks.Toast((IContextProvider)_NativeContext, "Copied", false);
            }
        }

        public void ShareOptions()
        {
            if (Feed.LazyCreate)
            {
                // The feed is finalized first, and the continuation opens the sharing screen once
                // that task completes; the combined task goes to DieOnException.
                ExceptionSupport.DieOnException(ActionUtility.FinalizeLazyCreateFeedAsync(Feed.Id)
                    .ContinueWith(t1 =>
                                      {
                                          _NativeContext.LaunchSharingScreen(_FeedId);
                                      }));
            }
            else
                 _NativeContext.LaunchSharingScreen(_FeedId);
        }

        /// <summary>
        /// The second argument of each GetString call is a note for translators, not shown text.
        /// </summary>
        public string LocalizedShareDetails { get { return Vernacular.Catalog.GetString(@"People who join using this link will see your contact information.", @"https://translations.example/translation/2014_June_V1/ShareChat_94.jpg"); } }
        public string LocalizedCopyLink { get { return Vernacular.Catalog.GetString(@"Copy link", @"Message suggesting that the user copy a URL to their clipboard ; https://translations.example/translation/2014_June_V1.1/FeedSettingsHtmlProvider_296.jpg"); } }
        public string LocalizedShareThisChat { get { return Vernacular.Catalog.GetString(@"Share this chat", @"Button to let the user share an invitation link to a chat room via email, SMS, etc ; https://translations.example/translation/2014_June_V1.1/FeedSettingsHtmlProvider_291.jpg"); } }

    }
}
