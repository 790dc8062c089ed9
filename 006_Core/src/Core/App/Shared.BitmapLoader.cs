using System.Threading.Tasks;
using Android.Graphics;

namespace Core.App
{
	public static partial class Shared
	{
		private static readonly AppBitmapLoader _BitmapLoader = new AppBitmapLoader();

		/// <summary>
		/// The pictures of an app the game screens show, from the app's icon and screenshot blobs.
		/// </summary>
		public static AppBitmapLoader BitmapLoader
		{
			get { return _BitmapLoader; }
		}

		public class AppBitmapLoader
		{
			/// <summary>
			/// The app's icon (ElvoraAppItem.GetIconOrPlaceholder), decoded near size pixels.
			/// </summary>
			public async Task<LoadedBitmap> GetAppThumbnailCachedBitmap(ElvoraAppItem app, int size)
			{
				var icon = await app.GetIconOrPlaceholder();
				return Decode(icon.GetReadStream(), size);
			}

			/// <summary>
			/// The game's cover: its first screenshot, decoded near size pixels; null for a game
			/// without screenshots.
			/// </summary>
			public async Task<LoadedBitmap> GetGameCoverCachedBitmap(ElvoraAppItem app, int size)
			{
				if (app.ScreenshotsList.Count == 0)
					return null;
				using (var file = System.IO.File.OpenRead(await app.DownloadScreenshot(0)))
					return Decode(file, size);
			}

			static LoadedBitmap Decode(System.IO.Stream stream, int size)
			{
				var bytes = new System.IO.MemoryStream();
				stream.CopyTo(bytes);
				var data = bytes.ToArray();
				var bounds = new BitmapFactory.Options { InJustDecodeBounds = true };
				BitmapFactory.DecodeByteArray(data, 0, data.Length, bounds);
				// The largest power of two that keeps both sides at or above size.
				int scale = 1;
				while (size > 0 && bounds.OutWidth / (scale * 2) >= size && bounds.OutHeight / (scale * 2) >= size)
					scale *= 2;
				var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length, new BitmapFactory.Options { InSampleSize = scale });
				return bitmap == null ? null : new LoadedBitmap { Bitmap = bitmap };
			}
		}

		public class LoadedBitmap
		{
			public Bitmap Bitmap { get; set; }
		}
	}
}
