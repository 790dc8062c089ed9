/*
 * Answers GET_CONTENT requests for the sticker mime type by showing a sticker picker fragment and
 * returning the chosen sticker. OnCreate works out the space the picker may use, creates the
 * fragment or reuses the one restored under its tag, and sets a Canceled result. StickersFragment
 * calls StickerSelected, which puts the sticker's JSON and a content URI for its thumbnail blob
 * into the result and finishes the activity.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using ZXing.Mobile;
using Gartevia;
using Core;
using Vernacular;



using Android.Net;
using Android.Provider;

using Android.Support.V4.App;


namespace App.Droid
{
	[Activity(Exported=true, Label="@string/ChooseaSticker")]
	[IntentFilter(new[]{ Android.Content.Intent.ActionGetContent }, DataMimeType="vnd.zaldaria/sticker", Categories=new[] { Android.Content.Intent.CategoryDefault })]
	public class StickerPickerActivity : BaseSherlockActivity, StickersFragment.StickerSelectedListener
	{
		private const string FragmentTagStickers = "stickers";
		public const string ExtraStickerJson = "sticker";
		public const string ExtraStickerMode = "Mode";
		public const string ExtraPickerHeight = "PickerHeight";
		private StickersFragment _StickersFrag;
		// Passed to the fragment under ExtraStickerMode to choose its mode.
		private int StickerModeEditPhoto = 1;
		public const int RequestStickerStore = 4;
		public const int RequestMakeSticker = 5;
		public const int RequestPickPictureForCustomSticker = 6;
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			Title = Catalog.GetString("Choose a Sticker");
			// The picker height is the screen height minus the status bar and, if the theme
			// defines one, the action bar; for example, 640 - 24 - 56 = 560.
			int pickerHeight = (int)PlatformUtils.ScreenRect.Size.Height - StatusBarHeight;
			int actionBarHeight = 0;
			var tv = new TypedValue ();
			if (Theme.ResolveAttribute (Android.Resource.Attribute.ActionBarSize, tv, true)) {
				actionBarHeight = TypedValue.ComplexToDimensionPixelSize (tv.Data, Resources.DisplayMetrics);
				// Both bar heights are turned into dip before they are subtracted.
				actionBarHeight = PlatformUtils.ConvertPixToDip (actionBarHeight);

				pickerHeight -= actionBarHeight;
			}


			SetContentView(Resource.Layout.StickerPickerActivity);

			var fm = FragmentManager;
			// After the activity is recreated, the fragment restored under this tag is reused with
			// the arguments it already has, so new arguments are only built on first creation.
			_StickersFrag = fm.FindFragmentByTag(FragmentTagStickers) as StickersFragment;
			if (_StickersFrag == null)
			{
				_StickersFrag = new StickersFragment();
				var arguments = new Bundle();
				arguments.PutInt(ExtraStickerMode, StickerModeEditPhoto);
				arguments.PutInt(ExtraPickerHeight, pickerHeight);
				arguments.PutInt("CollectionType", (int)StickerCollectionPicker.CollectionMode.Stickers);
				_StickersFrag.Arguments = arguments;
			}
			fm.BeginTransaction().Replace(Resource.Id.stickers, _StickersFrag, FragmentTagStickers).Commit();


			// Canceled stays the result unless StickerSelected replaces it, so leaving by back or
			// home returns no sticker.
			SetResult(Result.Canceled);
		}
		public int StatusBarHeight
		{
			get {
				int result = 0;
				// Looks up the platform's status bar dimension; if it is not found, the height is
				// 0.
				int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
				if (resourceId > 0) {
					result = Resources.GetDimensionPixelSize(resourceId);
				}
				return PlatformUtils.ConvertPixToDip (result);
			}
		}
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
			case Android.Resource.Id.Home:
				SetResult(Result.Canceled);
				Finish();
				return true;
			default:
				return base.OnOptionsItemSelected(item);
			}
		}

		public void StickerSelected(LDSticker image)
		{
			var json = JsonUtils.SerializeObject(image);

			var data = new Intent();
			var linkHash = GarteviaBlobProcessor.HashForGarteviaUrl(image.ThumbnailBlobLinkString);
			// The returned URI is built from a hash of the thumbnail link, and the full sticker
			// travels as JSON under ExtraStickerJson.
			Android.Net.Uri uri = OSMContentProvider.UriForBlob(linkHash);

			data.SetDataAndType (uri, "vnd.zaldaria/sticker");
			data.PutExtra(ExtraStickerJson, json);
			SetResult(Result.Ok, data);

			Finish();
		}

	}
}
