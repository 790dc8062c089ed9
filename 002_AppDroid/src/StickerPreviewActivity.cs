/*
 * Previews one sticker pack, selected by its index in StickerStoreActivity's shared view model,
 * which is passed in the "StickerPackPreview" intent extra. OnCreate fills in a localized title
 * and description and starts two async image loads: a thumbnail and a preview chosen by screen
 * orientation. It then sets the button or progress bar from the pack's entry in the shared
 * StickerStoreViewModel.StickerProgress table, keyed by pack id. Releasing a touch on the button
 * calls StartDownloadHandler. That method subscribes to the entry's progress events and launches
 * the purchase flow. Each progress event drives ToggleDownloadStatus between three states, using
 * the shared ProgressValue rather than the event arguments.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics;

using Java.Util;

using Gartevia;

using Vernacular;

using Core;
using Core.Utilities;
using Core.Model;
using Core.Html;

namespace App.Droid
{
    [Activity(Label = "@string/inappbilling", Icon = "@drawable/ChatsIcon")]
    public class StickerPreviewActivity : BaseSherlockActivity
    {
        /// <summary>
        /// State codes understood only by ToggleDownloadStatus: button enabled, progress shown, and
        /// finished.
        /// </summary>
        public const int DownloadEnabled = 1;
        public const int DownloadInProgress = 2;
        public const int DownloadDone = 3;

        private ProgressBar progress;
        private Button downloadButton;
		private ProgressBar previewLoader;
        private ProgressBar thumbLoader;

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            StickerItem _StickerPack = null;

            // A missing extra yields -1, so an error dialog is shown and OnCreate returns before
            // any layout is set.
            int stickerPos = Intent.GetIntExtra ("StickerPackPreview", -1);
			if (stickerPos >= 0) {
                // Assumes the store activity's static list still holds the item at this index.
                _StickerPack = StickerStoreActivity._ViewModel.StickersVM.Items[stickerPos];
            } else {
                PlatformTasks.AlertDialog(this, Vernacular.Catalog.GetString("Error", null), 
                    Vernacular.Catalog.GetString("Could not get sticker pack preview", null), null);
                return;
            }

            Gartevia.LDStickerPackInfoUserMutable stickerPackInfo = _StickerPack.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable;

			int iconSize = Resources.GetDimensionPixelSize (Resource.Dimension.avatar_width_standard);
            SetContentView (Resource.Layout.StickerPreview);
            this.FindViewById (global::Android.Resource.Id.Content).SetBackgroundColor(global::Android.Graphics.Color.White);

            TextView title = FindViewById<TextView>(Resource.Id.stickerName);
			TextView description = FindViewById<TextView>(Resource.Id.sticker_description);
            ImageView stickerThumb = FindViewById<ImageView>(Resource.Id.stickerThumbImage);
            downloadButton = FindViewById<Button>(Resource.Id.download_button);
            progress = FindViewById<ProgressBar>(Resource.Id.progressBar);
            thumbLoader = FindViewById<ProgressBar>(Resource.Id.thumb_loader);
            previewLoader = FindViewById<ProgressBar>(Resource.Id.preview_loader);

            //Taking into account translations when available
            string contentLanguage = PlatformUtils.OmletUILocale.Language;
            string localizedString;
            // Translations are keyed by language code; for example, with "de" present the German
            // name is used, otherwise the untranslated Name.
            if (stickerPackInfo.NameTranslations != null && stickerPackInfo.NameTranslations.TryGetValue(contentLanguage, out localizedString))
            {
                title.Text = localizedString;
            }
            else
            {
                title.Text = stickerPackInfo.Name;
            }

            if (stickerPackInfo.DescriptionTranslations != null && stickerPackInfo.DescriptionTranslations.TryGetValue(contentLanguage, out localizedString))
            {
                description.Text = localizedString;
            }
            else
            {
                // Unlike the title, a null description is shown as an empty string.
                description.Text = (stickerPackInfo.Description == null) ? string.Empty : stickerPackInfo.Description;
            }

            // The thumbnail comes from the pack's first sticker, so the pack must contain at least
            // one sticker.
            byte[] stickerThumbHash = GarteviaBlobProcessor.HashForGarteviaUrl(_StickerPack
                .StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers[0].ThumbnailBlobLinkString);

            // Not awaited; the returned task is passed to IgnoreExceptions so OnCreate continues
            // while the image loads.
            LoadSticker(stickerThumb, stickerThumbHash, iconSize).IgnoreExceptions();

            ImageView stickerPreview = FindViewById<ImageView>(Resource.Id.stickerPreviewImage);
			// Padding values are in pixels: 50 start and end, 20 top, 10 bottom.
			stickerPreview.SetPaddingRelative(50, 20, 50, 10);
            stickerPreview.SetAdjustViewBounds(true);

            //Fetch the sticker
            Gartevia.LDStickerPackInfoUserMutable packInfoContainer = _StickerPack.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable;
            byte [] stickerPreviewHash;
            // Taller-than-wide screens use the portrait preview when its link exists, and
            // wider-than-tall screens use the landscape one. A square screen or a missing link
            // falls back to the first sticker's full-size image. Each case prefers the stored hash
            // and derives one from the URL only when that hash is null.
            if (PlatformUtils.ScreenRect.Height > PlatformUtils.ScreenRect.Width && _StickerPack.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.PortraitPreviewPackLink != null)
            {
                stickerPreviewHash = packInfoContainer.PortraitEncryptedPreviewHash
                    ?? GarteviaBlobProcessor.HashForGarteviaUrl (packInfoContainer.PortraitPreviewPackLink);
            }
            else if (PlatformUtils.ScreenRect.Height < PlatformUtils.ScreenRect.Width && _StickerPack.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.LandscapePreviewPackLink != null)
            {
                stickerPreviewHash = packInfoContainer.LandscapeEncryptedPreviewHash
                    ?? GarteviaBlobProcessor.HashForGarteviaUrl (packInfoContainer.LandscapePreviewPackLink);
            }
            else
            {
                stickerPreviewHash = packInfoContainer.Stickers [0].FullsizeDecryptedHash
                    ?? GarteviaBlobProcessor.HashForGarteviaUrl (packInfoContainer.Stickers [0].FullsizeBlobLinkString);
            }

            // Shows the preview loader until the image arrives, then center-crops it.
            LoadMaster(stickerPreview, stickerPreviewHash, 0).IgnoreExceptions();

            // Touch fires for every motion event of a gesture; only Up starts a download, so one
            // press and release starts it once.
            downloadButton.Touch += delegate(object sender, View.TouchEventArgs e) {

                    if(e.Event.Action == MotionEventActions.Up)
                    {
                        StartDownloadHandler(_StickerPack, false);
                    }

                return;
            };

			progress.Progress = ((StickerUtils.StickerDownloadProgress)StickerStoreViewModel.StickerProgress[_StickerPack.Id]).ProgressValue;

            // IF ALREADY DOWNLOADING
            if (((StickerUtils.StickerDownloadProgress)StickerStoreViewModel.StickerProgress[_StickerPack.Id]).ProgressValue > 0
                && ((StickerUtils.StickerDownloadProgress)StickerStoreViewModel.StickerProgress[_StickerPack.Id]).ProgressValue < 100)
            {
                ToggleDownloadStatus(_StickerPack, DownloadInProgress);

                StartDownloadHandler(_StickerPack, true);
            }
            else if (_StickerPack.Pinned)  // ELSE IF PINNED
            {
                ToggleDownloadStatus(_StickerPack, DownloadDone);
            }
            else 
            { 
                // ELSE IF FREE OR BUY 
                ToggleDownloadStatus(_StickerPack, DownloadEnabled);
            }
        }

		/// <summary>
		/// Shows the thumbnail spinner only for the duration of the fetch.
		/// </summary>
		async Task LoadSticker(ImageView imgView, byte[] imgHash, int iconSize)
		{
			thumbLoader.Visibility = Android.Views.ViewStates.Visible;
            OmletBitmapLoader.CachedBitmap cbm = await OmletBitmapLoader.GetStickerBitmapAsync(this, imgHash, iconSize, default(System.Threading.CancellationToken));
			thumbLoader.Visibility = Android.Views.ViewStates.Gone;
			imgView.SetImageBitmap (cbm.Bitmap);
		}

		async Task LoadMaster(ImageView imgView, byte[] imgHash, int iconSize)
		{
			previewLoader.Visibility = Android.Views.ViewStates.Visible;
            OmletBitmapLoader.CachedBitmap cbm = await OmletBitmapLoader.GetStickerBitmapAsync(this, imgHash, iconSize, default(System.Threading.CancellationToken));
			previewLoader.Visibility = Android.Views.ViewStates.Gone;
			imgView.SetImageBitmap (cbm.Bitmap);
			imgView.SetScaleType (ImageView.ScaleType.CenterCrop);
		}

        /// <summary>
        /// async void, so callers cannot await it; every call adds one more handler to the same
        /// Progress event.
        /// </summary>
        public async void StartDownloadHandler(StickerItem stickerPack, bool alreadyDownloading)
        {
            EventHandler<StickerUtils.DownloadProgress> downloadProgressUpdateHandler = (s, e) => {

                    // A negative value resets the button to enabled and stores 0, so that
                    // reopening the preview does not treat the pack as still downloading.
                    if (((StickerUtils.StickerDownloadProgress)StickerStoreViewModel.StickerProgress[stickerPack.Id]).ProgressValue < 0)
                    {
                        ToggleDownloadStatus(stickerPack, StickerPreviewActivity.DownloadEnabled);
                        ((StickerUtils.StickerDownloadProgress)StickerStoreViewModel.StickerProgress[stickerPack.Id]).ProgressValue = 0;
                        return;
                    }
                    // For any non-negative value the bar is shown first. Below 100 it only updates
                    // the bar; at 100 or more it switches to the finished tick and requests
                    // redraws.
                    ToggleDownloadStatus(stickerPack, StickerPreviewActivity.DownloadInProgress);
                    
                    // if the download is less than 100%
					if (((StickerUtils.StickerDownloadProgress)StickerStoreViewModel.StickerProgress[stickerPack.Id]).ProgressValue < 100)
                    {
						progress.Progress = ((StickerUtils.StickerDownloadProgress)StickerStoreViewModel.StickerProgress[stickerPack.Id]).ProgressValue;
                    }
                    else
                    {
                        ToggleDownloadStatus(stickerPack, StickerPreviewActivity.DownloadDone);
						progress.PostInvalidate();
						downloadButton.PostInvalidate();
                    }
                };

            ((StickerUtils.StickerDownloadProgress)StickerStoreViewModel.StickerProgress[stickerPack.Id]).Progress.ProgressChanged += downloadProgressUpdateHandler;

            // The returned task is not awaited; further UI changes arrive only through the handler
            // above.
            StickerUtils.LaunchFreePurchaseFlow(this, alreadyDownloading,
                stickerPack, ((StickerUtils.StickerDownloadProgress)StickerStoreViewModel.StickerProgress[stickerPack.Id]).Progress, StickerStoreViewModel.StickerProgress).IgnoreExceptions();
        }

        /// <summary>
        /// Switches the views between the three download states. The in-progress state hides the
        /// button entirely; the enabled and done states make it visible again.
        /// </summary>
        private void ToggleDownloadStatus(StickerItem item, int downloadState)
        {
            if (downloadState == StickerPreviewActivity.DownloadEnabled)
            {
				downloadButton.SetBackgroundResource(Resource.Drawable.bluebutton);
                progress.Visibility = ViewStates.Gone;
				downloadButton.Visibility = ViewStates.Visible;
				downloadButton.Enabled = true;
				downloadButton.SetTextColor (Color.White);
				// Free packs read "Free"; otherwise the button shows the USD price via ToString.
				if (item.StickerPackInfo.SystemMutableContainer.StickerPackInfoSystemMutable.Price.Free) {
					downloadButton.Text = Catalog.GetString ("Free", null);
				} else {
					downloadButton.Text = item.StickerPackInfo.SystemMutableContainer.StickerPackInfoSystemMutable.Price.Usd.ToString ();
				}
            }
            else if (downloadState == StickerPreviewActivity.DownloadInProgress)
            {
                downloadButton.Visibility = ViewStates.Gone;
                progress.Visibility = ViewStates.Visible;
                // Restores the bar from the shared value so it does not start at zero while a
                // download is running.
                progress.Progress = ((StickerUtils.StickerDownloadProgress)StickerStoreViewModel.StickerProgress[item.Id]).ProgressValue;
            }
            else if (downloadState == StickerPreviewActivity.DownloadDone)
            {
                progress.Visibility = ViewStates.Gone;
				// The finished state keeps the button visible, but disabled and with no text,
				// showing only the tick background.
				downloadButton.Enabled = false;
				downloadButton.Text = String.Empty;
				downloadButton.Visibility = ViewStates.Visible;
				downloadButton.SetBackgroundResource(Resource.Drawable.tick);
            }
        }

		public override bool OnOptionsItemSelected (Android.Views.IMenuItem item)
		{
			switch (item.ItemId) {
			// The Up button goes through OnBackPressed so both ways out finish with the same slide
			// animation.
			case Android.Resource.Id.Home:
				OnBackPressed();
				return true;
			}
			return base.OnOptionsItemSelected (item);
		}

		public override void OnBackPressed()
		{
			Finish();
			// Called right after Finish so this activity's exit uses the slide-left/slide-right
			// pair instead of the default transition.
			OverridePendingTransition (Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
		}
    }
}
