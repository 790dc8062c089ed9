/*
 * Shows one chat feed: it reads the feed's stored objects, groups them into FeedPost bubbles
 * through PostAggregator, and exposes them as Posts. App-wide events from EventCoordinator are
 * subscribed in the constructor and unsubscribed in OnDestroy. Most of them only call
 * _ContentRefresher.Execute, which runs DoRefresh and from there Load. OnAttach fixes the initial
 * history window (_OldestLimit), starts the cloud metadata import and the realtime subscription,
 * and marks the view for refresh. Scrolling near the top calls LoadOlder, which widens the window
 * from local storage or falls back to FetchMoreContent and reports progress as a HistorySyncState.
 * ShowItemOptions builds an action menu for each object type and passes the chosen action to a
 * platform provider, while the nested types compute display sizes and a two-column photo layout.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Core.App;
using Core.CloudStorage;
using Core.Html;
using Core.Messaging;
using Core.Model;
using Core.Util;
using Gartevia;
using Lucene.Net.Util.Cache;

namespace Core
{

    public class FeedContentViewModel : ViewModel
    {

        /// <summary>
        /// Carries the activity line built by OnFeedActivityUpdated: one line per active member, or
        /// an empty string once nobody is doing anything.
        /// </summary>
        public delegate void OnFeedStatusUpdated(object sender, string update);

        /// <summary>
        /// SetSyncState raises this on whatever thread changed the state, without going through the
        /// dispatcher, so subscribers that touch the UI must marshal the call themselves.
        /// </summary>
        public delegate void OnFeedSyncStateUpdated(object sender, HistorySyncState state);

        public delegate void FeedChangedHandler(object sender, EventArgs e);

        /// <summary>
        /// FeedPost.Alignment picks these values: the Center variants for membership, invitation,
        /// broadcast-settings and "/me" items, Right for the user's own posts and Left for others.
        /// The Transparent variants are used for stickers and emotes.
        /// </summary>
        public enum FeedItemAlignment
        {
            Left = 0,
            LeftTransparent = 1,
            Center = 2,
            CenterTransparent = 3,
            Right = 4,
            RightTransparent = 5
        }

        /// <summary>
        /// SyncingNotNeeded treats LoadingMore, SyncedFullHistory, NoCloudConnected and
        /// FatalErrorSyncing as reasons to stop loading older history. None and
        /// TemporaryErrorSyncing let the next scroll to the top try again.
        /// </summary>
        public enum HistorySyncState
        {
            None = 0,
            LoadingMore = 1,
            SyncedFullHistory = 2,
            NoCloudConnected = 3,
            TemporaryErrorSyncing = 4,
            FatalErrorSyncing = 5
        }

        /// <summary>
        /// Provies context for opening the FeedContentViewModel. This interface
        /// is used to abstract away some platform dependent stuff.
        /// </summary>
        public interface IFeedContextProvider : IContextProvider
        {
            /// <summary>
            /// Called on the dispatcher after a time or timezone change, so the view can redraw
            /// timestamps that were already formatted.
            /// </summary>
            void RefreshList();

            /// <summary>
            /// Called on the dispatcher when the blocked-contacts confirmation dialog completes
            /// with a false result.
            /// </summary>
            void LeaveChat();
        }

        /// <summary>
        /// Provides context for displaying the feed object context options.
        /// </summary>
        public interface IFeedPostOptionsProvider : IContextProvider
        {
            /// <summary>
            /// Receives the full-size local file URI when that file exists on disk, otherwise the
            /// thumbnail URI.
            /// </summary>
            void CopyPictureToClipboard(Uri shareUri);

            void CopyTextToClipboard(string copyText);

            /// <summary>
            /// Receives the post's texts joined with blank lines, after a delete has already been
            /// sent for each of those items.
            /// </summary>
            void CopyTextToInputBox(string copyText);

            /// <summary>
            /// Read before a text post is edited; any non-empty text here triggers an overwrite
            /// confirmation before the input box is replaced.
            /// </summary>
            string GetTextFromInputBox();

            /// <summary>
            /// Receives the absolute URI from PlatformUtils.UrlForBlob for the GIF hash; only the
            /// iOS menu reaches this call.
            /// </summary>
            void CopyAnimatedGifToClipboard(string url);

            /// <summary>
            /// For Save, this is called once for each picture in the post, so an album leads to one
            /// call per picture.
            /// </summary>
            void SavePicture(long objId, Uri fullsizeUrl, Uri thumbnailUrl);

            void SaveGif(long objId);

            void SharePicture(long objId, Uri fullsizeUrl, Uri thumbnailUrl);

            /// <summary>
            /// Gets the post's own Objects list for albums and for Share on a post with more than
            /// one picture.
            /// </summary>
            void ShareMultiplePictures(List<FeedItemParameters> pictureObjs);

            void EditPicture(long objId, Uri fullsizeUrl, Uri thumbnailUrl);

            void MakeSticker(long objId, Uri fullsizeUrl, Uri thumbnailUrl);

            void TranslateText(string substring);

            void OpenStickerStorePreview(string uuid);

            void OpenCustomStickerPicker();

            void ShareObj(long objId);
        }

        /// <summary>
        /// Created again on every OnAttach. FetchMoreContent asks it for more cloud history once
        /// the message consumer has nothing older to return.
        /// </summary>
        private CloudHistoryImporter _CloudHistoryImporter;
        /// <summary>
        /// Holds the most recent cloud history task. FetchMoreContent awaits it before starting the
        /// next LoadMoreFeedContent, so imports never overlap and the metadata task from OnAttach
        /// finishes first.
        /// </summary>
        private Task _HistoryImportTask;
        /// <summary>
        /// Every event-driven reload goes through Execute on this runner, which invokes DoRefresh,
        /// instead of calling Load directly. OnDestroy disposes it.
        /// </summary>
        private LimitedActionRunner _ContentRefresher;
        /// <summary>
        /// The object the view should open at; -1 means none. The first Load replaces -1 with the
        /// aggregator's first unread object id, which can itself be -1 when nothing is unread.
        /// </summary>
        private long ObjId;
        /// <summary>
        /// Rebuilt by every Load, and LoadOlder prepends into it. LoadOlder therefore needs at
        /// least one completed Load, which ScrolledToPosition checks through Loaded.
        /// </summary>
        private PostAggregator _PostAggregator;
        private Feed _Feed;
        /// <summary>
        /// Together with _LoadRequestCount this forms a one-at-a-time guard for LoadOlder: the
        /// count goes up when a load starts, this field catches up at the end, and any difference
        /// means a load is still running.
        /// </summary>
        private int _LoadRequestsCompleted;
        private int _LoadRequestCount;
        /// <summary>
        /// Set when the blocked-contacts dialog completes or when ShouldLeaveChat returns true.
        /// Once set, no further blocked-contacts dialog is shown for this view model.
        /// </summary>
        public bool IsBlockedContactsInChatShown;
        /// <summary>
        /// Set only when a context is passed to the constructor. Each use reads Target and casts it
        /// to IFeedContextProvider.
        /// </summary>
        private SafeWeakReference _FeedContext;
        private HistorySyncState _SyncState;
        /// <summary>
        /// Acceptance value at construction. The blocked-contacts prompt and ShouldLeaveChat react
        /// only when the feed moves to acceptance 6 from a different starting value.
        /// </summary>
        private long _InitialFeedAcceptance;
        /// <summary>
        /// Last text sent through FeedStatusUpdated. Comparing against it keeps identical activity
        /// updates from being raised again.
        /// </summary>
        private string _ActiveFeedStatus;
        /// <summary>
        /// Null until the unlike hint has been shown by this instance; while null, SendLike reads
        /// the stored "hasShownUnlikeInstructions" preference instead.
        /// </summary>
        private bool? _ShownLikeInstructions;
        /// <summary>
        /// Cached once FeedIdentity has a non-null value; a null result is not cached and is worked
        /// out again on the next read.
        /// </summary>
        private string _FeedIdentity;
        /// <summary>
        /// Oldest server timestamp included in the loaded window. long.MaxValue means "not yet
        /// computed": OnAttach computes it only then, so a re-attach keeps the window already
        /// scrolled into, and HistoryLimit can preset it.
        /// </summary>
        private long _OldestLimit = long.MaxValue;
        /// <summary>
        /// Starts true so the first OnAttach triggers a refresh. DoRefresh sets it back to true
        /// when it runs while detached, so the next attach reloads.
        /// </summary>
        private bool _ContentsDirty = true;
        /// <summary>
        /// Last top position reported by the view. Load and LoadOlder reset it to -1 so the same
        /// position reported again afterwards is still handled.
        /// </summary>
        private int _LastScrollPosition = -1;
        /// <summary>
        /// Used only to raise FeedStatusUpdated; the other handlers create a new DispatchAdapter
        /// for each call.
        /// </summary>
        private readonly DispatchAdapter _Dispatcher = new DispatchAdapter();

        public event OnFeedStatusUpdated FeedStatusUpdated;

        public event FeedChangedHandler FeedChanged;

        public event OnFeedSyncStateUpdated FeedSyncStateChanged;

        /// <summary>
        /// Throws ArgumentException when the feed id is not in storage, before any event is
        /// subscribed. Every handler added here has a matching removal in OnDestroy, so adding a
        /// subscription means adding its removal there too.
        /// </summary>
        public FeedContentViewModel(long feedId, long objId = -1, IFeedContextProvider context = null)
        {
            FeedId = feedId;
            ObjId = objId;
            _Feed = Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(FeedId));
            if (_Feed == null)
            {
                throw new ArgumentException("Feed not found!");
            }

            FeedIdentifier = _Feed.Identifier;
            // Posts starts empty and is filled by UpdatePosts once Load has run.
            Posts = new ViewModelList<FeedPost>(null);
            _ContentRefresher = new LimitedActionRunner(60, DoRefresh);
            AppPipelineProvider.Instance.EventCoordinator.FeedChanged += FeedChangedInternal;
            AppPipelineProvider.Instance.EventCoordinator.AddObjWatcherForFeed(FeedId, ContentsChanged);
            AppPipelineProvider.Instance.EventCoordinator.FeedActivity.AddWatcherForFeedActivity(FeedId, OnFeedActivityUpdated);
            AppPipelineProvider.Instance.EventCoordinator.FeedMemberChanged += OnFeedMemberChanged;
            AppPipelineProvider.Instance.EventCoordinator.FeedChanged += OnFeedChangedAcceptance;
            AppPipelineProvider.Instance.EventCoordinator.TimezoneChanged += TimezoneChanged;
            AppPipelineProvider.Instance.EventCoordinator.TimeChanged += TimeChanged;
            AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += IdentitiesChanged;

            // When the playground feed is opened for the first time, the "hadOpenFirstChat"
            // preference is set and the feed list is marked changed while holding a lock on
            // EventCoordinator. Later opens skip both steps.
            if (FeedUtils.IsPlaygroundFeed(_Feed.Identifier))
            {
                GA.TrackEvent(GA.Category.FirstChat, GA.Action.OpenFirstChat, null, null);
                AppPreferences prefs = AppPreferences.Load();
                if (!prefs.Get<bool>("hadOpenFirstChat", false))
                {
                    AppPreferences.Load().Edit().Set<bool>("hadOpenFirstChat", true).Save();
                    lock (AppPipelineProvider.Instance.EventCoordinator)
                    {
                        AppPipelineProvider.Instance.EventCoordinator.SetFeedListChanged();
                    }
                }
            }

            // Snapshot used to detect a later change of acceptance to 6 in OnFeedChangedAcceptance
            // and ShouldLeaveChat.
            _InitialFeedAcceptance = _Feed.Acceptance;
            if (context != null)
            {
                _FeedContext = new SafeWeakReference(context);
            }
        }

        public long FeedId { get; private set; }

        public string FeedIdentifier { get; private set; }

        public Feed Feed
        {
            get
            {
                return _Feed;
            }
        }

        /// <summary>
        /// Setting this before the first attach replaces the computed window, because OnAttach
        /// computes it only while the value is long.MaxValue. Setting it to a smaller value makes
        /// the next Load reach further back.
        /// </summary>
        public long HistoryLimit
        {
            get
            {
                return _OldestLimit;
            }

            set
            {
                _OldestLimit = value;
            }
        }

        /// <summary>
        /// Set by the first completed Load and never cleared. ScrolledToPosition uses it to keep
        /// LoadOlder from running before _PostAggregator exists.
        /// </summary>
        public bool Loaded { get; private set; }

        public ViewModelList<FeedPost> Posts { get; private set; }

        public long InitialObjectId
        {
            get
            {
                return ObjId;
            }
        }

        /// <summary>
        /// Index in Posts.Items of the post that contains InitialObjectId, otherwise the last
        /// index. For example, with posts A (ids 1, 2) and B (id 3), id 2 gives 0 and id 3 or -1
        /// gives 1. With no posts the result is -1.
        /// </summary>
        public int InitialPosition
        {
            get
            {
                long initialId = InitialObjectId;
                if (initialId == -1)
                {
                    return Posts.Items.Count - 1;
                }

                int position = 0;
                foreach (FeedPost post in Posts.Items)
                {
                    foreach (FeedItemParameters item in post.Objects)
                    {
                        if (item.Id == initialId)
                        {
                            return position;
                        }
                    }

                    position++;
                }

                return Posts.Items.Count - 1;
            }
        }

        /// <summary>
        /// FeedPost takes sender identities when it is built, so a change to any identity triggers
        /// a reload so names and pictures are redrawn.
        /// </summary>
        private void IdentitiesChanged(object sender, EventCoordinator.IdentityChangedEventArgs e)
        {
            _ContentRefresher.Execute();
        }

        private void OnFeedMemberChanged(object sender, EventCoordinator.FeedMemberChangedEventArgs e)
        {
            // Ignores member changes for other feeds, and events without a member.
            if (e.Member == null || _Feed == null || e.Member.FeedId != _Feed.Id)
            {
                return;
            }

            // Only while no blocked-contacts dialog has been shown and a context exists. The
            // blocked-member lookup itself runs off the UI thread in
            // PromptBlockedContactExistedAlertIfNeeded.
            if (!IsBlockedContactsInChatShown && _FeedContext != null)
            {
                new DispatchAdapter().Invoke(() =>
                {
                    PromptBlockedContactExistedAlertIfNeeded(_FeedContext.Target as IFeedContextProvider);
                });
            }
        }

        private void OnFeedChangedAcceptance(object sender, EventCoordinator.FeedChangedEventArgs e)
        {
            // Fires only on a transition: the changed feed is this one, its acceptance is now 6,
            // and it was not 6 when this view model was built.
            if (_FeedContext != null && _Feed != null && e.Feed.Id == _Feed.Id && e.Feed.Acceptance == 6 && _InitialFeedAcceptance != 6)
            {
                new DispatchAdapter().Invoke(() =>
                {
                    PromptBlockedContactsAlertDialog(_FeedContext.Target as IFeedContextProvider);
                });
            }
        }

        /// <summary>
        /// Reading this has a side effect. When it returns true it also sets
        /// IsBlockedContactsInChatShown, which suppresses every later blocked-contacts dialog. It
        /// is true only if acceptance was not 6 at construction and the current feed's acceptance
        /// is 6.
        /// </summary>
        public bool ShouldLeaveChat
        {
            get
            {
                if (_InitialFeedAcceptance != 6)
                {
                    if (_Feed == null)
                    {
                        return false;
                    }

                    if (_Feed.Acceptance == 6)
                    {
                        IsBlockedContactsInChatShown = true;
                        return true;
                    }
                }

                return false;
            }
        }

        private void PromptBlockedContactsAlertDialog(IFeedContextProvider ctx)
        {
            // The flag is checked before the dialog opens but set only when the dialog completes.
            if (IsBlockedContactsInChatShown)
            {
                return;
            }

            // The continuation runs only if the dialog task completed successfully, so a failed or
            // cancelled dialog neither sets the flag nor leaves the chat. Exceptions from the
            // whole chain go to IgnoreExceptions.
            ExceptionSupport.IgnoreExceptions(PlatformTasks.ConfirmationDialog(ctx,
                Vernacular.Catalog.GetString("Blocked contacts in chat", null),
                Vernacular.Catalog.GetString("Some of your blocked contacts are here and you can chat with them. Do you want to leave or stay?", null),
                Vernacular.Catalog.GetString("Leave", null),
                Vernacular.Catalog.GetString("Stay", null),
                true, null).ContinueWith(t =>
                {
                    IsBlockedContactsInChatShown = true;
                    if (!t.Result)
                    {
                        new DispatchAdapter().Invoke(() => ctx.LeaveChat());
                    }
                }, TaskContinuationOptions.OnlyOnRanToCompletion), true);
        }

        public void PromptBlockedContactExistedAlertIfNeeded(IFeedContextProvider ctx)
        {
            // The storage query runs on the thread pool. Only a non-empty list of blocked
            // identities brings control back to the dispatcher to open the dialog.
            Task.Run(() =>
            {
                if (_Feed != null)
                {
                    List<Identity> blocked = Shared.Storage.Locked(sc => sc.App.BlockedIdentitiesInFeed(_Feed));
                    if (blocked != null && blocked.Count > 0)
                    {
                        new DispatchAdapter().Invoke(() => PromptBlockedContactsAlertDialog(ctx));
                    }
                }
            });
        }

        /// <summary>
        /// Shows the context options for a post and performs the selected action.
        /// </summary>
        public async void ShowItemOptions(IFeedPostOptionsProvider ctx, FeedPost post, long specificObjectId = -1)
        {
            // The menu is chosen from the type of post.LastObject. Membership and invitation items
            // return before any menu is built.
            GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsOpened, null, null);
            FeedItemParameters obj = post.LastObject;
            if (obj.Type == "!member" || obj.Type == "!invitation")
            {
                return;
            }

            // The chosen entry is matched against these labels by string equality. If two labels
            // translated to the same text, the first matching branch below would win.
            string deleteText = Vernacular.Catalog.GetString("Delete", "https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1212.jpg");
            string editText = Vernacular.Catalog.GetString("Edit", "To edit a picture. ; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1213.jpg");
            string unlikeText = Vernacular.Catalog.GetString("Unlike", "To unlike a post that you have previously liked ; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1214.jpg");
            string copyText = Vernacular.Catalog.GetString("Copy", "i.e. Copy text to the clipboard. ; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1215.jpg");
            string shareText = Vernacular.Catalog.GetString("Share", "Share text or an image to an external service or app");
            string shareAlbumText = Vernacular.Catalog.GetString("Share Album", null);
            string saveText = Vernacular.Catalog.GetString("Save", "Save an image to an external service or app");
            string translateText = Vernacular.Catalog.GetString("Translate", "Translate this text by sending it to the Google Translate app");
            string makeStickerText = Vernacular.Catalog.GetString("Make Sticker", "Make a sticker of this picture ; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1219.jpg");
            string saveStickerText = Vernacular.Catalog.GetString("Save Sticker", "Save this sticker to users sticker library. ; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1220.jpg");
            string commentText = Vernacular.Catalog.GetString("Comment", "Leave a comment on a picture");

            // Icon paths are paired by index with the labels in the option arrays below.
            string questionIcon = "Shared/Dialog/question.png";
            string deleteIcon = "Shared/Dialog/delete.png";
            string editIcon = "Shared/Dialog/edit.png";
            string unlikeIcon = "Shared/Dialog/unlike.png";
            string copyIcon = "Shared/Dialog/copy.png";
            string shareIcon = "Shared/Dialog/share.png";
            string saveIcon = "Shared/Dialog/savetodevice.png";
            string makeStickerIcon = "Shared/Dialog/makesticker.png";
            string addStickerIcon = "Shared/Dialog/addsticker.png";

            // Each options array has an icons array of the same length and order. The platform
            // shows them side by side, and the selected index is read back from options.
            string[] shareDeleteOptions = new string[] { shareText, deleteText };
            string[] shareDeleteIcons = new string[] { shareIcon, deleteIcon };
            string[] copyDeleteOptions = new string[] { copyText, deleteText };
            string[] copyDeleteIcons = new string[] { copyIcon, deleteIcon };
            string[] pictureOptions = new string[] { saveText, editText, makeStickerText, shareText, deleteText };
            string[] pictureIcons = new string[] { saveIcon, editIcon, makeStickerIcon, shareIcon, deleteIcon };
            string[] copyShareDeleteOptions = new string[] { copyText, shareText, deleteText };
            string[] copyShareDeleteIcons = new string[] { copyIcon, shareIcon, deleteIcon };
            string[] stickerOptions = new string[] { shareText, deleteText, saveStickerText };
            string[] stickerIcons = new string[] { shareIcon, deleteIcon, addStickerIcon };
            string[] iosPictureOptions = new string[] { saveText, editText, makeStickerText, shareText, copyText, deleteText };
            string[] iosPictureIcons = new string[] { saveIcon, editIcon, makeStickerIcon, shareIcon, copyIcon, deleteIcon };
            string[] albumOptions = new string[] { saveText, shareAlbumText, deleteText };
            string[] albumIcons = new string[] { saveIcon, shareIcon, deleteIcon };

            string[] options;
            string[] icons;
            // Worked case: a picture post with three objects gets Save, Share Album and Delete,
            // while a single picture gets the five-entry picture menu, or six entries with Copy on
            // iOS.
            switch (obj.Type)
            {
                case "canvas":
                case "picture":
                    if (post.Objects.Count == 1)
                    {
                        if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS)
                        {
                            options = iosPictureOptions;
                            icons = iosPictureIcons;
                        }
                        else
                        {
                            options = pictureOptions;
                            icons = pictureIcons;
                        }
                    }
                    else
                    {
                        options = albumOptions;
                        icons = albumIcons;
                    }

                    break;
                case "text":
                    // Edit is offered only for text sent by an identity the user owns.
                    if (post.Sender.Owned)
                    {
                        options = new string[] { copyText, deleteText, editText };
                        icons = new string[] { copyIcon, deleteIcon, editIcon };
                    }
                    else
                    {
                        options = new string[] { copyText, deleteText };
                        icons = new string[] { copyIcon, deleteIcon };
                    }

                    break;
                case "comment":
                    options = copyDeleteOptions;
                    icons = copyDeleteIcons;
                    break;
                case "location":
                    options = copyShareDeleteOptions;
                    icons = copyShareDeleteIcons;
                    break;
                case "animated_gif":
                    if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS)
                    {
                        options = copyShareDeleteOptions;
                        icons = copyShareDeleteIcons;
                    }
                    else
                    {
                        // On platforms other than iOS, Save is offered only when the GIF blob
                        // already exists as a local file; otherwise the menu is just Share and
                        // Delete.
                        IAnimatedGifObj gif = Shared.Storage.Locked(sc => sc.GetObjectById<DbObj>(obj.Id)) as IAnimatedGifObj;
                        Uri gifUri = null;
                        if (gif != null)
                        {
                            gifUri = GarteviaBlobProcessor.LocalUrlForBlob(gif.GifHash, null, false);
                        }

                        if (gifUri != null && File.Exists(gifUri.AbsolutePath))
                        {
                            options = new string[] { shareText, saveText, deleteText };
                            icons = new string[] { shareIcon, saveIcon, deleteIcon };
                        }
                        else
                        {
                            options = shareDeleteOptions;
                            icons = shareDeleteIcons;
                        }
                    }

                    break;
                case "sticker":
                    options = stickerOptions;
                    icons = stickerIcons;
                    break;
                case "app":
                    // One specific app identifier gets only Delete. Other app objects get Copy
                    // when they have a WebCallback, and Share plus Delete otherwise.
                    if (obj.AppIdentifier == "com.galvorio.omlet")
                    {
                        options = new string[] { deleteText };
                        icons = new string[] { deleteIcon };
                    }
                    else if (obj.AppDisplayText != null && obj.AppDisplayText.Equals("I have sent you a theme,Tap for details"))
                    {
                        options = shareDeleteOptions;
                        icons = shareDeleteIcons;
                    }
                    else if (!string.IsNullOrEmpty(obj.WebCallback))
                    {
                        options = copyShareDeleteOptions;
                        icons = copyShareDeleteIcons;
                    }
                    else
                    {
                        options = shareDeleteOptions;
                        icons = shareDeleteIcons;
                    }

                    break;
                case "rdl":
                    if (!string.IsNullOrEmpty(obj.WebCallback))
                    {
                        options = copyShareDeleteOptions;
                        icons = copyShareDeleteIcons;
                    }
                    else
                    {
                        options = shareDeleteOptions;
                        icons = shareDeleteIcons;
                    }

                    break;
                case "highScore":
                    options = new string[] { deleteText };
                    icons = new string[] { deleteIcon };
                    break;
                case "custom_pack":
                    options = shareDeleteOptions;
                    icons = shareDeleteIcons;
                    break;
                default:
                    options = shareDeleteOptions;
                    icons = shareDeleteIcons;
                    break;
            }

            // Unlike is added when the default identity has an entry in the CombinedLikes of any
            // object in the post. For example, the five-entry picture menu grows to six, with
            // Unlike and its icon last.
            bool liked = false;
            Identity me = Shared.Storage.Locked(sc => sc.App.DefaultIdentity);
            foreach (FeedItemParameters item in post.Objects)
            {
                if (item.CombinedLikes.ContainsKey(me.Id))
                {
                    liked = true;
                    break;
                }
            }

            if (liked)
            {
                int length = options.Length + 1;
                Array.Resize(ref options, length);
                options[length - 1] = unlikeText;
                length = icons.Length + 1;
                Array.Resize(ref icons, length);
                icons[length - 1] = unlikeIcon;
            }

            try
            {
                // The selected index is applied to the same options array that was shown,
                // including the appended Unlike entry.
                int selected = await PlatformTasks.OptionsSelection(ctx, Vernacular.Catalog.GetString("Perform action", "https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1326.jpg"), options, questionIcon, icons);
                string choice = options[selected];

                if (choice == deleteText)
                {
                    GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "Delete", null);
                    // Picture and canvas deletes act on one object only: nothing is deleted unless
                    // specificObjectId is given. Any other type deletes every object in the post.
                    if (obj.Type == "canvas" || obj.Type == "picture")
                    {
                        if (specificObjectId != -1)
                        {
                            // A temporary post holding only the matching object, with its own
                            // IdentityCache and no feed identifier. If no object matches, it stays
                            // empty and the confirmed delete sends nothing.
                            FeedPost single = new FeedPost(new List<FeedItemParameters>(), null);
                            foreach (FeedItemParameters item in post.Objects)
                            {
                                if (item.Id == specificObjectId)
                                {
                                    single.Objects.Add(item);
                                    break;
                                }
                            }

                            DeletePostFromFeed(ctx, single);
                        }
                    }
                    else
                    {
                        DeletePostFromFeed(ctx, post);
                    }

                    return;
                }

                if (choice == unlikeText)
                {
                    GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "Unlike", null);
                    UnlikePost(ctx, post);
                    return;
                }

                if (choice == commentText)
                {
                    GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "CommentOnObj", null);
                    // Text entry is asynchronous. A comment is posted on the post's last object
                    // only if the entry was neither cancelled nor faulted.
                    ExceptionSupport.IgnoreExceptions(PlatformTasks.StringEntry(ctx, commentText, string.Empty, false, TextInputType.Text).ContinueWith(tc =>
                    {
                        if (!tc.IsCanceled && tc.Exception == null)
                        {
                            CommentOnObj(post.LastObject.Id, tc.Result);
                        }
                    }), true);
                    return;
                }

                switch (obj.Type)
                {
                    case "canvas":
                    case "picture":
                        {
                            // Both blob URIs are resolved up front. Copying prefers the full-size
                            // file when it exists on disk and uses the thumbnail otherwise.
                            Uri fullsizeUri = GarteviaBlobProcessor.LocalUrlForBlob(obj.FullSizeHash, null, false);
                            Uri thumbnailUri = GarteviaBlobProcessor.LocalUrlForBlob(obj.ThumbnailHash, null, false);
                            Uri shareUri;
                            if (fullsizeUri != null && File.Exists(fullsizeUri.AbsolutePath))
                            {
                                shareUri = fullsizeUri;
                            }
                            else
                            {
                                shareUri = thumbnailUri;
                            }

                            if (choice == copyText)
                            {
                                GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "CopyPictureToClipboard", null);
                                ctx.CopyPictureToClipboard(shareUri);
                            }
                            else if (choice == shareText)
                            {
                                // Share on a single picture passes that object's URIs; with
                                // several pictures the whole post is shared.
                                if (post.Objects.Count == 1)
                                {
                                    GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "SharePicture", null);
                                    ctx.SharePicture(obj.Id, fullsizeUri, thumbnailUri);
                                }
                                else
                                {
                                    GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "ShareMultiplePictures", null);
                                    ctx.ShareMultiplePictures(post.Objects);
                                }
                            }
                            else if (choice == shareAlbumText)
                            {
                                GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "ShareMultiplePictures", null);
                                ctx.ShareMultiplePictures(post.Objects);
                            }
                            else if (choice == saveText)
                            {
                                GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "SavePicture", null);
                                // Save goes through every picture in the post, resolving each
                                // one's own full-size and thumbnail URIs, not just those of the
                                // last object.
                                foreach (FeedItemParameters picture in post.Objects)
                                {
                                    Uri pictureFullsize = GarteviaBlobProcessor.LocalUrlForBlob(picture.FullSizeHash, null, false);
                                    Uri pictureThumbnail = GarteviaBlobProcessor.LocalUrlForBlob(picture.ThumbnailHash, null, false);
                                    ctx.SavePicture(picture.Id, pictureFullsize, pictureThumbnail);
                                }
                            }
                            else if (choice == editText)
                            {
                                // Editing and sticker-making both stop after the no-access alert
                                // when the user can no longer write to this feed.
                                if (AlertForNoAccess(ctx))
                                {
                                    return;
                                }

                                GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "EditPicture", null);
                                GA.TrackEvent(GA.Category.EditPicture, GA.Action.EditPictureFromFeedMenu, null, null);
                                ctx.EditPicture(obj.Id, fullsizeUri, thumbnailUri);
                            }
                            else if (choice == makeStickerText)
                            {
                                if (AlertForNoAccess(ctx))
                                {
                                    return;
                                }

                                GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "MakeStickerFromPicture", null);
                                GA.TrackEvent(GA.Category.MakeSticker, GA.Action.MakeStickerFromFeedMenu, null, null);
                                ctx.MakeSticker(obj.Id, fullsizeUri, thumbnailUri);
                            }

                            break;
                        }

                    case "text":
                    case "comment":
                        if (choice == copyText || choice == translateText)
                        {
                            // Each text is prefixed with a blank-line separator, and the first two
                            // characters are then dropped. For example, "a" and "b" give
                            // "\n\na\n\nb", which becomes "a\n\nb".
                            StringBuilder builder = new StringBuilder();
                            foreach (FeedItemParameters item in post.Objects)
                            {
                                builder.Append("\n\n").Append(item.Text);
                            }

                            string text = builder.ToString(2, builder.Length - 2);
                            if (choice == copyText)
                            {
                                GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "CopyTextToClipboard", null);
                                ctx.CopyTextToClipboard(text);
                            }
                            else if (choice == translateText)
                            {
                                GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "Translate", null);
                                ctx.TranslateText(text);
                            }
                        }
                        else if (choice == editText)
                        {
                            GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "EditMessage", null);
                            // Editing reuses the compose box: after an overwrite confirmation when
                            // the box already holds text, a delete is sent for every item in the
                            // post and their joined text is put back into the input box.
                            bool overwrite = true;
                            if (!string.IsNullOrEmpty(ctx.GetTextFromInputBox()))
                            {
                                overwrite = await PlatformTasks.ConfirmationDialog(ctx,
                                    Vernacular.Catalog.GetString("Overwrite Message", "Used for telling the user they are going to overwrite their previously entered text"),
                                    Vernacular.Catalog.GetString("Are you sure you want to overwrite your existing text?", "Asking the user if they want to delete their previously entered text"),
                                    "Cancel", "OK", true, null);
                            }

                            if (overwrite)
                            {
                                StringBuilder builder = new StringBuilder();
                                foreach (FeedItemParameters item in post.Objects)
                                {
                                    // Only the item whose id equals the last object's id gets no
                                    // trailing blank line, so "a" and "b" become "a\n\nb".
                                    if (item.Id == post.Objects.Last().Id)
                                    {
                                        builder.Append(item.Text);
                                    }
                                    else
                                    {
                                        builder.Append(item.Text + "\n\n");
                                    }

                                    ExceptionSupport.IgnoreExceptions(Sendable.SendDeleteToFeed(item), true);
                                }

                                ctx.CopyTextToInputBox(builder.ToString());
                            }
                        }

                        break;
                    case "location":
                        if (choice == copyText)
                        {
                            GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "CopyLocationToClipboard", null);
                            ctx.CopyTextToClipboard(obj.PlaceName);
                        }
                        else if (choice == shareText)
                        {
                            GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "ShareLocation", null);
                            ctx.ShareObj(obj.Id);
                        }

                        break;
                    case "animated_gif":
                        if (choice == shareText)
                        {
                            GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "ShareGif", null);
                            ctx.ShareObj(obj.Id);
                        }
                        else if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS)
                        {
                            if (choice == copyText)
                            {
                                GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "CopyAnimatedGifToClipboard", null);
                                ctx.CopyAnimatedGifToClipboard(PlatformUtils.UrlForBlob(obj.GifHash, null, true).AbsoluteUri);
                            }
                        }
                        else if (choice == saveText)
                        {
                            GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "SaveGif", null);
                            ctx.SaveGif(obj.Id);
                        }

                        break;
                    case "sticker":
                        {
                            IStickerObj sticker = post.LastObject;
                            if (choice == shareText)
                            {
                                GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "ShareSticker", null);
                                ctx.ShareObj(sticker.Id);
                            }
                            else if (choice == saveStickerText)
                            {
                                GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "SaveSticker", null);
                                // A store sticker that is not named "Custom Sticker" either shows
                                // an "already in your packs" alert or opens its store preview by
                                // the pack's given id. Any other sticker goes through the
                                // custom-library confirmation.
                                LDStickerPackInfo packInfo = StickerUtils.GetStoreStickerItem(sticker.Uuid);
                                if (packInfo != null && (sticker.CustomName == null || !sticker.CustomName.Equals("Custom Sticker")))
                                {
                                    if (StickerUtils.PackAlreadyDowloaded(packInfo))
                                    {
                                        ExceptionSupport.IgnoreExceptions(PlatformTasks.AlertDialog(ctx, Vernacular.Catalog.GetString("Cannot Save Sticker", "https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1430.jpg"), Vernacular.Catalog.GetString("This sticker already belongs to one of your packs", null), null), true);
                                    }
                                    else
                                    {
                                        ctx.OpenStickerStorePreview(packInfo.ImmutableContainer.StickerPackInfoImmutable.ItemId.GivenId);
                                    }
                                }
                                else
                                {
                                    string confirmIcon = "Shared/Dialog/question.png";
                                    bool confirmed = false;
                                    // Dialog failures are swallowed here, so confirmed stays false
                                    // and nothing is saved.
                                    try
                                    {
                                        confirmed = await PlatformTasks.ConfirmationDialog(ctx,
                                            Vernacular.Catalog.GetString("Confirm Save Sticker", "https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1437.jpg"),
                                            Vernacular.Catalog.GetString("Add this sticker to your library?", "In Omlet you can make custom stickers from taking a picture or by choosing one on your phone. When you send it into a chat others can add it into their sticker collection/library.; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1438.jpg"),
                                            "Cancel", "OK", false, confirmIcon);
                                    }
                                    catch
                                    {
                                    }

                                    if (confirmed)
                                    {
                                        try
                                        {
                                            // A sticker already in the custom library only shows
                                            // an alert. Otherwise it is added, awaited, and the
                                            // custom sticker picker is opened, and any failure
                                            // there is logged and reported in an alert.
                                            bool alreadyOwned = StickerUtils.IsItAlreadyInMyCustomStickers(sticker);
                                            if (alreadyOwned)
                                            {
                                                PlatformTasks.AlertDialog(ctx, Vernacular.Catalog.GetString("Sticker Not Saved", "https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1430.jpg"), Vernacular.Catalog.GetString("You own this sticker already.", null), null);
                                            }
                                            else
                                            {
                                                await StickerUtils.AddCustomSticker(sticker);
                                                ctx.OpenCustomStickerPicker();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.WriteLine("Failed to save sticker {0}", ex);
                                            PlatformTasks.AlertDialog(ctx, Vernacular.Catalog.GetString("Cannot Save Sticker", "https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1430.jpg"), Vernacular.Catalog.GetString("Cannot add this sticker to your library.", null), null);
                                        }
                                    }
                                }
                            }

                            break;
                        }

                    case "custom_pack":
                        if (choice == shareText)
                        {
                            GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "SharePack", null);
                            ctx.ShareObj(obj.Id);
                        }

                        break;
                    case "app":
                    case "rdl":
                        if (choice == copyText)
                        {
                            GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "CopyAppToClipboard", null);
                            if (!string.IsNullOrEmpty(obj.WebCallback))
                            {
                                ctx.CopyTextToClipboard(obj.WebCallback);
                            }
                        }
                        else if (choice == shareText)
                        {
                            GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "ShareApp", null);
                            ctx.ShareObj(obj.Id);
                        }

                        break;
                    case "ilbc":
                    case "audio":
                        if (choice == shareText)
                        {
                            GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "ShareVoice", null);
                            ctx.ShareObj(obj.Id);
                        }

                        break;
                    default:
                        if (choice == shareText)
                        {
                            GA.TrackEvent(GA.Category.UI, GA.Action.FeedObjOptionsSelected, "ShareSomething", null);
                            ctx.ShareObj(obj.Id);
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                // Catches failures from the selection dialog and from every action branch, so this
                // async void method does not throw past the awaits.
                Logger.WriteLine("[Sticker] exception: {0}", ex);
            }
        }

        private void CommentOnObj(long parentId, string text)
        {
            // The parent lookup and the start of the send both happen while holding the storage
            // lock. A parent without a MessageId is logged and skipped, since the comment needs
            // the encoded TypedId of the parent's message as its ReferenceId.
            lock (Shared.Storage)
            {
                DbObj parent = Shared.Storage.GetObjectById<DbObj>(parentId);
                if (!parent.MessageId.HasValue)
                {
                    Logger.WriteLine("message doesnt have a unique id");
                    return;
                }

                Sendable<ICommentObj> comment = Sendable<ICommentObj>.Create();
                comment.Obj.ReferenceId = Shared.Storage.GetObjectById<MMessage>(parent.MessageId.Value).TypedId.Encoded;
                comment.Obj.Text = text;
                ExceptionSupport.IgnoreExceptions(comment.SendToFeedAsync(FeedId), true);
            }
        }

        private void UnlikePost(IContextProvider ctx, FeedPost post)
        {
            // Stops after the no-access alert when the user has no write access.
            if (AlertForNoAccess(ctx))
            {
                return;
            }

            Identity me = Shared.Storage.Locked(sc => sc.App.DefaultIdentity);
            foreach (FeedItemParameters obj in post.Objects)
            {
                // Objects without a MessageId are skipped; these also skip the badge attempt at
                // the end of the loop.
                if (!obj.MessageId.HasValue)
                {
                    Logger.WriteLine("message doesnt have a unique id for unlike");
                    continue;
                }

                MMessage message = Shared.Storage.Locked(sc => sc.GetObjectById<MMessage>(obj.MessageId.Value));
                // A delete request is sent only for objects the default identity has liked. The
                // request Id is the like key built from the message's TypedId and the device
                // account.
                if (obj.CombinedLikes.ContainsKey(me.Id))
                {
                    Feed feed = Shared.Storage.Locked(sc => sc.GetObjectByKey<Feed>(post.FeedIdentifier));
                    GarteviaMessageSender sender = Pipeline.SharedInstance.Client.MessageSender;
                    LDDeleteMessageRequest request = new LDDeleteMessageRequest();
                    request.Feed = feed.DecodedFeed;
                    request.Id = LikeSender.MakeLikeKey(message.TypedId, Shared.Storage.Locked(sc => sc.Messaging.Device.Account));
                    ExceptionSupport.IgnoreExceptions(sender.SendDelete(request), true);
                }

                // Tried once for every object that has a MessageId, whether or not a like was
                // removed.
                BadgeManager.Instance.TrySetBadgeAccomplished(BadgeManager.BadgeType.DebbieDowner);
            }
        }

        private void DeletePostFromFeed(IContextProvider ctx, FeedPost post)
        {
            if (AlertForNoAccess(ctx))
            {
                return;
            }

            string icon = "Shared/Dialog/confirm_delete.png";
            string title = Vernacular.Catalog.GetString("Confirm Deletion", "https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1505.jpg");
            string message = Vernacular.Catalog.GetString("Are you sure you want to delete this from everyone in the group?", "https://translations.example/translation/2014_June_V1/FeedHtmlProvider_1506.jpg");
            // Deletion waits for confirmation; only a non-cancelled true result sends a delete for
            // each item and tries the badge. Each send ignores its own failures, while failures of
            // the continuation itself go to DieOnException.
            ExceptionSupport.DieOnException(PlatformTasks.ConfirmationDialog(ctx, title, message, "Cancel", "OK", false, icon).ContinueWith(deleteTask =>
            {
                if (!deleteTask.IsCanceled && deleteTask.Result)
                {
                    foreach (FeedItemParameters item in post.Objects)
                    {
                        ExceptionSupport.IgnoreExceptions(Sendable.SendDeleteToFeed(item), true);
                    }

                    BadgeManager.Instance.TrySetBadgeAccomplished(BadgeManager.BadgeType.Destroyer);
                }
            }));
        }

        private void FeedChangedInternal(object s, EventCoordinator.FeedChangedEventArgs e)
        {
            // Feeds are matched by Identifier, and _Feed is replaced before dispatching so
            // FeedChanged subscribers see the new feed.
            if (FeedIdentifier == e.Feed.Identifier)
            {
                _Feed = e.Feed;
                if (FeedChanged != null)
                {
                    Dispatcher.Invoke(() =>
                    {
                        // The handler is read again on the dispatcher, because subscribers may
                        // have changed between the check and the dispatched call.
                        FeedChangedHandler handler = FeedChanged;
                        if (handler != null)
                        {
                            handler(this, EventArgs.Empty);
                        }
                    });
                }
            }
        }

        private void ContentsChanged(object sender, EventCoordinator.ObjChangedEventArgs e)
        {
            _ContentRefresher.Execute();
        }

        private async void DoRefresh()
        {
            // While detached the reload is only recorded in _ContentsDirty; the next OnAttach runs
            // it.
            if (IsAttached)
            {
                _ContentsDirty = false;
                await Load();
            }
            else
            {
                _ContentsDirty = true;
            }
        }

        private void TimezoneChanged(object sender, EventArgs e)
        {
            // Refreshes the data and also asks the view to redraw, since formatted timestamps
            // depend on the clock and timezone.
            _ContentRefresher.Execute();
            if (_FeedContext != null)
            {
                new DispatchAdapter().Invoke(() => (_FeedContext.Target as IFeedContextProvider).RefreshList());
            }
        }

        private void TimeChanged(object sender, EventArgs e)
        {
            _ContentRefresher.Execute();
            if (_FeedContext != null)
            {
                new DispatchAdapter().Invoke(() => (_FeedContext.Target as IFeedContextProvider).RefreshList());
            }
        }

        private void OnFeedActivityUpdated(object sender, EventCoordinator.UserActivityEventArgs args)
        {
            // The passed event is ignored; the status text is rebuilt from all current activities
            // of this feed, so one update reflects every active member.
            Dictionary<string, EventCoordinator.UserActivityEventArgs> activities = AppPipelineProvider.Instance.EventCoordinator.FeedActivity.CurrentActivityForFeed(FeedId);
            StringBuilder builder = new StringBuilder();
            foreach (EventCoordinator.UserActivityEventArgs activity in activities.Values)
            {
                if (string.IsNullOrEmpty(activity.State))
                {
                    continue;
                }

                // "/me " actions are shown as the sender's name followed by the text after the
                // prefix. For example, sender S with state "/me waves" gives "S waves".
                if (activity.State.StartsWith("/me ", StringComparison.OrdinalIgnoreCase))
                {
                    builder.AppendLine(string.Format("{0} {1}", activity.SenderName, activity.State.Substring(4)));
                    continue;
                }

                switch (activity.State)
                {
                    case "typing":
                        builder.AppendLine(Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} is typing...", "{0} is the name of the person doing the action. This is shown at the bottom of the feed as a status, indicating that this is an ongoing action. For example: Ben is typing… https://translations.example/translation/2014_June_V1/FeedHtmlProvider_403.jpg"), activity.SenderName));
                        break;
                    case "taking a picture":
                        builder.AppendLine(Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} is taking a picture...", "{0} is the name of the person doing the action. This is shown at the bottom of the feed as a status, indicating that this is an ongoing action. For example: Ben is taking a picture… ; https://translations.example/translation/2014_June_V1.1/FeedHtmlProvider_415.jpg"), activity.SenderName));
                        break;
                    case "recording audio":
                        builder.AppendLine(Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} is recording audio...", "{0} is the name of the person doing the action. This is shown at the bottom of the feed as a status, indicating that this is an ongoing action. For example: Ben is recording audio… ; https://translations.example/translation/2014_June_V1.1/FeedHtmlProvider_418.jpg"), activity.SenderName));
                        break;
                    default:
                        Logger.WriteLine("Ignored status: " + activity.State);
                        break;
                }
            }

            // Drops the final character, left by the last AppendLine, so the status has no
            // trailing line break. An empty builder gives an empty string.
            string update = builder.Length != 0 ? builder.ToString(0, builder.Length - 1) : string.Empty;
            // Raised only on change; the event is marshalled to the dispatcher through the shared
            // _Dispatcher.
            if (_ActiveFeedStatus != update)
            {
                _ActiveFeedStatus = update;
                _Dispatcher.Invoke(() =>
                {
                    OnFeedStatusUpdated handler = FeedStatusUpdated;
                    if (handler != null)
                    {
                        handler(this, update);
                    }
                });
            }
        }

        protected override void OnAttach()
        {
            // The feed is read again from storage on every attach. If it is missing, the method
            // logs and returns before starting the importer, subscription, refresh or fetch.
            Feed feed = Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(FeedId));
            if (feed == null)
            {
                Logger.WriteLine("Feed for FeedContentViewModel is null!");
                return;
            }

            _Feed = feed;
            _CloudHistoryImporter = new CloudHistoryImporter();
            // The attachment token ties the metadata import and the realtime subscription to this
            // attachment.
            CancellationToken ct = AttachmentCancellationToken;
            _HistoryImportTask = _CloudHistoryImporter.EnsureFeedMetadataAsync(ct, feed.Identifier);
            ExceptionSupport.IgnoreExceptions(_HistoryImportTask, false);
            // The realtime subscription runs on the thread pool and is not awaited here.
            Task.Run(async () => await Pipeline.SharedInstance.Client.MessageConsumer.SubscribeForRealtime(feed, ct));

            lock (Shared.Storage)
            {
                // The window is computed only on the first attach, or when HistoryLimit was never
                // set. An initial object opens 50 renderable items before it, or at its own
                // timestamp if there are fewer.
                if (_OldestLimit == long.MaxValue)
                {
                    DbObj initialObj = ObjId == -1 ? null : Shared.Storage.GetObjectById<DbObj>(ObjId);
                    if (initialObj != null)
                    {
                        long? limit = Shared.Storage.App.TimestampOfNthRenderableBefore(FeedId, initialObj.ServerTimestamp, 50);
                        _OldestLimit = limit ?? initialObj.ServerTimestamp;
                    }
                    else
                    {
                        // Without an initial object the window starts from the last read time, and
                        // a missing or negative value counts as "newest". If no limit is found and
                        // the value is still long.MaxValue, 0 is used so the whole stored history
                        // loads.
                        long lastRead = feed.LastReadTime ?? long.MaxValue;
                        if (lastRead < 0)
                        {
                            lastRead = long.MaxValue;
                        }

                        long? limit = Shared.Storage.App.TimestampOfNthRenderableBefore(FeedId, lastRead, 50);
                        _OldestLimit = limit ?? lastRead;
                        if (_OldestLimit == long.MaxValue)
                        {
                            _OldestLimit = 0;
                        }
                    }

                    // Clamps the window so it never starts before feed.OldestFromService / 1000.
                    // For example, OldestFromService 5,000,000 gives a floor of 5,000, and a
                    // computed limit of 4,000 is raised to 5,000.
                    if (_OldestLimit < feed.OldestFromService / 1000)
                    {
                        _OldestLimit = feed.OldestFromService / 1000;
                    }
                }
            }

            // A refresh requested while detached, or the initial true value, runs now.
            if (_ContentsDirty)
            {
                _ContentRefresher.Execute();
            }

            // Also queues the feed for a fetch by the message consumer, independent of the local
            // reload.
            RefreshFeedAsync(feed);
        }

        public void ScrolledToPosition(int topPosition)
        {
            // Repeated reports of the same position are ignored. For example, 12 does nothing, 9
            // triggers LoadOlder, a second 9 is ignored, and after LoadOlder resets the position a
            // later 9 triggers again.
            if (_LastScrollPosition == topPosition)
            {
                return;
            }

            _LastScrollPosition = topPosition;
            if (Loaded && topPosition < 10)
            {
                LoadOlder();
            }
        }

        private async Task Load()
        {
            ConcurrentDictionary<long, Identity> idCache = new ConcurrentDictionary<long, Identity>();
            List<FeedItemParameters> posts = null;
            // Runs on the thread pool while holding the storage lock. It lists every object from
            // the newest back to _OldestLimit and fills idCache first with feed members, then with
            // any sender who is not a member.
            await Task.Run(() =>
            {
                lock (Shared.Storage)
                {
                    posts = Shared.Storage.App.ListObjBefore<FeedItemParameters>(FeedId, long.MaxValue, _OldestLimit).ToList();
                    List<Identity> members = Shared.Storage.App.IdentitiesForFeed(_Feed);
                    foreach (Identity member in members)
                    {
                        idCache.TryAdd(member.Id, member);
                    }

                    foreach (FeedItemParameters item in posts)
                    {
                        long senderId = item.SenderId;
                        Identity sender;
                        if (!idCache.TryGetValue(senderId, out sender))
                        {
                            sender = Shared.Storage.GetObjectById<Identity>(senderId);
                            idCache.TryAdd(senderId, sender);
                        }
                    }
                }
            });

            // A new aggregator on every Load, with the feed's last read time (0 when missing) as
            // the reference for first-unread detection. Replace discards any previously prepended
            // history in favour of the current window.
            _PostAggregator = new PostAggregator(_Feed.Identifier, _Feed.LastReadTime ?? 0, new IdentityCache(idCache));
            _PostAggregator.Aggregate(posts, PostAggregator.AggregationMode.Replace);
            UpdatePosts(_PostAggregator);
            // Only an unset ObjId is filled from the first unread object, so an explicit initial
            // object survives reloads.
            if (ObjId == -1)
            {
                ObjId = _PostAggregator.FirstUnreadObjectId;
            }

            Loaded = true;
            // Resets the scroll memory so the view's next report can trigger LoadOlder again.
            _LastScrollPosition = -1;
            OmletItemUtils.GetItemUpdates(false);
        }

        private bool SyncingNotNeeded
        {
            get
            {
                // True for every state in which fetching more history would be pointless or is
                // already running.
                return _SyncState == HistorySyncState.LoadingMore
                    || _SyncState == HistorySyncState.SyncedFullHistory
                    || _SyncState == HistorySyncState.NoCloudConnected
                    || _SyncState == HistorySyncState.FatalErrorSyncing;
            }
        }

        private async void LoadOlder()
        {
            if (SyncingNotNeeded)
            {
                return;
            }

            // Returns when a previous LoadOlder has not finished.
            if (_LoadRequestCount != _LoadRequestsCompleted)
            {
                return;
            }

            _LoadRequestCount++;
            // At most two attempts. Each first tries the next 50 older renderable items from local
            // storage, and if none are found fetches from the service and tries storage again.
            for (int attempt = 0; attempt < 2; attempt++)
            {
                if (SyncingNotNeeded)
                {
                    return;
                }

                List<FeedItemParameters> older = null;
                long? limit;
                lock (Shared.Storage)
                {
                    long before = _OldestLimit;
                    // The new limit is found relative to the current one. The items added are
                    // those from the new limit up to the previous one, after clamping to
                    // OldestFromService / 1000 as in OnAttach.
                    limit = Shared.Storage.App.TimestampOfNthRenderableBefore(FeedId, before, 50);
                    if (limit.HasValue)
                    {
                        _OldestLimit = limit.Value;
                        Feed feed = Shared.Storage.GetObjectById<Feed>(FeedId);
                        if (_OldestLimit < feed.OldestFromService / 1000)
                        {
                            _OldestLimit = feed.OldestFromService / 1000;
                        }

                        older = Shared.Storage.App.ListObjBefore<FeedItemParameters>(FeedId, before, _OldestLimit).ToList();
                    }
                }

                // A null limit leaves older as null; the HasValue check comes first so it is never
                // read in that case.
                if (limit.HasValue && older.Count != 0)
                {
                    _PostAggregator.Aggregate(older, PostAggregator.AggregationMode.Prepend);
                    UpdatePosts(_PostAggregator);
                    break;
                }

                await FetchMoreContent();
            }

            _LoadRequestsCompleted = _LoadRequestCount;
            _LastScrollPosition = -1;
        }

        private void UpdatePosts(PostAggregator aggregator)
        {
            // Always publishes _PostAggregator's list, which is also the aggregator that was
            // passed in by Load and LoadOlder.
            Posts.Items = _PostAggregator.Posts;
            // LastReadTime is 0 only before the first update, so the feed is marked read once per
            // instance from here. An aggregator with no items sets LastReadTime to -1, which also
            // prevents later marking from this method.
            bool firstLoad = LastReadTime == 0;
            LastReadTime = aggregator.LastReadTime;
            if (firstLoad)
            {
                MarkFeedRead();
            }
        }

        public void SendLike(IContextProvider context, long objId, bool? aggregate = null)
        {
            if (AlertForNoAccess(context))
            {
                return;
            }

            DbObj obj;
            lock (Shared.Storage)
            {
                // The object lookup and the like-history check happen while holding the storage
                // lock. An object without a MessageId is logged and nothing is sent.
                obj = Shared.Storage.GetObjectById<DbObj>(objId);
                if (!obj.MessageId.HasValue)
                {
                    Logger.WriteLine("message doesnt have a unique id");
                    return;
                }

                AppPreferences prefs = AppPreferences.Load();
                // The unlike hint is a toast shown once, and only when an owned identity already
                // likes the object. The preference and the cached flag then keep it from showing
                // again.
                bool instructionsShown = _ShownLikeInstructions ?? prefs.Get<bool>("hasShownUnlikeInstructions", false);
                if (!instructionsShown)
                {
                    bool selfLiked = false;
                    foreach (KeyValuePair<long, long> like in obj.Likes)
                    {
                        Identity liker = Shared.Storage.GetObjectById<Identity>(like.Key);
                        if (liker != null && liker.Owned)
                        {
                            selfLiked = true;
                            break;
                        }
                    }

                    if (selfLiked)
                    {
                        PlatformTasks.Toast(context, Vernacular.Catalog.GetString("Long press something to unlike it.", "https://translations.example/translation/2014_June_V1/FeedHtmlProvider_968.jpg"), false);
                        prefs.Edit().Set<bool>("hasShownUnlikeInstructions", true).Save();
                        _ShownLikeInstructions = true;
                    }
                }
            }

            // A null aggregate counts as false. The like is scheduled on the shared message
            // sender, and scheduling failures are ignored.
            ExceptionSupport.IgnoreExceptions(Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new LikeSender(Feed, obj, aggregate.HasValue && aggregate.Value, 1), false), true);
        }

        private void SetSyncState(HistorySyncState state)
        {
            // Updated before raising, so handlers that read state see the new value.
            _SyncState = state;
            OnFeedSyncStateUpdated handler = FeedSyncStateChanged;
            if (handler != null)
            {
                handler(this, state);
            }
        }

        private async Task FetchMoreContent()
        {
            try
            {
                Feed feed = Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(_Feed.Id));
                // Returns without changing state once the feed reports full history or a fatal
                // error was recorded.
                if (feed.FullHistorySynced || _SyncState == HistorySyncState.FatalErrorSyncing)
                {
                    return;
                }

                SetSyncState(HistorySyncState.LoadingMore);
                HistorySyncState newState = HistorySyncState.None;
                GarteviaMessageConsumer consumer = Pipeline.SharedInstance.Client.MessageConsumer;
                // When FetchOlderFeedMessages returns false, the cloud history importer is used.
                // The state stays None unless the importer reports no more history or throws.
                if (!await consumer.FetchOlderFeedMessages(feed, null))
                {
                    string identifier = _Feed.Identifier;
                    CancellationToken ct = AttachmentCancellationToken;
                    try
                    {
                        await _HistoryImportTask;
                        // Awaits the previous import and then stores the new one in
                        // _HistoryImportTask, so the next call waits for it too.
                        await (_HistoryImportTask = _CloudHistoryImporter.LoadMoreFeedContent(ct, identifier));
                        bool hasMore = _CloudHistoryImporter.HasMoreHistory(identifier);
                        if (!hasMore)
                        {
                            newState = HistorySyncState.SyncedFullHistory;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLine("Exception loading feed history {0}", e);
                        newState = HistorySyncState.FatalErrorSyncing;
                    }
                }

                // Detaching during the awaits resets the state to None silently, so a later attach
                // can fetch again.
                if (!IsAttached)
                {
                    _SyncState = HistorySyncState.None;
                    return;
                }

                // Reloads the now larger local store and then publishes the new state; None lets
                // the next scroll near the top continue.
                _ContentRefresher.Execute();
                SetSyncState(newState);
            }
            catch (CloudNotConnectedException)
            {
                SetSyncState(HistorySyncState.NoCloudConnected);
            }
            catch (MissingException)
            {
                SetSyncState(HistorySyncState.FatalErrorSyncing);
            }
            catch (PermanentException)
            {
                SetSyncState(HistorySyncState.FatalErrorSyncing);
            }
            catch (Exception e)
            {
                Logger.WriteLine("Unexpected cloud fetch error {0}", e);
                SetSyncState(HistorySyncState.TemporaryErrorSyncing);
            }
        }

        private void RefreshFeedAsync(Feed feed)
        {
            if (feed == null)
            {
                return;
            }

            // Only queues the feed with the message consumer; a null feed is ignored.
            Pipeline.SharedInstance.Client.MessageConsumer.EnqueueFeedForFetch(feed);
        }

        protected override void OnDetach()
        {
            // Leaving the view marks the feed read up to the newest timestamp the aggregator has
            // seen.
            MarkFeedRead();
        }

        protected override void OnDestroy()
        {
            // Disposes the refresher first so no queued refresh runs during teardown, then removes
            // every subscription made in the constructor.
            _ContentRefresher.Dispose();
            AppPipelineProvider.Instance.EventCoordinator.RemoveObjWatcherForFeed(FeedId, ContentsChanged);
            AppPipelineProvider.Instance.EventCoordinator.FeedActivity.RemoveWatcherForFeedActivity(FeedId, OnFeedActivityUpdated);
            AppPipelineProvider.Instance.EventCoordinator.FeedChanged -= FeedChangedInternal;
            AppPipelineProvider.Instance.EventCoordinator.FeedMemberChanged -= OnFeedMemberChanged;
            AppPipelineProvider.Instance.EventCoordinator.FeedChanged -= OnFeedChangedAcceptance;
            AppPipelineProvider.Instance.EventCoordinator.TimezoneChanged -= TimezoneChanged;
            AppPipelineProvider.Instance.EventCoordinator.TimeChanged -= TimeChanged;
            AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -= IdentitiesChanged;
        }

        private void MarkFeedRead()
        {
            // Uses LastReadTime as set by UpdatePosts: 0 before the first update, otherwise the
            // newest server timestamp that was aggregated.
            ExceptionSupport.IgnoreExceptions(FeedUtils.MarkFeedRead(FeedId, LastReadTime, false), true);
        }

        private long LastReadTime { get; set; }

        public string PendingText
        {
            get
            {
                // The text is stored by FeedId in a static cache shared by all instances, so a
                // draft outlives this view model. The getter goes through Remove on that cache.
                return _PendingTextForFeed.Remove(FeedId);
            }

            set
            {
                _PendingTextForFeed.Put(FeedId, value);
            }
        }

        public bool HasOwnedIdentity
        {
            get
            {
                if (_Feed == null)
                {
                    return false;
                }

                // Access means write access to the current feed; no feed means no access.
                return _Feed.HasWriteAccess;
            }
        }

        public string FeedIdentity
        {
            get
            {
                if (_FeedIdentity != null)
                {
                    return _FeedIdentity;
                }

                // Returns null while the user has no write access, without caching, so access
                // regained later is picked up.
                if (!HasOwnedIdentity)
                {
                    return null;
                }

                _FeedIdentity = AppSupport.Shared.MyAccountPrincipal;
                return _FeedIdentity;
            }
        }

        public bool AlertForNoAccess(IContextProvider context)
        {
            // Shows the "chat not available" alert and returns true; every action method that
            // calls this stops when it returns true.
            if (!HasOwnedIdentity)
            {
                ExceptionSupport.DieOnException(PlatformTasks.AlertDialog(context,
                    Vernacular.Catalog.GetString("Chat not available", "Error message title. ; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_268.jpg"),
                    Vernacular.Catalog.GetString("Sorry, you are no longer in this chat and can't send messages. Ask one of the members of the chat room to re-add you", "https://translations.example/translation/2014_June_V1/FeedHtmlProvider_268_2.jpg"),
                    "Shared/Dialog/chat_not_available.png"));
                return true;
            }

            return false;
        }

        public string LocalizedSetChatPicture
        {
            get
            {
                // Display strings for the chat settings UI, translated on every read.
                return Vernacular.Catalog.GetString("Set chat picture", null);
            }
        }

        public string LocalizedSetChatName
        {
            get
            {
                return Vernacular.Catalog.GetString("Set chat name", null);
            }
        }

        public string LocalizedCannotSetChatName
        {
            get
            {
                return Vernacular.Catalog.GetString("Can't set chat name", null);
            }
        }

        public string LocalizedCannotSetChatNameMsg
        {
            get
            {
                return Vernacular.Catalog.GetString("The chat name cannot be empty!", null);
            }
        }

        /// <summary>
        /// Class defining a post (aggregate of messages from one source)
        /// </summary>
        public class FeedPost
        {
            /// <summary>
            /// Resolves the sender and likers of this post; the aggregator's constructor passes the
            /// cache shared with Load.
            /// </summary>
            private readonly IdentityCache IdentityCache;
            public readonly Identity Sender;
            public readonly List<FeedItemParameters> Objects;
            public readonly string FeedIdentifier;
            private Dictionary<long, long> _AllLikes;

            public FeedPost(List<FeedItemParameters> objects, string feedIdentifier)
            {
                // Creates its own IdentityCache; ShowItemOptions uses this constructor for
                // single-object deletes. Sender comes from the first object and is null when the
                // list is empty.
                this.Objects = objects;
                this.IdentityCache = new IdentityCache();
                this.Sender = ((objects.Count == 0) ? null : this.IdentityCache.GetIdentity(objects[0].SenderId));
                this.FeedIdentifier = feedIdentifier;
            }

            public FeedPost(IdentityCache idCache, List<FeedItemParameters> objects, string feedIdentifier)
            {
                this.Objects = objects;
                this.IdentityCache = idCache;
                this.Sender = ((objects.Count == 0) ? null : this.IdentityCache.GetIdentity(objects[0].SenderId));
                this.FeedIdentifier = feedIdentifier;
            }

            public FeedItemParameters LastObject
            {
                get
                {
                    // Throws on an empty post. Id, Timestamp, DisplayDate and SenderId are all
                    // read from the last object, while Type is read from the first.
                    return Objects[((Objects.Count) - 1)];
                }

            }

            public string Type
            {
                get
                {
                    return Objects[0].Type;
                }

            }

            public long Id
            {
                get
                {
                    return LastObject.Id;
                }

            }

            public long Timestamp
            {
                get
                {
                    return LastObject.ServerTimestamp;
                }

            }

            public string DisplayDate
            {
                get
                {
                    return LastObject.DisplayDate;
                }

            }

            public long SenderId
            {
                get
                {
                    return LastObject.SenderId;
                }

            }

            public string SenderName
            {
                get
                {
                    // Throws when Sender is null, which happens for a post built with no objects.
                    return Sender.Name;
                }

            }

            public byte[] SenderThumbnailHash
            {
                get
                {
                    return Sender.ThumbnailHash;
                }

            }

            /// <summary>
            /// A single-object post returns that object's Likes directly. Several objects merge
            /// their CombinedLikes by liker and sum the counts, e.g. {7:1} and {7:2, 9:1} give
            /// {7:3, 9:1}.
            /// </summary>
            private Dictionary<long, long> Likes
            {
                get
                {
                    if ((Objects.Count == 1))
                    {
                        return LastObject.Likes;
                    }

                    // The merged map is built once and cached, so objects added to the list later
                    // are not reflected in it.
                    if ((this._AllLikes == null))
                    {
                        this._AllLikes = new Dictionary<long, long>();
                        foreach (FeedItemParameters fid in Objects)
                        {
                            Dictionary<long, long> likes = fid.CombinedLikes;
                            foreach (KeyValuePair<long, long> kvp in likes)
                            {
                                if (_AllLikes.ContainsKey(kvp.Key))
                                {
                                    _AllLikes[kvp.Key] = (_AllLikes[kvp.Key] + kvp.Value);
                                }
                                else
                                {
                                    _AllLikes[kvp.Key] = kvp.Value;
                                }

                            }

                        }

                    }

                    return _AllLikes;
                }

            }

            public int LikeCount
            {
                get
                {
                    // Sums each object's CombinedLikeCount cast to int, independently of the Likes
                    // map.
                    return Objects.Sum((FeedItemParameters t) => (int)t.CombinedLikeCount);
                }

            }

            public int SelfLikeCount
            {
                get
                {
                    // Returns the count of the first owned identity found among the likers. Likers
                    // that cannot be resolved are logged and skipped.
                    Dictionary<long, long> likes = Likes;
                    if ((likes.Count == 0))
                    {
                        return 0;
                    }

                    foreach (KeyValuePair<long, long> kvp in likes)
                    {
                        Identity id = this.IdentityCache.GetIdentity(kvp.Key);
                        if ((id != null))
                        {
                            if (id.Owned)
                            {
                                return ((int)(kvp.Value));
                            }

                        }
                        else
                        {
                            Logger.WriteLine((("Stranger liking my stuff!" + kvp.Key)));
                        }

                    }

                    return 0;
                }

            }

            public string LikeText
            {
                get
                {
                    // One line per resolved liker, in dictionary enumeration order, worded
                    // differently for the user versus others and for one like versus several. For
                    // example, {self:1, other:3} gives "You like this" then "<name> likes this
                    // x3".
                    Dictionary<long, long> likes = Likes;
                    if ((likes.Count == 0))
                    {
                        return string.Empty;
                    }

                    StringBuilder builder = new StringBuilder();
                    foreach (KeyValuePair<long, long> kvp in likes)
                    {
                        Identity id = this.IdentityCache.GetIdentity(kvp.Key);
                        if ((id != null))
                        {
                            if ((kvp.Value == 1))
                            {
                                if (id.Owned)
                                {
                                    builder.AppendLine(Vernacular.Catalog.GetString("You like this", "As in, \'You like this picture\' ; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_2226_2.jpg"));
                                }
                                else
                                {
                                    builder.AppendLine(Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} likes this", "{0} is a name of a person. For example, \"Will likes this\" where this refers to the content being liked; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_2226.jpg"), id.Name));
                                }

                            }
                            else if (id.Owned)
                            {
                                builder.AppendLine(Vernacular.Catalog.Format(Vernacular.Catalog.GetString("You like this x{0}", "As in, \'Will likes this x4, {0} is the number of likes\' ; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_2231.jpg"), kvp.Value));
                            }
                            else
                            {
                                builder.AppendLine(Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} likes this x{1}", "{0} is a name of a person; {1} is the number of times they liked it. For example, \"Will likes this x15\" where this refers to the content being liked. The \"x\" before the {1} indicates a multiple. ; https://translations.example/translation/2014_June_V1/FeedHtmlProvider_2231.jpg"), id.Name, kvp.Value));
                            }

                        }
                        else
                        {
                            Logger.WriteLine((("Stranger liking my stuff!" + kvp.Key)));
                        }

                    }

                    // Removes the newline left by the last AppendLine.
                    return builder.ToString().TrimEnd(new char[] { '\n' });
                }

            }

            public string LikeTextSingleLine
            {
                get
                {
                    // Comma-separated names in one line, with "You" for owned identities. Counts
                    // above 1 are wrapped in bold, coloured HTML font tags, and the final TrimEnd
                    // removes the trailing ", ".
                    Dictionary<long, long> likes = Likes;
                    if ((likes.Count == 0))
                    {
                        return string.Empty;
                    }

                    StringBuilder builder = new StringBuilder();
                    foreach (KeyValuePair<long, long> kvp in likes)
                    {
                        Identity id = this.IdentityCache.GetIdentity(kvp.Key);
                        if ((id != null))
                        {
                            if (id.Owned)
                            {
                                builder.Append(Vernacular.Catalog.GetString("You", null));
                            }
                            else
                            {
                                builder.Append(id.Name);
                            }

                            if ((kvp.Value > 1))
                            {
                                builder.Append((" (<b><font color=\"#ffa3a3\">" + (kvp.Value + "<font></b>)")));
                            }

                            builder.Append(", ");
                        }
                        else
                        {
                            Logger.WriteLine((("Stranger liking my stuff!" + kvp.Key)));
                        }

                    }

                    return builder.ToString().TrimEnd(new char[] { ',', ' ' });
                }

            }

            public bool SelfLiked
            {
                get
                {
                    // True as soon as any liker in Likes resolves to an owned identity; likers
                    // that cannot be resolved are logged and skipped.
                    foreach (KeyValuePair<long, long> kvp in Likes)
                    {
                        Identity id = this.IdentityCache.GetIdentity(kvp.Key);
                        if ((id == null))
                        {
                            Logger.WriteLine((("Nasty dis-like from " + kvp.Key)));
                            continue;
                        }

                        if (id.Owned)
                        {
                            return true;
                        }

                    }

                    return false;
                }

            }

            /// <summary>
            /// Whether the post has been deleted at some point.
            /// </summary>
            public bool Deleted
            {
                get
                {
                    // Read from the last object only.
                    return LastObject.Deleted;
                }

            }

            /// <summary>
            /// Returns alignment parameter according to what object types follow.
            /// </summary>
            public FeedItemAlignment Alignment
            {
                get
                {
                    // Membership, invitation and broadcast-settings items are centred, and so is a
                    // text post whose last text starts with "/me ". Otherwise own posts go right
                    // and others left, with the Transparent variant when the last object is a
                    // sticker or an emote.
                    if ((this.Type == "!member" || this.Type == "member_added") || this.Type == "member_removed")
                    {
                        return FeedItemAlignment.CenterTransparent;
                    }

                    if (this.Type == "!invitation")
                    {
                        return FeedItemAlignment.CenterTransparent;
                    }

                    if (this.Type == "!broadcastsettings")
                    {
                        return FeedItemAlignment.CenterTransparent;
                    }

                    FeedItemParameters lastObject = LastObject;
                    if (((this.Type == "text") 
                                && ((lastObject.Text != null) && lastObject.Text.StartsWith("/me ", StringComparison.OrdinalIgnoreCase))))
                    {
                        return FeedItemAlignment.Center;
                    }

                    bool emote = false;
                    emote |= (lastObject.Type == "sticker");
                    emote |= lastObject.Emote;
                    if (((this.Sender != null) && this.Sender.Owned))
                    {
                        return ((emote == false) ? FeedItemAlignment.Right : FeedItemAlignment.RightTransparent);
                    }

                    return ((emote == false) ? FeedItemAlignment.Left : FeedItemAlignment.LeftTransparent);
                }

            }

        }

        /// <summary>
        /// Container class for all parameters associated with one DbObj
        /// of be displayed by the FeedContentViewModel.
        /// </summary>
        public class FeedItemParameters : DbObj
        {
            /// <summary>
            /// Cached identities; Aggregate sets _Sender in advance from the shared identity cache.
            /// </summary>
            private Identity _Sender;
            private Identity _Remover;
            /// <summary>
            /// Flags meaning the HTML tags have already been stripped from DisplayText and
            /// DisplayCaption, so stripping happens once per object.
            /// </summary>
            private bool _AppDisplayText;
            private bool _AppDisplayCaption;

            public FeedItemParameters()
            {
            }

            /// <summary>
            /// Convenience property to fetch and hold a reference to the sender Identity object.
            /// </summary>
            public Identity Sender
            {
                get
                {
                    // Loaded lazily while holding the storage lock. A null result is not
                    // remembered, so the next read looks it up again.
                    if ((this._Sender == null))
                    {
                        this._Sender = Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(this.SenderId));
                    }

                    return this._Sender;
                }

                set
                {
                    this._Sender = value;
                }

            }

            /// <summary>
            /// Convenience property to fetch and hold a reference to the remover Identity object.
            /// </summary>
            public Identity Remover
            {
                get
                {
                    // Same lazy lookup as Sender, but keyed by RemoverId.
                    if ((this._Remover == null))
                    {
                        this._Remover = Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(this.RemoverId));
                    }

                    return this._Remover;
                }

            }

            public string DisplayDate
            {
                get
                {
                    // Unsent items show "..." instead of a formatted server time.
                    return IsSent ? CommonUtils.FormatTimestamp(ServerTimestamp) : "...";
                }
            }

            public bool IsSent
            {
                get
                {
                    // An item counts as sent when OutgoingId is zero or negative.
                    return OutgoingId <= 0;
                }
            }

            public bool HasPendingUpload
            {
                get
                {
                    // Only pictures and animated GIFs sent by an owned identity can be pending.
                    // They are pending while the blob processor reports progress for either the
                    // thumbnail or the full-size hash.
                    if ((Type != "picture") 
                                && (Type != "animated_gif"))
                    {
                        return false;
                    }

                    if (!Sender.Owned)
                    {
                        return false;
                    }
                     

                    GarteviaBlobProcessor processor = Pipeline.SharedInstance.Client.BlobProcessor;

                    IProgress<BlobProgress> progress = null;
                    progress = processor.GetProgressForHash(ThumbnailHash);
                    if (progress != null)
                    {
                        return true;
                    }

                    progress = processor.GetProgressForHash(FullSizeHash);
                    if (progress != null)
                    {
                        return true;
                    }

                    return false;
                }

            }

            public float ImageDisplayWidth
            {
                get
                {
                    // Landscape images take half the screen width; other images take 40% of the
                    // screen height and scale the width to match. For example, on a 1000x2000
                    // screen a 300x600 image shows at 400x800 and a 600x300 image at 500x250.
                    if ((this.FullSizeWidth > this.FullSizeHeight))
                    {
                        return (Core.PlatformUtils.ScreenRect.Width * 0.5f);
                    }

                    float width = ((float)((Core.PlatformUtils.ScreenRect.Height 
                                * (0.4 * this.FullSizeWidth)) / this.FullSizeHeight));
                    return width;
                }

            }

            public float ImageDisplayHeight
            {
                get
                {
                    if ((this.FullSizeWidth > this.FullSizeHeight))
                    {
                        // The height counterpart of ImageDisplayWidth: the height of a landscape
                        // image follows from half the screen width, and other images use 40% of
                        // the screen height.
                        float height = ((float)((Core.PlatformUtils.ScreenRect.Width 
                                    * (0.5 * this.FullSizeHeight) / this.FullSizeWidth)));
                        return height;
                    }

                    return Core.PlatformUtils.ScreenRect.Height * 0.4f;
                }

            }

            public int StickerDisplayWidth
            {
                get
                {
                    // Width limit is the screen width converted by ConvertDipToPix minus 90. A
                    // missing dimension falls back to that limit, and otherwise the width follows
                    // StickerDisplayHeight times the aspect ratio, capped at the limit.
                    int maxWidth = Core.PlatformUtils.ConvertDipToPix(((int)(Core.PlatformUtils.ScreenRect.Width)));
                    if (((this.FullSizeHeight == 0) 
                                || (this.FullSizeWidth == 0)))
                    {
                        return (maxWidth - 90);
                    }

                    float width = (StickerDisplayHeight * this.FullSizeWidth) / this.FullSizeHeight;
                    if ((width > maxWidth - 90))
                    {
                        return maxWidth - 90;
                    }

                    return ((int)((width)));
                }

            }

            public int StickerDisplayHeight
            {
                get
                {
                    // Stickers are 100 high by default. When the width at that height would exceed
                    // the limit, the height shrinks to keep the aspect ratio, e.g. limit 300 and
                    // 400x100 gives 100*300/400 = 75.
                    if ((this.FullSizeHeight == 0) || 
                        (this.FullSizeWidth == 0))
                    {
                        return 100;
                    }

                    int maxWidth = Core.PlatformUtils.ConvertDipToPix(((int)(Core.PlatformUtils.ScreenRect.Width))) - 90;
                    if (((this.FullSizeWidth * 100f) / this.FullSizeHeight) > maxWidth)
                    {
                        return (this.FullSizeHeight * maxWidth) / this.FullSizeWidth;
                    }

                    return 100;
                }

            }

            public int GifDisplayWidth
            {
                get
                {
                    // Native width unless it is 0 or wider than 70% of the screen, in which case
                    // 70% of the screen width, rounded, is used.
                    if (((this.Width == 0) 
                                || (this.Width > ((int)(0.7 * Core.PlatformUtils.ScreenRect.Width)))))
                    {
                        return ((int)(Math.Round(0.7 * Core.PlatformUtils.ScreenRect.Width)));
                    }

                    return this.Width;
                }

            }

            public int GifDisplayHeight
            {
                get
                {
                    // Keeps the native aspect ratio at the chosen width; a missing height gives a
                    // square.
                    if (this.Height == 0)
                    {
                        return this.GifDisplayWidth;
                    }

                    return (this.Height * this.GifDisplayWidth) / this.Width;
                }

            }

            public string GifUrl
            {
                get
                {
                    // Resolves the GIF blob through PlatformUtils.UrlForBlob and returns its
                    // absolute URI.
                    return PlatformUtils.UrlForBlob(this.GifHash, null, true).AbsoluteUri;
                }

            }

            public int AppThumbnailDisplayWidth
            {
                get
                {
                    // Uses the thumbnail size, falls back to the full-size dimensions, and returns
                    // 0 when neither is positive. Without display text the width is 70% of the
                    // screen; with text it is capped at 100 dip converted to pixels.
                    int appHeight = this.ThumbnailHeight;
                    int appWidth = this.ThumbnailWidth;

                    if (((appHeight <= 0) 
                                || (appWidth <= 0)))
                    {
                        appWidth = this.FullSizeWidth;
                        appHeight = this.FullSizeHeight;
                    }

                    if (((appHeight <= 0) 
                                || (appWidth <= 0)))
                    {
                        return 0;
                    }

                    if (string.IsNullOrEmpty(this.AppDisplayText))
                    {
                        return ((int)((Core.PlatformUtils.ScreenRect.Width * 0.7)));
                    }

                    int limit = Core.PlatformUtils.ConvertDipToPix(100);
                    return Math.Min(limit, appWidth);
                }

            }

            public int AppThumbnailDisplayHeight
            {
                get
                {
                    // Same fallback as the width; the height keeps the source aspect ratio at
                    // AppThumbnailDisplayWidth.
                    int appHeight = this.ThumbnailHeight;
                    int appWidth = this.ThumbnailWidth;

                    if (((appHeight <= 0) 
                                || (appWidth <= 0)))
                    {
                        appWidth = this.FullSizeWidth;
                        appHeight = this.FullSizeHeight;
                    }

                    if (((appHeight <= 0) 
                                || (appWidth <= 0)))
                    {
                        return 0;
                    }

                    return (this.AppThumbnailDisplayWidth * appHeight) / appWidth;
                }

            }

            // Removes tags from the string
            public string AppDisplayText
            {
                get
                {
                    if ((this._AppDisplayText == false))
                    {
                        // The first read overwrites DisplayText with tags removed by the
                        // non-greedy pattern, and null becomes empty. For example, "<b>Hi</b>
                        // there" becomes "Hi there". ShowItemOptions compares this stripped value
                        // against a literal string.
                        this.DisplayText = ((this.DisplayText != null) ? Regex.Replace(this.DisplayText, "<.*?>", string.Empty) : string.Empty);
                        this._AppDisplayText = true;
                    }

                    return this.DisplayText;
                }
            }

            public string AppDisplayCaption
            {
                get
                {
                    if ((this._AppDisplayCaption == false))
                    {
                        // Same one-time stripping as AppDisplayText, applied to DisplayCaption.
                        this.DisplayCaption = ((this.DisplayCaption != null) ? Regex.Replace(this.DisplayCaption, "<.*?>", string.Empty) : string.Empty);
                        this._AppDisplayCaption = true;
                    }

                    return this.DisplayCaption;
                }
            }
        }

        /// <summary>
        /// Static, so drafts are shared across every FeedContentViewModel instance, keyed by
        /// FeedId; created with argument 10.
        /// </summary>
        private static readonly SimpleLruCache<long, string> _PendingTextForFeed = new SimpleLruCache<long, string>(10);

        /// <summary>
        /// The aggregator performs aggregation of feed items to be displayed by the FeedContentViewModel.
        /// At the end of an aggregation operation, a list of FeedPost objects that needs to be added will be returned.
        /// </summary>
        private class PostAggregator
        {
            private readonly List<FeedPost> _Recycled = new List<FeedPost>();
            /// <summary>
            /// Held for the grouping and merging part of Aggregate, so two aggregations cannot
            /// interleave their groups.
            /// </summary>
            private readonly object _SyncLock = new object();
            private readonly IdentityCache _IdentityCache;
            private readonly string _FeedIdentifier;
            /// <summary>
            /// Reference read time: the first aggregated item newer than this becomes
            /// FirstUnreadObjectId.
            /// </summary>
            private readonly long _PreviousLastReadTime;
            /// <summary>
            /// The published sequence of posts. _Run collects the posts built by one Aggregate
            /// call, and _ActiveStreak is the group currently being extended.
            /// </summary>
            private LinkedList<FeedPost> _Posts = new LinkedList<FeedPost>();
            private LinkedList<FeedPost> _Run;
            private List<FeedItemParameters> _ActiveStreak;

            /// <summary>
            /// Creates a new instance of an aggregator
            /// </summary>
            public PostAggregator(string feedIdentifier, long currentReadTime, IdentityCache cachedIdentities)
            {
                _IdentityCache = cachedIdentities;
                _FeedIdentifier = feedIdentifier;
                _PreviousLastReadTime = currentReadTime;
                // -1 marks "nothing seen yet" for both values; each is updated as items are
                // aggregated.
                LastReadTime = -1;
                FirstUnreadObjectId = -1;

                foreach (FeedPost post in _Recycled)
                {
                    post.Objects.Clear();
                }
            }

            public enum AggregationMode { Prepend, Replace, Append

            }

            public long FirstUnreadObjectId { get; private set; }

            public long LastReadTime { get; private set; }

            public bool AckRequested { get; private set; }

            public List<FeedPost> Posts
            {
                get
                {
                    // Returns a new list on each read, so later aggregation does not change a list
                    // already handed to the view.
                    return _Posts.ToList();
                }

            }

            public void Aggregate(IEnumerable<FeedItemParameters> objects, AggregationMode mode)
            {
                foreach (FeedItemParameters ip in objects)
                {
                    // Senders are assigned from the shared cache before the lock is taken, so
                    // FeedPost and FeedItemParameters.Sender do not hit storage again.
                    ip.Sender = _IdentityCache.GetIdentity(ip.SenderId);
                }

                lock (_SyncLock)
                {
                    AckRequested = false;
                    _Run = new LinkedList<FeedPost>();

                    foreach (FeedItemParameters item in objects)
                    {
                        // Only the first item newer than the reference time is recorded, over the
                        // whole life of this aggregator, so items prepended later do not replace
                        // it.
                        if (((FirstUnreadObjectId == -1) 
                                    && (_PreviousLastReadTime < item.ServerTimestamp)))
                        {
                            FirstUnreadObjectId = item.Id;
                        }
                         

                        // Tracks the newest server timestamp seen. Ack is collected only from
                        // items that raised that maximum.
                        if ((item.ServerTimestamp > LastReadTime))
                        {
                            LastReadTime = item.ServerTimestamp;
                            AckRequested |= item.Ack ?? false;
                        }
                         
                        if ((_ActiveStreak == null))
                        {
                            BeginStreak(item);
                            continue;
                        }

                        FeedItemParameters lastPost = _ActiveStreak.Last();

                        // Only text and picture items merge into one bubble; any other type always
                        // starts its own post.
                        bool mergablePostType = item.Type == "text" || item.Type == "picture";
                        if (!mergablePostType)
                        {
                            BeginStreak(item);
                            continue;
                        }

                        if (lastPost.Type != item.Type)
                        {
                            BeginStreak(item);
                            continue;
                        }

                        if (lastPost.SenderId != item.SenderId)
                        {
                            BeginStreak(item);
                            continue;
                        }

                        // A text that has likes always closes its bubble, so likes stay attached
                        // to a single message.
                        if (lastPost.Type == "text" && lastPost.CombinedLikeCount > 0)
                        {
                            BeginStreak(item);
                            continue;
                        }

                        // A deleted item followed by a live one splits the bubble, while a live
                        // item followed by a deleted one can still merge.
                        if (lastPost.Deleted && !item.Deleted)
                        {
                            BeginStreak(item);
                            continue;
                        }

                        // A "/me " text never merges with its neighbours, in either position.
                        if (lastPost.Type == "text"
                                    && lastPost.Text != null
                                    && lastPost.Text.StartsWith("/me ", StringComparison.OrdinalIgnoreCase))
                        {
                            BeginStreak(item);
                            continue;
                        }

                        if (item.Type == "text"
                                    && item.Text != null
                                    && item.Text.StartsWith("/me ", StringComparison.OrdinalIgnoreCase))
                        {
                            BeginStreak(item);
                            continue;
                        }

                        // Timestamps are in milliseconds, so 120000 is two minutes; a post from the
                        // same sender more than two minutes after the previous one starts a new
                        // bubble.
                        long elapsedMilliseconds = item.ServerTimestamp - lastPost.ServerTimestamp;
                        // Worked case: same-sender texts at 0, 60000 and 200000 ms merge the first
                        // two, and the third starts a new bubble after a 140000 ms gap.
                        if ((elapsedMilliseconds > 120000))
                        {
                            BeginStreak(item);
                            continue;
                        }

                        _ActiveStreak.Add(item);
                    }

                    // Flushes the last open group into _Run.
                    EndStreak();

                    // Replace swaps in the new run; Append and Prepend join it at the end or
                    // start, and any other mode value counts as Prepend, which LoadOlder uses for
                    // older history.
                    switch (mode)
                    {
                        case AggregationMode.Replace:
                            _Posts = _Run;
                            break;
                        case AggregationMode.Append:
                            _Posts.AppendRange(_Run);
                            break;
                        default:
                            _Posts.PrependRange(_Run);
                            break;
                    }

                    _Run = null;
                }
            }

            private void BeginStreak(FeedItemParameters firstPost = null)
            {
                // Closes the current group before opening another, so every group ends up in _Run.
                if ((_ActiveStreak != null))
                {
                    this.EndStreak();
                }

                // Recycle the buffer upon restart
                if ((_Recycled.Count > 0))
                {
                    // Reuses the object list of a recycled post when one is available, instead of
                    // allocating a new list.
                    FeedPost first = _Recycled[0];
                    _Recycled.RemoveAt(0);
                    _ActiveStreak = first.Objects;
                }
                else
                {
                    _ActiveStreak = new List<FeedItemParameters>();
                }

                if ((firstPost != null))
                {
                    _ActiveStreak.Add(firstPost);
                }

            }

            private void EndStreak()
            {
                // Empty groups are dropped. The group's list becomes the new post's Objects
                // without copying.
                if (((_ActiveStreak != null) 
                            && (_ActiveStreak.Count != 0)))
                {
                    _Run.AddLast(new FeedPost(_IdentityCache, _ActiveStreak, this._FeedIdentifier));
                }
                 

                _ActiveStreak = null;
            }

        }

        /// <summary>
        /// Arranges a list of photos into approximately even rows, avoid odd cuts.
        /// </summary>
        public class PhotoAggregationHelper
        {
            /// <summary>
            /// One results object is reused on every call, so a later call overwrites rectangles a
            /// caller may still hold.
            /// </summary>
            private readonly AggregationResults _AggregationResults = new AggregationResults();

            public PhotoAggregationHelper()
            {
            }

            // Generates a preformatted layout structure. Uses some basic knowledge about geometry in order
            // to make numbers more orderly. This preformatted layout is then handed over to the view renderer.
            // Results are cached and the same PhotoAggregationHelper instance will return the same results
            //   many times in a row.
            public AggregationResults ComputeLayoutParameters(List<FeedContentViewModel.FeedItemParameters> pictures)
            {
                // Rectangles are rebuilt from scratch on each call, one per picture in input
                // order.
                List<RectangleF> results = this._AggregationResults.LayoutParameters;
                results.Clear();

                // Two columns in 70% of the screen width with a 2-unit gutter; for example, width
                // 1000 gives 700 and a column width of 348.
                double width = 0.7 * Core.PlatformUtils.ScreenRect.Width; // more or less
                int pictureWidth = ((int)(Math.Floor((width / 2.0) - 2)));
                int count = pictures.Count;
                float[] pictureHeights = new float[count];
                {
                    int i;
                    for (i = 0; (i < count); i++)
                    {
                        // Height of each picture scaled to the column width; for example, 600x400
                        // becomes 400*348/600 = 232.
                        float sourceHeight = pictures[i].FullSizeHeight;
                        float height = (sourceHeight * pictureWidth) / pictures[i].FullSizeWidth;
                        pictureHeights[i] = height;
                    }
                }

                float[] rowHeights = new float[2];
                float pictureAreaHeight = 0;
                float pictureAreaWidth = 0;
                List<int>[] rowItems = new List<int>[2];
                {
                    int j;
                    for (j = 0; (j < 2); j++)
                    {
                        rowItems[j] = new List<int>();
                    }

                }

                float dominantPictureHeight = 0;
                for (int i = 0; (i < count); i++)
                {
                    float height = pictureHeights[i];
                    int accum = 0;
                    float target = float.MaxValue;
                    // Each picture goes to the currently shorter column, with ties going to column
                    // 0.
                    for (int j = 0; (j < 2); j++)
                    {
                        if ((rowHeights[j] < target))
                        {
                            accum = j;
                            target = rowHeights[j];
                        }

                    }

                    RectangleF rf = new RectangleF();
                    results.Add(rf);
                    bool unusable = false;
                    // The first picture becomes a full-width banner only when it is at least as
                    // wide as tall at double size and there are three or more pictures. Otherwise
                    // it falls through to the normal column placement.
                    if ((i == 0))
                    {
                        // The banner spans both columns plus the gutter (2*348+2 = 698), and its
                        // height is doubled then scaled by 698/696. Both columns then advance past
                        // it plus one gutter.
                        float displayWidth = ((pictureWidth * 2) + 2);
                        float ratioWidth = (displayWidth / (pictureWidth * 2));
                        float displayHeight = (height * 2);
                        displayHeight *= ratioWidth;
                        float aspect = displayWidth / displayHeight;
                        if (((aspect < 1.0) 
                                    || ((count == 2) 
                                    || (count == 1))))
                        {
                            unusable = true;
                        }
                        else
                        {
                            dominantPictureHeight = displayHeight;
                            rf.Size = new SizeF(displayWidth, displayHeight);
                            float centerY = (rowHeights[accum] + (displayHeight / 2));
                            rf.X = 0;
                            rf.Y = (centerY - (displayHeight / 2));
                            results[i] = rf;
                            rowHeights[0] += (height * 2);
                            rowHeights[1] += (height * 2);
                            if ((rowHeights[accum] > pictureAreaHeight))
                            {
                                pictureAreaHeight = rowHeights[accum];
                            }

                            float right = ((accum * (pictureWidth + 2)) + pictureWidth);
                            if ((right > pictureAreaWidth))
                            {
                                pictureAreaWidth = right;
                            }

                            // Gutters
                            rowHeights[0] += 2;
                            rowHeights[1] += 2;
                        }

                    }

                    // Normal placement: the picture is put at the bottom of the chosen column, 2
                    // units of gutter are added, and its index is recorded so the balancing pass
                    // can rescale it.
                    if (((i > 0) 
                                || unusable))
                    {
                        rf.Size = new SizeF(pictureWidth, height);
                        rf.X = (accum * (pictureWidth + 2));
                        rf.Y = rowHeights[accum];
                        results[i] = rf;
                        rowHeights[accum] += height;
                        if ((rowHeights[accum] > pictureAreaHeight))
                        {
                            pictureAreaHeight = rowHeights[accum];
                        }

                        float right_1 = ((accum * (pictureWidth + 2)) + pictureWidth);
                        if ((right_1 > pictureAreaWidth))
                        {
                            pictureAreaWidth = right_1;
                        }

                        rowHeights[accum] += 2;
                        rowItems[accum].Add(i);
                    }

                }

                // For more than one picture, each column is rescaled so it ends at a common target
                // height: the larger of the average column height and the banner height, minus the
                // banner and gutter when there is one.
                if ((count > 1))
                {
                    float avg = 0;
                    {
                        int i;
                        for (i = 0; (i < 2); i++)
                        {
                            avg += rowHeights[i];
                        }

                    }

                    {
                        int j;
                        for (j = 0; (j < rowItems.Length); j++)
                        {
                            // pictureAreaHeight is overwritten with the untrimmed target on every
                            // pass, so the reported content height follows the balanced layout
                            // rather than the greedy one.
                            float targetHeight = (pictureAreaHeight = Math.Max((avg / 2), dominantPictureHeight));
                            if (((j == 0) || (j == 1)))
                            {
                                if ((dominantPictureHeight > 0))
                                {
                                    targetHeight -= (dominantPictureHeight + 2);
                                }

                            }

                            float target = targetHeight;
                            // When there is a banner but both columns are empty, the banner itself
                            // is stretched to the target height.
                            if (((dominantPictureHeight > 0) 
                                        && ((dominantPictureHeight < target) 
                                        && ((rowItems[0].Count == 0) 
                                        && (rowItems[1].Count == 0)))))
                            {
                                RectangleF dominant = results[0];
                                dominant.Size = new SizeF(dominant.Width, target);
                                results[0] = dominant;
                            }

                            List<int> row = rowItems[j];
                            float rh = 0;
                            {
                                int i;
                                for (i = 0; (i < row.Count); i++)
                                {
                                    int photoIndex = row[i];
                                    rh = (rh + pictureHeights[photoIndex]);
                                }

                            }

                            // Scale is the target minus the gutters between pictures, divided by
                            // the column's summed unscaled heights. For example, heights 232 and
                            // 300 with target 600 give (600-2)/532, about 1.124.
                            float scale = (target - ((row.Count - 1) * 2)) / rh;
                            float targetY;
                            // With a banner, both columns start just below it; otherwise they
                            // start at the top.
                            if ((dominantPictureHeight > 0) && ((j == 0) || (j == 1)))
                            {
                                targetY = dominantPictureHeight + 2;
                            }
                            else
                            {
                                targetY = 0;
                            }

                            foreach (int index in row)
                            {
                                RectangleF current = results[index];
                                // Each picture starts where the scaled heights above it end, plus
                                // 2 units of gutter for each picture before it in the column.
                                current.Y = targetY + (row.IndexOf(index) * 2);
                                current.Size = new SizeF(current.Width, current.Height * scale);
                                results[index] = current;
                                targetY += current.Height;
                            }

                            // When every picture ended up in column 0, each is widened to the
                            // first rectangle's width so the empty second column leaves no gap.
                            if (((rowItems[0].Count >= 1) 
                                        && (rowItems[1].Count == 0)))
                            {
                                foreach (int index in rowItems[0])
                                {
                                    RectangleF updated = results[index];
                                    updated.Size = new SizeF(results[0].Width, updated.Height);
                                    results[index] = updated;
                                }

                            }
                             
                        }

                    }
                }

                // Content size is the rounded extent of the layout, in the same units as the
                // rectangles.
                _AggregationResults.ContentWidth = ((int)(Math.Round(pictureAreaWidth)));
                _AggregationResults.ContentHeight = ((int)(Math.Round(pictureAreaHeight)));
                return _AggregationResults;
            }

            /// <summary>
            /// Layout output: ContentWidth and ContentHeight give the overall extent, and
            /// LayoutParameters holds one rectangle per input picture in input order.
            /// </summary>
            public class AggregationResults
            {
                public int ContentWidth;
                public int ContentHeight;
                public readonly List<RectangleF> LayoutParameters = new List<RectangleF>();

                public AggregationResults()
                {
                }

            }

        }

    }

}
