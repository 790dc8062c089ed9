/*
 * Search screen for Imoji stickers. Typed keywords go to ImojiSearchViewModel, and the results
 * come back through UpdateImages, which sizes them and lays them out in a grid. The keyword
 * history is stored as a JSON list in AppPreferences and feeds the search box's dropdown. The last
 * query is kept in the fragment's Arguments, and the host activity's Text lets a search carry over
 * when this fragment becomes visible. Choosing an image returns its URI to the caller as the
 * activity result. Two tutorial overlays are dismissed by touching their spotlight area, which
 * clears their first-run preference flags. After a configuration change each overlay is placed
 * again to match the new geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Webkit;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content.Res;

using Core;
using Core.CoreShared;
using Core.CoreShared.ImageSearch;

using Android.Views.InputMethods;

namespace App.Droid
{
	public partial class ImojiSearchFragment : ViewModelFragment, ImojiSearchViewModel.INativeBinding, View.IOnKeyListener, Core.Html.IContextProvider
    {
        /// <summary>
        /// Argument keys. OnCreateView reads the confirm title and button text from them, and
        /// DoSearch writes the current query back under ExtraQuery.
        /// </summary>
        public const string ExtraQuery = "query";
        public const string ExtraTransparent = "transparent";
        public const string ExtraConfirmTitle = "title";
        public const string ExtraConfirmText = "text";
        public const string ExtraConfirmButton = "button";

        private ImojiSearchViewModel _Provider;
        private AutoCompleteTextView _SearchBox;
        private ImageView _ClearKeywordImage;
        /// <summary>
        /// Past keywords in insertion order, without duplicates; they are saved as JSON under
        /// PREF_KEY_SEARCH_HISTORY.
        /// </summary>
        private List<string> keywordHistory;
        private IMediaSearchParent _Parent;
        private GridViewCompat _ImageGridView;
        private FrameLayout _LoadingLayout;
        /// <summary>
        /// The grid adapter's backing list. Assigning its Items swaps in a whole new result set.
        /// </summary>
        private ViewModelList<SimpleImageItem> _ImagesViewModelList;
        /// <summary>
        /// Scratch list that UpdateImages clears and refills each time; it then becomes the view
        /// model list's Items instance.
        /// </summary>
        private List<SimpleImageItem> _imageItems;
        private OmletBitmapTracker _Tracker;
        private Dialog PostImageDialog;
        private Button PostButton;
        private Button CancelButton;
        private string PostDialogTitleText;
        private string PostDialogButtonText;
        /// <summary>
        /// Set by SetMenuVisibility; OnStart reruns the stored query only while this is true.
        /// </summary>
        private bool _IsVisible = false;

        private GuideView guideView1 = null;
        private GuideView guideView2 = null;
        /// <summary>
        /// Pixel sizes converted from dp at class load. THUMBNAIL_WIDTH is both the grid column
        /// width and the display width that result heights are scaled to.
        /// </summary>
        public static int THUMBNAIL_HEIGHT = PlatformUtils.ConvertDipToPix(180);
        public static int THUMBNAIL_WIDTH = PlatformUtils.ConvertDipToPix(150);
        public static int DIALOG_WIDTH = PlatformUtils.ConvertDipToPix(200);
        private static string PREF_KEY_FIRST_LAUNCHED = "FirstImojiSearchLaunched";
        private static string PREF_KEY_FIRST_SEARCHEDED = "FirstImojiSearchSearched";
        private static string PREF_KEY_SEARCH_HISTORY = "ImojiSearchHistory";

        public ImojiSearchFragment(IMediaSearchParent parent)
        {
            _Parent = parent;
        }

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The view model gets this fragment as its native binding and calls back into it,
            // through UpdateImages for example.
            _Provider = new ImojiSearchViewModel(this);
            RegisterViewModel(_Provider);

            _Tracker = new OmletBitmapTracker();

            _ImagesViewModelList = new ViewModelList<SimpleImageItem>();
            RegisterViewModel(_ImagesViewModelList);

            _imageItems = new List<SimpleImageItem>();
            // This switches the host window to AdjustResize, so the keyboard shrinks the grid
            // rather than panning over it.
            Activity.Window.SetSoftInputMode(SoftInput.AdjustResize);
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnStart()
        {
            base.OnStart();
            // The bitmap tracker follows the fragment's start/stop lifecycle.
            _Tracker.OnStart();
            if (_IsVisible)
            {
                // On return to a visible fragment, the query saved by DoSearch is put back in the
                // box and searched again, but only if the box no longer holds it.
                string query = Arguments.GetString(ExtraQuery);
                if (!_SearchBox.Text.Equals(query))
                {
                    _SearchBox.Text = query;
                    _SearchBox.SetSelection(query.Length);
                    Activity.Window.SetSoftInputMode(SoftInput.StateHidden);
                    DoSearch();
                }
            }
        }

        public override void OnStop()
        {
            // The tracker is stopped before the base class stops.
            _Tracker.OnStop();
            base.OnStop();
        }

        public override void OnDestroy()
        {
            _SearchBox.Click -= ClearKeywordClicked;
            _ImageGridView.ItemClick -= ItemClicked;
            _Tracker.OnDestroyView();
            base.OnDestroy();
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            // Inflated without a parent; the fragment manager attaches the returned view.
            View view = inflater.Inflate(Resource.Layout.ImojiSearch, null);
            _SearchBox = view.FindViewById<AutoCompleteTextView>(Resource.Id.fragment_imoji_search_box_edittext);
			_SearchBox.Hint = _Provider.LocalizedSearchForImages;
            _SearchBox.SetOnKeyListener(this);
            // A threshold of 1 opens the history dropdown after a single typed character.
            _SearchBox.Threshold = 1;

            _ClearKeywordImage = view.FindViewById<ImageView>(Resource.Id.fragment_imoji_search_clear_keyword_imageview);
            _ClearKeywordImage.Click += ClearKeywordClicked;

            _ImageGridView = view.FindViewById<GridViewCompat>(Resource.Id.fragment_imoji_search_grid);
            _ImageGridView.SetColumnWidth(THUMBNAIL_WIDTH);
            _ImageGridView.ItemClick += ItemClicked;
            _ImageGridView.Adapter = new SimpleImageViewAdapter(_ImagesViewModelList, _Tracker, true);

            _LoadingLayout = view.FindViewById<FrameLayout>(Resource.Id.layout_loading);
            _LoadingLayout.VerticalScrollBarEnabled = false;

            // A caller-supplied title or button text is used if present; otherwise the view
            // model's localized defaults apply.
            if (Arguments.ContainsKey(ExtraConfirmTitle))
                PostDialogTitleText = Arguments.GetString(ExtraConfirmTitle);
            else
                PostDialogTitleText = _Provider.LocalizedUseImage;

            if (Arguments.ContainsKey(ExtraConfirmButton))
                PostDialogButtonText = Arguments.GetString(ExtraConfirmButton);
            else
                PostDialogButtonText = _Provider.LocalizedConfirm;

            //load last search history
            string jsonObj = AppPreferences.Load().Get<string>(PREF_KEY_SEARCH_HISTORY, null);
            // History starts empty. The stored JSON replaces it only if present, and only then
            // does the box get a dropdown adapter.
            keywordHistory = new List<string>();
            if (jsonObj != null)
            {
                keywordHistory = JsonUtils.DeserializeObject<List<string>>(jsonObj);
                var keywordHistoryAdapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, keywordHistory);
                _SearchBox.Adapter = keywordHistoryAdapter;
            }

            // The SearchBg bitmap is tiled in both directions to fill the grid background at any
            // size.
            Bitmap bitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.SearchBg);
            BitmapDrawable bitmapDrawable = new BitmapDrawable(bitmap);
            bitmapDrawable.SetTileModeXY(Shader.TileMode.Repeat, Shader.TileMode.Repeat);
            _ImageGridView.SetBackgroundDrawable(bitmapDrawable);

            return view;
        }

        //tutorial things
        void guideView1Touched(object sender, View.TouchEventArgs e)
        {
            // The touch point is turned into a zero-size rectangle, so the check succeeds only
            // when the finger lands inside the spotlight area.
            if (guideView1 != null && guideView1.SpotLightRect.Contains(new RectF(e.Event.GetX(), e.Event.GetY(), e.Event.GetX(), e.Event.GetY())))
            {
                guideView1.Touch -= guideView1Touched;
                (Activity.FindViewById(Android.Resource.Id.Content) as ViewGroup).RemoveView(guideView1);
                // After the first overlay closes, the keyboard is forced open so the user can type
                // a keyword at once.
                InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                imm.ShowSoftInput(_SearchBox, ShowFlags.Forced);
                AppPreferences.Load().Edit().Set(PREF_KEY_FIRST_LAUNCHED, false).Save();
            }
        }

        void guideView2Touched(object sender, View.TouchEventArgs e)
        {
            // Same spotlight hit test as the first overlay. When it passes, the overlay is removed
            // and the first result is opened.
            if (guideView2 != null && guideView2.SpotLightRect.Contains(new RectF(e.Event.GetX(), e.Event.GetY(), e.Event.GetX(), e.Event.GetY())))
            {
                //select the first cell for first time user
                guideView2.Touch -= guideView2Touched;
                (Activity.FindViewById(Android.Resource.Id.Content) as ViewGroup).RemoveView(guideView2);
                // Index 0 is the first grid cell, the one the second overlay's spotlight covers.
                showPostDialogWithImage(_ImagesViewModelList.Items[0]);
                AppPreferences.Load().Edit().Set(PREF_KEY_FIRST_SEARCHEDED, false).Save();
            }
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            // The first overlay is removed and added again, rebuilt for the new screen width.
            if (guideView1 != null)
            {
                ViewGroup vgOverlay = Activity.FindViewById<ViewGroup>(Android.Resource.Id.Content);
                for (int i = 0; i < vgOverlay.ChildCount; i++)
                {
                    if (vgOverlay.GetChildAt(i).Equals(guideView1))
                    {
                        vgOverlay.RemoveViewAt(i);
                        UpdateGuideView1(newConfig);
                    }
                }
            }
            if(guideView2 != null)
            {
                // Grid cells get their new widths only after the next layout pass, so the second
                // overlay is resized from a one-shot GlobalLayout handler.
                ViewTreeObserver vto = _ImageGridView.ViewTreeObserver;
                vto.GlobalLayout += UpdateGuideView2;
            }
            base.OnConfigurationChanged(newConfig);
        }

        private void UpdateGuideView1(Configuration config)
        {
            DisplayMetrics displaymetrics = new DisplayMetrics();
            Activity.WindowManager.DefaultDisplay.GetMetrics(displaymetrics);
            // The spotlight's right edge is 5dp short of the new screen width, taken from
            // config.ScreenWidthDp. On a 360dp-wide screen it ends at the pixel value of 355dp.
            guideView1.SpotLightRect.Right = PlatformUtils.ConvertDipToPix(config.ScreenWidthDp) - PlatformUtils.ConvertDipToPix(5);
            // The overlay covers the whole display, using the current metrics in pixels.
            Activity.AddContentView(guideView1, new ViewGroup.LayoutParams(displaymetrics.WidthPixels, displaymetrics.HeightPixels));
        }

        private void UpdateGuideView2(object sender, EventArgs e)
        {
            ViewGroup vgOverlay = Activity.FindViewById<ViewGroup>(Android.Resource.Id.Content);
            for (int i = 0; i < vgOverlay.ChildCount; i++)
            {
                if (vgOverlay.GetChildAt(i).Equals(guideView2))
                {
                    vgOverlay.RemoveViewAt(i);
                    DisplayMetrics displaymetrics = new DisplayMetrics();
                    Activity.WindowManager.DefaultDisplay.GetMetrics(displaymetrics);
                    // The spotlight is narrowed to the width of the first grid cell, the item the
                    // tutorial points at.
                    guideView2.SpotLightRect.Right = _ImageGridView.GetChildAt(0).Width; 
                    Activity.AddContentView(guideView2, new ViewGroup.LayoutParams(displaymetrics.WidthPixels, displaymetrics.HeightPixels));
                }
            }
            ViewTreeObserver vto = _ImageGridView.ViewTreeObserver;
            // The handler unsubscribes itself, so it runs once for each configuration change.
            vto.GlobalLayout -= UpdateGuideView2;
        }

        private void ClearKeywordClicked(object sender, EventArgs e)
        {
            _SearchBox.Text=string.Empty;
        }

        private void ItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The grid position indexes straight into the view model list that the adapter shows.
            showPostDialogWithImage(_ImagesViewModelList.Items[e.Position]);
        }

        public bool OnKey(View v, Keycode key, KeyEvent e)
        {
            // Only a key-down Enter with non-empty text starts a search. Every other key is passed
            // on by returning false.
            if (e.Action == KeyEventActions.Down
                    && key == Keycode.Enter && !string.IsNullOrEmpty(_SearchBox.Text))
            {
                // The query is copied into the host activity's Text, which SetMenuVisibility reads
                // back when a search fragment becomes visible.
                DoSearch();
                (Activity as ComboMediaSearchActivity).Text = _SearchBox.Text;
                return true;
            }
            return false;
        }

        private void DoSearch()
        {
            // The history dropdown is closed and the loading overlay shown before the search
            // starts. The overlay is hidden again in UpdateImages.
            _SearchBox.DismissDropDown();
            Activity.RunOnUiThread(() => _LoadingLayout.Visibility = ViewStates.Visible);
            _Provider.Search(_SearchBox.Text);
            // The query is kept in Arguments so that OnStart can restore and rerun it.
            Arguments.PutString(ExtraQuery, _SearchBox.Text);
            InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(_SearchBox.WindowToken, 0);
            //add keyword to search history
            if(!keywordHistory.Contains(_SearchBox.Text))
            {
                keywordHistory.Add(_SearchBox.Text);
                string jsonObj = JsonUtils.SerializeObject(keywordHistory);
                AppPreferences.Load().Edit().Set(PREF_KEY_SEARCH_HISTORY, jsonObj).Save();
                _SearchBox.Adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, keywordHistory);
            }
        }

        public override void SetMenuVisibility(bool visible)
        {
            base.SetMenuVisibility(visible);
            // The visibility is recorded for OnStart. On becoming visible, the fragment adopts the
            // host's shared Text when it is non-empty and differs from the box, then searches.
            _IsVisible = visible;
            if (visible)
            {
                ComboMediaSearchActivity activity = Activity as ComboMediaSearchActivity;
                if (activity != null)
                {
                    string text = activity.Text;
                    if (text != null && text.Length > 0 && !_SearchBox.Text.Equals(text))
                    {
                        _SearchBox.Text = text;
                        _SearchBox.SetSelection(text.Length);
                        Activity.Window.SetSoftInputMode(SoftInput.StateHidden);
                        DoSearch();
                    }
                }
            }
        }

        /// <summary>
        /// The chosen image is returned as an OK result. Its System.Uri is converted to an Android
        /// Uri and set under both MediaFile and path, with isSticker true. The host then finishes.
        /// </summary>
        public void ChooseImage(System.Uri uri)
        {
            Intent intent = new Intent();
            intent.PutExtra("MediaFile", Android.Net.Uri.Parse(uri.AbsoluteUri));
            intent.PutExtra("isSticker", true);
            intent.PutExtra("action", Intent.ActionGetContent);
            intent.PutExtra("path", Android.Net.Uri.Parse(uri.AbsoluteUri));
            Activity.SetResult(Result.Ok, intent);
            Activity.Finish();
        }

        public void UpdateImages(List<PreparedImage> images, string message)
        {
			// UI changes are posted to the UI thread; the item list below is built on the calling
			// thread.
			Activity.RunOnUiThread(() =>
                {
                    _LoadingLayout.Visibility = ViewStates.Gone;
                    _ImageGridView.SmoothScrollToPosition(0);
                    // The view model's word on an empty result (none found, or no connection).
                    if (message != null)
                        Toast.MakeText(Activity, message, ToastLength.Long).Show();
                });

            
            _imageItems.Clear();

            foreach (PreparedImage image in images)
            {
                SimpleImageItem item = new SimpleImageItem();
                item.ThumbnailUrl = image.StaticURL;
                item.ThumbnailReferrerUrl = image.StaticReferrerURL;
                item.ThumbnailWidth = image.ThumbWidth;
                item.ThumbnailHeight = image.ThumbHeight;
                item.OriginalImageUrl = image.URL;
                item.OriginalImageReferrerUrl = image.ReferrerURL;
                item.DisplayWidth = THUMBNAIL_WIDTH;
                // Thumbnails are scaled to the column width and keep their aspect ratio. A 300x400
                // thumbnail with a width of 150 gives scale 0.5 and a DisplayHeight of 200.
                var scale = (float)item.DisplayWidth / (float)item.ThumbnailWidth;
                item.DisplayHeight = (int)(item.ThumbnailHeight*scale);

                _imageItems.Add(item);
            }

            // The sort uses the raw ThumbnailHeight, not the scaled DisplayHeight, so images of
            // similar height tend to share a row.
            _imageItems.Sort((x , y) => { return x.ThumbnailHeight.CompareTo(y.ThumbnailHeight); });// ascending order
            // The grid is walked one row at a time; each row holds NumColumns items.
            for (int i = 0; i < _imageItems.Count; i += _ImageGridView.NumColumns)
            {
                int height = 0;
                for (int j = 0; j < _ImageGridView.NumColumns; j++)
                {
                    // The first cell seeds the row maximum, and the bounds check stops the last,
                    // partial row from reading past the end.
                    if (j == 0)
                        height = _imageItems[i + j].DisplayHeight;
                    if ((i + j) < _imageItems.Count && _imageItems[i + j].DisplayHeight > height)
                        height = _imageItems[i + j].DisplayHeight;
                }
                // Every cell in a row gets the row's tallest DisplayHeight. With 3 columns and
                // heights 120, 200 and 150, all three become 200, so the rows line up.
                for (int j = 0; j < _ImageGridView.NumColumns; j++)
                {
                    if ((i + j) < _imageItems.Count)
                        _imageItems[i + j].DisplayHeight =height;
                }
            }

            _ImagesViewModelList.Items = _imageItems;
        }

        /// <summary>
        /// Adapts a managed Action to Android's dialog dismiss-listener interface.
        /// </summary>
        private sealed class OnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
		{
			readonly Action action;
			public OnDismissListener(Action action)
			{
				this.action = action;
			}

            public void OnDismiss(IDialogInterface dialog)
            {
                action();
            }
		}

        /// <summary>
        /// Closes the whole host activity, not only this fragment.
        /// </summary>
        public void Dismiss()
        {
            Activity.Finish();
        }
	}
}
