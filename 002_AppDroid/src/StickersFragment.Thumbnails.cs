using System.Threading.Tasks;
using Android.Views;
using Core;
using Gartevia;

namespace App.Droid
{
	public partial class StickersFragment
	{
		partial class CategoriesAdapter
		{
			/// <summary>
			/// Shows the category's picture (its thumbnail blob, or the asset a fixed entry such as
			/// recent, custom or the store names) in the bound view, unless the holder has been
			/// bound again meanwhile. The holder keeps the bitmap's reference until it is rebound.
			/// </summary>
			async Task LoadCategoryThumbnail(View view, StickerCategoryItemParameters category, ViewHolder holder)
			{
				var token = holder.CancellationSource.Token;
				OmletBitmapLoader.CachedBitmap cachedBitmap;
				if (category.ThumbnailHash != null)
					cachedBitmap = await OmletBitmapLoader.GetStickerBitmapAsync(view.Context, category.ThumbnailHash, _StickerImageSize, token);
				else
					cachedBitmap = await OmletBitmapLoader.GetStickerButtonBitmapAsync(view.Context, category.ThumbnailDirectUrl, _StickerImageSize, token);
				if (cachedBitmap == null)
					return;
				if (token.IsCancellationRequested) {
					cachedBitmap.ReleaseReference();
					return;
				}
				holder.CachedBitmap = cachedBitmap;
				((StickerView)view).SetImageBitmap(cachedBitmap.Bitmap);
			}
		}

		partial class StickerGridAdapter
		{
			/// <summary>
			/// Shows the sticker's thumbnail (or the asset of the make/edit buttons) in its cell,
			/// unless the cell has been reused meanwhile. The holder keeps the bitmap's reference
			/// until the cell is reused.
			/// </summary>
			async Task LoadStickerThumbnail(StickerView view, StickerItemParameters sticker, ViewHolder holder)
			{
				var token = holder.CancellationSource.Token;
				OmletBitmapLoader.CachedBitmap cachedBitmap;
				if (sticker.StickerId == "AddCustomSticker" || sticker.StickerId == "EditShareCustomPack")
					cachedBitmap = await OmletBitmapLoader.GetStickerButtonBitmapAsync(view.Context, sticker.ThumbnailUrl, _StickerSize, token);
				else
					cachedBitmap = await OmletBitmapLoader.GetStickerBitmapAsync(view.Context, sticker.StickerImage.ThumbnailDecryptedHash ?? sticker.StickerHash, _StickerSize, token);
				if (cachedBitmap == null)
					return;
				if (token.IsCancellationRequested) {
					cachedBitmap.ReleaseReference();
					return;
				}
				holder.CachedBitmap = cachedBitmap;
				view.SetImageBitmap(cachedBitmap.Bitmap);
			}
		}
	}
}
