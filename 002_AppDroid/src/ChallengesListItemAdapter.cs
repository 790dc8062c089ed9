namespace App.Droid
{
    using System.Threading;
    using Android.Widget;
    using Core;

    partial class ChallengesListItemAdapter
    {
        /// <summary>
        /// Shows the game's icon: a bundled game's from the app's assets, another's from its icon
        /// blob. A game without either keeps the icon the row had.
        /// </summary>
        private async void LoadAppThumbnail(ElvoraAppItem app, ImageView icon)
        {
            var size = icon.Width > 0 ? icon.Width : PlatformUtils.ConvertDipToPix(50);
            OmletBitmapLoader.CachedBitmap bitmap;
            if (app.IsBundled)
            {
                bitmap = await OmletBitmapLoader.GetAppIconAssetBitmapAsync(icon.Context, app.IconBlobLinkString, size, CancellationToken.None);
            }
            else if (app.ThumbnailHash != null)
            {
                bitmap = await OmletBitmapLoader.GetAppIconBitmapAsync(icon.Context, app.ThumbnailHash, size, CancellationToken.None);
            }
            else
            {
                return;
            }
            icon.SetImageBitmap(bitmap.Bitmap);
        }
    }
}
