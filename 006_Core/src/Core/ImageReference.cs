using System.IO;
using Android.Graphics;

namespace Core
{
	/// <summary>
	/// An image ready to send or show: either encoded bytes in Image (with their MimeType) or a
	/// decoded DirectImage, its size in pixels and, when the picture carried them, where it was
	/// taken. Cleanup releases the stream and the bitmap.
	/// </summary>
	public class ImageReference
	{
		public Stream Image { get; set; }

		public Bitmap DirectImage { get; set; }

		public int Width { get; set; }

		public int Height { get; set; }

		public string MimeType { get; set; }

		public double? Latitude { get; set; }

		public double? Longitude { get; set; }

		/// <summary>
		/// True when a pixel of the decoded image is not fully opaque.
		/// </summary>
		public bool HasAnyTransparency()
		{
			var bitmap = DirectImage;
			if (bitmap == null)
				return false;
			for (int y = 0; y < bitmap.Height; y++)
			{
				for (int x = 0; x < bitmap.Width; x++)
				{
					if (((uint)bitmap.GetPixel(x, y) >> 24) != 0xFF)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The encoded image from its start; a decoded-only image is encoded as PNG first.
		/// </summary>
		public Stream GetReadStream()
		{
			if (Image == null && DirectImage != null)
			{
				Image = new MemoryStream();
				DirectImage.Compress(Bitmap.CompressFormat.Png, 100, Image);
				MimeType = "image/png";
			}
			Image.Position = 0;
			return Image;
		}

		/// <summary>
		/// Writes the encoded image to a new temporary file and returns its path.
		/// </summary>
		public string SaveAsFile()
		{
			var path = System.IO.Path.GetTempFileName();
			using (var file = new System.IO.FileStream(path, FileMode.Create, FileAccess.Write))
			{
				GetReadStream().CopyTo(file);
			}
			return path;
		}

		public void Cleanup()
		{
			if (Image != null)
			{
				Image.Dispose();
				Image = null;
			}
			if (DirectImage != null)
			{
				DirectImage.Recycle();
				DirectImage = null;
			}
		}
	}
}
