using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Xamarin.Media;

namespace Core
{
	/// <summary>
	/// Pictures for the photo picker of PlatformBinding: one picked from the gallery, and a square
	/// cut from its middle.
	/// </summary>
	public static class Camera
	{
		/// <summary>
		/// Hands the picked picture's bytes to onImage, or null when nothing was picked.
		/// </summary>
		public static async Task GetImageBytesFromGalleryAsync(Action<byte[]> onImage)
		{
			byte[] bytes = null;
			try
			{
				using (var file = await new MediaPicker(Application.Context).PickPhotoAsync())
				using (var stream = file.GetStream())
				using (var buffer = new MemoryStream())
				{
					stream.CopyTo(buffer);
					bytes = buffer.ToArray();
				}
			}
			catch (OperationCanceledException)
			{
			}
			onImage(bytes);
		}

		/// <summary>
		/// The largest centred square of the picture, scaled down to longEdge pixels a side when it
		/// is bigger, as a JPEG.
		/// </summary>
		public static byte[] CenterCropToSquareImage(byte[] image, int longEdge)
		{
			var source = BitmapFactory.DecodeByteArray(image, 0, image.Length);
			var edge = Math.Min(source.Width, source.Height);
			var square = Bitmap.CreateBitmap(source, (source.Width - edge) / 2, (source.Height - edge) / 2, edge, edge);
			var result = edge > longEdge ? Bitmap.CreateScaledBitmap(square, longEdge, longEdge, true) : square;
			using (var output = new MemoryStream())
			{
				result.Compress(Bitmap.CompressFormat.Jpeg, 90, output);
				source.Recycle();
				square.Recycle();
				result.Recycle();
				return output.ToArray();
			}
		}
	}
}
