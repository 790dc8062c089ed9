using System.Threading;
using Android.Widget;
using Core;

namespace App.Droid
{
	public partial class GameDownloadFragment
	{
		partial class PreviewPageAdapter
		{
			/// <summary>
			/// Shows the game's screenshot at position on its page, once its blob is downloaded.
			/// </summary>
			async void LoadThumbnail(ElvoraAppItem app, ImageView icon, int position)
			{
				string path = await app.DownloadScreenshot(position);
				var bitmap = await OmletBitmapLoader.GetReducedBitmapFromFile(icon.Context, path, 0, CancellationToken.None);
				if (bitmap != null)
					icon.SetImageBitmap(bitmap);
			}
		}
	}
}
