/*
 * Shows the pictures of one feed in a full-screen swipe pager, with a top bar (sender name,
 * timestamp, round sender thumbnail, position title) and a bottom bar (like and comment counts,
 * actions) laid over it. OnCreate reads the feed and starting picture ids, looks up the feed
 * identifier in shared storage and builds the view model, which passes itself to the pager adapter
 * and receives this fragment back for callbacks. Every page change or view-model refresh goes
 * through UpdateProfileDisplay, which rewrites the bar contents and loads the sender thumbnail in
 * the background. A five-second timer hides the bars, scrolls and likes restart it, and taps
 * toggle the bars. Child activities (comments, editor, sticker maker, content sending) report back
 * through OnActivityResult, keyed by request code.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Animation;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Core;
using System.Timers;
using Core.Model;
using Path = System.IO.Path;
using Result = Android.App.Result;
using Toast = Android.Widget.Toast;
using Android.Net;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Support.V4.App;
using Core.Html;
using App.Editor;
using Vernacular;

namespace App.Droid
{
    /// <summary>
    /// The fragment passes itself into the view model's constructor, so the public methods near the
    /// end (ReloadGalleryViews, PromptShareToGroup, PromptOpenPictureWith, FinishSwipeGallery,
    /// EditCurrentPicture, MakeCurrentPictureSticker) are entry points the view model can call.
    /// </summary>
    class SideSwipeGalleryFragment : ViewModelFragment, ISideSwipeGalleryHandler, ISideSwipeGalleryUpdatesHandler, IContextProvider
    {
        /// <summary>
        /// Created in OnCreate; nearly every handler dereferences it, so it must exist before
        /// OnCreateView runs.
        /// </summary>
        private SideSwipeGalleryViewModel _ViewModel;

        /// <summary>
        /// Bundle keys for the saved bar state. ExtraPictureId is also the extra name that carries
        /// the picture id to the comments activity.
        /// </summary>
        private const string ExtraShowingNavBars = "showingNavBars";
        private const string ExtraNavigationDimmed = "dimNav";
        private const string ExtraPictureId = "objId";
        private Identity _Me;
        private long _FeedId;
        private long _PictureObjId;
        private string _FeedKey;
        /// <summary>
        /// Logical bar state, written to the bundle on save; HideBars and ShowBars keep it in step
        /// with the top bar's visibility.
        /// </summary>
        private bool _BarsShowing = true;
        /// <summary>
        /// Records whether the last hide also hid the status bar, so a restore can repeat the same
        /// kind of hide.
        /// </summary>
        private bool _NavigationDimmed = false;
        /// <summary>
        /// Set when the comments activity returns, because the bars should reappear only once the
        /// fragment is resumed and visible again; OnResume clears it.
        /// </summary>
        private bool _ShowBarsOnResume = false;

        /// <summary>
        /// Interval and Elapsed handler are set in OnViewCreated. System.Timers.Timer raises
        /// Elapsed on a thread-pool thread, which is why TimedHideBars hands its work to a
        /// DispatchAdapter.
        /// </summary>
        private readonly System.Timers.Timer _HideTimer = new System.Timers.Timer();
        /// <summary>
        /// Milliseconds for the bar slide and fade; HideBars and ShowBars use 0 instead when asked
        /// not to animate.
        /// </summary>
        private readonly long _AnimationDuration = 300;
        private readonly IInterpolator AnimationInterpolator = new DecelerateInterpolator();

        private FrameLayout _SideSwipeContainer;
        private ImagePagerAdapter _PagerAdapter;
        private LinearLayout _TopBar;
        private ViewGroup _BottomBar;
        private ImageViewPager _ViewPager;
        private ImageButton _BackButton;
        private ImageButton _SaveButton;
        private ImageButton _EditButton;
        private ImageButton _ShareButton;
        private ImageButton _DeleteButton;
        private ImageView _LikeButton;
        private ImageView _LikeGrower;
        private ImageView _CommentButton;
        private TextView _NameView;
        private TextView _TimestampView;
        private ImageView _ProfileImageView;
        private TextView _IndexTextView;
        private TextView _CommentCountView;
        private TextView _LikeCountView;
        private View _LikeContainer;
        /// <summary>
        /// Kept as fields, but AnimateHeart builds new instances on every like.
        /// </summary>
        private ScaleAnimation _LikeAnimation;
        private AlphaAnimation _LikeAlphaAnimation;

        /// <summary>
        /// One square bitmap owned by the fragment and shown by _ProfileImageView.
        /// SetProfilePicture draws each new thumbnail into it through this canvas, so the view
        /// updates without getting a new bitmap. Both are released in OnDestroyView.
        /// </summary>
        private Canvas _ProfileRenderCanvas;
        private Bitmap _RenderedProfile;

        private readonly DispatchAdapter _Dispatcher = new DispatchAdapter();

        /// <summary>
        /// Built once in OnCreateView and reused by every hide and show animation.
        /// </summary>
        private AnimateOutListener _AnimateOutListener;
        private AnimateInListener _AnimateInListener;

        /// <summary>
        /// Static with one initial slot, so thumbnail decodes from every gallery instance take
        /// turns. Each branch in UpdateProfileDisplay that waits on it also releases it, either
        /// directly or after the dispatched draw.
        /// </summary>
        private static SemaphoreSlim _ProfileDecodeSemaphore = new SemaphoreSlim(1, int.MaxValue);

        /// <summary>
        /// Request codes that OnActivityResult uses to tell the child activities apart. RequestCode
        /// is the extra name under which the sticker result is passed up to the parent activity.
        /// </summary>
        private const int RequestCodeEditorReturned = 6;
        public const int RequestCodeStickerMakerReturned = 7;
        private const int RequestShowComments = 8;
        public const string RequestCode = "RequestCode";

        public const string CategoryInPlace = "zaldaria.intent.category.IN_PLACE";
        public const string PicsayPackagePrefix = "com.shinycore.picsay";


        public SideSwipeGalleryFragment()
        {
        }

        public SideSwipeGalleryViewModel ViewModel
        {
            get { return _ViewModel; }
        }

        /// <summary>
        /// A fixed file name in the external temporary directory, so every call yields the same
        /// path.
        /// </summary>
        private string EditInPlacePath
        {
            get { return string.Format("{0}/edit.jpg", PlatformUtils.AppDataDirectoryExternalTmp); }
        }

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _PictureObjId = -1;
            // Both ids come from the fragment arguments and default to 0 when absent.
            _FeedId = Arguments.GetLong("zaldaria.intent.extra.FEED_ID", 0);
            _PictureObjId = Arguments.GetLong("zaldaria.intent.extra.OBJECT_ID", 0);

            // A restored bundle overrides the argument, so after recreation the gallery reopens on
            // the picture that OnSaveInstanceState recorded rather than the one it was launched
            // with.
            if (bundle != null)
            {
                _PictureObjId = bundle.GetLong(ExtraPictureId, 0);
            }

            // The default identity and the feed are read under one lock on the shared storage. The
            // feed must exist, because its Identifier is read without a null check and becomes the
            // key for the adapter and blob lookups.
            lock (Core.App.Shared.Storage)
            {
                _Me = Core.App.Shared.Storage.App.DefaultIdentity;
                Feed feed = Core.App.Shared.Storage.GetObjectById<Feed>(_FeedId);
                _FeedKey = feed.Identifier;
            }

            // The view model gets the feed and starting picture ids and is registered with the
            // base fragment.
            _ViewModel = new SideSwipeGalleryViewModel(this, _FeedId, _PictureObjId);
            RegisterViewModel(_ViewModel);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.side_swipe_gallery_page, null);
            _SideSwipeContainer = view.FindViewById<FrameLayout>(Resource.Id.side_swipe_container);
            _ViewPager = view.FindViewById<ImageViewPager>(Resource.Id.view_pager);
            _TopBar = view.FindViewById<LinearLayout>(Resource.Id.top_toolbar);
            _BottomBar = view.FindViewById<ViewGroup>(Resource.Id.bottom_toolbar);
            _NameView = view.FindViewById<TextView>(Resource.Id.name);
            _TimestampView = view.FindViewById<TextView>(Resource.Id.timestamp);
            _ProfileImageView = view.FindViewById<ImageView>(Resource.Id.owner_thumbnail);
            _IndexTextView = view.FindViewById<TextView>(Resource.Id.item_count);
            _IndexTextView.Click += OnJumpToPic;
            // Takes the thumbnail view's layout width, runs it through ConvertDipToPix, and makes
            // a square ARGB bitmap of that side as the drawing target for round thumbnails.
            int profileSize = Core.PlatformUtils.ConvertDipToPix(_ProfileImageView.LayoutParameters.Width);
            _RenderedProfile = Bitmap.CreateBitmap(profileSize, profileSize, Bitmap.Config.Argb8888);
            _ProfileRenderCanvas = new Canvas(_RenderedProfile);
            _ProfileImageView.SetImageBitmap(_RenderedProfile);

            // The adapter starts from the picture id and feed key. It serves both as the pager's
            // adapter and as its page-change listener, and it raises PageSelected.
            _PagerAdapter = new ImagePagerAdapter(this, _PictureObjId, _FeedKey);            
            _PagerAdapter.PageSelected += OnPageSelected;
            _ViewPager.Adapter = _PagerAdapter;
            _ViewPager.SetOnPageChangeListener(_PagerAdapter);
            // smoothScroll false jumps straight to the starting picture without animating through
            // the pages before it.
            _ViewPager.SetCurrentItem(_PagerAdapter.InitialIndex, false);
            // Any scroll restarts the hide countdown; a tap toggles the bars.
            _ViewPager.Scrolled += OnPagerScrolled;
            _ViewPager.Tapped += ToggleBars;

            _BackButton = view.FindViewById<ImageButton>(Resource.Id.back_button);
            _SaveButton = view.FindViewById<ImageButton>(Resource.Id.saveButton);
            _EditButton = view.FindViewById<ImageButton>(Resource.Id.editButton);
            _ShareButton = view.FindViewById<ImageButton>(Resource.Id.share_button);
            _DeleteButton = view.FindViewById<ImageButton>(Resource.Id.deleteButton);
            _LikeButton = view.FindViewById<ImageView>(Resource.Id.likeButton);
            _LikeGrower = view.FindViewById<ImageView>(Resource.Id.likeGrower);
            _CommentButton = view.FindViewById<ImageView>(Resource.Id.commentButton);
            _LikeCountView = view.FindViewById<TextView>(Resource.Id.like_count);
            _CommentCountView = view.FindViewById<TextView>(Resource.Id.comment_count);
            _LikeContainer = view.FindViewById<View>(Resource.Id.like_pane);

            _BackButton.Click += OnBack;
            _SaveButton.Click += OnSave;
            _EditButton.Click += OnEdit;
            _ShareButton.Click += OnShare;
            _DeleteButton.Click += OnDelete;
            // A tap on the like pane likes the picture and a long press unlikes it.
            _LikeContainer.Click += OnLike;
            _LikeContainer.LongClick += OnUnlike;
            _BottomBar.Click += OnBottomBarClicked;

            // Fills the bars for the starting picture directly instead of waiting for a
            // PageSelected event.
            OnPageSelected(_ViewModel.CurrentIndex, _ViewModel.CurrentPicture);

            // The listeners hold the two bars, so they can only be built after the bar views are
            // found.
            _AnimateOutListener = new AnimateOutListener(_TopBar, _BottomBar);
            _AnimateInListener = new AnimateInListener(_TopBar, _BottomBar);
            

            return view;
        }

        /// <summary>
        /// Starts the toolbar hide timer, restores the toolbar state and opens the comments if requested.
        /// </summary>
        /// <param name="view">the gallery fragment's rootview</param>
        /// <param name="savedInstanceState"></param>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Starts a 5000 ms countdown; setting Enabled and calling Start both start the timer.
            // Because HideBars stops the timer, it does not keep firing while the bars are hidden.
            _HideTimer.Elapsed += TimedHideBars;
            _HideTimer.Interval = 5000;
            _HideTimer.Enabled = true;
            _HideTimer.Start();
            // On recreation, puts the bars back into their saved state without animation; the hide
            // also reuses the saved status-bar choice.
            if (savedInstanceState != null)
            {
                _BarsShowing = savedInstanceState.GetBoolean(ExtraShowingNavBars);
                _NavigationDimmed = savedInstanceState.GetBoolean(ExtraNavigationDimmed);
                if (!_BarsShowing)
                {
                    HideBars(animate: false, dimNavigation: _NavigationDimmed);
                }
                else
                {
                    ShowBars(false);
                }
            }

            // Only on first creation, when the launch asked for comments: opens the comments
            // screen without the keyboard and hides the bars but leaves the status bar. The
            // RequestShowComments result then brings the bars back on resume.
            bool goToComments = Arguments.GetBoolean("zaldaria.intent.extra.COMMENTS", false);
            if (savedInstanceState == null && goToComments)
            {
                Intent intent = new Intent(Activity, typeof(SideSwipeGalleryCommentsActivity));
                intent.PutExtra(ExtraPictureId, _PictureObjId);
                intent.PutExtra("keyboard", false);
                StartActivityForResult(intent, RequestShowComments);
                Activity.OverridePendingTransition(Resource.Animation.slide_up_enter, 0);
                HideBars(true, false);
            }
        }

        /// <summary>
        /// Opens the editor for the current image.
        /// </summary>
        private void EditCurrentImage(string forcedBlobPath = null)
        {
            if (_ViewModel.AlertCurrentPictureDeleted(this))
                return;

            GA.TrackEvent(GA.Category.EDITOR, GA.Action.EDIT_IN_PLACE);
            long objId = _ViewModel.CurrentPicture.Id;
            EditorHubActivity.StartEditorActivity(this, objId, _FeedId, RequestCodeEditorReturned);
            Activity.OverridePendingTransition(0, 0);
        }

        /// <summary>
        /// Uses the given blob path or awaits the view model for one, then copies the file to
        /// "share-{id}.{ext}" in the external temp directory, overwriting any earlier copy. For
        /// example, picture 42 with extension "png" goes to ".../share-42.png". A failed copy logs,
        /// shows a dialog and stops; otherwise the view model shares the copy.
        /// </summary>
        private async void ShareCurrentImage(string forcedBlobPath = null)
        {
            if (_ViewModel.AlertCurrentPictureDeleted(this))
                return;

            string blobPath;
            if (forcedBlobPath != null)
            {
                blobPath = forcedBlobPath;
            }
            else
            {
                blobPath = await _ViewModel.GetBlobPathToSave();
            }
            string toSharePath = blobPath;
            long objId = _ViewModel.CurrentPicture.Id;
            string fileExt = SideSwipeGalleryActivity.ExtensionForPictureObj(objId);
            var sharePath = string.Format("{0}/share-{1}.{2}", PlatformUtils.AppDataDirectoryExternalTmp, objId, fileExt);
            try
            {
                File.Copy(toSharePath, sharePath, true);
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Couldn't copy picture for sharing: {0}", ex);
                _ViewModel.AlertDialogCannotCopyPicture();
                return;
            }

            _ViewModel.ShareCurrentPicture(sharePath, null);
        }

        /// <summary>
        /// Opens the sticker maker for the current picture. An Ok result is forwarded to the parent
        /// activity in OnActivityResult.
        /// </summary>
        private void MakeCurrentImageSticker(string forcedBlobPath = null)
        {
            GA.TrackEvent(GA.Category.GALLERY, GA.Action.STICKER_FROM_GALLERY, "MakeSticker");
            GA.TrackEvent(GA.Category.HUB, GA.Action.STICKER_HUB, null);
            long objId = _ViewModel.CurrentPicture.Id;
            MakeStickerActivity.StartEditorActivity(this, objId, RequestCodeStickerMakerReturned);
            Activity.OverridePendingTransition(0, 0);

        }

        private void OnBack(object sender, EventArgs e)
        {
            Activity.Finish();
        }

        /// <summary>
        /// Saves the current displayed image.
        /// </summary>
        private async void OnSave(object o, EventArgs e)
        {
            if (_ViewModel.AlertCurrentPictureDeleted(this))
                return;

            long objId = _ViewModel.CurrentPicture.Id;
            string blobPath = await _ViewModel.GetBlobPathToSave();
            string toSavePath = blobPath;
            string fileExt = SideSwipeGalleryActivity.ExtensionForPictureObj(objId);
            var savePath = string.Format("{0}/share-{1}.{2}", PlatformUtils.AppDataDirectoryExternalTmp, objId, fileExt);
            try
            {
                File.Copy(toSavePath, savePath, true);
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Couldn't copy picture for saving: {0}", ex);
                _ViewModel.AlertDialogCannotCopyPicture();
                return;
            }
            Android.Net.Uri attachmentUri = Android.Net.Uri.Parse("file://" + savePath);
            

            try
            {
                SideSwipeGalleryActivity.SavePictureToDevice(this, attachmentUri, "jpg");

                Toast.MakeText(this.GetContext(), _ViewModel.LocalizedSavedPhotoToDevice, ToastLength.Short).Show();

            }
            catch (Exception)
            {
                _ViewModel.AlertDialogCannotSavePicture();
                return;
            }
        }

        /// <summary>
        /// The access check runs before the deletion check. The action goes through the view model
        /// rather than opening the editor here; EditCurrentPicture further down is the handler
        /// method that opens it.
        /// </summary>
        void OnEdit(object o, EventArgs e)
        {
            if (_ViewModel.AlertForNoAccess(this))
                return;
            if (_ViewModel.AlertCurrentPictureDeleted(this))
                return;

            _ViewModel.EditCurrentPicture();
        }

        private void OnShare(object sender, EventArgs args)
        {
            ShareCurrentImage();
        }

        /// <summary>
        /// The same two checks as editing, then the deletion is left to the view model.
        /// </summary>
        void OnDelete(object sender, EventArgs e)
        {
            if (_ViewModel.AlertForNoAccess(this))
                return;
            if (_ViewModel.AlertCurrentPictureDeleted(this))
                return;

            _ViewModel.DeleteCurrentPicture();
        }

        /// <summary>
        /// Animates a growing, fading heart over the like button.
        /// </summary>
        private void AnimateHeart()
        {
            if (!IsAdded) return;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                DisplayMetrics dm = new DisplayMetrics();
                Activity.WindowManager.DefaultDisplay.GetMetrics(dm);
                // GetLocationInWindow gives window coordinates, but the grower's margins are
                // relative to the container, so the height of whatever sits above the container is
                // subtracted. For example, a 1920-pixel screen with an 1845-pixel container gives
                // an offset of 75, so a button at y 1700 gets a top margin of 1625.
                var topOffset = dm.HeightPixels - _SideSwipeContainer.MeasuredHeight;
                
                int[] pos = new int[2];
                _LikeButton.GetLocationInWindow(pos);
                FrameLayout.LayoutParams lp = new FrameLayout.LayoutParams(_LikeButton.Width, _LikeButton.Height);
                lp.LeftMargin = pos[0];
                lp.TopMargin = pos[1] - topOffset;
                _LikeGrower.Visibility = ViewStates.Visible;
                _LikeGrower.LayoutParameters = lp;
                _LikeGrower.Alpha = 1;
                float fromX = _LikeButton.Width / 2f;
                float fromY = _LikeButton.Height / 2f;
                // Scales from 1 to 1.75 around the button centre while fading from 1 to 0 over 300
                // ms. FillAfter keeps the faded end state, so the grower stays invisible after the
                // animation ends.
                _LikeAnimation = new ScaleAnimation(1, 1.75f, 1, 1.75f, fromX, fromY);
                _LikeAnimation.Duration = 300;
                _LikeAnimation.Interpolator = AnimationInterpolator;
                _LikeAnimation.Initialize(_LikeButton.Width, _LikeButton.Height, _SideSwipeContainer.Width, _SideSwipeContainer.Height);
                _LikeAlphaAnimation = new AlphaAnimation(1, 0);
                AnimationSet animSet = new AnimationSet(true);
                animSet.Interpolator = AnimationInterpolator;
                animSet.Duration = 300;
                animSet.AddAnimation(_LikeAnimation);
                animSet.AddAnimation(_LikeAlphaAnimation);
                animSet.FillAfter = true;
                _LikeGrower.StartAnimation(animSet);
            }
        }

        /// <summary>
        /// Raises the shown count by one before the view model records the like. For example, "3"
        /// becomes "4", so a later refresh that reports 4 sees no increase and does not play the
        /// heart a second time.
        /// </summary>
        async void OnLike(object sender, EventArgs e)
        {
            if (_ViewModel.AlertForNoAccess(this))
                return;
            if (_ViewModel.AlertCurrentPictureDeleted(this, false))
                return;
            AnimateHeart();
            ResetToolbarTimeout();
            _LikeCountView.Text = (int.Parse(_LikeCountView.Text) + 1).ToString();

            await _ViewModel.LikeCurrentPicture();
        }

        /// <summary>
        /// Unlike makes no local count change and no deletion check; the displayed count catches up
        /// on the next refresh.
        /// </summary>
        void OnUnlike(object sender, EventArgs e)
        {
            if (_ViewModel.AlertForNoAccess(this))
                return;
            ResetToolbarTimeout();
            _ViewModel.UnlikeCurrentPicture();
            ResetToolbarTimeout();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Frees the fragment-owned thumbnail bitmap and its canvas.
            _RenderedProfile.Recycle();
            _RenderedProfile.Dispose();
            _ProfileRenderCanvas.Dispose();
            var drawable = _ProfileImageView.Drawable as BitmapDrawable;
            if (drawable != null)
            {
                drawable.Bitmap.Recycle();
                drawable.Dispose();
            }
            // Nulling the thumbnail view is the signal that makes in-flight thumbnail
            // continuations and SetProfilePicture stop and discard their bitmaps.
            _ProfileImageView = null;
            _TimestampView = null;
            // Detaches the handlers so the views, the timer and the adapter no longer call into
            // this fragment once its view is gone. The adapter is disposed last.
            _ViewPager.Scrolled -= OnPagerScrolled;
            _ViewPager.Tapped -= ToggleBars;
            _NameView.Click -= OnJumpToPic;
            _HideTimer.Elapsed -= TimedHideBars;
            _BackButton.Click -= OnBack;
            _SaveButton.Click -= OnSave;
            _EditButton.Click -= OnEdit;
            _ShareButton.Click -= OnShare;
            _DeleteButton.Click -= OnDelete;
            _LikeContainer.Click -= OnLike;
            _LikeContainer.LongClick -= OnUnlike;
            _PagerAdapter.PageSelected -= OnPageSelected;
            _BottomBar.Click -= OnBottomBarClicked;

            _PagerAdapter.Dispose();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Runs once after the comments activity returns, then clears the flag so later resumes
            // leave the bars alone.
            if (_ShowBarsOnResume)
            {
                ShowBars(animate: true);
                _ShowBarsOnResume = false;
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            // Clears the adapter's cache and asks the Java runtime for a garbage collection while
            // the gallery is not in the foreground.
            _PagerAdapter.ClearCache();
            Java.Lang.JavaSystem.Gc();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutBoolean(ExtraShowingNavBars, _BarsShowing);
            outState.PutBoolean(ExtraNavigationDimmed, _NavigationDimmed);
            // The picture id saved here is what OnCreate reads back to reopen on the same picture.
            outState.PutLong(ExtraPictureId, _ViewModel.CurrentPicture.Id);
        }

        /// <summary>
        /// Returns the current picture id to the calling activity with an Ok result and closes the
        /// gallery.
        /// </summary>
        void OnJumpToPic(object sender, EventArgs args)
        {
            long objId = _ViewModel.CurrentPicture.Id;
            Intent data = new Intent();
            data.PutExtra("zaldaria.intent.extra.OBJECT_ID", objId);
            Activity.SetResult(Result.Ok, data);
            Activity.Finish();
        }

        void OnPagerScrolled()
        {
            ResetToolbarTimeout();
        }

        private void ResetToolbarTimeout()
        {
            // Stop followed by Start makes the timer count a full interval again from now.
            _HideTimer.Stop();
            _HideTimer.Start();
        }

        void TimedHideBars(object sender, EventArgs e)
        {
            // Runs on the timer's thread, so HideBars is invoked through a new DispatchAdapter
            // instead of touching the views directly.
            new DispatchAdapter().Invoke(() => HideBars());
        }

        /// <summary>
        /// Does nothing when the fragment is not attached or the top bar is already not visible, so
        /// repeated calls are harmless; the top bar's visibility is the state it checks, not
        /// _BarsShowing.
        /// </summary>
        public void HideBars(bool animate = true, bool dimNavigation = true)
        {
            if (!IsAdded)
            {
                Logger.WriteLine("Requested to hide bars but fragment isn't added! {0}", System.Environment.StackTrace);
                return;
            }

            if (_TopBar.Visibility != ViewStates.Visible)
                return;

            // Only a hide that asks for it, and only on API 11 or later, also hides the status
            // bar.
            if (dimNavigation)
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                Activity.Window.DecorView.SystemUiVisibility = StatusBarVisibility.Hidden;
            }

            long animDuration = animate ? _AnimationDuration : 0;
            // Slides the top bar up by its own height and the bottom bar down by its own height,
            // and fades the edit button. FillAfter keeps the bars off-screen until the listener on
            // the top-bar animation moves them with margins and hides their children.
            TranslateAnimation toolbarUpAnim = new TranslateAnimation(0, 0, 0, -_TopBar.Height);
            toolbarUpAnim.Duration = animDuration;
            toolbarUpAnim.FillAfter = true;
            toolbarUpAnim.SetAnimationListener(_AnimateOutListener);
            TranslateAnimation toolbarDownAnim = new TranslateAnimation(0, 0, 0, _BottomBar.Height);
            toolbarDownAnim.Duration = animDuration;
            toolbarDownAnim.FillAfter = true;
            AlphaAnimation buttonFadeAnim = new AlphaAnimation(1, 0);
            buttonFadeAnim.Duration = animDuration;

            _TopBar.StartAnimation(toolbarUpAnim);
            // Visibility changes to Gone right after each animation starts. With animate false the
            // duration is 0, so the bars vanish at once.
            _TopBar.Visibility = ViewStates.Gone;
            _BottomBar.StartAnimation(toolbarDownAnim);
            _BottomBar.Visibility = ViewStates.Gone;
            _EditButton.StartAnimation(buttonFadeAnim);
            _EditButton.Visibility = ViewStates.Gone;

            // Stops the countdown while hidden and records the state that OnSaveInstanceState
            // writes out.
            _HideTimer.Stop();
            _BarsShowing = false;
            _NavigationDimmed = dimNavigation;
        }

        public void ShowBars(bool animate = true)
        {
            if (!IsAdded)
            {
                Logger.WriteLine("Requested to show bars but fragment isn't added! {0}", System.Environment.StackTrace);
                return;
            }

            // Does nothing if already shown. The status bar is shown again on API 11 or later
            // regardless of how the bars were hidden.
            if (_TopBar.Visibility == ViewStates.Visible)
                return;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                Activity.Window.DecorView.SystemUiVisibility = StatusBarVisibility.Visible;
            }

            long animDuration = animate ? _AnimationDuration : 0;
            // Reverses the hide slides, from one bar height off-screen back to 0. FillAfter is
            // false because AnimateInListener resets the margins at the end. The listener sits on
            // the bottom-bar animation.
            TranslateAnimation toolbarDownAnim = new TranslateAnimation(0, 0, _BottomBar.Height, 0);
            toolbarDownAnim.Duration = animDuration;
            toolbarDownAnim.FillAfter = false;
            toolbarDownAnim.SetAnimationListener(_AnimateInListener);
            TranslateAnimation toolbarUpAnim = new TranslateAnimation(0, 0, -_TopBar.Height, 0);
            toolbarUpAnim.Duration = animDuration;
            toolbarUpAnim.FillAfter = false;
            AlphaAnimation buttonFadeAnim = new AlphaAnimation(0, 1);
            buttonFadeAnim.Duration = animDuration;
            buttonFadeAnim.FillAfter = false;

            _TopBar.StartAnimation(toolbarUpAnim);
            _TopBar.Visibility = ViewStates.Visible;
            _BottomBar.StartAnimation(toolbarDownAnim);
            _BottomBar.Visibility = ViewStates.Visible;
            _EditButton.StartAnimation(buttonFadeAnim);
            _EditButton.Visibility = ViewStates.Visible;

            // Restarts the countdown so the bars hide again after five seconds without
            // interaction.
            _HideTimer.Start();
            _BarsShowing = true;
        }

        /// <summary>
        /// Pager taps switch between the two states, using top-bar visibility as the test.
        /// </summary>
        private void ToggleBars()
        {
            if (_TopBar.Visibility == ViewStates.Visible)
            {
                HideBars();
            }
            else
            {
                ShowBars();
            }
        }

        /// <summary>
        /// Changes only the direct children, not the group itself or deeper descendants; a group
        /// with no children is left unchanged.
        /// </summary>
        public static void SetViewGroupChildViewsVisibility(ViewGroup viewGroup, ViewStates viewState)
        {
            for (int i=0; i < viewGroup.ChildCount; i++)
            {
                View childView = viewGroup.GetChildAt(i);
                childView.Visibility = viewState;
            }
        }

        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            Android.App.Activity activity = Activity;
            switch (requestCode)
            {
                // After comments close, whatever the result code, the view model reloads its
                // contents and the bars are scheduled to come back in OnResume.
                case RequestShowComments:
                    _ViewModel.ContentsChanged(null, null);
                    _ShowBarsOnResume = true;
                    break;
                // A successful edit closes the gallery.
                case RequestCodeEditorReturned:
                    if (resultCode == Result.Ok)
                        Activity.Finish();
                    break;
                // Sends the returned content to this gallery's feed; a failure shows a toast and
                // is logged instead of propagating.
                case All.CONTENT_REQUEST_CODE:
                    if (resultCode == Result.Ok)
                    {
                        try
                        {
                            SendContentActivity.SendContentFromIntent(activity, data, _FeedId);
                        }
                        catch (Exception ex)
                        {
                            Toast.MakeText(activity, Catalog.GetString("Failed to deliver your message to the group."), ToastLength.Short).Show();
                            Logger.WriteLine("Failed to deliver content to feed {0}", ex);
                        }
                    }
                    break;
                // On Ok, passes the sticker result up to the parent activity, marked with
                // RequestCode, and closes the gallery.
                case RequestCodeStickerMakerReturned:
                    if (resultCode == Result.Ok)
                    {
                        var theData = new Intent();
                        theData.PutExtra(RequestCode, RequestCodeStickerMakerReturned);
                        Activity.SetResult(Result.Ok, theData);
                        Activity.Finish();
                    }
                    break;
                default:
                    base.OnActivityResult(requestCode, resultCode, data);
                    break;
            }
        }

        /// <summary>
        /// Refreshes the current picture through the shared dispatcher with animate true, so a like
        /// count that has grown plays the heart.
        /// </summary>
        private void FeedContentsChanged(object sender, Core.App.EventCoordinator.ObjChangedEventArgs e)
        {
            _Dispatcher.Invoke(() =>
                UpdateProfileDisplay(_ViewModel.CurrentIndex, _ViewModel.CurrentPicture, true)
            );
        }

        private void OnPageSelected(int position, PictureItemParameters obj)
        {
            UpdateProfileDisplay(position, obj);
        }

        private void OnBottomBarClicked(object sender, EventArgs e)
        {
            // Clicks are ignored while the bars are hidden or the picture is deleted. Otherwise
            // the comments screen opens with the keyboard up, unlike the launch path in
            // OnViewCreated.
            if (!_BarsShowing)
                return;
            if (_ViewModel.AlertCurrentPictureDeleted(this, false))
                return;
            Intent intent = new Intent(Activity, typeof(SideSwipeGalleryCommentsActivity));
            intent.PutExtra(ExtraPictureId, _ViewModel.CurrentPicture.Id);
            intent.PutExtra("keyboard", true);
            StartActivityForResult(intent, RequestShowComments);
            Activity.OverridePendingTransition(Resource.Animation.slide_up_enter, 0);
            HideBars(true, false);
        }

        private void UpdateProfileDisplay(int position, PictureItemParameters item, bool animate = false)
        {
            // Leaves a destroyed fragment alone, since callbacks can arrive after teardown.
            if (IsDestroyed)
                return;
            Identity sender = item.Sender;
            long senderId = item.SenderId;

            _NameView.Text = sender.Name;
            _TimestampView.Text = item.DisplayDatetime;

            _IndexTextView.Text = _ViewModel.Title;

            long commentCount = item.CommentCount;
            _CommentCountView.Text = commentCount.ToString();
            // A zero comment count uses the empty comment icon; any other count uses the normal
            // one.
            int commentImg = commentCount == 0 ? Resource.Drawable.comment_0 : Resource.Drawable.comment;
            _CommentButton.SetImageResource(commentImg);
            var likeStatus = _ViewModel.GetLikeStatusForPicObj(item);
            int likeImg = 0;
            switch (likeStatus)
            {
                case SideSwipeGalleryViewModel.LikeStatus.ILiked:
                    likeImg = Resource.Drawable.star_liked_bg;
                    break;
                case SideSwipeGalleryViewModel.LikeStatus.OthersLiked:
                    likeImg = Resource.Drawable.star_selected_bg;
                    break;
                case SideSwipeGalleryViewModel.LikeStatus.NoLiked:
                default:
                    likeImg = Resource.Drawable.star_unselected_bg;
                    break;
            }
            _LikeButton.SetImageResource(likeImg);

            long likeCount = item.LikeCount;

            // Compares the count already on screen with the new one. If the shown text does not
            // parse, for example when it is empty, no heart plays. A shown "5" with a new count of
            // 6 gives true, but the heart plays only when animating and the top bar is visible.
            bool shouldAnimateHeart = false;
            try
            {
                shouldAnimateHeart = long.Parse(_LikeCountView.Text) < likeCount;
            }
            catch { }
            _LikeCountView.Text = likeCount.ToString();


            if (animate && _TopBar.Visibility == ViewStates.Visible && shouldAnimateHeart)
            {
                AnimateHeart();
            }

            //load the thumbnail
            Bitmap profilePic = null;
            // Without a thumbnail hash, the default person icon is decoded from the app assets
            // right away on this thread.
            if (sender.ThumbnailHash == null)
            {
                //use the default person icon
                using (var defaultImg = PlatformUtils.GetAssetStream("Shared/Images/DefaultPersonIcon.png"))
                {
                    if (_ProfileImageView != null && senderId == item.SenderId)
                    {
                        profilePic = BitmapFactory.DecodeStream(defaultImg);
                        SetProfilePicture(senderId, profilePic);
                    }
                }
            }
            else
            {
                // With a hash, the blob path is resolved asynchronously and the rest runs in a
                // continuation. A failed or cancelled lookup only logs, which leaves the previous
                // thumbnail on screen.
                ExceptionSupport.DieOnException(AppSupport.Shared.GetBlobPath(_FeedKey, sender.ThumbnailHash, true).ContinueWith(async t =>
                {
                    if (t.Exception != null || t.IsCanceled)
                    {
                        Logger.WriteLine("Failed to update profile display, blob fetch failed!");
                        return;
                    }
 
                    if (_ProfileImageView != null && senderId == item.SenderId)
                    {
                        // The view is checked before and again after the wait, because it may have
                        // been torn down while the continuation waited its turn.
                        await _ProfileDecodeSemaphore.WaitAsync();

                        if (_ProfileImageView != null && senderId == item.SenderId)
                        {
                            // Decoding happens off the UI path. A null result means the file could
                            // not be decoded, and the slot is released before returning.
                            profilePic = BitmapFactory.DecodeFile(t.Result);
                            if (profilePic == null)
                            {
                                Logger.WriteLine("Failed to update profile display, thumbnail could not be decoded!");
                                _ProfileDecodeSemaphore.Release();
                                return;
                            }
                            // Drawing is dispatched, and the slot is released only after
                            // SetProfilePicture has drawn and recycled the bitmap, so the next
                            // decode waits until this one is done.
                            new DispatchAdapter().Invoke(() =>
                            {
                                SetProfilePicture(senderId, profilePic);
                                _ProfileDecodeSemaphore.Release();
                            });
                        } else
                            _ProfileDecodeSemaphore.Release();
                    }
                }));
            }
        }

        /// <summary>
        /// A view-model callback that refreshes the current picture with animation, so a higher
        /// like count plays the heart.
        /// </summary>
        public void ReloadGalleryViews()
        {
            _Dispatcher.Invoke(() =>
                UpdateProfileDisplay(_ViewModel.CurrentIndex, _ViewModel.CurrentPicture, true)
            );
        }

        /// <summary>
        /// Sends the picture as an image/jpeg ACTION_SEND stream together with its object id.
        /// SetPackage limits the intent to this app's own package, so it is handled inside the app.
        /// </summary>
        public void PromptShareToGroup(Core.Model.DbObj obj, string blobPath)
        {
            var uri = Android.Net.Uri.Parse(String.Format("file://{0}", blobPath));
            var newIntent = new Intent(Intent.ActionSend);
            newIntent.SetType("image/jpeg");
            newIntent.PutExtra(Intent.ExtraStream, uri);
            newIntent.PutExtra("zaldaria.intent.extra.OBJECT_ID", obj.Id);
            newIntent.SetPackage(this.GetContext().PackageName);
            this.GetContext().StartActivity(newIntent);
        }

        /// <summary>
        /// The same send intent, but without a package and wrapped in a chooser, with a localized
        /// subject and text, so any app that accepts images can receive it.
        /// </summary>
        public void PromptOpenPictureWith(DbObj obj, string blobPath)
        {
            var uri = Android.Net.Uri.Parse(String.Format("file://{0}", blobPath));
            Intent newIntent = new Intent(Intent.ActionSend);
            newIntent.SetType("image/jpeg");
            newIntent.PutExtra(Intent.ExtraStream, uri);
            newIntent.PutExtra(Intent.ExtraSubject, Catalog.GetString("Picture from Omlet"));
            newIntent.PutExtra(Intent.ExtraText, Catalog.GetString("Picture sent from Omlet chat."));
            newIntent.PutExtra("zaldaria.intent.extra.OBJECT_ID", obj.Id);
            
            var chooserIntent = Intent.CreateChooser(newIntent, Catalog.GetString("Share Picture"));
            this.GetContext().StartActivity(chooserIntent);
        }

        public void FinishSwipeGallery()
        {
            Activity.Finish();
        }

        public void EditCurrentPicture()
        {
            EditCurrentImage(null);
        }

        public void MakeCurrentPictureSticker()
        {
            MakeCurrentImageSticker(null);
        }

        /// <summary>
        /// Discards the bitmap when the view is gone, the adapter is missing, or the current
        /// picture now has a different sender, which happens when the user swipes away while the
        /// thumbnail is loading.
        /// </summary>
        private void SetProfilePicture(long senderId, Bitmap profilePic)
        {
			var profileView = _ProfileImageView;
            if (profileView == null ||
                _PagerAdapter == null ||
                senderId != _ViewModel.CurrentPicture.SenderId)
            {
                profilePic.Recycle();
                return;
            }

            try
            {
                Paint paint = new Paint();
                Rect picRect = new Rect(0, 0, profilePic.Width, profilePic.Height);
                Rect imgRect = new Rect(0, 0, _RenderedProfile.Width, _RenderedProfile.Height);
                RectF imgRectF = new RectF(imgRect);
                // A rounded rectangle whose corner radius is half the side is a circle. The
                // division is on integers, so a side of 81 gives a radius of 40.
                float radius = (_RenderedProfile.Width)/2;
                paint.AntiAlias = true;
                _ProfileRenderCanvas.DrawARGB(0, 0, 0, 0);

                //let's draw the background
                paint.Color = Android.Graphics.Color.Argb(255, 42, 42, 42);
                _ProfileRenderCanvas.DrawRoundRect(imgRectF, radius, radius, paint);
                // SrcIn keeps the thumbnail only where the dark circle was drawn, and the
                // thumbnail is scaled from its own size into the square, which crops it to a
                // circle.
                paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.SrcIn));
                _ProfileRenderCanvas.DrawBitmap(profilePic, picRect, imgRect, paint);
            }
            catch (Java.Lang.OutOfMemoryError)
            {
                Logger.WriteLine(String.Format("out of memory on profile pic sz {0} x {1}", profilePic.Width, profilePic.Height));
            }

            // The bitmap is recycled in every branch because its pixels are now copied into
            // _RenderedProfile.
            profilePic.Recycle();
        }

        /// <summary>
        /// Attached only to the top bar's hide animation. When it ends, margins of one bar height
        /// take the place of the FillAfter offset, and the children of both bars are hidden. Both
        /// bars must have FrameLayout layout params, because the cast result is used without a null
        /// check.
        /// </summary>
        private class AnimateOutListener : Java.Lang.Object, Animation.IAnimationListener
        {
            private ViewGroup _TopBar;
            private ViewGroup _BottomBar;

            public AnimateOutListener(ViewGroup topBar, ViewGroup bottomBar)
            {
                _TopBar = topBar;
                _BottomBar = bottomBar;
            }

            public void OnAnimationEnd(Animation animation)
            {
				var topLp = _TopBar.LayoutParameters as FrameLayout.LayoutParams;
				var bottomLp = _BottomBar.LayoutParameters as FrameLayout.LayoutParams;
				topLp.BottomMargin = topLp.Height;
				bottomLp.TopMargin = bottomLp.Height;
				_TopBar.LayoutParameters = topLp;
				_BottomBar.LayoutParameters = bottomLp;
            	SetViewGroupChildViewsVisibility(_TopBar, ViewStates.Gone);
            	SetViewGroupChildViewsVisibility(_BottomBar, ViewStates.Gone);
            }

            public void OnAnimationRepeat(Animation animation)
            {
            }

            public void OnAnimationStart(Animation animation)
            {
            }
        }

        /// <summary>
        /// Attached to the bottom bar's show animation. The children become visible as the slide
        /// starts, and at the end the margins return to 0, which undoes AnimateOutListener.
        /// </summary>
        private class AnimateInListener : Java.Lang.Object, Animation.IAnimationListener
        {
            private ViewGroup _TopBar;
            private ViewGroup _BottomBar;

            public AnimateInListener(ViewGroup topBar, ViewGroup bottomBar)
            {
                _TopBar = topBar;
                _BottomBar = bottomBar;
            }

            public void OnAnimationEnd(Animation animation)
            {
				var topLp = _TopBar.LayoutParameters as FrameLayout.LayoutParams;
				var bottomLp = _BottomBar.LayoutParameters as FrameLayout.LayoutParams;
				topLp.BottomMargin = 0;
				bottomLp.TopMargin = 0;
				_TopBar.LayoutParameters = topLp;
				_BottomBar.LayoutParameters = bottomLp;
            }

            public void OnAnimationRepeat(Animation animation)
            {
            }

            public void OnAnimationStart(Animation animation)
            {
            	SetViewGroupChildViewsVisibility(_TopBar, ViewStates.Visible);
            	SetViewGroupChildViewsVisibility(_BottomBar, ViewStates.Visible);
            }
        }

    }

    
}
