using Android.Widget;
using Core;

namespace App.Droid
{
    public partial class ChallengeReceivedFragment
    {
        /// <summary>
        /// Shows the challenge's game icon: a bundled game's from the app's assets, another's from
        /// its icon blob. The load stops when the fragment pauses.
        /// </summary>
        private async void LoadThumbnail(ElvoraAppItem app, ImageView icon)
        {
            var size = icon.Width > 0 ? icon.Width : PlatformUtils.ConvertDipToPix(60);
            OmletBitmapLoader.CachedBitmap bitmap;
            if (app.IsBundled)
            {
                bitmap = await OmletBitmapLoader.GetAppIconAssetBitmapAsync(icon.Context, app.IconBlobLinkString, size, _CancellationSource.Token);
            }
            else if (app.ThumbnailHash != null)
            {
                bitmap = await OmletBitmapLoader.GetAppIconBitmapAsync(icon.Context, app.ThumbnailHash, size, _CancellationSource.Token);
            }
            else
            {
                return;
            }
            icon.SetImageBitmap(bitmap.Bitmap);
        }
    }
}
