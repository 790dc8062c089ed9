/*
 * Binds sticker packs to recycled list rows. Each row shows a localized name and description, a
 * thumbnail that loads asynchronously, and a button or progress bar for the pack's download state.
 * Download progress for each pack lives in the shared StickerStoreViewModel.StickerProgress table,
 * keyed by pack id, so it outlives row recycling. Lifting a finger off the button starts
 * StartDownloadHandler, which hooks a progress handler to the row and launches the free purchase
 * flow. GetView does the same for a pack whose progress lies strictly between 0 and 100. Because
 * rows are reused, the holder's Id and a per-binding CancellationTokenSource stop stale async work
 * from drawing over a row that now shows another pack.
 */
using System;
using System.Linq;
using System.Text;

using Android.App;
using Android.Widget;
using Android.Views;
using Android.Net;
using Android.Content;
using Core.Model;
using System.Threading.Tasks;
using Core;
using Gartevia;
using Java.IO;
using static Core.StickerUtils;
using System.Threading;
using Android.Graphics;
using static Core.PlatformUtils;
using Vernacular;

namespace App.Droid
{
	public class StickerStoreListAdapter : ViewModelListAdapter<StickerItem>
	{
		private Activity context;
		/// <summary>
		/// Row states for ToggleDownloadStatus. Enabled shows a price or "Free" button, in progress
		/// shows the bar, and done shows a disabled button with a check mark.
		/// </summary>
		public const int DownloadEnabled = 1;
		public const int DownloadInProgress = 2;
		public const int DownloadDone = 3;

		public StickerStoreListAdapter(Activity context, ViewModelList<StickerItem> vml_stickers) : base (vml_stickers)
		{
			this.context = context;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var item = Items[position];
			string locale = OmletUILocale.Language;
			ViewHolder holder;
			if (convertView == null)
			{
				convertView = context.LayoutInflater.Inflate(Resource.Layout.list_item_sticker, parent, false);
				holder = new ViewHolder();

				holder.Name = convertView.FindViewById<TextView>(Resource.Id.StickerName);
				holder.Description = convertView.FindViewById<TextView>(Resource.Id.sticker_description);
				holder.Thumbnail = convertView.FindViewById<ImageView>(Resource.Id.sticker_thumbnail);
				holder.DownloadButton = convertView.FindViewById<Button>(Resource.Id.HolderDownloadStatus);
				holder.DownloadProgress = convertView.FindViewById<ProgressBar>(Resource.Id.HolderDownloadProgress);
				holder.ThumbnailLoader = convertView.FindViewById<ProgressBar>(Resource.Id.Loader);
				holder.CancellationTokenSource = new CancellationTokenSource();
				holder.DownloadButton.Touch += Holder_DownloadStatus_Touch;

				convertView.Tag = holder;
			}
			else
			{
				holder = (ViewHolder)convertView.Tag;
				// Cancels the thumbnail load started for the pack this row showed before, then
				// gives the new binding a fresh token.
				holder.CancellationTokenSource.Cancel();
				holder.CancellationTokenSource = new CancellationTokenSource();
			}

			// Every bound pack gets a progress entry here, so the later lookups by item.Id and
			// holder.Id always find one.
			if (!StickerStoreViewModel.StickerProgress.Contains(item.Id))
			{
				StickerStoreViewModel.StickerProgress.Add(item.Id, new StickerDownloadProgress());
			}

			holder.Id = item.Id;

			var mutable = item.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable;

			string value;

			// A translation for the current UI language wins. Otherwise the default Name is used,
			// and likewise a null Description shows as empty.
			if ((mutable.NameTranslations != null) && (mutable.NameTranslations.TryGetValue(locale, out value)))
			{
				holder.Name.Text = value;
			}
			else
			{
				holder.Name.Text = mutable.Name;
			}

			if ((mutable.DescriptionTranslations != null) && (mutable.DescriptionTranslations.TryGetValue(locale, out value)))
			{
				holder.Description.Text = value;
			}
			else
			{
				holder.Description.Text = mutable.Description ?? string.Empty;
			}

			// Not awaited, and its exceptions are ignored, so GetView returns while the thumbnail
			// is still loading.
			ExceptionSupport.IgnoreExceptions(LoadStickerThumbnail(convertView, item, holder), true);

			holder.DownloadProgress.Progress = ((StickerDownloadProgress)StickerStoreViewModel.StickerProgress[item.Id]).ProgressValue;

			// A value of 40, for example, puts the row in the progress state and reattaches a
			// handler with alreadyDownloading true. Values of 0 or 100 fall through to the Pinned
			// check.
			if (((StickerDownloadProgress)StickerStoreViewModel.StickerProgress[holder.Id]).ProgressValue < 100 && ((StickerDownloadProgress)StickerStoreViewModel.StickerProgress[holder.Id]).ProgressValue > 0) 
			{
				ToggleDownloadStatus(holder.DownloadButton, holder.DownloadProgress, item, DownloadInProgress);
				StartDownloadHandler (context, true, holder, item);
			}
			else if (item.Pinned)
			{
				ToggleDownloadStatus(holder.DownloadButton, holder.DownloadProgress, item, DownloadDone);
			}
			else
			{
				ToggleDownloadStatus(holder.DownloadButton, holder.DownloadProgress, item, DownloadEnabled);
			}

			return convertView;
		}

