/*
 * Shows the sticker store as a list of sticker packs and opens a preview screen when a row is
 * tapped. Each OnCreate puts a new view model in the public static _ViewModel field, and the list
 * adapter is built from it. The click handler is attached in OnResume and removed in OnPause, so
 * taps are handled only while the activity is in the foreground. Back and the home button both
 * finish the activity with a reverse slide animation.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using System.Timers;
using App.Droid;
using Core;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using static Core.PlatformUtils;
using StickerItem = Core.Model.StickerItem;
using Android.Graphics;
using Java.Lang;
using Vernacular;
using static Android.Widget.AdapterView;

namespace App.Droid
{
	[global::Android.App.ActivityAttribute(Label="@string/inappbilling", Icon="@drawable/ChatsIcon" )]
	public class StickerStoreActivity : BaseSherlockActivity
	{
	    public const string OPEN_STICKER_PACK_PREVIEW = "OpenStickerPackPreview";
	    public const string StickerPackPreview = "StickerPackPreview";

		private ListView _StickerList;
		/// <summary>
		/// Replaced on every OnCreate, so it holds the view model of the most recently created
		/// activity.
		/// </summary>
		public static StickerStoreViewModel _ViewModel;

		private ListView lv;
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			Title = Catalog.GetString("Sticker Store");

			SetContentView(Resource.Layout.page_sticker_store);

			lv = FindViewById<ListView>(Resource.Id.StickerListView);
			lv.SetBackgroundColor(Android.Graphics.Color.White);

			_StickerList = lv;

			_ViewModel = new StickerStoreViewModel();
			RegisterViewModel(_ViewModel);

			StickerStoreListAdapter stickerStoreListAdapter = new StickerStoreListAdapter(this, _ViewModel.StickersVM);
			_StickerList.Adapter = stickerStoreListAdapter;
		}

		protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
		    StickerItem s = _ViewModel.StickersVM.Items[e.Position];

		    Intent intent = new Intent(this, typeof(StickerPreviewActivity));
		    // Only the row position goes under the StickerPackPreview key, not the pack id.
		    intent.PutExtra(StickerPackPreview, e.Position);
		
		    StartActivity(intent);
		   
		    OverridePendingTransition(Resource.Animation.push_in_to_right, Resource.Animation.slide_out_to_left);
		}

	    protected override void OnResume()
		{
			base.OnResume();

			// Pairing this with the removal in OnPause keeps one subscription at a time.
			// Subscribing again without removing would open the preview twice per tap.
			_StickerList.ItemClick += OnListItemClick;
		}

		protected override void OnPause()
		{
			base.OnPause();

			_StickerList.ItemClick -= OnListItemClick;
		}

		public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					{
						this.OnBackPressed();
						return true;
					}
				default:
					{
						return base.OnOptionsItemSelected(item);
					}
			}
		}

		public override void OnBackPressed()
		{
			this.Finish();
			// Called after Finish so this exit animation replaces the default one.
			OverridePendingTransition(Resource.Animation.push_back_in_to_right, Resource.Animation.push_back_out_to_left);
		}
    }
}
