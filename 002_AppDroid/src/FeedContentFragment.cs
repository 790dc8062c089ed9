/*
 * Shows one feed's posts in a ListView, and carries out the post actions the view model requests
 * through the options-provider interface. The list has a header holding the feed picture, title,
 * cloud-connect prompt and loading bar, and a status footer. The adapter is built by TrySetAdapter
 * only once the view model (set through the ViewModel setter) and the list view (built in
 * OnCreateView) both exist. View-model events are subscribed in OnResume and dropped in OnPause,
 * so feed, sync and status changes reach the views only while resumed. On each posts update,
 * OnFeedUpdated chooses a scroll position from saved state, the initial position, the at-bottom
 * flag or the previous item count, and the scroll handler keeps that state current.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Media;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Runtime;
using Android.Provider;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Content.Res;
using Android.Text.Method;
using Android.Text.Style;

using Core;
using Core.Model;
using Core.Html;

using Xamarin.Media;

using App.Droid.FeedContentViews;


using ZXing.Mobile;

namespace App.Droid
{
    public partial class FeedContentFragment : ViewModelFragment, FeedContentViewModel.IFeedPostOptionsProvider, IContextProvider
    {
        /// <summary>
        /// Callback the fragment forwards to for opening the custom sticker picker, since it has no
        /// picker of its own; it is reached through the Delegate property.
        /// </summary>
        public interface IFeedContentHandler
        {
            void OpenCustomStickerPicker();
        }
		/// <summary>
		/// Optional; OpenCustomStickerPicker does nothing while this is null.
		/// </summary>
		public IFeedContentHandler Delegate { get;set; }

        private ListView _FeedListView;
		private TextView _StatusView;

        private RelativeLayout _Header;
        private ImageView _FeedPictureView;
        private TextView _FeedTitleView;
        private TextView _ConnectCloudView;
        /// <summary>
        /// Saved state from OnCreate, kept until the first posts update so the scroll position can
        /// be restored; OnFeedUpdated sets it to null after one use.
        /// </summary>
        private Bundle _RestoreInstanceState;
        private ProgressBar _LoadingMoreProgress;
        /// <summary>
        /// Bundle keys written by OnSaveInstanceState and read back in OnFeedUpdated: the first
        /// visible list position and that row's top offset in pixels.
        /// </summary>
        private const string ExtraFeedPosition = "feedPosition";
        private const string ExtraFeedOffset = "feedOffset";

        /// <summary>
        /// Request codes passed to StartActivityForResult; OnActivityResult acts on
        /// RequestSetFeedPicture and RequestMakeSticker, and the other codes fall through to the
        /// base class.
        /// </summary>
        private const int RequestStickerStore = 311;
        private const int RequestMakeSticker = 312;
        private const int RequestEdit = 313;
        public const int RequestSetFeedPicture = 19;
        /// <summary>
        /// True when the last list row's bottom edge is within the list height; it is recomputed by
        /// SetAtBottom and, when true, updates scroll to the footer.
        /// </summary>
        private bool _AtBottom = false;
        /// <summary>
        /// Set by the first OnFeedUpdated; until then OnFeedScroll records nothing and
        /// OnFeedStatusUpdated does not scroll.
        /// </summary>
        private bool _DidFirstLoad = false;
        /// <summary>
        /// Owns the views and adapter registered with RegisterDispose, and gets the fragment's
        /// start, stop and destroy-view calls so it can manage its bitmaps.
        /// </summary>
        private OmletBitmapTracker _Tracker;
        private FeedContentViewModel _ViewModel;
        /// <summary>
        /// Used to post work to run later (Hop) instead of running it inside the current callback.
        /// </summary>
        private readonly Core.DispatchAdapter _Dispatcher = new DispatchAdapter();
        /// <summary>
        /// Set when the sticker maker returns OK, because the result arrives before OnResume;
        /// OnResume clears it and opens the picker.
        /// </summary>
        private bool _OpenStickersOnceResumed;

        /// <summary>
        /// Item count and scroll state from the previous update; -1 in _ItemCount means no update
        /// has been recorded yet, which turns off the preserve-scroll branch of OnFeedUpdated.
        /// </summary>
        private int _ItemCount = -1;
        private int _FirstVisible = -1;
        private int _FirstVisibleTop = 0;
        /// <summary>
        /// Timestamp of the newest post at the previous update, compared with the current one to
        /// tell whether posts were added at the end or only earlier history was loaded.
        /// </summary>
        private long _LastPostTimestamp = -1;
        private Identity _Me;
        /// <summary>
        /// Thumbnail hash of the picture load now in flight or finished; LoadFeedPicture compares
        /// it with the feed's hash to skip reloading the same picture.
        /// </summary>
        private byte[] _ActiveThumbnailHash;
        private CancellationTokenSource _ThumbnailLoadCancellationSource;

        public FeedContentViewModel ViewModel
        {
            get
            {
                return _ViewModel;
            }
            set
            {
                // Setting the model may be what completes the conditions for building the adapter,
                // so TrySetAdapter is retried here as well as in OnStart.
                _ViewModel = value;
                TrySetAdapter();
            }
        }

        /// <summary>
        /// Timestamp of the last item in Posts.Items; any exception, including an empty list where
        /// the index is -1, gives -1.
        /// </summary>
        private long _CurrentLastPostTimestamp
        {
            get
            {
                try
                {
                    var items = this.ViewModel.Posts.Items;
                    return items[items.Count - 1].Timestamp;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }
        /// <summary>
        /// Sender id of the last post, with the same -1 result on an empty list or any exception,
        /// used to detect that the newest post is the user's own.
        /// </summary>
        private long _LastObjSenderId
        {
            get
            {
                try
                {
                    var items = this.ViewModel.Posts.Items;
                    return items[items.Count - 1].SenderId;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _RestoreInstanceState = savedInstanceState;
        }

        private FeedItemAdapter _FeedItemAdapter { get; set; }

        /// <summary>
        /// Header edits for the official nearby feed are allowed only when the permission check
        /// passes; both taps check these two properties.
        /// </summary>
        bool IsOfficialNearbyFeed { get { return ActionUtility.IsOfficialNearbyFeed(_ViewModel.Feed.Identifier); } }
        bool HasPermissionOfficialNearby { get { return ActionUtility.HasPermissionOfficialNearby(); } }

        public override void OnStart()
        {
            base.OnStart();
            // The adapter needs both the list view and the view model; whichever of OnStart or the
            // ViewModel setter runs when both exist creates it, and later calls do nothing.
            TrySetAdapter();
            _Tracker.OnStart();

            lock (Core.App.Shared.Storage)
            {
                // Read under the storage lock; OnFeedUpdated compares this identity's id with the
                // last post's sender.
                _Me = Core.App.Shared.Storage.App.DefaultIdentity;
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            _Tracker.OnStop();
        }

        /// <summary>
        /// Creates the adapter at most once per view: OnDestroyView sets it back to null so the
        /// next view gets a new one. The adapter is registered with the tracker for disposal along
        /// with the views.
        /// </summary>
        private void TrySetAdapter()
        {
            if (_FeedItemAdapter == null && _FeedListView != null && _ViewModel != null)
            {
                _FeedItemAdapter = new FeedItemAdapter(this, _Tracker);
                _FeedItemAdapter.IsPlaygroundFeed = FeedUtils.IsPlaygroundFeed(_ViewModel.Feed.Identifier);
                _FeedListView.Adapter = _FeedItemAdapter;
                _Tracker.RegisterDispose(_FeedItemAdapter);
            }
        }


        /// <summary>
        /// Builds the whole view in code: the list, the inflated header with picture, title, cloud
        /// prompt and progress bar, and a grey italic footer used for status text. Every view is
        /// registered with the tracker, and the handlers attached here are detached in
        /// OnDestroyView.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _Tracker = new OmletBitmapTracker();

            // Start with a cancelled source so the first picture load goes ahead.
            _ThumbnailLoadCancellationSource = new CancellationTokenSource();
            _ThumbnailLoadCancellationSource.Cancel();

            _FeedListView = new ListView(Activity);
            _FeedListView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            // Normal transcript mode, together with top-down stacking, lets the list follow new
            // items only when it is already at the bottom.
            _FeedListView.TranscriptMode = TranscriptMode.Normal;
            _FeedListView.StackFromBottom = false;

            _FeedListView.Divider = null;
            _FeedListView.DividerHeight = 0;
            _FeedListView.FastScrollEnabled = true;
            _Tracker.RegisterDispose(_FeedListView);

            _Header = (RelativeLayout)inflater.Inflate(Resource.Layout.feed_header, null);
            _Tracker.RegisterDispose(_Header);
            _FeedTitleView = _Header.FindViewById<TextView>(Resource.Id.feed_name);
            _Tracker.RegisterDispose(_FeedTitleView);
            _FeedPictureView = _Header.FindViewById<ImageView>(Resource.Id.feed_image);
            _Tracker.RegisterDispose(_FeedPictureView);
            _ConnectCloudView = _Header.FindViewById<TextView>(Resource.Id.feed_cloud_connect);
            _Tracker.RegisterDispose(_ConnectCloudView);
            _LoadingMoreProgress = _Header.FindViewById<ProgressBar>(Resource.Id.feed_header_progressbar);
            _Tracker.RegisterDispose(_LoadingMoreProgress);

            // Adding the header makes it list position 0, so post i sits at list position i + 1
            // and the footer at adapter Count + 1; the index math in this class depends on that
            // offset.
            _FeedListView.AddHeaderView(_Header);

            _StatusView = new TextView(Activity);
            _StatusView.LayoutParameters = new AbsListView.LayoutParams(AbsListView.LayoutParams.MatchParent, AbsListView.LayoutParams.WrapContent);
            _StatusView.Gravity = GravityFlags.Center;
            _StatusView.SetTypeface(null, TypefaceStyle.Italic);
            _StatusView.SetTextColor(Android.Graphics.Color.ParseColor("#6c6c6c"));
            _StatusView.SetBackgroundColor(Android.Graphics.Color.ParseColor("#e8e8e8"));
            _Tracker.RegisterDispose(_StatusView);

            _FeedListView.AddFooterView(_StatusView);

            _FeedListView.ScrollStateChanged += OnScrollStateChanged;
            _FeedListView.Scroll += OnFeedScroll;
            _FeedListView.ItemLongClick += OnFeedPostLongClick;
            _FeedListView.ItemClick += OnFeedPostClick;
            _FeedPictureView.Click += SetFeedPicture;
            _FeedTitleView.Click += PromptFeedName;
            _ConnectCloudView.Click += ConnectCloudStorage;

            return _FeedListView;
        }

        /// <summary>
        /// Detaches every handler attached in OnCreateView and drops the adapter before the tracker
        /// disposes the registered views.
        /// </summary>
        public override void OnDestroyView()
        {
            _FeedListView.ScrollStateChanged -= OnScrollStateChanged;
            _FeedListView.Scroll -= OnFeedScroll;
            _FeedListView.ItemLongClick -= OnFeedPostLongClick;
            _FeedListView.ItemClick -= OnFeedPostClick;
            _FeedListView.Adapter = null;
            _FeedItemAdapter = null;
            _FeedPictureView.Click -= SetFeedPicture;
            _FeedTitleView.Click -= PromptFeedName;
            _ConnectCloudView.Click -= ConnectCloudStorage;

            _Tracker.OnDestroyView();
            base.OnDestroyView();
        }

        /// <summary>
        /// Settings are reloaded first so the header shows the current name and picture before any
        /// posts update. The handlers subscribed here match those removed in OnPause.
        /// </summary>
        public override void OnResume()
        {
            ReloadFeedSettings();
            _ViewModel.FeedChanged += OnFeedChanged;
            ViewModel.Posts.OnUpdate += OnFeedUpdated;
            ViewModel.FeedSyncStateChanged += OnSyncStateChanged;

            // If the model finished loading before this subscription, no OnUpdate event will come
            // for that load, so the first update is run directly.
            if (!_DidFirstLoad && _ViewModel.Loaded)
            {
                OnFeedUpdated(null, null);
            }
            ViewModel.FeedStatusUpdated += OnFeedStatusUpdated;
            // Run once with null arguments so the footer shows the current status right away.
            OnFeedStatusUpdated(null, null);

            SetAtBottom();
            base.OnResume();

            // Opens the sticker picker only after base.OnResume, for a sticker made while the
            // fragment was paused.
            if (_OpenStickersOnceResumed)
            {
                _OpenStickersOnceResumed = false;
                OpenCustomStickerPicker();
            }
            NotificationState.DismissNotifications(_ViewModel.Feed.Id);
        }

        public override void OnPause()
        {
            base.OnPause();
            _ViewModel.FeedChanged -= OnFeedChanged;
            ViewModel.Posts.OnUpdate -= OnFeedUpdated;
            ViewModel.FeedStatusUpdated -= OnFeedStatusUpdated;
            ViewModel.FeedSyncStateChanged -= OnSyncStateChanged;
        }

        void OnFeedChanged(object sender, EventArgs e)
        {
            ReloadFeedSettings();
        }

        /// <summary>
        /// Maps the history-sync state to a header mode: loading more shows the progress bar, no
        /// cloud connected swaps the picture and title for the connect prompt, and the finished,
        /// failed and idle states show the normal header.
        /// </summary>
        void OnSyncStateChanged(object sender, FeedContentViewModel.HistorySyncState state)
        {
            switch (state)
            {
                case FeedContentViewModel.HistorySyncState.LoadingMore:
                    ShowContentLoading();
                    break;
                case FeedContentViewModel.HistorySyncState.NoCloudConnected:
                    ShowConnectCloud();
                    break;
                case FeedContentViewModel.HistorySyncState.SyncedFullHistory:
                case FeedContentViewModel.HistorySyncState.FatalErrorSyncing:
                case FeedContentViewModel.HistorySyncState.None:
                    ShowFeedHeader();
                    break;
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Saves the first visible position and its row's top offset (0 if no child is laid
            // out), so OnFeedUpdated can restore the exact pixel position and not just the row.
            outState.PutInt(ExtraFeedPosition, _FeedListView.FirstVisiblePosition);
            var first = _FeedListView.GetChildAt(0);
            outState.PutInt(ExtraFeedOffset, (first == null ? 0 : first.Top));
        }

        public void ConnectCloudStorage(object sender, EventArgs e)
        {
            Activity.StartActivity(typeof(CloudStorageActivity));
            Activity.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
        }

        public void SetFeedPicture(object sender, EventArgs e)
        {
            // Like PromptFeedName, this stops early for the official nearby feed without
            // permission and when the view model's access alert is shown.
            if (IsOfficialNearbyFeed && !HasPermissionOfficialNearby) return;
            if (_ViewModel.AlertForNoAccess(this)) return;
            Droid.PhotoSelectionUtil.GetPicture(this, FeedContentFragment.RequestSetFeedPicture, false, _ViewModel.LocalizedSetChatPicture, true);
        }

        public void PromptFeedName(object sender, EventArgs e)
        {
            if (_ViewModel.AlertForNoAccess(this))
                return;
            if (IsOfficialNearbyFeed && !HasPermissionOfficialNearby) return;

            // Runs after the text-entry dialog closes. A cancelled or faulted entry changes
            // nothing, a blank or whitespace-only name shows an alert, and any other name is
            // saved. The keyboard is hidden in every case.
            ExceptionSupport.DieOnException(PlatformTasks.StringEntry(this, _ViewModel.LocalizedSetChatName, _ViewModel.Feed.Name, true, TextInputType.Normal).ContinueWith(t =>
            {
                if (!t.IsCanceled && !t.IsFaulted)
                {
                    string feedName = t.Result;

                    if (feedName.Trim() == string.Empty)
                    {
                        ExceptionSupport.DieOnException(PlatformTasks.AlertDialog(this, _ViewModel.LocalizedCannotSetChatName, _ViewModel.LocalizedCannotSetChatNameMsg, null));
                    }
                    else
                    {
                        ActionUtility.SetFeedNameNoBackgrounding(_ViewModel.Feed.Id, feedName).IgnoreExceptions();
                    }
                }
                PlatformTasks.HideKeyboard(this);
            }));
        }

        /// <summary>
        /// Refreshes the header picture, the title view and the activity title from the feed, and
        /// does nothing while the view model has no feed.
        /// </summary>
        public void ReloadFeedSettings()
        {
            if (_ViewModel.Feed == null)
                return;

            LoadFeedPicture();

            _FeedTitleView.Text = _ViewModel.Feed.Name;
            Activity.Title = _ViewModel.Feed.Name;
        }

        private void LoadFeedPicture()
        {
            // Skips work only when the hash is unchanged and the current load has not been
            // cancelled; the source created already cancelled in OnCreateView makes sure the first
            // call loads.
            if (CommonUtils.ByteArraysEqual(_ViewModel.Feed.ThumbnailHash, _ActiveThumbnailHash) && !_ThumbnailLoadCancellationSource.Token.IsCancellationRequested)
                return;

            // Cancels the token given to the previous load before replacing the source, so only
            // the newest load is still uncancelled.
            _ThumbnailLoadCancellationSource.Cancel();
            _ThumbnailLoadCancellationSource = new CancellationTokenSource();
            _ActiveThumbnailHash = _ViewModel.Feed.ThumbnailHash;
            // The success callback puts the bitmap on the header image and returns true; the
            // second callback clears the image.
            _Tracker.GetFeedIconBitmapFromHash(_ViewModel.Feed.Identifier, _ViewModel.Feed.ThumbnailHash, 0, BlobFilter.Circle, _ThumbnailLoadCancellationSource.Token, (Bitmap b, bool initial) => {
                _FeedPictureView.SetImageBitmap(b);
                return true;
            }, () => {
                _FeedPictureView.SetImageBitmap(null);
            });
        }

        /// <summary>
        /// Chooses at most one scroll action per update, in order: restore saved state, first-load
        /// initial position, stay at bottom, keep place after older posts are added, then jump when
        /// the user's own new post arrives. After that it records the count and last timestamp for
        /// the next update.
        /// </summary>
        private void OnFeedUpdated(object s, EventArgs e)
        {
            ReloadFeedSettings();
            _Header.Visibility = ViewStates.Visible;

            if (_RestoreInstanceState != null)
            {
                int pos = _RestoreInstanceState.GetInt(ExtraFeedPosition);
                int off = _RestoreInstanceState.GetInt(ExtraFeedOffset);
                // Restoring is posted through the dispatcher so it runs after the list has taken
                // the new items, and it is skipped if the fragment is no longer resumed by then.
                _Dispatcher.Hop(new Action(() => {
                    if (IsResumed)
                        _FeedListView.SetSelectionFromTop(pos, off);
                }));

                _RestoreInstanceState = null;
                _DidFirstLoad = true;
            }
            else if (!_DidFirstLoad)
            {
                _DidFirstLoad = true;
                _FeedListView.ClearFocus();
                _FeedListView.Post(() => {
                    if (IsResumed) {
                        // InitialPosition counts posts, so 1 is added to skip the header. Example:
                        // InitialPosition 5 selects list position 6. In a playground feed,
                        // position 0 selects the header itself.
                        if(FeedUtils.IsPlaygroundFeed(_ViewModel.Feed.Identifier) && ViewModel.InitialPosition == 0) {
                            _FeedListView.SetSelection(0);
                        } else {
                            _FeedListView.SetSelection(ViewModel.InitialPosition + 1);
                        }
                    }
                });
            }
            else if (_AtBottom)
            {
                // Adapter Count + 1 is the footer's list position (header 0, posts 1..Count),
                // which keeps the view pinned to the bottom.
                _FeedListView.SetSelection(_FeedItemAdapter.Count + 1);
            }
            else if (_ItemCount != -1
                && _LastPostTimestamp == _CurrentLastPostTimestamp)
            {
                // Try to preserve scroll position
                int newItemCount = _FeedItemAdapter.Count;
                // The last post is the same as before, so any new items were inserted above.
                // Shifting by the number added keeps the same row in view. Example: 20 items with
                // first visible 5 become 30, so position 15 is selected with the old pixel offset.
                _FeedListView.SetSelectionFromTop(newItemCount - _ItemCount + _FirstVisible, _FirstVisibleTop);
            } else if (_LastPostTimestamp < _CurrentLastPostTimestamp && _Me.Id == _LastObjSenderId) {
                // A newer last post sent by the current identity moves the list to position Count
                // - 1.
                _FeedListView.SetSelection(_FeedItemAdapter.Count - 1);
            }

            _LastPostTimestamp = _CurrentLastPostTimestamp;
            _ItemCount = _FeedItemAdapter.Count;
            SetAtBottom();
        }

        /// <summary>
        /// Position 0 is the header and positions above Items.Count are the footer, so both are
        /// ignored; subtracting 1 turns a list position into a post index.
        /// </summary>
        private void OnFeedPostLongClick(object sender, Android.Widget.AdapterView.ItemLongClickEventArgs e)
        {
            if (e.Position == 0 || e.Position > _FeedItemAdapter.Items.Count)
                return;

            var post = _FeedItemAdapter.GetPost (e.Position - 1);
            long lastTouchedObjId = -1;
            // For picture and canvas posts, the ImageFlowView's last-touched image tag gives the
            // id of the image pressed; in every other case -1 is passed.
            if(post.Type == "picture" || post.Type == "canvas") {
                var g = e.View.FindViewById<ViewGroup>(Resource.Id.feed_item_body);
                var feedView = g.GetChildAt(0) as ImageFlowView;
                if(feedView != null) {
                    var lastTouchedImageView = feedView.LastTouchedImageView;
                    if(lastTouchedImageView != null) {
                        lastTouchedObjId = ((ImageFlowView.ImageParameters)lastTouchedImageView.Tag).ObjId;
                    }
                }
            }
            ViewModel.ShowItemOptions(this, post, lastTouchedObjId);
        }
        /// <summary>
        /// A tap is passed on to the post body's first child when it implements IClickable; rows
        /// without a body view, such as the header or footer, are ignored.
        /// </summary>
        private void OnFeedPostClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            PlatformTasks.HideKeyboard(this);
            var g = e.View.FindViewById<ViewGroup>(Resource.Id.feed_item_body);
            if (g == null)
                return;
            var feedView = g.GetChildAt(0) as IClickable;
            if (feedView != null)
                feedView.OnClick(e.View);
        }

        /// <summary>
        /// Link handling in rows is on only while the list is idle; when scrolling stops, the
        /// visible rows are rebound so rows bound during the scroll get it too.
        /// </summary>
        private void OnScrollStateChanged(object sender, Android.Widget.AbsListView.ScrollStateChangedEventArgs e)
        {
            var prev = _FeedItemAdapter.AutoLink;
            _FeedItemAdapter.AutoLink = e.ScrollState == ScrollState.Idle;
            if (!prev && _FeedItemAdapter.AutoLink)
                ListViewExtensions.RefreshVisibleRows(_FeedListView);
        }

        /// <summary>
        /// Records the first visible position and offset for OnFeedUpdated, tells the view model
        /// the position, and updates the at-bottom flag, all only after the first load.
        /// </summary>
        private void OnFeedScroll(object sender, AbsListView.ScrollEventArgs e)
        {
            if (!_DidFirstLoad)
                return;
            _FirstVisible = _FeedListView.FirstVisiblePosition;
            var first = _FeedListView.GetChildAt(0);
            _FirstVisibleTop = (first == null ? 0 : first.Top);

            ViewModel.ScrolledToPosition(_FeedListView.FirstVisiblePosition);
            SetAtBottom();

            // Moves the header picture down at half the scroll distance. Example: first row top
            // -100 gives 50; if the picture's layout height is 120 it moves to y 50, and at top
            // -300 (150) the picture and title are hidden.
            int translationY = -_FirstVisibleTop/2;
            if (translationY < _FeedPictureView.LayoutParameters.Height) {
                if (_FeedPictureView.Visibility != ViewStates.Visible) {
                    _FeedPictureView.Visibility = ViewStates.Visible;
                    _FeedTitleView.Visibility = ViewStates.Visible;
                }
                // SetY needs Honeycomb or later; older versions get the same offset through a
                // zero-length TranslateAnimation.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb) {
                    _FeedPictureView.SetY(translationY);
                } else {
                    Animation a = new TranslateAnimation(0,0,translationY,translationY);
                    _FeedPictureView.StartAnimation(a);
                }
            } else {
                if (_FeedPictureView.Visibility != ViewStates.Invisible) {
                    
                    _FeedPictureView.Visibility = ViewStates.Invisible;
                    _FeedTitleView.Visibility = ViewStates.Invisible;
                }
            }
        }

		private void OnFeedStatusUpdated(object sender, string statii)
		{
			SetAtBottom ();

			// Re-lays out the footer only when the text actually changes, so repeated identical
			// statuses cost nothing.
			if (_StatusView.Text != statii) {
				_StatusView.Text = statii;
				_StatusView.RequestLayout();
			}
			if (_DidFirstLoad && _AtBottom) {
                // Count + 2 is one past the footer's position Count + 1, used to keep the list at
                // its end when the footer text may have grown.
                _FeedListView.SetSelection(_FeedItemAdapter.Count + 2);
			}
		}

        private void SetAtBottom() 
        {
            // Last visible minus first visible is the child index of the last attached row; when
            // its bottom fits inside the list height the end is fully in view. With no children,
            // GetChildAt gives null and the flag is false.
            View bottom = _FeedListView.GetChildAt(_FeedListView.LastVisiblePosition - _FeedListView.FirstVisiblePosition);
            if (bottom != null && bottom.Bottom <= _FeedListView.Height)
            {
                _AtBottom = true;
            }
            else
            {
                _AtBottom = false;
            }
        }

        /// <summary>
        /// Adds a MediaStore image row pointing at the local file path and puts the returned
        /// content URI on the clipboard as a URI clip.
        /// </summary>
        public void CopyPictureToClipboard(Uri shareUri) {
            Android.Content.ClipboardManager clipboard = (Android.Content.ClipboardManager)Activity.GetSystemService(Context.ClipboardService);
            var values = new ContentValues(2);
            values.Put(MediaStore.MediaColumns.MimeType, "image/jpeg");
            values.Put(MediaStore.MediaColumns.Data, shareUri.AbsolutePath);
            ContentResolver cr = Activity.ContentResolver;
            var url = cr.Insert(MediaStore.Images.Media.ExternalContentUri, values);
            ClipData cd = ClipData.NewUri(Activity.ContentResolver, "Image", url);
            clipboard.PrimaryClip = cd;
        }
        public void CopyTextToClipboard(string copyText) {

            // Before Honeycomb only the text clipboard exists; later versions set a plain-text
            // ClipData with an empty label.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Honeycomb)
            {
                Android.Text.ClipboardManager clipboard = (Android.Text.ClipboardManager)Activity.GetSystemService(Context.ClipboardService);
                clipboard.Text = copyText;
            }
            else
            {
                Android.Content.ClipboardManager clipboard = (Android.Content.ClipboardManager)Activity.GetSystemService(Context.ClipboardService);
                ClipData clipData = ClipData.NewPlainText("", copyText);
                clipboard.PrimaryClip = clipData;
            }

        }
        public string GetTextFromInputBox() {
            return ((FeedActivity)this.Activity).FeedFragment.TextEntry.Text;
        }
        /// <summary>
        /// Fills the chat input of the hosting FeedActivity's feed fragment, so this only works
        /// inside that activity. The cursor moves to the end of the text, and null text leaves the
        /// selection alone.
        /// </summary>
        public void CopyTextToInputBox(string copyText) {
            var textEntry = ((FeedActivity)this.Activity).FeedFragment.TextEntry;
            textEntry.Text = copyText;
            PlatformTasks.ShowKeyboard(this, textEntry);
            if (copyText != null)
                textEntry.SetSelection(copyText.Length);
        }
        public void CopyAnimatedGifToClipboard(string url) {
        }

        public void ShareAnimatedGif(string url, long objId) {
            // The given path is wrapped as a file URI for the share stream; the object id extra
            // lets a receiving component of this app find the post.
            var uri = Android.Net.Uri.Parse(string.Format("file://{0}", url));
            var shareIntent = new Intent(Intent.ActionSend);
            shareIntent.SetType("image/gif");
            shareIntent.PutExtra(Intent.ExtraStream, uri);
            shareIntent.PutExtra(Intent.ExtraSubject, Vernacular.Catalog.GetString("Picture from Omlet", null));
            shareIntent.PutExtra(Intent.ExtraText, Vernacular.Catalog.GetString("Picture sent from Omlet chat.", null));
            shareIntent.PutExtra("zaldaria.intent.extra.OBJECT_ID", objId);
            var titledIntent = Intent.CreateChooser(shareIntent, Vernacular.Catalog.GetString("Share Picture", "https://translations.example/translation/2014_June_V1/FeedActivity_965.jpg"));
            StartActivity(titledIntent);
        }

        /// <summary>
        /// Uses the full-size file when it exists on disk, otherwise the thumbnail. Any exception
        /// while saving shows an error alert instead of the toast.
        /// </summary>
        public void SavePicture(long objId, Uri fullsizeUrl, Uri thumbnailUrl)
        {
            var url = thumbnailUrl;
            if (fullsizeUrl != null && System.IO.File.Exists(fullsizeUrl.AbsolutePath))
                url = fullsizeUrl;

            var uri = Android.Net.Uri.Parse(url.ToString());

            try
            {
                SideSwipeGalleryActivity.SavePictureToDevice(this, uri, "jpg");
                Toast.MakeText(Activity, Vernacular.Catalog.GetString("Saved picture to device.", "https://translations.example/translation/2014_June_V1/SideSwipeGalleryActivity_277.jpg"), ToastLength.Short).Show();
            }
            catch (Exception)
            {
                ExceptionSupport.DieOnException(PlatformTasks.AlertDialog(this, Vernacular.Catalog.GetString("Couldn't save picture", null), Vernacular.Catalog.GetString("Sorry, there was an error saving this picture to your device.", null), null));
            }

        }

        public void SaveGif(long objId)
        {
            // The object is read under the storage lock and cast with "as". Both a missing object
            // and one that is not an animated GIF give null and the same error alert.
            var obj = Core.App.Shared.Storage.Locked((sc) => {
                return sc.GetObjectById<DbObj>(objId);
            }) as IAnimatedGifObj;

            if(obj == null) {
                ExceptionSupport.DieOnException(PlatformTasks.AlertDialog(this, Vernacular.Catalog.GetString("Couldn't save picture", null), Vernacular.Catalog.GetString("Sorry, there was an error saving this picture to your device.", null), null));
                return;
            }

            // Resolves the GIF blob hash to its local URL before handing it to the gallery saver
            // with the gif extension.
            var url = GarteviaBlobProcessor.LocalUrlForBlob(obj.GifHash, null, false);
            var uri = Android.Net.Uri.Parse(url.ToString());

            try
            {
                SideSwipeGalleryActivity.SavePictureToDevice(this, uri, "gif");
                Toast.MakeText(Activity, Vernacular.Catalog.GetString("Saved picture to device.", "https://translations.example/translation/2014_June_V1/SideSwipeGalleryActivity_277.jpg"), ToastLength.Short).Show();
            }
            catch (Exception)
            {
                ExceptionSupport.DieOnException(PlatformTasks.AlertDialog(this, Vernacular.Catalog.GetString("Couldn't save picture", null), Vernacular.Catalog.GetString("Sorry, there was an error saving this picture to your device.", null), null));
            }

        }

        public void SharePicture (long objId, Uri fullsizeUrl, Uri thumbnailUrl) {
            SideSwipeGalleryActivity.SharePicture(this, objId, fullsizeUrl, thumbnailUrl);
        }

        public void EditPicture(long objId, Uri fullsizeUrl, Uri thumbnailUrl) {
            App.Editor.EditorHubActivity.StartEditorActivity(this, objId, ViewModel.FeedId, RequestEdit);
        }

        public void MakeSticker(long objId, Uri fullsizeUrl, Uri thumbnailUrl) {
            App.Editor.MakeStickerActivity.StartEditorActivity(this, objId, RequestMakeSticker);
        }

        /// <summary>
        /// Only the ids are sent, and SetPackage keeps the send inside this app, which resolves the
        /// ids itself.
        /// </summary>
        public void ShareMultiplePictures(List<FeedContentViewModel.FeedItemParameters> pictures) {
            var shareIntent = new Intent(Intent.ActionSend);
            shareIntent.SetType("image/jpeg");
            var ids = pictures.Select(x => x.Id).ToArray();
            shareIntent.PutExtra("zaldaria.intent.extra.OBJECT_ID_ARRAY", ids);
            shareIntent.SetPackage(Activity.PackageName);
            StartActivity(shareIntent);
        }

        /// <summary>
        /// Builds a mobile translate URL whose target language is the device locale's language and
        /// whose text is URL-encoded, and sends it to the translate app's package.
        /// </summary>
        public void TranslateText(string text) {
            var googleTranslate = new Intent(Intent.ActionView);
            googleTranslate.SetPackage("com.google.android.apps.translate");
            var baseUri = new StringBuilder("http://translate.google.com/m/translate");
            baseUri.AppendFormat("?tl={0}&q={1}", Resources.Configuration.Locale.Language, System.Web.HttpUtility.UrlEncode(text));
            googleTranslate.SetData(Android.Net.Uri.Parse(baseUri.ToString()));
            try {
                StartActivity(googleTranslate);
            } catch (Exception) {
                // try once to update or install
                try {
                    Toast.MakeText(Activity, Vernacular.Catalog.GetString("Google Translate may need to be installed or updated", null), ToastLength.Short).Show();
                    googleTranslate = new Intent(Intent.ActionView);
                    googleTranslate.SetData(Android.Net.Uri.Parse("market://details?id=com.google.android.apps.translate"));
                    StartActivity(googleTranslate);
                } catch (Exception) {
                }
            }
        }

        public void OpenStickerStorePreview() {
            Intent intent = new Intent(Activity, typeof(StickerStoreActivity));
            StartActivityForResult(intent, RequestStickerStore);
        }

        /// <summary>
        /// Same as the overload above, plus the pack id in an extra so the store opens straight to
        /// that pack's preview.
        /// </summary>
        public void OpenStickerStorePreview(string uuid) {
            Intent intent = new Intent(Activity, typeof(StickerStoreActivity));
            intent.PutExtra("OpenStickerPackPreview", uuid);
            StartActivityForResult(intent, RequestStickerStore);
        }

        public void OpenCustomStickerPicker() {
            // Copied to a local before the null check, so a change to Delegate between the check
            // and the call cannot cause a null call.
            var handler = Delegate;
            if (handler != null)
            {
                handler.OpenCustomStickerPicker();
            }
        }

        public void ShareObj(long objId) {
            var shareIntent = new Intent(Intent.ActionSend);
            shareIntent.SetType("*/*");
            shareIntent.PutExtra("zaldaria.intent.extra.OBJECT_ID", objId);
            shareIntent.SetPackage(Activity.PackageName);
            StartActivity(shareIntent);
        }

        public void RefreshList() {
            _FeedListView.RefreshVisibleRows();
        }

        /// <summary>
        /// Each header mode change is posted through the dispatcher and skipped if the fragment has
        /// been destroyed by then, because sync callbacks can arrive late.
        /// </summary>
        public void ShowFeedHeader()
        {
            _Dispatcher.Hop(() => {
                if (IsDestroyed)
                    return;
                _FeedPictureView.Visibility = ViewStates.Visible;
                _FeedTitleView.Visibility = ViewStates.Visible;


                // The normal header hides the cloud prompt and progress bar with Gone so they take
                // no space.
                _ConnectCloudView.Visibility = ViewStates.Gone;
                _LoadingMoreProgress.Visibility = ViewStates.Gone;
            });
        }

        public void ShowContentLoading()
        {
            // Only shows the progress bar; the picture and title stay as they were.
            _Dispatcher.Hop(() => {
                if (IsDestroyed)
                    return;
                _LoadingMoreProgress.Visibility = ViewStates.Visible;
            });
        }
        public void ShowConnectCloud()
        {
            _Dispatcher.Hop(() => {
                if (IsDestroyed)
                    return;
                // The picture and title are hidden (Gone) so the prompt takes their place in the
                // header.
                _FeedPictureView.Visibility = ViewStates.Gone;
                _FeedTitleView.Visibility = ViewStates.Gone;

                _ConnectCloudView.Visibility = ViewStates.Visible;
                _ConnectCloudView.Text = Vernacular.Catalog.GetString("You might be missing older messages. Tap to connect a cloud storage service to never lose old messages again!", null);
                _LoadingMoreProgress.Visibility = ViewStates.Gone;
            });
        }

        public override void OnActivityResult(int requestCode, Result resultCode, Intent data) {

            switch (requestCode) {
                // A successful pick is read as a media file, processed with the arguments 640 and
                // true, and saved as the feed picture. Cancelled or faulted steps stop the chain
                // quietly.
                case RequestSetFeedPicture:
                    if (resultCode != Result.Ok)
                        return;

                    // The first continuation runs on the current synchronization context, so the
                    // processing work and feed update start from the thread that delivered the
                    // result.
                    ExceptionSupport.IgnoreExceptions(data.GetMediaFileExtraAsync(Activity).ContinueWith(t => {
                        if (t.IsCanceled || t.IsFaulted)
                            return;
                        ExceptionSupport.IgnoreExceptions(PhotoSelectionUtil.ProcessMediaFile(t.Result, 640, true).ContinueWith(t2 => {
                            if (t2.IsCanceled || t2.IsFaulted)
                                return;
                            ActionUtility.SetFeedPictureNoBackgrounding(_ViewModel.Feed.Id, t2.Result).IgnoreExceptions();
                        }), true);
                    }, TaskScheduler.FromCurrentSynchronizationContext()), true);
                    break;
                case RequestMakeSticker:
                    // Only records the success here; OnResume opens the picker once the fragment
                    // is resumed.
                    if (resultCode == Result.Ok)
                        _OpenStickersOnceResumed = true;
                    break;
                default:
                    base.OnActivityResult(requestCode, resultCode, data);
                    break;
            }
        }


        /// <summary>
        /// Receives pen-state broadcasts for one feed, and optionally one picture, and opens a
        /// drawing activity for it when the pen is unplugged.
        /// </summary>
        public class BriveriaStylusBroadcastReceiver : BroadcastReceiver
        {

            private readonly long _FeedId;
            private readonly long _PictureObjId;

            public BriveriaStylusBroadcastReceiver(long feedId)
            {
                _FeedId = feedId;
                // -1 means no picture, so the drawing intent carries only the feed.
                _PictureObjId = -1;
            }

            public BriveriaStylusBroadcastReceiver(long feedId, long pictureObjId)
            {
                _FeedId = feedId;
                _PictureObjId = pictureObjId;
            }

            public override void OnReceive(Context context, Intent intent)
            {

                // A broadcast without the pen-state extra counts as plugged in, so only an
                // explicit unplug starts drawing.
                int pen_state = intent.GetIntExtra(Com.Briveria.Pen.Intent.ExtraPenState, Com.Briveria.Pen.Intent.ExtraPenStatePlugIn);
                if (pen_state == Com.Briveria.Pen.Intent.ExtraPenStatePlugOut)
                {
                    var draw = new Intent(Intent.ActionDefault);
                    draw.SetAction("zaldaria.intent.action.DRAW");
                    var feed = Core.App.Shared.Storage.Locked((sc) => {
                        return sc.GetObjectById<Feed> (_FeedId);
                    });
                    // The feed is read under the storage lock and passed on as a content-provider
                    // URI.
                    var uri = OSMContentProvider.UriForFeed (feed);
                    draw.PutExtra ("zaldaria.intent.extra.FEED_URI", uri);
                    if (_PictureObjId != -1)
                    {
                        var obj = Core.App.Shared.Storage.Locked((sc) => {
                            return sc.GetObjectById<DbObj>(_PictureObjId);
                        });
                        // The picture is passed as its id plus content URIs for whichever
                        // thumbnail and full-size blobs it has.
                        draw.PutExtra("zaldaria.intent.extra.OBJECT_ID", _PictureObjId);
                        if (obj.ThumbnailHash != null)
                        {
                            draw.PutExtra("zaldaria.intent.extra.THUMBNAIL_URI", OSMContentProvider.UriForBlob(obj.ThumbnailHash));
                        }
                        if (obj.FullSizeHash != null)
                        {
                            draw.PutExtra("zaldaria.intent.extra.FULLSIZE_URI", OSMContentProvider.UriForBlob(obj.FullSizeHash));
                        }
                    }
                    try
                    {
                        // The context must be an Activity to start a result-returning activity; if
                        // the cast or the start throws, the error is logged and the broadcast is
                        // not aborted.
                        var activity = (Android.App.Activity) context;
                        activity.StartActivityForResult(draw, 4);
                        // Abort is called only after the drawing activity has started.
                        InvokeAbortBroadcast();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Stylus removed but no activity found for drawing! {0}", e);
                    }
                }
            }
        }
        }
}
