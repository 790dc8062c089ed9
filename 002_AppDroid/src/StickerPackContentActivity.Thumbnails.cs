using System.Threading.Tasks;
using Android.Views;
using Core;
using Gartevia;

namespace App.Droid
{
	internal partial class CustomPackGridAdapter
	{
		/// <summary>
		/// Shows the sticker's thumbnail in its cell's icon, unless the cell has been reused
		/// meanwhile. The holder keeps the bitmap's reference.
		/// </summary>
		async Task LoadStickerThumbnail(View view, LDSticker sticker, ViewHolder holder)
		{
			var token = holder.CancellationSource.Token;
			var hash = sticker.ThumbnailDecryptedHash ?? GarteviaBlobProcessor.HashForGarteviaUrl(sticker.ThumbnailBlobLinkString);
			var cachedBitmap = await OmletBitmapLoader.GetStickerBitmapAsync(context, hash, _StickerSize, token);
			if (cachedBitmap == null)
				return;
			if (token.IsCancellationRequested) {
				cachedBitmap.ReleaseReference();
				return;
			}
			if (holder.CachedBitmap != null)
				holder.CachedBitmap.ReleaseReference();
			holder.CachedBitmap = cachedBitmap;
			holder.IconContainer.Icon.SetImageBitmap(cachedBitmap.Bitmap);
		}
	}
}
