/*
 * Runs a paged signup intro screen: a ViewPager shows one panel per view-model item, a circle
 * indicator follows the pages, and a title logo fades in once the user scrolls to a set page.
 * OnCreateView builds the view model, may start a panel download, wires the adapter and button
 * handlers, and registers every view with a shared bitmap tracker. OnDestroyView undoes that
 * wiring in reverse and cancels the download. The nested adapter inflates a layout per panel type,
 * loads images asynchronously with a per-page cancellation source, and recycles their bitmaps when
 * the page is destroyed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Util;
using Android.Text;
using Android.Text.Method;
using Core;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Android.Text.Style;
using Android.Views.Animations;

namespace App.Droid
{
	/// <summary>
	/// Fragment hosting the intro pager; the start buttons hand off to Signup, and the key handler
	/// returns false so key events are never consumed here.
	/// </summary>
	public class OmletBrandFragment: SignupFragment, global::Android.Views.View.IOnKeyListener
	{
		CirclePageIndicator    _ViewPagerIndicator;
		SignupFlowAdapter      _SignupFlowAdapter;
		CustomViewPager        _ViewPager;
		OmletBrandViewModel    _OmletBrandViewModel;
		/// <summary>
		/// The page from which the logo is shown; one page later when the app is installed as a system app on Briveria devices.
		/// </summary>
		int                    ShowLogoAtPosition = 1; 
		/// <summary>
		/// The furthest page which the user ever visited.
		/// </summary>
		int 				   _ReadCount = 1;
		Button 				   _StartButton;
		RelativeLayout         _GalvorioStartButtLayout;
		Button                 _GalvorioStartButton;
		TextView               _OtherOptions;
		ImageView			   _TitleLogoImage;
		TextView 		       _InvisibleTitle;
		/// <summary>
		/// Created in OnCreateView and shared with the adapter; it receives every view and holder
		/// for disposal and follows the fragment's start, stop and destroy-view calls.
		/// </summary>
		OmletBitmapTracker 	   _Tracker;
		bool                   _isGalvorio;

		/// <summary>
		/// Its token goes to the view model's download task; cancelled in OnDestroyView so the
		/// download stops when the view goes away.
		/// </summary>
		CancellationTokenSource _CancellationTokenSource;


		public OmletBrandFragment () { }

		public override void OnStart ()
		{
			base.OnStart ();
			// Started after the base call and stopped before it in OnStop, so the tracker runs
			// only inside the base start–stop window.
			_Tracker.OnStart ();
		}

		public override void OnStop ()
		{
			_Tracker.OnStop ();
			base.OnStop ();
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_Tracker = new OmletBitmapTracker();


			// The view model gets this flag too, so the panel list may differ for the Briveria
			// system-app install.
			var systemBriveriaApp = PlatformUtils.IsBriveria && OSMContentProvider.IsSystemApp("zaldaria.omlet");
			_OmletBrandViewModel = new OmletBrandViewModel (systemBriveriaApp);

			if (systemBriveriaApp) {
				// With an extra leading panel in the system-app case, the logo threshold moves one
				// page later to match.
				ShowLogoAtPosition = 2;
			}

			var firstDownloadPanel = AppPreferences.Load ().Get<string> ("FirstDownlaodPanel", null);
			// Region codes are bucketed: TW and CN stay, any other region becomes "EN", e.g. "US"
			// → "EN", so the stored value changes only when the bucket changes.
			var country = PlatformUtils.CurrentRegion.TwoLetterISORegionName;

			if (country != "TW" && country != "CN") {
				country = "EN";
			}

			var forceToRedownloadPictures = true;
			_CancellationTokenSource = new CancellationTokenSource ();

			// Because forceToRedownloadPictures is true, the download starts on each OnCreateView;
			// the stored region is saved afterwards under the key spelled exactly as
			// "FirstDownlaodPanel", so renaming the key would lose the saved value.
			if (forceToRedownloadPictures || firstDownloadPanel != country) {
				_OmletBrandViewModel.downloaditemsTask (_CancellationTokenSource.Token);
				AppPreferences.Load ().Edit ().Set ("FirstDownlaodPanel", country).Save ();
			}
		
			var cell = inflater.Inflate (Resource.Layout.OmletBrand_Layout, null);
			_TitleLogoImage = cell.FindViewById<ImageView> (Resource.Id.BackgroundOmletLogoView);
			_InvisibleTitle = cell.FindViewById<TextView> (Resource.Id.SignupTitleLbl);
			_Tracker.RegisterDispose(cell);

			_ViewPagerIndicator 					= cell.FindViewById<CirclePageIndicator> (Resource.Id.circles);
			_Tracker.RegisterDispose(_ViewPagerIndicator);
			_ViewPager                              = cell.FindViewById<CustomViewPager>    (Resource.Id.opautil_ViewPager);
			_Tracker.RegisterDispose(_ViewPager);

			// Adapter
			_SignupFlowAdapter      = new SignupFlowAdapter (Activity, _OmletBrandViewModel, _Tracker, _isGalvorio);
			_ViewPager.Adapter      = _SignupFlowAdapter;
			_ViewPagerIndicator.SetViewPager (_ViewPager);
			// An offscreen limit equal to the page count keeps every created page attached on both
			// sides of the current one, so panels are not torn down while swiping.
			_ViewPager.OffscreenPageLimit = _OmletBrandViewModel.Items.Count; //improve the opacity animation
			_ViewPager.PageScrolled += OnPageScrolled;
			_ViewPager.PageSelected += OnPageSelected;

			// Galvorio start
			_GalvorioStartButtLayout = cell.FindViewById<RelativeLayout>(Resource.Id.GalvorioButtonLayout);
			_GalvorioStartButton = cell.FindViewById<Button> (Resource.Id.GalvorioSignupBtn);
			_GalvorioStartButton.Text = _OmletBrandViewModel.LocalizedGalvoRio;
			_OtherOptions = cell.FindViewById<TextView> (Resource.Id.OtherSignupOptions);
			SpannableString content = new SpannableString(_OmletBrandViewModel.LocalizedSignUpOtherAccount);
			// Underlines the whole text, from index 0 to its length.
			content.SetSpan (new UnderlineSpan(), 0, content.Length (), 0);
			_OtherOptions.SetText (content, TextView.BufferType.Spannable);

			// Normal
			_StartButton = cell.FindViewById<Button> (Resource.Id.StartOmletBtn);
			// Only one set of start controls is shown; SwipeOutAtEnd is hooked only in the normal
			// case, which is why OnDestroyView unhooks it only when _isGalvorio is false.
			if (_isGalvorio) {
				_StartButton.Visibility = ViewStates.Gone;
				_GalvorioStartButtLayout.Visibility = ViewStates.Visible;
				_OtherOptions.Visibility = ViewStates.Visible;
			}
			else {
				_GalvorioStartButtLayout.Visibility = ViewStates.Gone;
				_OtherOptions.Visibility = ViewStates.Gone;
				_StartButton.Text = _OmletBrandViewModel.LocalizedStartOmlet;
				_ViewPager.SwipeOutAtEnd += OnStartOmlet;
			}

			_GalvorioStartButton.Click += OnGalvorioStart;
			_GalvorioStartButtLayout.Click += OnGalvorioStart;
			_OtherOptions.Click += OnOtherOptions;
			_StartButton.Click += OnStartOmlet;
			_Tracker.RegisterDispose(_GalvorioStartButtLayout);
			_Tracker.RegisterDispose(_OtherOptions);
			_Tracker.RegisterDispose(_StartButton);
			_Tracker.RegisterDispose(_GalvorioStartButton);

			// Making the root focusable in touch mode lets RequestFocus move focus onto it instead
			// of a child view.
			cell.FocusableInTouchMode = true;
			cell.RequestFocus ();
			return cell;
		}

		public override void OnResume ()
		{
			base.OnResume ();

			// Scroll callbacks are the only other place that shows the logo, so returning to a
			// page already at or past the threshold needs this check to show it again.
			if (_ViewPager.CurrentItem >= ShowLogoAtPosition) {
				_TitleLogoImage.Visibility = ViewStates.Visible;
			}
		}

		public override void OnDestroyView ()
		{
			// The adapter is detached from the pager before it is disposed, so the pager no longer
			// calls into it; all handlers added in OnCreateView are then removed one for one.
			var adapter = _ViewPager.Adapter;
			_ViewPager.Adapter = null;
			adapter.Dispose ();

			_StartButton.Click -= OnStartOmlet;
			_GalvorioStartButton.Click -= OnGalvorioStart;
			_GalvorioStartButtLayout.Click -= OnGalvorioStart;
			_OtherOptions.Click -= OnOtherOptions;
			_ViewPager.PageSelected -= OnPageSelected;
			_ViewPager.PageScrolled -= OnPageScrolled;
			if (!_isGalvorio) {
				_ViewPager.SwipeOutAtEnd -= OnStartOmlet;
			}
			// Stops the panel download begun in OnCreateView before the tracker releases the
			// registered views.
			_CancellationTokenSource.Cancel ();
			_Tracker.OnDestroyView();
			base.OnDestroyView ();
		}

		void OnOtherOptions(object sender, EventArgs e)
		{
			GA.TrackEvent (GA.Category.SIGN_UP, GA.Action.SIGN_UP_GALVORIO_OPTION_USED);
			PlatformTasks.HideKeyboard (this);
			Signup.AlternativeSignup (true);
		}

		void OnGalvorioStart(object sender, EventArgs e)
		{
			GA.TrackEvent (GA.Category.SIGN_UP, GA.Action.SIGN_UP_GALVORIO_USED);
			PlatformTasks.HideKeyboard (this);
			Signup.SignupUsingGalvorio ();
		}

		void OnStartOmlet(object sender, EventArgs e)
		{
			Signup.SignUpMain (null, true);
		}

		void OnPageScrolled (object sender, ViewPager.PageScrolledEventArgs e)
		{
			// The indicator is fed by hand because these events are consumed here.
			_ViewPagerIndicator.OnPageScrolled (e.Position, e.PositionOffset, e.PositionOffsetPixels);

			float alpha = 0;
			// Fades the logo over the second half of the swipe into ShowLogoAtPosition. With
			// threshold 1 and position 0: offset 0.75 gives (0.75 − 0.5) × 2 = 0.5, offset 0.5
			// gives 0, and near 1 gives near 1. Any position at or past the threshold gives full
			// alpha; otherwise the logo is hidden.
			if (e.Position == ShowLogoAtPosition - 1 && e.PositionOffset >= 0.5f) {
				_TitleLogoImage.Visibility = ViewStates.Visible;
				alpha = (e.PositionOffset - 0.5f) * 2 / 1;
			} else if (e.Position >= ShowLogoAtPosition) {
				alpha = 1;
			} else {
				_TitleLogoImage.Visibility = ViewStates.Invisible;
				alpha = 0;
			}

			// Older platforms lack View.Alpha, so a zero-length AlphaAnimation with the same start
			// and end value and FillAfter set holds the alpha after it ends.
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Honeycomb) {
				_TitleLogoImage.Alpha = alpha;
			} else {
				var animation = new AlphaAnimation(alpha, alpha);
				animation.Duration = 0;
				animation.FillAfter = true;
				_TitleLogoImage.StartAnimation(animation);
			}
				
		}

		void OnPageSelected (object sender, ViewPager.PageSelectedEventArgs e)
		{
			// _ReadCount is a 1-based high-water mark: selecting position 3 sets it to 4, and
			// going back to position 1 leaves it at 4.
			if (e.Position + 1 > _ReadCount) {
				_ReadCount = e.Position + 1;
			}

			_ViewPagerIndicator.OnPageSelected (e.Position);
			// The title text follows the selected panel while the label stays invisible.
			_InvisibleTitle.Text = _OmletBrandViewModel.Items [e.Position].Title;
			_InvisibleTitle.Visibility = ViewStates.Invisible;
		}


		#region IOnKeyListener implementation

		public bool OnKey (global::Android.Views.View v, [GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			return false;
		}
		#endregion

		/// <summary>
		/// Pager adapter whose page key is the inflated view itself; each view carries a ViewHolder
		/// in its Tag, which DestroyItem uses to cancel loads and free bitmaps.
		/// </summary>
		class SignupFlowAdapter : PagerAdapter
		{
			OmletBrandViewModel _OmletBrandViewModel;
			readonly OmletBitmapTracker _Tracker;
			Activity		   _Activity;
			bool               _IsHuawel;

			/// <summary>
			/// Derives from Java.Lang.Object so it can be stored in View.Tag; it holds the page's
			/// views and the cancellation source for that page's image loads.
			/// </summary>
			class ViewHolder : Java.Lang.Object
			{
				public CancellationTokenSource CancellationSource { get; set; }

				public TextView Title    { get; set; }
				public TextView Text     { get; set; }
				public ImageView FgImage { get; set; }
				public ImageView BgImage { get; set; }
				public ProgressBar ProgressBar { get; set; }

				/// <summary>
				/// Drops the view references before the base dispose, so the holder no longer
				/// points at the page's views.
				/// </summary>
				protected override void Dispose (bool disposing)
				{
					Title 		= null;
					Text 		= null;
					FgImage 	= null;
					BgImage 	= null;
					ProgressBar = null;
					base.Dispose (disposing);
				}

				public void RegisterDispose (OmletBitmapTracker tracker)
				{
					// Each reference is null-checked because panel types fill different fields; a
					// Logo page, for example, has no text label or progress bar.
					if (Title != null) tracker.RegisterDispose (Title);
					if (Text != null) tracker.RegisterDispose (Text);
					if (FgImage != null) tracker.RegisterDispose (FgImage);
					if (BgImage != null) tracker.RegisterDispose (BgImage);
					if (ProgressBar != null) tracker.RegisterDispose (ProgressBar);
				}
			}

			public SignupFlowAdapter (global::Android.App.Activity activity, OmletBrandViewModel omletBrandViewModel, OmletBitmapTracker tracker, bool isHauwei = false)
			{	
				_OmletBrandViewModel = omletBrandViewModel;
				_Activity = activity;
				_Tracker = tracker;
				_IsHuawel = isHauwei;
			}

			public override int Count 
			{
				get { return _OmletBrandViewModel.Items.Count; }
			}
			public override Java.Lang.Object InstantiateItem (ViewGroup container, int position) 
			{
				var viewPager = container.JavaCast<ViewPager> ();
				// A generic SignUpCell is the fallback; it is replaced per panel type, and it is
				// what gets added when Items is null or the position is out of range.
				ViewGroup currentCell = (ViewGroup)_Activity.LayoutInflater.Inflate (Resource.Layout.SignUpCell, null);

				if (_OmletBrandViewModel.Items != null && position < _OmletBrandViewModel.Items.Count) {
					var panel = _OmletBrandViewModel.Items [position];
					var titleLbl = (TextView)null;
					var textLbl = (TextView)null;
					var fgImage = (ImageView)null;
					var bgImage = (ImageView)null;
					var progressBar = (ProgressBar)null;

					switch (panel.Type) {
					case OmletBrandViewModel.Panel.PanelType.Logo:
						currentCell = (ViewGroup)_Activity.LayoutInflater.Inflate (Resource.Layout.OmletBrand_TitleImageCell, null);
						titleLbl    = currentCell.FindViewById<TextView> (Resource.Id.SignupTitleLbl);
						fgImage     = currentCell.FindViewById<ImageView>(Resource.Id.fgImage);
						bgImage     = currentCell.FindViewById<ImageView>(Resource.Id.bg_image);
						var galvorioLayout = currentCell.FindViewById<RelativeLayout>(Resource.Id.GalvorioLogoLayout);
						// _IsHuawel is set from the constructor's last argument; only the Logo
						// layout shows the extra label, and only when that flag is true.
						if (_IsHuawel) {
							galvorioLayout.Visibility = ViewStates.Visible;
							var galvorioLbl = currentCell.FindViewById<TextView>(Resource.Id.GalvorioLogoLbl);
							galvorioLbl.Text = _OmletBrandViewModel.LocalizedOmletForGalvorio;
						} else {
							galvorioLayout.Visibility = ViewStates.Gone;
						}
						break;
					case OmletBrandViewModel.Panel.PanelType.Gallery:
						currentCell = (ViewGroup)_Activity.LayoutInflater.Inflate (Resource.Layout.OmletBrand_TitleTextCell, null);
						titleLbl  	= currentCell.FindViewById<TextView> (Resource.Id.SignupTitleLbl);
						textLbl   	= currentCell.FindViewById<TextView> (Resource.Id.SignupTextLbl); 
						fgImage     = currentCell.FindViewById<ImageView>(Resource.Id.fgImage);
						bgImage     = currentCell.FindViewById<ImageView>(Resource.Id.bg_image);
						progressBar = currentCell.FindViewById<ProgressBar>(Resource.Id.progressBar);
					break;
					case OmletBrandViewModel.Panel.PanelType.Like:
						currentCell = (ViewGroup)_Activity.LayoutInflater.Inflate (Resource.Layout.OmletBrand_FeatureCell, null);
						titleLbl    = currentCell.FindViewById<TextView> (Resource.Id.SignupTitleLbl);
						fgImage     = currentCell.FindViewById<ImageView>(Resource.Id.fgImage);
						bgImage     = currentCell.FindViewById<ImageView>(Resource.Id.bg_image);
						progressBar = currentCell.FindViewById<ProgressBar>(Resource.Id.progressBar);
						break;
					case OmletBrandViewModel.Panel.PanelType.Sticker:
						currentCell = (ViewGroup)_Activity.LayoutInflater.Inflate (Resource.Layout.OmletBrand_FeatureCell, null);
						titleLbl    = currentCell.FindViewById<TextView> (Resource.Id.SignupTitleLbl);
						fgImage     = currentCell.FindViewById<ImageView>(Resource.Id.fgImage);
						bgImage     = currentCell.FindViewById<ImageView>(Resource.Id.bg_image);
						progressBar = currentCell.FindViewById<ProgressBar>(Resource.Id.progressBar);
						break;
					case OmletBrandViewModel.Panel.PanelType.Gif:
						currentCell = (ViewGroup)_Activity.LayoutInflater.Inflate (Resource.Layout.OmletBrand_FeatureCell, null);
						titleLbl    = currentCell.FindViewById<TextView> (Resource.Id.SignupTitleLbl);
						fgImage     = currentCell.FindViewById<ImageView>(Resource.Id.fgImage);
						bgImage     = currentCell.FindViewById<ImageView>(Resource.Id.bg_image);
						progressBar = currentCell.FindViewById<ProgressBar>(Resource.Id.progressBar);
						break;
					case OmletBrandViewModel.Panel.PanelType.Ptt:
						currentCell = (ViewGroup)_Activity.LayoutInflater.Inflate (Resource.Layout.OmletBrand_FeatureCell, null);
						titleLbl    = currentCell.FindViewById<TextView> (Resource.Id.SignupTitleLbl);
						fgImage     = currentCell.FindViewById<ImageView>(Resource.Id.fgImage);
						bgImage     = currentCell.FindViewById<ImageView>(Resource.Id.bg_image);
						progressBar = currentCell.FindViewById<ProgressBar>(Resource.Id.progressBar);
						break;
					}
					// Each page gets its own cancellation source, so DestroyItem can stop only
					// that page's pending image loads.
					var holder = new ViewHolder () {
						CancellationSource = new CancellationTokenSource (),
						Title    = titleLbl,
						Text     = textLbl,
						FgImage  = fgImage,
						BgImage  = bgImage,
						ProgressBar = progressBar,
					};

					currentCell.Tag = holder;

					// Blank or whitespace-only panel text leaves the layout's own label text in
					// place.
					if (titleLbl != null && !string.IsNullOrWhiteSpace(panel.Title)) {
						titleLbl.Text = panel.Title;
					}

					if (textLbl != null && !string.IsNullOrWhiteSpace(panel.Text)) {
						textLbl.Text = panel.Text;
					}

					if (bgImage != null) {
						// Background images are requested at a fixed 512 through smallsize; the
						// loads are not awaited, so InstantiateItem returns right away and the
						// images appear later.
						LoadImageAsset (bgImage, holder, panel.BG, smallsize : true)
							.IgnoreExceptions ();
					}

					if (fgImage != null) {
						// Foregrounds come from bundled assets or, for downloaded panels, from the
						// local file path.
						if (panel.IsAsset) {
							LoadImageAsset (fgImage, holder, panel.URL, needShadow: panel.NeedShadow)
								.IgnoreExceptions ();
						} else {
							LoadImageFile (panel, fgImage, holder, panel.LocalPath, panel.NeedShadow)
								.IgnoreExceptions ();
							
						}
					}

					// The cell, the holder and each non-null holder view are handed to the tracker
					// so they are released with the fragment.
					_Tracker.RegisterDispose (currentCell);
					_Tracker.RegisterDispose (holder);
					holder.RegisterDispose (_Tracker);
				}
				viewPager.AddView (currentCell);

				// Returning the view itself is what lets IsViewFromObject match by identity.
				return currentCell;
			}

			/// <summary>
			/// Holds the current completion handler so the lambda can unsubscribe itself from
			/// panel.OnComplete.
			/// </summary>
			Core.OmletBrandViewModel.Panel.DownloadFileCompleted myDownloadFileCompleted;
			async Task LoadImageFile (OmletBrandViewModel.Panel panel, ImageView image, ViewHolder holder, string path, bool needShadow = false)
			{
				// If the file is not downloaded yet, the progress bar is shown and this method is
				// called again from the panel's completion event; the handler first removes itself
				// so it runs only once.
				if (!panel.IsDownloaded) {
					var progressBar = holder.ProgressBar;
					if (progressBar != null) {
						progressBar.Visibility = ViewStates.Visible;
					}
					myDownloadFileCompleted = new Core.OmletBrandViewModel.Panel.DownloadFileCompleted ((s,e) => {
						panel.OnComplete -= myDownloadFileCompleted;
						myDownloadFileCompleted = null;
						LoadImageFile(panel, image, holder, panel.LocalPath, panel.NeedShadow).IgnoreExceptions();
					});
					panel.OnComplete += myDownloadFileCompleted;
					return;
				}

				var ctx = image.Context;
				// The requested size is the larger view side, e.g. 720×480 gives 720.
				var reqDim = Math.Max(image.Width, image.Height);
				var token = holder.CancellationSource.Token;
				Bitmap bitmap       = null;
				Bitmap befShawBmp   = null;

				try {
					bitmap = await OmletBitmapLoader.GetReducedBitmapFromFile(ctx, path, reqDim, token);
					// A cancellation after the load throws into the catch, which recycles the new
					// bitmap instead of setting it on a page that may already be destroyed.
					token.ThrowIfCancellationRequested ();

					if (needShadow) {
						befShawBmp = bitmap;
						bitmap = await OmletBitmapLoader.GetShadowBitmap (bitmap, token);
						token.ThrowIfCancellationRequested ();

						// Once the shadow copy exists, the unshadowed source is recycled and
						// disposed at once.
						befShawBmp.Recycle ();
						befShawBmp.Dispose ();
					}


					image.SetImageBitmap (bitmap);

					var progressBar = holder.ProgressBar;
					if (progressBar != null) {
						progressBar.Visibility = ViewStates.Gone;
					}
				}
				catch (Exception ex) {
					Console.WriteLine (ex.Message);

					if (bitmap != null) {
						bitmap.Recycle ();
						bitmap.Dispose ();
					}

					// The Handle check skips a source bitmap that the shadow step already
					// disposed, since a disposed wrapper has a zero handle.
					if (befShawBmp != null && befShawBmp.Handle != IntPtr.Zero) {
						befShawBmp.Recycle ();
						befShawBmp.Dispose ();
					}
				}
			}

			async Task LoadImageAsset (ImageView image, ViewHolder holder, string resource, bool smallsize = false, bool needShadow = false)
			{
				var ctx = image.Context;
				var reqDim = Math.Max(image.Width, image.Height);
				// smallsize overrides the view-based size with a fixed 512.
				if(smallsize)
					reqDim = 512;
				var token = holder.CancellationSource.Token;
				Bitmap bitmap       = null;
				Bitmap befShawBmp   = null;

				try {
					bitmap = await OmletBitmapLoader.GetReducedBitmapFromAsset(ctx, resource, reqDim, token);
					token.ThrowIfCancellationRequested ();

					if (needShadow) {
						befShawBmp = bitmap;
						bitmap = await OmletBitmapLoader.GetShadowBitmap (bitmap, token);
						token.ThrowIfCancellationRequested ();

						befShawBmp.Recycle ();
						befShawBmp.Dispose ();
					}


					image.SetImageBitmap (bitmap);
				} catch {
					if (bitmap != null) {
						bitmap.Recycle ();
						bitmap.Dispose ();
					}

					if (befShawBmp != null && befShawBmp.Handle != IntPtr.Zero) {
						befShawBmp.Recycle ();
						befShawBmp.Dispose ();
					}
				}
			}

			public override bool IsViewFromObject (View view, Java.Lang.Object @object) 
			{ 
				return view == @object; 
			}

			/// <summary>
			/// Cancels the page's loads before its bitmaps are recycled, so a load that finishes
			/// late throws on its cancellation check instead of setting an image; both drawables
			/// are then cleared and the view is disposed.
			/// </summary>
			public override void DestroyItem (ViewGroup container, int position, Java.Lang.Object @object) 
			{
				var viewPager = container.JavaCast<ViewPager> ();
				var view = @object.JavaCast<View> ();

				viewPager.RemoveView (view);	
				var viewGroup = view as ViewGroup;
				var holder = viewGroup.Tag as ViewHolder;

				holder.CancellationSource.Cancel ();

				// Only BitmapDrawable contents are recycled; the image is cleared either way so
				// the view no longer references the recycled bitmap.
				var bd = holder.FgImage.Drawable as BitmapDrawable;
				if (bd != null && bd.Bitmap != null) {
					bd.Bitmap.Recycle ();
					bd.Bitmap.Dispose ();
					bd.Dispose ();
				}
				holder.FgImage.SetImageBitmap (null);

				bd = holder.BgImage.Drawable as BitmapDrawable;
				if (bd != null && bd.Bitmap != null) {
					bd.Bitmap.Recycle ();
					bd.Bitmap.Dispose ();
					bd.Dispose ();
				}
				holder.BgImage.SetImageBitmap (null);
				view.Dispose ();
			}

			protected override void Dispose (bool disposing) 
			{
				// Disposal is passed straight to the base; the view model and tracker are not
				// disposed by the adapter.
				base.Dispose (disposing);
			}
		}
	}
}