		private void Holder_DownloadStatus_Touch(object sender, View.TouchEventArgs e)
		{
			Button button = (Button)sender;
			// The holder is read from the view two parents above the button, so this depends on
			// how the list_item_sticker layout is nested.
			View view = (View)button.Parent.Parent;

			ViewHolder holder = (ViewHolder)view.Tag;
			// Touch fires for down, move and up, so only the up event starts a download, once per
			// tap.
			if (e.Event.Action == MotionEventActions.Up)
			{
				// The holder's Id is read at touch time, so this is the pack the row shows now.
				var sticker = Items.SingleOrDefault(item => item.Id == holder.Id);
				StartDownloadHandler(context, false, holder, sticker);
			}
		}

		public class ViewHolder : Java.Lang.Object
		{
			public TextView Name;
			public TextView Description;
			public TextView Price;
			public ImageView Thumbnail;
			public Button DownloadButton;
			public ProgressBar DownloadProgress;
			public ProgressBar ThumbnailLoader;
			public long Id;
			public System.Threading.CancellationTokenSource CancellationTokenSource;
			// Takes off the progress handler this row attached last.
			public Action DetachProgressHandler;
		}

		public async Task LoadStickerThumbnail(View view, StickerItem stickerPack, ViewHolder holder)
		{
			holder.ThumbnailLoader.Visibility = ViewStates.Visible;

			// The pack's first sticker supplies the thumbnail. Its decrypted hash is used if
			// present; otherwise a hash is derived from its blob link.
			LDSticker sticker = stickerPack.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers[0];
			byte[] thumbnailHash = sticker.ThumbnailDecryptedHash ?? GarteviaBlobProcessor.HashForGarteviaUrl(sticker.ThumbnailBlobLinkString);

			int loaderSize = context.Resources.GetDimensionPixelSize(Resource.Dimension.smallish_avatar);


			OmletBitmapLoader.CachedBitmap cachedBitmap = await OmletBitmapLoader.GetStickerBitmapAsync(context, thumbnailHash, loaderSize, holder.CancellationTokenSource.Token);

            holder.ThumbnailLoader.Visibility = ViewStates.Gone;
            // During the await the row may have been rebound to another pack. The spinner is
            // hidden either way, but the bitmap is set only if the row still shows this pack.
            if (holder.Id == stickerPack.Id)
            {
                holder.Thumbnail.SetImageBitmap(cachedBitmap.Bitmap);
            }
		}

