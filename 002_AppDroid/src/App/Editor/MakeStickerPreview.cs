/*
 * Shows a sticker image that an earlier editing screen wrote to a temporary file, and lets the
 * user add it to the custom sticker collection from the action bar. The file's path and size
 * arrive as intent extras keyed by MakeStickerActivity constants. OnCreate loads the bitmap and,
 * unless a stored preference says the tip was dismissed, schedules an overlay that points at the
 * save action until it is tapped. Saving copies the temp file through StickerUtils, shows a
 * confirmation, then returns Result.Ok to the caller and closes. Back or Home closes without
 * setting a result.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using App.Droid;
using Core;
using Core.Html;
using Android.Widget;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.IO;
using Core.Editor;
using Android.Views;
using Vernacular;
using System.Threading.Tasks;
using Resource = App.Droid.Resource;

namespace App.Editor
{
	[Activity(Label = "@string/make_sticker")]
	public class MakeStickerPreview : BaseSherlockActivity, IContextProvider
	{
		/// <summary>
		/// Path of the temporary image file. It is read in OnCreate and used again when saving, so
		/// the file must still exist when the save item is chosen.
		/// </summary>
		private string _CustomStickerTempPath;
		private int _CustomStickerWidth;
		private int _CustomStickerHeight;
        private FrameLayout _TeachFrameLayout;

        private AppPreferences _MakeStickerPrefs;
		public string LocalizedSaveTip {
			get {
				return Catalog.GetString ("Save this image as your sticker!", "https://translations.example/translation/2014_June_V1/MakeStickerPreview_36.jpg");
			}
		}
		public string LocalizedPreviewTitle {
			get {
				return Catalog.GetString ("Preview", "https://translations.example/translation/2014_June_V1/MakeStickerPreview_42.jpg");
			}
		}
       
        /// <summary>
        /// Owned by this activity and recycled in OnDestroy, which is why the reference is kept
        /// here rather than only inside the drawable.
        /// </summary>
        private Bitmap _PreviewBitmap;

		protected override void OnCreate (Bundle bundle) {
            base.OnCreate(bundle);

            Title = LocalizedPreviewTitle;
            ActionBar.Title = LocalizedPreviewTitle;

			SetContentView (Resource.Layout.MakeStickerPreview);

			var extras = Intent.Extras;
			_CustomStickerTempPath = extras.GetString (MakeStickerActivity.CUSTOM_STICKER_TEMP_PATH);
			_CustomStickerWidth = extras.GetInt (MakeStickerActivity.CUSTOM_STICKER_WIDTH);
			_CustomStickerHeight = extras.GetInt (MakeStickerActivity.CUSTOM_STICKER_HEIGHT);

			_PreviewBitmap = MakeStickerActivity.getBitmap (_CustomStickerTempPath);
			Drawable previewDrawable = new BitmapDrawable (Resources, _PreviewBitmap);

			var previewImageView = FindViewById<ImageView> (Resource.Id.MakeStickerPreviewImageView);
			previewImageView.SetImageDrawable (previewDrawable);

            _MakeStickerPrefs = AppPreferences.Load("make_sticker_prefs");
            _TeachFrameLayout = FindViewById<FrameLayout>(Resource.Id.makestickerActTeachFrameLayout);
            // The preference defaults to true, so the overlay appears on first use and stays off
            // once OnTeachFrameLayoutOnClick has stored false.
            var isShowSaveTip = _MakeStickerPrefs.Get<bool>("isShowSaveTip", true);
            if (isShowSaveTip) {
                // The overlay reads the frame's Width and Height, which are zero before the first
                // layout pass, so it is built after a delay rather than directly in OnCreate.
                new DispatchAdapter().InvokeDelayed(400, OnTeachFrameLayoutChanged);
            }
		}

        protected override void OnDestroy() {
            base.OnDestroy();
            // Recycling frees the pixel memory at once. The IsRecycled check and the nulling keep
            // a repeated call from touching a recycled bitmap.
            if (_PreviewBitmap != null && !_PreviewBitmap.IsRecycled) {
                _PreviewBitmap.Recycle();
                _PreviewBitmap = null;
            }
        }

        private void OnTeachFrameLayoutChanged() {
            var width = _TeachFrameLayout.Width;
            var height = _TeachFrameLayout.Height;
            // Integer math multiplies before dividing to keep precision: a 1600 px tall frame
            // gives an 80 px arrow, and a 1080 px wide frame gives a 32 px right margin.
            var saveHeight = height * 5 / 100;

            var saveRedFrameLayoutParams = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.WrapContent, saveHeight);
            saveRedFrameLayoutParams.Gravity = GravityFlags.Right | GravityFlags.Top;
            saveRedFrameLayoutParams.TopMargin = 0;
            saveRedFrameLayoutParams.RightMargin = width * 3 / 100;

            var saveRedImageView = new ImageView(this);
            saveRedImageView.SetScaleType(ImageView.ScaleType.FitCenter);
            saveRedImageView.SetBackgroundResource(Resource.Drawable.edit_red_arrow);
            _TeachFrameLayout.AddView(saveRedImageView, saveRedFrameLayoutParams);

            // The tip box is three fifths of the frame width, 648 px for 1080, and starts at three
            // fifths of the arrow height, 48 px for 80, so it overlaps the arrow's lower part.
            var saveRedTipsWidth = width * 3 / 5;
            var saveRedTipsTopMargin = saveHeight * 3 / 5;
            saveRedFrameLayoutParams = new FrameLayout.LayoutParams(saveRedTipsWidth, FrameLayout.LayoutParams.WrapContent);
            saveRedFrameLayoutParams.Gravity = GravityFlags.Right | GravityFlags.Top;
            saveRedFrameLayoutParams.TopMargin = saveRedTipsTopMargin;
            saveRedFrameLayoutParams.RightMargin = 0;

            var saveRedTextView = new TextView(this);
            saveRedTextView.SetBackgroundResource(Resource.Drawable.edit_red_tips_bg);
            saveRedTextView.Text = LocalizedSaveTip;
            saveRedTextView.SetTextColor(Color.White);

            _TeachFrameLayout.AddView(saveRedTextView, saveRedFrameLayoutParams);

            // The whole frame is the tap target, and only this click dismisses the overlay.
            _TeachFrameLayout.Click += OnTeachFrameLayoutOnClick;
        }

        private void OnTeachFrameLayoutOnClick(Object sender, EventArgs e) {
            // The preference is persisted before hiding so the tip stays off in later launches.
            // The handler is then detached so further taps do nothing.
            _MakeStickerPrefs.Edit().Set("isShowSaveTip", false).Save();

            _TeachFrameLayout.Visibility = ViewStates.Gone;
            _TeachFrameLayout.Click -= OnTeachFrameLayoutOnClick;
        }
		private static string CustomStickerFolderPath {
			get {
				// Folder under the external cache that SaveCustomSticker creates before adding a
				// sticker. Directory.CreateDirectory does nothing when the folder already exists.
				return string.Format ("{0}/data/custom/", PlatformUtils.AppDataDirectoryExternalCache);
			}
		}

		private void saveCustomSticker ()
		{
			SaveCustomSticker (this , _CustomStickerTempPath);
			// The continuation runs only after the user closes the alert. It is scheduled on the
			// UI synchronization context because SetResult and Finish act on the activity.
			ExceptionSupport.DieOnException (PlatformTasks.AlertDialog(this, Catalog.GetString ("Save", "https://translations.example/translation/2014_June_V1/MakeStickerPreview_143.jpg"), Catalog.GetString ("We've saved your sticker to your collection!"), null)
			 	.ContinueWith(okTask => {
					SetResult (Result.Ok);                                
					Finish ();                                                                                
				}, TaskScheduler.FromCurrentSynchronizationContext()));		
		}

		/// <summary>
		/// Static and independent of instance state, so it can be called with any context provider
		/// and temp path.
		/// </summary>
		public static void SaveCustomSticker (IContextProvider context, string temp)
		{
			if (!File.Exists(CustomStickerFolderPath)) {
				Directory.CreateDirectory (CustomStickerFolderPath);
			}

			// The temp path is wrapped in a file URI for PlatformUtils, and the stream it returns
			// is closed once AddCustomSticker has read it.
			var stream = PlatformUtils.GetReadableStream (new System.Uri (string.Format ("file://{0}", temp)));

			StickerUtils.AddCustomSticker (stream);

			stream.Close ();
		}
		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.HomeSaveMenu, menu);
			return base.OnCreateOptionsMenu (menu);                                     
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) {                                     
				case Android.Resource.Id.Home:
					// Home goes through OnBackPressed, which finishes without calling SetResult,
					// so the caller gets the default canceled result.
					OnBackPressed();                                                                                
					break;                              
				case Resource.Id.CompledSaveSticker:
					saveCustomSticker ();
					break;                                                                      
				default:
					return base.OnOptionsItemSelected(item);
			}
			// Returning true marks Home and save as handled. Any other item goes to the base class
			// instead.
			return true;                                                            
		}
		public override void OnBackPressed ()
		{
			Finish ();                                                      
		}
		#pragma warning restore 0649, 4014

	}
}
