/*
 * Shows a game's preview: name, optional description, screenshots, and close and download buttons.
 * OnCreate resolves the app item from the "ItemId" argument set by GameDownloadActivity, and
 * OnCreateView fills the views from it. The screenshot strip receives the app, and a
 * CircleIndicator is attached to the strip. Each OnResume checks whether the game is installed
 * and, if it is, finishes the hosting activity, so returning after an install closes the preview.
 * PreviewPageAdapter serves one black-backed ImageView per screenshot to a ViewPager.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using V4ViewPager = Android.Support.V4.View.ViewPager;
using Android.Support.V4.View;
using Android.Graphics;
using Core;
using Core.Model;

namespace App.Droid
{
	public partial class GameDownloadFragment : ViewModelFragment
	{
		ElvoraAppItem App;
		Typeface _TypeFace;

		public GameDownloadFragment ()
		{
		}

		public override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			var itemId = Arguments.GetByteArray ("ItemId");
			App = ElvoraDroidAppItemFactory.GetAppItem (itemId);
			// Loaded once per fragment instance and reused by the title in each OnCreateView.
			_TypeFace = Typeface.CreateFromAsset (Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			ViewGroup root = (ViewGroup)inflater.Inflate (Resource.Layout.previewdownload_content, null);
			TextView title = root.FindViewById<TextView> (Resource.Id.previewdownload_gametitle);
			TextView description = root.FindViewById<TextView> (Resource.Id.previewdownload_gamedescription);
			// With no app item, the title and description keep their layout defaults.
			if (App != null) {
				title.Text = App.Name;
				title.Typeface = _TypeFace;
				title.SetTextColor (Color.White);
				// Only a null description hides the field; an empty string still leaves it
				// visible.
				if (App.Description != null) {
					description.Text = App.Description;
					description.Visibility = ViewStates.Visible;
				} else {
					description.Visibility = ViewStates.Gone;
				}
			}

			ImageButton closeBtn = root.FindViewById<ImageButton> (Resource.Id.akpc_close_button);
			closeBtn.Click += CloseClickHandler;

			ImageButton downloadBtn = root.FindViewById<ImageButton> (Resource.Id.previewdownload_actionbutton);
			downloadBtn.Click += DownloadClickHandler;

			//pager init
			ImageHorizontalScrollView indicator = root.FindViewById<ImageHorizontalScrollView> (Resource.Id.previewdownload_thumbview);
			CircleIndicator page = root.FindViewById<CircleIndicator> (Resource.Id.indicator);
			// The circle indicator follows the pages of the screenshot scroll view.
			page.SetPager (indicator);

			indicator.SetScreenshotItems (App);

			return root;
		}

		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);
		}

		public override void OnResume ()
		{
			base.OnResume ();
			// Checked on every resume, so coming back after installing the game finishes the
			// activity instead of showing the preview again.
			if (DroidGamesUtil.CheckIfGameIsInstalled(App)) {
				Activity.Finish ();
			}
		}

		public void CloseClickHandler(object sender, EventArgs e)
		{
			((GameDownloadActivity)Activity).NavigateBack ();
		}

		/// <summary>
		/// Both the download prompt and the installed check in OnResume receive the same App
		/// resolved in OnCreate.
		/// </summary>
		public void DownloadClickHandler(object sender, EventArgs e)
		{
			DroidGamesUtil.DownloadPrompt (this, App);
		}

		partial class PreviewPageAdapter : PagerAdapter
		{
			ElvoraAppItem App;

			public PreviewPageAdapter (ElvoraAppItem app)
			{
				App = app;
			}

			public override Java.Lang.Object InstantiateItem (ViewGroup container,int position)
			{
				// The container must be a support ViewPager; the JavaCast gives the typed view
				// that AddView and RemoveView are called on.
				var containerProper = Android.Runtime.Extensions.JavaCast<V4ViewPager> (container);
				var icon = new ImageView (container.Context);
				icon.LayoutParameters = new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
				icon.SetBackgroundColor (Color.Black);

				LoadThumbnail (App, icon, position);

				containerProper.AddView (icon);

				// The page view itself is returned as the page key, which is what
				// IsViewFromObject's reference comparison relies on.
				return icon;
			}

			public override void DestroyItem (ViewGroup container,int position,Java.Lang.Object @object)
			{
				var containerProper = Android.Runtime.Extensions.JavaCast<V4ViewPager> (container);
				var viewProper = Android.Runtime.Extensions.JavaCast<View> (@object);
				containerProper.RemoveView (viewProper);
			}

			public override bool IsViewFromObject (Android.Views.View view, Java.Lang.Object @object)
			{
				return view == @object;
			}

			public override int Count {
				get {
					// One page per entry in ScreenshotsList; 0 screenshots gives an empty pager.
					return App.ScreenshotsList.Count;
				}
			}

		}
	}
}