		public async void StartDownloadHandler(Activity context, bool alreadyDownloading, ViewHolder holder, StickerItem stickerPack)
		{
                if (holder.Id == stickerPack.Id)
                {
                    void d(object sender, StickerUtils.DownloadProgress e)
                    {
                        // A negative stored value puts the row back to enabled and resets the
                        // stored value to 0.
                        if (((StickerDownloadProgress)StickerStoreViewModel.StickerProgress[stickerPack.Id]).ProgressValue < 0)
                        {
                            ToggleDownloadStatus(holder.DownloadButton, holder.DownloadProgress, stickerPack, DownloadEnabled);
                            ((StickerDownloadProgress)StickerStoreViewModel.StickerProgress[stickerPack.Id]).ProgressValue = 0;
                            return;
                        }

                        // The progress event can fire after the row was rebound, so the row is
                        // updated only while it still shows this pack.
                        if (holder.Id == stickerPack.Id)
                        {
                            ToggleDownloadStatus(holder.DownloadButton, holder.DownloadProgress, stickerPack, DownloadInProgress);
                            // Below 100 only moves the bar. At 100 or more the row switches to
                            // done and both views are invalidated.
                            if (((StickerDownloadProgress)StickerStoreViewModel.StickerProgress[stickerPack.Id]).ProgressValue < 100)
                            {
                                holder.DownloadProgress.Progress = ((StickerDownloadProgress)StickerStoreViewModel.StickerProgress[stickerPack.Id]).ProgressValue;
                            }
                            else
                            {
                                ToggleDownloadStatus(holder.DownloadButton, holder.DownloadProgress, stickerPack, DownloadDone);
                                holder.DownloadProgress.Invalidate();
                                holder.DownloadButton.Invalidate();
                            }
                        }
                    };

                    // A row bound again while its pack downloads swaps its handler, so handlers
                    // never pile up on the pack's progress.
                    holder.DetachProgressHandler?.Invoke();
                    var progress = ((StickerDownloadProgress)StickerStoreViewModel.StickerProgress[holder.Id]).Progress;
                    progress.ProgressChanged += d;
                    holder.DetachProgressHandler = () => progress.ProgressChanged -= d;

                    // Not awaited, and its exceptions are ignored. The activity must implement
                    // IContextProvider, or this cast throws. The flow gets the same progress
                    // object the handler listens to, along with the shared table.
                    ExceptionSupport.IgnoreExceptions(StickerUtils.LaunchFreePurchaseFlow((Core.Html.IContextProvider)context, alreadyDownloading, stickerPack, progress, StickerStoreViewModel.StickerProgress), true);
                }
		}

		private void ToggleDownloadStatus(Button button, ProgressBar progress, StickerItem item, int downloadState)
		{
			if (downloadState == DownloadEnabled) 
			{
				button.SetBackgroundResource (Resource.Drawable.RoundedGreen);
				progress.Visibility = ViewStates.Gone;
				button.Visibility = ViewStates.Visible;
				button.Enabled = true;
				button.SetTextColor (Android.Graphics.Color.White);
				// Free packs show a localized "Free"; others show the USD price through ToString.
				if (item.StickerPackInfo.SystemMutableContainer.StickerPackInfoSystemMutable.Price.Free) 
				{
					button.Text = Catalog.GetString ("Free");
				} 
				else 
				{
					button.Text = item.StickerPackInfo.SystemMutableContainer.StickerPackInfoSystemMutable.Price.Usd.ToString();
				}

			} else if (downloadState == DownloadInProgress) {
				// The in-progress state hides the button. The enabled and done states make it
				// visible again.
				button.Visibility = ViewStates.Gone;
				progress.Visibility = ViewStates.Visible;
				// The bar starts from the stored value, so a rebound row shows the current
				// progress at once.
				progress.Progress = ((StickerDownloadProgress)StickerStoreViewModel.StickerProgress [item.Id]).ProgressValue;
			} else if (downloadState == DownloadDone) {
				progress.Visibility = ViewStates.Gone;
				// Disabled with no text, and the check mark background marks the pack as
				// downloaded.
				button.Enabled = false;
				button.Text = string.Empty;
				button.Visibility = ViewStates.Visible;
				button.SetBackgroundResource (Resource.Drawable.check1);
			}
		}
	}
}
