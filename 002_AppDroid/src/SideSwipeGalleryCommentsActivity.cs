/*
 * Shows the comments and likes of one picture, chosen by an object id in the intent, over a dimmed
 * translucent background. The activity adds a CommentsFragment only when none exists under the
 * "comments" tag. NewInstance returns null when the picture cannot be read from shared storage,
 * and the activity then shows a toast and finishes. The fragment builds a
 * SideSwipeGalleryCommentsViewModel for that id and binds its controls to it. Between OnResume and
 * OnPause it attaches a list adapter and an update handler to the view model's comment list. Like,
 * unlike and send first pass the view model's access and deleted-picture checks. The nested
 * adapter draws each comment row, reusing inner text views and loading the sender's avatar
 * asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Graphics;

using Core;

namespace App.Droid
{
    /// <summary>
    /// AdjustResize lets the window shrink when the keyboard opens, and StateHidden keeps the
    /// keyboard closed unless the keyboard extra asks for it further down.
    /// </summary>
    [Activity(Label = "@string/Gallery", Theme = "@style/Theme.AppCompat.Light.Translucent.NoTitleBar", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class SideSwipeGalleryCommentsActivity : BaseActivity
    {
        public const string FragmentTagComments = "comments";
        public const string ExtraPictureObjId = "objId";
        public const string ShowKeyboard = "keyboard";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Title = Vernacular.Catalog.GetString("Gallery");
            SetContentView(Resource.Layout.CommentsView);

            var storyTop = FindViewById<View>(Resource.Id.frag_holder);
            // "#aa000000" is black with alpha 0xaa, about two thirds opaque, so the translucent
            // theme lets the previous screen show through darkened.
            storyTop.SetBackgroundColor(Color.ParseColor("#aa000000"));

           
            // The transaction is begun before it is known whether a fragment must be added, and it
            // is committed at the end even when nothing was added to it.
            FragmentTransaction transaction = FragmentManager.BeginTransaction();

            // Find the fragment by its tag
            CommentsFragment base_fragment = (CommentsFragment)FragmentManager.FindFragmentByTag(FragmentTagComments);
            if (base_fragment == null)
            {
                // Make new fragment to show this selection
                base_fragment = CommentsFragment.NewInstance(Intent.GetLongExtra(ExtraPictureObjId, -1));
                // Returning here, before Commit, leaves the transaction unused and closes the
                // screen.
                if (base_fragment == null)
                {
                    PlatformTasks.Toast(this, Vernacular.Catalog.GetString("Photos not available"), false);
                    Finish();
                    return;
                }
                transaction.Add(Resource.Id.frag_holder, base_fragment, FragmentTagComments);
                // OnBackPressed below finishes the activity directly, so the back key never pops
                // this back-stack entry.
                transaction.AddToBackStack(null);
            }

            bool showKeyboard = Intent.GetBooleanExtra(ShowKeyboard, false);

            if (showKeyboard)
            {
                // Overrides the StateHidden from the attribute when the caller asked for the
                // keyboard to be open.
                Window.SetSoftInputMode(SoftInput.StateVisible);
            }

            transaction.Commit();
        }

        public override void OnBackPressed()
        {
            Finish();
            // 0 means no enter animation for the screen underneath; only this activity fades out.
            OverridePendingTransition(0, Resource.Animation.feed_fadeout);
        }

        /// <summary>
        /// The fragment reads the picture in OnCreate, inflates and fills its controls in
        /// OnCreateView, and wires handlers in OnViewCreated, which OnDestroyView removes again.
        /// While resumed it keeps an adapter over the view model's comment list.
        /// </summary>
        private class CommentsFragment : ViewModelFragment, ISideSwipeGalleryCommentsViewContext, Core.Html.IContextProvider
        {
            public const string ArgumentPictureObjId = "objId";

            private ScaleAnimation _LikeAnimation;
            private AlphaAnimation _LikeAlphaAnimation;
            private RelativeLayout _CommentsContainer;
            private View _View;

            private View _BackButton;
            private View _SendButton;
            private EditText _TextInput;

            private FeedContentViews.LikeButtonView _LikeButton;
            private ImageView _LikeGrower;
            private TextView _LikeText;
            private HorizontalScrollView _LikesScrollView;

            private ListView _CommentsList;
            
            /// <summary>
            /// The interpolator and the 300 ms duration are shared by the scale and fade parts of
            /// the heart animation.
            /// </summary>
            private readonly IInterpolator AnimationInterpolator = new DecelerateInterpolator();
            private readonly long _AnimationDuration = 300;

            private SideSwipeGalleryCommentsViewModel _ViewModel;

            public CommentsFragment()
            {
            }

            /// <summary>
            /// Only the id goes into the arguments. A recreated fragment therefore reads the
            /// picture again in OnCreate, and null here tells the activity the picture is
            /// unavailable.
            /// </summary>
            public static CommentsFragment NewInstance(long picId)
            {
                FeedContentViewModel.FeedItemParameters pobj = null;
                try
                {
                    // Locking the shared Storage instance serializes this read with any other code
                    // that locks the same object; any exception is treated the same as not found.
                    lock (Core.App.Shared.Storage)
                    {
                        pobj = Core.App.Shared.Storage.App.GetObjAsType<FeedContentViewModel.FeedItemParameters>(picId);
                    }
                }
                catch { }  // this can fail some times when trying
                if (pobj == null)
                    return null;

                CommentsFragment fragment = new CommentsFragment();
                Bundle args = new Bundle();
                args.PutLong(ArgumentPictureObjId, picId);
                fragment.Arguments = args;
                return fragment;
            }

            public override void OnCreate(Bundle bundle)
            {
                base.OnCreate(bundle);

                long objId = Arguments.GetLong(ArgumentPictureObjId);

                FeedContentViewModel.FeedItemParameters pobj = null;
                try
                {
                    lock (Core.App.Shared.Storage)
                        pobj = Core.App.Shared.Storage.App.GetObjAsType<FeedContentViewModel.FeedItemParameters>(objId);
                }
                catch { }  // this can fail some times when trying
                
                
                // The view model is built before the check below because CheckChatExist is one of
                // its members.
                _ViewModel = new SideSwipeGalleryCommentsViewModel(objId);
            
                // When the picture or its chat is missing, the fragment leaves through the
                // activity's OnBackPressed, which finishes it, and the view model is never
                // registered.
                if (pobj == null || !_ViewModel.CheckChatExist(this))
                {
                    Activity.OnBackPressed();
                    return;
                }
                
                RegisterViewModel(_ViewModel);

            }

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                View root = inflater.Inflate(Resource.Layout.CommentsFragment, null);
                root.FindViewById<TextView>(Resource.Id.CommentsTitle).Text = _ViewModel.LocalizedComments;
                _CommentsContainer = root.FindViewById<RelativeLayout>(Resource.Id.comments_container);
                _BackButton = root.FindViewById<View>(Resource.Id.backButton);
                _SendButton = root.FindViewById<View>(Resource.Id.send_button);
                _TextInput = root.FindViewById<EditText>(Resource.Id.text_input);
                _TextInput.Hint = _ViewModel.LocalizedLeaveCommentHere;
                _CommentsList = root.FindViewById<ListView>(Resource.Id.commentList);
                root.FindViewById<TextView>(Resource.Id.no_comment).Text = _ViewModel.LocalizedNoComments;
                _CommentsList.ItemLongClick += OnCommentLongClick;
                _LikesScrollView = root.FindViewById<HorizontalScrollView>(Resource.Id.likes_scroll_view);
                _LikesScrollView.OverScrollMode = OverScrollMode.Never;
                _LikeButton = root.FindViewById<FeedContentViews.LikeButtonView>(Resource.Id.likeButton);
                _LikeGrower = root.FindViewById<ImageView>(Resource.Id.likeGrower);
                _LikeText = root.FindViewById<TextView>(Resource.Id.like_text);

                _View = root;

                // For a deleted picture, the hint explains why and the input is disabled, so no
                // comment can be typed.
                if (_ViewModel.AlertPictureDeleted(this))
                {
                    _TextInput.Hint = _ViewModel.LocalizedPictureHasBeenDeleted;
                    _TextInput.Enabled = false;
                }

                return root;
            }

            public override void OnViewCreated(View view, Bundle savedInstanceState)
            {
                base.OnViewCreated(view, savedInstanceState);

                // A tap likes; a long press opens the unlike prompt.
                _LikeButton.LongClick += OnUnlike;
                _LikeButton.Click += OnLike;

                _BackButton.Click += OnBack;
                _SendButton.Click += OnSend;

                _TextInput.TextChanged += OnTextChanged;
                _TextInput.EditorAction += OnTextDone;

                // Called once by hand to set the starting send-button icon; OnTextChanged never
                // reads its event argument, so null is fine.
                OnTextChanged(this, null);
            }

            public override void OnResume()
            {
                base.OnResume();

                // The adapter and the OnUpdate subscription live only from resume to pause. The
                // direct call then refreshes anything that changed while the fragment was paused.
                _CommentsList.Adapter = new CommentsListAdapter(_ViewModel._GalleryComents);
                _ViewModel._GalleryComents.OnUpdate += OnCommentsUpdated;
                OnCommentsUpdated(this, null);
            }

            public override void OnPause()
            {
                base.OnPause();

                _ViewModel._GalleryComents.OnUpdate -= OnCommentsUpdated;
                _CommentsList.Adapter = null;
            }

            public override void OnDestroyView()
            {
                base.OnDestroyView();

                // Removes every handler added in OnViewCreated, plus the item long-click handler
                // added in OnCreateView.
                _LikeButton.LongClick -= OnUnlike;
                _LikeButton.Click -= OnLike;
                _BackButton.Click -= OnBack;
                _SendButton.Click -= OnSend;
                _TextInput.TextChanged -= OnTextChanged;
                _TextInput.EditorAction -= OnTextDone;
                _CommentsList.ItemLongClick -= OnCommentLongClick;
            }

            private void OnCommentsUpdated(object sender, EventArgs e)
            {
                // PictureObj is wrapped in a one-item FeedPost so the post's like text, Id, like
                // count and self-liked flag can be reused for the like controls.
                var post = new FeedContentViewModel.FeedPost(new System.Collections.Generic.List<FeedContentViewModel.FeedItemParameters>(), null);
                post.Objects.Add(_ViewModel.PictureObj);

                _LikeText.TextFormatted = (Java.Lang.ICharSequence)Android.Text.Html.FromHtml(post.LikeTextSingleLine);

                _LikeButton.ObjectId = post.Id;
                _LikeButton.LikeCount = post.LikeCount;
                _LikeButton.SelfLiked = post.SelfLiked;

                // The CommentsView element is shown only for an empty list: 0 comments gives
                // Visible, 3 gives Gone.
                _View.FindViewById(Resource.Id.CommentsView).Visibility = _ViewModel._GalleryComents.Items.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
            }

            private void OnTextDone(object sender, TextView.EditorActionEventArgs e)
            {
                // Only the Send IME action submits; every other editor action is ignored.
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Send)
                {
                    OnSend(sender, e);
                }
            }

            private void OnTextChanged(object sender, Android.Text.TextChangedEventArgs e)
            {
                // Without an owned identity the send icon is never updated.
                if (!_ViewModel.HasOwnedIdentity) return;

                if (_ViewModel.AlertPictureDeleted(this))
                {
                    _TextInput.Enabled = false;
                    _SendButton.SetBackgroundResource(Resource.Drawable.CommentsPinIcon);
                    return;
                }

                // Empty input shows the pin icon and any text shows the send icon. Whitespace-only
                // text also shows send, though OnSend will not send it.
                if (string.IsNullOrEmpty(_TextInput.Text))
                    _SendButton.SetBackgroundResource(Resource.Drawable.CommentsPinIcon);
                else
                    _SendButton.SetBackgroundResource(Resource.Drawable.CommentsSend);
            }

            private void OnSend(object sender, EventArgs e)
            {
                if (_ViewModel.AlertForNoAccess(this)) return;
                if (_ViewModel.AlertPictureDeleted(this)) return;

                string text = _TextInput.Text;
                if (!String.IsNullOrWhiteSpace(text))
                {
                    _ViewModel.SendComment(text);
                }

                // The field is cleared after every accepted tap, including whitespace-only input
                // that was not sent.
                _TextInput.Text = string.Empty;
            }

            public void CopyTextToClipboard(string text)
            {
                // Before Honeycomb only the text-based ClipboardManager exists. Later versions set
                // a plain-text ClipData with an empty label.
                if (Build.VERSION.SdkInt < BuildVersionCodes.Honeycomb) // < Honeycomb
                {
                    var clipboard = (Android.Text.ClipboardManager)Activity.GetSystemService(Context.ClipboardService);
                    clipboard.Text = (text);
                }
                else
                {
                    var clipboard = (Android.Content.ClipboardManager)Activity.GetSystemService(Context.ClipboardService);
                    var clip = Android.Content.ClipData.NewPlainText(string.Empty, text);
                    clipboard.PrimaryClip = clip;
                }
            }

            private void OnCommentLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
            {
                // the list can change between the click event and this handler
                if (e.Position >= _ViewModel._GalleryComents.Items.Count) return;

                var comment = _ViewModel._GalleryComents.Items[e.Position];
                _ViewModel.PromptCommentActions(this, comment);
            }

            private void OnBack(object sender, EventArgs e)
            {
                Activity.OnBackPressed();
            }

            /// <summary>
            /// Places _LikeGrower exactly over the like button. It then scales from 1 to 1.75
            /// around its center while fading from 1 to 0 over 300 ms; FillAfter keeps the faded
            /// end state. The IsAdded check skips it when the fragment is detached, and nothing
            /// runs below Honeycomb.
            /// </summary>
            void AnimateHeart()
            {
                if (!IsAdded)
                    return;

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                {

                    DisplayMetrics metrics = new DisplayMetrics();
                    Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);

                    // Everything not covered by the container is counted as lying above it: a
                    // 1920-pixel display with a 1845-pixel container gives 75. Subtracting that
                    // from the window Y turns it into a container-relative top margin.
                    int statusBarHeight = metrics.HeightPixels - _CommentsContainer.MeasuredHeight;

                    int[] location = new int[2];
                    _LikeButton.GetLocationInWindow(location);
                    RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(_LikeButton.Width, _LikeButton.Height);
                    layoutParams.LeftMargin = location[0];
                    layoutParams.TopMargin = location[1] - statusBarHeight;
                    _LikeGrower.LayoutParameters = layoutParams;
                    _LikeGrower.Alpha = 1;

                    // The pivot is the button's center, so a 96×96 button pivots at (48, 48) and
                    // grows to 168×168.
                    _LikeAnimation = new ScaleAnimation(1f, 1.75f, 1f, 1.75f, (float)_LikeButton.Width / 2, (float)_LikeButton.Height / 2);
                    _LikeAnimation.Duration = _AnimationDuration;
                    _LikeAnimation.Interpolator = AnimationInterpolator;
                    _LikeAnimation.Initialize(_LikeButton.Width, _LikeButton.Height, _CommentsContainer.Width, _CommentsContainer.Height);

                    _LikeAlphaAnimation = new AlphaAnimation(1, 0);
                    // Passing true makes the scale and alpha parts share the set's interpolator.
                    AnimationSet animation = new AnimationSet(true);
                    animation.Interpolator = AnimationInterpolator;
                    animation.Duration = _AnimationDuration;
                    animation.AddAnimation(_LikeAnimation);
                    animation.AddAnimation(_LikeAlphaAnimation);
                    animation.FillAfter = true;

                    _LikeGrower.StartAnimation(animation);
                }
            }

            private async void OnLike(object sender, EventArgs e)
            {
                // Either check may show an alert and stop here; only when neither fires does the
                // heart animate and the view model record the like.
                if (_ViewModel.AlertForNoAccess(this)) return;
                if (_ViewModel.AlertPictureDeleted(this)) return;

                AnimateHeart();
                _ViewModel.OnLike();
            }

            private async void OnUnlike(object sender, View.LongClickEventArgs e)
            {
                if (_ViewModel.AlertForNoAccess(this)) return;
                if (_ViewModel.AlertPictureDeleted(this)) return;
                // An exception escaping an async void handler would be rethrown on the UI thread's
                // context, so prompt failures are swallowed here.
                try
                {
                    await _ViewModel.PromptUnlikePicture(this);
                }
                catch { }
            }

            /// <summary>
            /// Rows reuse convertView and a ViewHolder kept in its Tag. Each row's single inner
            /// content view is swapped through a shared recycler.
            /// </summary>
            private class CommentsListAdapter : ViewModelListAdapter<FeedContentViewModel.FeedItemParameters>
            {
                private const bool AutoLink = true;
                private readonly FeedContentViews.ViewRecycler _Recycler = new FeedContentViews.ViewRecycler();

                public CommentsListAdapter(ViewModelList<FeedContentViewModel.FeedItemParameters> comments)
                    : base(comments)
                {
                }

                public override View GetView(int position, View convertView, ViewGroup parent)
                {
                    FeedContentViewModel.FeedItemParameters obj = this.Items[position];
                    ViewHolder holder;
                    ViewGroup view;
                    bool viewValid = false;
                    if (convertView == null)
                    {
                        var inflater = ((Android.App.Activity)parent.Context).LayoutInflater;
                        view = (ViewGroup)inflater.Inflate(Resource.Layout.llListItemComment, null);

                        holder = new ViewHolder
                        {
                            CancellationSource = new System.Threading.CancellationTokenSource(),
                            Name = view.FindViewById<TextView>(Resource.Id.name),
                            Avatar = view.FindViewById<RoundedImageView>(Resource.Id.avatarview),
                            Time = view.FindViewById<TextView>(Resource.Id.LikeTime),
                            Content = view.FindViewById<ViewGroup>(Resource.Id.content),
                        };
                        view.Tag = holder;
                    }
                    else
                    {
                        view = (ViewGroup)convertView;
                        holder = (ViewHolder)convertView.Tag;
                        
                        // A reused row keeps its avatar only if it shows the same comment and
                        // sender thumbnail hash and its load was not cancelled. Otherwise the
                        // pending load is cancelled and a fresh token source is used for the new
                        // one.
                        if (holder.Id == obj.Id && CommonUtils.ByteArraysEqual(holder.ThumbnailHash, obj.Sender.ThumbnailHash) && !holder.CancellationSource.IsCancellationRequested)
                        {
                            viewValid = true;
                        }
                        else
                        {
                            holder.CancellationSource.Cancel();
                            holder.CancellationSource = new System.Threading.CancellationTokenSource();
                        }

                        // remove old inner view, recycling it
                        View inner = holder.Content.GetChildAt(0);

                        _Recycler.RecycleGenericViewWithType(obj.Type, inner);
                        holder.Content.RemoveAllViews();
                    }

                    holder.Id = obj.Id;
                    holder.Name.Text = obj.Sender.Name;
                    holder.Time.Text = obj.DisplayDate;

                    // get new inner view and add it
                    View innerView = null;
                    // Only items whose Type is "comment" get a text view.
                    if (obj.Type == "comment")
                        innerView = GetInnerTextView(holder.Content, obj);
                    holder.Content.AddView(innerView);

                    // The avatar is reloaded only for new rows or rows whose identity or thumbnail
                    // changed.
                    if (!viewValid)
                    {
                        holder.ThumbnailHash = obj.Sender.ThumbnailHash;
                        LoadThumbnail(view, holder, obj);
                    }

                    return view;
                }
                
                /// <summary>
                /// Captures the row's comment id and checks it against the view's current holder
                /// both before and after the await. If the row was reused for another comment
                /// meanwhile, the bitmap is released and not shown. Cancellation and any other
                /// error end silently.
                /// </summary>
                private async void LoadThumbnail(ViewGroup view, ViewHolder holder, FeedContentViewModel.FeedItemParameters obj)
                {
                    try
                    {
                        long objId = holder.Id;
                        int size = holder.Avatar.LayoutParameters.Width;
                        // Layout widths can be the negative MATCH_PARENT (-1) or WRAP_CONTENT (-2)
                        // constants, so any non-positive width falls back to 42 dip.
                        if (size <= 0) size = PlatformUtils.ConvertDipToPix(42);

                        if (objId != ((ViewHolder)view.Tag).Id)
                            return;

                        OmletBitmapLoader.CachedBitmap bitmap = await OmletBitmapLoader.GetProfileBitmapAsync(view.Context, obj.Sender.ThumbnailHash, size, holder.CancellationSource.Token);

                        if (objId != ((ViewHolder)view.Tag).Id)
                        {
                            bitmap.ReleaseReference();
                            return;
                        }

                        holder.Avatar.ImageBitmap = bitmap.Bitmap;

                    }
                    catch { }
                }

                private View GetInnerTextView(ViewGroup parent, Core.Model.DbObj post)
                {
                    // A recycled "text" view is reused when available; otherwise a new white,
                    // 12-size, auto-linking TextView is made.
                    TextView view = (TextView)_Recycler.GetGenericViewForType("text");
                    if (view == null)
                    {
                        view = new TextView(parent.Context);
                        view.LayoutParameters = new AbsListView.LayoutParams(AbsListView.LayoutParams.WrapContent, AbsListView.LayoutParams.WrapContent);
                        view.SetTextColor(Android.Graphics.Color.White);
                        view.TextSize = 12;
                        view.AutoLinkMask = Android.Text.Util.MatchOptions.All;
                       
                    }
                    Android.Text.Util.Linkify.AddLinks(view, Android.Text.Util.MatchOptions.All);
                    string text = post.Text;
                    // A "/me " prefix, in any letter case, is replaced by the sender's name. With
                    // Name "A" and text "/Me waves", Substring(4) drops the four prefix
                    // characters, giving "A waves".
                    if (text != null && text.StartsWith("/me ", StringComparison.OrdinalIgnoreCase))
                    {
                        text = String.Format("{0} {1}", post.Name, text.Substring(4));
                    }
                    view.Text = text;

                    return view;
                }

                /// <summary>
                /// Deriving from Java.Lang.Object lets the holder be stored in an Android View's
                /// Tag.
                /// </summary>
                private class ViewHolder : Java.Lang.Object
                {
                    public long Id { get; set; }
                    public System.Threading.CancellationTokenSource CancellationSource { get; set; }
                    public RoundedImageView Avatar { get; set; }
                    public TextView Name { get; set; }
                    public TextView Time { get; set; }
                    public ViewGroup Content { get; set; }

                    /// <summary>
                    /// Hash of the sender thumbnail last requested for this row, compared against
                    /// the item when the row is reused.
                    /// </summary>
                    public byte[] ThumbnailHash { get; set; }
                }
            }


        }

    }

}
