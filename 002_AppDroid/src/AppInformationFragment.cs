/*
 * Chooses an icon source for an app item, loads a bitmap sized to the image view, and shows it in
 * that view.
 */
using Android.Widget;
using Core;

namespace App.Droid
{
    public partial class AppInformationFragment
    {
        /// <summary>
        /// Shows the app's icon: a bundled app's from the app's assets, another's from
        /// its icon blob.
        /// </summary>
        private async void LoadThumbnail(ElvoraAppItem app, ImageView icon)
        {
            // Before layout the view's Width is 0, so a 60 dip size converted to pixels is used
            // instead.
            var size = icon.Width > 0 ? icon.Width : PlatformUtils.ConvertDipToPix(60);
            OmletBitmapLoader.CachedBitmap bitmap;
            if (app.IsBundled)
            {
                bitmap = await OmletBitmapLoader.GetAppIconAssetBitmapAsync(icon.Context, app.IconBlobLinkString, size, System.Threading.CancellationToken.None);
            }
            else if (app.ThumbnailHash != null)
            {
                bitmap = await OmletBitmapLoader.GetAppIconBitmapAsync(icon.Context, app.ThumbnailHash, size, System.Threading.CancellationToken.None);
            }
            else
            {
                // With neither a bundled asset nor a thumbnail hash, the view keeps whatever image
                // it already had.
                return;
            }
            icon.SetImageBitmap(bitmap.Bitmap);
        }
    }
}
