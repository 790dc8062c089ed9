/*
 * Hosts an image search screen: the user types a keyword, the view model runs the search, and the
 * results fill a grid whose picked image is handed back to the host activity as its result.
 * OnCreateView reads the fragment arguments, builds the view model with this fragment as its
 * binding and loads the saved keyword history into the search box's suggestions. A search starts
 * from the Enter key, from OnStart or from SetMenuVisibility; DoSearch shows the loading layer,
 * calls the view model and saves the keyword. UpdateImages takes the results, evens out the row
 * heights and hands the list to the grid on the UI thread. Optional guide overlays, when present,
 * are removed by touching their spotlight area.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using DK.Ostebaronen.Droid.ViewPagerIndicator;

using Java.Net;

using Core;
using Core.CoreShared.ImageSearch;

using ModernHttpClient;

using RectF = Android.Graphics.RectF;

namespace App.Droid
{
    public partial class ImageSearchFragment : ViewModelFragment, ImageSearchViewModel.INativeBinding, View.IOnKeyListener, Core.Html.IContextProvider
    {
        /// <summary>
        /// Converted to pixels once, when the class is first used; THUMBNAIL_WIDTH is both the grid
        /// column width and the display width that each result's height is scaled to in
        /// UpdateImages.
        /// </summary>
        public static int THUMBNAIL_HEIGHT = PlatformUtils.ConvertDipToPix(180);
        public static int THUMBNAIL_WIDTH = PlatformUtils.ConvertDipToPix(150);
        public static int DIALOG_WIDTH = PlatformUtils.ConvertDipToPix(150);

        private AutoCompleteTextView _SearchBox;
        private ImageView clearKeywordImage;
        private List<string> keywordHistory;

        /// <summary>
        /// The first two flags are set to false when the matching guide overlay is touched; the
        /// history key holds the keyword list as a JSON string.
        /// </summary>
        private static string PREF_KEY_FIRST_LAUNCHED = "FirstImageSearchLaunched";
        private static string PREF_KEY_FIRST_SEARCHEDED = "FirstImageSearchSearched";
        private static string PREF_KEY_SEARCH_HISTORY = "ImageSearchHistory";

        private ImageSearchViewModel _Provider;
        private bool _IsTransparentEnabled;
        private bool _Transparent;
        private CheckBox TransparentCheckBox;

        private IMediaSearchParent _Parent;

        /// <summary>
        /// Mirrors the last SetMenuVisibility value; OnStart only restores and reruns the saved
        /// query while this is true.
        /// </summary>
        bool _IsVisible;

        private GridViewCompat _ImageGridView;
        private FrameLayout loadingLayout;
        private ViewModelList<SimpleImageItem> _ImagesViewModelList;

        private List<SimpleImageItem> _imageItems;

        private OmletBitmapTracker _Tracker;

        private Dialog PostImageDialog;
        private Button PostButton;
        private Button CancelButton;
        private string PostDialogTitleText;
        private string PostDialogButtonText;

		private GuideView guideView1;
		private GuideView guideView2;

        public ImageSearchFragment(IMediaSearchParent parent)
        {
            _Parent = parent;
        }

		public override void OnCreate (Bundle bundle)
		{
			base.OnCreate(bundle);
			// The grid adapter in OnCreateView reads this list, so setting its Items is what
			// refreshes the results on screen.
			_ImagesViewModelList = new ViewModelList<SimpleImageItem>(null);
			this.RegisterViewModel(_ImagesViewModelList);
			_imageItems = new List<SimpleImageItem>();

			_Tracker = new OmletBitmapTracker();

			// Arguments must be set before creation, since it is read here without a null check; a
			// saved query forces the soft keyboard to show.
			if(Arguments.ContainsKey("query"))
			{
				Activity.Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);
			}
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			View view = inflater.Inflate(Resource.Layout.imagesearch, null);

            // When the "transparent" argument is false the checkbox is hidden and _Transparent
            // stays false. The adapter receives the value current at this point, while later
            // checkbox changes reach only new searches.
            _IsTransparentEnabled = Arguments.GetBoolean("transparent", false);
            TransparentCheckBox = view.FindViewById<CheckBox>(Resource.Id.imagesearch_transparentcheckbox);

            if (_IsTransparentEnabled)
            {
                TransparentCheckBox.Text = Vernacular.Catalog.GetString("Transparent");
                TransparentCheckBox.Checked = true;
                TransparentCheckBox.CheckedChange += transparentCheckedChange;
                _Transparent = true;
            }
            else
            {
                TransparentCheckBox.Visibility = ViewStates.Gone;
                _Transparent = false;
            }

            _Provider = new ImageSearchViewModel(this, _IsTransparentEnabled);
            RegisterViewModel(_Provider);

            _SearchBox = view.FindViewById<AutoCompleteTextView>(Resource.Id.imagesearch_searchbox);
            _SearchBox.Hint = _Provider.LocalizedSearchForImages;
            _SearchBox.SetOnKeyListener(this);
            // Suggestions from the history appear after a single typed character.
            _SearchBox.Threshold = 1;


            // Optional "title" and "button" arguments override the localized default texts of the
            // post dialog.
            if (Arguments.ContainsKey("title"))
            {
                PostDialogTitleText = Arguments.GetString("title");
            }
            else
            {
                PostDialogTitleText = _Provider.LocalizedUseImage;
            }

            if(Arguments.ContainsKey("button"))
            {
                PostDialogButtonText = Arguments.GetString("button");
            }
            else
            {
                PostDialogButtonText = _Provider.LocalizedConfirm;
            }


            // With no saved history the list starts empty and no adapter is set; DoSearch attaches
            // one when the first new keyword is added.
            String s = AppPreferences.Load().Get<String>(PREF_KEY_SEARCH_HISTORY, null);

            keywordHistory = new List<string>();
            if (s != null)
            {
                keywordHistory = JsonUtils.DeserializeObject<List<string>>(s);
                ArrayAdapter<string> adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleListItem1, keywordHistory);
                _SearchBox.Adapter = adapter;
            }

            clearKeywordImage = view.FindViewById<ImageView>(Resource.Id.imagesearch_clearsearchbox);
            clearKeywordImage.Click += ClearKeywordClicked;

            _ImageGridView = view.FindViewById<GridViewCompat>(Resource.Id.imagesearch_image_gridview);
            _ImageGridView.SetColumnWidth(THUMBNAIL_WIDTH);
            _ImageGridView.ItemClick += ItemClicked;

            _ImageGridView.Adapter = new SimpleImageViewAdapter(_ImagesViewModelList, _Tracker, _Transparent);

            loadingLayout = view.FindViewById<FrameLayout>(Resource.Id.imagesearch_loadinglayout);
            loadingLayout.VerticalScrollBarEnabled = false;

            // The background pattern is tiled in both directions behind the grid.
            Bitmap bitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.bgpattern);
            BitmapDrawable bg = new BitmapDrawable(bitmap);
            bg.SetTileModeXY(Shader.TileMode.Repeat, Shader.TileMode.Repeat);
            _ImageGridView.SetBackgroundDrawable(bg);

            return view;
		}

		/// <summary>
		/// The touch counts only inside SpotLightRect; the rectangle built from the touch point has
		/// zero size, so the check is a point test. On a hit the handler unsubscribes, removes the
		/// overlay from the content view, shows the keyboard for the search box and stores the
		/// first-launch flag as false.
		/// </summary>
		private void guideView1Touched (object sender, View.TouchEventArgs e)
        {
			if(guideView1 != null)
			{
				if(guideView1.SpotLightRect.Contains (new RectF(e.Event.GetX(), e.Event.GetY(), e.Event.GetX(), e.Event.GetY())))
				{
					guideView1.Touch -= guideView1Touched;

					ViewGroup view = (ViewGroup) Activity.FindViewById (Android.Resource.Id.Content);
					view.RemoveView (guideView1);

					InputMethodManager inputManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
					inputManager.ShowSoftInput(_SearchBox, ShowFlags.Implicit);

					AppPreferences.Load().Edit().Set(PREF_KEY_FIRST_LAUNCHED, false).Save();
				}
			}
        }

		/// <summary>
		/// Same point test as guideView1Touched, but a hit opens the post dialog for the first
		/// result, so at least one item must already be in the list.
		/// </summary>
		private void guideView2Touched (object sender, View.TouchEventArgs e)
        {
			if(guideView2 != null)
			{
				if(guideView2.SpotLightRect.Contains (new RectF(e.Event.GetX(), e.Event.GetY(), e.Event.GetX(), e.Event.GetY())))
				{
					guideView2.Touch -= guideView2Touched;

					ViewGroup view = (ViewGroup) Activity.FindViewById (Android.Resource.Id.Content);
					view.RemoveView (guideView2);

					showPostDialogWithImage (_ImagesViewModelList.Items [0]);

					AppPreferences.Load().Edit().Set(PREF_KEY_FIRST_SEARCHEDED, false).Save();
				}
			}
        }

		/// <summary>
		/// The first overlay is removed and added again with a width that matches the new
		/// configuration. The second needs the width of the first grid cell, so it waits for the
		/// grid's next layout pass.
		/// </summary>
		public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
			if (guideView1 != null)
			{
				ViewGroup view = Activity.FindViewById<ViewGroup>(Android.Resource.Id.Content);
				for (int i = 0; i < view.ChildCount; i++) 
				{
                    if (view.GetChildAt(i).Equals(guideView1))
					{
                        view.RemoveViewAt(i);
                        UpdateGuideView1(newConfig);
					}
				}
			}

			if (guideView2 != null)
			{
                ViewTreeObserver vto = _ImageGridView.ViewTreeObserver;
                vto.GlobalLayout += UpdateGuideView2;
			}

            base.OnConfigurationChanged(newConfig);
        }

		/// <summary>
		/// The spotlight's right edge becomes the screen width minus 5dp, both in pixels; for
		/// example a 360dp screen gives ConvertDipToPix(360) minus ConvertDipToPix(5). The overlay
		/// is then added at the full display size.
		/// </summary>
		private void UpdateGuideView1(Android.Content.Res.Configuration config)
        {
            DisplayMetrics metrics = new DisplayMetrics();
            Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);

			guideView1.SpotLightRect.Right = (float) (PlatformUtils.ConvertDipToPix(config.ScreenWidthDp) - PlatformUtils.ConvertDipToPix(5));

            Activity.AddContentView(guideView1, new ViewGroup.LayoutParams(metrics.WidthPixels, metrics.HeightPixels));
        }

		/// <summary>
		/// The spotlight's right edge is set to the width of the first grid cell, and the handler
		/// unsubscribes itself at the end, so it runs once per configuration change.
		/// </summary>
		private void UpdateGuideView2(object sender, System.EventArgs e)
        {
			ViewGroup view = Activity.FindViewById<ViewGroup>(Android.Resource.Id.Content);
			for (int i = 0; i < view.ChildCount; i++) 
			{
				if(view.GetChildAt(i).Equals (guideView2))
				{
					view.RemoveViewAt(i);

                    DisplayMetrics metrics = new DisplayMetrics();
                    Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);

					guideView2.SpotLightRect.Right = (float) (_ImageGridView.GetChildAt(0).Width);

					Activity.AddContentView(guideView2, new ViewGroup.LayoutParams(metrics.WidthPixels, metrics.HeightPixels));
				}
			}

            ViewTreeObserver vto = _ImageGridView.ViewTreeObserver;
            vto.GlobalLayout -= UpdateGuideView2;
        }

        /// <summary>
        /// Only the key-down Enter with non-empty text starts a search and is consumed; every other
        /// key returns false and passes on. The text is copied to the host activity, which must be
        /// one of the two activity types, because SetMenuVisibility reads it back from there.
        /// </summary>
        public bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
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
                        (Activity as ImageSearchActivity).Text = _SearchBox.Text;
                    }
                    return true;
                }
            }
            return false;
        }

		/// <summary>
		/// The order of steps matters: the loading layer shows first, the search runs with the
		/// current transparency, and the query goes into Arguments so OnStart can restore it. Only
		/// then are the keyboard hidden and the history updated.
		/// </summary>
		private void DoSearch()
		{
			_SearchBox.DismissDropDown ();

            Activity.RunOnUiThread(() =>
            {
                loadingLayout.Visibility = ViewStates.Visible;
            });

            _Provider.Search(_SearchBox.Text, _Transparent);
            Arguments.PutString("query", _SearchBox.Text);
            
			InputMethodManager inputManager = (InputMethodManager)Activity.GetSystemService (Context.InputMethodService);
            inputManager.HideSoftInputFromWindow (_SearchBox.WindowToken, 0);


			// Duplicates are found by exact string comparison, so "cat" and "Cat" are stored as
			// two entries. The list is saved as JSON, and a new adapter is built so the
			// suggestions include the new word.
			if (!keywordHistory.Contains(_SearchBox.Text))
			{
				keywordHistory.Add(_SearchBox.Text);

				String s = JsonUtils.SerializeObject(keywordHistory);
				AppPreferences.Load().Edit().Set(PREF_KEY_SEARCH_HISTORY, s).Save();

				_SearchBox.Adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleListItem1, keywordHistory);
			}

		}


        /// <summary>
        /// Removes the handlers added in OnCreateView and on the guide overlays, then lets the
        /// bitmap tracker release its views.
        /// </summary>
        public override void OnDestroy()
        {
            _ImageGridView.ItemClick -= ItemClicked;
            clearKeywordImage.Click -= ClearKeywordClicked;
            if (_IsTransparentEnabled)
            {
                TransparentCheckBox.CheckedChange -= transparentCheckedChange;
            }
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

        /// <summary>
        /// The tracker's OnStart and OnStop are paired with the fragment's own. If the saved query
        /// is null, Equals returns false, so the box is set to null and no search runs.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            _Tracker.OnStart();

            if (_IsVisible)
            {
                string query = Arguments.GetString("query");
                if (!_SearchBox.Text.Equals(query))
                {
                    _SearchBox.Text = query;

                    if(!String.IsNullOrEmpty(query))
                    {
                        _SearchBox.SetSelection(query.Length);
                        Activity.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
                        DoSearch();
                    }
                }
            }
        }

        /// <summary>
        /// This can be called before an activity is attached, hence the early return. On becoming
        /// visible the fragment takes the keyword shared through the host activity and searches
        /// only if that keyword is non-empty and differs from the box, so a keyword carries over
        /// between screens.
        /// </summary>
        public override void SetMenuVisibility(bool visible)
        {
            base.SetMenuVisibility(visible);
            _IsVisible = visible;

            if (Activity == null) return;

            if (visible)
            {
                string query = null;
                if (Activity is ComboMediaSearchActivity)
                {
                    query = (Activity as ComboMediaSearchActivity).Text;
                }
                else
                {
                    query = (Activity as ImageSearchActivity).Text;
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

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // The current box text is saved under "query", the same key OnCreate and OnStart
            // check.
            outState.PutString("query",_SearchBox.Text);
        }

        public override void OnStop()
        {
            base.OnStop();

            _Tracker.OnStop();
        }

        private void ClearKeywordClicked(object sender, EventArgs e)
        {
            // Only the text is cleared; the shown results stay.
            _SearchBox.Text = String.Empty;
        }

        private void transparentCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Affects only later searches; the grid adapter keeps the value it was built with.
            _Transparent = TransparentCheckBox.Checked;
        }

        private void ItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            showPostDialogWithImage(_ImagesViewModelList.Items[e.Position]);
        }

        /// <summary>
        /// The URI goes into both the "MediaFile" and "path" extras, the result is set to Ok and
        /// the host activity finishes.
        /// </summary>
        public void ChooseImage(System.Uri uri)
        {
            Intent data = new Intent();
			data.PutExtra("MediaFile", Android.Net.Uri.Parse (uri.AbsoluteUri));
            data.PutExtra("isPhoto",true);
            data.PutExtra("action", "android.intent.action.GET_CONTENT");
			data.PutExtra("path", Android.Net.Uri.Parse (uri.AbsoluteUri));

            Activity.SetResult(Result.Ok,data);
            Activity.Finish();
        }


        public void UpdateImages(List<Core.CoreShared.ImageSearch.PreparedImage> images, string message)
        {
            // UpdateImages can be called from a non-UI thread, so the view changes and the final
            // list assignment are posted to the UI thread. A new list is built on the calling thread.
            Activity.RunOnUiThread(() =>
            {
                loadingLayout.Visibility = ViewStates.Gone;
                _ImageGridView.SmoothScrollToPosition(0);
                // The view model's word on an empty result (none found, or no connection).
                if (message != null)
                    Toast.MakeText(Activity, message, ToastLength.Long).Show();
            });

			// Each prepared image gets a display height scaled to the column width. For example,
			// with THUMBNAIL_WIDTH at 300px, a 200x100 thumbnail gives a ratio of 1.5 and a
			// DisplayHeight of 150.
			_imageItems = new List<SimpleImageItem> ();

            foreach (PreparedImage i in images)
            {
                SimpleImageItem item = new SimpleImageItem();

                item.ThumbnailUrl = i.StaticURL;
                item.ThumbnailReferrerUrl = i.StaticReferrerURL;
                item.ThumbnailWidth = i.ThumbWidth;
                item.ThumbnailHeight = i.ThumbHeight;

                item.OriginalImageUrl = i.URL;
                item.OriginalImageReferrerUrl = i.ReferrerURL;

                item.DisplayWidth = THUMBNAIL_WIDTH;

				float ratio = (float)item.DisplayWidth / (float)item.ThumbnailWidth;
				item.DisplayHeight = (int)(item.ThumbnailHeight * ratio);

				_imageItems.Add (item);
            }

			// Items are sorted by raw thumbnail height and then taken in rows of NumColumns; each
			// row gets its tallest DisplayHeight so the cells line up. For example, 120, 150 and
			// 140 in a three-column row all become 150. The i + j bound check covers a last row
			// that is not full.
			_imageItems.Sort((x,y) => x.ThumbnailHeight.CompareTo(y.ThumbnailHeight));
			for(int i = 0; i < _imageItems.Count; i += _ImageGridView.NumColumns)
			{
				int max = 0;

                for(int j = 0; j < _ImageGridView.NumColumns; ++j)
				{
					if(j == 0)
					{
						max = _imageItems [i + j].DisplayHeight;
					}
					if(i + j < _imageItems.Count && _imageItems [i + j].DisplayHeight > max)
					{
						max = _imageItems [i + j].DisplayHeight;
					}
				}

                for(int j = 0; j < _ImageGridView.NumColumns; ++j)
                {
                    if(i + j < _imageItems.Count)
                    {
                        _imageItems [i + j].DisplayHeight = max;
                    }
                }
			}

			// The list reference is captured here so the posted assignment uses this call's list,
			// even if a later call replaces _imageItems first.
			List<SimpleImageItem> items = _imageItems;
			Activity.RunOnUiThread(() =>
			{
				_ImagesViewModelList.Items = items;
			});
        }

        public void Dismiss()
        {
            // Finishes the host activity without setting a result here.
            Activity.Finish();
        }
    }
}
