/*
 * Runs a GIF search screen that shows results in a grid and lets the user preview one in a dialog
 * and post it to a feed. Pressing Enter, or the fragment becoming visible with a query from the
 * host activity, calls DoSearch. DoSearch shows a loading overlay, hands the text to the view
 * model and saves new keywords to preferences. The view model then calls UpdateImages, which
 * builds the grid items and gives every item in a row the same height. Tapping an item opens a
 * dialog that shows the thumbnail at once while the full GIF downloads in the background. One
 * cancellation source is shared by the download, the Send button and the dialog's dismissal.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Core;
using Core.CoreShared.ImageSearch;
using Core.Html;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Vernacular;

namespace App.Droid
{
	public class GifSearchFragment : ViewModelFragment, GifSearchViewModel.INativeBinding, View.IOnKeyListener, IContextProvider
	{
        /// <summary>
        /// Sizes are converted from dip to pixels once, when the type is first used.
        /// THUMBNAIL_WIDTH sets the grid column width, THUMBNAIL_HEIGHT is the size passed to the
        /// bitmap tracker, and DIALOG_WIDTH is the preview width in the post dialog.
        /// </summary>
        public static int THUMBNAIL_HEIGHT = PlatformUtils.ConvertDipToPix(180);
        public static int THUMBNAIL_WIDTH = PlatformUtils.ConvertDipToPix(150);
        public static int DIALOG_WIDTH = PlatformUtils.ConvertDipToPix(200);
        /// <summary>
        /// The two first-time keys are saved as false once the matching guide overlay is tapped
        /// inside its spotlight. The history key holds the keyword list as JSON.
        /// </summary>
        static String PREF_KEY_FIRST_LAUNCHED = "FirstGifSearchLaunched";
        static String PREF_KEY_FIRST_SEARCHEDED = "FirstGifSearchSearched";
        static String PREF_KEY_SEARCH_HISTORY = "GifSearchHistory";

        public GifSearchFragment(IMediaSearchParent parent)
        {
            _Parent = parent;
        }

        /// <summary>
        /// This constructor leaves _Parent null.
        /// </summary>
        public GifSearchFragment()
        {

        }

        /// <summary>
        /// Read from Arguments in OnCreate, defaulting to 0. It is passed to the view model and to
        /// SendTextToFeed when a link is sent instead of the file.
        /// </summary>
        long _FeedId;
        /// <summary>
        /// Holds the last value given to SetMenuVisibility. OnStart re-runs the stored query only
        /// when it is true.
        /// </summary>
        bool _IsVisible;
        AutoCompleteTextView _SearchBox;
        ImageView clearKeywordImage;
        /// <summary>
        /// In-memory copy of the saved keyword list. DoSearch appends to it and skips exact
        /// repeats.
        /// </summary>
        List<string> keywordHistory;
        GifSearchViewModel _Provider;
        IMediaSearchParent _Parent;
        GridViewCompat _GifGridView;
        FrameLayout loadingLayout;
        /// <summary>
        /// Backs the grid adapter. UpdateImages replaces its Items, and ItemClicked and
        /// guideView2Touched index into those Items by position.
        /// </summary>
        ViewModelList<SimpleImageItem> _ImagesViewModelList;
        /// <summary>
        /// Buffer that UpdateImages clears, refills and then assigns to _ImagesViewModelList.Items.
        /// </summary>
        List<SimpleImageItem> _imageItems;
        /// <summary>
        /// Bitmap loader shared by the grid adapter and the dialog preview. Its OnStart, OnStop and
        /// OnDestroyView calls follow the fragment's lifecycle.
        /// </summary>
        OmletBitmapTracker _Tracker;


        // Dialog-related OBJECTS
        Dialog PostImageDialog;
        PureGifImageView gifImageView;
        Button PostButton;
        Button CancelButton;
        ProgressBar dialogLoading;
        String PostDialogTitleText;

        GuideView guideView1;
        GuideView guideView2;

        /// <summary>
        /// Arguments must be set before the fragment is created, or the GetLong call fails on null.
        /// The feed id is read before the view model is built because the view model takes it.
        /// </summary>
        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _FeedId = Arguments.GetLong("zaldaria.intent.extra.FEED_ID", 0);
            _Provider = new GifSearchViewModel(this, this._FeedId);
            RegisterViewModel(_Provider);

            _ImagesViewModelList = new ViewModelList<SimpleImageItem>(null);
            RegisterViewModel(_ImagesViewModelList);
            _imageItems = new List<SimpleImageItem>();
            _Tracker = new OmletBitmapTracker();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			View view = inflater.Inflate(Resource.Layout.gif_search, null);
			
            _SearchBox = view.FindViewById<AutoCompleteTextView>(Resource.Id.gif_search_edit);
            _SearchBox.Hint = Catalog.GetString("Search for GIF");
            _SearchBox.SetOnKeyListener(this);

            // When no history is saved, an empty list is used and no adapter is attached until the
            // first new keyword is added.
            String loadHistory = AppPreferences.Load().Get<String>(PREF_KEY_SEARCH_HISTORY, null);

            if (loadHistory != null)
            {
                keywordHistory = JsonUtils.DeserializeObject<List<String>>(loadHistory);
                ArrayAdapter<String> adapter = new ArrayAdapter<String>(Activity,
                        Android.Resource.Layout.SimpleListItem1,
                        keywordHistory);

                _SearchBox.Adapter = adapter;
            }
            else
            {
                keywordHistory = new List<String>();
            }

            // A value of 1 makes matching history appear after a single typed character.
            _SearchBox.Threshold = 1;//minimum length to start drop-down

            clearKeywordImage = view.FindViewById<ImageView>(Resource.Id.gif_clear_keyword_image);
            clearKeywordImage.Click += ClearKeywordClicked;

			_GifGridView = view.FindViewById<GridViewCompat>(Resource.Id.gif_grid);
			_GifGridView.SetColumnWidth(THUMBNAIL_WIDTH);

            _GifGridView.ItemClick += this.ItemClicked;
            _GifGridView.Adapter = new SimpleImageViewAdapter(_ImagesViewModelList, _Tracker, true);

			// The tile background repeats on both axes behind the grid.
			Bitmap bitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.moblink_bg);
			BitmapDrawable drawable = new BitmapDrawable(bitmap);
			drawable.SetTileModeXY(Shader.TileMode.Repeat, Shader.TileMode.Repeat);
			_GifGridView.SetBackgroundDrawable(drawable);

            PostDialogTitleText = Catalog.GetString("Send GIF");

            loadingLayout = view.FindViewById<FrameLayout>(Resource.Id.gif_provider_loading_layout);
            loadingLayout.VerticalScrollBarEnabled = false;

            // The keyboard opens with the screen. DoSearch hides it, and the automatic search
            // paths switch the mode to StateAlwaysHidden.
            Activity.Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);

			return view;
        }

        /// <summary>
        /// Fires for every touch on the overlay. The RectF has zero size at the touch point, so
        /// Contains acts as a point-in-spotlight test. Only a touch inside the spotlight removes
        /// the overlay, opens the keyboard and stores the flag as false.
        /// </summary>
        void guideView1Touched(object sender, View.TouchEventArgs e)
        {
            if (guideView1 != null && guideView1.SpotLightRect.Contains(new RectF(e.Event.GetX(), e.Event.GetY(), e.Event.GetX(), e.Event.GetY())))
            {
                guideView1.Touch -= guideView1Touched;
                ViewGroup parentView = Activity.FindViewById(Android.Resource.Id.Content) as ViewGroup;
                parentView.RemoveView(guideView1);

                //set-up for typing
                InputMethodManager inputmanager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                inputmanager.ShowSoftInput(_SearchBox, ShowFlags.Implicit);

                AppPreferences pref = AppPreferences.Load();
                pref.Edit().Set<bool>(PREF_KEY_FIRST_LAUNCHED, false).Save();
            }
        }

        void guideView2Touched(object sender, View.TouchEventArgs e)
        {
            // A touch inside this spotlight opens the post dialog for Items[0], so at least one
            // result must be loaded by then.
            if (guideView2 != null && guideView2.SpotLightRect.Contains(new RectF(e.Event.GetX(), e.Event.GetY(), e.Event.GetX(), e.Event.GetY())))
            {
                guideView2.Touch -= guideView2Touched;
                ViewGroup parentView = Activity.FindViewById(Android.Resource.Id.Content) as ViewGroup;
                parentView.RemoveView(guideView2);

                ShowPostDialogWithImage(_ImagesViewModelList.Items[0]);

                AppPreferences pref = AppPreferences.Load();
                pref.Edit().Set<bool>(PREF_KEY_FIRST_SEARCHEDED, false).Save();
            }
        }

        /// <summary>
        /// After a configuration change, guideView1 is removed and added back with its spotlight
        /// fitted to the new screen width. guideView2 waits for the grid's next global layout,
        /// because its spotlight depends on the first cell's width after relayout.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            if (guideView1 != null)
            {
                ViewGroup parentView = Activity.FindViewById<ViewGroup>(Android.Resource.Id.Content);
                for (int i = 0; i < parentView.ChildCount; i++)
                {
                    if (parentView.GetChildAt(i).Equals(guideView1))
                    {
                        parentView.RemoveViewAt(i);
                        UpdateGuideView1(newConfig);
                    }
                }
            }
            if (guideView2 != null)
            {
                ViewTreeObserver observer = _GifGridView.ViewTreeObserver;
                observer.GlobalLayout += UpdateGuideView2;
            }
            base.OnConfigurationChanged(newConfig);
        }

        void UpdateGuideView1(Android.Content.Res.Configuration config)
        {
            DisplayMetrics metrics = new DisplayMetrics();
            Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
            //set-up first-time tutorial
            guideView1.SpotLightRect.Right = PlatformUtils.ConvertDipToPix(config.ScreenWidthDp) - PlatformUtils.ConvertDipToPix(5); //hardcoded

            // The overlay is added full-screen, sized from the current display metrics.
            Activity.AddContentView(guideView1,
                new ViewGroup.LayoutParams(metrics.WidthPixels,
                    metrics.HeightPixels));
        }

        /// <summary>
        /// Runs on a global layout pass and unsubscribes itself at the end, so it acts once per
        /// configuration change.
        /// </summary>
        void UpdateGuideView2(object sender, EventArgs e)
        {
            ViewGroup parentView = Activity.FindViewById<ViewGroup>(Android.Resource.Id.Content);
            for (int i = 0; i < parentView.ChildCount; i++)
            {
                if (parentView.GetChildAt(i).Equals(guideView2))
                {
                    parentView.RemoveViewAt(i);

                    DisplayMetrics metrics = new DisplayMetrics();
                    Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
                    //set-up first-time tutorial
                    guideView2.SpotLightRect.Right = _GifGridView.GetChildAt(0).Width;

                    Activity.AddContentView(guideView2,
                        new ViewGroup.LayoutParams(metrics.WidthPixels,
                            metrics.HeightPixels));
                }
            }
            ViewTreeObserver observer = _GifGridView.ViewTreeObserver;
            observer.GlobalLayout -= UpdateGuideView2;
        }

        public void Dismiss()
        {
            // Finishes the whole host activity, not just this fragment.
            Activity.Finish();
        }

        public override void OnDestroy()
        {
            // Detaches the handlers attached in OnCreateView and to the guide views, then tells
            // the tracker the view is gone.
            _GifGridView.ItemClick -= this.ItemClicked;
            clearKeywordImage.Click -= ClearKeywordClicked;
            if (guideView1 != null)
            {
                guideView1.Touch -= guideView1Touched;
            }
            if (guideView2 != null)
            {
                guideView2.Touch -= guideView2Touched;
            }
            _Tracker.OnDestroyView();
            base.OnDestroy();
        }

        public override void OnStart()
        {
            base.OnStart();
            _Tracker.OnStart();
            // When the fragment is visible on start, the query that DoSearch stored in Arguments
            // is run again if the search box holds something else.
            if (_IsVisible)
            {
                String s = Arguments.GetString("query");
                if (!_SearchBox.Text.Equals(s))
                {
                    _SearchBox.Text = s;
                    _SearchBox.SetSelection(s.Length);
                    Activity.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
                    DoSearch();
                }
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            _Tracker.OnStop();
        }

        /// <summary>
        /// The order of steps matters. The loading overlay shown here is hidden by UpdateImages.
        /// The query goes into Arguments so OnStart can compare against it. The adapter is rebuilt
        /// only when a keyword is new, so the dropdown includes it.
        /// </summary>
        void DoSearch()
        {
            _SearchBox.DismissDropDown();
            Activity.RunOnUiThread(() => { loadingLayout.Visibility = ViewStates.Visible; });
            _Provider.Search(_SearchBox.Text);
            Arguments.PutString("query", _SearchBox.Text);
            InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(_SearchBox.WindowToken, HideSoftInputFlags.None);
            // List.Contains compares strings exactly and case-sensitively, so "cats" and "Cats"
            // are both stored.
            if (!keywordHistory.Contains(_SearchBox.Text))
            {
                keywordHistory.Add(_SearchBox.Text);

                String saveHistory = JsonUtils.SerializeObject(keywordHistory);
                AppPreferences.Load().Edit().Set<String>(PREF_KEY_SEARCH_HISTORY, saveHistory).Save();

                _SearchBox.Adapter = new ArrayAdapter<String>(Activity,
                Android.Resource.Layout.SimpleListItem1,
                keywordHistory);
            }
        }

        public override void SetMenuVisibility(bool visible) 
        {
            base.SetMenuVisibility(visible);
            _IsVisible = visible;
            // Before the fragment is attached, Activity is null, so only the visibility flag is
            // recorded.
            if (Activity == null)
            {
                return;
            }

            if (visible)
            {
                string query = null;
                // Any host that is not a ComboMediaSearchActivity is cast to GifSearchActivity.
                // The search runs only for a non-empty query that differs from the box text.
                if (Activity is ComboMediaSearchActivity)
                {
                    query = (Activity as ComboMediaSearchActivity).Text;
                }
                else
                {
                    query = (Activity as GifSearchActivity).Text;
                }
                if (query != null && query.Length > 0 && !_SearchBox.Text.Equals(query))
                {
                    _SearchBox.Text = query;
                    _SearchBox.SetSelection(query.Length);
                    Activity.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
                    DoSearch();
                }
            }
        }

        // KEYBOARD-RELATED FUNCTIONS
        public bool OnKey(View v, Keycode keyCode, KeyEvent e)
        {
            // Only a key-down Enter with non-empty text searches. The text is then written back to
            // the host activity, and true consumes the key. Every other key returns false, so
            // normal typing goes through.
            if (e.Action == KeyEventActions.Down && keyCode == Keycode.Enter)
            {
                if (!String.IsNullOrEmpty(_SearchBox.Text))
                {
                    DoSearch();
                    if (Activity is ComboMediaSearchActivity)
                    {
                        (Activity as ComboMediaSearchActivity).Text = _SearchBox.Text;
                    }
                    else
                    {
                        (Activity as GifSearchActivity).Text = _SearchBox.Text;
                    }
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Wraps a C# Action as a Java dismiss listener so a lambda can be passed to
        /// SetOnDismissListener.
        /// </summary>
        sealed class OnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
        {
            readonly Action action;
            public OnDismissListener(Action action) { this.action = action; }
            public void OnDismiss(IDialogInterface dialog) { this.action(); }
        }

        // DIALOG FUNCTIONS
        async void ShowPostDialogWithImage(SimpleImageItem image)
        {
            // Cancel download, once Dialog closes

            var cancellationSource = new CancellationTokenSource();

            PostImageDialog = null;
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(Activity);

            int DIALOG_LAYOUT_ID = Resource.Layout.gif_search_dialog;

            PostImageDialog = dialogBuilder.SetView(Activity.LayoutInflater.Inflate(DIALOG_LAYOUT_ID, null))
                    .SetTitle(PostDialogTitleText).Create();

            // Show must come before FindViewById, because an AlertDialog builds its content views
            // only when it is shown.
            Activity.RunOnUiThread(() => PostImageDialog.Show());

            PostButton = PostImageDialog.FindViewById<Button>(Resource.Id.gif_search_dialog_post_button);
            PostButton.Text = Catalog.GetString("Send");

            CancelButton = PostImageDialog.FindViewById<Button>(Resource.Id.cancel_button);
            CancelButton.Text = Catalog.GetString("Cancel");

            gifImageView = PostImageDialog.FindViewById<PureGifImageView>(Resource.Id.soft_keyboard_image);

            // Height over width of the thumbnail. For example, a 100x50 thumbnail gives 0.5, so
            // the preview is DIALOG_WIDTH pixels wide and half that tall.
            var ratio = (float)image.ThumbnailHeight / image.ThumbnailWidth;


            gifImageView.LayoutParameters.Width = DIALOG_WIDTH;
            gifImageView.LayoutParameters.Height = (int)(DIALOG_WIDTH * ratio);
            gifImageView.SetScaleType(ImageView.ScaleType.CenterCrop);
            // The tracker loads the small static thumbnail as a placeholder while the full GIF
            // downloads. It gets its own token, so closing the dialog does not cancel it. On
            // failure the image is cleared.
            _Tracker.GetBitmapFromUrl(image.ThumbnailUrl, image.ThumbnailReferrerUrl, THUMBNAIL_HEIGHT, BlobFilter.LongEdge, new CancellationToken(),
            (b, initial) =>
            {
                gifImageView.SetImageBitmap(b);
                return true;
            }, () => { gifImageView.SetImageResource(0); });

            //loading
            dialogLoading = PostImageDialog.FindViewById<ProgressBar>(Resource.Id.gif_dialog_progressbar);
            dialogLoading.Visibility = ViewStates.Visible;

            // Runs off the UI thread. Above 0x400000 bytes (4,194,304), the user is asked to send
            // the URL as text instead, and declining returns with the dialog still open. A null
            // ImageSize, meaning no Content-Length, makes the comparison false, so the bytes are
            // posted.
            PostButton.Click += (sender_post, e_post) => {
                Task.Run(async () =>
                {
                    if (gifImageView.ImageSize > 0x400000) // 4MB in Bytes
                    {
                        if (await PlatformTasks.ConfirmationDialog(this, null, Catalog.GetString("The image file is too large.\nSend link instead?"), "Cancel", "OK", false, null))
                        {
                            Sendable.SendTextToFeed(image.OriginalImageUrl, _FeedId, this);
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // POST the Image byte[]
                        _Provider.PostGIF(image.OriginalImageUrl,
                            image.OriginalImageReferrerUrl,
                            gifImageView.getGifBytes());
                    }

                    // Stops any download still running before the activity closes.
                    cancellationSource.Cancel();
                    cancellationSource.Dispose();

                    // The UI changes are marshalled to the UI thread. Result.Ok is set before
                    // Finish, so the caller receives it.
                    Activity.RunOnUiThread(() =>
                    {
                        dialogLoading.Visibility = ViewStates.Visible;
                        PostButton.Enabled = false;

                        // Post Result_OK for activity
                        Activity.SetResult(Result.Ok);
                        Activity.Finish();
                    });
                });
            };

            CancelButton.Click += (sender_post, e_post) => {
                PostImageDialog.Dismiss();
            };

            // Covers both the Cancel button and any other dismissal. It releases the GIF view and
            // cancels the download, so UpdateSingleGifImageAsync stops at its next token check.
            PostImageDialog.SetOnDismissListener(new OnDismissListener(() =>
            {
                gifImageView.Cleanup();
                PostImageDialog.Hide();
                cancellationSource.Cancel();
                cancellationSource.Dispose();
            }));

            // Send stays disabled, with no size known, until UpdateSingleGifImageAsync has read
            // the response headers.
            PostButton.Enabled = false;
            gifImageView.ImageSize = null;


            // The download runs on the thread pool. Its 0 or -1 result is not used here.
            await Task.Run(async () => await UpdateSingleGifImageAsync(image, cancellationSource.Token));
        }

        /// <summary>
        /// Returns 0 on success and -1 on cancellation or any other error. ResponseHeadersRead lets
        /// Content-Length be read, and Send enabled, before the body arrives. The token is checked
        /// between steps so a dismissed dialog is not given the bytes.
        /// </summary>
        async Task<int> UpdateSingleGifImageAsync(SimpleImageItem gif, CancellationToken cancellationToken)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, gif.OriginalImageUrl);
                if (!String.IsNullOrEmpty(gif.OriginalImageReferrerUrl))
                {
                    // The Referer header is added only when a referrer URL is present.
                    request.Headers.Referrer = new System.Uri(gif.OriginalImageReferrerUrl);
                }

                cancellationToken.ThrowIfCancellationRequested();
                HttpResponseMessage response = await new HttpClient().SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

                cancellationToken.ThrowIfCancellationRequested();
                gifImageView.ImageSize = response.Content.Headers.ContentLength;
                Activity.RunOnUiThread(() => PostButton.Enabled = true);

                byte[] result = await response.Content.ReadAsByteArrayAsync();
                    
                cancellationToken.ThrowIfCancellationRequested();
                gifImageView.SetGifBytes(result);
                // The spinner is hidden only after the bytes are set. On error or cancellation it
                // stays visible.
                Activity.RunOnUiThread(() => dialogLoading.Visibility = ViewStates.Invisible);
            }

            catch (OperationCanceledException)
            {
                return -1;
            }

            catch (Exception)
            {
                return -1;
            }
            return 0;
        }

        // MODIFIES: _ImagesViewModelList.Items
        public void UpdateImages(List<PreparedGIF> images, String message)
        {
            // Only the overlay, scroll and toast changes go to the UI thread. The item list is
            // built on whatever thread the view model calls from.
            Activity.RunOnUiThread(() =>
            {
                loadingLayout.Visibility = ViewStates.Gone;
                _GifGridView.SmoothScrollToPosition(0);
                // The view model's word on an empty result (none found, or no connection).
                if (message != null)
                    Toast.MakeText(Activity, message, ToastLength.Long).Show();
            });

            _imageItems.Clear();
            foreach (PreparedGIF item in images)
            {
                SimpleImageItem imageItem = new SimpleImageItem();
                imageItem.ThumbnailUrl = item.StaticURL;
                imageItem.ThumbnailReferrerUrl = item.StaticReferrerURL;
                imageItem.ThumbnailWidth = item.ThumbWidth;
                imageItem.ThumbnailHeight = item.ThumbHeight;
                imageItem.OriginalImageUrl = item.URL;
                imageItem.OriginalImageReferrerUrl = item.ReferrerURL;

                // Fit width of grid, Get ratio
                imageItem.DisplayWidth = _GifGridView.ColumnWidth;
                // Scales the thumbnail to the column width. For example, a 100x80 thumbnail in a
                // 300-pixel column gives a ratio of 3 and a display height of 240.
                var ratio = (float)imageItem.DisplayWidth / imageItem.ThumbnailWidth;
                imageItem.DisplayHeight = (int)(imageItem.ThumbnailHeight * ratio);

                _imageItems.Add(imageItem);
            }

            // Negating CompareTo sorts the widest thumbnails first.
            _imageItems.Sort(delegate(SimpleImageItem x, SimpleImageItem y) 
            {
                return -x.ThumbnailWidth.CompareTo(y.ThumbnailWidth);
            });
            // Each run of NumColumns consecutive items forms one grid row, and every item in it
            // takes the row's tallest DisplayHeight. For example, with two columns, heights 240
            // and 300 both become 300. In a last, partial row, only the items present are counted
            // and changed.
            for (int i = 0; i < _imageItems.Count; i += _GifGridView.NumColumns)
            {
                int max = 0;
                for (int j = 0; j < _GifGridView.NumColumns; j++)
                {
                    if (j == 0)
                    {
                        max = _imageItems[i + j].DisplayHeight;
                    }

                    if (i + j < _imageItems.Count && _imageItems[i + j].DisplayHeight > max)
                    {
                        max = _imageItems[i + j].DisplayHeight;
                    }
                }

                for (int j = 0; j < _GifGridView.NumColumns; j++)
                {
                    if (i + j < _imageItems.Count)
                    {
                        _imageItems[i + j].DisplayHeight = max;
                    }
                }
            }

            // Handing the list to the view-model list makes the grid show the new items.
            _ImagesViewModelList.Items = _imageItems;
        }
        
        // LISTENER
        void ClearKeywordClicked(object sender, System.EventArgs e)
        {
            // Clearing the text does not run a search or clear the shown results.
            _SearchBox.Text = "";
        }

        void ItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The grid position indexes straight into the current Items.
            ShowPostDialogWithImage(_ImagesViewModelList.Items[e.Position]);
        }

        /// <summary>
        /// Sets a FrameLayout's bottom padding to each animated value. AnimatedValue must be a
        /// boxed int, or the cast throws.
        /// </summary>
        class AnimatorUpdateListener : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
        {
            FrameLayout view;

            public AnimatorUpdateListener(FrameLayout view)
            {
                this.view = view;
            }

            public void OnAnimationUpdate(ValueAnimator valueAnimator)
            {
                int val = (int)valueAnimator.AnimatedValue;
                if (view != null)
                {
                    view.SetPadding(0, 0, 0, val);
                }
            }
        }
	}
}
